/*
 * Owns every player's PlayerManager and runs their shared lifecycle: CreatePlayers builds inactive
 * copies, Initialize sets them up, and StartPlayers activates them and spawns them at the current
 * checkpoint. Death and respawn paths pause the level by ramping its speed multiplier to 0 and
 * later back to 1. When asked, they first wait until every player not awaiting respawn is ready,
 * which also sets playersReady. When all players are dead, finite mode waits for every death
 * screen to open and then respawns everyone at the checkpoint, while infinite mode ends the game.
 * The three setup calls must come in that order because each one indexes the array built by
 * CreatePlayers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayersManager : MonoBehaviour
{
    
    public delegate void DeathEvent();
    /// <summary>
    /// Raised in finite mode after all players have died, just before they are placed at the
    /// checkpoint and respawned.
    /// </summary>
    public static event DeathEvent OnDeath;
    [SerializeField] private PlayerManager playerPrefab;
    [SerializeField] private PlayersShipsSound playersShipsSound;
    [SerializeField] private float changeSpeedDuration;
    [SerializeField] private float respawnDuration;
    public float deathDuration;

    [SerializeField] private float playersSpawnAtLevelStartDuration;
    [SerializeField] private SoundData playersSpawnAtLevelStartSound;
    [SerializeField] private AnimationCurve playersSpawnAtLevelStartCurve;
    [SerializeField] private StackableShakeData playersSpawnAtLevelStartShake;

    [HideInInspector] public PlayerManager[] players;
    
    [HideInInspector] public bool playersReady;
    
    /// <summary>
    /// One shared wait built in Initialize and used by both speed ramps; yielding it waits
    /// changeSpeedDuration.
    /// </summary>
    [HideInInspector] public WaitForSeconds changeSpeedWait;

    private int playersCount;
    
    /// <summary>
    /// Non-null while the wait for all death screens is running, so repeated all-dead checks start
    /// only one such wait.
    /// </summary>
    private Coroutine checkIfAllDeathUIAreOpenCoroutine;

    /// <summary>
    /// Player i takes offset i, spreading players around one point, so the multi-player spawn paths
    /// assume at most four players.
    /// </summary>
    private static Vector3[] respawnPositionOffsets = new Vector3[] {new Vector3(-0.5f, 0, 0),
    new Vector3(0.5f, 0, 0),
    new Vector3(0, -0.5f, 0),
    new Vector3(0, 0.5f, 0)}; 
    
    public void CreatePlayers()
    {
        playersCount = MainManager.instance.playersCount;
        players = new PlayerManager[playersCount];
        playersReady = false;
        
        for (int i = 0; i < playersCount; i++)
        {
            // Each copy is parented to the level manager and kept inactive until StartPlayers.
            players[i] = Instantiate(playerPrefab, GameManager.instance.levelManager.transform);
            players[i].gameObject.SetActive(false);
        }
    }

    public void Initialize()
    {
        changeSpeedWait = new WaitForSeconds(changeSpeedDuration);
        
        for (int i = 0; i < playersCount; i++)
        {
            players[i].Initialize(i);
        }
        
        playersShipsSound.Initialize();
    }

    public void StartPlayers()
    {
        for (int i = 0; i < playersCount; i++)
        {
            players[i].gameObject.SetActive(true);
            players[i].Enable();
        }
        
        SpawnPlayersAtLevelStart();
    }

    public void EnableEndGameShields()
    {
        for (int i = 0; i < playersCount; i++)
        {
            players[i].EnableEndGameShield();
        }
    }

    /// <summary>
    /// Puts every player in cinematic state, waits until no switch is running, then switches each
    /// living, ready player whose layer differs from targetSwitchStat. The wait matters because
    /// Switch ignores calls while a switch is already underway.
    /// </summary>
    public IEnumerator SetCinematicStatCoroutine(bool targetSwitchStat)
    {
        for (int i = 0; i < playersCount; i++)
        {
            players[i].SetCinematicStat();
        }
        
        //wait for switch
        while (IsAnyPlayerSwitching())
        {
            yield return null;
        }

        for (int i = 0; i < playersCount; i++)
        {
            if (players[i].switchStat != targetSwitchStat && players[i].IsAliveAndReady())
            {
                players[i].playerSwitcher.Switch();
            }
        }
        
    }

    public void EnableInputs(bool enable)
    {
        for (int i = 0; i < playersCount; i++)
        {
            players[i].playerInput.Enable(enable);
        }
    }

    public void CheckIfHardcoreGameEnded()
    {
        StartCoroutine(CheckIfHardcoreGameEndedCoroutine());
    }

    public bool IsAnyPlayerAlive()
    {
        for (int i = 0; i < playersCount; i++)
        {
            if (players[i].isAlive)
            {
                return true;
            }
        }

        return false;
    }

    IEnumerator CheckIfHardcoreGameEndedCoroutine()
    {
        //wait a second to make sure that all projectiles have despawned before checking
        yield return new WaitForSeconds(1);
        
        CheckIfAllPlayersAreDead();
    }

    /// <summary>
    /// The list keeps array order, and StartRespawnOtherPlayersCoroutine picks offsets by position
    /// in this list, not by player index.
    /// </summary>
    public List<PlayerManager> GetPlayersToRespawn()
    {
        List<PlayerManager> playersToRespawn = new List<PlayerManager>();
        
        for (int i = 0; i < playersCount; i++)
        {
            if (players[i].needRespawn)
            {
                playersToRespawn.Add(players[i]);
            }
        }

        return playersToRespawn;
    }
    
    public void CheckIfAllPlayersAreDead()
    {
        // Nothing happens while any player is alive.
        if (!IsAnyPlayerAlive())
        {
            if (!MainManager.instance.infiniteModeEnabled)
            {
                if (checkIfAllDeathUIAreOpenCoroutine == null)
                {
                    playersReady = false;
                    checkIfAllDeathUIAreOpenCoroutine = StartCoroutine(CheckIfAllDeathUIAreOpenCoroutine());
                }
            }
            else
            {
                StartCoroutine(DeathCoroutine());
            }
        }
    }
    
    /// <summary>
    /// A player waiting for respawn does not hold this up: with two players, one ready and one
    /// needing respawn, it returns true.
    /// </summary>
    private bool CheckIfAllPlayersAreReadyAfterRespawn()
    {
        for (int i = 0; i < playersCount; i++)
        {
            if (!players[i].isReady && !players[i].needRespawn)
            {
                return false;
            }
        }

        return true;
    }

    private bool IsAnyPlayerSwitching()
    {
        for (int i = 0; i < playersCount; i++)
        {
            if (players[i].playerSwitcher.IsSwitching())
            {
                return true;
            }
        }

        return false;
    }

    public void EnableOverClock()
    {
        for (int i = 0; i < playersCount; i++)
        {
            if (players[i].isReady)
            {
                players[i].overClock.EnableOverClock();
            }
        }
    }

    public bool GetOverClockStatIsActive()
    {
        for (int i = 0; i < playersCount; i++)
        {
            if (players[i].overClock.isActive)
            {
                return true;
            }
        }

        return false;
    }


    /// <summary>
    /// A single player spawns exactly on the checkpoint, while several players get the index
    /// offsets. The level speed then restarts once all players are ready.
    /// </summary>
    void SpawnPlayersAtLevelStart()
    {
        Vector3 localPos = GameManager.instance.currentCheckPoint.trsf.position;

        if (playersCount == 1)
        {
            players[0].SetRespawnPosition(localPos);
        }
        else
        {
            for (int i = 0; i < playersCount; i++)
            {
                players[i].SetRespawnPosition(localPos + respawnPositionOffsets[i]);
            }
        }

        SoundPlayer.instance.PlaySound(playersSpawnAtLevelStartSound);
        StackableShake.instance.Shake(playersSpawnAtLevelStartShake);
        
        for (int i = 0; i < playersCount; i++)
        {
            players[i].SpawnAtLevelStart(playersSpawnAtLevelStartDuration, playersSpawnAtLevelStartCurve);
        }
        
        StartCoroutine(RestartLevelSpeedCoroutine(true));
    }

    void RespawnAllPlayers()
    {
        for (int i = 0; i < playersCount; i++)
        {
            RespawnPlayer(i);
        }
    }

    /// <summary>
    /// Skips players that do not need respawn. In finite mode Respawn is not called here; instead
    /// that player's death screen is closed over respawnDuration, and only if it is open or
    /// opening.
    /// </summary>
    void RespawnPlayer(int index)
    {
        if (!players[index].needRespawn)
            return;
        
        if (!MainManager.instance.infiniteModeEnabled)
        {
            DeathUI deathUI = InGameUIManager.instance.playerUIs[index].deathUI;
            
            if (deathUI.open || deathUI.opening)
            {
                deathUI.CloseDeathUI(respawnDuration);  
            }
        }
        else
        {
            players[index].Respawn(respawnDuration);
        }
        
    }

    public void SetReSpawnPositionsAtCheckPoint()
    {
        Vector3 localPos = GameManager.instance.currentCheckPoint.trsf.position;
        
        if (playersCount == 1)
        {
            players[0].SetRespawnPosition(localPos);
        }
        else
        {
            for (int i = 0; i < playersCount; i++)
            {
                players[i].SetRespawnPosition(localPos + respawnPositionOffsets[i]);
            }
        }
    }

    /// <summary>
    /// Clears all ghosts, then places every player waiting for respawn at the given position,
    /// offset by list order when there are several, and starts their respawn. Returns false and
    /// starts nothing when no player needs respawn.
    /// </summary>
    public bool StartRespawnOtherPlayersCoroutine(Vector3 position)
    {
        GameManager.instance.DestroyAllGhosts();
        
        List<PlayerManager> playersToRespawn = GetPlayersToRespawn();
        int playersToRespawnCount = playersToRespawn.Count;
        
        if (playersToRespawnCount > 0)
        {
            
            if (playersToRespawnCount == 1)
            {
                playersToRespawn[0].SetRespawnPosition(position);
            }
            else
            {
                for (int i = 0; i < playersToRespawnCount; i++)
                {
                    playersToRespawn[i].SetRespawnPosition(position + respawnPositionOffsets[i]);
                }
            }
            
            StartCoroutine(RespawnOtherPlayersCoroutine());
            
            return true;
        }

        return false;
    }

    /// <summary>
    /// Respawns one player at the given point; the speed restarts without waiting for the other
    /// players to be ready.
    /// </summary>
    public void StartRespawnPlayerCoroutine(int index, Vector3 position)
    {
        players[index].SetRespawnPosition(position);
        StartCoroutine(RespawnPlayerCoroutine(index));
    }

    #region IEnumerators
    IEnumerator RespawnOtherPlayersCoroutine()
    {
        // Respawns start before the level slows, and the restart then waits until all players are
        // ready.
        RespawnAllPlayers();
        
        //stop time
        yield return StartCoroutine(StopLevelSpeedCoroutine());
        
        StartCoroutine(RestartLevelSpeedCoroutine(true));
    }

    IEnumerator RespawnPlayerCoroutine(int index)
    {
        RespawnPlayer(index);
        
        //stop time
        yield return StartCoroutine(StopLevelSpeedCoroutine());
        
        StartCoroutine(RestartLevelSpeedCoroutine(false));
    }

    IEnumerator DeathCoroutine()
    {
        // Does nothing once the level has ended.
        if (GameManager.instance.levelEnded)
            yield break;
        
        yield return StartCoroutine(StopLevelSpeedCoroutine());
        
        if (!MainManager.instance.infiniteModeEnabled)
        {
            for (int i = 0; i < playersCount; i++)
            {
                
                // All players run their pre-respawn step at the same time for 0.15 s, which the
                // wait below matches.
                StartCoroutine(players[i].PreRespawnCoroutine(0.15f));
            }

            yield return new WaitForSeconds(0.15f);
            
            //call DeathEvent
            if (OnDeath != null)
                OnDeath();
            
            SetReSpawnPositionsAtCheckPoint();
            
            RespawnAllPlayers();
            StartCoroutine(RestartLevelSpeedCoroutine(true));
        }
        else
        {
            // In infinite mode nobody respawns: the ghosts are cleared, the music and volume
            // change, time is reset, and after 1 s the game ends.
            GameManager.instance.DestroyAllGhosts();
            
            MainManager.instance.soundManager.ChangeMusic(GameManager.instance.victoryMusic, null,1,3);
            MainManager.instance.soundManager.SetSoundVolume(0, 2);
            
            GameManager.instance.timeManager.ResetComponent();
            
            yield return new WaitForSeconds(1);
            
            GameManager.instance.EndGameInfiniteMode();
        }
    }

    IEnumerator WaitForAllPlayerReadyAfterRespawnCoroutine()
    {
        while (!CheckIfAllPlayersAreReadyAfterRespawn())
        {
            yield return null;
        }
        
        playersReady = true;
    }

    IEnumerator CheckIfAllDeathUIAreOpenCoroutine()
    {
        bool allDeathUiAreOpen = false;
        
        // Polls every frame until every player's death screen reports open; the yield runs even
        // after success, so DeathCoroutine starts one frame later.
        while (!allDeathUiAreOpen)
        {
            allDeathUiAreOpen = true;
            
            for (int i = 0; i < playersCount; i++)
            {
                if (!InGameUIManager.instance.playerUIs[i].deathUI.open)
                {
                    allDeathUiAreOpen = false;
                    break;
                }
            }

            yield return null;
        }
        
        StartCoroutine(DeathCoroutine());
        // Cleared after DeathCoroutine starts, so a later all-dead check can begin a new wait.
        checkIfAllDeathUIAreOpenCoroutine = null;
    }
    
    IEnumerator StopLevelSpeedCoroutine()
    {
        // The yield lasts changeSpeedDuration, the same length passed to the ramp, so callers
        // resume only after that duration.
        GameManager.instance.levelManager.ChangeSpeedMultipler(0, changeSpeedDuration);
        
        yield return changeSpeedWait;
    }

    IEnumerator RestartLevelSpeedCoroutine(bool waitForAllPlayersReady)
    {
        if (waitForAllPlayersReady)
        {
            yield return StartCoroutine(WaitForAllPlayerReadyAfterRespawnCoroutine());
        }
        
        GameManager.instance.levelManager.ChangeSpeedMultipler(1, changeSpeedDuration);
        
        yield return changeSpeedWait;
    }
    #endregion
}
