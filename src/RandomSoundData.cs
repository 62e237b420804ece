/*
 * Sound settings holding several clips and an integer random range, alongside volume, pitch,
 * looping, sound type and voice limits.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "RandomSoundData", menuName = "ScriptableObjects/Audio/RandomSound", order = 1)]
public class RandomSoundData : ScriptableObject
{
    public AudioClip[] clips;

    public int randomRange;

    public float volume;

    public Vector2 pitch;
    public bool loop;
    public SoundType soundType;


    public int maxVoicesCount;
    public bool preventMultiplePlaysPerFrame;
}
