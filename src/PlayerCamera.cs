/*
 * Extends GameCamera with per-player setup. After the base rect is built, it initializes the
 * switch post-process (left disabled), the camera movement and both precull hooks for this index.
 * It also adds the player's layer to the first camera's culling mask and copies the rect to the UI
 * camera. ResetCamera redoes only the steps that depend on the rect.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class PlayerCamera : GameCamera
{
    public SwitchPostProcess switchPostProcess;

    [SerializeField]
    private CameraMovement cameraMovement = null;
    [SerializeField]
    private CameraPrecull cameraPrecull1 = null;
    [SerializeField]
    private CameraPrecull cameraPrecull2 = null;

    public Camera uiCamera;

    /// <summary>
    /// Used to initialize the camera depending of his index
    /// </summary>
    public override void Initialize(float cameraCount, int index)
    {
        // The base call must come first, because it computes the rect and ratio that the later
        // steps read.
        base.Initialize(cameraCount, index);

        switchPostProcess.Initialize(firstCamera, index);
        switchPostProcess.enabled = false;

        cameraMovement.Initialize(ratio, index);

        cameraPrecull1.SetPlayerIndex(index);
        cameraPrecull2.SetPlayerIndex(index);

        // Add layer depending of the current player
        LayerMask playerLayer = 1 << GameManager.playerLayers[index];
        firstCamera.cullingMask = firstCamera.cullingMask | playerLayer;

        uiCamera.rect = firstCamera.rect;
    }

    public void EnableCameraMovement()
    {
        cameraMovement.Enable();
    }

    public override void ResetCamera(float cameraCount, int index)
    {
        base.ResetCamera(cameraCount, index);

        uiCamera.rect = firstCamera.rect;
        cameraMovement.Setup(ratio);
    }

    public void RecenterCamera(float duration)
    {
        cameraMovement.RecenterCamera(duration);
    }
}
