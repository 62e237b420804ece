/*
 * Swings the cannon's local rotation around baseRotation along a sine wave.
 */
using UnityEngine;

public class MobCannonMovementOscillation : MobCannonMovement
{
    [SerializeField]
    Vector3 baseRotation;

    [SerializeField]
    Vector3 amplitudes;

    [SerializeField]
    float frequency;

    [SerializeField]
    float phase;

    public override void DoUpdate()
    {
        // frequency is in radians per second. With amplitudes z = 30, frequency π and phase 0, the
        // z angle swings between baseRotation.z − 30 and baseRotation.z + 30 over a 2 s period.
        // Time.time is shared, so cannons with equal settings move in step.
        Vector3 angles = amplitudes * Mathf.Sin(frequency * Time.time + phase);
        trsf.localRotation = Quaternion.Euler(baseRotation + angles);
    }
}
