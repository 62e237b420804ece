/*
 * Base for the end-of-game score panels. Initialize hides the panel collapsed to zero width, and
 * SetupValues copies one player's score and kills from the score manager. OpenCloseCoroutine
 * stretches the panel open or shut horizontally, and PlayAnimationCoroutine counts each number up
 * from zero in turn. All timing uses unscaled delta time, so the panels animate even at time scale
 * zero. Subclasses override SetupValues and PlayAnimationCoroutine and reuse the protected
 * count-up and flash coroutines.
 */
using System.Collections;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ScoreBlockBase : MonoBehaviour
{
    [SerializeField]
    protected Transform trsf = default;
    [SerializeField]
    protected TextMeshProUGUI scoreText = default;
    [SerializeField]
    protected TextMeshProUGUI killsText = default;
    [SerializeField]
    protected StringUtilities.PtsSize ptsSize = default;

    [SerializeField]
    protected SoundData openSound = default;
    [SerializeField]
    protected SoundData closeSound = default;
    [SerializeField]
    protected SoundData incrementScoreSound = default;
    [SerializeField]
    protected SoundData completeScoreSound = default;

    [SerializeField]
    protected float openCloseDuration = 0.15f;
    [SerializeField]
    protected float animateTextDuration = 0.15f;
    [SerializeField]
    protected float animateScoreTextDuration = 0.3f;

    protected long score = default;
    protected int kills = default;

    protected int darkenID = default;

    protected string zero = "0";

    public virtual void Initialize()
    {
        // Shader property ID looked up once and kept for subclasses that set the darken value on a
        // material.
        darkenID = Shader.PropertyToID("_Darken");

        scoreText.text = zero;
        killsText.text = zero;

        scoreText.gameObject.SetActive(false);
        killsText.gameObject.SetActive(false);

        // Zero x scale is the closed state that OpenCloseCoroutine opens from; the object also
        // stays inactive until opened.
        trsf.localScale = new Vector3(0, 1, 1);
        gameObject.SetActive(false);
    }

    public virtual void SetupValues(int index)
    {
        ScoreManager scoreManager = GameManager.instance.scoreManager;

        score = scoreManager.scores[index];
        kills = scoreManager.kills[index];
    }

    public IEnumerator OpenCloseCoroutine(bool open)
    {
        Vector3 startScale = new Vector3(0, 1, 1);
        Vector3 endScale = new Vector3(1, 1, 1);

        if (open)
        {
            SoundPlayer.instance.PlaySound(openSound);
            gameObject.SetActive(true);

            for (float i = 0; i < 1; i += Time.unscaledDeltaTime / openCloseDuration)
            {
                // Smoothstep easing 3i² − 2i³: i = 0.25 gives 0.156 and i = 0.5 gives 0.5, so the
                // stretch starts and ends slowly.
                float x = i * i * (3 - 2 * i);
                trsf.localScale = Vector3.Lerp(startScale, endScale, x);
                yield return null;
            }

            trsf.localScale = endScale;
        }
        else
        {
            SoundPlayer.instance.PlaySound(closeSound);
            for (float i = 0; i < 1; i += Time.unscaledDeltaTime / openCloseDuration)
            {
                float x = i * i * (3 - 2 * i);
                trsf.localScale = Vector3.Lerp(endScale, startScale, x);
                yield return null;
            }

            trsf.localScale = startScale;
            // The object is turned off only after reaching zero width, matching the state
            // Initialize leaves.
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Each value's colour flash is started without waiting and only its count-up is awaited, so
    /// kills start after the score finishes. The flash and count-up for a value share one duration,
    /// so they end together.
    /// </summary>
    public virtual IEnumerator PlayAnimationCoroutine()
    {
        StartCoroutine(AnimateTextColorAndSoundCoroutine(scoreText, animateScoreTextDuration));
        yield return StartCoroutine(AnimateScoreTextCoroutine(scoreText, score, animateScoreTextDuration));

        StartCoroutine(AnimateTextColorAndSoundCoroutine(killsText, animateTextDuration));
        yield return StartCoroutine(AnimateTextCoroutine(killsText, kills, animateTextDuration));
    }

    protected IEnumerator AnimateTextCoroutine(TextMeshProUGUI text, int value, float duration)
    {
        for (float i = 0; i < 1; i += Time.unscaledDeltaTime / duration)
        {
            // The loop stops as soon as progress reaches 1, possibly before the target is shown,
            // so the exact value is written after it.
            int currentValue = MathUtilities.LerpInt(0, value, i);
            text.text = currentValue.ToString();
            yield return null;
        }
        text.text = value.ToString();
    }

    protected IEnumerator AnimateScoreTextCoroutine(TextMeshProUGUI text, long value, float duration)
    {
        // One builder is handed to FormatScore on every frame rather than creating one per frame.
        StringBuilder scoreStringBuilder = new StringBuilder();

        for (float i = 0; i < 1; i += Time.unscaledDeltaTime / duration)
        {
            long currentValue = MathUtilities.LerpLong(0, value, i);
            text.text = StringUtilities.FormatScore(currentValue, scoreStringBuilder, ptsSize);
            yield return null;
        }
        text.text = StringUtilities.FormatScore(value, scoreStringBuilder, ptsSize);
    }

    protected IEnumerator AnimateTextColorAndSoundCoroutine(TextMeshProUGUI text, float duration)
    {
        Color textColor = text.color;
        // Multiplying by 1.5 brightens every channel, alpha included.
        Color finalColor = textColor * 1.5f;

        text.gameObject.SetActive(true);

        // Starting at 1 makes the first frame play the increment sound. After that a sound plays
        // once more than 0.1 s of unscaled time has built up. At 60 fps that is every 7 frames (7
        // × 0.0167 ≈ 0.117 s).
        float soundTimer = 1;

        float pi = Mathf.PI;
        float twoPi = pi * 2;

        for (float i = 0; i < 1; i += Time.unscaledDeltaTime / duration)
        {
            if (soundTimer > 0.1f)
            {
                soundTimer = 0;
                SoundPlayer.instance.PlaySound(incrementScoreSound);
            }
            soundTimer += Time.unscaledDeltaTime;
            // Cosine shifted by pi gives 0 at i = 0, 1 at i = 0.5 and 0 again at i = 1. The text
            // therefore peaks at finalColor halfway and returns; the original colour is restored
            // after the loop.
            float x = Mathf.Cos(i * twoPi + pi) * 0.5f + 0.5f;
            text.color = Color.Lerp(textColor, finalColor, x);
            yield return null;
        }
        SoundPlayer.instance.PlaySound(completeScoreSound);
        text.color = textColor;
    }
}
