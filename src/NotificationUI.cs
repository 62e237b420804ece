/*
 * Queues notifications raised through NotificationManager.OnNotification and shows them one at a
 * time in a single panel. OnNotification appends to the list and starts the outer coroutine only
 * when none is running. The outer coroutine plays the inner one on the list's first entry until
 * the list is empty, then clears its handle and hides the panel. The inner coroutine opens the
 * panel with a flash, holds it for duration seconds, closes it, and only then removes the entry it
 * showed, so the head of the list is the notification on screen. All timing uses unscaled time, so
 * the panel still animates when Time.timeScale is zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NotificationUI : MonoBehaviour
{
    //PUBLIC

    //PROTECTED
    //  Method
    //PRIVATE
    //  Serialisable
    [SerializeField] private GameObject notificationGameObject = null;
    [SerializeField] private TextMeshProUGUI text = null;
    [SerializeField] private Transform trsf = null;
    [SerializeField] private CanvasGroup canvasGroup = null;
    /// <summary>
    /// Seconds the fully open panel is held before closing, counted in real time by
    /// WaitForSecondsRealtime.
    /// </summary>
    [SerializeField] private float duration = 0.0f;
    [SerializeField] private Transform flashTransform = null;
    [SerializeField] private Image flashImage = null;
    [SerializeField] private SoundData openSoundData = null;

    //  Non-serialisable
    private List<NotificationData> notificationDatas = new List<NotificationData>();
    /// <summary>
    /// Non-null while the queue loop is running; OnNotification reads it as the "already
    /// displaying" flag.
    /// </summary>
    private Coroutine displayNotificationsCoroutine = null;

    //=================================================================================================================================
    //INITIALISE
    //=================================================================================================================================
    // INIT START
    //=================================================================================================================================

    //=================================================================================================================================
    //EVENTS
    //=================================================================================================================================
    // EVENTS START
    private void Awake()
    {
        // Starts hidden, transparent and collapsed to zero height, which is the same state every
        // notification animates open from.
        notificationGameObject.SetActive(false);
        canvasGroup.alpha = 0.0f;
        trsf.localScale = new Vector3(1.0f, 0.0f, 1.0f);
    }

    //  OnEnable
    private void OnEnable()
    {
        NotificationManager.OnNotification += OnNotification;
    }

    //  OnDisable
    private void OnDisable()
    {
        NotificationManager.OnNotification -= OnNotification;
        // Deactivating the GameObject stops its coroutines, so the handle is cleared to let the
        // next notification restart the loop; the interrupted entry was never removed and is shown
        // again first.
        displayNotificationsCoroutine = null;
    }

    //  OnNotification
    public void OnNotification(NotificationData notificationData)
    {
        // Every notification is queued, including while another one is on screen.
        notificationDatas.Add(notificationData);

        if(displayNotificationsCoroutine == null)
        {
            // Starts the loop only when idle; a running loop will reach the new entry through its
            // Count check.
            displayNotificationsCoroutine = StartCoroutine(DisplayNotificationsCoroutine());
        }
    }

    private IEnumerator DisplayNotificationsCoroutine()
    {
        while(notificationDatas.Count > 0)
        {
            // Waits for the whole show-and-hide of the head entry, which ends by removing index 0,
            // so the next pass shows the following entry.
            yield return StartCoroutine(DisplayNotificationCoroutine(notificationDatas[0]));
        }

        // Cleared before the panel is hidden so the next OnNotification starts a fresh loop.
        displayNotificationsCoroutine = null;
        notificationGameObject.SetActive(false);
    }

    //  DisplayNotificationCoroutine
    private IEnumerator DisplayNotificationCoroutine(NotificationData notificationData)
    {
        // Progress value from 0 to 1, reused by the open, flash-fade and close phases.
        float f = 0.0f;
        canvasGroup.alpha = 0.0f;
        trsf.localScale = new Vector3(1.0f, 0.0f, 1.0f);

        // The flash starts at zero width and grows horizontally as the panel grows vertically.
        flashTransform.localScale = new Vector3(0.0f, 1.0f, 1.0f);

        text.text = notificationData.text;
        
        flashTransform.gameObject.SetActive(true);
        notificationGameObject.SetActive(true);
        
        // Color is a struct, so only this copy's alpha is changed and it is assigned back to the
        // Image on each frame.
        Color flashColor = flashImage.color;

        SoundPlayer.instance.PlaySound(openSoundData);

        // Opening phase at 8 per second lasts about 0.125 s; at 60 fps f rises by about 0.133 per
        // frame and passes 1 after 8 frames, while the flash alpha climbs to at most 0.5.
        while (f < 1)
        {
            canvasGroup.alpha = f;
            trsf.localScale = new Vector3(1.0f, f, 1.0f);

            flashTransform.localScale = new Vector3(f, 1.0f, 1.0f);
            flashColor.a = f * 0.5f;
            flashImage.color = flashColor;

            yield return null;

            // Incremented after the yield, so the first frame drawn uses f = 0.
            f += Time.unscaledDeltaTime * 8.0f;
        }

        // The loop exits with f at or past 1 without drawing it, so the open values are set
        // exactly here.
        canvasGroup.alpha = 1.0f;
        trsf.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        f = 1.0f;

        // The flash fades from alpha 0.5 at 2 per second, about half a second, while the panel
        // stays open.
        while (f >= 0.0f)
        {
            flashColor.a = f * 0.5f;
            flashImage.color = flashColor;

            yield return null;

            f -= Time.unscaledDeltaTime * 2.0f;
        }

        // The last alpha written can still be slightly above zero, so the flash object is switched
        // off after the fade.
        flashTransform.gameObject.SetActive(false);

        yield return new WaitForSecondsRealtime(duration);

        f = 1.0f;

        // Closing phase mirrors opening: alpha and vertical scale shrink together over about 0.125
        // s.
        while (f >= 0.0f)
        {
            canvasGroup.alpha = f;
            trsf.localScale = new Vector3(1.0f, f, 1.0f);

            yield return null;

            f -= Time.unscaledDeltaTime * 8.0f;
        }

        // Snaps to fully closed, the state the next notification starts from.
        canvasGroup.alpha = 0.0f;
        trsf.localScale = new Vector3(1.0f, 0.0f, 1.0f);

        // Removed only at the very end, so the entry stays at the head of the list for the whole
        // display.
        notificationDatas.RemoveAt(0);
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
