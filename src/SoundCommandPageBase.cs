/*
 * Shared logic for pages that build SoundCommands by picking a clip from imported audio folders or
 * by choosing a fade duration. Subclasses supply the sound type, a new command instance and the
 * mapping between full and relative paths. Open copies the current entry's command into the shared
 * SoundPageElements UI. UpdateCommandFromSelection writes the UI state back, and UpdateEntry
 * renders it as entry text. Imported clips go into the shared ImportedAssetTable under relative
 * paths, so saved commands can be resolved once ImportSavedAssets has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PixelCrushers;
using UnityEngine;

public abstract class SoundCommandPageBase : AssetCommandPage, ICommandPageSaver
{
    [SerializeField]
    protected Sprite icon;
    [SerializeField]
    protected SoundItemBehaviour soundItemTemplate;

    protected SoundCommand soundCommand;
    /// <summary>
    /// The page's controls, selection and preview audio are held by this shared singleton, not by
    /// each page.
    /// </summary>
    protected static SoundPageElements SoundPageElements => SoundPageElements.Instance;
    public List<string> ImportedPaths { get; set; } = new List<string>();
    public abstract SoundCommand.SoundType SoundType { get; }
    protected abstract string PreviewText { get; }

    protected override void Awake()
    {
        base.Awake();
        soundItemTemplate.gameObject.SetActive(false);
        soundItemTemplate.transform.SetParent(transform);
    }

    void Start()
    {
        Close();
    }

    protected abstract SoundCommand GetNewSoundCommand();
    protected abstract string GetTabDisplayName(string path);

    /// <summary>
    /// This override does not call base.Open, unlike Close.
    /// </summary>
    public override void Open()
    {
        soundCommand = CurrentEntry.Command as SoundCommand;
        if (soundCommand != null)
        {
            SoundPageElements.Mode = soundCommand.Mode;

            if (soundCommand.Mode == SoundCommand.CommandMode.Play)
            {
                SoundPageElements.FileName = soundCommand.AssetName;

                // A Play command stores its folder and file paths, which find the tab and then the
                // item to select again.
                UITab tab = tabPage.FolderTabTable[soundCommand.AssetFolderPath];
                tab.Select();
                string relativePath = soundCommand.AssetPath;
                SoundItemBehaviour itemBehaviour = (tab.Page as AssetUIPage).PageAssetTable[relativePath] as SoundItemBehaviour;
                SoundPageElements.SelectSoundItem(itemBehaviour);
            }
            else
            {
                // Casting to int drops any fraction, so a stored 2.7 appears as 2.
                SoundPageElements.FadeDuration = (int)soundCommand.FadeDuration;
            }
        }
        SoundPageElements.Open(SoundType);

        // In fade mode the asset list is left hidden; it is shown only for Play.
        if (SoundPageElements.Mode == SoundCommand.CommandMode.Play)
        {
            SetCanvasGroupVisibleAndInteractable(true);
        }
    }

    public override void Close()
    {
        base.Close();
        SoundPageElements.Close();
    }

    protected override void UpdateCommandFromSelection()
    {
        // Reuses the open entry's command and creates a subclass-specific one only for a new
        // entry.
        soundCommand = soundCommand ?? GetNewSoundCommand();
        soundCommand.Mode = SoundPageElements.Mode;
        
        if (soundCommand.Mode == SoundCommand.CommandMode.Play)
        {
            soundCommand.Clip = SoundPageElements.SelectedItem.Clip;
            soundCommand.AssetPath = SoundPageElements.SelectedItem.AssetPath;
            soundCommand.AssetFolderPath = (tabPage.PageGroup.CurrentPage as AssetUIPage).AssetFolderPath;
        }
        else
        {
            soundCommand.FadeDuration = SoundPageElements.FadeDuration;
        }
    }

    protected override void UpdateEntry(CommandEntryBehaviour entry)
    {
        base.UpdateEntry(entry);

        string commandText;
        
        // Any mode other than FadeOut is worded as Play.
        if (soundCommand.Mode == SoundCommand.CommandMode.FadeOut)
        {
            commandText = $"Fade {SoundType.ToString()} over {soundCommand.FadeDuration} seconds.";
        }
        else
        {
            commandText = $"Play {SoundType.ToString()}: {soundCommand.AssetName}.";
        }

        entry.EntryText.text = commandText;
        entry.Command = soundCommand;
        entry.IconImage.sprite = icon;
    }

    protected abstract string GetRelativeFolderPath(string folderPath);
    protected abstract string GetRelativeFilePath(string filePath);

    /// <summary>
    /// Adds a tab page and loads each clip into a new item. Items stay inactive until every clip
    /// has loaded; the folder is then registered and the handler runs.
    /// </summary>
    protected virtual void ImportAudioToNewPage(string path, Action ImportFinishedHandler = null)
    {
        string relativeFolderPath = GetRelativeFolderPath(path);
        tabPage.AddTabPage((UIPage page, UITab tab) =>
        {
            List<GameObject> soundItemGameObjects = new List<GameObject>();
            AssetUIPage assetUIPage = page as AssetUIPage;
            AssetUtility.LoadAudioClipsFromPath(path, (AudioClip audioClip, string filePath) =>
            {
                string relativePath = GetRelativeFilePath(filePath);

                SoundItemBehaviour soundItem = Instantiate(soundItemTemplate, page.ContentRoot);
                soundItemGameObjects.Add(soundItem.gameObject);
                soundItem.Clip = audioClip;
                soundItem.AssetPath = relativePath;
                // Every item stores the folder's relative path, so UpdateCommandFromSelection can
                // copy it into a Play command.
                soundItem.AssetFolderPath = relativeFolderPath;

                tabPage.ImportedAssetTable.Add(relativePath, audioClip);
                assetUIPage.PageAssetTable.Add(relativePath, soundItem);
            },
            () =>
            {
                // Registered only in the completion callback, so the folder counts as imported
                // after all its clips are in the tables.
                ImportedPaths.Add(relativeFolderPath);
                assetUIPage.AssetFolderPath = relativeFolderPath;
                tabPage.FolderTabTable.Add(relativeFolderPath, tab);
                foreach (var soundItem in soundItemGameObjects)
                {
                    soundItem.SetActive(true);
                }
                ImportFinishedHandler?.Invoke();
            });

            // Set right after loading starts, so the tab has its name while clips are still
            // loading.
            tab.DisplayName.text = GetTabDisplayName(path);
        });
    }

    /// <summary>
    /// Browses the sound folder.
    /// </summary>
    public void Browse()
    {
        BrowseSoundFolder();
    }

    public abstract void BrowseSoundFolder();
    protected abstract string GetFullFolderPath(string relativeFolderPath);

    /// <summary>
    /// Calls the handler once after the last folder finishes, and at once when the list is empty.
    /// </summary>
    void ICommandPageSaver.ImportSavedAssets(List<string> paths, Action ImportFinishedHandler)
    {
        if (paths.Count == 0)
        {
            ImportFinishedHandler?.Invoke();
            return;
        }

        int count = 0;
        foreach (string relativePath in paths)
        {
            string fullPath = GetFullFolderPath(relativePath);
            ImportAudioToNewPage(fullPath, () =>
            {
                if (++count == paths.Count)
                {
                    ImportFinishedHandler?.Invoke();
                }
            });
        }
    }

    void ICommandPageSaver.LoadDataToEntry(CommandEntryBehaviour entry, CommandEntrySaver.EntryData data)
    {
        soundCommand = GetNewSoundCommand();
        // Deserializes into the subclass instance, so the concrete command type is kept. Only Play
        // commands have a clip to look up.
        SaveSystem.Deserialize<SoundCommand>(data.commandData, soundCommand);
        if (soundCommand.Mode == SoundCommand.CommandMode.Play)
        {
            soundCommand.Clip = tabPage.ImportedAssetTable[soundCommand.AssetPath] as AudioClip;
        }
        UpdateEntry(entry);
    }
}
