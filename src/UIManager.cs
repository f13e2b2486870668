/*
 * Scene-wide controller for the command editing screen. It hides the command canvas while
 * CommandEntryManager runs commands. When the run finishes, it shows the canvas again and restores
 * the background sprite cached in Awake. It slides the entry scroll panel between the docked and
 * expanded anchors. Opening or closing a command page switches the add button, selection border,
 * side tab and option menu to match.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;

public class UIManager : MonoBehaviour
{

    public static UIManager Instance { get; private set; }

    [SerializeField]
    private Canvas commandCanvas;

    [SerializeField]
    private GameObject commandOptionPanel;

    [SerializeField]
    private Image backgroundImage;

    public Canvas CommandCanvas => commandCanvas;
    public Image BackgroundImage => backgroundImage;

    [SerializeField]
    private OptionMenu optionMenu;

    [SerializeField]
    private RectTransform entryScrollPanel;


    [Header("Command Entry Group")]
    [SerializeField]
    private float transitionTime = 1f;

    [SerializeField]
    private RectTransform docked;

    [SerializeField]
    private RectTransform expanded;

    private Sprite defaultBackgroundImage;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            // Destroy is deferred, so a duplicate still runs the rest of Awake and subscribes, and
            // its OnDestroy later removes those subscriptions.
            Destroy(gameObject);
        }

        defaultBackgroundImage = BackgroundImage.sprite;

        CommandEntryManager.commandsRunStarted += OnCommandsRunStarted;
        CommandEntryManager.commandsRunFinished += OnCommandsRunFinished;
    }

    private void OnDestroy()
    {
        CommandEntryManager.commandsRunStarted -= OnCommandsRunStarted;
        CommandEntryManager.commandsRunFinished -= OnCommandsRunFinished;
    }

    private void OnCommandsRunStarted()
    {
        CommandCanvas.enabled = false;
    }

    private void OnCommandsRunFinished()
    {
        CommandCanvas.enabled = true;
        BackgroundImage.sprite = defaultBackgroundImage;
    }

    public void SetCommandOptionPanelPosition(Transform posTrans)
    {
        commandOptionPanel.transform.position = posTrans.position;
    }

    public void EntryToCommandTransition()
    {
        TweenEntryScrollPanel(docked);
    }

    public void CommandToEntryTransition()
    {
        TweenEntryScrollPanel(expanded);
    }

    private void TweenEntryScrollPanel(RectTransform target, Action onComplete = null)
    {
        // Moves to the anchor's world position over transitionTime; onComplete, when given, runs
        // on a timer of the same length, not on the tween.
        entryScrollPanel.DOMove(target.position, transitionTime);

        if (onComplete != null)
        {
            Utility.Instance.DoActionAfterTime(onComplete, transitionTime);
        }
    }

    public void OpenPage(CommandPage page)
    {
        // Before the page opens, the option group is closed, the page made current, and the add
        // button, selection border, side tab and option menu are put away.
        CommandOptionPanelController.Instance.CloseCommandOptionGroup();
        CommandEntryManager.Instance.CurrentCommandPage = page;
        CommandEntryManager.Instance.AddButton.SetActive(false);
        CommandEntryManager.Instance.SelectionBorder.Disable();
        CommandEntryManager.Instance.CurrentEntry.SideTabTweener.TweenBack();
        optionMenu.SetVisibleAndInteractable(false);
        page.Open();

        // Only the first page opened for an entry becomes that entry's page; later pages don't
        // replace it.
        if (CommandEntryManager.Instance.CurrentEntry.CommandPage == null)
        {
            CommandEntryManager.Instance.CurrentEntry.CommandPage = page;
        }
    }

    public void ClosePage()
    {
        // CurrentCommandPage keeps pointing at the closed page.
        var page = CommandEntryManager.Instance.CurrentCommandPage;
        CommandEntryManager.Instance.AddButton.SetActive(true);
        optionMenu.SetVisibleAndInteractable(true);
        page.Close();
    }
}
