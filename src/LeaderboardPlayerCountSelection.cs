/*
 * Passes the chosen player count to the leaderboard menu, then moves to that menu by its
 * configured index with an animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardPlayerCountSelection : MenuBase
{
    [SerializeField]
    private int leaderboardMenuIndex;

    [SerializeField]
    private LeaderboardMenu LeaderboardMenu;

    [SerializeField]
    private MainMenuManager mainMenuManager;

    public void SetPlayerCount(int count)
    {
        LeaderboardMenu.SetPlayersCount(count);
        mainMenuManager.GoToMenuWithAnimation(leaderboardMenuIndex);
    }
}
