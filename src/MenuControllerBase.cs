/*
 * A menu that hosts a row of child menus and shows one of them at a time by index. Open makes it
 * the current menu in place of its parent and goes to index 0. The GoToMenu variants close the
 * current child, wait for its isClosing to clear, then open the target. GoToParentMenu closes
 * every open child, waits for them, then closes this controller, whose OnClose reopens the parent.
 * The controller may list itself in menus, and that entry is never opened or closed as a child.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuControllerBase : MenuBase
{
    [SerializeField]
    protected bool doAnimations;

    [SerializeField]
    protected MenuBase[] menus;

    [SerializeField]
    protected MenuControllerBase parentMenuController;

    public bool isCurrentMenu;

    /// <summary>
    /// Index in menus of the child now shown; it is 0 after Initialize and after each Open.
    /// </summary>
    protected int currentIndex;

    /// <summary>
    /// Non-null while a switch runs; GoToMenu calls made during a switch are dropped, not queued.
    /// </summary>
    protected Coroutine goToMenuCoroutine;
    protected Coroutine closeMenuControllerCoroutine;


    public override void Initialize()
    {
        base.Initialize();

        for (int i = 0; i < this.menus.Length; i++)
        {
            if (this.menus[i] != this)
            {
                this.menus[i].Initialize();
            }
        }

        this.currentIndex = 0;
    }

    public override void Open(bool animate)
    {
        base.Open(animate);

        if (this.parentMenuController != null)
        {
            this.parentMenuController.isCurrentMenu = false;
        }

        this.isCurrentMenu = true;

        this.currentIndex = 0;
        this.GoToMenu(this.currentIndex, animate);
    }

    protected override void OnClose(bool animate)
    {
        // The parent opens before base.OnClose deactivates this object and fires closeEvent.
        this.parentMenuController.Open(animate);

        base.OnClose(animate);
    }

    public void SetCurrentMenu(bool _isCurrentMenu)
    {
        this.isCurrentMenu = _isCurrentMenu;
    }

    public virtual void GoToMenu(int index, bool animate)
    {
        if (this.goToMenuCoroutine == null)
		{
            this.goToMenuCoroutine = this.StartCoroutine(this.GoToMenuCoroutine(index, animate));
        }
    }
    public virtual void GoToMenuWithAnimation(int index)
    {
        if (this.goToMenuCoroutine == null)
        {
            this.goToMenuCoroutine = this.StartCoroutine(this.GoToMenuCoroutine(index, true));
        }
    }
    public virtual void GoToMenuNoAnimation(int index)
    {
        if (this.goToMenuCoroutine == null)
        {
            this.goToMenuCoroutine = this.StartCoroutine(this.GoToMenuCoroutine(index, false));
        }
    }

    public virtual void GoToParentMenu()
    {
        if (this.parentMenuController == null)
        {
            return;
        }

        if (this.closeMenuControllerCoroutine == null)
        {
            this.closeMenuControllerCoroutine = this.StartCoroutine(this.CloseMenuControllerCoroutine());
        }
    }

    private IEnumerator GoToMenuCoroutine(int index, bool animate)
    {
        MenuBase current = this.menus[this.currentIndex];
        // If current is not open, nothing is closed and the wait ends at once.
        if (current != this && current.isOpen) { current.Close(animate); }
        while (current.isClosing) { yield return null; }

        if (this.menus[index] != this)
        {
            this.menus[index].Open(animate);
        }

        // The index is updated even when the target is this controller itself, which opens
        // nothing.
        this.currentIndex = index;

        this.goToMenuCoroutine = null;
    }

    private IEnumerator CloseMenuControllerCoroutine()
    {
        for (int i = 0; i < this.menus.Length; i++)
        {
            if (this.menus[i] != this && this.menus[i].isOpen)
            {
                this.menus[i].Close(this.doAnimations);
            }
        }

        // Only animated closes are awaited; otherwise the controller starts its own close in this
        // frame, while the children finish their one-frame close.
        if (this.doAnimations)
		{
            bool value = true;
            while (value)
			{
                value = false;
                for (int i = 0; i < this.menus.Length; i++)
                {
                    if (this.menus[i].isClosing)
					{
                        value = true;
                        break;
					}
                }
                // The yield comes after the check, so at least one frame passes even when no child
                // is closing.
                yield return null;
            }
        }

        this.Close(this.doAnimations);

        this.closeMenuControllerCoroutine = null;
    }
}
