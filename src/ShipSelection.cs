/*
 * Menu where each player picks a ship before a game starts. Open caps the player count at the
 * number of leading non-null controller slots, sizes playersShips to match and opens one
 * ShipSelectionBlock per player with staggered delays. Each block writes its choice into
 * playersShips and calls Submit; once every active block is ready, a coroutine waits 1.5 real-time
 * seconds and starts the game, while Cancel stops that pending start. A controller change calls
 * GoBack, which leaves the menu only when no block is ready.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ShipSelection : MenuBase
{
	[SerializeField]
	private ShipSelectionBlock[] shipSelectionBlocks;
	[SerializeField]
	private Button backButton;

	[HideInInspector]
	public int[] playersShips;
	[HideInInspector]
	public bool[] ships;

	private int currentPlayersCount;

	private Coroutine submitCoroutine;

	public override void Initialize()
	{
		base.Initialize();

		// Sets up the first four blocks, so shipSelectionBlocks needs at least four entries.
		for (int i = 0; i < 4; i++)
		{
			shipSelectionBlocks[i].Initialize(i, this);
		}
	}

	private void OnEnable()
	{
		RewiredManager.OnChangeController += OnChangeController;
	}

	private void OnDisable()
	{
		RewiredManager.OnChangeController -= OnChangeController;
	}

	private void OnChangeController()
	{
		GoBack();
	}

	public override void Open(bool animate)
	{
		base.Open(animate);

		// Unlock flags by ship index; blocks read this array to darken locked ships and refuse
		// them.
		ships = SaveManager.instance.progression.ships;

		currentPlayersCount = MainManager.instance.playersCount;

		MainManager.instance.playersColors.Setup();

		// Stays int.MaxValue when no slot is empty, so the clamp below only limits the count when
		// there is a gap, e.g. controllers [c, c, null, c] with 4 players gives 2.
		int firstFreeControllersCount = int.MaxValue;
		for (int i = 0; i < RewiredManager.instance.controllers.Length; i++)
		{
			if (RewiredManager.instance.controllers[i] == null)
			{
				firstFreeControllersCount = i;
				break;
			}
		}

		currentPlayersCount = Mathf.Clamp(currentPlayersCount, 0, firstFreeControllersCount);

		playersShips = new int[currentPlayersCount];

		// Every block is hidden first so one left over from a larger earlier player count does not
		// stay visible.
		for (int i = 0; i < shipSelectionBlocks.Length; i++)
		{
			shipSelectionBlocks[i].gameObject.SetActive(false);
		}

		for (int i = 0; i < currentPlayersCount; i++)
		{
			// Each block opens 0.1 s after the previous one.
			shipSelectionBlocks[i].Open(i * 0.1f);
		}
	}

	public void Submit()
	{
		bool submited = true;
        for (int i = 0; i < currentPlayersCount; i++)
		{
			if(!shipSelectionBlocks[i].ready)
			{
				submited = false;
				break;
			}
		}

		if(submited)
		{
			// Restarting the countdown keeps at most one pending game start.
			if (submitCoroutine != null)
				StopCoroutine(submitCoroutine);
			submitCoroutine = StartCoroutine(SubmitCoroutine());
		}
	}

	public void GoBack()
	{
		// Any ready block blocks leaving the menu.
		for (int i = 0; i < currentPlayersCount; i++)
		{
			if (shipSelectionBlocks[i].ready)
				return;
		}

		backButton.onClick.Invoke();
	}

	public void Cancel()
	{
		if (submitCoroutine != null)
			StopCoroutine(submitCoroutine);
	}

	public int GetCurrentPlayersCount()
	{
		return currentPlayersCount;
	}

	private IEnumerator SubmitCoroutine()
	{
		// Real time keeps the wait running even when Time.timeScale is 0.
		yield return new WaitForSecondsRealtime(1.5f);

		for (int i = 0; i < currentPlayersCount; i++)
		{
			// Blocks stop taking input once the game is being started.
			shipSelectionBlocks[i].blockIsInteractable = false;
		}

		MainManager.instance.playersCount = currentPlayersCount;
		MainManager.instance.StartGame(playersShips);

		submitCoroutine = null;
	}
}
