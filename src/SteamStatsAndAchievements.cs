using Steamworks;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Singleton that loads Steam stats and achievements once per enable and pushes local changes back
/// to Steam from Update.
/// </summary>
internal class SteamStatsAndAchievements : MonoBehaviour
{
    Dictionary<SteamAchievement.AchievementsNames, SteamAchievement> achievementsDictionnary;
    public static SteamStatsAndAchievements instance;

    private CGameID m_GameID;
    private bool m_requestedStats = false;
    private bool m_statsValid = false;
    private bool m_storeStats = false;
    private bool m_ready = false;

    protected Callback<UserStatsReceived_t> m_UserStatsReceived;
    protected Callback<UserStatsStored_t> m_UserStatsStored;
    protected Callback<UserAchievementStored_t> m_UserAchievementStored;


    void Awake()
    {
        // Only the first instance builds the achievement table; a later duplicate keeps a null
        // dictionary and must not be used.
        if (instance == null)
        {
            instance = this;
            achievementsDictionnary = new Dictionary<SteamAchievement.AchievementsNames, SteamAchievement>();
            // One SteamAchievement per enum value, so every name passed to UnlockAchievement has
            // an entry and the indexer cannot throw.
            SteamAchievement.AchievementsNames[] achievementNames = System.Enum.GetValues(typeof(SteamAchievement.AchievementsNames)) as SteamAchievement.AchievementsNames[];
            for(int i = 0; i < achievementNames.Length; ++i)
            {
                SteamAchievement.AchievementsNames name = achievementNames[i];
                achievementsDictionnary.Add(name, new SteamAchievement(name));
            }
        }
    }

    void OnEnable()
    {
        if (!SteamManager.Initialized)
        {
            return;
        }
            

        // Cache the GameID for use in the Callbacks
        m_GameID = new CGameID(SteamUtils.GetAppID());
        Debug.Log("GAMEID = " + m_GameID.ToString());

        // Callback objects must stay referenced in fields, or Steamworks.NET stops delivering them
        // once they are collected.
        m_UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
        m_UserStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
        m_UserAchievementStored = Callback<UserAchievementStored_t>.Create(OnAchievementStored);

        //when returning from game we need to request stats again since they get wiped on game quit
        // Request user's stats.
        m_requestedStats = false;
        m_statsValid = false;
        m_ready = false;
        m_storeStats = false;
    }

    public void UnlockAchievement(SteamAchievement.AchievementsNames name)
    {
        // Unlocks before Steam has answered are dropped, not queued, because the achievement data
        // is not loaded yet.
        if (!m_ready)
        {
            return;
        }

        achievementsDictionnary[name].Unlock();
        m_storeStats = true;
    }

    void Update()
    {
        // m_ready is true only during frames where stats are valid, so UnlockAchievement called
        // before this object's Update in a frame sees the previous frame's state.
        m_ready = false;
        if (!SteamManager.Initialized)
        {
            return;
        }

        if (!m_requestedStats)
        {
            // Is Steam loaded? If not, we can't get stats.
            if (!SteamManager.Initialized)
            {
                m_requestedStats = true;
                return; //Something went wrong, just return and hope it doesn't happen in the future... Or don't use Achievement or/and Stats
            }

            // If yes, request our Stats
            bool bSuccess = SteamUserStats.RequestCurrentStats();
            // A failed request leaves the flag false, so the request is retried on the next frame.
            m_requestedStats = bSuccess;
        }

        // Nothing is stored until OnUserStatsReceived has accepted a successful reply for this
        // game.
        if (!m_statsValid)
            return;

        m_ready = true;
        // Get info from sources
        if(SteamStats.isDirty)
        {
            // Clear the dirty flag before storing so that changes made later produce another
            // store.
            SteamStats.isDirty = false;
            m_storeStats = true;
        }

        if (m_storeStats)
        {
            m_storeStats = false;
            // At most one StoreStats call per frame, however many unlocks or stat changes
            // happened.
            SteamUserStats.StoreStats();       // Store stats in the Steam database
        }
    }

    //-----------------------------------------------------------------------------
    // Purpose: We have stats data from Steam. It is authoritative, so update
    //			our data with those results now.
    //-----------------------------------------------------------------------------
    private void OnUserStatsReceived(UserStatsReceived_t pCallback)
    {
        if (!SteamManager.Initialized) return;

        // we may get callbacks for other games' stats arriving, ignore them
        if ((ulong)m_GameID == pCallback.m_nGameID)
        {
            if (EResult.k_EResultOK == pCallback.m_eResult)
            {
                Debug.Log("Received stats and achievements from Steam\n");

                // Set before the achievements initialize, so a store can start on the next Update.
                m_statsValid = true;

                // load achievements
                foreach (SteamAchievement achievement in achievementsDictionnary.Values)
                {
                    achievement.Initialize();
                }
                SteamStats.Initialize();
            }
            else
            {
                Debug.Log("RequestStats - failed, " + pCallback.m_eResult.ToString());
            }
        }
    }

    //-----------------------------------------------------------------------------
    // Purpose: Our stats data was stored!
    //-----------------------------------------------------------------------------
    private void OnUserStatsStored(UserStatsStored_t pCallback)
    {
        // we may get callbacks for other games' stats arriving, ignore them
        if ((ulong)m_GameID == pCallback.m_nGameID)
        {
            if (EResult.k_EResultOK == pCallback.m_eResult)
            {
            }
            else if (EResult.k_EResultInvalidParam == pCallback.m_eResult)
            {
                // One or more stats we set broke a constraint. They've been reverted,
                // and we should re-iterate the values now to keep in sync.
                Debug.Log("StoreStats - some failed to validate");
                // Fake up a callback here so that we re-load the values.
                UserStatsReceived_t callback = new UserStatsReceived_t();
                // Reuses the received-stats path with a success result, so the reverted values are
                // read again from Steam.
                callback.m_eResult = EResult.k_EResultOK;
                callback.m_nGameID = (ulong)m_GameID;
                OnUserStatsReceived(callback);
            }
            else
            {
                Debug.Log("StoreStats - failed, " + pCallback.m_eResult.ToString());
            }
        }
    }

    //-----------------------------------------------------------------------------
    // Purpose: An achievement was stored
    //-----------------------------------------------------------------------------
    private void OnAchievementStored(UserAchievementStored_t pCallback)
    {
        // we may get callbacks for other games' stats arriving, ignore them
        if ((ulong)m_GameID == pCallback.m_nGameID)
        {
            // A max progress of zero means the callback reports a full unlock, not progress.
            if (0 == pCallback.m_nMaxProgress)
            {
                Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' unlocked!");
            }
            else
            {
                Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' progress callback, (" + pCallback.m_nCurProgress + "," + pCallback.m_nMaxProgress + ")");
            }
        }
    }
}
