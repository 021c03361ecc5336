/*
 * Checks framework plumbing shared by all scenes. A Loading preloads the next scene's assets and
 * removes itself before the module starts, and a popup ad pauses time. A story-board popup is
 * shown by name, then loads its images, starts its music and closes itself with an event after its
 * duration. Unlock messages reach only living pages, and a block layer shown again in the same
 * frame as its removal stays up.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FrameworkTests : GameTest
{
	[Fact]
	public void Scene_start_preloads_inits_removes_loading_then_starts_and_a_popup_ad_pauses_time()
	{
		HomeManager home = null;
		// The home scene is registered with one Resources sprite to preload, so the test can see
		// when that preload finishes.
		Host.RegisterScene("SceneHome", () => home = SceneBuild.Home(h => h.preLoadTextures = new[] {
			new BasePageManager.Asset { path = "home/bg", type = BasePageManager.AssetType.Sprite, folder = BasePageManager.AssetPath.Resources } }));
		var loading = Loading.Create("SceneHome");
		loading.nextDelay = 1f;
		// The sprite is loaded while the loading screen is still current, and before any module
		// has been entered.
		StepUntil(() => home != null && BasePageManager.loadedSprite.ContainsKey("home/bg"));
		Assert.Same(loading, Loading.current);
		Assert.Empty(ModuleManager.Instance.entered);
		// nextDelay is 1 s, so the module should be entered within about 1.1 s.
		StepUntil(() => ModuleManager.Instance.entered.Count > 0, 1.1f);
		Assert.False(Loading.current);
		Host.Frame();
		// Loading.current is cleared at once, but the loading object itself is gone only after one
		// more frame.
		Assert.False(loading);

		// Showing the popup ad sets timeScale to 0, and closing it sets it back to 1.
		PluginManager.Instance.TestShowPopupAd();
		Assert.Equal(0f, Time.timeScale);
		PluginManager.Instance.TestClosePopupAd();
		Assert.Equal(1f, Time.timeScale);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void Popup_shown_by_name_preloads_starts_shows_then_closes_with_its_event_and_is_gone()
	{
		Make.Canvas();
		// One-byte files are written into the storyboard folder of the streaming assets, so the
		// image and text paths exist on disk.
		foreach (var f in new[] { "storyboard/1.png", "storyboard/text.png" }) {
			Directory.CreateDirectory(Path.Combine(Application.streamingAssetsPath, "storyboard"));
			File.WriteAllBytes(Path.Combine(Application.streamingAssetsPath, f), new byte[] { 1 });
		}
		Make.Prefab<StoryBoardPopup>("StoryBoardPopup", null, 1);
		var popup = StoryBoardPopup.ShowStoyBoard("storyboard/1.png", "storyboard/text.png", "storyboard/1", 3f);
		int closed = 0;
		popup.onCloseEvent.AddListener(() => closed++);
		// The popup is placed under the object tagged Canvas.
		Assert.Same(GameObject.FindGameObjectWithTag("Canvas").transform, popup.transform.parent);
		Assert.Null(popup.txtInfo.texture);
		// The text texture is still null right after ShowStoyBoard, so the load finishes within
		// the next second.
		StepUntil(() => popup.txtInfo.texture != null, 1);
		Assert.Same(popup.loadedTexture2D["storyboard/1.png"], popup.bg.texture);
		Assert.Empty(AudioManager.Instance.musics);   // OnShow comes after the opening scale
		StepUntil(() => AudioManager.Instance.musics.Count == 1, 1);
		Assert.Equal("storyboard/1", AudioManager.Instance.musics[0].path);
		Assert.Equal(1f, popup.transform.localScale.x, 3);
		// The duration is 3 s: at 2.9 s the close event has not fired, and it fires once within
		// the following second.
		Host.Step(2.9f);
		Assert.Equal(0, closed);
		StepUntil(() => closed == 1, 1);
		// After closing, the popup object has been destroyed.
		Assert.False(popup);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void Unlock_content_message_reaches_a_listening_page()
	{
		Make.Canvas();
		Make.Prefab<StoryBoardPopup>("StoryBoardPopup");
		var page = Make.Build<MakeupManager>("MakeupManager", null, null, 2);
		Host.Frame();
		// Only the live MakeupManager should log OnUnlockContents in reply.
		Messenger.DispatchEvent("event_unlock_content");
		Assert.Single(Debug.logs, l => l.message == "OnUnlockContents");
		Assert.Empty(Host.Exceptions);
		// After the page is destroyed, a second dispatch must not add another log, so Single still
		// holds.
		Object.Destroy(page.gameObject);
		Host.Frame();
		Messenger.DispatchEvent("event_unlock_content");
		Assert.Single(Debug.logs, l => l.message == "OnUnlockContents");
	}

	[Fact]
	public void Block_layer_shown_again_in_the_frame_its_remove_ran_stays_up()
	{
		Make.Canvas();
		// Show, then Remove, then Show again on the next frame through a coroutine; the layer must
		// survive the earlier Remove.
		BlockLayer.Show("BlockLayer2");
		BlockLayer.Remove();
		System.Collections.IEnumerator Again() { yield return null; BlockLayer.Show("BlockLayer2"); }
		Make.Add<GalneTor.ActionKit>().StartCoroutine(Again());   // coroutines run after the frame's Invoke
		Host.Frame();
		Assert.NotNull(GameObject.Find("BlockLayer2"));
	}
}
