/*
 * Covers the screen outside the player cameras. Top and bottom bars fill the space above and below
 * the cameras' vertical span, and playersCount + 1 border items fill the gaps left of, between and
 * right of the cameras. Initialize builds the items and reads each player camera, so those cameras
 * must already exist. The layout is recomputed on every resolution change while enabled. Sizes are
 * in reference-resolution units, with the width stretched to the screen ratio.
 */
using UnityEngine;

public class UIBorders : MonoBehaviour
{
    [SerializeField] private UIBorderItem UIBorderItemPrefab;
    [SerializeField] private RectTransform topBorderRectTransform;
    [SerializeField] private RectTransform bottomBorderRectTransform;
    private UIBorderItem[] bordersItems;
    private int borderItemsCount;

    public void Initialize()
    {
        // One gap before each camera plus one after the last: 2 players give 3 items.
        borderItemsCount = MainManager.instance.playersCount + 1;
        bordersItems = new UIBorderItem[borderItemsCount];

        for (int i = 0; i < borderItemsCount; i++)
        {
            bordersItems[i] = Instantiate(UIBorderItemPrefab, transform);

            int itemType = 0;
            // -1 marks the leftmost item, 1 the rightmost, and 0 every item between them.
            if (i == 0) itemType = -1;
            else if (i == borderItemsCount - 1) itemType = 1;

            bordersItems[i].Initialize(itemType);
        }

        OnChangeResolution();
    }

    private void OnEnable()
    {
        ScreenResolutionManager.OnResolutionChange += OnChangeResolution;
    }

    private void OnDisable()
    {
        ScreenResolutionManager.OnResolutionChange -= OnChangeResolution;
    }

    public void OnChangeResolution()
    {
        Vector2 referenceResolution = ScreenResolutionManager.referenceResolution;
        float refToCurrentFactor = ScreenResolutionManager.GetScreenRatio();
        // The width is rebuilt from the height times the ratio, e.g. a height of 1080 at ratio 1.5
        // gives a width of 1620.
        referenceResolution.x = referenceResolution.y * refToCurrentFactor;

        int playersCount = MainManager.instance.playersCount;

        Rect[] cameraRects = new Rect[playersCount];

        for (int i = 0; i < playersCount; i++)
        {
            cameraRects[i] = GameManager.instance.cameraManager.playerCameras[i].firstCamera.rect;
        }

        // Only the first camera's vertical span is read, so every camera is treated as sharing it.
        float minCameraRectY = cameraRects[0].yMin;
        float maxCameraRectY = cameraRects[0].yMax;

        Vector2 nullOffset = new Vector2(0f, 0f);

        if (minCameraRectY <= 0)
        {
            bottomBorderRectTransform.gameObject.SetActive(false);
        }
        else
        {
            bottomBorderRectTransform.offsetMin = nullOffset;
            // With yMin 0.1 and a height of 1080, offsetMax.y is -(0.9 * 1080) = -972, putting the
            // bar's top 972 units below its upper anchor.
            bottomBorderRectTransform.offsetMax = new Vector2(0f, -(1f - minCameraRectY)) * referenceResolution;
            bottomBorderRectTransform.gameObject.SetActive(true);
        }

        if (maxCameraRectY >= 1)
        {
            topBorderRectTransform.gameObject.SetActive(false);
        }
        else
        {
            // With yMax 0.9 and a height of 1080, offsetMin.y is 972, putting the bar's bottom 972
            // units above its lower anchor.
            topBorderRectTransform.offsetMin = new Vector2(0f, maxCameraRectY) * referenceResolution;
            topBorderRectTransform.offsetMax = nullOffset;
            topBorderRectTransform.gameObject.SetActive(true);
        }

        for (int i = 0; i < borderItemsCount; i++)
        {
            // Item i spans from the right edge of camera i-1 (or 0 for the first) to the left edge
            // of camera i (or 1 for the last); cameras at x 0.05–0.45 and 0.55–0.95 give gaps
            // 0–0.05, 0.45–0.55 and 0.95–1.
            Vector2 min = new Vector2(0, minCameraRectY);
            if (i - 1 >= 0)
            {
                min.x = cameraRects[i - 1].xMax;
            }

            Vector2 max = new Vector2(1, maxCameraRectY);
            if (i < playersCount)
            {
                max.x = cameraRects[i].xMin;
            }

            bordersItems[i].SetSize(min * referenceResolution, max * referenceResolution);
        }
    }
}
