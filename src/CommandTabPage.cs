/*
 * Creates paired tabs and pages and keeps one page shown at a time. AddTabPage makes a page and
 * its tab, hides the add button once the tab limit is reached, and ties closing the tab to
 * destroying the page. It then selects the new tab and passes both the page and the tab to the
 * caller's handler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CommandTabPage : MonoBehaviour
{
    [SerializeField] private TabGroup tabGroup;
    [SerializeField] private PageGroup pageGroup;

    public TabGroup TabGroup => tabGroup;
    public PageGroup PageGroup => pageGroup;
    
    public Dictionary<string, UITab> FolderTabTable { get; } = new Dictionary<string, UITab>();
    public Dictionary<string, object> ImportedAssetTable { get; } = new Dictionary<string, object>();

    public void AddTabPage(Action<UIPage, UITab> TabPageAddedHandler)
    {
        var page = pageGroup.AddPage();
        var tab = tabGroup.AddTab(page);
        
        if (tabGroup.IsTabLimitMaxed)
        {
            tabGroup.AddButton.SetActive(false);
        }
        
        // On close, the add button comes back if the group is under its limit again, and the page
        // object is destroyed.
        tab.OnClose += () =>
        {
            if (!tabGroup.IsTabLimitMaxed)
            {
                tabGroup.AddButton.SetActive(true);
            }
            
            Destroy(page.gameObject);
        };
        
        page.OnOpen += () => OnPageOpen(page);
        page.OnClose += () => OnPageClose(page);
        
        tab.Select();

        TabPageAddedHandler.Invoke(page, tab);
    }

    private void OnPageOpen(UIPage page)
    {
        // Closes the current page first, so opening one page hides the other.
        if (pageGroup.CurrentPage != null)
        {
            pageGroup.CurrentPage.Close();
        }
        
        page.gameObject.SetActive(true);
        pageGroup.CurrentPage = page;
    }
    
    private void OnPageClose(UIPage page)
    {
        page.gameObject.SetActive(false);
    }
}
