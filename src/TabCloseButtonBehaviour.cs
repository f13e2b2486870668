/*
 * Switches this button's sprite between two graphics as its tab is selected or deselected, by
 * subscribing to the tab's events in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class TabCloseButtonBehaviour : MonoBehaviour
{
    [SerializeField]
    private Image image;

    [SerializeField]
    private UITab tab;

    [SerializeField]
    private Sprite selectedGraphic;

    [SerializeField]
    private Sprite unselectedGraphic;

    private void Awake()
    {
        // The serialized image is replaced by the Image on this GameObject.
        image = GetComponent<Image>();

        tab.OnSelect += () => SetSelectedGraphic(true);
        tab.OnDeselect += () => SetSelectedGraphic(false);
    }


    private void SetSelectedGraphic(bool selected)
    {
        image.sprite = selected ? selectedGraphic : unselectedGraphic;
    }
}
