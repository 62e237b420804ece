/*
 * Tilts the ship's visual transform around its Y axis in proportion to the rigidbody's horizontal
 * velocity, easing toward that lean every frame, and can add a full 360-degree spin. Update adds
 * the eased lean and the current roll angle into one local rotation, so the roll coroutine only
 * has to write barrelRollAngle.
 */
using System.Collections;
using UnityEngine;

public class PlayerSkinMovement : MonoBehaviour
{
    [SerializeField] private float leanRotationAmount;
    [SerializeField] private float leanRotationSmooth;
    [SerializeField] private float barrelRollDuration;
    [SerializeField] private AnimationCurve barrelRollAnimationCurve;

    private Transform trsf;

    private Rigidbody2D rgdBody;

    private float leanRotationFactor;

    public float barrelRollAngle=0;
    Coroutine barrelRollCoroutine = null;

    /// <summary>
    /// Must run before the first Update, which reads rgdBody and trsf without checks. The transform
    /// passed in is the one rotated, not this component's own.
    /// </summary>
    public void Initialize(PlayerManager playerManager, Transform transform)
    {
        rgdBody = playerManager.playerShipController.rgdBody2D;
        leanRotationFactor = 0;
        barrelRollAngle = 0;
        trsf = transform; 
    }

    private void Update()
    {
        float currentVelX = rgdBody.velocity.x;

        // Clamp the velocity to avoid over extension
        float boundedVelocity = Mathf.Clamp(currentVelX, -15, 15);

        // Lerp the rotation toward the direction of the input
        leanRotationFactor = Mathf.LerpUnclamped(leanRotationFactor, leanRotationAmount * boundedVelocity, Time.deltaTime * leanRotationSmooth);
        
        //apply local rotation
        trsf.localRotation = Quaternion.Euler(0, leanRotationFactor + barrelRollAngle, 0);
    }

    public void DoABarrelRoll()
    {
        // Stopping a running roll before starting a new one makes a second request restart from 0
        // rather than leave two coroutines writing barrelRollAngle.
        if (barrelRollCoroutine != null)
            StopCoroutine(barrelRollCoroutine);

        barrelRollCoroutine = StartCoroutine(BarrelRollCoroutine()); 
    }

    IEnumerator BarrelRollCoroutine()
    {
        float barrelRollTargetAngle;

        // The spin follows the current lean: a lean of zero or more rolls to +360, a negative lean
        // rolls to -360.
        if (leanRotationFactor >= 0)
        {
            barrelRollTargetAngle = 360;
        }
        else
        {
            barrelRollTargetAngle = -360;
        }

        float lerpValue = 0f;

        while (lerpValue < 1)
        {
            // The curve maps progress to a share of the full turn; LerpUnclamped lets curve values
            // above 1 overshoot, so 1.1 gives 396 degrees on a +360 roll.
            barrelRollAngle = Mathf.LerpUnclamped(0, barrelRollTargetAngle, barrelRollAnimationCurve.Evaluate(lerpValue));
            yield return null;
            // Progress grows after the yield, so the first frame shows curve(0). With
            // barrelRollDuration 0.5 at 60 fps each frame adds about 0.033, so the roll lasts
            // about 30 frames.
            lerpValue += Time.deltaTime / barrelRollDuration;
        }

        // Resetting to 0 is seamless because 360 and 0 look the same, and clearing the handle
        // means the next DoABarrelRoll has nothing to stop.
        barrelRollAngle = 0; 
        barrelRollCoroutine = null;
    }
}
