/*
 * Yield helpers that wait for a press of any controller button through Rewired.
 */
using System.Collections;
using System.Collections.Generic;
using Rewired;
using UnityEngine;

public class WaitForAnyButton : CustomYieldInstruction
{
	public override bool keepWaiting
	{
		get
        {
            return !ReInput.controllers.GetAnyButtonDown();
        }
	}

    /// <summary>
    /// Waits up to duration seconds of unscaled time and ends early on the frame any button goes
    /// down; duration 2 adds dt/2 per frame.
    /// </summary>
    public static IEnumerator WaitForAnyButtonCoroutine(float duration)
    {
        float value = 0f;
        while (value < 1f)
        {
            if (ReInput.controllers.GetAnyButtonDown())
            {
                break;
            }
            yield return null;
            value += Time.unscaledDeltaTime / duration;
        }
    }
}
