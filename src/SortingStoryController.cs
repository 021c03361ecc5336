/*
 * Plays the level's scripted dialogue on top of BaseStoryView. OnEnter shows the story objects and
 * starts StartAnim. The overridden coroutines play character animations, voiced speech panels and
 * two-choice questions in sequence, then call their base versions. The inherited text, effect and
 * duration fields are overwritten before each panel. OnFinishStory hands control back to
 * SortingManager.OnStoryEnd, which fades out.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using GalneTor;
using DG.Tweening;

/// Story timeline.
public class SortingStoryController : BaseStoryView
{
	/// <summary>
	/// Cached in Start from SortingManager.Instance, which must already be set by the manager's
	/// Awake.
	/// </summary>
	private SortingManager Manager;
	
	private SortingUIController uiController;
	
	[Space]
	public ActionKit kitBackground;
	public GameObject layerModel;
	public TalkingKit talkPlayer;
	public TalkingKit talkFarkle;

	#region UNITY
	
	/// Start.
	private void Start()
	{
		Manager = SortingManager.Instance;
		
		uiController = Manager.uiController;
		// The model layer stays hidden until OnEnter.
		layerModel.SetActive(false);
	}
	
	#endregion
	
	#region INTERFACE

	/// Follow BaseStoryView.OnEnter
	public override void OnEnter()
	{
		storyPanel.SetActive(true);
		kitBackground.SetActive(true);
		layerModel.SetActive(true);

		// This matches the check in SortingUIController.StartGameUI, so the menu steps in from
		// only one of the two places.
		if (Manager.showMenuInStoryView)
		{
			uiController.menuKit.StartItemStepIn(0.5f);
		}
		
		StartCoroutine(StartAnim());
	}
	
	/// Follow BaseStoryView.OnExit
	public override void OnExit()
	{
		storyPanel.SetActive(false);
		kitBackground.SetActive(false);
		layerModel.SetActive(false);
	}
	
	/// Follow BaseStoryView.OnStartAnimFirst.
	protected override IEnumerator OnStartAnimFirst()
	{
		// scene
		yield return new WaitForSeconds(1.2f);
		
		// Init
		talkPlayer.SetAnimation(0, "0");
		talkFarkle.SetAnimation(0, "walk");

		kitBackground.MoveIn();
		talkPlayer.kitModel.MoveIn();
		
		// Times the second character's entrance. For example, with durations of 3 s for the
		// background and 1 s for each model, this waits 1 s, then the second move runs from 1 to 2
		// s, and the next wait of 1 s ends at 2 s.
		yield return new WaitForSeconds(kitBackground.duration - talkPlayer.kitModel.duration - talkFarkle.kitModel.duration);
		talkFarkle.kitModel.MoveIn();
		yield return new WaitForSeconds(talkPlayer.kitModel.duration);

		AudioManager.Instance.PlaySoundEffect("effect/crash");
		talkPlayer.strAnimHuXi = "hu xi dong hua";
		talkPlayer.PlayAnimation("1");
		talkFarkle.strAnimHuXi = "hu xi dong hua 1";
		talkFarkle.PlayAnimation("0");
		yield return new WaitForSeconds(0.5f);
		
		AudioManager.Instance.PlaySoundEffect("effect/stuffs_drop");
		yield return new WaitForSeconds(1f);
		
		text = "Oh no!!";
		effect = "anim/lv6/A/1";
		duration = 1f;		
		// Each panel is awaited, so the next line of dialogue begins only after this one finishes.
		yield return talkPlayer.ShowPanel(text, effect, duration, true);
		
		talkFarkle.PlayAnimation("1");
		text = "Oh, are you ok?!";
		effect = "anim/lv6/A/2";
		duration = 2f;		
		yield return talkFarkle.ShowPanel(text, effect, duration, true);

		talkPlayer.strAnimHuXi = "hu xi dong hua 2";
		talkPlayer.PlayAnimation("2");
		text = "Yes…sorry I didn't see you!";
		effect = "anim/lv6/A/3";
		duration = 2f;		
		yield return talkPlayer.ShowPanel(text, effect, duration, true);

		talkFarkle.strAnimHuXi = "hu xi dong hua 2";
		talkFarkle.PlayAnimation("2");
		text = "Riley? Is that you?";
		effect = "anim/lv6/A/4";
		duration = 1f;
		yield return talkFarkle.ShowPanel(text, effect, duration, true);

		// The question shows two answer texts with their effects at 3 s each. The callback plays
		// the same animation whichever index is chosen.
		yield return ShowQuestion(null, "What a coincidence! Hi, Farkle! Why are you here?", "Oh, it's you Farkle. What are you doing here?"
		                    , "anim/lv6/A/5", "anim/lv6/A/5_2", 3f, 3f, (index) => 
		                    {
		                    	talkPlayer.PlayAnimation("3");
		                    });
		                    
		talkFarkle.PlayAnimation("3");
		text = "It should be me to ask this, cause this is where I work! Let me help you first.";
		effect = "anim/lv6/A/6";
		duration = 4f;		
		yield return talkFarkle.ShowPanel(text, effect, duration, true);
		
		// delay
		yield return new WaitForSeconds(0.5f);

		// The base step runs only after the whole dialogue above has played.
		yield return base.OnStartAnimFirst();
	}
	
	/// Follow BaseStoryView.OnFinishAnimFirst
	protected override IEnumerator OnFinishAnimFirst()
	{
		// delay
		yield return new WaitForSeconds(0.5f);
		
		// finish
		FinishStory();
	}

	/// Follow BaseStoryView.OnStartAnimSecond.
	protected override IEnumerator OnStartAnimSecond()
	{
		// Resets the models that were moved in during the first part before the second part
		// starts.
		talkPlayer.kitModel.ResetPosition();
		talkFarkle.kitModel.ResetPosition();
		
		talkPlayer.strAnimHuXi = "hu xi dong hua 3";
		talkPlayer.PlayAnimation("hu_xi_dong_hua_4");
      yield return new WaitForSeconds(0.5f);
      
		text = "Here you go.";
		effect = "anim/lv6/B/1";
		duration = 0.5f;
		// This panel is not awaited: it runs as its own coroutine while the animation changes
		// below play, and only the 0.5 s wait holds the sequence.
		StartCoroutine(talkFarkle.ShowPanel(text, effect, duration, true));
		talkFarkle.strAnimHuXi = "hu xi dong hua 2";
		talkFarkle.PlayAnimation("4");
		yield return new WaitForSeconds(0.5f);
		
		talkPlayer.strAnimHuXi = "hu xi dong hua 3";
		talkPlayer.PlayAnimation("5");
		yield return new WaitForSeconds(0.8f);
		
		text = "Thanks. I am so sorry. I didn't see you.";
		effect = "anim/lv6/B/2";
		duration = 3f;		
		yield return talkPlayer.ShowPanel(text, effect, duration, true);

		talkFarkle.PlayAnimation("5");
		text = "It’s okay. Where are you going?";
		effect = "anim/lv6/B/3";
		duration = 2f;
		yield return talkFarkle.ShowPanel(text, effect, duration, true);

		talkPlayer.PlayAnimation("6");
		text = "I'm going to help Amanda with the collaborates for the next photoshoot!";
		effect = "anim/lv6/B/4";
		duration = 3f;
		yield return talkPlayer.ShowPanel(text, effect, duration, true);

		talkFarkle.PlayAnimation("6");
		text = "Really?! That’s great!";
		effect = "anim/lv6/B/5";
		duration = 1f;
		yield return talkFarkle.ShowPanel(text, effect, duration, false);

		talkFarkle.PlayAnimation("6");
		text = "You are getting better at your job, girl.";
		effect = string.Empty;
		duration = 2f;
		yield return talkFarkle.ShowPanel(text, effect, duration, true);

		yield return ShowQuestion(null, "For sure! I am Riley!", "Thanks! I still have a lot to learn!"
		                                         , "anim/lv6/B/6", "anim/lv6/B/6_2", 2f, 2f, (index) => 
		                                         {
		                    	talkPlayer.PlayAnimation("7");
		                    });
		talkFarkle.PlayAnimation("7");
		text = "By the way, we will hold a fashion show next Sunday.";
		effect = "anim/lv6/B/7";
		duration = 2f;
		yield return talkFarkle.ShowPanel(text, effect, duration, false);

		text = "Do you want to come? I can get you in the afterparty!";
		effect = string.Empty;
		duration = 3f;
		yield return talkFarkle.ShowPanel(text, effect, duration, true);

		yield return ShowQuestion(null, "Really?! That's amazing!", "Another party? Great."
		                                         , "anim/lv6/B/8", "anim/lv6/B/8_2", 2f, 2f, (index) => 
		                                         {
		                    	talkPlayer.PlayAnimation("8");
		                    });
		talkFarkle.PlayAnimation("8");
		text = "I can introduce you to Mr. Dali and some friends.";
		effect = "anim/lv6/B/9";
		duration = 3f;
		yield return talkFarkle.ShowPanel(text, effect, duration, true);

		talkPlayer.PlayAnimation("11");
		text = "Oh my God! Are you saying \"Mr. Jack Dali\"?!";
		effect = "anim/lv6/B/10";
		duration = 2.8f;
		yield return talkPlayer.ShowPanel(text, effect, duration, false);

		text = "That famous genius fashion designer Mr. Jack Dali?!";
		effect = string.Empty;
		duration = 3f;
		yield return talkPlayer.ShowPanel(text, effect, duration, false);

		text = "I like him so so so much!!! He is a real inspiration!!";
		effect = string.Empty;
		duration = 4f;
		yield return talkPlayer.ShowPanel(text, effect, duration, true);

		talkFarkle.PlayAnimation("9");
		text = "So, are you in?";
		effect = "anim/lv6/B/11";
		duration = 1f;
		yield return talkFarkle.ShowPanel(text, effect, duration, true);

		talkPlayer.PlayAnimation("12");
		text = "Yes…I want to…oh my god…";
		effect = "anim/lv6/B/12";
		duration = 2.5f;
		yield return talkPlayer.ShowPanel(text, effect, duration, false);

		text = "But it’s the same day of my school graduation prom!";
		effect = string.Empty;
		duration = 3.5f;
		yield return talkPlayer.ShowPanel(text, effect, duration, false);

		talkPlayer.PlayAnimation("13");
		text = "I need to think about it.";
		effect = "anim/lv6/B/13";
		duration = 2f;
		yield return talkPlayer.ShowPanel(text, effect, duration, true);
		talkPlayer.PlayAnimation("hu xi dong hua 3");
		yield return new WaitForSeconds(0.5f);

		// The base step runs after the final 0.5 s pause.
		yield return base.OnStartAnimSecond();
	}

	/// Follow BaseStoryView.OnFinishAnimSecond
	protected override IEnumerator OnFinishAnimSecond()
	{
		// A zero wait still yields once before the base coroutine runs.
		yield return new WaitForSeconds(0);

		yield return base.OnFinishAnimSecond();
	}
	
	/// Follow BaseStoryView.OnFinishStory
	protected override IEnumerator OnFinishStory()
	{
		yield return new WaitForSeconds(0);
		// Passing true makes the manager fade to black before it decides between the view and the
		// level end.
		Manager.OnStoryEnd(true);
	}
	#endregion
}
