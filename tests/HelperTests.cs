/*
 * Checks helper classes directly rather than through clicks. FileUtility is tested on plain files
 * in a scratch folder. AssetUtility loads the sprites and clips that Editor writes, and Utility's
 * delayed actions are checked against engine time. The asset and timing facts start a scene first,
 * then advance frames with Player.Step or Player.Run so that asynchronous loads and timers fire
 * their callbacks.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class HelperTests
{
    [Fact]
    public void FileUtilityFiltersByExtensionCaseInsensitivelyAndFindsTheNextFreeName()
    {
        var folder = Path.Combine(Editor.Folder, "files");
        Directory.CreateDirectory(folder);
        // x.png through "x (3).png" take the numbers 1 to 3, so the next free name is "x (4).png".
        // "notes" has no extension and gets "notes (1)".
        foreach (var name in new[] { "a.PNG", "b.jpg", "c.txt", "x.png", "x (1).png", "x (2).png", "x (3).png", "notes" })
        {
            File.WriteAllText(Path.Combine(folder, name), "");
        }

        var images = FileUtility.GetFilesWithExtension(folder, ".png", ".jpg").Select(Path.GetFileName).OrderBy(n => n);
        // a.PNG is included, so extensions match regardless of case; c.txt and notes are left out.
        Assert.Equal(new[] { "a.PNG", "b.jpg", "x (1).png", "x (2).png", "x (3).png", "x.png" }, images);
        // With no extensions given, all eight files are returned.
        Assert.Equal(8, FileUtility.GetFilesWithExtension(folder).Count);

        Assert.Equal(Path.Combine(folder, "free.png"), FileUtility.NextAvailableFilename(Path.Combine(folder, "free.png")));
        Assert.Equal(Path.Combine(folder, "x (4).png"), FileUtility.NextAvailableFilename(Path.Combine(folder, "x.png")));
        Assert.Equal(Path.Combine(folder, "notes (1)"), FileUtility.NextAvailableFilename(Path.Combine(folder, "notes")));
    }

    [Fact]
    public void AssetUtilityLoadsSpritesSortedAndClipsWithTheirLengths()
    {
        Editor.Start();
        var sprite = AssetUtility.LoadSprite(Path.Combine(Editor.Folder, "Assets/Titles/Demo/Backgrounds/room.png"));
        Assert.Equal(("room", 16, 9), (sprite.name, sprite.texture.width, sprite.texture.height));

        List<(Sprite, string)> sprites = null;
        // The callback gets (sprite, path) pairs; the asserts below expect them in name order.
        AssetUtility.LoadSpritesFromPath(AssetPathInfo.TitleAssetPath + "/Demo/Characters/Bob", list => sprites = list);
        var clips = new Dictionary<string, float>();
        bool finished = false;
        AssetUtility.LoadAudioClipsFromPath(AssetPathInfo.GlobalSEFolderPath, (clip, path) => clips[clip.name] = clip.length, () => finished = true);
        // A tenth of a second lets the loads complete and both callbacks run.
        Player.Run(0.1f);

        Assert.Equal(new[] { "bob1", "bob2" }, sprites.Select(s => s.Item1.name));
        Assert.EndsWith("bob1.png", sprites[0].Item2);
        Assert.True(finished);
        // Compared to three decimals: 2000 samples at 8000 Hz.
        Assert.Equal(0.25f, clips["beep"], 3);
        Assert.Equal(0.5f, clips["chime"], 2);

        // A file that does not decode is left out, and the folder still finishes.
        var folder = Path.Combine(Editor.Folder, "Broken SE");
        Editor.WriteWav(Path.Combine(folder, "beep.wav"), 8000, 0.25f);
        // Text in a .ogg file, so decoding must fail.
        File.WriteAllText(Path.Combine(folder, "bad.ogg"), "not a sound");
        clips.Clear();
        finished = false;
        AssetUtility.LoadAudioClipsFromPath(folder, (clip, path) => clips[clip.name] = clip.length, () => finished = true);
        Player.Run(0.1f);
        Assert.True(finished);
        Assert.Equal(new[] { "beep" }, clips.Keys);
        // The failed decode must not show up as a caught engine exception.
        Editor.NoErrors();
    }

    [Fact]
    public void UtilityTimedActionsRunAfterEngineTimeOrAtTheFramesEnd()
    {
        Editor.Start();
        var order = new List<string>();
        Utility.Instance.DoActionAfterTime(() => order.Add("after half a second"), 0.5f);
        // With no time given, the action waits only until the end of the current frame.
        Utility.Instance.DoActionAfterTime(() => order.Add("end of frame"));
        Utility.Instance.DoActionsAfterTime(0.25f, () => order.Add("first"), () => order.Add("second"));

        // One frame runs only the end-of-frame action; the 0.25 s and 0.5 s ones are still
        // pending.
        Player.Step();
        Assert.Equal(new[] { "end of frame" }, order);
        // 0.3 s passes the 0.25 s mark, and the grouped actions run in the order given.
        Player.Run(0.3f);
        Assert.Equal(new[] { "end of frame", "first", "second" }, order);
        // 0.3 + 0.25 = 0.55 s, which passes the 0.5 s mark.
        Player.Run(0.25f);
        Assert.Equal("after half a second", order.Last());
    }
}
