/*
 * Builds a dialogue command from a chosen character portrait, a name and dialogue text, and shows
 * a live preview of it over the most recent background. Characters are imported by browsing a
 * title folder and then a character folder. Each import adds a tab page of portrait items, and
 * their sprites are registered in the shared ImportedAssetTable under title-relative paths. Open
 * copies the current entry's DialogueCommand back into the selection and preview.
 * UpdateCommandFromSelection and GenerateCommand write the UI state back into that command. Saved
 * entries are restored by importing their folders first and then resolving each portrait sprite by
 * its stored AssetPath.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PixelCrushers;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Controls functions in DialogueCommandPage
/// Used to select and set a character's portrait and dialogue text using dialogue box insertion or preview the result.
/// </summary>
public class DialogueCommandPage : AssetCommandPage, ICommandPageSaver
{
    /// <summary>
    /// Hidden template that is cloned for every portrait item and for each page's "No Portrait"
    /// item.
    /// </summary>
    [SerializeField]
    ImageItemBehaviour portraitTemplate = null;
    [Tooltip("Display name when no character is imported.")]
    [SerializeField]
    string blankName = null;
    [SerializeField]
    TMP_InputField dialogueInput = null;
    [SerializeField]
    TMP_InputField nameInput = null;
    [SerializeField]
    GameObject dialoguePreviewPanel = null;
    [SerializeField]
    Image tutorialImage = null;
    [SerializeField]
    Image portraitImage = null;
    [SerializeField]
    Image dialogueBoxImage = null;
    [SerializeField]
    Image backgroundPreview = null;
    [SerializeField]
    Button portraitFlipButton = null;
    [SerializeField]
    Button applyButton = null;
    [SerializeField]
    SelectionBorderController selectionBorder = null;
    [SerializeField]
    SubtitlePanelControl previewPanelControl = null;

    [Header("Assets")]
    [SerializeField]
    Sprite iconBackground = null;
    [SerializeField]
    Sprite emptyPortrait = null;
    [SerializeField]
    Sprite blankPortrait = null;
    [SerializeField]
    Sprite blankBackground = null;
    [SerializeField]
    Sprite blankDialogueBox = null;
    [SerializeField]
    Sprite normalDialogueBox = null;

    /// <summary>
    /// Backing fields for the two position properties below; set them through the properties so the
    /// preview panel follows.
    /// </summary>
    SubtitlePanelControl.TextPanelPosition textPanelPosition = SubtitlePanelControl.TextPanelPosition.Down;
    /// <summary>
    /// Background shown behind the preview, kept so PreviewDialogue can replay it before the
    /// dialogue.
    /// </summary>
    BackgroundCommand lastBackgroundCommand;
    /// <summary>
    /// Command being edited: the current entry's command after Open, or a new one made on the first
    /// apply.
    /// </summary>
    DialogueCommand dialogueCommand;
    SubtitlePanelControl.PortraitPosition portraitPosition;
    /// <summary>
    /// Portrait item that is selected now, or null; GenerateCommand keeps the command's old
    /// portrait when this is null.
    /// </summary>
    ImageItemBehaviour selectedImage;
    /// <summary>
    /// Title-relative character folders imported so far; Browse disables characters already in this
    /// list.
    /// </summary>
    public List<string> ImportedPaths { get; set; } = new List<string>();
    

    /// <summary>
    /// Setting this also moves the preview's text panel.
    /// </summary>
    SubtitlePanelControl.TextPanelPosition TextPanelPosition
    {
        get => textPanelPosition;
        set
        {
            textPanelPosition = value;
            previewPanelControl.SetTextPanelVerticalPosition(textPanelPosition);
        }
    }

    /// <summary>
    /// Setting this also moves the preview's portrait.
    /// </summary>
    SubtitlePanelControl.PortraitPosition PortraitPosition
    {
        get => portraitPosition;
        set
        {
            portraitPosition = value;
            previewPanelControl.SetPortraitPosition(portraitPosition);
        }
    }

    readonly string chooseTitleMessage = "Select a title to import its character!";
    readonly string chooseCharacterMessage = "Select a character to import!";

    protected override void Awake()
    {
        base.Awake();

        // Hides the template and moves it under this page so it is not shown as an item on any tab
        // page.
        portraitTemplate.gameObject.SetActive(false);
        portraitTemplate.transform.SetParent(transform);

        // The empty portrait is registered before any import, so the table always holds one entry;
        // HasImportedAsset therefore tests Count > 1.
        tabPage.ImportedAssetTable.Add(emptyPortraitKey, emptyPortrait);
    }

    void Start()
    {
        Close();
    }

    static readonly string emptyPortraitKey = "No Portrait";

    /// <summary>
    /// Copies name, text, portrait, flip and positions from the UI into the given command and
    /// returns the same instance.
    /// </summary>
    DialogueCommand GenerateCommand(ref DialogueCommand command)
    {
        command.CharacterName = nameInput.text;
        command.DialogueText = dialogueInput.text;

        if (selectedImage != null)
        {
            command.Portrait = selectedImage.Sprite;
            command.AssetPath = selectedImage.AssetPath;
        }

        // Flip is read from the sign of the preview's x scale, which FlipPortrait and
        // SetImageFlipped set; -1 gives true and 1 gives false.
        command.IsPortraitFlipped = portraitImage.rectTransform.localScale.x < 0;
        command.PortraitPosition = portraitPosition;
        command.TextPanelPosition = textPanelPosition;
        // Records which character tab the portrait came from, which need not be the tab shown now;
        // UpdateSelectionFromCommand uses this key to reselect the tab when the entry is reopened.
        command.AssetFolderPath = SelectedOrCurrentPage.AssetFolderPath;

        return command;
    }

    public override void ApplyEntryChanges()
    {
        // Taken before the page closes, since closing clears nameInput.
        SelectedOrCurrentPage.DisplayName = nameInput.text;

        base.ApplyEntryChanges();
    }

    /// <summary>
    /// Reuses the open entry's command so that applying edits the existing entry instead of
    /// replacing it.
    /// </summary>
    protected override void UpdateCommandFromSelection()
    {
        dialogueCommand = dialogueCommand ?? new DialogueCommand();
        GenerateCommand(ref dialogueCommand);
    }

    /// <summary>
    /// Fills the list entry's text, icon and icon flip from dialogueCommand, which must already be
    /// set.
    /// </summary>
    protected override void UpdateEntry(CommandEntryBehaviour entry)
    {
        base.UpdateEntry(entry);
        entry.Command = dialogueCommand;
        entry.EntryText.text = dialogueCommand.DialogueText;
        entry.IconImage.sprite = dialogueCommand.Portrait;
        entry.IconBackground.sprite = iconBackground;
        SetImageFlipped(entry.IconImage, dialogueCommand.IsPortraitFlipped);
    }

    /// <summary>
    /// Selects the tab stored in the command's AssetFolderPath, then selects the portrait keyed by
    /// its AssetPath. The "No Portrait" item is keyed by emptyPortraitKey, so it is found in the
    /// same way.
    /// </summary>
    void UpdateSelectionFromCommand()
    {
        UITab tab = tabPage.FolderTabTable[dialogueCommand.AssetFolderPath];
        tab.Select();
        string portraitPath = dialogueCommand.AssetPath;
        ImageItemBehaviour portrait = (tab.Page as PortraitUIPage).PageAssetTable[portraitPath] as ImageItemBehaviour;
        SelectImage(portrait);
    }

    public override void Open()
    {
        base.Open();

        // Runs before the command is restored, so a saved command's fields overwrite the blank or
        // cleared defaults.
        ShowBlankPage(!HasImportedAsset);

        dialogueCommand = CurrentEntry.Command as DialogueCommand;

        if (dialogueCommand != null)
        {
            // Selection comes first because SelectImage sets the name from the page; UpdatePreview
            // then replaces it with the command's saved CharacterName.
            UpdateSelectionFromCommand();
            UpdatePreview();
        }

        void UpdatePreview()
        {
            SetImageFlipped(portraitImage, dialogueCommand.IsPortraitFlipped);
            PortraitPosition = dialogueCommand.PortraitPosition;
            dialogueInput.text = dialogueCommand.DialogueText;
            nameInput.text = dialogueCommand.CharacterName;
            TextPanelPosition = dialogueCommand.TextPanelPosition;
        }
    }

    public override void Close()
    {
        base.Close();
        selectionBorder.Disable();
        ClearSelectedImage();
    }

    /// <summary>
    /// The character page that the selected portrait is on, or the page shown when none is selected.
    /// </summary>
    PortraitUIPage SelectedOrCurrentPage => selectedImage != null
        ? selectedImage.GetComponentInParent<PortraitUIPage>(true)
        : tabPage.PageGroup.CurrentPage as PortraitUIPage;

    /// <summary>
    /// True once any character sprite is registered in addition to the empty-portrait entry.
    /// </summary>
    bool HasImportedAsset { get => tabPage.ImportedAssetTable.Count > 1; }

    /// <summary>
    /// With show true, fills the preview with placeholder art, a placeholder name and a random
    /// quote, and disables Apply. With show false, restores the normal dialogue box and the last
    /// background.
    /// </summary>
    void ShowBlankPage(bool show)
    {
        if (show)
        {
            tutorialImage.enabled = true;
            portraitImage.sprite = blankPortrait;
            dialogueBoxImage.sprite = blankDialogueBox;
            backgroundPreview.sprite = blankBackground;
            nameInput.text = blankName;
            dialogueInput.text = GetRandomQuote();
            applyButton.interactable = false;
        }
        else
        {
            tutorialImage.enabled = false;
            dialogueBoxImage.sprite = normalDialogueBox;
            dialogueInput.text = "";
            UpdateBackgroundPreview();
        }

        string GetRandomQuote()
        {
            string[] quotes = new string[]
            {
                "I wonder...",
                "If a tree falls in the forest and it fell, did it fall?",
                "A pot is most useful when it's empty."
            };

            // The int overload of Random.Range excludes its upper bound, so the index is always 0
            // to quotes.Length - 1.
            return quotes[UnityEngine.Random.Range(0, quotes.Length)];
        }
    }

    void UpdateBackgroundPreview()
    {
        // The search index is one before the current entry. When no background command is found,
        // the blank background is shown and lastBackgroundCommand becomes null.
        int index = CommandEntryManager.Instance.CurrentEntryIndex - 1;
        var lastBgCommand = CommandEntryManager.Instance.GetLastCommandOfType<BackgroundCommand>(index);
        backgroundPreview.sprite = lastBgCommand != null ? lastBgCommand.BackgroundImage : blankBackground;
        lastBackgroundCommand = lastBgCommand;
    }

    /// <summary>
    /// Shows the item's sprite, moves the selection border onto it and enables Apply. The flip
    /// button is enabled only for a real portrait, not for the empty one.
    /// </summary>
    public void SelectImage(ImageItemBehaviour imageItem)
    {
        portraitImage.sprite = imageItem.Sprite;
        selectedImage = imageItem;
        // The name is taken from the page shown now, so it reflects any display name saved by
        // ApplyEntryChanges.
        nameInput.text = (tabPage.PageGroup.CurrentPage as PortraitUIPage).DisplayName;
        selectionBorder.SetAt(imageItem.transform);
        portraitFlipButton.interactable = selectedImage.Sprite != emptyPortrait;
        applyButton.interactable = true;
    }

    /// <summary>
    /// Resets the selection to the empty portrait with no name, and disables the flip and Apply
    /// buttons.
    /// </summary>
    void ClearSelectedImage()
    {
        selectedImage = null;
        portraitImage.sprite = emptyPortrait;
        nameInput.text = "";
        portraitFlipButton.interactable = false;
        applyButton.interactable = false;
    }

    /// <summary>
    /// Negates the x scale, so each call toggles the flip that GenerateCommand later reads from the
    /// sign.
    /// </summary>
    public void FlipPortrait()
    {
        Vector2 scale = portraitImage.rectTransform.localScale;
        scale.x *= -1;
        portraitImage.rectTransform.localScale = scale;
    }

    public void TogglePortraitPosition()
    {
        // Cycles Left to Center, Center to Right, and anything else back to Left.
        PortraitPosition = PortraitPosition == SubtitlePanelControl.PortraitPosition.Left ? SubtitlePanelControl.PortraitPosition.Center
            : PortraitPosition == SubtitlePanelControl.PortraitPosition.Center ? SubtitlePanelControl.PortraitPosition.Right
            : SubtitlePanelControl.PortraitPosition.Left;
    }

    public void ToggleTextPanelPosition()
    {
        // Cycles the text panel Up to Down, Center to Up, and anything else to Center.
        TextPanelPosition = TextPanelPosition == SubtitlePanelControl.TextPanelPosition.Up ? SubtitlePanelControl.TextPanelPosition.Down
            : TextPanelPosition == SubtitlePanelControl.TextPanelPosition.Center ? SubtitlePanelControl.TextPanelPosition.Up
            : SubtitlePanelControl.TextPanelPosition.Center;
    }

    /// <summary>
    /// Builds a new command from the UI, so the preview does not change dialogueCommand. It then
    /// runs the last background command followed by that dialogue.
    /// </summary>
    public void PreviewDialogue()
    {
        DialogueCommand command = new DialogueCommand();

        List<CommandBase> previewCommands = new List<CommandBase>()
        {
            lastBackgroundCommand,
            GenerateCommand(ref command)
        };

        // Unsubscribes itself, so the handler runs only for the first run that finishes after this
        // preview starts.
        void HidePreviewPanel()
        {
            CommandEntryManager.commandsRunFinished -= HidePreviewPanel;
        }

        CommandEntryManager.Instance.RunPreview(previewCommands);
        CommandEntryManager.commandsRunFinished += HidePreviewPanel;
    }

    /// <summary>
    /// Handler for the "Browse" button.
    /// </summary>
    public void Browse()
    {
        FolderSelectPage titleSelectPage = CommandPageElements.Instance.TitleSelectPage;
        FolderSelectPage characterSelectPage = CommandPageElements.Instance.AssetSelectPage;

        // Returning while the chooser is open stops a second set of item callbacks from being
        // attached.
        if (titleSelectPage.IsOpened)
        {
            return;
        }

        titleSelectPage.Open();

        // This callback runs once per title item: it loads the title's banner as the icon and arms
        // that item's confirm action.
        titleSelectPage.BrowseFolder(AssetPathInfo.TitleAssetPath, (DirectoryItemBehaviour titleItem) =>
        {
            LoadTitleBanner(titleItem.Path, (sprite, assetPath) =>
            {
                titleItem.Icon.sprite = sprite;
            });

            string charactersFolder = titleItem.Path + '/' + AssetPathInfo.CharactersFolderName;

            titleItem.OnConfirmSelect += () =>
            {
                characterSelectPage.Open();
                characterSelectPage.BrowseFolder(charactersFolder, (DirectoryItemBehaviour characterItem) =>
                {
                    // The character's icon is the first file found in its folder.
                    string portraitPath = Directory.EnumerateFiles(characterItem.Path).First();
                    characterItem.Icon.sprite = AssetUtility.LoadSprite(portraitPath);
                    string titleRelativePath = AssetPathInfo.GetTitleRelativePath(characterItem.Path);

                    // Characters that are already imported are shown but cannot be picked again.
                    if (ImportedPaths.Contains(titleRelativePath))
                    {
                        characterItem.Interactable = false;
                        return;
                    }
                    
                    characterItem.OnConfirmSelect += () =>
                    {
                        titleSelectPage.Close();
                        characterSelectPage.Close();
                        tutorialImage.enabled = false;
                        dialoguePreviewPanel.SetActive(false);
                        CommandPageElements.LoadingImage.Show();
                        ImportCharacterPortraits(characterItem.Path, (CommandTabPage c) => 
                        {
                            CommandPageElements.LoadingImage.Hide();
                            dialoguePreviewPanel.SetActive(true);
                        });
                    };
                }, chooseCharacterMessage);
            };
        }, chooseTitleMessage);
    }

    /// <summary>
    /// Creates a tab page for one character folder, adds its "No Portrait" item, then
    /// asynchronously adds one item per sprite. When loading ends, it selects the first sprite,
    /// records the folder and calls the handler.
    /// </summary>
    void ImportCharacterPortraits(string characterFolderPath, Action<CommandTabPage> ImportFinishedHandler = null)
    {
        // Captured before loading, because the sprites added below make HasImportedAsset true.
        bool firstImport = !HasImportedAsset;
        string characterName = Path.GetFileNameWithoutExtension(characterFolderPath);
        string folderRelativePath = AssetPathInfo.GetTitleRelativePath(characterFolderPath);

        tabPage.AddTabPage((UIPage page, UITab tab) =>
        {
            PortraitUIPage portraitPage = page as PortraitUIPage;
            portraitPage.CharacterName = characterName;
            portraitPage.DisplayName = characterName;
            portraitPage.AssetFolderPath = folderRelativePath;
            // Registers the tab under the same title-relative path that commands store in
            // AssetFolderPath, so UpdateSelectionFromCommand can find it.
            tabPage.FolderTabTable.Add(folderRelativePath, tab);
            tab.DisplayName.text = characterName;
            portraitPage.OnClose += () => selectionBorder.Disable();

            // add "no portrait" choice at the backmost of the page
            ImageItemBehaviour noPortraitItem = Instantiate(portraitTemplate, page.ContentRoot);
            noPortraitItem.Sprite = emptyPortrait;
            noPortraitItem.DisplayName = emptyPortraitKey;
            noPortraitItem.gameObject.SetActive(true);
            noPortraitItem.AssetPath = emptyPortraitKey;
            // Keyed by emptyPortraitKey, the same string used as its AssetPath, so commands that
            // have no portrait resolve like any other portrait.
            portraitPage.PageAssetTable.Add(emptyPortraitKey, noPortraitItem);
            
            ImageItemBehaviour initialSelection = null;

            // add character portraits (images) to the page's asset dictionary
            AssetUtility.LoadSpritesFromPath(characterFolderPath, (List<(Sprite, string)> spritesWithPaths) =>
            {
                foreach (var spriteWithPath in spritesWithPaths)
                {
                    Sprite sprite = spriteWithPath.Item1;
                    string assetPath = spriteWithPath.Item2;
                    string relativePath = AssetPathInfo.GetTitleRelativePath(assetPath);

                    ImageItemBehaviour imageItem = Instantiate(portraitTemplate, page.ContentRoot);
                    imageItem.Sprite = sprite;
                    imageItem.gameObject.SetActive(true);
                    imageItem.name = sprite.name;
                    imageItem.DisplayName = sprite.name;
                    imageItem.AssetPath = relativePath;

                    portraitPage.PageAssetTable.Add(relativePath, imageItem);

                    // Only the first loaded sprite is kept, and it becomes the selection once
                    // loading ends.
                    if (initialSelection == null)
                    {
                        initialSelection = imageItem;
                    }
                    
                    // Shared table that LoadDataToEntry uses to resolve saved portraits by their
                    // relative path.
                    tabPage.ImportedAssetTable.Add(relativePath, sprite);
                }

                SelectImage(initialSelection);
                ImportedPaths.Add(folderRelativePath);
                ImportFinishedHandler?.Invoke(tabPage);

                // Leaves the blank tutorial state only when this is the first character imported.
                if (firstImport)
                {
                    ShowBlankPage(false);
                }
            });
        });
    }

    /// <summary>
    /// Imports every saved character folder. The handler runs once, right after the last import
    /// finishes, and runs at once for an empty list. For example, with 3 paths it fires on the
    /// third completion callback.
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
            string fullPath = AssetPathInfo.TitleAssetPath + '/' + relativePath;
            ImportCharacterPortraits(fullPath, (CommandTabPage page) =>
            {
                if (++count == paths.Count)
                {
                    ImportFinishedHandler.Invoke();
                }
            });
        }
    }

    void ICommandPageSaver.LoadDataToEntry(CommandEntryBehaviour entry, CommandEntrySaver.EntryData data)
    {
        // Assumes ImportSavedAssets has already finished, because the sprite is looked up by
        // AssetPath in ImportedAssetTable.
        dialogueCommand = SaveSystem.Deserialize<DialogueCommand>(data.commandData, null);
        dialogueCommand.Portrait = tabPage.ImportedAssetTable[dialogueCommand.AssetPath] as Sprite;
        UpdateEntry(entry);
    }

    /// <summary>
    /// Sets the image's flip absolutely: the x scale is made positive first and then negated only
    /// when flipped is true, so an x of -1 with flipped false becomes 1.
    /// </summary>
    void SetImageFlipped(Image image, bool flipped)
    {
        Vector2 scale = image.rectTransform.localScale;
        scale.x = Mathf.Abs(scale.x);
        if (flipped)
        {
            scale.x *= -1;
        }
        image.rectTransform.localScale = scale;
    }

    protected override string AssetInUseMessage => "Cannot unimport character, asset still in use";

    protected override string UnimportConfirmMessage => "Are you sure you want to unimport this character?";

    public override void UnimportAllAssets()
    {
        // Clears the edited command first, so UnimportAssetFolder does not try to reselect a
        // portrait from it.
        dialogueCommand = null;
        base.UnimportAllAssets();
    }

    protected override void UnimportAssetFolder(string assetFolderPath)
    {
        // Removes every item's path from the shared table. This includes the "No Portrait" item,
        // whose path is emptyPortraitKey, which is why that entry is added back below.
        foreach (var portrait in tabPage.FolderTabTable[assetFolderPath].Page.ContentRoot)
        {
            var imageItem = (portrait as Transform).GetComponent<ImageItemBehaviour>();
            tabPage.ImportedAssetTable.Remove(imageItem.AssetPath);
        }
        
        ImportedPaths.Remove(assetFolderPath);
        tabPage.FolderTabTable.Remove(assetFolderPath);
        tabPage.ImportedAssetTable.Add(emptyPortraitKey, emptyPortrait);

        // With a command open, its portrait is selected again. Otherwise the selection is cleared,
        // and the blank page returns when no character is left.
        if (dialogueCommand != null)
        {
            UpdateSelectionFromCommand();
        }
        else
        {
            ClearSelectedImage();
            selectionBorder.Disable();
            if (!HasImportedAsset)
            {
                ShowBlankPage(true);
            }
        }
    }
}
