/*
 * Shows the flash image for flashDuration, fades it out over fadeDuration, then hides it and
 * restores its color. IsFlashing is true for the whole sequence, which lets callers skip a new
 * flash while one is running.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FlashEffect : MonoBehaviour
{
    public bool IsFlashing { get; private set; }

    [SerializeField] private Image flashImage;
    [SerializeField] private float flashDuration = 0.5f;
    [SerializeField] private float fadeDuration = 1f;

    private Color defaultColor;

    private void Awake()
    {
        flashImage.enabled = false;
    }

    public void Flash()
    {
        StartCoroutine(FlashRoutine());
        IEnumerator FlashRoutine()
        {
            IsFlashing = true;
            // The color is saved before the fade so the next flash starts from the image's own
            // alpha, not from zero.
            defaultColor = flashImage.color;
            flashImage.enabled = true;
            yield return new WaitForSeconds(flashDuration);
            
            flashImage.DOFade(0, fadeDuration);
            yield return new WaitForSeconds(fadeDuration);
            
            flashImage.enabled = false;
            flashImage.color = defaultColor;
            IsFlashing = false;
        }
    }
}
