/*
 * Acts as one damageable half of Boss00. The boss drives it through Initialize, Enable,
 * MoveToTarget, ActivateLights, Shoot and ResetModule. Hit ignores damage until the module is
 * vulnerable; after that it subtracts life, raises particle emission as damage builds, flashes the
 * sprite and reports the damage to the boss gauge. When the first module dies, the other is
 * flagged lastOne and fires weapons 0 to 2 instead of 0 and 1, and the module that dies second
 * destroys the boss. Lights use the sprite's blue channel, the hit flash uses red, and the switch
 * fade uses green and alpha.
 */
using System.Collections;
using UnityEngine;

public class Boss00Module : MonoBehaviour, IDamageable
{
    #region Enclosures

    [SerializeField]
    private Rigidbody2D rgdBody2D;
    [SerializeField]
    private int life;
    [SerializeField]
    private ParticleSystem lighting;
    [SerializeField]
    private Boss00Module otherModule;
    [SerializeField]
    private GameObject switchFX;
    [SerializeField]
    private BossDestructionData[] bossDestructionDatas;
    [SerializeField]
    private SoundData hitInvulnerableSound;

    /// <summary>
    /// True means the module sits at the unshifted position, and false means it is shifted by the
    /// boss's switchoffset.
    /// </summary>
    [HideInInspector]
    public bool switchStat;
    [HideInInspector]
    public bool vulnerable;
    [HideInInspector]
    public bool isActive;
    [HideInInspector]
    public bool lastOne;

    private BossWeaponManager bossWeaponManager;
    private Collider2D[] coll2Ds;
    private SpriteRenderer spriteRenderer;

    private Boss00 boss;

    private bool initialSwitchStat;
    /// <summary>
    /// Read on every step of MoveToTargetCoroutine, so a new MoveToTarget call replaces it for the
    /// movement it starts.
    /// </summary>
    private Vector2 targetPosition;
    private bool activateLight;
    private bool dying;

    private int startLife;
    private int currentLife;
    private int overClockBonus;

    private ParticleSystem.EmissionModule emissionModule;

    /// <summary>
    /// Each handle is set back to null when its coroutine ends, so a non-null value means that
    /// coroutine is still running.
    /// </summary>
    private Coroutine hitCoroutine;
    private Coroutine activateLightsCoroutine;
    private Coroutine moveToTargetCoroutine;
    private Coroutine switchCoroutine;
    #endregion

    #region Methods
    #region Core
    /// <summary>
    /// phase sets initialSwitchStat, which Enable restores on each spawn. The method returns this
    /// module's life after the difficulty adjustment, and the boss adds that into its total.
    /// </summary>
    public int Initialize(Boss00 parentBoss, Vector3 startPosition, bool phase)
    {
        boss = parentBoss;
        initialSwitchStat = phase;
        switchStat = initialSwitchStat;

        // Components re currupt
        bossWeaponManager = GetComponent<BossWeaponManager>();
        bossWeaponManager.Initialize();

        coll2Ds = GetComponents<Collider2D>();
        spriteRenderer = GetComponent<SpriteRenderer>();

        // Must come after spriteRenderer is fetched, because a zero duration writes the sprite's
        // blue channel directly.
        ActivateLights(false, 0);

        emissionModule = lighting.emission;
        // Emission starts at zero and is raised only in Hit, so no particles appear until damage
        // is taken.
        emissionModule.rateOverTime = 0;
        lighting.Play(false);

        // position à decayer pour la phase 2
        if (initialSwitchStat)
        {
            rgdBody2D.position = startPosition;
        }
        else
        {
            rgdBody2D.position = startPosition + boss.switchoffset;
        }

        for (int i = 0; i < bossDestructionDatas.Length; i++)
        {
            bossDestructionDatas[i].Setup();
        }

        // The overclock bonus is computed from the serialized life, before the difficulty
        // adjustment on the next line.
        overClockBonus = boss.GetOverClockBonus(life);
        startLife = boss.SetLifeAccordingToDifficulty(life, true);
        return startLife;
    }

    public void Enable()
    {
        EnableColliders(true);
        // Black with full alpha: red 0 means no hit flash, blue 0 means lights off, and green 0
        // matches the end of a switch fade-in.
        spriteRenderer.color = new Color(0, 0, 0, 1);
        currentLife = startLife;
        dying = false;

        isActive = true;
        vulnerable = false;
        lastOne = false;
        switchStat = initialSwitchStat;
        switchFX.SetActive(false);

        gameObject.SetActive(true);
    }

    public void ResetModule(Vector3 startPosition)
    {
        // StopAllCoroutines leaves the stored handles set, so they are cleared here; otherwise
        // later null checks would treat finished coroutines as still running.
        StopAllCoroutines();
        hitCoroutine = null;
        activateLightsCoroutine = null;
        moveToTargetCoroutine = null;
        switchCoroutine = null;

        ActivateLights(false, 0);
        emissionModule.rateOverTime = 0;
        lighting.Play(false);
        StopShoot();

        // The module stays hidden until Enable activates it again.
        gameObject.SetActive(false);

        if (initialSwitchStat)
        {
            transform.position = startPosition;
        }
        else
        {
            transform.position = startPosition + boss.switchoffset;
        }
    }

    public void Shoot()
    {
        // Any running pattern is stopped first, so a second call swaps in the new weapon set
        // instead of adding to the old one.
        bossWeaponManager.StopShootImmediate();

        if(lastOne == false)
        {
            int[] index = new int[2] {0,1};
            bossWeaponManager.Shoot(index);
        }
        
        if(lastOne == true)
        {

            int[] index = new int[3] {0,1,2};
            bossWeaponManager.Shoot(index);
        }
    }

    public void StopShoot()
    {
        bossWeaponManager.StopShootImmediate();
    }

    public void Hit(int damages, HitType hitType, Owner owner)
    {
        // While the module is invulnerable, only shot and overclock hits play a sound; the damage
        // is dropped and the gauge is not updated.
        if(vulnerable == false)
        {
            if(hitType == HitType.Shot || hitType == HitType.OverClock)
            {
                if (hitInvulnerableSound != null)
                {
                    SoundPlayer.instance.PlaySound(hitInvulnerableSound);
                }
            }

            return;
        }

        currentLife -= damages;

        // Emission grows with the square of the fraction of life lost: startLife 100 and
        // currentLife 40 give 0.6, then 0.36 × 50 = 18 per second.
        float percent = ((float)startLife - (float)currentLife) / startLife;
        emissionModule.rateOverTime = percent * percent * 50f;

        if (currentLife <= 0)
        {
            // Limits the reported damage to the life that was actually left: with 5 life and an 8
            // damage hit, currentLife becomes -3 and damages becomes 5. A hit after death reports
            // 0.
            damages += currentLife;
            currentLife = 0;

            // Further hits can arrive during the destruction sequence, and this flag keeps a
            // second DestroyCoroutine from starting.
            if(dying == false)
            {
                StartCoroutine(DestroyCoroutine(owner));
            }  
        }
        else
        {
            // A new hit restarts the flash so that its full duration runs from the latest hit.
            if (hitCoroutine != null)
            {
                StopCoroutine(hitCoroutine);
            }
            hitCoroutine = StartCoroutine(HitCouroutine());
        }

        boss.UpdateBossLifeGauge(damages);
    }

    private IEnumerator HitCouroutine()
    {
        // The red channel is raised for boss.waitHit and then set back to 0, while green and blue
        // keep their current values.
        spriteRenderer.color = new Color(1, spriteRenderer.color.g, spriteRenderer.color.b, 1f);
        yield return boss.waitHit;
        spriteRenderer.color = new Color(0, spriteRenderer.color.g, spriteRenderer.color.b, 1f);
    }

    private IEnumerator DestroyCoroutine(Owner owner)
    {
        // Both flags are set before anything else. isActive ends this module's movement loop in
        // the boss and tells the other module that this one is gone.
        dying = true;
        isActive = false;

        // Only the second module to die destroys the boss.
        if (otherModule.isActive == false)
        {
            boss.DestroyBoss(owner);
        }

        lighting.Stop(false);
        EnableColliders(false);
        StopShoot();

        // Stops any movement in progress so the module stays in place during its destruction
        // sequence.
        if (moveToTargetCoroutine != null)
        {
            StopCoroutine(moveToTargetCoroutine);
            moveToTargetCoroutine = null;
        }

        SpriteRenderer[] renderers = new SpriteRenderer[]
        {
            spriteRenderer
        };

        // Waits for the whole destruction sequence before handing over to the surviving module and
        // hiding this one.
        yield return StartCoroutine(boss.PlayDestructionDataCoroutine(bossDestructionDatas, transform, renderers, overClockBonus, owner, true));


        // The survivor is promoted only if this module was not already the last one. Its Shoot
        // call starts weapons 0 to 2, and from then on its movement loop halves the move time.
        if (lastOne == false && otherModule.isActive == true)
        {
            otherModule.lastOne = true;
            otherModule.Shoot();
        }

        gameObject.SetActive(false);
    }

    private void EnableColliders(bool enable)
    {
        for (int i = 0; i < coll2Ds.Length; i++)
        {
            coll2Ds[i].enabled = enable;
        }
    }

    public void ActivateLights(bool activate, float duration)
    {
        activateLight = activate;

        // A duration of zero or less sets the blue channel at once; a longer duration starts a
        // fade and cancels any fade already running.
        if (duration <= 0)
        {
            Color col = spriteRenderer.color;

            if (activateLight)
            {
                spriteRenderer.color = new Color(col.r, col.g, 1f, col.a);
            }
            else
            {
                spriteRenderer.color = new Color(col.r, col.g, 0f, col.a);
            }
        }
        else
        {
            if(activateLightsCoroutine != null)
            {
                StopCoroutine(activateLightsCoroutine);
            }

            activateLightsCoroutine = StartCoroutine(ActivateLightsCoroutine(duration));
        }
    }
    private IEnumerator ActivateLightsCoroutine(float duration)
    {
        Color startColor = spriteRenderer.color;

        // Blue always ramps across the full range, from 0 to 1 or from 1 to 0, whatever value it
        // held before. Red, green and alpha stay at their values from the fade's first frame.
        for (float i = 0 ; i < duration; i+= Time.deltaTime)
        {
            float value = 0;

            if (activateLight)
            {
                value = i / duration;
            }
            else
            {
                value = 1 - (i / duration);
            }

            spriteRenderer.color = new Color(startColor.r, startColor.g, value, startColor.a);

            yield return null;
        }

        // The loop can end short of the end value, so the final blue value is set exactly here.
        if (activateLight)
        {
            spriteRenderer.color = new Color(startColor.r, startColor.g, 1f, startColor.a);
        }
        else
        {
            spriteRenderer.color = new Color(startColor.r, startColor.g, 0f, startColor.a);
        }

        activateLightsCoroutine = null;
    }

    public void MoveToTarget(Vector2 target, float duration)
    {
        targetPosition = target;
        if(moveToTargetCoroutine != null)
        {
            StopCoroutine(moveToTargetCoroutine);
        }

        moveToTargetCoroutine = StartCoroutine(MoveToTargetCoroutine(duration));
    }

    private IEnumerator MoveToTargetCoroutine(float duration)
    {       
        Vector3 initialPosition = rgdBody2D.position;

        // Steps in fixed time and waits for FixedUpdate, easing along the boss's smoothCurve. With
        // duration 1, the step at i = 0.5 sits at smoothCurve(0.5) of the way to the target.
        for (float i = 0; i < duration; i += Time.fixedDeltaTime)
        {
            Vector3 newPosition = Vector3.Lerp(initialPosition, targetPosition, boss.smoothCurve.Evaluate(i / duration));
            
            rgdBody2D.MovePosition(newPosition);

            yield return boss.waitFixedUpdate;
        }

        // Places the body exactly on the target, since the last step of the loop can stop short of
        // it.
        rgdBody2D.MovePosition(targetPosition);

        // Only the last module follows the players' switch state. After a move, it starts a switch
        // if its state differs and no switch is already running.
        if(lastOne && switchStat != GameManager.instance.playersSwitchManager.GetSwitchStat() && switchCoroutine == null)
        {
            switchCoroutine = StartCoroutine(SwitchCoroutine());
        }

        moveToTargetCoroutine = null;
    }

    /// <summary>
    /// Colliders stay off for the whole switch. Alpha fades from 1 to 0 over 0.25 s as green rises,
    /// then the body jumps by switchoffset, adding it or subtracting it, and the fade plays back
    /// in.
    /// </summary>
    private IEnumerator SwitchCoroutine()
    {
        EnableColliders(false);

        switchFX.SetActive(true);

        float value = 1;
        while (value > 0)
        {
            float percent = 1 - value;
            spriteRenderer.color = new Color(spriteRenderer.color.r, percent, spriteRenderer.color.b, value);

            value -= Time.deltaTime / 0.25f;
            yield return null;
        }

        // Moving from the unshifted position to the shifted one adds the offset, and moving back
        // subtracts it; the movement loop reads switchStat to aim its next target.
        if (switchStat)
        {
            rgdBody2D.position = rgdBody2D.position + new Vector2(boss.switchoffset.x, boss.switchoffset.y);
            switchStat = false;
        }
        else
        {
            rgdBody2D.position = rgdBody2D.position - new Vector2(boss.switchoffset.x, boss.switchoffset.y);
            switchStat = true;
        }

        value = 0;
        while (value < 1)
        {
            value += Time.deltaTime / 0.25f;
            yield return null;

            float percent = 1 - value;
            spriteRenderer.color = new Color(spriteRenderer.color.r, percent, spriteRenderer.color.b, value);
        }

        EnableColliders(true);

        switchCoroutine = null;
    }

    #endregion
    #endregion
}
