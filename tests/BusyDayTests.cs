/*
 * Plays level 3 (Busy Day) headless from story to end. Scene builds the story, view, UI and
 * manager that SceneLevel3's code uses, and returns their handles in a Level. The test then steps
 * until the story's LAST step, drags each bench tool onto the spots stored for it, and completes
 * each mini-game popup through Finish. Finally it checks that every tool is done and that map
 * level 4 is unlocked. Spots lays out rows of 1x1 box colliders, and Opened supplies the
 * storyboard art, the popups and the PlayerPrefs flag that an opened level needs.
 */
using System;
using System.IO;
using System.Reflection;
using GalneTor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Make;

public class BusyDayTests : GameTest
{
	[Fact]
	public void Busy_day_tools_and_mini_games_fill_the_bench_then_the_last_story_ends_the_level()
	{
		var s = Scene();
		StepUntil(() => s.story.nextStep == BaseStoryView.EStoryStep.LAST, 120);
		Host.Step(2f);   // the story hands over to the view and its bench
		Assert.True(s.view.viewPanel.activeSelf);

		Drag(s.tools["ToolMaBu"], 25, s.spots["rag"]);
		Drag(s.tools["ToolTuoBa"], 25, s.spots["mop"]);
		Drag(s.tools["ToolMieHuoQi"], 340, s.spots["fire"]);
		// ToolLuoSiDao has two colliders, first the camera's and then the bulb's. Each drop opens
		// its own popup, and Finish waits for that popup and completes it.
		Drag(s.tools["ToolLuoSiDao"], 1, s.spots["camera_collider"]);
		Finish<PuzzleCameraPopupController>(p => p.OnFinish());
		Assert.False(s.bench.IsToolDone("ToolLuoSiDao"));   // the bulb is still broken
		Drag(s.tools["ToolLuoSiDao"], 1, s.spots["bulb_collider"]);
		Finish<WireLinkPopupController>(p => p.OnFinish());
		Drag(s.tools["ToolZhenXian"], 1, s.spots["bag"]);
		Host.Step(1.5f);   // the needle sews along the bag's four points, then goes back
		Finish<FixBagPopupController>(p => p.OnFinish());
		Host.Step(1.5f);

		// The assertion message is the tool's name, so a failure names the tool that is not done.
		foreach (var t in s.tools.Keys) Assert.True(s.bench.IsToolDone(t), t);
		Assert.True(s.view.cameraOK.activeSelf && s.view.bulbOK.activeSelf && s.view.bagOK.activeSelf);
		Assert.False(s.view.bagBad.activeSelf);
		// Once the present popup appears, the story must have reached MAX and map level 4 must be
		// unlocked.
		StepUntil(() => UnityEngine.Object.FindObjectOfType<PresentPopupController>() != null, 60);
		Assert.Equal(BaseStoryView.EStoryStep.MAX, s.story.nextStep);
		Assert.Equal(4, UnlockManager.instance.GetUnlockMapLevel());
		Assert.Empty(Host.Exceptions);
	}

	// ---- the host's part: the few objects of SceneLevel3 the level touches ----
	class Level { public BusyDayStoryController story; public BusyDayViewController view; public BenchKit bench;
		/// <summary>
		/// Maps tool and spot names to objects. The same collider arrays that are handed to the
		/// tools are stored in spots, so the test drags onto exactly what each tool checks.
		/// </summary>
		public System.Collections.Generic.Dictionary<string, BenchTool> tools = new(); public System.Collections.Generic.Dictionary<string, Collider2D[]> spots = new(); }

	static Level Scene()
	{
		var canvas = Make.Canvas();
		// Registers the prefabs and the unlock flag before the story is built.
		Opened("SceneLevel3");
		var s = new Level();
		Make.Prefab<PuzzleCameraPopupController>("PuzzleCameraPopup");
		Make.Prefab<WireLinkPopupController>("WireLinkPopup");
		Make.Prefab<FixBagPopupController>("FixBagPopup");
		s.story = Make.Build<BusyDayStoryController>("Story", canvas, c => {
			c.talkPlayer = Talker(c.transform); c.talkMaya = Talker(c.transform);
			c.kitComics = new[] { Make.Add<ActionKit>(), Make.Add<ActionKit>(), Make.Add<ActionKit>(), Make.Add<ActionKit>() };
		});
		s.view = Make.Build<BusyDayViewController>("View", null);
		// The three OK objects start inactive, so the final assertion shows that the view switched
		// them on.
		foreach (var g in new[] { s.view.bagOK, s.view.bulbOK, s.view.cameraOK }) g.SetActive(false);
		// Each row starts at x = -4 and steps by 2.5. The four stains sit at x = -4, -1.5, 1 and
		// 3.5 on y = 0, and the two fires at x = -4 and -1.5 on y = 3.
		s.spots["rag"] = Spots("stain", 4, 0); s.spots["mop"] = Spots("water", 4, -3); s.spots["fire"] = Spots("fire", 2, 3);
		s.spots["camera_collider"] = Spots("camera_collider", 1, -4.5f); s.spots["bulb_collider"] = Spots("bulb_collider", 1, 4.5f);
		s.spots["bag"] = Spots("bag", 1, 6);
		for (int i = 0; i < 4; i++) Make.Go("p" + i, s.spots["bag"][0].transform);
		foreach (var c in s.spots["fire"]) Make.Add<ParticleSystem>("smoke", c.transform);
		var v = s.view;
		var ui = Make.Build<BusyDayUIController>("UI", canvas, u => {
			s.bench = Bench("LayerBench", u.transform, out var panel);
			u.layerBench = s.bench.gameObject;
			// Each tool is paired with its view hover handler and the spots it must touch.
			s.tools["ToolMaBu"] = Tool(panel, "ToolMaBu", false, v.OnHoverToolMabu, s.spots["rag"]);
			s.tools["ToolTuoBa"] = Tool(panel, "ToolTuoBa", false, v.OnHoverToolTuoba, s.spots["mop"]);
			s.tools["ToolMieHuoQi"] = Tool(panel, "ToolMieHuoQi", false, v.OnHoverToolMieHuoQi, s.spots["fire"]);
			s.tools["ToolLuoSiDao"] = Tool(panel, "ToolLuoSiDao", false, v.OnHoverToolLuosidao, s.spots["camera_collider"][0], s.spots["bulb_collider"][0]);
			s.tools["ToolZhenXian"] = Tool(panel, "ToolZhenXian", false, v.OnHoverToolZhenxian, s.spots["bag"]);
		});
		Make.Build<BusyDayManager>("Manager", null, m => { m.storyController = s.story; m.viewController = v; m.uiController = ui; });
		return s;
	}

	/// <summary>The mini-game plays out (its open animation over), then reaches its completion.</summary>
	static void Finish<T>(Action<T> done) where T : BasePopUp
	{
		// One second lets the popup's open animation finish. After done is called, the popup must
		// be gone within 0.5 s, or the test fails.
		Host.Step(1f);
		var p = UnityEngine.Object.FindObjectOfType<T>();
		Assert.NotNull(p);
		done(p);
		Host.Step(0.5f);
		Assert.Null(UnityEngine.Object.FindObjectOfType<T>());
	}

	/// <summary>The level's storyboard art and the gift popup exist, and the level was unlocked before.</summary>
	internal static void Opened(string scene)
	{
		Png("storyboard/text.png");
		Make.Prefab<StoryBoardPopup>("StoryBoardPopup", null, 1);
		Make.Prefab<PresentPopupController>("PresentPopup", p => p.gameObject.AddComponent<Animator>());
		// The flag's key is the scene name itself, set to 1.
		PlayerPrefs.SetInt(scene, 1);
	}

	internal static Collider2D[] Spots(string name, int n, float y)
	{
		var r = new Collider2D[n];
		for (int i = 0; i < n; i++) {
			r[i] = Spot(name, null, new Vector2(-4 + 2.5f * i, y));
			// The SpriteRenderer has no sprite. Setting size marks the box as fitted, so
			// BoxCollider2D never refits it and it stays 1x1. The cast relies on Spot returning a
			// BoxCollider2D.
			r[i].gameObject.AddComponent<SpriteRenderer>();
			((BoxCollider2D)r[i]).size = Vector2.one;
		}
		return r;
	}
}
