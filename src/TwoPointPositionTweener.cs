/*
 * Moves this object with DOTween between its starting local position and that position plus
 * Offset; Tween goes out and TweenBack comes back. Calling the opposite method mid-move kills the
 * tween and snaps to the end of the interrupted move, then reverses from there. This keeps the two
 * points Offset apart.
 */
using DG.Tweening;
using UnityEngine;

public class TwoPointPositionTweener : MonoBehaviour
{
    [field: SerializeField]
    public float Duration { get; set; }

    [field: SerializeField]
    private Vector2 Offset { get; set; }

    public bool Offsetted { get; private set; }
    public bool InTween { get; private set; }

    private Vector2 destination;
    private Tween tween;

    public void Tween()
    {
        // Ignored when resting at the offset point or already moving out, so only a move back gets
        // reversed below.
        if (!InTween && Offsetted || InTween && !Offsetted)
        {
            return;
        }

        if (InTween)
        {
            tween.Kill();
            // Example with Offset (100, 0) starting at (0, 0): a TweenBack interrupted at (60, 0)
            // snaps to (0, 0), then Tween heads to (100, 0).
            transform.localPosition = destination;
            Offsetted = false;
        }

        destination = (Vector2)transform.localPosition + Offset;

        InTween = true;
        tween = transform.DOLocalMove(destination, Duration)
            .OnComplete(() =>
            {
                InTween = false;
                Offsetted = true;
            });
    }

    public void TweenBack()
    {
        // Ignored when resting at the start or already moving back.
        if (!InTween && !Offsetted || InTween && Offsetted)
        {
            return;
        }

        if (InTween)
        {
            tween.Kill();
            transform.localPosition = destination;
            Offsetted = true;
        }

        destination = (Vector2)transform.localPosition - Offset;

        InTween = true;
        tween = transform.DOLocalMove(destination, Duration).OnComplete(() =>
        {
            InTween = false;
            Offsetted = false;
        });
    }
}
