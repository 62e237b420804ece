/*
 * Plays a boss's end-of-level cinematic on top of EndLevelCinematicBase. First the level scroll
 * and player speed are eased to zero, then the base-class position step runs, and then the main
 * timeline here takes over. In that timeline the old boss dims, the ships merge into one point
 * where a new boss sprite appears, the new boss charges and triggers a grid pattern, and finally
 * the old boss is knocked upward and spun while the music and background change.
 * CinematicEndCoroutine starts side coroutines for dimming, spawning, level speed and background
 * fading, and it syncs with the spawn only through the newBossSpawned flag.
 */
using System.Collections;
using UnityEngine;

public class Boss06EndLevelCinematic : EndLevelCinematicBase
{
    [Space]
    [Header("REFERENCIES")]
    [SerializeField] private Boss06Phase2 boss06Phase2;
    [SerializeField] private SpriteRenderer bossSprite;
    [SerializeField] private Boss06GridPatternData patternData;
    [SerializeField] private SpriteRenderer newBossSprite;
    [SerializeField] private Transform newBossTransform;
    [SerializeField] private SpriteRenderer[] opaqueBackgrounds;
    [SerializeField] private SpriteRenderer[] transparentBackgrounds;
    [SerializeField] private GameObject linesFX;

    private LevelManager levelManager;

    [Space]
    [Header("ANIMATION PARAMETERS")]
    //Start
    [SerializeField] private Color opaqueBackgroundColor;
    //BossColorAttenuation
    [Header("Boss Color Attenuation")]
    [SerializeField] private Color bossTargetColor;
    [SerializeField] private float bossChangeColorDuration;

    [Header("Merge Players")]
    [SerializeField] private float mergeDuration;
    [SerializeField] private AnimationCurve mergeMoveCurve;
    [SerializeField] private AnimationCurve mergeAlphaCurve;

    //NewBossSpawn
    [Header("New Boss Spawn")]
    [SerializeField] private float waitBeforeNewBossSpawn;
    [SerializeField] private float newBossSpawnWait;
    [SerializeField] private float newBossSpawnDuration;
    [SerializeField] private Gradient newBossSpawnGradient;

    //NewBossCharge
    [Header("New Boss Attack")]
    [SerializeField] private float newBossChargeAttackDuration;
    [SerializeField] private AnimationCurve newBossChargeAttackColorCurve;
    [SerializeField] private Color newBossChargeColor;

    //BossMovement
    [Header("Boss Movement")]
    [SerializeField] private float waitBeforeImpact;
    [SerializeField] private float bossInitialSpeed;
    [SerializeField] private float bossTargetSpeed;
    [SerializeField] private float bossSpeedDamping;
    [SerializeField] private float bossInitialRotation;
    [SerializeField] private float bossTargetRotation;
    [SerializeField] private float bossRotationDamping;

    [Header("Boss Movement Affect Level Speed")]
    [SerializeField] private float bossMoveChangeLevelSpeed;
    [SerializeField] private float bossMoveChangeLevelSpeedDuration;
    [SerializeField] private float bossMoveStopLevelWait;
    [SerializeField] private float bossMoveStopLevelDuration;

    //BackgroundAnimations
    [Header("Background Animations")]
    [SerializeField] private float changeBackgroundDuration;
    [SerializeField] private Color fadeTransparentBackgroundColor;
    [SerializeField] private float fadeBackgroundDuration;

    //End
    [Header("End")]
    [SerializeField] private float endCinematicDuration;

    [Space]
    [Header("FX")]
    [SerializeField] private ParticleSystemController newBossSpawnFX;
    [SerializeField] private ParticleSystemController patternChargeFX;
    [SerializeField] private ParticleSystemController patternActivationFX;
    [SerializeField] private ParticleSystemController bossImpactFX;

    [Space]
    [Header("SHAKES")]
    [SerializeField] private StackableShakeData newBossSpawnChargeShake;
    [SerializeField] private StackableShakeData newBossSpawnEndShake;
    [SerializeField] private StackableShakeData activatePatternShake;

    [Space]
    [Header("SOUNDS")]
    [SerializeField] private SoundData bossSpawnSound;
    [SerializeField] private SoundData impactSound;
    [SerializeField] private SoundData patternChargeSound;
    [SerializeField] private SoundData patternActivationSound;
    [SerializeField] private AudioClip music;

    private static readonly Vector3 up = new Vector3(0, 1, 0);
    private bool newBossSpawned;

    private void Awake()
    {
        // The new boss object, its sprite and the line effect start hidden. NewBossSpawnCoroutine
        // and the impact step turn them on.
        newBossSprite.gameObject.SetActive(false);
        linesFX.SetActive(false);
        newBossSprite.enabled = false;
        // levelManager is cached here, so the cinematic has to start after Awake has run.
        levelManager = GameManager.instance.levelManager;
    }

    protected override IEnumerator CinematicCoroutine()
    {
        // The level scroll and the player speed factor are both eased to zero over 5 s, while the
        // following steps already run.
        levelManager.ChangeTargetSpeed(0, 5f);
        levelManager.ChangePlayerSpeedFactorMultiplier(0, 5f);
        // Each step is awaited, so the steps run strictly one after another.
        yield return StartCoroutine(GameManager.instance.playersManager.SetCinematicStatCoroutine(boss06Phase2.switchStat));
        yield return StartCoroutine(GoToPositionCoroutine());
        yield return StartCoroutine(CinematicEndCoroutine());
        yield return StartCoroutine(EndLevelCoroutine());
    }

    protected override IEnumerator CinematicEndCoroutine()
    {
        for (int i = 0; i < opaqueBackgrounds.Length; i++)
        {
            opaqueBackgrounds[i].color = opaqueBackgroundColor;
        }
        // Not awaited: the old boss dims in parallel with the rest of the timeline.
        StartCoroutine(AttenuateBossCoroutine());
        yield return new WaitForSeconds(waitBeforeNewBossSpawn);
        for (int i = 0; i < alivePlayersCount; i++)
        {
            players[i].overClock.ActivateForCinematic();
        }
        Vector3 centerPosition = shipsCenterPosition;
        if (boss06Phase2.switchStat == false)
        {
            // When switchStat is false, the merge point and the pattern position move by
            // LevelManager.layersDistance.
            centerPosition += LevelManager.layersDistance;
        }
        // The spawn runs in parallel with the merge and is waited for later through
        // newBossSpawned.
        StartCoroutine(NewBossSpawnCoroutine(centerPosition));

        // Each ship is moved from its ending position toward the centre by the move curve, while
        // its skin alpha follows the alpha curve. For example, a move-curve value of 0.5 puts a
        // ship halfway.
        for (float t = 0; t <= 1; t += Time.fixedDeltaTime / mergeDuration)
        {
            float tMoveCurve = mergeMoveCurve.Evaluate(t);
            float tAlphaCurve = mergeAlphaCurve.Evaluate(t);
            for (int i = 0; i < alivePlayersCount; i++)
            {
                Vector2 position = Vector2.Lerp(endingPositions[i], centerPosition, tMoveCurve);
                rigidBodys[i].MovePosition(position);
                players[i].playerSkin.SetAlpha(tAlphaCurve);
            }
            yield return waitFixedUpdate;
        }
        for (int i = 0; i < alivePlayersCount; i++)
        {
            players[i].gameObject.SetActive(false);
        }
        // Spawn timing (newBossSpawnWait plus newBossSpawnDuration) does not depend on
        // mergeDuration, so this loop polls each frame until the spawn sets the flag.
        while (newBossSpawned == false)
        {
            yield return null;
        }

        yield return StartCoroutine(ActivatePatternCoroutine(centerPosition));

        // The background change starts without waiting, together with the pause before the impact.
        levelManager.levelBackgroundChanger.ChangeBackground(true, changeBackgroundDuration);

        yield return new WaitForSeconds(waitBeforeImpact);

        StartCoroutine(BossMoveChangeLevelSpeedCoroutine());
        MainManager.instance.soundManager.ChangeMusic(music, null, 0, 0);
        bossImpactFX.Play();

        boss06Phase2.StopGlitchLoopSound();
        SoundPlayer.instance.PlaySound(impactSound);
        linesFX.SetActive(true);
        float bossSpeed = bossInitialSpeed;
        float bossRotation = bossInitialRotation;

        StartCoroutine(FadeBackgroundCoroutine());

        // Each frame, both bosses move down by the level's scroll distance so they keep their
        // place in the scrolling level. The old boss also moves up at its own speed and spins.
        for (float t = 0; t <= endCinematicDuration; t += Time.deltaTime)
        {
            Vector3 localOffset = up * levelManager.speed * Time.deltaTime;
            newBossTransform.localPosition -= localOffset;
            boss06Phase2.trsf.localPosition -= localOffset;
            boss06Phase2.trsf.localPosition += up * bossSpeed * Time.deltaTime;
            boss06Phase2.trsf.localRotation *= Quaternion.Euler(0, 0, bossRotation * Time.deltaTime);
            // The speed eases toward its target by a fraction of the remaining gap each frame. For
            // example, a damping of 2 at 60 fps closes about 3.3% of the gap per frame. Rotation
            // works the same way.
            bossSpeed = Mathf.Lerp(bossSpeed, bossTargetSpeed, Time.deltaTime * bossSpeedDamping);
            bossRotation = Mathf.Lerp(bossRotation, bossTargetRotation, Time.deltaTime * bossRotationDamping);
            yield return null;
        }
    }

    private IEnumerator AttenuateBossCoroutine()
    {
        Color bossStartColor = bossSprite.color;
        for (float t = 0; t < 1f; t += Time.deltaTime / bossChangeColorDuration)
        {
            Color newColor = Color.Lerp(bossStartColor, bossTargetColor, t);
            bossSprite.color = newColor;
            yield return null;
        }
    }

    private IEnumerator ActivatePatternCoroutine(Vector3 position)
    {
        Color bossStartColor = newBossSprite.color;
        // The new boss's colour moves from its start colour toward newBossChargeColor, shaped by
        // the curve, over newBossChargeAttackDuration.
        for (float t = 0; t < 1f; t += Time.deltaTime / newBossChargeAttackDuration)
        {
            float curveT = newBossChargeAttackColorCurve.Evaluate(t);
            Color newColor = Color.Lerp(bossStartColor, newBossChargeColor, curveT);
            newBossSprite.color = newColor;
            yield return null;
        }
        patternChargeFX.Play();
        SoundPlayer.instance.PlaySound(patternChargeSound);
        GameManager.instance.timeManager.SlowDown();
        Color bossCurrentColor = newBossSprite.color;
        // The colour returns to its start value over one second of scaled frame time. After that
        // the pattern activates.
        for (float t = 0; t < 1; t += Time.deltaTime)
        {
            Color newColor = Color.Lerp(bossCurrentColor, bossStartColor, t);
            newBossSprite.color = newColor;
            yield return null;
        }
        patternChargeFX.Stop();
        patternActivationFX.Play();
        SoundPlayer.instance.PlaySound(patternActivationSound);
        StackableShake.instance.Shake(activatePatternShake);

        // The pattern fires at the merge point and uses the same switchStat that chose that point.
        Boss06Phase2GridSingleton.instance.ActivatePatternAtPosition(position, boss06Phase2.switchStat, patternData.pattern);
    }

    private IEnumerator NewBossSpawnCoroutine(Vector3 position)
    {
        // The flag is reset so the main timeline waits for this run to finish.
        newBossSpawned = false;
        newBossTransform.localPosition = position;
        // The sprite's object is activated, but its renderer stays disabled until newBossSpawnWait
        // has passed, so only the spawn effect shows at first.
        newBossSprite.color = newBossSpawnGradient.Evaluate(0f);
        newBossSprite.gameObject.SetActive(true);
        newBossSpawnFX.Play();

        SoundPlayer.instance.PlaySound(bossSpawnSound);
        StackableShake.instance.Shake(newBossSpawnChargeShake);
        yield return new WaitForSeconds(newBossSpawnWait);
        newBossSprite.enabled = true;

        // The current global shader value is captured and lerped to zero while the new boss fades
        // in through the gradient.
        float overClockBackgroundCurrentValue = Shader.GetGlobalFloat(LevelBackgroundChanger.overClockBackgroundID);
        for (float t = 0; t <= 1; t += Time.deltaTime / newBossSpawnDuration)
        {
            newBossSprite.color = newBossSpawnGradient.Evaluate(t);
            Shader.SetGlobalFloat(LevelBackgroundChanger.overClockBackgroundID, Mathf.Lerp(overClockBackgroundCurrentValue, 0, t));
            yield return null;
        }
        StackableShake.instance.Shake(newBossSpawnEndShake);
        newBossSpawned = true;
    }

    private IEnumerator BossMoveChangeLevelSpeedCoroutine()
    {
        // The level speed eases to bossMoveChangeLevelSpeed, and after bossMoveStopLevelWait it
        // eases back to zero.
        levelManager.ChangeTargetSpeed(bossMoveChangeLevelSpeed, bossMoveChangeLevelSpeedDuration);
        yield return new WaitForSeconds(bossMoveStopLevelWait);
        levelManager.ChangeTargetSpeed(0, bossMoveStopLevelDuration);
    }

    private IEnumerator FadeBackgroundCoroutine()
    {
        // The start colour is read from the first element only, so the array must not be empty.
        // Every transparent background gets the same lerped colour.
        Color startColor = transparentBackgrounds[0].color;
        int transparentBackgroundsLenght = transparentBackgrounds.Length;
        for (float t = 0; t <= 1; t += Time.deltaTime / fadeBackgroundDuration)
        {
            Color color = Color.Lerp(startColor, fadeTransparentBackgroundColor, t);
            for (int i = 0; i < transparentBackgroundsLenght; i++)
            {
                transparentBackgrounds[i].color = color;
            }
            yield return null;
        }
    }
}
