// The example host's input: finds objects by path and passes the player's clicks, hovers, drags,
// typing and keys on through the components' own handler interfaces, and prints what is visible.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Keeps one piece of state, hovered, across calls. Execute turns a typed line into lists of
    /// actions, one list per frame, and Frames runs each list inside one Player.Step; only then do
    /// the actions find their targets through Find.
    /// </summary>
    public static class Host
    {
        /// <summary>
        /// Printed as is by the help command; the first word of each entry must match a case label
        /// in Execute.
        /// </summary>
        public const string Help =
@"click PATH            a pointer click on the object (every click handler of it)
doubleclick PATH      two clicks in one frame
hover PATH            pointer enter on the object, and exit from the last one
type PATH TEXT        types TEXT into the input field, a character a frame (\n is a new line)
key KEY[+KEY]         presses the keys for one frame (Escape, LeftControl, B, ...)
mouse X Y             moves the mouse to screen position X Y
drag PATH DX DY       a drag on the object by DX DY
wait SECONDS          lets that much engine time pass
screen                prints what is visible
help                  this list
quit                  ends the host
PATH is an object's unique name, or names from there down joined by '/', with [i] where copies
share a name. Actions on one line, separated by ' ; ', land in the same frame.";

        /// <summary>
        /// The object that last got pointer enter; Hover sends it pointer exit before replacing it,
        /// and nothing clears it, so it carries over from line to line.
        /// </summary>
        static GameObject hovered;

        /// <summary>The object at PATH: its first name is unique (or indexed), the rest go down.</summary>
        public static GameObject Find(string path)
        {
            // The first segment is searched under every root, and each later segment only among
            // the direct children of the previous match.
            var parts = path.Split('/');
            var (first, firstIndex) = Segment(parts[0]);
            var matches = Player.Roots.SelectMany(r => r.GetComponentsInChildren<Transform>()).Where(t => t.name == first).ToList();
            // Without an index, several matches are narrowed to those active in the hierarchy: two
            // objects named Tab, one of them inactive, leave one.
            if (matches.Count > 1 && firstIndex < 0) matches = matches.Where(t => t.gameObject.activeInHierarchy).ToList();
            // An index applies to the unfiltered list; an index past its end throws
            // ArgumentOutOfRangeException, which derives from ArgumentException and so is handled
            // like these errors.
            if (matches.Count == 0 || (matches.Count > 1 && firstIndex < 0)) throw new ArgumentException($"'{parts[0]}' names {matches.Count} objects");
            var current = matches[Math.Max(firstIndex, 0)];
            foreach (var part in parts.Skip(1))
            {
                var (name, index) = Segment(part);
                // Only direct children are searched, with no active filter, so duplicate child
                // names always need [i].
                var children = current.Cast<Transform>().Where(t => t.name == name).ToList();
                if (children.Count == 0 || (children.Count > 1 && index < 0)) throw new ArgumentException($"'{part}' names {children.Count} objects under {current.name}");
                current = children[Math.Max(index, 0)];
            }
            return current.gameObject;
        }

        /// <summary>
        /// Splits a trailing index off a segment: "Item[2]" gives ("Item", 2) and "Item" gives
        /// ("Item", -1); a non-numeric index makes int.Parse throw FormatException.
        /// </summary>
        static (string, int) Segment(string part)
        {
            if (!part.EndsWith("]") || !part.Contains('[')) return (part, -1);
            // LastIndexOf keeps earlier brackets in the name: "a[b][1]" gives ("a[b]", 1). The
            // length leaves out both brackets: "Item[12]" has length 8 and open 4, so Substring(5,
            // 2) is "12".
            int open = part.LastIndexOf('[');
            return (part.Substring(0, open), int.Parse(part.Substring(open + 1, part.Length - open - 2)));
        }

        /// <summary>
        /// Click, Hover, Drag and TypeChar return silently while this is false; Keys and mouse
        /// moves don't check it.
        /// </summary>
        static bool InputAllowed => EventSystem.current != null && EventSystem.current.isActiveAndEnabled;

        /// <summary>
        /// Only handlers on the target itself are called, not those on its parents or children; an
        /// exception from one goes to Player.Report and the rest still run.
        /// </summary>
        static void Send<T>(GameObject target, Action<T> action)
        {
            foreach (var handler in target.GetComponents<T>())
            {
                try { action(handler); }
                catch (Exception e) { Player.Report(e); }
            }
        }

        /// <summary>
        /// Sends pointer down and then click, with no pointer up, at the target's transform
        /// position; a target that is found but inactive in the hierarchy gets nothing.
        /// </summary>
        public static void Click(string path, int clickCount = 1)
        {
            if (!InputAllowed) return;
            var target = Find(path);
            if (!target.activeInHierarchy) return;
            var data = new PointerEventData { position = target.transform.position, clickCount = clickCount };
            Send<IPointerDownHandler>(target, h => h.OnPointerDown(data));
            Send<IPointerClickHandler>(target, h => h.OnPointerClick(data));
        }

        /// <summary>
        /// Both clicks run in one call and so land in the same frame; the second carries clickCount
        /// 2.
        /// </summary>
        public static void DoubleClick(string path)
        {
            Click(path, 1);
            Click(path, 2);
        }

        /// <summary>
        /// Unlike Click, this has no active check. If Find throws, hovered stays as it was and no
        /// exit is sent; hovering one path twice sends exit and then enter to the same object.
        /// </summary>
        public static void Hover(string path)
        {
            if (!InputAllowed) return;
            var target = Find(path);
            var data = new PointerEventData { position = target.transform.position };
            if (hovered != null) Send<IPointerExitHandler>(hovered, h => h.OnPointerExit(data));
            hovered = target;
            Send<IPointerEnterHandler>(target, h => h.OnPointerEnter(data));
        }

        public static void Drag(string path, float dx, float dy)
        {
            if (!InputAllowed) return;
            var target = Find(path);
            // Casting to Vector2 drops z. A target at (100, 50) with DX 30 and DY -10 gives an end
            // position of (130, 40) and a delta of (30, -10).
            var start = (Vector2)target.transform.position;
            var end = new PointerEventData { position = start + new Vector2(dx, dy), delta = new Vector2(dx, dy) };
            // Begin gets its own event at the start position, while drag and end share the end
            // event, so all three phases happen in one frame.
            Send<IBeginDragHandler>(target, h => h.OnBeginDrag(new PointerEventData { position = start }));
            Send<IDragHandler>(target, h => h.OnDrag(end));
            Send<IEndDragHandler>(target, h => h.OnEndDrag(end));
        }

        /// <summary>One typed character into the field at PATH.</summary>
        public static void TypeChar(string path, char c)
        {
            if (!InputAllowed) return;
            var target = Find(path);
            if (EventSystem.current.currentSelectedGameObject != target) EventSystem.current.SetSelectedGameObject(target);
            try
            {
                // A TMP_InputField takes the character through Type; any other target is treated
                // as a legacy InputField whose text grows by one character. An exception from
                // either branch is reported and the rest of the frame goes on.
                if (target.GetComponent<TMP_InputField>() is TMP_InputField tmp) tmp.Type(c);
                else target.GetComponent<InputField>().text += c;
            }
            catch (Exception e) { Player.Report(e); }
        }

        public static void Keys(string keys)
        {
            // "LeftControl+B" presses both keys. Names match regardless of case, and an unknown
            // name makes Enum.Parse throw ArgumentException when the action runs, which Frames
            // prints.
            foreach (var key in keys.Split('+')) Input.Press(Enum.Parse<KeyCode>(key, true));
        }

        /// <summary>Runs frames until the actions have all landed, each in the frame it is given for.</summary>
        public static void Frames(List<List<Action>> frames)
        {
            foreach (var actions in frames)
            {
                // Each iteration makes a new Land that captures that iteration's list, so list 0
                // runs in the first Step and list 1 in the next. Land unsubscribes itself first so
                // it runs only once.
                void Land()
                {
                    Player.BeforeUpdate -= Land;
                    foreach (var action in actions)
                    {
                        try { action(); }
                        catch (ArgumentException e) { Console.WriteLine(e.Message); }
                    }
                }
                Player.BeforeUpdate += Land;
                Player.Step();
            }
        }

        /// <summary>Carries out one typed line; false when it asks to quit.</summary>
        public static bool Execute(string line, TextWriter output)
        {
            // Frame 0 exists from the start, so even an empty line runs one frame through Frames.
            var frames = new List<List<Action>> { new List<Action>() };
            // Actions are split only on " ; " with both spaces, so "click A;click B" stays one
            // action.
            foreach (var action in line.Split(" ; ").Select(a => a.Trim()).Where(a => a.Length > 0))
            {
                // Only the first space splits, so the rest keeps its inner spaces and paths
                // containing spaces survive.
                var words = action.Split(' ', 2);
                var rest = words.Length > 1 ? words[1] : "";
                switch (words[0])
                {
                    // These closures capture rest and call Find only when the frame lands, so a
                    // bad path is reported then, not here.
                    case "click": frames[0].Add(() => Click(rest)); break;
                    case "doubleclick": frames[0].Add(() => DoubleClick(rest)); break;
                    case "hover": frames[0].Add(() => Hover(rest)); break;
                    case "key": frames[0].Add(() => Keys(rest)); break;
                    case "mouse":
                        // The numbers are parsed here with the invariant culture, so "1.5" works
                        // whatever the locale; a malformed number throws FormatException out of
                        // Execute before any frame runs.
                        var xy = rest.Split(' ').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                        frames[0].Add(() => Input.mousePosition = new Vector3(xy[0], xy[1]));
                        break;
                    case "drag":
                        // The last two words are DX and DY, and everything before them is the
                        // path. For "Panel/Item 12 -5" the last space is at 13 and the one before
                        // it at 10, so the path is "Panel/Item" and the delta (12, -5).
                        int at = rest.LastIndexOf(' ', rest.LastIndexOf(' ') - 1);
                        var delta = rest.Substring(at + 1).Split(' ').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                        frames[0].Add(() => Drag(rest.Substring(0, at), delta[0], delta[1]));
                        break;
                    case "type":
                        // Unlike the other commands, type resolves its path now, so a type action
                        // with no matching path throws ArgumentException out of Execute.
                        var (path, text) = SplitTypeArguments(rest);
                        // Character i lands in frame i: "type Field abc" puts a, b and c in frames
                        // 0, 1 and 2, and every other action on the line shares frame 0 with a.
                        for (int i = 0; i < text.Length; i++)
                        {
                            if (frames.Count <= i) frames.Add(new List<Action>());
                            // The copy gives each closure its own character; a closure reading
                            // text[i] would see the loop variable's final value.
                            char c = text[i];
                            frames[i].Add(() => TypeChar(path, c));
                        }
                        break;
                    // These four return at once, so actions queued earlier on the line never run
                    // and later ones are never read.
                    case "wait": Player.Run(float.Parse(rest, CultureInfo.InvariantCulture)); return true;
                    case "screen": output.Write(Screen()); return true;
                    case "help": output.WriteLine(Help); return true;
                    case "quit": return false;
                    default: output.WriteLine($"unknown command '{words[0]}'; type help"); return true;
                }
            }
            Frames(frames);
            return true;
        }

        /// <summary>The path is the longest prefix that names an object; the rest is the text.</summary>
        static (string, string) SplitTypeArguments(string rest)
        {
            // Tries the whole string first, then each part that ends before a space, from longest
            // to shortest, and the first one Find accepts wins. For "Dialogue Input hello world"
            // two tries fail, then "Dialogue Input" matches and the text is "hello world".
            for (int i = rest.Length; i > 0; i = rest.LastIndexOf(' ', i - 1))
            {
                try
                {
                    Find(rest.Substring(0, i));
                    // i + 1 skips the separating space; when the whole string is the path, the
                    // text is empty.
                    var text = i < rest.Length ? rest.Substring(i + 1) : "";
                    return (rest.Substring(0, i), text.Replace("\\n", "\n"));
                }
                catch (ArgumentException) { }
                if (i <= 0) break;
            }
            throw new ArgumentException($"no input field in '{rest}'");
        }

        /// <summary>The active objects under enabled canvases whose canvas groups show.</summary>
        public static string Screen()
        {
            var text = new StringBuilder();
            // Only roots that carry a Canvas are printed, each one as an indented tree.
            foreach (var root in Player.Roots.Where(r => r.GetComponent<Canvas>() != null)) Print(root.transform, 0, text);
            return text.ToString();
        }

        /// <summary>
        /// An object and everything under it are skipped when it is inactive itself, has a disabled
        /// Canvas, or has a CanvasGroup with alpha at or below zero. Because activeSelf is checked
        /// at every level, an inactive ancestor hides its whole subtree.
        /// </summary>
        static void Print(Transform t, int depth, StringBuilder text)
        {
            var go = t.gameObject;
            if (!go.activeSelf) return;
            if (go.GetComponent<Canvas>() is Canvas canvas && !canvas.enabled) return;
            if (go.GetComponent<CanvasGroup>() is CanvasGroup group && group.alpha <= 0) return;
            // Two spaces per level of depth: Loading Text, a child of Command Canvas, prints as
            // two spaces, its name and then "Loading..." in quotes.
            var line = new StringBuilder(new string(' ', depth * 2) + go.name);
            if (go.GetComponent<TextMeshProUGUI>() is TextMeshProUGUI tmp && tmp.text.Length > 0) line.Append($" \"{tmp.text}\"");
            if (go.GetComponent<Text>() is Text label && label.text.Length > 0) line.Append($" \"{label.text}\"");
            // An image is shown only when it is enabled and has a sprite, as the sprite's name in
            // brackets.
            if (go.GetComponent<Image>() is Image image && image.enabled && image.sprite != null) line.Append($" [{image.sprite.name}]");
            if (go.GetComponent<RawImage>() is RawImage raw && raw.texture != null) line.Append($" [texture {raw.texture.width}x{raw.texture.height}]");
            if (go.GetComponent<Button>() is Button button) line.Append(button.IsInteractable() ? " (button)" : " (button off)");
            text.AppendLine(line.ToString());
            foreach (Transform child in t) Print(child, depth + 1, text);
        }
    }
}
