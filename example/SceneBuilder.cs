// The example host's scene: every GameObject and component of the editor, with their serialized
// fields and button events set as the engine's inspector would set them. The engine's part, not the
// editor's; the tests build the same scene.
using System;
using System.Linq;
using System.Reflection;
using PixelCrushers.DialogueSystem;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>
    /// Build creates the scene root by root and wires it up. Make, Add and the widget helpers
    /// create named objects with a local position and size, Set fills serialized fields through
    /// reflection, and On adds persistent listeners that name methods by string. An object must
    /// exist before a Set or On can refer to it, so the order of creation matters, and the names
    /// given here are the ones that Host.Find paths use.
    /// </summary>
    public static class SceneBuilder
    {
        /// <summary>Sets serialized fields by name, backing fields of properties included.</summary>
        static T Set<T>(T target, params object[] nameValuePairs)
        {
            // Names sit at even indices and their values at the odd index after each, so the array
            // must hold an even count.
            for (int i = 0; i < nameValuePairs.Length; i += 2)
            {
                var name = (string)nameValuePairs[i];
                FieldInfo field = null;
                // Looks in each base type with DeclaredOnly, because GetField with NonPublic
                // doesn't return private fields declared in a base class; the search stops at the
                // first type that declares the name.
                for (var t = target.GetType(); t != null && field == null; t = t.BaseType)
                {
                    // The second lookup finds the field an automatic property stores its value in,
                    // named <Name>k__BackingField, so a property name also works when the property
                    // is automatic.
                    field = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        ?? t.GetField($"<{name}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                }
                // A misspelt name throws here, while Build is running.
                if (field == null) throw new ArgumentException($"{target.GetType().Name} has no field {name}");
                var value = nameValuePairs[i + 1];
                // An object[] given for an array field is copied into a typed array: three
                // Transforms become a Transform[3], and Array.Copy throws if an element doesn't
                // fit the element type.
                if (field.FieldType.IsArray && value is object[] items)
                {
                    var array = Array.CreateInstance(field.FieldType.GetElementType(), items.Length);
                    Array.Copy(items, array, items.Length);
                    value = array;
                }
                // Other values go in as they are, because FieldInfo.SetValue doesn't convert: a
                // float field needs a float such as 80f, and a list must already have the field's
                // type.
                field.SetValue(target, value);
            }
            // Returning the target lets calls nest, so one Set's result can be the value in
            // another.
            return target;
        }

        /// <summary>
        /// The method is named by a string, with at most one argument to pass to it.
        /// </summary>
        static void On(UnityEventBase unityEvent, Object target, string method, object argument = null)
            => unityEvent.AddPersistentListener(target, method, argument);

        /// <summary>
        /// A null parent makes a root object. SetParent with false keeps the local values, then the
        /// local position is set, and the size defaults to 100 by 100; the cast requires each new
        /// object's transform to be a RectTransform.
        /// </summary>
        static GameObject Make(string name, Transform parent, float x = 0, float y = 0, float width = 100, float height = 100)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.localPosition = new Vector3(x, y);
            ((RectTransform)go.transform).sizeDelta = new Vector2(width, height);
            return go;
        }

        /// <summary>
        /// Every call makes a new object, so each component added this way gets its own named level
        /// in paths.
        /// </summary>
        static T Add<T>(string name, Transform parent, float x = 0, float y = 0, float width = 100, float height = 100) where T : Component
            => Make(name, parent, x, y, width, height).AddComponent<T>();

        /// <summary>
        /// A blank 1x1 sprite where only the name matters, because Screen prints sprite names in
        /// brackets.
        /// </summary>
        static Sprite Art(string name)
        {
            var sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        /// <summary>
        /// Screen shows this text in quotes when it isn't empty.
        /// </summary>
        static TextMeshProUGUI Label(string name, Transform parent, string text = "")
        {
            var label = Add<TextMeshProUGUI>(name, parent);
            label.text = text;
            return label;
        }

        /// <summary>
        /// Buttons are 120 by 40 and get an Image. A listener is added only when a target is given;
        /// the other buttons get theirs later through On.
        /// </summary>
        static Button Button(string name, Transform parent, Object target = null, string method = null, object argument = null, float x = 0, float y = 0)
        {
            var button = Add<Button>(name, parent, x, y, 120, 40);
            button.gameObject.AddComponent<Image>();
            if (target != null) On(button.onClick, target, method, argument);
            return button;
        }

        /// <summary>
        /// Reuses a CanvasGroup the object already has, so calling this again on one object doesn't
        /// add a second group.
        /// </summary>
        static CanvasGroup Group(GameObject go) => go.GetComponent<CanvasGroup>() ?? go.AddComponent<CanvasGroup>();

        static SelectionBorderController Border(string name, Transform parent) => Add<SelectionBorderController>(name, parent);

        /// <summary>
        /// The text component is a child named Text, so type commands use the field's own path, not
        /// that child's.
        /// </summary>
        static TMP_InputField InputField(string name, Transform parent)
        {
            var field = Add<TMP_InputField>(name, parent);
            field.textComponent = Label("Text", field.transform);
            return field;
        }

        /// <summary>A CommandTabPage with its tab and page templates; the tab's close button unimports.</summary>
        static CommandTabPage TabPage(Transform parent, AssetCommandPage page, Type pageType, string addMethod)
        {
            // Builds Tab Page > Tab Group > Tabs, which holds the add button and the tab template,
            // and Tab Page > Page Group > Asset Page > Content as the page template.
            var tabPage = Add<CommandTabPage>("Tab Page", parent);
            var tabGroup = Add<TabGroup>("Tab Group", tabPage.transform);
            var tabRoot = Make("Tabs", tabGroup.transform).transform;
            // The add button calls addMethod on the page; every caller here passes Browse.
            var addButton = Button("Add Tab Button", tabRoot, page, addMethod);

            var tab = Add<UITab>("Tab", tabRoot);
            // The tab is deactivated so it can serve as a template; when several objects share a
            // name, Find keeps only the active ones.
            tab.gameObject.SetActive(false);
            var tabButton = Button("Tab Button", tab.transform, tab, "Select");
            // The close button passes the tab itself as UnimportTab's argument.
            var close = Button("Close Button", tab.transform, page, "UnimportTab", tab);
            Set(close.gameObject.AddComponent<TabCloseButtonBehaviour>(), "image", close.GetComponent<Image>(), "tab", tab,
                "selectedGraphic", Art("Close Selected"), "unselectedGraphic", Art("Close"));
            // The tab's button calls Select on the tab, and that button's Image is also the tab's
            // image.
            Set(tab, "tabGroup", tabGroup, "button", tabButton, "displayName", Label("Tab Name", tab.transform), "image", tabButton.GetComponent<Image>(),
                "selectedSprite", Art("Tab Selected"), "unselectedSprite", Art("Tab"));
            // tabRoot is Tabs, the parent of both the add button and the template.
            Set(tabGroup, "AddButton", addButton.gameObject, "tabTemplate", tab, "tabRoot", tabRoot);

            var pageGroup = Add<PageGroup>("Page Group", tabPage.transform);
            // pageType chooses the page's component class, AssetUIPage or PortraitUIPage here, and
            // the cast needs that class to derive from UIPage.
            var pageTemplate = (UIPage)Make("Asset Page", pageGroup.transform).AddComponent(pageType);
            Set(pageTemplate, "contentRoot", Make("Content", pageTemplate.transform).transform);
            Set(pageGroup, "pageTemplate", pageTemplate, "pageRoot", pageGroup.transform);
            return Set(tabPage, "tabGroup", tabGroup, "pageGroup", pageGroup);
        }

        /// <summary>
        /// Clicking the item calls SelectImage on the page and passes the item itself.
        /// </summary>
        static ImageItemBehaviour ImageItem(string name, Transform parent, Object page)
        {
            var item = Add<ImageItemBehaviour>(name, parent, 0, 0, 160, 160);
            On(item.gameObject.AddComponent<Button>().onClick, page, "SelectImage", item);
            return Set(item, "image", Add<Image>("Image", item.transform), "displayNameText", Label("Name", item.transform));
        }

        /// <summary>
        /// Centred at local (960, 540) and sized 1200 by 800; its page group repeats TabPage's
        /// layout without tabs.
        /// </summary>
        static FolderSelectPage FolderPage(string name, Transform parent)
        {
            var page = Add<FolderSelectPage>(name, parent, 960, 540, 1200, 800);
            var pageGroup = Add<PageGroup>("Page Group", page.transform);
            var pageTemplate = Add<UIPage>("Folder Page", pageGroup.transform);
            Set(pageTemplate, "contentRoot", Make("Content", pageTemplate.transform).transform);
            Set(pageGroup, "pageTemplate", pageTemplate, "pageRoot", pageGroup.transform);

            // The directory item template calls SelectItem with itself on a click, and
            // ConfirmSelect on a double click through ButtonDoubleClickHandler.
            var item = Add<DirectoryItemBehaviour>("Directory Item", page.transform);
            var button = item.gameObject.AddComponent<Button>();
            On(button.onClick, page, "SelectItem", item);
            On(item.gameObject.AddComponent<ButtonDoubleClickHandler>().OnDoubleClick, page, "ConfirmSelect");
            // Set looks up these capitalised names both as fields and as automatic-property
            // backing fields.
            Set(item, "DisplayText", Label("Name", item.transform), "Icon", Add<Image>("Icon", item.transform), "Button", button);

            // The Confirm button and a double click on an item both reach ConfirmSelect.
            Button("Confirm Button", page.transform, page, "ConfirmSelect");
            Button("Close Button", page.transform, page, "Close");
            return Set(page, "pageMessageText", Label("Message", page.transform), "directoryItemTemplate", item,
                "selectionBorder", Border("Selection Border", page.transform), "PageGroup", pageGroup);
        }

        /// <summary>Portrait and text panel with their three places each.</summary>
        static SubtitlePanelControl PanelControl(GameObject panel, RectTransform portrait, RectTransform textPanel)
        {
            // The six places are children of the panel itself: the portrait places sit at x 300,
            // 960 and 1620 with y 400, and the text places at x 960 with y 900, 540 and 150. Set
            // turns both object[] arrays into arrays of each field's element type.
            var places = panel.transform;
            object[] portraitPlaces = { Make("Portrait Left", places, 300, 400).transform, Make("Portrait Center", places, 960, 400).transform, Make("Portrait Right", places, 1620, 400).transform };
            object[] textPlaces = { Make("Text Up", places, 960, 900).transform, Make("Text Center", places, 960, 540).transform, Make("Text Down", places, 960, 150).transform };
            return Set(panel.AddComponent<SubtitlePanelControl>(), "portrait", portrait, "textPanel", textPanel,
                "portraitPlaces", portraitPlaces, "textPanelPlaces", textPlaces);
        }

        public static void Build()
        {
            // Created first: Host's input check reads EventSystem.current, and LoadingImage is
            // given this instance.
            var eventSystem = Add<EventSystem>("EventSystem", null);
            var camera = Add<Camera>("Main Camera", null);
            camera.gameObject.AddComponent<AudioListener>();

            // Managers is a root that holds scene-wide components; the Dialogue Manager is added
            // under it further down.
            var managers = Make("Managers", null).transform;
            managers.gameObject.AddComponent<Utility>();
            managers.gameObject.AddComponent<ResolutionSetting>();
            var soundManager = Add<SoundManager>("SoundManager", managers);
            Set(soundManager, "bgmSource", Add<AudioSource>("BGM Source", soundManager.transform), "bgsSource", Add<AudioSource>("BGS Source", soundManager.transform));
            // effectSources takes a List, which Set passes on unconverted, unlike an object[].
            Set(soundManager, "effectSources", new System.Collections.Generic.List<AudioSource> { Add<AudioSource>("SE Source", soundManager.transform) });
            var saveManager = Add<SaveManager>("SaveManager", managers);

            // Background
            var backgroundCanvas = Add<Canvas>("Background Canvas", null, 960, 540, 1920, 1080);
            var backgroundImage = Add<Image>("Background Image", backgroundCanvas.transform);
            backgroundImage.sprite = Art("Default Background");

            // Dialogue, shown by the dialogue system while a conversation runs
            var dialogueCanvas = Add<Canvas>("Dialogue Canvas", null, 960, 540, 1920, 1080);
            // The dialogue UI is wired while it is active and is deactivated at the end of this
            // section.
            var dialogueUI = Make("Dialogue UI", dialogueCanvas.transform);
            var dialoguePanel = Add<StandardUISubtitlePanel>("Dialogue Panel", dialogueUI.transform);
            var textPanel = Make("Text Panel", dialoguePanel.transform, 0, 0, 1600, 250);
            var line = Label("Line", textPanel.transform);
            var typewriter = line.gameObject.AddComponent<TextMeshProTypewriterEffect>();
            Set(dialoguePanel, "portraitImage", Add<Image>("Portrait", dialoguePanel.transform), "portraitName", Label("Name", textPanel.transform), "subtitleText", line);
            // PanelControl reads portraitImage back from the panel, so it must come after the Set
            // that assigns it.
            PanelControl(dialoguePanel.gameObject, dialoguePanel.portraitImage.rectTransform, (RectTransform)textPanel.transform);
            var continueButton = Button("Continue Button", textPanel.transform);
            // Set returns the new ContinueButtonFastForward, which the continue button's click
            // then targets.
            var fastForward = Set(continueButton.gameObject.AddComponent<ContinueButtonFastForward>(), "dialogueCanvas", dialogueCanvas, "typewriterEffect", typewriter);
            On(continueButton.onClick, fastForward, "OnFastForward");
            dialogueUI.SetActive(false);

            var dialogueManager = Make("Dialogue Manager", managers);
            // The database is built in code: one conversation with one entry, whose two fields
            // hold "True" and "0" as strings.
            var database = new DialogueDatabase { name = "Dialogue Database" };
            var entry = new DialogueEntry();
            entry.fields.Add(new Field("Is Entry Skippable", "True"));
            entry.fields.Add(new Field("Next Entry Delay", "0"));
            var conversation = new Conversation { title = "The Conversation" };
            conversation.dialogueEntries.Add(entry);
            database.conversations.Add(conversation);
            // The controller is given dialogueUI, which is inactive by this point.
            Set(dialogueManager.AddComponent<DialogueSystemController>(), "initialDatabase", database, "dialogueUI", dialogueUI);
            var dialogueEvents = dialogueManager.AddComponent<DialogueSystemEvents>();

            // Command canvas: the entry list, the option panel and the pages
            var commandCanvas = Add<Canvas>("Command Canvas", null, 960, 540, 1920, 1080);
            // c is the command canvas's transform, the parent of most of what follows.
            var c = commandCanvas.transform;
            // Docked and Expanded are position markers 100 apart on x, handed to UIManager at the
            // end.
            var docked = Make("Docked", c, -660, 0).transform;
            var expanded = Make("Expanded", c, -560, 0).transform;
            var scrollPanel = Make("Entry Scroll Panel", c, -560, 0, 560, 1000);
            var scrollRect = Add<ScrollRect>("Entry Scroll View", scrollPanel.transform, 0, 0, 500, 900);
            scrollRect.gameObject.AddComponent<DisableScrollRectDrag>();
            var snapElement = scrollRect.gameObject.AddComponent<SnapScrollRectElement>();
            var entries = Make("Entries", scrollRect.transform);
            // ScrollRect's serialized fields are set through their m_ names, the viewport is the
            // scroll view itself, and 80f has to be a float because SetValue doesn't convert.
            Set(scrollRect, "m_Content", (RectTransform)entries.transform, "m_Viewport", (RectTransform)scrollRect.transform, "m_ScrollSensitivity", 80f);
            var tutorialImage = Add<Image>("Tutorial Image", scrollRect.transform);
            tutorialImage.sprite = Art("Tutorial");
            // At x 260 and 20 wide, the bar spans 250 to 270, just past the right edge of the
            // 500-wide view at 250.
            var scrollbar = Add<Scrollbar>("Entry Scrollbar", scrollPanel.transform, 260, 0, 20, 900);
            Set(scrollbar.gameObject.AddComponent<SnapScroll>(), "targetScrollRect", scrollRect);
            var entryBorder = Border("Entry Selection Border", scrollPanel.transform);
            entryBorder.gameObject.AddComponent<CanvasRenderer>();
            // The entry selection border is clipped to the scroll view's rect, and the option
            // panel shares it further down.
            Set(entryBorder.gameObject.AddComponent<ClipRectToTarget>(), "target", (RectTransform)scrollRect.transform);

            var manager = Add<CommandEntryManager>("CommandEntryManager", c);
            manager.gameObject.AddComponent<CommandEntrySaver>();
            // Add Button calls InsertNewEntry on the entry manager.
            var addButton = Button("Add Button", scrollPanel.transform, manager, "InsertNewEntry");

            // The entry template
            var entryTemplate = Add<CommandEntryBehaviour>("Command Entry", entries.transform, 0, 0, 460, 80);
            var entryButton = Button("Entry Button", entryTemplate.transform);
            // A single click runs SelectEntry and then OpenEntryOption, the order they are added
            // in; a double click runs TryEditEntry.
            var clicks = entryButton.gameObject.AddComponent<DeferredButtonClickedHandler>();
            On(clicks.OnSingleClick, entryTemplate, "SelectEntry");
            On(clicks.OnSingleClick, entryTemplate, "OpenEntryOption");
            On(clicks.OnDoubleClick, entryTemplate, "TryEditEntry");
            // At x -240 and 20 wide, the side tab spans -250 to -230, just left of the 460-wide
            // entry's edge at -230.
            var sideTab = Add<Image>("Side Tab", entryTemplate.transform, -240, 0, 20, 80);
            var sideTabTweener = Set(sideTab.gameObject.AddComponent<TwoPointPositionTweener>(), "Duration", 0.2f, "Offset", new Vector2(-20, 0));
            // At y -40, the add panel sits on the bottom edge of the 80-high entry.
            var addPanel = Add<AddPanelBehaviour>("Add Panel", entryTemplate.transform, 0, -40, 460, 20);
            Set(addPanel, "addButtonPosition", (RectTransform)Make("Add Button Position", addPanel.transform).transform, "entry", entryTemplate);
            Set(entryTemplate, "EntryButton", entryButton, "IconBackground", Add<Image>("Icon Background", entryTemplate.transform),
                "IconImage", Add<Image>("Icon", entryTemplate.transform), "IconOverlay", Add<Image>("Icon Overlay", entryTemplate.transform),
                "SideTabImage", sideTab, "EntryText", Label("Entry Text", entryTemplate.transform), "AddPanel", addPanel, "SideTabTweener", sideTabTweener);
            entryTemplate.gameObject.SetActive(false);
            Set(snapElement, "template", (RectTransform)entryTemplate.transform);

            var optionMenuCanvas = Add<Canvas>("Option Menu Canvas", null, 960, 540, 1920, 1080);
            // The option menu has a canvas of its own that carries ToggleCanvasOnCommandState.
            optionMenuCanvas.gameObject.AddComponent<ToggleCanvasOnCommandState>();
            var optionMenu = Add<OptionMenu>("Option Menu", optionMenuCanvas.transform, 860, 500);
            Set(optionMenu, "canvasGroup", Group(optionMenu.gameObject));
            // Run goes to the entry manager, and Save goes to the save manager's BrowseToSave.
            Button("Run Button", optionMenu.transform, manager, "Run");
            Button("Save Button", optionMenu.transform, saveManager, "BrowseToSave");

            // Pages
            var pageElements = Add<CommandPageElements>("Command Page Elements", c);
            var loadingImage = Make("Loading Image", c);
            var loadingText = Label("Loading Text", c, "Loading...");
            // The Loading Image object also carries an ActivationBase whose only target is the
            // Loading Text label.
            Set(loadingImage.AddComponent<ActivationBase>(), "Targets", new System.Collections.Generic.List<GameObject> { loadingText.gameObject });
            Set(loadingImage.AddComponent<LoadingImage>(), "eventSystem", eventSystem);

            // Each of the four command pages sits at local x 300, is sized 1300 by 1000, and gets
            // a CommandPageSaver and, further down, a CanvasGroup.
            var backgroundPage = Add<BackgroundCommandPage>("BackgroundCommandPage", c, 300, 0, 1300, 1000);
            backgroundPage.gameObject.AddComponent<CommandPageSaver>();
            var b = backgroundPage.transform;
            // The Apply buttons on the pages and sound groups all call ApplyChangesToEntry on the
            // entry manager.
            Set(backgroundPage, "tabPage", TabPage(b, backgroundPage, typeof(AssetUIPage), "Browse"), "backgroundTemplate", ImageItem("Background Item", b, backgroundPage),
                "backgroundPreview", Add<Image>("Background Preview", b), "applyButton", Button("Apply Button", b, manager, "ApplyChangesToEntry"),
                "selectionBorder", Border("Selection Border", b));
            Button("Browse Button", b, backgroundPage, "Browse");

            var dialoguePage = Add<DialogueCommandPage>("DialogueCommandPage", c, 300, 0, 1300, 1000);
            dialoguePage.gameObject.AddComponent<CommandPageSaver>();
            var d = dialoguePage.transform;
            // The preview holds the portrait, the dialogue box with both input fields inside it,
            // and a background image.
            var preview = Make("Dialogue Preview Panel", d, 0, 100, 1200, 700);
            var previewPortrait = Add<Image>("Portrait Preview", preview.transform);
            var previewBox = Add<Image>("Dialogue Box", preview.transform);
            var dialogueInput = InputField("Dialogue Input", previewBox.transform);
            dialogueInput.gameObject.AddComponent<RichTextInputHandler>();
            // previewPanelControl places the preview's portrait and dialogue box, as the dialogue
            // panel's control places the live ones.
            Set(dialoguePage, "tabPage", TabPage(d, dialoguePage, typeof(PortraitUIPage), "Browse"), "portraitTemplate", ImageItem("Portrait Item", d, dialoguePage),
                "blankName", "Character", "dialogueInput", dialogueInput, "nameInput", InputField("Name Input", previewBox.transform),
                "dialoguePreviewPanel", preview, "tutorialImage", Add<Image>("Dialogue Tutorial Image", d), "portraitImage", previewPortrait,
                "dialogueBoxImage", previewBox, "backgroundPreview", Add<Image>("Background Preview", preview.transform),
                "portraitFlipButton", Button("Flip Button", d, dialoguePage, "FlipPortrait"),
                "applyButton", Button("Apply Button", d, manager, "ApplyChangesToEntry"), "selectionBorder", Border("Selection Border", d),
                "previewPanelControl", PanelControl(preview, previewPortrait.rectTransform, previewBox.rectTransform),
                "iconBackground", Art("Dialogue Icon Background"), "emptyPortrait", Art("No Portrait"), "blankPortrait", Art("Blank Portrait"),
                "blankBackground", Art("Blank Background"), "blankDialogueBox", Art("Blank Dialogue Box"), "normalDialogueBox", Art("Dialogue Box"));
            // These buttons aren't fields of the page, but they still call it by method name.
            Button("Browse Button", d, dialoguePage, "Browse");
            Button("Portrait Position Button", d, dialoguePage, "TogglePortraitPosition");
            Button("Text Panel Position Button", d, dialoguePage, "ToggleTextPanelPosition");
            Button("Preview Button", d, dialoguePage, "PreviewDialogue");

            var sePage = Add<SECommandPage>("SECommandPage", c, 300, 0, 1300, 1000);
            sePage.gameObject.AddComponent<CommandPageSaver>();
            var soundItem = Add<SoundItemBehaviour>("Sound Item", sePage.transform, 0, 0, 400, 60);
            On(soundItem.gameObject.AddComponent<Button>().onClick, soundItem, "Select");
            var playButton = Button("Play Button", soundItem.transform, soundItem, "ToggleSoundPreview");
            Set(soundItem, "nameText", Label("Name", soundItem.transform), "icon", playButton.GetComponent<Image>());
            var seTabPage = TabPage(sePage.transform, sePage, typeof(AssetUIPage), "Browse");
            // Deactivates the object of the TabCloseButtonBehaviour found under the SE tab page.
            seTabPage.GetComponentInChildren<TabCloseButtonBehaviour>().gameObject.SetActive(false);
            Set(sePage, "tabPage", seTabPage, "soundItemTemplate", soundItem, "icon", Art("Sound Icon"));

            // Placed and sized like the command pages, but it gets no CommandPageSaver.
            var soundElements = Add<SoundPageElements>("Sound Page Elements", c, 300, 0, 1300, 1000);
            var s = soundElements.transform;
            var playOptionGroup = Make("Play Option Group", s);
            var playGroup = Make("Play Group", playOptionGroup.transform);
            // Each of the two option groups carries its own Apply button.
            Button("Apply Button", playOptionGroup.transform, manager, "ApplyChangesToEntry");
            var fadeOptionGroup = Make("Fade Option Group", s);
            var fadeOutGroup = Make("Fade Out Group", fadeOptionGroup.transform);
            Button("Apply Button", fadeOptionGroup.transform, manager, "ApplyChangesToEntry");
            Set(soundElements, "selectionBorder", Border("Selection Border", s), "tutorialImage", Add<Image>("Sound Tutorial Image", s),
                "playOptionGroup", playOptionGroup, "playGroup", playGroup, "fadeOptionGroup", fadeOptionGroup, "fadeOutGroup", fadeOutGroup,
                "playPreviewText", Label("Play Preview Text", playGroup.transform), "fileNameText", Label("File Name", playGroup.transform),
                "canvasGroup", Group(soundElements.gameObject), "fadePreviewText", Label("Fade Preview Text", fadeOutGroup.transform),
                "fadeInputField", InputField("Fade Input", fadeOutGroup.transform), "PlaySprite", Art("Play"), "StopSprite", Art("Stop"));

            var waitPage = Add<WaitCommandPage>("WaitCommandPage", c, 300, 0, 1300, 1000);
            waitPage.gameObject.AddComponent<CommandPageSaver>();
            Set(waitPage, "waitIcon", Art("Wait Icon"), "numberInput", InputField("Number Input", waitPage.transform));
            Button("Apply Button", waitPage.transform, manager, "ApplyChangesToEntry");

            // Only these four pages get a CanvasGroup here; the sound elements got theirs in the
            // Set above.
            foreach (var page in new Component[] { backgroundPage, dialoguePage, sePage, waitPage }) Group(page.gameObject);

            // The option panel with its command, edit and sound groups
            var optionPanel = Add<CommandOptionPanelController>("Command Option Panel", c);
            var o = optionPanel.transform;
            var commandGroup = Make("Command Group", o, 0, 0, 300, 400);
            // UI is a separate root with no Canvas, so Screen never prints it.
            var ui = Make("UI", null);
            var uiManager = ui.AddComponent<UIManager>();
            // Each page button passes its page component to OpenPage.
            Button("Background Button", commandGroup.transform, uiManager, "OpenPage", backgroundPage);
            Button("Dialogue Button", commandGroup.transform, uiManager, "OpenPage", dialoguePage);
            // Sound Button gets its listeners further down, once the sound group exists.
            var soundButton = Button("Sound Button", commandGroup.transform);
            Button("Wait Button", commandGroup.transform, uiManager, "OpenPage", waitPage);
            var editGroup = Make("Edit Group", o, 0, 0, 300, 200);
            Button("Edit Button", editGroup.transform, manager, "EditCurrentEntry");
            // Delete first calls CloseCommandOptionGroup on the panel and then DeleteCurrentEntry
            // on the manager.
            var deleteButton = Button("Delete Button", editGroup.transform, optionPanel, "CloseCommandOptionGroup");
            On(deleteButton.onClick, manager, "DeleteCurrentEntry");

            var soundGroup = Add<SoundCommandOptionGroup>("Sound Group", o, 150, 0, 200, 300);
            Group(soundGroup.gameObject);
            var seButton = Button("SE Button", soundGroup.transform);
            var soundOptionGroup = Make("Sound Option Group", soundGroup.transform);
            // Pointer enter on the SE button calls SelectSoundOption with the button's transform;
            // Host's hover command sends that event.
            On(seButton.gameObject.AddComponent<PointerEnterHandler>().OnPointerEnter, soundGroup, "SelectSoundOption", seButton.transform);
            // Play passes 1 and Fade passes 0 to OpenSoundPage.
            Button("Play Button", soundOptionGroup.transform, soundGroup, "OpenSoundPage", 1);
            Button("Fade Button", soundOptionGroup.transform, soundGroup, "OpenSoundPage", 0);
            Set(soundGroup, "defaultButton", seButton, "optionGroup", soundOptionGroup, "SelectionBorder", Border("Selection Border", soundGroup.transform));
            // set_PageToOpen is the setter of PageToOpen; it is added first, so it stores sePage
            // ahead of OpenSoundGroup.
            On(soundButton.onClick, soundGroup, "set_PageToOpen", sePage);
            On(soundButton.onClick, optionPanel, "OpenSoundGroup");

            // The option panel and the entry list share one selection border.
            Set(optionPanel, "commandGroup", commandGroup, "editGroup", editGroup, "soundGroup", soundGroup, "deleteButton", deleteButton,
                "groupPositionMarker", Make("Option Panel Position", c, -200, 200).transform, "selectionBorder", entryBorder);

            // The two folder pages have identical child names, so paths to their children must
            // begin with Title Select Page or Asset Select Page.
            Set(pageElements, "TitleSelectPage", FolderPage("Title Select Page", c), "AssetSelectPage", FolderPage("Asset Select Page", c),
                "loadingImage", loadingImage.GetComponent<LoadingImage>());

            // The entry manager and UIManager are wired last, once every object they refer to
            // exists.
            Set(manager, "commandEntryTemplate", entryTemplate, "dialogueSystemEvents", dialogueEvents, "entriesRoot", entries.transform,
                "entryScrollRect", scrollRect, "tutorialImage", tutorialImage, "SelectionBorder", entryBorder, "AddButton", addButton.gameObject);
            Set(uiManager, "commandCanvas", commandCanvas, "commandOptionPanel", optionPanel.gameObject, "backgroundImage", backgroundImage,
                "optionMenu", optionMenu, "entryScrollPanel", (RectTransform)scrollPanel.transform, "docked", (RectTransform)docked, "expanded", (RectTransform)expanded);

            // Message box and raycast blocker
            var messageCanvas = Add<Canvas>("Message Canvas", null, 960, 540, 1920, 1080);
            // The blocker covers the whole 1920 by 1080 canvas, and a click on it calls
            // OnRaycastBlockerClicked.
            var blocker = Add<RaycastBlocker>("Raycast Blocker", messageCanvas.transform, 0, 0, 1920, 1080);
            blocker.gameObject.AddComponent<Image>();
            On(blocker.gameObject.AddComponent<Button>().onClick, blocker, "OnRaycastBlockerClicked");
            // The box's Confirm and Cancel buttons call Confirm and Cancel on it.
            var messageBox = Add<MessageBox>("Message Box", messageCanvas.transform, 0, 0, 600, 300);
            Set(messageBox, "canvasGroup", Group(messageBox.gameObject), "messageText", Label("Message", messageBox.transform),
                "applyButton", Button("Confirm Button", messageBox.transform, messageBox, "Confirm"), "cancelButton", Button("Cancel Button", messageBox.transform, messageBox, "Cancel"));

            // Main menu
            var menuCanvas = Add<Canvas>("Main Menu Canvas", null, 960, 540, 1920, 1080);
            var mainMenu = Add<MainMenu>("Main Menu", menuCanvas.transform);
            Set(mainMenu, "canvasGroup", Group(mainMenu.gameObject));
            var menuBorder = Make("Menu Selection Border", mainMenu.transform);
            // Three buttons at y 100, 0 and -100; each is selected on pointer enter, and all three
            // share one selection border.
            foreach (var (name, method, y) in new[] { ("New Button", "NewProject", 100f), ("Load Button", "LoadProject", 0f), ("Quit Button", "Quit", -100f) })
            {
                var button = Button(name, mainMenu.transform, mainMenu, method, null, 0, y);
                button.gameObject.AddComponent<SelectOnPointerEnter>();
                Set(button.gameObject.AddComponent<SelectionBorderPositioning>(), "selectionBorder", menuBorder.transform);
            }

            // Capture panel
            var captureCanvas = Add<Canvas>("Capture Canvas", null, 960, 540, 1920, 1080);
            // At y -520 and 40 high, the trigger spans -540 to -500, the bottom strip of the
            // 1080-high canvas.
            var trigger = Make("Capture Trigger", captureCanvas.transform, 0, -520, 1920, 40);
            var capturePanel = Add<CaptureMenu>("Capture Panel", captureCanvas.transform, 0, -480, 400, 80);
            Group(capturePanel.gameObject);
            var flash = Add<Image>("Flash", captureCanvas.transform, 0, 0, 1920, 1080);
            // The FlashEffect is created and wired inline, then handed to the ScreenCapturer in
            // the same call.
            var capturer = Set(capturePanel.gameObject.AddComponent<ScreenCapturer>(), "flashEffect",
                Set(capturePanel.gameObject.AddComponent<FlashEffect>(), "flashImage", flash), "captureCanvas", captureCanvas);
            var recorder = Set(capturePanel.gameObject.AddComponent<ScreenRecorder>(), "recordingCam", camera);
            var recordButton = Button("Record Button", capturePanel.transform);
            On(recordButton.onClick, capturePanel, "ToggleRecording");
            var recordingIcon = Art("Record");
            // The record button starts with the Record sprite, which Screen shows as [Record].
            recordButton.GetComponent<Image>().sprite = recordingIcon;
            // The panel's tweener moves it by (0, -120) over 0.5.
            Set(capturePanel, "screenRecorder", recorder, "tweener", Set(capturePanel.gameObject.AddComponent<TwoPointPositionTweener>(), "Duration", 0.5f, "Offset", new Vector2(0, -120)),
                "triggerRectTransform", (RectTransform)trigger.transform, "indicatorImage", Add<Image>("Recording Indicator", capturePanel.transform),
                "recordButtonImage", recordButton.GetComponent<Image>(), "recordingIcon", recordingIcon, "stopRecordingIcon", Art("Stop Recording"),
                "captureButton", Button("Capture Button", capturePanel.transform, capturer, "Capture"), "recordButton", recordButton);
            Button("Open Folder Button", capturePanel.transform, capturePanel, "OpenCaptureFolder");

            // Open-file samples
            var sampleCanvas = Add<Canvas>("Sample Canvas", null, 960, 540, 1920, 1080);
            var sampleImage = Button("Open Image Button", sampleCanvas.transform).gameObject.AddComponent<CanvasSampleOpenFileImage>();
            sampleImage.output = Add<RawImage>("Sample Image", sampleCanvas.transform);
            var sampleText = Button("Open Text Button", sampleCanvas.transform).gameObject.AddComponent<CanvasSampleOpenFileText>();
            sampleText.output = Add<Text>("Sample Text", sampleCanvas.transform);
            // A legacy InputField, so Host.TypeChar appends to its text directly instead of
            // calling Type.
            var lineField = Add<InputField>("Sample Input Field", sampleCanvas.transform);
            lineField.textComponent = Add<Text>("Text", lineField.transform);
            lineField.gameObject.AddComponent<InputFieldLineLimit>();
        }
    }
}
