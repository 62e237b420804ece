/*
 * Builds and plays the end-of-game score screen. Initialize creates a total score block, using the
 * infinite-mode prefab when that mode is on, and one player block per player only when there is
 * more than one player. Open runs a sequence on unscaled time: fade in, reveal each player block
 * and wait for any button, then reveal the total with a record or current-best line. It may then
 * show the leaderboard position and finally opens one of two end menus. Initialize must run before
 * Open, because OpenCoroutine reads the blocks it creates.
 */
using System.Text;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Rewired;

public class EndGameUI : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup canvasGroup = null;
    [SerializeField]
    private MenuBase endMenu = null;
    [SerializeField]
    private MenuBase endMenuNoContinue = null;

    [SerializeField]
    private RectTransform scoreBlocksRoot = null;
    [SerializeField]
    private RectTransform scoreBlockTotalRoot = null;

    [SerializeField]
    private LayoutGroup playersScoreLayout = null;

    [SerializeField]
    private ScoreBlockTotal scoreBlockTotalPrefab = null;
    [SerializeField]
    private ScoreBlockTotal scoreBlockTotalInfinitePrefab = null;
    [SerializeField]
    private ScoreBlockPlayer scoreBlockPlayerPrefab = null;

    [SerializeField]
    private GameObject pressAnyButton = null;

    [SerializeField]
    private string recordString;
    [SerializeField]
    private string teamRecordString;
    [SerializeField]
    private string currentBestString;
    [SerializeField]
    private string slashIN;
    [SerializeField]
    private string slashOUT;

    [SerializeField]
    private SoundData pressAnyButtonSound = default;

    private ScoreBlockTotal totalScoreBlock;
    /// <summary>
    /// Stays null in one-player games; OpenCoroutine only touches it under the same playersCount
    /// &gt; 1 test.
    /// </summary>
    private ScoreBlockPlayer[] playersScoreBlock;

    public void Initialize()
    {
        endMenu.gameObject.SetActive(false);
        endMenuNoContinue.gameObject.SetActive(false);
        pressAnyButton.SetActive(false);

        canvasGroup.alpha = 0f;

        if(MainManager.instance.infiniteModeEnabled)
        {
            totalScoreBlock = Instantiate(scoreBlockTotalInfinitePrefab, scoreBlockTotalRoot);
        }
        else
        {
            totalScoreBlock = Instantiate(scoreBlockTotalPrefab, scoreBlockTotalRoot);
        }
        
        totalScoreBlock.Initialize();

        if (MainManager.instance.playersCount > 1)
        {
            playersScoreBlock = new ScoreBlockPlayer[MainManager.instance.playersCount];
            for (int i = 0; i < playersScoreBlock.Length; i++)
            {
                playersScoreBlock[i] = Instantiate(scoreBlockPlayerPrefab, scoreBlocksRoot);
                playersScoreBlock[i].Initialize();
                playersScoreBlock[i].InitializePlayerParameters(i);
            }
        }
    }

    public void Open()
    {
        gameObject.SetActive(true);

        StartCoroutine(OpenCoroutine());
    }

    protected IEnumerator OpenCoroutine()
    {
        // Unscaled time and WaitForSecondsRealtime keep the sequence moving when Time.timeScale is
        // 0; this fade takes about 1/8 s.
        for (float f = 0.0f; f < 1f; f += Time.unscaledDeltaTime * 8f)
        {
            canvasGroup.alpha = f;
            yield return null;
        }
        canvasGroup.alpha = 1f;

        yield return new WaitForSecondsRealtime(0.25f);

        if (MainManager.instance.playersCount > 1)
        {
            WaitForSecondsRealtime waitBetweenScoreBlocks = new WaitForSecondsRealtime(0.25f);
            for (int i = 0; i < playersScoreBlock.Length; i++)
            {
                ScoreBlockPlayer scoreBlockPlayer = playersScoreBlock[i];
                scoreBlockPlayer.SetShipSprite(i);
                scoreBlockPlayer.SetupValues(i);
                // Each block opens fully and finishes its animation before the next one starts,
                // with a 0.25 s pause between blocks.
                yield return StartCoroutine(scoreBlockPlayer.OpenCloseCoroutine(true));
                yield return StartCoroutine(scoreBlockPlayer.PlayAnimationCoroutine());
                yield return waitBetweenScoreBlocks;
            }

            // Disabling the LayoutGroup stops it from controlling the blocks' positions while they
            // close.
            playersScoreLayout.enabled = false;

            pressAnyButton.SetActive(true);

            // Polls every frame until any controller button goes down.
            while (!ReInput.controllers.GetAnyButtonDown())
            {
                yield return null;
            }

            SoundPlayer.instance.PlaySound(pressAnyButtonSound);

            pressAnyButton.SetActive(false);

            // Player blocks close one after another, and only then does the total block open.
            for (int i = 0; i < playersScoreBlock.Length; i++)
            {
                yield return StartCoroutine(playersScoreBlock[i].OpenCloseCoroutine(false));
            }
        }

        // Receives -1 where each player block received its own index.
        totalScoreBlock.SetupValues(-1);
        yield return StartCoroutine(totalScoreBlock.OpenCloseCoroutine(true));
        yield return StartCoroutine(totalScoreBlock.PlayAnimationCoroutine());

        ScoreManager.FinalScoreDatas score = GameManager.instance.scoreManager.GetFinalScoreDatas();
        long bestScore = SaveAndLoadScore.instance.GetPreviousBestScore();

        string recordText;
        bool isRecord;
        // Only a strictly higher total counts as a record; an equal score shows the current best,
        // formatted at the small points size.
        if (score.totalScore > bestScore)
        {
            // A single player gets the record text and a group gets the team record text, both
            // wrapped in slashIN and slashOUT.
            if (MainManager.instance.playersCount == 1)
            {
                recordText = slashIN + LocalizationManager.instance.GetLocalizedText(recordString, LocalizedTextType.UI) + slashOUT;
            }
            else
            {
                recordText = slashIN + LocalizationManager.instance.GetLocalizedText(teamRecordString, LocalizedTextType.UI) + slashOUT;
            }
            isRecord = true;
        }
        else
        {
            recordText = "- " + LocalizationManager.instance.GetLocalizedText(currentBestString, LocalizedTextType.UI) + StringUtilities.FormatScore(bestScore, new StringBuilder(), StringUtilities.PtsSize.small) + " -";
            isRecord = false;
        }

        yield return StartCoroutine(totalScoreBlock.DisplayNewRecordCoroutine(isRecord, recordText));

        // The leaderboard fetch and ranking only run for one or two players; the position is read
        // after the fetch coroutine has completed.
        if (MainManager.instance.playersCount < 3)
        {
            yield return StartCoroutine(LeaderboardManager.instance.GetLeaderInfoCoroutine());
            yield return StartCoroutine(totalScoreBlock.DisplayRankingCoroutine(LeaderboardManager.instance.GetCurrentLeaderPosition()));
        }

        yield return new WaitForSecondsRealtime(0.25f);

        // Infinite mode opens the menu without a continue option; either way EnterMenu is called
        // after the menu opens.
        if(MainManager.instance.infiniteModeEnabled)
        {
            endMenuNoContinue.Open(true);
        }
        else
        {
            endMenu.Open(true);
        }
        MainManager.instance.EnterMenu(enter: true);
    }
}
