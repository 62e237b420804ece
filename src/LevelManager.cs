/*
 * Drives level scrolling. Each physics step it computes the scroll speed, adds the distance
 * covered to levelTime, publishes it to shaders and steps the two LevelScrolling objects. Those
 * objects read levelTime and call SetNewBlock when they wrap, which hands out blocks phase by
 * phase, in order or at random. Speed is the product of a base speed, a multiplier and a factor
 * from the players' ships. Each of these can be eased over time by a coroutine shaped by
 * changeSpeedCurve. Initialize must run before StartLevel, and both rely on GameManager's current
 * checkpoint.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public sealed class LevelManager : MonoBehaviour
{
    public Material borderMaterial;
    public EndLevelCinematicBase endLevelCinematic;
    public LevelBackgroundChanger levelBackgroundChanger;

    [SerializeField]
    private DynamicMusicPlayer.DynamicMusic[] dynamicMusics;
    [SerializeField]
    private CheckPoint[] checkPoints;
    [SerializeField]
    private bool randomize;
    [SerializeField]
    private LevelPhase[] levelPhases;
    [SerializeField]
    private LevelScrolling[] levelScrollings;
    [SerializeField]
    private BossManagerBase bossManager;
    [SerializeField]
    private Transform layer1;
    [SerializeField]
    private Transform layer2;
    [SerializeField]
    private AnimationCurve changeSpeedCurve;

    /// <summary>
    /// Static layer data, written in Initialize and read by LevelBlock.Enable to place its layers.
    /// </summary>
    [HideInInspector]
    public static Vector3 layer1Position;
    [HideInInspector]
    public static Vector3 layer2Position;
    [HideInInspector]
    public static Vector3 layersDistance;
    [HideInInspector]
    public static Bounds layer1Bounds;
    [HideInInspector]
    public static Bounds layer2Bounds;

    [HideInInspector]
    public float levelTime;
    /// <summary>
    /// Current scroll speed in units per second; it is recomputed every physics step.
    /// </summary>
    public float speed;
    public Vector2 speedVector2;

    private int playersCount;
    private PlayerManager[] playerManagers;
    private float levelSpeed; //Vitesse de base sans les multiplicateurs
    private float speedMultiplier; //Multiple la vitesse du niveau
    private float playerSpeedFactor; //Multiple la vitesse du niveau en fonction de la position des joueurs
    private float playerSpeedFactorMultiplier; //Multiple le facteur des joueurs
    private float previousSpeed;
    private float targetSpeed;
    private float previousSpeedMultiplier;
    private float nextSpeedMultiplier;
    private float previousPlayerSpeedFactorMultiplier;
    private float nextPlayerSpeedFactorMultiplier;
    private Coroutine changeTargetSpeedCoroutine;
    private Coroutine changeSpeedMultiplierCoroutine;
    private Coroutine changePlayerSpeedFactorMultiplierCoroutine;
    private int currentPhase;
    private int globalScrollTimeID;
    private float distanceBuffer;

    public void Initialize()
    {
        layer1Position = layer1.localPosition;
        layer2Position = layer2.localPosition;
        layersDistance = layer2.localPosition - layer1.localPosition;
        // Both layer bounds share this size, centered on each layer's local position.
        Vector3 size = new Vector3(11f, 16f, 100f);
        layer1Bounds = new Bounds(layer1Position, size);
        layer2Bounds = new Bounds(layer2Position, size);

        // Exactly two scrollings are initialized here and stepped in FixedUpdate, while the Clean
        // and ResetComponent loops walk the whole array.
        for (int index = 0; index < 2; index++)
        {
            levelScrollings[index].Initialize();
        }

        for (int i = 0; i < levelPhases.Length; i++)
        {
            for (int j = 0; j < levelPhases[i].levelBlocks.Length; j++)
            {
                // Each block learns its phase index and its index inside that phase.
                levelPhases[i].levelBlocks[j].Initialize(i, j);
            }
        }

        for (int i = 0; i < checkPoints.Length; i++)
        {
            checkPoints[i].Initialize();
        }

        if (bossManager != null) bossManager.Initialize();
        if (levelBackgroundChanger != null) levelBackgroundChanger.Initialize();

        globalScrollTimeID = Shader.PropertyToID("_GlobalScrollTime");

        levelTime = 0f;
        // Resumes from the checkpoint: its phase becomes current and its block index becomes the
        // next block handed out.
        currentPhase = GameManager.instance.currentCheckPoint.phase;
        levelPhases[currentPhase].levelPhaseStat = GameManager.instance.currentCheckPoint.phaseStat;
        // Every scrolling is cleaned before any is reset, so no Clean runs after a scrolling has
        // received its new block.
        for (int i = 0; i < levelScrollings.Length; i++)
        {
            levelScrollings[i].Clean();
        }
        for (int i = 0; i < levelScrollings.Length; i++)
        {
            levelScrollings[i].ResetComponent();
        }

        playersCount = MainManager.instance.playersCount;
        playerManagers = new PlayerManager[playersCount];
        for (int i = 0; i < playersCount; i++)
        {
            playerManagers[i] = GameManager.instance.playersManager.players[i];
        }
    }

    public void StartLevel()
    {
        speedVector2 = new Vector2(0f, 0f);
        // With the multiplier at 0 the computed speed is 0, so nothing scrolls until
        // ChangeSpeedMultipler raises it.
        speedMultiplier = 0f;
        playerSpeedFactor = 1f;
        playerSpeedFactorMultiplier = 1f;
        Shader.SetGlobalFloat(globalScrollTimeID, levelTime);
        ResetSpeed();
        PlayLevelMusic();
    }

    /// <summary>
    /// Takes the base speed from the current checkpoint's speed changer, with no easing, and leaves
    /// any running ramp coroutines alone.
    /// </summary>
    public void ResetSpeed()
    {
        LevelSpeedChanger levelSpeedChanger = GameManager.instance.currentCheckPoint.levelSpeedChanger;

        float newSpeed = levelSpeedChanger.speed;
        levelSpeed = newSpeed;
        previousSpeed = newSpeed;
        targetSpeed = newSpeed;

        // A negative value on the changer means it sets no multiplier, so the neutral 1 is used.
        if (levelSpeedChanger.playerSpeedFactorMultiplier >= 0f)
            playerSpeedFactorMultiplier = levelSpeedChanger.playerSpeedFactorMultiplier;
        else
            playerSpeedFactorMultiplier = 1f;
    }

    /// <summary>
    /// Restarts from the current checkpoint: all phase counters go to 0, then the checkpoint's
    /// phase and block are restored before the scrollings pick up new blocks.
    /// </summary>
    public void ResetComponent()
    {
        levelTime = 0f;
        for (int i = 0; i < levelPhases.Length; i++)
        {
            levelPhases[i].levelPhaseStat = 0;
        }
        currentPhase = GameManager.instance.currentCheckPoint.phase;
        levelPhases[currentPhase].levelPhaseStat = GameManager.instance.currentCheckPoint.phaseStat;
        for (int i = 0; i < levelScrollings.Length; i++)
        {
            levelScrollings[i].Clean();
        }
        for (int i = 0; i < levelScrollings.Length; i++)
        {
            levelScrollings[i].ResetComponent();
        }
        ResetSpeed();
    }

    private void FixedUpdate()
    {
        UpdatePlayerSpeedFactor();

        // Example: base speed 4, multiplier 1, player factor 0.5 and factor multiplier 1 give 4 ×
        // 1 × 1.5 = 6 units per second, which is 0.12 units per 0.02 second step.
        speed = levelSpeed * speedMultiplier * (1f + playerSpeedFactor * playerSpeedFactorMultiplier);
        speedVector2.y = speed;
        float distanceTraveled = speed * Time.fixedDeltaTime;
        // levelTime is accumulated distance, not seconds; LevelScrolling derives its offsets from
        // it.
        levelTime += distanceTraveled;

        Shader.SetGlobalFloat(globalScrollTimeID, levelTime);

        distanceBuffer += distanceTraveled;
        // Distance is reported to stats in chunks of at least 16 units instead of every step.
        if (distanceBuffer >= 16f)
        {
            StatsManager.instance.AddToDistanceTraveled(distanceBuffer);
            distanceBuffer = 0f;
        }

        for (int i = 0; i < 2; i++)
        {
            levelScrollings[i].DoFixedUpdate();
        }
    }

    /// <summary>
    /// With several players, the smallest speed factor among ready players is used. If none are
    /// ready, the previous value is kept instead of float.MaxValue. With one player, that ship's
    /// factor is used whether or not it is ready.
    /// </summary>
    private void UpdatePlayerSpeedFactor()
    {
        if (playersCount > 1)
        {
            float oldSpeedFactor = playerSpeedFactor;

            bool s = true;
            playerSpeedFactor = float.MaxValue;

            for (int i = 0; i < playersCount; i++)
            {
                if (playerManagers[i].isReady)
                {
                    s = false;
                    float speedFactor = playerManagers[i].playerShipController.speedFactor;
                    if (speedFactor < playerSpeedFactor)
                    {
                        playerSpeedFactor = speedFactor; //speedFactor = Le + petit
                    }
                }
            }
            if (s)
            {
                playerSpeedFactor = oldSpeedFactor;
            }
        }
        else
        {
            playerSpeedFactor = playerManagers[0].playerShipController.speedFactor;
        }
    }

    /// <summary>
    /// Returns the block at the current phase's counter, then advances the counter for the next
    /// call. Example: in an ordered phase of 3 blocks with the counter at 2, block 2 is returned
    /// and the counter wraps to 0. If the phase does not loop, the level also moves to the next
    /// phase, or to a random other phase, wrapping past the last.
    /// </summary>
    public LevelBlock SetNewBlock(Transform t)
    {
        LevelPhase levelPhase = levelPhases[currentPhase];

        LevelBlock levelBlock = levelPhase.levelBlocks[levelPhase.levelPhaseStat];
        if (!levelPhase.randomize)
        {
            levelPhase.levelPhaseStat++;
        }
        else
        {
            // In a randomized phase, the next block is any index except the one just used.
            levelPhase.levelPhaseStat = RandomIntExclude(0, levelPhase.levelBlocks.Length, levelPhase.levelPhaseStat);
        }
        if (levelPhase.levelPhaseStat >= levelPhase.levelBlocks.Length)
        {
            if (!levelPhase.randomize)
            {
                levelPhase.levelPhaseStat = 0;
            }
            else
            {
                levelPhase.levelPhaseStat = RandomIntExclude(0, levelPhase.levelBlocks.Length, levelPhase.levelPhaseStat);
            }

            if (!levelPhases[currentPhase].loop)
            {
                if (!randomize)
                {
                    currentPhase++;
                }
                else
                {
                    currentPhase = RandomIntExclude(0, levelPhases.Length, currentPhase);
                }

                if (currentPhase >= levelPhases.Length)
                {
                    if (!randomize)
                    {
                        currentPhase = 0;
                    }
                    else
                    {
                        currentPhase = RandomIntExclude(0, levelPhases.Length, currentPhase);
                    }
                }
            }
        }

        // The block takes the calling scrolling's position; LevelScrolling then keeps it aligned
        // each step.
        levelBlock.transform.position = t.position;
        levelBlock.gameObject.SetActive(true);
        levelBlock.Enable();
        return levelBlock;
    }

    /// <summary>
    /// Chooses the phase and block index that the next SetNewBlock call will return.
    /// </summary>
    public void ForceNextBlock(int phase, int levelPhaseStat)
    {
        currentPhase = phase;
        levelPhases[currentPhase].levelPhaseStat = levelPhaseStat;
    }

    //--------------------------------------------------------------------------------------
    // Changement graduel de la vitesse
    //--------------------------------------------------------------------------------------

    public void ChangeTargetSpeed(float newSpeed, float duration)
    {
        // A request for the target already set is ignored, so a running ramp is not restarted.
        if (Mathf.Approximately(newSpeed, targetSpeed)) return;

        // The ramp starts from the current base speed, so an interrupted ramp continues without a
        // jump.
        previousSpeed = levelSpeed;
        targetSpeed = newSpeed;

        if (changeTargetSpeedCoroutine != null) StopCoroutine(changeTargetSpeedCoroutine);
        changeTargetSpeedCoroutine = StartCoroutine(ChangeTargetSpeedCoroutine(duration));
    }

    /// <summary>
    /// Easing runs over d seconds of physics steps: d = 1 with a 0.02 step gives 50 steps. The
    /// final assignment makes the result exactly the target. With d = 0 the first increment is
    /// infinite, so there is one eased step and then the target.
    /// </summary>
    private IEnumerator ChangeTargetSpeedCoroutine(float d)
    {
        WaitForFixedUpdate wait = new WaitForFixedUpdate();

        float value = 0f;

        while (value < 1f)
        {
            levelSpeed = Mathf.Lerp(previousSpeed, targetSpeed, changeSpeedCurve.Evaluate(value));
            value += Time.fixedDeltaTime / d;
            yield return wait;
        }
        levelSpeed = targetSpeed;
    }

    //--------------------------------------------------------------------------------------
    // Changement du multiplicateur de vitesse
    //--------------------------------------------------------------------------------------

    public void ChangeSpeedMultipler(float multiplier, float duration)
    {
        // Unlike the speed target, this always restarts, even when the value is unchanged.
        previousSpeedMultiplier = speedMultiplier;
        nextSpeedMultiplier = multiplier;

        if (changeSpeedMultiplierCoroutine != null) StopCoroutine(changeSpeedMultiplierCoroutine);
        changeSpeedMultiplierCoroutine = StartCoroutine(ChangeSpeedMultiplierCoroutine(duration));
    }

    /// <summary>
    /// Sets the multiplier at once. A ramp started by the other overload keeps running and
    /// overwrites this value on its next step.
    /// </summary>
    public void ChangeSpeedMultipler(float multiplier)
    {
        speedMultiplier = multiplier;
    }

    private IEnumerator ChangeSpeedMultiplierCoroutine(float d)
    {
        WaitForFixedUpdate wait = new WaitForFixedUpdate();
        float value = 0f;
        while (value < 1f)
        {
            speedMultiplier = Mathf.Lerp(previousSpeedMultiplier, nextSpeedMultiplier, changeSpeedCurve.Evaluate(value));
            value += Time.fixedDeltaTime / d;
            yield return wait;
        }
        speedMultiplier = nextSpeedMultiplier;
    }

    //--------------------------------------------------------------------------------------
    // Changement du multiplicateur du facteur de vitesse du joueur
    //--------------------------------------------------------------------------------------

    public void ChangePlayerSpeedFactorMultiplier(float multiplier, float duration)
    {
        previousPlayerSpeedFactorMultiplier = playerSpeedFactorMultiplier;
        nextPlayerSpeedFactorMultiplier = multiplier;

        if (changePlayerSpeedFactorMultiplierCoroutine != null) StopCoroutine(changePlayerSpeedFactorMultiplierCoroutine);
        changePlayerSpeedFactorMultiplierCoroutine = StartCoroutine(ChangePlayerSpeedFactorMultiplierCoroutine(duration));
    }

    private IEnumerator ChangePlayerSpeedFactorMultiplierCoroutine(float d)
    {
        WaitForFixedUpdate wait = new WaitForFixedUpdate();
        float value = 0f;
        while (value < 1f)
        {
            playerSpeedFactorMultiplier = Mathf.Lerp(previousPlayerSpeedFactorMultiplier, nextPlayerSpeedFactorMultiplier, changeSpeedCurve.Evaluate(value));
            value += Time.fixedDeltaTime / d;
            yield return wait;
        }
        playerSpeedFactorMultiplier = nextPlayerSpeedFactorMultiplier;
    }

    /// <summary>
    /// Picks an int in [mi, ma) and, on hitting exclude, moves it one step. Example with 0 to 5
    /// excluding 2: a 2 becomes 1 or 3, and when exclude is 0 or 4, a hit becomes 1 or 3. The first
    /// check tests r against 0, not mi; every caller here passes mi = 0.
    /// </summary>
    private int RandomIntExclude(int mi, int ma, int exclude)
    {
        int r = Random.Range(mi, ma);
        if (r == exclude)
        {
            if (r == 0)
            {
                r++;
            }
            else if (r == ma - 1)
            {
                r--;
            }
            else
            {
                int[] p = new[] { -1, 1 };
                r += p[Random.Range(0, 2)];
            }
        }
        return r;
    }

    public CheckPoint GetCheckPoint(int index)
    {
        // Out-of-range indexes are clamped: -1 gives the first checkpoint and any index past the
        // end gives the last.
        index = Mathf.Clamp(index, 0, checkPoints.Length - 1);
        return checkPoints[index];
    }

    public void PlayLevelMusic()
    {
        // Only the first dynamic music entry is used.
        MainManager.instance.soundManager.ChangeMusic(dynamicMusics[0].primaryMusic, dynamicMusics[0].secondaryMusic, 2f, 2f);
    }
}
