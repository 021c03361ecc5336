// Level 2, Dinner (jobs 17, 18): the scene's objects as SceneLevel2 holds them, tools used as a player would.
using System;
using GalneTor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static MakeupTests;
using static Make;

/// <summary>
/// Scene fills these fields, and each test calls Scene first.
/// </summary>
public class DinnerTests : GameTest
{
	DinnerViewController view;
	DinnerUIController ui;
	DinnerStoryController story;
	BenchKit bench;
	Collider2D vaseAt, candleAt, glass1, glass2;

	// ---- the scene (private helpers of this file; the shared bench/tool/drag helpers are MakeupTests') ----

	static SidebarData Node(GameObject tool, string name, Transform parent)
	{
		// Adds SidebarData whose TargetNode starts inactive and carries a SpriteRenderer. The vase
		// check later reads that renderer's sprite texture name.
		var d = tool.AddComponent<SidebarData>();
		d.targetNode = Make.Add<TargetNode>(name, parent);
		d.targetNode.gameObject.AddComponent<SpriteRenderer>();
		d.targetNode.gameObject.SetActive(false);
		return d;
	}

	static Collider2D Glass(string name, Transform parent, Vector2 at)
	{
		// Places three points straight above the glass, 1, 2 and 3 units up. For glass1 at (2, 1)
		// they are (2, 2), (2, 3) and (2, 4).
		var c = Spot(name, parent, at);
		for (int i = 0; i < 3; i++) Make.Go("p" + i, c.transform).transform.position = at + Vector2.up * (i + 1);
		return c;
	}

	/// <summary>The "JuicePopup" prefab: two bottles, two cup slots, spoon and ice (both off), the big cup's collider.</summary>
	static void JuicePopup()
	{
		// Builds a bottle with a tinted "bottle" Image, a "shape" child, a "cap" RectTransform and
		// a "water" ParticleSystem.
		JuiceBottle Bottle(string name, Transform parent, Vector2 at, Color c)
		{
			var b = Make.Go(name, parent, true).AddComponent<JuiceBottle>();
			b.transform.localPosition = at;
			b.itemBottle = Make.Go("bottle", b.transform, true).AddComponent<Image>();
			Make.Go("shape", b.itemBottle.transform, true).AddComponent<Image>();
			b.itemBottle.color = c;
			b.itemCap = (RectTransform)Make.Go("cap", b.transform, true).transform;
			b.water = Make.Add<ParticleSystem>("water", b.transform);
			return b;
		}
		// Adds an Image, a UGUIDrag and a CollisionTriggerTool aimed at the cup, and enables the
		// drag and the trigger together according to on.
		CollisionTriggerTool Drags(GameObject go, Collider2D cup, bool on)
		{
			go.AddComponent<Image>();
			var d = go.AddComponent<UGUIDrag>();
			var t = go.AddComponent<CollisionTriggerTool>();
			t.colliders = new[] { cup };
			d.enabled = t.enabled = on;
			return t;
		}
		Make.Prefab<JuicePopupController>("JuicePopup", p => {
			// The big cup's collider sits at local (0, 1), with four points 0.2 apart along x.
			var cup = Spot("cupCollider", p.transform, new Vector2(0, 1));
			for (int i = 0; i < 4; i++) Make.Go("p" + i, cup.transform).transform.localPosition = new Vector3(i * 0.2f, 1, 0);
			p.cupBig = Bottle("cupBig", p.transform, new Vector2(0, 0), Color.white);
			// The two slots start inactive under cupBig. The juice test expects their colours to
			// be red and then blue after the pours.
			p.itemSelecteds = new[] { Bottle("slot1", p.cupBig.transform, Vector2.zero, Color.white), Bottle("slot2", p.cupBig.transform, Vector2.zero, Color.white) };
			foreach (var s in p.itemSelecteds) s.gameObject.SetActive(false);
			// The bottles at (-3, -3) and (-2, -3) can be dragged at once. The spoon and the ice
			// start disabled and are dragged in MixJuice only after both bottles.
			Drags(Bottle("red", p.transform, new Vector2(-3, -3), Color.red).gameObject, cup, true);
			Drags(Bottle("blue", p.transform, new Vector2(-2, -3), Color.blue).gameObject, cup, true);
			p.spoon = (RectTransform)Drags(Make.Go("spoon", p.transform, true), cup, false).transform;
			p.spoon.localPosition = new Vector3(2, -3, 0);
			p.ice = Drags(Make.Go("ice", p.transform, true), cup, false);
			p.ice.transform.localPosition = new Vector3(3, -3, 0);
		}, 1);
	}

	/// <summary>Wires the popup's hover UnityEvents to its handlers, as its prefab does.</summary>
	static void WireJuice(JuicePopupController pop)
	{
		// The true argument includes inactive children. The handler is picked by object name, so
		// "spoon" and "ice" must match the names JuicePopup gives; anything else counts as a
		// bottle.
		foreach (var t in pop.GetComponentsInChildren<CollisionTriggerTool>(true)) {
			var tool = t;
			if (t.name == "spoon") t.onHoverCollisionsEvt.AddListener(() => pop.OnHoverSpoonAndBigCug(tool));
			else if (t.name == "ice") t.onHoverCollisionsEvt.AddListener(() => pop.OnHoverIceAndBigCug(tool));
			else t.onHoverCollisionsEvt.AddListener(() => pop.OnHoverBottleAndBigCup(tool));
		}
	}

	void Scene()
	{
		PlayerPrefs.SetInt("SceneLevel2", 1);   // opened by a video in an earlier session
		Make.Camera();
		var canvas = Make.Canvas();
		// Only icon 1 and image 1 of the vase exist. The level test picks "Item_1".
		Png("storyboard/text.png");
		Png("comm/button/reset_item.png");
		Png("vase/icon/1.png");
		Png("vase/1.png");
		Make.Prefab<StoryBoardPopup>("StoryBoardPopup", null, 1);
		Make.Prefab<PhonePopupController>("PhonePopup");
		Make.Prefab<PresentPopupController>("PresentPopup", p => p.gameObject.AddComponent<Animator>(), 2);
		JuicePopup();

		story = Make.Build<DinnerStoryController>("Story", null, null, 3);
		// Each talk panel gets a LabelKit child. kitCake starts inactive, and the level test waits
		// for it to come on.
		foreach (var t in new[] { story.talkPlayer, story.talkFarkle, story.talkFarkleWaiter, story.talkLabel })
			Make.Go("label", t.kitPanel.transform, true).AddComponent<LabelKit>();
		story.kitCake.SetActive(false);
		var world = Make.Go("World").transform;
		vaseAt = Spot("table", world, new Vector2(-2, 1));
		// Four points stack above the table spot, from y = 1 to y = 1.3 in steps of 0.1.
		for (int i = 0; i < 4; i++) Make.Go("p" + i, vaseAt.transform).transform.position = new Vector3(-2, 1 + i * 0.1f);
		candleAt = Spot("candles", world, new Vector2(0, 1));
		glass1 = Glass("guozhi1", world, new Vector2(2, 1));
		glass2 = Glass("guozhi2", world, new Vector2(3, 1));

		view = Make.Build<DinnerViewController>("View");
		ui = Make.Build<DinnerUIController>("UI", canvas, u => {
			bench = Bench("LayerBench", canvas, out var panel);
			bench.gameObject.SetActive(false);
			u.layerBench = bench.gameObject;
			u.layerSidebar = Make.Go("layerSidebar", canvas, true);
			u.layerSidebar.AddComponent<ActionKit>();
			u.layerSidebar.SetActive(false);
			u.sidebarKit = Make.Go("sidebar", u.layerSidebar.transform, true).AddComponent<SidebarKit>();
			var icon = Make.Go("IconTemplate", canvas, true);
			icon.AddComponent<ToolIconButton>();
			Make.Go("Icon", icon.transform, true).AddComponent<Image>();

			var vase = Tool("ToolHuaping", panel, new Vector2(-4, -3), vaseAt, t => view.OnHoverSidebarNode(t), false);
			var vd = Node(vase.gameObject, "vase", world);
			vd.template = icon.transform;
			vd.targetNode.iconFormat = "vase/icon/{0}.png";
			vd.targetNode.imageFormat = "vase/{0}.png";
			var candle = Part(panel, "ToolLazhu", view.OnHoverLazhu, candleAt);
			candle.transform.localPosition = new Vector3(-3, -3);
			Node(candle.gameObject, "candleNode", world);
			// The lighter starts inactive, and the view keeps it. The test checks that it is
			// active after the candle drop.
			var lighter = Tool("ToolDahuoji", panel, new Vector2(-3, -3), candleAt, t => view.OnHoverDaHuoJi(t));
			Node(lighter.gameObject, "fire", world);
			lighter.gameObject.SetActive(false);
			view.toolDahuoji = lighter.gameObject;
			// The juice tool is a Button, not a draggable. Its click opens the juice popup, which
			// MixJuice triggers by invoking onClick.
			var juice = Make.Go("ToolGuozhi", panel, true).AddComponent<Button>();
			juice.transform.localPosition = new Vector3(-2, -3);
			juice.onClick.AddListener(() => view.OnClickGuoZhiTiaoPei(juice.gameObject));
			view.toolGuozhi = juice.gameObject;
			var beizi = Tool("ToolBeizi", panel, new Vector2(-2, -3), glass1, t => view.OnHoverGuozhiAndBeizi(t));
			// The colliders set by Tool are replaced by both glasses, which the test fills in
			// order.
			beizi.colliders = new[] { glass1, glass2 };
			beizi.gameObject.SetActive(false);
			view.toolBeizi = beizi.gameObject;
			var phone = BenchItem("ToolShouji", panel, new Vector2(-1, -3)).gameObject.AddComponent<Button>();
			phone.onClick.AddListener(() => view.OnClickPhone(phone.gameObject));
		});
		Make.Build<DinnerManager>("DinnerManager", null, m => {
			m.storyController = story; m.viewController = view; m.uiController = ui;
		});
	}

	/// <summary>The juice tool clicked, then the popup played: both bottles, the spoon, the ice, each onto the big cup.</summary>
	JuicePopupController MixJuice()
	{
		// Clicks the juice tool, then finds the popup and wires its events after one second,
		// because the prefab from JuicePopup has no listeners. Red, blue, spoon and ice are
		// dragged in that order, with 3.5 s after each.
		view.toolGuozhi.GetComponent<Button>().onClick.Invoke();
		Host.Step(1);
		var pop = Find<JuicePopupController>();
		WireJuice(pop);
		var cup = pop.transform.Find("cupCollider");
		foreach (var tool in new Component[] { pop.transform.Find("red"), pop.transform.Find("blue"), pop.spoon, pop.ice }) {
			Drag(tool, 2, cup);
			Host.Step(3.5f);
		}
		return pop;
	}

	/// <summary>
	/// Returns the first object of type T that FindObjectOfType finds.
	/// </summary>
	static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

	[Fact]
	public void Level2_story_then_vase_candle_juice_glasses_and_phone_end_the_level_after_story_two()
	{
		Scene();
		StepUntil(() => bench.gameObject.activeSelf, 40);
		Host.Step(2);
		// When the bench first appears, the story's next step is SECOND.
		Assert.Equal(BaseStoryView.EStoryStep.SECOND, story.nextStep);
		// vase: onto the table, a sidebar of vases, one picked, Done
		Drag(bench.GetTool("ToolHuaping"), 2, vaseAt);
		Host.Step(2.5f);
		Assert.True(ui.layerSidebar.activeSelf);
		// Clicks the "Item_1" button directly, with a PointerEventData whose event system is null.
		Array.Find(ui.sidebarKit.GetComponentsInChildren<ToolIconButton>(), b => b.name == "Item_1").OnPointerClick(new PointerEventData(null));
		Host.Step(1);
		ui.OnClickSidebarDone();
		Host.Step(2);
		Assert.True(bench.IsToolDone("ToolHuaping"));
		Assert.Equal("vase/1.png", bench.GetTool("ToolHuaping").GetComponent<SidebarData>().targetNode.GetComponent<SpriteRenderer>().sprite.texture.name);
		// candle onto the table, then the lighter that takes its place
		Drag(((Transform)bench.transform.Find("toolPanel")).Find("ToolLazhu"), 2, candleAt);
		Host.Step(0.5f);
		Assert.True(view.toolDahuoji.activeSelf);
		Drag(view.toolDahuoji.transform, 2, candleAt);
		Host.Step(0.5f);
		Assert.True(bench.IsToolDone("ToolDahuoji"));
		Assert.True(bench.GetTool("ToolDahuoji").GetComponent<SidebarData>().targetNode.gameObject.activeSelf);
		// juice mixed, then poured into both glasses
		MixJuice();
		Host.Step(4);
		Assert.True(view.toolBeizi.activeSelf);
		Drag(view.toolBeizi.transform, 2, glass1);
		Host.Step(2.5f);
		Drag(view.toolBeizi.transform, 2, glass2);
		Host.Step(3.5f);
		Assert.True(bench.IsToolDone("ToolBeizi"));
		// The second glass ends fully opaque once both glasses are filled.
		Assert.Equal(1f, view.colorGuozhi2.color.a);
		// phone: its popup hides the bench; finished, the bench is back and the level goes on to story two
		bench.GetTool("ToolShouji").GetComponent<Button>().onClick.Invoke();
		Host.Step(1);
		// The phone popup hides the bench until OnFinish, and the tool is marked done 1.5 s later.
		Assert.False(bench.gameObject.activeSelf);
		Find<PhonePopupController>().OnFinish();
		Host.Step(1.5f);
		Assert.True(bench.IsToolDone("ToolShouji"));
		StepUntil(() => story.kitCake.gameObject.activeSelf, 20);
		StepUntil(() => Find<PresentPopupController>() != null, 60);
		Assert.Equal(BaseStoryView.EStoryStep.MAX, story.nextStep);
		// The level ends with map level 3 unlocked, after the cake and then the present popup.
		Assert.Equal(3, UnlockManager.instance.GetUnlockMapLevel());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void Juice_popup_pours_both_bottles_stirs_adds_ice_and_hands_the_mixed_colour_to_the_glass()
	{
		Scene();
		StepUntil(() => bench.gameObject.activeSelf, 40);
		var pop = MixJuice();
		Assert.Equal(Color.red, pop.itemSelecteds[0].color);
		Assert.Equal(Color.blue, pop.itemSelecteds[1].color);
		// The ice ends up as a child of cupBig.
		Assert.Same(pop.cupBig.transform, pop.ice.transform.parent);
		Host.Step(2);
		Assert.Null(Find<JuicePopupController>());
		var c = view.toolBeiziColor.color;
		// The expected colour is the midpoint of red (1, 0, 0) and blue (0, 0, 1), which is (0.5,
		// 0, 0.5). r and b may differ by up to 0.01, and g must be exactly 0.
		Assert.True(Math.Abs(c.r - 0.5f) < 0.01f && c.g == 0f && Math.Abs(c.b - 0.5f) < 0.01f, c.ToString());
		Assert.False(view.toolGuozhi.activeSelf);
		Assert.True(view.toolBeizi.activeSelf);
		// The first glass is still empty in this test, so its alpha is 0.
		Assert.Equal(0f, view.colorGuozhi1.color.a);
		Assert.Empty(Host.Exceptions);
	}
}
