using System.IO;
using PixelCrushers;
using SFB;
using UnityEngine;

/// <summary>
/// Singleton. Writes every Saver's data to a project file and applies a project file back through
/// SaveSystem. A cancelled dialog does nothing.
/// </summary>
public class SaveManager : MonoBehaviour
{
    public static SaveManager Instance { get; private set; }

    [SerializeField] private string fileExtension = "json";

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void BrowseToSave()
    {
        var path = StandaloneFileBrowser.SaveFilePanel("Save Project", "", "Project", fileExtension);

        if (string.IsNullOrEmpty(path))
        {
            return;
        }

        File.WriteAllText(path, SaveSystem.Serialize(SaveSystem.RecordSavedGameData()));
    }

    public void BrowseToLoad()
    {
        var paths = StandaloneFileBrowser.OpenFilePanel("Load Project", "", fileExtension, false);

        if (paths.Length == 0)
        {
            return;
        }

        var data = SaveSystem.Deserialize<SavedGameData>(File.ReadAllText(paths[0]));
        SaveSystem.ApplySavedGameData(data);
    }
}
