using PixelCrushers.DialogueSystem;
using UnityEngine;

public class ContinueButtonFastForward : StandardUIContinueButtonFastForward
{
    [SerializeField] private Canvas dialogueCanvas;

    /// <summary>
    /// Non-skippable entries ignore fast-forward. Otherwise a running typewriter is finished first;
    /// with a positive delay the canvas is hidden for that delay, then shown again as the dialogue
    /// advances.
    /// </summary>
    public override void OnFastForward()
    {
        var fields = DialogueManager.currentConversationState.subtitle.dialogueEntry.fields;
        bool isEntrySkippable = Field.LookupBool(fields, "Is Entry Skippable");
        float nextEntryDelay = Field.LookupFloat(fields, "Next Entry Delay");

        if (isEntrySkippable)
        {
            if (typewriterEffect != null && typewriterEffect.isPlaying)
            {
                typewriterEffect.Stop();
                return;
            }
            if (nextEntryDelay > 0)
            {
                dialogueCanvas.enabled = false;
                Utility.Instance.DoActionAfterTime(EnableCanvasAndContinue, nextEntryDelay);
                return;
            }
            base.OnFastForward();
        }

    }

    private void EnableCanvasAndContinue()
    {
        dialogueCanvas.enabled = true;

        base.OnFastForward();
    }
}
