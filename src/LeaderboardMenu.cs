/*
 * Browses online leaderboards one level at a time, with the last level slot standing for the
 * infinite mode, and pages through results in pages as long as the number of entry rows. Level
 * changes come from the level tabs' click event and from NextLevel and PreviousLevel; each one
 * resets the ranking toggle and requests the page that contains the player. DisplayLeaderBoard
 * stops any display or request coroutine still running before it starts a new one, so only the
 * latest request fills the rows. While the player's page is being fetched, page navigation is
 * ignored.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardMenu : MenuBase
{
    [SerializeField]
    private LevelFiles levelFiles;

    [SerializeField]
    private LeaderboardPageEntryUI[] LeaderboardPageEntryUis;

    [SerializeField]
    private TextMeshProUGUI topPlayersText;

    private int currentLeaderboardIndex;

    private int currentPageIndex;

    private int LeaderboardPageEntryUisLength;

    /// <summary>
    /// True from Open, or from the start of a player-page request, until a display coroutine
    /// finishes. NextPage, PreviousPage and GoToFirstPage return early while it is set, because the
    /// coroutine may replace currentPageIndex with the player's page.
    /// </summary>
    private bool updatingCurrentPageIndex;

    /// <summary>
    /// Set when the last page filled fewer rows than exist; NextPage then refuses to advance.
    /// </summary>
    private bool leaderboardEnd;

    /// <summary>
    /// Direction of the ranking toggle: true means the next press shows page 0, false means it
    /// returns to the player's page.
    /// </summary>
    private bool goToFirstPage;

    private LeaderboardPage leaderboardPageToDisplay;

    private List<LeaderboardPageEntry> leaderboardPageEntries = new List<LeaderboardPageEntry>();

    private Coroutine displayLeaderboardPageCoroutine;

    private Coroutine leaderboardRequestCoroutine;

    private StringBuilder stringBuilder;

    private string topPlayers;

    private string yourRanking;

    /// <summary>
    /// Sent with every request; stays 1 until SetPlayersCount is called.
    /// </summary>
    private int playersCount = 1;

    public override void Initialize()
    {
        base.Initialize();
        stringBuilder = new StringBuilder();
        LeaderboardPageEntryUisLength = LeaderboardPageEntryUis.Length;
    }

    private void OnEnable()
    {
        LevelFile.OnLevelFileClick += SetLevel;
    }

    private void OnDisable()
    {
        LevelFile.OnLevelFileClick -= SetLevel;
    }

    public override void Open(bool animate)
    {
        base.Open(animate);
        topPlayers = LocalizationManager.instance.GetLocalizedText("top players", LocalizedTextType.UI);
        yourRanking = LocalizationManager.instance.GetLocalizedText("your ranking", LocalizedTextType.UI);

        levelFiles.SetFile(0, MainManager.instance.levelsData.levelsNames[0]);
        ResetYourRankingButton();
        currentLeaderboardIndex = 0;
        updatingCurrentPageIndex = true;
        leaderboardEnd = false;
        displayLeaderboardPageCoroutine = null;
        DisplayLeaderBoard(true);
    }

    public void SetPlayersCount(int count)
    {
        playersCount = count;
    }

    private void ResetYourRankingButton()
    {
        topPlayersText.text = yourRanking;
        goToFirstPage = true;
    }

    public void DisplayLeaderBoard(bool goToPlayerPage)
    {
        if (displayLeaderboardPageCoroutine != null)
        {
            StopCoroutine(displayLeaderboardPageCoroutine);
        }

        if (leaderboardRequestCoroutine != null)
        {
            StopCoroutine(leaderboardRequestCoroutine);
            leaderboardRequestCoroutine = null;
        }

        displayLeaderboardPageCoroutine = StartCoroutine(DisplayLeaderboardPageCoroutine(goToPlayerPage));
    }

    private void SetLevel(int index)
    {
        currentLeaderboardIndex = index;
        ResetYourRankingButton();
        DisplayLeaderBoard(true);
    }

    /// <summary>
    /// Wraps around: with 5 level files, index 4 moves to 0; PreviousLevel below 0 likewise moves
    /// to index 4.
    /// </summary>
    public void NextLevel()
    {
        ++currentLeaderboardIndex;
        if (currentLeaderboardIndex > levelFiles.count - 1)
        {
            currentLeaderboardIndex = 0;
        }

        ResetYourRankingButton();
        DisplayLeaderBoard(true);
    }

    public void PreviousLevel()
    {
        --currentLeaderboardIndex;
        if (currentLeaderboardIndex < 0)
        {
            currentLeaderboardIndex = levelFiles.count - 1;
        }

        ResetYourRankingButton();
        DisplayLeaderBoard(true);
    }

    public void NextPage()
    {
        if (updatingCurrentPageIndex)
        {
            return;
        }

        if (leaderboardEnd)
        {
            return;
        }

        ++currentPageIndex;
        DisplayLeaderBoard(false);
    }

    public void PreviousPage()
    {
        if (updatingCurrentPageIndex)
        {
            return;
        }

        --currentPageIndex;
        if (currentPageIndex < 0)
        {
            currentPageIndex = 0;
        }

        DisplayLeaderBoard(false);
    }

    /// <summary>
    /// Alternates between page 0 and the player's page, and sets the heading text to match the page
    /// being shown.
    /// </summary>
    public void GoToFirstPage()
    {
        if (updatingCurrentPageIndex)
        {
            return;
        }

        if (goToFirstPage)
        {
            currentPageIndex = 0;
            topPlayersText.text = topPlayers;
            DisplayLeaderBoard(false);
        }
        else
        {
            topPlayersText.text = yourRanking;
            DisplayLeaderBoard(true);
        }

        goToFirstPage = !goToFirstPage;
    }

    /// <summary>
    /// The last level index maps to the infinite mode and every other index to story mode; the page
    /// size is the row count, e.g. 10 rows request 10 entries.
    /// </summary>
    private void SetupLeaderboardPageToDisplay()
    {
        if (currentLeaderboardIndex == levelFiles.count - 1)
        {
            leaderboardPageToDisplay.leaderboardGameMode = LeaderboardGameMode.Infinite;
        }
        else
        {
            leaderboardPageToDisplay.leaderboardGameMode = LeaderboardGameMode.Story;
        }

        leaderboardPageToDisplay.leaderboardIndex = currentLeaderboardIndex;
        leaderboardPageToDisplay.pageIndex = currentPageIndex;
        leaderboardPageToDisplay.playersCount = playersCount;
        leaderboardPageToDisplay.pageSize = LeaderboardPageEntryUisLength;
    }

    /// <summary>
    /// When goToPlayerPage is set, the player's page is requested first, by name with prefix. If
    /// that returns no entries, the plain page at currentPageIndex is fetched instead. If it does
    /// return entries, currentPageIndex is taken from the manager, so later paging continues from
    /// the player's page.
    /// </summary>
    private IEnumerator DisplayLeaderboardPageCoroutine(bool goToPlayerPage)
    {
        leaderboardEnd = false;

        SetupLeaderboardPageToDisplay();

        int entriesCount = 0;

        if (goToPlayerPage)
        {
            updatingCurrentPageIndex = true;
            leaderboardRequestCoroutine = StartCoroutine(LeaderboardManager.instance.GetPlayerLeaderboardPageCoroutine(leaderboardPageToDisplay, PlayerAccount.GetPlayerNameWithPrefix()));
            yield return leaderboardRequestCoroutine;
            leaderboardPageEntries = LeaderboardManager.instance.GetLeaderboardPageEntries();
            entriesCount = leaderboardPageEntries.Count;
        }

        if (entriesCount == 0)
        {
            leaderboardRequestCoroutine = StartCoroutine(LeaderboardManager.instance.GetLeaderboardPageCoroutine(leaderboardPageToDisplay));
            yield return leaderboardRequestCoroutine;
            leaderboardPageEntries = LeaderboardManager.instance.GetLeaderboardPageEntries();
            entriesCount = leaderboardPageEntries.Count;
        }
        else
        {
            currentPageIndex = LeaderboardManager.instance.GetPlayerPageIndex();
        }

        updatingCurrentPageIndex = false;

        // Rows past the returned entries are cleared and mark the end; e.g. 10 rows and 4 entries
        // leave rows 4–9 empty and leaderboardEnd true, while exactly 10 entries leave it false.
        for (int i = 0; i < LeaderboardPageEntryUisLength; ++i)
        {
            stringBuilder.Clear();

            if (i < entriesCount)
            {
                LeaderboardPageEntryUis[i].Setup(leaderboardPageEntries[i], stringBuilder, leaderboardPageToDisplay.leaderboardGameMode);
            }
            else
            {
                LeaderboardPageEntryUis[i].SetDefault();
                leaderboardEnd = true;
            }
        }

        stringBuilder.Clear();

        string levelName;

        // Story mode titles the tab with the level name; infinite mode uses the difficulty name
        // for -1.
        if (leaderboardPageToDisplay.leaderboardGameMode == LeaderboardGameMode.Story)
        {
            levelName = MainManager.instance.levelsData.levelsNames[currentLeaderboardIndex];
        }
        else
        {
            levelName = DifficultyUtilities.GetDifficultyName(-1);
        }

        levelFiles.SetFile(currentLeaderboardIndex, levelName);
        // Cleared so that DisplayLeaderBoard sees no display in progress.
        displayLeaderboardPageCoroutine = null;
    }
}
