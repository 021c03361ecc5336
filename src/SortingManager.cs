/*
 * Runs the level's flow. After loading it enters a module, then shows a storyboard and scene lock
 * unless debug flags skip them. It then preloads the story and alternates between story and
 * interactive view until the story controller's nextStep reaches MAX. At that point it raises the
 * unlocked map level and shows a present popup. The story and view controllers report back through
 * OnStoryEnd(bool) and OnViewEnd(bool), optionally behind a black fade. Instance is set in Awake,
 * and the controllers read it in their Start.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GalneTor;


/// Manager for level 6.
public class SortingManager : GamePageManager
{
	/// Singleton.
	public static SortingManager Instance;
	
	[Space]
	/// Controller for story.
	public SortingStoryController storyController;
	
	/// Controller for view.
	public SortingViewController viewController;
	
	/// Controller for UI.
	public SortingUIController uiController;

	/// <summary>
	/// When true, the story view steps the menu in. SortingUIController then steps it in itself
	/// only if this is false or stories are skipped.
	/// </summary>
	[Space]
	public bool showMenuInStoryView = true;
	
	#region UNITY
	
	/// Awake.
	private void Awake()
	{
		Instance = this;
	}
	
	/// Start game.
	protected override void Init ()
	{
	}
	
	#endregion
	
	#region Event Handler

	/// Remove loading barrier.
	protected override void OnLoadingRemoved ()
	{		
		// Raw debug builds skip module entry but still run the rest of the flow.
		if (!GameKit.DEBUG.BUILD_RAW_APK)
		{
			ModuleManager.Instance.EnterModule(GameKit.STUDIONAME + "noncore_level6");
		}
		
		// With NO_STORY_BOARD set, both the storyboard popup and the scene lock are skipped.
		if(GameKit.DEBUG.NO_STORY_BOARD)
		{
			OnModuleStart();
		}
		else
		{
			string strBoard = "storyboard/6.png";
			string strText = "storyboard/text.png";
			string soundboardEN = "storyboard/6";
			float delayScene = 5f;
			// The listener runs when the storyboard popup closes, so the scene lock is shown only
			// after it. The module then starts once the lock's callback fires.
			StoryBoardPopup.ShowStoyBoard(strBoard, strText, soundboardEN, delayScene).onCloseEvent.AddListener(() =>
			                                                                                                  {
			
				ShowSceneLock("SceneLevel6", () =>
				{
					OnModuleStart();
				});
			});
		}
	}
	
	/// OnModuleStart.
	public void OnModuleStart()
	{
		if (GameKit.DEBUG.NO_STORY)
		{
			OnViewStart();
		}
		else
		{
			BlockLayer.Show("BlockLayer2");
			// The handler is attached before StartPreLoad, so it is in place when preloading
			// finishes. Each call to OnModuleStart adds one more handler.
			storyController.OnPreloaded += () =>
			{
				BlockLayer.Remove();
				
				// Init runs only after preloading has finished; the story starts right after it.
				storyController.Init();
				
				OnStoryStart();
			};
			
			storyController.StartPreLoad();
		}
	}
	#endregion
	
	#region Private Methods
	/// OnStoryStart.
	public void OnStoryStart()
	{
		// close UI
		uiController.OnExit();

		// close view
		viewController.OnExit();

		// start story
		storyController.OnEnter();
	}
	
	/// OnStoryEnd.
	public void OnStoryEnd()
	{
		// MAX ends the level. Any other step returns to the view, and the view's end calls
		// OnStoryStart again, so story and view alternate until MAX is reached.
		switch (storyController.nextStep)
		{
			case BaseStoryView.EStoryStep.MAX:
				// new module
				OnModuleEnd();
				break;
				
			default:
				// new story
				OnViewStart();
				break;
		}
	}

	/// OnViewStart.
	public void OnViewStart()
	{
		// close story
		storyController.OnExit();

		// start UI
		uiController.OnEnter();

		// start view
		viewController.OnEnter();
	}
	
	/// OnViewEnd.
	public void OnViewEnd ()
	{
		// restart
		OnStoryStart();
	}
	#endregion

		
	/// OnViewEnd.
	public void OnViewEnd (bool fade)
	{
		if (fade)
		{
			// The end handler runs only after the fade has finished.
			BlockLayer.TransitionFade(Color.black, () =>
			{
				OnViewEnd();
			});
		}
		else
		{
			OnViewEnd();
		}
	}

	/// OnStoryEnd.
	public void OnStoryEnd(bool fade)
	{
		if (fade)
		{
			BlockLayer.TransitionFade(Color.black, () =>
			{
				OnStoryEnd();
			});
		}
		else
		{
			OnStoryEnd();
		}		
	}
	
	public void OnModuleEnd()
	{
		StartCoroutine(ShowLevelComplete());
	}
	
	
	private IEnumerator ShowLevelComplete () 
	{
		//Update Next LV Unlocked
		int nextLevel = 7;
		// The unlock level only ever rises: a stored 5 becomes 7, while a stored 9 stays 9.
		if(UnlockManager.instance.GetUnlockMapLevel() < nextLevel)
		{
			GameData.SharedData["UnlockedMap"] = nextLevel;
			UnlockManager.instance.SetMapLevel(nextLevel);
		}
		UnlockManager.instance.SaveLvCompleteCount();
		
		AudioManager.Instance.PlaySoundEffect("UI/MagicWand");
		levelfinishParticle.Play();
		// Input is blocked for the 2 s celebration before the popup appears.
		BlockLayer.Show("BlockLayer2");
		yield return new WaitForSeconds(2f);
		BlockLayer.Remove();
		BasePopUp.Show<PresentPopupController>("PresentPopup", null);
	}

	/// OnUnlockedContent.
	protected override void OnUnlockContents()
	{
		Debug.Log("OnUnlockContents");
		// Unlocking contents here is passed on to the UI controller's sidebar tools.
		uiController.UnlockAllSidebarTool();
	}
	
	/// OnUnlockedLevels
	protected override void OnUnlockLevels()
	{
		Debug.Log("OnUnlockLevels");
		uiController.UnlockAllBenchTool();
	}
}
