/*
 * Clears foam with a dragged shower tool. Each drag step removes foam from every FoamTool within
 * the drag's trigger radius around the trigger position. It fires onCleanComplete when the total
 * foam count drops from above zero to zero. Drag begin starts the shower particle and calls
 * FoamTool.DisableCurrentFoamTool. The particle stops when the drag tween finishes.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FoamCleanTool : BaseTool
{
    [Space]
    [Header("Foam Clean Tool")]

    public ParticleSystem showerParticle;
    public FoamTool[] foamTools;
	public UnityEvent onCleanComplete;

	protected override void OnDragToolBegin (UGUIDrag drag, UnityEngine.EventSystems.PointerEventData eventData)
	{
		base.OnDragToolBegin (drag, eventData);
		if (showerParticle) {
			showerParticle.Play ();
		}
        FoamTool.DisableCurrentFoamTool();
    }
	protected override void OnDragTool (UGUIDrag drag, UnityEngine.EventSystems.PointerEventData eventData)
	{
		base.OnDragTool (drag, eventData);
		// Totals taken before and after the removal make the event fire only in the step that
		// removes the last foam. Totals of 3 then 0 fire it; 0 then 0 do not.
		int lastCount = 0;
		for (int i = 0; i < foamTools.Length; i++)
		{
			lastCount +=  foamTools [i].foamCount;
		}

		for (int i = 0; i < foamTools.Length; i++) 
		{
			foamTools [i].RemoveFoam (m_drag.triggerPos.position, drag.triggerRadius);
		}
		int nowCount = 0;
		for (int i = 0; i < foamTools.Length; i++)
		{
			nowCount +=  foamTools [i].foamCount;
		}
		if(lastCount > 0 && nowCount == 0)
		{
			this.onCleanComplete.Invoke();
		}
	}
	protected override void OnDragToolEnd (UGUIDrag drag, UnityEngine.EventSystems.PointerEventData eventData)
	{
        if (!hasBegan)
        {
            return;
        }
        base.OnDragToolEnd (drag, eventData);
	}
	protected override void OnDragToolTweenOver (UGUIDrag drag)
	{
		base.OnDragToolTweenOver (drag);
		if (showerParticle) {
			showerParticle.Stop ();
		}
	}

    public override void ResetStatus()
    {
    }

    public override void InitStatus()
    {
    }

    /// <summary>
    /// Ends an active drag when the component is disabled. The hasBegan check returns early if none
    /// began.
    /// </summary>
    void OnDisable()
    {
        this.OnDragToolEnd(m_drag, null);
    }
}
