/*
 * Sends per-level and total play times to leaderboards when the game quits, then quits by itself.
 * Awake registers the singleton and, when enabled, hooks Application.wantsToQuit. The first quit
 * request is refused and starts a coroutine that posts each positive 1P and 2P level time, then
 * the total, one after another through LeaderboardManager. When the posts are done the coroutine
 * sets the finished flag and calls Application.Quit again, and the hook now lets the quit through.
 * The coroutine handle and the flag stop repeated quit requests from starting a second send.
 */
using System;
using System.Collections;
using UnityEngine;

public class BigBrother : MonoBehaviour
{
    [SerializeField]
    private bool enableBigBrother;

    /// <summary>
    /// Set true only at the very end of the send coroutine; until then every quit request through
    /// WantsToQuit is refused.
    /// </summary>
    private bool bigBrotherAsFinishedSendingDatas;
    /// <summary>
    /// Assigned once the send starts and never cleared, so no second send can start, even while the
    /// first is still running.
    /// </summary>
    private Coroutine sendDatasCoroutine;

    public static BigBrother instance;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;

            bigBrotherAsFinishedSendingDatas = false;

            // While subscribed, a quit is refused and starts the send, which quits once complete.
            if (enableBigBrother == true)
            {
                Application.wantsToQuit += WantsToQuit;
            }
        }
    }

    private void OnDestroy()
    {
        if (enableBigBrother == true)
        {
            Application.wantsToQuit -= WantsToQuit;
        }
    }

    /// <summary>
    /// The flag is read before SendDatasAndQuit runs. The first call therefore returns false, which
    /// cancels the quit, and starts the send. The call caused by the coroutine's own
    /// Application.Quit returns true, and its SendDatasAndQuit does nothing because the flag is
    /// already set.
    /// </summary>
    private bool WantsToQuit()
    {
        bool finished = bigBrotherAsFinishedSendingDatas;
        SendDatasAndQuit(StatsManager.instance.savedStats.levelsPlayTime1P, StatsManager.instance.savedStats.levelsPlayTime2P, StatsManager.instance.savedStats.totalTime);
        return finished;
    }

    /// <summary>
    /// Does nothing when disabled, so no quit comes from here in that case either.
    /// </summary>
    public void SendDatasAndQuit(double[] levelsPlayTime1P, double[] levelsPlayTime2P, double totalTime)
    {
        if (enableBigBrother == false)
        {
            return;
        }

        if (bigBrotherAsFinishedSendingDatas == false && sendDatasCoroutine == null)
        {
            sendDatasCoroutine = StartCoroutine(SendDatasAndQuitCoroutine(levelsPlayTime1P, levelsPlayTime2P, totalTime));
        }
    }

    // string constant for the name of the leaderboards we will send the data
    string[] playTime1P = new string[] { "1PLevel00Time", "1PLevel01Time", "1PLevel02Time", "1PLevel03Time", "1PLevel04Time", "1PLevel05Time", "1PLevel06Time" };
    string[] playTime2P = new string[] { "2PLevel00Time", "2PLevel01Time", "2PLevel02Time", "2PLevel03Time", "2PLevel04Time", "2PLevel05Time", "2PLevel06Time" };
    string totalPlayTime = "TotalPlayTime";


    private IEnumerator SendDatasAndQuitCoroutine(double[] levelsPlayTime1P, double[] levelsPlayTime2P, double totalTime)
    {
        string playerID = PlayerAccount.GetPlayerNameWithPrefix();
        if (string.IsNullOrEmpty(playerID))
        {
            Debug.LogWarning("The Player Name is not valid");
        }
        else
        {
            // 1 P Play Time per level
            for (int i = 0; i < levelsPlayTime1P.Length; i++)
            {
                // Zero and negative times are skipped; index i of the time array is posted under
                // the i-th name in playTime1P.
                if (levelsPlayTime1P[i] > 0)
                {
                    // send the value to the leaderboard
                    yield return StartCoroutine(SendValueCoroutine(playTime1P[i], playerID, Math.Round(levelsPlayTime1P[i])));
                }
            }

            // 2 P Play Time per level
            for (int i = 0; i < levelsPlayTime2P.Length; i++)
            {
                if (levelsPlayTime2P[i] > 0)
                {
                    // send the value to the leaderboard
                    yield return StartCoroutine(SendValueCoroutine(playTime2P[i], playerID, Math.Round(levelsPlayTime2P[i])));
                }
            }

            // Total Play Time
            yield return StartCoroutine(SendValueCoroutine(totalPlayTime, playerID, Math.Round(totalTime)));
        }

        // quit game
        bigBrotherAsFinishedSendingDatas = true;
        // Reached even without a valid player ID, and send errors are caught and logged inside
        // SendScoreToLeaderboardAsync, so the game still quits here. The flag set just above lets
        // WantsToQuit accept this second quit.
        Application.Quit();
    }

    /// <summary>
    /// Prefixes the name with LeaderboardUtilities.testString and posts the raw value directly.
    /// SendScoreCoroutine, by contrast, packs the score and compares it with the stored entry
    /// first.
    /// </summary>
    private IEnumerator SendValueCoroutine(string leaderboardName, string playerID, double value)
    {
        if (string.IsNullOrEmpty(leaderboardName))
        {
            Debug.LogWarning("The leaderboard Name is not valid");
            yield break;
        }

        // send the value to the leaderboard
        yield return LeaderboardManager.instance.SendScoreToLeaderboardAsync(LeaderboardUtilities.testString + leaderboardName, playerID, value).AsIEnumerator();    
    }

    

}
