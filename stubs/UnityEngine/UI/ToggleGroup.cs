// Stand-in for UnityEngine.UI.ToggleGroup: keeps at most one of its toggles on (see Toggle).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ToggleGroup : UIBehaviour
    {
        // Toggles join when their group is set and when they are enabled; a copy's toggles join the copy so.
        readonly List<Toggle> m_Toggles = new List<Toggle>();

        internal void RegisterToggle(Toggle t) { if (!m_Toggles.Contains(t)) m_Toggles.Add(t); }
        internal void UnregisterToggle(Toggle t) => m_Toggles.Remove(t);

        internal bool AnyOtherOn(Toggle t)
        {
            foreach (var o in m_Toggles) if (o != t && o && o.isOn) return true;
            return false;
        }

        internal void NotifyToggleOn(Toggle on)
        {
            foreach (var o in m_Toggles.ToArray()) if (o != on && o) o.isOn = false;
        }
    }
}
