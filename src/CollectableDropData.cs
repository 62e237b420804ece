/*
 * Asset that supplies a randomized factor centered on randomWeaponFactor.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CollectableDropData", menuName = "ScriptableObjects/CollectableDrop", order = 0)]
public class CollectableDropData : ScriptableObject
{
    public float randomWeaponFactor;
    public float randomWeaponFactorVariation;
    
    /// <summary>
    /// Draws a float uniformly within plus or minus the variation, e.g. 0.5 with variation 0.1
    /// gives a value from 0.4 to 0.6.
    /// </summary>
    public float DropRandomWeapon()
    {
        return Random.Range(randomWeaponFactor - randomWeaponFactorVariation, randomWeaponFactor + randomWeaponFactorVariation);
    }
}
