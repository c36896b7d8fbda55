// Stand-in for UnityEngine.EventSystems drag handlers
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Holds only position, unlike Unity's PointerEventData, which also carries delta and button.
    /// </summary>
    public class PointerEventData { public Vector2 position; }
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
}
