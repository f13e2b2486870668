/*
 * Shows and hides a sound option panel by toggling its CanvasGroup's interactivity and alpha.
 * Awake caches the CanvasGroup before Start closes the panel. Choosing a mode passes it to
 * SoundPageElements, opens PageToOpen through UIManager, then closes the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SoundCommandOptionGroup : MonoBehaviour
{
    [SerializeField]
    private Button defaultButton;
    [SerializeField]
    private GameObject optionGroup;
    public SoundCommandPageBase PageToOpen { get; set; }
    [field: SerializeField]
    public SelectionBorderController SelectionBorder { get; private set; }

    private CanvasGroup canvasGroup;

    void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
    }
    void Start()
    {
        Close();
    }

    public void Open()
    {
        canvasGroup.interactable = true;
        canvasGroup.alpha = 1;
        // Each opening resets the highlight to the default button.
        SelectSoundOption(defaultButton.transform);
    }
    public void Close()
    {
        canvasGroup.interactable = false;
        canvasGroup.alpha = 0;
        SelectionBorder.Disable();
    }

    public void SelectSoundOption(Transform target)
    {
        // The whole option group moves to the target's world position.
        optionGroup.transform.position = target.position;
        SelectionBorder.SetAt(target);
    }

    public void OpenSoundPage(int mode)
    {
        SoundPageElements.Instance.SetMode(mode);
        UIManager.Instance.OpenPage(PageToOpen);
        Close();
    }
}
