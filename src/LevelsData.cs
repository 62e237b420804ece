/*
 * Lists level and scene names plus a separate demo entry, and trims both name arrays to
 * levelsCount whenever the asset is edited.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "LevelsData", menuName = "ScriptableObjects/Levels", order = 0)]
public class LevelsData : ScriptableObject
{
    public static int levelsCount = 7;

    public string[] levelsNames;
    public string[] scenesNames;

    public string demoLevelName;
    public string demoSceneName;

    private void OnValidate()
    {
        levelsNames = LimitStringArrayLength(levelsNames, levelsCount);
        scenesNames = LimitStringArrayLength(scenesNames, levelsCount);
    }

    /// <summary>
    /// When the input is longer, copies only the first length entries into a new array, e.g. 9
    /// names become the first 7. Shorter or equal arrays are returned as they are.
    /// </summary>
    private string[] LimitStringArrayLength(string[] array, int length)
    {
        if (array.Length > length)
        {
            string[] limitedArray = new string[length];
            for (int i = 0; i < length; i++)
            {
                limitedArray[i] = array[i];
            }
            return limitedArray;
        }
        else
        {
            return array;
        }
    }
}
