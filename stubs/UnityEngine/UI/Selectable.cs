// Stand-in for UnityEngine.UI.Selectable: the base of Button and Toggle, which answer the pointer only while interactable.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

        /// <summary>Whether a pointer may use it (no CanvasGroup headless, so just interactable).</summary>
        public virtual bool IsInteractable() => m_Interactable;
    }
}
