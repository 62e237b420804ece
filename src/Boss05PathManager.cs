/*
 * Builds the three-point curves the snake follows between edge nodes and picks random starting
 * nodes. Each CreatePath method takes an end node from the start node's link arrays and places a
 * jittered middle control point. EvaluatePath reads the curve for t from 0 to 1 through nested
 * lerps. Initialize must run before PickRandomPathNodeExcludeSide, because it fills the array that
 * method shuffles.
 */
using System;
using UnityEngine;

public class Boss05PathManager : MonoBehaviour
{
	public void Initialize()
	{
		// Eight of the ten node fields go into the random pool; bottomLeftCenter and
		// bottomRightRight are never returned by PickRandomPathNodeExcludeSide.
		this.pathNodes = new Boss05PathNode[]
		{
			this.topLeft,
			this.topRight,
			this.bottomLeft,
			this.bottomRight,
			this.leftTop,
			this.leftBottom,
			this.rightTop,
			this.rightBottom
		};
	}

	public static Boss05PathManager.Path CreatePath0(Boss05PathNode startingNode, Vector2 randomMiddle)
	{
		// Always takes the second farSide entry, so every start node used here needs at least two.
		Boss05PathNode endNode = startingNode.farSide[1];
		Vector3 middle = new Vector3(0f, 0f, 0f);
		// For top or bottom starts, the control point keeps the start's x pushed outward by up to
		// randomMiddle.x, with y at the end node's y ±randomMiddle.y. A start x of -3 with
		// randomMiddle.x 2 gives a middle x between -5 and -3.
		if (startingNode.pathNodeSide == Boss05PathNode.PathNodeSide.bottom || startingNode.pathNodeSide == Boss05PathNode.PathNodeSide.top)
		{
			middle.x = startingNode.trsf.localPosition.x;
			middle.y = endNode.trsf.localPosition.y + UnityEngine.Random.Range(-randomMiddle.y, randomMiddle.y);
			if (middle.x < 0f)
			{
				middle.x = middle.x - UnityEngine.Random.Range(0f, randomMiddle.x);
			}
			else
			{
				middle.x = middle.x + UnityEngine.Random.Range(0f, randomMiddle.x);
			}
		}
		else
		{
			// Left and right starts mirror the case above with the axes swapped.
			middle.x = endNode.trsf.localPosition.x + UnityEngine.Random.Range(-randomMiddle.x, randomMiddle.x);
			middle.y = startingNode.trsf.localPosition.y;
			if (middle.y < 0f)
			{
				middle.y = middle.y - UnityEngine.Random.Range(0f, randomMiddle.y);
			}
			else
			{
				middle.y = middle.y + UnityEngine.Random.Range(0f, randomMiddle.y);
			}
		}
		return new Boss05PathManager.Path
		{
			start = startingNode.trsf.localPosition,
			middle = middle,
			end = endNode.trsf.position,
			random = RandomUtilities.RandomBool(),
			startingNode = startingNode,
			endingNode = endNode
		};
	}

	public static Boss05PathManager.Path CreatePath1(Boss05PathNode startingNode, Vector2 randomMiddle)
	{
		// Integer Random.Range excludes its maximum, so this picks opposite[0] or opposite[1].
		Boss05PathNode endNode = startingNode.opposite[UnityEngine.Random.Range(0, 2)];
		Vector3 middle = new Vector3(0f, 0f, 0f);
		// The control point's x stays 0. Its y moves from the start's y toward zero by
		// randomMiddle.x to randomMiddle.y, so y 7 with (3,5) gives a middle y between 2 and 4.
		middle.y = startingNode.trsf.localPosition.y;
		if (middle.y < 0f)
		{
			middle.y = middle.y + UnityEngine.Random.Range(randomMiddle.x, randomMiddle.y);
		}
		else
		{
			middle.y = middle.y - UnityEngine.Random.Range(randomMiddle.x, randomMiddle.y);
		}
		return new Boss05PathManager.Path
		{
			start = startingNode.trsf.localPosition,
			middle = middle,
			end = endNode.trsf.position,
			random = RandomUtilities.RandomBool(),
			startingNode = startingNode,
			endingNode = endNode
		};
	}

	public static Boss05PathManager.Path CreatePath2(Boss05PathNode startingNode, Vector2 randomMiddle)
	{
		Boss05PathNode neighbour = startingNode.neighbour;
		Vector3 middle = new Vector3(0f, 0f, 0f);
		// The control point sits at a fixed coordinate on the axis facing away from the start side
		// (±12 in y, ±9 in x), jittered on the other axis. The curve ends at the start's
		// neighbour.
		if (startingNode.pathNodeSide == Boss05PathNode.PathNodeSide.bottom)
		{
			middle.y = 12f;
			middle.x = UnityEngine.Random.Range(-randomMiddle.x, randomMiddle.x);
		}
		else if (startingNode.pathNodeSide == Boss05PathNode.PathNodeSide.top)
		{
			middle.y = -12f;
			middle.x = UnityEngine.Random.Range(-randomMiddle.x, randomMiddle.x);
		}
		else if (startingNode.pathNodeSide == Boss05PathNode.PathNodeSide.left)
		{
			middle.x = 9f;
			middle.y = UnityEngine.Random.Range(-randomMiddle.y, randomMiddle.y);
		}
		else
		{
			middle.x = -9f;
			middle.y = UnityEngine.Random.Range(-randomMiddle.y, randomMiddle.y);
		}
		return new Boss05PathManager.Path
		{
			start = startingNode.trsf.localPosition,
			middle = middle,
			end = neighbour.trsf.position,
			random = RandomUtilities.RandomBool(),
			startingNode = startingNode,
			endingNode = neighbour
		};
	}

	/// <summary>
	/// Repeated lerping gives a quadratic Bézier curve. t 0 is start, t 1 is end, and t 0.5 is
	/// 0.25·start + 0.5·middle + 0.25·end.
	/// </summary>
	public static Vector3 EvaluatePath(Boss05PathManager.Path path, float t)
	{
		Vector3 startMiddlePoint = Vector3.Lerp(path.start, path.middle, t);
		Vector3 middleEndPoint = Vector3.Lerp(path.middle, path.end, t);
		return Vector3.Lerp(startMiddlePoint, middleEndPoint, t);
	}

	public Boss05PathNode PickRandomPathNodeExcludeSide(Boss05PathNode.PathNodeSide pathNodeSide)
	{
		// The shuffle reorders the stored array for later calls as well. Null comes back only if
		// every pooled node is on the excluded side.
		this.ShuffleArray<Boss05PathNode>(this.pathNodes);
		for (int i = 0; i < this.pathNodes.Length; i++)
		{
			if (this.pathNodes[i].pathNodeSide != pathNodeSide)
			{
				return this.pathNodes[i];
			}
		}
		return null;
	}

	private void ShuffleArray<T>(T[] array)
	{
		int arrayLength = array.Length;
		for (int j = 0; j < arrayLength; j++)
		{
			// Swaps slot j with a random index from j to length-1. Integer Random.Range excludes
			// its maximum, so this is a uniform Fisher–Yates shuffle.
			int randomIndex = j + UnityEngine.Random.Range(0, arrayLength - j);
			T randomElement = array[randomIndex];
			array[randomIndex] = array[j];
			array[j] = randomElement;
		}
	}

	public Boss05PathNode topLeft;

	public Boss05PathNode topRight;

	public Boss05PathNode bottomLeft;

	public Boss05PathNode bottomRight;

	public Boss05PathNode bottomLeftCenter;

	public Boss05PathNode bottomRightRight;

	public Boss05PathNode leftTop;

	public Boss05PathNode leftBottom;

	public Boss05PathNode rightTop;

	public Boss05PathNode rightBottom;

	private Boss05PathNode[] pathNodes;

	public class Path
	{
		public Vector3 start;

		public Vector3 end;

		public Vector3 middle;

		public Boss05PathNode startingNode;

		public Boss05PathNode endingNode;

		/// <summary>
		/// Coin flip made at path creation. The snake reads it in phase 0 to choose between paired
		/// weapon indices.
		/// </summary>
		public bool random;
	}
}
