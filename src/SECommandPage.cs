/*
 * Sound-effect page that works from one fixed global folder instead of user-browsed folders. On
 * its first Open it imports that folder behind a loading indicator. It then hides the add-tab
 * button, so the page has a single "Sound Effects" tab. Saved folder paths are relative to the
 * global root and are rebuilt from RootAssetPath.
 */
using System;
using UnityEngine;

public class SECommandPage : SoundCommandPageBase
{
    public override SoundCommand.SoundType SoundType => SoundCommand.SoundType.SE;

    protected override string PreviewText => "Play Effect";

    bool audioImported = false;

    protected override SoundCommand GetNewSoundCommand()
    {
        return new SECommand();
    }

    protected override string GetTabDisplayName(string path)
    {
        return "Sound Effects";
    }

    public override void Open()
    {
        base.Open();

        // Set only after an import completes, so the folder loads once and later opens reuse the
        // existing tab.
        if (!audioImported)
        {
            CommandPageElements.LoadingImage.Show();
            ImportAudioToNewPage(AssetPathInfo.GlobalSEFolderPath, CommandPageElements.LoadingImage.Hide);
        }
    }
    protected override string GetRelativeFolderPath(string folderPath)
    {
        return AssetPathInfo.GetGlobalRelativePath(folderPath);
    }

    protected override string GetRelativeFilePath(string filePath)
    {
        return AssetPathInfo.GetGlobalRelativePath(filePath);
    }

    protected override string GetFullFolderPath(string relativeFolderPath)
    {
        return AssetPathInfo.RootAssetPath + '/' + relativeFolderPath;
    }

    protected override void ImportAudioToNewPage(string path, Action ImportFinishedHandler = null)
    {
        // Hidden before the import starts, so no further tab can be added by hand.
        tabPage.TabGroup.AddButton.SetActive(false);
        base.ImportAudioToNewPage(path, () =>
        {
            audioImported = true;
            ImportFinishedHandler?.Invoke();
        });
    }

    public override void BrowseSoundFolder()
    {
    }

    protected override string AssetInUseMessage { get; }

    protected override string UnimportConfirmMessage { get; }

    protected override void UnimportAssetFolder(string assetFolderPath)
    {

    }
}
