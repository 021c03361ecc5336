/*
 * Holds SceneBuild, which puts together the home and story scenes, the menu kit and the confirm
 * and rate prefabs as plain objects, and HomeTests, which drives them through simulated time. The
 * home tests follow the intro animation, the menu relayout after purchases, the play button's move
 * to the story scene, and the quit confirm on Escape, including while a loading is up. The story
 * tests play the four pages with their seven music cues until the map loads, and use skip once the
 * map or story unlock condition holds. Each scene is built with SceneBuild and then stepped with
 * Host.Frame or Host.Step.
 */
using System;
using System.Linq;
using GalneTor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>Test helper (this file): the home and story scenes, menus and the confirm prefab, as the scenes hold them.</summary>
static class SceneBuild
{
	/// <summary>A menu item as the scenes wire it: its UITouch click calls MenuKit.OnClickItem(item).</summary>
	public static MenuItem Item(MenuKit kit, MenuType type, Vector2 offset = default)
	{
		var go = Make.Go(type.ToString(), kit.transform, true);
		var touch = go.AddComponent<UITouch>();
		go.AddComponent<ActionKit>().offsetMove = offset;
		var item = go.AddComponent<MenuItem>();
		item.menuType = type;
		((RectTransform)go.transform).sizeDelta = new Vector2(100, 100);
		touch.onTouchClick.AddListener(() => kit.OnClickItem(item));
		return item;
	}

	/// <summary>The music item: a Toggle with MusicItem (on = muted), stepped in by its ActionKit.</summary>
	public static MusicItem Music(Transform parent, Vector2 offset = default)
	{
		var go = Make.Go("itemMusic", parent, true);
		go.AddComponent<Toggle>();
		go.AddComponent<ActionKit>().offsetMove = offset;
		go.AddComponent<MenuItem>();
		return go.AddComponent<MusicItem>();
	}

	/// <summary>
	/// The menu button is an Item of type MENU with a Toggle added; the horizontal items start 300
	/// units off along y, and the vertical and step lists start empty.
	/// </summary>
	public static MenuKit Menu(Transform parent, params MenuType[] types) => Make.Build<MenuKit>("MenuKit", parent, k => {
		k.btnMenu = Item(k, MenuType.MENU);
		k.btnMenu.gameObject.AddComponent<Toggle>();
		k.listHorizontal = types.Select(t => Item(k, t, new Vector2(0, 300))).ToArray();
		k.listVertical = new MenuItem[0];
		k.listStepItems = new MenuItem[0];
	}, 0);

	/// <summary>
	/// Looks in the horizontal items first and then the menu button; First throws if no item has
	/// type t.
	/// </summary>
	public static MenuItem Find(MenuKit kit, MenuType t) => kit.listHorizontal.Concat(new[] { kit.btnMenu }).First(i => i.menuType == t);

	/// <summary>
	/// Builds the home scene under a fresh canvas with a HomeUI and a HomeView.
	/// </summary>
	public static HomeManager Home(Action<HomeManager> setup = null)
	{
		var canvas = Make.Canvas();
		return Make.Build<HomeManager>("HomeManager", null, h => {
			h.uiController = Make.Build<HomeUIController>("HomeUI", canvas, ui => {
				// The horizontal menu row holds SHOP and PRIVACY.
				ui.menuKit = Menu(ui.transform, MenuType.SHOP, MenuType.PRIVACY);
				ui.btnPlay = Make.Go("btnPlay", ui.transform, true).AddComponent<RawImage>();
				ui.btnPlay.gameObject.AddComponent<ActionKit>().offsetMove = new Vector2(0, -400);
				Make.Add<Particle2DUGUI>("particle", ui.btnPlay.transform);
				// The music item hangs under the menu kit with a 300 offset and is the only step
				// item, so it steps in with the menu.
				ui.itemMusic = (RectTransform)Music(ui.menuKit.transform, new Vector2(0, 300)).transform;
				ui.menuKit.listStepItems = new[] { ui.itemMusic.GetComponent<MenuItem>() };
				ui.itemFB = (RectTransform)Make.Go("itemFB", ui.transform, true).transform;
				ui.itemFB.gameObject.AddComponent<ActionKit>();
				// The banner layer sits at world y −3; the home tests expect the menu there while
				// ads are on.
				ui.layerBenner = (RectTransform)Make.Go("layerBenner", ui.transform, true).transform;
				ui.layerBenner.position = new Vector3(0, -3, 0);
			});
			h.viewController = Make.Build<HomeViewController>("HomeView");
			// setup runs after the default wiring, so callers can override fields such as
			// preLoadTextures.
			setup?.Invoke(h);
		});
	}

	/// <summary>
	/// Builds the story scene: UI under a canvas, and a view with four hidden pages, each holding a
	/// Spine player with an ActionKit.
	/// </summary>
	public static StoryManager Story()
	{
		var canvas = Make.Canvas();
		return Make.Build<StoryManager>("StoryManager", null, m => {
			m.uiController = Make.Build<StoryUIController>("StoryUI", canvas, null, 0);
			m.viewController = Make.Build<StoryViewController>("StoryView", null, v => {
				v.pages = new GameObject[4];
				v.players = new Spine.Unity.SkeletonAnimation[4];
				for (int i = 0; i < 4; i++) {
					v.pages[i] = Make.Go("page" + i, v.transform);
					v.pages[i].SetActive(false);
					v.players[i] = Make.Add<Spine.Unity.SkeletonAnimation>("player", v.pages[i].transform);
					v.players[i].gameObject.AddComponent<ActionKit>();
				}
				// The label and skip button are put under the canvas, not the view.
				var label = Make.Go("label", canvas, true);
				label.AddComponent<Text>();
				v.label = label.AddComponent<LabelKit>();
				v.btnSkip = Make.Go("btnSkip", canvas, true).AddComponent<Image>();
			});
		});
	}

	/// <summary>The "RateUsPopUp" prefab: its four images in its preload list.</summary>
	public static RateUsPopUp RatePrefab() => Make.Prefab<RateUsPopUp>("RateUsPopUp", r => r.preLoadTextures =
		new[] { "RateBg", "BtnRate", "BtnNotNow", "BtnClose" }.Select(n => new BasePageManager.Asset {
			path = "comm/rate/" + n + ".png", type = BasePageManager.AssetType.Sprite, folder = BasePageManager.AssetPath.Resources }).ToArray(), 1);

	/// <summary>The "ConfirmPopUp" prefab (a UI root with mask, container, text and a button).</summary>
	public static void ConfirmPrefab() => Make.Prefab<ConfirmPopUpController>("ConfirmPopUp", c => {
		// A root Image and a yes Button are all the prefab gets.
		c.gameObject.AddComponent<Image>();
		Make.Go("yes", c.transform, true).AddComponent<Button>();
	}, 1);
}

public class HomeTests : GameTest
{
	[Fact]
	public void Home_intro_steps_in_menu_and_play_then_play_goes_to_story_through_loading()
	{
		// Counts loads of SceneStory, so the test can check when the scene change happens.
		int story = 0;
		Host.RegisterScene("SceneStory", () => story++);
		var home = SceneBuild.Home();
		var ui = home.uiController;
		var music = ui.itemMusic;
		Host.Frame();
		// The module is entered once, and its second value is true while ads are not removed.
		Assert.Equal(("vampirestory1.0_home", true), ModuleManager.Instance.entered.Single());
		Host.Step(1.6f);
		Assert.Equal(-3f, ((RectTransform)ui.menuKit.transform).position.y, 3);   // ads shown: menu on the banner layer
		Assert.Equal("animation", home.viewController.animModel.state.GetCurrent(0).ToString());
		// At 6.1 s the music item still waits 300 units up; by 7.6 s it has stepped in to 0.
		Host.Step(4.5f);
		Assert.Equal(300f, music.anchoredPosition.y, 1);
		Host.Step(1.5f);
		Assert.Equal(0f, music.anchoredPosition.y, 1);
		var play = (RectTransform)ui.btnPlay.transform;
		Assert.InRange(play.anchoredPosition.y, -5f, 5f);   // moved in from -400 (ScaleLoop kills the last frame)
		// By 3 s after the step-in began, the play button is pulsing above scale 1.
		Host.Step(0.7f);
		Assert.True(play.localScale.x > 1.01f);   // Play pulses

		// Play plays its magic effect, starts its particle and loads the story between 1.9 s and
		// 2.4 s later.
		ui.OnClickPlay();
		Assert.Contains(AudioManager.Instance.effects, e => e.path == "effect/play_magic");
		Assert.True(ui.btnPlay.GetComponentInChildren<Particle2DUGUI>().isPlaying);
		Host.Step(1.9f);
		Assert.Equal(0, story);
		StepUntil(() => story == 1, 0.5f);
		Assert.Equal("SceneStory", Host.ActiveScene);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void Menu_moves_to_the_top_and_items_shift_once_no_ads_and_the_full_version_are_bought()
	{
		var ui = SceneBuild.Home().uiController;
		var menu = (RectTransform)ui.menuKit.transform;
		Host.Step(0.5f);
		Assert.Equal(-3f, menu.position.y, 3);
		Assert.Equal(0f, ui.itemMusic.anchoredPosition.x, 3);
		// With ads removed and the full version flag set, closing the shop makes the menu lay
		// itself out again.
		PluginManager.Instance.IsAdRemovedByIAP = true;
		PlayerPrefs.SetInt(UnlockManager.full_version, 1);
		MenuKit.OnShopCloseHandler();   // the shop closing after the purchase
		Host.Step(0.5f);
		Assert.Equal(0f, menu.anchoredPosition.y, 3);
		// After the relayout the music item moves to x −190 and the FB item to x −310.
		Assert.Equal(-190f, ui.itemMusic.anchoredPosition.x, 3);
		Assert.Equal(-310f, ui.itemFB.anchoredPosition.x, 3);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void Home_without_ads_enters_its_module_without_ads()
	{
		// Removing ads before the scene is built turns the module's ad flag to false.
		PluginManager.Instance.IsAdRemovedByIAP = true;
		SceneBuild.Home();
		Host.Frame();
		Assert.Equal(("vampirestory1.0_home", false), ModuleManager.Instance.entered.Single());
	}

	[Fact]
	public void Escape_on_home_asks_to_quit_yes_quits_no_closes()
	{
		// The confirm prefab must exist before the home scene handles Escape.
		SceneBuild.ConfirmPrefab();
		SceneBuild.Home();
		Host.Frame();
		Input.PressKey(KeyCode.Escape);
		Host.Frame();
		var confirm = ConfirmPopUpController.instance;
		Assert.NotNull(confirm);
		Assert.Equal("Are you sure you want to quit this game?", confirm.txtInfo.text);
		// A second Escape while the confirm is open must not open another one.
		Input.PressKey(KeyCode.Escape);
		Host.Frame();
		Assert.Single(UnityEngine.Object.FindObjectsOfType<ConfirmPopUpController>());
		// No closes the popup within 3 s and never calls the plugin.
		confirm.OnClickNO();
		StepUntil(() => !confirm, 3);
		Assert.Empty(PluginManager.Instance.calls);

		Input.PressKey(KeyCode.Escape);
		Host.Frame();
		// Yes does not quit at once: no plugin call after 0.5 s, and QuitGame() arrives within the
		// following 3 s.
		ConfirmPopUpController.instance.OnClickYES();
		Host.Step(0.5f);
		Assert.Empty(PluginManager.Instance.calls);
		StepUntil(() => PluginManager.Instance.calls.Contains("QuitGame()"), 3);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void Escape_is_ignored_while_a_loading_is_up()
	{
		SceneBuild.ConfirmPrefab();
		SceneBuild.Home();
		Host.Frame();
		// While the loading is up, Escape opens no confirm.
		Loading.Create("SceneStory", 5);
		Input.PressKey(KeyCode.Escape);
		Host.Frame();
		Assert.Null(ConfirmPopUpController.instance);
	}

	[Fact]
	public void Story_plays_its_pages_in_order_without_skip_then_marks_finished_and_loads_the_map()
	{
		// Counts loads of SceneMap.
		int map = 0;
		Host.RegisterScene("SceneMap", () => map++);
		var view = SceneBuild.Story().viewController;
		var music = AudioManager.Instance.musics;
		Host.Frame();
		Host.Step(1f);
		Assert.True(view.pages[0].activeSelf);
		Assert.Equal("01", view.players[0].state.GetCurrent(0).ToString());
		Host.Step(3.5f);
		Assert.False(view.btnSkip.gameObject.activeSelf);
		Assert.True(view.pages[1].activeSelf);
		Assert.False(view.pages[0].activeSelf);
		// FINISHSTORY is still unset when the last page shows; it is set only by the time the map
		// loads.
		StepUntil(() => view.pages[3].activeSelf, 25);
		Assert.False(GalneTor.GameData.SharedData.ContainsKey("FINISHSTORY"));
		// The four pages play seven music cues in order, story/1 to story/7.
		StepUntil(() => map == 1, 15);
		Assert.Equal(new[] { "story/1", "story/2", "story/3", "story/4", "story/5", "story/6", "story/7" }, music.Select(m => m.path));
		Assert.Equal(1, GalneTor.GameData.SharedData["FINISHSTORY"]);
		Assert.False(view.btnSkip.gameObject.activeSelf);
		Assert.Equal("SceneMap", Host.ActiveScene);
		Assert.Empty(Host.Exceptions);
	}

	/// <summary>
	/// The two cases are map level 2 without a finished story, and map level 1 with FINISHSTORY
	/// already set.
	/// </summary>
	[Theory]
	[InlineData(2, false)]
	[InlineData(1, true)]
	public void Skip_shows_once_the_map_was_unlocked_or_the_story_finished_and_jumps_page_by_page(int unlockedMap, bool finished)
	{
		PlayerPrefs.SetInt("UnlockMapLevel", unlockedMap);
		if (finished) GalneTor.GameData.SharedData["FINISHSTORY"] = 1;
		int map = 0;
		Host.RegisterScene("SceneMap", () => map++);
		var view = SceneBuild.Story().viewController;
		// Skip appears between 2.9 s and 3.1 s.
		Host.Step(2.9f);
		Assert.False(view.btnSkip.gameObject.activeSelf);
		Host.Step(0.2f);
		Assert.True(view.btnSkip.gameObject.activeSelf);
		Assert.True(view.pages[0].activeSelf);
		// Each skip moves one page forward in the next frame: from page 0 to page 1, and after two
		// more to page 3.
		view.OnClickSkip();
		Host.Frame();
		Assert.True(view.pages[1].activeSelf);
		view.OnClickSkip();
		Host.Frame();
		view.OnClickSkip();
		Host.Frame();
		Assert.True(view.pages[3].activeSelf);
		// A skip on the last page loads the map within a second.
		view.OnClickSkip();
		StepUntil(() => map == 1, 1);
		Assert.Empty(Host.Exceptions);
	}
}
