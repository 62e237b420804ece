/*
 * Builds the players' color list in Setup, either from every pixel of a PNG in streaming assets or
 * from one of two serialized arrays, then caches each color's hue in a matching array. Setup must
 * run before colors or hues are read.
 */
using System.IO;
using UnityEngine;

public class PlayersColors : MonoBehaviour
{

    private string filePath = (Path.Combine(Application.streamingAssetsPath, "PlayersColorPalette.png"));
    [SerializeField] private Color[] baseColors;
    [SerializeField] private Color[] colorBlindColors;
    [SerializeField] private bool getColorsFromExternalPalette;
    [SerializeField] private bool useColorBlindColorsInMultiplayer;

    [HideInInspector] public Color[] colors;

    [HideInInspector] public float[] hues;

    public void Setup()
    {
        GetColors();
        GetHues();
    }

    void GetColors()
    {
        if (getColorsFromExternalPalette)
        {
            if (File.Exists(filePath))
            {
                // LoadImage replaces the 1x1 placeholder with the image's real size; GetPixels
                // lists pixels left to right from the bottom row up, so a 4x1 strip gives four
                // colors from left to right.
                var texture_2d = new Texture2D(1, 1, TextureFormat.RGB24, false);
                texture_2d.filterMode = FilterMode.Point;
                byte[] readPng = File.ReadAllBytes(filePath);

                texture_2d.LoadImage(readPng);
                texture_2d.Apply();

                colors = texture_2d.GetPixels();
            }
            else
            {
                colors = baseColors;
                Debug.LogWarning("Cannot find color palette");
            }
            
        }
        else
        {
            // Color-blind colors only apply with more than one player; a single player always gets
            // baseColors.
            if (MainManager.instance.playersCount == 1)
            {
                colors = baseColors;
            }
            else
            {
                if (useColorBlindColorsInMultiplayer)
                {
                    colors = colorBlindColors;
                }
                else
                {
                    colors = baseColors;
                }
                
            } 
        }
        
    }

    void GetHues()
    {
        hues = new float[colors.Length];

        // Only the hue is kept and saturation and value are dropped; pure red gives 0 and pure
        // blue about 0.667.
        for (int i = 0; i < hues.Length; i++)
        {
            Color.RGBToHSV(colors[i], out hues[i], out _, out _);
        }
    }
}
