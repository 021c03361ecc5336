// Stand-in for UnityEngine.UI.RawImage: a Graphic showing a whole Texture.
namespace UnityEngine.UI
{
    public class RawImage : Graphic
    {
        [SerializeField] Texture m_Texture;

        public Texture texture { get => m_Texture; set => m_Texture = value; }

        /// <summary>sizeDelta becomes the texture's size in pixels (no texture: unchanged).</summary>
        public override void SetNativeSize()
        {
            if (m_Texture == null) return;
            rectTransform.sizeDelta = new Vector2(m_Texture.width, m_Texture.height);
        }
    }
}
