/*
 * Spawns one PlayerCamera per player under this object, then drives all of them together; every
 * method here loops over the array built by Initialize. It publishes the aspect ratio of camera 0
 * as the global shader float _Ratio. When ScreenResolutionManager reports a new resolution, it
 * recomputes the rects and that ratio, and it only listens while enabled. Initialize must run
 * before anything else, and playersCount must be at least 1 because camera 0 is read right away.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour
{
    [SerializeField]
    private PlayerCamera playerCameraPrefab = null;
    [HideInInspector]
    public PlayerCamera[] playerCameras = null;

    private int cameraCount = 0;

    private int ratioID;

    public void Initialize(int playersCount)
    {
        cameraCount = playersCount;

        playerCameras = new PlayerCamera[cameraCount];
        for (int i = 0; i < cameraCount; i++)
        {
            playerCameras[i] = Instantiate(playerCameraPrefab, transform);
            playerCameras[i].Initialize(cameraCount, i);
        }

        ratioID = Shader.PropertyToID("_Ratio");
        // Only camera 0's ratio is published, because SetupCamera gives every camera the same
        // width whatever its index, so one value serves all.
        Shader.SetGlobalFloat(ratioID, playerCameras[0].GetRatio());
    }

    public void EnablePostProcess()
    {
        for (int i = 0; i < cameraCount; i++)
        {
            playerCameras[i].EnablePostProcess();
        }
    }

    private void OnEnable()
    {
        ScreenResolutionManager.OnResolutionChange += OnResolutionChange;

    }

    private void OnDisable()
    {
        ScreenResolutionManager.OnResolutionChange -= OnResolutionChange;
    }

    public void SetCamerasStartPosition(bool switchStat)
    {
        // True puts the first camera over layer 1 and the second over layer 2, and false swaps
        // them. Both cases add the same cameraOffset.
        if (switchStat)
        {
            for (int i = 0; i < cameraCount; i++)
            {
                playerCameras[i].firstCamera.transform.position = LevelManager.layer1Position + PlayerSwitcher.cameraOffset;
                playerCameras[i].secondCamera.transform.position = LevelManager.layer2Position + PlayerSwitcher.cameraOffset;
            }
        }
        else
        {
            for (int i = 0; i < cameraCount; i++)
            {
                playerCameras[i].firstCamera.transform.position = LevelManager.layer2Position + PlayerSwitcher.cameraOffset;
                playerCameras[i].secondCamera.transform.position = LevelManager.layer1Position + PlayerSwitcher.cameraOffset;
            }
        }
    }

    public void RecenterCameras(float duration)
    {
        for (int i = 0; i < cameraCount; i++)
        {
            playerCameras[i].RecenterCamera(duration);
        }
    }

    /// <summary>
    /// Executé quand la resolution de l'écran change
    /// </summary>
    public void OnResolutionChange()
    {
        for (int i = 0; i < cameraCount; i++)
        {
            // Rebuilds each viewport rect for the new screen size, keeping the same count and
            // index that Initialize used.
            playerCameras[i].ResetCamera(cameraCount, i);
        }

        Shader.SetGlobalFloat(ratioID, playerCameras[0].GetRatio());
    }
}
