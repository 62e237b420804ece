/*
 * Slides a camera sideways inside its parent to follow one player, but only when the current view
 * is narrower than a reference width. Setup compares the two widths and enables Update only when
 * there is room to pan, which is the span from -diffWidth to +diffWidth. Update maps the player's
 * x to a smoothed 0..1 value and lerps across that span. Enable starts following, while
 * RecenterCamera stops following and eases the camera back to the centre.
 */
using UnityEngine;

public class CameraMovement : MonoBehaviour
{
    [SerializeField]
    private float referenceSize = 0;
    [SerializeField]
    private float reactivity = 0;
    [SerializeField]
    private float smoothing = 0;

    private float refWidth;
    private float diffWidth;
    private float oldValue;

    private Transform trsf;
    private Transform playerTransform;
    private bool followPlayer;

    public void Initialize(float ratio, int index)
    {
        trsf = transform;
        trsf.localPosition = new Vector3(0, 0, 0);

        playerTransform = GameManager.instance.playersManager.players[index].trsf;
        followPlayer = false;

        // refWidth is fixed here, and every later Setup call measures the current width against
        // it.
        refWidth = referenceSize * 0.75f;

        Setup(ratio);
    }

    public void Setup(float ratio)
    {
        float currentRefWidth = referenceSize * ratio;
        // Example: referenceSize 10 and ratio 0.5 give refWidth 7.5 and a current width of 5, so
        // diffWidth is 2.5 and the camera pans between -2.5 and 2.5. If diffWidth is zero or less,
        // nothing is hidden and the camera stays centred.
        diffWidth = refWidth - currentRefWidth;

        if (diffWidth > 0)
        {
            enabled = true;
        }
        else
        {
            enabled = false;
            trsf.localPosition = new Vector3(0, 0, 0);
        }
    }

    public void Enable()
    {
        followPlayer = true;
        oldValue = 0.5f;
    }

    private void Update()
    {
        if (!followPlayer) return;

        Vector3 localPos = trsf.localPosition;
        Vector3 playerLocalPos = playerTransform.localPosition;

        // On prend en compte le decalage des layers
        if (!PlayersSwitchManager.GetSwitchStatFromPosition(playerLocalPos.x))
        {
            playerLocalPos -= LevelManager.layersDistance;
        }

        // Example: refWidth 7.5, reactivity 1 and player x 3.75 give 0.5, which remaps to 0.75
        // and, before smoothing, places the camera at Lerp(-2.5, 2.5, 0.75) = 1.25.
        float value = playerLocalPos.x / refWidth * reactivity;
        value = Mathf.Clamp(value, -1, 1);
        // From -1 / 1 to 0 / 1
        value = value * 0.5f + 0.5f;
        // Smooth from previous value
        value = Mathf.Lerp(oldValue, value, Time.deltaTime * smoothing);
        // Mathf.Lerp clamps its t to 1, so a large deltaTime times smoothing jumps straight to the
        // target instead of overshooting.
        oldValue = value;
        localPos.x = Mathf.Lerp(-diffWidth, diffWidth, value);

        trsf.localPosition = localPos;
    }

    public void RecenterCamera(float duration)
    {
        StartCoroutine(RecenterCameraCoroutine(duration));
    }

    private System.Collections.IEnumerator RecenterCameraCoroutine(float duration)
    {
        // Following stays off after the coroutine ends, until Enable is called again.
        followPlayer = false;

        Vector3 startPosition = trsf.localPosition;
        Vector3 endPosition = new Vector3(0f, 0f, 0f);

        float currentTime = 0f;
        while (currentTime < 1)
        {
            // This uses the smoothstep curve t*t*(3-2t), which starts and ends slowly.
            trsf.localPosition = Vector3.Lerp(startPosition, endPosition, currentTime * currentTime * (3f - 2f * currentTime));
            yield return null;
            currentTime += Time.deltaTime / duration;
        }

        // The loop exits before t reaches exactly 1, so the end position is set explicitly.
        trsf.localPosition = endPosition;
    }
}
