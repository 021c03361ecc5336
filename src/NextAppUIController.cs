using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GalneTor;

/// UI control for the next app preview.
public class NextAppUIController : MonoBehaviour 
{	
	public MenuKit menuKit;
	
	public void OnEnter()
	{
	}
	
	public void OnExit()
	{
	}

	/// OnSceneDone.
	public void OnSceneDone()
	{
	}
}
