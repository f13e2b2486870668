/*
 * Tells single clicks from double clicks by counting clicks during a fixed wait that begins with
 * the first click. The first click starts a coroutine, and later clicks only add to the count.
 * When the wait ends, a count of one raises OnSingleClick, two raises OnDoubleClick, and any
 * higher count raises neither; then the count resets.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class DeferredButtonClickedHandler : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    private float waitTime = 0.3f;

    [field: SerializeField]
    public UnityEvent OnSingleClick { get; private set; }

    [field: SerializeField]
    public UnityEvent OnDoubleClick { get; private set; }

    private int clickCount = 0;
    private bool evaluating = false;

    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        if (!enabled)
        {
            return;
        }

        clickCount++;

        if (!evaluating)
        {
            StartCoroutine(EvaluationRoutine());
        }
    }

    private IEnumerator EvaluationRoutine()
    {
        evaluating = true;
        // Example: two clicks 0.1 s apart with waitTime 0.3 leave clickCount at 2 when the wait
        // ends, so OnDoubleClick is raised.
        yield return new WaitForSeconds(waitTime);

        switch (clickCount)
        {
            case 1:
                OnSingleClick?.Invoke();
                break;
            case 2:
                OnDoubleClick?.Invoke();
                break;
        }

        clickCount = 0;
        evaluating = false;
    }

    /// <summary>
    /// Deactivation stops a running evaluation, so its count and flag are cleared here.
    /// </summary>
    private void OnEnable()
    {
        clickCount = 0;
        evaluating = false;
    }
}
