// Stands in for the helper library's SpriteDrag: drags a world sprite with the pointer, read from Input each frame
// through Camera.main. Works when added at run time with the defaults (dragTarget = its own transform).
// - A press (canDrag; not over UI while dragCheckUGUI) whose nearest collider with a SpriteDrag, under the pointer
//   (Physics2D), is this object's own Collider2D begins a drag: OnBeginDragAction.
// - Each frame while held (and canDrag): dragTarget follows the pointer, keeping its offset from the press, or at
//   pointer + dragOffset when isDragOriginPoint; its z is the pressed z + dragOffsetZ. Then OnDragAction.
// - Release: z back as it was (unless it went back), OnEndDragAction. It does not go home by itself.
// - BackPosition() ends the dragging and tweens dragTarget (DOTween, 0.3 s) to where it was at its first press,
//   then OnTweenBackAction.
using System;
using DG.Tweening;
using UnityEngine;

public class SpriteDrag : MonoBehaviour
{
    public Transform dragTarget;
    public Transform triggerPos;
    public bool canDrag = true;
    public bool dragCheckUGUI = true;
    public float dragOffsetZ;
    public bool isDragOriginPoint;
    public Vector2 dragOffset;

    public event Action<SpriteDrag> OnBeginDragAction, OnDragAction, OnEndDragAction, OnTweenBackAction;

    const float BackDuration = 0.3f;
    bool m_began, m_following, m_hasHome;
    Vector3 m_home, m_offset;
    float m_pressZ;
    Tween m_back;

    void Awake()
    {
        if (dragTarget == null) dragTarget = transform;
    }

    void Update()
    {
        if (!m_began)
        {
            if (Input.GetMouseButtonDown(0) && canDrag && !(dragCheckUGUI && InputUtil.CheckMouseOnUI()) && PressedOnMe()) Begin();
            else return;
        }
        if (Input.GetMouseButton(0)) Follow();
        else End();
    }

    void Begin()
    {
        if (m_back != null) { m_back.Kill(); m_back = null; }
        if (!m_hasHome) { m_home = dragTarget.localPosition; m_hasHome = true; }
        m_began = m_following = true;
        m_pressZ = dragTarget.position.z;
        var p = Pointer();
        m_offset = new Vector3(dragTarget.position.x - p.x, dragTarget.position.y - p.y, 0);
        OnBeginDragAction?.Invoke(this);
    }

    void Follow()
    {
        if (!m_following || !canDrag) return;
        var p = Pointer() + (isDragOriginPoint ? (Vector3)dragOffset : m_offset);
        dragTarget.position = new Vector3(p.x, p.y, m_pressZ + dragOffsetZ);
        OnDragAction?.Invoke(this);
    }

    void End()
    {
        m_began = false;
        if (m_following)
        {
            var p = dragTarget.position;
            dragTarget.position = new Vector3(p.x, p.y, m_pressZ);
        }
        m_following = false;
        OnEndDragAction?.Invoke(this);
    }

    public void BackPosition()
    {
        m_following = false;
        if (!m_hasHome) { m_home = dragTarget.localPosition; m_hasHome = true; }
        m_back?.Kill();
        m_back = dragTarget.DOLocalMove(m_home, BackDuration).OnComplete(() =>
        {
            m_back = null;
            OnTweenBackAction?.Invoke(this);
        });
    }

    bool PressedOnMe()
    {
        var own = GetComponent<Collider2D>();
        if (own == null || !own.enabled || Camera.main == null) return false;
        foreach (var c in Physics2D.OverlapPointAll(Pointer()))
        {
            var d = c.GetComponent<SpriteDrag>();
            if (d != null && d.isActiveAndEnabled) return c == own;
        }
        return false;
    }

    static Vector3 Pointer()
    {
        var cam = Camera.main;
        var m = Input.mousePosition;
        var w = cam.ScreenToWorldPoint(new Vector3(m.x, m.y, -cam.transform.position.z));
        return new Vector3(w.x, w.y, 0);
    }
}
