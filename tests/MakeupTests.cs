// Level 1, Makeup (jobs 15, 16): the scene's objects as SceneLevel1 holds them, tools used as a player would.
using System;
using System.IO;
using System.Reflection;
using GalneTor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Make;

/// <summary>
/// Builds SceneLevel1's objects in Scene and plays them with Make's Drag and taps; view and ui are
/// kept for both tests' asserts.
/// </summary>
public class MakeupTests : GameTest
{
	MakeupViewController view;
	MakeupUIController ui;
	/// <summary>
	/// The world points each tool must be dragged over, all at x = 0: hair y 3, mouth 2, neck 1,
	/// dress 0, shoe -3.
	/// </summary>
	Collider2D hairAt, mouthAt, dressAt, shoeAt, neckAt;

	// ---- the scene (private helpers of this file) ----

	/// <summary>A bench tool whose done mark plays at once.</summary>
	internal static BenchTool BenchItem(string name, Transform panel, Vector2 at, bool markAtOnce = true)
	{
		var go = Make.Go(name, panel, true);
		go.transform.localPosition = at;
		// The BenchTool is added before its fields are set, and the done mark stays a hidden
		// template under it.
		var bt = go.AddComponent<BenchTool>();
		var mark = Make.Go("doneMark", go.transform, true);
		mark.SetActive(false);
		Set(bt, "doneItemTemplate", mark);
		// markAtOnce, true by default, sets doneAnimImmediately.
		Set(bt, "doneAnimImmediately", markAtOnce);
		return bt;
	}

	/// <summary>A dragged bench tool at a panel point: its hover UnityEvent wired to the view's handler over the target collider.</summary>
	internal static CollisionTriggerTool Tool(string name, Transform panel, Vector2 at, Collider2D target, Action<CollisionTriggerTool> onHover, bool markAtOnce = true)
	{
		// Make.Tool sets doneItemAnim to true, then doneAnimImmediately comes from markAtOnce; Set
		// returns its object, so the calls chain.
		var t = Set(Make.Tool(panel, name, true, onHover, target), "doneAnimImmediately", markAtOnce);
		t.transform.localPosition = at;
		// Callers drag the returned CollisionTriggerTool, or take its BenchTool with GetComponent.
		return t.GetComponent<CollisionTriggerTool>();
	}

	/// <summary>A sidebar's data: its target node (a sprite) and an icon template, with icon 1 and image 1 shipped.</summary>
	static SidebarData Data(string name, Transform parent, Transform nodeParent, Transform template)
	{
		var d = Make.Add<SidebarData>(name, parent);
		d.template = template;
		d.targetNode = Make.Add<TargetNode>(name + "Node", nodeParent);
		d.targetNode.gameObject.AddComponent<SpriteRenderer>();
		// Only index 1 is written: for "LipstickTool" that is LipstickTool/icon/1.png and
		// LipstickTool/1.png, matching the "Item_1" icon that ClickIcon taps.
		d.targetNode.iconFormat = name + "/icon/{0}.png";
		d.targetNode.imageFormat = name + "/{0}.png";
		Png(name + "/icon/1.png");
		Png(name + "/1.png");
		return d;
	}

	/// <summary>The "MakeupMouthPopup" prefab: painter, sticker box and texture node in the layer it leaves behind.</summary>
	static void MouthPopup()
	{
		Png("comm/button/reset_item.png");
		Make.Prefab<LisptickPopupController>("MakeupMouthPopup", p => {
			// The UI controller is filled by hand at depth 1 so its sidebarKit exists before it
			// becomes the popup's sidebar.
			var u = p.gameObject.AddComponent<LisptickUIController>();
			Make.Fill(u, 1);
			p.sidebar = u.sidebarKit;
			// After close, the sticker test finds this layer under the view's layerMakeup, scaled
			// to 0.25.
			p.layerLipstick = Make.Go("layerLipstick", p.transform);
			p.lisptickPaint = Make.Add<RenderTexturePainter>("paint", p.layerLipstick.transform);
			p.mouthlight = Make.Add<SpriteRenderer>("mouthlight", p.layerLipstick.transform);
			p.pasterContainer = Make.Go("pasters", p.layerLipstick.transform).transform;
			p.mouthContainer = Make.Go("mouth", p.layerLipstick.transform).transform;
			Make.Add<BoxCollider2D>("lips", p.mouthContainer).gameObject.layer = LayerMask.NameToLayer("UI");
			// One icon template, a ToolIconButton with an "Icon" image child, is shared by all
			// three sidebars.
			var icon = Make.Go("IconTemplate", p.transform, true);
			icon.AddComponent<ToolIconButton>();
			Make.Go("Icon", icon.transform, true).AddComponent<Image>();
			// Lipstick is the first data; the paster and texture data are reached by name in
			// ClickIcon.
			p.firstData = Data("LipstickTool", p.transform, p.layerLipstick.transform, icon.transform);
			Data("PasterTool", p.transform, p.layerLipstick.transform, icon.transform);
			Data("TextureTool", p.transform, p.layerLipstick.transform, icon.transform);
		}, 1);
	}

	/// <summary>
	/// Camera and canvas come first so UI has a parent; MakeupManager comes last so its setup links
	/// controllers already built.
	/// </summary>
	void Scene()
	{
		Make.Camera();
		var canvas = Make.Canvas();
		Png("storyboard/text.png");
		Make.Prefab<StoryBoardPopup>("StoryBoardPopup", null, 1);
		MouthPopup();
		Make.Prefab<PuzzleBagPopupController>("PuzzleBagPopup");
		Make.Prefab<PresentPopupController>("PresentPopup", p => p.gameObject.AddComponent<Animator>(), 2);

		// Depth 3 fills the story's references three levels deep, so talkPlayer's panel exists to
		// take a label.
		var talk = Make.Build<MakeupStoryController>("Story", null, null, 3);
		Make.Go("label", talk.talkPlayer.kitPanel.transform, true).AddComponent<LabelKit>();
		var model = Make.Build<MakeupModel>("Model", null, m => m.gameObject.AddComponent<ActionKit>());
		var world = Make.Go("World").transform;
		hairAt = Spot("hair", world, new Vector2(0, 3));
		mouthAt = Spot("mouth", world, new Vector2(0, 2));
		dressAt = Spot("dress", world, new Vector2(0, 0));
		shoeAt = Spot("shoe", world, new Vector2(0, -3));
		neckAt = Spot("neck", world, new Vector2(0, 1));

		view = Make.Build<MakeupViewController>("View", null, v => {
			v.hairs = new Transform[3];
			// Only hair0 starts active; the first test expects hairs[2] active after one long
			// hover.
			for (int i = 0; i < 3; i++) { v.hairs[i] = Make.Go("hair" + i, world).transform; v.hairs[i].gameObject.SetActive(i == 0); }
			v.proBar = Make.Build<ProgressBar>("proBar", canvas, b => {
				b.bar = (RectTransform)Make.Go("bar", b.transform, true).transform;
				b.lights = (RectTransform)Make.Go("lights", b.transform, true).transform;
				b.probar = (RectTransform)Make.Go("probar", b.transform, true).transform;
			});
			// Both necklaces start hidden; after the necklace tool the first test expects the one
			// at index 1 shown.
			v.itemNecklaces = new[] { Make.Go("n1", world), Make.Go("n2", world) };
			foreach (var n in v.itemNecklaces) n.SetActive(false);
		});
		ui = Make.Build<MakeupUIController>("UI", canvas, u => {
			// Both benches start inactive and layerBench starts as benchFirst; once the first
			// bench is done it must become benchSecond.
			var first = Bench("BenchFirst", canvas, out var p1);
			var second = Bench("BenchSecond", canvas, out var p2);
			second.gameObject.SetActive(false);
			first.gameObject.SetActive(false);
			u.layerBench = u.benchFirst = first.gameObject;
			u.benchSecond = second.gameObject;
			u.layerModel = model;
			// Hair and lipstick go on the first bench's panel, dress, shoe, necklace and bag on
			// the second.
			Tool("ToolHair", p1, new Vector2(-4, -3), hairAt, t => view.OnHoverHair(t));
			view.toolLipstick = Tool("Lipstick", p1, new Vector2(-3, -3), mouthAt, t => view.OnHoverSidebarNode(t)).GetComponent<BenchTool>();
			Tool("ToolDress", p2, new Vector2(-4, -3), dressAt, t => view.OnHoverDress(t));
			Tool("ToolShoe", p2, new Vector2(-3, -3), shoeAt, t => view.OnHoverShoe(t));
			Tool("ToolNecklace", p2, new Vector2(-2, -3), neckAt, t => view.OnHoverNecklace(t));
			// The bag is tapped, not dragged: its Button click calls OnClickToolBag.
			var bag = BenchItem("ToolBag", p2, new Vector2(-1, -3)).gameObject.AddComponent<Button>();
			bag.onClick.AddListener(() => view.OnClickToolBag(bag.gameObject));
		});
		Make.Build<MakeupManager>("MakeupManager", null, m => {
			m.storyController = talk; m.viewController = view; m.uiController = ui; m.modelController = model;
		});
	}

	[Fact]
	public void Level1_story_then_both_benches_done_by_tools_ends_the_level_with_a_gift()
	{
		Scene();
		// Waits up to 40 for the first bench after the story, then 2 more seconds.
		StepUntil(() => ui.benchFirst.activeSelf, 40);
		Host.Step(2);
		// comb: three hair stages on one long hover, then back
		Drag(ui.benchFirst.GetComponent<BenchKit>().GetTool("ToolHair"), 160, hairAt);
		// 160 frames over the hair reach the third stage and a full progress bar of 1.
		Assert.True(view.hairs[2].gameObject.activeSelf);
		Assert.Equal(1f, view.proBar.progress);
		Host.Step(1);
		Assert.True(ui.IsToolDone("ToolHair"));
		// lipstick: onto the mouth, the popup opens; its close leaves the lips on the face
		Drag(view.toolLipstick, 2, mouthAt);
		Host.Step(2);
		var mouth = UnityEngine.Object.FindObjectOfType<LisptickPopupController>();
		mouth.Close();
		Host.Step(1);
		Assert.True(view.toolLipstick.IsDone);
		Assert.NotNull(view.layerMakeup.Find("layerLipstick"));
		// all of the first bench done: the second bench and the dressed model
		Host.Step(3);
		Assert.Same(ui.benchSecond, ui.layerBench);
		Assert.True(ui.benchSecond.activeSelf);
		var kit = ui.benchSecond.GetComponent<BenchKit>();
		Drag(kit.GetTool("ToolDress"), 2, dressAt);
		Drag(kit.GetTool("ToolShoe"), 2, shoeAt);
		Drag(kit.GetTool("ToolNecklace"), 2, neckAt);
		Host.Step(3);
		Assert.True(view.dressClone.gameObject.activeSelf && view.shoeClone.gameObject.activeSelf);
		Assert.True(view.itemNecklaces[1].activeSelf);
		Assert.True(kit.IsToolDone("ToolDress") && kit.IsToolDone("ToolShoe") && kit.IsToolDone("ToolNecklace"));
		// bag: its puzzle popup, finished
		kit.GetTool("ToolBag").GetComponent<Button>().onClick.Invoke();
		Host.Step(1);
		// Finishing the puzzle marks the bag done and removes its popup.
		UnityEngine.Object.FindObjectOfType<PuzzleBagPopupController>().OnFinish();
		Host.Step(1);
		Assert.True(kit.IsToolDone("ToolBag"));
		Assert.Null(UnityEngine.Object.FindObjectOfType<PuzzleBagPopupController>());
		// the level ends: level 2 opened, the gift shown
		StepUntil(() => UnityEngine.Object.FindObjectOfType<PresentPopupController>() != null, 10);
		// Level 1 complete unlocks level 2.
		Assert.Equal(2, UnlockManager.instance.GetUnlockMapLevel());
		Assert.Empty(Host.Exceptions);
	}

	static Color Pixel(RenderTexture rt, int x, int y)
	{
		// Makes the render texture active and copies all its pixels into a new texture of the same
		// size before reading (x, y); RenderTexture.active is left set.
		RenderTexture.active = rt;
		var t = new Texture2D(rt.width, rt.height);
		t.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
		return t.GetPixel(x, y);
	}

	static void ClickIcon(LisptickPopupController pop, string data)
	{
		// With null, the sidebar already shown (the first, lipstick) stays; otherwise the named
		// SidebarData child's sidebar is shown.
		if (data != null) pop.ReshowSidebar(pop.transform.Find(data).GetComponent<SidebarData>());
		Host.Step(1);
		var icons = pop.sidebar.GetComponentsInChildren<ToolIconButton>();
		// After a second's step fills the sidebar, taps the icon named "Item_1".
		Array.Find(icons, b => b.name == "Item_1").OnPointerClick(new PointerEventData(null));
		Host.Step(0.5f);
	}

	[Fact]
	public void Lipstick_popup_paints_lips_adds_a_sticker_and_a_texture_and_leaves_them_on_the_face()
	{
		Scene();
		StepUntil(() => ui.benchFirst.activeSelf, 40);
		Host.Step(2);
		Drag(view.toolLipstick, 2, mouthAt);
		Host.Step(1.5f);
		var pop = UnityEngine.Object.FindObjectOfType<LisptickPopupController>();
		ClickIcon(pop, null);       // the first sidebar: lipstick colour 1
		var rt = pop.lisptickPaint.renderTexture;
		// A press at (512, 384), a move to (530, 384) and a release: one stroke over three frames.
		Input.SetMouse(new Vector3(512, 384), true);
		Host.Frame();
		Input.SetMouse(new Vector3(530, 384), true);
		Host.Frame();
		Input.SetMouse(new Vector3(530, 384), false);
		Host.Frame();
		ClickIcon(pop, "PasterTool");
		ClickIcon(pop, "TextureTool");
		pop.Close();
		Host.Step(1);

		var layer = view.layerMakeup.Find("layerLipstick");
		// Only x and y of the scale are compared; z is replaced by 0.25.
		Assert.Equal(Vector3.one * 0.25f, new Vector3(layer.localScale.x, layer.localScale.y, 0.25f));
		var lips = Pixel(rt, 256, 256);
		Assert.True(lips.r > 0.9f && lips.g < 0.05f && lips.b > 0.8f, lips.ToString());   // #ea00cf
		// The corner pixel (10, 10) stays transparent, so paint lands only near the centre.
		Assert.Equal(0f, Pixel(rt, 10, 10).a);
		// One sticker under "pasters", the texture node showing "TextureTool/1.png", and no
		// lipstick clone layer kept in GameData.
		Assert.Equal(1, layer.Find("pasters").childCount);
		Assert.Equal("TextureTool/1.png", layer.Find("TextureToolNode").GetComponent<SpriteRenderer>().sprite.texture.name);
		Assert.Null(GameData.Instance.GetObject(ModelInfo.CLONE_LAYER_LIPSTICK));
		Assert.True(view.toolLipstick.IsDone);
		Assert.Empty(Host.Exceptions);
	}
}
