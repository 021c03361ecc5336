// Stand-in for UnityEngine.EventSystems.BaseEventData and PointerEventData: what the EventSystem hands to a handler.
// Headless the test fills one in and calls the handler, as the EventSystem would.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        /// <summary>As in Unity; the event system is not kept (EventSystem.current may be null headless).</summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        /// <summary>Current pointer position, in screen pixels.</summary>
        public Vector2 position { get; set; }
        /// <summary>Where the press began, in screen pixels.</summary>
        public Vector2 pressPosition { get; set; }
        /// <summary>Pointer movement since the last event.</summary>
        public Vector2 delta { get; set; }
        /// <summary>True while a drag is under way.</summary>
        public bool dragging { get; set; }
        /// <summary>The object that received the press.</summary>
        public GameObject pointerPress { get; set; }
    }
}
