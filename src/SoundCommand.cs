using System;
using System.IO;
using UnityEngine;

[Serializable]
public abstract class SoundCommand : CommandBase
{
    /// <summary>
    /// The three channels of SoundManager.
    /// </summary>
    public enum SoundType
    {
        BGM,
        BGS,
        SE
    }

    public enum CommandMode
    {
        Play,
        FadeOut
    }

    [field: SerializeField] public CommandMode Mode { get; set; }
    /// <summary>
    /// Not saved; the page puts it back from its ImportedAssetTable by AssetPath.
    /// </summary>
    public AudioClip Clip { get; set; }
    [field: SerializeField] public string AssetPath { get; set; }
    [field: SerializeField] public string AssetFolderPath { get; set; }
    [field: SerializeField] public float FadeDuration { get; set; }

    public string AssetName => Path.GetFileNameWithoutExtension(AssetPath);
}
