/*
 * Edit-mode helper that writes values into its SpriteRenderer color. applySpeedMultiplier copies
 * speedMultiplier into the blue channel, and reverseSpeed inverts red and green. Each flag works
 * as a one-shot toggle that clears itself after use.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DataFlowSpeedChanger : MonoBehaviour
{
    public float speedMultiplier; // Value should be between 0 and 1. 0 is max flow speed and 1 is very slow relative to time step
    public bool applySpeedMultiplier;
    public bool reverseSpeed;

    private void Update()
    {
        // In play mode this logs a warning every frame and changes nothing.
        if(Application.isPlaying)
        {
            Debug.LogWarning("DataFlowSpeedChanger in scene, remove it!");
            return;
        }
        if(applySpeedMultiplier)
        {
            SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
            if(spriteRenderer != null)
            {
                Color color = spriteRenderer.color;
                color.b = speedMultiplier;
                spriteRenderer.color = color;
            }
            applySpeedMultiplier = false;
        }
        if(reverseSpeed)
        {
            SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
            if(spriteRenderer != null)
            {
                Color color = spriteRenderer.color;
                // Inverting turns, for example, a red of 0.2 into 0.8, and applying the toggle
                // twice restores the original color.
                color.r = 1f - color.r;
                color.g = 1f - color.g;
                spriteRenderer.color = color;
            }
            reverseSpeed = false;
        }
    }
}
