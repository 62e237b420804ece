/*
 * Wraps one StackableShakeParam in an asset so shake settings can be shared.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "StackableShakeData", menuName = "ScriptableObjects/StackableShake", order = 0)]
public class StackableShakeData : ScriptableObject
{
    public StackableShakeParam stackableShakeParam;
}
