/*
 * Tests editing of the command list end to end. It makes a new project, then inserts background,
 * dialogue, sound and wait commands, applies them and reopens each one to check that its page
 * restores its settings. Along the way it checks entry texts and icons, character tabs and their
 * limit, and the refusal to unimport an asset an entry still uses. It also checks chained message
 * boxes, entry selection and deletion, and a title with no characters. Each test calls Start and
 * scripts input as strings sent to Do, and most end with NoErrors.
 */
using System.IO;
using System.Linq;
using PixelCrushers.DialogueSystem;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Example;
using Xunit;
using static Editor;

public class EditingTests
{
    [Fact]
    public void NewProjectMakesTheDefaultAndEndEntriesAndOpensTheBackgroundPage()
    {
        Start();
        Do("click New Button", "wait 0.5");

        // A new project holds exactly the cloned command entry and the end entry, and its first
        // entry cannot be deleted.
        var entries = CommandEntryManager.Instance.CommandEntries;
        Assert.Equal(new[] { "Command Entry(Clone)", "Empty End Entry" }, entries.Select(e => e.name));
        Assert.False(entries[0].IsDeleteable);
        Assert.True(Visible("BackgroundCommandPage"));
        Assert.False(Visible("Main Menu"));
        NoErrors();
    }

    [Fact]
    public void BackgroundIsPickedAppliedAndRestoredOnReopen()
    {
        Start();
        NewProjectWithBackground();

        // After NewProjectWithBackground, the first entry's text and icon name the picked
        // background, room, and its page is closed.
        Assert.Equal("Background: room.", EntryText(0));
        Assert.Equal("room", Get<Image>(Entry(0) + "/Icon").sprite.name);
        Assert.False(Visible("BackgroundCommandPage"));

        // Double-clicking the entry reopens its page with the same background in the preview and
        // Apply enabled.
        Do($"doubleclick {Entry(0)}/Entry Button", "wait 0.5");
        Assert.True(Visible("BackgroundCommandPage"));
        Assert.Equal("room", Get<Image>("BackgroundCommandPage/Background Preview").sprite.name);
        Assert.True(Get<Button>("BackgroundCommandPage/Apply Button").IsInteractable());
        NoErrors();
    }

    [Fact]
    public void InsertOpensTheCommandGroupAndAClickOutsideRemovesTheBlankEntry()
    {
        Start();
        NewProjectWithBackground();
        // Hovering an entry's add panel moves the one shared Add Button onto that panel's marker.
        Do($"hover {Entry(0)}/Add Panel");
        Assert.Equal(Get<Transform>(Entry(0) + "/Add Panel/Add Button Position").position, Get<Transform>("Add Button").position);
        // Add puts a blank entry at index 1, between the background and end entries, makes it
        // current and opens the command group.
        Do("click Add Button", "wait 0.1");

        Assert.Equal(3, CommandEntryManager.Instance.CommandEntries.Count);
        Assert.Same(CommandEntryManager.Instance.CommandEntries[1], CommandEntryManager.Instance.CurrentEntry);
        Assert.True(Visible("Command Group"));

        // A click on the raycast blocker outside the group discards the still-blank entry, leaving
        // two.
        Do("click Raycast Blocker", "wait 0.1");
        Assert.Equal(2, CommandEntryManager.Instance.CommandEntries.Count);
        Assert.False(Visible("Command Group"));

        Insert(0, "Wait Button");
        Assert.True(Visible("WaitCommandPage"));
        NoErrors();
    }

    [Fact]
    public void DialogueLineIsEditedAppliedAndRestored()
    {
        Start();
        NewProjectWithBackground();
        Insert(0, "Dialogue Button");

        var quotes = new[] { "I wonder...", "If a tree falls in the forest and it fell, did it fall?", "A pot is most useful when it's empty." };
        // A new dialogue line starts with one of three sample lines in its text field, and Apply
        // is off while no character is imported.
        Assert.Contains(Get<TMP_InputField>("Dialogue Input").text, quotes);
        Assert.False(Get<Button>("DialogueCommandPage/Apply Button").IsInteractable());

        ImportCharacter("Alice");
        Assert.Equal("Alice", Get<TextMeshProUGUI>("DialogueCommandPage/Tab Page/Tab Group/Tabs/Tab(Clone)/Tab Name").text);
        Assert.Equal("alice1", Get<Image>("Portrait Preview").sprite.name);
        // In the title's character list, Alice's item is disabled because she is already imported,
        // and Bob's is not.
        Do("click DialogueCommandPage/Browse Button", "doubleclick " + TitleItem, "wait 0.1");
        Assert.False(Get<Button>(CharacterItems + "Alice").IsInteractable());
        Assert.True(Get<Button>(CharacterItems + "Bob").IsInteractable());
        Do("click Asset Select Page/Close Button", "click Title Select Page/Close Button");

        // One press of each position toggle is the first step of the cycles checked in the next
        // test: the portrait moves to the centre and so does the text box.
        Do("click " + Item("DialogueCommandPage", "alice2"), "click Flip Button", "click Portrait Position Button",
           "click Text Panel Position Button", "type Name Input Al", "type Dialogue Input Hello there");
        Assert.Equal("room", Get<Image>("DialogueCommandPage/Dialogue Preview Panel/Background Preview").sprite.name);
        Assert.Equal(Get<Transform>("Dialogue Preview Panel/Portrait Center").position, Get<Transform>("Portrait Preview").position);
        Do("click DialogueCommandPage/Apply Button", "wait 0.5");

        Assert.Equal("Hello there", EntryText(1));
        Assert.Equal("alice2", Get<Image>(Entry(1) + "/Icon").sprite.name);
        // The flip shows on the entry's icon as a horizontal scale of -1.
        Assert.Equal(-1, Get<Transform>(Entry(1) + "/Icon").localScale.x);

        // Reopening the line restores the name, text, portrait, flip and both positions.
        Do($"doubleclick {Entry(1)}/Entry Button", "wait 0.5");
        Assert.Equal(("Al", "Hello there"), (Get<TMP_InputField>("Name Input").text, Get<TMP_InputField>("Dialogue Input").text));
        Assert.Equal("alice2", Get<Image>("Portrait Preview").sprite.name);
        Assert.Equal(-1, Get<Transform>("Portrait Preview").localScale.x);
        Assert.Equal(Get<Transform>("Dialogue Preview Panel/Portrait Center").position, Get<Transform>("Portrait Preview").position);
        Assert.Equal(Get<Transform>("Dialogue Preview Panel/Text Center").position, Get<Transform>("Dialogue Box").position);
        // Picking another portrait of the same character keeps the typed name; a portrait of
        // another character replaces it, as the tab test below shows.
        Do("click " + Item("DialogueCommandPage", "alice1"));
        Assert.Equal("Al", Get<TMP_InputField>("Name Input").text);
        NoErrors();
    }

    [Fact]
    public void PositionTogglesCycleThroughAllThreePlaces()
    {
        Start();
        NewProjectWithBackground();
        Insert(0, "Dialogue Button");
        var portrait = Get<Transform>("Portrait Preview");
        var box = Get<Transform>("Dialogue Box");

        // Finds which of the named markers shares the target's position; First throws if none
        // does, which fails the test.
        string At(Transform target, string[] places) => places.First(p => Get<Transform>("Dialogue Preview Panel/" + p).position == target.position);

        var portraitPlaces = new[] { "Portrait Left", "Portrait Center", "Portrait Right" };
        // The query is lazy, so its three clicks happen when ToArray enumerates it, each followed
        // by one position reading.
        var cycle = Enumerable.Range(0, 3).Select(_ => { Do("click Portrait Position Button"); return At(portrait, portraitPlaces); });
        // Center, Right, Left after three presses means the cycle runs Left, Center, Right and
        // back to Left.
        Assert.Equal(new[] { "Portrait Center", "Portrait Right", "Portrait Left" }, cycle.ToArray());
        var textPlaces = new[] { "Text Up", "Text Center", "Text Down" };
        cycle = Enumerable.Range(0, 3).Select(_ => { Do("click Text Panel Position Button"); return At(box, textPlaces); });
        Assert.Equal(new[] { "Text Center", "Text Up", "Text Down" }, cycle.ToArray());
    }

    [Fact]
    public void ALineWithNoPortraitReopensWithNoPortraitSelected()
    {
        Start();
        NewProjectWithBackground();
        // The line is made with the Portrait Item(Clone) choice, which its icon shows as No
        // Portrait.
        AddLine(0, "Hi", "Portrait Item(Clone)");
        Assert.Equal("No Portrait", Get<Image>(Entry(1) + "/Icon").sprite.name);

        Do($"doubleclick {Entry(1)}/Entry Button", "wait 0.5");
        Assert.Equal("No Portrait", Get<Image>("Portrait Preview").sprite.name);
        // With no portrait there is nothing to flip, so the flip button is off.
        Assert.False(Get<Button>("Flip Button").IsInteractable());
        NoErrors();
    }

    [Fact]
    public void UnimportIsRefusedWhileInUseAndAskedOtherwise()
    {
        Start();
        NewProjectWithBackground();
        // Entry 0 uses the only imported background, so closing its tab is refused with a message
        // and the path stays imported.
        Do($"doubleclick {Entry(0)}/Entry Button", "wait 0.5", "click BackgroundCommandPage/Tab Page/Tab Group/Tabs/Tab(Clone)/Close Button");
        Assert.Equal("Cannot unimport backgrounds, asset still in use", Get<TextMeshProUGUI>("Message Box/Message").text);
        Do("click Message Box/Confirm Button", "click BackgroundCommandPage/Apply Button", "wait 0.5");
        Assert.Single(((ICommandPageSaver)CommandPage.GetPageOfType("BackgroundCommandPage")).ImportedPaths);

        AddLine(0, "Hi");
        const string close = "DialogueCommandPage/Tab Page/Tab Group/Tabs/Tab(Clone)/Close Button";
        Do($"doubleclick {Entry(1)}/Entry Button", "wait 0.5", "click " + close);

        Assert.Equal("Cannot unimport character, asset still in use", Get<TextMeshProUGUI>("Message Box/Message").text);
        Assert.False(Visible("Cancel Button"));
        Do("click Message Box/Confirm Button", "click DialogueCommandPage/Apply Button", "wait 0.5");

        // Once the line is deleted, no entry uses the character, so closing its tab on a new
        // dialogue page asks first.
        Do($"click {Entry(1)}/Entry Button", "wait 0.5", "click Delete Button", "wait 0.1");
        Assert.Equal(2, CommandEntryManager.Instance.CommandEntries.Count);
        Insert(0, "Dialogue Button");
        Do("click " + close);
        Assert.Equal("Are you sure you want to unimport this character?", Get<TextMeshProUGUI>("Message Box/Message").text);
        // Cancel keeps the tab; confirm removes it, empties the imported paths and resets the name
        // field to Character.
        Do("click Message Box/Cancel Button", "wait 0.1");
        Assert.True(Visible("Tab(Clone)"));

        Do("click " + close, "click Message Box/Confirm Button", "wait 0.1");
        Assert.False(Visible("Tab(Clone)"));
        Assert.Empty(((ICommandPageSaver)CommandPage.GetPageOfType("DialogueCommandPage")).ImportedPaths);
        Assert.Equal("Character", Get<TMP_InputField>("Name Input").text);

        // A box that a confirm opens stays up until it is confirmed in turn.
        MessageBox.Instance.ShowChoiceMessage("First?", () => MessageBox.Instance.ShowMessage("Second"));
        Do("click Message Box/Confirm Button");
        // After the first confirm, the second box shows its own message at full alpha; confirming
        // it fades the box to alpha 0 and hides the blocker.
        Assert.Equal(("Second", 1f), (Get<TextMeshProUGUI>("Message Box/Message").text, Get<CanvasGroup>("Message Box").alpha));
        Do("click Message Box/Confirm Button");
        Assert.Equal(0, Get<CanvasGroup>("Message Box").alpha);
        Assert.False(Visible("Raycast Blocker"));
        NoErrors();
    }

    [Fact]
    public void SoundEffectPlayAndFadeAreAppliedAndRestored()
    {
        Start();
        NewProjectWithBackground();
        Insert(0, "Sound Button");
        Do("click Sound Option Group/Play Button", "wait 0.5");
        // Names are sorted before comparing because only the set of sound items matters here.
        var items = Host.Find("SECommandPage/Tab Page/Page Group/Asset Page(Clone)/Content").GetComponentsInChildren<SoundItemBehaviour>();
        Assert.Equal(new[] { "beep", "chime" }, items.Select(i => i.name).OrderBy(n => n));

        // The item's play button toggles the first effect source and swaps its sprite between Stop
        // and Play.
        var source = SoundManager.Instance.EffectSources[0];
        Do($"click {Item("SECommandPage", "chime")}/Play Button", "wait 0.1");
        Assert.True(source.isPlaying);
        Assert.Equal("Stop", Get<Image>($"{Item("SECommandPage", "chime")}/Play Button").sprite.name);
        Do($"click {Item("SECommandPage", "chime")}/Play Button", "wait 0.1");
        Assert.False(source.isPlaying);
        Assert.Equal("Play", Get<Image>($"{Item("SECommandPage", "chime")}/Play Button").sprite.name);

        Do("click " + Item("SECommandPage", "beep"), "click Play Option Group/Apply Button", "wait 0.5");
        Assert.Equal("Play SE: beep.", EntryText(1));

        // The fade entry adds no imported path; the one from the play entry remains.
        Insert(1, "Sound Button");
        Do("click Sound Option Group/Fade Button", "type Fade Input 2", "click Fade Option Group/Apply Button", "wait 0.5");
        Assert.Equal("Fade SE over 2 seconds.", EntryText(2));
        Assert.Single(((ICommandPageSaver)CommandPage.GetPageOfType("SECommandPage")).ImportedPaths);

        // Reopening each entry shows its own option group, with the chosen file name or fade time.
        Do($"doubleclick {Entry(1)}/Entry Button", "wait 0.5");
        Assert.Equal("beep", Get<TextMeshProUGUI>("File Name").text);
        Assert.True(Visible("Play Option Group"));
        Do("click Play Option Group/Apply Button", "wait 0.5", $"doubleclick {Entry(2)}/Entry Button", "wait 0.5");
        Assert.Equal("2", Get<TMP_InputField>("Fade Input").text);
        Assert.True(Visible("Fade Option Group"));
        NoErrors();
    }

    [Fact]
    public void WaitIsAppliedAndRestored()
    {
        Start();
        NewProjectWithBackground();
        Insert(0, "Wait Button");
        // The number text becomes the entry's wait time, 1.5 seconds.
        Do("type Number Input 1.5", "click WaitCommandPage/Apply Button", "wait 0.5");
        Assert.Equal("Wait For 1.5 Seconds.", EntryText(1));

        // Text typed on the page before reopening is replaced by the entry's stored 1.5.
        Do("type Number Input 3", $"doubleclick {Entry(1)}/Entry Button", "wait 0.5");
        Assert.Equal("1.5", Get<TMP_InputField>("Number Input").text);

        // Text that is no number keeps the time the command had.
        Get<TMP_InputField>("Number Input").text = "";
        Do("click WaitCommandPage/Apply Button", "wait 0.5");
        Assert.Equal("Wait For 1.5 Seconds.", EntryText(1));
        NoErrors();
    }

    [Fact]
    public void AClickSelectsAnEntryAndDeleteRemovesIt()
    {
        Start();
        NewProjectWithBackground();
        AddLine(0, "Hi");
        // A click selects the entry: its side tab shifts, the selection border shows at full alpha
        // over its button, and the edit and delete buttons appear.
        Do($"click {Entry(0)}/Entry Button", "wait 0.5");

        var entry = CommandEntryManager.Instance.CommandEntries[0];
        Assert.True(entry.SideTabTweener.Offsetted);
        Assert.Equal(1, Get<CanvasGroup>("Entry Selection Border").alpha);
        Assert.Equal(entry.EntryButton.transform.position, Get<Transform>("Entry Selection Border").position);
        Assert.True(Visible("Edit Button (button)") && Visible("Delete Button (button off)"));

        // Selecting the line returns the first entry's side tab; Delete then removes the line, and
        // the end entry becomes current.
        Do("click Raycast Blocker", $"click {Entry(1)}/Entry Button", "wait 0.5");
        Assert.False(entry.SideTabTweener.Offsetted);
        Do("click Delete Button", "wait 0.1");
        Assert.Equal(2, CommandEntryManager.Instance.CommandEntries.Count);
        Assert.Equal("Empty End Entry", CommandEntryManager.Instance.CurrentEntry.name);
        NoErrors();
    }

    [Fact]
    public void TheTabLimitHidesTheAddButtonAndAClosedTabShowsItAgain()
    {
        Start();
        // With the limit at 1, importing one character fills it and hides the add-tab button.
        Get<TabGroup>("DialogueCommandPage/Tab Page/Tab Group").TabLimit = 1;
        NewProjectWithBackground();
        Insert(0, "Dialogue Button");
        ImportCharacter("Bob");
        Assert.False(Visible("Add Tab Button"));

        Do("click DialogueCommandPage/Tab Page/Tab Group/Tabs/Tab(Clone)/Close Button", "click Message Box/Confirm Button", "wait 0.1");
        Assert.True(Visible("Add Tab Button"));
        NoErrors();
    }

    [Fact]
    public void EachCharacterHasATabAndSelectingOneShowsItsPage()
    {
        Start();
        NewProjectWithBackground();
        Insert(0, "Dialogue Button");
        ImportCharacter("Alice");
        ImportCharacter("Bob");
        // Bob, imported last, has his tab selected, so only his portraits are shown.
        Assert.True(Visible("bob1 (button)") && !Visible("alice1 (button)"));

        Do("click DialogueCommandPage/Tab Page/Tab Group/Tabs/Tab(Clone)[0]/Tab Button");
        Assert.True(Visible("alice1 (button)") && !Visible("bob1 (button)"));
        // The selected tab button uses the Tab Selected sprite, and the other tab uses Tab.
        Assert.Equal("Tab Selected", Get<Image>("DialogueCommandPage/Tab Page/Tab Group/Tabs/Tab(Clone)[0]/Tab Button").sprite.name);
        Assert.Equal("Tab", Get<Image>("DialogueCommandPage/Tab Page/Tab Group/Tabs/Tab(Clone)[1]/Tab Button").sprite.name);

        // A portrait picked on one tab and applied from another keeps its own character.
        const string pages = "DialogueCommandPage/Tab Page/Page Group/Asset Page(Clone)";
        // alice2 is picked on Alice's page, and Bob's tab is selected before Apply.
        Do($"click {pages}[0]/Content/alice2", "type Name Input Al", "click DialogueCommandPage/Tab Page/Tab Group/Tabs/Tab(Clone)[1]/Tab Button",
           "type Dialogue Input Hi", "click DialogueCommandPage/Apply Button", "wait 0.5", $"doubleclick {Entry(1)}/Entry Button", "wait 0.5");
        // After reopening, the saved portrait and its own character's page are shown.
        Assert.Equal("alice2", Get<Image>("Portrait Preview").sprite.name);
        Assert.True(Visible("alice2 (button)"));
        Do("click DialogueCommandPage/Tab Page/Tab Group/Tabs/Tab(Clone)[1]/Tab Button", $"click {pages}[1]/Content/bob1");
        Assert.Equal("Bob", Get<TMP_InputField>("Name Input").text);
        NoErrors();
    }

    [Fact]
    public void ATitleWithNoCharactersListsNone()
    {
        // A title named Empty with an empty Characters folder is made before Start; the finally
        // block removes it so that other tests do not list it.
        Directory.CreateDirectory(Path.Combine(Folder, "Assets/Titles/Empty/Characters"));
        try
        {
            Start();
            NewProjectWithBackground();
            Insert(0, "Dialogue Button");
            Do("click DialogueCommandPage/Browse Button", "doubleclick Title Select Page/Page Group/Folder Page(Clone)/Content/Empty", "wait 0.1");
            Assert.True(Visible("Asset Select Page"));
            Assert.Empty(Host.Find("Asset Select Page/Page Group/Folder Page(Clone)/Content").GetComponentsInChildren<DirectoryItemBehaviour>());
            // With no character to pick, confirm leaves the asset page open.
            Do("click Asset Select Page/Confirm Button");
            Assert.True(Visible("Asset Select Page"));
            NoErrors();
        }
        finally
        {
            Directory.Delete(Path.Combine(Folder, "Assets/Titles/Empty"), true);
        }
    }
}
