/*
 * Main menu actions: the menu closes itself once saved data is applied, starts a new project with
 * a default entry, starts browsing for a save, and asks before quitting.
 */
using PixelCrushers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MainMenu : UIMenu
{
    private void Start()
    {
        SaveSystem.saveDataApplied += Close;
    }

    public void NewProject()
    {
        CommandEntryManager.Instance.AddDefaultEntryAndOpenPage();
        Close();
    }

    public void LoadProject()
    {
        SaveManager.Instance.BrowseToLoad();
    }

    public void Quit()
    {
        MessageBox.Instance.ShowChoiceMessage("Are you sure to quit?", Application.Quit);
    }
}
