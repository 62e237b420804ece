/*
 * Plays its SoundData through SoundPlayer after delay seconds, counted from each enable, instead
 * of at once.
 */
using System.Collections;
using UnityEngine;

public class SoundPlayerControllerDelayed : SoundPlayerController
{
    [SerializeField] private float delay = 0;

    protected override void OnEnable()
    {
        // This override replaces the base behaviour, so there is no immediate play.
        StartCoroutine(PlaySoundCoroutine());
    }

    private IEnumerator PlaySoundCoroutine()
    {
        yield return new WaitForSeconds(delay);

        SoundPlayer.instance.PlaySound(data);
    }
}
