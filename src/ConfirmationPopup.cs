/*
 * Swaps a menu for a confirmation popup and back. Opening fires openEvent, closes menuToHide and
 * waits for it to finish closing before opening the popup. Closing does the reverse and fires
 * closeEvent last, after menuToHide is open again.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using UnityEngine.EventSystems;

/// <summary>
/// Specific to Arcade Mode run over quit for now.
/// </summary>
public class ConfirmationPopup : MonoBehaviour
{
    [SerializeField]
    private MenuBase confirmationPopup;
    [SerializeField]
    private MenuBase menuToHide;
    [SerializeField]
    private UnityEvent openEvent;
    [SerializeField]
    private UnityEvent closeEvent;

    public void OpenConfirmationPopup()
    {
        StartCoroutine(OpenConfirmationPopupCoroutine());
    }

    public void CloseConfirmationPopup()
    {
        StartCoroutine(CloseConfirmationPopupCoroutine());
    }

    protected virtual IEnumerator OpenConfirmationPopupCoroutine()
    {
        openEvent.Invoke();
        menuToHide.Close(true);
        // This is polled once per frame, so the popup opens only after menuToHide reports
        // isClosing as false.
        while (menuToHide.isClosing)
        {
            yield return null;
        }
        confirmationPopup.Open(true);
    }

    protected virtual IEnumerator CloseConfirmationPopupCoroutine()
    {
        confirmationPopup.Close(true);
        while (confirmationPopup.isClosing)
        {
            yield return null;
        }
        menuToHide.Open(true);
        closeEvent.Invoke();
    }
}
