/*
 * Just before its camera culls, sets global shader values for that camera: always the silhouette
 * amount, and with more than one player also this camera's player index. It then raises
 * OnPrecullEvent with that index. Because these values are global, each camera must set them in
 * its own precull.
 */
using UnityEngine;

public class CameraPrecull : MonoBehaviour
{
    [SerializeField]
    private float silhouette = 0f;

    private int playerIndex;
    private static int silhouetteID = Shader.PropertyToID("_Silhouette");
    private static int cameraIndexID = Shader.PropertyToID("_CameraIndex");
    public static int playerIndexID = Shader.PropertyToID("_PlayerIndex");

    /// <summary> Event raise by each camera precull </summary>
    public static event PrecullEvent OnPrecullEvent;
    public delegate void PrecullEvent(int index);

    public void SetPlayerIndex(int index)
    {
        playerIndex = index;
    }

    private void OnPreCull()
    {
        Shader.SetGlobalFloat(silhouetteID, silhouette);

        if (MainManager.instance.playersCount > 1)
        {
            Shader.SetGlobalFloat(cameraIndexID, playerIndex);

            // Raise event to enable player sprite
            if (OnPrecullEvent != null)
            {
                OnPrecullEvent(playerIndex);
            }
        }
    }
}
