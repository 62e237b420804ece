/*
 * Replaces the hue of each particle system's start color with the owner's hue from MainManager's
 * playersColors table, indexed by the Owner value, and keeps the saturation, brightness and alpha.
 * Owner.none leaves the colors as they are.
 */
using UnityEngine;

public class ParticlesMultiplayerColor : MonoBehaviour, IOwner
{
    [SerializeField]
    private ParticleSystem[] pSystems = null;

    public void SetOwner(Owner _owner)
    {
        if (_owner == Owner.none)
            return;

        float h = MainManager.instance.playersColors.hues[(int)_owner];

        for (int i = 0; i < pSystems.Length; i++)
        {
            ParticleSystem.MainModule main = pSystems[i].main;
            Color color = main.startColor.color;
            float a = color.a;

            Color.RGBToHSV(color, out _, out float s, out float v);
            Color newColor = Color.HSVToRGB(h, s, v);

            // A MinMaxGradient built from one color replaces whatever start color mode the system
            // had.
            ParticleSystem.MinMaxGradient gradient = new ParticleSystem.MinMaxGradient(new Color(newColor.r, newColor.g, newColor.b, a));
            main.startColor = gradient;
        }
    }
}
