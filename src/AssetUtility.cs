using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public static class AssetUtility
{
    public static Sprite LoadSprite( string path )
    {
        byte[] fileData = System.IO.File.ReadAllBytes( path );
        // The 1x1 size is a placeholder; LoadImage replaces the texture's size and pixels with the
        // decoded image.
        Texture2D texture = new Texture2D( 1, 1 );
        // The success flag is discarded, so a file that cannot be decoded still produces a sprite
        // from whatever the texture holds.
        _ = texture.LoadImage( fileData );
        var sprite = Sprite.Create( texture,
                                    new Rect( 0, 0, texture.width, texture.height ),
                                    new Vector2( 0.5f, 0.5f ) );
        // For example, "C:/art/tree.png" becomes "tree"; the folder loader sorts on this name.
        sprite.name = System.IO.Path.GetFileNameWithoutExtension( path );
        return sprite;
    }

    public static void LoadSpritesFromPath( string folderPath, Action<List<( Sprite, string )>> SpritesLoadedHandler ) => Utility.Instance.StartCoroutine( LoadSpritesFromPathRoutine( folderPath, SpritesLoadedHandler ) );

    private static IEnumerator LoadSpritesFromPathRoutine( string folderPath, Action<List<( Sprite, string )>> SpritesLoadedHandler )
    {
        // Only the folder's top level is searched, and extensions match case-insensitively because
        // the path is lowercased first.
        List<string> filePaths = FileUtility.GetFilesWithExtension( folderPath, spriteFileExtensions );
        int count = 0;
        int length = filePaths.Count;

        List<( Sprite sprite, string path )> spritesWithPaths = new List<( Sprite, string )>();
        foreach ( string path in filePaths )
        {
            var sprite = LoadSprite( path );
            spritesWithPaths.Add( ( sprite, path ) );
            count++;
            // Yielding once per file spreads the synchronous decoding over frames.
            yield return null;
        }

        yield return new WaitUntil( () => count == length );
        // The handler gets the list in name order, not directory order.
        spritesWithPaths.Sort( ( x, y ) => string.Compare( x.sprite.name, y.sprite.name ) );
        // An empty folder still invokes the handler, with an empty list.
        SpritesLoadedHandler.Invoke( spritesWithPaths );
    }

    public static void LoadSprites( string[] paths, Action<Sprite, string> SpriteLoadedHandler, Action LoadFinishedHandler = null ) => Utility.Instance.StartCoroutine( LoadSpritesRoutine( paths, SpriteLoadedHandler, LoadFinishedHandler ) );

    private static IEnumerator LoadSpritesRoutine( string[] paths, Action<Sprite, string> SpriteLoadedHandler, Action LoadFinishedHandler = null )
    {
        int count = 0;
        int length = paths.Length;
        foreach ( string path in paths )
        {
            Sprite sprite = LoadSprite( path );
            // Each sprite is handed out as soon as it is loaded, in the order of the paths array.
            SpriteLoadedHandler.Invoke( sprite, path );
            count++;
            yield return null;
        }

        yield return new WaitUntil( () => count == length );
        LoadFinishedHandler?.Invoke();

    }

    /// <summary>
    /// These are matched against the lowercased path, so they must stay in lower case.
    /// </summary>
    private static readonly string[] audioFileExtensions = new[] { ".ogg", ".wav" };
    private static readonly string[] spriteFileExtensions = new[] { ".jpg", ".png" };

    /// <summary>
    /// A file that fails to load is handed on as a null clip.
    /// </summary>
    private static IEnumerator LoadAudioClipRoutine( string path, Action<AudioClip, string> ClipLoadedHandler )
    {
        // AudioType.UNKNOWN leaves Unity to detect the format; the using declaration disposes the
        // request when the routine finishes.
        using var request = UnityWebRequestMultimedia.GetAudioClip( "file://" + path, AudioType.UNKNOWN );
        yield return request.SendWebRequest();

        // GetContent is only called when the request reported no error.
        var clip = request.error == null ? DownloadHandlerAudioClip.GetContent( request ) : null;
        if ( clip != null )
        {
            clip.name = System.IO.Path.GetFileNameWithoutExtension( path );
        }
        ClipLoadedHandler.Invoke( clip, path );
    }

    public static void LoadAudioClip( string path, Action<AudioClip, string> AudioLoadedHandler ) => Utility.Instance.StartCoroutine( LoadAudioClipRoutine( path, AudioLoadedHandler ) );

    public static void LoadAudioClipsFromPath( string path, Action<AudioClip, string> ClipLoadedHandler, Action LoadFinishedHandler = null ) => Utility.Instance.StartCoroutine( LoadAudioClipsFromPathRoutine( path, ClipLoadedHandler, LoadFinishedHandler ) );

    private static IEnumerator LoadAudioClipsFromPathRoutine( string path, Action<AudioClip, string> ClipLoadedHandler, Action LoadFinishedHandler = null )
    {
        var filePaths = FileUtility.GetFilesWithExtension( path, audioFileExtensions );

        int count = 0;
        int length = filePaths.Count;

        foreach ( string filePath in filePaths )
        {
            // Each file gets its own coroutine, so loads overlap and clips may arrive in a
            // different order from the files.
            Utility.Instance.StartCoroutine( LoadAudioClipRoutine( filePath, ( clip, clipPath ) =>
              {
                  // A clip that failed to load is left out but still counted.
                  if ( clip != null )
                  {
                      ClipLoadedHandler.Invoke( clip, clipPath );
                  }
                  count++;
              }
            ) );
            yield return null;
        }
        // Waits for every file's callback, success or failure; e.g. 3 files with one failure still
        // reach count 3 and then finish.
        yield return new WaitUntil( () => count == length );
        LoadFinishedHandler?.Invoke();
    }
}
