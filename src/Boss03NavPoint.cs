/*
 * A waypoint for Boss03Core. Initialize must run before trsf is read, and switchStat is the state
 * the core must match before heading to the point.
 */
using UnityEngine;

public class Boss03NavPoint : MonoBehaviour
{
    public bool switchStat;

    [HideInInspector]
    public Transform trsf;

    public void Initialize()
    {
        trsf = transform;
    }

    private void OnDrawGizmos()
    {
        if (switchStat)
            Gizmos.color = Color.blue;
        else
            Gizmos.color = Color.green;

        Gizmos.DrawWireSphere(transform.position, 0.5f);
    }
}
