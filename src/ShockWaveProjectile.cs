/*
 * Animates a ring-shaped shock wave as a mesh rebuilt each physics step, and damages through
 * linecasts along its segments. OnEnable resets the hit and stop flags, optionally subscribes to
 * the projectile-clearing event and starts the expansion coroutine. That event sets stop, and the
 * coroutine then hands over to a shrink-out coroutine. Both coroutines end by deactivating the
 * object, and OnDisable unsubscribes and clears the mesh.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Draws an expanding ring from data.points scaled by the current range, and damages along the
/// ring's segments while the width curve is above 0.5, once per wave: the first hit closes the gate.
/// </summary>
public class ShockWaveProjectile : MonoBehaviour, IOwner
{
    [SerializeField] private ShockWaveProjectileData data;

    private MeshFilter meshFilter;
    private Mesh mesh;

    private bool canHit;

    public Owner owner = Owner.none;
    private Transform trsf;

    private bool stop;

    void Awake()
    {
        MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
        meshRenderer.material = data.material;
        meshRenderer.sortingOrder = data.sortingOrder;

        meshFilter = GetComponent<MeshFilter>();

        mesh = new Mesh();

        trsf = transform;
    }

    void OnEnable()
    {
        canHit = true;

        stop = false;

        // OnDisable reads the same data flag, so subscribe and unsubscribe stay paired as long as
        // the data is unchanged.
        if (data.subscribeToOnDestroyProjectilesEvent)
        {
            GameManager.OnDestroyProjetiles += OnDestroyProjectiles;
        }

        StartCoroutine(ShockWaveCoroutine());
    }

    private void OnDisable()
    {
        if (data.subscribeToOnDestroyProjectilesEvent)
        {
            GameManager.OnDestroyProjetiles -= OnDestroyProjectiles;
        }

        mesh.Clear();
    }

    public void SetOwner(Owner _owner)
    {
        owner = _owner;
    }

    private IEnumerator ShockWaveCoroutine()
    {
        WaitForFixedUpdate wait = new WaitForFixedUpdate();

        // t runs from 0 to 1 in steps of fixedDeltaTime / duration: a duration of 0.5 with 0.02
        // steps gives 0.04 per step, about 25 steps.
        for (float t = 0; t < 1f; t += Time.fixedDeltaTime / data.duration)
        {
            float range = data.movementCurve.Evaluate(t) * data.range;
            float width = data.widthCurve.Evaluate(t);

            float calculatedWidth = width * data.width;

            // Stop is checked once per step, so a stop request takes effect at the next physics
            // step and keeps the current range and width.
            if (stop)
            {
                StartCoroutine(StopShockWaveCoroutine(range, calculatedWidth));
                yield break;
            }
            else
            {
                if (width > 0.5f)
                {
                    DrawShockWave(data.points, true, range, calculatedWidth);
                }
                else
                {
                    DrawShockWave(data.points, false, range, calculatedWidth);
                }
            }

            yield return wait;
        }

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Shared linecast buffer: at most 16 hits per segment are seen.
    /// </summary>
    RaycastHit2D[] hit = new RaycastHit2D[16];
    private IEnumerator StopShockWaveCoroutine(float currentRange, float currentWidth)
    {
        WaitForFixedUpdate wait = new WaitForFixedUpdate();

        // Width shrinks from full to zero at the frozen range in steps of twice fixedDeltaTime,
        // about half a second, with no hit checks.
        for (float t = 1; t >= 0f; t -= Time.fixedDeltaTime * 2f)
        {
            float calculatedWidth = currentWidth * t;

            DrawShockWave(data.points, false, currentRange, calculatedWidth);

            yield return wait;
        }

        gameObject.SetActive(false);
    }

    private void DrawShockWave(Vector3[] points, bool castRay, float range, float width)
    {
        int pointsLength = points.Length;
        int verticesLenth = pointsLength * 4;

        Vector3[] vertices = new Vector3[verticesLenth];
        Vector2[] uvs = new Vector2[verticesLenth];
        int[] triangles = new int[pointsLength * 6];

        // Starting from the last point makes the first quad join the last point to the first,
        // which closes the ring.
        Vector3 previousPointScaled = points[pointsLength - 1] * range;
        Vector3 previousPointNormalized = previousPointScaled.normalized;

        int vIndex = 0;
        int tIndex = 0;
        for (int i = 0; i < pointsLength; i++)
        {
            Vector3 currentPointScaled = points[i] * range;
            Vector3 currentPointNormalized = currentPointScaled.normalized;

            // The offset runs along the point's direction from the local origin, so the band spans
            // width on each side of the ring. At range 0 the normalized vector is zero and the
            // band collapses.
            Vector3 perpendicular1 = previousPointNormalized * width;

            vertices[vIndex] = previousPointScaled + perpendicular1;
            // UV v is 1 on the outer edge and 0 on the inner edge; u is always 0.
            uvs[vIndex] = new Vector2(0, 1);
            vIndex++;

            vertices[vIndex] = previousPointScaled - perpendicular1;
            uvs[vIndex] = new Vector2(0, 0);
            vIndex++;

            Vector3 perpendicular2 = currentPointNormalized * width;

            vertices[vIndex] = currentPointScaled + perpendicular2;
            uvs[vIndex] = new Vector2(0, 1);
            vIndex++;

            vertices[vIndex] = currentPointScaled - perpendicular2;
            uvs[vIndex] = new Vector2(0, 0);
            vIndex++;

            // Each segment owns four vertices starting at i * 4 and two triangles: (v, v+2, v+1)
            // and (v+2, v+3, v+1).
            int value = i * 4;

            triangles[tIndex] = value;
            tIndex++;

            triangles[tIndex] = value + 2;
            tIndex++;

            triangles[tIndex] = value + 1;
            tIndex++;

            triangles[tIndex] = value + 2;
            tIndex++;

            triangles[tIndex] = value + 3;
            tIndex++;

            triangles[tIndex] = value + 1;
            tIndex++;

            if (castRay && canHit)
            {
                // Segment ends are moved to world space for the physics query, which only sees
                // colliders between depth -1 and 1.
                Vector3 point1 = trsf.TransformPoint(previousPointScaled);
                Vector3 point2 = trsf.TransformPoint(currentPointScaled);

                int hits = Physics2D.LinecastNonAlloc(point1, point2, hit, data.hitLayerMask, -1f, 1f);
                for (int j = 0; j < hits; j++)
                {
                    IDamageable damageable = hit[j].transform.GetComponent<IDamageable>();

                    if (damageable != null)
                    {
                        damageable.Hit(data.damages, HitType.Shot, owner);
                        canHit = false;
                        // break leaves only this segment's hit loop; later segments are skipped by
                        // the canHit check.
                        break;
                    }
                }
            }

            previousPointScaled = currentPointScaled;
            previousPointNormalized = currentPointNormalized;
        }

        mesh.Clear();

        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.triangles = triangles;

        meshFilter.mesh = mesh;
    }

    public void OnDestroyProjectiles()
    {
        stop = true;
    }
}
