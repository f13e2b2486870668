/*
 * Describes one directory list entry: serialized text, icon and button references, plus an
 * Interactable flag that keeps the button's state and the icon tint in step.
 */
using System;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

public class DirectoryItemBehaviour : MonoBehaviour
{
    [field: SerializeField] public TextMeshProUGUI DisplayText { get; private set; }
    [field: SerializeField] public Image Icon { get; private set; }
    [field: SerializeField] public Button Button { get; private set; }

    /// <summary>
    /// Starts true without touching Button or Icon, so the initial look comes from the serialized
    /// setup until the setter is used.
    /// </summary>
    bool interactable = true;
    public bool Interactable
    {
        get => interactable;
        set
        {
            interactable = value;
            if (interactable)
            {
                Button.interactable = true;
                // The icon borrows the button's own color block, so it matches the button's
                // enabled or disabled tint.
                Icon.color = Button.colors.normalColor;
            }
            else
            {
                Button.interactable = false;
                Icon.color = Button.colors.disabledColor;
            }
        }
    }

    public string Path { get; set; }
    public Action OnConfirmSelect;
}
