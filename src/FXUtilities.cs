/*
 * Static helpers that play or stop each ParticleSystem in an array; the false argument keeps each
 * call to that system alone, leaving its children untouched, and stopping only halts emission so
 * live particles finish their lifetime.
 */
using UnityEngine;

public class FXUtilities : MonoBehaviour
{
    public static void PlayParticleSystem(ParticleSystem[] particleSystems)
    {
        int length = particleSystems.Length;
        for (int i = 0; i < length; i++)
        {
            particleSystems[i].Play(false);
        }
    }

    public static void StopParticleSystem(ParticleSystem[] particleSystems)
    {
        int length = particleSystems.Length;
        for (int i = 0; i < length; i++)
        {
            particleSystems[i].Stop(false, ParticleSystemStopBehavior.StopEmitting);
        }
    }
}
