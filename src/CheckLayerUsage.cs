/*
 * Runs an edit-mode scan of the active loaded GameObjects. It counts how many objects sit on each
 * layer and logs every object whose layer is in the chosen mask. It then reports which named
 * layers from 8 to 31 no scanned object uses. Ticking the check box in the Inspector triggers one
 * scan from Update, which also runs in edit mode.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

[ExecuteInEditMode]
public class CheckLayerUsage : MonoBehaviour
{
    public LayerMask getObjectsWithThisLayer;
    public bool check;

    private void Update()
    {
        if (check)
        {
            // The flag is cleared before scanning, so one tick of the box gives exactly one scan
            // rather than one per editor update.
            check = false;
            CheckUsedLayers();
        }
    }

    public void CheckUsedLayers()
    {
        Debug.Log("Check used layers");
        Dictionary<string, int> usedLayers = new Dictionary<string, int>();


        var gos = FindObjectsOfType<GameObject>().ToList();
        for (int i = 0; i < gos.Count; i++)
        {
            string layerName = LayerMask.LayerToName(gos[i].layer);
            if (usedLayers.ContainsKey(layerName))
            {
                usedLayers[layerName]++;
            }
            else
            {
                usedLayers.Add(layerName, 1);
            }

            // ORing the object's layer bit into the mask leaves the mask unchanged only when that
            // bit is already set. For example, layer 9 is bit 512, and a mask of 512 matches.
            if (getObjectsWithThisLayer == (getObjectsWithThisLayer | (1 << gos[i].layer)))
            {
                Debug.Log(gos[i].name, gos[i]);
            }
        }

        foreach (KeyValuePair<string, int> item in usedLayers)
        {
            Debug.Log(item.Key + ": " + item.Value);
        }

        var layers = new List<string>();
        // Layers 0 to 7 are skipped, so only layers 8 and up can be reported as unused.
        for (int i = 8; i <= 31; i++)
        {
            string name = LayerMask.LayerToName(i);
            // Layers without a name return an empty string and are left out of the unused list.
            if (name.Length > 0)
            {
                layers.Add(name);
            }
        }

        var used = usedLayers.Keys.ToList();
        // Except removes every layer name found on at least one scanned object. What remains are
        // named layers with no objects on them.
        var unused = layers.Except(used).ToList();
        string unusedString = string.Join(", ", unused);
        Scene scene = SceneManager.GetActiveScene();
        Debug.Log("Unused layers in " + scene.name + ": " + unusedString);
        Debug.Log("Check used layers done");
    }
}
