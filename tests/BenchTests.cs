// Jobs 13, 14: the bench (tools step in, each done, all done) and the sidebar, inside level 1 (Makeup).
using System.Reflection;
using GalneTor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Make;

/// <summary>
/// Level 1's tests run headless. Each test registers the scene with MakeupScene, loads it and then
/// advances time with Host.Step. Every test ends by asserting that Host.Exceptions is empty, so an
/// exception raised while stepping fails the test even when the other checks pass.
/// </summary>
public class BenchTests : GameTest
{

	/// <summary>
	/// Adds an Image to the new BenchTool before the caller's setup runs. When setup is null, the
	/// ?. call skips it.
	/// </summary>
	static BenchTool Tool(string name, Transform panel, System.Action<BenchTool> setup = null) =>
		Make.Build<BenchTool>(name, panel, t => { t.gameObject.AddComponent<Image>(); setup?.Invoke(t); }, 1);

	/// <summary>Level 1 (Makeup) as its scene holds it; its first bench has ToolHair and either ToolShoe or the sidebar tool ToolEyes.</summary>
	internal static void MakeupScene(bool sidebarTool)
	{
		// The builder lambda is handed to Host under the name "SceneLevel1". EnterMakeup registers
		// it and only then calls SceneManager.LoadScene with that same name.
		Host.RegisterScene("SceneLevel1", () => {
			Make.Camera();
			var canvas = Make.Canvas();
			var model = Make.Build<MakeupModel>("Model", canvas, m => m.gameObject.AddComponent<ActionKit>());
			var view = Make.Build<MakeupViewController>("View", canvas);
			var ui = Make.Build<MakeupUIController>("UI", canvas, u => {
				u.menuKit = Make.Build<MenuKit>("Menu", canvas, null, 0);
				// benchFirst and layerBench start as the same object. The first test reads
				// layerBench.name to see it change from "BenchFirst" to "BenchSecond".
				u.benchFirst = u.layerBench = Bench("BenchFirst", u.transform, out _).gameObject;
				u.benchSecond = Bench("BenchSecond", u.transform, out _).gameObject;
				u.layerModel = model;
				u.layerSidebar = Make.Add<ActionKit>("layerSidebar", u.transform).gameObject;
				// The sidebar kit's ScrollRect gets a new "content" child as its content, cast to
				// RectTransform.
				u.sidebarKit = Make.Build<SidebarKit>("Sidebar", u.layerSidebar.transform,
					k => k.GetComponent<ScrollRect>().content = (RectTransform)Make.Go("content", k.transform, true).transform, 0);
			});
			// Both benches and the sidebar layer start inactive. EnterMakeup treats benchFirst
			// becoming active as the sign that the level has reached its bench.
			ui.benchFirst.SetActive(false);
			ui.benchSecond.SetActive(false);
			ui.layerSidebar.SetActive(false);
			// The tools are added after the UI is built because they go under the "toolPanel"
			// child that Bench made inside benchFirst.
			var panel = ui.benchFirst.transform.Find("toolPanel");
			// Set writes these members by their string names, so "doneAnimImmediately" and
			// "doneItemAnim" must match the BenchTool members exactly.
			Tool("ToolHair", panel, t => Set(t, "doneAnimImmediately", true));
			if (!sidebarTool)
				Tool("ToolShoe", panel, t => Set(t, "doneItemAnim", false));
			else {
				// No SpriteRenderer is added, so the box keeps its default unit size. With the
				// object unscaled and placed at (0, 2), it covers x from -0.5 to 0.5 and y from
				// 1.5 to 2.5. Its children p0..p3 sit at x = 0, 0.2, 0.4 and 0.6 on y = 2.
				var face = Make.Add<BoxCollider2D>("face", view.viewPanel.transform);
				face.transform.position = new Vector3(0, 2, 0);
				for (int i = 0; i < 4; i++) Make.Go("p" + i, face.transform).transform.position = new Vector3(i * 0.2f, 2, 0);
				// Both formats take an item index. For item 1 they give "lv1/eyes/icon/1.png" and
				// "lv1/eyes/1.png", which are paths the sidebar test writes with Png.
				var node = Make.Build<TargetNode>("eyes", view.layerModel.transform, n => {
					n.gameObject.AddComponent<Image>();
					n.iconFormat = "lv1/eyes/icon/{0}.png";
					n.imageFormat = "lv1/eyes/{0}.png";
					n.defaultIndex = 0;
					n.defaultShow = false;
				}, 0);
				node.gameObject.SetActive(false);
				// This is the template for sidebar items. The second test checks that its "Icon"
				// and "SelectedIcon" children are resized to 8 by 8.
				var item = Make.Go("item", ui.layerSidebar.transform).AddComponent<Toggle>();
				item.gameObject.AddComponent<ToolIconButton>();
				Make.Add<Image>("Icon", item.transform);
				Make.Add<Image>("SelectedIcon", item.transform);
				// ToolEyes starts at (0, -3), below the face. Its hover listener passes the tool
				// to view.OnHoverSidebarNode, which is the path into the sidebar.
				Tool("ToolEyes", panel, t => {
					t.transform.position = new Vector3(0, -3, 0);
					var data = t.gameObject.AddComponent<SidebarData>();
					data.targetNode = node;
					data.template = item.transform;
					data.iconListName = "lv1";
					var tool = t.gameObject.AddComponent<CollisionTriggerTool>();
					t.gameObject.AddComponent<UGUIDrag>();
					tool.colliders = new Collider2D[] { face };
					tool.onHoverCollisionsEvt.AddListener(() => view.OnHoverSidebarNode(tool));
				});
			}
			var story = Make.Build<MakeupStoryController>("Story", canvas, s => {
				Answers(s);
				s.talkPlayer = Talker(s.transform, "talkPlayer");
			});
			Make.Build<MakeupManager>("Manager", null, m => {
				m.storyController = story;
				m.viewController = view;
				m.uiController = ui;
				m.modelController = model;
			});
		});
	}

	/// <summary>Loads level 1 and plays on to its view: the first bench is in.</summary>
	MakeupUIController EnterMakeup(bool sidebarTool)
	{
		Lv.Popups();
		MakeupScene(sidebarTool);
		SceneManager.LoadScene("SceneLevel1");
		var ui = Object.FindObjectOfType<MakeupUIController>();
		// StepUntil advances the host until the first bench is active, with 60f passed as its
		// limit.
		StepUntil(() => ui.benchFirst.activeSelf, 60f);
		return ui;
	}

	[Fact]
	public void Bench_tools_step_in_each_is_marked_done_and_all_done_moves_on_to_the_second_bench()
	{
		var ui = EnterMakeup(sidebarTool: false);
		var hair = (RectTransform)ui.benchFirst.transform.Find("toolPanel/ToolHair");
		// After 1.5 s the hair tool has slid in to anchored position zero. The TOOLIN sound has
		// played twice, matching the two tools on the bench.
		Host.Step(1.5f);
		Assert.Equal(Vector2.zero, hair.anchoredPosition);
		Assert.Equal(2, AudioManager.Instance.effects.FindAll(e => e.path == GameSound.COMMON.TOOLIN).Count);

		ui.SetToolDone("ToolHair");
		Host.Step(1.5f);
		Assert.True(ui.IsToolDone("ToolHair"));
		Assert.Equal(Vector3.one, hair.Find("[done]").localScale);
		Assert.False(ui.IsToolDone("ToolShoe"));
		Assert.Equal("BenchFirst", ui.layerBench.name);
		var shoe = ui.benchFirst.transform.Find("toolPanel/ToolShoe").GetComponent<BenchTool>();
		Assert.False(hair.GetComponent<BenchTool>().CheckPreDoneTool(shoe));   // not done: it shakes
		Host.Step(0.1f);
		Assert.True(shoe.transform.localScale.x > 1.05f);
		// The reverse check passes because hair was already marked done.
		Assert.True(shoe.CheckPreDoneTool(hair.GetComponent<BenchTool>()));
		Host.Step(1f);

		ui.SetToolDone("ToolShoe");
		Host.Step(3f);
		// Once both tools are done, 3 s are enough to switch layerBench to the second bench and to
		// scale the model to 0.95, compared to three decimals.
		Assert.Equal("BenchSecond", ui.layerBench.name);
		Assert.False(ui.benchFirst.activeSelf);
		Assert.True(ui.benchSecond.activeSelf);
		Assert.Equal(0.95f, ui.layerModel.transform.localScale.x, 3);
		// ShowUI is called on an inactive spare bench, and the bench must become active again.
		var spare = Bench("BenchSpare", ui.transform, out _);
		spare.gameObject.SetActive(false);   // as an auto-hiding move out leaves it
		spare.ShowUI();
		Host.Step(1f);
		Assert.True(spare.gameObject.activeSelf);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void Sidebar_loads_until_the_first_missing_icon_picks_resets_unlocks_by_own_video_and_returns_to_the_bench()
	{
		var ui = EnterMakeup(sidebarTool: true);
		// Icons and images exist for items 1 to 3 only. Loading stops at the first missing icon,
		// which gives four buttons: "Item_1024" first, then Item_1 to Item_3.
		Png("comm/button/reset_item.png", "lv1/eyes/icon/1.png", "lv1/eyes/icon/2.png", "lv1/eyes/icon/3.png",
			"lv1/eyes/1.png", "lv1/eyes/2.png", "lv1/eyes/3.png");
		Host.Step(1.5f);
		var eyes = ui.benchFirst.transform.Find("toolPanel/ToolEyes");
		// This is set before the drag, so items built afterwards size their icons to 8.
		eyes.GetComponent<SidebarData>().maxIconWidth = 8;
		Drag(eyes, 1, eyes.GetComponent<CollisionTriggerTool>().colliders);
		var node = eyes.GetComponent<SidebarData>().targetNode;
		StepUntil(() => ui.sidebarKit.GetComponentsInChildren<ToolIconButton>().Length == 4);
		Host.Step(1f);
		Assert.False(ui.benchFirst.activeSelf);
		var items = ui.sidebarKit.GetComponentsInChildren<ToolIconButton>();
		Assert.Equal(new[] { "Item_1024", "Item_1", "Item_2", "Item_3" }, System.Array.ConvertAll(items, i => i.name));
		Assert.Null(items[1].transform.Find("lockImg"));
		foreach (var icon in new[] { "Icon", "SelectedIcon" })
			Assert.Equal(new Vector2(8, 8), ((RectTransform)items[1].transform.Find(icon)).sizeDelta);
		Assert.NotNull(items[2].transform.Find("lockImg"));

		Tap(items[1]);
		Host.Step(0.5f);
		Assert.True(node.gameObject.activeSelf);
		Assert.Equal("lv1/eyes/1.png", node.GetComponent<Image>().sprite.texture.name);
		// Tapping the first button, "Item_1024", hides the node that item 1 showed.
		Tap(items[0]);
		Host.Step(0.5f);
		Assert.False(node.gameObject.activeSelf);

		Tap(items[2]);
		Host.Step(0.5f);
		var shop = GameObject.Find("MiniIapPopup(Clone)").GetComponent<IapPopUp>();
		// The first OnClickVideo leaves item 2 locked and the node hidden. Only after the ad is
		// made ready and the reward is paid does the lock go.
		shop.OnClickVideo();                    // no ad is ready on the stand-in
		Host.Step(0.5f);
		Assert.NotNull(items[2].transform.Find("lockImg"));
		Assert.False(node.gameObject.activeSelf);
		PluginManager.Instance.TestMakeAdReady();
		shop.OnClickVideo();
		PluginManager.Instance.TestRewardVideo();
		Host.Step(1f);
		Assert.Null(items[2].transform.Find("lockImg"));
		// The saved key is iconListName "lv1", the node name "eyes" and the item name run
		// together.
		Assert.True(PlayerPrefs.HasKey("lv1eyes_Item_2"));
		Tap(items[2]);
		Host.Step(0.5f);
		Assert.Equal("lv1/eyes/2.png", node.GetComponent<Image>().sprite.texture.name);

		// Done closes the sidebar layer, brings the first bench back and marks ToolEyes done.
		ui.OnClickSidebarDone();
		Host.Step(2f);
		Assert.False(ui.layerSidebar.activeSelf);
		Assert.True(ui.benchFirst.activeSelf);
		Assert.True(ui.IsToolDone("ToolEyes"));
		Assert.Equal(Vector3.one, eyes.Find("[done]").localScale);
		Assert.Empty(Host.Exceptions);
	}
}
