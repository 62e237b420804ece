/*
 * Runs a player's shield: its life count, fade, invulnerable glow and hit and destroy effects.
 * Initialize must run first: it binds the player's UI, builds the property block that all later
 * calls write to, and sets the fade to 1. Enable then runs BeginCoroutine, which fades toward 0
 * with a temporary invulnerable glow. Hits go through SetLife, which clamps the life and updates
 * the shader count and the UI. At zero life, DestroyCoroutine fades back to 1 and deactivates the
 * shield object, and AddLife can bring a dead shield back through Enable.
 */
using System.Collections;
using UnityEngine;

public class Shield : MonoBehaviour
{

    [SerializeField]
    private GameObject shieldGameObject;
    [SerializeField]
    private Renderer rdr; // for visual fx on shield
    [SerializeField]
    private ParticleSystem[] destroyParticlesSystems;
    [SerializeField]
    private ParticleSystem[] hitParticlesSystems;
    [SerializeField]
    private float beginInvulnerableDuration;

    // sounds
    [SerializeField]
    private SoundData startSound;
    [SerializeField]
    private SoundData endSound;
    [SerializeField]
    private SoundData hitSound;


    /// <summary>
    /// Shader property IDs are looked up once and shared by all shields.
    /// </summary>
    private static int fadeID = Shader.PropertyToID("_Fade");
    private static int colorID = Shader.PropertyToID("_Color");
    private static int countID = Shader.PropertyToID("_Count");
    private static int invulnerableID = Shader.PropertyToID("_Invulnerable");
    private MaterialPropertyBlock materialPropertyBlock;

    /// <summary>
    /// Set to 9 by Initialize; SetLife keeps currentLife within 0 to maxLife.
    /// </summary>
    private int maxLife;
    private int currentLife;
    private float currentFade;
    private float currentInvulnerableEffet;
    private bool dead;
    private bool invulnerable;
    /// <summary>
    /// True while the fade-in and grace period run. IsInvulnerable counts this time as
    /// invulnerable, and SetInvulnerable skips the visual change during it.
    /// </summary>
    private bool inBeginCoroutine;
    private Coroutine fadeCoroutine;
    private Coroutine setInvulnerableEffectCoroutine;
    private WaitForSeconds beginInvulnerableWait;

    private ShieldUI shieldUI;


    public void Initialize(int playerIndex)
    {
        // get playerUI
        shieldUI = InGameUIManager.instance.playerUIs[playerIndex].shieldUI;

        // init material propertBlock
        materialPropertyBlock = new MaterialPropertyBlock();
        // Reads the renderer's current block first, so the values below are added on top of what
        // it already holds.
        rdr.GetPropertyBlock(materialPropertyBlock);
        materialPropertyBlock.SetFloat(fadeID, 1);
        materialPropertyBlock.SetColor(colorID, MainManager.instance.playersColors.colors[playerIndex]);
        materialPropertyBlock.SetFloat(CameraPrecull.playerIndexID, playerIndex);
        rdr.SetPropertyBlock(materialPropertyBlock);

        // get beginInvulnerableWait
        beginInvulnerableWait = new WaitForSeconds(beginInvulnerableDuration);

        // values
        currentFade = 1;
        currentInvulnerableEffet = 0;
        // Must be set before SetLife; otherwise the default of 0 would clamp the starting life to
        // 0.
        maxLife = 9;
        SetLife(PlayersDatas.playerDatas[playerIndex].shieldLife);

        // set owner
        IOwner[] owners = GetComponentsInChildren<IOwner>();
        for (int i = 0; i < owners.Length; i++)
        {
            // Each IOwner found in the children is tagged with the player index cast to Owner.
            owners[i].SetOwner((Owner)playerIndex);
        }
    }

    public void Enable(bool setDefaultStartLife)
    {
        if (setDefaultStartLife)
        {
            // When false, life set earlier, for example by AddLife, is kept.
            SetLife(GetDefaultStartLife());
        }

        ResetValues();

        // activate gameObject
        shieldGameObject.SetActive(true);

        // start effects

        StartCoroutine(BeginCoroutine());
    }

    /// <summary>
    /// StopAllCoroutines cancels any running begin, destroy or effect coroutine, so a revived
    /// shield is not deactivated by a destroy fade still in progress.
    /// </summary>
    private void ResetValues()
    {
        // stop coroutines
        StopAllCoroutines();
        fadeCoroutine = null;
        setInvulnerableEffectCoroutine = null;

        dead = false;
        invulnerable = false;

        currentFade = 1;
        currentInvulnerableEffet = 0;
        materialPropertyBlock.SetFloat(fadeID, currentFade);
        rdr.SetPropertyBlock(materialPropertyBlock);
    }


    public void SetLife(int life)
    {
        currentLife = life;

        // For example, SetLife(12) stores 9 and SetLife(-1) stores 0.
        if (currentLife < 0)
        {
            currentLife = 0;
        }
        else if (currentLife > maxLife)
        {
            currentLife = maxLife;
        }

        SetCount();

        shieldUI.UpdateShieldAmount(currentLife);
    }


    public int GetCurrentLife()
    {
        return currentLife;
    }

    public bool IsMaxLife()
    {
        return currentLife >= maxLife;
    }

    /// <summary>
    /// The dead check makes a second call do nothing, so it neither restarts the fade nor replays
    /// the effects.
    /// </summary>
    public void DestroyShield(bool playFX)
    {
        // prevent to execute this script if the shield is already destroyed
        if (dead == true)
        {
            return;
        }

        dead = true;

        // set currentLife to 0
        SetLife(0);

        // execute end fx
        StartCoroutine(DestroyCoroutine(playFX));
    }

    public void SetInvulnerable(bool _invulnerable)
    {
        invulnerable = _invulnerable;

        // During BeginCoroutine only the flag is stored; BeginCoroutine reads it after its fade to
        // decide whether to end the glow.
        if (!inBeginCoroutine)
        {
            if (invulnerable)
            {
                StartCoroutine(SetInvulnerableEffectCoroutine(1));
            }
            else
            {
                StartCoroutine(SetInvulnerableEffectCoroutine(0));
            }
        }
    }

    public bool IsInvulnerable()
    {
        return invulnerable || inBeginCoroutine;
    }

    public bool IsDead()
    {
        return dead;
    }

    public void AddLife(int lifeAdded)
    {
        SetLife(currentLife + lifeAdded);

        // A dead shield with its life restored gets Enable(false), which keeps this new life
        // instead of the difficulty default.
        if (currentLife > 0)
        {
            if (dead)
            {
                Enable(false);
            }
        }
    }



    // visual fx

    private void SetCount()
    {
        int countTarget = currentLife;
        // The shader count saturates at 2, so lives from 2 to 9 look the same; a life of 5 sends
        // 2.
        if (countTarget > 2)
        {
            countTarget = 2;
        }

        materialPropertyBlock.SetFloat(countID, countTarget);
        rdr.SetPropertyBlock(materialPropertyBlock);
    }



    /// <summary>
    /// Each call costs one life and does not check the invulnerable flags itself. At 0 the shield
    /// is marked dead and fades out with its effects; otherwise only the hit particles play.
    /// </summary>
    public void HitShield()
    {
        // sound fx
        SoundPlayer.instance.PlaySound(hitSound);

        // decrease life
        SetLife(currentLife - 1);

        // check if the shield is dead
        if (currentLife <= 0)
        {
            dead = true;
            StartCoroutine(DestroyCoroutine(true));
        }
        else
        {
            // play hit particles system
            FXUtilities.PlayParticleSystem(hitParticlesSystems);
        }


    }



    private IEnumerator DestroyCoroutine(bool playFX)
    {
        // play particles effect if asked
        if (playFX == true)
        {
            FXUtilities.PlayParticleSystem(destroyParticlesSystems);

            // Sound
            SoundPlayer.instance.PlaySound(endSound);
        }

        // fade
        yield return StartCoroutine(FadeCoroutine(1));

        // destroy gameObject
        shieldGameObject.SetActive(false);
    }



    private IEnumerator BeginCoroutine()
    {
        inBeginCoroutine = true;

        // Sound
        SoundPlayer.instance.PlaySound(startSound);

        // set invulnerable
        StartCoroutine(SetInvulnerableEffectCoroutine(1));

        // fade
        yield return StartCoroutine(FadeCoroutine(0));

        // wait and stop invulnerable if necessary
        if (invulnerable == false)
        {

            // The grace period after the fade-in. If invulnerability was switched on by then, the
            // wait is skipped and the glow stays.
            yield return beginInvulnerableWait;

            // remove invulnerable
            StartCoroutine(SetInvulnerableEffectCoroutine(0));

            // destroy shield if life is at 0
            if (currentLife == 0)
            {
                // A shield enabled with 0 life, such as the default start life on difficulties
                // above Normal, shows for the grace period and is then destroyed.
                DestroyShield(true);
            }

        }

        // end coroutine
        inBeginCoroutine = false;
    }

    private IEnumerator SetInvulnerableEffectCoroutine(float target)
    {
        // stop coroutine if already launched
        if (setInvulnerableEffectCoroutine != null)
        {
            StopCoroutine(setInvulnerableEffectCoroutine);
        }

        // Blends from the current glow value over 0.25 s of scaled time, so a change made
        // mid-blend starts where the last one stopped. It does not advance while Time.timeScale is
        // 0, and the final assignment snaps to the exact target.
        float startFade = currentInvulnerableEffet;


        float value = 0;
        while (value < 0.25f)
        {
            currentInvulnerableEffet = Mathf.Lerp(startFade, target, value / 0.25f);
            materialPropertyBlock.SetFloat(invulnerableID, currentInvulnerableEffet);
            rdr.SetPropertyBlock(materialPropertyBlock);

            // new frame
            value += Time.deltaTime;
            yield return null;
        }

        // set effect at the target value
        currentInvulnerableEffet = target;
        materialPropertyBlock.SetFloat(invulnerableID, currentInvulnerableEffet);
        rdr.SetPropertyBlock(materialPropertyBlock);

        setInvulnerableEffectCoroutine = null;
    }

    private IEnumerator FadeCoroutine(float target)
    {
        // stop coroutine if already launched
        if (fadeCoroutine != null)
        {
            StopCoroutine(fadeCoroutine);
        }

        // Same scheme over 0.5 s of scaled time; BeginCoroutine fades toward 0 and
        // DestroyCoroutine toward 1 before deactivating.
        float startFade = currentFade;


        float value = 0;
        while (value < 0.5f)
        {
            currentFade = Mathf.Lerp(startFade, target, value / 0.5f);
            materialPropertyBlock.SetFloat(fadeID, currentFade);
            rdr.SetPropertyBlock(materialPropertyBlock);


            // new frame
            value += Time.deltaTime;
            yield return null;
        }

        // set fade at the target value
        currentFade = target;
        materialPropertyBlock.SetFloat(fadeID, currentFade);
        rdr.SetPropertyBlock(materialPropertyBlock);


        fadeCoroutine = null;
    }



    public static int GetDefaultStartLife()
    {
        // Easy gives 2, Normal gives 1, and every other difficulty gives 0.
        Difficulty difficulty = MainManager.instance.difficulty;

        if (difficulty == Difficulty.Easy)
        {
            return 2;
        }

        if (difficulty == Difficulty.Normal)
        {
            return 1;
        }

        return 0;
    }
}
