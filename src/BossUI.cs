/*
 * Drives the boss encounter HUD: a blinking warning, a life gauge that scales open and then fills,
 * a time-bonus panel, and a dialogue panel that types out lines with a blinking underscore.
 * Initialize and ResetComponent hide every element and stop the coroutines running on this
 * component. A caller starts and sequences the public IEnumerator methods. DisplayDialogue starts
 * its own coroutine and returns an estimated duration. The gauge fill lives in the red channel of
 * the gauge Image color, which both UpdateBossLifeGauge and the opening animation write.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BossUI : MonoBehaviour
{
    [SerializeField]
    private Image bossLifeGauge = null;
    [SerializeField]
    private GameObject timeBonusGo = null;
    [SerializeField]
    private TextMeshProUGUI timeBonusText = null;
    [SerializeField]
    private CanvasGroup timeBonusCanvasGroup = null;

    [Space, Header("Intro")]
    [SerializeField]
    private TextMeshProUGUI warningText = null;
    [SerializeField]
    private int warningCount;
    [SerializeField]
    private float warningBlinkDuration;
    [SerializeField]
    private float warningStayDuration;

    [SerializeField]
    private SoundData warningSound = default;
    [SerializeField]
    private SoundData gaugeOpenSound = default;
    [SerializeField]
    private SoundData gaugeFillSound = default;

    [Space, Header("Dialogue Panel")]
    [SerializeField]
    private RectTransform dialoguePanel = null;
    [SerializeField]
    private Image bossFace = null;
    [SerializeField]
    private TextMeshProUGUI dialogueText = null;
    [SerializeField]
    private float writeDuration;
    [SerializeField]
    private float waitBetweenLines;
    [SerializeField]
    private float waitEndDialogue;
    [SerializeField]
    private float underScoreDelay;

    /// <summary>
    /// Lines read by DisplayDialogueCoroutine on every frame; DisplayDialogue replaces this array
    /// before starting it, so a second call during a running dialogue changes the text the running
    /// coroutine reads.
    /// </summary>
    private string[] bossText;
    
    public delegate void TimeBonusStartEvent();
    /// <summary>
    /// Raised once the gauge has finished filling in DisplayBossLifeGaugeCoroutine, just before the
    /// time-bonus panel fades in.
    /// </summary>
    public static event TimeBonusStartEvent OnTimeBonusStart;

    public void Initialize()
    {
        ResetComponent();
    }

    public void ResetComponent()
    {
        warningText.gameObject.SetActive(false);
        bossLifeGauge.gameObject.SetActive(false);
        timeBonusGo.SetActive(false);
        bossFace.gameObject.SetActive(false);
        dialogueText.gameObject.SetActive(false);
        dialoguePanel.gameObject.SetActive(false);

        // StopAllCoroutines only stops coroutines started on this component, such as the dialogue;
        // a caller that started one of the public enumerators on another MonoBehaviour keeps it
        // running.
        StopAllCoroutines();
    }

    public float DisplayDialogue(string[] dialogue)
    {
        bossText = dialogue;
        // The estimate is waitEndDialogue plus writeDuration + waitBetweenLines per line; for
        // example, 3 lines with writeDuration 1, waitBetweenLines 0.5 and waitEndDialogue 2 give 2
        // + 3 × 1.5 = 6.5 seconds. It does not include the panel's open and close scaling.
        float duration = waitEndDialogue;
        for(int i = 0; i < dialogue.Length; i++)
        {
            duration += writeDuration + waitBetweenLines;
        }
        StartCoroutine(DisplayDialogueCoroutine(duration));

        return duration;
    }

    public void UpdateBossLifeGauge(float value)
    {
        // Only the red channel is replaced; green, blue and alpha are read back from the current
        // color, so value works like any colour component in 0..1.
        bossLifeGauge.color = new Color(value, bossLifeGauge.color.g, bossLifeGauge.color.b, bossLifeGauge.color.a);
    }

    public void UpdateTimeBonus(string text)
    {
        timeBonusText.text = text;
    }

    public IEnumerator WarningCoroutine()
    {
        for(int i = 0; i < warningCount; i++)
        {
            warningText.gameObject.SetActive(true);
            SoundPlayer.instance.PlaySound(warningSound);
            bool isActive = true;
            // Each of the warningCount cycles lasts warningBlinkDuration seconds of scaled time:
            // the text shows and the sound plays at the start, and the text hides once
            // warningStayDuration has passed within the cycle.
            for (float value = 0f; value < warningBlinkDuration; value += Time.deltaTime)
            {
                if(isActive && value >= warningStayDuration)
                {
                    warningText.gameObject.SetActive(false);
                    isActive = false;
                }
                yield return null;
            }
        }
    }

    public IEnumerator DisplayBossLifeGaugeCoroutine()
    {
        Transform bossLifeGaugeTrsf = bossLifeGauge.transform;

        // The gauge is collapsed to x scale 0 and its red channel set to 0 before activation, so
        // it never appears full-size or filled for a frame.
        Vector3 scale = new Vector3(1f, 1f, 1f);
        Vector3 startScale = scale;
        startScale.x = 0;
        bossLifeGaugeTrsf.localScale = startScale;

        Color color = bossLifeGauge.color;
        Color emptyColor = color;
        emptyColor.r = 0f;
        bossLifeGauge.color = emptyColor;

        bossLifeGauge.gameObject.SetActive(true);

        SoundPlayer.instance.PlaySound(gaugeOpenSound);

        float duration = 0.25f;
        float value = 0f;
        while(value < 1f)
        {
            // Smoothstep easing 3v² − 2v³: v = 0.25 gives 0.15625 and v = 0.5 gives 0.5, so the
            // opening starts slowly, speeds up, then settles.
            float smoothValue = value * value * (3 - 2 * value);
            bossLifeGaugeTrsf.localScale = Vector3.Lerp(startScale, scale, smoothValue);
            // With duration 0.25 the opening takes about a quarter second of scaled time; the
            // scale is set exactly after the loop because value can step past 1.
            value += Time.deltaTime / duration;
            yield return null;
        }
        bossLifeGaugeTrsf.localScale = scale;

        yield return new WaitForSeconds(0.5f);

        SoundPlayer.instance.PlaySound(gaugeFillSound);


        value = 0f;
        // The red channel rises from 0 back to the original color over roughly one second, because
        // value advances by deltaTime alone.
        while (value < 1f)
        {
            bossLifeGauge.color = Color.Lerp(emptyColor, color, value);
            value += Time.deltaTime;
            yield return null;
        }
        bossLifeGauge.color = color;

        if(OnTimeBonusStart != null)
            OnTimeBonusStart();

        // Alpha is zeroed before activation so the panel does not flash fully visible; the loop
        // then fades it in over about 0.25 s.
        timeBonusCanvasGroup.alpha = 0f;
        timeBonusGo.SetActive(true);

        for (float f = 0.0f; f < 1f; f += Time.deltaTime * 4f)
        {
            timeBonusCanvasGroup.alpha = f;
            yield return null;
        }
        timeBonusCanvasGroup.alpha = 1f;
    }

    public IEnumerator HideBossLifeGaugeCoroutine()
    {
        // Reverses the display: the time bonus fades out over about 0.25 s of scaled time, then
        // the gauge collapses to x scale 0 and is deactivated.
        for (float f = 0.0f; f < 1f; f += Time.deltaTime * 4f)
        {
            timeBonusCanvasGroup.alpha = 1f-f;
            yield return null;
        }
        timeBonusGo.SetActive(false);

        Transform bossLifeGaugeTrsf = bossLifeGauge.transform;

        Vector3 scale = new Vector3(1f, 1f, 1f);
        Vector3 endScale = scale;
        endScale.x = 0;

        bossLifeGaugeTrsf.localScale = scale;

        float duration = 0.25f;
        float value = 0f;
        while (value < 1f)
        {
            float smoothValue = value * value * (3 - 2 * value);
            bossLifeGaugeTrsf.localScale = Vector3.Lerp(scale, endScale, smoothValue);
            // The collapse advances with unscaledDeltaTime, so it keeps moving when Time.timeScale
            // is 0, unlike the fade just above.
            value += Time.unscaledDeltaTime / duration;
            yield return null;
        }
        bossLifeGaugeTrsf.localScale = endScale;

        bossLifeGauge.gameObject.SetActive(false);
    }

    private IEnumerator DisplayDialogueCoroutine(float dialogueDuration)
    {
        dialoguePanel.gameObject.SetActive(true);
        float value = 0f;
        while (value < 1f)
        {
            // The x scale is value squared, so the panel widens behind its height: at value 0.5
            // the scale is (0.25, 0.5, 0.5).
            dialoguePanel.localScale = new Vector3(value * value, value, value);
            yield return null;
            // Value advances after the yield, so the first frame shows scale 0 and the opening
            // lasts about 0.25 s.
            value += Time.deltaTime * 4f;
        }
        dialoguePanel.localScale = new Vector3(1, 1, 1);

        bossFace.gameObject.SetActive(true);
        dialogueText.gameObject.SetActive(true);

        StringBuilder builder = new StringBuilder(250);

        WaitForSeconds waitUnderscore = new WaitForSeconds(underScoreDelay);

        for (int i = 0; i < bossText.Length; i++)
        {
            value = 0f;
            while(value < 1f)
            {
                // Each frame rebuilds the whole text: the finished lines joined by newlines, then
                // a prefix of the current line of length (int)(Length × value). For example, a
                // 20-character line at value 0.37 shows 7 characters.
                builder.Length = 0;
                for(int j = 0; j < i; j++)
                {
                    builder.Append(bossText[j]);
                    builder.Append("\n");
                }
                builder.Append(bossText[i], 0, (int)(bossText[i].Length * value));
                dialogueText.text = builder.ToString();

                yield return null;
                value += Time.deltaTime / writeDuration;
            }

            // Value stays below 1 inside the typing loop, so the last characters may not have
            // appeared; this rebuilds the full text up to and including line i, with no trailing
            // newline.
            builder.Length = 0;
            for (int j = 0; j <= i; j++)
            {
                builder.Append(bossText[j]);
                if(j < i)
                {
                    builder.Append("\n");
                }
                dialogueText.text = builder.ToString();
            }
            bool underscore = true;
            float waitDuration;
            // Lines between others pause for waitBetweenLines; the final line pauses for
            // waitEndDialogue before the panel closes.
            if(i < bossText.Length - 1)
            {
                waitDuration = waitBetweenLines;
            }
            else
            {
                waitDuration = waitEndDialogue;
            }
            value = 0f;
            // The underscore is appended and removed in turn every underScoreDelay seconds of
            // scaled time, counted by adding the delay; waitDuration 1 with delay 0.25 gives four
            // toggles.
            while (value < waitDuration)
            {
                if (underscore)
                {
                    builder.Append("_");
                    dialogueText.text = builder.ToString();
                }
                else
                {
                    builder.Remove(builder.Length - 1, 1);
                    dialogueText.text = builder.ToString();
                }
                
                underscore = !underscore;
                yield return waitUnderscore;
                value += underScoreDelay;
            }
            // The newline stays on screen until the next line's first typing frame rebuilds the
            // text from scratch.
            builder.Append("\n");
            dialogueText.text = builder.ToString();
        }

        // Face and text hide before the panel shrinks along the same (v², v, v) curve in reverse
        // over about 0.25 s.
        bossFace.gameObject.SetActive(false);
        dialogueText.gameObject.SetActive(false);

        value = 1f;
        while (value > 0f)
        {
            dialoguePanel.localScale = new Vector3(value * value, value, value);
            yield return null;
            value -= Time.deltaTime * 4f;
        }
        dialoguePanel.gameObject.SetActive(false);
    }
}
