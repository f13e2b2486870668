/*
 * Invokes a serialized UnityEvent when a pointer click on this object's Button is the second of a
 * sequence, ignoring clicks while the Button is disabled or non-interactable.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ButtonDoubleClickHandler : MonoBehaviour, IPointerClickHandler
{
    private Button button;

    [field: SerializeField] public UnityEvent OnDoubleClick { get; private set; }
    
    private void Awake()
    {
        button = GetComponent<Button>();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!button.enabled || !button.interactable)
            return;

        // The EventSystem counts successive clicks, so a third quick click reports 3 and does not
        // fire again.
        if (eventData.clickCount == 2)
        {
            OnDoubleClick?.Invoke();
        }
    }
}
