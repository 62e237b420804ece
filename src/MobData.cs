/*
 * Stores a mob's base values and, through Setup, turns them into the live values used in play.
 * Setup reads the difficulty from MainManager and scaling factors from GameManager. It then writes
 * startLife, speed, accelerationTime, activationDelay, suicideBoulettesCount, score and
 * overClockBonus, fetches the destroy FX pool and caches wait objects, so these fields only hold
 * real values once Setup has run.
 */
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(fileName = "MobData", menuName = "ScriptableObjects/Mobs/Mob", order = 0)]
public class MobData : ScriptableObject
{
    [Header("Life Parameters")]
    [SerializeField] int startLifeBase;
    [HideInInspector] public int score;
    /// <summary>
    /// A negative value makes Setup fall back to startLifeBase for overClockBonus; zero or more is
    /// used as is.
    /// </summary>
    [SerializeField] int overClockBonusOverride = -1;
    [HideInInspector] public int overClockBonus;
    [Space(20), Header("Spawn Parameters")]
    public float spawnAnimationDuration;
    public float activationDelayBase;
    [Space(20), Header("Death Parameters")]
    public float deathAnimationDuration;
    [SerializeField] PooledObjectData destroyFX;
    [Space(20), Header("Movement Parameters"), SerializeField] bool changeSpeedWithDifficulty;
    public float speedBase;
    public float accelerationTimeBase;
    public bool isAffectedByLevelSpeed;
    public bool setDirectionTowardVelocity;
    [Space(20), Header("Track Parameters")]
    public bool awakeOnDetection;
    public bool resetDirectionWhenLoseTrack;
    public bool stopMovingWhenLoseTrack;
    public bool canTurnDuringBlast;
    public float detectionRange;
    public bool infinitDetectionRangeAfterActivation;
    public bool setDirectionTowardsPlayer;
    public float lookAtSpeed;
    [Space(20), Header("Pool Datas"), HideInInspector] public ObjectPool destroyFXPool;
    [Space(20), Header("Other Parameters")]
    public LayerMask deactivatorMask;
    public bool blinkBeforeActivation;
    public Sprite inactiveSprite;
    public Sprite activeSprite;
    public bool waitDetectionAfterBlink;
    public float waitBeforeShoot;

    [HideInInspector] public WaitForFixedUpdate waitFixed;
    [HideInInspector] public WaitForSeconds waitActivation;
    [HideInInspector] public WaitForSeconds waitHit;

    [Space(20), Header("Actual Values Modified by difficulty ")]
    public int startLife;
    public int suicideBoulettesCount;
    public float speed;
    public float accelerationTime;
    public float activationDelay;

    public void Setup()
    {
        // Relies on the Difficulty enum order. Below Expert gives none, Expert up to BlackHole
        // gives a quarter of base life rounded up, and BlackHole or above gives half; with
        // startLifeBase 10 that is 0, 3 (2.5 rounded up) or 5.
        if (MainManager.instance.difficulty < Difficulty.Expert)
        {
            suicideBoulettesCount = 0;
        }
        else if (MainManager.instance.difficulty < Difficulty.BlackHole)
        {
            suicideBoulettesCount = Mathf.CeilToInt(startLifeBase / 4.0f);
        }
        else
        {
            suicideBoulettesCount = Mathf.CeilToInt(startLifeBase / 2.0f);
        }
        startLife = Mathf.CeilToInt(startLifeBase * GameManager.instance.multiplayerDifficultyFactor);
        score = startLifeBase;
        if (overClockBonusOverride < 0)
        {
            overClockBonus = startLifeBase;
        }
        else
        {
            overClockBonus = overClockBonusOverride;
        }
        if (changeSpeedWithDifficulty)
        {
            // Speed grows and acceleration time shrinks with difficulty: speedBase 4 with factor2
            // 1.5 gives speed 6, and accelerationTimeBase 1 with factor1 2 gives 0.5.
            speed = speedBase * GameManager.instance.difficultyFactor2;
            accelerationTime = accelerationTimeBase / GameManager.instance.difficultyFactor1;
        }
        else
        {
            speed = speedBase;
            accelerationTime = accelerationTimeBase;
        }
        activationDelay = activationDelayBase / GameManager.instance.difficultyFactor1;
        destroyFXPool = GameManager.instance.poolManager.GetPool(destroyFX, Owner.none);

        waitFixed = new WaitForFixedUpdate();
        // Must follow the activationDelay line above, since it captures that value; creating these
        // wait objects once lets them be reused instead of allocated on each yield.
        waitActivation = new WaitForSeconds(activationDelay);
        waitHit = new WaitForSeconds(0.032f);
    }
}
