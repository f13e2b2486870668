using System;
using UnityEngine;

[Serializable]
public class BackgroundCommand : CommandBase
{
    /// <summary>
    /// Not saved; BackgroundCommandPage puts it back from its ImportedAssetTable by AssetPath.
    /// </summary>
    public Sprite BackgroundImage { get; set; }
    [field: SerializeField] public string AssetPath { get; set; }
    [field: SerializeField] public string AssetFolderPath { get; set; }

    public override void Execute()
    {
        UIManager.Instance.BackgroundImage.sprite = BackgroundImage;
        IsFinished = true;
    }
}
