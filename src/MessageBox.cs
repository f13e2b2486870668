/*
 * Shows one shared modal message, either with only an apply button or with apply and cancel.
 * Showing sets the text and callbacks, registers this box with RaycastBlocker and makes the
 * CanvasGroup visible. Confirm or Cancel releases the RaycastBlocker target, closes the box and
 * then runs the stored callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;

public class MessageBox : MonoBehaviour
{
    public static MessageBox Instance { get; private set; }

    [SerializeField]
    private CanvasGroup canvasGroup;

    [SerializeField]
    private TextMeshProUGUI messageText;

    [Header("Buttons")]
    [SerializeField]
    private Button applyButton;

    [SerializeField]
    private Button cancelButton;

    private Action OnCancel;
    private Action OnConfirm;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            // Destroy is deferred, so the rest of Awake still runs on the duplicate.
            Destroy(gameObject);
        }

        // The serialized reference is replaced by the CanvasGroup on this GameObject, and Close
        // starts the box hidden with no callbacks.
        canvasGroup = GetComponent<CanvasGroup>();
        Close();
    }

    /// <summary>
    /// Close runs before the callback and clears both callbacks, so each callback fires at most
    /// once, and a box that the callback opens stays open.
    /// </summary>
    public void Confirm()
    {
        RaycastBlocker.UnblockCurrentTarget();
        var onConfirm = OnConfirm;
        Close();
        onConfirm?.Invoke();
    }

    public void Cancel()
    {
        // Same order as Confirm: the callback is copied before Close clears it.
        RaycastBlocker.UnblockCurrentTarget();
        var onCancel = OnCancel;
        Close();
        onCancel?.Invoke();
    }

    public void ShowChoiceMessage(string message, Action OnConfirm, Action OnCancel = null)
    {
        RaycastBlocker.SetNewTarget(transform);
        applyButton.gameObject.SetActive(true);
        cancelButton.gameObject.SetActive(true);
        messageText.text = message;
        this.OnConfirm = OnConfirm;
        this.OnCancel = OnCancel;

        Open();
    }

    public void ShowMessage(string message, Action OnConfirm = null)
    {
        RaycastBlocker.SetNewTarget(transform);
        applyButton.gameObject.SetActive(true);
        // Only the apply button is shown, and OnCancel is not assigned here.
        cancelButton.gameObject.SetActive(false);
        messageText.text = message;
        this.OnConfirm = OnConfirm;

        Open();
    }

    public void Open()
    {
        canvasGroup.alpha = 1;
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
    }

    /// <summary>
    /// The box is hidden through the CanvasGroup, so the GameObject stays active, and turning off
    /// interactable and blocksRaycasts keeps the hidden buttons from taking clicks.
    /// </summary>
    public void Close()
    {
        canvasGroup.alpha = 0;
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
        OnCancel = null;
        OnConfirm = null;
    }
}
