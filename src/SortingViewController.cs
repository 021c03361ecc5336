/*
 * Runs the interactive sorting view. OnEnter shows the panel and, after 1.5 s, a hand tip from
 * mirror to mirrorTarget. Each OnPartHover call animates a dropped part onto the collider it hit,
 * then hides it there and counts it. When the eighth part lands, the view ends through the manager
 * with a fade, and the manager then restarts the story.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GalneTor;

/// View Controller for Sorting Level 6.
public class SortingViewController : BaseView
{
	#region PROPERTIES.PRIVATE
	private SortingManager Manager;
	
	private SortingUIController uiController;

	#endregion

	#region SCENE UI

	/// LayerPanel for level 6.
	[Space]
	public GameObject viewPanel;	
	
	/// Mirror panel.
	public Transform mirror;
	
	/// Destination for hand tip.
	public Transform mirrorTarget;

	#endregion
	
	/// <summary>
	/// Counts parts that have finished placing. The view ends only when it equals exactly 8, and
	/// the count is never reset here.
	/// </summary>
	private int countTotal = 0;
	
	/// <summary>
	/// Makes the bag sound play only for the first bag target, not for each one.
	/// </summary>
	private bool effectBagPlayed = false;

	#region UNITY
	
	// Use this for initialization
	void Start () 
	{
		Manager = SortingManager.Instance;
		
		uiController = Manager.uiController;
		
		viewPanel.SetActive(false);
	}

	#endregion

	#region INTERFACE

	/// Connect to scene start logic.
	public void OnEnter()
	{
		viewPanel.SetActive(true);
		
		StartCoroutine(Init());
	}

	/// Start animation.
	private IEnumerator Init()
	{
		yield return new WaitForSeconds(1.5f);
		
		uiController.ShowHandTip(mirror.transform.position, mirrorTarget.transform.position, 0.5f);
	}
	
	/// Connect to scene clear logic.
	public void OnExit()
	{
		viewPanel.SetActive(false);
	}
	
	/// OnHover.
	public void OnPartHover(CollisionTriggerTool tool)
	{
		Transform part = tool.transform;
		Transform dest = tool.currentCollider.transform;
		
		// Timeline per part: move from 0 to 0.5 s, grow to 1.2 from 0.5 to 1 s, then shrink and
		// spin from 1 to 2.5 s, when the completion callback runs.
		part.DOMove(dest.position, 0.5f);
		part.DOScale(Vector3.one * 1.2f, 0.5f).SetDelay(0.5f);

		AudioManager.Instance.PlaySoundEffect("UI/Click");
		
		part.DOScale(Vector3.one, 1.5f).SetDelay(1).SetEase(Ease.InBack);
		
		// FastBeyond360 keeps the two extra turns (720 degrees) as spin instead of reducing them
		// to the target angle.
		part.DOLocalRotate(dest.localEulerAngles + new Vector3(0f, 0f, 360f * 2f), 1.5f, RotateMode.FastBeyond360).SetEase(Ease.InOutQuart).SetDelay(1).OnComplete(() =>
		{
			part.SetParent(dest);
			part.gameObject.SetActive(false);
			
			Image image = dest.GetComponent<Image>();
			if(null != image)
			{
				image.enabled = true;
			}
			
			// The count rises only in the completion callback, 2.5 s after the drop, not when the
			// part is released.
			++countTotal;
			
			GamePageManager.PlayParticle(EGameParticle.TOGETHER, dest.position);
			
			if(dest.name == "computer")
			{
				AudioManager.Instance.PlaySoundEffect("lv6/8", 1, 0);
			}
			else if(dest.name.StartsWith("bag_") && !effectBagPlayed)
			{
				effectBagPlayed = true;
				AudioManager.Instance.PlaySoundEffect("lv6/7", 1, 0);
			}
			
			if (countTotal == 8)
			{
				StartCoroutine(OnFinishHoverPart());
			}
		});
		
		// The collider, drag component and tool are destroyed at once, so the part can't be
		// handled again while its tweens run on the Transform.
		Destroy(tool.currentCollider);
		Destroy(tool.drager);
		Destroy(tool);
	}

	/// Done Hover
	private IEnumerator OnFinishHoverPart()
	{
		// Gives the last placement's particle and sound 2 s before the view fades out.
		yield return new WaitForSeconds(2f);
		
		Manager.OnViewEnd(true);
	}
	#endregion
}
