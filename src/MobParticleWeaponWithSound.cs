/*
 * Fires the enemy particle weapon's cannons in order and adds a sound. Spaced-out shots get one
 * sound per cannon; when the delay is zero, a single sound plays after all cannons have fired
 * together.
 */
using System.Collections;
using UnityEngine;

public class MobParticleWeaponWithSound : MobParticleWeapon
{
    [SerializeField]
    private SoundData soundData;

    protected override IEnumerator BlastCoroutine()
    {
        isBlasting = true;

        for (int i = 0; i < cannonsLength; i++)
        {
            particleProjectile.Shoot(bulletsPerShot, cannons[i]);

            if (delayBetweenCannons > 0)
            {
                SoundPlayer.instance.PlaySound(soundData);

                for (float t = 0; t < delayBetweenCannons; t += Time.fixedDeltaTime)
                {
                    yield return waitForFixedUpdate;
                }
            }
        }

        if (delayBetweenCannons == 0)
        {
            SoundPlayer.instance.PlaySound(soundData);
        }

        isBlasting = false;
    }
}
