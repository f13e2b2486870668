using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// A command page that imports asset folders into the tabs of its CommandTabPage, one folder a tab.
/// </summary>
public abstract class AssetCommandPage : CommandPage
{
    [SerializeField]
    protected CommandTabPage tabPage;

    protected abstract string AssetInUseMessage { get; }
    protected abstract string UnimportConfirmMessage { get; }

    protected abstract void UnimportAssetFolder(string assetFolderPath);

    public virtual void UnimportAllAssets()
    {
        foreach (var tab in tabPage.TabGroup.Tabs.ToList())
        {
            UnimportAssetFolder((tab.Page as AssetUIPage).AssetFolderPath);
            tab.Close();
        }
    }

    /// <summary>
    /// Handler for a tab's close button. A folder that an entry's command still uses is kept.
    /// </summary>
    public void UnimportTab(UITab tab)
    {
        string folderPath = (tab.Page as AssetUIPage).AssetFolderPath;

        if (IsFolderInUse(folderPath))
        {
            MessageBox.Instance.ShowMessage(AssetInUseMessage);
            return;
        }

        MessageBox.Instance.ShowChoiceMessage(UnimportConfirmMessage, () =>
        {
            UnimportAssetFolder(folderPath);
            tab.Close();
        });
    }

    bool IsFolderInUse(string folderPath)
    {
        return CommandEntryManager.Instance.CommandEntries.Any(entry => entry.CommandPage == this && GetFolderPath(entry.Command) == folderPath);

        string GetFolderPath(CommandBase command) => command switch
        {
            DialogueCommand dialogueCommand => dialogueCommand.AssetFolderPath,
            BackgroundCommand backgroundCommand => backgroundCommand.AssetFolderPath,
            SoundCommand soundCommand => soundCommand.AssetFolderPath,
            _ => null
        };
    }

    /// <summary>
    /// Loads the first image in the title folder, its banner.
    /// </summary>
    protected void LoadTitleBanner(string titleFolderPath, Action<Sprite, string> BannerLoadedHandler)
    {
        var bannerPaths = FileUtility.GetFilesWithExtension(titleFolderPath, ".png", ".jpg").Take(1).ToArray();
        AssetUtility.LoadSprites(bannerPaths, BannerLoadedHandler);
    }
}
