/*
 * Scripts the dinner story through BaseStoryView's override hooks. The first animation plays the
 * greeting dialogue, and its finish hook starts a looping idle-animation timer and calls
 * FinishStory. The second animation plays the cake scene, and its finish hook stops the timer.
 * Each dialogue line sets the inherited text, effect and duration fields before awaiting a
 * TalkingKit panel. OnFinishStory hands control back to the manager's OnStoryEnd.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using GalneTor;

/*
 * Sample Story
 * 
 * Use "yield return new WaitForSeconds(duration)" to control the duration of your story.
 * 
 * Access reference directly from DinnerManager.Instance
 */
public class DinnerStoryController : BaseStoryView
{
	private DinnerManager Manager;
	private DinnerUIController uiController;

	[Space(10)]
	public TalkingKit talkPlayer;
	public TalkingKit talkFarkle;
	public TalkingKit talkFarkleWaiter;
	public TalkingKit talkLabel;

    [Space(10)]
    public ActionKit kitCake;
    public ActionKit kitWaiter;

    private Sequence seqRandom;

	void Start()
	{
		// Requires DinnerManager.Instance to be assigned before this Start runs.
		Manager = DinnerManager.Instance;
		uiController = Manager.uiController;
        talkPlayer.strAnimHuXi = "huxi";
	}

	#region Overwrite BaseStoryView's public function
	public override void OnEnter()
	{
		storyPanel.SetActive (true);

		// DinnerUIController steps the menu in only when this flag is off or NO_STORY is set, so
		// the menu enters in just one of the two places.
		if (Manager.showMenuInStoryView) {
			uiController.menuKit.StartItemStepIn (0.5f);
		}

		StartCoroutine (StartAnim ());
	}

	public override void OnExit()
	{
		storyPanel.SetActive (false);
	}
	#endregion

	/*
	 * Override OnStartAnimFirst and OnStartAnimSecond to controll the start animation of your story
	 */

	protected override IEnumerator OnStartAnimFirst()
	{
        yield return new WaitForSeconds(2f);
		// Slows the talk loop to 60% speed during the greeting; it goes back to full speed before
		// the smile.
		talkPlayer.animModel.timeScale = 0.6f;
		talkPlayer.PlayAnimation ("talk", 0f, true);
		text = "Riley. You look breathtaking tonight!";
		effect = "anim/lv2/A/1";
		duration = 2f;
		yield return talkFarkle.ShowPanel (text, effect, duration, true);

		text = "Oh, Farkle, thanks! And you look smart!";
		effect = "anim/lv2/A/2";
		duration = 3f;
		yield return talkPlayer.ShowPanel (text, effect, duration, true);
		yield return new WaitForSeconds (.2f);
		talkPlayer.animModel.timeScale = 1f;
		talkPlayer.PlayAnimation ("smile2", 0f, true);
		AudioManager.Instance.PlaySoundEffect ("anim/lv2/A/3");
		AudioManager.Instance.PlaySoundEffect ("anim/lv2/A/4");
		yield return new WaitForSeconds (3f);

		// The base hook runs last, after the scripted lines and the 3-second hold.
		yield return base.OnStartAnimFirst ();
	}

	/*
	 * (Required) Override OnFinishAnimFirst to do actions (broadcast event, send tips etc) after the first start animation has finished.
	 * Broadcast your event by calling "BroadcastStoryEvent(EStoryEvent type)" where you need the event's type to show tips.
	 */
	protected override IEnumerator OnFinishAnimFirst()
	{
        yield return new WaitForSeconds(0f);

        // Starts the idle loop that keeps the player animating until OnFinishAnimSecond stops it.
        ScheduleRandomAnim();

        FinishStory();
    }

	/*
	 * Override OnStartAnimSecond to do the actions after you get all the events you need.
	 */
	protected override IEnumerator OnStartAnimSecond()
	{
		talkPlayer.animModel.timeScale = 1f;
		talkPlayer.PlayAnimation ("cake", 0f, true);
		yield return new WaitForSeconds (1f);

		text = "Waiter!";
		effect = "anim/lv2/B/1";
		duration = 1f;
		yield return talkFarkleWaiter.ShowPanel (text, effect, duration, true);

		// The player animation runs at 20% speed while the waiter moves in and again while he
		// moves out; each slowdown lasts kitWaiter.duration.
		talkPlayer.animModel.timeScale = .2f;
		kitWaiter.MoveIn ();
		yield return new WaitForSeconds (kitWaiter.duration);
		talkPlayer.animModel.timeScale = 1f;

		kitCake.SetActive (true);

		yield return new WaitForSeconds (0.5f);
		kitWaiter.MoveOut ();

		talkPlayer.animModel.timeScale = .2f;
		yield return new WaitForSeconds (kitWaiter.duration);
		talkPlayer.animModel.timeScale = 1f;

		yield return new WaitForSeconds (0.5f);

        yield return new WaitForSeconds(2f);

		talkPlayer.animModel.timeScale = 1f;
		talkPlayer.PlayAnimation ("talk", 0f, true);
		text = "Hope you like it.";
		effect = "anim/lv2/B/2";
		duration = 1f;
		yield return talkFarkle.ShowPanel (text, effect, duration, true);

		text = "I love it! Thank you!";
		effect = "anim/lv2/B/3";
		duration = 2f;
		yield return talkPlayer.ShowPanel (text, effect, duration, true);
		yield return new WaitForSeconds (0.5f);

		// The panel's move-in duration is awaited first, so the narration starts only once the
		// panel is in place.
		talkLabel.kitPanel.MoveIn ();
		yield return new WaitForSeconds (talkLabel.kitPanel.duration);

		text = "Farkle really is a very wonderful person! He knows so much and has such good taste! It seems we have endless topics. We had a very nice time together tonight!";
		effect = "anim/lv2/C/3";
		duration = 9f;
		yield return talkLabel.ShowText (text, effect, duration);
		yield return new WaitForSeconds (0.5f);

		talkLabel.kitPanel.MoveOut ();
		yield return new WaitForSeconds (talkLabel.kitPanel.duration);

		yield return base.OnStartAnimSecond ();
	}
	/*
	 * (Required) Override OnFinishAnimSecond to do actions after the second start animation has finished.
	 *  
	 */
	protected override IEnumerator OnFinishAnimSecond()
	{
        yield return new WaitForSeconds(2f);

        // Stopping the loop here keeps the timer from switching the player's animation after the
        // story has finished.
        UnScheduleRandomAnim();

        yield return base.OnFinishAnimSecond ();
	}

    private void PlayRandomAnim()
    {
        // The index runs from 0 to 99. A multiple of 5 (20 of the 100 values) keeps the current
        // animation; otherwise index mod 4 picks the clip. For example, 37 mod 5 = 2, so it plays
        // 37 mod 4 = 1, "smile"; 45 mod 5 = 0, so nothing changes.
        string[] strAnims = new string[] {"kan shouji", "smile", "smile2", "talk"};
        int index = Random.Range (0, 100);
        bool noChange = (index % (strAnims.Length + 1) == 0) ? true : false;
        index = index % strAnims.Length;
        if (!noChange) {
            talkPlayer.PlayAnimation (strAnims [index], 0f, true);
            // Index 2 is "smile2", which gets the same two sound effects as in the opening scene.
            if (index == 2) {
                AudioManager.Instance.PlaySoundEffect ("anim/lv2/A/3");
                AudioManager.Instance.PlaySoundEffect ("anim/lv2/A/4");
            }
        }
    }

    private void ScheduleRandomAnim()
    {
        // Any earlier sequence is killed first, so repeated calls never run two timers at once.
        if (seqRandom != null)
            seqRandom.Kill ();
        seqRandom = DOTween.Sequence ();
        // Waits 10 seconds, calls PlayRandomAnim, and restarts forever because of the -1 loop
        // count.
        seqRandom.AppendInterval (10f);
        seqRandom.AppendCallback (() => {
            PlayRandomAnim ();
        });
        seqRandom.SetLoops(-1, LoopType.Restart);
        seqRandom.Play ();
    }

    private void UnScheduleRandomAnim()
    {
        if (seqRandom != null)
            seqRandom.Kill ();
    }

    protected override IEnumerator OnFinishStory()
    {
        yield return new WaitForSeconds(0f);

        // Hands control back to the manager once the story has finished.
        Manager.OnStoryEnd();
    }

    protected override void OnDestroy()
    {
        // The endless sequence is killed before the base cleanup, so it stops calling
        // PlayRandomAnim for this component.
        UnScheduleRandomAnim ();

        base.OnDestroy();
    }
}
