// Stand-in for UnityEngine.UI.AspectRatioFitter: keeps the width/height ratio wanted for its RectTransform.
// The ratio is kept; the RectTransform is not resized headless.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class AspectRatioFitter : UIBehaviour
    {
        [SerializeField] float m_AspectRatio = 1f;

        public float aspectRatio { get => m_AspectRatio; set => m_AspectRatio = value; }
    }
}
