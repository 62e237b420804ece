/*
 * Editor-created asset that holds a single free-text string of build information.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "BuildInfosData", menuName = "ScriptableObjects/Editor/Build Infos", order = 1)]
public class BuildInfosData : ScriptableObject
{
    public string infos;

}
