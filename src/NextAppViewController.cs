/*
 * Plays a timed preview sequence. When the manager starts the scene, OnEnter runs a coroutine that
 * plays three narration clips and slides layerPanel one page to the left between them. At the end
 * it hands control back to NextAppManager.OnSceneEnd, which loads the map scene. Start reads its
 * references from NextAppManager.Instance, so the manager's Awake must have run first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GalneTor;

/// View controller for the next app preview.
public class NextAppViewController : BaseView
{	
	#region PRIVATE.PROPERTYS
	private NextAppManager Manager;
	
	private NextAppUIController uiController;
	
	private NextAppViewController viewController;
	#endregion
	
	#region SCENE UI

	public Transform layerPanel;
	public SpriteRenderer lastContent;
	
	public Text texView;
	
	[Space]
	/// background
	public SpriteRenderer bgSprite;
	#endregion
	/// <summary>
	/// Width of one page of layerPanel in local units; the panel is moved to whole multiples of it.
	/// </summary>
	private float offsetX = 7.68f;

	#region UNITY
	
	// Use this for initialization
	void Start () 
	{
		Manager = NextAppManager.Instance;
		uiController = Manager.uiController;
		viewController = Manager.viewController;
	}

	#endregion
	
	#region IMPLEMENTS

	/// OpenView.
	public void OnEnter () 
	{
		StartStepIn();
	}
	
	/// CloseView.
	public void OnExit () 
	{
	}

	/// Start Animation.
	public void StartStepIn () 
	{
		StartCoroutine(StartViewAnim());
	}

	/// StartViewAnim.
	IEnumerator StartViewAnim()
	{
		// The whole timeline lasts 0.5 + 5.2 + 1 + 1 + 5.2 + 1 + 1 + 3.2 + 1 + 0.5 + 2 = 21.6
		// seconds before the scene ends.
		yield return new WaitForSeconds(0.5f);

		float duration = 5.2f;
		string effect = "lv7/1";
		AudioManager.Instance.PlaySoundEffect(effect);
		yield return new WaitForSeconds(duration);
		
		yield return new WaitForSeconds(1f);
		AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
		// The target is an absolute local X, not a step, so the first slide goes to -7.68 and the
		// second to -15.36 whatever the starting position; the 1 s wait after it outlasts the 0.5
		// s tween.
		layerPanel.DOLocalMoveX(-offsetX, 0.5f);

		yield return new WaitForSeconds(1f);
		
		duration = 5.2f;
		effect = "lv7/2";
		AudioManager.Instance.PlaySoundEffect(effect);
		yield return new WaitForSeconds(duration);
		
		yield return new WaitForSeconds(1f);
		AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
		layerPanel.DOLocalMoveX(-offsetX * 2, 0.5f);
		
		yield return new WaitForSeconds(1f);
		
		duration = 3.2f;
		effect = "lv7/3";
		AudioManager.Instance.PlaySoundEffect(effect);
		yield return new WaitForSeconds(duration);
		
		yield return new WaitForSeconds(1f);

		yield return new WaitForSeconds(0.5f);

		texView.DOKill();

		yield return new WaitForSeconds(2f);
		Manager.OnSceneEnd();
	}
	
	#endregion
}
