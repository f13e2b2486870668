/*
 * A UI page that also holds its asset folder path and a table of imported assets by key.
 */
using System.Collections.Generic;
using UnityEngine;

public class AssetUIPage : UIPage
{
    public string AssetFolderPath { get; set; }

    public Dictionary<string, IImportedAssetInfo> PageAssetTable= new Dictionary<string, IImportedAssetInfo>();
}
