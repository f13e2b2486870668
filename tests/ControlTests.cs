/*
 * Tests the host's controls: scrolling and clipping in the entry list, text input limits and
 * Ctrl+B, hover selection, deferred clicks, the loading image, the file samples and Utility's
 * helpers. Each test calls Start, scripts input through Do and checks transforms, texts and
 * event-system state.
 */
using System.IO;
using Example;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Editor;

public class ControlTests
{
    [Fact]
    public void TheScrollbarSnapsTheListByWholeStepsAndTheListItselfDoesNotDrag()
    {
        Start();
        var content = Get<Transform>("Entries");
        // A 60-unit drag on the scrollbar puts the list at -160; a 50-unit drag on the scroll view
        // leaves it there, while its ScrollRect stays enabled.
        Do("drag Entry Scrollbar 0 60");
        Assert.Equal(-160, content.localPosition.y);
        Do("drag Entry Scroll View 0 50");
        Assert.Equal(-160, content.localPosition.y);
        Assert.True(Get<ScrollRect>("Entry Scroll View").enabled);

        var clip = Get<CanvasRenderer>("Entry Selection Border");
        Assert.True(clip.hasRectClipping);
        var before = clip.clipRect;
        // Moving the scroll panel up 30 and stepping one frame moves the border's clip rect up 30
        // as well, so the clip follows the panel.
        Get<Transform>("Entry Scroll Panel").localPosition += new Vector3(0, 30);
        Player.Step();
        Assert.Equal(before.y + 30, clip.clipRect.y);
        NoErrors();
    }

    [Fact]
    public void TypingIsHeldToTheLineLimitAndCtrlBWrapsBoldTags()
    {
        Start();
        // Typing a, newline, b, newline, c ends as a, newline, bc: the newline that would open a
        // third line is dropped.
        Do("type Sample Input Field a\\nb\\nc", "wait 0.1");
        Assert.Equal("a\nbc", Get<InputField>("Sample Input Field").text);

        // The first Ctrl+B opens a bold tag and the second closes it around the x typed between
        // them.
        Do("type Dialogue Input Hi", "key LeftControl+B", "type Dialogue Input x", "key LeftControl+B", "type Dialogue Input !");
        Assert.Equal("Hi<b>x</b>!", Get<TMP_InputField>("Dialogue Input").text);
        // Hovering the Load Button selects it, as the next test shows, so the dialogue field is no
        // longer selected and Ctrl+B adds nothing.
        Do("hover Load Button", "key LeftControl+B");
        Assert.Equal("Hi<b>x</b>!", Get<TMP_InputField>("Dialogue Input").text);
    }

    [Fact]
    public void HoverSelectsAndMovesTheBorderAndForwardsToTheSoundGroup()
    {
        Start();
        Do("hover Load Button");
        Assert.Same(Host.Find("Load Button"), EventSystem.current.currentSelectedGameObject);
        Assert.Equal(Get<Transform>("Load Button").position, Get<Transform>("Menu Selection Border").position);

        NewProjectWithBackground();
        Insert(0, "Sound Button");
        Get<Transform>("SE Button").localPosition = new Vector3(0, 50);
        Do("hover SE Button");
        Assert.Equal(Get<Transform>("SE Button").position, Get<Transform>("Sound Option Group").position);
        NoErrors();
    }

    [Fact]
    public void DeferredClicksTellOneFromTwoAndIgnoreThreeAndADisabledItemIgnoresADoubleClick()
    {
        Start();
        NewProjectWithBackground();
        // A single click acts only after a delay: nothing is open 0.2 seconds after it, and the
        // edit group is open 0.2 seconds later.
        Do($"click {Entry(0)}/Entry Button", "wait 0.2");
        Assert.False(Visible("Edit Group"));
        Do("wait 0.2");
        Assert.True(Visible("Edit Group"));
        Do("click Raycast Blocker", $"click {Entry(0)}/Entry Button");
        Host.Find(Entry(0)).SetActive(false);
        Do("wait 0.5");
        Host.Find(Entry(0)).SetActive(true);
        Do($"click {Entry(0)}/Entry Button", "wait 0.5");
        Assert.True(Visible("Edit Group"));

        Do("click Raycast Blocker", $"click {Entry(0)}/Entry Button", $"click {Entry(0)}/Entry Button", $"click {Entry(0)}/Entry Button", "wait 0.5");
        Assert.False(Visible("Edit Group") || Visible("BackgroundCommandPage"));
        Do($"doubleclick {Entry(0)}/Entry Button", "wait 0.5");
        Assert.True(Visible("BackgroundCommandPage"));

        Do("click BackgroundCommandPage/Browse Button", "doubleclick " + TitleItem, "wait 0.5");
        Assert.True(Visible("Title Select Page"));
        Assert.Single(((ICommandPageSaver)CommandPage.GetPageOfType("BackgroundCommandPage")).ImportedPaths);
        NoErrors();
    }

    [Fact]
    public void TheLoadingImageBlocksInputAndTurnsItsTargetsOnWhileLoading()
    {
        Start();
        Assert.False(Visible("Loading Text"));
        NewProjectWithBackground();
        Insert(0, "Sound Button");
        // While the sound loads, the loading text shows and the event system is off, so no input
        // reaches the UI; both return to normal within 0.5 seconds.
        Do("click Sound Option Group/Play Button");
        Assert.True(Visible("Loading Text"));
        Assert.False(EventSystem.current.enabled);
        Do("wait 0.5");
        Assert.False(Visible("Loading Text"));
        Assert.True(EventSystem.current.enabled);
        NoErrors();
    }

    [Fact]
    public void TheSamplesShowAPickedImageOrText()
    {
        Start();
        // DialogAnswers supplies the file dialogs' picks in order: the image path for the first
        // and note.txt for the second.
        File.WriteAllText(Path.Combine(Folder, "note.txt"), "A note");
        DialogAnswers.Enqueue("Assets/Titles/Demo/Backgrounds/room.png");
        DialogAnswers.Enqueue("note.txt");
        Do("click Open Image Button", "click Open Text Button", "wait 0.1");
        var texture = Get<RawImage>("Sample Image").texture;
        Assert.Equal((16, 9), (texture.width, texture.height));
        Assert.Equal("A note", Get<Text>("Sample Text").text);

        Do("click Open Text Button", "wait 0.1");
        Assert.Equal("A note", Get<Text>("Sample Text").text);
        NoErrors();
    }

    [Fact]
    public void UtilityCopiesToTheClipboardAndActsOnTheFrameOfAKeyPress()
    {
        Start();
        Utility.CopyToClipboard("");
        Assert.Contains("Error: String to be copied cannot be null or empty", Log);
        Utility.CopyToClipboard("scene");
        Assert.Equal("scene", TextEditor.clipboard);

        int fired = 0;
        // DoActionOnKeyPress is called at the end of every frame for 0.1 seconds, yet the action
        // runs once for the single key press.
        System.Action everyFrame = () => Utility.Instance.DoActionOnKeyPress(KeyCode.Space, () => fired++);
        Player.EndOfFrame += everyFrame;
        Do("key Space", "wait 0.1");
        Player.EndOfFrame -= everyFrame;
        Assert.Equal(1, fired);
    }
}
