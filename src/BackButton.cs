/*
 * Clicks its Button when the shared UIInput cancel event fires, but only while this component is
 * enabled, enableOnCancel is set and the button is interactable.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackButton : MonoBehaviour
{
    private Button button;
    public bool enableOnCancel = true;

    private void Awake()
    {
        button = GetComponent<Button>();
    }

    protected virtual void OnEnable()
    {
        UIInput.OnCancel += OnCancel;
    }

    protected virtual void OnDisable()
    {
        UIInput.OnCancel -= OnCancel;
    }

    public void OnCancel()
    {
        if (enableOnCancel && button.interactable)
        {
            button.onClick.Invoke();
        }
    }
}
