/*
 * Team or solo total panel. SetupValues ignores its index and reads the totals from the final
 * score data, and the label reads team score when more than one player is playing. After the
 * count-up, callers can run DisplayNewRecordCoroutine to fade in a best-score line.
 * DisplayRankingCoroutine then fades in a leaderboard position.
 */
using System.Collections;
using System.Text;
using TMPro;
using UnityEngine;

public class ScoreBlockTotal : ScoreBlockBase
{
    [Header("Additional Params")]
    [SerializeField]
    private TextMeshProUGUI deathText = default;
    [SerializeField]
    protected TextMeshProUGUI scoreLabelText = default;
    [SerializeField]
    protected TextMeshProUGUI currentBestText = default;
    [SerializeField]
    protected TextMeshProUGUI rankingText = default;
    [SerializeField]
    protected CanvasGroup rankingCanvasGroup = default;
    [SerializeField]
    protected GameObject newRecordFX = default;

    private int death = default;

    public override void Initialize()
    {
        base.Initialize();

        // deathText may be left unassigned; Initialize skips it then.
        if (deathText != null)
        {
            deathText.text = zero;
            deathText.gameObject.SetActive(false);
        }
        currentBestText.gameObject.SetActive(false);
        rankingCanvasGroup.gameObject.SetActive(false);

        if (MainManager.instance.playersCount > 1)
        {
            // The strings passed are keys looked up in the UI localization table.
            scoreLabelText.text = LocalizationManager.instance.GetLocalizedText("- team score -", LocalizedTextType.UI);
        }
        else
        {
            scoreLabelText.text = LocalizationManager.instance.GetLocalizedText("- score -", LocalizedTextType.UI);
        }
    }

    /// <summary>
    /// index is not used; the values cover all players together.
    /// </summary>
    public override void SetupValues(int index)
    {
        ScoreManager.FinalScoreDatas datas = GameManager.instance.scoreManager.GetFinalScoreDatas();
        score = datas.totalScore;
        kills = datas.totalKills;
        death = datas.totalDeaths;
    }

    public override IEnumerator PlayAnimationCoroutine()
    {
        StartCoroutine(AnimateTextColorAndSoundCoroutine(scoreText, animateScoreTextDuration));
        yield return StartCoroutine(AnimateScoreTextCoroutine(scoreText, score, animateScoreTextDuration));

        StartCoroutine(AnimateTextColorAndSoundCoroutine(killsText, animateTextDuration));
        yield return StartCoroutine(AnimateTextCoroutine(killsText, kills, animateTextDuration));

        StartCoroutine(AnimateTextColorAndSoundCoroutine(deathText, animateTextDuration));
        yield return StartCoroutine(AnimateTextCoroutine(deathText, death, animateTextDuration));
    }

    public IEnumerator DisplayNewRecordCoroutine(bool newRecord, string text)
    {
        // The text is shown either way, but the record effect is switched on only for a new
        // record. The fade lasts 0.25 s and stops at alpha 0.55, not full opacity.
        float duration = 0.25f;
        UnityEngine.Color currentBestColor = currentBestText.color;
        currentBestColor.a = 0;
        currentBestText.text = text;
        currentBestText.color = currentBestColor;
        currentBestText.gameObject.SetActive(true);

        if (newRecord)
        {
            newRecordFX.SetActive(true);
        }

        for (float i = 0; i < 1; i += Time.unscaledDeltaTime / duration)
        {
            // Alpha scales with progress up to 0.55: i = 0.5 gives 0.275.
            currentBestColor.a = i * 0.55f;
            currentBestText.color = currentBestColor;
            yield return null;
        }
        currentBestColor.a = 0.55f;
        currentBestText.color = currentBestColor;
    }

    public IEnumerator DisplayRankingCoroutine(long position)
    {
        // A negative position leaves the ranking group inactive, as Initialize set it.
        if(position < 0)
        {
            yield break;
        }
        float duration = 0.25f;
        StringBuilder stringBuilder = new StringBuilder();
        rankingCanvasGroup.gameObject.SetActive(true);
        // The position goes through the score formatter with a null pts size argument.
        rankingText.text = StringUtilities.FormatScore(position, stringBuilder, null);

        for (float i = 0; i < 1; i += Time.unscaledDeltaTime / duration)
        {
            rankingCanvasGroup.alpha = i;
            yield return null;
        }
        rankingCanvasGroup.alpha = 1;
    }
}
