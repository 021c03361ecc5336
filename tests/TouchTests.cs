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
			t.onTouchClick = new UnityEngine.Events.UnityEvent();
			t.onTouchClick.AddListener(() => clicks++);
		}, 0);
		var scale = Make.Build<UITouchScale>("next", canvas, t => {
			t.onTouchDown = new UnityEngine.Events.UnityEvent();
			t.onTouchClick = new UnityEngine.Events.UnityEvent();
			t.onTouchDown.AddListener(() => downs++);
			t.onTouchClick.AddListener(() => scaled++);
		}, 0);
		Host.Step(0.5f);

		Finger.Click(touch.gameObject, Vector2.zero);
		Assert.Equal(1, clicks);
		Assert.Contains(Audio.effects, s => s.path == "menu/button");
		Host.Step(0.1f);
		Assert.True(touch.transform.localScale.x > 1 && touch.transform.localScale.y < 1);
		Finger.Click(touch.gameObject, Vector2.zero);
		Assert.Equal(1, clicks);
		Host.Step(0.5f);
		Assert.Equal(Vector3.one, touch.transform.localScale);
		Finger.Click(touch.gameObject, Vector2.zero);
		Assert.Equal(2, clicks);

		touch.GetComponent<Button>().interactable = false;
		Host.Step(0.5f);
		Finger.Click(touch.gameObject, Vector2.zero);
		Assert.Equal(2, clicks);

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
			var bt = t.gameObject.AddComponent<BaseTool>();
			bt.lockType = BaseTool.LockType.Video;
			bt.adUnlockSprite = new Sprite();
			t.onTouchClick = new UnityEngine.Events.UnityEvent();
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
		Point(route, 0, 0); Point(route, 0, 2); Point(route, 2, 2);
		var bead = Make.Build<UGUIDragPath>("bead", canvas, p => {
			p.gameObject.AddComponent<UGUIDrag>();
			p.pathParent = route;
			p.OnPathDone.AddListener(() => done++);
		}, 0);
		Host.Frame();

		var f = Finger.Drag(zip.gameObject, Finger.Screen(0, 0), Finger.Screen(0, 0)).To(Finger.Screen(1, 3));
		Assert.Equal(new Vector3(1, 0.5f, 0), zip.transform.position);
		f.To(Finger.Screen(5, -1));
		Assert.Equal(new Vector3(2, 1, 0), zip.transform.position);
		f.Up();

		f = Finger.Drag(bead.gameObject, Finger.Screen(0, 0), Finger.Screen(0, 0)).To(Finger.Screen(1, 1));
		Assert.Equal(new Vector3(0, 1, 0), bead.transform.position);
		f.To(Finger.Screen(3, 1));
		Assert.Equal(new Vector3(0, 1, 0), bead.transform.position);
		f.To(Finger.Screen(0.5f, 3)).To(Finger.Screen(1, 3));
		Assert.Equal(new Vector3(1, 2, 0), bead.transform.position);
		Assert.Equal(0, done);
		f.To(Finger.Screen(3, 2));
		Assert.Equal(1, done);
		f.Up();
		Assert.Empty(Host.Exceptions);
	}
}
