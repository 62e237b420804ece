/*
 * The same cannon-by-cannon spawn as SpawnerWeapon, with a sound added. With a positive delay the
 * sound plays once per cannon, right after each spawn. With zero delay all cannons fire in one
 * frame and the sound plays once at the end.
 */
using System.Collections;
using UnityEngine;

public class SpawnerWeaponWithSound : SpawnerWeapon
{
    [SerializeField]
    private SoundData soundData;

    protected override IEnumerator BlastCoroutine()
    {
        // begin
        isBlasting = true;

        for (int i = 0; i < cannonsLength; i++)
        {
            pool.ActivateAndSetPositionAndRotation(cannons[i].position, cannons[i].rotation * offset);

            // wait
            if (delayBetweenCannons > 0)
            {
                SoundPlayer.instance.PlaySound(soundData);
                for (float f = 0; f < delayBetweenCannons; f += Time.fixedDeltaTime)
                {
                    yield return waitForFixedUpdate;
                }
            }
        }

        // Sound
        if (delayBetweenCannons == 0)
        {
            // With zero delay, four cannons still produce one sound.
            SoundPlayer.instance.PlaySound(soundData);
        }

        // end
        isBlasting = false;
    }
    
}
