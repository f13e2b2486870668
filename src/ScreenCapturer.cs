using System.Collections;
using UnityEngine;

public class ScreenCapturer : MonoBehaviour
{
    private static readonly string CaptureFileName = "Capture";
    
    [SerializeField] private FlashEffect flashEffect;
    [SerializeField] private Canvas captureCanvas;

    public void Capture()
    {
        // A capture started while a flash is playing is ignored, which also limits how often
        // captures can happen.
        if (flashEffect.IsFlashing) return;
        
        // A date-time suffix keeps each file from overwriting the last one.
        var fileName = $"{CaptureFileName}-{FileUtility.GetDateTimeSuffix()}.png";
        var path = $"{CaptureMenu.CaptureFolderPath}/{fileName}";

        StartCoroutine(CaptureRoutine());
        IEnumerator CaptureRoutine()
        {
            flashEffect.Flash();

            // The capture canvas is hidden until the frame the screenshot is taken in has ended, so
            // it does not appear in the screenshot.
            captureCanvas.enabled = false;
            
            yield return new WaitForEndOfFrame();

            // Capture the screenshot
            ScreenCapture.CaptureScreenshot(path);

            yield return new WaitForEndOfFrame();

            captureCanvas.enabled = true;
        }
    }
}
