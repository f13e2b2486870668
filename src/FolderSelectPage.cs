/*
 * Runs a folder browser page. Each BrowseFolder call adds a new page of items for the immediate
 * subfolders of a path, and passes each item to a handler. Selecting an item moves the selection
 * border onto it, and ConfirmSelect fires that item's confirm event. Open and Close show and hide
 * the page and push or pop a raycast blocker behind it. Close also deletes every page added since.
 */
using System;
using System.IO;
using TMPro;
using UnityEngine;

public class FolderSelectPage : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI pageMessageText;
    [SerializeField] private DirectoryItemBehaviour directoryItemTemplate;
    [SerializeField] private SelectionBorderController selectionBorder;
    
    public string PageMessage
    {
        get => pageMessageText.text;
        set => pageMessageText.text = value;
    }

    [field: SerializeField] public PageGroup PageGroup { get; private set; }
    
    public bool IsOpened { get; private set; }

    private void Awake()
    {
        // The template stays inactive; each copy is activated on its own in
        // AddDirectoryItemToPage.
        directoryItemTemplate.gameObject.SetActive(false);
        directoryItemTemplate.transform.SetParent(transform);
    }

    private void Start()
    {
        // The page starts hidden with no pages.
        Close();
    }

    public UIPage AddNewPage()
    {
        return PageGroup.AddPage();
    }
    
    public void Open()
    {
        // Returning early keeps a second Open from pushing another blocker target onto the stack.
        if (IsOpened)
        {
            return;
        }
        
        gameObject.SetActive(true);
        IsOpened = true;
        RaycastBlocker.SetNewTarget(transform);
    }

    public void Close()
    {
        // Close does not check IsOpened, and each call pops one blocker target.
        gameObject.SetActive(false);
        IsOpened = false;
        selectionBorder.Disable();
        PageGroup.DeletePages();
        RaycastBlocker.UnblockCurrentTarget();
    }

    public DirectoryItemBehaviour AddDirectoryItemToPage(string path, UIPage page)
    {
        var newItem = Instantiate(directoryItemTemplate, page.ContentRoot);
        // The object is named after the last path segment, so "C:/Projects/Art" gives "Art".
        newItem.name = System.IO.Path.GetFileName(path);
        newItem.Path = path;
        newItem.gameObject.SetActive(true);
        return newItem;
    }

    public void AddItemsToNewPage(string[] paths, Action<DirectoryItemBehaviour> ItemCreatedHandler = null)
    {
        var newPage = PageGroup.AddPage();
        foreach (var path in paths)
        {
            var item = AddDirectoryItemToPage(path, newPage);
            ItemCreatedHandler?.Invoke(item);
        }
    }
    
    public void BrowseFolder(string folderPath, Action<DirectoryItemBehaviour> FolderDisplayedHandler, string message = "")
    {
        PageMessage = message;
        // The selection is cleared for each browse, so ConfirmSelect does nothing until an item is
        // picked.
        CurrentSelectedItem = null;
        selectionBorder.Disable();
        
        // The page is added before the folders are listed, so a folder without subfolders still
        // shows an empty page.
        var page = AddNewPage();
        // Lists only immediate subfolders; a missing path throws before any item is made.
        var folders = Directory.GetDirectories(folderPath);

        if (folders.Length < 1)
        {
            return;
        }
        
        foreach (var folder in folders)
        {
            var folderName = Path.GetFileName(folder);
            var fileItem = AddDirectoryItemToPage(folder, page);
            fileItem.DisplayText.text = folderName;
            // The handler runs after the label is set, once for each folder in listing order.
            FolderDisplayedHandler.Invoke(fileItem);
        }
    }

    public DirectoryItemBehaviour CurrentSelectedItem { get; private set; }

    public void ConfirmSelect()
    {
        // With no item selected, CurrentSelectedItem is null and there is nothing to confirm.
        CurrentSelectedItem?.OnConfirmSelect.Invoke();
    }
    
    public void SelectItem(DirectoryItemBehaviour item)
    {
        CurrentSelectedItem = item;
        selectionBorder.SetAt(item.transform);
    }
}
