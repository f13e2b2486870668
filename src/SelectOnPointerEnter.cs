/*
 * Hovering a pointer over this object selects it in the current EventSystem.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SelectOnPointerEnter : MonoBehaviour, IPointerEnterHandler
{
    void IPointerEnterHandler.OnPointerEnter( PointerEventData eventData )
    {
        EventSystem.current.SetSelectedGameObject( gameObject );
    }
}
