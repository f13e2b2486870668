/// <summary>
/// The entry screen's menu with Run and Save; hidden while a page is open.
/// </summary>
public class OptionMenu : UIMenu
{
    public void SetVisibleAndInteractable(bool visible)
    {
        if (visible)
        {
            Open();
        }
        else
        {
            Close();
        }
    }
}
