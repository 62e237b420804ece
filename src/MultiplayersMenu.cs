/*
 * Menu with one button per player slot: on open it shows only as many buttons as MainManager
 * allows players, and while enabled it rebuilds selection whenever the controller setup changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiplayersMenu : MenuBase
{
    [SerializeField] protected Button[] buttons;
    [SerializeField] protected CanvasGroup[] canvasGroups;

    private void OnEnable()
    {
        RewiredManager.OnChangeController += OnChangeController;
    }

    private void OnDisable()
    {
        RewiredManager.OnChangeController -= OnChangeController;
    }

    protected void OnChangeController()
    {
        EnableSelectables(true);
        SelectFirstGameObject();
    }

    public override void Open(bool animate)
    {
        // Runs before base.Open so the base menu works with the final set of visible buttons.
        SetButtonsActive();
        base.Open(animate);
    }

    protected void SetButtonsActive()
    {
        for(int i = 0; i < buttons.Length; i++)
        {
            // With maxPlayersCount 2 and four buttons, buttons 0 and 1 show and buttons 2 and 3
            // hide.
            if (i < MainManager.instance.maxPlayersCount)
            {
                buttons[i].gameObject.SetActive(true);
            }
            else
            {
                buttons[i].gameObject.SetActive(false);
            }
        }
    }

    protected override GameObject GetFirstSelectableAvailable()
    {
        for (int i = 0; i < buttons.Length; i++)
        {
            if (buttons[i].interactable && buttons[i].gameObject.activeInHierarchy)
                return buttons[i].gameObject;
        }

        // Null when no button is both interactable and active.
        return null;
    }
}
