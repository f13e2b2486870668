/*
 * A clickable item showing one imported sprite and its name. AssetPath is its relative key in the
 * page tables.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ImageItemBehaviour : MonoBehaviour, IImportedAssetInfo
{
    [SerializeField] private Image image;
    [SerializeField] private TextMeshProUGUI displayNameText;

    public Sprite Sprite
    {
        get => image.sprite;
        set => image.sprite = value;
    }

    public string DisplayName
    {
        get => displayNameText.text;
        set => displayNameText.text = value;
    }

    public string AssetPath { get; set; }
}
