// Stand-in for UnityEngine.Camera and GUILayer: screen <-> world mapping for a camera looking down +z
// (its rotation is ignored), orthographic by default. Render() only clears the target texture to black: nothing is drawn.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public RenderTexture targetTexture;

        /// <summary>The enabled camera on an active object tagged "MainCamera", else the first enabled camera.</summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (var c in FindObjectsOfType<Camera>())
                {
                    if (!c.isActiveAndEnabled) continue;
                    if (c.gameObject.tag == "MainCamera") return c;
                    if (first == null) first = c;
                }
                return first;
            }
        }

        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public float aspect => pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight;

        // Half the visible height at distance d in front of the camera.
        float HalfHeight(float d) => orthographic ? orthographicSize : d * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var l = p - transform.position;
            float h = HalfHeight(l.z);
            if (h == 0) return new Vector3(0.5f, 0.5f, l.z);
            return new Vector3(0.5f + l.x / (2 * h * aspect), 0.5f + l.y / (2 * h), l.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float h = HalfHeight(v.z);
            var c = transform.position;
            return new Vector3(c.x + (v.x - 0.5f) * 2 * h * aspect, c.y + (v.y - 0.5f) * 2 * h, c.z + v.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var v = WorldToViewportPoint(p);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s) =>
            ViewportToWorldPoint(new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z));

        public void Render()
        {
            if (targetTexture != null) targetTexture.Fill(Color.black);
        }
    }

    /// <summary>Stand-in for UnityEngine.GUILayer (legacy GUI on a camera): no state.</summary>
    public class GUILayer : Behaviour { }
}
