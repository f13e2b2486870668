/*
 * Saves a screenshot to the given path, switching to FileUtility's next available file name when
 * that path already exists.
 */
using System.IO;
using UnityEngine;

public static class ScreenCaptureUtility
{
    public static void Capture(string filePath)
    {
        if (File.Exists(filePath))
        {
            filePath = FileUtility.NextAvailableFilename(filePath);
        }

        ScreenCapture.CaptureScreenshot(filePath);
    }
}
