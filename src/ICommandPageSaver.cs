using System;
using System.Collections.Generic;

/// <summary>
/// A page whose imported folders and entries CommandPageSaver and CommandEntrySaver save and load.
/// </summary>
public interface ICommandPageSaver
{
    List<string> ImportedPaths { get; set; }

    void ImportSavedAssets(List<string> paths, Action ImportFinishedHandler);

    void LoadDataToEntry(CommandEntryBehaviour entry, CommandEntrySaver.EntryData data);
}
