// The host's part for a start: the launch scene, then SceneHome and SceneStory with the few objects they hold.
// It starts LaunchManager on the host loop, presses Play on home, and prints what the player sees happen.
using System;
using GalneTor;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counts of audio effects, musics and entered modules already printed. Run starts each print loop
/// from these counts, so every entry is printed once across all Run calls.
/// </summary>
static class Program
{
	static int s_effects, s_musics, s_modules;
	/// <summary>
	/// The last scene name and the last story text seen, so that Run prints only changes.
	/// </summary>
	static string s_scene = "", s_text = "";

	static void Main()
	{
		Host.Reset();
		Make.Prefab<GameData>("[GameData]");
		// Both scenes are registered before the first frame, because Host builds a scene only from
		// its registered builder and otherwise loads an empty one.
		Host.RegisterScene("SceneHome", BuildHome);
		Host.RegisterScene("SceneStory", BuildStory);

		Console.WriteLine("launch scene: LaunchManager starts");
		Make.Camera();
		Make.Build<LaunchManager>("Launch");
		// Waits up to 20 simulated seconds until home exists and its Play button's x scale has
		// passed 1.01. The null check comes first, so the scale is never read before HomeManager
		// exists.
		Run(() => HomeManager.Instance != null && HomeManager.Instance.btnPlayShown(), 20);
		Console.WriteLine("player presses Play");
		HomeManager.Instance.uiController.OnClickPlay();
		Run(() => s_scene == "SceneStory", 10);
		// A condition that never holds runs the full 20 seconds, so the story plays on and its
		// events are printed.
		Run(() => false, 20);
		Console.WriteLine("done: " + Host.ActiveScene + " after " + Time.time.ToString("F1") + " s");
	}

	static bool btnPlayShown(this HomeManager home) => home.uiController.btnPlay.transform.localScale.x > 1.01f;

	/// <summary>Steps the loop, printing scene changes, sounds, modules and story text as they come.</summary>
	static void Run(Func<bool> until, float seconds)
	{
		// t counts simulated time in steps of FrameTime, so 20 seconds is at most 1200 frames.
		// until is tested before each frame, so a condition that is already true runs no frame.
		for (float t = 0; t < seconds && !until(); t += Host.FrameTime) {
			Host.Frame();
			if (Host.ActiveScene != s_scene) Say("scene " + (s_scene = Host.ActiveScene));
			var audio = AudioManager.Instance;
			for (; s_effects < audio.effects.Count; s_effects++) Say("sound " + audio.effects[s_effects].path);
			for (; s_musics < audio.musics.Count; s_musics++) Say("voice/music " + audio.musics[s_musics].path);
			var modules = ModuleManager.Instance.entered;
			for (; s_modules < modules.Count; s_modules++) Say("module " + modules[s_modules].module + (modules[s_modules].showAd ? " (ads)" : ""));
			var label = StoryManager.Instance != null ? StoryManager.Instance.viewController.label : null;
			// The assignment records every new text, but an empty text is not printed.
			if (label != null && label.text != s_text && (s_text = label.text) != "") Say("story: " + s_text);
		}
	}

	/// <summary>
	/// Puts Time.time in front of the message, five characters wide with one decimal, e.g. "[  2.5
	/// s] scene SceneStory".
	/// </summary>
	static void Say(string what) => Console.WriteLine($"[{Time.time,5:F1} s] {what}");

	static void BuildHome()
	{
		Transform canvas = Make.Canvas();
		var ui = Make.Build<HomeUIController>("UI", canvas, u => {
			u.btnPlay = Make.Go("btnPlay", canvas, true).AddComponent<RawImage>();
			u.btnPlay.gameObject.AddComponent<ActionKit>();
			Make.Go("particle", u.btnPlay.transform, true).AddComponent<Particle2DUGUI>();
		});
		var view = Make.Build<HomeViewController>("View");
		Make.Build<HomeManager>("HomeManager", null, m => { m.uiController = ui; m.viewController = view; });
	}

	static void BuildStory()
	{
		Transform canvas = Make.Canvas();
		var pages = new GameObject[4];
		var players = new SkeletonAnimation[4];
		// Builds four pages that start inactive, each with a "player" child holding a
		// SkeletonAnimation and an ActionKit; StoryViewController gets pages and players in the
		// same order.
		for (int i = 0; i < 4; i++) {
			pages[i] = Make.Go("page" + (i + 1));
			pages[i].SetActive(false);
			players[i] = Make.Add<SkeletonAnimation>("player", pages[i].transform);
			players[i].gameObject.AddComponent<ActionKit>();
		}
		var label = Make.Go("label", canvas, true).AddComponent<LabelKit>();
		var view = Make.Build<StoryViewController>("View", null, v => { v.pages = pages; v.players = players; v.label = label; });
		Make.Build<StoryManager>("StoryManager", null, m => m.viewController = view);
	}
}
