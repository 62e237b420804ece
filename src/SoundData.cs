/*
 * Settings for playing one audio clip: volume, pitch, looping, sound type, a voice limit and a
 * once-per-frame flag.
 */
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "SoundData", menuName = "ScriptableObjects/Audio/Sound", order = 0)]
public class SoundData : ScriptableObject
{
    public AudioClip clip;

    public float volume;

    public Vector2 pitch;
    public bool loop;
    public SoundType soundType;


    public int maxVoicesCount;
    public bool preventMultiplePlaysPerFrame;
}
