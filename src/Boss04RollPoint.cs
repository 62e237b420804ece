/*
 * A point in a set of roll positions linked to horizontal and vertical neighbours. Its world
 * position is cached at Awake. A random neighbour is drawn uniformly from the chosen list, which
 * must be non-empty.
 */
using UnityEngine;

public class Boss04RollPoint : MonoBehaviour
{
	public Boss04RollPoint[] horizontalNeighbourPoints;
	public Boss04RollPoint[] verticalNeighbourPoints;

	[HideInInspector] public Vector3 position;


	private void Awake()
	{
		position = transform.position;
	}

	public Boss04RollPoint GetRandomNeighbour(bool horizontal)
    {
		if (horizontal)
			return horizontalNeighbourPoints[Random.Range(0, horizontalNeighbourPoints.Length)];

		return verticalNeighbourPoints[Random.Range(0, verticalNeighbourPoints.Length)];
	}

    private void OnDrawGizmosSelected()
    {
		Gizmos.color = Color.red;
		Gizmos.DrawWireCube(transform.position, new Vector3(0.25f, 0.25f, 0.25f));
	}
}
