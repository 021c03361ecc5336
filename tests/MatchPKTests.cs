/*
 * Plays the match PK level from start to end. Scene() builds the level, the test uses the top tool
 * to pick an item from its sidebar, and then Vote runs five rounds twice. The first play ends in
 * the ranking and a try-again popup; closing that popup starts a second play that wins, ends the
 * level and unlocks map level 6. Level carries the parts the helpers share, including the last
 * voted card, which persists across both Vote calls.
 */
using System.Reflection;
using GalneTor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static BusyDayTests;
using static Make;

public class MatchPKTests : GameTest
{
	[Fact]
	public void Match_pk_dress_vote_five_rounds_lose_the_ranking_try_again_win_and_end_the_level()
	{
		var s = Scene();
		StepUntil(() => s.view.viewPanel.activeSelf && s.bench.uiShowed, 90);
		Host.Step(1.5f);
		s.top.GetComponent<BaseTool>().OnPointerClick(new PointerEventData(null));   // the tool opens its sidebar
		Host.Step(1.5f);
		var icon = s.ui.sidebarKit.GetComponentInChildren<ToolIconButton>();
		Assert.NotNull(icon);
		icon.OnPointerClick(new PointerEventData(null));
		s.ui.OnClickSidebarDone();
		// After Done, the test waits up to 10 s for the tool to count as done and for the next
		// button to show.
		StepUntil(() => s.bench.IsToolDone("ToolTop") && s.ui.kitNext.gameObject.activeSelf, 10);
		s.ui.OnClickBtnNext();

		Vote(s);   // the first play: the ranking caps the player's wins at two
		// Five rounds leave five items in listPKItem.
		Assert.Equal(5, s.layer.listPKItem.Count);
		StepUntil(() => Object.FindObjectOfType<RankingPopupController>() != null, 60);
		// The exact-type check skips any BasePopUp subclass, so only the plain popup made from
		// LayerTryAgain matches. That popup must also be enabled and fully scaled in.
		StepUntil(() => Object.FindObjectOfType<BasePopUp>() is BasePopUp p && p.GetType() == typeof(BasePopUp) && p.enabled && p.transform.localScale.x == 1, 60);
		Assert.NotEqual(BaseStoryView.EStoryStep.MAX, s.story.nextStep);
		Object.FindObjectOfType<BasePopUp>().Close();   // "Try Again"

		Vote(s);   // the second play wins more than half the rounds
		// More than two of the five items above 50 percent means at least three wins.
		Assert.True(s.layer.listPKItem.FindAll(i => i.Percent > 50).Count > 2);
		StepUntil(() => Object.FindObjectOfType<PresentPopupController>() != null, 90);
		Assert.Equal(BaseStoryView.EStoryStep.MAX, s.story.nextStep);
		Assert.Equal(6, UnlockManager.instance.GetUnlockMapLevel());
		Assert.Empty(Host.Exceptions);
	}

	/// <summary>Five rounds: each time two new cards are up, the player votes for the left one.</summary>
	static void Vote(Level s)
	{
		// Each round waits up to 60 s for a left card that is not the last one voted and whose
		// vote kit has scaled past 0.9. This way no card gets two votes and no vote lands before
		// its button is up.
		for (int r = 0; r < 5; r++) {
			MatchPKItem card = null;
			StepUntil(() => (card = s.layer.panelLeft.GetComponentInChildren<MatchPKItem>()) != null && card != s.voted
				&& card.kitVote.transform.localScale.x > 0.9f, 60);
			(s.voted = card).OnClickVote();
			Host.Frame();
		}
	}

	class Level { public MatchPKStoryController story; public MatchPKViewController view; public MatchPKUIController ui; public MatchPKLayer layer; public BenchKit bench; public BenchTool top; public MatchPKItem voted; }

	static Level Scene()
	{
		// playIndex is static and private, so it is set by reflection. Zero makes the first Vote
		// the first play, the one whose ranking caps the player's wins.
		typeof(MatchPKLayer).GetField("playIndex", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);   // a new process
		var canvas = Make.Canvas();
		Opened("SceneLevel5");
		Png("pk/1.png");
		Make.Prefab<RankingPopupController>("LayerRanking");
		Make.Prefab<BasePopUp>("LayerTryAgain");
		Make.Prefab<MatchPKItem>("MatchPKItem", i => {
			i.kitModel = Make.Add<ActionKit>("model", i.transform);
			var m = Make.Add<MatchPKModel>("pkModel", i.kitModel.transform);
			// Empty arrays, not nulls, are given for the model's targets and preloads.
			m.targets = new TargetNode[0]; m.preloads = new PreloadKit[0];
		}, 1);
		var s = new Level();
		s.story = Make.Build<MatchPKStoryController>("Story", canvas, c => {
			c.talkPlayer = Talker(c.transform); c.talkAmanda = Talker(c.transform); c.talkMaya = Talker(c.transform); c.talkAmandaPK = Talker(c.transform);
			c.numResult = Kits(c.transform, 3);
		});
		s.view = Make.Build<MatchPKViewController>("View", null, v => {
			v.numResult = Kits(v.transform, 3);
			s.layer = Make.Build<MatchPKLayer>("layerMatchPKPanel", v.transform, l => l.itemPass = new[] { Make.Add<Toggle>(), Make.Add<Toggle>() });
			v.layerMatchPKPanel = s.layer.gameObject;
		});
		var v = s.view;
		s.ui = Make.Build<MatchPKUIController>("UI", canvas, u => {
			s.bench = Bench("LayerBench", u.transform, out var panel);
			u.layerBench = s.bench.gameObject;
			s.top = Tool(panel, "ToolTop", true, null);   // its done mark flies in once back on the bench
			var data = s.top.gameObject.AddComponent<SidebarData>();
			data.pathResetIcon = null;
			data.targetNode = Make.Add<TargetNode>("top", v.transform);
			data.targetNode.iconFormat = "pk/{0}.png";
			data.template = Make.Go("icon", null, true).transform;
			data.template.gameObject.AddComponent<ToolIconButton>();
			Make.Add<Image>("Icon", data.template);
			// This listener is what the click on the tool at the start of the test sets off.
			s.top.GetComponent<BaseTool>().onToolClick.AddListener(() => v.SwitchToSidebar(data));
			u.layerSidebar = Make.Add<ActionKit>("LayerSidebar", u.transform).gameObject;
			u.sidebarKit = Make.Add<SidebarKit>("sidebar", u.layerSidebar.transform);
			u.sidebarKit.GetComponent<ScrollRect>().horizontal = false;
			u.sidebarKit.GetComponent<ScrollRect>().vertical = true;
		});
		// The manager is built last, once every controller it is given exists.
		Make.Build<MatchPKManager>("Manager", null, m => { m.storyController = s.story; m.viewController = v; m.uiController = s.ui; });
		return s;
	}

	/// <summary>
	/// Makes n ActionKits named kit0, kit1 and so on under p; each numResult gets three of them.
	/// </summary>
	static ActionKit[] Kits(Transform p, int n)
	{
		var r = new ActionKit[n];
		for (int i = 0; i < n; i++) r[i] = Make.Add<ActionKit>("kit" + i, p);
		return r;
	}
}
