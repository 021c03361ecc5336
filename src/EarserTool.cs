/*
 * Makes a dragged tool erase from one or more render-texture painters. Drag begin puts each
 * painter into erase mode and starts a particle effect. Each drag step turns the tool's trigger
 * point, or the drag target if there is none, into a screen position with the main camera and
 * draws there on every initialized painter. Drag end closes the stroke. The particle stops only
 * when the drag tween finishes, not at drag end.
 */
using UnityEngine;

public class EarserTool : BaseTool
{
    [Space]
    [Header("Earser Tool")]

    public RenderTexturePainter[] painterCanvas;
    public ParticleSystem dragingParticle;

    protected override void Start()
    {
        base.Start();
    }
    protected override void OnDragToolBegin(UGUIDrag drag, UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnDragToolBegin(drag, eventData);
        // Erase mode is set on every painter, including uninitialized ones, and nothing in this
        // class turns it off.
        foreach (RenderTexturePainter canvasPainter in painterCanvas) canvasPainter.isErase = true;
        if (dragingParticle)
        {
            dragingParticle.Play();
        }
    }
    protected override void OnDragTool(UGUIDrag drag, UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnDragTool(drag, eventData);

        Transform target = m_drag.triggerPos != null ? m_drag.triggerPos : m_drag.dragTarget;
        foreach (RenderTexturePainter canvasPainter in painterCanvas)
        {
            if (canvasPainter.isInited)
            {
                // Painters that are not initialized are skipped, both here and in EndDraw.
                canvasPainter.Drawing(Camera.main.WorldToScreenPoint(target.position), null);
            }

        }
    }
    protected override void OnDragToolEnd(UGUIDrag drag, UnityEngine.EventSystems.PointerEventData eventData)
    {
        if(!hasBegan)
        {
            return;
        }
        base.OnDragToolEnd(drag, eventData);

        foreach (RenderTexturePainter canvasPainter in painterCanvas)
        {
            if (canvasPainter.isInited)
            {
                canvasPainter.EndDraw();
            }
        }
    }

    protected override void OnDragToolTweenOver(UGUIDrag drag)
    {
        base.OnDragToolTweenOver(drag);

        if (dragingParticle)
        {
            dragingParticle.Stop();
        }
    }
    public override void ResetStatus()
    {

    }

    public override void InitStatus()
    {
    }
}
