/*
 * Pairs a prefab with a count for use with the object pool manager.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PooledObjectData", menuName = "ScriptableObjects/PooledObject", order = 0)]
public class PooledObjectData : ScriptableObject
{
    public int count;
    public GameObject gameObject;
}
