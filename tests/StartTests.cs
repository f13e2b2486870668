/*
 * Checks the first frames of a fresh scene. Only the main menu is shown, the resolution is chosen
 * from the display height, and the capture panel slides in after a short delay and gets its
 * folder.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;
using static Editor;

public class StartTests
{
    [Fact]
    public void TheMainMenuShowsAloneAndTheCapturePanelSlidesOut()
    {
        Start();
        Assert.True(new[] { "Main Menu", "New Button (button)", "Load Button (button)", "Quit Button (button)" }.All(Visible));
        var hidden = new[] { "BackgroundCommandPage", "DialogueCommandPage", "SECommandPage", "WaitCommandPage", "Sound Page Elements",
            "Command Group", "Edit Group", "Sound Group", "Message Box", "Title Select Page", "Asset Select Page", "Loading Image", "Dialogue UI" };
        Assert.DoesNotContain(hidden, Visible);
        // A 1080-line display keeps 1920x1080.
        Assert.Equal((1920, 1080), (UnityEngine.Screen.width, UnityEngine.Screen.height));

        var panel = Get<Transform>("Capture Panel");
        Assert.False(Visible("Capture Panel"));
        Player.Run(0.6f);
        Assert.True(Visible("Capture Panel"));
        // After 0.6 s the panel rests at local y -600.
        Assert.Equal(-480 - 120, panel.localPosition.y);
        Assert.True(System.IO.Directory.Exists(System.IO.Path.Combine(Folder, "Captures")));
        NoErrors();
    }

    [Fact]
    public void ASmallerScreenGets720Lines()
    {
        // A 900-line display (1600x900) is given 1280x720.
        Start(900);
        Assert.Equal((1280, 720), (UnityEngine.Screen.width, UnityEngine.Screen.height));
    }
}
