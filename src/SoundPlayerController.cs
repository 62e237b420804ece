/*
 * Plays its SoundData through the shared SoundPlayer each time the object is enabled.
 */
using UnityEngine;

public class SoundPlayerController : MonoBehaviour
{
    [SerializeField] protected SoundData data = null;

    protected virtual void OnEnable()
    {
        SoundPlayer.instance.PlaySound(data);
    }
}
