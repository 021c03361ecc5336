// Stand-in for UnityEngine.EventSystems.EventSystem: only EventSystem.current, the last one enabled.
// Nothing raycasts or routes input headless: a test calls a component's handler with a PointerEventData.
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        static EventSystem() { Host.OnReset += () => current = null; }

        protected virtual void OnEnable() { current = this; }

        protected virtual void OnDisable() { if (current == this) current = null; }
    }
}
