// Stand-in for UnityEngine.Sprite: a rectangle of a texture with a pivot and a pixels-per-unit scale.
namespace UnityEngine
{
    public enum SpriteMeshType { FullRect = 0, Tight = 1 }

    public class Sprite : Object
    {
        [SerializeField] Texture2D m_Texture;
        [SerializeField] Rect m_Rect;
        [SerializeField] Vector2 m_Pivot;      // in pixels, from the rect's bottom-left
        [SerializeField] float m_PixelsPerUnit = 100f;

        /// <summary>Blank placeholder: the whole of a blank texture, pivot at the centre.</summary>
        public Sprite()
        {
            m_Texture = new Texture2D();
            m_Rect = new Rect(0, 0, m_Texture.width, m_Texture.height);
            m_Pivot = new Vector2(m_Rect.width / 2, m_Rect.height / 2);
        }

        /// <summary>pivot is normalized (0..1 of the rect), as Unity takes it.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f,
            uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight)
        {
            var s = new Sprite();
            s.m_Texture = texture;
            s.m_Rect = rect;
            s.m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            s.m_PixelsPerUnit = pixelsPerUnit;
            return s;
        }

        public Texture2D texture => m_Texture;
        public Rect rect => m_Rect;
        public Rect textureRect => m_Rect;     // never packed into an atlas
        public bool packed => false;

        // Local-space size and centre in units, the pivot at the origin (what a collider added at run time fits to).
        internal Vector2 localSize => new Vector2(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit);
        internal Vector2 localCenter => new Vector2((m_Rect.width / 2 - m_Pivot.x) / m_PixelsPerUnit, (m_Rect.height / 2 - m_Pivot.y) / m_PixelsPerUnit);
    }
}
