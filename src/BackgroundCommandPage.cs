/*
 * Lets the user import a title's Backgrounds folder into a tab of tabPage and pick one image for a
 * BackgroundCommand. Each import keeps three tables in step under the same path relative to the
 * Titles folder: FolderTabTable (folder to tab), the tab page's PageAssetTable (image to item) and
 * the shared ImportedAssetTable (image to sprite). Unimporting removes the folder from all three,
 * and ImportedPaths tracks which folders are loaded. When a project is loaded, ImportSavedAssets
 * must finish before LoadDataToEntry, because LoadDataToEntry finds sprites in ImportedAssetTable
 * by their saved path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PixelCrushers;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Page that edits a BackgroundCommand: imports a title's background images into a tab and picks
/// one of them.
/// </summary>
public class BackgroundCommandPage : AssetCommandPage, ICommandPageSaver
{
    [SerializeField] private ImageItemBehaviour backgroundTemplate;
    [SerializeField] private Image backgroundPreview;
    [SerializeField] private Button applyButton;
    [SerializeField] private SelectionBorderController selectionBorder;

    /// <summary>
    /// The command being edited. Open sets it from the current entry and leaves it null when that
    /// entry holds no BackgroundCommand; UpdateCommandFromSelection then creates one.
    /// </summary>
    private BackgroundCommand backgroundCommand;
    private ImageItemBehaviour selectedImage;
    /// <summary>
    /// Folder paths relative to the Titles folder, such as "Foo/Backgrounds". Browse checks this
    /// list to disable titles that are already imported.
    /// </summary>
    public List<string> ImportedPaths { get; set; } = new List<string>();

    private readonly string chooseTitleMessage = "Select a title to import its backgrounds!";

    protected override void Awake()
    {
        base.Awake();

        // The template stays inactive as the source for clones; ImportBackgrounds activates each
        // copy it makes.
        backgroundTemplate.gameObject.SetActive(false);
        backgroundTemplate.transform.SetParent(transform);
    }

    private void Start()
    {
        // Hides the page at scene start. This runs after Awake, so the CanvasGroup is already set.
        Close();
    }

    public override void Open()
    {
        base.Open();

        // The `as` cast gives null when the entry holds some other command or none, so nothing is
        // preselected.
        backgroundCommand = CurrentEntry.Command as BackgroundCommand;

        if (backgroundCommand != null)
        {
            // These indexers need the saved folder and image to be imported already, otherwise the
            // lookup fails.
            UITab tab = tabPage.FolderTabTable[backgroundCommand.AssetFolderPath];
            tab.Select();
            SelectImage((tab.Page as AssetUIPage).PageAssetTable[backgroundCommand.AssetPath] as ImageItemBehaviour);
        }
    }

    public override void Close()
    {
        base.Close();
        selectionBorder.Disable();
        selectedImage = null;
        backgroundPreview.sprite = null;
        applyButton.interactable = false;
    }

    public void SelectImage(ImageItemBehaviour imageItem)
    {
        selectedImage = imageItem;
        backgroundPreview.sprite = imageItem.Sprite;
        selectionBorder.SetAt(imageItem.transform);
        // Apply is enabled only after an image is chosen, because UpdateCommandFromSelection reads
        // selectedImage.
        applyButton.interactable = true;
    }

    protected override void UpdateCommandFromSelection()
    {
        backgroundCommand = backgroundCommand ?? new BackgroundCommand();
        backgroundCommand.BackgroundImage = selectedImage.Sprite;
        backgroundCommand.AssetPath = selectedImage.AssetPath;
        // The folder comes from the tab page shown at apply time, not from the image item.
        backgroundCommand.AssetFolderPath = (tabPage.PageGroup.CurrentPage as AssetUIPage).AssetFolderPath;
    }

    protected override void UpdateEntry(CommandEntryBehaviour entry)
    {
        base.UpdateEntry(entry);
        entry.Command = backgroundCommand;
        entry.EntryText.text = $"Background: {backgroundCommand.BackgroundImage.name}.";
        entry.IconImage.sprite = backgroundCommand.BackgroundImage;
    }

    /// <summary>
    /// Handler for the "Browse" button. A title whose backgrounds are imported is shown disabled.
    /// </summary>
    public void Browse()
    {
        FolderSelectPage titleSelectPage = CommandPageElements.Instance.TitleSelectPage;

        // A second Browse while the select page is open does nothing.
        if (titleSelectPage.IsOpened)
        {
            return;
        }

        titleSelectPage.Open();

        titleSelectPage.BrowseFolder(AssetPathInfo.TitleAssetPath, (DirectoryItemBehaviour titleItem) =>
        {
            LoadTitleBanner(titleItem.Path, (sprite, assetPath) =>
            {
                titleItem.Icon.sprite = sprite;
            });

            // For example, ".../Assets/Titles/Foo" gives ".../Assets/Titles/Foo/Backgrounds",
            // which is "Foo/Backgrounds" in relative form.
            string backgroundsFolder = titleItem.Path + '/' + AssetPathInfo.BackgroundsFolderName;

            if (ImportedPaths.Contains(AssetPathInfo.GetTitleRelativePath(backgroundsFolder)))
            {
                titleItem.Interactable = false;
                return;
            }

            titleItem.OnConfirmSelect += () =>
            {
                titleSelectPage.Close();
                CommandPageElements.LoadingImage.Show();
                // The loading image is hidden through the finish handler, after every sprite of
                // the folder has loaded.
                ImportBackgrounds(backgroundsFolder, CommandPageElements.LoadingImage.Hide);
            };
        }, chooseTitleMessage);
    }

    private void ImportBackgrounds(string folderPath, Action ImportFinishedHandler = null)
    {
        string folderRelativePath = AssetPathInfo.GetTitleRelativePath(folderPath);

        tabPage.AddTabPage((UIPage page, UITab tab) =>
        {
            AssetUIPage assetPage = page as AssetUIPage;
            assetPage.AssetFolderPath = folderRelativePath;
            // Tables are keyed by the relative path. This is the same form that ImportedPaths and
            // saved entries use.
            tabPage.FolderTabTable.Add(folderRelativePath, tab);
            // The tab is named after the title.
            tab.DisplayName.text = Path.GetFileName(Path.GetDirectoryName(folderPath));

            // GetDirectoryName of ".../Foo/Backgrounds" is ".../Foo", so the tab's name is "Foo".
            AssetUtility.LoadSpritesFromPath(folderPath, (List<(Sprite, string)> spritesWithPaths) =>
            {
                foreach (var (sprite, assetPath) in spritesWithPaths)
                {
                    string relativePath = AssetPathInfo.GetTitleRelativePath(assetPath);

                    ImageItemBehaviour imageItem = Instantiate(backgroundTemplate, page.ContentRoot);
                    imageItem.Sprite = sprite;
                    imageItem.name = sprite.name;
                    imageItem.DisplayName = sprite.name;
                    imageItem.AssetPath = relativePath;
                    imageItem.gameObject.SetActive(true);

                    // Both tables use the same key, so UnimportAssetFolder can clear
                    // ImportedAssetTable by walking PageAssetTable.
                    assetPage.PageAssetTable.Add(relativePath, imageItem);
                    tabPage.ImportedAssetTable.Add(relativePath, sprite);
                }

                // The folder is recorded only after its sprites have loaded, so Browse does not
                // disable the title until then.
                ImportedPaths.Add(folderRelativePath);
                ImportFinishedHandler?.Invoke();
            });
        });
    }

    protected override string AssetInUseMessage => "Cannot unimport backgrounds, asset still in use";

    protected override string UnimportConfirmMessage => "Are you sure you want to unimport these backgrounds?";

    protected override void UnimportAssetFolder(string assetFolderPath)
    {
        var assetPage = tabPage.FolderTabTable[assetFolderPath].Page as AssetUIPage;

        foreach (var assetPath in assetPage.PageAssetTable.Keys)
        {
            tabPage.ImportedAssetTable.Remove(assetPath);
        }

        ImportedPaths.Remove(assetFolderPath);
        tabPage.FolderTabTable.Remove(assetFolderPath);
        // The border may sit on an item in the tab being closed.
        selectionBorder.Disable();
    }

    void ICommandPageSaver.ImportSavedAssets(List<string> paths, Action ImportFinishedHandler)
    {
        // With no paths, no import callback would ever fire, so the handler is called here
        // instead.
        if (paths.Count == 0)
        {
            ImportFinishedHandler?.Invoke();
            return;
        }

        // Counts finished imports in whatever order they complete. With three paths, the handler
        // runs on the third completion.
        int count = 0;
        foreach (string relativePath in paths)
        {
            ImportBackgrounds(AssetPathInfo.TitleAssetPath + '/' + relativePath, () =>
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
        // The deserialized command has no sprite. The next line finds it again by AssetPath, and
        // the `as Sprite` cast gives null if the stored value is not a Sprite.
        backgroundCommand = SaveSystem.Deserialize<BackgroundCommand>(data.commandData, null);
        backgroundCommand.BackgroundImage = tabPage.ImportedAssetTable[backgroundCommand.AssetPath] as Sprite;
        // Writes the command, label and icon onto the entry that is being loaded.
        UpdateEntry(entry);
    }
}
