/*
 * Edits wait commands. Open loads the current entry's wait time into the input, and
 * UpdateCommandFromSelection parses the input into the command, creating one if needed.
 * UpdateEntry then writes the command, label and icon onto the entry. Loading from a save reuses
 * UpdateEntry, and asset import reports finished at once.
 */
using System;
using System.Collections.Generic;
using PixelCrushers;
using TMPro;
using UnityEngine;

public class WaitCommandPage : CommandPage, ICommandPageSaver
{
    [SerializeField] private Sprite waitIcon;
    [SerializeField] private TMP_InputField numberInput;
    private WaitCommand waitCommand;
    List<string> ICommandPageSaver.ImportedPaths { get; set; }

    private void Start()
    {
        Close();
    }

    protected override void UpdateCommandFromSelection()
    {
        waitCommand = waitCommand ?? new WaitCommand();

        // Empty or non-numeric input leaves the wait time as it was (0 for a new command).
        if (float.TryParse(numberInput.text, out float waitTime))
        {
            waitCommand.WaitTime = waitTime;
        }
    }

    protected override void UpdateEntry(CommandEntryBehaviour entry)
    {
        base.UpdateEntry(entry);
        entry.Command = waitCommand;

        // A WaitTime of 2.5, for example, shows "Wait For 2.5 Seconds.".
        entry.EntryText.text = $"Wait For {waitCommand.WaitTime} Seconds.";
        entry.IconImage.sprite = waitIcon;
    }


    public override void Open()
    {
        base.Open();

        // as yields null when the entry holds no WaitCommand, so the next update creates a new
        // command.
        waitCommand = CurrentEntry.Command as WaitCommand;

        if (waitCommand != null)
        {
            numberInput.text = waitCommand.WaitTime.ToString();
        }
    }


    void ICommandPageSaver.ImportSavedAssets(List<string> paths, Action ImportFinishedHandler)
    {
        ImportFinishedHandler?.Invoke();
    }

    void ICommandPageSaver.LoadDataToEntry(CommandEntryBehaviour entry, CommandEntrySaver.EntryData data)
    {
        waitCommand = SaveSystem.Deserialize(data.commandData, default(WaitCommand));

        UpdateEntry(entry);
    }
}
