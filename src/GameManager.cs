/*
 * Acts as the scene's singleton hub. In Awake it computes difficulty factors and initializes
 * subsystems in a fixed order. It then loads the in-game UI scene additively, waits for
 * loadingSceneUnloaded to be set elsewhere, and starts players and the level. Static events
 * broadcast checkpoint entry and mass clears of mobs, projectiles and ghosts. On a player death
 * before the level has ended, it resets level, time, sound and shake state.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
	public static event GameManager.CheckPointEnter OnCheckPointEnter;

	public static event GameManager.DestroyMobs OnDestroyMobs;

	public static event GameManager.DestroyProjetiles OnDestroyProjetiles;

	public static event GameManager.DestroyGhosts OnDestroyGhosts;

	private void Awake()
	{
		// Only the first instance becomes GameManager.instance; a later one logs a warning but
		// still runs the rest of Awake.
		if (GameManager.instance == null)
		{
			GameManager.instance = this;
		}
		else if (GameManager.instance != this)
		{
			Debug.LogWarning("There are two GameManager in scene WTF?");
		}
		if (this.launchedFromEditor)
		{
			// For runs started directly in the scene, player data is created with ship index 0 for
			// every player, and the save is loaded.
			int[] shipsIndex = new int[MainManager.instance.playersCount];
			for (int i = 0; i < shipsIndex.Length; i++)
			{
				shipsIndex[i] = 0;
			}
			PlayersDatas.CreatePlayersDatas(shipsIndex);
			SaveManager.instance.Load();
		}
		if (MainManager.instance.playersCount > 1)
		{
			// A global shader keyword, so every material can switch to multiplayer variants.
			Shader.EnableKeyword("_MULTIPLAYER");
		}
		else
		{
			Shader.DisableKeyword("_MULTIPLAYER");
		}
		this.gameStarted = false;
		this.gamePaused = false;
		this.levelEnded = false;
		this.stopMobSpawners = false;
		this.loadingSceneUnloaded = false;
		float difficultyLevel = (float)MainManager.instance.difficulty;
		// Each factor is 1 plus difficulty times its multiplier; a difficulty value of 2 with a
		// multiplier of 0.5 gives 2.
		this.difficultyFactor1 = 1f + difficultyLevel * this.difficultyMultiplier1;
		this.difficultyFactor2 = 1f + difficultyLevel * this.difficultyMultiplier2;
		this.difficultyFactor3 = 1f + difficultyLevel * this.difficultyMultiplier3;
		// With 3 players and a multiplier of 0.25, this gives 1 + 2 × 0.25 = 1.5.
		this.multiplayerDifficultyFactor = 1f + (MainManager.instance.playersCount - 1f) * this.multiplayerDifficultyMultiplier;
		this.infiniteLoopShootRateFactor = 1f + MainManager.instance.infiniteLoopCount * this.infiniteLoopShootRateMultiplier;
		this.infiniteLoopBlastRateFactor = 1f + MainManager.instance.infiniteLoopCount * this.infiniteLoopBlastRateMultiplier;
		this.infiniteLoopSuicideBoulettesFactor = 1 + MainManager.instance.infiniteLoopCount * this.infiniteLoopSuicideBoulettesMultiplier;
		// The level manager must be found before the starting checkpoint can be looked up.
		this.levelManager = UnityEngine.Object.FindObjectOfType<LevelManager>();
		this.currentCheckPoint = this.levelManager.GetCheckPoint(MainManager.instance.startingCheckPoint);
		// Players are created before colours are set up and before the managers that read the
		// players array are initialized.
		this.playersManager.CreatePlayers();
		MainManager.instance.playersColors.Setup();
		StatsManager.instance.ResetCurrentSessionStats();
		this.cameraManager.Initialize(MainManager.instance.playersCount);
		this.playersManager.Initialize();
		this.levelManager.Initialize();
		this.playersSwitchManager.Initialize();
		this.targetFinder.Initialize();
		this.suicideBoulettesManager.Initialize();
		this.dropManager.Initialize();
		// Camera placement depends on which layer the starting checkpoint is in.
		this.cameraManager.SetCamerasStartPosition(this.currentCheckPoint.switchStat);
		base.StartCoroutine(this.LoadUICoroutine());
	}

	private void OnEnable()
	{
		PlayersManager.OnDeath += this.OnPlayerDeath;
	}

	private void OnDisable()
	{
		PlayersManager.OnDeath -= this.OnPlayerDeath;
	}

	private void OnApplicationQuit()
	{
		this.isApplicationQuitting = true;
	}

	private void OnDestroy()
	{
		// Skipping this during quit avoids touching other objects that may already be torn down.
		if (this.isApplicationQuitting)
		{
			return;
		}
		this.timeManager.ResetComponent();
	}

	private IEnumerator LoadUICoroutine()
	{
		// ScoreManager is initialized only after this scene loads, because it reads
		// InGameUIManager's player UIs.
		AsyncOperation op = SceneManager.LoadSceneAsync("InGameUI", LoadSceneMode.Additive);
		while (!op.isDone)
		{
			yield return null;
		}
		InGameUIManager gameUIManager = UnityEngine.Object.FindObjectOfType<InGameUIManager>();
		gameUIManager.Initialize();
		gameUIManager.InitializePlayerUIs(this.playerUisTransform);
		this.scoreManager.Initialize();
		this.cameraManager.EnablePostProcess();
		// Play does not start until the loading scene reports it has unloaded, which sets this
		// flag from outside.
		while (!this.loadingSceneUnloaded)
		{
			yield return null;
		}
		this.StartGame();
		yield break;
	}

	private void StartGame()
	{
		this.playersManager.StartPlayers();
		this.levelManager.StartLevel();
		this.gameStarted = true;
	}

	public void EndLevel(bool skipCinematic)
	{
		PlayersDatas.SetDatasAtLevelEnd();
		// Outside infinite mode, ending a level fixes final scores, unlocks the next level and
		// saves a new best score. Infinite mode does this in EndGameInfiniteMode instead.
		if (!MainManager.instance.infiniteModeEnabled)
		{
			this.scoreManager.SetupFinalScoreDatas();
			MainManager.instance.UnlockNextLevel();
			SaveAndLoadScore.instance.SaveNewBestScore(this.scoreManager.GetFinalScoreDatas());
		}
		if (this.levelManager.endLevelCinematic != null && !skipCinematic)
		{
			this.levelManager.endLevelCinematic.PlayCinematic();
		}
		else
		{
			InGameUIManager.instance.EndLevel();
		}
	}

	public void EndGameInfiniteMode()
	{
		this.scoreManager.SetupFinalScoreDatas();
		SaveAndLoadScore.instance.SaveNewBestScore(this.scoreManager.GetFinalScoreDatas());
		InGameUIManager.instance.SetPlayersUIAlpha(0f, 1f);
		InGameUIManager.instance.OpenEndGameUI();
		SteamStatsAndAchievements.instance.UnlockAchievement(SteamAchievement.AchievementsNames.PlayInfinite);
	}

	public void EnterCheckPoint(CheckPoint checkPoint)
	{
		this.currentCheckPoint = checkPoint;
		// Each event is null-checked because invoking an event with no subscribers would throw.
		if (GameManager.OnCheckPointEnter != null)
		{
			GameManager.OnCheckPointEnter();
		}
	}

	public void DestroyAllMobs()
	{
		if (GameManager.OnDestroyMobs != null)
		{
			GameManager.OnDestroyMobs();
		}
	}

	public void DestroyAllProjectiles()
	{
		if (GameManager.OnDestroyProjetiles != null)
		{
			GameManager.OnDestroyProjetiles();
		}
	}

	public void DestroyAllGhosts()
	{
		if (GameManager.OnDestroyGhosts != null)
		{
			GameManager.OnDestroyGhosts();
		}
	}

	private void OnPlayerDeath()
	{
		// After the level has ended, a player death no longer resets level, time, sound or shake
		// state.
		if (this.levelEnded)
		{
			return;
		}
		this.levelManager.ResetComponent();
		this.timeManager.ResetComponent();
		SoundPlayer.instance.StopAllSounds();
		StackableShake.instance.ResetComponent();
	}

	public static GameManager instance;

	public PlayersManager playersManager;

	public PlayersSwitchManager playersSwitchManager;

	public Transform mobsParent;

	public PoolManager poolManager;

	public ParticleProjectilePool particleProjectilePool;

	public LevelManager levelManager;

	public ScoreManager scoreManager;

	public CameraManager cameraManager;

	public TimeManager timeManager;

	public TargetFinder targetFinder;

	public SuicideBoulettesManager suicideBoulettesManager;

	public DropManager dropManager;

	public AudioClip victoryMusic;

	[SerializeField]
	private Transform playerUisTransform;

	[SerializeField]
	private float difficultyMultiplier1;

	[SerializeField]
	private float difficultyMultiplier2;

	[SerializeField]
	private float difficultyMultiplier3;

	[SerializeField]
	private float infiniteLoopShootRateMultiplier;

	[SerializeField]
	private float infiniteLoopBlastRateMultiplier;

	[SerializeField]
	private int infiniteLoopSuicideBoulettesMultiplier;

	[SerializeField]
	private float multiplayerDifficultyMultiplier;

	[SerializeField]
	private bool launchedFromEditor;

	[Space]
	[HideInInspector]
	public float difficultyFactor1;

	[HideInInspector]
	public float difficultyFactor2;

	[HideInInspector]
	public float difficultyFactor3;

	[HideInInspector]
	public float multiplayerDifficultyFactor;

	[HideInInspector]
	public float infiniteLoopShootRateFactor;

	[HideInInspector]
	public float infiniteLoopBlastRateFactor;

	[HideInInspector]
	public int infiniteLoopSuicideBoulettesFactor;

	public static int[] playerLayers = new int[]
	{
		26,
		27,
		28,
		29
	};

	[HideInInspector]
	public bool gameStarted;

	[HideInInspector]
	public bool gamePaused;

	[HideInInspector]
	public bool levelEnded;

	[HideInInspector]
	public bool stopMobSpawners;

	[HideInInspector]
	public bool loadingSceneUnloaded;

	[HideInInspector]
	public CheckPoint currentCheckPoint;

	private bool isApplicationQuitting;

	public delegate void CheckPointEnter();

	public delegate void DestroyMobs();

	public delegate void DestroyProjetiles();

	public delegate void DestroyGhosts();
}
