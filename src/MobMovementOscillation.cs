/*
 * Moves a mob along a drifting anchor point plus two sine offsets, one along its right axis and
 * one along its up axis, all scaled by the acceleration ramp. Enable captures the anchor, heading
 * and amplitude vectors from the current transform. Each physics step advances the anchor by
 * heading times speed minus the level scroll, advances the timer, and places the body with
 * MovePosition. An optional secondary sine modulates each phase, and the body can turn toward its
 * apparent motion.
 */
using UnityEngine;

public class MobMovementOscillation : MobMovementBase, IFixedUpdatable {
    
    /// <summary>
    /// x and y are the amplitudes along the right and up axes; z is a common multiplier applied to
    /// both.
    /// </summary>
    public Vector3 oscillationAmplitudes;
    public Vector2 oscillationSpeeds;
    /// <summary>
    /// x and y are per-axis phases. z is a shared phase, which randomizePhase replaces on each
    /// enable with a value in 0 to 2π.
    /// </summary>
    public Vector3 oscillationPhases;
    public bool randomizePhase;

    public bool secondaryOscillation;
    /// <summary>
    /// Each secondary vector holds a frequency (x), a phase offset (y) and a depth (z) for the sine
    /// added to that axis's phase.
    /// </summary>
    public Vector3 secondaryOscillation1;
    public Vector3 secondaryOscillation2;

    protected float speed;
    protected float oscillationSpeed;
    protected Vector2 direction;
    protected Vector2 startPosition;
    protected float timer;
    protected Vector2 amplX;
    protected Vector2 amplY;
    
    protected Vector2 oldPosition;
    protected float initialAngle;

    public override void Enable() {
        
        base.Enable();

        startPosition = rgdBody2D.position;

        direction = new Vector2(mob.transform.up.x, mob.transform.up.y);

        amplX = oscillationAmplitudes.x * new Vector2(mob.trsf.right.x, mob.trsf.right.y) * oscillationAmplitudes.z;
        amplY = oscillationAmplitudes.y * new Vector2(mob.trsf.up.x, mob.trsf.up.y) * oscillationAmplitudes.z;

        timer = 0f;

        if (randomizePhase) {
            oscillationPhases.z = Random.Range(0f, 2f*Mathf.PI);
        }

        oldPosition = rgdBody2D.position;
        initialAngle = rgdBody2D.rotation;

        StartCoroutine(WaitBeforeMoveCoroutine());
    }

    public override void DoFixedUpdate() {

        // The timer halts while oscillationSpeed is zero after Stop, and it ramps with
        // acceleration, so the wave starts slowly.
        timer += Time.fixedDeltaTime * oscillationSpeed * acceleration;

        var levelSpeed = GetLevelSpeed();
        startPosition += Time.fixedDeltaTime * ((direction * speed * acceleration) - levelSpeed);

        float phaseX = oscillationPhases.x + oscillationPhases.z;
        float phaseY = oscillationPhases.y + oscillationPhases.z;

        if (secondaryOscillation) {

            phaseX += Mathf.Sin(timer * secondaryOscillation1.x + secondaryOscillation1.y) * secondaryOscillation1.z * acceleration;
            phaseY += Mathf.Sin(timer * secondaryOscillation2.x + secondaryOscillation2.y) * secondaryOscillation2.z * acceleration;
        }

        Vector2 xOscillation = Mathf.Sin(timer * oscillationSpeeds.x + phaseX) * amplX * acceleration;
        Vector2 yOscillation = Mathf.Sin(timer * oscillationSpeeds.y + phaseY) * amplY * acceleration;

        rgdBody2D.MovePosition(startPosition + xOscillation + yOscillation);
        
        if (mob.reactorEffect != null) mob.reactorEffect.UpdateReactor(speed * direction * acceleration);

        if (mob.data.setDirectionTowardVelocity) {
            SetDirectionTowardVelocity(levelSpeed, acceleration * 50f);
        }
    }

    protected void SetDirectionTowardVelocity(Vector2 levelSpeed, float smooth) {

        var newVelocity = ((rgdBody2D.position - oldPosition) / Time.fixedDeltaTime);

        if (newVelocity.sqrMagnitude > 0f) {

            // The level speed is added back so the facing follows the mob's own motion rather than
            // its motion on screen.
            newVelocity += levelSpeed;

            float angle = Mathf.Rad2Deg * Mathf.Atan2(-newVelocity.x, newVelocity.y);

            // smooth is acceleration * 50, so with a 0.02 s step and full acceleration the blend
            // factor is 1 and the rotation equals the target angle.
            float t = Mathf.Lerp(Mathf.Abs(initialAngle), Mathf.Abs(angle), smooth * Time.fixedDeltaTime);

            rgdBody2D.MoveRotation(t * Mathf.Sign(angle));
        }

        oldPosition = rgdBody2D.position;
    }

    public override void Begin() {

        oscillationSpeed = 1f;
        speed = mob.data.speed;
    }

    public override void Stop() {

        oscillationSpeed = 0f;
        speed = 0f;
    }

    private void OnDrawGizmosSelected() {

        Gizmos.color = Color.cyan;

        // The radius is the larger amplitude times the multiplier, the farthest either axis alone
        // reaches.
        Gizmos.DrawWireSphere(transform.position, oscillationAmplitudes.z * (Mathf.Max(oscillationAmplitudes.x, oscillationAmplitudes.y)));
    }
}
