// Stand-in for Steamworks.NET's SteamManager (global namespace), the MonoBehaviour that signs in
// to Steam in Awake (SteamAPI.Init) and pumps SteamAPI.RunCallbacks in Update.
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    protected static SteamManager s_instance;
    protected bool m_bInitialized = false;

    /// <summary>True once a SteamManager's Awake has signed in; false when Steam is not running (STEAM_ID=0).</summary>
    public static bool Initialized
    {
        get { return s_instance != null && s_instance.m_bInitialized; }
    }

    protected virtual void Awake()
    {
        if (s_instance != null)
        {
            Destroy(gameObject);
            return;
        }
        s_instance = this;
        DontDestroyOnLoad(transform.root.gameObject);

        m_bInitialized = SteamAPI.Init();
        if (!m_bInitialized)
        {
            Debug.LogError("[Steamworks.NET] SteamAPI_Init() failed. Steam is not running.");
        }
    }

    protected virtual void OnEnable()
    {
        if (s_instance == null)
        {
            s_instance = this;
        }
    }

    protected virtual void OnDestroy()
    {
        if (s_instance != this)
        {
            return;
        }
        s_instance = null;
        if (m_bInitialized)
        {
            m_bInitialized = false;
            SteamAPI.Shutdown();
        }
    }

    protected virtual void Update()
    {
        if (m_bInitialized)
        {
            SteamAPI.RunCallbacks();
        }
    }
}
