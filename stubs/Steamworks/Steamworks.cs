// Stand-in for Steamworks.NET (Steamworks namespace), the C# binding of the Steam platform API:
// sign-in from the environment (STEAM_ID, STEAM_NAME; STEAM_ID=0 means Steam is not running),
// stats and achievements kept in memory per user (a session's changes kept by StoreStats), and
// callbacks/call results queued by the calls that cause them and delivered by SteamAPI.RunCallbacks.
// The store page opens the overlay; the host opens or closes it as the user would through
// SteamFriends.HostSetOverlayActive.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Steamworks
{
    /// <summary>
    /// Only two of Steam's result codes are defined in this stub; Steamworks.NET's EResult has many
    /// more.
    /// </summary>
    public enum EResult
    {
        k_EResultOK = 1,
        k_EResultInvalidParam = 8,
    }

    public enum EOverlayToStoreFlag
    {
        k_EOverlayToStoreFlag_None = 0,
    }

    /// <summary>
    /// Steamworks.NET's handle structs also define equality operators and conversions to and from
    /// their value; these stub structs only wrap the value and print it.
    /// </summary>
    [Serializable]
    public struct AppId_t
    {
        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }

        public override string ToString()
        {
            return m_AppId.ToString();
        }
    }

    [Serializable]
    public struct SteamAPICall_t
    {
        public ulong m_SteamAPICall;

        public SteamAPICall_t(ulong value)
        {
            m_SteamAPICall = value;
        }

        public override string ToString()
        {
            return m_SteamAPICall.ToString();
        }
    }

    [Serializable]
    public struct CSteamID
    {
        public ulong m_SteamID;

        public CSteamID(ulong id)
        {
            m_SteamID = id;
        }

        public override string ToString()
        {
            return m_SteamID.ToString();
        }
    }

    [Serializable]
    public struct CGameID
    {
        public ulong m_GameID;

        public CGameID(AppId_t nAppID)
        {
            m_GameID = nAppID.m_AppId;
        }

        public static explicit operator ulong(CGameID that)
        {
            return that.m_GameID;
        }

        public override string ToString()
        {
            return m_GameID.ToString();
        }
    }

    public struct UserStatsReceived_t
    {
        public const int k_iCallback = 1101;
        public ulong m_nGameID;
        public EResult m_eResult;
        public CSteamID m_steamIDUser;
    }

    public struct UserStatsStored_t
    {
        public const int k_iCallback = 1102;
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserAchievementStored_t
    {
        public const int k_iCallback = 1103;
        public ulong m_nGameID;
        public bool m_bGroupAchievement;
        public string m_rgchAchievementName;
        public uint m_nCurProgress;
        public uint m_nMaxProgress;
    }

    public struct GlobalAchievementPercentagesReady_t
    {
        public const int k_iCallback = 1110;
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct GameOverlayActivated_t
    {
        public const int k_iCallback = 331;
        public byte m_bActive;
    }

    /// <summary>
    /// A registered listener for one callback type. Like Steamworks.NET, it stays registered only
    /// while something references it (the registry holds it weakly) or until Unregister.
    /// </summary>
    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        private static readonly List<WeakReference<Callback<T>>> registered = new List<WeakReference<Callback<T>>>();
        private DispatchDelegate func;
        private bool isRegistered;

        static Callback()
        {
            SteamAPI.SessionEnded += registered.Clear;
        }

        public static Callback<T> Create(DispatchDelegate func)
        {
            return new Callback<T>(func);
        }

        public Callback(DispatchDelegate func)
        {
            this.func = func;
            Register(func);
        }

        public void Register(DispatchDelegate func)
        {
            this.func = func;
            if (!isRegistered)
            {
                registered.Add(new WeakReference<Callback<T>>(this));
                isRegistered = true;
            }
        }

        public void Unregister()
        {
            isRegistered = false;
            registered.RemoveAll(w => !w.TryGetTarget(out Callback<T> c) || c == this);
        }

        public void Dispose()
        {
            Unregister();
        }

        internal static void Dispatch(T param)
        {
            List<Callback<T>> live = new List<Callback<T>>();
            registered.RemoveAll(w => !w.TryGetTarget(out Callback<T> _));
            foreach (WeakReference<Callback<T>> w in registered)
            {
                if (w.TryGetTarget(out Callback<T> c))
                {
                    live.Add(c);
                }
            }
            foreach (Callback<T> c in live)
            {
                if (c.isRegistered && c.func != null)
                {
                    c.func(param);
                }
            }
        }
    }

    /// <summary>The answer to one asynchronous call, identified by its SteamAPICall_t handle.</summary>
    public sealed class CallResult<T>
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        private static readonly Dictionary<ulong, WeakReference<CallResult<T>>> waiting = new Dictionary<ulong, WeakReference<CallResult<T>>>();
        private APIDispatchDelegate func;
        private SteamAPICall_t handle;

        static CallResult()
        {
            SteamAPI.SessionEnded += waiting.Clear;
        }

        public static CallResult<T> Create(APIDispatchDelegate func = null)
        {
            return new CallResult<T>(func);
        }

        public CallResult(APIDispatchDelegate func = null)
        {
            this.func = func;
        }

        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
        {
            if (func != null)
            {
                this.func = func;
            }
            Cancel();
            handle = hAPICall;
            if (hAPICall.m_SteamAPICall != 0)
            {
                waiting[hAPICall.m_SteamAPICall] = new WeakReference<CallResult<T>>(this);
            }
        }

        public bool IsActive()
        {
            return handle.m_SteamAPICall != 0;
        }

        public void Cancel()
        {
            if (handle.m_SteamAPICall != 0)
            {
                waiting.Remove(handle.m_SteamAPICall);
                handle = new SteamAPICall_t(0);
            }
        }

        internal static void Dispatch(SteamAPICall_t call, T param, bool ioFailure)
        {
            if (waiting.TryGetValue(call.m_SteamAPICall, out WeakReference<CallResult<T>> w))
            {
                waiting.Remove(call.m_SteamAPICall);
                if (w.TryGetTarget(out CallResult<T> c))
                {
                    c.handle = new SteamAPICall_t(0);
                    if (c.func != null)
                    {
                        c.func(param, ioFailure);
                    }
                }
            }
        }
    }

    public static class SteamAPI
    {
        public const ulong DefaultSteamID = 76561197960265729UL;
        public const string DefaultPersonaName = "Player";
        public const uint DefaultAppID = 480;

        private static readonly Queue<Action> pending = new Queue<Action>();
        private static ulong nextCall = 1;

        // Shutdown ends the session: nothing registered before it is called back any more.
        internal static event Action SessionEnded;
        internal static bool IsInitialized { get; private set; }
        internal static CSteamID User { get; private set; }
        internal static string PersonaName { get; private set; }

        /// <summary>Signs in from STEAM_ID and STEAM_NAME; STEAM_ID=0 (or not a number) fails.</summary>
        public static bool Init()
        {
            string idText = Environment.GetEnvironmentVariable("STEAM_ID");
            ulong id = DefaultSteamID;
            if (!string.IsNullOrEmpty(idText) && !ulong.TryParse(idText.Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out id))
            {
                id = 0;
            }
            SteamUserStats.EndSession();
            SteamFriends.HostStoreRequestCount = 0;
            if (id == 0)
            {
                IsInitialized = false;
                return false;
            }
            string name = Environment.GetEnvironmentVariable("STEAM_NAME");
            User = new CSteamID(id);
            PersonaName = string.IsNullOrEmpty(name) ? DefaultPersonaName : name;
            IsInitialized = true;
            return true;
        }

        public static void Shutdown()
        {
            IsInitialized = false;
            pending.Clear();
            SteamUserStats.EndSession();
            if (SessionEnded != null)
            {
                SessionEnded();
            }
        }

        /// <summary>Delivers the callbacks and call results queued before this call.</summary>
        public static void RunCallbacks()
        {
            int count = pending.Count;
            for (int i = 0; i < count && pending.Count > 0; i++)
            {
                pending.Dequeue()();
            }
        }

        internal static void Post<T>(T param, Action beforeDelivery = null)
        {
            pending.Enqueue(() =>
            {
                if (beforeDelivery != null)
                {
                    beforeDelivery();
                }
                Callback<T>.Dispatch(param);
            });
        }

        internal static SteamAPICall_t PostResult<T>(T param, Action beforeDelivery = null)
        {
            SteamAPICall_t call = new SteamAPICall_t(nextCall++);
            pending.Enqueue(() =>
            {
                if (beforeDelivery != null)
                {
                    beforeDelivery();
                }
                CallResult<T>.Dispatch(call, param, false);
            });
            return call;
        }
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID()
        {
            return SteamAPI.IsInitialized ? SteamAPI.User : new CSteamID(0);
        }
    }

    public static class SteamFriends
    {
        // What this session's ActivateGameOverlayToStore calls asked for, for the host to read.
        public static int HostStoreRequestCount { get; internal set; }
        public static AppId_t HostLastStoreAppId { get; private set; }
        public static EOverlayToStoreFlag HostLastStoreFlag { get; private set; }

        public static string GetPersonaName()
        {
            return SteamAPI.IsInitialized ? SteamAPI.PersonaName : "";
        }

        public static void ActivateGameOverlayToStore(AppId_t nAppID, EOverlayToStoreFlag eFlag)
        {
            HostStoreRequestCount++;
            HostLastStoreAppId = nAppID;
            HostLastStoreFlag = eFlag;
            HostSetOverlayActive(true);
        }

        /// <summary>Host call (the user opens or closes the overlay): GameOverlayActivated_t follows at the next RunCallbacks.</summary>
        public static void HostSetOverlayActive(bool active)
        {
            if (SteamAPI.IsInitialized)
            {
                GameOverlayActivated_t callback = new GameOverlayActivated_t();
                callback.m_bActive = (byte)(active ? 1 : 0);
                SteamAPI.Post(callback);
            }
        }
    }

    public static class SteamApps
    {
        public static string GetCurrentGameLanguage()
        {
            // Steam answers the language the user picked for the game; this stub reads
            // STEAM_LANGUAGE instead and falls back to "english".
            string language = Environment.GetEnvironmentVariable("STEAM_LANGUAGE");
            return string.IsNullOrEmpty(language) ? "english" : language;
        }
    }

    public static class SteamUtils
    {
        public static AppId_t GetAppID()
        {
            // The app id is fixed in this stub; Steam reports the id of the game that is actually
            // running.
            return new AppId_t(SteamAPI.IsInitialized ? SteamAPI.DefaultAppID : 0);
        }
    }

    /// <summary>
    /// Stats and achievements: the servers keep each user's stored set; a session works on its own copy, got by
    /// RequestCurrentStats (once its UserStatsReceived_t is delivered) and sent back by StoreStats.
    /// </summary>
    public static class SteamUserStats
    {
        private class UserStats
        {
            public readonly Dictionary<string, int> ints = new Dictionary<string, int>();
            public readonly Dictionary<string, float> floats = new Dictionary<string, float>();
            public readonly HashSet<string> achieved = new HashSet<string>();

            public UserStats Copy()
            {
                UserStats copy = new UserStats();
                foreach (KeyValuePair<string, int> p in ints)
                {
                    copy.ints[p.Key] = p.Value;
                }
                foreach (KeyValuePair<string, float> p in floats)
                {
                    copy.floats[p.Key] = p.Value;
                }
                copy.achieved.UnionWith(achieved);
                return copy;
            }
        }

        private static readonly Dictionary<ulong, UserStats> stored = new Dictionary<ulong, UserStats>();
        private static readonly List<string> unlockedSinceStore = new List<string>();
        private static UserStats current;
        private static bool percentagesReady;

        private static ulong GameID
        {
            get { return (ulong)new CGameID(SteamUtils.GetAppID()); }
        }

        private static UserStats Stored(ulong user)
        {
            UserStats stats;
            if (!stored.TryGetValue(user, out stats))
            {
                stats = new UserStats();
                stored[user] = stats;
            }
            return stats;
        }

        public static bool RequestCurrentStats()
        {
            if (!SteamAPI.IsInitialized)
            {
                return false;
            }
            UserStatsReceived_t callback = new UserStatsReceived_t();
            callback.m_nGameID = GameID;
            callback.m_eResult = EResult.k_EResultOK;
            callback.m_steamIDUser = SteamUser.GetSteamID();
            SteamAPI.Post(callback, () => current = Stored(callback.m_steamIDUser.m_SteamID).Copy());
            return true;
        }

        public static bool GetStat(string pchName, out int pData)
        {
            pData = 0;
            if (!CanAccess(pchName))
            {
                return false;
            }
            current.ints.TryGetValue(pchName, out pData);
            return true;
        }

        public static bool GetStat(string pchName, out float pData)
        {
            pData = 0;
            if (!CanAccess(pchName))
            {
                return false;
            }
            current.floats.TryGetValue(pchName, out pData);
            return true;
        }

        public static bool SetStat(string pchName, int nData)
        {
            if (!CanAccess(pchName))
            {
                return false;
            }
            current.ints[pchName] = nData;
            return true;
        }

        public static bool SetStat(string pchName, float fData)
        {
            if (!CanAccess(pchName))
            {
                return false;
            }
            current.floats[pchName] = fData;
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = false;
            if (!CanAccess(pchName))
            {
                return false;
            }
            pbAchieved = current.achieved.Contains(pchName);
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            if (!CanAccess(pchName))
            {
                return false;
            }
            if (current.achieved.Add(pchName))
            {
                unlockedSinceStore.Add(pchName);
            }
            return true;
        }

        public static bool ClearAchievement(string pchName)
        {
            if (!CanAccess(pchName))
            {
                return false;
            }
            current.achieved.Remove(pchName);
            unlockedSinceStore.Remove(pchName);
            return true;
        }

        /// <summary>Keeps the session's values on the servers; answers with UserAchievementStored_t for each achievement
        /// unlocked since the last store, then UserStatsStored_t.</summary>
        public static bool StoreStats()
        {
            if (!SteamAPI.IsInitialized || current == null)
            {
                return false;
            }
            stored[SteamAPI.User.m_SteamID] = current.Copy();
            foreach (string name in unlockedSinceStore)
            {
                UserAchievementStored_t achievement = new UserAchievementStored_t();
                achievement.m_nGameID = GameID;
                achievement.m_rgchAchievementName = name;
                SteamAPI.Post(achievement);
            }
            unlockedSinceStore.Clear();
            UserStatsStored_t callback = new UserStatsStored_t();
            callback.m_nGameID = GameID;
            callback.m_eResult = EResult.k_EResultOK;
            SteamAPI.Post(callback);
            return true;
        }

        /// <summary>Clears the user's stats, and the achievements too when asked, on the servers as well.</summary>
        public static bool ResetAllStats(bool bAchievementsToo)
        {
            // No UserStatsStored_t is posted here, whereas Steam's ResetAllStats calls StoreStats
            // itself to keep the reset on the servers.
            if (!SteamAPI.IsInitialized)
            {
                return false;
            }
            foreach (UserStats stats in new[] { current, Stored(SteamAPI.User.m_SteamID) })
            {
                if (stats != null)
                {
                    stats.ints.Clear();
                    stats.floats.Clear();
                    if (bAchievementsToo)
                    {
                        stats.achieved.Clear();
                    }
                }
            }
            if (bAchievementsToo)
            {
                unlockedSinceStore.Clear();
            }
            return true;
        }

        public static SteamAPICall_t RequestGlobalAchievementPercentages()
        {
            if (!SteamAPI.IsInitialized)
            {
                return new SteamAPICall_t(0);
            }
            GlobalAchievementPercentagesReady_t result = new GlobalAchievementPercentagesReady_t();
            result.m_nGameID = GameID;
            result.m_eResult = EResult.k_EResultOK;
            return SteamAPI.PostResult(result, () => percentagesReady = true);
        }

        /// <summary>The share (0-100) of the users known to the servers whose stored achievements hold this one.</summary>
        public static bool GetAchievementAchievedPercent(string pchName, out float pflPercent)
        {
            pflPercent = 0;
            if (!SteamAPI.IsInitialized || !percentagesReady || string.IsNullOrEmpty(pchName))
            {
                return false;
            }
            // Steam reports the share among all of the game's players; here only users this
            // process keeps stats for count, including those who only requested them, so with two
            // users kept and one holding the achievement the result is 100 * 1 / 2 = 50.
            int holders = 0;
            foreach (UserStats stats in stored.Values)
            {
                if (stats.achieved.Contains(pchName))
                {
                    holders++;
                }
            }
            pflPercent = stored.Count == 0 ? 0f : 100f * holders / stored.Count;
            return true;
        }

        /// <summary>No display strings are registered here: "name" answers the API name, "hidden" "0", others "".</summary>
        public static string GetAchievementDisplayAttribute(string pchName, string pchKey)
        {
            if (!SteamAPI.IsInitialized || string.IsNullOrEmpty(pchName))
            {
                return "";
            }
            // Steam returns the localized display name and description set up for the app for
            // "name" and "desc", and "1" for a hidden achievement; this stub knows none of them.
            if (pchKey == "name")
            {
                return pchName;
            }
            return pchKey == "hidden" ? "0" : "";
        }

        // The session ends: what it did not store is lost, and a new sign-in has to request the stats again.
        internal static void EndSession()
        {
            current = null;
            unlockedSinceStore.Clear();
            percentagesReady = false;
        }

        /// <summary>
        /// Any non-empty name is accepted in this stub, and an unknown one reads as 0 or not
        /// achieved; Steam returns false for a stat or achievement not defined for the app, and for
        /// a stat read or written with the wrong type.
        /// </summary>
        private static bool CanAccess(string pchName)
        {
            return SteamAPI.IsInitialized && current != null && !string.IsNullOrEmpty(pchName);
        }
    }
}
