// Test helper: a fresh editor scene, built and loaded as the example host does, in a working folder
// that holds the README's asset layout, and the host's input through Example.Host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using StandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Shared state for every test class. The static constructor runs once per process, before the
/// first use of any member, and writes the asset folders that all facts read. Start then resets the
/// per-test parts (Log, DialogAnswers, engine state) before each scene is built.
/// </summary>
public static class Editor
{
    /// <summary>
    /// The process id in the name keeps separate test processes apart. The constructor makes this
    /// folder the working directory, so relative paths used by tests and by the host land here.
    /// </summary>
    public static readonly string Folder = Path.Combine(Path.GetTempPath(), "editor-tests-" + Environment.ProcessId);
    /// <summary>
    /// Each file browser prompt takes the next answer. When the queue is empty the prompt gets
    /// null, which the cancel tests rely on.
    /// </summary>
    public static readonly Queue<string> DialogAnswers = new Queue<string>();
    public static readonly List<string> Log = new List<string>();

    /// <summary>
    /// Builds the layout once: one Demo title with a banner, two characters of two portraits each,
    /// two backgrounds and two global sound effects.
    /// </summary>
    static Editor()
    {
        // The data folder beside the test binaries supplies chime.ogg, the only asset that is not
        // generated here.
        var data = Path.Combine(AppContext.BaseDirectory, "data");
        Directory.CreateDirectory(Folder);
        // Set before any relative write, so the "Assets/..." paths below resolve inside Folder.
        Directory.SetCurrentDirectory(Folder);
        var title = "Assets/Titles/Demo/";
        WritePng(title + "banner.png", 8, 2);
        foreach (var name in new[] { "Alice", "Bob" })
        {
            // Portrait names are the lowercased character name plus a number: "Alice" gives
            // alice1.png and alice2.png. Tests click these names as items.
            WritePng($"{title}Characters/{name}/{name.ToLower()}1.png", 4, 3);
            WritePng($"{title}Characters/{name}/{name.ToLower()}2.png", 4, 3);
        }
        // Backgrounds are 16 by 9; HelperTests checks room.png's texture for exactly that size.
        WritePng(title + "Backgrounds/room.png", 16, 9);
        WritePng(title + "Backgrounds/street.png", 16, 9);
        // 8000 Hz for 0.25 s gives a clip length of 0.25, which HelperTests asserts.
        WriteWav("Assets/SE/beep.wav", 8000, 0.25f);
        File.Copy(Path.Combine(data, "chime.ogg"), "Assets/SE/chime.ogg", true);
        // The dialog title is ignored; only the queued answers decide the result.
        SFB.StandaloneFileBrowser.Prompt = title => DialogAnswers.Count > 0 ? DialogAnswers.Dequeue() : null;
        UnityEngine.Debug.Logged += message => Log.Add(message);
    }

    /// <summary>
    /// Writes an all-zero RGBA buffer of width*height*4 bytes, which is a fully transparent image
    /// of the given size.
    /// </summary>
    public static void WritePng(string path, int width, int height)
    {
        // GetFullPath makes a bare file name still yield a directory. GetDirectoryName of a
        // relative name alone gives an empty string, which CreateDirectory rejects.
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
        using var stream = File.Create(path);
        new StbImageWriteSharp.ImageWriter().WritePng(new byte[width * height * 4], width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
    }

    /// <summary>
    /// Writes a 44-byte-header WAV of 16-bit mono PCM silence.
    /// </summary>
    public static void WriteWav(string path, int rate, float seconds)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
        // Two bytes per sample. For example, 8000 Hz × 0.25 s = 2000 samples, which is 4000 bytes.
        int bytes = (int)(rate * seconds) * 2;
        using var writer = new BinaryWriter(File.Create(path));
        // The RIFF size is the file length minus 8: 36 header bytes after it plus the data.
        writer.Write("RIFF".ToCharArray()); writer.Write(36 + bytes); writer.Write("WAVEfmt ".ToCharArray());
        // fmt chunk of 16 bytes: PCM format 1, one channel, the sample rate, and a byte rate of
        // rate*2 for mono 16-bit.
        writer.Write(16); writer.Write((short)1); writer.Write((short)1); writer.Write(rate); writer.Write(rate * 2);
        // Block align 2 and 16 bits per sample, then the data chunk header with its byte count.
        writer.Write((short)2); writer.Write((short)16); writer.Write("data".ToCharArray()); writer.Write(bytes);
        writer.Write(new byte[bytes]);
    }

    /// <summary>A new scene on a screen of the given height, loaded and one frame on.</summary>
    public static void Start(int screenHeight = 1080)
    {
        // Everything a previous test touched is cleared before the build, so logs, errors and
        // queued answers never carry over.
        Player.Reset();
        Log.Clear();
        DialogAnswers.Clear();
        // The width is kept at 16:9 with integer math: 1080 gives 1920, and 900 gives 1600.
        UnityEngine.Screen.currentResolution = new Resolution { width = screenHeight * 16 / 9, height = screenHeight };
        SceneBuilder.Build();
        Player.Load();
        // One step after Load lets the loaded scene run its first frame before the test acts.
        Player.Step();
    }

    /// <summary>Typed lines, as the host takes them.</summary>
    public static void Do(params string[] lines)
    {
        // Each line goes to the host as one command and its output is discarded. Tests also pass
        // lines that join actions with " ; ".
        foreach (var line in lines) Host.Execute(line, TextWriter.Null);
    }

    /// <summary>
    /// The host's text listing of what is on screen; Visible searches it line by line.
    /// </summary>
    public static string Screen() => Host.Screen();

    /// <summary>
    /// Hierarchy paths. Clones share a name, so Entry selects one by index.
    /// </summary>
    public const string Entries = "Entries/Command Entry(Clone)";
    public const string TitleItem = "Title Select Page/Page Group/Folder Page(Clone)/Content/Demo";
    public const string CharacterItems = "Asset Select Page/Page Group/Folder Page(Clone)/Content/";

    /// <summary>
    /// For example, Entry(2) gives "Entries/Command Entry(Clone)[2]".
    /// </summary>
    public static string Entry(int index) => $"{Entries}[{index}]";

    /// <summary>
    /// For example, Item("SECommandPage", "beep") gives the beep item inside that page's asset page
    /// content.
    /// </summary>
    public static string Item(string page, string name) => $"{page}/Tab Page/Page Group/Asset Page(Clone)/Content/{name}";

    /// <summary>New project, the Demo backgrounds imported and "room" applied to the default entry.</summary>
    public static void NewProjectWithBackground()
    {
        // The Demo title is double-clicked to import its backgrounds. The half-second waits let
        // page transitions finish before the next click.
        Do("click New Button", "wait 0.5", "click BackgroundCommandPage/Browse Button", "doubleclick " + TitleItem, "wait 0.5",
           "click " + Item("BackgroundCommandPage", "room"), "click BackgroundCommandPage/Apply Button", "wait 0.5");
    }

    /// <summary>Inserts a blank entry after the entry at index and clicks a button of the option panel.</summary>
    public static void Insert(int after, string button)
    {
        // Hovering the entry reveals its Add Panel, which must happen before Add Button can be
        // clicked.
        Do($"hover {Entry(after)}/Add Panel", "click Add Button", "wait 0.1", "click " + button, "wait 0.1");
    }

    public static void ImportCharacter(string name)
    {
        // Double-clicking the title and then the character folder, e.g. "Alice", imports that
        // character's portraits.
        Do("click DialogueCommandPage/Browse Button", "doubleclick " + TitleItem, "wait 0.1", "doubleclick " + CharacterItems + name, "wait 0.5");
    }

    /// <summary>A dialogue line after the entry at index, with Alice's portrait imported.</summary>
    public static void AddLine(int after, string line, string portrait = "alice2", string extra = "wait 0")
    {
        Insert(after, "Dialogue Button");
        // Alice is imported only while the dialogue page has no imported paths, so a second
        // AddLine reuses the first import.
        if (((ICommandPageSaver)CommandPage.GetPageOfType("DialogueCommandPage")).ImportedPaths.Count == 0) ImportCharacter("Alice");
        // The extra step defaults to a zero wait; callers pass actions such as "click Flip Button"
        // to run before Apply.
        Do("click " + Item("DialogueCommandPage", portrait), "type Dialogue Input " + line, extra, "click DialogueCommandPage/Apply Button", "wait 0.5");
    }

    public static string EntryText(int index) => Get<TMPro.TextMeshProUGUI>(Entry(index) + "/Entry Text").text;

    public static T Get<T>(string path) => Host.Find(path).GetComponent<T>();

    /// <summary>
    /// A trimmed line matches when it equals the name, or when the name is followed by a space and
    /// a quote, bracket or parenthesis. So "Capture Panel [..." matches "Capture Panel", but
    /// "Capture Panel Button" does not.
    /// </summary>
    public static bool Visible(string name) => Screen().Split('\n').Select(l => l.Trim()).Any(l => l == name || new[] { " \"", " [", " (" }.Any(detail => l.StartsWith(name + detail)));

    /// <summary>Fails on any exception that the engine caught and logged.</summary>
    public static void NoErrors() => Assert.Empty(Player.Errors);
}
