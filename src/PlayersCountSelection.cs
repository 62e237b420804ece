/*
 * Player-count menu: SetPlayersCount stores the chosen count on MainManager and moves to the
 * difficulty menu. While the menu is open it listens for a cheat code, which raises
 * maxPlayersCount to 4, plays an unlock sound, refreshes the buttons and unlocks an achievement.
 */
using UnityEngine;

public class PlayersCountSelection : MultiplayersMenu
{
    #region Variables

    [SerializeField]
    private int difficultySelectionMenuIndex;

    [SerializeField]
    private MainMenuManager mainMenuManager;

    [SerializeField]
    private UICheatCode uiCheatCode;

    [SerializeField]
    private SoundData experimentalModeUnlockSound;

    #endregion

    #region Public Methods

    public void SetPlayersCount(int count)
    {
        MainManager.instance.playersCount = count;

        mainMenuManager.GoToMenuWithAnimation(difficultySelectionMenuIndex);
    }

    #endregion

    #region Initialization Methods

    public override void Initialize()
    {
        base.Initialize();

        uiCheatCode.Initialize();
    }

    protected override void OnOpen()
    {
        base.OnOpen();

        uiCheatCode.Enable();
    }

    public override void Close(bool animate)
    {
        base.Close(animate);

        uiCheatCode.Disable();
    }

    public void OnCheatCodeUsed()
    {
        MainManager.instance.maxPlayersCount = 4;

        SoundPlayer.instance.PlaySound(experimentalModeUnlockSound);
        SetButtonsActive();
        OnChangeController();

        SteamStatsAndAchievements.instance.UnlockAchievement(SteamAchievement.AchievementsNames.Secret2);
    }

    public override void EnableSelectables(bool interactable)
    {
        base.EnableSelectables(interactable);

        // Button i stands for player slot i. Hidden buttons stay non-interactable, and slots
        // without a controller are locked and dimmed to half alpha; the rest follow the requested
        // state. buttons and canvasGroups must line up with the controller slots.
        for (int i = 0; i < buttons.Length; i++)
        {
            if (!buttons[i].gameObject.activeInHierarchy)
            {
                buttons[i].interactable = false;
                continue;
            }

            if (RewiredManager.instance.controllers[i] == null)
            {
                buttons[i].interactable = false;

                canvasGroups[i].alpha = 0.5f;
            }
            else
            {
                buttons[i].interactable = interactable;

                canvasGroups[i].alpha = 1f;
            }
        }
    }

    #endregion
}
