/*
 * Runs a boss made of two modules. Initialize adds the life each module returns into the boss
 * total, and Enable shows both modules. SpawnCoroutine moves the modules to a start point, fades
 * their lights in, makes them vulnerable, then starts one movement loop per module. Each loop
 * moves its module back and forth between targetPosition and its mirror across x = 0, with one
 * module starting on each side. A loop ends once its module's isActive turns false, which the
 * module does when it starts to die. ResetBoss stops the loops and sends both modules back to the
 * start position.
 */
using System.Collections;
using UnityEngine;

public class Boss00 : BossBase
{
    #region Enclosures

    [Space]
    [Header("Referencies")]

    [SerializeField]
    private Boss00Module boss00Module1;
    [SerializeField]
    private Boss00Module boss00Module2;

    [Space]
    [Header("Spawn Animation")]

    [SerializeField]
    private float goToBeginPositionDuration;

    [SerializeField]
    private Vector2 beginPosition;

    [SerializeField]
    private float lightsActivationDuration;

    [SerializeField]
    private float waitBeforeMove;

    [Space]
    [Header("Move Parameters")]

    [SerializeField]
    private float moveDurationBase;

    [SerializeField]
    private float stopDurationBase;

    [SerializeField]
    private Vector2 targetPosition;

    private float moveDuration;
    private float stopDuration;

    [Space]
    [Header("Animation Curves")]

    public AnimationCurve smoothCurve;

    #endregion

    #region Methods

    #region Core

    public override void Initialize()
    {
        base.Initialize();

        // Cleared first so that calling Initialize again does not add the module lives onto an
        // earlier total.
        totalLife = 0;
        totalLife += boss00Module1.Initialize(this, startPosition, true);
        totalLife += boss00Module2.Initialize(this, startPosition, false);

        currentLife = totalLife;
        // The working durations are copied from the serialized base values; each movement loop
        // reads them once, when it builds its wait.
        moveDuration = moveDurationBase;
        stopDuration = stopDurationBase;
    }

    public override void Enable()
    {
        base.Enable();
        boss00Module1.Enable();
        boss00Module2.Enable();

        UpdateBossLifeGauge(0);
    }

    public override void ResetBoss()
    {
        base.ResetBoss();
        // This stops only this object's spawn and movement coroutines; each module's own
        // coroutines are stopped by ResetModule.
        StopAllCoroutines();

        boss00Module1.ResetModule(startPosition);
        boss00Module2.ResetModule(startPosition);

        currentLife = totalLife;
    }

    #endregion

    #region Coroutines

    protected override IEnumerator SpawnCoroutine()
    {
        yield return new WaitForSeconds(waitBeforeSpawn);
        boss00Module1.MoveToTarget(beginPosition, goToBeginPositionDuration);
        // The second module is initialized with phase false, so it sits shifted by switchoffset,
        // and its begin point gets the same shift.
        boss00Module2.MoveToTarget(beginPosition + new Vector2(switchoffset.x, switchoffset.y), goToBeginPositionDuration);

        yield return new WaitForSeconds(goToBeginPositionDuration);
        boss00Module1.ActivateLights(true, lightsActivationDuration);
        boss00Module2.ActivateLights(true, lightsActivationDuration);

        yield return new WaitForSeconds(waitBeforeMove);
        // Until this point Hit ignores damage and only plays the invulnerable sound.
        boss00Module1.vulnerable = true;
        boss00Module2.vulnerable = true;
        StartCoroutine(MoveModuleCoroutine(boss00Module1, true));
        StartCoroutine(MoveModuleCoroutine(boss00Module2, false));
    }

    /// <summary>
    /// inOut picks which side the module visits first: true starts at targetPosition, false at its
    /// mirror.
    /// </summary>
    private IEnumerator MoveModuleCoroutine(Boss00Module bm, bool inOut)
    {
        bm.Shoot();

        Vector2 t1 = targetPosition;
        // Mirror of the target across x = 0: a target of (3, 2) gives t1 = (3, 2) and t2 = (-3,
        // 2).
        Vector2 t2 = new Vector2(-targetPosition.x, targetPosition.y);

        // MoveToTarget does not block, so one wait has to cover both the move and the pause after
        // it.
        WaitForSeconds waitMove = new WaitForSeconds(moveDuration + stopDuration);

        while (bm.isActive)
        {
            if (bm.lastOne)
            {
                // Once the other module has died, this module moves in half the time: with move 2
                // and stop 1, the wait drops from 3 s to 2 s.
                waitMove = new WaitForSeconds(moveDuration / 2 + stopDuration);
            }

            Vector2 switchoffsetL;
            // switchStat true means the unshifted position and false means shifted by
            // switchoffset, matching how the module is placed in Initialize.
            if (bm.switchStat)
            {
                //offset = 0
                switchoffsetL = new Vector2(0,0);
            }
            else
            {
                //offset = switchoffset
                switchoffsetL = new Vector2(switchoffset.x, switchoffset.y);
            }


            if (inOut)
            {
                if (bm.lastOne)
                {
                    bm.MoveToTarget(t1 + switchoffsetL, moveDuration / 2);
                }
                else
                {
                    bm.MoveToTarget(t1 + switchoffsetL, moveDuration);
                }
            }
            else
            {
                if (bm.lastOne)
                {
                    bm.MoveToTarget(t2 + switchoffsetL, moveDuration / 2);
                }
                else
                {
                    bm.MoveToTarget(t2 + switchoffsetL, moveDuration);
                }
            }

            // Flipped on every pass so that the module alternates between the two sides.
            inOut = !inOut;

            if (bm.isActive)
            {
                yield return waitMove;
            }
        }
    }

    #endregion

    #endregion
}
