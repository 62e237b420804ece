/*
 * Damages objects on damageLayerMask that a rotating ray touches, including objects the ray swept
 * over between two physics steps. Each FixedUpdate rotates the transform, casts along the current
 * ray and the previous ray, and builds a four-point polygon between them. It then casts that
 * polygon to collect everything in the swept area. The first step after enabling only records the
 * pose, because no previous ray exists yet.
 */
using System.Collections.Generic;
using UnityEngine;

public class RayPhysics : MonoBehaviour
{
	/// <summary>
	/// Ray start and direction in local space. The direction matches trsf.up.
	/// </summary>
	private static Vector3 localPosition = new Vector3(0f, 0f, 0f);
	private static Vector3 localDirection = new Vector3(0f, 1f, 0f);

	[SerializeField] private Vector3 movement;
	[SerializeField] private float rotationSpeed;
	/// <summary>
	/// When not empty, this array must hold at least four entries, one per polygon point.
	/// </summary>
	[SerializeField] private Transform[] debugObjects;

	[SerializeField] private bool passThrough;

	[SerializeField] private ContactFilter2D contactFilter;

	[SerializeField] private LayerMask damageLayerMask;

	[SerializeField] private PolygonCollider2D polygonCollider2D;
	[SerializeField] private float rayDistance;

	private Transform trsf;
	private Vector3 previousPosition;
	private Vector3 previousDirection;

	private Vector2[] polygonPoints = new Vector2[4];

	/// <summary>
	/// Shared by all three casts, and holds at most 10 hits per cast.
	/// </summary>
	private RaycastHit2D[] rayCastResult = new RaycastHit2D[10];

	/// <summary>
	/// Cleared each step and kept free of duplicates, so each object is hit at most once per step.
	/// </summary>
	private List<GameObject> gameObjectsToHit = new List<GameObject>();

	private bool isReady;

	void Awake()
	{
		trsf = transform;
		polygonCollider2D.pathCount = 1;
	}

	private void OnEnable()
	{
		// Stops a pose left from before the disable from being used as the previous ray.
		isReady = false;
	}

	void FixedUpdate()
	{
		// Rotates about world z at rotationSpeed degrees per second.
		trsf.Rotate(new Vector3(0, 0, rotationSpeed) * Time.fixedDeltaTime, Space.World);

		Vector3 currentPosition = trsf.position;
		Vector3 currentDirection = trsf.up;

		if (isReady)
		{
			gameObjectsToHit.Clear();

			float distance = 0;

			int hitCount =
				Physics2D.RaycastNonAlloc(currentPosition, currentDirection, rayCastResult, rayDistance, contactFilter.layerMask.value);

			if (hitCount > 0)
			{
				if (!passThrough)
				{
					distance = rayCastResult[0].distance;
					AddToGameObjectArray(rayCastResult[0].collider.gameObject);
				}
				else
				{
					distance = rayDistance;

					for (int i = 0; i < hitCount; i++)
					{
						AddToGameObjectArray(rayCastResult[i].collider.gameObject);
					}
				}
			}
			else
			{
				distance = rayDistance;
			}

			// Reuses the buffer, since the current-ray results have already been consumed.
			hitCount = Physics2D.RaycastNonAlloc(previousPosition, previousDirection, rayCastResult, rayDistance, contactFilter.layerMask.value);

			if (!passThrough && hitCount > 0)
			{
				// The quad uses the shorter of the two lengths. For example, 5 on the current ray
				// and 3 on the previous one gives 3.
				distance = Mathf.Min(distance, rayCastResult[0].distance);
			}

			// Points go origin, current tip, previous tip, previous origin. The previous ray is
			// converted into the current local space.
			polygonPoints[0] = localPosition;
			polygonPoints[1] = localDirection * distance;
			polygonPoints[2] = trsf.InverseTransformPoint(previousPosition + previousDirection * distance);
			polygonPoints[3] = trsf.InverseTransformPoint(previousPosition);

			polygonCollider2D.points = polygonPoints;

			// A distance of 0 reports what the quad overlaps where it stands.
			hitCount = polygonCollider2D.Cast(currentDirection, contactFilter, rayCastResult, 0, true);

			if (hitCount > 0)
			{
				for (int i = 0; i < hitCount; i++)
				{
					AddToGameObjectArray(rayCastResult[i].collider.gameObject);
				}
			}

			DoDamage();

			if (debugObjects.Length != 0)
			{
				debugObjects[0].localPosition = polygonPoints[0];
				debugObjects[1].localPosition = polygonPoints[1];
				debugObjects[2].localPosition = polygonPoints[2];
				debugObjects[3].localPosition = polygonPoints[3];
			}
		}
		else
		{
			isReady = true;
		}

		previousPosition = currentPosition;
		previousDirection = currentDirection;
	}

	private void AddToGameObjectArray(GameObject go)
	{
		int layer = go.layer;

		if (damageLayerMask.value == (damageLayerMask.value | 1 << layer) && !gameObjectsToHit.Contains(go))
		{
			gameObjectsToHit.Add(go);
		}
	}

	private void DoDamage()
	{
		for (int i = 0; i < gameObjectsToHit.Count; i++)
		{
			IDamageable damageable = gameObjectsToHit[i].GetComponent<IDamageable>();

			if (damageable != null)
			{
				// Every collected object gets the same zero-damage Shot hit with no owner.
				damageable.Hit(0, HitType.Shot, Owner.none);
			}
		}
	}
}
