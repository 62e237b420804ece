using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Camera shake made of layers that add up. Each layer starts after its delay and moves this
/// transform locally by noise times amplitude on its enabled axes, weighted by its curve (or a
/// linear fade) over its duration. Runs on scaled time, so it holds during a pause.
/// </summary>
public class StackableShake : MonoBehaviour
{
    public enum NoiseType
    {
        Perlin,
        Random
    }

    private class Layer
    {
        public StackableShakeParam param;
        public Vector3 seed;
        public float startTime;
    }

    public static StackableShake instance;

    private List<Layer> layers = new List<Layer>();
    private Vector3 appliedOffset;

    private void Awake()
    {
        instance = this;
        if (SaveManager.instance != null)
        {
            enabled = SaveManager.instance.preferences.cameraShake;
        }
    }

    public void Shake(StackableShakeData data)
    {
        Shake(data.stackableShakeParam);
    }

    public void Shake(StackableShakeParam param)
    {
        if (!enabled || param.duration <= 0) return;

        Layer layer = new Layer();
        layer.param = param;
        layer.seed = param.randomSeed ? new Vector3(Random.value, Random.value, Random.value) * 1000f : param.seed;
        layer.startTime = Time.time + param.delay;
        layers.Add(layer);
    }

    /// <summary>
    /// Drops every layer and puts the transform back where the shake found it.
    /// </summary>
    public void ResetComponent()
    {
        layers.Clear();
        transform.localPosition -= appliedOffset;
        appliedOffset = Vector3.zero;
    }

    private void LateUpdate()
    {
        Vector3 offset = Vector3.zero;

        for (int i = layers.Count - 1; i >= 0; i--)
        {
            Layer layer = layers[i];
            float t = Time.time - layer.startTime;
            if (t < 0) continue;
            if (t >= layer.param.duration)
            {
                layers.RemoveAt(i);
                continue;
            }

            float ratio = t / layer.param.duration;
            AnimationCurve curve = layer.param.curve;
            float weight = (curve != null && curve.length > 0) ? curve.Evaluate(ratio) : 1f - ratio;

            Vector3 amplitude = layer.param.amplitude * weight;
            if (layer.param.enableX) offset.x += Noise(layer, t, layer.seed.x, layer.param.frequency.x) * amplitude.x;
            if (layer.param.enableY) offset.y += Noise(layer, t, layer.seed.y, layer.param.frequency.y) * amplitude.y;
            if (layer.param.enableZ) offset.z += Noise(layer, t, layer.seed.z, layer.param.frequency.z) * amplitude.z;
        }

        // Only the change of offset is applied, so whatever else moves this transform is kept.
        transform.localPosition += offset - appliedOffset;
        appliedOffset = offset;
    }

    /// <summary>
    /// A value in -1..1: Perlin noise read along time at the axis frequency, or a fresh random one.
    /// </summary>
    private float Noise(Layer layer, float t, float seed, float frequency)
    {
        if (layer.param.noiseType == NoiseType.Random)
        {
            return Random.Range(-1f, 1f);
        }
        return Mathf.PerlinNoise(seed, t * frequency) * 2f - 1f;
    }
}
