/*
 * Editor-created asset that stores one Boss06Phase2GridManager.Pattern value.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Boss06GridPatternData", menuName = "ScriptableObjects/Boss/Boss06GridPattern", order = 1)]
public class Boss06GridPatternData : ScriptableObject
{
    public Boss06Phase2GridManager.Pattern pattern;
}
