// Stands in for the helper library's SpriteLayerInputManager: click picking on 2D colliders.
// Each frame it reads Input: a press and release (moved less than dragThreshold pixels) not over UI picks the
// enabled Collider2D under Input.mousePosition (Camera.main, Physics2D, nearest first) and sends
// "OnClick" with a TouchEvent to receiver, or to the picked object when receiver is not set.
using UnityEngine;

public class SpriteLayerInputManager : MonoBehaviour
{
    public class TouchEvent
    {
        public GameObject pointerOnObject;
    }

    /// <summary>The object that handles OnClick(TouchEvent) (set in the scene); null = the picked object.</summary>
    public GameObject receiver;

    const float dragThreshold = 10f;   // pixels, as the EventSystem's default
    Collider2D m_pressed;
    Vector3 m_pressPos;

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            m_pressed = InputUtil.CheckMouseOnUI() ? null : Pick();
            m_pressPos = Input.mousePosition;
        }
        if (Input.GetMouseButtonUp(0) && m_pressed != null)
        {
            var hit = Pick();
            bool click = hit == m_pressed && (Input.mousePosition - m_pressPos).magnitude < dragThreshold && !InputUtil.CheckMouseOnUI();
            m_pressed = null;
            if (!click) return;
            var evt = new TouchEvent { pointerOnObject = hit.gameObject };
            (receiver != null ? receiver : hit.gameObject).SendMessage("OnClick", evt, SendMessageOptions.DontRequireReceiver);
        }
    }

    static Collider2D Pick()
    {
        var cam = Camera.main;
        if (cam == null) return null;
        var hits = Physics2D.OverlapPointAll(cam.ScreenToWorldPoint(Input.mousePosition));
        return hits.Length > 0 ? hits[0] : null;
    }
}
