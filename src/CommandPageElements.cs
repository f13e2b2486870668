using UnityEngine;

/// <summary>
/// Singleton holding the folder select pages and the loading image that the command pages share.
/// </summary>
public class CommandPageElements : MonoBehaviour
{
    [field: SerializeField] public FolderSelectPage TitleSelectPage { get; private set; }
    [field: SerializeField] public FolderSelectPage AssetSelectPage { get; private set; }
    [SerializeField] private LoadingImage loadingImage;

    public static CommandPageElements Instanace { get; private set; }
    public static LoadingImage LoadingImage => Instanace.loadingImage;

    private void Awake()
    {
        if (Instanace == null)
        {
            Instanace = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
