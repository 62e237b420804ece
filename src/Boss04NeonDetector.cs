/*
 * While this activable is on and not yet triggered, it casts a ray along its up axis every frame.
 * The first hit calls the boss's HitShield and, half a second later, sets every commutator to the
 * opposite of onStat. SetInitialStat rearms it.
 */
using UnityEngine;
using System.Collections;

public class Boss04NeonDetector : ActivableBase
{
	[SerializeField] private Boss04 boss = null;
	[SerializeField] private LayerMask layerMask = 0;
	[SerializeField] private float rayDistance = 0f;

	private RaycastHit2D[] hit;
	private Transform trsf;
	private bool hitted;


	private void Awake()
	{
		trsf = transform;
		hit = new RaycastHit2D[1];
	}

	public override void SetInitialStat(ActivationType activationType)
	{
		base.SetInitialStat(activationType);
		hitted = false;
	}

	private void Update()
	{
		if (!Application.isPlaying)
			return;

		if (onStat != currentStat)
			return;

		if (hitted)
			return;

		int hits = Physics2D.RaycastNonAlloc(trsf.position, trsf.up, hit, rayDistance, layerMask, -10f, 10f);
		if (hits > 0)
		{
			hitted = true;
			boss.HitShield();
			StartCoroutine(DeactivateCommutatorCoroutine());
		}
	}

	private IEnumerator DeactivateCommutatorCoroutine()
	{
		yield return new WaitForSeconds(0.5f);
		for (int i = 0; i < commutators.Count; i++)
		{
			commutators[i].SetStat(!onStat, false, false);
		}
	}
}
