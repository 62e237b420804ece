/*
 * Listens for a cheat code while the component is enabled; entering it calls PlayCheeseMusic on
 * the main menu and unlocks an achievement.
 */
using UnityEngine;

public class SecretSong : MonoBehaviour
{
    #region Variables

    [SerializeField]
    private MainMenuManager mainMenuManager;

    [SerializeField]
    private UICheatCode uiCheatCode;

    #endregion

    #region Initialization Methods

    /// <summary>
    /// Initialized once here, while enabling and disabling switch listening on and off.
    /// </summary>
    private void Awake()
    {
        uiCheatCode.Initialize();
    }

    private void OnEnable()
    {
        uiCheatCode.Enable();
    }

    private void OnDisable()
    {
        uiCheatCode.Disable();
    }

    public void OnCheatCodeUsed()
    {
        mainMenuManager.PlayCheeseMusic();

        SteamStatsAndAchievements.instance.UnlockAchievement(SteamAchievement.AchievementsNames.Secret1);
    }

    #endregion
}
