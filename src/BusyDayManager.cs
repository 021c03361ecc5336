/*
 * Runs the level-3 page. After loading it optionally enters a module, then shows a storyboard and
 * scene lock. It then alternates between the story controller and the play view until the story
 * reports its last step. Finally it unlocks map level 4 and shows a present popup. Switching calls
 * OnExit on one side and OnEnter on the other, so the story and the play view are never entered
 * together.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using GalneTor;
using System.Collections.Generic;

public class BusyDayManager : GamePageManager
{
	/// <summary>
	/// Assigned in Awake, so other components can read it from their Start onward.
	/// </summary>
	public static BusyDayManager Instance;

	[Space(10)]
	public BusyDayStoryController storyController;
	public BusyDayViewController viewController;
	public BusyDayUIController uiController;

	[Space(10)]
	public bool showMenuInStoryView = true;

	void Awake () 
	{
		Instance = this;
	}

	protected override void Init()
	{
	}

	protected override void OnLoadingRemoved ()
	{
        if (!GameKit.DEBUG.BUILD_RAW_APK)
        {
            ModuleManager.Instance.EnterModule(GameKit.STUDIONAME + "noncore_level3");
        }

        if (GameKit.DEBUG.NO_STORY_BOARD) 
		{
			OnModuleStart ();
		} 
		else 
		{
			// Module start is chained to the storyboard's close event and then to the scene lock's
			// callback, so nothing starts until both have finished.
			StoryBoardPopup.ShowStoyBoard ("storyboard/3.png", "storyboard/text.png", "storyboard/3", 3f).onCloseEvent.AddListener (() => {
                ShowSceneLock("SceneLevel3", () => {
                    OnModuleStart();
                });
			});
		}
	}

	#region  building the process of current module Dinner
	public void OnModuleStart()
	{
		if (GameKit.DEBUG.NO_STORY)
        {
			OnViewStart ();
		} 
		else 
		{
			BlockLayer.Show ("BlockLayer2");
            // Input stays blocked during preload; the handler clears the block, initialises the
            // story controller and only then enters it.
            storyController.OnPreloaded += () => {

				BlockLayer.Remove();

				storyController.Init ();
				OnStoryStart();
			};
			storyController.StartPreLoad ();
		}
	}

	public void OnStoryStart()
	{
		uiController.OnExit ();
		viewController.OnExit ();
		storyController.OnEnter ();
	}

	public void OnStoryEnd()
	{
		BaseStoryView.EStoryStep nextStep = storyController.nextStep;

		// MAX ends the module; any other next step hands control to the play view, whose OnViewEnd
		// comes back here through OnStoryStart.
		switch (nextStep)
        {
		case BaseStoryView.EStoryStep.MAX:	
			OnModuleEnd ();
			break;
		default:
			OnViewStart ();
			break;
			}

	}

	public void OnViewStart()
	{
		storyController.OnExit ();
		uiController.OnEnter ();
		viewController.OnEnter ();
	}

	public void OnViewEnd()
	{

		OnStoryStart ();

	}

	public void OnModuleEnd()
	{
        StartCoroutine(ShowLevelComplete());
	}

    IEnumerator ShowLevelComplete()
    {
        int nextLevel = 4;

        // The unlocked level is only ever raised: when level 4 or higher is already unlocked it
        // stays unchanged.
        if (UnlockManager.instance.GetUnlockMapLevel() < nextLevel)
        {
            GameData.SharedData["UnlockedMap"] = nextLevel;
            UnlockManager.instance.SetMapLevel(nextLevel);
        }

        UnlockManager.instance.SaveLvCompleteCount();
        AudioManager.Instance.PlaySoundEffect("UI/MagicWand");
        levelfinishParticle.Play();

        // Input is blocked for the 2 seconds the finish sound and particle play, before the popup
        // appears.
        BlockLayer.Show("BlockLayer2");
        yield return new WaitForSeconds(2f);
        BlockLayer.Remove();

        BasePopUp.Show<PresentPopupController>("PresentPopup", null);
    }
	#endregion

	#region implement base manager's public optional functions
	protected override void OnUnlockContents() 
	{
        Debug.Log("OnUnlockContents");
        uiController.UnlockAllSidebarTool ();
	}

	protected override void OnUnlockLevels()
	{
        Debug.Log("OnUnlockLevels");
        uiController.UnlockAllBenchTool ();
	}
	#endregion
}
