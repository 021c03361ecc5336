/*
 * Plays the dress-up level end to end: the chat messages are revealed one per hand hint, the
 * towel, hair, dress and shoe tools are dragged onto their drop spots and the bag is clicked. Then
 * two story questions are answered, and the level closes with a present popup and the map unlocked
 * to level 5. Scene builds the story, view, UI bench and manager in that order and returns their
 * handles in a Level, which the test uses for both its input steps and its asserts.
 */
using GalneTor;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static BusyDayTests;
using static Make;

public class DressupTests : GameTest
{
	[Fact]
	public void Dressup_chat_then_towel_hair_dress_shoe_and_bag_then_the_prom_story_ends_the_level()
	{
		// Scene gives the content two hidden messages, so this loop runs twice.
		var s = Scene();
		// Each pass waits for the hand hint before calling ShowNextContent, then checks that
		// message i became active one frame later.
		for (int i = 0; i < s.story.tranContent.childCount; i++) {
			StepUntil(() => s.story.kitHandTips.gameObject.activeSelf, 60);   // the hand points at the phone
			s.story.ShowNextContent();
			Host.Frame();
			Assert.True(s.story.tranContent.GetChild(i).gameObject.activeSelf);
		}
		// The dress-up panel opens only after the whole chat has been shown.
		StepUntil(() => s.view.viewPanel.activeSelf, 30);
		Host.Step(2f);

		// Each tool goes onto the colliders registered for its area in Scene.
		Drag(s.tools["ToolTowel"], 21, s.spots["towel"]);
		Drag(s.tools["ToolHair"], 151, s.spots["hair"]);
		Drag(s.tools["ToolDress"], 1, s.spots["dress"]);
		Drag(s.tools["ToolShoe"], 1, s.spots["shoe"]);
		// The bag is not dragged; its click reaches OnUpdateBagActive through the onToolClick
		// listener wired in Scene.
		s.tools["ToolBag"].GetComponent<BaseTool>().OnPointerClick(new PointerEventData(null));
		Assert.False(s.view.bagDefault.activeSelf);
		// The hair swap hides hair0 and shows hair1, the reverse of the state Scene starts in.
		Assert.True(s.view.hairs[1].gameObject.activeSelf && !s.view.hairs[0].gameObject.activeSelf);
		Assert.True(s.view.dressClone.gameObject.activeSelf && s.view.shoeClone.gameObject.activeSelf);
		Host.Step(1.5f);
		// The key is passed as the assert message, so a failure names the tool that is not done.
		foreach (var t in s.tools.Keys) Assert.True(s.bench.IsToolDone(t), t);

		for (int q = 0; q < 2; q++) {   // Lucas's two questions
			StepUntil(() => s.story.kitHandTips.gameObject.activeSelf, 120);
			Tap(s.story.kitQB);
		}
		// The story step is expected to reach MAX and the unlocked map level to reach 5 once the
		// popup appears.
		StepUntil(() => Object.FindObjectOfType<PresentPopupController>() != null, 120);
		Assert.Equal(BaseStoryView.EStoryStep.MAX, s.story.nextStep);
		Assert.Equal(5, UnlockManager.instance.GetUnlockMapLevel());
		Assert.Empty(Host.Exceptions);
	}

	/// <summary>
	/// Handles the test needs after setup: tools are keyed by tool object name, and spots are keyed
	/// by the area the tools drop onto.
	/// </summary>
	class Level { public DressupStoryController story; public DressupViewController view; public BenchKit bench;
		public System.Collections.Generic.Dictionary<string, BenchTool> tools = new(); public System.Collections.Generic.Dictionary<string, Collider2D[]> spots = new(); }

	/// <summary>
	/// Builds a minimal level 4: the story and UI sit under one canvas, while the view and manager
	/// are separate roots.
	/// </summary>
	static Level Scene()
	{
		var canvas = Make.Canvas();
		Opened("SceneLevel4");
		var s = new Level();
		// The story gets two talkers, the answer setup and a content node with two inactive
		// messages, each holding a head and a text ActionKit.
		s.story = Make.Build<DressupStoryController>("Story", canvas, c => {
			c.talkPlayer = Talker(c.transform); c.talkLucas = Talker(c.transform);
			Answers(c);
			c.tranContent = Make.Go("content", c.transform).transform;
			for (int i = 0; i < 2; i++) {
				var msg = Make.Go("msg" + i, c.tranContent, true);
				Make.Add<ActionKit>("head", msg.transform); Make.Add<ActionKit>("text", msg.transform);
				msg.SetActive(false);
			}
		});
		// The view has a model layer and two hair transforms; hair1 is hidden below, so the hair
		// tool has something to switch.
		s.view = Make.Build<DressupViewController>("View", null, v => {
			v.layerModel = Make.Add<ActionKit>("model", v.transform).gameObject;
			v.hairs = new[] { Make.Go("hair0", v.transform).transform, Make.Go("hair1", v.transform).transform };
		});
		s.view.hairs[1].gameObject.SetActive(false);
		s.spots["towel"] = Spots("spot", 3, 0); s.spots["hair"] = Spots("head", 1, 3);
		s.spots["dress"] = Spots("body", 1, -3); s.spots["shoe"] = Spots("feet", 1, -5);
		var v = s.view;
		var ui = Make.Build<DressupUIController>("UI", canvas, u => {
			s.bench = Bench("LayerBench", u.transform, out var panel);
			u.layerBench = s.bench.gameObject;
			// Each drag tool gets a view hover handler and its own spot colliders.
			s.tools["ToolTowel"] = Tool(panel, "ToolTowel", false, v.OnHoverToolMabu, s.spots["towel"]);
			s.tools["ToolHair"] = Tool(panel, "ToolHair", false, v.OnHoverHair, s.spots["hair"]);
			s.tools["ToolDress"] = Tool(panel, "ToolDress", false, v.OnHoverDress, s.spots["dress"]);
			s.tools["ToolShoe"] = Tool(panel, "ToolShoe", false, v.OnHoverShoe, s.spots["shoe"]);
			// The bag passes no hover handler or spots, so it is used only through its click
			// listener.
			s.tools["ToolBag"] = Tool(panel, "ToolBag", false, null);
			s.tools["ToolBag"].GetComponent<BaseTool>().onToolClick.AddListener(v.OnUpdateBagActive);
		});
		// The manager is built last, so it is linked to story, view and UI controllers that
		// already exist.
		Make.Build<DressupManager>("Manager", null, m => { m.storyController = s.story; m.viewController = v; m.uiController = ui; });
		return s;
	}
}
