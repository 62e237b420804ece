/*
 * Renders each LevelBlock on its own and saves one PNG per layer. Awake first disables colliders
 * and gameplay components under this object, then starts a coroutine. For each block in turn, the
 * coroutine shows that block and hides the others. It captures the first layer with the second
 * hidden, then the second layer with the first hidden. Each capture goes through CaptureScreen,
 * which renders the camera into a temporary render texture and writes the file under the project's
 * data folder.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class ScreenShooter : MonoBehaviour
{
    [SerializeField]
    private Camera cam;
    [SerializeField]
    private string prefix;
    [SerializeField]
    private LevelBlock[] levelBlocks;

    private void Awake()
    {
        // We guess the LevelBlock doesn't have to be disabled itself to be able to disable the monobehaviours

        Collider2D[] colliders = GetComponentsInChildren<Collider2D>();
        // Only the components are disabled, not their GameObjects, so the blocks stay visible to
        // the camera while their collisions and Update callbacks stop.
        foreach(Collider2D casted in colliders)
        {
            casted.enabled = false;
        }
        
        ActivableBase[] activables = GetComponentsInChildren<ActivableBase>();
        foreach(ActivableBase casted in activables)
        {
            casted.enabled = false;
        }

        Mob[] mobs = GetComponentsInChildren<Mob>();
        foreach(Mob casted in mobs)
        {
            casted.enabled = false;
        }

        CheckPoint[] checkPoints = GetComponentsInChildren<CheckPoint>();
        foreach(CheckPoint casted in checkPoints)
        {
            casted.enabled = false;
        }

        Trigger[] triggers = GetComponentsInChildren<Trigger>();
        foreach (Trigger casted in triggers)
        {
            casted.enabled = false;
        }

        LevelComponent[] levelComponents = GetComponentsInChildren<LevelComponent>();
        foreach(LevelComponent casted in levelComponents)
        {
            casted.enabled = false;
        }

        StartCoroutine(TakeScreenShots());
    }

    IEnumerator TakeScreenShots()
    {
        WaitForEndOfFrame wait = new WaitForEndOfFrame();
        for(int i = 0; i < levelBlocks.Length; ++i)
        {
            for(int j = 0; j < levelBlocks.Length; ++j)
            {
                if(i == j)
                {
                    levelBlocks[j].gameObject.SetActive(true);
                    levelBlocks[j].layer1.gameObject.SetActive(true);
                    // Both layers are moved to the origin so every capture frames its layer from
                    // the same camera position.
                    levelBlocks[j].layer1.transform.position = new Vector3(0f, 0f, 0f);
                    levelBlocks[j].layer2.gameObject.SetActive(false);
                    levelBlocks[j].layer2.transform.position = new Vector3(0f, 0f, 0f);

                    // The end-of-frame wait lets a frame pass after the activation and position
                    // changes before the capture.
                    yield return wait;

                    // For example, with prefix "A_" and a block named Block3, the file is written
                    // to dataPath/ScreenShots/A_Block3_Layer1.png.
                    CaptureScreen(Application.dataPath + "/ScreenShots/" + prefix + levelBlocks[j].gameObject.name + "_Layer1.png");

                    levelBlocks[j].layer1.gameObject.SetActive(false);
                    levelBlocks[j].layer2.gameObject.SetActive(true);

                    yield return wait;

                    CaptureScreen(Application.dataPath + "/ScreenShots/" + prefix + levelBlocks[j].gameObject.name + "_Layer2.png");
                }
                else
                {
                    levelBlocks[j].gameObject.SetActive(false);
                }
            }
            yield return wait;
        }
    }

    void CaptureScreen(string path)
    {
        Texture2D capture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        RenderTexture renderTarget = new RenderTexture(Screen.width, Screen.height, 24);

        // The render texture is made the active target after rendering, so ReadPixels reads this
        // camera's image.
        cam.targetTexture = renderTarget;
        cam.Render();
        RenderTexture.active = renderTarget;
        capture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);

        byte[] bytes = capture.EncodeToPNG();

        // Detaching the render texture restores normal camera output and the active target before
        // the temporary texture is destroyed.
        cam.targetTexture = null;
        RenderTexture.active = null;
        Destroy(renderTarget);

        // File.WriteAllBytes throws if the ScreenShots folder does not exist, so the folder must
        // be created beforehand.
        File.WriteAllBytes(path, bytes);
    }
}
