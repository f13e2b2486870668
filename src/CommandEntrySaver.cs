/*
 * Saves and restores the command list through the PixelCrushers save system. RecordData stores the
 * serialized command and the page type name of each entry that holds a command, leaving out the
 * last list item. ApplyData clears the list and waits until every page saver found at Start
 * reports its import finished. It then recreates each entry through its page and appends a new end
 * entry.
 */
using PixelCrushers;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CommandEntrySaver : Saver
{
    [Serializable]
    public class EntriesSaveData
    {

        public List<EntryData> dataList = new List<EntryData>();
    }

    [Serializable]
    public class EntryData
    {
        public string pageTypeName;
        public string commandData;
    }

    private EntriesSaveData entriesSaveData = new EntriesSaveData();

    private CommandPageSaver[] commandPageSavers;


    public override void Start()
    {
        base.Start();

        commandPageSavers = FindObjectsOfType<CommandPageSaver>();
    }

    public override string RecordData()
    {
        entriesSaveData.dataList.Clear();

        for (int i = 0; i < CommandEntryManager.Instance.CommandEntries.Count - 1; i++)
        {
            var entry = CommandEntryManager.Instance.CommandEntries[i];

            // An entry left without a command has nothing to save.
            if (entry.IsEmpty) continue;

            EntryData data = new EntryData();

            data.commandData = SaveSystem.Serialize(entry.Command);
            
            data.pageTypeName = entry.CommandPage.TypeFullName;

            entriesSaveData.dataList.Add(data);
        }

        return SaveSystem.Serialize(entriesSaveData);
    }

    public override void ApplyData(string data)
    {
        entriesSaveData = SaveSystem.Deserialize(data, default(EntriesSaveData));

        CommandEntryManager.Instance.DeleteAllEntries();

        StartCoroutine(AddEntriesAfterImportFinished());

        IEnumerator AddEntriesAfterImportFinished()
        {

            // wait until import finished
            foreach (var saver in commandPageSavers)
            {
                // The savers are awaited one after another, so the loop ends only once all of them
                // have finished, in whatever order.
                yield return new WaitUntil(() => saver.ImportFinished);
            }


            foreach (var entryData in entriesSaveData.dataList)
            {
                var entry = CommandEntryManager.Instance.AddCommandEntry();

                // The page is looked up by the stored type name and must implement
                // ICommandPageSaver so it can fill the entry from its data.
                entry.CommandPage = CommandPage.GetPageOfType(entryData.pageTypeName);

                (entry.CommandPage as ICommandPageSaver).LoadDataToEntry(entry, entryData);
            }

            CommandEntryManager.Instance.AddEndEntry();
        }
    }
}
