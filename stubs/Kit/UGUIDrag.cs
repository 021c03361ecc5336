// Stands in for the helper library's UGUIDrag: drags a UI element. The EventSystem (headless: a test) calls
// OnBeginDrag / OnDrag / OnEndDrag with a PointerEventData.
// Coordinate rule: a pointer's screen position becomes a world point thus. If dragTarget lies under a Canvas whose
// renderMode is not ScreenSpaceOverlay and that has a worldCamera (the outermost such Canvas), that camera's
// ScreenToWorldPoint at the target's depth; otherwise the UI's world space is screen pixels (world x, y = screen x, y).
// The target's z is kept, and it keeps the offset from the pointer that it had when the drag began.
// - Begin (component enabled, canDrag, every DragValidCheckEvent handler agreeing): the home (parent, sibling index,
//   local position) is noted, dragTarget goes under dragingParentNode (else the outermost Canvas) as last sibling,
//   keeping its world position; OnBeginDragAction.
// - Each drag (while dragging and canDrag): dragTarget follows the pointer, OnDragAction, OnDragMoveAction; then with
//   sendHoverEvent the enabled Collider2Ds (outside dragTarget) at triggerPos (else dragTarget), within triggerRadius,
//   get SendMessage(onHoverMethodName, Collider2D[]) while any, and onHoverOutMethodName once when none are left.
// - End: OnEndDragAction (if the drag began), then BackPosition() unless canDrag was cleared or it already went back.
// - BackPosition ends the dragging, puts the target back under its home parent and index, OnTweenStartAction,
//   tweens it home (DOTween, 0.3 s), OnTweenOverAction.
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(RectTransform))]
public class UGUIDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public RectTransform dragTarget;
    public Transform triggerPos;
    public float triggerRadius;
    public bool canDrag = true;
    public Transform dragingParentNode;
    public bool sendHoverEvent;
    public string onHoverMethodName = "OnHover";
    public string onHoverOutMethodName = "OnHoverOut";

    public event Action<UGUIDrag, PointerEventData> OnBeginDragAction, OnDragAction, OnEndDragAction;
    public event Action<UGUIDrag> OnDragMoveAction, OnTweenStartAction, OnTweenOverAction;
    public event Func<PointerEventData, bool> DragValidCheckEvent;

    const float BackDuration = 0.3f;
    Transform m_homeParent;
    int m_homeIndex;
    Vector3 m_homeLocal;
    bool m_hasHome, m_began, m_hovering;
    Vector3 m_offset;
    Tween m_back;

    public bool isDragging { get; private set; }

    void Awake()
    {
        if (dragTarget == null) dragTarget = (RectTransform)transform;
    }

    void Start()
    {
        if (!m_hasHome) NoteHome();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!isActiveAndEnabled || !canDrag || isDragging) return;
        if (DragValidCheckEvent != null)
            foreach (Func<PointerEventData, bool> check in DragValidCheckEvent.GetInvocationList())
                if (!check(eventData)) return;
        if (m_back != null) { m_back.Kill(); m_back = null; }   // caught on its way back: the home stays
        else NoteHome();
        isDragging = m_began = true;
        m_hovering = false;
        var canvas = OuterCanvas();
        var parent = dragingParentNode != null ? dragingParentNode : canvas != null ? canvas.transform : null;
        if (parent != null && dragTarget.parent != parent) dragTarget.SetParent(parent, true);
        dragTarget.SetAsLastSibling();
        m_offset = dragTarget.position - PointerWorld(eventData.position);
        OnBeginDragAction?.Invoke(this, eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!isActiveAndEnabled || !isDragging || !canDrag) return;
        dragTarget.position = PointerWorld(eventData.position) + m_offset;
        OnDragAction?.Invoke(this, eventData);
        OnDragMoveAction?.Invoke(this);
        if (sendHoverEvent && isDragging) Hover();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!m_began) return;
        m_began = false;
        bool back = isDragging && canDrag;
        isDragging = false;
        OnEndDragAction?.Invoke(this, eventData);
        if (back) BackPosition();
    }

    public void BackPosition()
    {
        isDragging = false;
        if (!m_hasHome) NoteHome();
        m_back?.Kill();
        SetDefaultParent();
        SetDefaultIndex();
        OnTweenStartAction?.Invoke(this);
        m_back = dragTarget.DOLocalMove(m_homeLocal, BackDuration).OnComplete(() =>
        {
            m_back = null;
            OnTweenOverAction?.Invoke(this);
        });
    }

    public void SetDefaultParent()
    {
        if (m_hasHome && dragTarget.parent != m_homeParent) dragTarget.SetParent(m_homeParent, true);
    }

    public void SetDefaultIndex()
    {
        if (m_hasHome) dragTarget.SetSiblingIndex(m_homeIndex);
    }

    void NoteHome()
    {
        m_homeParent = dragTarget.parent;
        m_homeIndex = dragTarget.GetSiblingIndex();
        m_homeLocal = dragTarget.localPosition;
        m_hasHome = true;
    }

    void Hover()
    {
        Vector2 at = (triggerPos != null ? triggerPos : dragTarget).position;
        var all = triggerRadius > 0 ? Physics2D.OverlapCircleAll(at, triggerRadius) : Physics2D.OverlapPointAll(at);
        var hits = Array.FindAll(all, c => !c.transform.IsChildOf(dragTarget));
        if (hits.Length > 0)
        {
            m_hovering = true;
            SendMessage(onHoverMethodName, hits, SendMessageOptions.DontRequireReceiver);
        }
        else if (m_hovering)
        {
            m_hovering = false;
            SendMessage(onHoverOutMethodName, SendMessageOptions.DontRequireReceiver);
        }
    }

    // The outermost Canvas above the target (null when there is none).
    Canvas OuterCanvas()
    {
        Canvas outer = null;
        for (var t = dragTarget.parent; t != null; t = t.parent)
        {
            var c = t.GetComponent<Canvas>();
            if (c != null) outer = c;
        }
        return outer;
    }

    Vector3 PointerWorld(Vector2 screen)
    {
        float z = dragTarget.position.z;
        var canvas = OuterCanvas();
        var cam = canvas != null && canvas.renderMode != RenderMode.ScreenSpaceOverlay ? canvas.worldCamera : null;
        if (cam == null) return new Vector3(screen.x, screen.y, z);
        var w = cam.ScreenToWorldPoint(new Vector3(screen.x, screen.y, z - cam.transform.position.z));
        return new Vector3(w.x, w.y, z);
    }
}
