/*
 * A loading overlay that hides itself on Awake; Show disables the EventSystem to block UI input
 * until Hide re-enables it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class LoadingImage : MonoBehaviour
{
    [SerializeField]
    private EventSystem eventSystem;
    void Awake()
    {
        gameObject.SetActive(false);
    }
    public void Show()
    {
        gameObject.SetActive(true);
        eventSystem.enabled = false;
    }
    public void Hide()
    {
        gameObject.SetActive(false);
        eventSystem.enabled = true;
    }
}
