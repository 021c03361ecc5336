using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GalneTor;

/// Manager for the next app preview scene.
public class NextAppManager : GamePageManager
{
	/// Singleton.
	public static NextAppManager Instance;
	
	[Space]
	/// Controller for UI.
	public NextAppUIController uiController;
	
	/// Controller for view.
	public NextAppViewController viewController;

	/// Controller for story.
	public NextAppStoryViewController storyViewController;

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
		if (!GameKit.DEBUG.BUILD_RAW_APK)
		{
			ModuleManager.Instance.EnterModule(GameKit.STUDIONAME + "noncore_nextapp");
		}
		
		OnSceneStart();
	}
	#endregion
		
	/// OnStoryStart.
	public void OnStoryStart()
	{
	}
	
	/// OnSceneStart.
	public void OnSceneStart()
	{
		// start UI
		uiController.OnEnter();

		// start view
		viewController.OnEnter();
	}
	
	/// OnSceneEnd.
	public void OnSceneEnd()
	{
		Loading loading = Loading.Create("SceneMap", 0);
		loading.nextDelay = 1f;
	}
}
