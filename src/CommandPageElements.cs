using UnityEngine;

/// <summary>
/// Singleton holding the folder select pages and the loading image that the command pages share.
/// </summary>
public class CommandPageElements : MonoBehaviour
{
    [field: SerializeField] public FolderSelectPage TitleSelectPage { get; private set; }
    [field: SerializeField] public FolderSelectPage AssetSelectPage { get; private set; }
    [SerializeField] private LoadingImage loadingImage;

    public static CommandPageElements Instance { get; private set; }
    public static LoadingImage LoadingImage => Instance.loadingImage;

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
}
