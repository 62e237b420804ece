/*
 * Talks to a remote leaderboard service to post scores and read pages. Awake builds the API client
 * and the page list for the first instance. SendScore gathers the current game state into an
 * entry, and SendScoreCoroutine packs the score, looks up the player's stored leader and posts
 * only an improvement. The page coroutines resolve a leaderboard name and fetch a page into the
 * shared entry list, which GetLeaderboardPageEntries hands out. currentLeader and
 * leaderboardPageEntries are shared: each fetch resets and refills them, so callers should read
 * them only after the matching coroutine has finished.
 */
using Ankama.Leaderboard.Api;
using Ankama.Leaderboard.Client;
using Ankama.Leaderboard.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class LeaderboardManager : MonoBehaviour
{
    public static LeaderboardManager instance;

    private LeaderboardApi leaderboardApi;
    /// <summary>
    /// Reset to null at the start of every GetLeaderInfoAsync and left null when the lookup fails.
    /// </summary>
    private Leader currentLeader;
    /// <summary>
    /// One list is reused for every page. GetLeaderboardPageAsync clears it, so anyone holding the
    /// returned list sees the next fetch's contents.
    /// </summary>
    private List<LeaderboardPageEntry> leaderboardPageEntries;
    /// <summary>
    /// Written only by GetPlayerLeaderboardPageCoroutine.
    /// </summary>
    private int playerPageIndex;


    public delegate void GetLeader(Leader leader);
    /// <summary>
    /// Raised after every leader lookup, with null when nothing was found or the request failed.
    /// </summary>
    public static event GetLeader OnGetLeader;

    private void Awake()
    {
        // Only the first instance builds a client and list; a later instance keeps null fields but
        // is not destroyed.
        if (instance == null)
        {
            instance = this;

            Configuration config = new Configuration();
            config.BasePath = "https://leaderboard.example/";
            config.UserAgent = "curl/7.64.1";

            leaderboardApi = new LeaderboardApi(config);
            leaderboardPageEntries = new List<LeaderboardPageEntry>();
        }
    }

    public List<LeaderboardPageEntry> GetLeaderboardPageEntries()
    {
        return leaderboardPageEntries;
    }

    public int GetPlayerPageIndex()
    {
        return playerPageIndex;
    }

    /// <summary>
    /// Adds one to the stored position, so a stored 0 gives 1; returns -1 when no leader is loaded.
    /// </summary>
    public long GetCurrentLeaderPosition()
    {
        if (currentLeader != null)
        {
            return currentLeader.Position + 1;
        }

        return -1;
    }


    // call that when the player has finished a game
    public void SendScore(long score)
    {
        // Games with more than two players post no score.
        if (MainManager.instance.playersCount > 2)
        {
            return;
        }

        LeaderboardEntry data = new LeaderboardEntry();
        data.playerName = PlayerAccount.GetPlayerNameWithPrefix();
        data.score = score;

        if (MainManager.instance.infiniteModeEnabled)
        {
            data.leaderboardGameMode = LeaderboardGameMode.Infinite;
        }
        else
        {
            data.leaderboardGameMode = LeaderboardGameMode.Story;
        }
        
        data.playersCount = MainManager.instance.playersCount;
        data.difficulty = MainManager.instance.difficulty;
        data.levelReached = DifficultyUtilities.GetInfiniteLevelReached();
        data.leaderboardIndex = MainManager.GetCurrentLevelIndex();

        StartCoroutine(SendScoreCoroutine(data));
    }



    public IEnumerator GetLeaderInfoCoroutine()
    {
        int playerCount = MainManager.instance.playersCount;
        int leaderboardIndex = MainManager.GetCurrentLevelIndex();
        LeaderboardGameMode leaderboardGameMode;
        if (MainManager.instance.infiniteModeEnabled)
        {
            leaderboardGameMode = LeaderboardGameMode.Infinite;
        }
        else
        {
            leaderboardGameMode = LeaderboardGameMode.Story;
        }
        string leaderboardName = LeaderboardUtilities.GetLeaderboardName(leaderboardGameMode, leaderboardIndex, playerCount);
        string playerName = PlayerAccount.GetPlayerNameWithPrefix();

        yield return GetLeaderInfoAsync(leaderboardName, playerName).AsIEnumerator();
    }


    public IEnumerator SendScoreCoroutine(LeaderboardEntry entry)
    {
        // do nothing if the score is negative
        if (entry.score < 0)
        {
            Debug.LogWarning("The score is < 0, this is not a valid score");
            yield break;
        }

        // packed score
        double packedScore = LeaderboardUtilities.GetPackedScore(entry.leaderboardGameMode, entry.score, entry.difficulty, entry.levelReached);
        string leaderboardName = LeaderboardUtilities.GetLeaderboardName(entry.leaderboardGameMode, entry.leaderboardIndex, entry.playersCount);

        if (string.IsNullOrEmpty(leaderboardName))
        {
            Debug.LogWarning("The Leaderboard Name is not valid");
            yield break;
        }
        if (string.IsNullOrEmpty(entry.playerName))
        {
            Debug.LogWarning("The Player Name is not valid");
            yield break;
        }

        // check if we have already sent that score, we need to check if we get a leader
        yield return GetLeaderInfoAsync(leaderboardName, entry.playerName).AsIEnumerator();
        // An equal or higher stored score wins, so resending the same packed score posts nothing.
        // With no stored leader, the score goes on to be posted.
        if (currentLeader != null)
        {
            // check score, don't update if the old score is better
            if (currentLeader.Score >= packedScore)
            {
                yield break;
            }
        }
        else
        {
            Debug.Log("No leader found");
        }

        // send the value to the leaderboard
        yield return SendScoreToLeaderboardAsync(leaderboardName, entry.playerName, packedScore).AsIEnumerator();
    }




    public IEnumerator GetPlayerLeaderboardPageCoroutine(LeaderboardPage page, string playerName)
    {
        string leaderboardName = LeaderboardUtilities.GetLeaderboardName(page.leaderboardGameMode, page.leaderboardIndex, page.playersCount);
        if (string.IsNullOrEmpty(leaderboardName))
        {
            Debug.LogWarning("The leaderboard Name is not valid");
            yield break;
        }

        // get player position
        yield return GetLeaderInfoAsync(leaderboardName, playerName).AsIEnumerator();
        // A missing leader leaves position 0 and thus page 0. Otherwise the page is the position
        // divided by pageSize, rounded down: position 23 with pageSize 10 gives page 2.
        long currentPosition = 0;
        if (currentLeader != null)
        {
            currentPosition = currentLeader.Position;
        }

        // set page index
        playerPageIndex = (int)Math.Floor(currentPosition / (double)page.pageSize);

        // get page
        yield return GetLeaderboardPageAsync(leaderboardName, page.pageSize, playerPageIndex, page.leaderboardGameMode).AsIEnumerator();
        if (leaderboardPageEntries.Count == 0)
        {
            Debug.Log("No Leaderboard page found");
        }
    }


    /// <summary>
    /// Fetches page.pageIndex directly, with no leader lookup.
    /// </summary>
    public IEnumerator GetLeaderboardPageCoroutine(LeaderboardPage page)
    {
        string leaderboardName = LeaderboardUtilities.GetLeaderboardName(page.leaderboardGameMode, page.leaderboardIndex, page.playersCount);
        if (string.IsNullOrEmpty(leaderboardName))
        {
            Debug.LogWarning("The leaderboard Name is not valid");
            yield break;
        }

        // get page
        yield return GetLeaderboardPageAsync(leaderboardName, page.pageSize, page.pageIndex, page.leaderboardGameMode).AsIEnumerator();
        if (leaderboardPageEntries.Count == 0)
        {
            Debug.Log("No Leaderboard page found");
        }
    }



    /// <summary>
    /// Exceptions from the update are logged and swallowed, so the returned task completes normally
    /// whether or not the update succeeded.
    /// </summary>
    public async Task SendScoreToLeaderboardAsync(string leaderBoardName, string player, double packedScore)
    {
        LeaderUpdate liu = leaderboardApi.MakeLeaderUpdate(leaderBoardName, player, packedScore);
        try
        {
            await leaderboardApi.UpdateLeaderInfoAsync(leaderBoardName, player, liu);
        }
        catch (Exception exception)
        {
            Debug.Log(exception.Message);
        }
    }

    public async Task GetLeaderInfoAsync(string leaderBoardName, string player)
    {
        // Cleared first, so a failed lookup leaves null rather than the previous player's leader.
        currentLeader = null;

        try
        {
            Leader leader = await leaderboardApi.GetLeaderInfoAsync(leaderBoardName, player);
            currentLeader = leader;
        }
        catch (Exception exception)
        {
            Debug.Log(exception.Message);
        }

        if (OnGetLeader != null)
        {
            OnGetLeader(currentLeader);
        }
    }

    public async Task GetLeaderboardPageAsync(string leaderBoardName, int pageSize, int pageIndex, LeaderboardGameMode leaderboardGameMode)
    {
        // Cleared before the request, so a failure or an empty result leaves an empty list, which
        // the page coroutines then log.
        leaderboardPageEntries.Clear();
        LeadersRange leadersRange = null;
        try
        {
            leadersRange = await leaderboardApi.GetLeadersListAsync(leaderBoardName, pageSize, pageIndex);
        }
        catch (Exception exception)
        {
            Debug.Log(exception.Message);
        }

        if (leadersRange != null && leadersRange.Leaders != null)
        {
            for (int i = 0; i < leadersRange.Leaders.Count; i++)
            {
                // Each leader is converted using the game mode passed in by the caller.
                leaderboardPageEntries.Add(LeaderboardUtilities.ConvertLeaderToLeaderboardPageEntry(leadersRange.Leaders[i], leaderboardGameMode));
            }
        }
    }
}
