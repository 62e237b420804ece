/*
 * Controls two vertical and two horizontal laser ramps for one side of the boss. SetDuration
 * derives the time for each pattern from the loop count and difficulty. The pattern coroutines
 * tell each ramp to move, or to move and fire, and then poll CheckIfShootingOrMoving until every
 * ramp in the group is idle, so callers can await a pattern and chain the next one.
 */
using UnityEngine;
using System.Collections;

public class Boss06Phase1LaserGroup : MonoBehaviour
{
    /// <summary>
    /// The loops below always use indices 0 and 1, so each array needs at least two ramps.
    /// </summary>
    [SerializeField] private Boss06Phase1LaserRamp[] lasersV,lasersH;
    /// <summary>
    /// x is the duration at the first loop and y the duration once the loop count reaches
    /// maxDifficultyIcreaseCount.
    /// </summary>
    [SerializeField] private Vector2 baseDuration;
    [SerializeField] private int maxDifficultyIcreaseCount;

    private float duration;

    public void Initialize()
    {
        for(int i=0; i<2; i++)
        {
            lasersV[i].Initialize();
            lasersH[i].Initialize();
        }
        SetInitvalues();
    }

    public void ResetLaserGroup()
    {
        for (int i = 0; i < 2; i++)
        {
            lasersV[i].ResetLaserRamp();
            lasersH[i].ResetLaserRamp();
        }

        SetInitvalues();

        // Stops coroutines started on this group, such as ramp spawns, before the next run.
        StopAllCoroutines();
    }

    private void SetInitvalues()
    {
        SetDuration(0);
    }

    public void SetDuration(int loops)
    {
        // Loop 0 and loop 1 both map to 0. With baseDuration (4,2) and a maximum of 4, loop 3
        // gives 2/4 = 0.5, so the duration is 3 divided by difficultyFactor3.
        loops = Mathf.Clamp(loops - 1, 0, maxDifficultyIcreaseCount);
        duration = Mathf.Lerp(baseDuration.x, baseDuration.y, (float)loops / maxDifficultyIcreaseCount) / GameManager.instance.difficultyFactor3;
    }

    public IEnumerator SpawnLaserVCoroutine()
    {
        for (int i = 0; i < 2; i++)
        {
            // Ramps spawn one after the other, and each spawn finishes before the next begins.
            yield return StartCoroutine(lasersV[i].SpawnCoroutine());
        }
    }
    public IEnumerator SpawnLaserHCoroutine()
    {
        for (int i = 0; i < 2; i++)
        {
            yield return StartCoroutine(lasersH[i].SpawnCoroutine());
        }
    }

    public void DeactivateLasers()
    {
        for (int i = 0; i < 2; i++)
        {
            // Only ramps that are active are told to deactivate.
            if(lasersV[i].isActive) StartCoroutine(lasersV[i].DeactivateCoroutine());
            if (lasersH[i].isActive) StartCoroutine(lasersH[i].DeactivateCoroutine());
        }
    }

    public bool CheckIfShootingOrMoving()
    {
        for (int i = 0; i < 2; i++)
        {
            Boss06Phase1LaserRamp lH = lasersH[i], lV = lasersV[i];
            // Returns true if any ramp in the group is moving or shooting.
            if (lH.isMoving || lH.isShooting) return true;
            if (lV.isMoving || lV.isShooting) return true;
        }
        return false;
    }

    public enum PatternType
    {
        Vertical,
        Horizontal,
        Both
    }

    public IEnumerator PatternCoroutine(int loops, PatternType patternType, int indexV, int indexH)
    {
        if(patternType == PatternType.Vertical)
        {
            for(int i=0; i < loops; i++)
            {
                // Only the last pass sends stopLaser as true; earlier passes send false.
                if(i >= loops - 1)
                {
                    PatternV(duration, true, indexV);
                }
                else
                {
                    PatternV(duration, false, indexV);
                }
                
                // The next pass starts only when every ramp in the group, not only the ramps used
                // by this pattern, is idle.
                while (CheckIfShootingOrMoving())
                {
                    yield return null;
                }
            }
        }
        else if (patternType == PatternType.Horizontal)
        {
            for (int i = 0; i < loops; i++)
            {
                if (i >= loops - 1)
                {
                    PatternH(duration, true, indexH);
                }
                else
                {
                    PatternH(duration, false, indexH);
                }

                while (CheckIfShootingOrMoving())
                {
                    yield return null;
                }
            }
        }
        else if (patternType == PatternType.Both)
        {
            for (int i = 0; i < loops; i++)
            {
                if (i >= loops - 1)
                {
                    // Horizontal and vertical orders go out in the same frame, and both axes are
                    // awaited together.
                    PatternH(duration, true, indexH);
                    PatternV(duration, true, indexV);
                }
                else
                {
                    PatternH(duration, false, indexH);
                    PatternV(duration, false, indexV);
                }

                while (CheckIfShootingOrMoving())
                {
                    yield return null;
                }
            }
        }
    }

    public IEnumerator PatternCoroutine2(bool moveOnly)
    {
        // With moveOnly true the cannons only move; with it false they move and fire.
        if (moveOnly)
        {
            for (int i = 0; i < 2; i++)
            {
                lasersV[i].MoveCannon(duration);
                lasersH[i].MoveCannon(duration);
            }
        }
        else
        {
            for (int i = 0; i < 2; i++)
            {
                // Every cannon that fires here sends stopLaser as true.
                lasersV[i].MoveCannonAndFire(duration, true);
                lasersH[i].MoveCannonAndFire(duration, true);
            }
        }

        while (CheckIfShootingOrMoving())
        {
            yield return null;
        }
    }

    private void PatternV(float duration, bool stopLaser, int index)
    {
        // A negative index makes both cannons fire. Otherwise only the cannon at the given index
        // fires and the other only moves, for example index 1 fires lasersV[1] and moves
        // lasersV[0].
        if(index < 0)
        {
            for (int i = 0; i < 2; i++)
            {
                lasersV[i].MoveCannonAndFire(duration, stopLaser);
            }
        }
        else
        {
            for (int i = 0; i < 2; i++)
            {
                if (i == index)
                {
                    lasersV[i].MoveCannonAndFire(duration, stopLaser);
                }
                else
                {
                    lasersV[i].MoveCannon(duration);
                }
            }
        }
        
    }
    /// <summary>
    /// Uses the same index rules as PatternV, applied to the horizontal ramps.
    /// </summary>
    private void PatternH(float duration, bool stopLaser, int index)
    {
        if (index < 0)
        {
            for (int i = 0; i < 2; i++)
            {
                lasersH[i].MoveCannonAndFire(duration, stopLaser);
            }
        }
        else
        {
            for (int i = 0; i < 2; i++)
            {
                if (i == index)
                {
                    lasersH[i].MoveCannonAndFire(duration, stopLaser);
                }
                else
                {
                    lasersH[i].MoveCannon(duration);
                }
            }
        }
    }
}
