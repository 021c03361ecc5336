using UnityEngine;
using UnityEngine.UI;
using GalneTor;
using DG.Tweening;

/// Story view for the next app preview.
public class NextAppStoryViewController : BaseView
{
	#region INTERFACE

	/// Init.
	public void Init()
	{
	}

	/// OnEnter.
	public void OnEnter()
	{
	}
	
	/// OnExit.
	public void OnExit()
	{
	}
	
	#endregion
}
