using UnityEngine;

/// <summary>
/// UGUIObject limit to drag along the line
/// </summary>
public class UGUIDragLine : MonoBehaviour {
    private UGUIDrag m_Drag;
    public Transform dragStartPos;
    public Transform dragEndPos;

    void Start() {
        m_Drag = GetComponent<UGUIDrag>();
        m_Drag.OnDragMoveAction += OnDragAction;
    }

    void OnDragAction(UGUIDrag obj) {
        if (dragStartPos && dragEndPos) {
            Vector3 temp = m_Drag.dragTarget.position;
            if (Mathf.Abs(dragStartPos.position.y - dragEndPos.position.y) > Mathf.Abs(dragStartPos.position.x - dragEndPos.position.x)) {    //vertical
                Transform left = dragStartPos.position.y < dragEndPos.position.y ? dragStartPos : dragEndPos;
                Transform right = dragStartPos.position.y > dragEndPos.position.y ? dragStartPos : dragEndPos;

                float value = Mathf.Clamp(m_Drag.dragTarget.position.y, left.position.y, right.position.y);

                if (right.position.y - left.position.y != 0) {
                    temp.x = (right.position.x - left.position.x) * (value - left.position.y) / (right.position.y - left.position.y) + left.transform.position.x;
                }
                temp.y = value;
                m_Drag.dragTarget.position = temp;
            } else {   //horizontal
                Transform top = dragStartPos.position.x < dragEndPos.position.x ? dragStartPos : dragEndPos;
                Transform bottom = dragStartPos.position.x > dragEndPos.position.x ? dragStartPos : dragEndPos;

                float value = Mathf.Clamp(m_Drag.dragTarget.position.x, top.position.x, bottom.position.x);

                if (bottom.position.x - top.position.x != 0) {
                    temp.y = (bottom.position.y - top.position.y) * (value - top.position.x) / (bottom.position.x - top.position.x) + top.transform.position.y;
                }
                temp.x = value;
                m_Drag.dragTarget.position = temp;
            }
        }
    }
}
