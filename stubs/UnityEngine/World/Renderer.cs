// Stand-in for UnityEngine.Renderer, SpriteRenderer, MeshRenderer and MeshFilter: they hold what they would draw.
// Nothing is drawn headless.
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] Material m_Material;
        bool m_OwnMaterial;                    // material was instanced for this renderer (not copied on Instantiate)
        public int sortingOrder;
        public string sortingLayerName = "Default";

        public Material sharedMaterial
        {
            // Never null here; in Unity a MeshRenderer added from script has no material and reads
            // null.
            get { if (m_Material == null) m_Material = DefaultMaterial(); return m_Material; }
            set { m_Material = value; m_OwnMaterial = false; }
        }

        /// <summary>As in Unity, the first read makes a copy of the shared material that only this renderer uses.</summary>
        public Material material
        {
            get
            {
                if (!m_OwnMaterial)
                {
                    var src = sharedMaterial;
                    m_Material = new Material(src) { name = src.name + " (Instance)" };
                    m_OwnMaterial = true;
                }
                return m_Material;
            }
            set { m_Material = value; m_OwnMaterial = true; }
        }

        internal virtual Material DefaultMaterial() => new Material(Shader.Find("Standard")) { name = "Default-Material" };
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;

        internal override Material DefaultMaterial() => new Material(Shader.Find("Sprites/Default")) { name = "Sprites-Default" };
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }
}
