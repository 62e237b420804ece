/*
 * Shows a per-player death screen. OpenDeathUI cross-fades it in over the other canvas group.
 * CloseDeathUI respawns the player, blinks an initializing message with a beep, and fades back.
 * The public opening and open flags expose its state. CloseCoroutine waits until opening ends.
 * When opening finishes, the players manager is asked to check whether every player is dead.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DeathUI : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup canvasGroup = null;
    [SerializeField]
    private CanvasGroup otherCanvasGroup = null;
    [SerializeField]
    private GameObject systemFailureGameObject = null;
    [SerializeField]
    private GameObject initializingGameObject = null;
    
    [SerializeField]
    private TextMeshProUGUI scoreText = null;
    [SerializeField]
    private string scoreEndText;

    [SerializeField]
    private SoundData bipSound = default;

    private StringBuilder stringBuilder;
    /// <summary>
    /// Index into GameManager.instance.playersManager.players, used to respawn this screen's player
    /// on close.
    /// </summary>
    private int playerIndex;

    [HideInInspector]
    public bool opening;
    [HideInInspector]
    public bool open;

    public void Initialize(int _playerIndex)
    {
        stringBuilder = new StringBuilder();

        canvasGroup.alpha = 0f;
        otherCanvasGroup.alpha = 1.0f;

        open = false;
        opening = false;
        playerIndex = _playerIndex;

        gameObject.SetActive(false);
        systemFailureGameObject.SetActive(false);
        initializingGameObject.SetActive(false);
        scoreText.gameObject.SetActive(false);
    }

    public void OpenDeathUI(long scoreLost)
    {
        // Stopping first cancels a close that is still running; the object is activated before
        // StartCoroutine because Unity cannot start coroutines on an inactive GameObject.
        StopAllCoroutines();
        gameObject.SetActive(true);
        StartCoroutine(OpenCoroutine(scoreLost));
    }

    public void CloseDeathUI(float duration)
    {
        StartCoroutine(CloseCoroutine(duration));
    }

    /// <summary>
    /// One cached one-second wait, reused on every open.
    /// </summary>
    WaitForSeconds waitOpen = new WaitForSeconds(1.0f);

    private IEnumerator OpenCoroutine(long scoreLost)
    {
        opening = true;

        systemFailureGameObject.gameObject.SetActive(true);
        // The lost-score line only shows for a positive amount; zero leaves it hidden.
        if(scoreLost > 0)
        {
            scoreText.text = StringUtilities.FormatScore(scoreLost, stringBuilder, LocalizationManager.instance.GetLocalizedText(scoreEndText, LocalizedTextType.UI));
            scoreText.gameObject.SetActive(true);
        }

        // Value grows by twice deltaTime, so the cross-fade lasts about half a second of scaled
        // time, with the two alphas always summing to 1.
        for (float value = 0f; value < 1f; value += Time.deltaTime * 2f)
        {
            canvasGroup.alpha = value;
            otherCanvasGroup.alpha = 1 - value;
            yield return null;
        }
        canvasGroup.alpha = 1f;
        otherCanvasGroup.alpha = 0;

        yield return waitOpen;

        opening = false;
        open = true;
        GameManager.instance.playersManager.CheckIfAllPlayersAreDead();
    }

    private IEnumerator CloseCoroutine(float duration)
    {
        // A close requested during the open waits here until the open has finished.
        while(opening)
        {
            yield return null;
        }

        // The respawn is requested with the full duration before the screen animates, and the
        // screen splits that duration into a blinking half and a fading half.
        GameManager.instance.playersManager.players[playerIndex].Respawn(duration);

        systemFailureGameObject.SetActive(false);
        scoreText.gameObject.SetActive(false);

        initializingGameObject.SetActive(true);

        SoundPlayer.instance.PlaySound(bipSound);

        // For example, duration 2 gives one second of blinking, toggled every 0.1 s with a beep
        // each time the message reappears, then one second of fade-out.
        float durationHalf = duration / 2f;
        float timer = 0f;
        for (float value = 0f; value < 1f; value += Time.deltaTime / durationHalf)
        {
            timer += Time.deltaTime;
            if (timer > 0.1f)
            {
                timer = 0;
                initializingGameObject.SetActive(!initializingGameObject.activeSelf);
                if(initializingGameObject.activeSelf)
                {
                    SoundPlayer.instance.PlaySound(bipSound);
                }
            }
            yield return null;
        }

        initializingGameObject.SetActive(false);

        for (float value = 1f; value >= 0f; value -= Time.deltaTime / durationHalf)
        {
            canvasGroup.alpha = value;
            otherCanvasGroup.alpha = 1 - value;
            yield return null;
        }

        canvasGroup.alpha = 0f;
        otherCanvasGroup.alpha = 1;

        gameObject.SetActive(false);

        open = false;
    }
}
