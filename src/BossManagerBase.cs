/*
 * Runs one boss fight around its BossBase. It starts and stops the boss, picks the music, gives
 * shields on retries, and counts down and pays out a time bonus. Initialize must run first.
 * StartBoss then activates the boss once, until a player death or EndBoss clears bossIsActive.
 * Player deaths and the UI's time-bonus event arrive through static events, subscribed only while
 * this object is enabled. On a kill, the boss calls StopTimeBonus, GiveTimeBonusCoroutine and
 * EndBoss in that order.
 */
using System.Collections;
using UnityEngine;

public class BossManagerBase : MonoBehaviour
{
    [SerializeField] private BossBase boss;
    [SerializeField] private DynamicMusicPlayer.DynamicMusic[] dynamicMusics;
    [SerializeField] private float timeBonusBase;
    [SerializeField] private float timeBonusDuration;
    [SerializeField] private SoundData timeBonusSound;
    private WaitForSeconds waitShield = new WaitForSeconds(1);

    private bool bossIsActive;
    private bool bonusTimer;
    private float timeBonusStart;
    private float timeBonus;

    private int startingMusicIndex;
    private int previousStartingPhase;

    public void Initialize()
    {
        boss.bossManager = this;
        boss.Initialize();
        boss.gameObject.SetActive(false);
        gameObject.SetActive(false);
        bossIsActive = false;
        // The starting bonus scales with the score multiplier and also sets the countdown rate.
        timeBonusStart = timeBonusBase * GameManager.instance.scoreManager.GetScoreMultiplier();
        timeBonus = timeBonusStart;
        startingMusicIndex = 0;
        // -1 makes the first StartBoss count as a new phase, unless startingPhase is itself -1.
        previousStartingPhase = -1;
    }

    private void OnEnable()
    {
        PlayersManager.OnDeath += OnPlayerDeath;
        BossUI.OnTimeBonusStart += OnTimeBonusStart;
    }

    private void OnDisable()
    {
        PlayersManager.OnDeath -= OnPlayerDeath;
        BossUI.OnTimeBonusStart -= OnTimeBonusStart;
    }

    public void SetPhase(int phase)
    {
        boss.startingPhase = phase;
    }

    public void StartBoss()
    {
        if (!bossIsActive)
        {
            InGameUIManager.instance.BossStart();
            boss.gameObject.SetActive(true);
            boss.Enable();
            // Uses the last index set by ChangeMusic, so a retry resumes whatever music was last
            // selected.
            MainManager.instance.soundManager.ChangeMusic(dynamicMusics[startingMusicIndex].primaryMusic,
                dynamicMusics[startingMusicIndex].secondaryMusic, 2, 2);
            if (!MainManager.instance.infiniteModeEnabled && MainManager.instance.difficulty != Difficulty.BlackHole)
            {
                // A new starting phase resets the death count and shield amount. A retry at the
                // same phase may instead drop one shield per player.
                if (previousStartingPhase != boss.startingPhase)
                {
                    GameManager.instance.dropManager.ResetDeathCountAndShieldAmount();
                    previousStartingPhase = boss.startingPhase;
                }
                else if (GameManager.instance.dropManager.CanDropShield())
                {
                    StartCoroutine(SpawnShieldCoroutine());
                }
            }

            bossIsActive = true;
        }
    }

    public void ChangeMusic(int index)
    {
        startingMusicIndex = index;
        MainManager.instance.soundManager.ChangeMusic(dynamicMusics[index].primaryMusic,
            dynamicMusics[index].secondaryMusic, 2, 2);
    }

    private void OnTimeBonusStart()
    {
        // Every player's BossUI raises the event: only the first starts the bonus countdown.
        if (!bonusTimer) StartCoroutine(TimeBonusCoroutine());
    }

    public void StopTimeBonus()
    {
        bonusTimer = false;
    }

    public void EndBoss(bool skipCinematic)
    {
        GameManager.instance.EndLevel(skipCinematic);
        bossIsActive = false;
    }

    private void OnPlayerDeath()
    {
        boss.ResetBoss();
        boss.gameObject.SetActive(false);
        GameManager.instance.levelManager.PlayLevelMusic();
        InGameUIManager.instance.BossStop();
        // Stops the bonus countdown and any pending shield spawns. timeBonus itself is not
        // restored, so a retry continues from the remaining value.
        StopAllCoroutines();
        bonusTimer = false;
        bossIsActive = false;
    }

    private IEnumerator SpawnShieldCoroutine()
    {
        int playersCount = MainManager.instance.playersCount;
        PlayersManager pm = GameManager.instance.playersManager;
        for (int i = 0; i < playersCount; i++)
        {
            yield return waitShield;

            Vector3 pos = pm.players[i].trsf.localPosition;
            // Shields spawn one second apart, one per player, at each player's local x and y = 9.
            pos.y = 9;
            GameManager.instance.dropManager.SpawnShield(pos);
        }
    }

    private IEnumerator TimeBonusCoroutine()
    {
        bonusTimer = true;
        InGameUIManager.instance.UpdateBossTimeBonus(timeBonus);

        yield return new WaitForSeconds(2);

        bool counting = true;
        // Ends when StopTimeBonus clears bonusTimer or the bonus reaches zero. bonusTimer stays
        // true after reaching zero, so the event cannot restart the countdown.
        while (bonusTimer && counting)
        {
            if (timeBonus > 0)
            {
                // Linear drain that empties timeBonusStart in timeBonusDuration seconds. For
                // example, 10000 over 100 s drains 100 points per second.
                float dPoints = Time.deltaTime * timeBonusStart / timeBonusDuration;
                timeBonus -= dPoints;
                InGameUIManager.instance.UpdateBossTimeBonus(timeBonus);
                yield return null;
            }
            else
            {
                timeBonus = 0;
                counting = false;
            }
        }

        InGameUIManager.instance.UpdateBossTimeBonus(timeBonus);
    }

    public IEnumerator GiveTimeBonusCoroutine()
    {
        // Truncated once, so each eligible player gets the same whole amount rather than a share.
        long bonus = (long)timeBonus;
        if (timeBonus > 0)
        {
            bool isPlayerAliveAndReady = false;
            int playersCount = MainManager.instance.playersCount;
            for (int i = 0; i < playersCount; i++)
            {
                PlayerManager pm = GameManager.instance.playersManager.players[i];
                if (pm.IsAliveAndReady())
                {
                    pm.PlayTimeBonusFX();
                    isPlayerAliveAndReady = true;
                }
            }

            if (isPlayerAliveAndReady)
            {
                SoundPlayer.instance.PlaySound(timeBonusSound);
            }

            yield return new WaitForSeconds(0.75f);

            // Players are checked again after the 0.75 s pause, so only those still alive and
            // ready get points.
            for (int i = 0; i < playersCount; i++)
            {
                if (GameManager.instance.playersManager.players[i].IsAliveAndReady())
                {
                    GameManager.instance.scoreManager.AddToScoreBonus(bonus, i);
                }
            }
        }
    }
}
