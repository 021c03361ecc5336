/*
 * Keeps a UGUIDrag's dragTarget on a chain of waypoints taken from pathParent's children, one
 * straight segment at a time. Start subscribes to the drag's move event and, when autoInitPath is
 * set, applies the serialized index as the start. Each drag event projects the target onto the
 * current segment. Coming within 0.01 of the segment's end advances to the next one, wrapping from
 * the last child to child 0. Reaching the waypoint just before the start raises OnPathDone and
 * stops all further constraint.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class UGUIDragPath : MonoBehaviour
{
	[SerializeField] UnityEvent _OnPathDone = new UnityEvent();

    public Transform pathParent;
    [SerializeField] int index;

    int indexEnd;
    UGUIDrag m_Drag;

    bool done;
    public bool autoInitPath = true;
    public UnityEvent OnPathDone
    {
        get
        {
            return _OnPathDone;
        }
    }
    /// <summary>
    /// The end is the waypoint before the start, or the last child when the start is 0, so the path
    /// visits every child. An out-of-range value is still stored in index but only logs an error.
    /// </summary>
    public int indexStart
    {
        set
        {
            index = value;
            if (null != pathParent)
            {
                if (value > pathParent.childCount - 1)
                {
                    Debug.LogErrorFormat("[{0}]:invalid value!", value);
                }
                else
                {
                    if (value > 0) indexEnd = value - 1;
                    else indexEnd = pathParent.childCount - 1;
                    Debug.LogFormat("[index]:{0},[indexEnd]:{1}", index, indexEnd);
                    SetupNextPath();
                }
            }
        }
    }
    public Transform posStart
    {
        get
        {
            return dragStartPos;
        }
        set
        {
            dragStartPos = value;
        }
    }
    public Transform posEnd
    {
        get
        {
            return dragEndPos;
        }
        set
        {
            dragEndPos = value;
        }
    }
    Transform dragStartPos;
    Transform dragEndPos;

	// Use this for initialization
	void Start ()
    {
        m_Drag = GetComponent<UGUIDrag>();
        m_Drag.OnDragMoveAction += OnDragAction;
        if (autoInitPath) indexStart = index;
	}

    /// <summary>
    /// Once the path is done, drags are no longer held to any segment.
    /// </summary>
    private void OnDragAction(UGUIDrag obj)
    {
        if (done) return;
        if (dragStartPos && dragEndPos)
        {
            Vector3 pos = m_Drag.dragTarget.position;
            // Interpolates along whichever axis has the larger span. The target is clamped between
            // the segment's lower and higher end on that axis, and the other coordinate is derived
            // linearly. For example, with s=(0,0), e=(2,4) and target y=1, x=2*1/4=0.5. A target y
            // of 6 clamps to the end (2,4).
            if (Mathf.Abs(dragStartPos.position.y - dragEndPos.position.y) > Mathf.Abs(dragStartPos.position.x - dragEndPos.position.x))
            {
                var s = dragStartPos.position.y < dragEndPos.position.y ? dragStartPos : dragEndPos;
                var e = dragStartPos.position.y > dragEndPos.position.y ? dragStartPos : dragEndPos;

                float y = Mathf.Clamp(m_Drag.dragTarget.position.y, s.position.y, e.position.y);
                if (e.position.y - s.position.y != 0) pos.x = (e.position.x - s.position.x) * (y - s.position.y) / (e.position.y - s.position.y) + s.transform.position.x;
                pos.y = y;
                m_Drag.dragTarget.position = pos;
            }
            else 
            {
                var s = dragStartPos.position.x < dragEndPos.position.x ? dragStartPos : dragEndPos;
                var e = dragStartPos.position.x > dragEndPos.position.x ? dragStartPos : dragEndPos;

                float x = Mathf.Clamp(m_Drag.dragTarget.position.x, s.position.x, e.position.x);
                if (e.position.x - s.position.x != 0) pos.y = (e.position.y - s.position.y) * (x - s.position.x) / (e.position.x - s.position.x) + s.transform.position.y;
                pos.x = x;
                m_Drag.dragTarget.position = pos;
            }
            // The Vector2 conversion ignores z, so only x and y count toward reaching the end.
            if (Vector2.Distance(m_Drag.dragTarget.position, dragEndPos.position) < 0.01f)
            {
                SetupNextPath();
            }
        }
    }

    void SetupNextPath()
    {
        if (done) return;
        if (null == pathParent) return;
        // With 5 children and start 2, indexEnd is 1, and the segments run 2→3, 3→4, 4→0, 0→1.
        // Arriving here with index 1 finishes the path.
        if (index == indexEnd) 
        {
            done = true;
            OnDone();
            return;
        }
        if (index >= pathParent.childCount - 1)
        {
            index = -1;
            if (null == dragEndPos) dragEndPos = pathParent.GetChild(0);
        }
        // The first segment starts at child index. Later segments chain from the previous end, so
        // the path stays continuous.
        if (null == dragEndPos)
        {
            dragStartPos = pathParent.GetChild(index);
            index++;
            dragEndPos = pathParent.GetChild(index);
        }
        else
        {
            dragStartPos = dragEndPos;
            index++;
            dragEndPos = pathParent.GetChild(index);
        }
    }
        
    public void OnDone()
    {
        OnPathDone.Invoke();
    }
}
