/*
 * Moves its transform down in a repeating cycle derived from LevelManager.levelTime and carries
 * one level block along. Each time the offset wraps, it hides its block and asks LevelManager for
 * the next one.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class LevelScrolling : MonoBehaviour
{
    [SerializeField]
    private float scrollDistance;
    [SerializeField]
    private float phase;

    [HideInInspector]
    public Transform trsf;

    public LevelBlock currentLevelBlock;

    private Vector3 startPosition;
    private LevelManager levelManager;

    private float oldPos;

    public void Initialize()
    {
        trsf = transform;
        startPosition = trsf.position;
        levelManager = GameManager.instance.levelManager;
    }

    public void DoFixedUpdate()
    {
        // Example: with scrollDistance 32 and phase 16, levelTime 15.9 gives y 31.9 and 16.1 gives
        // y 0.1. That drop in y is how a wrap is detected.
        float y = Mathf.Repeat(levelManager.levelTime + phase, scrollDistance);
        trsf.position = startPosition - new Vector3(0f, y, 0f);

        if (y < oldPos)
        {
            Clean();
            SetLevelBlock();
        }

        // Copies local position, so the block follows correctly only if both share the same parent
        // space.
        if (currentLevelBlock != null) currentLevelBlock.trsf.localPosition = trsf.localPosition;

        oldPos = y;
    }

    public void ResetComponent()
    {
        float y = Mathf.Repeat(phase, scrollDistance);
        trsf.position = startPosition - new Vector3(0f, y, 0f);

        // Set to 0 so the next step, whose y is almost always larger, does not count as a wrap.
        oldPos = 0f;

        SetLevelBlock();
    }

    public void Clean()
    {
        if (currentLevelBlock != null) currentLevelBlock.gameObject.SetActive(false);
        currentLevelBlock = null;
    }

    private void SetLevelBlock()
    {
        currentLevelBlock = levelManager.SetNewBlock(trsf);
    }
}
