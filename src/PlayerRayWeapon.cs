/*
 * Player ray weapon that adds a sound and an optional shake to blasts. The sound is gated by
 * playSound, which each ray's Shoot result overwrites, so it plays only when Shoot returned true
 * and is then cleared. The shake is not gated.
 */
using System.Collections;
using UnityEngine;

public class PlayerRayWeapon : RayWeapon
{
    #region Variables
    [SerializeField] protected SoundData soundData;

    [SerializeField] protected StackableShakeData shakeData;
    protected StackableShake stackableShake;

    protected bool playSound;
    #endregion

    public override void Initialize(Owner _owner)
    {
        base.Initialize(_owner);

        // The shake instance is cached only when shake data is set; each Shake call is guarded the
        // same way.
        if (shakeData != null)
        {
            stackableShake = StackableShake.instance;
        }
    }

    public override void Enable()
    {
        base.Enable();

        playSound = true;
    }

    public override void StopShoot()
    {
        base.StopShoot();

        playSound = true;
    }

    protected override IEnumerator BlastCoroutine()
    {
        isBlasting = true;

        for (int i = 0; i < cannonsLength; i++)
        {
            // Each iteration replaces the flag, so with zero delay the single sound after the loop
            // depends only on the last ray's Shoot result.
            playSound = rays[i].Shoot();

            if (delayBetweenCannons > 0)
            {
                if (playSound)
                {
                    SoundPlayer.instance.PlaySound(soundData);

                    playSound = false;
                }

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
            if (playSound)
            {
                SoundPlayer.instance.PlaySound(soundData);

                playSound = false;
            }

            if (shakeData != null)
            {
                stackableShake.Shake(shakeData);
            }
        }

        isBlasting = false;
    }
}
