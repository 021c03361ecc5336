// Jobs 52-57, 60, 61 (UI kits) and the rules they rest on.
using System;
using System.IO;
using System.Reflection;
using GalneTor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Make;

public class KitTests : GameTest
{
	/// <summary>
	/// Shorthand for the audio singleton, whose musics, effects and stopped lists the asserts read.
	/// </summary>
	static AudioManager Audio => AudioManager.Instance;

	/// <summary>
	/// A named RectTransform object; a null parent makes it a root.
	/// </summary>
	static RectTransform Rect(string name, Transform parent) => (RectTransform)Make.Go(name, parent, true).transform;

	[Fact]
	public void Talk_ui_opens_left_then_right_bubble_with_voice_and_next_fires_once()
	{
		// Writes PNGs of known sizes, so the bubble images can be checked against them.
		Png("talk/l.png", 40, 20);
		Png("talk/r.png", 30, 10);
		var ui = Make.Build<TalkUIController>("Talk", null, t => {
			t.leftBg = Rect("leftBg", t.transform); Make.Add<Image>("img", t.leftBg);
			t.rightBg = Rect("rightBg", t.transform); Make.Add<Image>("img", t.rightBg);
		});
		Assert.False(ui.btnNext.gameObject.activeSelf);

		// The left bubble opens from scale zero to one within a second, and its image takes the
		// 40×20 size of the PNG.
		ui.ShowLeft("talk/l.png", "voice/1");
		Assert.Equal(Vector3.zero, ui.leftBg.localScale);
		Host.Step(1f);
		Assert.Equal(Vector3.one, ui.leftBg.localScale);
		// The left layout puts the right text at x 307 and the left icon at x −238; ShowRight
		// mirrors these signs.
		Assert.Equal(307f, ui.rightTxt.anchoredPosition.x);
		Assert.Equal(-238f, ui.leftIcon.anchoredPosition.x);
		Assert.Equal(new Vector2(40, 20), ui.leftBg.GetChild(0).GetComponent<Image>().rectTransform.sizeDelta);
		Assert.Equal("voice/1", Audio.musics[0].path);

		// voice/2 is a 10 s clip, so it is still running when StopSound is called a few seconds
		// later.
		Host.RegisterAsset("voice/2", new AudioClip("voice/2", 10f));
		ui.ShowRight("talk/r.png", "voice/2");
		Host.Step(1f);
		Assert.False(ui.leftBg.gameObject.activeSelf);
		// The right bubble reuses the art flipped on x, so its scale is (−1, 1, 1).
		Assert.Equal(new Vector3(-1, 1, 1), ui.rightBg.localScale);
		Assert.Equal(-307f, ui.leftTxt.anchoredPosition.x);
		Assert.Equal(238f, ui.rightIcon.anchoredPosition.x);
		Assert.Equal(2, Audio.effects.FindAll(e => e.path == "UI/pop_up_open").Count);

		int next = 0;
		ui.onNext = () => next++;
		ui.ShowNextBtn();
		Host.Step(0.5f);
		Assert.True(ui.btnNext.gameObject.activeSelf);
		Assert.True(ui.btnNext.localScale.x >= 1f);
		// Only the first click calls onNext and hides the button; the second does nothing.
		ui.OnClickNext();
		ui.OnClickNext();
		Assert.Equal(1, next);
		Assert.False(ui.btnNext.gameObject.activeSelf);

		// Only voice/2 is recorded as stopped, and after 0.6 s the left text is hidden and the
		// right bubble scaled to zero.
		ui.StopSound();
		ui.Hide();
		Host.Step(0.6f);
		Assert.Equal("voice/2", Assert.Single(Audio.stopped).path);
		Assert.False(ui.leftTxt.gameObject.activeSelf);
		Assert.Equal(Vector3.zero, ui.rightBg.localScale);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void Deactivating_the_talk_ui_stops_its_load_for_good()
	{
		// Only the left PNG exists here; the test checks what a load cut off by deactivation
		// leaves behind.
		Png("talk/l.png", 40, 20);
		var ui = Make.Build<TalkUIController>("Talk", null, t => {
			t.leftBg = Rect("leftBg", t.transform); Make.Add<Image>("img", t.leftBg);
		});
		ui.ShowLeft("talk/l.png", "voice/1");
		// Turning the object off and on at once must not let the earlier load finish: no voice
		// plays, the scale stays zero and no sprite is set.
		ui.gameObject.SetActive(false);
		ui.gameObject.SetActive(true);
		Host.Step(1f);
		Assert.Empty(Audio.musics);
		Assert.Equal(Vector3.zero, ui.leftBg.localScale);
		Assert.Null(ui.leftBg.GetChild(0).GetComponent<Image>().sprite);
	}

	[Fact]
	public void Scroll_buttons_move_the_list_a_tenth_and_stop_at_the_end()
	{
		// A view with content 1100 units wide and high, so the ScrollRect has range to move on
		// both axes.
		var view = Rect("View", null);
		var content = Rect("Content", view);
		// In this setup a tenth of the normalized range is 100 units: 0.1 moves x from 500 to 400.
		content.sizeDelta = new Vector2(1100, 1100);
		content.localPosition = new Vector3(500, -500, 0);   // left and top edges in view
		var scroll = view.gameObject.AddComponent<ScrollRect>();
		scroll.content = content;
		ScrollButtonController Btn(ScrollButtonController.Direction d) => Make.Build<ScrollButtonController>(d.ToString(), null, b => {
			b.gameObject.AddComponent<Button>(); b.scrollRect = scroll; b.direction = d;
		});
		var left = Btn(ScrollButtonController.Direction.LeftBtn);
		var right = Btn(ScrollButtonController.Direction.RightBtn);
		Host.Frame();
		void Click(ScrollButtonController b) => b.GetComponent<Button>().OnPointerClick(new PointerEventData(null));

		// A click at the start leaves the content where it is.
		Click(left);   // already at the start
		Host.Step(0.5f);
		Assert.Equal(500f, content.localPosition.x);
		// One right click moves the normalized position from 0 to 0.1.
		Click(right);
		Host.Step(0.5f);
		Assert.Equal(0.1f, scroll.horizontalNormalizedPosition, 3);
		Assert.Equal(400f, content.localPosition.x, 2);
		var top = Btn(ScrollButtonController.Direction.TopBtn);
		var down = Btn(ScrollButtonController.Direction.DownBtn);
		Host.Frame();
		Click(top);   // already at the top
		Host.Step(0.5f);
		Assert.Equal(1f, scroll.verticalNormalizedPosition, 3);
		Click(down);
		Host.Step(0.5f);
		Assert.Equal(0.9f, scroll.verticalNormalizedPosition, 3);
		// All four clicks play the button sound, including the two that did not move the list.
		Assert.Equal(4, Audio.effects.FindAll(e => e.path == "UI/button_common").Count);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void Progress_bar_moves_its_bar_and_fill_to_the_clamped_value()
	{
		// The expected numbers give a full bar at x 335 and a full fill width of 367, both scaled
		// by progress.
		var bar = Make.Build<ProgressBar>();
		bar.lights.anchoredPosition = new Vector2(270, 5);
		// Setting progress sends the shine back to x −270 from wherever it was.
		bar.progress = 0.5f;
		Assert.Equal(-270f, bar.lights.anchoredPosition.x);   // the shine restarts from the left
		Host.Step(0.3f);
		// At 0.5: bar x is 335 × 0.5 = 167.5 and fill width is 367 × 0.5 = 183.5.
		Assert.Equal(167.5f, bar.bar.anchoredPosition.x, 3);
		Assert.Equal(183.5f, bar.probar.sizeDelta.x, 3);
		Host.Step(1.3f);
		Assert.Equal(270f, bar.lights.anchoredPosition.x);

		// Values above 1 are clamped: 3 becomes 1, giving 335 and 367.
		bar.progress = 3f;
		Host.Step(0.3f);
		Assert.Equal(1f, bar.progress);
		Assert.Equal(335f, bar.bar.anchoredPosition.x, 3);
		Assert.Equal(367f, bar.probar.sizeDelta.x, 3);
	}

	[Fact]
	public void Anim_event_splits_name_param_sound_and_raises_its_event()
	{
		// The relay receives Unity's animation event by SendMessage and passes an EventData to
		// onDragonBoneEvent.
		var relay = Make.Add<Bone2D.AnimEvent>("Model");
		var got = new System.Collections.Generic.List<Bone2D.EventData>();
		relay.onDragonBoneEvent += got.Add;
		// The string splits on '$' into event name, string parameter and sound, and the int and
		// float pass through unchanged.
		relay.gameObject.SendMessage("OnAnimEvent", new AnimationEvent { stringParameter = "jump$left$sfx/jump", intParameter = 2, floatParameter = 0.5f });
		relay.gameObject.SendMessage("OnAnimEvent", new AnimationEvent { stringParameter = "land" });
		Assert.Equal(("jump", "left", "sfx/jump", 2, 0.5f), (got[0].eventName, got[0].stringParam, got[0].sound, got[0].intParam, got[0].floatParam));
		// With no '$', the parameter and sound are null.
		Assert.Equal(("land", null, null), (got[1].eventName, got[1].stringParam, got[1].sound));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void Action_kit_moves_and_scales_in_and_out_once_per_action()
	{
		// An ActionKit at (10, 20) with a −300 move offset.
		var kit = Make.Build<ActionKit>("Panel", Make.Canvas(), k => {
			((RectTransform)k.transform).anchoredPosition = new Vector2(10, 20);
			k.offsetMove = new Vector2(0, -300);
		}, 0, true);
		var rt = (RectTransform)kit.transform;
		Assert.Equal(new Vector2(10, -280), rt.anchoredPosition);   // waits off its place

		int done = 0, again = 0;
		Vector2 at = default;
		// A second MoveIn with the same action before the first ends is dropped, and its callback
		// never runs.
		kit.MoveIn(0, () => { done++; at = rt.anchoredPosition; });
		kit.MoveIn(0, () => again++);   // the same action again: ignored
		Host.Step(1f);
		Assert.Equal((1, 0), (done, again));
		Assert.Equal(new Vector2(10, 20), at);   // the callback comes at the end value
		Assert.Single(Audio.effects, e => e.path == "UI/RopeSwing");

		// The 0.2 s delay holds the panel in place at 0.1 s; by 0.6 s it is back at (10, −280) and
		// deactivated.
		kit.MoveOut(0.2f, () => done++);
		Host.Step(0.1f);
		Assert.Equal(new Vector2(10, 20), rt.anchoredPosition);   // still waiting for its delay
		Host.Step(0.5f);
		Assert.Equal(new Vector2(10, -280), rt.anchoredPosition);
		Assert.False(kit.gameObject.activeSelf);
		Assert.Equal(2, done);

		// ScaleIn sets the scale to zero and reactivates the object at once, then grows it to one
		// within 0.5 s.
		kit.ScaleIn();
		Assert.Equal(Vector3.zero, kit.transform.localScale);
		Host.Step(0.5f);
		Assert.True(kit.gameObject.activeSelf);
		Assert.Equal(Vector3.one, kit.transform.localScale);
		kit.ScaleOut(0, () => done++);
		Host.Step(0.5f);
		Assert.Equal(Vector3.zero, kit.transform.localScale);
		Assert.Equal(3, done);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void Target_node_loads_the_indexed_sprite_with_its_binding_hides_on_a_missing_file_and_keeps_the_choice()
	{
		// Index i gives hair PNGs of 8i×4i and back PNGs of 6i×3i, so every size shows which index
		// was loaded.
		foreach (var i in new[] { 1, 2 }) {
			Png($"model/hair/{i}.png", 8 * i, 4 * i);
			Png($"model/back/{i}.png", 6 * i, 3 * i);
		}
		var back = Make.Build<Image>("HairBack", null, null, 0, true).gameObject.AddComponent<TargetNodeBinding>();
		back.imageFormat = "model/back/{0}.png";
		var node = Make.Build<Image>("Hair", null, null, 0, true).gameObject.AddComponent<TargetNode>();
		node.imageFormat = "model/hair/{0}.png";
		node.keyIndex = ModelInfo.ITEMKEY.DRESS;
		node.bindingNodes = new[] { back };
		int updated = 0, reset = 0;
		node.OnUpdatedState.AddListener(() => updated++);
		node.OnResetState.AddListener(() => reset++);
		Image Img(Component c) => c.GetComponent<Image>();

		// Index 2 loads a 16×8 hair, sized to the sprite, and a 12×6 back, and records 2 under
		// DRESS.
		node.UpdateIndex(2);
		Host.Step(0.1f);
		Assert.Equal(new Vector2(16, 8), Img(node).sprite.rect.size);
		Assert.Equal(new Vector2(16, 8), Img(node).rectTransform.sizeDelta);
		Assert.Equal(new Vector2(12, 6), Img(back).sprite.rect.size);
		Assert.Equal(2, ModelInfo.Instance.GetInfoInt(ModelInfo.ITEMKEY.DRESS));
		Assert.Equal(1, updated);

		// With no file for 3, both node and binding hide, but DRESS still records 3.
		node.UpdateIndex(3);   // no such file
		Host.Step(0.1f);
		Assert.False(node.gameObject.activeSelf);
		Assert.False(back.gameObject.activeSelf);
		Assert.Equal(3, ModelInfo.Instance.GetInfoInt(ModelInfo.ITEMKEY.DRESS));

		// The reset goes back to index 1 (8×4), shows both images again and stores 1.
		node.ResetState();
		Host.Step(0.1f);
		Assert.True(node.gameObject.activeSelf && back.gameObject.activeSelf);
		Assert.Equal(new Vector2(8, 4), Img(node).sprite.rect.size);
		Assert.Equal(1, ModelInfo.Instance.GetInfoInt(ModelInfo.ITEMKEY.DRESS));
		// By the end OnUpdatedState has fired three times and OnResetState once.
		Assert.Equal((3, 1), (updated, reset));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void Label_kit_shows_text_at_once_waits_its_duration_in_the_default_font()
	{
		// A [GameData] prefab whose default Text gives the font and alignment that new labels
		// copy.
		var font = new Font();
		Make.Prefab<GameData>("[GameData]", g => {
			g.defaulText = Make.Add<Text>("Default", g.transform);
			g.defaulText.font = font;
			g.defaulText.alignment = TextAnchor.MiddleCenter;
		});
		// The LabelKit's Text takes the default font and centre alignment.
		var label = Make.Add<LabelKit>("Label");
		var text = label.GetComponent<Text>();
		Assert.Same(font, text.font);
		Assert.Equal(TextAnchor.MiddleCenter, text.alignment);

		// DOText sets the text at once and keeps 2 s as the duration.
		label.DOText("Hello", 2f);
		Host.Frame();
		Assert.Equal(("Hello", 2f), (text.text, label.duration));

		bool done = false;
		// The callback waits the full duration: not at 0.9 s, but by 1.1 s.
		label.StartCoroutine(label.DOTextYield("Wait for me", 1f, () => done = true));
		Host.Step(0.9f);
		Assert.Equal("Wait for me", text.text);
		Assert.False(done);
		Host.Step(0.2f);
		Assert.True(done);

		// Clear empties the label, and ShowText with no argument brings back the last text.
		label.ShowText("Again");
		label.Clear();
		label.ShowText();   // shows the last text again
		Assert.Equal("Again", text.text);
		// data-only helper: the answer highlight colour of the story questions
		Assert.Equal(new Color32(255, 219, 79, 255), Helper.GetInstance().HexToColor("FFDB4FFF"));
		Assert.Empty(Host.Exceptions);
	}

	/// <summary>
	/// The private constructor sleeps 100 ms, so both threads ask for the instance while the first
	/// is still being made.
	/// </summary>
	class Slow { Slow() { System.Threading.Thread.Sleep(100); } }

	[Fact]
	public void A_singleton_asked_by_two_threads_at_once_is_made_once()
	{
		Slow a = null, b = null;
		// Both threads must get the same object.
		var first = new System.Threading.Thread(() => a = Singleton<Slow>.GetInstance());
		var second = new System.Threading.Thread(() => b = Singleton<Slow>.GetInstance());
		first.Start();
		second.Start();
		first.Join();
		second.Join();
		Assert.Same(a, b);
	}

	[Fact]
	public void Location_kit_places_its_object_at_the_screen_anchor_and_follows_the_camera()
	{
		var cam = Make.Camera();
		// TOP_RIGHT follows the camera every frame; BOTTOM is placed only once.
		var corner = Make.Build<LocationKit>("Corner", null, k => { k.location = Location.TOP_RIGHT; k.updateAlways = true; });
		Assert.Equal(new Vector3(5f * 1024 / 768, 5, 0), corner.transform.position);
		var bottom = Make.Build<LocationKit>("Bottom", null, k => k.location = Location.BOTTOM);
		Assert.Equal(new Vector3(0, -5, 0), bottom.transform.position);

		// Moving the camera by (2, 1) moves the corner by the same amount, while the bottom object
		// stays put.
		cam.transform.position = new Vector3(2, 1, -10);
		Host.Frame();
		Assert.Equal(new Vector3(2 + 5f * 1024 / 768, 6, 0), corner.transform.position);
		Assert.Equal(new Vector3(0, -5, 0), bottom.transform.position);   // placed once

		// For a 200×100 rect at TOP_RIGHT, the offset is minus half its size: (−100, −50).
		var rt = Rect("Badge", null);
		rt.sizeDelta = new Vector2(200, 100);
		Assert.Equal(new Vector2(-100, -50), AnchorPoint.GetOffset(rt, Location.TOP_RIGHT));
	}
}
