/*
 * Sets the panel's name, portrait, flip and positions from saved fields, then types the text. A
 * listener on the Dialogue System's line-end event marks the command finished.
 */
using System;
using PixelCrushers.DialogueSystem;
using UnityEngine;

/// <summary>
/// Shows one line on the dialogue panel of the running conversation and finishes when the player
/// continues past it.
/// </summary>
[Serializable]
public class DialogueCommand : CommandBase
{
    [field: SerializeField] public string CharacterName { get; set; }
    [field: SerializeField] public string DialogueText { get; set; }
    /// <summary>
    /// Not saved; DialogueCommandPage puts it back from its ImportedAssetTable by AssetPath.
    /// </summary>
    public Sprite Portrait { get; set; }
    [field: SerializeField] public string AssetPath { get; set; }
    [field: SerializeField] public string AssetFolderPath { get; set; }
    [field: SerializeField] public bool IsPortraitFlipped { get; set; }
    [field: SerializeField] public SubtitlePanelControl.PortraitPosition PortraitPosition { get; set; }
    [field: SerializeField] public SubtitlePanelControl.TextPanelPosition TextPanelPosition { get; set; }

    public override void Execute()
    {
        // The panel is looked up again on every run.
        var panel = UnityEngine.Object.FindObjectOfType<StandardUISubtitlePanel>();
        var panelControl = panel.GetComponent<SubtitlePanelControl>();

        panel.portraitName.text = CharacterName;
        panel.portraitImage.sprite = Portrait;

        var scale = panel.portraitImage.rectTransform.localScale;
        // Only the sign of x changes, so repeated runs never toggle the flip. For example, 1.2
        // becomes -1.2 when flipped and stays 1.2 otherwise.
        scale.x = IsPortraitFlipped ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x);
        panel.portraitImage.rectTransform.localScale = scale;

        // Each enum value indexes the place arrays of SubtitlePanelControl.
        panelControl.SetPortraitPosition(PortraitPosition);
        panelControl.SetTextPanelVerticalPosition(TextPanelPosition);

        // Added on each Execute and removed in OnLineEnd, so each run finishes once and later
        // lines do not touch this command.
        CommandEntryManager.Instance.DialogueSystemEvents.conversationEvents.onConversationLineEnd.AddListener(OnLineEnd);
        panel.subtitleText.GetComponent<AbstractTypewriterEffect>().StartTyping(DialogueText);
    }

    private void OnLineEnd(Subtitle subtitle)
    {
        CommandEntryManager.Instance.DialogueSystemEvents.conversationEvents.onConversationLineEnd.RemoveListener(OnLineEnd);
        IsFinished = true;
    }
}
