/*
 * Runs the story scenes of this level as coroutine phases. First Maya speaks alone. Then four
 * comic panels slide in, each with a sound effect. Maya speaks again, the player has a dialog, and
 * a last player scene follows. Each phase override sets the inherited text, effect and duration
 * fields before yielding on a TalkingKit's ShowPanel, so lines play strictly one after another.
 * The climax phase switches the scene from the story layer to the game layer. When the story
 * finishes, control goes back to BusyDayManager through OnStoryEnd.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using GalneTor;
using DG.Tweening.Plugins.Options;

public class BusyDayStoryController : BaseStoryView {
    private BusyDayManager	Manager;
    private BusyDayUIController	uiController;

    [Space]
    public GameObject layerModel;
    public GameObject layerComic;
    public GameObject layerStoryView;
    public GameObject layerGameView;

    #region Character Talking kits
    [Space]
    public TalkingKit talkPlayer;
    public TalkingKit talkMaya;
    #endregion

    #region Comic kits
    [Space]
    public ActionKit[] kitComics;
    #endregion

    // Use this for initialization
    void Start () {
        // Manager and uiController are cached here, so OnEnter relies on Start having already run.
        Manager = BusyDayManager.Instance;

        uiController = Manager.uiController;

        // Init Model
        layerModel.SetActive(false);
        layerStoryView.SetActive(true);
    }

    #region Init and Exit
    public override void OnEnter() {
        storyPanel.SetActive(true);
        layerModel.SetActive(true);
        layerStoryView.SetActive(true);

        // The menu steps in here only when the manager wants it in the story view; otherwise the
        // UI controller's game-view start does it.
        if(Manager.showMenuInStoryView)
            uiController.menuKit.StartItemStepIn(0.5f);

        // Runs as a coroutine on this component, so it stops if this GameObject is deactivated.
        StartCoroutine(StartAnim());
    }

    public override void OnExit() {
        storyPanel.SetActive(false);
        layerModel.SetActive(false);
        layerStoryView.SetActive(false);
    }
    #endregion

	#region [StoryFirst (Maya)]
	protected override IEnumerator OnStartAnimFirst() {
		yield return new WaitForSeconds(1.2f);

		// Each MoveIn is followed by a wait of the kit's own duration, so speech starts only after
		// the slide-in ends.
		talkMaya.kitModel.MoveIn();
		yield return new WaitForSeconds(talkMaya.kitModel.duration);

		// Speeds Maya's looping talk animation up by 16 percent for these lines; it is set back to
		// 1 after the last one.
		talkMaya.animModel.timeScale = 1.16f;
        talkMaya.PlayAnimation("animation 1", 0, true);

        // Each line yields on ShowPanel, so the next line starts only when that panel's coroutine
        // finishes.
        text = "Can't believe Farkle asked Riley out for dinner!!";
		effect = "anim/lv3/A/1";
		duration = 3f;
		yield return talkMaya.ShowPanel(text, effect, duration);

		text = "And Amanda seems to like her too! Come on, what's so good about her?";
		effect = string.Empty;
		duration = 5f;
		yield return talkMaya.ShowPanel(text, effect, duration);

		text = "She thinks she can use her stupid little DIY bag to make everyone like her?";
		effect = "anim/lv3/A/2";
		duration = 4.5f;
		yield return talkMaya.ShowPanel(text, effect, duration);

		text = "No Way! Now I'm gonna tell her who is coming first!";
		effect = string.Empty;
		duration = 3.5f;
		yield return talkMaya.ShowPanel (text, effect, duration, true);

		talkMaya.animModel.timeScale = 1;

		yield return new WaitForSeconds(1);

		talkMaya.kitModel.MoveOut();
		yield return new WaitForSeconds(talkMaya.kitModel.duration);

		yield return new WaitForSeconds(0.5f);

		// Every start override ends by yielding to the base implementation, after its own exit
		// animation has finished.
		yield return base.OnStartAnimFirst();
	}

	protected override IEnumerator OnFinishAnimFirst() {
		yield return new WaitForSeconds(0.5f);

		yield return base.OnFinishAnimFirst();
	}
    #endregion

    #region [StoryClimax (Comics)]
    /// <summary>
    /// Each of the four panels slides in, then its sound plays, then a 1 second pause follows; with
    /// a 0.5 s kit duration the phase takes 4 × 1.5 = 6 s before the layers swap.
    /// </summary>
    protected override IEnumerator OnStartAnimSecond() {
        layerComic.SetActive(true);

        var comic = kitComics[0];
        comic.MoveIn();
        yield return new WaitForSeconds(comic.duration);

        AudioManager.Instance.PlaySoundEffect("effect/glass_breaking");
        yield return new WaitForSeconds(1f);

        comic = kitComics[1];
        comic.MoveIn();
        yield return new WaitForSeconds(comic.duration);

        AudioManager.Instance.PlaySoundEffect("effect/explosion");
        yield return new WaitForSeconds(1f);

        comic = kitComics[2];
        comic.MoveIn();
        yield return new WaitForSeconds(comic.duration);

        AudioManager.Instance.PlaySoundEffect("effect/water_splash");
        yield return new WaitForSeconds(1f);

        comic = kitComics[3];
        comic.MoveIn();
        yield return new WaitForSeconds(comic.duration);

        AudioManager.Instance.PlaySoundEffect("effect/bag_rip");
        yield return new WaitForSeconds(1f);

        // The game layer is shown and the story and comic layers are hidden before the base call,
        // not after it.
        layerGameView.SetActive(true);
        layerStoryView.SetActive(false);
        layerComic.SetActive(false);

        yield return base.OnStartAnimSecond();
    }

    protected override IEnumerator OnFinishAnimSecond() {
        yield return new WaitForSeconds(0.5f);

        yield return base.OnFinishAnimSecond();
    }
    #endregion

    #region [StoryEnd (Maya)]
    protected override IEnumerator OnStartAnimThird() {
		talkMaya.kitModel.MoveIn();
		yield return new WaitForSeconds(talkMaya.kitModel.duration);

		// Resets the pose so animation 2 starts from the setup pose rather than from the pose the
		// first phase left behind.
		talkMaya.SetToSetupPose();
		talkMaya.animModel.timeScale = 1f;
        talkMaya.PlayAnimation("animation 2", 0, true);

        text = "Wait and see how she's gonna explain all this to Amanda.";
		effect = "anim/lv3/A/3";
		duration = 4f;
		yield return talkMaya.ShowPanel(text, effect, duration, true);

		yield return new WaitForSeconds(1f);

		// reverseOut is on only for this exit and is cleared after the wait, so later MoveOut
		// calls on the same kit use the normal direction.
		talkMaya.kitModel.reverseOut = true;
		talkMaya.kitModel.MoveOut();
		yield return new WaitForSeconds(talkMaya.kitModel.duration);
		talkMaya.kitModel.reverseOut = false;

		yield return new WaitForSeconds(1f);

		yield return base.OnStartAnimThird();
	}

	protected override IEnumerator OnFinishAnimThird() {
		yield return new WaitForSeconds(0.5f);

		yield return base.OnFinishAnimThird();
	}
    #endregion

    #region [Dialog - Player]
    protected override IEnumerator OnStartAnimFourth() {
		talkPlayer.kitModel.MoveIn();
		yield return new WaitForSeconds(talkPlayer.kitModel.duration);

		// Player animations are named by number, and each dialog line switches to the next one
		// before its panel.
		talkPlayer.PlayAnimation("1", 0, true);

        text = "I think I just saw Maya?";
		effect = "anim/lv3/A/4";
		duration = 1;
		yield return talkPlayer.ShowPanel(text, effect, duration);

		yield return new WaitForSeconds(0.5f);
		talkPlayer.PlayAnimation("2", 0, true);

        text = "OMG! What just happened?";
		effect = "anim/lv3/A/5";
		duration = 2f;
		yield return talkPlayer.ShowPanel(text, effect, duration);

		yield return new WaitForSeconds(0.5f);
		talkPlayer.PlayAnimation("3", 0, true);

        text = "Why is everything broken? And my bag!! I need to fix it!";
		effect = "anim/lv3/A/6";
		duration = 4.5f;
		yield return talkPlayer.ShowPanel(text, effect, duration);

		text = "Otherwise, how can I explain this to Amanda!?";
		effect = string.Empty;
		duration = 2.5f;
		yield return talkPlayer.ShowPanel(text, effect, duration, true);

		yield return new WaitForSeconds(0.5f);

		talkPlayer.kitModel.MoveOut();
		yield return new WaitForSeconds(talkPlayer.kitModel.duration);

		yield return base.OnStartAnimFourth();
	}

	/// <summary>
	/// Unlike the other finish overrides, this one does not yield to the base; it calls FinishStory
	/// directly after 1 s.
	/// </summary>
	protected override IEnumerator OnFinishAnimFourth() {
		yield return new WaitForSeconds(1f);

		FinishStory();
	}
    #endregion

    #region [StoryLastEnd (Player)]
    protected override IEnumerator OnStartAnimLast() {
		// Starting with timeScale 0 freezes the character on animation 4 while it slides in.
		talkPlayer.gameObject.SetActive(true);
		talkPlayer.PlayAnimation("4", 0, true);
		talkPlayer.animModel.timeScale = 0f;

		talkPlayer.kitModel.MoveIn();
		// The two half waits add up to one full kit duration, and the animation resumes only once
		// the slide-in is over.
		yield return new WaitForSeconds(talkPlayer.kitModel.duration / 2f);

		yield return new WaitForSeconds(talkPlayer.kitModel.duration / 2f);
		talkPlayer.animModel.timeScale = 1f;

        text = "Oh thank god it’s on time! Swear to god, I know it’s Maya who did this!";
		effect = "anim/lv3/B/8";
		duration = 4.5f;
		yield return talkPlayer.ShowPanel(text, effect, duration);

		text = "She's been against me since Amanda chose my bag and Farkle asked me out!";
		effect = string.Empty;
		duration = 4.5f;
		yield return talkPlayer.ShowPanel(text, effect, duration, true);

		yield return new WaitForSeconds(0.5f);

		talkPlayer.kitModel.MoveOut();
		yield return new WaitForSeconds(talkPlayer.kitModel.duration);

		yield return new WaitForSeconds(0.5f);

		yield return base.OnStartAnimLast();
	}

	protected override IEnumerator OnFinishAnimLast() {
		yield return new WaitForSeconds(2f);

		FinishStory();
	}
    #endregion

    #region -----------------------------------------
    /// <summary>
    /// The zero wait defers the hand-back to the manager to a later frame.
    /// </summary>
    protected override IEnumerator OnFinishStory() {
        yield return new WaitForSeconds(0);

        Manager.OnStoryEnd();
    }
    #endregion
}
