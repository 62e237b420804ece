/*
 * Runs a boss laser beam through four states: Inactive, Loading while a glow sprite fades in,
 * Shooting while the beam widens and damages what it overlaps, and Stopping while it narrows and
 * fades. Initialize must run first, because it creates the property block, the per-instance
 * material and the fixed-update wait object that the coroutines reuse. StartLaser only acts from
 * Inactive. ForceStop picks the stop coroutine that matches the current state. During opening and
 * retracting, each fixed step writes the beam's two half-widths and its length to both the
 * shader's deform vector and a four-point collider polygon, so the visible beam and the hit area
 * have the same shape.
 */
using System.Collections;
using UnityEngine;

public class Boss06BigLaser : MonoBehaviour
{
    /// <summary>
    /// Stopping is set only by StopLaserCoroutine. While it lasts, both StartLaser and ForceStop
    /// ignore calls until the state is back to Inactive.
    /// </summary>
    public enum Stat { Inactive, Loading, Shooting, Stopping };

    [SerializeField] private Renderer laserRenderer;
    [SerializeField] private PolygonCollider2D polygonCollider2D;
    [SerializeField] private ParticleSystem[] loadFX;
    [SerializeField] private ParticleSystem[] shootFX;
    [SerializeField] private SpriteRenderer glowSprite;
    [SerializeField] private ContactFilter2D contactFilter;

    [Space(20)]
    [SerializeField] private float distance;
    /// <summary>
    /// widthMultiplier1 is the final half-width at the beam's origin (y = 0). widthMultiplier2 is
    /// the final half-width at the far end (y = distance).
    /// </summary>
    [SerializeField] private float widthMultiplier1;
    [SerializeField] private float widthMultiplier2;

    [Space(20)]
    [SerializeField] private float loadDuration;
    [SerializeField] private AnimationCurve loadCurve;

    [Space(20)]
    [SerializeField] private float openDuration;
    /// <summary>
    /// This value is compared against normalized progress t in the range 0..1, not against seconds.
    /// The same holds for stopColliderTime.
    /// </summary>
    [SerializeField] private float activateColliderTime;
    [SerializeField] private AnimationCurve openWidthCurve1;
    [SerializeField] private AnimationCurve openWidthCurve2;
    /// <summary>
    /// A value of zero or less keeps the beam firing until ForceStop or ResetBigLaser ends it.
    /// </summary>
    [SerializeField] private float stayOpenDuration;

    [Space(20)]
    [SerializeField] private float stopDuration;
    [SerializeField] private float stopColliderTime;

    [Space(20)]
    [SerializeField] private StackableShakeData chargeShake;
    [SerializeField] private StackableShakeData shootShake;
    [SerializeField] private StackableShakeData shootingShake;
    [SerializeField] private StackableShakeData stopShake;

    [Space(20)]
    [SerializeField] private SoundData loopSound;
    [SerializeField] private SoundData loadSound;
    [SerializeField] private SoundData shootSound;

    private MaterialPropertyBlock materialPropertyBlock;
    private readonly int deformID = Shader.PropertyToID("_Deform");
    private readonly Vector2[] points = new Vector2[4];
    /// <summary>
    /// Holds at most 20 hits per overlap check. Any further overlaps are not reported that step.
    /// </summary>
    private readonly Collider2D[] collisionResult = new Collider2D[20];

    private WaitForFixedUpdate waitFixedUpdate;
    private float currentW1;
    private float currentW2;
    private Color currentGlowColor;
    private Stat stat;
    private int loadSoundId;
    /// <summary>
    /// A value of -1 means no loop sound is tracked, and pitch updates are skipped.
    /// </summary>
    public int loopSoundId;

    public void Initialize()
    {
        materialPropertyBlock = new MaterialPropertyBlock();
        // Reads the existing block first, so properties already set on the renderer are kept when
        // _Deform is written later.
        laserRenderer.GetPropertyBlock(materialPropertyBlock);
        waitFixedUpdate = new WaitForFixedUpdate();
        SetFXDuration(loadFX, loadDuration);
        laserRenderer.gameObject.GetComponent<MeshFilter>().mesh.bounds = new Bounds(new Vector3(0, 0, 0), new Vector3(float.MaxValue, float.MaxValue, float.MaxValue)); //enable mesh renderer even if object isn't in camera view
        // Copies the shared material so changes to this beam's material do not reach other
        // renderers that use it. OnDestroy releases this copy.
        Material material = new Material(laserRenderer.sharedMaterial);
        laserRenderer.material = material;
        SetInitValues();
    }

    void OnDestroy()
    {
        // Destroys the material instance assigned in Initialize, which would otherwise outlive
        // this component.
        Destroy(laserRenderer.material);
    }

    public void ResetBigLaser()
    {
        SetInitValues();
        // Clears any running start or stop coroutine so it cannot reactivate the object or change
        // widths after the reset.
        StopAllCoroutines();
    }

    private void SetInitValues()
    {
        polygonCollider2D.enabled = false;
        laserRenderer.enabled = false;
        glowSprite.enabled = false;
        gameObject.SetActive(false);

        currentW1 = 0;
        currentW2 = 0;
        // Caches the sprite's colour so later changes touch only the alpha and keep its RGB.
        currentGlowColor = glowSprite.color;
        stat = Stat.Inactive;
        loadSoundId = -1;
        loopSoundId = -1;
    }

    public Stat GetStat()
    {
        return stat;
    }

    public void StartLaser()
    {
        if (stat == Stat.Inactive)
        {
            gameObject.SetActive(true);
            // The GameObject is activated before StartCoroutine because Unity cannot start a
            // coroutine on an inactive object.
            StartCoroutine(StartLaserCoroutine());
        }
    }

    public void ForceStop()
    {
        if (stat == Stat.Loading)
        {
            // Stops the start coroutine first, so it no longer writes alpha or widths while the
            // stop sequence runs.
            StopAllCoroutines();
            StartCoroutine(StopLaserLoadingCoroutine());
        }
        else if (stat == Stat.Shooting)
        {
            StopAllCoroutines();
            StartCoroutine(StopLaserCoroutine());
        }
    }

    private void UpdateLaser(bool activateCollider)
    {
        // Packs the origin half-width, far half-width and length. For example, w1 = 0.5, w2 = 2
        // and distance = 30 describe a trapezoid 1 unit wide at the origin and 4 units wide 30
        // units away.
        Vector4 deform = new Vector4(currentW1, currentW2, distance, 0);
        materialPropertyBlock.SetVector(deformID, deform);
        laserRenderer.SetPropertyBlock(materialPropertyBlock);

        polygonCollider2D.enabled = activateCollider;

        if (activateCollider)
        {
            // These local-space points trace the same trapezoid as the shader: the origin edge at
            // y = 0 and the far edge at y = distance.
            points[0] = new Vector2(currentW1, 0);
            points[1] = new Vector2(-currentW1, 0);
            points[2] = new Vector2(-currentW2, distance);
            points[3] = new Vector2(currentW2, distance);
            polygonCollider2D.points = points;
            CheckCollision();
        }
    }

    private void CheckCollision()
    {
        int hitCount = Physics2D.OverlapCollider(polygonCollider2D, contactFilter, collisionResult);
        for (int i = 0; i < hitCount; i++)
        {
            IDamageable damageable = collisionResult[i].GetComponent<IDamageable>();
            if (damageable != null)
            {
                // Each overlapping IDamageable takes 10 damage per check, which means once per
                // fixed step while the collider is active. Damage therefore grows with the time
                // spent inside the beam.
                damageable.Hit(10, HitType.Shot, Owner.none);
            }
        }
    }

    private void SetFXDuration(ParticleSystem[] particleSystems, float duration)
    {
        for (int i = 0; i < particleSystems.Length; i++)
        {
            // MainModule is a struct wrapper around the particle system, so setting duration
            // through this local copy still changes the system itself.
            ParticleSystem.MainModule module = particleSystems[i].main;
            module.duration = duration;
        }
    }

    public IEnumerator StartLaserCoroutine()
    {
        stat = Stat.Loading;
        bool activateCollider = false;

        // The glow starts fully transparent and is revealed by the load curve.
        currentGlowColor.a = 0;
        glowSprite.color = currentGlowColor;
        glowSprite.enabled = true;
        if (chargeShake != null)
        {
            StackableShakeParam scCharge = chargeShake.stackableShakeParam;
            scCharge.duration = loadDuration;
            StackableShake.instance.Shake(scCharge);
        }
        FXUtilities.PlayParticleSystem(loadFX);

        if (loadSound != null)
        {
            loadSoundId = SoundPlayer.instance.PlaySound(loadSound);
        }

        // The load phase advances on frame time, while the open and stop phases use fixed time.
        // For example, loadDuration = 2 at 60 fps adds about 0.0083 per frame, so the phase takes
        // about 120 frames.
        for (float t = 0; t < 1;
            t += Time.deltaTime / loadDuration)
        {
            float tCurve = loadCurve.Evaluate(t);
            currentGlowColor.a = tCurve;
            glowSprite.color = currentGlowColor;
            yield return null;
        }

        // The loop exits before the curve is evaluated at t = 1, so alpha is set to full here.
        currentGlowColor.a = 1;
        glowSprite.color = currentGlowColor;
        laserRenderer.enabled = true;

        // Only the tracked id is cleared here; the load sound itself is not stopped.
        loadSoundId = -1;
        stat = Stat.Shooting;
        if (shootSound != null)
        {
            SoundPlayer.instance.PlaySound(shootSound);
        }
        if (shootShake != null)
        {
            StackableShakeParam scShoot = shootShake.stackableShakeParam;
            scShoot.duration = openDuration;
            StackableShake.instance.Shake(scShoot);
        }
        FXUtilities.PlayParticleSystem(shootFX);

        if (loopSound != null)
        {
            loopSoundId = SoundPlayer.instance.PlaySoundFadeIn(loopSound, openDuration);
        }

        for (float t = 0; t < 1; t += Time.fixedDeltaTime / openDuration)
        {
            // The collider switches on once progress passes activateColliderTime and then stays
            // on. For example, a value of 0.3 with openDuration = 1 turns it on about 0.3 s after
            // the beam appears.
            if (activateCollider == false && t > activateColliderTime)
            {
                activateCollider = true;
            }
            currentW1 = openWidthCurve1.Evaluate(t) * widthMultiplier1;
            currentW2 = openWidthCurve2.Evaluate(t) * widthMultiplier2;
            UpdateLaser(activateCollider);
            if (loopSoundId >= 0)
            {
                // Pitch rises from pitch.x to pitch.y as the beam opens. StopLaserCoroutine lowers
                // it back the other way.
                SoundPlayer.instance.SetAudioPitch(loopSoundId, Mathf.Lerp(loopSound.pitch.x, loopSound.pitch.y, t));
            }
            yield return waitFixedUpdate;
        }

        // Widths are set to the full multipliers, whatever the curves give at t = 1, and the
        // collider is forced on.
        currentW1 = widthMultiplier1;
        currentW2 = widthMultiplier2;
        UpdateLaser(true);
        if (shootingShake != null)
        {
            StackableShakeParam scShooting = shootingShake.stackableShakeParam;
            scShooting.duration = stayOpenDuration;
            StackableShake.instance.Shake(scShooting);
        }
        // With a positive stay time, this loop ends after that many seconds. The coroutine then
        // finishes while the state is still Shooting and the beam is still shown, so only
        // ForceStop retracts it.
        if (stayOpenDuration > 0)
        {
            for (float t = 0; t < stayOpenDuration; t += Time.fixedDeltaTime)
            {
                // Widths no longer change at this point, so only the overlap test repeats each
                // fixed step.
                CheckCollision();
                yield return waitFixedUpdate;
            }
        }
        else
        {
            // With no positive stay time, this loop runs until ForceStop or ResetBigLaser stops
            // the coroutine.
            while (true)
            {
                CheckCollision();
                yield return waitFixedUpdate;
            }
        }
    }

    public IEnumerator StopLaserLoadingCoroutine()
    {
        // The fade starts from whatever alpha the load phase had reached when it was interrupted.
        float startGlowAlpha = currentGlowColor.a;

        FXUtilities.StopParticleSystem(loadFX);
        SoundPlayer.instance.StopSound(ref loadSoundId);

        // The fade always takes 0.25 s. With fixedDeltaTime = 0.02, t grows by 0.08 per step, so
        // the fade lasts about 13 steps.
        for (float t = 0; t < 1; t += Time.fixedDeltaTime / 0.25f)
        {
            currentGlowColor.a = Mathf.Lerp(startGlowAlpha, 0, t);
            glowSprite.color = currentGlowColor;
            yield return waitFixedUpdate;
        }
        glowSprite.enabled = false;
        stat = Stat.Inactive;
        gameObject.SetActive(false);
    }

    public IEnumerator StopLaserCoroutine()
    {
        stat = Stat.Stopping;
        bool activateCollider = true;

        if (stopShake != null)
        {
            StackableShakeParam scStop = stopShake.stackableShakeParam;
            scStop.duration = stopDuration;
            StackableShake.instance.Shake(scStop);
        }

        // The current widths are captured so the beam can retract from either a full or a partly
        // open state.
        float startW1 = currentW1;
        float startW2 = currentW2;
        float startGlowAlpha = currentGlowColor.a;

        for (float t = 0; t < 1; t += Time.fixedDeltaTime / stopDuration)
        {
            // The collider switches off once progress passes stopColliderTime, so hits end before
            // the beam has fully shrunk.
            if (activateCollider && t > stopColliderTime)
            {
                activateCollider = false;
            }
            // Smoothstep easing: t = 0.25 gives 0.15625 and t = 0.5 gives 0.5, so the width
            // shrinks slowly at first and then faster.
            float tSmooth = t * t * (3 - 2 * t);
            currentW1 = Mathf.Lerp(startW1, 0, tSmooth);
            currentW2 = Mathf.Lerp(startW2, 0, tSmooth);
            UpdateLaser(activateCollider);
            // The glow fades linearly while the widths ease.
            currentGlowColor.a = Mathf.Lerp(startGlowAlpha, 0, t);
            glowSprite.color = currentGlowColor;
            if (loopSoundId >= 0)
            {
                SoundPlayer.instance.SetAudioPitch(loopSoundId, Mathf.Lerp(loopSound.pitch.y, loopSound.pitch.x, t));
            }
            yield return waitFixedUpdate;
        }
        // The loop sound fades out over 0.5 s, after the beam has already reached zero width.
        SoundPlayer.instance.StopSoundFadeOut(ref loopSoundId, 0.5f);
        glowSprite.enabled = false;
        // The last UpdateLaser call may have left the collider on if progress never passed
        // stopColliderTime, so it is disabled here.
        polygonCollider2D.enabled = false;
        laserRenderer.enabled = false;
        stat = Stat.Inactive;
        gameObject.SetActive(false);
    }
}
