using UnityEngine;

public class PlayersSwitchManager : MonoBehaviour
{
    private PlayerManager[] players;
    private int playersCount;

    public void Initialize()
    {
        players = GameManager.instance.playersManager.players;
        playersCount = players.Length;
    }

    public bool GetSwitchStat()
    {
        // Ready players vote: +1 switched, −1 not; unready players are ignored.
        int switchStatCount = 0;

        for (int i = 0; i < playersCount; i++)
        {
            if (players[i].isReady)
            {
                if (players[i].switchStat)
                {
                    switchStatCount++;
                }
                else
                {
                    switchStatCount--;
                }
            }
        }
        
        if (switchStatCount > 0)
        {
            return true;
        }
        if (switchStatCount < 0)
        {
            return false;
        }

        //if equals, return a random output
        return Random.value > 0.5f;
    }

    public bool CheckIfAnyPlayerInSwitchStat(bool switchStat)
    {
        for (int i = 0; i < playersCount; i++)
        {
            if (players[i].isReady)
            {
                if (players[i].switchStat == switchStat)
                {
                    return true;
                }
            }
        }
        
        return false;
    }

    /// <summary>
    /// A position below half the layer distance counts as switched; with a layer distance of 20
    /// the line is at x = 10. Valid as soon as LevelManager.Initialize has set the layers, before
    /// the first blocks are enabled.
    /// </summary>
    public static bool GetSwitchStatFromPosition(float xposition)
    {
        return (xposition < LevelManager.layersDistance.x / 2);
    }
}
