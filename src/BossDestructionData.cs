/*
 * Holds tuning for a destruction sequence: the explosion effect, its timing, color animation,
 * slowdown and score, plus a difficulty-scaled count. Call Setup before reading the hidden fields.
 * It fetches the effect pool from the game's pool manager, builds reusable WaitForSeconds objects
 * from the serialized durations, and picks the count from the current difficulty.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "BossDestructionData", menuName = "ScriptableObjects/Boss/BossDestruction", order = 0)]
public class BossDestructionData : ScriptableObject
{
    public PooledObjectData explosionFX;

    public float duration;

    public int explosionsCount = 1;
    public bool parentExplosionFX;
    public float explosionRandomRange;

    public bool animateColor;
    public Color StartColor = new Color(0, 0, 0, 1);
    public Color EndColor = new Color(1, 0, 0, 0);

    public bool slowDown;

    public bool addToChainMultiplier;
    public int score;
    public float scoreWaitDuration;

    [SerializeField]
    private int suicideBoulettesCountBase;

    [HideInInspector]
    public ObjectPool explosionFXPool;
    [HideInInspector]
    public WaitForSeconds waitExplosion;
    [HideInInspector]
    public WaitForSeconds waitDuration;
    [HideInInspector]
    public WaitForSeconds waitScore;

    [HideInInspector]
    public int suicideBoulettesCount;

    public void Setup()
    {
        explosionFXPool = GameManager.instance.poolManager.GetPool(explosionFX, Owner.none);

        waitDuration = new WaitForSeconds(duration);

        if (explosionsCount > 1)
        {
            // Splits the total duration evenly across the explosions, e.g. duration 2 with 4
            // explosions gives a 0.5 s wait. With a single explosion this wait is left unset.
            waitExplosion = new WaitForSeconds(duration / explosionsCount);
        }

        if(scoreWaitDuration > 0)
        {
            waitScore = new WaitForSeconds(scoreWaitDuration);
        }

        // Difficulty values below 3 give none, 3 gives the base count, and 4 or higher doubles it,
        // e.g. base 5 at difficulty 4 gives 10. A base of zero or less always gives none.
        if(suicideBoulettesCountBase > 0)
        {
            if((int)MainManager.instance.difficulty < 3)
            {
                suicideBoulettesCount = 0;
            }
            else if ((int)MainManager.instance.difficulty < 4)
            {
                suicideBoulettesCount = suicideBoulettesCountBase;
            }
            else
            {
                suicideBoulettesCount = suicideBoulettesCountBase * 2;
            }
        }
        else
        {
            suicideBoulettesCount = 0;
        }
    }
}
