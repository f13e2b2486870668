/// <summary>
/// An asset page that also holds a character name and a display name.
/// </summary>
public class PortraitUIPage : AssetUIPage
{
    public string CharacterName { get; set; }
    public string DisplayName { get; set; }
}
