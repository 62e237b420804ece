/*
 * Drives a set of particle systems as one reactor effect, using an isPlaying flag so that repeated
 * Play or Stop calls do nothing. Initialize must run first because it caches the array length;
 * before that the count is zero and every loop is skipped.
 */
using UnityEngine;

public class ReactorEffectParticle : ReactorEffectBase
{
    [SerializeField]
    private ParticleSystem[]        pSystems = null;

    private int                     pSystemsLength;
    private bool                    isPlaying;

    public override void Initialize()
    {
        pSystemsLength = pSystems.Length;
        isPlaying = false;
    }

    public override void Play()
    {
        // This flag, not the systems' own state, decides what happens, so a system stopped from
        // elsewhere is not restarted while the flag is still true.
        if (isPlaying)
            return;

        isPlaying = true;

        for (int i = 0; i < pSystemsLength; i++)
            pSystems[i].Play(false);
    }

    public override void Stop()
    {
        if (!isPlaying)
            return;

        isPlaying = false;

        for (int i = 0; i < pSystemsLength; i++)
            pSystems[i].Stop(false);
    }

    public override void ChangeHue(float hue)
    {
        for (int i = 0; i < pSystemsLength; i++)
        {
            ParticleSystem.MainModule main = pSystems[i].main;
            Color color = main.startColor.color;
            float a = color.a;

            // Only the hue changes; the saturation, brightness and alpha of the current start
            // color are kept, so a half-transparent color stays half-transparent.
            Color.RGBToHSV(color, out _, out float s, out float v);
            Color newColor = Color.HSVToRGB(hue, s, v);

            ParticleSystem.MinMaxGradient gradient = new ParticleSystem.MinMaxGradient(new Color(newColor.r, newColor.g, newColor.b, a));
            main.startColor = gradient;
        }

    }
}
