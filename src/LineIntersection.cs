using UnityEngine;

public class LineIntersection : MonoBehaviour
{
    private const float Epsilon = 0.0000000001f;

    public static float Cross(Vector2 v1, Vector2 v2)
    {
        return v1.x * v2.y - v1.y * v2.x;
    }

    public static float Mul(Vector2 v1, Vector2 v2)
    {
        return v1.x * v2.x + v1.y * v2.y;
    }

    ///Detect a line/line intersection, and if there is one, get the point of intersection on the first line (p-p2).
    ///Returns whether we found an intersection or not.
    public static bool LineSegmentsIntersect(Vector2 p, Vector2 p2, Vector2 q, Vector2 q2, out Vector2 intersection, bool considerCollinearOverlapAsIntersect)
    {
        intersection = new Vector2();

        Vector2 r = p2 - p;
        // A segment is rejected when both parts of r are below Epsilon in size, so it has no
        // length.
        if (Mathf.Abs(r.x) < Epsilon && Mathf.Abs(r.y) < Epsilon)
        {
            return false;
        }

        Vector2 s = q2 - q;
        float rxs = Cross(r, s);
        float qpxr = Cross(q - p, r);

        // If r x s = 0 and (q - p) x r = 0, then the two lines are collinear.
        if (Mathf.Abs(rxs) < Epsilon && Mathf.Abs(qpxr) < Epsilon)
        {
            // Collinear overlap gives true without setting an intersection point, so intersection
            // stays (0,0).
            if (considerCollinearOverlapAsIntersect)
            {
                // 1. If either  0 <= (q - p) * r <= r * r or 0 <= (p - q) * s <= * s 
                // then the two lines are overlapping,
                if (0 <= Mul(q - p, r) && Mul(q - p, r) <= Mul(r, r))
                {
                    return true;
                }

                if (0 <= Mul(p - q, s) && Mul(p - q, s) <= Mul(s, s))
                {
                    return true;
                }
            }

            return false;
        }

        // 3. If r x s = 0 and (q - p) x r != 0, then the two lines are parallel and non-intersecting.
        if (Mathf.Abs(rxs) < Epsilon && Mathf.Abs(qpxr) >= Epsilon)
        {
            return false;
        }

        // t = (q - p) x s / (r x s)
        float t = Cross(q - p, s) / rxs;

        // u = (q - p) x r / (r x s)

        float u = Cross(q - p, r) / rxs;

        // 4. If r x s != 0 and 0 <= t <= 1 and 0 <= u <= 1
        // the two line segments meet at the point p + t r = q + u s.
        if (Mathf.Abs(rxs) >= Epsilon && (0 <= t && t <= 1) && (0 <= u && u <= 1))
        {
            // The point is taken along the first segment; q + u*s gives the same point up to
            // rounding.
            intersection = p + t * r;
            return true;
        }

        // 5. Otherwise, the two line segments are not parallel but do not intersect.
        return false;
    }


    ///Detect a line/line intersection.
    ///Returns whether we found an intersection or not.
    public static bool LineSegmentsCheck(Vector2 p, Vector2 p2, Vector2 q, Vector2 q2, bool considerCollinearOverlapAsIntersect)
    {
        Vector2 r = p2 - p;
        if (Mathf.Abs(r.x) < Epsilon && Mathf.Abs(r.y) < Epsilon)
        {
            return false;
        }

        Vector2 s = q2 - q;
        float rxs = Cross(r, s);
        float qpxr = Cross(q - p, r);

        // If r x s = 0 and (q - p) x r = 0, then the two lines are collinear.
        if (Mathf.Abs(rxs) < Epsilon && Mathf.Abs(qpxr) < Epsilon)
        {
            if (considerCollinearOverlapAsIntersect)
            {
                // 1. If either  0 <= (q - p) * r <= r * r or 0 <= (p - q) * s <= * s 
                // then the two lines are overlapping,
                if (0 <= Mul(q - p, r) && Mul(q - p, r) <= Mul(r, r))
                {
                    return true;
                }

                if (0 <= Mul(p - q, s) && Mul(p - q, s) <= Mul(s, s))
                {
                    return true;
                }
            }

            return false;
        }

        // 3. If r x s = 0 and (q - p) x r != 0, then the two lines are parallel and non-intersecting.
        if (Mathf.Abs(rxs) < Epsilon && Mathf.Abs(qpxr) >= Epsilon)
        {
            return false;
        }

        // t = (q - p) x s / (r x s)
        float t = Cross(q - p, s) / rxs;

        // u = (q - p) x r / (r x s)

        float u = Cross(q - p, r) / rxs;

        // 4. If r x s != 0 and 0 <= t <= 1 and 0 <= u <= 1
        // the two line segments meet at the point p + t r = q + u s.
        if (Mathf.Abs(rxs) >= Epsilon && (0 <= t && t <= 1) && (0 <= u && u <= 1))
        {
            return true;
        }

        // 5. Otherwise, the two line segments are not parallel but do not intersect.
        return false;
    }
}
