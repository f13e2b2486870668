/*
 * Keeps this object's CanvasRenderer clipped to the rectangle of another RectTransform, measured
 * in the root canvas's local space. The rectangle is applied when the component is enabled and
 * when a target is assigned while enabled. It is recomputed in any frame where the target's world
 * position has changed. Disabling the component turns clipping off.
 */
using UnityEngine;

public class ClipRectToTarget : MonoBehaviour
{
    [SerializeField]
    private RectTransform target;

    public RectTransform Target
    {
        get => target; private set
        {
            target = value;

            // Assigning a target while enabled applies its rect at once and resets the movement
            // check to the new position.
            if (enabled)
            {
                SetTargetClippingRect();
                currentPos = lastPos = target.position;
            }
        }
    }

    private CanvasRenderer canvasRenderer;

    /// <summary>
    /// These hold the target's world position from the last and the current frame, and Update
    /// recomputes the clip rect only when they differ.
    /// </summary>
    private Vector2 lastPos;
    private Vector2 currentPos;

    private void Awake()
    {
        canvasRenderer = GetComponent<CanvasRenderer>();

        if (target != null)
        {
            // Priming both positions here lets the first Update see no movement, and OnEnable sets
            // the first rect.
            currentPos = lastPos = target.position;
        }
    }

    private void Update()
    {
        if (target == null)
        {
            return;
        }

        currentPos = target.position;

        if (currentPos != lastPos)
        {
            SetTargetClippingRect();
        }

        lastPos = currentPos;
    }

    private void OnEnable()
    {
        if (target != null)
        {
            SetTargetClippingRect();
        }
    }

    private void OnDisable()
    {
        canvasRenderer.DisableRectClipping();
    }

    /// <summary>
    /// The target's rect is relative to its pivot, so it is shifted by the local positions of the
    /// target and of each ancestor below the root canvas, not counting the root canvas itself.
    /// Example: rect x -50, y -25, target at (10, 20) under a parent at (100, 0) that sits directly
    /// in the root canvas gives x 60, y -5.
    /// </summary>
    private void SetTargetClippingRect()
    {
        var rect = target.rect;

        var localPos = (Vector2)target.localPosition;

        var cur = target.parent;

        while (cur.GetComponent<Canvas>() == null || !cur.GetComponent<Canvas>().isRootCanvas)
        {
            localPos += (Vector2)cur.localPosition;
            cur = cur.parent;
        }

        rect.x += localPos.x;
        rect.y += localPos.y;

        canvasRenderer.EnableRectClipping(rect);
    }
}
