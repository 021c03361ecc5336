/*
 * Plays the cutscenes around the competition: the intro dialogue, the vote tip, the result
 * countdown, and the win and lose endings. Each OnStartAnim* coroutine runs timed animations and
 * dialogue panels, then calls the base version. The matching OnFinishAnim* sets
 * viewController.eState so the view opens on the right layer, then calls FinishStory.
 * OnFinishStory hands control back through Manager.OnStoryEnd with a fade. The win ending sets
 * nextStep to MAX so the level ends. The lose ending offers a retry that reopens the match layer.
 */
using UnityEngine;
using System.Collections;
using GalneTor;

public class MatchPKStoryController : BaseStoryView {
    MatchPKManager Manager;
    MatchPKUIController uiController;
    MatchPKViewController viewController;

	[Space]
    public GameObject layerMatchPK;
	public GameObject layerPingShen;

    public TalkingKit talkPlayer;
    public TalkingKit talkAmanda;
    public TalkingKit talkMaya;
	public TalkingKit talkAmandaPK;

	[Space]
	public ActionKit kitVote;
    public ActionKit kitResult;
	public ActionKit[] numResult;
    // Use this for initialization
    void Start ()
    {
        // Depends on MatchPKManager.Awake having set Instance, and Unity runs Awake before Start.
        Manager = MatchPKManager.Instance;
        uiController = Manager.uiController;
        viewController = Manager.viewController;

		layerPingShen.SetActive(false);

        // talkAmanda's value uses underscores while the other three use spaces. Each string must
        // match an animation on that talker's model.
        talkPlayer.strAnimHuXi = "hu xi dong hua";
        talkAmandaPK.strAnimHuXi = "hu xi dong hua";
        talkMaya.strAnimHuXi = "hu xi dong hua";
        talkAmanda.strAnimHuXi = "hu_xi_dong_hua";
    }

    public override void OnEnter()
    {
        storyPanel.SetActive(true);

        // When this flag is true, the menu steps in here. The UI controller then skips it, unless
        // NO_STORY is set.
        if(Manager.showMenuInStoryView) {
            uiController.menuKit.StartItemStepIn(0.5f);
		}

        StartCoroutine(StartAnim());
    }

    public override void OnExit()
    {
        storyPanel.SetActive(false);
        layerMatchPK.SetActive(false);
        layerPingShen.SetActive(false);
    }

    protected override IEnumerator OnStartAnimFirst()
    {
        layerMatchPK.SetActive(true);
        // Each dialogue line below is a 0.5s pause, the speaker's animation, then a wait on
        // ShowPanel using the shared text, effect and duration fields set just before it.
        yield return new WaitForSeconds(1.2f);

        talkPlayer.kitModel.MoveIn();
        yield return new WaitForSeconds(talkPlayer.kitModel.duration);

        talkAmanda.kitModel.MoveIn();
        yield return new WaitForSeconds(talkAmanda.kitModel.duration);

		// 1
		yield return new WaitForSeconds(0.5f);
        talkAmanda.PlayAnimation("animation 1");
        text = "Riley, I like your bag, it makes good photos.";
	    effect = "anim/lv5/A/1";
		duration = 3f;
	    yield return talkAmanda.ShowPanel(text, effect, duration);
		
		// 2
		yield return new WaitForSeconds(0.5f);
		talkPlayer.PlayAnimation("animation 1");
		text = "Oh, thank you so much!";
		effect = "anim/lv5/A/2";
		duration = 1f;
		yield return talkPlayer.ShowPanel(text, effect, duration);
		
		// 3
		yield return new WaitForSeconds(0.5f);
		talkAmanda.PlayAnimation("animation 2");
		text = "Here is the thing. I want you to help me pick out the outfits for our next photo shoot.";
		effect = "anim/lv5/A/3";
		duration = 5f;
		yield return talkAmanda.ShowPanel(text, effect, duration);

		// 4
		yield return new WaitForSeconds(0.5f);
		talkPlayer.PlayAnimation("animation 2");
		text = "Really?! That’s great! I will do my best!";
		effect = "anim/lv5/A/4";
		duration = 3f;
		yield return talkPlayer.ShowPanel(text, effect, duration);

		// 5
		yield return new WaitForSeconds(0.5f);
		talkAmanda.PlayAnimation("animation 3");
		text = "Let me finish my words. You need to compete with Maya first.";
		effect = "anim/lv5/A/5";
		duration = 4.5f;
		// The same speaker shows three panels in a row. The first two pass false as a fourth
		// argument, and the middle one has an empty effect.
		yield return talkAmanda.ShowPanel(text, effect, duration, false);

		text = "Both of you need to show me the coordinates.";
		effect = string.Empty;
		duration = 3.5f;
		yield return talkAmanda.ShowPanel(text, effect, duration, false);

		text = "And I will be the final decision maker here. Understand?";
		effect = "anim/lv5/A/5_2";
		duration = 3f;
		yield return talkAmanda.ShowPanel(text, effect, duration);

		// 6
		yield return new WaitForSeconds(0.5f);
		talkPlayer.PlayAnimation("animation 3");
		text = "Crystal clear! I will definitely win!";
		effect = "anim/lv5/A/6";
		duration = 3f;
		yield return talkPlayer.ShowPanel(text, effect, duration);

		// 7
		yield return new WaitForSeconds(0.5f);
		talkAmanda.PlayAnimation("animation 4");
		text = "Good luck then.";
		effect = "anim/lv5/A/7";
		duration = 1f;
		yield return talkAmanda.ShowPanel(text, effect, duration);

		yield return new WaitForSeconds(0.5f);
        talkAmanda.kitModel.MoveOut();
        talkPlayer.kitModel.MoveOut();
        // Only talkAmanda's move duration is waited on, although both models move out together.
        yield return new WaitForSeconds(talkAmanda.kitModel.duration);

		yield return new WaitForSeconds(0.5f);
		yield return base.OnStartAnimFirst();
	}

    protected override IEnumerator OnFinishAnimFirst()
    {
        yield return new WaitForSeconds(0.5f);
        FinishStory();
	}

    protected override IEnumerator OnStartAnimSecond()
    {
		layerPingShen.SetActive(true);

		// intro
		yield return new WaitForSeconds(1f);

		// 9
		yield return new WaitForSeconds(0.5f);
		talkAmandaPK.PlayAnimation("ping shen");
		yield return new WaitForSeconds(0.5f);

		effect = "anim/lv5/B/9";
		duration = 3f;
		yield return talkAmandaPK.ShowTips(kitVote,effect, duration);

		yield return new WaitForSeconds(0.5f);

		yield return new WaitForSeconds(1f);
		yield return base.OnStartAnimSecond();
	}

    protected override IEnumerator OnFinishAnimSecond()
    {
		// With MATCHPK set, the view's next OnEnter opens the match panel directly.
		viewController.eState = MatchPKViewController.EMatchPKState.MATCHPK;
		yield return new WaitForSeconds(0.5f);
		FinishStory();
	}
	
	protected override IEnumerator OnStartAnimThird()
    {
        layerPingShen.SetActive(true);
		layerMatchPK.SetActive(false);
		HideResultNum();

		// outro
		yield return new WaitForSeconds(1f);

		// 10
		yield return new WaitForSeconds(0.5f);

		talkAmandaPK.PlayAnimation("ping shen");
		yield return new WaitForSeconds(0.5f);

		effect = "anim/lv5/B/10";
		duration = 4f;
		// Started without waiting on it, so the tip runs at the same time as the countdown below.
		StartCoroutine(talkAmandaPK.ShowTips(kitResult,effect, duration));

		yield return new WaitForSeconds(0.5f);

		yield return OnStartLayerResult();

		yield return new WaitForSeconds(0.5f);

		yield return base.OnStartAnimThird();
	}

	protected override IEnumerator OnFinishAnimThird()
	{
		// With RANKING set, the view's next OnEnter shows the ranking popup.
		viewController.eState = MatchPKViewController.EMatchPKState.RANKING;
		yield return new WaitForSeconds(0f);
		FinishStory();
	}

	protected override IEnumerator OnStartAnimFourth()
	{
		// The fourth step plays the same sequence as the third.
		yield return OnStartAnimThird();
	}

	IEnumerator OnStartLayerResult()
	{
		float interval = 1f;

		// Shows 3, 2, then 1, one second apart, then waits one more second, about 4 seconds in
		// all.
		for(int i = 3; i > 0; i--)
		{
			yield return new WaitForSeconds(interval);
			ShowResultNum(i);
		}

		yield return new WaitForSeconds(interval);
	}

	/// <summary>
	/// Shows only numResult[num - 1], scaled up from zero, and hides the rest. KillAction stops an
	/// earlier tween first. A num outside 1 to Length hides them all.
	/// </summary>
	void ShowResultNum(int num)
	{
		for(int i = 0; i < numResult.Length;i++)
		{
			int index = num - 1;

			ActionKit obj = numResult[i];

			obj.KillAction();

			if(index == i)
			{
				obj.gameObject.SetActive(true);
				obj.transform.localScale = Vector3.zero;
				obj.ScaleIn();
			}
			else
			{
				obj.gameObject.SetActive(false);
			}
		}
	}

	void HideResultNum()
	{
		foreach(var item in numResult)
		{
			item.KillAction();
			item.gameObject.SetActive(false);
			item.ResetState();
		}
	}

	public IEnumerator OnMatchPKSuccess()
	{
		storyPanel.SetActive(true);

		talkPlayer.kitModel.MoveIn();
		yield return new WaitForSeconds(talkPlayer.kitModel.duration);

		talkPlayer.PlayAnimation("riley pk  win");
		AudioManager.Instance.PlaySoundEffect("anim/lv5/C/1");
		yield return new WaitForSeconds(0.5f);
		
		yield return new WaitForSeconds(1f);
		talkMaya.kitModel.MoveIn();
		yield return new WaitForSeconds(talkMaya.kitModel.duration);

		talkMaya.PlayAnimation("maya pk shi bai");
		yield return new WaitForSeconds(1.5f);

		AudioManager.Instance.PlaySoundEffect("anim/lv5/C/maya/2");
		yield return new WaitForSeconds(0.5f);

		yield return new WaitForSeconds(2f);
		talkMaya.kitModel.MoveOut();
		yield return new WaitForSeconds(talkMaya.kitModel.duration);

		yield return new WaitForSeconds(0.5f);

		// 14
		yield return new WaitForSeconds(0.5f);
		talkAmanda.kitModel.MoveIn();
		yield return new WaitForSeconds(talkAmanda.kitModel.duration);

		yield return new WaitForSeconds(0.5f);
		talkAmanda.PlayAnimation("animation 4");
		text = "That's impressive, Riley.";
		effect = "anim/lv5/D/3";
		duration = 2f;
		yield return talkAmanda.ShowPanel(text, effect, duration);

		// 15
		yield return new WaitForSeconds(0.5f);
		talkPlayer.PlayAnimation("animation 4");
		text = "Thanks, Amanda! Thanks a lot!";
		effect = "anim/lv5/D/4";
		duration = 2f;
		yield return talkPlayer.ShowPanel(text, effect, duration);

		// 16
		yield return new WaitForSeconds(0.5f);
		talkAmanda.PlayAnimation("animation 5");
		text = "Okay Okay. Don't be late tomorrow.";
		effect = "anim/lv5/D/5";
		duration = 3f;
		yield return talkAmanda.ShowPanel(text, effect, duration);

		// outro
		yield return new WaitForSeconds(0.5f);
        talkPlayer.kitModel.MoveOut();
        talkAmanda.kitModel.MoveOut();
        yield return new WaitForSeconds(talkPlayer.kitModel.duration);
        yield return new WaitForSeconds(1f);

		storyPanel.SetActive(false);

		// MAX makes OnFinishRanking lead to Manager.OnViewEnd and then OnModuleEnd, so the level
		// completes instead of going back to the story.
		nextStep = EStoryStep.MAX;
		Manager.viewController.OnFinishRanking();
	}

	public IEnumerator OnMatchPKFail()
	{
		storyPanel.SetActive(true);

		talkPlayer.kitModel.MoveIn();
		yield return new WaitForSeconds(talkPlayer.kitModel.duration);
		
		talkPlayer.PlayAnimation("riley pk  shi bai");
		yield return new WaitForSeconds(0.5f);

		AudioManager.Instance.PlaySoundEffect("anim/lv5/C/2");
		yield return new WaitForSeconds(0.5f);

		talkMaya.kitModel.MoveIn();
		yield return new WaitForSeconds(talkMaya.kitModel.duration);
	
		talkMaya.PlayAnimation("maya pk win");
		yield return new WaitForSeconds(1.5f);
		

		AudioManager.Instance.PlaySoundEffect("anim/lv5/C/maya/1");
		yield return new WaitForSeconds(0.5f);

		yield return new WaitForSeconds(2f);
		talkPlayer.kitModel.MoveOut();
		talkMaya.kitModel.MoveOut();
		yield return new WaitForSeconds(talkPlayer.kitModel.duration);

		yield return new WaitForSeconds(0.5f);

		yield return new WaitForSeconds(0f);
		// On close, OnCloseTryAgain fades to black, hides the story panel and reopens the match
		// layer through the view controller.
		BasePopUp pop = BasePopUp.Show<BasePopUp>("LayerTryAgain");
		pop.onCloseEvent.AddListener(OnCloseTryAgain);
	}

	void OnCloseTryAgain()
	{
		BlockLayer.TransitionFade(Color.black, () => {
			storyPanel.SetActive(false);
			Manager.viewController.SwitchToLayerMatchPK();
		});
	}

    /// <summary>
    /// Starts the win or lose ending coroutine on this component.
    /// </summary>
    public void OnRankingSuccess()
	{
		StartCoroutine(OnMatchPKSuccess());
	}
	
	public void OnRankingFail()
	{
		StartCoroutine(OnMatchPKFail());
	}

	protected override IEnumerator OnFinishStory()
	{
		yield return new WaitForSeconds(0f);
		// Passing true makes the manager run OnStoryEnd after a black fade.
		Manager.OnStoryEnd(true);
	}
}
