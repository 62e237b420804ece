/*
 * Opens and closes one menu panel in two phases. Open activates the GameObject, sets isOpen and
 * fires openEvent, then OpenCoroutine runs or skips the MenuAnimator, and OnOpen enables the
 * selectables and restores a selection. Close saves the selection and disables the selectables at
 * once; CloseCoroutine then animates out, and OnClose deactivates the object and fires closeEvent.
 * isOpening and isClosing stay true while the coroutines run, and MenuControllerBase waits on
 * them. Initialize comes before first use, since it gathers and disables the selectables.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuBase : MonoBehaviour
{
    [SerializeField]
    protected GameObject firstObjectSelected;

    /// <summary>
    /// When set, Initialize replaces the selectables array with every Selectable found under this
    /// object.
    /// </summary>
    [SerializeField]
    protected bool getSelectables;

    [SerializeField]
    protected Selectable[] selectables;

    [SerializeField]
    protected MenuAnimator menuAnimator;

    [SerializeField]
    protected UnityEngine.Events.UnityEvent openEvent;

    [SerializeField]
    protected UnityEngine.Events.UnityEvent closeEvent;

    /// <summary>
    /// When false, Close leaves currentSelectedObject unchanged, so reopening returns to the
    /// earlier or first object.
    /// </summary>
    [SerializeField]
    protected bool saveCurrentSelectedObject = true;

    [HideInInspector]
    public bool isOpen;

    [HideInInspector]
    public bool isOpening;

    [HideInInspector]
    public bool isClosing;

    /// <summary>
    /// Object to select on the next open; Close fills it from UIInput.lastSelectedGameObject, and
    /// it is checked before use.
    /// </summary>
    [HideInInspector]
    public GameObject currentSelectedObject;


    public virtual void Initialize()
    {
        this.isOpen = false;
        this.isOpening = false;
        this.isClosing = false;

        if (this.getSelectables)
        {
            this.selectables = this.GetComponentsInChildren<Selectable>();
        }

        this.EnableSelectables(false);
    }

    public virtual void Open(bool animate)
    {
        // Activation must come first, because the StartCoroutine below needs an active GameObject.
        this.gameObject.SetActive(true);

        this.isOpen = true;
        this.openEvent.Invoke();

        this.StartCoroutine(OpenCoroutine(animate));
    }
    public virtual void Close(bool animate)
    {
        // The selection is saved first, then the selectables are disabled at once so the closing
        // menu takes no more interaction.
        this.SaveCurrentSelectedObject();

        this.isOpen = false;
        this.EnableSelectables(false);

        // Like Open, this starts a coroutine and so needs the GameObject to be active.
        this.StartCoroutine(CloseCoroutine(animate));
    }

    protected virtual void OnOpen()
	{
        this.EnableSelectables(true);
        // A selection is restored only when firstObjectSelected is set.
        if (this.firstObjectSelected != null)
		{
            this.SelectFirstGameObject();
        }

        this.isOpening = false;
    }
    protected virtual void OnClose(bool animate)
    {
        this.gameObject.SetActive(false);

        this.isClosing = false;
        this.closeEvent.Invoke();
    }

    public void SaveCurrentSelectedObject()
    {
        if (this.saveCurrentSelectedObject)
        {
            this.currentSelectedObject = UIInput.lastSelectedGameObject;
        }
    }

    public virtual void EnableSelectables(bool interactable)
    {
        for (int i = 0; i < this.selectables.Length; i++)
        {
            if (this.selectables[i] != null)
            {
                this.selectables[i].interactable = interactable;
            }
        }
    }

    protected virtual IEnumerator OpenCoroutine(bool animate)
    {
        this.isOpening = true;

        if (animate)
		{
            if (this.menuAnimator != null)
			{
                this.menuAnimator.Animate(true, false);
                // Polls the flag that MenuAnimator sets once its final state is applied.
                while (!this.menuAnimator.animationFinished)
                {
                    yield return null;
                }
            }
		}
		else
		{
            if (this.menuAnimator != null)
            {
                this.menuAnimator.Animate(true, true);
            }
            // Without animation, OnOpen still waits one frame, so isOpening is true for at least a
            // frame; with animation but no animator, OnOpen runs at once.
            yield return null;
        }


        this.OnOpen();
    }

    protected virtual IEnumerator CloseCoroutine(bool animate)
    {
        this.isClosing = true;

        if (animate)
        {
            if (this.menuAnimator != null)
            {
                this.menuAnimator.Animate(false, false);
                while (!this.menuAnimator.animationFinished)
                {
                    yield return null;
                }
            }
        }
        else
        {
            if (this.menuAnimator != null)
            {
                this.menuAnimator.Animate(false, true);
            }
            yield return null;
        }

        // OnClose always gets true here, whatever animate was, and MenuControllerBase passes it on
        // to its parent's Open.
        this.OnClose(true);
    }

    public void SelectFirstGameObject()
    {
        // Clearing first makes the next SetSelectedGameObject send select events even when the
        // same object is chosen again.
        EventSystem.current.SetSelectedGameObject(null);

        if (this.currentSelectedObject == null)
        {
            this.currentSelectedObject = this.firstObjectSelected;
        }

        this.currentSelectedObject = this.ValidateCurrentSelectedObject();

        EventSystem.current.SetSelectedGameObject(this.currentSelectedObject);
    }
    private GameObject ValidateCurrentSelectedObject()
	{
        // An inactive object, an object with no Selectable or a non-interactable one each fall
        // back to the first usable entry of selectables, which can be null and leave nothing
        // selected.
        if (!this.currentSelectedObject.activeInHierarchy)
		{
            return this.GetFirstSelectableAvailable();
		}

        Selectable selectable = this.currentSelectedObject.GetComponent<Selectable>();
        if (selectable == null)
        {
            return this.GetFirstSelectableAvailable();
        }

        if (!selectable.interactable)
		{
            return this.GetFirstSelectableAvailable();
		}

        return this.currentSelectedObject;
    }
    protected virtual GameObject GetFirstSelectableAvailable()
    {
        // Array order sets priority; null entries are skipped here, as in
        // EnableSelectables.
        for (int i = 0; i < this.selectables.Length; i++)
        {
            if (this.selectables[i] != null && this.selectables[i].interactable && this.selectables[i].gameObject.activeInHierarchy)
            {
                return this.selectables[i].gameObject;
            }
        }

        return null;
    }
}
