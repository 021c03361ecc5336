// Jobs 39-46: the drag tools, driven as the EventSystem drives them, on the host loop.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The EventSystem's part: one finger's press, drag and release, sent to every handler on the pressed object.</summary>
internal sealed class Finger
{
	/// <summary>
	/// m_press stays the press point of every event, and m_last holds the previous position so each
	/// delta is the step since the last event.
	/// </summary>
	readonly GameObject m_go;
	readonly Vector2 m_press;
	Vector2 m_last;

	Finger(GameObject go, Vector2 press) { m_go = go; m_press = m_last = press; }

	/// <summary>The screen point of a world point under the main camera.</summary>
	public static Vector2 Screen(float x, float y) => Camera.main.WorldToScreenPoint(new Vector3(x, y, 0));

	/// <summary>
	/// Builds the pointer data handlers receive without an EventSystem; only the begin-drag event
	/// has dragging false.
	/// </summary>
	PointerEventData Event(Vector2 at, bool dragging) =>
		new PointerEventData(null) { pressPosition = m_press, position = at, delta = at - m_last, dragging = dragging, pointerPress = m_go };

	/// <summary>Presses at press and moves to at: begin drag and the first drag, then a frame.</summary>
	public static Finger Drag(GameObject go, Vector2 press, Vector2 at)
	{
		var f = new Finger(go, press);
		var e = f.Event(at, false);
		// Begin-drag and the first OnDrag both carry a delta of at minus press, since m_last moves
		// only after the drag handlers run.
		foreach (var h in go.GetComponents<IBeginDragHandler>()) h.OnBeginDrag(e);
		return f.To(at);
	}

	public Finger To(Vector2 at)
	{
		var e = Event(at, true);
		foreach (var h in m_go.GetComponents<IDragHandler>()) h.OnDrag(e);
		m_last = at;
		// One host frame per move lets Update-driven code react to each position.
		Host.Frame();
		return this;
	}

	/// <summary>Moves through the points in the given number of steps each.</summary>
	public Finger Through(int steps, params Vector2[] points)
	{
		// Each segment starts where the last one ended, and step i lands i/steps of the way, so
		// the final step hits the point exactly: 12 steps from (0,0) to (12,0) move one unit a
		// frame.
		foreach (var p in points) {
			var from = m_last;
			for (int i = 1; i <= steps; i++) To(Vector2.Lerp(from, p, (float)i / steps));
		}
		return this;
	}

	public void Up()
	{
		// Release happens where the finger last was, and no pointer-up handler is called.
		var e = Event(m_last, true);
		foreach (var h in m_go.GetComponents<IEndDragHandler>()) h.OnEndDrag(e);
	}

	public static void Click(GameObject go, Vector2 at)
	{
		// Down and click go out in one call, with no frame or pointer-up between them.
		var e = new PointerEventData(null) { pressPosition = at, position = at, pointerPress = go };
		foreach (var h in go.GetComponents<IPointerDownHandler>()) h.OnPointerDown(e);
		foreach (var h in go.GetComponents<IPointerClickHandler>()) h.OnPointerClick(e);
	}
}

public class ToolTests : GameTest
{
	static readonly Vector2 Home = new Vector2(512, 384);   // the world origin under the main camera
	/// <summary>
	/// Forty pixels above Home: a press at Home moved here is an upward pull, which starts a tool
	/// drag.
	/// </summary>
	static readonly Vector2 Up = Home + new Vector2(0, 40);

	/// <summary>Where the finger goes to bring a tool gripped at Home (dragged off by Up) to a world point.</summary>
	static Vector2 At(float x, float y) => Finger.Screen(x, y) + (Up - Home);

	// A tool in the bag under the canvas: its graphic, its UGUIDrag, its tool script set up as the scene holds it.
	static T Tool<T>(Action<T> setup = null) where T : BaseTool
	{
		// Image and UGUIDrag exist before setup runs, so setup can already reach them, as the foam
		// tests do with triggerPos.
		return Make.Build<T>(typeof(T).Name, Make.Canvas(), t => {
			t.gameObject.AddComponent<Image>();
			t.gameObject.AddComponent<UGUIDrag>();
			setup?.Invoke(t);
		}, 0);
	}

	static AudioManager Audio => AudioManager.Instance;

	[Fact]
	public void Dragging_a_tool_upward_shows_its_tips_and_sounds_follows_the_finger_and_tweens_home()
	{
		var canvas = Make.Canvas();
		var tip = Make.Go("tip", canvas);
		tip.SetActive(false);
		var hint = Make.Go("hint", canvas);
		var used = new Sprite();
		int started = 0, ended = 0;
		var tool = Tool<BaseTool>(t => {
			t.tool_default_Image = Make.Add<Image>("icon", t.transform);
			t.tool_used_sprite = used;
			t.draggingTip = tip;
			t.dragHideTip = hint;
			t.startDragSoundPath = "tool/start";
			t.dragingToolSoundPath = "tool/loop";
			t.endDragSoundPath = "tool/end";
			t.onToolStart.AddListener(() => started++);
			t.onToolEnd.AddListener(() => ended++);
		});
		var icon = tool.tool_default_Image.sprite;
		Host.Frame();

		Finger.Drag(tool.gameObject, Home, Home + new Vector2(30, -20)).To(Home + new Vector2(60, 20)).Up();   // pulled downward: not a tool drag
		Assert.Equal(0, started);

		// An upward pull starts the tool once, swaps in the used sprite, shows the tip, hides the
		// hint and starts the sounds.
		var finger = Finger.Drag(tool.gameObject, Home, Up).To(Up + new Vector2(100, 80));
		Assert.Equal(1, started);
		Assert.Same(used, tool.tool_default_Image.sprite);
		Assert.True(tip.activeSelf);
		Assert.False(hint.activeSelf);
		Assert.Contains(Audio.effects, s => s.path == "tool/start");
		Assert.Contains(Audio.playing, s => s.path == "tool/loop");
		// The tool trails the finger by the 40-pixel pull: the finger at Up+(100,80) puts it at
		// Home+(100,80), the same offset At adds.
		Assert.True(Vector2.Distance(Home + new Vector2(100, 80), Camera.main.WorldToScreenPoint(tool.transform.position)) < 0.5f);
		Assert.False(tool.IsRaycastLocationValid(Home, Camera.main));

		finger.Up();
		Assert.Equal(1, ended);
		Assert.False(tip.activeSelf);
		Assert.DoesNotContain(Audio.playing, s => s.path == "tool/loop");
		Assert.Contains(Audio.effects, s => s.path == "tool/end");
		// Half a second after release the tool is back at local zero under the canvas with its own
		// sprite, and raycasts at Home hit it again.
		Host.Step(0.5f);
		Assert.Equal(Vector3.zero, tool.transform.localPosition);
		Assert.Same(canvas, tool.transform.parent);
		Assert.Same(icon, tool.tool_default_Image.sprite);
		Assert.True(tool.IsRaycastLocationValid(Home, Camera.main));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void Hovering_a_dragged_tool_over_its_target_raises_hover_then_hover_out()
	{
		Make.Canvas();
		var target = Make.Add<BoxCollider2D>("face");
		target.transform.position = new Vector3(3, 0, 0);
		int over = 0;
		var tool = Tool<CollisionTriggerTool>(t => {
			t.colliders = new Collider2D[] { target };
			t.hoverParticle2D = Make.Add<Particle2DSystem>("sparks", t.transform);
			t.hoverToolSoundPath = "tool/hover";
			t.onHoverCollisionsEvt.AddListener(() => over++);
		});
		Host.Frame();
		// The target's collider is off until a drag begins and off again after release.
		Assert.False(target.enabled);
		var finger = Finger.Drag(tool.gameObject, Home, Up);
		Assert.True(target.enabled);

		// Two frames over the target raise two hover events, so hover is raised for each move over
		// it, not only on entry.
		finger.To(At(3, 0)).To(At(3.1f, 0.1f));
		Assert.Equal(2, over);
		Assert.Same(target, tool.currentCollider);
		Assert.True(tool.hoverParticle2D.isPlaying);
		Assert.Contains(Audio.playing, s => s.path == "tool/hover");

		// Leaving the target stops the sparks and the hover sound without raising hover again.
		finger.To(At(-3, 0));
		Assert.Equal(2, over);
		Assert.False(tool.hoverParticle2D.isPlaying);
		Assert.DoesNotContain(Audio.playing, s => s.path == "tool/hover");
		finger.Up();
		Assert.False(target.enabled);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void Tapping_a_video_locked_tool_opens_its_shop_and_only_a_rewarded_video_unlocks_it_for_a_day()
	{
		Make.Prefab<IapPopUp>("MiniIapPopup", null, 1);
		Host.Prefab("IconParticle", () => new GameObject("IconParticle"));
		int clicks = 0;
		var tool = Tool<BaseTool>(t => {
			t.id = "tool_comb";
			t.lockType = BaseTool.LockType.Video;
			t.adUnlockSprite = new Sprite();
			t.onToolClick.AddListener(() => clicks++);
		});
		Host.Frame();
		Assert.True(tool.IsLocked);
		// While the tool is locked its drag component is off, so it cannot be pulled out.
		Assert.False(tool.drager.enabled);

		// A locked tool's click raises no onToolClick, and the mini shop appears within a second.
		Finger.Click(tool.gameObject, Home);
		Assert.Equal(0, clicks);
		Host.Step(1f);
		var shop = IapPopUp.Instance;
		Assert.NotNull(shop);
		shop.OnClickVideo();   // no ad is ready
		Host.Step(1f);
		Assert.True(tool.IsLocked);
		Assert.False(PlayerPrefs.HasKey("tool_comb"));

		PluginManager.Instance.TestMakeAdReady();
		shop.OnClickVideo();
		// The reward counts only after an ad is made ready and the video button is pressed; then
		// the tool unlocks, the popup is destroyed and the id key is written.
		PluginManager.Instance.TestRewardVideo();
		Host.Step(1f);
		Assert.False(tool.IsLocked);
		Assert.True(tool.drager.enabled);
		Assert.True(shop == null);
		Assert.True(PlayerPrefs.HasKey("tool_comb"));
		Finger.Click(tool.gameObject, Home);
		Assert.Equal(1, clicks);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void A_video_stamp_unlocks_for_24_hours_while_an_iap_tool_stays_locked_and_opens_the_store()
	{
		Make.Prefab<IapPopUp>("IapPopUp", null, 1);
		// Stamps are DateTime ticks stored as strings: at 25 hours old a video tool is locked
		// again, at 23 hours it stays open, and an Iap tool stays locked despite a fresh stamp.
		PlayerPrefs.SetString("tool_old", DateTime.Now.AddHours(-25).Ticks.ToString());
		PlayerPrefs.SetString("tool_new", DateTime.Now.AddHours(-23).Ticks.ToString());
		PlayerPrefs.SetString("tool_iap", DateTime.Now.Ticks.ToString());
		BaseTool Locked(string id, BaseTool.LockType type) => Tool<BaseTool>(t => {
			t.id = id;
			t.lockType = type;
			t.adUnlockSprite = new Sprite();
			t.iapUnlockSprite = new Sprite();
		});
		var old = Locked("tool_old", BaseTool.LockType.Video);
		var fresh = Locked("tool_new", BaseTool.LockType.Video);
		var iap = Locked("tool_iap", BaseTool.LockType.Iap);
		Host.Frame();
		Assert.True(old.IsLocked);
		Assert.False(fresh.IsLocked);
		Assert.True(iap.IsLocked);

		Finger.Click(iap.gameObject, Home);
		Host.Step(1f);
		Assert.NotNull(IapPopUp.Instance);
		Assert.StartsWith("IapPopUp", IapPopUp.Instance.name);

		// An Iap tool built after all_level is set starts unlocked, even with the same id.
		PlayerPrefs.SetInt("all_level", 1);
		var bought = Locked("tool_iap", BaseTool.LockType.Iap);
		Host.Frame();
		Assert.False(bought.IsLocked);
		Assert.Empty(Host.Exceptions);
	}

	// The painter's pixel under a world point (the painter sits at the origin, 100 canvas pixels a unit), read back as Unity reads one.
	static Color Pixel(RenderTexturePainter painter, float x, float y)
	{
		var rt = painter.renderTexture;
		var t = new Texture2D(1, 1);
		RenderTexture.active = rt;
		// Centre of the texture plus 100 pixels a unit: x 0.5 on a texture 512 wide reads column
		// 306.
		t.ReadPixels(new Rect(rt.width / 2 + x * 100, rt.height / 2 + y * 100, 1, 1), 0, 0);
		// ReadPixels copies from RenderTexture.active, so it is set only for the read and cleared
		// after.
		RenderTexture.active = null;
		return t.GetPixel(0, 0);
	}

	static Texture2D Plain(Color c, int size = 64)
	{
		var t = new Texture2D(size, size);
		t.SetPixels(Enumerable.Repeat(c, size * size).ToArray());
		return t;
	}

	// One upward pull off the bag, then the tool's grip through the world points, then release.
	static void Stroke(BaseTool tool, params Vector2[] world)
	{
		var f = Finger.Drag(tool.gameObject, Home, Up);
		// Each world point takes 12 frames, and the half second after release lets the tool tween
		// home before the next stroke.
		f.Through(12, world.Select(w => At(w.x, w.y)).ToArray()).Up();
		Host.Step(0.5f);
	}

	[Fact]
	public void The_makeup_tool_paints_where_it_is_dragged_and_the_eraser_clears_it()
	{
		var painter = Make.Add<RenderTexturePainter>("cheek");
		painter.isAutoInit = false;
		var rouge = Tool<MakeupTool>(t => { t.painterCanvas = painter; t.sourceTex = Plain(Color.red, 512); });
		var eraser = Tool<EarserTool>(t => t.painterCanvas = new[] { painter });
		Host.Frame();

		// A stroke from x -1 to 1 along y 0 paints red there and leaves a point 1.5 above it
		// transparent.
		Stroke(rouge, new Vector2(-1, 0), new Vector2(1, 0));
		Assert.Equal(Color.red, Pixel(painter, 0.5f, 0));
		Assert.Equal(Color.red, Pixel(painter, -1, 0));
		Assert.Equal(0f, Pixel(painter, 0, 1.5f).a);
		Assert.Null(GameObject.Find("temp paint canvas"));

		// The eraser clears only where it passed; the red at x -1 survives.
		Stroke(eraser, new Vector2(0.5f, 0));
		Assert.Equal(0f, Pixel(painter, 0.5f, 0).a);
		Assert.Equal(Color.red, Pixel(painter, -1, 0));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void Scrubbing_raises_coverage_stroke_by_stroke_and_completes_once_past_its_rate()
	{
		var painter = Make.Add<RenderTexturePainter>("dirt");
		painter.canvasWidth = painter.canvasHeight = 256;
		var check = painter.gameObject.AddComponent<PaintCompleteChecker>();
		int done = 0;
		var sponge = Tool<ScribbleCleanTool>(t => {
			t.painterCanvas = new[] { painter };
			t.check = check;
			t.penScale = 2;
			t.OnCheckComplete.AddListener(() => done++);
		});
		Host.Frame();
		// The level's starting dirt: a full gray texture drawn once at Home.
		painter.ClickDraw(Home, null, Plain(Color.gray, 256), 1, null);   // the dirt the level starts with

		float last = 0;
		// Four strokes at y -1 to 0.5 must each raise Progress, yet none of them is enough to
		// complete.
		foreach (var y in new[] { -1f, -0.5f, 0f, 0.5f }) {
			Stroke(sponge, new Vector2(-1.3f, y), new Vector2(1.3f, y));
			Assert.True(check.Progress > last);
			last = check.Progress;
		}
		Assert.Equal(0, done);
		Assert.False(painter.isErase);
		Assert.Equal(0f, Pixel(painter, 1, 0.5f).a);
		// Cleared at y 0.5, still gray at y 1.1 above the strokes.
		Assert.Equal(Color.gray, Pixel(painter, 1, 1.1f));

		// Two strokes along y 1 pass the rate, and the completion event fires only once.
		Stroke(sponge, new Vector2(-1.3f, 1), new Vector2(1.3f, 1));
		Stroke(sponge, new Vector2(-1.3f, 1), new Vector2(1.3f, 1));
		Assert.Equal(1, done);
		Assert.True(check.Progress > 0.9f);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void Foam_covers_its_points_to_the_complete_rate_then_the_shower_rinses_it_all_and_completes()
	{
		var zone = Make.Go("body").transform;
		var data = ScriptableObject.CreateInstance<ScribbleCheckData>();
		// Nine check points, the integer grid from (-1,-1) to (1,1).
		for (int x = -1; x <= 1; x++)
			for (int y = -1; y <= 1; y++) data.checkPoints.Add(new Vector2(x, y));
		data.gridSize = new Vector2(50, 50);
		var bubble = Host.Prefab("bubble", () => new GameObject("bubble")).transform;
		int added = 0, rinsed = 0;
		float progress = 0;
		var soap = Tool<FoamTool>(t => {
			t.checkData = data;
			t.foamPrefab = bubble;
			t.foamAddContainer = zone;
			t.onAddComplete.AddListener(() => added++);
			t.GetComponent<UGUIDrag>().triggerPos = Make.Go("nozzle", t.transform).transform;
		});
		soap.onAddingFoam += p => progress = p;
		var shower = Tool<FoamCleanTool>(t => {
			t.foamTools = new[] { soap };
			t.onCleanComplete.AddListener(() => rinsed++);
			t.GetComponent<UGUIDrag>().triggerPos = Make.Go("head", t.transform).transform;
			t.GetComponent<UGUIDrag>().triggerRadius = 0.6f;
		});
		Host.Frame();

		// The path visits every point except (1,1): eight foams, progress just under 1, and no
		// completion yet.
		Stroke(soap, new Vector2(-1, -1), new Vector2(1, -1), new Vector2(1, 0), new Vector2(-1, 0), new Vector2(-1, 1), new Vector2(0, 1));
		Assert.Equal(8, soap.foamCount);
		Assert.Equal(0, added);
		Assert.True(progress > 0.9f && progress < 1f);
		Stroke(soap, new Vector2(1, 1));
		Assert.Equal(1, added);
		Assert.Equal(9, zone.childCount);

		// This path misses (0,1) and (1,1), so the rinse cannot complete.
		Stroke(shower, new Vector2(-1, -1), new Vector2(1, -1), new Vector2(1, 0), new Vector2(-1, 0), new Vector2(-1, 1));
		Assert.Equal(0, rinsed);
		// Rinsing the rest removes every foam and bubble and completes once.
		Stroke(shower, new Vector2(0, 1), new Vector2(1, 1));
		Assert.Equal(0, soap.foamCount);
		Assert.Equal(1, rinsed);
		Assert.Equal(0, zone.childCount);

		soap.ResetStatus();   // a new round completes again
		// After the reset the full grid again completes the soap, for a second onAddComplete in
		// all.
		Stroke(soap, new Vector2(-1, -1), new Vector2(1, -1), new Vector2(1, 0), new Vector2(-1, 0), new Vector2(-1, 1), new Vector2(1, 1));
		Assert.Equal(2, added);
		Assert.Empty(Host.Exceptions);
	}

	// A world sprite tool (SpriteRenderer, collider, SpriteDrag) held by the mouse through the world points, then let go.
	static void Rub(Component tool, params Vector2[] world)
	{
		// Pressing on the tool's own position lets its SpriteDrag grab it.
		Input.SetMouse(Finger.Screen(tool.transform.position.x, tool.transform.position.y), true);
		Host.Frame();
		foreach (var w in world)
			for (int i = 1; i <= 12; i++) {
				// Each step lerps from where the tool is now, and the tool follows the mouse, so
				// the approach is uneven, but step 12 lands exactly on the point.
				var p = Vector2.Lerp(tool.transform.position, w, (float)i / 12);
				Input.SetMouse(Finger.Screen(p.x, p.y), true);
				Host.Frame();
			}
		Input.SetMouse(Input.mousePosition, false);
		Host.Step(0.5f);
	}

	static T SpriteTool<T>(float x, Action<T> setup) where T : MonoBehaviour
	{
		var go = Make.Go(typeof(T).Name);
		go.transform.position = new Vector3(x, 0, 0);
		// These components go on before T so they are in place when T is added.
		go.AddComponent<SpriteRenderer>().sprite = new Sprite();
		go.AddComponent<BoxCollider2D>();
		go.AddComponent<SpriteDrag>();
		var t = go.AddComponent<T>();
		setup(t);
		return t;
	}

	[Fact]
	public void Sprite_foam_and_sprite_scribble_tools_reach_on_complete_once_and_go_home()
	{
		Make.Camera();
		var zone = Make.Go("tub").transform;
		var data = ScriptableObject.CreateInstance<ScribbleCheckData>();
		for (int x = -1; x <= 1; x++) data.checkPoints.Add(new Vector2(x, 0));
		data.gridSize = new Vector2(50, 50);
		int foamed = 0;
		var soap = SpriteTool<SpriteFoamTool>(-4, t => {
			t.checkData = data;
			t.foamPrefab = Host.Prefab("bubble", () => new GameObject("bubble")).transform;
			t.foamAddContainer = zone;
			t.onComplete = () => foamed++;
		});
		Host.Frame();
		Rub(soap, new Vector2(-1, 0), new Vector2(0.3f, 0));
		Assert.Equal(0, foamed);
		// Across both rubs each of the three points is foamed once: one completion, three bubbles,
		// and the tool back at x -4.
		Rub(soap, new Vector2(-1, 0), new Vector2(1, 0), new Vector2(1, 1));
		Assert.Equal(1, foamed);
		Assert.Equal(3, zone.childCount);
		Assert.Equal(new Vector3(-4, 0, 0), soap.transform.position);

		var glass = Make.Add<RenderTexturePainter>("glass");
		glass.canvasWidth = glass.canvasHeight = 128;
		glass.brushScale = 2;
		glass.gameObject.AddComponent<PaintCompleteChecker>();
		int wiped = 0;
		var cloth = SpriteTool<SpriteScribbleTool>(4, t => {
			t.painters = new[] { glass };
			t.onComplete = () => wiped++;
		});
		Host.Frame();
		// Rows across the glass, then off to (2,2), cover it past 0.9 and complete once; the cloth
		// returns to x 4.
		Rub(cloth, new Vector2(-0.6f, -0.4f), new Vector2(0.6f, -0.4f), new Vector2(0.6f, 0.2f), new Vector2(-0.6f, 0.2f), new Vector2(-0.6f, 0.6f), new Vector2(0.6f, 0.6f), new Vector2(2, 2));
		Assert.Equal(1, wiped);
		Assert.True(glass.GetComponent<PaintCompleteChecker>().Progress >= 0.9f);
		Assert.Equal(new Vector3(4, 0, 0), cloth.transform.position);
		Assert.Empty(Host.Exceptions);
	}
}
