/*
 * Base menu that shows and hides itself through a CanvasGroup and raises OnOpen or OnClose after
 * each change; subclasses may override both methods and IsOpen.
 */
using UnityEngine;

public class UIMenu : MonoBehaviour
{
    [SerializeField]
    protected CanvasGroup canvasGroup;

    public virtual bool IsOpen => canvasGroup.interactable && canvasGroup.alpha > 0;
    public event System.Action OnOpen;
    public event System.Action OnClose;

    /// <summary>
    /// Drops all subscribers when the menu is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        OnOpen = null;
        OnClose = null;
    }

    public virtual void Open()
    {
        canvasGroup.interactable = true;
        canvasGroup.alpha = 1;
        canvasGroup.blocksRaycasts = true;
        OnOpen?.Invoke();
    }

    public virtual void Close()
    {
        canvasGroup.interactable = false;
        canvasGroup.alpha = 0;
        canvasGroup.blocksRaycasts = false;
        OnClose?.Invoke();
    }
}
