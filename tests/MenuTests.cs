/*
 * Presses the items of a menu kit through their UITouch. The tests check collapse and expand, the
 * shop item hiding after the full version, scene changes for home and map, the music toggle, and
 * the link and more-games items. Press waits 0.6 s before each tap, so a tap does not fall inside
 * the lock left by the previous one.
 */
using GalneTor;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
	static MenuKit Menu() => SceneBuild.Menu(Make.Canvas(), MenuType.HOME, MenuType.MAP, MenuType.SHOP,
		MenuType.PRIVACY, MenuType.FACEBOOK, MenuType.MOREGAME);

	static void Press(MenuKit kit, MenuType t)
	{
		Host.Step(0.6f);   // past the touch interval and the menu's own lock
		Make.Tap(SceneBuild.Find(kit, t).GetComponent<UITouch>());
	}

	[Fact]
	public void Menu_button_collapses_and_expands_the_items_and_other_items_collapse_it()
	{
		var kit = Menu();
		Host.Frame();
		var home = SceneBuild.Find(kit, MenuType.HOME).transform;
		var open = home.localPosition;
		// While the menu is open, the home item sits away from the menu button's x. Once
		// collapsed, it slides onto that x and hides, the toggle turns off and the close sound
		// plays.
		Assert.NotEqual(kit.btnMenu.transform.localPosition.x, open.x);
		Press(kit, MenuType.MENU);
		Host.Step(0.6f);
		Assert.False(home.gameObject.activeSelf);
		Assert.Equal(kit.btnMenu.transform.localPosition.x, home.localPosition.x, 2);
		Assert.False(kit.btnMenu.GetComponent<Toggle>().isOn);
		Assert.Contains(AudioManager.Instance.effects, e => e.path == GameSound.COMMON.CLOSE);

		Press(kit, MenuType.MENU);
		Host.Step(0.6f);
		Assert.True(home.gameObject.activeSelf);
		Assert.Equal(open.x, home.localPosition.x, 2);
		Assert.True(kit.btnMenu.GetComponent<Toggle>().isOn);

		Press(kit, MenuType.PRIVACY);   // an item with autoClose collapses the menu after its action
		Host.Step(0.6f);
		Assert.False(home.gameObject.activeSelf);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void Shop_item_hides_once_the_full_version_is_owned()
	{
		var kit = Menu();
		int closed = 0;
		kit.onCloseShopCallback += () => closed++;
		Host.Frame();
		var shop = SceneBuild.Find(kit, MenuType.SHOP);
		var privacy = SceneBuild.Find(kit, MenuType.PRIVACY).transform;
		var shopPlace = shop.transform.localPosition;
		Assert.True(shop.gameObject.activeSelf);

		// With full_version set, the shop's close handler hides the shop item, moves PRIVACY into
		// its place and fires onCloseShopCallback once. A menu built later hides the shop item
		// from the start.
		PlayerPrefs.SetInt(UnlockManager.full_version, 1);
		MenuKit.OnShopCloseHandler();   // the shop popup closing after the purchase
		Assert.False(shop.gameObject.activeSelf);
		Assert.Equal(shopPlace, privacy.localPosition);   // the next item takes its place
		Assert.Equal(1, closed);

		var next = Menu();
		Host.Frame();
		Assert.False(SceneBuild.Find(next, MenuType.SHOP).gameObject.activeSelf);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void Home_leaves_at_once_map_leaves_after_its_confirm()
	{
		SceneBuild.ConfirmPrefab();
		int home = 0, map = 0;
		Host.RegisterScene("SceneHome", () => home++);
		Host.RegisterScene("SceneMap", () => map++);
		var kit = Menu();
		MenuType? handled = null;
		kit.clickItemHandler += t => handled = t;
		// MAP asks first. NO leaves no popup after 2 s and no Loading, while YES loads SceneMap
		// within 3 s and clickItemHandler receives MAP.
		Press(kit, MenuType.MAP);
		Host.Step(0.5f);
		ConfirmPopUpController.instance.OnClickNO();
		Host.Step(2f);
		Assert.Null(ConfirmPopUpController.instance);
		Assert.False(Loading.current);

		Press(kit, MenuType.MAP);
		Host.Step(0.5f);
		ConfirmPopUpController.instance.OnClickYES();
		StepUntil(() => map == 1, 3);
		Assert.Equal(MenuType.MAP, handled);

		kit = Menu();
		// HOME needs no confirm but loads after a delay: nothing has loaded 0.4 s after the tap,
		// and SceneHome is loaded by 0.7 s.
		Press(kit, MenuType.HOME);
		Host.Step(0.4f);
		Assert.Equal(0, home);
		StepUntil(() => home == 1, 0.3f);
		Assert.Equal("SceneHome", Host.ActiveScene);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void Music_toggle_writes_the_audio_pref_and_the_listener_volume()
	{
		// An audio pref of 0 gives a listener volume of 0 with the toggle on. Each tap flips the
		// pref and the volume between 0 and 1, and the first tap plays the button sound.
		PlayerPrefs.SetInt("audio", 0);
		Menu();
		Assert.Equal(0f, AudioListener.volume);
		var music = SceneBuild.Music(Make.Canvas());
		var toggle = music.GetComponent<Toggle>();
		Host.Frame();
		Assert.True(toggle.isOn);   // on = muted
		Make.Tap(toggle);
		Assert.Equal(1, PlayerPrefs.GetInt("audio"));
		Assert.Equal(1f, AudioListener.volume);
		Assert.Contains(AudioManager.Instance.effects, e => e.path == "UI/button_common");
		Make.Tap(toggle);
		Assert.Equal(0, PlayerPrefs.GetInt("audio"));
		Assert.Equal(0f, AudioListener.volume);
	}

	[Fact]
	public void Privacy_and_facebook_open_their_pages_more_games_goes_to_the_sdk()
	{
		var kit = Menu();
		Press(kit, MenuType.PRIVACY);
		Press(kit, MenuType.FACEBOOK);
		// Each press opens one page, in press order.
		Assert.Equal(new[] { "http://www.studio-games.example/privacy/",
			"https://www.facebook.com/pages/Sample-Studio/000000000000000?ref=br_rs" }, Application.openedUrls);
		Press(kit, MenuType.MOREGAME);
		// MOREGAME calls the SDK's more-games show with 2, and the map UI's own OnClickMoregame
		// makes a second call.
		Assert.Equal(new[] { "show(2)" }, PluginManager.Instance.moreGame.calls);
		Make.Build<MapUIController>("MapUI", null, u => u.menuKit = kit, 0).OnClickMoregame();
		Assert.Equal(2, PluginManager.Instance.moreGame.calls.Count);
		Assert.Empty(Host.Exceptions);
	}
}
