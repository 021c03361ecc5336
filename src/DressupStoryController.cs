/*
 * Runs the story that leads into the dress-up view, in two scripted sequences. OnStartAnimFirst
 * slides a phone in. After that, each call to ShowNextContent reveals one chat message, and index
 * counts the children of tranContent revealed so far. After the last message the phone slides out
 * and FinishStory is called. OnStartAnimSecond shows the background and two talking characters and
 * plays a fixed script of lines and two choice prompts through the TalkingKit panels.
 * OnFinishStory then hands control back to DressupManager.OnStoryEnd.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using GalneTor;

public class DressupStoryController : BaseStoryView
{
    [Space(10)]
    public SpriteRenderer spBackground;
    public GameObject layerModel;
    public TalkingKit talkPlayer;
    public TalkingKit talkLucas;
    public ActionKit kitPhone;
    public Transform tranContent;

    [Space(10)]
    private int index = 0;

    private DressupManager Manager;
	private DressupUIController uiController;
	/// <summary>
	/// Extra pause after each chat message, looked up by that message's child index, so entry 0
	/// belongs to the first child of tranContent.
	/// </summary>
	private float[] durations = new float[]{ 1f, 1f, 2f, 1f, 1f, 3f, 1f, 2f, 3f};

	void Start()
	{
        // Cached here because OnEnter and OnFinishStory read Manager and uiController, so Start
        // must run before them.
        Manager = DressupManager.Instance;
        uiController = Manager.uiController;

		// Story visuals stay hidden until OnStartAnimSecond turns them on; OnExit hides them
		// again.
		layerModel.SetActive(false);
        spBackground.gameObject.SetActive(false);

		talkPlayer.strAnimHuXi = "breathe";
		talkLucas.strAnimHuXi = "breathe";
	}

	public override void OnEnter()
	{
		storyPanel.SetActive(true);

        // DressupUIController.StartGameUI steps the menu in with a 1.5 s delay when
        // showMenuInStoryView is off; this branch covers the case where it is on.
        if (Manager.showMenuInStoryView) {
            uiController.menuKit.StartItemStepIn(0.5f);
        }

		StartCoroutine(StartAnim());
	}

	public override void OnExit()
	{
        storyPanel.SetActive(false);
       	spBackground.gameObject.SetActive(false);
		layerModel.SetActive(false);
	}

	IEnumerator ShowNextItem()
	{
        // Calls made after the last message do nothing.
        if (index >= tranContent.childCount) {
            yield break;
        }

        kitHandTips.SetActive(false);

        // For index 2 this builds "anim/lv4/A/3" and takes a 2 s pause from durations[2].
        string effect = string.Format("anim/lv4/A/{0}", index + 1);
        float duration = durations[index];

        // Alternates cues: odd child indexes play the receive sound, even ones the send sound.
        if (index % 2 == 1) {
            AudioManager.Instance.PlaySoundEffect("effect/msg/receive");
        } else {
            AudioManager.Instance.PlaySoundEffect("effect/msg/send");   
        }

        // Shown for the whole reveal and removed on both exit branches below.
        BlockLayer.Show("BlockLayer2");

        Transform item = tranContent.GetChild(index);
		item.gameObject.SetActive(true);

        // From the fifth message on, each reveal scrolls the content up by 152 over 0.2 s, so
        // after three such messages it sits 456 higher.
        if (index >= 4) {
            tranContent.DOLocalMoveY(tranContent.localPosition.y + 152f, 0.2f);
        }
		
		// Each message child must have ActionKit components on its first two children: the head at
		// 0 and the text at 1.
		ActionKit head = item.GetChild(0).GetComponent<ActionKit>();
		ActionKit text = item.GetChild(1).GetComponent<ActionKit>();

		head.ScaleIn();
		yield return new WaitForSeconds(0.2f);

        AudioManager.Instance.PlaySoundEffect(effect);
		text.ScaleIn();

		// Time spent per message is 0.2 + text.duration + durations[index] seconds.
		yield return new WaitForSeconds(text.duration);
        yield return new WaitForSeconds(duration);

        // Incremented before the check, so the check asks whether any message is left to show.
        index++;
        if (index >= tranContent.childCount) {
            // After the last message, wait until the phone tween is over plus half a second, then
            // end this part of the story.
            kitPhone.MoveOut();
            yield return new WaitForSeconds(kitPhone.duration + 0.5f);

            BlockLayer.Remove(0f);

            FinishStory();
        } else {
            // More messages remain, so release the block layer and bring the hand tip back for the
            // next call.
            BlockLayer.Remove();

            kitHandTips.SetActive(true);
        }
	}

    /// <summary>
    /// Each call reveals at most one message.
    /// </summary>
    public void ShowNextContent()
    {
        StartCoroutine(ShowNextItem());
    }

	/// <summary>
	/// Waits 1.2 s, slides the phone in, plays a buzz once it has arrived, then holds for another
	/// phone duration plus 0.5 s before pulsing the hand tip and running the base sequence.
	/// </summary>
	protected override IEnumerator OnStartAnimFirst()
	{
		yield return new WaitForSeconds(1.2f);

		kitPhone.MoveIn();

		yield return new WaitForSeconds(kitPhone.duration);

        AudioManager.Instance.PlaySoundEffect("effect/msg/buzz");

		yield return new WaitForSeconds(kitPhone.duration + 0.5f);

        ScaleHandTips();

		yield return base.OnStartAnimFirst();
	}

	protected override IEnumerator OnFinishAnimFirst()
	{
		yield return new WaitForSeconds(0.5f);
	}

	/// <summary>
	/// Every line follows one pattern: start the speaker's animation, set text, effect path and
	/// display time, then wait for that speaker's panel, with a 0.5 s gap before the next line.
	/// </summary>
	protected override IEnumerator OnStartAnimSecond()
	{
        spBackground.gameObject.SetActive(true);
		layerModel.SetActive(true);

		yield return new WaitForSeconds(1f);

		talkLucas.PlayAnimation("Lucas1");
		text = "Haven't seen you for a while, busy girl!";
		effect = "anim/lv4/B/1";
		duration = 2f;
		yield return talkLucas.ShowPanel(text, effect, duration);

		yield return new WaitForSeconds(0.5f);

		talkPlayer.PlayAnimation("riley 1");
		text = "Yeah, this intern job is getting insanely busy now!";
		effect = "anim/lv4/B/2";
		duration = 3f;
		yield return talkPlayer.ShowPanel(text, effect, duration);

		yield return new WaitForSeconds(0.5f);

		talkLucas.PlayAnimation("Lucas2");
		text = "But you seem to enjoy it a lot.";
		effect = "anim/lv4/B/3";
		duration = 1f;
		yield return talkLucas.ShowPanel(text, effect, duration);

		yield return new WaitForSeconds(0.5f);

		talkPlayer.PlayAnimation("riley 2");
		text = "Yes, I mean every day is different. I got to meet many fascinating people there! It’s amazing!";
		effect = "anim/lv4/B/4";
		duration = 6f;
		// The false argument here is followed at once by a second line from the same speaker, with
		// no gap and no new animation.
		yield return talkPlayer.ShowPanel(text, effect, duration, false);

		text = "And my mom’s old bag will be in the magazine! Can you believe that!?";
		effect = "anim/lv4/B/4_2";
		duration = 3f;
		yield return talkPlayer.ShowPanel(text, effect, duration);

		yield return new WaitForSeconds(0.5f);

		talkLucas.PlayAnimation("Lucas3");
		text = "Sounds great! But how about your bad day?";
		effect = "anim/lv4/B/5";
		duration = 3f;
		yield return talkLucas.ShowPanel(text, effect, duration);

		yield return new WaitForSeconds(0.5f);

		talkPlayer.PlayAnimation("riley 3");
		text = "I met a girl named Maya at work. She really mean to me recently. It's quite frustrating.";
		effect = "anim/lv4/B/6";
		duration = 6f;
		yield return talkPlayer.ShowPanel(text, effect, duration);

		yield return new WaitForSeconds(0.5f);

		talkLucas.PlayAnimation("Lucas4");
		text = "Tell me about it.";
		effect = "anim/lv4/B/7";
		duration = 1f;
		yield return talkLucas.ShowPanel(text, effect, duration);

		yield return new WaitForSeconds(0.5f);

		// Two answers, each with its own effect path and time (6 s and 4 s); the callback plays
		// the same animation whichever answer is picked.
		yield return ShowQuestion(null, 
			"Oh, never mind. I mean, I already get things done. I just feel tired bringing it up again!",
			"Maya tried to sabotage the photographing today! I feel like giving up right now.",
			"anim/lv4/B/8", "anim/lv4/B/8_2", 6f, 4f, (index)=>{
			talkPlayer.PlayAnimation("riley 4");	
		});

		yield return new WaitForSeconds(0.5f);

		talkLucas.PlayAnimation("Lucas5");
		text = "Hey hey hey, you'll always have me by your side no matter what happened.";
		effect = "anim/lv4/B/9";
		duration = 4f;
		yield return talkLucas.ShowPanel(text, effect, duration);

		yield return new WaitForSeconds(0.5f);

		talkPlayer.PlayAnimation("riley 5");
		text = "I just can't believe she wants to ruin my career.";
		effect = "anim/lv4/B/10";
		duration = 2.2f;
		yield return talkPlayer.ShowPanel(text, effect, duration, false);

		text = "I thought we would be good friends when I first met her!";
		effect = "";
		duration = 2.8f;
		yield return talkPlayer.ShowPanel(text, effect, duration);

		yield return new WaitForSeconds(0.5f);

		talkLucas.PlayAnimation("Lucas6");
		text = "I guess you can never trust anyone in the fashion industry.";
		effect = "anim/lv4/B/11";
		duration = 3f;
		yield return talkLucas.ShowPanel(text, effect, duration);

		yield return new WaitForSeconds(0.5f);

		talkPlayer.PlayAnimation("riley 6");
		text = "OK, let’s talk about something else. What do you want to ask me?";
		effect = "anim/lv4/B/12";
		duration = 4f;
		yield return talkPlayer.ShowPanel(text, effect, duration);

		yield return new WaitForSeconds(0.5f);

		talkLucas.PlayAnimation("Lucas7");
		text = "I'm just wondering if you would like to go to the graduation prom with me.";
		effect = "anim/lv4/B/13";
		duration = 3f;
		yield return talkLucas.ShowPanel(text, effect, duration);

		yield return new WaitForSeconds(0.5f);

		yield return ShowQuestion(null, 
			"Me? Going to prom with you?",
			"Woah woah, let me take this in...",
			"anim/lv4/B/14", "anim/lv4/B/14_2", 3f, 2f, (index)=>{
			talkPlayer.PlayAnimation("riley 7");	
		});

		yield return new WaitForSeconds(0.5f);

		talkLucas.PlayAnimation("Lucas8");
		text = "Yeah, I mean…if you don't want to…";
		effect = "anim/lv4/B/15";
		duration = 3f;
		yield return talkLucas.ShowPanel(text, effect, duration);

		yield return new WaitForSeconds(0.5f);

		talkPlayer.PlayAnimation("riley 8");
		text = "No no no…I would love to go with you…";
		effect = "anim/lv4/B/16";
		duration = 3f;
		yield return talkPlayer.ShowPanel(text, effect, duration);

		yield return new WaitForSeconds(0.5f);

		talkLucas.PlayAnimation("Lucas9");
		text = "Oh, really?! That’s great!";
		effect = "anim/lv4/B/17";
		duration = 2f;
		yield return talkLucas.ShowPanel(text, effect, duration);

        yield return new WaitForSeconds(0.5f);
		// The base sequence continues only after the last scripted line.
		yield return base.OnStartAnimSecond();
	}

	protected override IEnumerator OnFinishAnimSecond()
	{
		yield return new WaitForSeconds(0.5f);

		yield return base.OnFinishAnimSecond();
	}

	protected override IEnumerator OnFinishStory()
	{
		// The zero wait puts OnStoryEnd on a later frame, not inside the current step.
		yield return new WaitForSeconds(0f);

        Manager.OnStoryEnd();
	}
}
