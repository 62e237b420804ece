/*
 * Inspector-driven leaderboard test: ticking one of the bool fields starts its request on the next
 * Update, which clears the flag so the request runs once. It can send one entry or every entry in
 * turn, fetch a page of scores, look up a player, or send a batch of random scores. OnGetLeader
 * events are logged while the component is enabled, and batched sends are chained so that each
 * waits for the previous one to finish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ankama.Leaderboard.Model;
using Ankama.Leaderboard;


public class TestLeaderboard2 : MonoBehaviour
{
    public LeaderboardManager                   leaderboardManager          = null;

    public float                                randomScoreMin;
    public float                                randomScoreMax;
    public bool                                 sendRandomScores            = false;
    public int                                  randomScoresCount;
    public int                                  randomScoresPlayersCount;
    public int                                  randomScoresLeaderboardIndex= 0;
    public LeaderboardGameMode                  randomScoresGameMode        = LeaderboardGameMode.Infinite;

    [Space]
    public LeaderboardEntry[]                   leaderboardEntries          = null;
    public bool                                 sendScore                   = false;
    /// <summary>
    /// A negative testEntry sends every entry in leaderboardEntries in order; otherwise it must be
    /// a valid index into that array.
    /// </summary>
    public int                                  testEntry                   = 0;

    [Space]
    public string                               leaderboardName             = null;
    public int                                  pageSize                    = 0;
    public int                                  pageIndex                   = 0;
    public LeaderboardGameMode                  leaderboardGameMode         = LeaderboardGameMode.Infinite;
    public bool                                 getScores                   = false;
    public string                               playerName                  = null;
    public bool                                 getPlayer                   = false;

    private void OnEnable()
    {
        LeaderboardManager.OnGetLeader += OnGetLeader;
    }

    private void OnDisable()
    {
        LeaderboardManager.OnGetLeader -= OnGetLeader;
    }

    private void Update()
    {
        if (sendScore)
        {
            // Clearing the flag before starting means one tick gives one request, not one per
            // frame.
            sendScore = false;

            if (testEntry < 0)
                StartCoroutine(SendMultipleScoresCoroutine(leaderboardEntries));
            else
                StartCoroutine(leaderboardManager.SendScoreCoroutine(leaderboardEntries[testEntry]));
        }

        if (getScores)
        {
            getScores = false;

            // The async call is wrapped with AsIEnumerator so it can run as a coroutine; the
            // returned page is not read here.
            StartCoroutine(leaderboardManager.GetLeaderboardPageAsync(leaderboardName, pageSize, pageIndex, leaderboardGameMode).AsIEnumerator());
        }

        if (getPlayer)
        {
            getPlayer = false;

            StartCoroutine(leaderboardManager.GetLeaderInfoAsync(leaderboardName, playerName).AsIEnumerator());
        }

        if (sendRandomScores)
        {
            sendRandomScores = false;

            StartCoroutine(SendRandomScoresCoroutine(randomScoresCount, randomScoresLeaderboardIndex, randomScoresPlayersCount, randomScoresGameMode));
        }
    }

    private void OnGetLeader(Leader leader)
    {
        if (leader != null)
            Debug.Log(leader.Uid + " " + leader.Score);
        else
            Debug.Log("Leader is null");
    }

    private IEnumerator SendMultipleScoresCoroutine(LeaderboardEntry[] entries)
    {
        for (int i = 0; i < entries.Length; i++)
        {
            // Yielding on the nested coroutine makes each send finish before the next one begins.
            yield return StartCoroutine(leaderboardManager.SendScoreCoroutine(entries[i]));
        }
    }

    private IEnumerator SendRandomScoresCoroutine(int count, int leaderboardIndex, int playersCount, LeaderboardGameMode leaderboardGameMode)
    {
        for (int i = 0; i < count; i++)
        {
            LeaderboardEntry entry = new LeaderboardEntry();
            // The float range is truncated to a long, so 123.9 becomes 123, and those same digits
            // become the player name.
            entry.score = (long)Random.Range(randomScoreMin, randomScoreMax);
            entry.playerName = entry.score.ToString();

            entry.leaderboardIndex = leaderboardIndex;
            entry.leaderboardGameMode = leaderboardGameMode;
            entry.playersCount = playersCount;

            // Story entries have no level (-1) and a random difficulty. The int overload of
            // Random.Range excludes 5, so values run from 0 to 4.
            if(leaderboardGameMode == LeaderboardGameMode.Story)
            {
                entry.levelReached = -1;
                entry.difficulty = (Difficulty)Random.Range(0, 5);
            }
            else
            {
                // Infinite entries get a level from 0 to 99 and always use BlackHole difficulty.
                entry.levelReached = Random.Range(0, 100);
                entry.difficulty = Difficulty.BlackHole;
            }


            yield return StartCoroutine(leaderboardManager.SendScoreCoroutine(entry));
        }
    }    
}
