/*
 * Runs the in-game UI: it creates one PlayerUI per player, toggles pause, opens the end screen and
 * plays each boss intro. Pause state lives in GameManager.instance.gamePaused, and each transition
 * changes player inputs, game time and the time counter together. A pause transition is held in
 * openPauseMenuCoroutine until it ends, so only one runs at a time. Initialize must run before the
 * input events are subscribed, because the component stays disabled until then.
 */
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class InGameUIManager : MenuControllerBase
{
	public static InGameUIManager instance;

	public PlayerUI[] playerUIs;

	[SerializeField]
	private TimeCounterUI timeCounterUI;

	[SerializeField]
	private UIBorders uiBorders;

	[SerializeField]
	private PlayerUI playerUIPrefab;

	[SerializeField]
	private EndGameUI endGameUI;

	[SerializeField]
	private GameObject backgroundGameObject;

	[SerializeField]
	private LayoutElement backgroundShadowLayoutElement;

	[SerializeField]
	private CanvasGroup backgroundCanvasGroup;

	[SerializeField]
	private GameObject SaveFeedBackGameObject;

	[SerializeField]
	private SoundData openPauseSound;

	[SerializeField]
	private SoundData closePauseSound;

	private Coroutine openPauseMenuCoroutine;

	private Coroutine bossStartCoroutine;

	private StringBuilder timeBonusStringBuilder;

	/// <summary>
	/// Turning the component off in Awake stops OnEnable from running, so the input and overlay
	/// handlers stay unsubscribed until Initialize sets enabled back to true.
	/// </summary>
	private void Awake()
	{
		enabled = false;
	}

	public override void Initialize()
	{
		base.Initialize();
		instance = this;
		currentIndex = 0;
		timeCounterUI.gameObject.SetActive(SaveManager.instance.preferences.showTimeCounter);
		timeCounterUI.count = true;
		backgroundGameObject.SetActive(false);
		endGameUI.Initialize();
		uiBorders.Initialize();
		timeBonusStringBuilder = new StringBuilder();
		enabled = true;
	}

	/// <summary>
	/// Each instance is linked to the player with the same index before its own Initialize runs, so
	/// players[i] must exist for every i below playersCount.
	/// </summary>
	public void InitializePlayerUIs(Transform playerUisTransform)
	{
		playerUIs = new PlayerUI[MainManager.instance.playersCount];
		for (int i = 0; i < MainManager.instance.playersCount; i++)
		{
			playerUIs[i] = Object.Instantiate(playerUIPrefab, playerUisTransform);
			GameManager.instance.playersManager.players[i].playerUI = playerUIs[i];
			playerUIs[i].Initialize(i);
		}
	}

	protected void OnEnable()
	{
		// Pause and Cancel both go to OnPause, so either input toggles the pause menu.
		UIInput.OnPause += OnPause;
		UIInput.OnCancel += OnPause;
		SteamOverlayCallback.OnOverlay += OnOverlay;
	}

	protected void OnDisable()
	{
		UIInput.OnPause -= OnPause;
		UIInput.OnCancel -= OnPause;
		SteamOverlayCallback.OnOverlay -= OnOverlay;
	}

	/// <summary>
	/// An overlay opening pauses the game, but closing it does not unpause; the player must do
	/// that.
	/// </summary>
	private void OnOverlay(bool isActive)
	{
		if (isActive && !GameManager.instance.gamePaused)
		{
			OnPause();
		}
	}

	private void Update()
	{
		if (!GameManager.instance.gamePaused)
		{
			StatsManager.instance.AddToPlayTime();
		}
	}

	/// <summary>
	/// Unpausing needs the pause menu at index 0 to be the current menu and idle. Pressing Pause or
	/// Cancel in a submenu, or during an animation, does nothing here.
	/// </summary>
	public void OnPause()
	{
		if (GameManager.instance.gameStarted && !GameManager.instance.levelEnded)
		{
			if (!GameManager.instance.gamePaused)
			{
				PauseGame(b: true);
			}
			else if (GameManager.instance.gamePaused && isCurrentMenu && currentIndex == 0 && !menus[0].isOpening && !menus[0].isClosing)
			{
				PauseGame(b: false);
			}
		}
	}

	/// <summary>
	/// A request made while a transition runs is dropped, not queued. The field is cleared only at
	/// the end of OpenPauseMenuCoroutine.
	/// </summary>
	public void PauseGame(bool b)
	{
		if (openPauseMenuCoroutine == null)
		{
			openPauseMenuCoroutine = StartCoroutine(OpenPauseMenuCoroutine(b));
		}
	}

	/// <summary>
	/// In infinite mode the end screen is skipped and the next level loads at once.
	/// </summary>
	public void EndLevel()
	{
		if (!MainManager.instance.infiniteModeEnabled)
		{
			OpenEndGameUI();
		}
		else
		{
			GoToNextLevel();
		}
	}

	public void OpenEndGameUI()
	{
		StartCoroutine(OpenEndGameUICoroutine());
	}

	public void LeaveLevel()
	{
		MainManager.instance.LoadMainMenuScene();
	}

	public void LeaveLevelAtLevelEnd()
	{
		MainManager.instance.LoadMainMenuScene();
	}

	public void RestartLevel()
	{
		MainManager.instance.RestartLevel();
	}

	public void GoToNextLevel()
	{
		MainManager.instance.GoToNextLevel();
	}

	/// <summary>
	/// This takes about 1/8 of a second of unscaled time. The shadow widens from 0 to 384 along
	/// with alpha; at i = 0.5 it is 192 wide with alpha 0.5.
	/// </summary>
	private IEnumerator OpenBackgroundCoroutine()
	{
		backgroundCanvasGroup.alpha = 0f;
		backgroundShadowLayoutElement.preferredWidth = 0f;
		backgroundGameObject.SetActive(true);
		for (float i = 0f; i < 1f; i += Time.unscaledDeltaTime * 8f)
		{
			backgroundCanvasGroup.alpha = i;
			backgroundShadowLayoutElement.preferredWidth = Mathf.Lerp(0f, 384f, i);
			yield return null;
		}
		backgroundCanvasGroup.alpha = 1f;
		backgroundShadowLayoutElement.preferredWidth = 384f;
	}

	private IEnumerator CloseBackgroundCoroutine()
	{
		backgroundCanvasGroup.alpha = 1f;
		for (float i = 0f; i < 1f; i += Time.unscaledDeltaTime * 8f)
		{
			backgroundCanvasGroup.alpha = 1f - i;
			backgroundShadowLayoutElement.preferredWidth = Mathf.Lerp(384f, 0f, i);
			yield return null;
		}
		backgroundCanvasGroup.alpha = 0f;
		backgroundShadowLayoutElement.preferredWidth = 0f;
		backgroundGameObject.SetActive(false);
	}

	/// <summary>
	/// When opening, inputs, time and the pause flag are frozen before any animation. When closing,
	/// they are restored only after the menu and background have fully hidden, so play never
	/// resumes under a visible menu.
	/// </summary>
	private IEnumerator OpenPauseMenuCoroutine(bool open)
	{
		MenuBase menu = menus[0];
		timeCounterUI.count = !open;
		if (open)
		{
			GameManager.instance.playersManager.EnableInputs(enable: false);
			GameManager.instance.timeManager.PauseTime(paused: true);
			GameManager.instance.gamePaused = true;
			isCurrentMenu = true;
			SoundPlayer.instance.PlaySound(openPauseSound);
			yield return StartCoroutine(OpenBackgroundCoroutine());
			menu.Open(doAnimations);
			while (menu.isOpening)
			{
				yield return null;
			}
			SaveFeedBackGameObject.SetActive(true);
			MainManager.instance.EnterMenu(enter: true);
		}
		else
		{
			MainManager.instance.EnterMenu(enter: false);
			SoundPlayer.instance.PlaySound(closePauseSound);
			SaveFeedBackGameObject.SetActive(false);
			menu.Close(doAnimations);
			while (menu.isClosing)
			{
				yield return null;
			}
			yield return StartCoroutine(CloseBackgroundCoroutine());
			GameManager.instance.playersManager.EnableInputs(enable: true);
			GameManager.instance.timeManager.PauseTime(paused: false);
			GameManager.instance.gamePaused = false;
			isCurrentMenu = false;
		}
		openPauseMenuCoroutine = null;
	}

	/// <summary>
	/// This path pauses the game like the pause menu but has no matching unpause; control passes to
	/// endGameUI.
	/// </summary>
	private IEnumerator OpenEndGameUICoroutine()
	{
		GameManager.instance.playersManager.EnableInputs(enable: false);
		GameManager.instance.timeManager.PauseTime(paused: true);
		GameManager.instance.gamePaused = true;
		timeCounterUI.count = false;
		yield return StartCoroutine(OpenBackgroundCoroutine());
		endGameUI.Open();
	}

	public void UpdateBossLifeGauge(float value)
	{
		for (int i = 0; i < playerUIs.Length; i++)
		{
			playerUIs[i].bossUI.UpdateBossLifeGauge(value);
		}
	}

	/// <summary>
	/// The bonus is cut to a whole number and formatted once, then the same string goes to every
	/// player's boss UI.
	/// </summary>
	public void UpdateBossTimeBonus(float value)
	{
		string timeBonusText = StringUtilities.FormatScore((long)value, timeBonusStringBuilder, StringUtilities.PtsSize.small);
		for (int i = 0; i < playerUIs.Length; i++)
		{
			playerUIs[i].bossUI.UpdateTimeBonus(timeBonusText);
		}
	}

	public void BossStart()
	{
		bossStartCoroutine = StartCoroutine(BossStartCoroutine());
	}

	/// <summary>
	/// The warning and gauge coroutines were started on each BossUI, so stopping this one only ends
	/// the sequencing; each BossUI is then reset on its own.
	/// </summary>
	public void BossStop()
	{
		if (bossStartCoroutine != null)
		{
			StopCoroutine(bossStartCoroutine);
			bossStartCoroutine = null;
		}
		for (int i = 0; i < playerUIs.Length; i++)
		{
			playerUIs[i].bossUI.ResetComponent();
		}
	}

	public void BossEnd()
	{
		for (int i = 0; i < playerUIs.Length; i++)
		{
			StartCoroutine(playerUIs[i].bossUI.HideBossLifeGaugeCoroutine());
		}
	}

	public bool IsInBossStartCoroutine()
	{
		return bossStartCoroutine != null;
	}

	/// <summary>
	/// In each phase every player's animation starts in the same frame, but only the last one is
	/// awaited before the next phase. With no player UIs, both loops are skipped and the field is
	/// cleared at once.
	/// </summary>
	private IEnumerator BossStartCoroutine()
	{
		int length = playerUIs.Length;
		int i;
		for (i = 0; i < length; i++)
		{
			BossUI bossUI = playerUIs[i].bossUI;
			if (i == length - 1)
			{
				yield return bossUI.StartCoroutine(bossUI.WarningCoroutine());
			}
			else
			{
				bossUI.StartCoroutine(bossUI.WarningCoroutine());
			}
		}
		for (i = 0; i < length; i++)
		{
			BossUI gaugeBossUI = playerUIs[i].bossUI;
			if (i == length - 1)
			{
				yield return gaugeBossUI.StartCoroutine(gaugeBossUI.DisplayBossLifeGaugeCoroutine());
			}
			else
			{
				gaugeBossUI.StartCoroutine(gaugeBossUI.DisplayBossLifeGaugeCoroutine());
			}
		}
		// Clearing this is what makes IsInBossStartCoroutine report false after a full run.
		bossStartCoroutine = null;
	}

	public void SetPlayersUIAlpha(float alpha, float duration)
	{
		for (int i = 0; i < playerUIs.Length; i++)
		{
			playerUIs[i].SetAlpha(alpha, duration);
		}
	}
}
