/*
 * Runs each popup on a fresh canvas from a registered prefab. Each test checks what the popup
 * shows, what it calls and that it is destroyed after closing, covering the photo with its file,
 * saving and sharing, the confirm, the tip, the checklist and the acne popup. Sdk is
 * PluginManager.Instance, whose recorded calls the photo test reads.
 */
using System;
using System.IO;
using System.Linq;
using GalneTor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class PopupTests : GameTest
{
	static PluginManager Sdk => PluginManager.Instance;

	[Fact]
	public void Photo_from_the_menu_writes_a_jpg_saves_with_permission_and_shares_the_file()
	{
		// The platform is set to Android before anything is built; the save below goes through a
		// permission request.
		Application.platform = RuntimePlatform.Android;
		var canvas = Make.Canvas();
		Make.Prefab<PhotoPopUp>("PhotoPopUp", p => {
			var pic = Make.Go("pic", p.transform, true);
			p.pic = pic.AddComponent<RawImage>();
			pic.AddComponent<AspectRatioFitter>();
		}, 1, true);
		var zone = Make.Go("zone");
		zone.tag = "CameraZone";
		// The CameraZone corners mark a 4 by 2 world area, from (-2, 1) to (2, -1).
		Make.Go("topLeft", zone.transform).transform.position = new Vector3(-2, 1, 0);
		Make.Go("bottomRight", zone.transform).transform.position = new Vector3(2, -1, 0);
		var menu = Make.Build<MenuKit>("Menu", canvas, null, 0);
		var cam = Make.Add<MenuItem>("Camera", menu.transform);
		cam.menuType = MenuType.CAMERA;
		Host.Frame();

		menu.OnClickItem(cam);
		Assert.Contains(AudioManager.Instance.effects, e => e.path == GameSound.COMMON.CAMERA);
		var photo = canvas.GetComponentInChildren<PhotoPopUp>();
		string file = Path.Combine(Application.persistentDataPath, "screenshot.jpg");
		// Deleting any old file first makes the wait below see only a new write.
		File.Delete(file);
		StepUntil(() => File.Exists(file), 2);
		var shot = new Texture2D(2, 2);
		Assert.True(shot.LoadImage(File.ReadAllBytes(file)));
		// The expected image size is the zone's screen span, from the bottom-left (-2, -1) to the
		// top-right (2, 1), cut to whole pixels.
		var size = Camera.main.WorldToScreenPoint(new Vector3(2, 1, 0)) - Camera.main.WorldToScreenPoint(new Vector3(-2, -1, 0));
		Assert.Equal(((int)size.x, (int)size.y), (shot.width, shot.height));
		Assert.Equal(Vector3.one, photo.transform.localScale);
		Assert.Equal(shot.width, photo.pic.texture.width);

		// Without permission the save asks for it, shows the alert and does not reach the share
		// plugin. After the grant, the same click saves an image of the file's byte length.
		photo.OnClickDown();
		Assert.Equal("RequestPermission()", Sdk.calls.Last());
		Assert.Equal(new[] { "popAlertDialog(Fail to save. This app does not have the access to your photos or videos.)" }, Sdk.internalSDk.calls);
		Assert.Empty(Sdk.sharePlugin.calls);
		Sdk.TestGrantPermission();
		photo.OnClickDown();
		Assert.Equal($"SaveImage(Samve Image, {new FileInfo(file).Length})", Sdk.sharePlugin.calls.Single());

		// Sharing passes an empty text and the file path.
		photo.OnClickFB();
		Assert.Equal($"ShareToFacebook(, {file})", Sdk.sharePlugin.calls.Last());
		photo.OnClickClose();
		Host.Step(1f);
		Assert.True(photo == null);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void Confirm_shows_its_text_and_yes_or_no_reaches_the_callback_as_the_popup_goes()
	{
		Make.Canvas();
		Make.Prefab<ConfirmPopUpController>("ConfirmPopUp", null, 1, true);
		// The test runs once with YES and once with NO.
		foreach (var yes in new[] { true, false }) {
			bool? answer = null;
			var confirm = ConfirmPopUpController.CreateAlert();
			confirm.Show("Go to the map?", r => answer = r);
			Host.Step(1.5f);
			Assert.Equal("Go to the map?", confirm.txtInfo.text);
			Assert.Equal(Vector3.one, confirm.container.localScale);

			if (yes) confirm.OnClickYES(); else confirm.OnClickNO();
			Host.Step(1f);
			// The answer reaches the callback between 1 and 1.5 s after the click, and by then the
			// popup is destroyed.
			Assert.Null(answer);
			Host.Step(0.5f);
			Assert.Equal(yes, answer);
			Assert.True(confirm == null);
		}
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void Tip_shows_its_text_and_closing_calls_back_as_the_popup_goes()
	{
		Make.Canvas();
		Make.Prefab<GameTipPopUpController>("GameTipAlertPop", null, 1, true);
		int called = 0;
		var tip = GameTipPopUpController.CreateAlert();
		tip.Show("Drag the comb", () => called++);
		Host.Step(0.6f);
		Assert.Equal("Drag the comb", tip.word.text);
		Assert.Equal(Vector3.one, tip.container.localScale);

		tip.OnClickClose();
		// The second close is ignored, so the callback runs once.
		tip.OnClickClose();
		Host.Step(0.5f);
		Assert.Equal(1, called);
		Assert.True(tip == null);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void Checklist_pops_the_steps_whose_flags_the_page_set()
	{
		Make.Canvas();
		Make.Png("comm/openBook.png");
		Make.Prefab<CheckListPopup>("CheckListPopup", null, 1, true);
		var page = Make.Build<ZeroManager>("Page", null, null, 0);
		// Only steps 1 and 3 are flagged, so only those steps scale to 1 and the pencil sound
		// plays twice.
		page.STEP_1 = page.STEP_3 = true;
		Host.Frame();

		var list = BasePopUp.Show<CheckListPopup>("CheckListPopup");
		StepUntil(() => list.isPreloaded, 2);
		Host.Step(1f);
		// The background sprite is loaded from comm/openBook.png, which is checked by its width of
		// 4.
		Assert.Equal(4, list.bg.sprite.texture.width);
		Assert.Equal(new[] { 1f, 0, 1, 0, 0 }, new[] { list.step1, list.step2, list.step3, list.step4, list.step5 }.Select(s => s.transform.localScale.x));
		Assert.Equal(2, AudioManager.Instance.effects.Count(e => e.path == "UI/pencil"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void Acne_tapping_the_glass_squeezes_then_closes_with_its_callback()
	{
		var canvas = Make.Canvas();
		Make.Prefab<AcnePopup>("AcnePopup", a => {
			a.glass = Make.Go("glass", a.transform, true).transform;
			a.glass.gameObject.AddComponent<UITouchScale>();
			a.hand = Make.Go("hand", a.transform, true).transform;
			Make.Go("open", a.hand); Make.Go("pinch", a.hand);
		}, 1, true);
		var spot = Make.Go("spot", canvas).transform;
		spot.position = new Vector3(2, 1, 0);
		var acne = BasePopUp.Show<AcnePopup>("AcnePopup", spot);
		var trigger = acne.trigger = Make.Add<CollisionTriggerTool>("comb", canvas);
		(CollisionTriggerTool, bool)? closed = null;
		// The callback receives the tool and a bool, and the test expects (trigger, true).
		acne.OnCloseCallback += (t, done) => closed = (t, done);
		StepUntil(() => acne.isPreloaded, 2);
		Host.Step(1.5f);
		// The popup's acne is moved onto the spot passed to Show.
		Assert.Equal(spot.position, acne.acne.position);
		Assert.True(acne.hand.GetChild(1).gameObject.activeSelf || acne.hand.GetChild(0).gameObject.activeSelf);

		// The glass tap plays the squeeze sound and shows animAcne. 1.5 s later the animation is
		// hidden, and 0.5 s after that the callback has run and the popup is gone.
		Make.Tap(acne.glass.GetComponent<UITouchScale>());
		Assert.Contains(AudioManager.Instance.effects, e => e.path == "effect/pimple_squezz");
		Assert.True(acne.animAcne.gameObject.activeSelf);
		Assert.Null(closed);
		Host.Step(1.5f);
		Assert.False(acne.animAcne.gameObject.activeSelf);
		Assert.False(acne.animAcne.isPlayingBack);
		Host.Step(0.5f);
		Assert.Equal((trigger, true), closed);
		Assert.True(acne == null);
		Assert.Empty(Host.Exceptions);
	}
}
