/*
 * Slides a set of transforms between closed and open local positions whenever the door's combined
 * state actually changes. SetInitialStat snaps them to the end positions for the computed state.
 * Activate compares the state before and after the base recomputation and, only on a change,
 * restarts a coroutine that interpolates once per physics step from wherever the transforms
 * currently are, so a reversal mid-motion continues from the current spot. currentPositions is the
 * shared record of where each transform was last placed, and Awake must size it before either
 * method runs. Start, loop and end sounds play around the motion, the loop's pitch follows a
 * curve, and an optional shake fires at the end.
 */
using System;
using System.Collections;
using UnityEngine;

public sealed class ActivableDoor : ActivableBase
{
	[Serializable]
	public class AnimatedTransform
	{
		public Transform transform;
		public Vector2 closedPosition;
		public Vector2 openPosition;
	}

	[SerializeField]
	private AnimatedTransform[] animatedTransforms;

	[SerializeField]
	private float animationDuration;
	[SerializeField]
	private AnimationCurve animationCurve;

	[SerializeField]
	private StackableShakeData stackableShakeData;

	[SerializeField]
	private SoundData startSound;
	[SerializeField]
	private SoundData loopSound;
	[SerializeField]
	private AnimationCurve loopSoundPitchCurve;
	[SerializeField]
	private SoundData endSound;

	/// <summary>
	/// -1 means no loop sound is held; StopSound receives it by ref.
	/// </summary>
	private int loopSoundIndex = -1;

	/// <summary>
	/// One yield instruction is created once and reused for every step.
	/// </summary>
	private WaitForFixedUpdate wait;
	private Coroutine activateCoroutine;

	private int animatedTransformsCount;
	private Vector3[] currentPositions;
	private Vector3[] startPositions;

	private void Awake()
	{
		wait = new WaitForFixedUpdate();

		animatedTransformsCount = animatedTransforms.Length;

		currentPositions = new Vector3[animatedTransformsCount];
		startPositions = new Vector3[animatedTransformsCount];
	}

	private void OnDisable()
	{
		StopLoopingSound();
		// The handle is cleared so the next Activate starts a new coroutine instead of stopping
		// one from before the disable.
		activateCoroutine = null;
	}

	public override void SetInitialStat(ActivationType activationType)
	{
		base.SetInitialStat(activationType);

		if(currentStat == onStat)
		{
			for(int i = 0; i < animatedTransformsCount; i++)
			{
				currentPositions[i] = animatedTransforms[i].openPosition;
				animatedTransforms[i].transform.localPosition = currentPositions[i];
			}
		}
		else
		{
			for(int i = 0; i < animatedTransformsCount; i++)
			{
				currentPositions[i] = animatedTransforms[i].closedPosition;
				animatedTransforms[i].transform.localPosition = currentPositions[i];
			}
		}
	}

	public override void Activate(ActivationType activationType)
	{
		// Saved so an Activate that leaves the state unchanged starts no motion or sound.
		bool lastStat = currentStat;
		base.Activate(activationType);
		
		if(lastStat != currentStat)
		{
			if(activateCoroutine != null)
			{
				// The old coroutine and its loop sound are stopped first so two coroutines never
				// write the same positions and sound index.
				StopCoroutine(activateCoroutine);
				StopLoopingSound();
			}
			activateCoroutine = StartCoroutine(ActivateCoroutine());
		}
	}

	private void StopLoopingSound()
	{
		SoundPlayer.instance.StopSound(ref loopSoundIndex);
	}

	private IEnumerator ActivateCoroutine()
	{
		for(int i = 0; i < animatedTransformsCount; i++)
		{
			// Starting from the last placed positions rather than the opposite end lets an
			// interrupted motion resume from where it stopped.
			startPositions[i] = currentPositions[i];
		}

		SoundPlayer.instance.PlaySound(startSound);
		loopSoundIndex = SoundPlayer.instance.PlaySound(loopSound);

		float value;
		float animTime;
		if(currentStat == onStat)
		{
			value = 0;
			while(value < 1)
			{
				// LerpUnclamped lets curve values outside 0..1 overshoot the target position.
				animTime = animationCurve.Evaluate(value);

				for(int i = 0; i < animatedTransformsCount; i++)
				{
					currentPositions[i] = Vector3.LerpUnclamped(startPositions[i], animatedTransforms[i].openPosition, animTime);
					animatedTransforms[i].transform.localPosition = currentPositions[i];
				}

				if(loopSoundIndex >= 0)
				{
					float pitchAnimationTime = loopSoundPitchCurve.Evaluate(value);
					SoundPlayer.instance.SetAudioPitch(loopSoundIndex, pitchAnimationTime);
				}

				yield return wait;
				
				// value is raised after the yield, so the first step uses 0; with a fixed step of
				// 0.02 and a duration of 1 the loop runs 50 steps.
				value += Time.fixedDeltaTime / animationDuration;
			}

			// The loop exits without evaluating at exactly 1, so the transforms are snapped to the
			// exact open positions.
			for(int i = 0; i < animatedTransformsCount; i++)
			{
				currentPositions[i] = animatedTransforms[i].openPosition;
				animatedTransforms[i].transform.localPosition = currentPositions[i];
			}
		}
		else
		{
			value = 0;
			while(value < 1)
			{
				animTime = animationCurve.Evaluate(value);

				for(int i = 0; i < animatedTransformsCount; i++)
				{
					currentPositions[i] = Vector3.LerpUnclamped(startPositions[i], animatedTransforms[i].closedPosition, animTime);
					animatedTransforms[i].transform.localPosition = currentPositions[i];
				}

				if(loopSoundIndex >= 0)
				{
					// Closing plays the pitch curve backwards, from its end toward its start.
					float pitchAnimationTime = loopSoundPitchCurve.Evaluate(1f - value);
					SoundPlayer.instance.SetAudioPitch(loopSoundIndex, pitchAnimationTime);
				}
				
				yield return wait;
				
				value += Time.fixedDeltaTime / animationDuration;
			}

			for(int i = 0; i < animatedTransformsCount; i++)
			{
				currentPositions[i] = animatedTransforms[i].closedPosition;
				animatedTransforms[i].transform.localPosition = currentPositions[i];
			}
		}

		SoundPlayer.instance.StopSound(ref loopSoundIndex);
		SoundPlayer.instance.PlaySound(endSound);

		if(stackableShakeData != null)
		{
			StackableShake.instance.Shake(stackableShakeData);
		}

		// Cleared so Activate can tell that no motion is running.
		activateCoroutine = null;
	}
}
