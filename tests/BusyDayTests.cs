using System;
using System.IO;
using System.Reflection;
using GalneTor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class BusyDayTests : GameTest
{
	[Fact]
	public void Busy_day_tools_and_mini_games_fill_the_bench_then_the_last_story_ends_the_level()
	{
		var s = Scene();
		StepUntil(() => s.story.nextStep == BaseStoryView.EStoryStep.LAST, 120);
		Host.Step(2f);   // the story hands over to the view and its bench
		Assert.True(s.view.viewPanel.activeSelf);

		Drag(s.tools["ToolMaBu"], 25, s.spots["rag"]);
		Drag(s.tools["ToolTuoBa"], 25, s.spots["mop"]);
		Drag(s.tools["ToolMieHuoQi"], 340, s.spots["fire"]);
		Drag(s.tools["ToolLuoSiDao"], 1, s.spots["camera_collider"]);
		Finish<PuzzleCameraPopupController>(p => p.OnFinish());
		Assert.False(s.bench.IsToolDone("ToolLuoSiDao"));   // the bulb is still broken
		Drag(s.tools["ToolLuoSiDao"], 1, s.spots["bulb_collider"]);
		Finish<WireLinkPopupController>(p => p.OnFinish());
		Drag(s.tools["ToolZhenXian"], 1, s.spots["bag"]);
		Host.Step(1.5f);   // the needle sews along the bag's four points, then goes back
		Finish<FixBagPopupController>(p => p.OnFinish());
		Host.Step(1.5f);

		foreach (var t in s.tools.Keys) Assert.True(s.bench.IsToolDone(t), t);
		Assert.True(s.view.cameraOK.activeSelf && s.view.bulbOK.activeSelf && s.view.bagOK.activeSelf);
		Assert.False(s.view.bagBad.activeSelf);
		StepUntil(() => UnityEngine.Object.FindObjectOfType<PresentPopupController>() != null, 60);
		Assert.Equal(BaseStoryView.EStoryStep.MAX, s.story.nextStep);
		Assert.Equal(4, UnlockManager.instance.GetUnlockMapLevel());
		Assert.Empty(Host.Exceptions);
	}

	// ---- the host's part: the few objects of SceneLevel3 the level touches ----
	class Level { public BusyDayStoryController story; public BusyDayViewController view; public BenchKit bench;
		public System.Collections.Generic.Dictionary<string, UGUIDrag> tools = new(); public System.Collections.Generic.Dictionary<string, Collider2D[]> spots = new(); }

	static Level Scene()
	{
		var canvas = Make.Canvas();
		Opened("SceneLevel3");
		var s = new Level();
		Make.Prefab<PuzzleCameraPopupController>("PuzzleCameraPopup");
		Make.Prefab<WireLinkPopupController>("WireLinkPopup");
		Make.Prefab<FixBagPopupController>("FixBagPopup");
		s.story = Make.Build<BusyDayStoryController>("Story", canvas, c => {
			c.talkPlayer = Talk(c.transform); c.talkMaya = Talk(c.transform);
			c.kitComics = new[] { Make.Add<ActionKit>(), Make.Add<ActionKit>(), Make.Add<ActionKit>(), Make.Add<ActionKit>() };
		});
		s.view = Make.Build<BusyDayViewController>("View", null);
		foreach (var g in new[] { s.view.bagOK, s.view.bulbOK, s.view.cameraOK }) g.SetActive(false);
		s.spots["rag"] = Spots("stain", 4, 0); s.spots["mop"] = Spots("water", 4, -3); s.spots["fire"] = Spots("fire", 2, 3);
		s.spots["camera_collider"] = Spots("camera_collider", 1, -4.5f); s.spots["bulb_collider"] = Spots("bulb_collider", 1, 4.5f);
		s.spots["bag"] = Spots("bag", 1, 6);
		for (int i = 0; i < 4; i++) Make.Go("p" + i, s.spots["bag"][0].transform);
		foreach (var c in s.spots["fire"]) Make.Add<ParticleSystem>("smoke", c.transform);
		var v = s.view;
		var ui = Make.Build<BusyDayUIController>("UI", canvas, u => {
			s.bench = Bench(u, "LayerBench", out var panel);
			s.tools["ToolMaBu"] = Tool(panel, "ToolMaBu", v.OnHoverToolMabu, s.spots["rag"]);
			s.tools["ToolTuoBa"] = Tool(panel, "ToolTuoBa", v.OnHoverToolTuoba, s.spots["mop"]);
			s.tools["ToolMieHuoQi"] = Tool(panel, "ToolMieHuoQi", v.OnHoverToolMieHuoQi, s.spots["fire"]);
			s.tools["ToolLuoSiDao"] = Tool(panel, "ToolLuoSiDao", v.OnHoverToolLuosidao, s.spots["camera_collider"][0], s.spots["bulb_collider"][0]);
			s.tools["ToolZhenXian"] = Tool(panel, "ToolZhenXian", v.OnHoverToolZhenxian, s.spots["bag"]);
		});
		Make.Build<BusyDayManager>("Manager", null, m => { m.storyController = s.story; m.viewController = v; m.uiController = ui; });
		return s;
	}

	/// <summary>The mini-game plays out (its open animation over), then reaches its completion.</summary>
	static void Finish<T>(Action<T> done) where T : BasePopUp
	{
		Host.Step(1f);
		var p = UnityEngine.Object.FindObjectOfType<T>();
		Assert.NotNull(p);
		done(p);
		Host.Step(0.5f);
		Assert.Null(UnityEngine.Object.FindObjectOfType<T>());
	}

	/// <summary>The level's storyboard art and the gift popup exist, and the level was unlocked before.</summary>
	internal static void Opened(string scene)
	{
		Art("storyboard/text.png");
		Make.Prefab<StoryBoardPopup>("StoryBoardPopup", null, 1);
		Make.Prefab<PresentPopupController>("PresentPopup", p => p.gameObject.AddComponent<Animator>());
		PlayerPrefs.SetInt(scene, 1);
	}

	/// <summary>A picture under StreamingAssets.</summary>
	internal static void Art(string path)
	{
		var f = Path.Combine(Application.streamingAssetsPath, path);
		Directory.CreateDirectory(Path.GetDirectoryName(f));
		File.WriteAllBytes(f, new Texture2D(2, 2).EncodeToPNG());
	}

	internal static TalkingKit Talk(Transform p) =>
		Make.Build<TalkingKit>("talk", p, t => Make.Add<LabelKit>("label", (t.kitPanel = Make.Add<ActionKit>("panel", t.transform)).transform));

	/// <summary>A story answer card: a tappable image with its label.</summary>
	internal static ActionKit Answer(Transform p)
	{
		var go = Make.Go("answer", p, true);
		go.AddComponent<Image>();
		go.AddComponent<UITouch>().onTouchClick = new UnityEngine.Events.UnityEvent();
		Make.Add<LabelKit>("label", go.transform);
		return go.AddComponent<ActionKit>();
	}

	internal static void Tap(Component c) => c.GetComponent<UITouch>().OnPointerClick(new PointerEventData(null));

	/// <summary>A bench layer whose tools are done at once (no done animation), as the level's bench holds them.</summary>
	internal static BenchKit Bench(BaseLayerWidget ui, string name, out Transform panel)
	{
		var go = Make.Go(name, ui.transform, true);
		go.AddComponent<ActionKit>();
		var kit = go.AddComponent<BenchKit>();
		panel = Make.Go("toolPanel", go.transform, true).transform;
		Set(kit, "toolPanel", panel.gameObject);
		ui.layerBench = go;
		return kit;
	}

	internal static UGUIDrag Tool(Transform panel, string name, Action<CollisionTriggerTool> hover, params Collider2D[] targets)
	{
		var drag = Part(panel, name, hover, targets);
		var bt = drag.gameObject.AddComponent<BenchTool>();
		Set(bt, "doneItemTemplate", Make.Go("done", drag.transform));
		Set(bt, "doneItemAnim", false);
		return drag;
	}

	/// <summary>A draggable image whose hover over its targets reaches the view's handler (the scene's UnityEvent).</summary>
	internal static UGUIDrag Part(Transform panel, string name, Action<CollisionTriggerTool> hover, params Collider2D[] targets)
	{
		var go = Make.Go(name, panel, true);
		go.AddComponent<Image>();
		var drag = go.AddComponent<UGUIDrag>();
		var t = go.AddComponent<CollisionTriggerTool>();
		t.colliders = targets;
		t.onHoverCollisionsEvt.AddListener(() => hover(t));
		return drag;
	}

	internal static Collider2D[] Spots(string name, int n, float y)
	{
		var r = new Collider2D[n];
		for (int i = 0; i < n; i++) {
			var go = Make.Go(name);
			go.transform.position = new Vector3(-4 + 2.5f * i, y, 0);
			go.AddComponent<SpriteRenderer>();
			var box = go.AddComponent<BoxCollider2D>();
			box.size = Vector2.one;
			r[i] = box;
		}
		return r;
	}

	/// <summary>A finger drags the tool upward, then over each target for some frames, then lets go.</summary>
	internal static void Drag(UGUIDrag d, int frames, params Collider2D[] over)
	{
		var cam = Camera.main;
		Vector2 at = cam.WorldToScreenPoint(d.transform.position);
		var e = new PointerEventData(null) { pressPosition = at - Vector2.up * 20, position = at, delta = Vector2.up * 20, dragging = true };
		d.OnBeginDrag(e);
		foreach (var c in over)
			for (int i = 0; i < frames; i++) {
				e.position = cam.WorldToScreenPoint(c.transform.position);
				d.OnDrag(e);
				Host.Frame();
			}
		if (d) d.OnEndDrag(e);   // a part used up is gone
		Host.Step(0.5f);
	}

	internal static T Set<T>(T o, string field, object v)
	{
		FieldInfo f = null;
		for (var t = o.GetType(); f == null; t = t.BaseType) f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		f.SetValue(o, v);
		return o;
	}
}
