/*
 * Raises an inspector-configured UnityEvent when the pointer enters this UI object; implementing
 * the interface method explicitly lets it share the property's name.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class PointerEnterHandler : MonoBehaviour, IPointerEnterHandler
{
    [field: SerializeField]
    public UnityEvent OnPointerEnter { get; private set; }

    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
    {
        OnPointerEnter?.Invoke();
    }
}
