/*
 * Builds a 7 by 8 grid of tile cells spaced 2 units apart and plays attack patterns across it as
 * coroutines. A position is snapped to a cell index. A pattern coroutine then activates cells
 * outward from it step by step, either in rings along the given directions or as a square spiral,
 * waiting a difficulty-scaled delay between steps. Several patterns can run at once, and the cells
 * merge overlapping activations themselves. Initialize must run before the other calls, and
 * DisableCells halts all running patterns.
 */
using System.Collections;
using UnityEngine;

public class Boss06Phase2GridManager : MonoBehaviour
{
    [SerializeField] private Boss06Phase2GridCell gridCell;
    private static int colLenght = 7;
    private static int rowLenght = 8;
    private static Vector3 minPosition = new Vector3(-6, -7, 0);
    /// <summary>
    /// Indexed [column, row]. Column i sits at x = -6 + 2i and row j at y = -7 + 2j, so the grid
    /// spans -6..6 by -7..7 in local space.
    /// </summary>
    private Boss06Phase2GridCell[,] gridCells = new Boss06Phase2GridCell[colLenght, rowLenght];

    /// <summary>
    /// Integer cell offset. Both operators work component-wise and are used to step a direction
    /// outward.
    /// </summary>
    [System.Serializable]
    public struct int2
    {
        public int x;
        public int y;

        public static int2 operator +(int2 a, int2 b)
        {
            int2 c = a;
            c.x += b.x;
            c.y += b.y;
            return c;
        }

        public static int2 operator *(int2 a, int b)
        {
            int2 c = a;
            c.x *= b;
            c.y *= b;
            return c;
        }
    }

    public enum PatternType
    {
        Standard,
        Spiral
    }

    /// <summary>
    /// Directions are cell steps. maxDistance counts rings for Standard and cells for Spiral.
    /// expand widens axis directions into lines, and delay is divided by the difficulty factor.
    /// </summary>
    [System.Serializable]
    public struct Pattern
    {
        public PatternType patternType;
        public int2[] directions;
        public float energy;
        public float scaleIncreaseDuration;
        public float delay;
        public int maxDistance;
        public bool expand;
        public bool activateCenterCell;
    }

    public void Initialize()
    {
        Transform trsf = transform;
        Vector3 tmpPosition = minPosition;

        for (int i = 0; i < colLenght; i++)
        {
            for (int j = 0; j < rowLenght; j++)
            {
                gridCells[i, j] = Instantiate(gridCell, trsf);
                gridCells[i, j].Initialize(tmpPosition);
                tmpPosition.y += 2;
            }
            tmpPosition.y = -7;
            tmpPosition.x += 2;
        }

        // The grid starts hidden, and Enable shows it. Cells only appear once a pattern activates
        // them.
        gameObject.SetActive(false);
    }

    public void Enable()
    {
        gameObject.SetActive(true);
    }

    public void ResetGrid()
    {
        gameObject.SetActive(false);

        for (int i = 0; i < colLenght; i++)
        {
            for (int j = 0; j < rowLenght; j++)
            {
                gridCells[i, j].ResetCell();
            }
        }
    }

    public void DisableCells()
    {
        // Stopping coroutines first keeps pending pattern steps from activating cells after they
        // are disabled.
        StopAllCoroutines();

        for (int i = 0; i < colLenght; i++)
        {
            for (int j = 0; j < rowLenght; j++)
            {
                gridCells[i, j].DisableCell();
            }
        }
    }

    public void ActivatePatternAtPosition(Vector3 position, Pattern pattern)
    {
        int2 cell = GetCellIndexAtPosition(position);
        StartCoroutine(ExcecutePatternCoroutine(pattern, cell));
    }

    private Boss06Phase2GridCell GetCellAtPosition(Vector3 position)
    {
        int2 cell = GetCellIndexAtPosition(position);
        if (CheckIfPositionIsValid(cell))
        {
            return gridCells[cell.x, cell.y];
        }

        return null;
    }

    private int2 GetCellIndexAtPosition(Vector3 position)
    {
        // Rounds to the nearest unit, removes the grid origin and halves. For example, (1.2, 0.4)
        // becomes (1, 0), then (7, 7), then cell (3, 3). Integer division truncates toward zero,
        // so an offset of -1 still maps to index 0.
        int2 cell;
        cell.x = Mathf.RoundToInt(position.x);
        cell.y = Mathf.RoundToInt(position.y);

        cell.x -= (int)minPosition.x;
        cell.x /= 2;
        cell.y -= (int)minPosition.y;
        cell.y /= 2;

        return cell;
    }

    public Vector3 GetCellPosition(int2 cell)
    {
        // No bounds check here: cell must be a valid index.
        return gridCells[cell.x, cell.y].GetWorldPosition();
    }

    private IEnumerator ExcecutePatternCoroutine(Pattern pattern, int2 position)
    {
        if (!CheckIfPositionIsValid(position))
        {
            yield break;
        }

        // A difficultyFactor2 of 2 halves each step's delay.
        WaitForSeconds wait = new WaitForSeconds(pattern.delay / GameManager.instance.difficultyFactor2);

        if (pattern.activateCenterCell)
        {
            gridCells[position.x, position.y].Activate(pattern.energy, pattern.scaleIncreaseDuration);
            yield return wait;
        }

        int lenght;

        if (pattern.patternType == PatternType.Standard)
        {
            lenght = pattern.directions.Length;
            for (int i = 0; i < pattern.maxDistance; i++)
            {
                for (int j = 0; j < lenght; j++)
                {
                    if (pattern.expand)
                    {
                        // Diagonal directions activate a single cell at distance i + 1.
                        if (pattern.directions[j].x != 0 && pattern.directions[j].y != 0)
                        {
                            int2 currentPosition = position + (pattern.directions[j] * (i + 1));
                            if (CheckIfPositionIsValid(currentPosition))
                            {
                                gridCells[currentPosition.x, currentPosition.y].Activate(pattern.energy,
                                    pattern.scaleIncreaseDuration);
                            }
                        }
                        else
                        {
                            // Axis directions activate a line of 1 + 2i cells across the
                            // direction, centred on the cell at distance i + 1. For example,
                            // direction (1, 0) with i = 1 hits x + 2 at y - 1, y and y + 1. With
                            // all four axis and four diagonal unit directions, each step fills a
                            // full square ring.
                            int positionsCount = 1 + i * 2;
                            int halfPositionsCountFloored = Mathf.FloorToInt(positionsCount / 2f);
                            int2 startPosition = position + (pattern.directions[j] * (i + 1));
                            for (int k = 0; k < positionsCount; k++)
                            {
                                int2 currentPosition = startPosition;
                                int offset = k - halfPositionsCountFloored;
                                if (pattern.directions[j].x == 0)
                                {
                                    currentPosition.x += offset;
                                }

                                if (pattern.directions[j].y == 0)
                                {
                                    currentPosition.y += offset;
                                }

                                // Cells off the grid are skipped, but the ring keeps going.
                                if (CheckIfPositionIsValid(currentPosition))
                                {
                                    gridCells[currentPosition.x, currentPosition.y].Activate(pattern.energy,
                                        pattern.scaleIncreaseDuration);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Without expand, each direction hits one cell per step.
                        int2 currentPosition = position + (pattern.directions[j] * (i + 1));
                        if (CheckIfPositionIsValid(currentPosition))
                        {
                            gridCells[currentPosition.x, currentPosition.y].Activate(pattern.energy,
                                pattern.scaleIncreaseDuration);
                        }
                    }
                }

                yield return wait;
            }
        }
        else
        {
            // Here lenght is the index of the current direction.
            lenght = 0;
            // The threshold grows by 0.5 after each turn, so run lengths go 1, 1, 2, 2, 3, 3. This
            // gives a square spiral when the directions are successive right-angle turns.
            float changeDirectionStep = 0.5f;
            int spiralStep = 0;
            int2 previousPosition = position;
            for (int i = 0; i < pattern.maxDistance; i++)
            {
                previousPosition += pattern.directions[lenght];
                if (CheckIfPositionIsValid(previousPosition))
                {
                    gridCells[previousPosition.x, previousPosition.y].Activate(pattern.energy,
                        pattern.scaleIncreaseDuration);
                    spiralStep++;
                    if (spiralStep >= changeDirectionStep)
                    {
                        changeDirectionStep += 0.5f;
                        spiralStep = 0;
                        lenght = (lenght + 1) % pattern.directions.Length;
                    }
                }
                else
                {
                    // The spiral ends at the first cell off the grid rather than skipping it.
                    yield break;
                }

                yield return wait;
            }
        }
    }

    private bool CheckIfPositionIsValid(int2 position)
    {
        return position.x >= 0 && position.x < colLenght && position.y >= 0 && position.y < rowLenght;
    }
}
