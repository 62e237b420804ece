/*
 * Applies a camera image effect by blitting through a private copy of a switch material. Each
 * frame it feeds that copy switchValue and the tracked player's viewport position. Initialize
 * leaves the component disabled, so it renders only after something enables it.
 */
using UnityEngine;

public class SwitchPostProcess : MonoBehaviour
{
    [HideInInspector] public float switchValue = 0f;
    [SerializeField] private Material switchEffectMaterial;
    private Transform playerTransform;
    private Camera renderCamera;
    private int switchPropertyID;
    private int playerScreenPositionID;
    private Material material;

    public void Initialize(Camera cam, int playerIndex)
    {
        playerTransform = GameManager.instance.playersManager.players[playerIndex].trsf;
        renderCamera = cam;
        switchPropertyID = Shader.PropertyToID("_Switch");
        playerScreenPositionID = Shader.PropertyToID("_PlayerScreenPosition");

        // The copy keeps per-camera values off the shared material asset and is destroyed in
        // OnDestroy.
        material = Instantiate(switchEffectMaterial);

        enabled = false;
    }

    private void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        Vector3 posV = renderCamera.WorldToViewportPoint(playerTransform.localPosition);

        material.SetFloat(switchPropertyID, switchValue);
        material.SetVector(playerScreenPositionID, posV);

        Graphics.Blit(src, dest, material);
    }

    void OnDestroy()
    {
        Destroy(material);
    }
}
