/*
 * A tab in a TabGroup that opens its UIPage when selected. Select deselects the group's current
 * tab, sets the selected sprite, makes this tab current and opens the page before raising
 * OnSelect. Close raises OnClose, which TabGroup uses to drop the tab from its list, and then
 * destroys the tab.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UITab : MonoBehaviour
{
    [SerializeField]
    private TabGroup tabGroup;

    [SerializeField]
    private Button button;

    [SerializeField]
    private TextMeshProUGUI displayName;

    [Header("Graphics")]
    [SerializeField]
    public Image image;

    [SerializeField]
    private Sprite selectedSprite;

    [SerializeField]
    private Sprite unselectedSprite;

    public UIPage Page { get; set; }

    public TabGroup TabGroup => tabGroup;
    public TextMeshProUGUI DisplayName => displayName;
    public Button Button => button;

    public event Action OnSelect;
    public event Action OnDeselect;
    public event Action OnClose;

    public void Select()
    {
        // Selecting the current tab again does nothing, so its page isn't reopened.
        if (tabGroup.CurrentTab == this)
        {
            return;
        }

        if (tabGroup.CurrentTab != null)
        {
            tabGroup.CurrentTab.Deselect();
        }

        if (selectedSprite != null)
        {
            image.sprite = selectedSprite;
        }

        tabGroup.CurrentTab = this;
        Page.Open();

        OnSelect?.Invoke();
        tabGroup.CurrentTab = this;
    }

    public void Deselect()
    {
        // Deselect doesn't clear the group's CurrentTab; the next Select replaces it.
        if (unselectedSprite != null)
        {
            image.sprite = unselectedSprite;
        }

        OnDeselect?.Invoke();
    }

    public void Close()
    {
        OnClose?.Invoke();
        // Destroy takes effect at the end of the frame, after the OnClose handlers have already
        // run.
        Destroy(gameObject);
    }

    private void OnDestroy()
    {
        OnSelect = null;
        OnClose = null;
        OnDeselect = null;
    }
}
