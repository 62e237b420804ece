/*
 * Highlights a selector row and manages its arrow DirectionButtons. Each frame, Update checks
 * whether the selected object is this row or one of its buttons. When that changes, it starts a
 * coroutine that fades graphic between normalColor and highlightedColor. OnCurrentControllerChange
 * runs on enable and on each UIInput controller change, and decides what is interactable: with a
 * mouse only the buttons are, and without one the row is, while the buttons follow its selection
 * or hover through the pointer and select handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;

public class HorizontalSelector : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
{

    [SerializeField]
    private Selectable selectable;

    [SerializeField]
    private DirectionButton[] directionButtons;

    [SerializeField]
    private Graphic graphic;


    [SerializeField]
    private Color normalColor;
    [SerializeField]
    private Color highlightedColor;


    [SerializeField]
    private float changeColorDuration;

    /// <summary>
    /// Last mode reported by UIInput; the pointer and select handlers do nothing while it is true.
    /// </summary>
    private bool isMouse;

    /// <summary>
    /// Target of the latest fade, not the visible colour. It is set when a fade starts, so Update
    /// starts only one fade per change.
    /// </summary>
    private bool previouslyHighLighted;
    /// <summary>
    /// Colour last written by a fade, so a reversed fade carries on from the middle of the blend
    /// instead of jumping.
    /// </summary>
    private Color currentColor;
    private Coroutine changeColorCoroutine;


    private void Awake()
	{

    }

    private void OnEnable()
	{
        this.changeColorCoroutine = null;
        this.previouslyHighLighted = false;
        this.graphic.color = this.normalColor;
        this.currentColor = this.normalColor;
        UIInput.OnCurrentControllerChange += this.OnCurrentControllerChange;
        // Applies the current mode at once instead of waiting for the next change event.
        this.OnCurrentControllerChange(UIInput.mouseWasActive);
    }

    private void OnDisable()
    {
        UIInput.OnCurrentControllerChange -= this.OnCurrentControllerChange;
    }

    private void Update()
	{
        bool highLighted = this.CheckIfHighLighted();
        if (!this.previouslyHighLighted)
		{
            if (highLighted)
			{
                if (this.changeColorCoroutine != null)
				{
                    // A running fade can be cut off, because the new fade starts from
                    // currentColor.
                    this.StopCoroutine(this.changeColorCoroutine);
				}
                this.changeColorCoroutine = this.StartCoroutine(this.ChangeColorCoroutine(true));
            }
        }
        else
		{
            if (!highLighted)
			{
                if (this.changeColorCoroutine != null)
                {
                    this.StopCoroutine(this.changeColorCoroutine);
                }
                this.changeColorCoroutine = this.StartCoroutine(this.ChangeColorCoroutine(false));
            }
        }
    }

    private bool CheckIfHighLighted()
	{
        GameObject currentSelectedGameObject = EventSystem.current.currentSelectedGameObject;
        if (currentSelectedGameObject == null)
		{
            return false;
		}

		// Selecting an arrow counts as selecting the row, so the highlight stays while the arrows
		// are used.
		for (int i = 0; i < this.directionButtons.Length; i++)
		{
            if (currentSelectedGameObject == this.directionButtons[i].gameObject)
			{
                return true;
			}
		}

		if (currentSelectedGameObject == this.gameObject)
		{
			return true;
		}

        return false;
	}


	#region CONTROLLER CHANGES
	public void OnCurrentControllerChange(bool _isMouse)
	{
		this.isMouse = _isMouse;

		if (this.isMouse)
		{
			for (int i = 0; i < this.directionButtons.Length; i++)
			{
				this.directionButtons[i].SetButtonInteractable(true);
			}
			// With a mouse the row itself is not interactable, so only its arrow buttons take
			// clicks.
			this.selectable.interactable = false;
		}
		else
		{
			bool highlighted = false;

			//If I was selected, select me again
			if (UIInput.lastSelectedGameObject == this.gameObject)
			{
				highlighted = true;
			}
			//If any of my direction buttons were selected, select me again
			else
			{
                for (int i = 0; i < this.directionButtons.Length; i++)
                {
                    if (UIInput.lastSelectedGameObject == this.directionButtons[i].gameObject)
                    {
                        highlighted = true;
                        break;
                    }
                }
            }

			if (highlighted)
			{
                // Focus moves to the row even if an arrow was selected last, and the arrows are
                // then enabled for direction input.
                EventSystem.current.SetSelectedGameObject(this.gameObject);
                for (int i = 0; i < this.directionButtons.Length; i++)
                {
                    this.directionButtons[i].SetButtonInteractable(true);
                }
            }
			else
			{
                // When the row was not selected last, its arrows stay disabled until OnSelect or
                // OnPointerEnter enables them.
                for (int i = 0; i < this.directionButtons.Length; i++)
                {
                    this.directionButtons[i].SetButtonInteractable(false);
                }
            }


            this.selectable.interactable = true;
			// The colour is set instantly here, with no fade and no update to currentColor.
			if (EventSystem.current.currentSelectedGameObject == this.gameObject)
			{
				this.graphic.color = this.highlightedColor;
			}
			else
			{
				this.graphic.color = this.normalColor;
			}
		}
	}
	#endregion

	#region MOUSE EVENTS
	public void OnPointerEnter(PointerEventData eventData)
	{
		if (this.isMouse)
		{
			return;
		}

        for (int i = 0; i < this.directionButtons.Length; i++)
        {
            this.directionButtons[i].SetButtonInteractable(true);
        }
    }
	#endregion

	#region JOYSTICK EVENTS
	public void OnSelect(BaseEventData eventData)
	{
        if (this.isMouse)
		{
            return;
		}

        for (int i = 0; i < this.directionButtons.Length; i++)
        {
            this.directionButtons[i].SetButtonInteractable(true);
        }
    }

    /// <summary>
    /// Outside mouse mode, hovering or selecting the row enables the arrows, and leaving either
    /// disables them.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        if (this.isMouse)
        {
            return;
        }

        for (int i = 0; i < this.directionButtons.Length; i++)
        {
            this.directionButtons[i].SetButtonInteractable(false);
        }
    }

    public void OnDeselect(BaseEventData eventData)
	{
        if (this.isMouse)
		{
            return;
		}

        for (int i = 0; i < this.directionButtons.Length; i++)
        {
            this.directionButtons[i].SetButtonInteractable(false);
        }
    }
    #endregion

    private IEnumerator ChangeColorCoroutine(bool highLighted)
	{
        this.previouslyHighLighted = highLighted;

        // Starts from currentColor, not from the graphic's colour, which OnCurrentControllerChange
        // may have set directly.
        Color startColor = this.currentColor;
        Color endColor;
        if (highLighted)
		{
            endColor = this.highlightedColor;
		}
		else
		{
            endColor = this.normalColor;
		}

        float timer = 0;

        while (timer < 1)
		{
            yield return null;

            // The first write comes one frame after start, with timer 0. For example,
            // changeColorDuration 0.2 at 60 fps adds about 0.083 per frame and finishes in about
            // 12 frames.
            this.currentColor = Color.Lerp(startColor, endColor, timer);
            this.graphic.color = this.currentColor;

            // Unscaled time keeps the fade running while timeScale is 0.
            timer = timer + (Time.unscaledDeltaTime / this.changeColorDuration);
        }

        // Snaps to the exact end colour, because the last lerp ran with timer below 1.
        this.currentColor = endColor;
        this.graphic.color = this.currentColor;

        // A null handle tells Update that no fade needs stopping.
        this.changeColorCoroutine = null;
	}
}
