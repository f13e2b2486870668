/*
 * A page in a PageGroup that tracks which page is current; Open and Close only raise events, so
 * subscribers do the showing and hiding.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIPage : MonoBehaviour
{
    [SerializeField]
    private Transform contentRoot;

    public PageGroup PageGroup { get; set; }
    public Transform ContentRoot => contentRoot;

    public event System.Action OnOpen;
    public event System.Action OnClose;

    private void OnDestroy()
    {
        OnOpen = null;
        OnClose = null;
    }

    public void Open()
    {
        // PageGroup must be set first. Reopening the current page of an exclusive group raises its
        // OnClose and then its OnOpen.
        if (PageGroup.ExclusivePage && PageGroup.CurrentPage != null)
        {
            PageGroup.CurrentPage.Close();
        }

        OnOpen?.Invoke();

        PageGroup.CurrentPage = this;
    }

    public void Close()
    {
        // PageGroup.CurrentPage is not cleared here.
        OnClose?.Invoke();
    }
}
