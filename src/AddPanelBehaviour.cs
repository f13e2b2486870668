/*
 * When the pointer enters this panel, it moves the shared add button to this panel's anchor and
 * sets the insert index from its command entry.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class AddPanelBehaviour : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private RectTransform addButtonPosition;
    [SerializeField] private CommandEntryBehaviour entry;

    public void SetAddButtonToCurrentEntry()
    {
        CommandEntryManager.Instance.AddButton.transform.position = addButtonPosition.position;
    }
    
    /// <summary>
    /// Leaving the panel does nothing, so the add button stays where it was.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        SetAddButtonToCurrentEntry();
        CommandEntryManager.Instance.SetInsertIndex(entry);
    }
}
