/*
 * Runs the dress-up level as a loop between story and game view. After loading, it can show a
 * storyboard and a scene lock, then preloads the story. Each story end either opens the view or,
 * when the story's next step is MAX, completes the level. Entering story or view exits the other
 * controllers first, and completion raises the unlocked map level to 5 and shows the present
 * popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using GalneTor;

public class DressupManager : GamePageManager {

    public static DressupManager    Instance;

    #region [Define]
    [Space]
    public DressupStoryController storyController;
    public DressupViewController   viewController;
    public DressupUIController     uiController;

    [Space]
    public bool showMenuInStoryView = true;
    #endregion

    void Awake() {
        // Set in Awake so other components can read Instance in their Start.
        Instance = this;
    }
    protected override void Init() {
        
    }

    protected override void OnLoadingRemoved() {
        if (!GameKit.DEBUG.BUILD_RAW_APK) {
            ModuleManager.Instance.EnterModule(GameKit.STUDIONAME + "core_dressup", false);
        }

        if (GameKit.DEBUG.NO_STORY_BOARD) {
            OnModuleStart();
		} else {
			// Closing the storyboard opens the scene lock, and the lock's callback starts the
			// module.
			StoryBoardPopup.ShowStoyBoard("storyboard/4.png", "storyboard/text.png", "storyboard/4", 4).onCloseEvent.AddListener(() => {
				ShowSceneLock("SceneLevel4", () => {
					OnModuleStart();
				});
			});
		}
    }

    public void OnModuleStart() {
        if(GameKit.DEBUG.NO_STORY) {
            OnViewStart();

        } else {
            BlockLayer.Show("BlockLayer2");
            // Input is blocked during preload; the handler added here unblocks it, runs Init and
            // enters the story.
            storyController.OnPreloaded += () => {
                BlockLayer.Remove();
                storyController.Init();
                OnStoryStart();
            };
            storyController.StartPreLoad();
        }
    }

    public void OnStoryStart() {
        uiController.OnExit();
        viewController.OnExit();
        storyController.OnEnter();
    }

    public		void 	OnStoryEnd() {
        var	nStep = storyController.nextStep;
        // A next step of MAX ends the module, and any other step returns to the game view.
        switch (nStep) {
            case BaseStoryView.EStoryStep.MAX:
                OnModuleEnd();
                break;
            default:
                OnViewStart();
                break;
        }
    }

    public void OnViewStart() {
        storyController.OnExit();
        uiController.OnEnter();
        viewController.OnEnter();
    }

    public void OnViewEnd() {
        // The game view always leads back to the story.
        OnStoryStart();
    }

    public void OnViewEnd(bool fade) {
        if (fade) {
            BlockLayer.TransitionFade(Color.black, () => {
                OnViewEnd();
            });
        } else {
            OnViewEnd();
        }
    }

	public void OnStoryEnd(bool fade) {
        if (fade) {
            BlockLayer.TransitionFade(Color.black, () => {
                OnStoryEnd();
            });
        } else {
            OnStoryEnd();
        }
    }

    public	void	OnModuleEnd() {
        StartCoroutine(ShowLevelComplete());
    }

    IEnumerator ShowLevelComplete() {
        int nextLevel = 5;

        // The unlocked level is only ever raised, never lowered; for example, an unlocked level of
        // 7 stays at 7.
        if (UnlockManager.instance.GetUnlockMapLevel() < nextLevel) {
            GameData.SharedData["UnlockedMap"] = nextLevel;
            UnlockManager.instance.SetMapLevel(nextLevel);
        }
        UnlockManager.instance.SaveLvCompleteCount();

        AudioManager.Instance.PlaySoundEffect("UI/MagicWand");

        levelfinishParticle.Play();

        // Input is blocked for the 2 s of particles before the present popup appears.
        BlockLayer.Show("BlockLayer2");
        yield return new WaitForSeconds(2f);
        BlockLayer.Remove();

        BasePopUp.Show<PresentPopupController>("PresentPopup");
	}

	protected override void OnUnlockContents() {
		Debug.Log("OnUnlockContents");

		// Unlock ALL
		uiController.UnlockAllSidebarTool();
	}

	protected override void OnUnlockLevels() {
		Debug.Log("OnUnlockLevels");

		// Unlock ALL
		uiController.UnlockAllBenchTool();
	}
}
