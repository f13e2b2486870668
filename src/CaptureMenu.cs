/*
 * Runs a slide-out menu for taking screenshots and recording the screen while commands run. At
 * start it slides the menu to its offset position with zero alpha, so the move is never seen. A
 * command run opens the menu and waits for the pointer to reach the trigger area. After that,
 * Update opens the menu while the pointer is over the trigger and closes it otherwise. When the
 * run ends, hover handling stops and the menu slides away after a delay. Recording swaps the
 * record icon, flashes an indicator and disables screenshots until it stops.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class CaptureMenu : MonoBehaviour
{
    [SerializeField] private ScreenRecorder screenRecorder;

    [SerializeField]
    [Tooltip("Indicator flashing interval.")] 
    private float indicatorInterval = 1f;

    [SerializeField] private TwoPointPositionTweener tweener;
    [SerializeField] private RectTransform triggerRectTransform;
    [SerializeField] private Image indicatorImage;
    [SerializeField] private Image recordButtonImage;
    [SerializeField] private Sprite recordingIcon;
    [SerializeField] private Sprite stopRecordingIcon;

    [SerializeField] private Button captureButton;
    [SerializeField] private Button recordButton;

    /// <summary>
    /// Built once from the working directory, and also used as the output folder by the recorder
    /// and the capturer.
    /// </summary>
    public static readonly string CaptureFolderPath = $"{Directory.GetCurrentDirectory()}/Captures";

    private Coroutine indicatorFlashRoutine;
    private Coroutine initialMouseOverRoutine;
    private CanvasGroup canvasGroup;

    /// <summary>
    /// The menu counts as open when the tweener is not offset, so Tween closes it and TweenBack
    /// opens it.
    /// </summary>
    private bool IsOpen => !tweener.Offsetted;

    /// <summary>
    /// False until the pointer first reaches the trigger during a run, and reset when the run
    /// finishes. It gates all hover handling in Update.
    /// </summary>
    [SerializeField] private bool interactable;
    
    // Start is called before the first frame update
    private IEnumerator Start()
    {
        canvasGroup = GetComponent<CanvasGroup>();

        // CreateDirectory does nothing when the folder already exists.
        Directory.CreateDirectory(CaptureFolderPath);
        
        indicatorImage.enabled = false;

        // These are static events, which is why OnDestroy removes the same handlers.
        CommandEntryManager.commandsRunStarted += OnCommandsRunStarted;
        CommandEntryManager.commandsRunFinished += OnCommandRunFinished;

        // Alpha stays at zero for the tween's full duration, so the menu appears only once it
        // rests offscreen.
        canvasGroup.alpha = 0;
        tweener.Tween();
        yield return new WaitForSeconds(tweener.Duration);
        canvasGroup.alpha = 1;
    }

    private void OnDestroy()
    {
        CommandEntryManager.commandsRunStarted -= OnCommandsRunStarted;
        CommandEntryManager.commandsRunFinished -= OnCommandRunFinished;
    }

    public void OpenCaptureFolder()
    {
        OpenInFileBrowser.Open(CaptureFolderPath);
    }

    public void StartRecording()
    {
        screenRecorder.StartRecording();
        recordButtonImage.sprite = stopRecordingIcon;
        // The handle is kept so StopRecording can stop this exact coroutine.
        indicatorFlashRoutine = StartCoroutine(IndicatorFlashRoutine());
        captureButton.interactable = false;
    }

    public void StopRecording()
    {
        screenRecorder.StopRecording();
        // Expects an earlier StartRecording, because this stops the coroutine that call started.
        StopCoroutine(indicatorFlashRoutine);
        indicatorImage.enabled = false;
        recordButtonImage.sprite = recordingIcon;
        captureButton.interactable = true;
    }

    public void ToggleRecording()
    {
        if (screenRecorder.IsRecording)
        {
            StopRecording();
        }
        else
        {
            StartRecording();
        }
    }

    private IEnumerator IndicatorFlashRoutine()
    {
        var waitForFlashInterval = new WaitForSeconds(indicatorInterval);

        while (true)
        {
            // Flips the indicator each interval; with the default of 1 the indicator is on for a
            // second and then off for a second.
            indicatorImage.enabled = !indicatorImage.enabled;
            yield return waitForFlashInterval;
        }
    }

    private void OnCommandsRunStarted()
    {
        // In preview mode, recording can't be started during the run; in other modes the button
        // stays usable.
        if (CommandEntryManager.Instance.Mode == CommandEntryManager.CommandRunMode.Preview)
        {
            recordButton.interactable = false;
        }

        tweener.TweenBack();
        // Hovering is ignored until the pointer reaches the trigger once; the handle is cleared
        // when that happens.
        initialMouseOverRoutine = StartCoroutine(WaitForMouseOverTrigger());
        IEnumerator WaitForMouseOverTrigger()
        {
            yield return new WaitUntil(IsMouseOverTrigger);
            interactable = true;
            initialMouseOverRoutine = null;
        }
    }

    private void OnCommandRunFinished()
    {
        // If the pointer never reached the trigger, the waiting coroutine is stopped so it can't
        // set interactable after the run.
        if (initialMouseOverRoutine is not null)
        {
            StopCoroutine(initialMouseOverRoutine);
        }
        
        interactable = false;
        if (CommandEntryManager.Instance.Mode == CommandEntryManager.CommandRunMode.Preview)
        {
            recordButton.interactable = true;
        }
        else
        {
            // Outside preview mode, a recording still running is stopped when the run ends.
            if (screenRecorder.IsRecording)
            {
                StopRecording();
            }
        }

        Utility.Instance.DoActionAfterTime(() =>
        {
            tweener.Tween();
        });
    }

    public bool IsMouseOverTrigger()
    {
        return RectTransformUtility.RectangleContainsScreenPoint(triggerRectTransform, Input.mousePosition);
    }

    private void Update()
    {
        // Skipping while a tween runs keeps hover changes from starting a new tween midway.
        if (!interactable || tweener.InTween)
        {
            return;
        }

        if (IsMouseOverTrigger())
        {
            TryOpen();
        }
        else
        {
            TryClose();
        }
    }

    private void TryClose()
    {
        if (!IsOpen)
        {
            return;
        }
        
        tweener.Tween();
    }

    private void TryOpen()
    {
        if (IsOpen)
        {
            return;
        }
        
        tweener.TweenBack();
    }
}
