/*
 * Animates local position and scale from curves over time, always relative to the position and
 * scale captured at Initialize, and only when the game difficulty is at least the object's
 * difficulty. Enable resets the start values and sets whether motion begins immediately; otherwise
 * Activate starts it. FixedUpdate applies the curves on each physics step.
 */
using UnityEngine;

public sealed class MovingObject : LevelComponent
{
    [SerializeField]
    Difficulty difficulty;

    [SerializeField]
    bool isActiveOnEnable;



    [SerializeField]
    bool useGlobalTime;

    [SerializeField]
    bool translateX;

    [SerializeField]
    AnimationCurve translateXCurve;

    [SerializeField]
    float translateXMultiplier;

    [SerializeField]
    float translateXSpeed;

    [SerializeField]
    float translateXPhase;

    [SerializeField]
    bool translateY;

    [SerializeField]
    AnimationCurve translateYCurve;

    [SerializeField]
    float translateYMultiplier;

    [SerializeField]
    float translateYSpeed;

    [SerializeField]
    float translateYPhase;



    [SerializeField]
    bool scaleX;

    [SerializeField]
    AnimationCurve scaleXCurve;

    [SerializeField]
    float scaleXSpeed;

    [SerializeField]
    float scaleXPhase;



    [SerializeField]
    bool scaleY;

    [SerializeField]
    AnimationCurve scaleYCurve;

    [SerializeField]
    float scaleYSpeed;

    [SerializeField]
    float scaleYPhase;



    Transform trsf;
    Vector3 startPosition;
    Vector3 startScale;
    float timer;
    bool active;

    public override void Initialize()
    {
        // Below its difficulty, the object deactivates itself, and Enable and Activate then return
        // early as well.
        if(MainManager.instance.difficulty < difficulty)
        {
            gameObject.SetActive(false);
            return;
        }

        trsf = transform;
        startPosition = trsf.localPosition;
        startScale = trsf.localScale;
    }

    public override void Enable()
    {
        if (MainManager.instance.difficulty < difficulty)
        {
            return;
        }

        // Objects not active on enable wait for Activate before they start moving.
        active = isActiveOnEnable;
        trsf.localPosition = startPosition;
        trsf.localScale = startScale;
        timer = 0.0f;
    }

    public override void Activate()
    {
        if (MainManager.instance.difficulty < difficulty)
        {
            return;
        }

        active = true;
    }

    void FixedUpdate()
    {
        if(!active)
        {
            return;
        }

        // With useGlobalTime, the timer is Time.fixedTime, so all such objects share one clock
        // regardless of when they start. Otherwise the timer counts active physics time since the
        // last Enable.
        if (useGlobalTime)
        {
            timer = Time.fixedTime;
        }
        else
        {
            timer += Time.fixedDeltaTime;
        }

        if(translateX || translateY)
        {
            // Starts from startPosition on every step, so the offsets replace each other rather
            // than add up.
            Vector3 position = startPosition;

            if(translateX)
            {
                // Example: translateXSpeed 0.5, translateXPhase 0.25 and timer 1.5 evaluate the
                // curve at 1.0. A value of 0.8 with translateXMultiplier 2 puts x at start + 1.6.
                // The curve's wrap mode decides what inputs past its last key return.
                float value = translateXCurve.Evaluate(timer * translateXSpeed + translateXPhase);
                position.x += value * translateXMultiplier;
            }

            if(translateY)
            {
                float value = translateYCurve.Evaluate(timer * translateYSpeed + translateYPhase);
                position.y += value * translateYMultiplier;
            }

            trsf.localPosition = position;
        }



        if(scaleX || scaleY)
        {
            Vector3 scale = startScale;

            if(scaleX)
            {
                float value = scaleXCurve.Evaluate(timer * scaleXSpeed + scaleXPhase);
                // Scale curves multiply the start scale: a value of 0.5 halves that axis.
                scale.x *= value;
            }

            if(scaleY)
            {
                float value = scaleYCurve.Evaluate(timer * scaleYSpeed + scaleYPhase);
                scale.y *= value;
            }

            trsf.localScale = scale;
        }
    }

    void OnDrawGizmos()
    {
        // The lines show the offset reached at a curve value of 1 on each axis. The sphere color
        // marks the difficulty: cyan for Easy, magenta for Normal, red otherwise.
        if(translateX || translateY)
        {
            Vector3 start = transform.position;

            if (translateX)
            {
                Gizmos.color = Color.red;
                Gizmos.DrawLine(start, start + new Vector3(this.translateXMultiplier, 0.0f, 0.0f));
            }

            if(translateY)
            {
                Gizmos.color = Color.green;
                Gizmos.DrawLine(start, start + new Vector3(0.0f, this.translateYMultiplier, 0.0f));
            }

            if (translateX && translateY)
            {
                Gizmos.color = Color.yellow;
                Gizmos.DrawLine(start, start + new Vector3(this.translateXMultiplier, this.translateYMultiplier, 0.0f));
            }
        }

        if(this.difficulty == Difficulty.Easy)
        {
            Gizmos.color = Color.cyan;
        }
        else if(this.difficulty == Difficulty.Normal)
        {
            Gizmos.color = Color.magenta;
        }
        else
        {
            Gizmos.color = Color.red;
        }
        Gizmos.DrawWireSphere(transform.position, 0.5f);
    }
}
