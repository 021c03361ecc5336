// Jobs 11, 12, 24: entering a level (storyboard, gate), an in-level story segment, level complete and the gift.
using System;
using System.IO;
using System.Linq;
using GalneTor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Make;

/// <summary>The host's part for the level tests: streaming files, the shared popups and the level scenes.</summary>
static class Lv
{

	/// <summary>A fresh streaming-assets folder with the storyboard text, and the popups every level loads.</summary>
	public static void Popups()
	{
		// Each call points streaming assets at a new temp folder named with a fresh Guid, so files
		// written, or deleted, by one test do not reach another.
		Application.streamingAssetsPath = Path.Combine(Path.GetTempPath(), "t-flow-" + Guid.NewGuid().ToString("N"));
		// The storyboard popup reads this image; the last test deletes it and expects the level to
		// stop with a KeyNotFoundException.
		Png("storyboard/text.png");
		// Prefabs are only registered here and built when loaded; depth 1 fills the popup's empty
		// references one level deep.
		Make.Prefab<StoryBoardPopup>("StoryBoardPopup", null, 1);
		// Setup runs before Fill, so the gate's mask and lock button are a real Image and Button
		// instead of blank objects.
		Make.Prefab<ScenLockedController>("SceneLocked", s => {
			s.mask = s.gameObject.AddComponent<Image>();
			s.lockBtn = Make.Add<Button>("lockBtn", s.transform).transform;
		});
		Make.Prefab<IapPopUp>("MiniIapPopup", null, 1);
		Make.Prefab<PresentPopupController>("PresentPopup", p => {
			// The gift's Animator starts disabled; the level-complete test waits for the popup to
			// enable it before sending its completion message.
			p.gameObject.AddComponent<Animator>().enabled = false;
			// Each gift box is an Image with a "bg" child and a Button that starts
			// non-interactable; the level-complete test expects box2 tappable only after
			// OnAnimComplete.
			Image Box(string n) {
				var b = Make.Add<Image>(n, p.transform);
				b.gameObject.AddComponent<Button>().interactable = false;
				Make.Add<Image>("bg", b.transform);
				return b;
			}
			p.box1 = Box("box1"); p.box2 = Box("box2"); p.box3 = Box("box3");
			p.itemLight = Make.Add<Image>("itemLight", p.transform).transform;
			Make.Add<Image>("light", p.itemLight);
		}, 1);
	}

	/// <summary>
	/// Reads the first LabelKit under the talker's panel, inactive ones included (the true
	/// argument), so a hidden panel's text can still be read.
	/// </summary>
	public static string Said(TalkingKit t) => t.kitPanel.GetComponentInChildren<LabelKit>(true).text;

	/// <summary>Waits for the story's question and taps answer A (1) or B (2).</summary>
	public static void Answer(BaseStoryView s, int pick, Action<Func<bool>, float> stepUntil)
	{
		// The hand tip turning active marks the question as asked; 60 is the limit passed to
		// stepUntil.
		stepUntil(() => s.kitHandTips.gameObject.activeSelf, 60f);
		// Any pick other than 1 taps answer B.
		Tap(pick == 1 ? s.kitQA : s.kitQB);
	}

	/// <summary>Level 6 (Sorting) as its scene holds it: manager, story, view with 8 parts and their slots, UI.</summary>
	public static void SortingScene()
	{
		// The builder runs when the scene loads, under the name that both SceneManager.LoadScene
		// and Loading.Create use.
		Host.RegisterScene("SceneLevel6", () => {
			Make.Camera();
			var canvas = Make.Canvas();
			// The menu kit is built with depth 0, so none of its references are filled.
			var ui = Make.Build<SortingUIController>("UI", canvas, u => u.menuKit = Make.Build<MenuKit>("Menu", canvas, null, 0));
			// Fill made "itemHandTip" a bare child named after its field; it gets an Image here.
			ui.transform.Find("itemHandTip").gameObject.AddComponent<Image>();
			var view = Make.Build<SortingViewController>("View", canvas);
			// Pair i sits at x = i - 3.5, slot at y 2 above part at y -2; i = 0 gives (-3.5, 2)
			// and (-3.5, -2), i = 7 gives x 3.5.
			for (int i = 0; i < 8; i++) {
				var slot = Make.Add<BoxCollider2D>("slot" + i, view.viewPanel.transform);
				slot.transform.position = new Vector3(i - 3.5f, 2f, 0f);
				// Slot images start disabled; the level-complete test expects every one enabled
				// once all parts are placed.
				slot.gameObject.AddComponent<Image>().enabled = false;
				// Each part's only target is its own slot, and its hover reaches the view's
				// OnPartHover.
				Part(view.viewPanel.transform, "part" + i, view.OnPartHover, slot).transform.position = new Vector3(i - 3.5f, -2f, 0f);
			}
			var story = Make.Build<SortingStoryController>("Story", canvas, s => {
				Answers(s);
				s.talkPlayer = Talker(s.transform, "talkPlayer");
				s.talkFarkle = Talker(s.transform, "talkFarkle");
			});
			// The manager is built last, with no parent, so its setup can link the story, view and
			// UI already built.
			Make.Build<SortingManager>("Manager", null, m => {
				m.storyController = story;
				m.viewController = view;
				m.uiController = ui;
			});
		});
	}
}

public class LevelFlowTests : GameTest
{
	[Fact]
	public void Level_storyboard_closes_then_gate_stays_locked_until_the_players_own_video_reward()
	{
		Lv.Popups();
		Lv.SortingScene();
		// The scene is loaded directly here, not through Loading, and the storyboard must open
		// under the Canvas.
		SceneManager.LoadScene("SceneLevel6");
		Host.Frame();
		var board = UnityEngine.Object.FindObjectOfType<StoryBoardPopup>();
		Assert.Equal("Canvas", board.transform.parent.name);
		// Level 6 records its module with true; level 1 in the last test records false.
		Assert.Contains(("vampirestory1.0_noncore_level6", true), ModuleManager.Instance.entered);
		// After a second the storyboard's text texture is loaded and level 6's storyboard music
		// plays.
		Host.Step(1f);
		Assert.NotNull(board.txtInfo.texture);
		Assert.Contains(AudioManager.Instance.musics, m => m.path == "storyboard/6");

		StepUntil(() => GameObject.Find("MiniIapPopup(Clone)") != null);
		// A destroyed Unity object compares false, so the storyboard is gone by the time the shop
		// appears.
		Assert.False(board);
		var gate = UnityEngine.Object.FindObjectOfType<ScenLockedController>();
		Assert.Equal("Canvas", gate.transform.parent.name);
		var shop = GameObject.Find("MiniIapPopup(Clone)").GetComponent<IapPopUp>();
		Host.Step(0.5f);
		// Half a second after opening, the shop offers the full-level type.
		Assert.Equal(IapPopUp.IapShopType.Full_Level, shop.shopType);
		shop.OnClickVideo();                    // the stand-in has no ad ready
		shop.OnClickGetAllLevel();              // and its store answers unpaid
		Host.Step(1f);
		// Neither a video with no ad ready nor an unpaid purchase opens the gate, and the level's
		// PlayerPrefs key stays 0.
		Assert.True(gate);
		Assert.Equal(0, PlayerPrefs.GetInt("SceneLevel6"));

		// With an ad ready, the finished reward video sets SceneLevel6 to 1, removes the gate and
		// shows the story panel.
		PluginManager.Instance.TestMakeAdReady();
		shop.OnClickVideo();
		PluginManager.Instance.TestRewardVideo();
		Host.Step(1f);
		Assert.Equal(1, PlayerPrefs.GetInt("SceneLevel6"));
		Assert.False(gate);
		Assert.True(SortingManager.Instance.storyController.storyPanel.activeSelf);
		Assert.Empty(Host.Exceptions);
	}
	/// <summary>Loads level 6 as the map does and opens its gate with the test's own video reward or purchase.</summary>
	static SortingManager EnterSorting(bool buyAllLevels = false)
	{
		Lv.Popups();
		Lv.SortingScene();
		// Enters level 6 the way the map does, rather than by SceneManager.LoadScene.
		Loading.Create("SceneLevel6", 1f);
		StepUntil(() => GameObject.Find("MiniIapPopup(Clone)") != null);
		// The same half-second wait the first test needs before the shop's type is set.
		Host.Step(0.5f);
		// A successful purchase of UnlockManager.all_level opens the gate instead of a rewarded
		// video.
		if (buyAllLevels)
			PluginManager.Instance.TestPurchaseSucceeds(UnlockManager.all_level);
		else {
			PluginManager.Instance.TestMakeAdReady();
			GameObject.Find("MiniIapPopup(Clone)").GetComponent<IapPopUp>().OnClickVideo();
			PluginManager.Instance.TestRewardVideo();
		}
		return SortingManager.Instance;
	}

	[Fact]
	public void Story_segment_runs_its_steps_in_order_and_a_tap_answers_the_question()
	{
		var m = EnterSorting();
		var s = m.storyController;
		// By the time Farkle's opening line shows, the player's line is shown too.
		StepUntil(() => Lv.Said(s.talkFarkle) == "Riley? Is that you?");
		Assert.Equal("Yes…sorry I didn't see you!", Lv.Said(s.talkPlayer));
		Lv.Answer(s, 2, StepUntil);
		// After the tap, card B keeps its text, its image takes the highlight colour and the hand
		// tip hides.
		Assert.Equal("Oh, it's you Farkle. What are you doing here?", s.kitQB.GetComponentInChildren<LabelKit>().text);
		Assert.Equal(new Color32(0xFF, 0xDB, 0x4F, 0xFF), (Color32)s.kitQB.GetComponent<Image>().color);
		Assert.False(s.kitHandTips.gameObject.activeSelf);
		// 0.2 seconds later the answer's sound effect and the player's animation "3" on track 0
		// are playing.
		Host.Step(0.2f);
		Assert.Equal("anim/lv6/A/5_2", AudioManager.Instance.effects.Last().path);
		Assert.Equal("3", s.talkPlayer.animModel.state.GetCurrent(0).Animation.Name);

		// The view panel opening marks the end of the segment.
		StepUntil(() => m.viewController.viewPanel.activeSelf);
		// Only log lines starting with FINISH or NEXT are kept, so other logging does not disturb
		// the exact, ordered match.
		var steps = Debug.logs.Select(l => l.message).Where(l => l.StartsWith("FINISH") || l.StartsWith("NEXT")).ToList();
		Assert.Equal(new[] { "FINISH: FIRST", "NEXT START STEP: SECOND" }, steps);
		Assert.Equal(BaseStoryView.EStoryStep.SECOND, s.nextStep);
		Assert.False(s.storyPanel.activeSelf);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void Level_played_from_its_scene_load_unlocks_the_next_level_opens_a_gift_and_returns_to_the_map()
	{
		int maps = 0;
		// Counts SceneMap loads so the test can wait for the return to the map.
		Host.RegisterScene("SceneMap", () => maps++);
		var m = EnterSorting(buyAllLevels: true);
		// Five kinds with six icons each: 30 PNGs under Assets/Preloads/Texture/matchpk, written
		// before the gift is opened.
		foreach (var kind in new[] { "bag", "bottoms", "coat", "necklace", "top" })
			for (int i = 1; i <= 6; i++) Png($"Assets/Preloads/Texture/matchpk/{kind}/icon/{i}.png");
		var s = m.storyController;
		Lv.Answer(s, 1, StepUntil);
		StepUntil(() => m.viewController.viewPanel.activeSelf);
		// One more frame after the panel opens, before any part is dragged.
		Host.Frame();
		var slots = m.viewController.viewPanel.GetComponentsInChildren<BoxCollider2D>();
		// Each part hovers one frame over its first collider, its own slot; a part used up is
		// destroyed, which Drag checks.
		foreach (var part in m.viewController.viewPanel.GetComponentsInChildren<CollisionTriggerTool>())
			Drag(part, 1, part.colliders[0]);
		// The story returns once all eight parts are placed, and by then every slot image must be
		// enabled.
		StepUntil(() => s.storyPanel.activeSelf);
		Assert.All(slots, c => Assert.True(c.GetComponent<Image>().enabled));
		// Two more questions follow, each answered B.
		for (int q = 0; q < 2; q++) Lv.Answer(s, 2, StepUntil);

		StepUntil(() => GameObject.Find("PresentPopup(Clone)") != null, 120f);
		// Finishing level 6 unlocks level 7 in UnlockManager and in GameData's "UnlockedMap",
		// counts one completed level and plays the finish particle once.
		Assert.Equal(7, UnlockManager.instance.GetUnlockMapLevel());
		Assert.Equal(7, GameData.SharedData["UnlockedMap"]);
		Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
		Assert.Equal(1, m.levelfinishParticle.playCount);
		var gift = GameObject.Find("PresentPopup(Clone)").GetComponent<PresentPopupController>();
		StepUntil(() => gift.GetComponent<Animator>().enabled);
		// Boxes become tappable only after this message; tapping box2 then makes box1
		// non-interactable.
		gift.SendMessage("OnAnimComplete");         // the opening animation's event
		Assert.True(gift.box2.GetComponent<Button>().interactable);
		gift.OnClickBox(gift.box2);                 // the box's button
		Assert.False(gift.box1.GetComponent<Button>().interactable);
		// The reward sprite is set first, then SceneMap loads exactly once.
		StepUntil(() => gift.reward.sprite != null);
		StepUntil(() => maps == 1);
		Assert.Equal("SceneMap", Host.ActiveScene);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void Level_1_has_no_gate_and_a_storyboard_without_its_text_image_stops_a_level()
	{
		Lv.Popups();
		// Level 1's scene comes from BenchTests.MakeupScene.
		BenchTests.MakeupScene(false);
		SceneManager.LoadScene("SceneLevel1");
		StepUntil(() => MakeupManager.Instance.storyController.storyPanel.activeSelf);
		Assert.Contains(("vampirestory1.0_core_makeup", false), ModuleManager.Instance.entered);
		// Level 1 creates no gate.
		Assert.Null(UnityEngine.Object.FindObjectOfType<ScenLockedController>());
		Assert.Empty(Host.Exceptions);

		File.Delete(Path.Combine(Application.streamingAssetsPath, "storyboard/text.png"));
		Lv.SortingScene();
		SceneManager.LoadScene("SceneLevel6");
		// Without the text image, 8 seconds of play log exactly one exception, a
		// KeyNotFoundException; no gate appears and the story panel stays hidden.
		Host.Step(8f);
		Assert.IsType<System.Collections.Generic.KeyNotFoundException>(Assert.Single(Host.Exceptions));
		Assert.Null(UnityEngine.Object.FindObjectOfType<ScenLockedController>());
		Assert.False(SortingManager.Instance.storyController.storyPanel.activeSelf);
	}
}
