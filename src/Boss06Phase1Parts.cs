/*
 * Moves a boss part's root sideways between two points around its start position, and performs a
 * charge that tracks the nearest player horizontally before diving down. Initialize computes the
 * left and right points and must precede Move. Each action keeps its Coroutine handle. Starting an
 * action stops the previous one of the same kind, and the handle is cleared when the action ends
 * naturally, so isMoving and isCharging report whether it is still running. The hit box is active
 * only while a charge runs.
 */
using System.Collections;
using UnityEngine;

public class Boss06Phase1Parts : MonoBehaviour {

    public Transform root;
    public Transform[] partsL;
    public Transform[] partsR;
    public Transform coreDestructionTransform;

    public SpriteRenderer[] spriteRenderers;
    public ParticleSystem[] damagedFXs;
    public Collider2D[] colliders;

    [SerializeField] private float movementDistance;
    [SerializeField] private float moveDuration;
    [SerializeField] private float followSpeedIcrease;
    [SerializeField] private float followDuration;
    [SerializeField] private float chargeDistance;
    [SerializeField] private float chargeDuration;
    [SerializeField] private AnimationCurve chargeCurve;

    [SerializeField] private StackableShakeData chargeEndShake;

    [SerializeField] private GameObject hitBox;

    [SerializeField] private SoundData chargeSound;

    private int chargeSoundID;

    private WaitForFixedUpdate wait = new WaitForFixedUpdate();

    private TargetFinder targetFinder;
    private float followSpeed;

    private Vector3 leftPosition;
    private Vector3 rightPosition;

    private Coroutine chargeCoroutine;
    private Coroutine moveCoroutine;

    public void Initialize(Vector3 startPosition)
    {
        targetFinder = GameManager.instance.targetFinder;

        leftPosition = startPosition;
        // With start (0, 2, 0) and movementDistance 3, the left point is (-3, 2, 0) and the right
        // point is (3, 2, 0).
        leftPosition.x -= movementDistance;

        rightPosition = startPosition;
        rightPosition.x += movementDistance;

        // -1 marks that no charge sound is tracked.
        chargeSoundID = -1;

        hitBox.SetActive(false);
    }

    public void ResetPart()
    {
        // Handles are cleared because StopAllCoroutines does not null them, and isMoving and
        // isCharging read these handles.
        chargeCoroutine = null;
        moveCoroutine = null;

        chargeSoundID = -1;

        hitBox.SetActive(false);

        StopAllCoroutines();
    }

    public void Move(bool initialDirection, int moveCount)
    {
        // A new move sequence begins from wherever the root currently is.
        StopMove();
        moveCoroutine = StartCoroutine(MoveCoroutine(initialDirection, moveCount));
    }

    public void StopMove()
    {
        if (moveCoroutine != null)
        {
            StopCoroutine(moveCoroutine);
            moveCoroutine = null;
        }
    }

    public bool isMoving()
    {
        return moveCoroutine != null;
    }

    public void Charge()
    {
        StopCharge();
        chargeCoroutine = StartCoroutine(ChargeCoroutine());
    }

    public void StopCharge()
    {
        // Sound and hit box cleanup runs only if a charge is in progress.
        if (chargeCoroutine != null)
        {
            StopCoroutine(chargeCoroutine);
            chargeCoroutine = null;

            SoundPlayer.instance.StopSound(ref chargeSoundID);

            hitBox.SetActive(false);
        }
    }

    public bool isCharging()
    {
        return chargeCoroutine != null;
    }

    private IEnumerator MoveCoroutine(bool initialDirection, int moveCount)
    {
        bool direction = initialDirection;

        // A true direction goes left first, and each leg alternates, so moveCount 3 with true runs
        // left, right, left.
        for (int i = 0; i < moveCount; i++)
        {
            Vector3 startPosition = root.localPosition;
            Vector3 targetPosition;

            if (direction)
            {
                targetPosition = leftPosition;
            }
            else
            {
                targetPosition = rightPosition;
            }

            float t = 0f;

            while (t < 1f)
            {
                yield return wait;

                // Smoothstep easing between the leg's start and target positions.
                root.localPosition = Vector3.LerpUnclamped(startPosition, targetPosition, t * t * (3 - 2 * t));

                t += Time.fixedDeltaTime / moveDuration;
            }

            root.localPosition = targetPosition;

            direction = !direction;
        }

        // Cleared on completion so isMoving reports false.
        moveCoroutine = null;
    }

    private IEnumerator ChargeCoroutine()
    {
        hitBox.SetActive(true);

        followSpeed = 0f;

        // Works in world space. During the follow phase only x changes, and y and z keep the
        // root's starting values.
        Vector3 newPos = root.position;

        float t = 0f;

        while (t < 1)
        {
            yield return wait;

            Vector2 nearestTargetPlayerPosition = targetFinder.GetNearestTargetPlayerPosition(root.position);

            // followSpeed starts at 0 and grows each step, so tracking starts loose and tightens.
            // With an increase of 5, after 0.5 s the speed is 2.5 and the per-step lerp factor is
            // 0.02 × 2.5 = 0.05.
            newPos.x = Mathf.Lerp(newPos.x, nearestTargetPlayerPosition.x, Time.fixedDeltaTime * followSpeed);

            followSpeed += Time.fixedDeltaTime * followSpeedIcrease;

            root.position = newPos;

            // The follow phase lasts followDuration regardless of how far away the player is.
            t += Time.fixedDeltaTime / followDuration;
        }

        chargeSoundID = SoundPlayer.instance.PlaySound(chargeSound);

        Vector3 endPos = newPos;
        // The dive goes straight down by chargeDistance from the last tracked x.
        endPos.y -= chargeDistance;

        t = 0f;

        while (t < 1)
        {
            yield return wait;

            float curveT = chargeCurve.Evaluate(t);

            root.position = Vector3.LerpUnclamped(newPos, endPos, curveT);

            t += Time.fixedDeltaTime / chargeDuration;
        }

        root.position = endPos;

        StackableShake.instance.Shake(chargeEndShake);

        hitBox.SetActive(false);

        // Cleared on completion so isCharging reports false.
        chargeCoroutine = null;
    }
}
