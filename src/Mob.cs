/*
 * Drives one pooled enemy through its lifetime. Initialize gathers the child components once, and
 * Enable resets state each time the enemy is reused. After Enable, two coroutines run the spawn
 * fade and the wait before isActivated is set. Update and FixedUpdate pass ticks to the IUpdatable
 * and IFixedUpdatable children, and FixedUpdate also refreshes isInBounds. MobHit calls DestroyMob
 * on death, which awards kills, drops and score, then runs the death fade before the object
 * deactivates itself. Other components read dying, isActivated, isteleporting and isInBounds to
 * follow this lifecycle.
 */
using System.Collections;
using UnityEngine;

public class Mob : MonoBehaviour, IPoolable
{
    public MobData data;
    public CollectableDropData collectableDropData;
    public Transform lookTransform;
    public MobPlayerDetector mobPlayerDetector;
    public ReactorEffectBase reactorEffect;
    public MobWeaponManagerBase mobWeaponManagerBase;
    public MobHit mobHit;
    public Collider2D coll2D;

    [SerializeField]
    SpriteRenderer[] spriteRenderers;

    [SerializeField]
    bool giveNoScore;

    [HideInInspector]
    public bool gameObjectActive;
    [HideInInspector]
    public bool isActivated;
    private static Vector3 defaultSuicideBouletteDirection = new Vector3(0.0f, -1.0f, 0.0f);

    [HideInInspector]
    public bool dying;
    [HideInInspector]
    public bool isteleporting;
    [HideInInspector]
    public Transform trsf;
    [HideInInspector]
    public bool switchStat;
    [HideInInspector]
    public bool isInBounds;

    bool launchingSuicideBoulettes;

    Coroutine hitCoroutine;

    IUpdatable[] iUpdatables;
    int iUpdatablesCount;

    IFixedUpdatable[] iFixedUpdatables;
    int iFixedUpdatablesCount;

    /// <summary>
    /// Collected including inactive children, so components under disabled objects are still
    /// initialized, enabled and disabled along with the mob.
    /// </summary>
    MobComponent[] mobComponents;

    int layerID;
    /// <summary>
    /// Green is 1 and alpha is 0, so a spawn starts fully green-tinted and invisible. Blue is
    /// random per instance, and SetColors never writes blue, so it keeps that value for the life of
    /// the instance.
    /// </summary>
    Color startColor;

    /// <summary>
    /// Must run once before the first Enable, because Enable and the coroutines rely on trsf, the
    /// cached component arrays and the saved layer. Components receive Initialize(this) after
    /// data.Setup and after lookTransform falls back to the mob's own transform.
    /// </summary>
    public void Initialize()
    {
        // The detector only matters for aiming at the player or waiting for detection, so this
        // warns when neither flag makes use of it.
        if (!data.setDirectionTowardsPlayer && !data.awakeOnDetection && mobPlayerDetector != null)
        {
            Debug.LogWarning("Useless MobPlayerDetector on" + gameObject.name);
        }

        mobComponents = GetComponentsInChildren<MobComponent>(true);

        data.Setup();

        trsf = transform;
        if (lookTransform == null)
        {
            lookTransform = trsf;
        }

        for (int i = 0; i < mobComponents.Length; ++i)
        {
            mobComponents[i].Initialize(this);
        }   

        if (reactorEffect != null)
        {
            reactorEffect.Initialize(data.speed);
        }


        // Unlike mobComponents, these lookups skip inactive children. The counts are cached so
        // Update and FixedUpdate can loop without reading the array length.
        iUpdatables = GetComponentsInChildren<IUpdatable>();
        iUpdatablesCount = iUpdatables.Length;

        iFixedUpdatables = GetComponentsInChildren<IFixedUpdatable>();
        iFixedUpdatablesCount = iFixedUpdatables.Length;

        layerID = gameObject.layer;
        startColor = new Color(0.0f, 1.0f, Random.value, 0.0f);

        isteleporting = false;
    }

    /// <summary>
    /// Called on each reuse. It subscribes to the player-death and destroy-mobs events, and
    /// OnDisable removes them again, so subscriptions stay paired across reuse.
    /// </summary>
    public void Enable()
    {
        gameObject.SetActive(true);

        gameObjectActive = true;
        PlayersManager.OnDeath += OnPlayerDeath;
        GameManager.OnDestroyMobs += OnDestroyMob;

        dying = false;
        launchingSuicideBoulettes = false;
        isActivated = false;
        switchStat = PlayersSwitchManager.GetSwitchStatFromPosition(trsf.position.x);
        isInBounds = false;

        // Uses the same two-layer test as FixedUpdate, so components that read isInBounds before
        // the first physics step see the current value.
        if (LevelManager.layer1Bounds.Contains(trsf.localPosition))
        {
            isInBounds = true;
        }
        else if (LevelManager.layer2Bounds.Contains(trsf.localPosition))
        {
            isInBounds = true;
        }

        // Only the first sprite renderer swaps sprites; WaitBeforeActivation later blinks it
        // between the inactive and active sprites.
        if(data.blinkBeforeActivation)
        {
            spriteRenderers[0].sprite = data.inactiveSprite;
        }

        EnableComponents();

        // Both coroutines run side by side. The spawn fade lasts spawnAnimationDuration while
        // activation follows its own timing, so a mob can become active before or after its fade
        // ends.
        StartCoroutine(SpawnCoroutine());
        StartCoroutine(WaitBeforeActivation());
    }

    public void SetParent(Transform parent)
    {

    }

    #region blasting

    public bool CheckIfBlasting()
    {
        // With no weapon manager, the mob never counts as blasting.
        if(mobWeaponManagerBase == null)
        {
            return false;
        }
        return mobWeaponManagerBase.IsAnyWeaponBlasting();
    }

    #endregion

    #region drawing
    /// <summary>
    /// Writes red, green and alpha on every listed renderer and leaves blue untouched. Red carries
    /// the hit flash, green the value passed as white, and alpha the fade.
    /// </summary>
    public void SetColors(float hit, float white, float alpha)
    {
        for(int i = 0; i < spriteRenderers.Length; ++i)
        {
            SpriteRenderer spriteRenderer = spriteRenderers[i];

            Color color = spriteRenderer.color;
            color.r = hit;
            color.g = white;
            color.a = alpha;
            spriteRenderer.color = color;
        }
    }
    #endregion

    /// <summary>
    /// Runs both on a normal deactivation and at the end of death. A dying mob has already disabled
    /// its components in DestroyCoroutine, so they are only disabled here when the object was
    /// switched off some other way, such as a deactivator trigger or a player death.
    /// </summary>
    void OnDisable()
    {
        PlayersManager.OnDeath -= OnPlayerDeath;
        GameManager.OnDestroyMobs -= OnDestroyMob;
        gameObjectActive = false;

        if (!dying)
        {
            DisableComponents();
        }
    }

    void OnPlayerDeath()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Goes through mobHit so the kill follows the normal path. InstaKill makes DestroyMob skip
    /// kill stats, drops and score.
    /// </summary>
    void OnDestroyMob()
    {
        mobHit.Hit(int.MaxValue, HitType.InstaKill, Owner.none);
    }

    void Update()
    {
        for(int i = 0; i < iUpdatablesCount; ++i)
        {
            iUpdatables[i].DoUpdate();
        }
    }

    void FixedUpdate()
    {
        // Bounds are checked again every physics step, so MobGlitchedMovement stops teleporting
        // once the mob leaves both level layers.
        if (LevelManager.layer1Bounds.Contains(trsf.localPosition))
        {
            isInBounds = true;
        }
        else if (LevelManager.layer2Bounds.Contains(trsf.localPosition))
        {
            isInBounds = true;
        }
        else
        {
            isInBounds = false;
        }

        for (int i = 0; i < iFixedUpdatablesCount; ++i)
        {
            iFixedUpdatables[i].DoFixedUpdate();
        }
    }

    /// <summary>
    /// The dying guard turns repeated kills, or hits during the death fade, into no-ops. Collision
    /// and InstaKill deaths give no kill count, drops or score. Every other hit type counts a kill,
    /// and OverClock and AoeOverClock also add an overclocked kill. Those deaths then spawn
    /// collectables and call ActivateCollectableScore at the mob's world position, passing 0
    /// instead of data.score when giveNoScore is set.
    /// </summary>
    public void DestroyMob(HitType hitType, Owner owner)
    {
        if (dying)
        {
            return;
        }

        if (hitType != HitType.Collision && hitType != HitType.InstaKill)
        {
            StatsManager.instance.AddToMobsKills();

            if(hitType == HitType.OverClock || hitType == HitType.AoeOverClock)
            {
                StatsManager.instance.AddToMobsKillsOverclocked();
            }

            Vector3 worldPosition = trsf.position;
            GameManager.instance.dropManager.SpawnCollectables(worldPosition, collectableDropData);
            if(giveNoScore)
            {
                GameManager.instance.scoreManager.ActivateCollectableScore(worldPosition, owner, 0, data.overClockBonus, true, false);
            }
            else
            {
                GameManager.instance.scoreManager.ActivateCollectableScore(worldPosition, owner, data.score, data.overClockBonus, true, true);
            }
        }

        // Stopping all coroutines first keeps the spawn fade, hit flash or activation blink from
        // writing colors or sprites over the death fade.
        StopAllCoroutines();
        StartCoroutine(DestroyCoroutine());
    }

    /// <summary>
    /// Restarts the flash on each hit, so an older flash coroutine cannot reset the color in the
    /// middle of a newer one.
    /// </summary>
    public void HitAnimation()
    {
        if(hitCoroutine != null)
        {
            StopCoroutine(hitCoroutine);
        }
        hitCoroutine = StartCoroutine(HitCouroutine());
    }

    const float blinkDuration = 0.075f;

    /// <summary>
    /// Turns off every MobComponent, stops the reactor effect and disables the collider, so an
    /// inactive or dead mob neither acts nor collides.
    /// </summary>
    void DisableComponents()
    {
        for (int i = 0; i < mobComponents.Length; ++i)
        {
            mobComponents[i].Disable();
        }
        if (reactorEffect != null)
        {
            reactorEffect.Stop();
            reactorEffect.enabled = false;
        }
        coll2D.enabled = false;
    }

    void EnableComponents()
    {
        for (int i = 0; i < mobComponents.Length; ++i)
        {
            mobComponents[i].Enable();
        }

        if (reactorEffect != null)
        {
            // The reactor effect is enabled but then stopped, so it starts idle on each spawn.
            reactorEffect.enabled = true;
            reactorEffect.Stop();
        }

        coll2D.enabled = true;
    }

    IEnumerator HitCouroutine()
    {
        // Red goes to 1 for data.waitHit, then back to 0.
        SetColors(1.0f, 0.0f, 1.0f);
        yield return data.waitHit;
        SetColors(0.0f, 0.0f, 1.0f);
    }

    /// <summary>
    /// Moves the mob to layer 18 for the fade, then restores the layer saved in Initialize. timer
    /// gains deltaTime / spawnAnimationDuration each frame. With a duration of 0.5 s at 60 fps it
    /// rises about 0.033 per frame and ends after about 30 frames. Green falls from 1 to 0 while
    /// alpha is 1.5 × timer, which passes 1 at timer ≈ 0.67.
    /// </summary>
    IEnumerator SpawnCoroutine()
    {
        gameObject.layer = 18;
        for(int i = 0; i < spriteRenderers.Length; ++i)
        {
            spriteRenderers[i].color = startColor;
        }
        float timer = 0.0f;
        while(timer < 1.0f)
        {
            timer += Time.deltaTime / data.spawnAnimationDuration;
            SetColors(0.0f, 1.0f - timer, 1.5f * timer);
            yield return null;
        }
        SetColors(0.0f, 0.0f, 1.0f);
        gameObject.layer = layerID;
    }

    /// <summary>
    /// dying is set before anything else so that OnDisable, OnTriggerExit2D and DestroyMob all see
    /// it. When the count is positive, suicide boulettes launch from the mob's transform; the
    /// components are then disabled and the destroy FX is placed at the mob's position.
    /// </summary>
    IEnumerator DestroyCoroutine()
    {
        dying = true;
        isActivated = false;

        if(data.suicideBoulettesCount > 0)
        {
            GameManager.instance.suicideBoulettesManager.LaunchSuicideBoulettes(data.suicideBoulettesCount, trsf);
        }

        DisableComponents();

        data.destroyFXPool.ActivateAndSetPosition(trsf.position);
        // timer falls from 1 to 0 over deathAnimationDuration. Red rises to 1 while alpha drops to
        // 0, so the mob turns red as it fades out.
        float timer = 1.0f;
        while(timer > 0.0f)
        {
            timer -= Time.deltaTime / data.deathAnimationDuration;
            SetColors(1.0f - timer, 0.0f, timer);
            yield return null;
        }
        SetColors(1.0f, 0.0f, 0.0f);

        while(launchingSuicideBoulettes)
        {
            yield return null;
        }

        gameObject.SetActive(false);
    }

    /// <summary>
    /// With awakeOnDetection, the mob waits until mobPlayerDetector reports the player in range, so
    /// a detector must be assigned.
    /// </summary>
    IEnumerator WaitBeforeActivation()
    {
        if (data.awakeOnDetection)
        {
            while (!mobPlayerDetector.inRange)
            {
                yield return null;
            }
        }



        // Without blinking, the wait is the prebuilt data.waitActivation. With blinking, the
        // sprite toggles every blinkDuration until the summed steps reach activationDelay.
        if (!data.blinkBeforeActivation)
        {
            yield return data.waitActivation;
        }
        else
        {
            float timer = (0.0f);
            bool blink = false;
            WaitForSeconds waitBlink = new WaitForSeconds(blinkDuration);

            // Example: activationDelay 0.2 gives three steps (timer 0.075, 0.15, 0.225), showing
            // the active, inactive and active sprites over about 0.225 s. After the loop, the
            // active sprite is set regardless of which one was shown last.
            while (timer < data.activationDelay)
            {
                timer += blinkDuration;
                blink = !blink;

                if (blink)
                {
                    spriteRenderers[0].sprite = data.activeSprite;
                }
                else
                {
                    spriteRenderers[0].sprite = data.inactiveSprite;
                }

                yield return waitBlink;
            }
            spriteRenderers[0].sprite = data.activeSprite;

            // waitDetectionAfterBlink adds a second wait for the player to come in range once the
            // blink is over.
            if(mobPlayerDetector != null && data.waitDetectionAfterBlink)
            {
                while (!mobPlayerDetector.inRange)
                {
                    yield return null;
                }
            }
        }
        // MobGlitchedMovement waits on this flag before it starts teleporting.
        isActivated = true;

        if(mobPlayerDetector != null && data.infinitDetectionRangeAfterActivation)
        {
            mobPlayerDetector.SetRangeSquared(-1.0f);
        }
    }

    /// <summary>
    /// deactivatorMask is a layer bitmask: an object on layer 9 tests bit 1 &lt;&lt; 9 = 512. A
    /// dying mob is left to finish its death fade, and a mob in the middle of a teleport is not
    /// deactivated.
    /// </summary>
    void OnTriggerExit2D(Collider2D other)
    {
        if ((data.deactivatorMask & (1 << other.gameObject.layer)) != 0)
        {
            if (!dying && !isteleporting)
            {
                gameObject.SetActive(false);
            }
        }
    }

    void OnDrawGizmosSelected()
    {
        // Shows the detection radius in the editor: green when the range is positive, red when it
        // is zero or negative.
        if (data.setDirectionTowardsPlayer || data.awakeOnDetection)
        {
            if (data.detectionRange > 0.0f)
            {
                Gizmos.color = Color.green;
            }
            else
            {
                Gizmos.color = Color.red;
            }
            Gizmos.DrawWireSphere(transform.position, data.detectionRange);
        }
    }
}
