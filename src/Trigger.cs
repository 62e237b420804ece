/*
 * Fires Activate once, either when its transform's y falls to triggerPosition (optionally only
 * after players are ready) or when something enters its 2D trigger; isDone blocks repeats until
 * Enable resets it. DoFixedUpdate is not a Unity message and must be called from outside each
 * step, after Initialize has cached trsf.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Trigger : MonoBehaviour
{
	[SerializeField]
	protected float triggerPosition;
	[SerializeField]
	protected bool automatic = true;
	[SerializeField]
	protected bool waitForPlayerReady = true;
	[SerializeField]
	protected bool resetOnEnable = true;

	protected bool isDone;

	[HideInInspector]
	public Transform trsf;

	public virtual bool Initialize()
	{
		trsf = transform;
		return true;
	}

	public virtual void Enable()
	{
		if(resetOnEnable)
		{
			// With resetOnEnable false, a trigger that already fired stays done.
			isDone = false;
		}
	}

	public void DoFixedUpdate()
	{
		// The caller may keep calling this while the component is disabled, so it returns early.
		if(!enabled)
		{
			return;
		}

		if(automatic && !isDone)
		{
			if(waitForPlayerReady)
			{
				if(GameManager.instance.playersManager.playersReady && trsf.position.y <= triggerPosition)
				{
					Activate();
				}
			}
			else
			{
				if(trsf.position.y <= triggerPosition)
				{
					Activate();
				}
			}
		}
	}

	public virtual void Activate()
	{
		isDone = true;
	}

	protected virtual void OnTriggerEnter2D()
	{
		if(!isDone)
		{
			Activate();
		}
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = new Color(0, 1, 0, 0.25f);

		// Draws a 12 unit horizontal line in the editor at the trigger's position.
		Vector3 drawDistance = new Vector3(6f, 0, 0);
		
		Gizmos.DrawLine(transform.position - drawDistance, transform.position + drawDistance);
	}
}
