/*
 * Serializable shake settings that choose a StackableShake noise type and shape it per axis, over
 * time and through a curve.
 */
using System;

using UnityEngine;

[Serializable]
public struct StackableShakeParam
{
    public StackableShake.NoiseType noiseType;

    public bool enableX;
    public bool enableY;
    public bool enableZ;

    public Vector3 amplitude;
    public Vector3 frequency;

    public bool randomSeed;
    public Vector3 seed;

    public float duration;
    public float delay;

    public AnimationCurve curve;
}
