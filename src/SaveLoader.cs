using System.Collections;
using UnityEngine;

public class SaveLoader : MonoBehaviour {

    /// <summary>
    /// Static, so only the first Start in the application run triggers a load, even if this scene
    /// is loaded again.
    /// </summary>
    static bool loaded = false;

    IEnumerator Start()
    {
        if (!loaded)
        {
            loaded = true;

            yield return null; //Just to be sure that SteamManager.Awake() is called first

            Debug.Log("Load");
            SaveManager.instance.Load();
        }
    }
}
