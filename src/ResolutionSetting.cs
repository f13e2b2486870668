/*
 * Runs fullscreen at 1920x1080 on screens at least 1080 pixels tall, and at 1280x720 otherwise.
 */
using UnityEngine;

public class ResolutionSetting : MonoBehaviour
{
    private void Start()
    {
        if (Screen.currentResolution.height >= 1080)
        {
            Screen.SetResolution(1920, 1080, true);
        }
        else
        {
            Screen.SetResolution(1280, 720, true);
        }
    }
}
