// Stand-in for UnityEngine.UI.ScrollRect: a view onto a larger content RectTransform.
// A normalized position (0..1, clamped) places content inside the view it sits in (content's parent):
// horizontal 0 = content's left edge at the view's left, 1 = its right edge at the view's right;
// vertical 0 = bottoms aligned, 1 = tops aligned. Read back from where content is. Scale is taken as 1.
// When content is not larger than the view (or there is none), a position cannot be set and reads 0.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        public bool horizontal = true;
        public bool vertical = true;

        public float horizontalNormalizedPosition { get => Get(0); set => Set(0, value); }
        public float verticalNormalizedPosition { get => Get(1); set => Set(1, value); }

        RectTransform View => (content != null ? content.parent as RectTransform : null) ?? transform as RectTransform;

        // How much of content lies outside the view along an axis, and where content's low edge is relative to the view's.
        bool Measure(int axis, out float hidden, out float offset)
        {
            hidden = offset = 0f;
            if (content == null) return false;
            Rect view = View.rect, c = content.rect;
            float viewMin = axis == 0 ? view.xMin : view.yMin, viewSize = axis == 0 ? view.width : view.height;
            float cMin = axis == 0 ? content.localPosition.x + c.xMin : content.localPosition.y + c.yMin;
            hidden = (axis == 0 ? c.width : c.height) - viewSize;
            offset = viewMin - cMin;
            return hidden > 0f;
        }

        float Get(int axis) => Measure(axis, out var hidden, out var offset) ? Mathf.Clamp01(offset / hidden) : 0f;

        void Set(int axis, float value)
        {
            if (!Measure(axis, out var hidden, out var offset)) return;
            float move = offset - Mathf.Clamp01(value) * hidden;
            var p = content.localPosition;
            if (axis == 0) p.x += move; else p.y += move;
            content.localPosition = p;
        }
    }
}
