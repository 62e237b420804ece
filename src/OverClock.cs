/*
 * Tracks one player's overclock gauge and drives the boosted state around it. AddOverClock fills
 * the gauge while the player is ready; reaching the maximum calls EnableOverClock, which arms the
 * gauge, starts the charge particles and slows time. DoUpdate drains the gauge only while it is
 * not armed, so a full gauge waits for Activate. Activate's coroutine clears projectiles, recolors
 * the skin, drains the gauge over the set duration, then restores colors and flags. DeActivate
 * stops all of this at once and resets.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OverClock : MonoBehaviour, IUpdatable
{
    #region Variables
    #region Serialized
    [SerializeField] private float overClockMaxValue;
    [SerializeField] private float overClockDecreaseSpeed;

    [SerializeField] private Color overClockColor;

    [SerializeField] private float duration;
    [SerializeField] private float transitionDuration;

    [SerializeField] private ParticleSystemController pSystemCharge;
    [SerializeField] private ParticleSystemController pSystemActivate;
    [SerializeField] private ParticleSystemController pSystemLoop;
    [SerializeField] private ParticleSystemController pSystemEnd;

    [SerializeField] private SoundData startSound;
    [SerializeField] private SoundData activateSound;
    [SerializeField] private SoundData gainSound;

    [SerializeField] private StackableShakeData activateShake;

    [SerializeField] private Vector2 gainSoundVolumeMinMax;
    [SerializeField] private Vector2 gainSoundPitchMinMax;
    #endregion

    #region Fields
    [HideInInspector] public float overClock;
    /// <summary>
    /// isReady means the gauge is full and armed; isActive means the overclock coroutine is
    /// running. isReady stays true while active, which keeps DoUpdate from decaying the gauge
    /// alongside the coroutine's drain.
    /// </summary>
    [HideInInspector] public bool isReady;
    [HideInInspector] public bool isActive;

    private int playerIndex;
    private PlayerManager playerManager;

    private PlayerSkin playerSkin;
    private ReactorEffectBase reactorEffect;

    /// <summary>
    /// Color currently shown on the skin, kept so that SetPlayerSkin can apply it to a newly set
    /// skin.
    /// </summary>
    public Color currentColor;
    private Color initialColor;

    private float currentHue;
    private float overClockHue;
    private float initialHue;

    private OverClockUI overClockUI;
    #endregion
    #endregion

    /// <summary>
    /// Must run before the other methods: it fetches the player manager, its UI, and the player's
    /// base color and hue by index.
    /// </summary>
    public void Initialize(int index)
    {
        overClock = 0;

        playerIndex = index;
        playerManager = GameManager.instance.playersManager.players[playerIndex];

        initialColor = MainManager.instance.playersColors.colors[index];
        initialHue = MainManager.instance.playersColors.hues[index];

        currentHue = initialHue;
        currentColor = initialColor;

        // Only the hue of overClockColor is kept; saturation and value are discarded.
        Color.RGBToHSV(overClockColor, out overClockHue, out float s, out float v);

        isActive = false;
        isReady = false;

        overClockUI = playerManager.playerUI.overClockUI;
        overClockUI.SetOverClockGaugeColor(initialColor);
    }

    public void DoUpdate()
    {
        // The always-overclocked cheat arms the gauge again whenever it is not armed.
        if (!isReady && SaveManager.instance.preferences.alwaysOverclocked && playerManager.isReady) EnableOverClock();

        // Decay example: overClockDecreaseSpeed 10 removes 10 units per second. A value that ends
        // at or below zero is set to exactly 0 on the next call.
        if (overClock > 0)
        {
            if (!isReady)
            {
                overClock -= Time.deltaTime * overClockDecreaseSpeed;
            }
        }
        else
        {
            overClock = 0;
        }

        if (playerManager.isAlive)
        {
            overClockUI.UpdateOverClockGauge(overClock / overClockMaxValue);
        }
    }

    #region Interface
    /// <summary>
    /// Applies the current color and hue, so a skin set mid-overclock matches the running state.
    /// Must be called before DeActivate or the coroutines, which use the skin and reactor effect.
    /// </summary>
    public void SetPlayerSkin(PlayerSkin skin)
    {
        playerSkin = skin;
        playerSkin.SetColor(currentColor);

        reactorEffect = skin.reactorEffect;
        reactorEffect.ChangeHue(currentHue);
    }

    public void EnableOverClock()
    {
        // A gauge that is already armed or running is left untouched, so repeated fills do not
        // restart the charge effects or slow time again.
        if (isActive || isReady)
        {
            return;
        }

        overClock = overClockMaxValue;
        overClockUI.EnableOverClock();
        overClockUI.SetOverClockGaugeColor(overClockColor);

        isActive = false;
        isReady = true;

        pSystemCharge.gameObject.SetActive(true);
        pSystemCharge.Play();

        GameManager.instance.timeManager.SlowDown();

        SoundPlayer.instance.PlaySound(startSound);
    }

    /// <summary>
    /// Skips the gain, sound included, while the gauge is armed.
    /// </summary>
    public void AddOverClockIfReady(int overClockBonus)
    {
        if (isReady)
        {
            return;
        }

        AddOverClock(overClockBonus);
    }

    public void AddOverClock(int overClockBonus)
    {
        if (playerManager.isReady)
        {
            overClock += overClockBonus;
            // Overflow is clamped to the maximum; EnableOverClock then returns early if the gauge
            // is already armed or running.
            if (overClock >= overClockMaxValue)
            {
                overClock = overClockMaxValue;
                EnableOverClock();
            }

            // The gain sound grows with the fill: at 50 of a 100 maximum, volume and pitch sit
            // halfway between their min and max.
            float intensity01 = overClock / overClockMaxValue;

            float volume = Mathf.Lerp(gainSoundVolumeMinMax.x, gainSoundVolumeMinMax.y, intensity01);
            float pitch = Mathf.Lerp(gainSoundPitchMinMax.x, gainSoundPitchMinMax.y, intensity01);

            int clipIndex = SoundPlayer.instance.PlaySoundAndOverridePitch(gainSound, pitch);
            if (clipIndex >= 0)
            {
                SoundPlayer.instance.SetAudioVolume(clipIndex, volume);
            }

        }
    }

    public void Activate()
    {
        // Only isActive is checked, so a call while the coroutine runs is ignored.
        if (!isActive)
        {
            overClockUI.ActivateOverClock();
            StartCoroutine(OverClockCoroutine());
        }
    }

    /// <summary>
    /// Plays the activation visuals only: no flags, gauge or projectile clearing, and no fade back
    /// to the initial color.
    /// </summary>
    public void ActivateForCinematic()
    {
        StartCoroutine(OverClockForCinematicCoroutine());
    }

    /// <summary>
    /// Called on player death
    /// </summary>
    public void DeActivate()
    {
        // Coroutines are stopped first so that a running overclock cannot rewrite colors or flags
        // after the reset.
        StopAllCoroutines();

        overClock = 0;
        isActive = false;
        isReady = false;

        currentColor = initialColor;
        currentHue = initialHue;

        pSystemCharge.gameObject.SetActive(false);
        pSystemActivate.gameObject.SetActive(false);
        pSystemLoop.gameObject.SetActive(false);
        pSystemEnd.gameObject.SetActive(false);

        playerSkin.SetColor(initialColor);
        reactorEffect.ChangeHue(initialHue);

        overClockUI.SetOverClockGaugeColor(initialColor);
        overClockUI.ResetComponent();
    }
    #endregion

    #region Coroutines
    private IEnumerator OverClockCoroutine()
    {
        isActive = true;

        // Projectiles are cleared once at activation and again on every frame of the color
        // transition.
        GameManager.instance.DestroyAllProjectiles();

        StackableShake.instance.Shake(activateShake);

        SoundPlayer.instance.PlaySound(activateSound);

        pSystemActivate.gameObject.SetActive(true);
        pSystemLoop.gameObject.SetActive(true);

        pSystemCharge.Stop();
        pSystemLoop.Play();
        pSystemActivate.Play();

        currentHue = overClockHue;
        reactorEffect.ChangeHue(overClockHue);

        // The fade takes transitionDuration seconds; afterwards the color is set exactly, since t
        // on the last frame stays below 1. A zero duration skips the loop.
        for (float t = 0; t < transitionDuration; t += Time.deltaTime)
        {
            currentColor = Color.Lerp(initialColor, overClockColor, t / transitionDuration);
            playerSkin.SetColor(currentColor);

            GameManager.instance.DestroyAllProjectiles();

            yield return null;
        }

        currentColor = overClockColor;
        playerSkin.SetColor(currentColor);

        while (overClock > 0)
        {
            // Drains the full gauge in duration seconds: with a 5-second duration and a maximum of
            // 100, 20 units go per second.
            overClock -= (Time.deltaTime / duration) * overClockMaxValue;
            overClockUI.UpdateOverClockGauge(overClock / overClockMaxValue);

            yield return null;
        }

        overClock = 0;

        pSystemEnd.gameObject.SetActive(true);

        pSystemLoop.Stop();
        pSystemEnd.Play();

        currentHue = initialHue;
        reactorEffect.ChangeHue(initialHue);

        for (float t = 0; t < transitionDuration; t += Time.deltaTime)
        {
            currentColor = Color.Lerp(overClockColor, initialColor, t / transitionDuration);
            playerSkin.SetColor(currentColor);

            yield return null;
        }

        currentColor = initialColor;
        playerSkin.SetColor(initialColor);

        // Flags are cleared only after the fade back, so EnableOverClock stays blocked for the
        // whole sequence.
        isActive = false;
        isReady = false;

        pSystemCharge.gameObject.SetActive(false);
        pSystemActivate.gameObject.SetActive(false);
        pSystemLoop.gameObject.SetActive(false);
        pSystemEnd.gameObject.SetActive(false);

        overClockUI.SetOverClockGaugeColor(initialColor);
        overClockUI.EndOverClock();
    }

    private IEnumerator OverClockForCinematicCoroutine()
    {
        SoundPlayer.instance.PlaySound(activateSound);

        pSystemActivate.gameObject.SetActive(true);
        pSystemLoop.gameObject.SetActive(true);

        pSystemLoop.Play();
        pSystemActivate.Play();

        currentHue = overClockHue;
        reactorEffect.ChangeHue(overClockHue);

        for (float t = 0; t < transitionDuration; t += Time.deltaTime)
        {
            currentColor = Color.Lerp(initialColor, overClockColor, t / transitionDuration);
            playerSkin.SetColor(currentColor);

            yield return null;
        }

        currentColor = overClockColor;
        playerSkin.SetColor(currentColor);
    }
    #endregion
}
