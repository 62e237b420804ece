/*
 * Builds a flat mesh that draws a polyline through the points list, one quad per segment, and can
 * also linecast each segment in 2D to hit IDamageable components. Awake copies the material and
 * sorting order from data and creates the mesh, so it must run before RedrawLine or Clear.
 * Depending on the space flag, each point is read either as its localPosition or as a world
 * position converted into this object's space.
 */
using System.Collections.Generic;
using UnityEngine;

public class MyLineRenderer : MonoBehaviour
{
    public MyLineRendererData data;
    public List<Transform> points = new List<Transform>();

    private MeshFilter meshFilter;
    private Mesh mesh;
    private Transform trsf = null;
    /// <summary>
    /// A linecast fills at most these four slots, so each segment reports no more than four
    /// colliders.
    /// </summary>
    private RaycastHit2D[] hits = new RaycastHit2D[4];

    private void Awake() {

        MeshRenderer mRenderer = GetComponent<MeshRenderer>();
        mRenderer.material = data.material;
        mRenderer.sortingOrder = data.sortingOrder;

        meshFilter = GetComponent<MeshFilter>();
        mesh = new Mesh();

        trsf = transform;
    }

    /// <summary>
    /// Allocates new arrays and rebuilds the whole mesh on every call; castRay also applies damage
    /// for each segment as it is built.
    /// </summary>
    public void RedrawLine(bool castRay, bool space)
    {
        int pointsCount = points.Count;
        int vertexCount = (pointsCount) * 4;

        Vector3[] vertices = new Vector3[vertexCount];
        Vector2[] uvs = new Vector2[vertexCount];
        Color[] colors = new Color[vertexCount];
        int[] indices = new int[(pointsCount) * 6];

        int c = 0, i = 0;

        for (int p = 0; p < pointsCount - 1; p++)
        {
            Vector3 start;
            Vector3 end;

            if(space)
            {
                start = points[p].localPosition;
                end = points[p + 1].localPosition;
            }
            else
            {
                start = trsf.InverseTransformPoint(points[p].position);
                end = trsf.InverseTransformPoint(points[p + 1].position);
            }


            Vector3 vDirection = end - start;
            float vSize = vDirection.magnitude;
            // Crossing the segment with data.normal gives a perpendicular in the mesh plane; it is
            // normalized and scaled by width on each side, so the strip is twice width across
            // (width 0.1 gives 0.2).
            Vector3 rightVector = Vector3.Cross(vDirection, data.normal).normalized * data.width;

            vertices[c] = start + rightVector;
            uvs[c] = new Vector2(0, 0);
            colors[c] = data.color;
            c++;

            vertices[c] = start - rightVector;
            uvs[c] = new Vector2(0, 1);
            colors[c] = data.color;
            c++;

            vertices[c] = end + rightVector;
            // U runs from 0 to the segment's length rather than to 1, so texture coordinates grow
            // with distance, while V spans the strip's width from 0 to 1.
            uvs[c] = new Vector2(vSize, 0);
            colors[c] = data.color;
            c++;

            vertices[c] = end - rightVector;
            uvs[c] = new Vector2(vSize, 1);
            colors[c] = data.color;
            c++;

            // Two triangles per segment, (0,1,2) and (2,1,3), relative to that segment's first
            // vertex.
            int index = p * 4;

            indices[i] = index;
            i++;
            indices[i] = index + 1;
            i++;
            indices[i] = index + 2;
            i++;
            indices[i] = index + 2;
            i++;
            indices[i] = index + 1;
            i++;
            indices[i] = index + 3;
            i++;

            if (castRay)
            {
                int hitCount = 0;

                if (space)
                {
                    // Local points are turned back into world positions because Physics2D
                    // linecasts work in world space.
                    hitCount = Physics2D.LinecastNonAlloc(trsf.TransformPoint(start), trsf.TransformPoint(end), hits, data.hitLayerMask);
                }
                else
                {
                    hitCount = Physics2D.LinecastNonAlloc(points[p].position, points[p + 1].position, hits, data.hitLayerMask);

                }

                for (int h = 0; h < hitCount; h++)
                {
                    IDamageable damageable = hits[h].collider.GetComponent<IDamageable>();
                    if (damageable != null)
                    {
                        // Each call with castRay hits every damageable collider on the line again,
                        // so calling this every frame deals damage every frame.
                        damageable.Hit(data.damages, HitType.Shot, Owner.none);
                    }
                }
            }
        }

        // Clearing first stops the new vertex array from being checked against the previous
        // triangle indices.
        mesh.Clear();
        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.colors = colors;
        mesh.triangles = indices;

        meshFilter.mesh = mesh;
    }

    public void Clear(bool clearPoints)
    {
        // Only the geometry is removed; the point list stays unless clearPoints is true.
        mesh.Clear();

        if (clearPoints)
            points.Clear();
    }
}
