/*
 * Story UI layer widget whose enter and exit hooks do nothing.
 */
using UnityEngine;
using GalneTor;
using DG.Tweening;
using UnityEngine.UI;

public class StoryUIController : BaseLayerWidget
{
    public override void OnEnter()
    {
    }

    public override void OnExit()
    {
    }
}
