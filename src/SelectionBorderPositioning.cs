/*
 * Drives a shared selection border from this object's select and deselect events. In Position mode
 * the border moves to this object's world position on select and stays put on deselect. In
 * Activation mode it is shown on select and hidden on deselect. onSelect is raised after the
 * border update in both modes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class SelectionBorderPositioning : MonoBehaviour, ISelectHandler, IDeselectHandler
{
    private enum BorderMode
    {
        Position,
        Activation
    }

    [SerializeField]
    private BorderMode mode = BorderMode.Position;

    [SerializeField]
    private Transform selectionBorder;

    [SerializeField]
    private UnityEvent onSelect;

    void ISelectHandler.OnSelect(BaseEventData eventData)
    {
        if (mode == BorderMode.Position)
        {
            selectionBorder.transform.position = transform.position;
        }
        else
        {
            selectionBorder.gameObject.SetActive(true);
        }
        onSelect?.Invoke();
    }

    void IDeselectHandler.OnDeselect(BaseEventData eventData)
    {
        if (mode == BorderMode.Activation)
        {
            selectionBorder.gameObject.SetActive(false);
        }
    }
}
