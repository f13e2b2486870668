using System.IO;

/// <summary>
/// Where the assets that a user imports live, under the working folder:
/// Assets/Titles/&lt;title&gt;/ holds the title's banner image, Characters/&lt;character&gt;/ with the
/// portraits and Backgrounds/ with the background images; Assets/SE/ holds the global sound effects.
/// </summary>
public static class AssetPathInfo
{
    public static readonly string CharactersFolderName = "Characters";
    public static readonly string BackgroundsFolderName = "Backgrounds";

    public static string RootAssetPath => $"{Directory.GetCurrentDirectory()}/Assets";
    public static string TitleAssetPath => $"{RootAssetPath}/Titles";
    public static string GlobalSEFolderPath => $"{RootAssetPath}/SE";

    public static string GetTitleRelativePath(string path) => Path.GetRelativePath(TitleAssetPath, path).Replace('\\', '/');

    public static string GetGlobalRelativePath(string path) => Path.GetRelativePath(RootAssetPath, path).Replace('\\', '/');
}
