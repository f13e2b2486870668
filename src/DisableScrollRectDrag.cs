/*
 * Switches off the ScrollRect on the same GameObject for the length of each drag, so dragging here
 * doesn't scroll its content, and switches it back on when the drag ends.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DisableScrollRectDrag : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    private ScrollRect scrollRect;

    private void Awake()
    {
        scrollRect = GetComponent<ScrollRect>();
    }

    void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
    {
        scrollRect.enabled = false;
    }

    void IEndDragHandler.OnEndDrag(PointerEventData eventData)
    {
        scrollRect.enabled = true;
    }
}
