/*
 * Links a UI Slider to a value in the valueMinMax range and keeps a percentage label in step with
 * it. SetValue converts a value into a slider position through MathUtilities; UpdateValue rounds
 * the slider to a whole number and converts back, returning the value; SetInteractable toggles
 * input on the slider.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class SliderController : MonoBehaviour
{
    //PUBLIC

    //PROTECTED
    [SerializeField] protected Slider slider = null;

    //PRIVATE
    [SerializeField] private Vector2 valueMinMax = Vector2.zero;
    [SerializeField] private TextMeshProUGUI valueText = null;
    /// <summary>
    /// Scales the slider value only for the label; slider 5 with multiplier 10 shows "50 %".
    /// </summary>
    [SerializeField] private float valueDisplayMultiplier;

    //=================================================================================================================================
    //INITIALISE
    //=================================================================================================================================
    // INIT START

    //=================================================================================================================================
    //METHOD
    //=================================================================================================================================
    // Method START
    public void SetValue(float value)
    {
        // Slider.value clamps to the slider's own min and max, so the label below uses the clamped
        // position.
        slider.value = MathUtilities.ValueToPercent(value, valueMinMax);

        valueText.text = (slider.value * valueDisplayMultiplier).ToString() + " %";
    }

    public float UpdateValue()
    {
        // Rounded before both the label and the return value so what is shown matches what is
        // returned.
        slider.value = Mathf.Round(slider.value);

        valueText.text = (slider.value * valueDisplayMultiplier).ToString() + " %";

        return MathUtilities.PercentToValue(slider.value, valueMinMax);
    }

    public void SetInteractable(bool interactable)
    {
        slider.interactable = interactable;
    }
}
