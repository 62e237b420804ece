/*
 * Shared base for bosses, with setup, spawning, life scaling, the life gauge and the death
 * sequence, plus virtual hooks for subclasses. The boss manager calls Initialize once, Enable to
 * start the spawn coroutine, and ResetBoss to stop everything. Damage goes through
 * UpdateBossLifeGauge, then CheckIfDead triggers DestroyBoss. That clears the level, waits, pays
 * out the time bonus through the manager and ends the level. PlayDestructionDataCoroutine plays a
 * sequence of explosion, score and color steps.
 */
using System.Collections;
using UnityEngine;

public class BossBase : MonoBehaviour
{
    public BossWeaponManager bossWeaponManager;

    [SerializeField] protected Vector3 startPosition;
    [SerializeField] protected float waitBeforeSpawn;
    [SerializeField] protected float waitDestruction;

    public int startingPhase;
    protected int currentLife;
    protected int totalLife;

    [HideInInspector] public Transform trsf;
    [HideInInspector] public BossManagerBase bossManager;
    [HideInInspector] public WaitForFixedUpdate waitFixedUpdate;
    [HideInInspector] public WaitForSeconds waitHit;
    [HideInInspector] public Vector3 vector3Zero;
    [HideInInspector] public Vector3 switchoffset;
    [HideInInspector] public bool switchStat;

    public virtual void Initialize()
    {
        trsf = transform;
        waitFixedUpdate = new WaitForFixedUpdate();
        waitHit = new WaitForSeconds(0.032f);
        vector3Zero = new Vector3(0, 0, 0);
        // Same layer distance the grid singleton subtracts for the off layer.
        switchoffset = LevelManager.layersDistance;
        if (bossWeaponManager != null)
        {
            bossWeaponManager.Initialize();
        }
    }

    public virtual void Enable()
    {
        if (bossWeaponManager != null)
        {
            bossWeaponManager.Enable();
        }

        switchStat = true;
        // switchStat is set back to true on each enable.
        StartCoroutine(SpawnCoroutine());
    }
    public virtual void ResetBoss()
    {
        if (bossWeaponManager != null)
        {
            bossWeaponManager.StopShootImmediate();
        }

        // Stops every coroutine on this boss, including a running destruction sequence and the
        // time-bonus payout it started.
        StopAllCoroutines();
    }

    public virtual void DestroyBoss(Owner owner)
    {
        SteamAchievementUnlocker.instance.UnlockEndLevelAchievements();
        StatsManager.instance.AddToBossKills();
        StartCoroutine(DestroyBossCoroutine());
    }

    public virtual void PlayVictoryMusic()
    {
        MainManager.instance.soundManager.ChangeMusic(GameManager.instance.victoryMusic, null, 3, 6);
    }

    public Vector3 GetStartPosition()
    {
        return startPosition;
    }

    public IEnumerator DestroyBossCoroutine()
    {
        // The bonus countdown is frozen first, so the value paid out later is what remained at the
        // kill.
        bossManager.StopTimeBonus();
        GameManager.instance.playersManager.EnableEndGameShields();
        GameManager.instance.DestroyAllMobs();
        GameManager.instance.DestroyAllProjectiles();
        GameManager.instance.DestroyAllGhosts();
        GameManager.instance.stopMobSpawners = true;
        GameManager.instance.levelEnded = true;
        InGameUIManager.instance.BossEnd();
        PlayVictoryMusic();
        yield return new WaitForSeconds(waitDestruction);
        // Started on this boss and awaited, so the bonus payout finishes before EndBoss is called.
        yield return StartCoroutine(bossManager.GiveTimeBonusCoroutine());
        bossManager.EndBoss(false);
    }

    public IEnumerator PlayDestructionDataCoroutine(BossDestructionData[] _datas, Transform _transform,
        SpriteRenderer[] _spriteRenderers, int _overClockBonus, Owner _owner, bool _addToKills)
    {
        for (int i = 0; i < _datas.Length; i++)
        {
            BossDestructionData data = _datas[i];
            if (data.slowDown)
            {
                GameManager.instance.timeManager.SlowDown();
            }

            if (data.suicideBoulettesCount > 0)
            {
                GameManager.instance.suicideBoulettesManager.LaunchSuicideBoulettes(data.suicideBoulettesCount,
                    _transform);
            }

            // Exactly one explosion is spawned directly with the full score. Any other count,
            // including zero, goes to the explosion coroutine, which runs alongside the rest of
            // this step.
            if (data.explosionsCount == 1)
            {
                if (!data.parentExplosionFX)
                {
                    data.explosionFXPool.ActivateAndSetPosition(_transform.position);
                }
                else
                {
                    data.explosionFXPool.ActivateAndSetParent(_transform);
                }

                // A positive scoreWaitDuration delays the score pickup through
                // SpawnScoreCoroutine.
                if (data.scoreWaitDuration > 0)
                {
                    StartCoroutine(SpawnScoreCoroutine(data, _transform, _owner, _overClockBonus, _addToKills));
                }
                else
                {
                    GameManager.instance.scoreManager.ActivateCollectableScore(_transform.position, _owner, data.score,
                        _overClockBonus, data.addToChainMultiplier, _addToKills);
                }
            }
            else
            {
                StartCoroutine(PlayDestructionDataExplosionsCoroutine(data, _transform, _owner));
            }

            // Each step ends after a color fade over duration or after waitDuration, and only then
            // does the next data entry start. During a fade, every renderer is set each frame to
            // the lerp at t / duration.
            if (data.animateColor)
            {
                float t = 0;
                while (t < data.duration)
                {
                    Color color = Color.Lerp(data.StartColor, data.EndColor, t / data.duration);
                    for (int j = 0; j < _spriteRenderers.Length; j++)
                    {
                        _spriteRenderers[j].color = color;
                    }

                    yield return null;
                    t += Time.deltaTime;
                }
            }
            else
            {
                yield return data.waitDuration;
            }
        }
    }

    private IEnumerator PlayDestructionDataExplosionsCoroutine(BossDestructionData _data, Transform _transform,
        Owner _owner)
    {
        for (int j = 0; j < _data.explosionsCount; j++)
        {
            // Each explosion is offset randomly within explosionRandomRange. Every score pickup
            // spawns at the centre, with no overclock bonus or chain multiplier and not counted as
            // a kill.
            Vector2 randomPos = Random.insideUnitCircle * _data.explosionRandomRange;
            _data.explosionFXPool.ActivateAndSetPosition(_transform.position +
                                                         new Vector3(randomPos.x, randomPos.y, 0));
            GameManager.instance.scoreManager.ActivateCollectableScore(_transform.position, _owner, _data.score, 0,
                false, false);
            yield return _data.waitExplosion;
        }
    }

    protected IEnumerator SpawnScoreCoroutine(BossDestructionData _data, Transform _transform, Owner _owner,
        int _overClockBonus, bool _addToKills)
    {
        yield return _data.waitScore;

        GameManager.instance.scoreManager.ActivateCollectableScore(_transform.position, _owner, _data.score,
            _overClockBonus, _data.addToChainMultiplier, _addToKills);
    }

    public int GetOverClockBonus(int startLifeBase)
    {
        // For example, 55 gives 40 and -3 gives 0.
        return Mathf.Clamp(startLifeBase, 0, 40);
    }

    public int SetLifeAccordingToDifficulty(int life, bool changeLifeWithPlayersCount)
    {
        // Easy scales life by 0.7 and Normal by 0.85, while other difficulties keep full life. The
        // multiplayer factor applies after, and the cast truncates: 1000 on Normal with factor 1.5
        // gives 850, then 1275.
        float fLife = life;
        if (MainManager.instance.difficulty == Difficulty.Easy)
        {
            fLife *= 0.7f;
        }
        else if (MainManager.instance.difficulty == Difficulty.Normal)
        {
            fLife *= 0.85f;
        }

        if (changeLifeWithPlayersCount)
        {
            fLife *= GameManager.instance.multiplayerDifficultyFactor;
        }

        return (int)fLife;
    }

    public virtual void UpdateBossLifeGauge(int damages)
    {
        currentLife -= damages;
        // Clamped so the gauge never drops below zero. For example, total 200, current 150 and
        // damage 30 leave 120 and a gauge of 0.6.
        if (currentLife < 0)
        {
            currentLife = 0;
        }

        float gaugeValue = currentLife / (float)totalLife;

        InGameUIManager.instance.UpdateBossLifeGauge(gaugeValue);
    }

    public virtual void CheckIfDead(Owner owner)
    {
        if (currentLife <= 0)
        {
            DestroyBoss(owner);
        }
    }

    protected virtual IEnumerator SpawnCoroutine()
    {
        // Enable starts this, and the base version only waits waitBeforeSpawn seconds.
        yield return new WaitForSeconds(waitBeforeSpawn);
    }
}
