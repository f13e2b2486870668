/*
 * Holds the UI parts of one row in the command list together with its command and page, and
 * forwards its clicks to the CommandEntryManager singleton, which tracks the current entry.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
// Script for each command entry

public class CommandEntryBehaviour : MonoBehaviour
{
    [field: SerializeField] public Button EntryButton { get; private set; }
    [field: SerializeField] public Image IconBackground { get; private set; }
    [field: SerializeField] public Image IconImage { get; private set; }
    [field: SerializeField] public Image IconOverlay { get; private set; }
    [field: SerializeField] public Image SideTabImage { get; private set; }
    [field: SerializeField] public TextMeshProUGUI EntryText { get; private set; }

    [field: SerializeField] public AddPanelBehaviour AddPanel { get; private set; }

    [field: SerializeField] public TwoPointPositionTweener SideTabTweener { get; private set; }
    public bool IsDeleteable { get; set; } = true;
    public CommandBase Command { get; set; }
    public bool IsEmpty => Command == null;

    public CommandPage CommandPage { get; set; }

    public void OpenEntryOption()
    {
        CommandEntryManager.Instance.OpenEntryOption(this);
    }

    public void TryEditEntry()
    {
        if (IsEmpty) return;

        // Empty entries have nothing to edit. Opening the option first makes this entry the
        // manager's current entry, and EditCurrentEntry then opens that entry's page.
        OpenEntryOption();
        CommandEntryManager.Instance.EditCurrentEntry();
    }

    /// <summary>
    /// Select this entry to be the current entry
    /// </summary>

    public void SelectEntry()
    {
        CommandEntryManager.Instance.SelectEntry(this);

    }
}
