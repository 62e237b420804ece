/*
 * The main boss body, which moves itself each fixed step. Its vertical motion is its velocity,
 * eased toward targetVelocity, minus the level scroll speed. Its horizontal motion eases toward a
 * looping list of nav points that a Boss03NavPointTrigger hands over. When the core rises past the
 * current point, it switches switchStat if the next point needs a different one, waits for that
 * point to be active, and then heads for it. Boss03 drives it by setting targetVelocity and
 * calling DoFixedUpdate and CheckPosition.
 */
using System.Collections;
using UnityEngine;

public class Boss03Core : BossPartBase
{
    [SerializeField]
    private float acceleration;
	public ReactorEffectSprite reactor;

    [HideInInspector]
    public float targetVelocity;
    private float velocity;
    private LevelManager levelManager;
    public Boss03NavPoint[] navPoints;

    private float currentNavPointInitialeDistance;
    private Coroutine setNewNavPointCoroutine;
    private int navPointIndex;
    private float initialXPosition;

    public override int Initialize(BossBase parentPoss)
    {
        levelManager = GameManager.instance.levelManager;
        navPoints = new Boss03NavPoint[0];
		reactor.Initialize();
		reactor.Stop();
        return base.Initialize(parentPoss);
    }

    public override void Enable(bool spawn)
    {
        base.Enable(spawn);
        navPointIndex = 0;
    }

    public override void ResetBossPart()
    {
        base.ResetBossPart();
        navPoints = new Boss03NavPoint[0];
		reactor.Stop();
    }

    public virtual void DoFixedUpdate()
    {
        // Each step closes a fixed share of the gap. With acceleration 2 and a 0.02 second step,
        // that is 4 percent per step.
        velocity = Mathf.Lerp(velocity, targetVelocity, Time.fixedDeltaTime * acceleration);

        Vector3 _position = trsf.position;
        // With velocity 6 and level speed 4, the core rises 2 units per second.
        _position.y += (velocity - levelManager.speed) * Time.fixedDeltaTime;

        if (navPoints.Length != 0)
        {
            Vector3 _navPointPosition = navPoints[navPointIndex].trsf.position;
            if (trsf.position.y < _navPointPosition.y)
            {
                // _value runs from 0 at the starting height to 1 at the point's height. The
                // smoothstep curve turns 0.25 into 0.15625 and 0.5 into 0.5.
                float _value = 1 - ((_navPointPosition.y - trsf.position.y) / currentNavPointInitialeDistance);
                //Smooth position
                _position.x = Mathf.Lerp(initialXPosition, _navPointPosition.x, _value * _value * (3 - 2 * _value));
            }
            else
            {
                // Called on every step until the next point is chosen. SetNextNavPoint's guard
                // keeps it to one coroutine.
                SetNextNavPoint();
            }
        }

        trsf.position = _position;
    }

    public void SetNewNavPoints(Boss03NavPoint[] NavPoints)
    {
        if (setNewNavPointCoroutine != null)
        {
            StopCoroutine(setNewNavPointCoroutine);
            setNewNavPointCoroutine = null;
        }

        navPointIndex = 0;
        navPoints = NavPoints;
        if (navPoints.Length != 0)
        {
            // The distance is measured from where the core is now, so the x easing starts from its
            // current position.
            currentNavPointInitialeDistance = navPoints[0].trsf.position.y - trsf.position.y;
            initialXPosition = trsf.position.x;
        }
    }

    private void SetNextNavPoint()
    {
        // A coroutine cannot start on an inactive object, and the null check allows only one
        // advance at a time.
        if (gameObject.activeInHierarchy && setNewNavPointCoroutine == null)
            setNewNavPointCoroutine = StartCoroutine(SetNewNavPointCoroutine());
    }

    private IEnumerator SetNewNavPointCoroutine()
    {
        int nextIndex = navPointIndex + 1;
        // Wraps back to 0, so the points loop.
        if (nextIndex > navPoints.Length - 1)
            nextIndex = 0;

        // The switch finishes before the core heads to a point that needs a different switchStat.
        if (switchStat != navPoints[nextIndex].switchStat)
            yield return StartCoroutine(SwitchCoroutine());

        while (!navPoints[nextIndex].gameObject.activeInHierarchy)
            yield return null;

        navPointIndex = nextIndex;
        currentNavPointInitialeDistance = navPoints[navPointIndex].trsf.position.y - trsf.position.y;
        initialXPosition = trsf.position.x;
        setNewNavPointCoroutine = null;
    }

    public bool CheckPosition(float position)
    {
        if (trsf.position.y <= position)
        {
            return true;
        }

        return false;
    }

    protected override void OnDeath()
    {
        base.OnDeath();
		reactor.Stop();
    }

	public IEnumerator StartReactorCoroutine()
	{
		while(spawning)
			yield return null;
		
		reactor.Play();
	}
}
