/*
 * Builds, orders and runs the list of command entries shown in the editor, as a scene singleton.
 * Once set up, the list ends with a blank end entry that running and saving skip. Inserting,
 * deleting and selecting change CurrentEntry, the shared state that the option panel and the pages
 * read. Run and RunPreview start a dialogue conversation and execute each command in turn. For
 * each one they wait until it reports finished and then reset it, and they raise the static
 * started and finished events around the run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PixelCrushers.DialogueSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CommandEntryManager : MonoBehaviour
{
    public static event Action commandsRunStarted;
    public static event Action commandsRunFinished;

    [SerializeField] private CommandEntryBehaviour commandEntryTemplate;
    [SerializeField] private DialogueSystemEvents dialogueSystemEvents;
    [SerializeField] private Transform entriesRoot;
    [SerializeField] private ScrollRect entryScrollRect;
    [SerializeField] private Image tutorialImage;
    [field: SerializeField] public SelectionBorderController SelectionBorder { get; private set; }

    /// <summary>
    /// Order matches the entries' sibling order under entriesRoot; InsertNewEntrySequence keeps the
    /// two in step.
    /// </summary>
    private List<CommandEntryBehaviour> commandEntries = new List<CommandEntryBehaviour>();

    /// <summary>
    /// Where the new command will be inserted to
    /// </summary>
    private int InsertIndex { get; set; } = 0;

    public CommandRunMode Mode { get; private set; }
    public IList<CommandEntryBehaviour> CommandEntries => commandEntries.AsReadOnly();
    public int CurrentEntryIndex => commandEntries.IndexOf(CurrentEntry);
    public CommandPage CurrentCommandPage { get; set; }
    public CommandEntryBehaviour CurrentEntry { get; private set; }
    public static CommandEntryManager Instance { get; private set; }
    public DialogueSystemEvents DialogueSystemEvents => dialogueSystemEvents;

    /// <summary>
    /// The second-to-last item, which is the last entry before the blank end entry. It needs at
    /// least two entries; with the list [default, end] it returns the default entry.
    /// </summary>
    public CommandEntryBehaviour LastEntry => commandEntries[commandEntries.Count - 2];
    [TooltipAttribute("Fade out duration for command-end.")][SerializeField] private float fadeOutDuration = 1;

    [field: SerializeField] public GameObject AddButton { get; private set; }

    public Image TutorialImage { get => tutorialImage; }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        // The template only serves as a source for Instantiate, so it is hidden and moved under
        // this object. Copies of it start out inactive, which is why each one is activated after
        // cloning.
        commandEntryTemplate.gameObject.SetActive(false);
        commandEntryTemplate.transform.SetParent(transform);
    }
    public void AddDefaultEntryAndOpenPage()
    {
        // The default entry is added first so it sits at index 0, where the page to open is read
        // from.
        AddDefaultEntry();

        AddEndEntry();

        var page = commandEntries[0].CommandPage;

        UIManager.Instance.OpenPage(page);
    }

    private void AddDefaultEntry()
    {
        var entry = AddCommandEntry();

        SetCurrentEntry(entry);

        // default entry can't be deleted
        entry.IsDeleteable = false;

        entry.CommandPage = FindObjectOfType<BackgroundCommandPage>();

        Utility.Instance.DoActionAfterTime(() => { entry.AddPanel.SetAddButtonToCurrentEntry(); });
    }

    public void AddEndEntry()
    {
        // end entry
        var endEntry = AddCommandEntry();
        // The end entry stays in the list and the hierarchy but shows no button, icon, tab or add
        // panel.
        endEntry.name = "Empty End Entry";
        endEntry.AddPanel.gameObject.SetActive(false);
        endEntry.EntryButton.gameObject.SetActive(false);
        endEntry.IconBackground.enabled = false;
        endEntry.IconImage.enabled = false;
        endEntry.IconOverlay.enabled = false;
        endEntry.SideTabImage.enabled = false;
    }

    public CommandEntryBehaviour AddCommandEntry()
    {
        var entry = Instantiate(commandEntryTemplate, entriesRoot);
        entry.gameObject.SetActive(true);

        commandEntries.Add(entry);


        UpdateTutorialImageDisplay();

        return entry;
    }

    /// <summary>
    /// Insert a new entry, call on each Add Panel
    /// </summary>
    public void InsertNewEntry() => StartCoroutine(InsertNewEntrySequence());
    /// <summary>
    /// Places the new entry at InsertIndex in both the hierarchy and the list; with InsertIndex 2
    /// it becomes item 2 and the old item 2 moves to 3. It then waits a frame before selecting and
    /// measuring the entry, and waits again before opening its option panel.
    /// </summary>
    IEnumerator InsertNewEntrySequence()
    {
        var wait = new WaitForEndOfFrame();

        var entry = Instantiate(commandEntryTemplate, entriesRoot);
        entry.gameObject.SetActive(true);
        entry.transform.SetSiblingIndex(InsertIndex);

        commandEntries.Insert(InsertIndex, entry);

        yield return wait;

        SelectEntry(entry);

        // if new entry is outside of viewport, scroll down a little bit
        var viewportRT = entryScrollRect.GetComponent<RectTransform>();

        var newEntryRT = entry.GetComponent<RectTransform>();
        // Takes the bottom-left corner of the new row in world space and expresses it in viewport
        // space, so it can be tested against the viewport rect.
        var worldMinPos = newEntryRT.TransformPoint(newEntryRT.rect.min);
        var localMinPosInVp = viewportRT.InverseTransformPoint(worldMinPos);

        if (!viewportRT.rect.Contains(localMinPosInVp))
        {
            var cpos = entryScrollRect.content.localPosition;

            // Moves the content up by a single scrollSensitivity step, not until the row is fully
            // visible.
            cpos.y += entryScrollRect.scrollSensitivity;

            entryScrollRect.content.localPosition = cpos;
        }
        yield return wait;
        entry.OpenEntryOption();

        UpdateTutorialImageDisplay();


        LastEntry.AddPanel.SetAddButtonToCurrentEntry();
    }

    public void DeleteAllEntries()
    {
        // delete all command entries
        for (int i = commandEntries.Count - 1; i >= 0; i--)
        {
            var entry = commandEntries[i];

            // Walking backwards means RemoveAt never shifts an index still to be visited. The end
            // entry is removed as well, so callers must add a new one.
            commandEntries.RemoveAt(i);

            Destroy(entry.gameObject);
        }

        UpdateTutorialImageDisplay();

        InsertIndex = 0;
    }

    public void DeleteEntry(CommandEntryBehaviour entry)
    {
        StartCoroutine(DeleteEntrySequence());


        IEnumerator DeleteEntrySequence()
        {
            commandEntries.Remove(entry);

            Destroy(entry.gameObject);

            // Removal from the list happens at once, but Destroy finishes only at the end of the
            // frame. That is why the code waits before picking the new last entries.
            var waitForEndOfFrame = new WaitForEndOfFrame();

            yield return waitForEndOfFrame;

            // set empty end entry to the current entry
            SetCurrentEntry(commandEntries[commandEntries.Count - 1]);
            LastEntry.AddPanel.SetAddButtonToCurrentEntry();
            SelectionBorder.SetAt(LastEntry.EntryButton.transform);

            UpdateTutorialImageDisplay();


        }
    }


    /// <summary>
    /// Shows the tutorial only while the list holds no more than the default and end entries; with
    /// 3 entries, 3 &lt;= 2 is false and it hides.
    /// </summary>
    private void UpdateTutorialImageDisplay()
    {
        // if there are only 2 entries
        TutorialImage.enabled = commandEntries.Count <= 2;
    }

    public void DeleteCurrentEntry()
    {
        DeleteEntry(CurrentEntry);
    }

    public void EditCurrentEntry()
    {
        UIManager.Instance.OpenPage(CurrentEntry.CommandPage);
    }

    public void Run()
    {
        Mode = CommandRunMode.Play;

        commandsRunStarted?.Invoke();

        StartCoroutine(RunSequence());
    }

    IEnumerator RunSequence()
    {
        DialogueManager.StartConversation("The Conversation");

        // wait until dialogue system is ready
        yield return new WaitUntil(() => DialogueManager.IsConversationActive);

        // execute commands, except the last one, which should be an empty "end entry"
        for (int i = 0; i < commandEntries.Count - 1; i++)
        {
            // GetKeyDown is true only in the frame the key went down. This check runs once per
            // command, after the previous wait ends, so only a press in that frame stops the run.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                print("escape pressed, stop command run.");
                break;
            }
            var entry = commandEntries[i];
            CurrentEntry = entry;

            var command = entry.Command;

            // An entry left without a command has nothing to run.
            if (command == null) continue;

            command.Execute();

            yield return new WaitUntil(() => command.IsFinished);

            // Resetting after each run lets the same command object run again in a later run or
            // preview.
            command.Reset();
        }

        // With fadeOutDuration 1 this plays AUFade(out,1), and the wait below lasts that same 1
        // second before the conversation stops.
        DialogueManager.PlaySequence($"AUFade(out,{fadeOutDuration})");


        yield return new WaitForSeconds(fadeOutDuration);

        DialogueManager.StopConversation();

        commandsRunFinished?.Invoke();
    }

    /// <summary>
    /// Runs a given list of commands instead of the entries, with no Escape check, no fade out and
    /// no change to CurrentEntry.
    /// </summary>
    public void RunPreview(List<CommandBase> commands)
    {
        Mode = CommandRunMode.Preview;

        commandsRunStarted?.Invoke();

        StartCoroutine(RunSequence());


        IEnumerator RunSequence()
        {
            DialogueManager.StartConversation("The Conversation");

            // wait until dialogue system is ready
            yield return new WaitUntil(() => DialogueManager.IsConversationActive);

            foreach (var command in commands)
            {
                // The dialogue preview passes a null background command when no earlier one exists.
                if (command == null) continue;

                command.Execute();

                yield return new WaitUntil(() => command.IsFinished);

                command.Reset();
            }
            DialogueManager.StopConversation();
            commandsRunFinished?.Invoke();
        }
    }

    public void SetCurrentEntry(CommandEntryBehaviour entry)
    {
        CurrentEntry = entry;
    }

    public void OpenEntryOption(CommandEntryBehaviour entry)
    {
        CurrentEntry = entry;
        // CurrentEntry must be set before this call, because OpenCommandOptionGroup reads it to
        // choose between the edit and command groups.
        CommandOptionPanelController.Instance.OpenCommandOptionGroup();
    }

    public void SelectEntry(CommandEntryBehaviour entry)
    {
        // if invoke the function on the current entry
        if (CurrentEntry == entry) return;

        if (CurrentEntry != null)
            CurrentEntry.SideTabTweener.TweenBack();

        entry.SideTabTweener.Tween();
        CurrentEntry = entry;
        SelectionBorder.SetAt(CurrentEntry.EntryButton.transform);
    }

    public void ApplyChangesToEntry()
    {
        CurrentCommandPage.ApplyEntryChanges();
    }

    /// <summary>
    /// Scans backwards from startingIndex down to 0 inclusive and returns the first command whose
    /// exact type is TCommand; subclasses do not match. It returns null when none is found. For
    /// example, startingIndex 3 checks items 3, 2, 1 and 0.
    /// </summary>
    public TCommand GetLastCommandOfType<TCommand>(int startingIndex) where TCommand : CommandBase
    {
        for (int i = startingIndex; i >= 0; i--)
        {
            var command = commandEntries[i].Command;

            if (command.GetType() == typeof(TCommand))
            {
                return command as TCommand;
            }
        }

        return default;
    }

    public void SetInsertIndex(CommandEntryBehaviour entry)
    {
        // The new entry goes right after the given one, so an entry at index 2 sets 3. An entry
        // not in the list gives IndexOf -1, which sets 0.
        InsertIndex = CommandEntries.IndexOf(entry) + 1;
    }

    public void TEST_PrintInsertIndex()
    {
        Debug.Log(InsertIndex);
    }


    public enum CommandRunMode
    {
        Play,
        Preview
    }
}
