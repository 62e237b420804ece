/*
 * Keeps a checkbox Image showing an on or off sprite that matches a Toggle's state. OnEnable reads
 * toggle.isOn directly, while OnClick takes the new state as a bool, matching the signature of the
 * Toggle's onValueChanged event. Both paths go through SetSprite, which only chooses between the
 * two sprites.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleFix : MonoBehaviour
{
    //PUBLIC

    //PROTECTED
    //NA

    //PRIVATE
    [SerializeField] private Toggle toggle = null;
    /// <summary>
    /// Image whose sprite is swapped; it is set apart from the toggle's own graphics.
    /// </summary>
    [SerializeField] private Image checkBoxImage = null;
    [SerializeField] private Sprite onSprite = null;
    [SerializeField] private Sprite offSprite = null;

    //=================================================================================================================================
    //INITIALISE
    //=================================================================================================================================
    // INIT START
    private void OnEnable()
    {
        // Resynced on every enable so the image matches isOn even if the state changed without
        // OnClick being called.
        SetSprite(toggle.isOn);
    }

    //=================================================================================================================================
    //EVENTS
    //=================================================================================================================================
    // EVENTS START
    public void OnClick(bool b)
    {
        // The state passed in is used as given; toggle.isOn is not read here.
        SetSprite(b);
    }

    //=================================================================================================================================
    //EVENTS END
    //=================================================================================================================================

    //=================================================================================================================================
    //METHODS
    //=================================================================================================================================
    // METHODS START
    private void SetSprite(bool b)
    {
        // True shows onSprite, false shows offSprite.
        if (b)
        {
            checkBoxImage.sprite = onSprite;
        }
        else
        {
            checkBoxImage.sprite = offSprite;
        }
    }

    //=================================================================================================================================
    // METHODS END
    //=================================================================================================================================
}
