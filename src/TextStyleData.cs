/*
 * Bundles a TextMeshPro text style: font and material, a color or an optional gradient, and a
 * minimum and maximum size.
 */
using UnityEngine;
using TMPro;

[CreateAssetMenu(fileName = "TextStyleData", menuName = "ScriptableObjects/UI/TextStyle", order = 0)]
public class TextStyleData : ScriptableObject
{
    public TMP_FontAsset font;
    public Material material;
    public Color color;
    public bool useGradient;
    public TMP_ColorGradient gradient;
    public float sizeMin;
    public float sizeMax;
}
