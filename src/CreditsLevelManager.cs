/*
 * Scrolls the credits background by cycling level blocks through two 16-unit slots. It drives
 * global shader values from the accumulated scroll distance and starts the ending cinematic once a
 * set distance is reached. Initialize chooses the scroll speed so that distance is covered when
 * the music timing, minus the cinematic's approximate length, has passed. FixedUpdate then
 * advances the distance, repositions both slots and swaps in a new block whenever a slot wraps.
 */
using UnityEngine;

public class CreditsLevelManager : MonoBehaviour
{
    [SerializeField] private Transform levelParent = default;
    [SerializeField] private Transform[] levelBlocks = default;
    [SerializeField] private float startCinematicDistance = default;

    [SerializeField] private float backgroundEvolutionDistance = default;
    [SerializeField] private AnimationCurve backgroundEvolutionCurve = default;
    [SerializeField] private SpriteRenderer backgroundOpaque = default;
    [SerializeField] private float bgOpaqueColorMultiplier = default;
    [SerializeField] private float bgOpaqueColorAdd = default;
    [SerializeField] private float globalColorMultiplier = default;

    private int globalScrollTimeID = Shader.PropertyToID("_GlobalScrollTime");
    private int colorMultiplierID = Shader.PropertyToID("_ColorMultiplier");
    private int colorAddID = Shader.PropertyToID("_ColorAdd");
    private int globalColorMultiplierID = Shader.PropertyToID("_GlobalColorMultiplier");

    private Transform[] currentLevelBlocks;

    private float speed;
    private float[] oldPositions;
    /// <summary>
    /// The index in levelBlocks of the block most recently placed into a slot.
    /// </summary>
    private int currentIndex;
    private int levelScrollingsLength;

    private float time;
    private bool cinematicStarted;
    private MaterialPropertyBlock bgOpaquePropertyBlock;

    public void Initialize()
    {
        levelScrollingsLength = 2;

        currentLevelBlocks = new Transform[levelScrollingsLength];
        oldPositions = new float[levelScrollingsLength];
        time = 0f;
        cinematicStarted = false;

        for (int i = 0; i < levelBlocks.Length; i++)
        {
            levelBlocks[i].gameObject.SetActive(false);
        }
        // Starting at -1 makes the two initial calls place block 0 and then block 1.
        currentIndex = -1;
        for (int i = 0; i < levelScrollingsLength; i++)
        {
            SetNewLevelBlock(i);
            oldPositions[i] = 0f;
        }

        bgOpaquePropertyBlock = new MaterialPropertyBlock();
        backgroundOpaque.GetPropertyBlock(bgOpaquePropertyBlock);

        // For example, a music timing of 100 and a cinematic estimate of 10 leave 90 seconds. A
        // startCinematicDistance of 180 then gives a speed of 2 units per second.
        float cinematicTime = CreditsManager.instance.creditsMusicTiming - CreditsManager.instance.creditsCinematic.GetApproximateCinematicTiming();
        speed = startCinematicDistance / cinematicTime;

        UpdateBGShaders(0f);
    }

    public void FixedUpdate()
    {
        // time is a distance, not seconds. It grows with fixedDeltaTime, so raising the time scale
        // also speeds up the scroll.
        time += Time.fixedDeltaTime * speed;

        Shader.SetGlobalFloat(globalScrollTimeID, time);

        for (int i = 0; i < levelScrollingsLength; i++)
        {
            UpdateLevelScrolling(i);
        }

        // The curve is sampled at the fraction of backgroundEvolutionDistance covered so far.
        float value = backgroundEvolutionCurve.Evaluate(time / backgroundEvolutionDistance);
        UpdateBGShaders(value);

        // The flag makes the cinematic start only once, even though time keeps growing.
        if (!cinematicStarted && time >= startCinematicDistance)
        {
            cinematicStarted = true;
            CreditsManager.instance.creditsCinematic.PlayEndCinematic();
        }
    }

    private void UpdateLevelScrolling(int levelScrollingIndex)
    {
        float newPos = GetNewPosition(levelScrollingIndex);
        // y = 16 − pos, so as pos goes from 0 to 32 the block slides down from 16 to −16.
        currentLevelBlocks[levelScrollingIndex].localPosition = new Vector3(0f, 16f - newPos, 0f);
        // A drop in position means Repeat wrapped past 32. The block has left the bottom, so a new
        // one is placed at the top.
        if (newPos < oldPositions[levelScrollingIndex])
        {
            SetNewLevelBlock(levelScrollingIndex);
        }
        oldPositions[levelScrollingIndex] = newPos;
    }

    private void UpdateBGShaders(float value)
    {
        // A value of 0 uses the configured multiplier and add, while 1 reaches the neutral values
        // 1 and 0.
        bgOpaquePropertyBlock.SetFloat(colorMultiplierID, Mathf.Lerp(bgOpaqueColorMultiplier, 1f, value));
        bgOpaquePropertyBlock.SetFloat(colorAddID, Mathf.Lerp(bgOpaqueColorAdd, 0f, value));
        backgroundOpaque.SetPropertyBlock(bgOpaquePropertyBlock);
        Shader.SetGlobalFloat(globalColorMultiplierID, Mathf.Lerp(globalColorMultiplier, 1f, value));
    }

    private float GetNewPosition(int levelScrollingIndex)
    {
        // Slot 0 is offset by 16 and slot 1 by 0, both wrapping at 32, so the two slots always
        // stay 16 apart. For example, at time 5 slot 0 is at 21 (y −5) and slot 1 is at 5 (y 11).
        return Mathf.Repeat(time + (levelScrollingsLength - 1 - levelScrollingIndex) * 16f, 32f);
    }

    private void SetNewLevelBlock(int levelScrollingIndex)
    {
        if (currentIndex < levelBlocks.Length - 1)
        {
            currentIndex++;
        }
        else
        {
            // Once the last block has been used, the index jumps back to the fourth-from-last, so
            // the final four blocks repeat. For example, with 10 blocks the order runs 9, 6, 7, 8,
            // 9, 6 and so on.
            currentIndex = levelBlocks.Length - 4;
        }

        // The slot is empty only on the first fill from Initialize.
        if (currentLevelBlocks[levelScrollingIndex] != null)
        {
            currentLevelBlocks[levelScrollingIndex].gameObject.SetActive(false);
        }
        currentLevelBlocks[levelScrollingIndex] = levelBlocks[currentIndex];

        Vector3 pos = new Vector3(0f, 16f - GetNewPosition(levelScrollingIndex), 0f);
        currentLevelBlocks[levelScrollingIndex].localPosition = pos;
        levelBlocks[currentIndex].gameObject.SetActive(true);
    }

    private void OnDrawGizmos()
    {
        // Each block is outlined as a 12 by 16 box at its local position.
        Vector3 levelSize = new Vector3(12f, 16f, 0f);
        for (int i = 0; i < levelBlocks.Length; i++)
        {
            Gizmos.DrawWireCube(levelBlocks[i].localPosition, levelSize);
        }
    }
}
