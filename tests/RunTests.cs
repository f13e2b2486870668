/*
 * Drives whole command runs through host input and checks the scene as it plays. MakeProject
 * builds five entries; the run tests then play, stop or preview them and read canvases, the
 * dialogue panel, SoundManager's sources and the log. Wait lengths are chosen around the 1.5 s
 * wait entry and the half-second transitions. The last two facts call SoundManager and a side-tab
 * tweener directly with engine time.
 */
using System.Linq;
using PixelCrushers.DialogueSystem;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Editor;

public class RunTests
{
    /// <summary>Background, a line, a sound effect, a wait of 1.5 seconds and a second line.</summary>
    static void MakeProject()
    {
        NewProjectWithBackground();
        // Flip is the extra step, so the run shows this portrait mirrored, with localScale.x of
        // -1.
        AddLine(0, "First line", "alice2", "click Flip Button");
        Insert(1, "Sound Button");
        Do("click Sound Option Group/Play Button", "wait 0.5", "click " + Item("SECommandPage", "beep"), "click Play Option Group/Apply Button", "wait 0.5");
        Insert(2, "Wait Button");
        Do("type Number Input 1.5", "click WaitCommandPage/Apply Button", "wait 0.5");
        AddLine(3, "Second line", "alice1");
    }

    [Fact]
    public void ARunPlaysEachCommandInOrderAndRestoresTheEditor()
    {
        Start();
        MakeProject();
        // The wait gives the run time to start and show the first line.
        Do("click Run Button", "wait 1");

        Assert.False(Get<Canvas>("Command Canvas").enabled);
        Assert.False(Get<Canvas>("Option Menu Canvas").enabled);
        Assert.Equal("room", Get<Image>("Background Image").sprite.name);
        Assert.Equal("First line", Get<TextMeshProUGUI>("Dialogue Panel/Text Panel/Line").text);
        Assert.Equal("alice2", Get<Image>("Dialogue Panel/Portrait").sprite.name);
        Assert.Equal(-1, Get<Transform>("Dialogue Panel/Portrait").localScale.x);
        // With no position button clicked, the text panel sits at the Text Down marker.
        Assert.Equal(Get<Transform>("Dialogue Panel/Text Down").position, Get<Transform>("Dialogue Panel/Text Panel").position);
        Do("wait 2");
        // Two more seconds pass and the run is still on entry 1: a line waits for Continue.
        Assert.Same(CommandEntryManager.Instance.CommandEntries[1], CommandEntryManager.Instance.CurrentEntry);

        Do("click Continue Button", "wait 0.1");
        Assert.True(SoundManager.Instance.EffectSources[0].isPlaying);
        Assert.Equal("beep", SoundManager.Instance.EffectSources[0].clip.name);
        // 1.4 s after Continue, the 1.5 s wait has not ended, so the first line still shows. After
        // 0.3 s more, the second line has started; StartsWith allows for its text still typing.
        Do("wait 1.3");
        Assert.Equal("First line", Get<TextMeshProUGUI>("Dialogue Panel/Text Panel/Line").text);
        Do("wait 0.3");
        Assert.StartsWith("Second", Get<TextMeshProUGUI>("Dialogue Panel/Text Panel/Line").text);
        Assert.Equal("alice1", Get<Image>("Dialogue Panel/Portrait").sprite.name);

        Do("wait 0.5");
        // Restarts the effect so that the end of the run has a playing source to act on. Half a
        // second after the final Continue its volume is between 0.3 and 0.7, and 0.6 s later
        // nothing plays.
        SoundManager.Instance.PlayEffect(SoundManager.Instance.EffectSources[0].clip);
        Do("click Continue Button", "wait 0.5");
        Assert.InRange(SoundManager.Instance.EffectSources[0].volume, 0.3f, 0.7f);
        Assert.True(DialogueManager.IsConversationActive);
        Do("wait 0.6");
        Assert.False(DialogueManager.IsConversationActive);
        Assert.True(Get<Canvas>("Command Canvas").enabled && Get<Canvas>("Option Menu Canvas").enabled);
        // The editor is back, with the default background and no dialogue UI.
        Assert.Equal("Default Background", Get<Image>("Background Image").sprite.name);
        Assert.DoesNotContain(SoundManager.Instance.EffectSources, s => s.isPlaying);
        Assert.False(Visible("Dialogue UI"));
        NoErrors();
    }

    [Fact]
    public void EscapeInTheFrameACommandFinishesStopsTheRun()
    {
        Start();
        MakeProject();
        // Continue and Escape go in one host line, so Escape arrives in the frame the line's
        // command finishes.
        Do("click Run Button", "wait 1", "click Continue Button ; key Escape", "wait 1.1");

        Assert.False(DialogueManager.IsConversationActive);
        Assert.True(Get<Canvas>("Command Canvas").enabled);
        Assert.False(SoundManager.Instance.EffectSources[0].isPlaying);
        Assert.Contains("escape pressed, stop command run.", Log);
        NoErrors();
    }

    [Fact]
    public void ContinueFinishesTheTypingFirstAndANonSkippableEntryIgnoresIt()
    {
        Start();
        MakeProject();
        Do("click Run Button", "wait 0.1");
        // A tenth of a second in, the line is still typing.
        Assert.NotEqual("First line", Get<TextMeshProUGUI>("Dialogue Panel/Text Panel/Line").text);

        // The first Continue only completes the text; the second moves the run past entry 1.
        Do("click Continue Button");
        Assert.Equal("First line", Get<TextMeshProUGUI>("Dialogue Panel/Text Panel/Line").text);
        Do("click Continue Button", "wait 0.1");
        Assert.NotSame(CommandEntryManager.Instance.CommandEntries[1], CommandEntryManager.Instance.CurrentEntry);

        Do("wait 2");
        // With this field of the current dialogue entry set to "False", Continue is ignored: half
        // a second later entry 4 is still current.
        DialogueManager.currentConversationState.subtitle.dialogueEntry.fields[0].value = "False";
        Do("click Continue Button", "wait 0.5");
        Assert.Same(CommandEntryManager.Instance.CommandEntries[4], CommandEntryManager.Instance.CurrentEntry);
        DialogueManager.currentConversationState.subtitle.dialogueEntry.fields[0].value = "True";
        // With the field back to "True" and the next one set to "2", Continue hides the Dialogue
        // Canvas. It is still hidden 0.5 s later, shown again by 2.1 s, and the conversation has
        // ended 1.1 s after that.
        DialogueManager.currentConversationState.subtitle.dialogueEntry.fields[1].value = "2";
        Do("click Continue Button", "wait 0.5");
        Assert.False(Get<Canvas>("Dialogue Canvas").enabled);
        Do("wait 1.6");
        Assert.True(Get<Canvas>("Dialogue Canvas").enabled);
        Do("wait 1.1");
        Assert.False(DialogueManager.IsConversationActive);
        NoErrors();
    }

    [Fact]
    public void ARunAndASavePassOverAnEntryLeftWithoutACommand()
    {
        Start();
        NewProjectWithBackground();
        // The added entry never gets a command before Run.
        Do($"hover {Entry(0)}/Add Panel", "click Add Button", "wait 0.1", "click Run Button", "wait 1.5");

        Assert.False(DialogueManager.IsConversationActive);
        Assert.True(Get<Canvas>("Command Canvas").enabled);
        // Deleted first so the check reads only this save. The relative name resolves in Folder.
        System.IO.File.Delete("blank.json");
        DialogAnswers.Enqueue("blank.json");
        Do("click Save Button");
        Assert.Contains("Background", System.IO.File.ReadAllText("blank.json"));
        NoErrors();
    }

    [Fact]
    public void PreviewPlaysTheLineOverThePreviousBackgroundAndReturns()
    {
        Start();
        NewProjectWithBackground();
        Insert(0, "Dialogue Button");
        ImportCharacter("Alice");
        // Preview is clicked without Apply, so the entry is played from the page's current input.
        Do("type Dialogue Input Look", "click Preview Button", "wait 0.5");

        Assert.Equal(CommandEntryManager.CommandRunMode.Preview, CommandEntryManager.Instance.Mode);
        Assert.False(Get<Canvas>("Command Canvas").enabled);
        // The line plays over "room", the background set by the entry before it.
        Assert.Equal("room", Get<Image>("Background Image").sprite.name);
        Assert.Equal("Look", Get<TextMeshProUGUI>("Dialogue Panel/Text Panel/Line").text);

        // Continue ends the preview and returns to the dialogue page with the default background.
        Do("click Continue Button", "wait 0.1");
        Assert.True(Get<Canvas>("Command Canvas").enabled);
        Assert.True(Visible("DialogueCommandPage"));
        Assert.Equal("Default Background", Get<Image>("Background Image").sprite.name);
        NoErrors();
    }

    [Fact]
    public void SoundManagerCrossFadesFadesAndPoolsEffectSources()
    {
        Start();
        var sounds = SoundManager.Instance;
        AudioClip clip = null;
        AssetUtility.LoadAudioClip(AssetPathInfo.GlobalSEFolderPath + "/chime.ogg", (loaded, path) => clip = loaded);
        // One step completes the clip load.
        Player.Step();

        sounds.PlayOrCrossBGM(clip);
        var first = sounds.BgmSource;
        first.loop = true;
        // A second call while a track plays starts a crossfade. At 0.5 s the old source is still
        // current at half volume; by 1.1 s it is destroyed, and the new source plays at full
        // volume and keeps the loop flag.
        sounds.PlayOrCrossBGM(clip);
        Player.Run(0.5f);
        Assert.Same(first, sounds.BgmSource);
        Assert.InRange(first.volume, 0.3f, 0.7f);
        Player.Run(0.6f);
        Assert.NotSame(first, sounds.BgmSource);
        // Uses UnityEngine.Object's equality, which is null once the object is destroyed.
        Assert.True(first == null);
        Assert.Equal(1, sounds.BgmSource.volume);
        Assert.True(sounds.BgmSource.loop);

        // A new track is not stopped by an earlier fade, and a stop mid-crossfade stops both tracks.
        sounds.FadeBGM(0.5f);
        sounds.PlayBGM(clip);
        Player.Run(0.6f);
        Assert.True(sounds.BgmSource.isPlaying);
        Assert.Equal(1, sounds.BgmSource.volume);
        sounds.PlayOrCrossBGM(clip);
        sounds.StopAllSound();
        Player.Run(1.1f);
        Assert.False(sounds.BgmSource.isPlaying);

        sounds.PlayBGS(clip);
        // The fade ends by stopping the source and setting its volume back to 1.
        sounds.FadeBGS(0.25f);
        Player.Run(0.3f);
        Assert.False(sounds.BgsSource.isPlaying);
        Assert.Equal(1, sounds.BgsSource.volume);

        // An idle source is reused. A second effect while source 0 plays adds a new source, and
        // after the 0.5 s chime ends, source 0 is picked again.
        var idle = sounds.PlayEffect(clip);
        Assert.Same(sounds.EffectSources[0], idle);
        var added = sounds.PlayEffect(clip);
        Assert.Equal(2, sounds.EffectSources.Count);
        Assert.Same(sounds.EffectSources[1], added);
        Player.Run(0.6f);
        Assert.Same(idle, sounds.PlayEffect(clip));
        NoErrors();
    }

    [Fact]
    public void TheEntryPanelDocksWhileAPageIsOpenAndTweenersSnapWhenTurnedMidway()
    {
        Start();
        // While the background page is open, the entry panel sits at the Docked marker; after
        // Apply it moves to Expanded.
        Do("click New Button", "wait 1.1");
        var panel = Get<Transform>("Entry Scroll Panel");
        Assert.Equal(Get<Transform>("Docked").position, panel.position);
        NewProjectWithBackground();
        Do("wait 1.1");
        Assert.Equal(Get<Transform>("Expanded").position, panel.position);

        var tweener = CommandEntryManager.Instance.CommandEntries[0].SideTabTweener;
        var rest = tweener.transform.localPosition;
        tweener.Tween();
        Player.Step();
        // Turning back one frame into the tween snaps to the offset position, rest.x - 20, then
        // tweens home within 0.3 s with both flags cleared.
        tweener.TweenBack();
        Assert.Equal(rest.x - 20, tweener.transform.localPosition.x);
        Player.Run(0.3f);
        Assert.Equal(rest, tweener.transform.localPosition);
        Assert.False(tweener.Offsetted || tweener.InTween);
    }
}
