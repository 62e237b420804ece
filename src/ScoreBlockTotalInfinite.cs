/*
 * Total panel for the infinite mode that shows the level reached instead of deaths, reading it
 * from DifficultyUtilities. Its animation counts score and kills. It then writes the level label
 * and starts that label's colour flash without waiting, so the coroutine returns while the flash
 * is still running.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class ScoreBlockTotalInfinite : ScoreBlockTotal
{
    [Header("Additional Params")]
    [SerializeField]
    private TextMeshProUGUI levelReachedText = default;

    protected int levelReached = default;

    public override void Initialize()
    {
        base.Initialize();

        // Hidden until the colour flash in PlayAnimationCoroutine activates it.
        levelReachedText.text = zero;
        levelReachedText.gameObject.SetActive(false);
    }

    public override void SetupValues(int index)
    {
        ScoreManager.FinalScoreDatas datas = GameManager.instance.scoreManager.GetFinalScoreDatas();
        score = datas.totalScore;
        kills = datas.totalKills;

        levelReached = DifficultyUtilities.GetInfiniteLevelReached();
    }

    public override IEnumerator PlayAnimationCoroutine()
    {
        StartCoroutine(AnimateTextColorAndSoundCoroutine(scoreText, animateScoreTextDuration));
        yield return StartCoroutine(AnimateScoreTextCoroutine(scoreText, score, animateScoreTextDuration));

        StartCoroutine(AnimateTextColorAndSoundCoroutine(killsText, animateTextDuration));
        yield return StartCoroutine(AnimateTextCoroutine(killsText, kills, animateTextDuration));

        // The level is written straight as text, not counted up from zero.
        levelReachedText.text = DifficultyUtilities.GetDifficultyAndLevelIndexFromInfiniteLevelReached(levelReached);
        StartCoroutine(AnimateTextColorAndSoundCoroutine(levelReachedText, animateTextDuration));
    }
}
