using System.Linq;
using UnityEngine;

/// <summary>
/// A page that edits the command of the current entry. It shows and hides through its CanvasGroup,
/// so it stays active and can be found by type.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public abstract class CommandPage : MonoBehaviour
{
    private CanvasGroup canvasGroup;

    public string TypeFullName => GetType().FullName;

    protected CommandEntryBehaviour CurrentEntry => CommandEntryManager.Instance.CurrentEntry;

    protected virtual void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
    }

    /// <summary>
    /// The scene's page whose type has this full name, as saved by CommandEntrySaver.
    /// </summary>
    public static CommandPage GetPageOfType(string typeFullName)
    {
        return FindObjectsOfType<CommandPage>().First(page => page.TypeFullName == typeFullName);
    }

    public virtual void Open()
    {
        SetCanvasGroupVisibleAndInteractable(true);
        UIManager.Instance.EntryToCommandTransition();
    }

    public virtual void Close()
    {
        SetCanvasGroupVisibleAndInteractable(false);
        UIManager.Instance.CommandToEntryTransition();
    }

    /// <summary>
    /// Handler for the "Apply" button, through CommandEntryManager.ApplyChangesToEntry.
    /// </summary>
    public virtual void ApplyEntryChanges()
    {
        UpdateCommandFromSelection();
        UpdateEntry(CurrentEntry);
        UIManager.Instance.ClosePage();
    }

    protected abstract void UpdateCommandFromSelection();

    protected virtual void UpdateEntry(CommandEntryBehaviour entry)
    {
    }

    protected void SetCanvasGroupVisibleAndInteractable(bool visible)
    {
        canvasGroup.alpha = visible ? 1 : 0;
        canvasGroup.interactable = visible;
        canvasGroup.blocksRaycasts = visible;
    }
}
