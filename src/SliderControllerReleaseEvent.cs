/*
 * Invokes releaseEvent when a slider change is finished: at once when a pointer drag ends, or half
 * a second after the last navigation move if the value differs from before the moves began.
 * moveTimer is -1 while idle; OnMove arms it, Update counts it down and compares values, OnSelect
 * disarms it. While idle, Update keeps recording the slider value as the baseline for the next
 * comparison.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SliderControllerReleaseEvent : MonoBehaviour, IMoveHandler, IEndDragHandler, ISelectHandler
{
    //PUBLIC

    //PROTECTED
    [SerializeField] protected Slider slider = null;

    //PRIVATE
    [SerializeField] private UnityEvent releaseEvent = null;
    /// <summary>
    /// Negative means no move is pending; zero or more is the seconds left before the value is
    /// checked.
    /// </summary>
    private float moveTimer = 0.0f;
    /// <summary>
    /// Value recorded on idle frames, so it holds the value from before the first move of a burst.
    /// </summary>
    private float previousSliderValue = 0.0f;

    //=================================================================================================================================
    //INITIALISE
    //=================================================================================================================================
    // INIT START

    //=================================================================================================================================
    //EVENTS
    //=================================================================================================================================
    // EVENTS START

    //  OnEnable
    private void OnEnable()
    {
        // Begins idle with a fresh baseline.
        moveTimer = -1;

        previousSliderValue = slider.value;
    }

    private void Update()
    {
        // While a check is pending the baseline is not updated, so all moves of the burst compare
        // against the same start value.
        if (moveTimer >= 0)
        {
            moveTimer -= Time.unscaledDeltaTime;

            // Fires once when the countdown crosses zero; three moves 0.2 s apart each reset it to
            // 0.5, so the check runs 0.5 s after the third.
            if(moveTimer < 0)
            {
                if(!Mathf.Approximately(previousSliderValue, slider.value))
                {
                    releaseEvent.Invoke();
                }
            }
            // Also skips the baseline update on the frame the check ran; the next idle frame
            // records the new value.
            return;
        }

        previousSliderValue = slider.value;
    }

    public void OnMove(AxisEventData eventData)
    {
        // Each navigation move restarts the half-second wait.
        moveTimer = 0.5f;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // A pointer drag ending invokes the event without comparing values.
        releaseEvent.Invoke();
    }

    public void OnSelect(BaseEventData eventData)
    {
        // Becoming selected cancels any pending check.
        moveTimer = -1;
    }

    //=================================================================================================================================
    // EVENTS END
    //=================================================================================================================================

    //=================================================================================================================================
    // COROUTINES START
    //=================================================================================================================================

    //=================================================================================================================================
    // COROUTINES END
    //=================================================================================================================================
}
