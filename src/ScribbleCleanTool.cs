/*
 * Erases drawings from render-texture painters with a dragged tool and reports when enough has
 * been cleaned. Drag begin gives each initialized painter the tool's pen texture, brush scale and
 * erase mode, then calls ScribbleTool.DisableCurrentScribbleTool. Each drag step draws at the
 * trigger point's screen position on all painters and on the optional PaintCompleteChecker, then
 * compares its progress with completeRate. Drag end closes the strokes, turns erase mode off and
 * ends the checker's stroke.
 */
using UnityEngine;
using System;
using UnityEngine.Events;

public class ScribbleCleanTool : BaseTool
{
    [Header("Scribble Clean Tool")]
    public ParticleSystem draggingParticle;
    public RenderTexturePainter[] painterCanvas;
    public Texture2D penTex;
    public float penScale = 1f;
    [Header("Complete Checker")]
    public PaintCompleteChecker check;

    /// <summary>
    /// Compared with check.Progress using a strict greater-than: with 0.9, a progress of 0.9 does
    /// not fire the event, but 0.91 does.
    /// </summary>
    public float completeRate = 0.9F;
    public UnityEvent OnCheckComplete;
    /// <summary>
    /// Set when OnCheckComplete fires. Nothing in this class clears it, so the event fires at most
    /// once per component instance.
    /// </summary>
    private bool m_SendComplete = false;
    protected override void OnDragToolBegin(UGUIDrag drag, UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnDragToolBegin(drag, eventData);
        if (draggingParticle)
        {
            draggingParticle.Play();
        }

        foreach(RenderTexturePainter canvasPainter in painterCanvas)
        {
            if(canvasPainter!=null&&canvasPainter.isInited)
            {
                // A null penTex leaves the painter's own pen texture unchanged; the scale is
                // always overwritten.
                canvasPainter.penTex = penTex != null ? penTex : canvasPainter.penTex;
                canvasPainter.brushScale = penScale;
                canvasPainter.isErase = true;
            }
        }
        ScribbleTool.DisableCurrentScribbleTool();
    }
    protected override void OnDragTool(UGUIDrag drag, UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnDragTool(drag, eventData);

        Transform target = m_drag.triggerPos != null ? m_drag.triggerPos : m_drag.dragTarget;
        // One screen position is computed per step and shared by all painters and the checker, so
        // they all draw at the same point.
        Vector3 pos = Camera.main.WorldToScreenPoint(target.position);
        foreach (RenderTexturePainter canvasPainter in painterCanvas)
        {
            if (canvasPainter != null && canvasPainter.isInited)
            {
                canvasPainter.Drawing(pos, null);
            }
        }
        if (check)
        {
            check.Drawing(pos, null, false);
            if(!m_SendComplete&&check.Progress > completeRate)
            {
                this.m_SendComplete = true;
                this.OnCheckComplete.Invoke();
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
            if (canvasPainter != null && canvasPainter.isInited)
            {
                canvasPainter.EndDraw();
                // Erase mode is turned off after the stroke so later drawing on these painters is
                // not erasing.
                canvasPainter.isErase = false;
            }
        }

        if (check)
        {
            check.EndDraw();
        }
    }

    protected override void OnDragToolTweenOver(UGUIDrag drag)
    {
        base.OnDragToolTweenOver(drag);
        if (draggingParticle)
        {
            draggingParticle.Stop();
        }
    }
    public override void ResetStatus()
    {
       
    }

    public override void InitStatus()
    {
    }



    /// <summary>
    /// Closes an active stroke when the component is disabled. The hasBegan check returns early
    /// when no drag began.
    /// </summary>
    void OnDisable()
    {
        this.OnDragToolEnd(m_drag, null);
    }
}
