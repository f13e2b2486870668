/*
 * Shows the option menu for the manager's current entry: the command group when the entry is
 * empty, otherwise the edit group, with delete enabled only for deletable entries. While the menu
 * is open it hides the add button and sets a raycast blocker. A click outside closes the menu and
 * deletes the entry if it is still empty. Menus open at fixed positions and are pushed up when
 * their bottom falls below the screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class CommandOptionPanelController : MonoBehaviour
{
    [SerializeField] private GameObject commandGroup;

    [SerializeField] private GameObject editGroup;

    [SerializeField] private SoundCommandOptionGroup soundGroup;

    [SerializeField] private Button deleteButton;

    [SerializeField] private Transform groupPositionMarker;

    [SerializeField] private SelectionBorderController selectionBorder;

    public static CommandOptionPanelController Instance;


    private GameObject currentOptionGroup;

    /// <summary>
    /// Captured in Awake so that CloseSoundGroup can undo any upward shift that OpenSoundGroup
    /// applies.
    /// </summary>
    private Vector2 soundGroupDefaultLocalPosition;

    private Camera camera;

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

        soundGroupDefaultLocalPosition = soundGroup.transform.localPosition;
    }

    private void Start()
    {
        CloseCommandOptionGroup();

        camera = Camera.main;
    }

    public void OpenCommandOptionGroup()
    {
        // Each opening first snaps the panel back to the marker, so an earlier shift does not
        // carry over.
        transform.position = groupPositionMarker.position;

        var entry = CommandEntryManager.Instance.CurrentEntry;

        if (entry.Command == null)
        {
            currentOptionGroup = commandGroup;
        }
        else
        {
            deleteButton.interactable = entry.IsDeleteable;

            currentOptionGroup = editGroup;
        }

        CheckMenuOffScreen();

        currentOptionGroup.SetActive(true);

        CommandEntryManager.Instance.AddButton.SetActive(false);

        // entry is captured when the menu opens, so the outside click acts on that entry even if
        // CurrentEntry changes in the meantime.
        RaycastBlocker.SetNewTarget(transform,()=> {
            CloseCommandOptionGroup();

            // if empty entry, remove it
            if (entry.IsEmpty)
            {
                CommandEntryManager.Instance.DeleteEntry(entry);
            }
        });


        void CheckMenuOffScreen()
        {
            // menu might be offscreen since the menu position is fixed.
            var menuRT = currentOptionGroup.GetComponent<RectTransform>();

            var menuMinPos = menuRT.rect.min;
            var menuWorldMinPos = menuRT.TransformPoint(menuMinPos);

            var camBottomPos = camera.ScreenToWorldPoint(Vector2.zero);

            if (menuWorldMinPos.y < camBottomPos.y)
            {
                var cpos = transform.position;
                // Raises the panel by the gap; a menu bottom at y -6 with the screen bottom at y
                // -5 moves it up 1 unit.
                cpos.y += camBottomPos.y - menuWorldMinPos.y;

                transform.position = cpos;
            }
        }

    }

    public void CloseCommandOptionGroup()
    {
        commandGroup.SetActive(false);
        editGroup.SetActive(false);

        CloseSoundGroup();

        CommandEntryManager.Instance.AddButton.SetActive(true);

        RaycastBlocker.UnblockCurrentTarget();

        selectionBorder.Disable();
    }

    public void OpenSoundGroup()
    {
        CheckMenuOffScreen();

        soundGroup.Open();

        void CheckMenuOffScreen()
        {
            // menu might be offscreen since the menu position is fixed.
            var menuRT = soundGroup.GetComponent<RectTransform>();

            var menuMinPos = menuRT.rect.min;
            var menuWorldMinPos = menuRT.TransformPoint(menuMinPos);

            var camBottomPos = camera.ScreenToWorldPoint(Vector2.zero);

            if (menuWorldMinPos.y < camBottomPos.y)
            {
                // Only the sound group moves here, not the whole panel as in
                // OpenCommandOptionGroup.
                var cpos = menuRT.position;
                cpos.y += camBottomPos.y - menuWorldMinPos.y;

                menuRT.position = cpos;
            }
        }
    }

    public void CloseSoundGroup()
    {
        soundGroup.Close();

        soundGroup.transform.localPosition = soundGroupDefaultLocalPosition;
    }
}
