/*
 * Creates pages by cloning a hidden template under pageRoot and tracks them in a list, exposed
 * read-only, until DeletePages destroys them all.
 */
using System.Collections.Generic;
using UnityEngine;

public class PageGroup : MonoBehaviour
{
    [Tooltip("Whether open one page should close the previous.")] 
    [SerializeField] private bool exclusivePage;
    
    [SerializeField] private UIPage pageTemplate;

    [SerializeField] private Transform pageRoot;

    public IList<UIPage> Pages => pages.AsReadOnly();
    
    public bool ExclusivePage
    {
        get => exclusivePage;
        set => exclusivePage = value;
    }

    /// <summary>
    /// Set by callers when a page opens; the group does not update it itself.
    /// </summary>
    public UIPage CurrentPage { get; set; }
    
    private List<UIPage> pages = new List<UIPage>();

    private void Awake()
    {
        pageTemplate.gameObject.SetActive(false);
    }
    
    public UIPage AddPage()
    {
        // Passing true keeps the template's world position when the copy is put under pageRoot.
        var newPage = Instantiate(pageTemplate, pageRoot, true);
        newPage.gameObject.SetActive(true);
        // Sets the back-reference so the page can reach its group.
        newPage.PageGroup = this;
        pages.Add(newPage);

        return newPage;
    }

    public void DeletePages()
    {
        // Destroy takes effect at the end of the frame, but the list is emptied right away, so
        // Pages is empty at once.
        for (int i = pages.Count - 1; i >= 0; --i)
        {
            Destroy(pages[i].gameObject);
        }
        pages.Clear();
    }
}
