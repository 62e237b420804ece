/*
 * Configures a switch that moves between two local positions, with animation timing, colors, a
 * move sound and effect pools. Setup fetches the on and off effect pools only for the effects that
 * are assigned. It then computes activationDamages from the base value, optionally raised by the
 * difficulty level.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CommutatorData", menuName = "ScriptableObjects/Level/Commutator", order = 1)]
public class CommutatorData : ScriptableObject
{
    public Vector3 offPosition = new Vector3(0, 0.25f, 0);
    public Vector3 onPosition = new Vector3(0, -0.5f, 0);

    public float deactivationSpeed;
    public float waitAfterAnimation;

    [SerializeField]
    private int activationDamagesBase;
    [SerializeField]
    private bool changeDamagesWithDifficulty;

    public ActivationType activationType;
    public bool startActivated;

    public Color onColor;
    public Color offColor;
    public float glowColorMultiplier;

    [SerializeField]
    private PooledObjectData FXOn;
    [SerializeField]
    private PooledObjectData FXOff;
    [HideInInspector]
    public ObjectPool FXPoolOn;
    [HideInInspector]
    public ObjectPool FXPoolOff;

    public SoundData moveSound;

    [Space(20), Header("Actual Values Modified by difficulty ")]
    public int activationDamages;

    public void Setup()
    {
        if(FXOn != null)
            FXPoolOn = GameManager.instance.poolManager.GetPool(FXOn, Owner.none);

        if (FXOff != null)
            FXPoolOff = GameManager.instance.poolManager.GetPool(FXOff, Owner.none);

        // When scaling is on, the difficulty's integer value is added to the base, e.g. base 2 at
        // difficulty 3 gives 5. Otherwise the base is copied unchanged.
        if (changeDamagesWithDifficulty)
        {
            activationDamages = activationDamagesBase + (int)MainManager.instance.difficulty;
        }
        else
        {
            activationDamages = activationDamagesBase;
        }
        
    }


}
