// Stand-in for UnityEngine.UI.Toggle: an on/off switch. Changing isOn raises onValueChanged; turning it on turns the
// other toggles of its ToggleGroup off (each raising its own event first), and the last one on in a group stays on.
// Headless a click is a test calling OnPointerClick, as the EventSystem would.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler
    {
        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                if (!value && InActiveGroup() && !m_Group.AnyOtherOn(this)) return;
                m_IsOn = value;
                if (value && InActiveGroup()) m_Group.NotifyToggleOn(this);
                onValueChanged.Invoke(value);
            }
        }

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                if (m_Group != null) m_Group.UnregisterToggle(this);
                m_Group = value;
                if (m_Group != null) m_Group.RegisterToggle(this);
            }
        }

        bool InActiveGroup() => m_Group != null && m_Group.isActiveAndEnabled && IsActive();

        protected virtual void OnEnable() { if (m_Group != null) m_Group.RegisterToggle(this); }

        protected virtual void OnDisable() { if (m_Group != null) m_Group.UnregisterToggle(this); }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
    }
}
