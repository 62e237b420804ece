/*
 * Drives one hazard tile of a grid. Activate wakes the cell and tops up its energy. FixedUpdate
 * drains that energy, growing the tile along a smoothstep curve and then shrinking it, and hits
 * every damageable collider under it while it is mostly grown. ResetCell returns it to a hidden
 * zero-scale state, while DisableCell only drains it and stops its damage until the next
 * ResetCell.
 */
using UnityEngine;

public class Boss06Phase2GridCell : MonoBehaviour
{
    [SerializeField] private float scaleDecreaseDuration;
    [SerializeField] private LayerMask hitLayerMask;
    private static Vector3 zero = new Vector3(0, 0, 0);
    private float scaleIncreaseDuration;
    private Vector3 scale;
    private float energy;
    private float scaleFactor;
    private Transform trsf;
    private GameObject go;
    private Vector3 worldPosition;
    /// <summary>
    /// Sized to the player count, so one overlap query reports at most that many colliders.
    /// </summary>
    private Collider2D[] hitResults;
    private bool isDisabled;

    public void Initialize(Vector3 position)
    {
        trsf = transform;
        go = gameObject;
        hitResults = new Collider2D[MainManager.instance.playersCount];
        scale = trsf.localScale;
        trsf.localPosition = position;
        worldPosition = trsf.position;
        ResetCell();
    }

    public void ResetCell()
    {
        trsf.localScale = zero;
        energy = 0;
        // MaxValue lets any finite duration passed to Activate replace it.
        scaleIncreaseDuration = float.MaxValue;
        scaleFactor = 0;
        isDisabled = false;
        go.SetActive(false);
    }

    public void DisableCell()
    {
        energy = 0;
        isDisabled = true;
    }

    private void FixedUpdate()
    {
        // Energy is seconds of staying grown. Growth adds dt / scaleIncreaseDuration per step, so
        // a duration of 0.5 reaches full size in 0.5 s.
        energy -= Time.fixedDeltaTime;
        if (energy > 0)
        {
            if (scaleFactor < 1)
            {
                scaleFactor += Time.fixedDeltaTime / scaleIncreaseDuration;
            }
            else
            {
                scaleFactor = 1;
            }
        }
        else if (scaleFactor > 0)
        {
            // Cleared while shrinking so the next Activate sets a fresh growth speed.
            scaleIncreaseDuration = float.MaxValue;
            scaleFactor -= Time.fixedDeltaTime / scaleDecreaseDuration;
        }
        else
        {
            scaleFactor = 0;
            energy = 0;
            go.SetActive(false);
        }

        // Smoothstep 3t^2 - 2t^3: t = 0.5 gives 0.5, and t = 0.75 gives about 0.84.
        float easeOut = scaleFactor * scaleFactor * (3 - 2 * scaleFactor);
        trsf.localScale = scale * easeOut;
        if (scaleFactor > 0.75f && !isDisabled)
        {
            int count = Physics2D.OverlapBoxNonAlloc(trsf.position, trsf.localScale, 0, hitResults, hitLayerMask);
            for (int i = 0; i < count; i++)
            {
                IDamageable target = hitResults[i].GetComponent<IDamageable>();
                if (target != null)
                {
                    target.Hit(1, HitType.Collision, Owner.none);
                }
            }
        }
    }

    public void Activate(float _energy, float _scaleIncreaseDuration)
    {
        if (!go.activeSelf)
        {
            go.SetActive(true);
        }

        // Overlapping activations merge, and the faster growth and the longer energy win. For
        // example, remaining energy 0.3 with Activate(1, 0.5) becomes energy 1 and duration
        // min(current, 0.5).
        if (_scaleIncreaseDuration < scaleIncreaseDuration)
        {
            scaleIncreaseDuration = _scaleIncreaseDuration;
        }

        if (_energy > energy)
        {
            energy = _energy;
        }
    }

    public Vector3 GetWorldPosition()
    {
        return worldPosition;
    }
}
