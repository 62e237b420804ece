/*
 * A trigger that, when activated, crossfades the music over 2 seconds toward the layer chosen in
 * the inspector.
 */
using UnityEngine;

public class DynamicMusicTrigger : Trigger
{
    private enum TargetAudioSource
    {
        MainMusic,
        SecondaryMusic
    }

    [SerializeField] private TargetAudioSource targetAudioSource;


    public override void Activate()
    {
        base.Activate();
        MainManager.instance.soundManager.dynamicMusicPlayer.CrossFade(2.0f, (int) targetAudioSource);
    }
}
