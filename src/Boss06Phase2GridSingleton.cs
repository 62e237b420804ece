/*
 * Keeps one scene-wide instance that forwards grid pattern requests to one of two grid managers,
 * chosen by a switch state.
 */
using UnityEngine;

public class Boss06Phase2GridSingleton : MonoBehaviour
{
    [SerializeField] private Boss06Phase2GridManager gridManagerOn;
    [SerializeField] private Boss06Phase2GridManager gridManagerOff;

    public static Boss06Phase2GridSingleton instance;

    private void Awake()
    {
        // The first instance to wake is kept, and a later duplicate only logs a warning.
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Debug.LogWarning("There are two Boss06Phase2GridSingleton in scene WTF?");
        }
    }

    public void ActivatePatternAtPosition(Vector3 position, bool switchStat, Boss06Phase2GridManager.Pattern pattern)
    {
        if (switchStat)
        {
            gridManagerOn.ActivatePatternAtPosition(position, pattern);
        }
        else
        {
            // Shifts the position by the layers' horizontal distance before it is snapped to the
            // off grid's cells.
            position.x -= LevelManager.layersDistance.x;
            gridManagerOff.ActivatePatternAtPosition(position, pattern);
        }
    }
}
