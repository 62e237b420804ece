/*
 * On each physics step, enables the box collider only while forward has a dot product above 0.1
 * with world +Z. OnDisable turns the collider off.
 */
using UnityEngine;

public class FixBoss04FaceColliderBug : MonoBehaviour
{
	[SerializeField] private BoxCollider2D boxCollider2D = null;

	private Vector3 worldZ = new Vector3(0f, 0f, 1f);
	private Transform trsf;


	private void Awake()
	{
		trsf = transform;
	}

	private void OnDisable()
    {
		boxCollider2D.enabled = false;
    }

	private void FixedUpdate()
	{
		if (Vector3.Dot(trsf.forward, worldZ) > 0.1f)
			boxCollider2D.enabled = true;
		else
			boxCollider2D.enabled = false;
	}
}
