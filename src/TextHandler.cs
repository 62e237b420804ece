/*
 * Applies a TextStyleData asset to the TextMeshProUGUI on the same GameObject and returns that
 * component, or null when either the style or the component is missing. Font and material are only
 * replaced when the style sets them, while color, gradient and size bounds are always written.
 */
using UnityEngine;
using TMPro;

[ExecuteInEditMode]
public class TextHandler : MonoBehaviour
{
    //PUBLIC

    //PROTECTED
    //  Methods
    //PRIVATE
    //  Serialisable
    [SerializeField] private TextStyleData textStyle = null;

    //  Non-serialisable

    //=================================================================================================================================
    //Setups and Updates
    //=================================================================================================================================

    //setup a text
    public TextMeshProUGUI Setup ()
    {
        TextMeshProUGUI text = GetComponent<TextMeshProUGUI>();
        if(textStyle == null)
        {
            return null;
        }        

        if(text == null)
        {
            return null;
        }

        // A style with no font or material keeps whatever the component already uses.
        if(textStyle.font != null)
        {
            text.font = textStyle.font;
        }
        if (textStyle.material != null)
        {
            text.fontSharedMaterial = textStyle.material;
        }
        
        // Color is always overwritten, even when the style only sets a font.
        text.color = textStyle.color;

        // The gradient is used only when flagged and a preset exists; otherwise it is switched off
        // so a gradient from an earlier style does not remain.
        if (textStyle.useGradient && textStyle.gradient != null)
        {
            text.enableVertexGradient = true;
            text.colorGradientPreset = textStyle.gradient;
        }
        else
        {
            text.enableVertexGradient = false;
        }

        // Size starts at the minimum; the min and max bounds are what TextMeshPro's auto-sizing
        // works within when it is enabled.
        text.fontSize = textStyle.sizeMin;
        text.fontSizeMin = textStyle.sizeMin;
        text.fontSizeMax = textStyle.sizeMax;

        return text;
    }
}
