/*
 * Button handlers that jump straight into a game state: GoToEndLevel starts level 0 at checkpoint
 * 15 for the given number of players, with a zero per player, and GoToCredits sets up a single
 * player and loads the credits scene.
 */
using UnityEngine.UI;
using UnityEngine;

public class TradButtons : MonoBehaviour {

    public void GoToEndLevel(int playersCount)
    {
        MainManager.instance.SetLevelToLoad(0);
        MainManager.instance.playersCount = playersCount;
        MainManager.instance.startingCheckPoint = 15;

        int[] count = new int[playersCount];

        for (int i = 0; i < count.Length; i++)
        {
            count[i] = 0;
        }

        MainManager.instance.StartGame(count);     
    }

    public void GoToCredits()
    {
        PlayersDatas.CreatePlayersDatas(new int[1]);
        MainManager.instance.playersCount = 1;
        MainManager.instance.LoadCreditsScene();
    }
}
