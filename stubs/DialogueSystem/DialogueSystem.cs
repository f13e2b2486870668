// Stand-in for the dialogue system (PixelCrushers.DialogueSystem): one conversation at a time from the
// database set on the DialogueSystemController, its current line's fields, sequences that run the
// project's sequencer command named in them, the subtitle panel with its typewriter, the continue
// button's fast forward, and the events that tell that a line has ended.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace PixelCrushers.DialogueSystem
{
    [Serializable]
    public class Field
    {
        public string title;
        public string value;

        public Field(string title, string value) { this.title = title; this.value = value; }

        public static bool LookupBool(List<Field> fields, string title)
            => bool.TryParse(fields.FirstOrDefault(f => f.title == title)?.value, out var result) && result;

        public static float LookupFloat(List<Field> fields, string title)
            => float.TryParse(fields.FirstOrDefault(f => f.title == title)?.value, NumberStyles.Float, CultureInfo.InvariantCulture, out var result) ? result : 0;
    }

    [Serializable]
    public class DialogueEntry
    {
        public List<Field> fields = new List<Field>();
    }

    [Serializable]
    public class Conversation
    {
        public string title;
        public List<DialogueEntry> dialogueEntries = new List<DialogueEntry>();
    }

    public class DialogueDatabase : UnityEngine.Object
    {
        public List<Conversation> conversations = new List<Conversation>();
    }

    public class Subtitle
    {
        public DialogueEntry dialogueEntry;
    }

    public class ConversationState
    {
        public Subtitle subtitle;
    }

    /// <summary>Holds the database and the dialogue UI, which shows while a conversation runs.</summary>
    public class DialogueSystemController : MonoBehaviour
    {
        public DialogueDatabase initialDatabase;
        public GameObject dialogueUI;
    }

    public static class DialogueManager
    {
        public static DialogueSystemController instance => UnityEngine.Object.FindObjectOfType<DialogueSystemController>();
        public static ConversationState currentConversationState { get; private set; }
        public static bool IsConversationActive => currentConversationState != null;

        static DialogueManager() => StandIn.Player.AfterReset += () => currentConversationState = null;

        public static void StartConversation(string title)
        {
            var controller = instance;
            // A title missing from the database throws here, while the real DialogueManager logs a
            // warning and starts no conversation.
            var conversation = controller.initialDatabase.conversations.First(c => c.title == title);
            controller.dialogueUI.SetActive(true);
            currentConversationState = new ConversationState { subtitle = new Subtitle { dialogueEntry = conversation.dialogueEntries[0] } };
        }

        public static void StopConversation()
        {
            if (currentConversationState == null) return;
            currentConversationState = null;
            instance.dialogueUI.SetActive(false);
        }

        /// <summary>Ends the current line: every DialogueSystemEvents hears onConversationLineEnd.</summary>
        internal static void ContinueLine()
        {
            // The stub only raises this event on each DialogueSystemEvents found; the real system
            // also moves the conversation on to the next entry, or ends it, so here the same
            // subtitle stays current.
            foreach (var events in UnityEngine.Object.FindObjectsOfType<DialogueSystemEvents>())
                events.conversationEvents.onConversationLineEnd.Invoke(currentConversationState?.subtitle);
        }

        /// <summary>Runs "Name(a,b)" through the class SequencerCommandName, on an object of its own.</summary>
        public static void PlaySequence(string sequence)
        {
            // Only one command, Name(a,b), is read; the real sequencer also takes
            // semicolon-separated lists, @ timings and built-in commands. A string without '('
            // throws here.
            int open = sequence.IndexOf('(');
            var name = sequence.Substring(0, open).Trim();
            var parameters = sequence.Substring(open + 1, sequence.LastIndexOf(')') - open - 1).Split(',').Select(p => p.Trim()).ToArray();
            var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType("SequencerCommand" + name)).First(t => t != null);
            var command = (SequencerCommand)new GameObject("Sequencer " + name).AddComponent(type);
            command.parameters = parameters;
        }
    }

    public abstract class SequencerCommand : MonoBehaviour
    {
        internal string[] parameters = new string[0];
        protected string GetParameter(int i) => i < parameters.Length ? parameters[i] : null;
        protected float GetParameterAsFloat(int i)
            => float.TryParse(GetParameter(i), NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : 0;
        protected void Stop() => Destroy(gameObject);
    }

    public class DialogueSystemEvents : MonoBehaviour
    {
        [Serializable] public class SubtitleEvent : UnityEvent<Subtitle> { }

        [Serializable]
        public class ConversationEvents
        {
            public SubtitleEvent onConversationLineEnd = new SubtitleEvent();
        }

        public ConversationEvents conversationEvents = new ConversationEvents();
    }

    /// <summary>Types its text out at charactersPerSecond of engine time.</summary>
    public abstract class AbstractTypewriterEffect : MonoBehaviour
    {
        public float charactersPerSecond = 50;
        private string fullText;
        private Coroutine typing;
        public bool isPlaying { get; private set; }

        public void StartTyping(string text)
        {
            Stop();
            fullText = text;
            isPlaying = true;
            typing = StartCoroutine(Type());
        }

        IEnumerator Type()
        {
            // Rich text tags are typed out character by character here; the real TextMesh Pro
            // effect reveals visible characters only and also honours its pause codes.
            var label = GetComponent<TextMeshProUGUI>();
            float shown = 0;
            while (shown < fullText.Length)
            {
                label.text = fullText.Substring(0, (int)shown);
                yield return null;
                shown += charactersPerSecond * Time.deltaTime;
            }
            Stop();
        }

        public void Stop()
        {
            if (!isPlaying) return;
            StopCoroutine(typing);
            GetComponent<TextMeshProUGUI>().text = fullText;
            isPlaying = false;
        }
    }

    public class TextMeshProTypewriterEffect : AbstractTypewriterEffect { }

    public class StandardUISubtitlePanel : MonoBehaviour
    {
        public Image portraitImage;
        public TextMeshProUGUI portraitName;
        public TextMeshProUGUI subtitleText;
    }

    /// <summary>A running typewriter is finished first; otherwise the line ends.</summary>
    public class StandardUIContinueButtonFastForward : MonoBehaviour
    {
        public AbstractTypewriterEffect typewriterEffect;

        public virtual void OnFastForward()
        {
            if (typewriterEffect != null && typewriterEffect.isPlaying) typewriterEffect.Stop();
            else DialogueManager.ContinueLine();
        }
    }
}
