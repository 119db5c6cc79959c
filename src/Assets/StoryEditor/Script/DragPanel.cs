/*
 * Moves its RectTransform by each drag delta and, when the drag ends, hands the final anchored
 * position to onMoveEnd so a listener can store it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 可拖动面板
/// </summary>
public class DragPanel : MonoBehaviour, IDragHandler, IEndDragHandler
{
    public delegate void OnMoveEnd(Vector2 position);
    public OnMoveEnd onMoveEnd;

    public void OnDrag(PointerEventData eventData)
    {
        GetComponent<RectTransform>().anchoredPosition += eventData.delta;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (onMoveEnd != null)
        {
            onMoveEnd(GetComponent<RectTransform>().anchoredPosition);
        }
    }
}
