/*
 * Centres a single menu camera in a rect at full height and as wide as the reference ratio allows.
 * It does this at Start and again on each resolution change while enabled, and enables the border
 * post-process once.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class MainMenuCamera : MonoBehaviour
{
    [SerializeField]
    private Camera cam;
    [SerializeField]
    private PostProcessBorder postProcessBorder;

    private void Start()
    {
        // Setup camera rect
        SetupCameraRect();

        // Enable post process component
        postProcessBorder.Enable();
    }

    private void OnEnable()
    {
        ScreenResolutionManager.OnResolutionChange += SetupCameraRect;
    }

    private void OnDisable()
    {
        ScreenResolutionManager.OnResolutionChange -= SetupCameraRect;
    }

    private void SetupCameraRect()
    {
        float refScreenWidth = Screen.height * ScreenResolutionManager.referenceRatio;
        float rectWidth = refScreenWidth / Screen.width;

        // Example: rectWidth 0.75 gives an x offset of 0.125, which leaves equal margins on both
        // sides.
        float rectPos = 1f - rectWidth;
        rectPos /= 2f;

        cam.rect = new Rect(rectPos, 0, rectWidth, 1f);
    }
}
