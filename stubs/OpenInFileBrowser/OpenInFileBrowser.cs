// Stand-in for OpenInFileBrowser, the desktop file manager: prints the folder and the files in it.
using System.IO;
using UnityEngine;

public static class OpenInFileBrowser
{
    public static void Open(string path)
    {
        Debug.Log($"Folder: {path}");
        foreach (var file in Directory.GetFileSystemEntries(path)) Debug.Log($"  {Path.GetFileName(file)}");
    }
}
