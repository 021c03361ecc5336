/*
 * Thin UI layer for the level on top of BaseLayerWidget. OnEnter steps the menu in unless the
 * story view already did. The sidebar and bench overrides only forward to the base class.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GalneTor;

/// UI control for level 6.
public class SortingUIController : BaseLayerWidget 
{
	private SortingManager Manager;
	
	#region UNITY
	void Start ()
	{
		Manager = SortingManager.Instance;
	}
	
	#endregion
	
	#region EVENTS

	/// Start UI.
	public override void OnEnter()
	{
		StartCoroutine(StartGameUI());
	}

	public override void OnExit()
	{
	}

	/// StartGameUI
	private IEnumerator StartGameUI()
	{
		// The zero wait defers the menu check to a later frame.
		yield return new WaitForSeconds(0f);
		
		// The menu steps in here only if the story did not do it. For example, with the flag true
		// and stories on, the story view has already stepped it in at 0.5 s.
		if(!Manager.showMenuInStoryView || GameKit.DEBUG.NO_STORY)
		{
			// Start logo step-in animation.
			menuKit.StartItemStepIn(1.5f);
		}
	}
	
	/// Follow|Override BaseLayerWidget.OnClickSidebarDone.
	public override void OnClickSidebarDone(){
		base.OnClickSidebarDone();
	}
	
	/// Follow|Override BaseLayerWidget.UnlockAllSidebarTool.
	public override void UnlockAllSidebarTool()
	{
		base.UnlockAllSidebarTool();
	}
	
	/// Follow|Override BaseLayerWidget.UnlockAllBenchTool.
	public override void UnlockAllBenchTool()
	{
		base.UnlockAllBenchTool();
	}
	
	#endregion
}
