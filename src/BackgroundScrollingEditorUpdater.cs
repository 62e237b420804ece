using UnityEngine;

/// <summary>
/// Runs in edit mode too, so scrolling backgrounds animate in the Scene view without entering Play
/// mode.
/// </summary>
[ExecuteInEditMode]
public class BackgroundScrollingEditorUpdater : MonoBehaviour
{
    [SerializeField]
    private float speed;
    int globalScrollTimeID = Shader.PropertyToID("_GlobalScrollTime"); // NEVER change "_GlobalScrollTime" outside of this project (here and in the shaders), you might break the effect

    float time;
    
    void OnEnable()
    {
        time = 0;
    }

    void Update()
    {
        // Accumulated time scaled by speed; a speed of 0 freezes the scroll and a negative one
        // runs it backwards.
        time += Time.deltaTime * speed;

        Shader.SetGlobalFloat(globalScrollTimeID, time);
    }
}
