/*
 * Round-trips a project through its JSON file and checks that dialogs and quitting ask before
 * acting. MakeAndSaveProject builds one entry of each kind and saves it to project.json in Folder.
 * A fresh scene then loads the file and compares entry texts, icons and reopened page values, runs
 * the project, and saves and loads again. Dialog answers come from the DialogAnswers queue, and an
 * empty queue cancels.
 */
using System.IO;
using System.Linq;
using PixelCrushers;
using PixelCrushers.DialogueSystem;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Example;
using Xunit;
using static Editor;

public class SaveLoadTests
{
    /// <summary>
    /// Absolute path. The bare "project.json" answers name the same file because Folder is the
    /// working directory.
    /// </summary>
    static readonly string ProjectFile = Path.Combine(Folder, "project.json");

    /// <summary>An entry of each kind: background, line, sound effect play and fade, wait.</summary>
    static void MakeAndSaveProject()
    {
        Start();
        NewProjectWithBackground();
        // The extra step flips the portrait and moves the text panel. After load, the page shows
        // scale -1 and the box at the Text Center marker.
        AddLine(0, "Hello", "alice2", "click Flip Button ; click Text Panel Position Button");
        Insert(1, "Sound Button");
        Do("click Sound Option Group/Play Button", "wait 0.5", "click " + Item("SECommandPage", "chime"), "click Play Option Group/Apply Button", "wait 0.5");
        Insert(2, "Sound Button");
        Do("click Sound Option Group/Fade Button", "type Fade Input 3", "click Fade Option Group/Apply Button", "wait 0.5");
        Insert(3, "Wait Button");
        Do("type Number Input 0.5", "click WaitCommandPage/Apply Button", "wait 0.5");
        DialogAnswers.Enqueue("project.json");
        Do("click Save Button");
    }

    /// <summary>
    /// Expected labels of entries 0 to 4, in order.
    /// </summary>
    static readonly string[] Texts = { "Background: room.", "Hello", "Play SE: chime.", "Fade SE over 3 seconds.", "Wait For 0.5 Seconds." };

    [Fact]
    public void AProjectRoundTripsThroughItsFile()
    {
        // Deleted first so an older file cannot satisfy the checks.
        File.Delete(ProjectFile);
        MakeAndSaveProject();
        var saved = File.ReadAllText(ProjectFile);
        Assert.Contains("Demo/Characters/Alice", saved);
        Assert.Contains("Demo/Backgrounds", saved);
        Assert.Contains("SE", saved);
        // The entry list is stored as its own record under "CommandEntryManager" inside the saved
        // game data, so it is deserialized twice.
        Assert.Equal(5, SaveSystem.Deserialize<CommandEntrySaver.EntriesSaveData>(
            SaveSystem.Deserialize<SavedGameData>(saved).GetData("CommandEntryManager")).dataList.Count);

        Start();
        DialogAnswers.Enqueue("project.json");
        Do("click Load Button", "wait 1");
        NoErrors();
        Assert.False(Visible("Main Menu"));
        Assert.Equal(Texts, Enumerable.Range(0, 5).Select(EntryText));
        Assert.Equal(new[] { "room", "alice2", "Sound Icon", "Sound Icon", "Wait Icon" }, Enumerable.Range(0, 5).Select(i => Get<Image>(Entry(i) + "/Icon").sprite.name));
        // After the five loaded entries, the list ends with the end entry.
        Assert.Equal("Empty End Entry", CommandEntryManager.Instance.CommandEntries.Last().name);

        // Each reopened page shows the loaded values, and Apply closes it before the next entry is
        // opened.
        Do($"doubleclick {Entry(1)}/Entry Button", "wait 0.5");
        Assert.Equal(("Hello", "alice2", -1f), (Get<TMP_InputField>("Dialogue Input").text, Get<Image>("Portrait Preview").sprite.name, Get<Transform>("Portrait Preview").localScale.x));
        Assert.Equal(Get<Transform>("Dialogue Preview Panel/Text Center").position, Get<Transform>("Dialogue Box").position);
        Do("click DialogueCommandPage/Apply Button", "wait 0.5", $"doubleclick {Entry(2)}/Entry Button", "wait 0.5");
        Assert.Equal("chime", Get<TextMeshProUGUI>("File Name").text);
        Do("click Play Option Group/Apply Button", "wait 0.5", $"doubleclick {Entry(3)}/Entry Button", "wait 0.5");
        Assert.Equal("3", Get<TMP_InputField>("Fade Input").text);
        Do("click Fade Option Group/Apply Button", "wait 0.5");

        Do("click Run Button", "wait 1");
        Assert.Equal("room", Get<Image>("Background Image").sprite.name);
        Assert.StartsWith("Hello", Get<TextMeshProUGUI>("Dialogue Panel/Text Panel/Line").text);
        // The first Continue finishes typing "Hello"; the second moves on to the sound entry.
        Do("click Continue Button", "wait 0.1", "click Continue Button", "wait 0.1");
        Assert.Equal("chime", SoundManager.Instance.EffectSources[0].clip.name);
        Do("wait 3");
        Assert.False(DialogueManager.IsConversationActive);
        NoErrors();

        // An absolute path is accepted as an answer too.
        DialogAnswers.Enqueue(ProjectFile);
        Do("click Save Button");
        DialogAnswers.Enqueue(ProjectFile);
        SaveManager.Instance.BrowseToLoad();
        Do("wait 1");
        // After loading over an open project, exactly one dialogue tab is active.
        Assert.Single(Host.Find("DialogueCommandPage/Tab Page/Tab Group/Tabs").GetComponentsInChildren<UITab>(), t => t.gameObject.activeSelf);
        Assert.Equal(Texts, Enumerable.Range(0, 5).Select(EntryText));
        NoErrors();
    }

    [Fact]
    public void ACancelledDialogChangesNothing()
    {
        File.Delete(ProjectFile);
        Start();
        // No queued answer, so the prompt gets null: loading does nothing and the main menu stays.
        Do("click Load Button", "wait 0.5");
        Assert.True(Visible("Main Menu"));
        NewProjectWithBackground();
        Do("click Save Button");
        Assert.False(File.Exists(ProjectFile));
        // The save was cancelled, and the project still has only the background entry and the end
        // entry.
        Assert.Equal(2, CommandEntryManager.Instance.CommandEntries.Count);
        NoErrors();
    }

    [Fact]
    public void QuitAsksFirst()
    {
        Start();
        bool quit = false;
        Player.Quit += () => quit = true;
        Do("click Quit Button");
        Assert.Equal("Are you sure to quit?", Get<TextMeshProUGUI>("Message Box/Message").text);
        // Cancel closes the message box without raising Player.Quit.
        Do("click Message Box/Cancel Button");
        Assert.False(quit || Visible("Message Box"));
        Do("click Quit Button", "click Message Box/Confirm Button");
        Assert.True(quit);
    }
}
