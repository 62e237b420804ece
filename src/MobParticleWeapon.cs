/*
 * Sets up an enemy particle weapon by scaling its fire timing with the game's difficulty and loop
 * factors and by fetching a pooled projectile for its owner.
 */
using UnityEngine;

public class MobParticleWeapon : ParticleWeapon
{
    [SerializeField] private float minimumShootRate;

    public override void Initialize(Owner _owner)
    {
        owner = _owner;

        #region Launch Rate
        // Divided by both factors, then floored: base 1, factor1 2 and loop factor 1.25 give 0.4.
        // That is raised to minimumShootRate if larger, and never goes below 0.05.
        shootRate = shootRateBase / GameManager.instance.difficultyFactor1;
        shootRate /= GameManager.instance.infiniteLoopShootRateFactor;
        shootRate = Mathf.Max(shootRate, Mathf.Max(minimumShootRate, 0.05f));
        #endregion

        #region Blast Rate
        if (delayBetweenCannonsBase > 0)
        {
            delayBetweenCannons = delayBetweenCannonsBase / GameManager.instance.difficultyFactor3;
            delayBetweenCannons /= GameManager.instance.infiniteLoopBlastRateFactor;
            delayBetweenCannons = Mathf.Max(delayBetweenCannons, 0.05f);
        }
        #endregion

        cannonsLength = cannons.Length;

        particleProjectile = GameManager.instance.particleProjectilePool.GetParticleProjectile(particleProjectile, owner);
    }
}
