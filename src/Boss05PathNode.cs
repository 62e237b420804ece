/*
 * Marks a path endpoint on one arena side, links to the nodes a path can end on, and shows as a
 * yellow wire sphere in the editor.
 */
using UnityEngine;

public class Boss05PathNode : MonoBehaviour
{
	private void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere(base.transform.position, 0.5f);
	}

	public Boss05PathNode.PathNodeSide pathNodeSide;

	public Transform trsf;

	public Boss05PathNode neighbour;

	public Boss05PathNode[] opposite;

	public Boss05PathNode[] closeSide;

	public Boss05PathNode[] farSide;

	public enum PathNodeSide
	{
		top,
		bottom,
		right,
		left
	}
}
