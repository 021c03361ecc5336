// The host's part: builds scene objects and prefabs as a scene would hold them (shared by the tests and the example).
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GalneTor;

/// <summary>Builds what a scene or a prefab holds.</summary>
public static class Make
{
	public static GameObject Go(string name, Transform parent = null, bool ui = false)
	{
		// UI objects get a RectTransform at creation.
		var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
		// worldPositionStays false keeps the local values under the new parent.
		if (parent != null) go.transform.SetParent(parent, false);
		return go;
	}

	public static T Add<T>(string name = null, Transform parent = null) where T : Component =>
		Go(name ?? typeof(T).Name, parent).AddComponent<T>();

	/// <summary>The UI root (the scene's one, else a new one): tagged "Canvas", rendered by the main camera so UI and world share one space.</summary>
	public static Transform Canvas()
	{
		// Reuses a root tagged Canvas, so repeated calls share one canvas.
		var found = GameObject.FindGameObjectWithTag("Canvas");
		if (found) return found.transform;
		var cam = UnityEngine.Camera.main ?? Camera();
		var canvas = Add<Canvas>("Canvas");
		canvas.tag = "Canvas";
		canvas.renderMode = RenderMode.ScreenSpaceCamera;
		canvas.worldCamera = cam;
		return canvas.transform;
	}

	public static Camera Camera()
	{
		var cam = Add<Camera>("Main Camera");
		cam.tag = "MainCamera";
		cam.orthographic = true;
		// z = -10 keeps objects at z = 0 in front of the camera.
		cam.transform.position = new Vector3(0, 0, -10);
		return cam;
	}

	/// <summary>Registers a prefab for Resources.Load(path): built off-scene, so no lifecycle runs on it.</summary>
	public static T Prefab<T>(string path, Action<T> setup = null, int depth = 0, bool ui = false) where T : Component
	{
		T c = null;
		Host.Prefab(path, () => { c = Build(path, null, setup, depth, ui); return c.gameObject; });
		return c;
	}

	/// <summary>
	/// A component on a new object, with its setup run and its still-empty references filled with blank objects
	/// (children of their own, as a scene holds them) down to the given depth, before Awake runs.
	/// </summary>
	public static T Build<T>(string name = null, Transform parent = null, Action<T> setup = null, int depth = 1, bool ui = false) where T : Component
	{
		var go = Go(name ?? typeof(T).Name, parent, ui);
		// Inactive while the component is added, so Awake and OnEnable wait until setup and Fill
		// are done. Activating then runs them with the references in place.
		go.SetActive(false);
		var c = go.AddComponent<T>();
		setup?.Invoke(c);
		Fill(c, depth);
		go.SetActive(true);
		return c;
	}

	/// <summary>Fills the component's empty serialized references with blank objects.</summary>
	public static void Fill(Component c, int depth)
	{
		// Depth 1 fills only the component's own fields. Each child component is filled to depth -
		// 1.
		if (depth <= 0) return;
		// The walk up the base types stops at UnityEngine's assembly. DeclaredOnly visits each
		// field once.
		for (var t = c.GetType(); t != null && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
			foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				// These are the fields Unity serializes: public ones, or ones marked
				// SerializeField.
				if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsStatic) continue;
				var ft = f.FieldType;
				// The cast uses Unity's equality, so a destroyed reference counts as empty.
				// References set by setup are kept.
				if (!typeof(UnityEngine.Object).IsAssignableFrom(ft) || (UnityEngine.Object)f.GetValue(c) != null) continue;
				object v = null;
				if (ft == typeof(GameObject)) v = Go(f.Name, c.transform);
				else if (ft == typeof(Transform)) v = Go(f.Name, c.transform).transform;
				else if (ft == typeof(RectTransform)) v = Go(f.Name, c.transform, true).transform;
				else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract) {
					var child = Go(f.Name, c.transform).AddComponent(ft);
					Fill(child, depth - 1);
					v = child;
				}
				else if (!typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && ft.GetConstructor(Type.EmptyTypes) != null) {
					v = Activator.CreateInstance(ft);
					((UnityEngine.Object)v).name = f.Name;
				}
				if (v != null) f.SetValue(c, v);
			}
	}

	/// <summary>Sets a serialized field (private ones too) as the inspector does.</summary>
	public static T Set<T>(T o, string field, object value)
	{
		FieldInfo f = null;
		// A field found nowhere on the chain ends in an exception once the walk passes object.
		for (var t = o.GetType(); f == null; t = t.BaseType) f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		f.SetValue(o, value);
		return o;
	}

	/// <summary>Ships small real PNG files under the streaming assets.</summary>
	public static void Png(params string[] paths)
	{
		foreach (var path in paths) Png(path, 4, 4);
	}

	/// <summary>Ships a real w x h PNG under the given root (the streaming assets when none).</summary>
	public static void Png(string path, int w, int h, string root = null)
	{
		path = Path.Combine(root ?? Application.streamingAssetsPath, path);
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		var t = new Texture2D(w, h);
		// One pixel is set. The file only has to be a valid PNG of that size.
		t.SetPixel(0, 0, Color.red);
		File.WriteAllBytes(path, t.EncodeToPNG());
	}

	/// <summary>A tap on a click handler (else on the object's UITouch), as the EventSystem sends it.</summary>
	public static void Tap(Component c) =>
		(c as IPointerClickHandler ?? c.GetComponent<UITouch>()).OnPointerClick(new PointerEventData(EventSystem.current) { pointerPress = c.gameObject });

	/// <summary>A story talker whose panel (an ActionKit) holds the label it speaks into.</summary>
	public static TalkingKit Talker(Transform parent, string name = "talk") =>
		Build<TalkingKit>(name, parent, t => Add<LabelKit>("label", (t.kitPanel = Add<ActionKit>("panel", t.transform)).transform));

	/// <summary>A story's two answer cards (a tappable image with its label) and its hand tip, hidden.</summary>
	public static void Answers(BaseStoryView s)
	{
		ActionKit Card(string name) => Build<ActionKit>(name, s.transform, k => {
			Add<LabelKit>("label", k.transform);
			k.gameObject.AddComponent<Image>();
			k.gameObject.AddComponent<UITouch>();
		}, 0);
		s.kitQA = Card("QA");
		s.kitQB = Card("QB");
		s.kitHandTips = Add<ActionKit>("handTips", s.transform);
		s.kitHandTips.gameObject.SetActive(false);
	}

	/// <summary>A bench layer with its tool panel, both stepped in by their ActionKits.</summary>
	public static BenchKit Bench(string name, Transform parent, out Transform panel)
	{
		var kit = Go(name, parent, true).AddComponent<BenchKit>();
		panel = Go("toolPanel", kit.transform, true).AddComponent<ActionKit>().transform;
		return Set(kit, "toolPanel", panel.gameObject);
	}

	/// <summary>A draggable image whose hover over its targets reaches the view's handler (the scene's UnityEvent).</summary>
	public static CollisionTriggerTool Part(Transform panel, string name, Action<CollisionTriggerTool> hover, params Collider2D[] targets)
	{
		var go = Go(name, panel, true);
		go.AddComponent<Image>();
		go.AddComponent<UGUIDrag>();
		var t = go.AddComponent<CollisionTriggerTool>();
		t.colliders = targets;
		t.onHoverCollisionsEvt.AddListener(() => hover(t));
		return t;
	}

	/// <summary>A bench tool: a part with its done mark (a hidden template), animated in or done at once.</summary>
	public static BenchTool Tool(Transform panel, string name, bool markAnim, Action<CollisionTriggerTool> hover, params Collider2D[] targets)
	{
		var go = Part(panel, name, hover, targets).gameObject;
		var mark = Go("done", go.transform, true);
		mark.SetActive(false);
		return Set(Set(go.AddComponent<BenchTool>(), "doneItemTemplate", mark), "doneItemAnim", markAnim);
	}

	/// <summary>A box collider at a world point.</summary>
	public static Collider2D Spot(string name, Transform parent, Vector2 at)
	{
		var c = Add<BoxCollider2D>(name, parent);
		c.transform.position = at;
		return c;
	}

	/// <summary>A finger pulls the tool upward, stays over each place the frames, lets go, and the tool settles.</summary>
	public static void Drag(Component tool, int frames, params Component[] over)
	{
		var cam = UnityEngine.Camera.main;
		var d = tool.GetComponent<UGUIDrag>();
		Vector2 at = cam.WorldToScreenPoint(d.transform.position);
		// The press starts 20 px below and moves up, so the drag begins upward.
		var e = new PointerEventData(null) { pressPosition = at - Vector2.up * 20, position = at, delta = Vector2.up * 20, dragging = true };
		d.OnBeginDrag(e);
		foreach (var c in over)
			for (int i = 0; i < frames; i++) {
				// One frame over each target's screen point lets its triggers run.
				e.position = cam.WorldToScreenPoint(c.transform.position);
				d.OnDrag(e);
				Host.Frame();
			}
		if (d) d.OnEndDrag(e);   // a part used up is gone
		Host.Step(0.5f);
	}
}
