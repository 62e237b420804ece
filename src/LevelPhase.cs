/// <summary>
/// Ordered group of level blocks; levelPhaseStat is the next block's index.
/// </summary>
public class LevelPhase : UnityEngine.MonoBehaviour
{
    public LevelBlock[] levelBlocks;
    public bool loop;
    public bool randomize;

    [UnityEngine.HideInInspector]
    public int levelPhaseStat;
}
