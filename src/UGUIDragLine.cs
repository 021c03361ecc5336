/*
 * Keeps a UGUIDrag target on the segment between two transforms after each drag move, clamping
 * along the segment's dominant axis and interpolating the other coordinate.
 */
using UnityEngine;

/// <summary>
/// UGUIObject limit to drag along the line
/// </summary>
public class UGUIDragLine : MonoBehaviour {
    private UGUIDrag m_Drag;
    public Transform dragStartPos;
    public Transform dragEndPos;

    void Start() {
        // The handler is added once and relies on a UGUIDrag on the same object.
        m_Drag = GetComponent<UGUIDrag>();
        m_Drag.OnDragMoveAction += OnDragAction;
    }

    void OnDragAction(UGUIDrag obj) {
        if (dragStartPos && dragEndPos) {
            Vector3 temp = m_Drag.dragTarget.position;
            // The larger span picks the axis. Ends at (0,0) and (100,200) count as vertical: a
            // target at y 250 clamps to 200 and gets x 0 + 100*200/200 = 100.
            if (Mathf.Abs(dragStartPos.position.y - dragEndPos.position.y) > Mathf.Abs(dragStartPos.position.x - dragEndPos.position.x)) {    //vertical
                Transform bottom = dragStartPos.position.y < dragEndPos.position.y ? dragStartPos : dragEndPos;
                Transform top = dragStartPos.position.y > dragEndPos.position.y ? dragStartPos : dragEndPos;

                float value = Mathf.Clamp(m_Drag.dragTarget.position.y, bottom.position.y, top.position.y);

                // Avoids dividing by zero; x then keeps the dragged value.
                if (top.position.y - bottom.position.y != 0) {
                    temp.x = (top.position.x - bottom.position.x) * (value - bottom.position.y) / (top.position.y - bottom.position.y) + bottom.transform.position.x;
                }
                temp.y = value;
                m_Drag.dragTarget.position = temp;
            } else {   //horizontal
                // When both ends coincide, this branch runs, x is pinned to that point and y keeps
                // the dragged value.
                Transform left = dragStartPos.position.x < dragEndPos.position.x ? dragStartPos : dragEndPos;
                Transform right = dragStartPos.position.x > dragEndPos.position.x ? dragStartPos : dragEndPos;

                float value = Mathf.Clamp(m_Drag.dragTarget.position.x, left.position.x, right.position.x);

                if (right.position.x - left.position.x != 0) {
                    temp.y = (right.position.y - left.position.y) * (value - left.position.x) / (right.position.x - left.position.x) + left.transform.position.y;
                }
                temp.x = value;
                m_Drag.dragTarget.position = temp;
            }
        }
    }
}
