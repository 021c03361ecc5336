// Stand-in for UnityEngine.EventSystems.UIBehaviour: the base of the UI components.
// Adding one to a GameObject turns its Transform into a RectTransform (the core does this).
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        /// <summary>Active in the hierarchy and enabled.</summary>
        public virtual bool IsActive() => isActiveAndEnabled;
    }
}
