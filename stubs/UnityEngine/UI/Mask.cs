// Stand-in for UnityEngine.UI.Mask: clips its children to its Graphic. Nothing is drawn, so it only marks the object.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Mask : UIBehaviour { }
}
