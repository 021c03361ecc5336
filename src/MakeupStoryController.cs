/*
 * Plays the makeup level's opening monologue by overriding the BaseStoryView hooks. OnEnter shows
 * the story panel and the talking model, optionally steps the menu in, and starts the base
 * StartAnim coroutine. The first-step hook moves the model in, shows four timed lines with their
 * effects, moves the model out and then defers to the base hook. Finishing the story hands control
 * back through Manager.OnStoryEnd. Start caches MakeupManager.Instance, so that instance must be
 * set before Start runs.
 */
using UnityEngine;
using System.Collections;
using GalneTor;

public class MakeupStoryController : BaseStoryView {

	MakeupManager 			Manager;
	MakeupUIController		uiController;

	[Space]
	public TalkingKit 		talkPlayer;

	void Start () {
		Manager = MakeupManager.Instance;
		uiController = Manager.uiController;
	}

	public override void OnEnter(){
		storyPanel.SetActive(true);
		talkPlayer.kitModel.SetActive(true);

		// When this is on, the menu steps in during the story, and MakeupUIController then skips
		// its own step-in.
		if (Manager.showMenuInStoryView) {
			uiController.menuKit.StartItemStepIn ();	
		}

		StartCoroutine(StartAnim());
	}
	
	public override void OnExit(){
		storyPanel.SetActive(false);
		talkPlayer.kitModel.SetActive(false);
	}

	protected override IEnumerator OnStartAnimFirst ()
	{
		yield return new WaitForSeconds(0);
		talkPlayer.kitModel.MoveIn();
		// Waits out the move-in tween before any text appears.
		yield return new WaitForSeconds(talkPlayer.kitModel.duration);
		yield return new WaitForSeconds(0.5f);

		talkPlayer.animModel.timeScale = 0.9f;
		talkPlayer.PlayAnimation("animation");
		text = @"Farkle is asking me out, and I think it’s okay to go since I am still single.";
		effect = "anim/lv1/1";
		duration = 5;
		// The text panel is visible only for the four lines and is hidden again after them.
		talkPlayer.kitPanel.SetActive(true);
		yield return talkPlayer.ShowText(text, effect, duration);

		text = @"And he seems to be quite an interesting person.";
		// The second line plays no effect.
		effect = string.Empty;
		duration = 2;
		yield return talkPlayer.ShowText(text, effect, duration);

		text = @"It won't hurt to know more people if you want to get into the fashion industry, right?";
		effect = "anim/lv1/2";
		duration = 4;
		yield return talkPlayer.ShowText(text, effect, duration);

		text = @"Anyway, dinner is tonight. I need to get ready!";
		effect = "anim/lv1/3";
		duration = 3;
		yield return talkPlayer.ShowText(text, effect, duration);

		yield return new WaitForSeconds(0.5f);
		talkPlayer.kitPanel.SetActive(false);

		yield return new WaitForSeconds(0.5f);
		talkPlayer.kitModel.MoveOut();

		// Waits half the move-out duration (a duration of 1 gives 0.5 s) plus 1 s before the base
		// hook runs.
		yield return new WaitForSeconds(talkPlayer.kitModel.duration * 2 / 4);
		yield return new WaitForSeconds(1);

		yield return base.OnStartAnimFirst();
	}

	protected override IEnumerator OnFinishAnimFirst ()
	{
		yield return new WaitForSeconds(0f);
		yield return base.OnFinishAnimFirst();
	}

	protected override IEnumerator OnFinishStory ()
	{
		yield return new WaitForSeconds(0f);
		Manager.OnStoryEnd();
	}
}
