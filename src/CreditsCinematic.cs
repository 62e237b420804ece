/*
 * Plays the credits ending. First the boss glides in, then wobbles and spins on a secondary
 * transform. At the end the boss fades out while one ship per player appears at its spot, spreads
 * into a formation, charges its drive and flies upward. Initialize must run first: it spawns the
 * ship skins, records the boss's resting position and precomputes the formation targets. Enable
 * starts the entry move, and PlayEndCinematic later runs the ending chain. Update applies the
 * wobble from speed and amplitude fields that the coroutines ramp up and down, until
 * bossUpdateMovement is cleared.
 */
using System.Collections;
using UnityEngine;

public class CreditsCinematic : MonoBehaviour
{
    [Header("Referencies")]
    [SerializeField] private Transform bossTransform = default;
    [SerializeField] private Transform bossSecondaryTransform = default;
    [SerializeField] private SpriteRenderer bossSpriteRenderer = default;
    [SerializeField] private GameObject hyperDriveFX = default;
    [SerializeField] private ParticleSystemController bossFX = default;

    [Header("Boss Movement Parameters")]
    [SerializeField] private float bossWaitBeforeMove = default;
    [SerializeField] private Vector3 bossBeginPosition = default;
    [SerializeField] private float bossMovementDuration = default;
    [SerializeField] private AnimationCurve bossMovementCurve = default;

    [SerializeField] private float bossRotationSpeedBase = default;
    [SerializeField] private float bossRandomPositionSpeedBase = default;
    [SerializeField] private float bossRandomPositionAmplitude = default;

    [SerializeField] private float bossStopMovementDuration = default;
    [SerializeField] private float bossBackToCenterDuration = default;

    [Header("Final Animation Parameters")]
    [SerializeField] private float respawnDuration = default;
    [SerializeField] private AnimationCurve playersRespawnAlphaCurve = default;

    [SerializeField] private AnimationCurve bossDisappearAlphaCurve = default;

    [SerializeField] private float waitBeforeMove = default;

    [SerializeField] private float positionDistance = default;
    [SerializeField] private float goToPostionDuration = default;
    [SerializeField] private AnimationCurve goToPositionCurve = default;

    [SerializeField] private float waitHyperDriveLoad = default;

    [SerializeField] private float goAwayDuration = default;
    [SerializeField] private AnimationCurve goAwayCurve = default;

    [SerializeField] private float waitbetweenShipsGoAway = default;

    [SerializeField] private SoundData hyperDriveLoadSound = default;
    [SerializeField] private AnimationCurve hyperDriveLoadSoundPitchCurve = default;
    [SerializeField] private AnimationCurve hyperDriveLoadSoundVolumeCurve = default;
    [SerializeField] private float hyperDriveLoadSoundDuration = default;

    [SerializeField] private float waitbeforeFinalMenu = default;

    private PlayerSkin[] playerSkins;
    private int playersCount;
    /// <summary>
    /// The boss's scene-placed local position, used as the end of the entry move, the respawn point
    /// and the centre of the formation.
    /// </summary>
    private Vector3 bossPosition;
    private Vector3[] playersTragetPositions;
    private Transform[] playersTransforms;

    private float currentBossRotationSpeed;
    /// <summary>
    /// The accumulated spin angle in degrees, which Update applies around z.
    /// </summary>
    private float bossRotationAngleEvolution;

    private float bossRandomPositionEvolution;
    private float currenBossRandomPositionSpeed;
    private float currenBossRandomPositionAmplitude;

    /// <summary>
    /// Random offsets along the second Perlin axis. They make the x and y wobble, and each run,
    /// follow different noise paths.
    /// </summary>
    private float bossRandomPositionSeed1;
    private float bossRandomPositionSeed2;

    /// <summary>
    /// While true, Update owns bossSecondaryTransform. StopBossMovementCoroutine clears it so it
    /// can ease the transform back to rest itself.
    /// </summary>
    private bool bossUpdateMovement;

    /// <summary>
    /// Sums the ending phases up to the ships reaching formation. The parallel respawn, the music
    /// wait, the hyperdrive charge and the fly-away are not counted. CreditsLevelManager subtracts
    /// this from the music timing to pick its scroll speed.
    /// </summary>
    public float GetApproximateCinematicTiming()
    {
        return bossStopMovementDuration + bossBackToCenterDuration + waitBeforeMove + goToPostionDuration;
    }

    public void Initialize()
    {
        //Players skins setup
        playersCount = PlayersDatas.playerDatas.Length;
        playerSkins = new PlayerSkin[playersCount];
        PlayerWeaponData[] weaponDatas = MainManager.instance.playerWeaponDatas;
        MainManager.instance.playersColors.Setup();
        Transform tr = transform;
        for (int i = 0; i < playersCount; i++)
        {
            // Each player's current weapon index selects which weapon's skin prefab is spawned
            // under this transform.
            int skinIndex = PlayersDatas.playerDatas[i].currentWeaponIndex;
            GameObject skinObject = Instantiate(weaponDatas[skinIndex].skin, tr);
            playerSkins[i] = skinObject.GetComponent<PlayerSkin>();
            playerSkins[i].InitializeForCinematic(i);
        }

        playersTransforms = new Transform[playersCount];
        for (int i = 0; i < playersCount; i++)
        {
            playersTransforms[i] = playerSkins[i].transform;
        }

        // The resting position is read before the boss is moved to its start position below.
        // Reading it afterwards would store the start position instead.
        bossPosition = bossTransform.localPosition;
        playersTragetPositions = new Vector3[playersCount];

        //Boss setup
        bossTransform.localPosition = bossBeginPosition;

        bossRotationAngleEvolution = 0f;

        bossRandomPositionEvolution = 0f;
        currentBossRotationSpeed = bossRotationSpeedBase;
        currenBossRandomPositionSpeed = bossRandomPositionSpeedBase;
        // Amplitude starts at zero, so the wobble is invisible until BossMovementCoroutine ramps
        // it up.
        currenBossRandomPositionAmplitude = 0f;

        bossRandomPositionSeed1 = Random.Range(0f, 1000f);
        bossRandomPositionSeed2 = Random.Range(0f, 1000f);

        bossUpdateMovement = true;

        // With one player the ship sits on the boss spot, two players go left and right, three add
        // a top slot, and four form a diamond. For example, with bossPosition (0,3,0),
        // positionDistance 2 and three players, the targets are (0,5,0), (-2,3,0) and (2,3,0).
        if (playersCount == 1)
        {
            playersTragetPositions[0] = bossPosition + new Vector3(0, 0, 0);
        }
        else if (playersCount == 2)
        {
            playersTragetPositions[0] = bossPosition + new Vector3(-positionDistance, 0, 0);
            playersTragetPositions[1] = bossPosition + new Vector3(positionDistance, 0, 0);
        }
        else if (playersCount == 3)
        {
            playersTragetPositions[0] = bossPosition + new Vector3(0, positionDistance, 0);
            playersTragetPositions[1] = bossPosition + new Vector3(-positionDistance, 0, 0);
            playersTragetPositions[2] = bossPosition + new Vector3(positionDistance, 0, 0);
        }
        else
        {
            playersTragetPositions[0] = bossPosition + new Vector3(0, positionDistance, 0);
            playersTragetPositions[1] = bossPosition + new Vector3(-positionDistance, 0, 0);
            playersTragetPositions[2] = bossPosition + new Vector3(positionDistance, 0, 0);
            playersTragetPositions[3] = bossPosition + new Vector3(0, -positionDistance, 0);
        }
    }

    public void Enable()
    {
        StartCoroutine(BossMovementCoroutine());
    }

    public void SetPlayersAlpha(float alpha)
    {
        for (int i = 0; i < playersCount; i++)
        {
            playerSkins[i].SetAlpha(alpha);
        }
    }

    public void EnablePlayersReactors()
    {
        for (int i = 0; i < playersCount; i++)
        {
            playerSkins[i].EnableReactorEffect();
        }
    }

    public void PlayEndCinematic()
    {
        StartCoroutine(EndCinematicCoroutine());
    }

    private void Update()
    {
        if (bossUpdateMovement)
        {
            bossRotationAngleEvolution += currentBossRotationSpeed * Time.deltaTime;
            // The spin and wobble are applied to the secondary transform, so the main transform
            // stays free for the entry move.
            bossSecondaryTransform.localRotation = Quaternion.Euler(0f, 0f, bossRotationAngleEvolution);

            bossRandomPositionEvolution += currenBossRandomPositionSpeed * Time.deltaTime;

            Vector3 pos = new Vector3(0f, 0f, 0f);
            // Perlin noise in 0..1 is remapped to -1..1 and then scaled. For example, noise 0.75
            // becomes 0.5, and with amplitude 0.4 the offset is 0.2.
            pos.x = Mathf.PerlinNoise(bossRandomPositionEvolution, bossRandomPositionSeed1) * 2f - 1f;
            pos.x *= currenBossRandomPositionAmplitude;
            pos.y = Mathf.PerlinNoise(bossRandomPositionEvolution, bossRandomPositionSeed2) * 2f - 1f;
            pos.y *= currenBossRandomPositionAmplitude;

            bossSecondaryTransform.localPosition = pos;
        }
    }

    // Coroutine for the boss movement in the first part of the cinematic (while the ships are following it)
    private IEnumerator BossMovementCoroutine()
    {
        yield return new WaitForSeconds(bossWaitBeforeMove);

        float t = 0f;
        while (t <= 1f)
        {
            // LerpUnclamped lets a curve that goes above 1 or below 0 overshoot past the resting
            // position or back past the start.
            Vector3 newPos = Vector3.LerpUnclamped(bossBeginPosition, bossPosition, bossMovementCurve.Evaluate(t));
            bossTransform.localPosition = newPos;
            // Smoothstep of t (3t² − 2t³) fades the wobble in gently at both ends of the move.
            currenBossRandomPositionAmplitude = Mathf.Lerp(0f, bossRandomPositionAmplitude, t * t * (3f - 2f * t));
            // Yielding before advancing t means the first frame shows t = 0. Because the loop can
            // end with t just under 1, the values are snapped to their targets afterwards.
            yield return null;
            t += Time.deltaTime / bossMovementDuration;
        }

        bossTransform.localPosition = bossPosition;
        currenBossRandomPositionAmplitude = bossRandomPositionAmplitude;
    }

    // Coroutine for the beginning of the ending animation
    private IEnumerator EndCinematicCoroutine()
    {
        // The boss must finish settling before the ships respawn, so this step is awaited.
        yield return StartCoroutine(StopBossMovementCoroutine());

        // Player speed-up is switched off for the ending. The time-scale controller keeps running
        // and eases back toward 1.
        CreditsManager.instance.creditsTimeScaleController.EnableControl(false);
        // The respawn is not awaited, so its fade overlaps waitBeforeMove and the move into
        // formation.
        StartCoroutine(RespawnPlayers());

        yield return new WaitForSeconds(waitBeforeMove);

        yield return StartCoroutine(GoToPositionCoroutine());

        DynamicMusicPlayer dynamicMusic = MainManager.instance.soundManager.dynamicMusicPlayer;
        WaitForFixedUpdate waitForFixedUpdate = new WaitForFixedUpdate();
        float timer = 0f;
        // Waits in fixed steps until the music reports that the credits timing has been reached.
        // The timer sums fixedDeltaTime, so it gives up after about 4 seconds of game time.
        while (!dynamicMusic.GetMusicTiming(CreditsManager.instance.creditsMusicTiming))
        {
            timer += Time.fixedDeltaTime;

            if (timer > 4f)
            {
                break;
            }

            yield return waitForFixedUpdate;
        }

        // Not awaited: the charge sound and reactor effects run while the ships wait for
        // waitHyperDriveLoad.
        StartCoroutine(HyperDriveLoadSoundCoroutine());

        yield return new WaitForSeconds(waitHyperDriveLoad);

        WaitForSeconds wait = new WaitForSeconds(waitbetweenShipsGoAway);
        // Each wait comes before its launch, so even the first ship leaves one interval after the
        // charge wait. Ships launch in index order.
        for (int i = 0; i < playersCount; i++)
        {
            yield return wait;
            StartCoroutine(GoAwayCoroutine(i));
        }

        // This delay counts from the last launch, not from when the last ship finishes its climb.
        yield return new WaitForSeconds(waitbeforeFinalMenu);

        // Both modes advance the difficulty. The normal mode then opens the final menu, while the
        // infinite mode loads the next level directly.
        if (!MainManager.instance.infiniteModeEnabled)
        {
            MainManager.instance.SetNextDifficulty();
            CreditsManager.instance.finalMenu.Open(true);
        }
        else
        {
            MainManager.instance.SetNextDifficulty();
            MainManager.instance.LoadNextLevel();
        }
    }

    private IEnumerator StopBossMovementCoroutine()
    {
        float startRotationSpeed = currentBossRotationSpeed;
        float startRandomPositionSpeed = currenBossRandomPositionSpeed;

        float t = 0f;
        while (t <= 1f)
        {
            // The same smoothstep ease brings the spin and wobble speeds down from their current
            // values to zero.
            float ease = t * t * (3f - 2f * t);

            currentBossRotationSpeed = Mathf.Lerp(startRotationSpeed, 0f, ease);
            currenBossRandomPositionSpeed = Mathf.Lerp(startRandomPositionSpeed, 0f, ease);

            yield return null;

            t += Time.deltaTime / bossStopMovementDuration;
        }

        currentBossRotationSpeed = 0f;
        currenBossRandomPositionSpeed = 0f;
        // Update stops writing the secondary transform here, so the loop below can drive it
        // without being overwritten.
        bossUpdateMovement = false;

        // localEulerAngles.z lies in 0..360. A positive spin ends at 360 and a negative spin at 0,
        // so the boss keeps turning the same way. For example, from 300 a positive spin turns 60
        // degrees forward, and a negative spin turns 300 degrees back.
        float startAngle = bossSecondaryTransform.localEulerAngles.z;
        float targetAngle;
        if (startRotationSpeed > 0f)
        {
            targetAngle = 360f;
        }
        else
        {
            targetAngle = 0f;
        }

        Vector3 startPos = bossSecondaryTransform.localPosition;
        Vector3 targetPos = new Vector3(0f, 0f, 0f);

        t = 0f;
        while (t <= 1f)
        {
            float ease = t * t * (3f - 2f * t);
            float newAngle = Mathf.Lerp(startAngle, targetAngle, ease);
            Vector3 newPos = Vector3.Lerp(startPos, targetPos, ease);

            bossSecondaryTransform.localRotation = Quaternion.Euler(0f, 0f, newAngle);
            bossSecondaryTransform.localPosition = newPos;

            yield return null;
            t += Time.deltaTime / bossBackToCenterDuration;
        }

        // 360 and 0 degrees are the same rotation, so the final snap uses 0 for both directions.
        bossSecondaryTransform.localRotation = Quaternion.Euler(0f, 0f, 0f);
        bossSecondaryTransform.localPosition = targetPos;
    }

    private IEnumerator RespawnPlayers()
    {
        bossFX.Stop();

        for (int i = 0; i < playersCount; i++)
        {
            playerSkins[i].gameObject.SetActive(true);
            // Every ship appears on the boss's resting position, which is where
            // GoToPositionCoroutine starts them from.
            playersTransforms[i].localPosition = bossPosition;
        }

        Color bossStartColor = bossSpriteRenderer.color;
        Color bossEndColor = bossStartColor;
        bossEndColor.a = 0f;
        // The end colour has zero alpha and full blue, so the boss tints toward blue as it fades
        // out along the curve.
        bossEndColor.b = 1f;

        float t = 0f;
        while (t <= 1f)
        {
            float bossFade = bossDisappearAlphaCurve.Evaluate(t);
            bossSpriteRenderer.color = Color.Lerp(bossStartColor, bossEndColor, bossFade);

            float playersAlpha = playersRespawnAlphaCurve.Evaluate(t);
            SetPlayersAlpha(playersAlpha);

            yield return null;

            t += Time.deltaTime / respawnDuration;
        }

        // The snap covers the last frame, where t may stop just short of 1, and the boss is then
        // hidden entirely.
        SetPlayersAlpha(1f);
        bossSpriteRenderer.gameObject.SetActive(false);
    }

    private IEnumerator GoToPositionCoroutine()
    {
        float t = 0f;
        while (t <= 1f)
        {
            float positionProgress = goToPositionCurve.Evaluate(t);
            for (int i = 0; i < playersCount; i++)
            {
                // LerpUnclamped lets the curve carry the ships past their formation spots before
                // they settle.
                Vector3 newPos = Vector3.LerpUnclamped(bossPosition, playersTragetPositions[i], positionProgress);
                playersTransforms[i].localPosition = newPos;
            }

            yield return null;

            t += Time.deltaTime / goToPostionDuration;
        }

        for (int i = 0; i < playersCount; i++)
        {
            playersTransforms[i].localPosition = playersTragetPositions[i];
        }
    }

    private IEnumerator HyperDriveLoadSoundCoroutine()
    {
        EnablePlayersReactors();

        int audioSourceIndex = SoundPlayer.instance.PlaySound(hyperDriveLoadSound);
        float time = 0f;
        while (time < hyperDriveLoadSoundDuration)
        {
            // The curves are sampled with elapsed seconds rather than a 0..1 fraction, so their
            // keys are read as times in seconds.
            float pitch = hyperDriveLoadSoundPitchCurve.Evaluate(time);
            float volume = hyperDriveLoadSoundVolumeCurve.Evaluate(time);
            SoundPlayer.instance.SetAudioVolumeAndPitch(audioSourceIndex, volume, pitch);

            yield return null;
            time += Time.deltaTime;
        }
        SoundPlayer.instance.StopSound(ref audioSourceIndex);
    }

    private IEnumerator GoAwayCoroutine(int index)
    {
        // The effect is parented to the ship so it climbs with it. Its colour owner is the player
        // index cast to Owner.
        GameObject fx = Object.Instantiate(hyperDriveFX, playersTransforms[index]);
        fx.GetComponent<ParticlesMultiplayerColor>().SetOwner((Owner)index);
        fx.SetActive(true);

        float t = 0f;
        while (t <= 1f)
        {
            float goAwayProgress = goAwayCurve.Evaluate(t);
            // Ships climb up to 16 units above their formation spot, which is the height used for
            // one level block in CreditsLevelManager.
            float height = goAwayProgress * 16f;
            Vector3 newPos = playersTragetPositions[index];
            newPos.y += height;
            playersTransforms[index].localPosition = newPos;

            yield return null;

            t += Time.deltaTime / goAwayDuration;
        }

        Vector3 targetPos = playersTragetPositions[index];
        targetPos.y += 16f;
        playersTransforms[index].localPosition = targetPos;
    }
}
