/*
 * Plays, stops or queries a set of particle systems together, using the array count cached in
 * Awake. Reset, which the editor calls when the component is added or reset, fills the array from
 * this object's children.
 */
using UnityEngine;

public class ParticleSystemController : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem[]        particleSystems = null;

    private int                     length;

    private void Awake()
    {
        length = particleSystems.Length;
    }

    public void Play()
    {
        for (int i = 0; i < length; i++)
        {
            // Passing false limits the call to this system, so children are driven only through
            // their own array entries.
            particleSystems[i].Play(false);
        }
    }

    public void Stop()
    {
        for (int i = 0; i < length; i++)
        {
            // StopEmitting lets live particles finish, so IsPlaying can still return true for a
            // while after Stop.
            particleSystems[i].Stop(false, ParticleSystemStopBehavior.StopEmitting);
        }
    }

    public bool IsPlaying()
    {
        for (int i = 0; i < length; i++)
        {
            if (particleSystems[i].isPlaying)
                return true;
        }

        return false;
    }

    private void Reset()
    {
        particleSystems = GetComponentsInChildren<ParticleSystem>();
        length = particleSystems.Length;
    }
}
