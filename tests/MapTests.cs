/*
 * Builds a four-node map scene and drives it with stored progress, frame steps and clicks, then
 * checks node sprites, colliders, animations, sounds and saved prefs. Map() wires the view, the
 * menu and the input manager together. Node picks a node by its level, and Tap clicks a node's
 * screen point. Each test writes PlayerPrefs, UnlockManager.currentLv and GameData.SharedData
 * before calling Map(), so those values are in place on the scene's first frame.
 */
using System.Linq;
using GalneTor;
using UnityEngine;
using Xunit;

public class MapTests : GameTest
{
	/// <summary>
	/// Each status has its own Sprite object, so Assert.Same on a node's renderer tells which
	/// status the node was given.
	/// </summary>
	static readonly Sprite gray = new Sprite { name = "gray" }, unlocked = new Sprite { name = "unlocked" },
		current = new Sprite { name = "current" }, click = new Sprite { name = "click" };

	/// <summary>The map scene: nodes "L1".."L4" (sprite, collider, colour child) 2 units apart, the click picker, the menu.</summary>
	static MapManager Map()
	{
		var canvas = Make.Canvas();
		return Make.Build<MapManager>("MapManager", null, m => {
			m.viewController = Make.Build<MapViewController>("MapView", m.transform, v => {
				v.roadLvs = Make.Go("roadLvs", v.transform).transform;
				for (int i = 1; i <= 4; i++) {
					var n = Make.Go("L" + i, v.roadLvs);
					// x = i * 2 - 5 puts L1..L4 at -3, -1, 1 and 3.
					n.transform.position = new Vector3(i * 2 - 5, 0, 0);
					n.AddComponent<SpriteRenderer>();
					n.AddComponent<CircleCollider2D>();
					// This child is the node's GetChild(0): the tests read its colour and expect
					// the unlock particle at its position.
					Make.Add<SpriteRenderer>("number", n.transform);
				}
				(v.mapStatusGray, v.mapStatusUnlocked, v.mapStatusCurrent, v.mapStatusClick) = (gray, unlocked, current, click);
			});
			m.uiController = Make.Build<MapUIController>("MapUI", m.transform, u => u.menuKit = SceneBuild.Menu(canvas, MenuType.RESET), 0);
			Make.Add<SpriteLayerInputManager>("input", m.transform).receiver = m.viewController.gameObject;
		});
	}

	/// <summary>
	/// Levels count from 1, so level n is child n - 1 of roadLvs.
	/// </summary>
	static Transform Node(MapManager m, int n) => m.viewController.roadLvs.GetChild(n - 1);

	static void Tap(Transform node, bool overUI = false)
	{
		// The press and the release fall in separate frames, so one tap takes two frames; overUI
		// is passed to both of them.
		var p = Camera.main.WorldToScreenPoint(node.position);
		Input.SetMouse(p, true, overUI);
		Host.Frame();
		Input.SetMouse(p, false, overUI);
		Host.Frame();
	}

	[Fact]
	public void Map_opens_reached_nodes_greys_the_rest_and_animates_the_new_one()
	{
		// Level 3 is unlocked, level 2 is current, and UnlockedMap = 3 marks level 3 as just
		// unlocked. It starts grey and closed and opens by animation, while level 4 stays grey
		// with a tinted number.
		PlayerPrefs.SetInt("UnlockMapLevel", 3);
		UnlockManager.currentLv = 2;
		GameData.SharedData["UnlockedMap"] = 3;
		var map = Map();
		Host.Frame();
		Assert.Contains(("vampirestory1.0_map", true), ModuleManager.Instance.entered);
		Assert.Same(current, Node(map, 2).GetComponent<SpriteRenderer>().sprite);
		Assert.Same(gray, Node(map, 3).GetComponent<SpriteRenderer>().sprite);
		Assert.False(Node(map, 3).GetComponent<Collider2D>().enabled);
		Assert.Same(gray, Node(map, 4).GetComponent<SpriteRenderer>().sprite);
		Assert.False(Node(map, 4).GetComponent<Collider2D>().enabled);
		Assert.NotEqual(Color.white, Node(map, 4).GetChild(0).GetComponent<SpriteRenderer>().color);
		Assert.True(Node(map, 1).GetComponent<Collider2D>().enabled);
		Assert.Equal(Node(map, 2).position, map.viewController.sign.position);

		// Within 2 s node 3's collider turns on. By then the node shows the unlocked sprite, the
		// particle plays at its number child and the shiny sound has played.
		StepUntil(() => Node(map, 3).GetComponent<Collider2D>().enabled, 2);
		Assert.Same(unlocked, Node(map, 3).GetComponent<SpriteRenderer>().sprite);
		Assert.Equal(Node(map, 3).GetChild(0).position, map.togetherParticle.transform.position);
		Assert.True(map.togetherParticle.isPlaying);
		Assert.Contains(AudioManager.Instance.effects, e => e.path == "UI/shiny");
		Assert.False(Node(map, 4).GetComponent<Collider2D>().enabled);
		// After 0.6 s more the sign and node 4 have scaled to 1, checked to 2 decimal places.
		Host.Step(0.6f);
		Assert.Equal(1f, map.viewController.sign.localScale.x, 2);
		Assert.Equal(1f, Node(map, 4).localScale.x, 2);
		Assert.Empty(Host.Exceptions);
	}

	/// <summary>
	/// A count of 3 opens the popup and 4 does not. A count of 0 does not open it either, though 0
	/// is a multiple of 3. A stored rate_us of 1 stops it even at 3.
	/// </summary>
	[Theory]
	[InlineData(3, false, true)]
	[InlineData(4, false, false)]
	[InlineData(0, false, false)]
	[InlineData(3, true, false)]
	public void Rate_us_opens_by_itself_every_third_completed_level_until_rated(int count, bool rated, bool opens)
	{
		PlayerPrefs.SetInt("lv_complete_count", count);
		if (rated) PlayerPrefs.SetInt("rate_us", 1);
		SceneBuild.RatePrefab();
		var map = Map();
		Host.Step(1.5f);
		var popup = Object.FindObjectOfType<RateUsPopUp>();
		Assert.Equal(opens, popup != null);
		Assert.Equal(opens ? 0f : 1f, Node(map, 4).localScale.x, 2);   // the nodes wait for the popup
		if (!opens) return;
		Assert.Equal("comm/rate/BtnRate.png", popup.btnRateus.sprite.name);
		// Closing clears lv_complete_count to 0 and lets node 4 finish scaling to 1. A destroyed
		// Unity object converts to false, which is what Assert.False(popup) checks.
		popup.Close();
		Host.Step(1.5f);
		Assert.False(popup);
		Assert.Equal(0, PlayerPrefs.GetInt("lv_complete_count"));
		Assert.Equal(1f, Node(map, 4).localScale.x, 2);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void A_tap_on_an_open_node_saves_the_level_and_loads_it_a_grey_node_or_one_under_UI_does_nothing()
	{
		PlayerPrefs.SetInt("UnlockMapLevel", 3);
		int level3 = 0;
		Host.RegisterScene("SceneLevel3", () => level3++);
		var map = Map();
		Host.Step(1.5f);
		// Neither tap may act, because node 4 is grey and the node 3 tap is over UI. No sound, no
		// Loading and CurrentLv still at its default of 1 show this.
		Tap(Node(map, 4));
		Tap(Node(map, 3), true);
		Host.Step(0.5f);
		Assert.DoesNotContain(AudioManager.Instance.effects, e => e.path == "UI/hd_fx_sys_itemplus");
		Assert.False(Loading.current);
		Assert.Equal(1, PlayerPrefs.GetInt("CurrentLv", 1));

		// A real tap plays the sound and raises BlockLayer2 at once, but the level is saved only
		// after the sign reaches the node.
		Tap(Node(map, 3));
		Assert.Contains(AudioManager.Instance.effects, e => e.path == "UI/hd_fx_sys_itemplus");
		Assert.NotNull(GameObject.Find("BlockLayer2"));
		StepUntil(() => map.viewController.sign.position == Node(map, 3).position, 2);
		Host.Step(0.1f);
		Assert.Equal(3, PlayerPrefs.GetInt("CurrentLv"));
		Assert.Equal(3, UnlockManager.currentLv);
		Assert.Same(click, Node(map, 3).GetComponent<SpriteRenderer>().sprite);
		StepUntil(() => level3 == 1, 4);
		Assert.Equal("SceneLevel3", Host.ActiveScene);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void Reset_after_its_confirm_rewinds_progress_and_keeps_purchases()
	{
		// The progress keys are set beside full_version, SceneLevel2 and rate_us, and the reset
		// must rewind only the progress keys.
		SceneBuild.ConfirmPrefab();
		PlayerPrefs.SetInt("UnlockMapLevel", 4);
		PlayerPrefs.SetInt("CurrentLv", 3);
		UnlockManager.currentLv = 3;
		PlayerPrefs.SetInt("lv_complete_count", 2);
		foreach (var key in new[] { "full_version", "SceneLevel2", "rate_us" }) PlayerPrefs.SetInt(key, 1);
		GameData.SharedData["UnlockedMap"] = 4;   // level 4 was just unlocked
		var map = Map();
		Host.Step(1.5f);
		Make.Tap(SceneBuild.Find(map.uiController.menuKit, MenuType.RESET).GetComponent<UITouch>());
		Host.Step(0.5f);
		var confirm = ConfirmPopUpController.instance;
		// Opening the confirm changes nothing, so the unlock level stays 4 until YES is pressed.
		Assert.Equal(4, PlayerPrefs.GetInt("UnlockMapLevel"));
		confirm.OnClickYES();
		StepUntil(() => !confirm, 3);
		Host.Step(1f);
		Assert.Equal(1, PlayerPrefs.GetInt("UnlockMapLevel"));
		Assert.Equal(1, PlayerPrefs.GetInt("CurrentLv"));
		Assert.Equal(0, PlayerPrefs.GetInt("lv_complete_count"));
		Assert.All(new[] { "full_version", "SceneLevel2", "rate_us" }, k => Assert.Equal(1, PlayerPrefs.GetInt(k)));
		Assert.False(Node(map, 2).GetComponent<Collider2D>().enabled);
		Assert.False(Node(map, 4).GetComponent<Collider2D>().enabled);
		Assert.Same(current, Node(map, 1).GetComponent<SpriteRenderer>().sprite);
		// Init after the reset brings the static level to 1, not the 2 set here.
		UnlockManager.currentLv = 2;
		UnlockManager.instance.ResetMapLevel();   // on its own it keeps the reset too
		UnlockManager.instance.Init();
		Assert.Equal(1, UnlockManager.currentLv);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void Unlock_all_debug_stays_off()
	{
		var map = Map();
		Host.Step(1.5f);
		// Eleven calls, each followed by a frame, leave the unlock level at 1 and node 2 closed.
		for (int i = 0; i < 11; i++) { map.viewController.DebugUnLockMap(); Host.Frame(); }
		Assert.Equal(1, UnlockManager.instance.GetUnlockMapLevel());
		Assert.False(Node(map, 2).GetComponent<Collider2D>().enabled);
	}
}
