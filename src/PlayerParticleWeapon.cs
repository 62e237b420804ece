/*
 * Player particle weapon that adds a sound and an optional screen shake to each blast. Staggered
 * cannons get one sound and one shake per cannon; simultaneous cannons get a single pair after all
 * have fired.
 */
using System.Collections;
using UnityEngine;

public class PlayerParticleWeapon : ParticleWeapon
{
    #region Variables
    [SerializeField] protected SoundData soundData;

    [SerializeField] protected StackableShakeData shakeData;
    protected StackableShake stackableShake;
    #endregion

    public override void Initialize(Owner _owner)
    {
        base.Initialize(_owner);

        // The shake instance is cached only when shake data is set, and every use checks shakeData
        // first.
        if (shakeData != null)
        {
            stackableShake = StackableShake.instance;
        }
    }

    protected override IEnumerator BlastCoroutine()
    {
        isBlasting = true;

        for (int i = 0; i < cannonsLength; i++)
        {
            particleProjectile.Shoot(bulletsPerShot, cannons[i]);

            // With a delay, the effects play just before the wait that follows each cannon.
            if (delayBetweenCannons > 0)
            {
                SoundPlayer.instance.PlaySound(soundData);

                if (shakeData != null)
                {
                    stackableShake.Shake(shakeData);
                }

                for (float t = 0; t < delayBetweenCannons; t += Time.fixedDeltaTime)
                {
                    yield return waitForFixedUpdate;
                }
            }
        }

        if (delayBetweenCannons == 0)
        {
            SoundPlayer.instance.PlaySound(soundData);

            if (shakeData != null)
            {
                stackableShake.Shake(shakeData);
            }
        }

        isBlasting = false;
    }
}
