// Stand-in for UnityEngine.UI.Image: a Graphic showing a Sprite.
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }

        /// <summary>sizeDelta becomes the sprite's rect in pixels (no sprite: unchanged).</summary>
        public override void SetNativeSize()
        {
            if (m_Sprite == null) return;
            rectTransform.sizeDelta = m_Sprite.rect.size;
        }
    }
}
