/*
 * Plays selectSound on selection and a throttled slideSound on value changes. The first change
 * plays the sound and starts a realtime delay, and further changes stay silent until that delay
 * ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.EventSystems;

public class SliderSound : MonoBehaviour, ISelectHandler
{
    [SerializeField]
    private Slider slider;
    [SerializeField]
    private SoundData slideSound;
    [SerializeField]
    private float slideSoundDelay;
    [SerializeField]
    private SoundData selectSound;

    Coroutine delayCoroutine = null;
    WaitForSecondsRealtime wait;

    void Awake()
    {
        // Waiting in realtime keeps the throttle working when Time.timeScale is zero. The wait is
        // built once here, so later changes to slideSoundDelay are ignored.
        wait = new WaitForSecondsRealtime(slideSoundDelay);
    }

    private void OnEnable()
    {
        // Disabling the object stops its coroutines, so this reset keeps a stopped delay from
        // leaving the slider muted.
        delayCoroutine = null;
        slider.onValueChanged.AddListener(OnValueChanged);
    }

    private void OnDisable()
    {
        slider.onValueChanged.RemoveListener(OnValueChanged);
    }

    public void OnValueChanged(float value)
    {
        if (delayCoroutine != null)
        {
            return;
        }
        SoundPlayer.instance.PlaySound(slideSound);
        delayCoroutine = StartCoroutine(DelayCoroutine());
    }

    public void OnSelect (BaseEventData eventData)
    {
        SoundPlayer.instance.PlaySound(selectSound);
    }

    IEnumerator DelayCoroutine()
    {
        yield return wait;
        delayCoroutine = null;
    }
}
