/*
 * Groups the Boss02Part children of this object: their start lives are summed in Initialize, and
 * all are enabled and updated together. patternFinished is set once UpdatePattern has been called
 * as many times as there are parts.
 */
using UnityEngine;

public class Boss02PartsPattern : MonoBehaviour
{
	private Boss02Part[] parts;
	[HideInInspector] public bool patternFinished;

	private int partsDestroyed;

	public int Initialize(Boss02 parentBoss, Boss02Core parentCore)
	{
		int startLife = 0;
		parts = GetComponentsInChildren<Boss02Part>();
		for (int i = 0; i < parts.Length; i++)
		{
			startLife += parts[i].Initialize(parentBoss, parentCore, this);
		}
		return startLife;
	}

	public void Enable()
	{
		for (int i = 0; i < parts.Length; i++)
		{
			parts[i].Enable();
		}
		patternFinished = false;
		partsDestroyed = 0;
	}

	public void DoFixedUpdate()
	{
		for (int i = 0; i < parts.Length; i++)
		{
			parts[i].DoFixedUpdate();
		}
	}

	public void UpdatePattern()
	{
		partsDestroyed++;
		if (partsDestroyed >= parts.Length)
		{
			patternFinished = true;
		}
	}
}
