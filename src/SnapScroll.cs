/*
 * Turns vertical drags into stepped scrolling of a ScrollRect: every dragThreshold pixels of
 * pointer travel move the content by one scrollSensitivity step. The Scrollbar on the same object
 * is switched off when a drag starts.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SnapScroll : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    [SerializeField] private UnityEngine.UI.ScrollRect targetScrollRect;

    [SerializeField] private float dragThreshold = 25;

    private Scrollbar scrollbar;


    private void Awake()
    {
        scrollbar = GetComponent<Scrollbar>();
    }
    private void OnEnable()
    {
    }

    Vector2 beginPos;
    Vector2 mousePosition;

    void IBeginDragHandler.OnBeginDrag( PointerEventData eventData )
    {
        if ( !enabled )
            return;
        beginPos = eventData.position;
        scrollbar.enabled = false;
    }

    void IDragHandler.OnDrag( PointerEventData eventData )
    {
        if ( !enabled )
            return;

        Vector2 pos = eventData.position;
        // Only vertical travel counts, measured from the last point where a step was taken.
        float delta = pos.y - beginPos.y;
        float deltaAbs = Mathf.Abs( delta );

        if ( deltaAbs >= dragThreshold )
        {

            // Whole steps only: with dragThreshold 25, a 60-pixel drag gives 2 steps and the
            // leftover 10 pixels are dropped when beginPos resets.
            int steps = Mathf.FloorToInt( deltaAbs / dragThreshold );


            Vector2 targetContentRectPos = targetScrollRect.content.localPosition;
            // Dragging up (positive delta) lowers the content's y; e.g. 2 steps at sensitivity 1
            // shift y by -2.
            targetContentRectPos.y -= Mathf.Sign( delta ) * steps * targetScrollRect.scrollSensitivity;

            Rect targetContentMargins = new Rect( targetContentRectPos, targetScrollRect.content.rect.size );

            Vector2 maxOfContentRect = targetScrollRect.content.TransformPoint( targetContentMargins.max );
            print( targetScrollRect.viewport.InverseTransformPoint( maxOfContentRect ) );
            print( targetScrollRect.viewport.rect.max );

            targetScrollRect.content.localPosition = targetContentRectPos;


            // Resetting the start point makes each further step need another full threshold of
            // travel.
            beginPos = pos;
        }

    }

    void IEndDragHandler.OnEndDrag( PointerEventData eventData )
    {
        if ( !enabled )
            return;

    }
}
