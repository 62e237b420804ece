/// <summary>
/// One stored run result: score, kills, deaths, player count, and difficulty or loop count.
/// </summary>
[System.Serializable]
public class ScoreData
{
    public long score;
    public int kills;
    public int deaths;

    /// <summary>
    /// Story runs store the difficulty here, infinite runs the level reached.
    /// </summary>
    public int difficultyOrLoopCount;
    public int playersCount;

    public ScoreData(long Score, int Kills, int Deaths, int DifficultyOrLoopCount, int PlayersCount)
    {
        this.score = Score;
        this.kills = Kills;
        this.deaths = Deaths;
        this.difficultyOrLoopCount = DifficultyOrLoopCount;
        this.playersCount = PlayersCount;
    }
}
