/*
 * Base for cannon motions driven through DoUpdate. Initialize saves the starting world rotation,
 * and Enable restores it on each spawn.
 */
using UnityEngine;

public class MobCannonMovement : MonoBehaviour, IUpdatable
{
    protected Transform trsf;
    protected Quaternion initialRotation;

    public virtual void Initialize()
    {
        trsf = transform;
        initialRotation = trsf.rotation;
    }

    public virtual void Enable()
    {
        trsf.rotation = initialRotation;
    }

    /// <summary>
    /// Does nothing here; subclasses supply the motion.
    /// </summary>
    public virtual void DoUpdate()
    {

    }
}
