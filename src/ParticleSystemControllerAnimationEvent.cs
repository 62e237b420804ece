/*
 * Lets animation events play or stop one ParticleSystemController picked by its index in the
 * array; an index outside the array throws.
 */
using UnityEngine;

public class ParticleSystemControllerAnimationEvent : MonoBehaviour
{
    [SerializeField]
    private ParticleSystemController[]          particleSystemControllers = null;

    public void PlayParticles(int index)
    {
        particleSystemControllers[index].Play();
    }

    public void StopParticles(int index)
    {
        particleSystemControllers[index].Stop();
    }
}
