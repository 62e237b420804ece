/*
 * Each physics step, shifts every live particle down along y by levelManager.speed times the fixed
 * step, then writes the particles back. The buffer is sized to maxParticles once in Awake.
 */
using UnityEngine;

public class ParticleSystemMoveWithLevel : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem      pSystem = null;

    private ParticleSystem.Particle[] particles;
    private LevelManager        levelManager;

    private void Awake()
    {
        particles = new ParticleSystem.Particle[pSystem.main.maxParticles];
        levelManager = GameManager.instance.levelManager;
    }

    private void FixedUpdate()
    {
        int particlesCount = pSystem.GetParticles(particles);

        Vector3 moveVector = new Vector3(0, levelManager.speed * Time.fixedDeltaTime, 0);

        for (int i = 0; i < particlesCount; i++)
        {
            // For example, a speed of 2 with a fixedDeltaTime of 0.02 moves each particle 0.04
            // units down per step.
            particles[i].position -= moveVector;
        }

        pSystem.SetParticles(particles, particlesCount);
    }
}
