/*
 * Difficulty-gated level weapon that aims at a player and fires only while one is within range.
 * Enable arms the weapon without shooting, and each physics step then picks a target, turns
 * lookTransform toward it and starts or stops fire.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class EnvironmentWeaponShootTowardPlayer : EnvironmentWeapon
{
    [SerializeField]
    private Transform lookTransform;
    [SerializeField]
    private float range;

    private PlayerManager target;
    private TargetFinder targetFinder;
    private bool switchStat;
    private float sqrRange;

    public override void Initialize()
    {
        base.Initialize();
        targetFinder = GameManager.instance.targetFinder;
        // Stored squared so the range test avoids a square root; a range of 3 gives 9.
        sqrRange = range * range;
    }

    public override void Enable()
    {
        if (MainManager.instance.difficulty < difficulty) return;
        target = null;
        // Sampled once per Enable from this weapon's x position, then used for every target
        // lookup.
        switchStat = PlayersSwitchManager.GetSwitchStatFromPosition(lookTransform.position.x);
        weapon.Enable();
    }

    private void FixedUpdate()
    {
        // The target is looked up again every step, so it can change as players move.
        target = targetFinder.GetTargetPlayer(lookTransform.position, switchStat);
        if (target != null)
        {
            Vector3 toTarget = target.trsf.localPosition - lookTransform.position;
            if (toTarget.sqrMagnitude < sqrRange)
            {
                // Pointing the transform's forward axis along the offset aims the weapon.
                lookTransform.forward = toTarget;
                weapon.Shoot();
            }
            else
            {
                weapon.StopShoot();
            }
        }
        else
        {
            weapon.StopShoot();
        }
    }
}
