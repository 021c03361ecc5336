/*
 * Exercises the in-app purchase popup against recording plugin objects. Each test registers the
 * shop prefab with ShopPrefab, opens the popup from a menu item, a locked tool, the mini shop or
 * BasePopUp.Show, and waits for it with OpenedShop. Buttons are pressed by calling the popup's
 * handlers directly. Outcomes are read from the call logs on PluginManager and its internalSDk and
 * iapPlugin, from PlayerPrefs keys, from Messenger unlock events and from the grey tint on owned
 * products. A store result arrives only when a test calls a Test* method on PluginManager, so each
 * step can be checked before and after the reply.
 */
using System;
using System.Linq;
using GalneTor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ShopTests : GameTest
{
	static PluginManager Sdk => PluginManager.Instance;

	// Private helper: the shop prefab as the scene's Resources hold it (each button carries its Image).
	static void ShopPrefab(string path) => Make.Prefab<IapPopUp>(path, p => {
		// Each button gets an Image because Grey reads ownership from that Image's colour.
		Button B(string n) { var go = Make.Go(n, p.transform, true); go.AddComponent<Image>(); return go.AddComponent<Button>(); }
		p.btnFullVersion = B("full"); p.btnAllLevel = B("level"); p.btnAllContent = B("content");
		p.btnNoAds = B("noads"); p.btnRestore = B("restore"); p.btnVideo = B("video");
	}, 1);

	static IapPopUp OpenedShop()
	{
		// Instance is read before any stepping, so the open must already have been triggered;
		// where the popup appears after a delay, the caller first waits for Instance, as the video
		// test does.
		var shop = IapPopUp.Instance;
		Shown(shop);
		return shop;
	}

	/// <summary>Steps past the popup's preload, OnStart and opening scale.</summary>
	internal static void Shown(BasePopUp p)
	{
		// The bound of 2 limits the preload wait, and the half second after it lets OnStart and
		// the opening scale finish before callers assert.
		StepUntil(() => p.isPreloaded, 2);
		Host.Step(0.5f);
	}

	/// <summary>
	/// Only an exact Color.gray counts as owned; any other tint reads as still for sale.
	/// </summary>
	static bool Grey(Button b) => b.GetComponent<Image>().color == Color.gray;
	/// <summary>
	/// An absent key reads as 0, the same as a product not bought.
	/// </summary>
	static int Key(string id) => PlayerPrefs.GetInt(id, 0);

	[Fact]
	public void Shop_opens_from_the_menu_a_locked_tool_and_the_mini_shop_showing_owned_products()
	{
		var canvas = Make.Canvas();
		ShopPrefab("IapPopUp");
		ShopPrefab("MiniIapPopup");
		// all_content is owned before anything opens, so each shop opened in this test must show
		// that button grey.
		PlayerPrefs.SetInt("all_content", 1);
		var menu = Make.Build<MenuKit>("Menu", canvas, null, 0);
		var shopItem = Make.Add<MenuItem>("Shop", menu.transform);
		shopItem.menuType = MenuType.SHOP;
		int closed = 0;
		menu.onCloseShopCallback += () => closed++;
		Host.Frame();

		menu.OnClickItem(shopItem);
		var shop = OpenedShop();
		Assert.Equal(canvas, shop.transform.parent);
		Assert.True(Grey(shop.btnAllContent));
		Assert.False(Grey(shop.btnFullVersion) || Grey(shop.btnAllLevel) || Grey(shop.btnNoAds));
		shop.Close();
		Host.Step(0.5f);
		// Unity's == treats a destroyed object as null, so this passes only once the close has
		// destroyed the popup.
		Assert.True(shop == null);
		Assert.Equal(1, closed);

		var tool = Make.Build<BaseTool>("Comb", canvas, t => {
			t.lockType = BaseTool.LockType.Iap;
			t.iapUnlockSprite = new Sprite();
		}, 0);
		Host.Frame();
		Assert.True(tool.IsLocked);
		Make.Tap(tool);
		shop = OpenedShop();
		Assert.Equal("IapPopUp(Clone)", shop.name);
		Assert.Equal(canvas, shop.transform.parent);
		Assert.True(Grey(shop.btnAllContent));
		UnityEngine.Object.Destroy(shop.gameObject);
		Host.Frame();

		// The mini popup's store button replaces it with the full shop: OpenedShop waits on the
		// mini first, then again on the new full instance.
		var mini = BasePopUp.Show<IapPopUp>("MiniIapPopup");
		OpenedShop().OnClickStore();
		Host.Step(0.5f);
		Assert.True(mini == null);
		shop = OpenedShop();
		Assert.Equal("IapPopUp(Clone)", shop.name);
		Assert.True(Grey(shop.btnAllContent));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void Buying_each_product_unlocks_only_on_the_tests_store_success_and_only_that_product()
	{
		Make.Canvas();
		ShopPrefab("IapPopUp");
		int content = 0, level = 0;
		Messenger.AddListener(GameManager.EVENT_UNLOCK_CONTENT, () => content++);
		Messenger.AddListener(GameManager.EVENT_UNLOCK_LEVEL, () => level++);
		// Each row gives a product id, the handler that buys it, and what success must bring
		// (content event, level event, ad removal); full_version brings all three.
		var products = new (string id, Action<IapPopUp> buy, bool content, bool level, bool noAds)[] {
			("full_version", p => p.OnClickGetFullVersion(), true, true, true),
			("all_content", p => p.OnClickGetAllContent(), true, false, false),
			("all_level", p => p.OnClickGetAllLevel(), false, true, false),
			("no_ads", p => p.OnClickGetNoAds(), false, false, true),
		};
		// no_ads is checked through IsAdRemovedByIAP instead of a key.
		string[] ids = { "full_version", "all_content", "all_level" };
		foreach (var pr in products) {
			// Each row starts from empty prefs, zero counters and empty call logs, so no row sees
			// another's purchase.
			PlayerPrefs.DeleteAll();
			content = level = 0;
			Sdk.internalSDk.calls.Clear();
			Sdk.iapPlugin.calls.Clear();
			var shop = OpenedShopFromMenu();

			Application.internetReachability = NetworkReachability.NotReachable;
			pr.buy(shop);
			Assert.Equal(new[] { "popAlertDialog(Network is NOT available.)" }, Sdk.internalSDk.calls);
			Assert.Empty(Sdk.iapPlugin.calls);

			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			pr.buy(shop);
			Assert.Equal(new[] { $"PurchaseById({pr.id}, NonConsumable)" }, Sdk.iapPlugin.calls);
			// A second passes with no store reply; asking to buy must unlock nothing by itself.
			Host.Step(1f);
			Assert.All(ids, id => Assert.Equal(0, Key(id)));
			Assert.False(Sdk.IsAdRemovedByIAP);
			Assert.Equal((0, 0), (content, level));

			// Success sets only the bought id's key: for full_version that is full_version=1 with
			// all_content and all_level still 0, though both unlock events fire.
			Sdk.TestPurchaseSucceeds(pr.id);
			Assert.All(ids, id => Assert.Equal(id == pr.id ? 1 : 0, Key(id)));
			Assert.Equal(pr.noAds, Sdk.IsAdRemovedByIAP);
			Assert.Equal((pr.content ? 1 : 0, pr.level ? 1 : 0), (content, level));
			Assert.True(pr.id == "full_version" ? Grey(shop.btnFullVersion) && Grey(shop.btnAllLevel) : !Grey(shop.btnFullVersion));

			// A repeat buy shows the already-purchased alert, worded for all items after
			// full_version, and makes no second store call.
			pr.buy(shop);
			Assert.Equal(pr.id == "full_version" ? "popAlertDialog(You've already purchased all items.)"
				: "popAlertDialog(You've already purchased this item.)", Sdk.internalSDk.calls.Last());
			Assert.Single(Sdk.iapPlugin.calls);
			UnityEngine.Object.Destroy(shop.gameObject);
			Host.Frame();
		}
		Assert.Empty(Host.Exceptions);
	}

	static IapPopUp OpenedShopFromMenu()
	{
		BasePopUp.Show<IapPopUp>("IapPopUp");
		return OpenedShop();
	}

	[Fact]
	public void Restore_finds_nothing_on_the_stand_in_and_unlocks_what_the_tests_restore_reports()
	{
		Make.Canvas();
		ShopPrefab("IapPopUp");
		int level = 0;
		Messenger.AddListener(GameManager.EVENT_UNLOCK_LEVEL, () => level++);
		var shop = OpenedShopFromMenu();

		shop.OnClickRestore();
		Assert.Equal(new[] { "RestoreAllPurchases()" }, Sdk.iapPlugin.calls);
		Host.Step(1f);
		Assert.Equal(0, Key("all_level") + Key("all_content") + Key("full_version"));

		// all_level sets its key and raises one level event, no_ads turns on ad removal, and the
		// two unreported products stay at 0.
		Sdk.TestRestore("all_level", "no_ads");
		Assert.Equal((1, 0, 0, 1), (Key("all_level"), Key("all_content"), Key("full_version"), level));
		Assert.True(Sdk.IsAdRemovedByIAP);
		Assert.True(Grey(shop.btnAllLevel) && Grey(shop.btnNoAds) && !Grey(shop.btnAllContent));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void Video_unlock_from_the_mini_shop_needs_the_tests_reward_and_unlocks_the_scene_tool_or_icon()
	{
		var canvas = Make.Canvas();
		ShopPrefab("MiniIapPopup");
		Host.Prefab("IconParticle", () => new GameObject("IconParticle"));
		Make.Prefab<ScenLockedController>("SceneLocked", l => l.lockBtn = Make.Go("lock", l.transform, true).AddComponent<Button>().transform, 1, true);
		bool sceneLockRemoved = false;
		var page = Make.Build<ZeroManager>("Page", null, null, 0);
		Host.Frame();

		// Three ways into the mini shop, each paired with the PlayerPrefs key a rewarded video
		// must create.
		var openers = new (string key, Action open)[] {
			("SceneLevel2", () => page.ShowSceneLock("SceneLevel2", () => sceneLockRemoved = true)),
			("tool_Brush", () => {
				var t = Make.Build<BaseTool>("Brush", canvas, b => { b.lockType = BaseTool.LockType.Video; b.adUnlockSprite = new Sprite(); }, 0);
				Host.Frame();
				Make.Tap(t);
			}),
			("icon_3", () => {
				var i = Make.Build<ToolIconButton>("Icon", canvas, b => { b.lockType = ToolIconButton.LockType.Video; b.id = "icon_3"; }, 0);
				Host.Frame();
				Make.Tap(i);
			}),
		};
		foreach (var (key, open) in openers) {
			open();
			// The mini shop appears after a delay, so wait for an instance with its clone name
			// before OpenedShop reads it.
			StepUntil(() => IapPopUp.Instance != null && IapPopUp.Instance.name == "MiniIapPopup(Clone)");
			var mini = OpenedShop();

			mini.OnClickVideo();
			Assert.Equal("ShowRewardAdOrShowCrossIfRewardNotReady()", Sdk.calls.Last());
			// With no ad ready the reward hook throws, and the popup stays open with no key
			// written.
			Assert.Throws<InvalidOperationException>(() => Sdk.TestRewardVideo());
			Host.Step(1f);
			Assert.False(PlayerPrefs.HasKey(key));
			Assert.True(mini != null && mini.enabled);

			Sdk.TestMakeAdReady();
			mini.OnClickVideo();
			Sdk.TestRewardVideo();
			Host.Step(1f);
			Assert.True(mini == null);
			Assert.True(PlayerPrefs.HasKey(key));
		}
		Assert.Equal(1, Key("SceneLevel2"));
		Assert.True(sceneLockRemoved);
		Assert.Null(UnityEngine.Object.FindObjectOfType<ScenLockedController>());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void Rate_us_from_the_menu_sets_rate_us_asks_the_store_page_and_closing_resets_the_level_count()
	{
		var canvas = Make.Canvas();
		// Rating leaves this count at 3; only closing the popup sets it to 0.
		PlayerPrefs.SetInt("lv_complete_count", 3);
		SceneBuild.RatePrefab();
		var menu = Make.Build<MenuKit>("Menu", canvas, null, 0);
		var item = Make.Add<MenuItem>("Rate", menu.transform);
		item.menuType = MenuType.RATEUS;
		Host.Frame();

		menu.OnClickItem(item);
		var rate = UnityEngine.Object.FindObjectOfType<RateUsPopUp>();
		Shown(rate);
		Assert.Equal("comm/rate/BtnRate.png", rate.btnRateus.sprite.name);
		rate.OnClickRateUs();
		Assert.Equal(1, Key("rate_us"));
		Assert.Equal(new[] { "rateUs()" }, Sdk.internalSDk.calls);
		Assert.Equal(3, Key("lv_complete_count"));
		rate.Close();
		Host.Step(0.5f);
		Assert.Equal(0, Key("lv_complete_count"));
		Assert.True(rate == null);
		Assert.Empty(Host.Exceptions);
	}
}
