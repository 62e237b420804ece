/*
 * Per-player tutorial panel. StartTuto records which Tuto is showing and runs one fade-in, hold
 * and fade-out sequence, replacing any sequence already running. IsCurrentTuto lets a Tuto change
 * the text only while it is still shown. A player death event, listened to only while the panel is
 * enabled, cuts a running sequence and hides the panel.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class TutoUI : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI tutoText = default;
    [SerializeField]
    private CanvasGroup canvasGroup = default;

    private Coroutine tutoCoroutine = default;

    private Tuto currentTuto = default;

    private void Awake()
    {
        canvasGroup.alpha = 0;
    }
    private void OnEnable()
    {
        PlayersManager.OnDeath += OnPlayerDeath;
    }

    private void OnDisable()
    {
        PlayersManager.OnDeath -= OnPlayerDeath;
    }

    /// <summary>
    /// Does nothing when no sequence is running.
    /// </summary>
    private void OnPlayerDeath()
    {
        if (tutoCoroutine != null)
        {
            StopCoroutine(tutoCoroutine);
            canvasGroup.alpha = 0;
            currentTuto = null;
            tutoCoroutine = null;
            gameObject.SetActive(false);
        }
    }

    public void StartTuto(string text, float duration, Tuto tuto)
    {
        currentTuto = tuto;

        if(tutoCoroutine != null)
        {
            StopCoroutine(tutoCoroutine);
            tutoCoroutine = null;
        }

        gameObject.SetActive(true);
        tutoCoroutine = StartCoroutine(TutoCoroutine(text, duration));
    }

    public void UpdateTuto(string text)
    {
        tutoText.text = text;
    }

    public bool IsCurrentTuto(Tuto tuto) => tuto == currentTuto;

    private IEnumerator TutoCoroutine(string text, float duration)
    {
        canvasGroup.alpha = 0;
        tutoText.text = text;

        // Fades run in scaled time at 4 per second, about 0.25 s each, and the hold uses
        // WaitForSeconds, so all three stall at time scale zero.
        for (float i = 0; i < 1; i += Time.deltaTime*4)
        {
            canvasGroup.alpha = i;
            yield return null;
        }
        canvasGroup.alpha = 1;

        yield return new WaitForSeconds(duration);

        for (float i = 1; i >= 0; i -= Time.deltaTime * 4)
        {
            canvasGroup.alpha = i;
            yield return null;
        }
        canvasGroup.alpha = 0;

        // Clearing currentTuto stops later updates from the Tuto from writing to the hidden panel.
        currentTuto = null;
        tutoCoroutine = null;
        gameObject.SetActive(false);
    }
}
