/*
 * Lays out a pair of cameras that share one viewport. SetupCamera splits the screen into
 * cameraCount equal columns and centres a rect at the reference ratio in the column for this
 * index. It can also letterbox that rect vertically, assigns it to both cameras and stores the
 * resulting aspect for GetRatio. Initialize and ResetCamera both route to it.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class GameCamera : MonoBehaviour
{
    public PostProcessStack postProcessStack;
    public PostProcessBorder postProcessBorder;
    public Camera firstCamera;
    public Camera secondCamera;

    [SerializeField] private bool lockRatio = false;

    protected float ratio;

    public virtual void Initialize(float cameraCount, int index)
    {
        SetupCamera(cameraCount, index);
    }

    public void EnablePostProcess()
    {
        postProcessStack.Enable();
        postProcessBorder.Enable();
    }

    public virtual void ResetCamera(float cameraCount, int index)
    {
        SetupCamera(cameraCount, index);
    }

    protected void SetupCamera(float cameraCount, float index)
    {
        // Create camera rect
        Rect rect = new Rect(0, 0, 1f, 1f);

        float refScreenWidth = Screen.height * ScreenResolutionManager.referenceRatio;
        float rectWidth = refScreenWidth / Screen.width;

        // Example: on a 1920x1080 screen with a reference width of 1440 and two cameras, rectWidth
        // 0.75 exceeds the column width of 0.5. It shrinks to 0.5, and refScreenWidth becomes 960.
        float rectDiff = (1 / cameraCount) - rectWidth;
        if (rectDiff < 0)
        {
            rectWidth += rectDiff;
            refScreenWidth = Screen.width * rectWidth;
        }

        // This is the centre of the column for this index; for index 1 of 2 it is 0.75, so the
        // rect spans 0.5 to 1.
        float pos = (index / cameraCount) + (0.5f / cameraCount);
        rectWidth /= 2;

        rect.xMin = pos - rectWidth;
        rect.xMax = pos + rectWidth;

        // ratio screen
        float height = Screen.height;
        if (lockRatio)
        {
            // The height shrinks only when the clamped width cannot hold the reference ratio at
            // full height, and the rect stays centred vertically.
            height = Mathf.Min(refScreenWidth / ScreenResolutionManager.referenceRatio, Screen.height);
            float rectHeight = height / Screen.height;

            float rectY = 0.5f;

            rectHeight /= 2;

            rect.yMin = rectY - rectHeight;
            rect.yMax = rectY + rectHeight;
        }

        // update cameras rect
        firstCamera.rect = rect;
        secondCamera.rect = rect;

        // The ratio uses the pixel width and height actually granted, so it reflects any column
        // clamp or letterbox.
        ratio = refScreenWidth / height;

        postProcessStack.SetUpCamera();
    }

    public float GetRatio()
    {
        return ratio;
    }
}
