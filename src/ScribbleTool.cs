/*
 * Switches off the current tool only if it is a ScribbleTool: resets its animation and sprite,
 * then clears currentTool.
 */
using UnityEngine;

public class ScribbleTool : BaseTool
{
    public static void DisableCurrentScribbleTool()
    {
        if (currentTool != null && currentTool is ScribbleTool)
        {
            currentTool.ResetAnim();
            currentTool.ResetDefaultSprite();
            currentTool = null;
        }
    }
}
