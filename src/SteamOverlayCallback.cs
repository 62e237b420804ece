/*
 * Relays Steam overlay open and close notifications to the static OnOverlay event as a bool. The
 * callback is registered in OnEnable only when Steam is initialized, and it is held in a field.
 */
using UnityEngine;
using Steamworks;

public class SteamOverlayCallback : MonoBehaviour
{
    protected Callback<GameOverlayActivated_t> overlayCallback;

    public delegate void OverlayEvent(bool isActive);
    public static event OverlayEvent OnOverlay;

    void OnEnable()
    {
        if (!SteamManager.Initialized) { return; }
        overlayCallback = Callback<GameOverlayActivated_t>.Create(OverlayCallback);
    }

    void OverlayCallback(GameOverlayActivated_t callback)
    {
        if (OnOverlay != null)
        {
            // Steam marks the overlay as open with any nonzero value.
            if (callback.m_bActive != 0)
            {
                OnOverlay(true);
            }
            else
            {
                OnOverlay(false);
            }
        }
    }
}
