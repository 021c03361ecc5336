// Stands in for the helper library's UnityEngine.UI.PageView: a ScrollRect whose content's active children are pages
// of equal step. Page i sits at normalized position i / (pages - 1) along the scroll axis (horizontal when enabled,
// else vertical, page 0 at the top). Drags move content by the pointer delta (UI units = screen pixels), within its
// bounds; the end of a drag snaps to the nearest page. GotoPage moves there at once or by a 0.3 s DOTween.
using DG.Tweening;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class PageView : ScrollRect, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] int m_CurrentPage;
        Tween m_snap;

        public int currentPage => m_CurrentPage;

        int PageCount
        {
            get
            {
                int n = 0;
                if (content != null) foreach (Transform c in content) if (c.gameObject.activeSelf) n++;
                return n;
            }
        }

        float Position
        {
            get => horizontal ? horizontalNormalizedPosition : verticalNormalizedPosition;
            set { if (horizontal) horizontalNormalizedPosition = value; else verticalNormalizedPosition = value; }
        }

        float PagePosition(int page)
        {
            int n = PageCount;
            float p = n > 1 ? (float)page / (n - 1) : 0f;
            return horizontal ? p : 1f - p;
        }

        public void GotoPage(int page, bool anim)
        {
            m_CurrentPage = Mathf.Clamp(page, 0, Mathf.Max(0, PageCount - 1));
            m_snap?.Kill();
            m_snap = null;
            float to = PagePosition(m_CurrentPage);
            if (!anim) { Position = to; return; }
            m_snap = horizontal ? this.DOHorizontalNormalizedPos(to, 0.3f) : this.DOVerticalNormalizedPos(to, 0.3f);
            m_snap.OnComplete(() => m_snap = null);
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            m_snap?.Kill();
            m_snap = null;
        }

        public void OnDrag(PointerEventData eventData)
        {
            var view = content != null ? content.parent as RectTransform : null;
            if (view == null || (horizontal ? content.rect.width <= view.rect.width : content.rect.height <= view.rect.height)) return;
            var p = content.localPosition;
            if (horizontal) p.x += eventData.delta.x; else p.y += eventData.delta.y;
            content.localPosition = p;
            Position = Position;   // back within bounds
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            int n = PageCount;
            float p = horizontal ? Position : 1f - Position;
            GotoPage(n > 1 ? Mathf.RoundToInt(p * (n - 1)) : 0, true);
        }
    }
}
