/*
 * Base for level pieces, with empty hooks for LevelBlock and trigger activation.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class LevelComponent : MonoBehaviour
{
    public virtual void Initialize()
    {
    }

    public virtual void Enable()
    {
    }

    public virtual void Activate()
    {
    }
}
