/*
 * Spins the cannon about its z axis at rotationSpeed degrees per second.
 */
using UnityEngine;

public class MobCannonMovementRotation : MobCannonMovement
{
    [SerializeField]
    float rotationSpeed;

    public override void DoUpdate()
    {
        trsf.Rotate(new Vector3(0.0f, 0.0f, rotationSpeed) * Time.deltaTime);
    }
}
