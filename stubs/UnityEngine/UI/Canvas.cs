// Stand-in for UnityEngine.Canvas, the UnityEngine.RenderMode enum and UnityEngine.ICanvasRaycastFilter.
// The canvas keeps how it would be shown; nothing is drawn.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
        /// <summary>With ScreenSpaceCamera, the camera that shows the canvas.</summary>
        public Camera worldCamera;
        /// <summary>With ScreenSpaceCamera, how far in front of worldCamera the canvas sits.</summary>
        public float planeDistance = 100f;
    }

    /// <summary>A component that says whether a pointer at screen point sp may hit its UI element.</summary>
    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }
}
