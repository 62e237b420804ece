/*
 * Broadcasts this object's assigned direction through the static OnAnimateGlyph event when the
 * EventSystem selects it, and UICheatCode animates the matching glyphs in response. A direction of
 * none, the value before Initialize sets one, broadcasts nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UICheatCodeGlyphSelectable : MonoBehaviour, ISelectHandler
{
    public delegate void AnimateGlyph(UIInputDirection uiInputDirection);
    /// <summary>
    /// Static, so every instance raises through one shared subscriber list.
    /// </summary>
    public static event AnimateGlyph OnAnimateGlyph;

    public void Initialize(UIInputDirection uiInputDirection)
    {
        secretCodeInput = uiInputDirection;
    }

    //  OnSelect
    public void OnSelect(BaseEventData eventData)
    {
        if(secretCodeInput == UIInputDirection.none)
        {
            return;
        }

        if (OnAnimateGlyph != null)
        {
            OnAnimateGlyph.Invoke(secretCodeInput);
        }
    }

    //PRIVATE
    private UIInputDirection secretCodeInput;
}
