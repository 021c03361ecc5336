// Stand-in for UnityEngine.UI.Graphic: the base of the UI pieces that show something (Image, RawImage, Text).
// Nothing is drawn; it keeps its colour and whether it takes pointer hits.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;

        public Color color { get => m_Color; set => m_Color = value; }
        /// <summary>Whether the pointer can hit this graphic.</summary>
        public bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public RectTransform rectTransform => transform as RectTransform;

        /// <summary>Sizes the RectTransform to the content's pixel size.</summary>
        public virtual void SetNativeSize() { }
    }
}
