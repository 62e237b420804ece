/*
 * Opens the Steam store overlay on request, mutes the main volume while any Steam overlay is
 * shown, and restores the saved volume when the overlay closes.
 */
using UnityEngine;

public class OpenSteamStorePage : MonoBehaviour
{
    public void OpenPage()
    {
        if (!SteamManager.Initialized) { return; }
        Steamworks.SteamFriends.ActivateGameOverlayToStore(new Steamworks.AppId_t(0), Steamworks.EOverlayToStoreFlag.k_EOverlayToStoreFlag_None);
    }

    private void OnEnable()
    {
        // Subscribing only while enabled keeps a disabled or destroyed instance off the static
        // event.
        SteamOverlayCallback.OnOverlay += OnOverlay;
    }

    private void OnDisable()
    {
        SteamOverlayCallback.OnOverlay -= OnOverlay;
    }

    void OnOverlay(bool isActive)
    {
        if (isActive)
        {
            MainManager.instance.soundManager.SetMainVolume(0f, .5f);
        }
        else
        {
            MainManager.instance.soundManager.SetMainVolume(SaveManager.instance.preferences.mainVolume, .5f);
        }
    }
}
