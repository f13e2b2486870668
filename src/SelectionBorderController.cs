/*
 * Shows or hides a border that follows a chosen transform: PositionMatcher does the following and
 * the CanvasGroup alpha does the showing, so both change together.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent( typeof( PositionMatcher ) )]
[RequireComponent( typeof( CanvasGroup ) )]
public class SelectionBorderController : MonoBehaviour
{
    private CanvasGroup canvasGroup;
    private PositionMatcher positionMatcher;

    private void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        positionMatcher = GetComponent<PositionMatcher>();

        // Starting hidden with no target means nothing shows until SetAt is called.
        Disable();
    }

    /// <summary>
    /// Sets border on target transform
    /// </summary>
    public void SetAt( Transform target )
    {
        positionMatcher.Target = target;
        canvasGroup.alpha = 1;
    }

    public void Disable()
    {
        positionMatcher.Target = null;
        canvasGroup.alpha = 0;
    }
}
