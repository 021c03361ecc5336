/*
 * Empty OnEnter and OnExit overrides; the popup uses this component for sidebar reloads and icon
 * clicks.
 */
using UnityEngine;
using IapHelper;
using System.Diagnostics;
using GalneTor;
using DG.Tweening;
using Debug = UnityEngine.Debug;

public class LisptickUIController : BaseLayerWidget
{
    public override void OnEnter()
    {
        
    }

    public override void OnExit()
    {
        
    }
}
