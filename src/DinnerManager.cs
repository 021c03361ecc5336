/*
 * Drives the dinner level from loading to completion. After loading it enters a module unless
 * BUILD_RAW_APK is set, then shows a storyboard popup and scene lock (or skips them under
 * NO_STORY_BOARD), preloads the story and then alternates between story and view phases. The phase
 * after each one is chosen from storyController.nextStep. When the module ends it raises the map
 * unlock to level 3 and shows a present popup.
 */
using UnityEngine;
using System.Collections;
using GalneTor;

public class DinnerManager : GamePageManager {

	// 方法访问
	public static DinnerManager Instance;

	[Space]
	public DinnerStoryController 	storyController;
	public DinnerViewController		viewController;
	public DinnerUIController		uiController;

	[Space]
	public bool showMenuInStoryView = true;

	void Awake () {
		Instance = this;
	}

	protected override void Init(){
	}

	protected override void OnLoadingRemoved(){
		if(!GameKit.DEBUG.BUILD_RAW_APK){
			ModuleManager.Instance.EnterModule(GameKit.STUDIONAME + "noncore_dinner", false);
		}

		if (GameKit.DEBUG.NO_STORY_BOARD) {
			OnModuleStart ();
		} 
		else {
			StoryBoardPopup popup = StoryBoardPopup.ShowStoyBoard(
				"storyboard/2.png", "storyboard/text.png", "storyboard/2", 1.5f);
			// The module start is chained behind two steps: the popup closes, then the scene lock
			// callback fires.
			popup.onCloseEvent.AddListener(()=>{
				ShowSceneLock("SceneLevel2", ()=>{
					OnModuleStart ();		
				});
			});
		}
	}

	public void OnModuleStart(){
		if (GameKit.DEBUG.NO_STORY) {
			OnViewStart ();
		}
		else {
			// Input is blocked until preloading finishes.
			BlockLayer.Show("BlockLayer2");

			// The handler is attached before StartPreLoad is called. When preloading finishes it
			// removes the block layer, initialises the story and enters it.
			storyController.OnPreloaded += ()=>{
				BlockLayer.Remove();
				storyController.Init();
				OnStoryStart();
			};
			storyController.StartPreLoad();	
		}
	}

	/// <summary>
	/// The story and view phases exclude each other, so the other controllers exit before the
	/// entered one starts.
	/// </summary>
	public void OnStoryStart(){
		uiController.OnExit();	
		viewController.OnExit();	
		storyController.OnEnter();
	}
	public void OnViewStart(){
		storyController.OnExit();	
		uiController.OnEnter();	
		viewController.OnEnter();
	}

	public void OnStoryEnd(){
		// When nextStep is MAX the module ends; any other step returns to the view.
		BaseStoryView.EStoryStep nextStep = storyController.nextStep;
		if(nextStep == BaseStoryView.EStoryStep.MAX){
			OnModuleEnd();
		}
		else{
			OnViewStart();
		}
	}

	public void OnViewEnd(){
		// Only the SECOND step sends the view back into the story; every other step ends the
		// module.
		BaseStoryView.EStoryStep nextStep = storyController.nextStep;
		if(nextStep == BaseStoryView.EStoryStep.SECOND){
			OnStoryStart();
		}
		else{
			OnModuleEnd();
		}
	}

	public void OnModuleEnd(){
		StartCoroutine(ShowLevelComplete());
	}

	/// <summary>
	/// The unlock only ever raises the level. A saved level of 2 becomes 3, while a saved 5 stays
	/// 5.
	/// </summary>
	IEnumerator ShowLevelComplete() {
		// 解锁关卡
		int nextLevel = 3;
		if (UnlockManager.instance.GetUnlockMapLevel () < nextLevel) {
			GameData.SharedData ["UnlockedMap"] = nextLevel;
			UnlockManager.instance.SetMapLevel (nextLevel);
		}
		UnlockManager.instance.SaveLvCompleteCount ();

		AudioManager.Instance.PlaySoundEffect("UI/MagicWand", 1f, 0f);
		levelfinishParticle.Play();

		// 阻挡层，拦截误操作
		BlockLayer.Show("BlockLayer2");

		// Input stays blocked for 2 s while the sound and particles play, and only then does the
		// popup appear.
		yield return new WaitForSeconds(2f);

		// 解开所有阻挡层
		BlockLayer.Remove();

		// 显示提示框
		BasePopUp.Show<PresentPopupController>("PresentPopup");
	}

	protected override void OnUnlockContents(){
		Debug.Log ("OnUnlockContents");
		uiController.UnlockAllSidebarTool();
	}

	protected override void OnUnlockLevels(){
		Debug.Log ("OnUnlockLevels");
		uiController.UnlockAllBenchTool();
	}
}
