/*
 * Caches the ScrollRect on the same object in Awake and holds a serialized template RectTransform.
 */
using UnityEngine;
using UnityEngine.UI;

public class SnapScrollRectElement : MonoBehaviour
{
    private ScrollRect scrollRect;
    [SerializeField] private RectTransform template;
    void Awake()
    {
        scrollRect = GetComponent<ScrollRect>();

    }
}
