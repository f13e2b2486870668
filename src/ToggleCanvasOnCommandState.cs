/*
 * Hides the Canvas on this GameObject while CommandEntryManager runs commands and shows it again
 * when the run finishes, subscribing in Awake and unsubscribing in OnDestroy.
 */
using UnityEngine;

public class ToggleCanvasOnCommandState : MonoBehaviour
{
    private Canvas canvas;

    private void Awake()
    {
        canvas = GetComponent<Canvas>();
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
        canvas.enabled = false;
    }

    private void OnCommandsRunFinished()
    {
        canvas.enabled = true;
    }
}
