using UnityEngine;

/// <summary>
/// Moves the portrait and the text panel of a dialogue panel to one of three places each.
/// </summary>
public class SubtitlePanelControl : MonoBehaviour
{
    public enum PortraitPosition
    {
        Left,
        Center = 1,
        Right
    }

    public enum TextPanelPosition
    {
        Up,
        Center = 1,
        Down
    }

    [SerializeField] private RectTransform portrait;
    [SerializeField] private RectTransform textPanel;
    [Tooltip("Left, center and right.")]
    [SerializeField] private RectTransform[] portraitPlaces = new RectTransform[3];
    [Tooltip("Up, center and down.")]
    [SerializeField] private RectTransform[] textPanelPlaces = new RectTransform[3];

    public void SetPortraitPosition(PortraitPosition position)
    {
        portrait.position = portraitPlaces[(int)position].position;
    }

    public void SetTextPanelVerticalPosition(TextPanelPosition position)
    {
        textPanel.position = textPanelPlaces[(int)position].position;
    }
}
