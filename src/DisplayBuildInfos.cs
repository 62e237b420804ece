/*
 * Copies the build info string from a data asset into the TextMeshPro label on this object, once,
 * at Awake.
 */
using UnityEngine;
using TMPro;

public class DisplayBuildInfos : MonoBehaviour
{
    [SerializeField] private BuildInfosData buildInfosData;

    private void Awake()
    {
        TextMeshProUGUI textMesh = GetComponent<TextMeshProUGUI>();

        textMesh.text = buildInfosData.infos;
    }
}
