/*
 * One player's panel in the ship selection menu: a horizontal carousel of ship images, an opened
 * browsing view and a closed ready view, driven by a Rewired player's UI actions or by pointer
 * drags and buttons. Initialize builds one image per weapon data entry; Open binds the Rewired
 * player, darkens locked ships and runs the intro, which enables interaction at its end. Each left
 * or right step shifts every ship by shipsSpacing and fades it by its distance from the center;
 * confirming an unlocked ship runs the close animation, which records the choice in the parent
 * ShipSelection and sets ready. Cancelling while ready reopens the panel and cancels the pending
 * start. The inAnimation, ready and blockIsInteractable flags gate the input handlers.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Rewired;

public class ShipSelectionBlock : MonoBehaviour, IDragHandler, IBeginDragHandler
{
	[SerializeField]
	private TextMeshProUGUI playerName;
	[SerializeField]
	private TextMeshProUGUI controllerName;

	[SerializeField]
	private Image shipImage;
	[SerializeField]
	private RectTransform shipsParent;
	/// <summary>
	/// Seconds for one carousel step; the lock icon fade uses the same duration.
	/// </summary>
	[SerializeField]
	private float scrollDuration;
	/// <summary>
	/// Horizontal gap between neighbouring ships; ship i starts at i * shipsSpacing, so the
	/// selected ship sits at x 0.
	/// </summary>
	[SerializeField]
	private float shipsSpacing;
	/// <summary>
	/// Distance from x 0 at which a ship becomes fully transparent.
	/// </summary>
	[SerializeField]
	private float alphaDistance;

	[SerializeField]
	private GameObject gameObjectOpened;
	[SerializeField]
	private GameObject gameObjectClosed;
	[SerializeField]
	private CanvasGroup canvasGroupOpened;
	[SerializeField]
	private CanvasGroup canvasGroupClosed;
	/// <summary>
	/// The inspector sizes of these two rects become the opened and closed target sizes; both rects
	/// are resized together during animations.
	/// </summary>
	[SerializeField]
	private RectTransform rectTransformOpended;
	[SerializeField]
	private RectTransform rectTransformClosed;

	[SerializeField]
	private GameObject readyTextGameobject;

	[SerializeField]
	private float openCloseDuration;
    [SerializeField]
	private CanvasGroup lockCanvasGroup;

    [SerializeField]
	private TextMeshProUGUI selectText;
	[SerializeField]
	private Button selectButton;
	[SerializeField]
	private GraphicRaycaster graphicRaycaster;
	[SerializeField]
	private Button arrowButtonRight;
	[SerializeField]
	private Button arrowButtonLeft;
	[SerializeField]
	private Image arrowRight;
	[SerializeField]
	private Image arrowLeft;

	[SerializeField]
	private SoundData openSound;
    [SerializeField]
    private SoundData submitSound;
    [SerializeField]
    private SoundData cancelSound;

    [SerializeField]
	private SoundData goRightSound;
	[SerializeField]
	private SoundData goLeftlSound;

	/// <summary>
	/// Indexed by shipIndex, so it needs one entry per ship.
	/// </summary>
	[SerializeField]
	private SoundData[] voiceSounds;

	private int playerIndex;

	/// <summary>
	/// Index of the centered ship, kept between 0 and shipsCount - 1.
	/// </summary>
	private int shipIndex;
	private int shipsCount;

	private ShipSelection shipSelection;

	private Image[] shipImages;
	private RectTransform[] ships;

	private int darkenID;

	/// <summary>
	/// Set only after the close animation finishes; ShipSelection reads it to decide when to start
	/// and whether GoBack may leave.
	/// </summary>
	[HideInInspector]
	public bool ready;

	private Vector2 sizeOpended;
	private Vector2 sizeClosed;
	/// <summary>
	/// Size shared by both rects; each animation starts from it, so a reversal continues from where
	/// the last one stopped.
	/// </summary>
	private Vector2 currentSize;

    /// <summary>
    /// Unlock state currently shown by the lock icon; AnimatelockCoroutine compares against it so
    /// it only fades on a change.
    /// </summary>
    private bool currentUnlocked;

    private bool inAnimation;

	private Vector2 startingDragPosition;
	private Color arrowColorOn;
	private Color arrowColorOff;

	[HideInInspector]
	public bool blockIsInteractable;

	private Player rewiredPlayer;
	/// <summary>
	/// True when one player uses the Rewired system player instead of a per-player one.
	/// </summary>
	private bool solo;

	/// <summary>
	/// Runs once per block; clones shipImage as a template for each ship, caches target sizes and
	/// arrow colors, then hides the block until Open.
	/// </summary>
	public void Initialize(int index, ShipSelection _shipSelection)
	{
		playerIndex = index;
		shipSelection = _shipSelection;

		shipsCount = MainManager.instance.playerWeaponDatas.Length;
		ships = new RectTransform[shipsCount];
		shipImages = new Image[shipsCount];

		for (int i = 0; i < shipsCount; i++)
		{
			Image auxShipImage = Instantiate(shipImage, shipsParent);
			auxShipImage.sprite = MainManager.instance.playerWeaponDatas[i].sprite;
			auxShipImage.material = MainManager.instance.playerWeaponDatas[i].uiMaterial;
			auxShipImage.SetNativeSize();
			shipImages[i] = auxShipImage;
			ships[i] = auxShipImage.rectTransform;
		}

		darkenID = Shader.PropertyToID("_Darken");

		sizeOpended = rectTransformOpended.sizeDelta;
		sizeClosed = rectTransformClosed.sizeDelta;

		arrowColorOn = arrowRight.color;
		// The off color is the on color at half alpha.
		arrowColorOff = arrowColorOn;
		arrowColorOff.a = 0.5f;

		gameObject.SetActive(false);
	}

	/// <summary>
	/// rewiredPlayer is null until the first Open, which assigns it before activating the object,
	/// so enabling subscribes to that player's UI actions and disabling removes them.
	/// </summary>
	private void OnEnable()
	{
		if (rewiredPlayer == null)
			return;

		rewiredPlayer.AddInputEventDelegate(OnHorizontalActive, UpdateLoopType.Update, InputActionEventType.AxisActive, "UIHorizontal");

		rewiredPlayer.AddInputEventDelegate(OnSubmit, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "UISubmit");

		rewiredPlayer.AddInputEventDelegate(OnCancel, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "UICancel");
	}

	private void OnDisable()
	{
		if (rewiredPlayer == null)
			return;

		rewiredPlayer.RemoveInputEventDelegate(OnHorizontalActive);
		rewiredPlayer.RemoveInputEventDelegate(OnSubmit);
		rewiredPlayer.RemoveInputEventDelegate(OnCancel);
	}

	public void Open(float delay)
	{
		playerName.text = LocalizationManager.instance.GetLocalizedText("player", LocalizedTextType.Generic) + " " + (playerIndex + 1);

		if (shipSelection.GetCurrentPlayersCount() <= 1)
		{
			rewiredPlayer = ReInput.players.SystemPlayer;
			solo = true;
		}
		else
		{
			rewiredPlayer = RewiredManager.instance.rewiredPlayers[playerIndex];
			solo = false;
		}

		for (int i = 0; i < shipsCount; i++)
		{
			//set the bw or color the ship image depending of the unlocked order array
			if (shipSelection.ships[i])
			{
				shipImages[i].material.SetFloat(darkenID, 1);
			}
			else
			{
				shipImages[i].material.SetFloat(darkenID, 0.15f);
			}

			// Uses positions from the previous session; the intro coroutine lays the ships out
			// again after its delay.
			SetShipAlpha(shipImages[i], ships[i].anchoredPosition.x);
		}

		gameObject.SetActive(true);
		ready = false;
		blockIsInteractable = false;

        // ShipSelection.Open clamps the player count to the leading non-null slots, so this slot
        // holds a controller.
        Controller controller = RewiredManager.instance.controllers[playerIndex];

		// Joystick and custom controller names are shown as is; other types use their name as a
		// localization key.
		if (controller.type == ControllerType.Joystick || controller.type == ControllerType.Custom)
		{
            controllerName.text = controller.name;
		}
		else
		{
            controllerName.text = LocalizationManager.instance.GetLocalizedText(controller.name, LocalizedTextType.Generic);
		}

		// Pointer input (raycaster for drags, select button) is enabled only when this player has
		// a mouse.
		if (rewiredPlayer.controllers.hasMouse)
		{
			graphicRaycaster.enabled = true;
			selectButton.interactable = true;
		}
		else
		{
			graphicRaycaster.enabled = false;
			selectButton.interactable = false;
		}

		SetColor();

		StartCoroutine(InitialOpenAnimationCoroutine(delay));
	}

	private void SetColor()
	{
		Color color = MainManager.instance.playersColors.colors[playerIndex];
		// The template image is tinted too, as it is the ship shown in the closed view.
		shipImage.color = color;

		for (int i = 0; i < shipsCount; i++)
		{
			shipImages[i].color = color;
		}

		playerName.color = new Color(color.r, color.g, color.b, 0.5f);
	}

	/// <summary>
	/// Moves the index first so AnimatelockCoroutine sees the new ship; at either end the step is
	/// undone and the method returns with no sound or movement, e.g. right at the last ship raises
	/// shipIndex to shipsCount and resets it to shipsCount - 1.
	/// </summary>
	public void ChangeShip(bool right)
	{
		if (right)
		{
			shipIndex++;

			if (shipIndex >= shipsCount)
			{
				shipIndex = shipsCount - 1;
				return;
			}
		}
		else
		{
			shipIndex--;

			if (shipIndex < 0)
			{
				shipIndex = 0;
				return;
			}
		}

		MoveShips(right);
	}

	private void Submit()
	{
		ready = true;
		// playersShips is sized to the player count, and only blocks below that count are opened,
		// so playerIndex is in range.
		shipSelection.playersShips[playerIndex] = shipIndex;
		shipSelection.Submit();
	}

	private void Cancel()
	{
		ready = false;
		shipSelection.Cancel();
    }

	private void OnHorizontalActive(InputActionEventData data)
	{
		if (inAnimation || ready || !blockIsInteractable)
			return;

		// In multiplayer a player with a mouse moves the carousel only by pointer.
		if (rewiredPlayer.controllers.hasMouse && !solo)
			return;

		// The axis event repeats while held; the inAnimation check above limits it to one step per
		// finished scroll.
		if (data.GetAxis() > 0)
		{
			ChangeShip(true);
		}
		else
		{
			ChangeShip(false);
        }
	}

	private void OnSubmit(InputActionEventData data)
	{
		if (inAnimation || !blockIsInteractable)
			return;

		// A mouse press here can only reopen a ready block; choosing by mouse goes through Select.
		IList<InputActionSourceData> sources = data.GetCurrentInputSources();
		for (int i = 0; i < sources.Count; i++)
		{
			if (sources[i].controllerType == ControllerType.Mouse)
			{
				if (ready)
					OpenAnimation();

				return;
			}
		}

		// A non-mouse press on a ready block does nothing, and a locked ship is refused.
		if (!ready)
		{
			if (!shipSelection.ships[shipIndex])
				return;

			CloseAnimation();
		}
	}

	private void OnCancel(InputActionEventData data)
	{
		if (inAnimation || !blockIsInteractable)
			return;

		// When not ready this asks the parent to leave, which it refuses while any block is ready.
		if (!ready)
		{
			shipSelection.GoBack();
		}
		else
		{
			OpenAnimation();
        }
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		if (ready || !blockIsInteractable)
			return;

		startingDragPosition = eventData.position;
	}

	public void OnDrag(PointerEventData eventData)
	{
		if (inAnimation || ready || !blockIsInteractable)
			return;

		// Measured from the drag start, not per frame, so a held offset past 2 pixels steps again
		// each time a scroll finishes; dragging left shows the next ship.
		float deltaX = eventData.position.x - startingDragPosition.x;
		if (deltaX < -2f)
		{
			ChangeShip(true);
		}
		else if (deltaX > 2)
		{
			ChangeShip(false);
		}
	}

	public void Right()
	{
		if (inAnimation || ready || !blockIsInteractable)
			return;

		ChangeShip(true);
	}

	public void Left()
	{
		if (inAnimation || ready || !blockIsInteractable)
			return;

		ChangeShip(false);
	}

	public void Select()
	{
		if (inAnimation || ready || !blockIsInteractable)
			return;

		CloseAnimation();
	}

	private void SetShipAlpha(Image image, float position)
	{
		// Alpha falls linearly from 1 at x 0 to 0 at alphaDistance on either side, e.g. with
		// alphaDistance 300, x 150 gives 0.5 and x -450 clamps to 0.
		float t = Mathf.Clamp01(1f - Mathf.Abs(position / alphaDistance));
		Color c = image.color;
		c.a = t;
		image.color = c;
	}

	private void MoveShips(bool right)
	{
		inAnimation = true;

		if (right)
			SoundPlayer.instance.PlaySound(goRightSound);
		else
			SoundPlayer.instance.PlaySound(goLeftlSound);

		StartCoroutine(MoveShipsCoroutine(right));
	}

	/// <summary>
	/// Every ship shifts by one spacing; moving right slides them left so the next ship lands at x
	/// 0. The loop exits once t reaches 1 without drawing that frame, so final positions are
	/// snapped afterwards.
	/// </summary>
	private IEnumerator MoveShipsCoroutine(bool right)
	{
		inAnimation = true;

		Vector2[] startPositions = new Vector2[shipsCount];
		Vector2[] endPositions = new Vector2[shipsCount];

		if (right)
		{
			for (int i = 0; i < shipsCount; i++)
			{
				startPositions[i] = ships[i].anchoredPosition;
				endPositions[i] = new Vector2(startPositions[i].x - shipsSpacing, 0);
			}
		}
		else
		{
			for (int i = 0; i < shipsCount; i++)
			{
				startPositions[i] = ships[i].anchoredPosition;
				endPositions[i] = new Vector2(startPositions[i].x + shipsSpacing, 0);
			}
		}

        // The lock icon fade runs alongside the scroll over the same duration.
        StartCoroutine(AnimatelockCoroutine());

        float t = 0;
		while (t < 1)
		{
			for (int i = 0; i < ships.Length; i++)
			{
				ships[i].anchoredPosition = Vector2.Lerp(startPositions[i], endPositions[i], t);

				SetShipAlpha(shipImages[i], ships[i].anchoredPosition.x);
			}

			yield return null;

			t += Time.unscaledDeltaTime / scrollDuration;
		}

		for (int i = 0; i < ships.Length; i++)
		{
			ships[i].anchoredPosition = endPositions[i];
		}

		SetupArrowsButtons();

		inAnimation = false;
	}

	private void OpenAnimation()
	{
		SoundPlayer.instance.PlaySound(cancelSound);

		StartCoroutine(OpenAnimationCoroutine());
    }
    
    private IEnumerator OpenAnimationCoroutine()
    {
        inAnimation = true;

        // Clears ready and stops any pending game start before the view changes.
        Cancel();

        readyTextGameobject.SetActive(false);

        gameObjectOpened.SetActive(true);
        gameObjectClosed.SetActive(true);

        Vector2 startSize = currentSize;
        float t = 0;
        while(t < 1f)
        {
            // Smoothstep ease 3t² - 2t³, e.g. t 0.25 gives 0.15625 and t 0.5 gives 0.5.
            float factor = t * t * (3f - 2f * t);

            currentSize = Vector2.Lerp(startSize, sizeOpended, factor);
            rectTransformOpended.sizeDelta = currentSize;
            rectTransformClosed.sizeDelta = currentSize;

            canvasGroupOpened.alpha = factor;
            canvasGroupClosed.alpha = 1f - factor;
            
            yield return null;
            
            t += Time.unscaledDeltaTime / openCloseDuration;
        }

        rectTransformOpended.sizeDelta = sizeOpended;
        rectTransformClosed.sizeDelta = sizeOpended;
        canvasGroupOpened.alpha = 1;
        canvasGroupClosed.alpha = 0;

        // Both views stay active during the cross-fade; only the opened one remains afterwards.
        gameObjectClosed.SetActive(false);
        
        inAnimation = false;
    }

    private void CloseAnimation()
    {
		SoundPlayer.instance.PlaySound(submitSound);

		StartCoroutine(CloseAnimationCoroutine());
    }
    
    private IEnumerator CloseAnimationCoroutine()
    {
        inAnimation = true;

		// Copies the chosen ship into the template image shown in the closed view.
		shipImage.sprite = MainManager.instance.playerWeaponDatas[shipIndex].sprite;
		shipImage.material = MainManager.instance.playerWeaponDatas[shipIndex].uiMaterial;
		shipImage.SetNativeSize();

		readyTextGameobject.SetActive(false);

        gameObjectOpened.SetActive(true);
        gameObjectClosed.SetActive(true);
        
        Vector2 startSize = currentSize;
        float t = 0;
        while(t < 1f)
        {
            float factor = t * t * (3f - 2f * t);

            currentSize = Vector2.Lerp(startSize, sizeClosed, factor);
            rectTransformOpended.sizeDelta = currentSize;
            rectTransformClosed.sizeDelta = currentSize;

            canvasGroupOpened.alpha = 1f - factor;
            canvasGroupClosed.alpha = factor;
            
            yield return null;
            
            t += Time.unscaledDeltaTime / openCloseDuration;
        }

        rectTransformOpended.sizeDelta = sizeClosed;
        rectTransformClosed.sizeDelta = sizeClosed;
        canvasGroupOpened.alpha = 0;
        canvasGroupClosed.alpha = 1;

        gameObjectOpened.SetActive(false);
        
        readyTextGameobject.SetActive(true);

		SoundPlayer.instance.PlaySound(voiceSounds[shipIndex]);

		// Submitting only after the animation means ready, and the parent's countdown, start once
		// the closed view is fully shown.
		Submit();

		inAnimation = false;
    }

	/// <summary>
	/// Every Open resets the carousel to the first ship, grows the panel from zero height through
	/// the open animation, and only then enables interaction.
	/// </summary>
	private IEnumerator InitialOpenAnimationCoroutine(float delay)
	{
		inAnimation = true;

        gameObjectOpened.SetActive(false);
        gameObjectClosed.SetActive(false);

        arrowButtonLeft.interactable = false;
		arrowLeft.color = arrowColorOff;
		arrowButtonRight.interactable = false;
		arrowRight.color = arrowColorOff;

		// This delay uses scaled time, unlike the animation steps, which use unscaled time.
		yield return new WaitForSeconds(delay);

		currentSize = new Vector2(sizeOpended.x, 0);

        rectTransformOpended.sizeDelta = currentSize;
        rectTransformClosed.sizeDelta = currentSize;
        canvasGroupOpened.alpha = 0;
        canvasGroupClosed.alpha = 0;

        lockCanvasGroup.alpha = 0;

        shipIndex = 0;

		// Matches the lock icon alpha of 0 set above.
		currentUnlocked = true;

        SetSelectButtonInteractable();

        for (int i = 0; i < ships.Length; i++)
		{
			ships[i].anchoredPosition = new Vector2(i * shipsSpacing, 0);
			SetShipAlpha(shipImages[i], ships[i].anchoredPosition.x);
		}

		// The closed-view ship image stays hidden while the panel grows.
		shipImage.gameObject.SetActive(false);

		SoundPlayer.instance.PlaySound(openSound);

		yield return StartCoroutine(OpenAnimationCoroutine());

		shipImage.gameObject.SetActive(true);

        SetupArrowsButtons();

        blockIsInteractable = true;
        inAnimation = false;
	}

    /// <summary>
    /// Acts only when the centered ship's unlock state differs from what is shown: a locked ship
    /// fades the icon in, an unlocked one fades it out and deactivates it, and the select prompt is
    /// updated afterwards.
    /// </summary>
    private IEnumerator AnimatelockCoroutine()
    {
        bool unlocked = shipSelection.ships[shipIndex];
        if (unlocked != currentUnlocked)
        {
            currentUnlocked = unlocked;
			float t;
            if (!currentUnlocked)
            {
                lockCanvasGroup.gameObject.SetActive(true);
                t = 0;
                while(t < 1)
                {
                    lockCanvasGroup.alpha = t;
                    yield return null;
                    t += Time.unscaledDeltaTime / scrollDuration;
                }
                lockCanvasGroup.alpha = 1;
            }
            else
            {
                t = 0;
                while(t < 1)
                {
                    lockCanvasGroup.alpha = 1f - t;
                    yield return null;
                    t += Time.unscaledDeltaTime / scrollDuration;
                }
                lockCanvasGroup.alpha = 0;
                lockCanvasGroup.gameObject.SetActive(false);
            }
            SetSelectButtonInteractable();
        }
    }

    private void SetSelectButtonInteractable()
    {
        // Only a mouse player's button is toggled; the select text alpha is 0.25 for locked and
        // 0.6 for unlocked either way.
        if (rewiredPlayer.controllers.hasMouse)
		{
            if(!currentUnlocked)
            {
				selectButton.interactable = false;
                Color c = selectText.color;
                c.a = 0.25f;
                selectText.color = c;

			}
			else
			{
				selectButton.interactable = true;
				Color c = selectText.color;
				c.a = 0.6f;
				selectText.color = c;

			}
        }
        else
        {
			if (!currentUnlocked)
			{
				Color c = selectText.color;
				c.a = 0.25f;
				selectText.color = c;

			}
			else
			{
				Color c = selectText.color;
				c.a = 0.6f;
				selectText.color = c;

			}
		}
    }

	private void SetupArrowsButtons()
	{
		if (rewiredPlayer.controllers.hasMouse)
		{
            SetArrowsButtonsInteractable(true);
		}
		else
		{
			SetArrowsButtonsInteractable(false);
		}
	}

	/// <summary>
	/// Arrows dim at the carousel ends; without a mouse both buttons stay disabled but the colors
	/// still show which directions can move.
	/// </summary>
	private void SetArrowsButtonsInteractable(bool interactable)
	{
		if (interactable)
		{
			if (shipIndex <= 0)
			{
				arrowButtonRight.interactable = true;
				arrowRight.color = arrowColorOn;
				arrowButtonLeft.interactable = false;
				arrowLeft.color = arrowColorOff;
			}
			else if (shipIndex >= shipsCount - 1)
			{
				arrowButtonRight.interactable = false;
				arrowRight.color = arrowColorOff;
				arrowButtonLeft.interactable = true;
				arrowLeft.color = arrowColorOn;
			}
			else
			{
				arrowButtonRight.interactable = true;
				arrowRight.color = arrowColorOn;
				arrowButtonLeft.interactable = true;
				arrowLeft.color = arrowColorOn;
				
			}
		}
		else
		{
			arrowButtonRight.interactable = false;
			arrowButtonLeft.interactable = false;
            if (shipIndex <= 0)
			{
				arrowRight.color = arrowColorOn;
				arrowLeft.color = arrowColorOff;
			}
			else if (shipIndex >= shipsCount - 1)
			{
				arrowRight.color = arrowColorOff;
				arrowLeft.color = arrowColorOn;
			}
			else
			{
				arrowRight.color = arrowColorOn;
				arrowLeft.color = arrowColorOn;
			}
		}

	}
}
