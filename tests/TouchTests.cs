// Jobs 47-51: tap feedback, drags on a line or a path, eyes that follow, screenshots, one-finger scale and rotate.
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TouchTests : GameTest
{
	static AudioManager Audio => AudioManager.Instance;

	[Fact]
	public void A_tap_squashes_the_button_plays_its_sound_and_raises_the_event_once_per_interval()
	{
		var canvas = Make.Canvas();
		int clicks = 0, downs = 0, scaled = 0;
		var touch = Make.Build<UITouch>("play", canvas, t => {
			t.gameObject.AddComponent<Button>();
			t.onTouchClick.AddListener(() => clicks++);
		}, 0);
		var scale = Make.Build<UITouchScale>("next", canvas, t => {
			t.onTouchDown.AddListener(() => downs++);
			t.onTouchClick.AddListener(() => scaled++);
		}, 0);
		Host.Step(0.5f);

		// One click raises the click at once and plays menu/button.
		Finger.Click(touch.gameObject, Vector2.zero);
		Assert.Equal(1, clicks);
		Assert.Contains(Audio.effects, s => s.path == "menu/button");
		Host.Step(0.1f);
		// A tenth of a second in, the button is squashed wider and shorter.
		Assert.True(touch.transform.localScale.x > 1 && touch.transform.localScale.y < 1);
		// A second click inside the interval is dropped.
		Finger.Click(touch.gameObject, Vector2.zero);
		Assert.Equal(1, clicks);
		// Half a second restores full scale, and after that a click counts again.
		Host.Step(0.5f);
		Assert.Equal(Vector3.one, touch.transform.localScale);
		Finger.Click(touch.gameObject, Vector2.zero);
		Assert.Equal(2, clicks);

		// A Button set non-interactable blocks the click.
		touch.GetComponent<Button>().interactable = false;
		Host.Step(0.5f);
		Finger.Click(touch.gameObject, Vector2.zero);
		Assert.Equal(2, clicks);

		// UITouchScale raises down and click once per tap, plays UI/button_common and tweens back
		// to unit scale.
		Finger.Click(scale.gameObject, Vector2.zero);
		Assert.Equal((1, 1), (downs, scaled));
		Assert.Contains(Audio.effects, s => s.path == "UI/button_common");
		Host.Step(0.1f);
		Assert.NotEqual(Vector3.one, scale.transform.localScale);
		Host.Step(0.5f);
		Assert.Equal(Vector3.one, scale.transform.localScale);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void A_tap_on_a_locked_tool_squashes_it_but_raises_nothing()
	{
		Make.Prefab<IapPopUp>("MiniIapPopup", null, 1);
		int clicks = 0;
		var tool = Make.Build<UITouch>("comb", Make.Canvas(), t => {
			t.gameObject.AddComponent<UGUIDrag>();
			// With the same object's BaseTool video-locked, the tap squashes the tool but raises
			// no click and plays no button sound.
			var bt = t.gameObject.AddComponent<BaseTool>();
			bt.lockType = BaseTool.LockType.Video;
			bt.adUnlockSprite = new Sprite();
			t.onTouchClick.AddListener(() => clicks++);
		}, 0);
		Host.Step(0.5f);
		Finger.Click(tool.gameObject, Vector2.zero);
		Assert.Equal(0, clicks);
		Assert.DoesNotContain(Audio.effects, s => s.path == "menu/button");
		Host.Step(0.1f);
		Assert.NotEqual(Vector3.one, tool.transform.localScale);
	}

	static Transform Point(Transform parent, float x, float y)
	{
		// A child at a world point, used as a line end or a path point.
		var t = Make.Go("p", parent).transform;
		t.position = new Vector3(x, y, 0);
		return t;
	}

	[Fact]
	public void A_line_drag_keeps_the_target_on_its_line_and_a_path_drag_walks_its_points_to_the_end()
	{
		var canvas = Make.Canvas();
		var zip = Make.Build<UGUIDragLine>("zip", canvas, l => {
			l.gameObject.AddComponent<UGUIDrag>();
			l.dragStartPos = Point(canvas, 0, 0);
			l.dragEndPos = Point(canvas, 2, 1);
		}, 0);
		int done = 0;
		var route = Make.Go("route", canvas).transform;
		// The route runs up from (0,0) to (0,2), then right to (2,2).
		Point(route, 0, 0); Point(route, 0, 2); Point(route, 2, 2);
		var bead = Make.Build<UGUIDragPath>("bead", canvas, p => {
			p.gameObject.AddComponent<UGUIDrag>();
			p.pathParent = route;
			p.OnPathDone.AddListener(() => done++);
		}, 0);
		Host.Frame();

		// Dragged to (1,3), the zip sits at (1,0.5) on its line; dragged past the end to (5,-1),
		// it stops at (2,1).
		var f = Finger.Drag(zip.gameObject, Finger.Screen(0, 0), Finger.Screen(0, 0)).To(Finger.Screen(1, 3));
		Assert.Equal(new Vector3(1, 0.5f, 0), zip.transform.position);
		f.To(Finger.Screen(5, -1));
		Assert.Equal(new Vector3(2, 1, 0), zip.transform.position);
		f.Up();

		// The bead stays on its current leg: (1,1) puts it at (0,1), and (3,1) cannot pull it off
		// the first leg.
		f = Finger.Drag(bead.gameObject, Finger.Screen(0, 0), Finger.Screen(0, 0)).To(Finger.Screen(1, 1));
		Assert.Equal(new Vector3(0, 1, 0), bead.transform.position);
		f.To(Finger.Screen(3, 1));
		Assert.Equal(new Vector3(0, 1, 0), bead.transform.position);
		// Once past the corner it follows the second leg to (1,2); moving past (2,2) ends the path
		// and fires OnPathDone once.
		f.To(Finger.Screen(0.5f, 3)).To(Finger.Screen(1, 3));
		Assert.Equal(new Vector3(1, 2, 0), bead.transform.position);
		Assert.Equal(0, done);
		f.To(Finger.Screen(3, 2));
		Assert.Equal(1, done);
		f.Up();
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void Eyes_follow_the_pressed_pointer_within_their_radii_and_come_back()
	{
		Make.Camera();
		var head = Make.Go("head").transform;
		head.position = new Vector3(1, 1, 0);
		var eye = Make.Add<EyeFollowMouse>("eye", head);
		eye.radiusX = 0.3f;
		eye.radiusY = 0.1f;
		Host.Frame();

		// Pressing up and to the right of the head pushes the eye toward that corner, held inside
		// 0.3 by 0.1 local units.
		Input.SetMouse(Finger.Screen(4, 4), true);
		Host.Step(3f);
		var p = eye.transform.localPosition;
		Assert.InRange(p.x, 0.25f, 0.3f);
		Assert.InRange(p.y, 0.08f, 0.1f);
		Input.SetMouse(Finger.Screen(-4, 1), true);
		Host.Step(3f);
		Assert.InRange(eye.transform.localPosition.x, -0.3f, -0.25f);

		// Once the pointer is released, the eye returns to centre.
		Input.SetMouse(Finger.Screen(-4, 1), false);
		Host.Step(2f);
		Assert.True(eye.transform.localPosition.magnitude < 0.001f);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void A_screenshot_puts_a_picture_sprite_in_place_and_hides_the_ui_it_used()
	{
		var canvas = Make.Canvas().GetComponent<Canvas>();
		var shot = Make.Build<Screenshots>("camera button", null, s => {
			// Sets the private HaveUI and _canvas fields by name.
			Make.Set(s, "HaveUI", true);
			Make.Set(s, "_canvas", canvas);
		});
		var picture = shot.GetComponentInChildren<Image>();
		var show = shot.transform.Find("Show");
		show.localScale = Vector3.zero;
		Host.Frame();

		shot.Click();
		Host.Frame();
		Assert.Equal(Vector3.one, show.localScale);
		Assert.NotNull(picture.sprite);
		// The picture is sized to half the screen plus 150 wide and plus 300 high.
		Assert.Equal(new Vector2(Screen.width / 2 + 150, Screen.height / 2 + 300), picture.rectTransform.sizeDelta);
		// Taking the shot hides the canvas and clears its world camera.
		Assert.False(canvas.gameObject.activeSelf);
		Assert.Null(canvas.worldCamera);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void One_finger_on_the_collider_scales_or_rotates_the_sprite_and_misses_elsewhere()
	{
		Make.Camera();
		GalneTor.SpriteScaleable Scaleable(float x)
		{
			var s = Make.Add<GalneTor.SpriteScaleable>("sticker");
			s.transform.position = new Vector3(x, 0, 0);
			// A 2 by 2 box at x -2 spans x -3 to -1, so presses at -1.5 land on it.
			s.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(2, 2);
			s.keepScaleItems = new[] { Make.Go("label", s.transform).transform };
			return s;
		}
		var sticker = Scaleable(-2);
		var wheel = Make.Add<GalneTor.SpriteRotatable>("wheel");
		wheel.transform.position = new Vector3(2, 0, 0);
		wheel.gameObject.AddComponent<CircleCollider2D>().radius = 1;
		Host.Frame();
		void Press(float x0, float y0, float x1, float y1, bool overUI = false)
		{
			// The overUI flag is given only at the press.
			Input.SetMouse(Finger.Screen(x0, y0), true, overUI);
			Host.Frame();
			Input.SetMouse(Finger.Screen(x1, y1), true);
			Host.Frame();
			Input.SetMouse(Finger.Screen(x1, y1), false);
			Host.Frame();
		}

		Press(-1.5f, 0, -1, 0, true);   // over UI: not the sticker's
		Assert.Equal(1f, sticker.transform.localScale.x, 3);
		// From -1.5 to -1 the finger's distance from the centre doubles from 0.5 to 1, the sticker
		// doubles with it, and the label is counter-scaled to 0.5 so it keeps its size.
		Press(-1.5f, 0, -1, 0);
		Assert.InRange(sticker.transform.localScale.x, 1.95f, 2.05f);
		Assert.Equal(sticker.transform.localScale.x, sticker.transform.localScale.y);
		Assert.InRange(sticker.keepScaleItems[0].localScale.x, 0.48f, 0.52f);

		// Around the wheel's centre (2,0) the finger moves from angle 0 at (2.8,0) to 90 degrees
		// at (2,1), so the wheel turns 90.
		Press(2.8f, 0, 2, 1);
		Assert.InRange(wheel.transform.localEulerAngles.z, 89.9f, 90.1f);

		Press(0, 3, 0, 4);   // on neither collider
		Assert.InRange(sticker.transform.localScale.x, 1.95f, 2.05f);
		Assert.InRange(wheel.transform.localEulerAngles.z, 89.9f, 90.1f);
		Assert.Empty(Host.Exceptions);
	}
}
