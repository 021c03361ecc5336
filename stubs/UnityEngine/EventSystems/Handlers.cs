// Stand-in for the UnityEngine.EventSystems handler interfaces that the scripts implement.
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Unlike Unity's, these do not extend IEventSystemHandler.
    /// </summary>
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
}
