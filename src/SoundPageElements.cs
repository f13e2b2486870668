/*
 * Holds the sound page's UI and shared state as a scene singleton: the selected sound item, the
 * preview audio source, and whether a play or fade-out command is being set up. Setting Mode
 * switches which display group is shown and which text PreviewText writes to. Open shows the page
 * through its CanvasGroup and shows the option group for the current mode. Close hides the page,
 * clears the file name and selection, and stops any preview audio.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class SoundPageElements : MonoBehaviour
{
    [Header("Sound Item Page")]
    [SerializeField] private SelectionBorderController selectionBorder;
    [SerializeField] private Image tutorialImage;

    [Header("Preview Page")]
    [SerializeField] private GameObject playOptionGroup;
    [Obsolete("No longer relevant due to change in UI design, should be removed later.")][SerializeField] private GameObject playGroup;
    [FormerlySerializedAs("fadeOptionGroup")][SerializeField]private GameObject fadeOptionGroup;
    [SerializeField] private GameObject fadeOutGroup;
    [SerializeField] private TextMeshProUGUI playPreviewText;
    [SerializeField] private TextMeshProUGUI fileNameText;

    [SerializeField] private CanvasGroup canvasGroup;

    [SerializeField]
    private TextMeshProUGUI fadePreviewText;

    [SerializeField] private TMP_InputField fadeInputField;

    private TextMeshProUGUI currentPreviewText;

    public static SoundPageElements Instance { get; private set; }
    
    public AudioSource PreviewAudioSource { get;  private set; }
    public SoundCommand.SoundType CurrentSoundType { get; private set; }

    public string FileName
    {
        get
        {
            return fileNameText.text;
        }

        set
        {
            fileNameText.text = value;
        }
    }

    public string PreviewText
    {
        get
        {
            // currentPreviewText is assigned only when Mode is set, so Mode must be set before
            // this is read or written.
            return currentPreviewText.text;
        }

        set
        {
            currentPreviewText.text = value;
        }
    }

    public int FadeDuration
    {
        get
        {
            // Uses int.Parse, so the field must hold an integer such as "3"; the setter writes the
            // number back as text.
            return int.Parse(fadeInputField.text);
        }

        set
        {
            fadeInputField.text = value.ToString();
        }
    }


    public SoundCommand.CommandMode Mode
    {
        get { return mode; }
        set
        {
            mode = value;
            UpdateDisplayGroup();
        }
    }

    public SoundItemBehaviour SelectedItem { get; private set; }

    [field: Header("Assets")] [field: SerializeField] public Sprite PlaySprite { get; private set; }
    [field: SerializeField] public Sprite StopSprite { get; private set; }
    private SoundCommand.CommandMode mode;
    public SelectionBorderController SelectionBorder { get => selectionBorder;  }

    public Image TutorialImage
    {
        get => tutorialImage;
    }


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


        // Replaces the serialized reference with the CanvasGroup on this object, which Open and
        // Close then toggle.
        canvasGroup = GetComponent<CanvasGroup>();
    }

    private void Start()
    {
        Close();
    }

    private void UpdateDisplayGroup()
    {
        if (Mode == SoundCommand.CommandMode.Play)
        {
            playGroup.SetActive(true);
            fadeOutGroup.SetActive(false);

            currentPreviewText = playPreviewText;
        }
        else
        {
            fadeOutGroup.SetActive(true);
            playGroup.SetActive(false);

            currentPreviewText = fadePreviewText;
        }
    }

    public void SelectSoundItem(SoundItemBehaviour item)
    {
        SelectedItem = item;

        // The file name shown is the item's GameObject name.
        FileName = item.name;

        selectionBorder.SetAt(item.transform);
    }

    public void SetMode(int mode)
    {
        // A value of 1 selects Play; any other value, such as 0 or 2, selects FadeOut.
        Mode = mode == 1 ? SoundCommand.CommandMode.Play : SoundCommand.CommandMode.FadeOut;
    }

    public void Open(SoundCommand.SoundType soundType)
    {
        // Visibility and input are switched through the CanvasGroup rather than by deactivating
        // the object, so the page stays active while hidden.
        canvasGroup.alpha = 1;
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;


        if (Mode == SoundCommand.CommandMode.FadeOut)
        {
            fadeOptionGroup.SetActive(true);

            // In fade-out mode, clicks outside the fade options are blocked until Close releases
            // the blocker.
            RaycastBlocker.SetNewTarget(fadeOptionGroup.transform);

        }
        else
        {
            playOptionGroup.SetActive(true);
        }


        CurrentSoundType = soundType;
        // SE previews play on the first effect source; any other sound type uses the BGM source.
        PreviewAudioSource = soundType == SoundCommand.SoundType.SE ? SoundManager.Instance.EffectSources[0] : SoundManager.Instance.BgmSource;
    }

    public void Close()
    {
        canvasGroup.alpha = 0;
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;

        FileName = "";
        selectionBorder.Disable();
        fadeOptionGroup.SetActive(false);
        playOptionGroup.SetActive(false);

        RaycastBlocker.UnblockCurrentTarget();

        TutorialImage.enabled = false;

        // PreviewAudioSource stays null until Open has run once, hence the null check.
        if (PreviewAudioSource != null && PreviewAudioSource.isPlaying)
        {
            PreviewAudioSource.Stop();
        }
    }
}
