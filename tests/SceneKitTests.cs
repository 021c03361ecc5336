// Jobs 58, 59, 62, 64 and the talking kit (issue 7): kits that live across a scene, load files or run a scene.
using System.IO;
using System.Linq;
using GalneTor;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Make;

public class SceneKitTests : GameTest
{
	/// <summary>
	/// This is a shortcut to the audio manager, whose played, stopped and music lists the tests
	/// read.
	/// </summary>
	static AudioManager Audio => AudioManager.Instance;

	[Fact]
	public void Game_data_keeps_retained_and_cloned_objects_and_the_model_info_across_a_scene_load()
	{
		var data = GameData.Instance;
		var lipstick = Make.Go("Lipstick");
		var model = Make.Go("Model");
		model.transform.position = new Vector3(1, 2, 0);
		var other = Make.Go("Other");
		// The lipstick is kept as it is, and the model is kept through a clone. After the load,
		// the model and the plain object are destroyed while both kept objects remain; the clone
		// sits at (1024, 1024, 1024), not at the model's (1, 2, 0).
		data.RetainObject(lipstick, ModelInfo.CLONE_LAYER_LIPSTICK);
		var clone = data.CloneObject(model, ModelInfo.CLONE_MATCHPK_MODEL);
		// Model info is set before the load to check that it also survives the load.
		ModelInfo.Instance.SetInfo(ModelInfo.ITEMKEY.DRESS, 4);

		SceneManager.LoadScene("SceneMap");
		Assert.True(other == null && model == null);
		Assert.Same(data, GameData.Instance);
		Assert.Same(lipstick, data.GetObject(ModelInfo.CLONE_LAYER_LIPSTICK));
		Assert.Same(clone, data.GetObject(ModelInfo.CLONE_MATCHPK_MODEL));
		Assert.True(lipstick && clone);
		Assert.Equal(Vector3.one * 1024, clone.transform.position);
		Assert.Equal(4, ModelInfo.Instance.GetInfoInt(ModelInfo.ITEMKEY.DRESS));

		data.RetainObject(lipstick, ModelInfo.CLONE_LAYER_LIPSTICK);   // the same object again: it stays
		Assert.True(lipstick);
		Assert.Same(lipstick, data.GetObject(ModelInfo.CLONE_LAYER_LIPSTICK));
		// RemoveObject destroys the object. RemoveAllObject(false) drops the entries but leaves
		// the objects alive, while the default call destroys them.
		data.RemoveObject(ModelInfo.CLONE_LAYER_LIPSTICK);
		Assert.True(lipstick == null);
		data.RemoveAllObject(false);
		Assert.True(clone);
		Assert.Null(data.GetObject(ModelInfo.CLONE_MATCHPK_MODEL));
		data.RetainObject(clone, ModelInfo.CLONE_MATCHPK_MODEL);
		data.RemoveAllObject();
		Assert.True(clone == null);
		Assert.Null(data.GetObject(ModelInfo.CLONE_MATCHPK_MODEL));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void A_second_game_data_is_destroyed_at_the_frame_end_and_the_first_stays()
	{
		var data = GameData.Instance;
		// A second copy made from the same Resources prefab is removed at the next frame end, and
		// the first instance and the single ModelInfo stay.
		var copy = Object.Instantiate(Resources.Load<GameObject>("[GameData]"));
		Assert.True(copy != null);   // Destroy waits for the frame's end
		Host.Frame();
		Assert.True(copy == null);
		Assert.Same(data, GameData.Instance);
		Assert.Single(Object.FindObjectsOfType<ModelInfo>());
	}

	[Fact]
	public void Preload_fills_the_kits_from_streaming_assets_and_resources_then_reports()
	{
		// The images are registered with their sizes, and the Resources sprite is registered under
		// icons/star. icons/none is never registered.
		Png("ui/bg.png", 32, 16);
		Png("ui/paper.png", 12, 10);
		var icon = new Sprite();
		Host.RegisterAsset("icons/star", icon);
		var root = Make.Go("Layer");
		// Builds a component T under root and adds a PreloadKit that points at path.
		PreloadKit Kit<T>(string name, string path) where T : Component {
			var k = Make.Build<T>(name, root.transform, null, 0, true).gameObject.AddComponent<PreloadKit>();
			k.assetPath = path;
			return k;
		}
		var bg = Kit<Image>("Bg", "ui/bg.png");
		var paper = Kit<RawImage>("Paper", "ui/paper.png");
		var view = Make.Build<BaseView>("View", null, v => {
			v.preLoadObjects = new[] { root.transform };
			// icons/none has no asset, yet the preload still finishes, reports once and throws
			// nothing.
			v.preLoadTextures = new[] { new BasePageManager.Asset { path = "icons/star", folder = BasePageManager.AssetPath.Resources },
				new BasePageManager.Asset { path = "icons/none", type = BasePageManager.AssetType.Sprites, folder = BasePageManager.AssetPath.Resources } };
		});
		int reported = 0;
		view.OnPreloaded += () => reported++;

		view.StartPreLoad();
		StepUntil(() => view.isPreloaded, 2);
		Assert.Equal(1, reported);
		Assert.Same(icon, view.loadedSprite["icons/star"]);
		// The Image gets the sprite stored in loadedSprite under its path, which is 32 by 16. The
		// RawImage gets the Texture2D from loadedTexture2D, which is 12 wide.
		Assert.Same(view.loadedSprite["ui/bg.png"], bg.GetComponent<Image>().sprite);
		Assert.Equal(new Vector2(32, 16), bg.GetComponent<Image>().sprite.rect.size);
		Assert.Same(view.loadedTexture2D["ui/paper.png"], paper.GetComponent<RawImage>().texture);
		Assert.Equal(12, paper.GetComponent<RawImage>().texture.width);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void Model_kit_creates_the_layout_items_of_its_json_file()
	{
		// A throwaway project folder holds the layout JSON with two entries and a 64 by 32 image
		// for bed only.
		var project = Path.Combine(Path.GetTempPath(), "layout-" + System.Guid.NewGuid());
		var folder = Path.Combine(project, "Assets/Game/Layouts/room/");
		Directory.CreateDirectory(folder);
		File.WriteAllText(folder + "layout.json",
			"{\"bed\":{\"x\":10,\"y\":-20,\"z\":0,\"width\":64,\"height\":32},\"old lamp\":{\"x\":1,\"y\":2,\"z\":0,\"width\":8,\"height\":8}}");
		Png("bed.png", 64, 32, folder + "images");
		// folderPrefix is set through Set to room/, the folder under Assets/Game/Layouts that
		// holds the JSON.
		var kit = Make.Build<ModelKit>("Room", Make.Canvas(), k => Set(k, "folderPrefix", "room/"), 0, true);
		var cwd = Directory.GetCurrentDirectory();
		Directory.SetCurrentDirectory(project);   // the editor runs from the project folder
		try {
			kit.CreateLayoutItem();
			kit.CreateLayoutItem();   // again: the same items are updated
		}
		finally { Directory.SetCurrentDirectory(cwd); Directory.Delete(project, true); }

		var rt = (RectTransform)kit.transform;
		// The kit takes a 768 by 1024 size and a zero pivot. Having two children after two calls
		// shows that the items are reused, not doubled.
		Assert.Equal((new Vector2(768, 1024), Vector2.zero), (rt.sizeDelta, rt.pivot));
		Assert.Equal(2, kit.transform.childCount);
		var bed = kit.transform.Find("bed").GetComponent<Image>();
		Assert.True(bed.gameObject.activeSelf);
		Assert.Equal("LAYOUTITEM", bed.tag);
		Assert.Equal(new Vector2(64, 32), bed.sprite.rect.size);
		Assert.Equal(new Vector2(64, 32), bed.rectTransform.sizeDelta);
		Assert.Equal(new Vector3(10, -20, 0), bed.transform.localPosition);
		// The key old lamp is found under the child name old_lamp.
		Assert.False(kit.transform.Find("old_lamp").gameObject.activeSelf);   // no image for it

		// RemoveAllItem leaves no child.
		kit.RemoveAllItem();
		Assert.Equal(0, kit.transform.childCount);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void Test_scene_runs_its_controllers_and_ends_in_level_seven()
	{
		Make.Camera();
		var ui = Make.Build<TestUIController>("UI", null, null, 0);
		var view = Make.Build<TestViewController>("View", null, null, 2);
		view.head.transform.position = new Vector3(3, 2, 0);
		Make.Build<TestManager>("Manager", null, m => { m.uiController = ui; m.viewController = view; }, 0);
		Host.Step(1.2f);
		Assert.Equal(new Vector3(3, 2, 0), view.picture.transform.position);   // OnEnter moved the picture to the head
		var order = new[] { "Awake", "OnEnable", "Start", "FixedUpdate", "Update", "LateUpdate", "OnGUI" };
		// The first eight lifecycle messages in the log must come in this order, with a second
		// FixedUpdate after OnGUI.
		Assert.Equal(order.Append("FixedUpdate"), Debug.logs.Select(l => l.message).Where(order.Contains).Take(8));
		Assert.Equal("1", view.anim.AnimationName);

		// Key A sets animation 0 on track 1 of the view's animation.
		Input.PressKey(KeyCode.A);
		Host.Frame();
		Assert.Equal("0", view.anim.state.GetCurrent(1).Animation.Name);

		// A press, OnClick and release at (512, 384) over two frames must leave at least one
		// non-transparent pixel in the painter's render texture.
		Input.SetMouse(new Vector3(512, 384, 0), true);
		view.OnClick();
		Host.Frame();
		Input.SetMouse(new Vector3(512, 384, 0), false);
		Host.Frame();
		var rtex = view.painter.renderTexture;
		RenderTexture.active = rtex;
		var shot = new Texture2D(rtex.width, rtex.height);
		shot.ReadPixels(new Rect(0, 0, rtex.width, rtex.height), 0, 0);
		Assert.Contains(shot.GetPixels(), p => p.a > 0);

		// After 5.3 s of the step-in, the line text is shown, its voice lv7/1 has played and the
		// typing sound UI/Type has been stopped.
		view.StartStepIn();
		Host.Step(3f + 2.3f);
		Assert.Equal("Will Riley go out with Farkle?", view.texView.text);
		Assert.Contains(Audio.effects, e => e.path == "lv7/1");
		Assert.Contains(Audio.stopped, s => s.path == "UI/Type");

		view.OnDotweenPath();
		Assert.Equal("h1", view.pathHeart.GetChild(0).name);

		// Ending the scene loads SceneLevel7.
		TestManager.Instance.OnSceneEnd();
		StepUntil(() => Host.ActiveScene == "SceneLevel7");
		Assert.Empty(Host.Exceptions);
	}

	/// <summary>
	/// Records that the story's pre-start step ran. The step yields nothing, so it adds no wait.
	/// </summary>
	class PreStory : SortingStoryController
	{
		public bool pre;
		protected override System.Collections.IEnumerator OnPreStartAnim() { pre = true; yield break; }
	}

	[Fact]
	public void Talking_kit_plays_a_sorting_story_line_panel_voice_wait_then_idle()
	{
		// Builds a talking kit whose panel starts hidden, with a move offset of (0, -200) and a
		// label child.
		TalkingKit Talk(string name, Transform parent) => Make.Build<TalkingKit>(name, parent, t => {
			t.kitPanel = Make.Build<ActionKit>("Panel", t.transform, p => p.offsetMove = new Vector2(0, -200), 0, true);
			Make.Add<LabelKit>("Label", t.kitPanel.transform);
			t.kitPanel.gameObject.SetActive(false);
		}, 2);
		var story = Make.Build<PreStory>("Story", Make.Canvas(), s => {
			s.talkPlayer = Talk("Player", s.transform);
			s.talkFarkle = Talk("Farkle", s.transform);
		});
		// the level's manager, held switched off: only its story runs here
		Make.Build<SortingManager>("Manager", null, m => { m.enabled = false; m.showMenuInStoryView = false; m.storyController = story; }, 0);
		Host.Frame();
		var player = story.talkPlayer;
		var label = player.kitPanel.GetComponentInChildren<Text>(true);

		// Entering runs the pre-start step. Within 5 s the player's panel is up with its text, and
		// the first voice is the last music played.
		story.OnEnter();
		Assert.True(story.pre);
		StepUntil(() => label.text == "Oh no!!", 5);
		float shown = Time.time;
		Assert.True(player.kitPanel.gameObject.activeSelf);
		Assert.Equal("anim/lv6/A/1", Audio.musics.Last().path);
		Assert.Equal("hu xi dong hua", player.animModel.AnimationName);   // "1" played once, then the idle loop
		Assert.True(player.animModel.state.GetCurrent(0).Loop);

		StepUntil(() => !player.kitPanel.gameObject.activeSelf, 3);
		// The panel hides 1 s plus its own move duration after the text showed, within 0.05 s
		// either way.
		Assert.InRange(Time.time - shown, 1f + player.kitPanel.duration - 0.05f, 1f + player.kitPanel.duration + 0.05f);
		// The other speaker's line then appears within 2 s with the second voice.
		StepUntil(() => story.talkFarkle.kitPanel.GetComponentInChildren<Text>(true).text == "Oh, are you ok?!", 2);
		Assert.Equal("anim/lv6/A/2", Audio.musics.Last().path);
		Assert.Empty(Host.Exceptions);
	}
}
