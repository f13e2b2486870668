/*
 * Creates tabs from a hidden template under a root transform and keeps the list of open tabs; each
 * tab leaves the list through its OnClose event.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class TabGroup : MonoBehaviour
{
    [field: SerializeField]
    public GameObject AddButton { get; private set; }

    [SerializeField]
    private UITab tabTemplate;

    [SerializeField]
    private Transform tabRoot;

    [SerializeField]
    private int tabLimit = 6;

    private List<UITab> tabs = new List<UITab>();

    public UITab CurrentTab { get; set; }

    public int TabLimit { get => tabLimit; set => tabLimit = value; }

    /// <summary>
    /// AddTab doesn't read the limit; with the default of 6, six open tabs make this true.
    /// </summary>
    public bool IsTabLimitMaxed => tabs.Count >= tabLimit;

    public IList<UITab> Tabs => tabs.AsReadOnly();

    private void Awake()
    {
        tabTemplate.gameObject.SetActive(false);
    }

    public UITab AddTab(UIPage page)
    {
        var tab = Instantiate(tabTemplate, tabRoot);
        // Moves the add button to the end of its parent's children, so it stays after the new tab
        // when both share tabRoot.
        AddButton.transform.SetAsLastSibling();

        // The template is deactivated in Awake, so each copy starts inactive and is switched on
        // here.
        tab.gameObject.SetActive(true);
        tab.Page = page;
        tabs.Add(tab);

        tab.OnClose += () =>
        {
            tabs.Remove(tab);
        };

        return tab;
    }
}
