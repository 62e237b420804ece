/*
 * Stretches the reactor sprites along local Y by how closely the given velocity points along this
 * object's up axis, smoothing the value across calls. Initialize gives each sprite a random green
 * channel, and each update writes the stretch into the blue channel; alpha can be set from
 * outside. Initialize must run before the other methods because it caches the transform.
 */
using UnityEngine;

public class ReactorEffectSprite : ReactorEffectBase
{
    [SerializeField]
    protected      bool                isOnStatic = false;
    [SerializeField]
    protected      float               refVelocity = 0;
    [SerializeField]
    protected      float               changeSpeed = 0;
    [SerializeField]
    protected      Vector2             lenght;
    protected      float               oldDot;
    protected      float               dot;
    protected      Transform           trsf = null;
    [SerializeField]
    private        SpriteRenderer[]    spriteRenderers = null;

    public override void Initialize()
    {
        trsf = transform;

        for (int i = 0; i < spriteRenderers.Length; i++)
        {
            SpriteRenderer spriteRenderer = spriteRenderers[i];
            Color color = spriteRenderer.color;
            color.g = Random.value;
            spriteRenderer.color = color;
        }
    }

    /// <summary>
    /// refVelocity must not be zero, since UpdateReactor divides by it.
    /// </summary>
    public override void Initialize(float RefVelocity)
    {
        refVelocity = RefVelocity;

        Initialize();
    }

    public override void UpdateReactor(Vector2 speed)
    {
        // Clamping to refVelocity and dividing by it caps the length at 1, and the dot product is
        // remapped from -1..1 to 0..1. Full speed along up gives 1, sideways gives 0.5 and
        // backwards gives 0.
        dot = Vector2.Dot(Vector3.ClampMagnitude(speed, refVelocity) / refVelocity, trsf.up) * .5f + .5f;
        // Moves toward the new value by fixedDeltaTime times changeSpeed; with 0.02 and 5, each
        // call closes a tenth of the gap.
        dot = Mathf.Lerp(oldDot, dot, Time.fixedDeltaTime * changeSpeed);
        oldDot = dot;

        dot = Mathf.SmoothStep(lenght.x, lenght.y, dot);

        for (int i = 0; i < spriteRenderers.Length; i++)
        {
            SpriteRenderer spriteRenderer = spriteRenderers[i];
            Color color = spriteRenderer.color;
            color.b = dot;
            spriteRenderer.color = color;
        }

        trsf.localScale = new Vector3(trsf.localScale.x, dot, trsf.localScale.z);
    }

    public override void Play()
    {
        oldDot = 0;

        for (int i = 0; i < spriteRenderers.Length; i++)
        {
            spriteRenderers[i].enabled = true;
        }

        // Static effects start at full lenght.y scale; the others start at zero and grow through
        // UpdateReactor.
        if (isOnStatic)
            trsf.localScale = new Vector3(trsf.localScale.x, lenght.y, trsf.localScale.z);
        else
            trsf.localScale = new Vector3(trsf.localScale.x, 0, trsf.localScale.z);
    }

    public override void Stop()
    {
        oldDot = 0;

        for (int i = 0; i < spriteRenderers.Length; i++)
        {
            spriteRenderers[i].enabled = false;
        }

        trsf.localScale = new Vector3(trsf.localScale.x, 0, trsf.localScale.z);
    }

    public override void ChangeAlpha(float alpha)
    {
        for (int i = 0; i < spriteRenderers.Length; i++)
        {
            SpriteRenderer spriteRenderer = spriteRenderers[i];
            Color color = spriteRenderer.color;
            color.a = alpha;
            spriteRenderer.color = color;
        }
    }
}
