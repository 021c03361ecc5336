/*
 * Runs this level's flow between a scripted story and an interactive view. After loading, it may
 * show a storyboard and a scene lock, then preloads and starts the story. It then switches between
 * story and view until storyController.nextStep is MAX, when it records completion and shows a
 * reward popup. The story, view and UI controllers read Instance in their Start methods, so this
 * Awake must run first. Each transition exits the other controllers before entering the next one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using GalneTor;

public class MatchPKManager : GamePageManager
{
	/// <summary>
	/// Set in Awake and read by the controllers in their Start, which Unity runs after Awake.
	/// </summary>
	public static MatchPKManager Instance;

	[Space]
    public MatchPKStoryController storyController;
    public MatchPKViewController viewController;
	public MatchPKUIController uiController;

	[Space]
	public bool showMenuInStoryView = true;

    void Awake ()
    {
        Instance = this;
    }

    protected override void Init() {

    }

    protected override void OnLoadingRemoved() {
		// Raw debug builds skip entering the module.
		if(!GameKit.DEBUG.BUILD_RAW_APK) {
			ModuleManager.Instance.EnterModule(GameKit.STUDIONAME + "noncore_matchpk", false);
		}

		if(GameKit.DEBUG.NO_STORY_BOARD) {
			OnModuleStart();
			return;
		}

		// When the storyboard popup closes, the scene lock is shown, and its callback starts the
		// module.
		StoryBoardPopup popup = StoryBoardPopup.ShowStoyBoard("storyboard/5.png", "storyboard/text.png", "storyboard/5", 3f);

		popup.onCloseEvent.AddListener(() => {
			ShowSceneLock("SceneLevel5", () => { OnModuleStart(); });
		});
    }

	public void OnModuleStart() {
		if(GameKit.DEBUG.NO_STORY) {
			OnViewStart();
		} else {
			BlockLayer.Show("BlockLayer2");
			// Input stays blocked until preload completes. The handler is added before
			// StartPreLoad so it is in place when completion fires, and each call to this method
			// adds one more handler.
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

	public void OnStoryEnd() {
		// MAX ends the level, and any other step moves on to the view.
		switch(storyController.nextStep) {
			case BaseStoryView.EStoryStep.MAX: {
					OnModuleEnd();
					break;
				}
			default: {
					OnViewStart();
					break;
				}
		}
	}

	public void OnViewStart() {
		storyController.OnExit();
		uiController.OnEnter();
		viewController.OnEnter();
	}

	public void OnViewEnd() {
		// THIRD and every other step except MAX go back to the story, so the story's own step
		// decides which part plays next.
		switch(storyController.nextStep) {
		    case BaseStoryView.EStoryStep.MAX: {
				    OnModuleEnd();
				    break;
			    }
		    case BaseStoryView.EStoryStep.THIRD: {
				    OnStoryStart();
				    break;
			    }
            default: {
                    OnStoryStart();
                    break;
                }
        }
	}

	public void OnViewEnd(bool fade) {
		if(fade) {
			// With fade, OnViewEnd runs from the black transition's callback instead of at once.
			BlockLayer.TransitionFade(Color.black, () => {
				OnViewEnd();
			});
		} else {
			OnViewEnd();
		}
	}

	public void OnStoryEnd(bool fade) {
		if(fade) {
			BlockLayer.TransitionFade(Color.black, () => {
				OnStoryEnd();
			});
		} else {
			OnStoryEnd();
		}
	}

	public void OnModuleEnd() {
		StartCoroutine(ShowLevelComplete());
	}

	IEnumerator ShowLevelComplete() {
		// Only raises the unlocked map level: if it is already 6 or more, as on a replay, it stays
		// as it is.
		int nextLevel = 6;
		if(UnlockManager.instance.GetUnlockMapLevel() < nextLevel) {
			GalneTor.GameData.SharedData["UnlockedMap"] = nextLevel;
			UnlockManager.instance.SetMapLevel(nextLevel);
		}
		
		UnlockManager.instance.SaveLvCompleteCount();
		AudioManager.Instance.PlaySoundEffect("UI/MagicWand", 1f, 0f);
		levelfinishParticle.Play();
		// Input is blocked for 2 seconds while the sound and particles play, then the present
		// popup opens.
		BlockLayer.Show("BlockLayer2");
		yield return new WaitForSeconds(2f);
		BlockLayer.Remove();
		BasePopUp.Show<PresentPopupController>("PresentPopup");
	}

	protected override void OnUnlockContents() { 
		Debug.Log("OnUnlockContents");
		uiController.UnlockAllSidebarTool();
	}

	protected override void OnUnlockLevels() { 
		Debug.Log("OnUnlockLevels");
		uiController.UnlockAllBenchTool();
	}
}
