/*
 * Opens a native file dialog when the attached Button is clicked and shows the first chosen PNG in
 * the RawImage output, loaded through a file URI in a coroutine.
 */
using SFB;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent( typeof( Button ) )]
public class CanvasSampleOpenFileImage : MonoBehaviour, IPointerDownHandler
{
    public RawImage output;
    public void OnPointerDown( PointerEventData eventData )
    {
    }
    private void Start()
    {
        GetComponent<Button>().onClick.AddListener( OnClick );
    }

    private void OnClick()
    {
        var paths = StandaloneFileBrowser.OpenFilePanel( "Title", "", ".png", false );
        if ( paths.Length > 0 )
        {
            StartCoroutine( OutputRoutine( new System.Uri( paths[0] ).AbsoluteUri ) );
        }
    }

    private System.Collections.IEnumerator OutputRoutine( string url )
    {
        var loader = new WWW( url );
        yield return loader;
        output.texture = loader.texture;
    }
}
