/*
 * When activated, hands its nav points to the core. On Enable it marks itself done if it sits
 * below the current checkpoint, so that route is not started again. Initialize caches each point's
 * transform first.
 */
using UnityEngine;

public class Boss03NavPointTrigger : Trigger
{
    [SerializeField]
    private Boss03Core boss03Core;
    [SerializeField]
    private Boss03NavPoint[] navPoints;

    public override bool Initialize()
    {
        for (int i = 0; i < navPoints.Length; i++)
        {
            navPoints[i].Initialize();
        }

        return base.Initialize();
    }

    public override void Enable()
    {
        base.Enable();
        if (GameManager.instance.currentCheckPoint != null && trsf.position.y < GameManager.instance.currentCheckPoint.trsf.position.y)
        {
            isDone = true;
        }
    }

    public override void Activate()
    {
        base.Activate();
        boss03Core.SetNewNavPoints(navPoints);
    }
}
