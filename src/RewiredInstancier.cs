/*
 * Creates the input manager and event system prefabs once per application run and keeps them
 * across scene loads, then disables itself.
 */
using UnityEngine;

/// <summary>
/// This class instantiates the prefabs at runtime.
/// </summary>
public class RewiredInstancier : MonoBehaviour {

    [SerializeField]
    private GameObject rewiredInputManager;
    [SerializeField]
    private GameObject unityEventSystem;
    [SerializeField]
    private GameObject rewiredEventSystem;

    /// <summary>
    /// Static, so copies of this component in later or reloaded scenes see it set and skip creating
    /// duplicates.
    /// </summary>
    private static bool done = false;

    void Awake() {
        if(!done) {
            done = true;
            DontDestroyOnLoad(Instantiate(rewiredInputManager));
            DontDestroyOnLoad(Instantiate(rewiredEventSystem));
        }

        this.enabled = false;
    }
}
