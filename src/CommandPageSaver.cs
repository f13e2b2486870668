/*
 * Saves and restores a page's imported asset paths through the save system. RecordData copies the
 * paths from the sibling ICommandPageSaver component. ApplyData reads the saved paths back, skips
 * any the component already has, and asks it to import the rest. ImportFinished stays false until
 * that import's completion callback runs.
 */
using System;
using System.Collections.Generic;
using PixelCrushers;
using UnityEngine;

public class CommandPageSaver : Saver
{
    [Serializable]
    public class ImportedPathData
    {
        public List<string> importedPaths = new List<string>();
    }
    
    public bool ImportFinished { get; private set; }

    private ICommandPageSaver pageSaver;
    
    private ImportedPathData pathData;

    public override void Awake()
    {
        pageSaver = GetComponent<ICommandPageSaver>();
        pathData = new ImportedPathData();
    }

    public override void ApplyData(string s)
    {
        SaveSystem.Deserialize(s, pathData);

        var newPaths = new List<string>();
        foreach (var importedPath in pathData.importedPaths)
        {
            // Paths already imported are skipped, so loading twice does not import the same asset
            // again.
            if (pageSaver.ImportedPaths.Contains(importedPath)) continue;
            
            newPaths.Add(importedPath);
        }

        ImportFinished = false;
        pageSaver.ImportSavedAssets(newPaths, () => ImportFinished = true);
    }

    public override string RecordData()
    {
        pathData.importedPaths = pageSaver.ImportedPaths;
        return SaveSystem.Serialize(pathData);
    }
}
