/*
 * Tests the capture panel. A screenshot hides the capture canvas for a frame, flashes and writes a
 * PNG, and recording swaps the button icon, blinks an indicator and writes an MP4. The end of a
 * run stops a recording, a preview blocks one, and during a run the panel slides up under the
 * pointer. Frames advance through Player.Step, Player.Run and wait commands sent to Do.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Example;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Editor;

public class CaptureTests
{
    static string[] Captures(string pattern) => Directory.GetFiles(CaptureMenu.CaptureFolderPath, pattern);

    [Fact]
    public void AScreenshotFlashesHidesTheCaptureCanvasForItsFrameAndWritesAPng()
    {
        Start();
        Do("wait 1");
        // Earlier captures are removed so that Assert.Single below sees only the file this click
        // writes.
        foreach (var file in Captures("Capture-*.png")) File.Delete(file);
        var canvas = Get<Canvas>("Capture Canvas");

        Host.Click("Capture Button");
        Assert.False(canvas.enabled);
        // The canvas is still off for the stepped frame in which the PNG appears, and it is back
        // on the frame after.
        Player.Step();
        Assert.False(canvas.enabled);
        Assert.True(Get<Image>("Flash").enabled);
        var png = File.ReadAllBytes(Assert.Single(Captures("Capture-*.png")));
        Player.Step();
        Assert.True(canvas.enabled);
        // A PNG starts with an 8-byte signature, then the IHDR chunk's length and type, so bytes
        // 16-19 and 20-23 are its width and height, big-endian.
        Assert.Equal((1920, 1080), (png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19], png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23]));

        Player.Run(0.2f);
        // A second click 0.2 seconds after the first leaves the canvas on, so no new capture
        // starts that soon.
        Host.Click("Capture Button");
        Assert.True(canvas.enabled);
        Player.Run(1.5f);
        Assert.False(Get<Image>("Flash").enabled);

        // A flash held longer than its fade still ends with the image's own colour.
        var flash = Get<FlashEffect>("Capture Panel");
        var color = Get<Image>("Flash").color;
        // flashDuration is private, so reflection sets it.
        typeof(FlashEffect).GetField("flashDuration", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(flash, 1.2f);
        flash.Flash();
        Player.Run(3f);
        Assert.Equal(color, Get<Image>("Flash").color);
        NoErrors();
    }

    [Fact]
    public void RecordingSwapsTheIconFlashesTheIndicatorAndWritesAnMp4()
    {
        Start();
        Do("wait 1");
        foreach (var file in Captures("Recording-*.mp4")) File.Delete(file);
        var indicator = Get<Image>("Recording Indicator");

        Do("click Record Button");
        Assert.Equal("Stop Recording", Get<Image>("Record Button").sprite.name);
        Assert.False(Get<Button>("Capture Button").IsInteractable());
        Assert.True(indicator.enabled);
        // The indicator blinks: it is off after one second and on again after the next.
        Do("wait 1");
        Assert.False(indicator.enabled);
        Do("wait 1");
        Assert.True(indicator.enabled);

        Do("click Record Button");
        Assert.Equal("Record", Get<Image>("Record Button").sprite.name);
        Assert.True(Get<Button>("Capture Button").IsInteractable());
        Assert.False(indicator.enabled);
        Assert.Contains("frames:", File.ReadAllText(Assert.Single(Captures("Recording-*.mp4"))));

        Do("click Open Folder Button");
        Assert.Contains($"Folder: {CaptureMenu.CaptureFolderPath}", Log);
        // The folder listing that Open Folder logs includes the recording's file name.
        Assert.Contains(Log, line => line.Trim().StartsWith("Recording-"));
        NoErrors();
    }

    [Fact]
    public void TheEndOfAPlayRunStopsARecordingAndAPreviewRunTurnsRecordingOff()
    {
        Start();
        NewProjectWithBackground();
        Do("click Record Button", "click Run Button", "wait 1.5");
        Assert.False(Get<Component>("Capture Panel").GetComponent<ScreenRecorder>().IsRecording);
        Assert.Equal("Record", Get<Image>("Record Button").sprite.name);

        Insert(0, "Dialogue Button");
        ImportCharacter("Alice");
        Do("click Preview Button", "wait 0.5");
        Assert.False(Get<Button>("Record Button").IsInteractable());
        Do("click Continue Button", "wait 0.1");
        Assert.True(Get<Button>("Record Button").IsInteractable());
        NoErrors();
    }

    [Fact]
    public void DuringARunThePanelFollowsThePointerOverItsTrigger()
    {
        Start();
        NewProjectWithBackground();
        AddLine(0, "Wait here");
        var panel = Get<Transform>("Capture Panel");
        Do("mouse 960 20", "wait 1");
        Assert.Equal(-600, panel.localPosition.y);

        Do("click Run Button", "wait 1");
        // With the pointer at y 20 during a run, the panel rises from -600 to -480; moving the
        // pointer to 540 lowers it again.
        Assert.Equal(-480, panel.localPosition.y);
        Do("mouse 960 540", "wait 1");
        Assert.Equal(-600, panel.localPosition.y);
        Do("mouse 960 20", "wait 1");
        Assert.Equal(-480, panel.localPosition.y);

        Do("click Continue Button", "wait 0.1", "click Continue Button", "wait 2");
        Assert.Equal(-600, panel.localPosition.y);
        NoErrors();
    }
}
