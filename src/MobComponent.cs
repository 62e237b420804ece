/*
 * Base for mob parts. Mob.Initialize hands each one its owning Mob, and Enable and Disable switch
 * the component's enabled flag along with the mob's lifecycle.
 */
using UnityEngine;

public class MobComponent : MonoBehaviour
{
    protected Mob mob;
    public virtual void Initialize(Mob m)
    {
        mob = m;
    }

    public virtual void Enable()
    {
        enabled = true;
    }

    public virtual void Disable()
    {
        enabled = false;
    }
}
