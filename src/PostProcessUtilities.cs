/*
 * Tracks temporary render textures in a dictionary the caller owns, keyed by RTNames. Each entry
 * holds the latest texture under that name and a counter. A get increments the counter and stores
 * a new texture from RenderTexture.GetTemporary. A release decrements it and returns the stored
 * texture to Unity's pool, so the counter shows the outstanding gets per name.
 */
using UnityEngine;
using System.Collections.Generic;

public static class PostProcessUtilities
{
    /// <summary>
    /// Fais appel à RenderTexture.GetTemporary et ajoute un filterMode bilinéaire sur la RT
    /// </summary>
    public static void GetTemporaryRenderTexture(int width, int height, RenderTextureFormat format, RTNames rtName, Dictionary<RTNames, TemporaryRenderTexture> temporaryRTs)
    {
        // TemporaryRenderTexture is a struct, so each change is made on a copy and must be written
        // back into the dictionary.
        TemporaryRenderTexture temporaryRenderTexture;
        // Check if the key already exists
        if (temporaryRTs.ContainsKey(rtName))
        {
            // Retrieve value
            temporaryRenderTexture = temporaryRTs[rtName];

            // Update
            temporaryRenderTexture.stat = temporaryRenderTexture.stat + 1;
            temporaryRTs[rtName] = temporaryRenderTexture;
        }
        else
        {
            temporaryRenderTexture = default(TemporaryRenderTexture);
            temporaryRenderTexture.stat = 1;
            temporaryRTs.Add(rtName, temporaryRenderTexture);
        }

        // Retrieve value
        temporaryRenderTexture = temporaryRTs[rtName];

        // Update
        temporaryRenderTexture.rt = RenderTexture.GetTemporary(width, height, 0, format);
        temporaryRenderTexture.rt.filterMode = FilterMode.Bilinear;
        // A second get under the same name overwrites rt, after which only the newest texture can
        // be released through this dictionary.
        temporaryRTs[rtName] = temporaryRenderTexture;
    }

    /// <summary>
    /// Release the render texture
    /// </summary>
    public static void ReleaseTemporaryRenderTexture(RTNames rtName, Dictionary<RTNames, TemporaryRenderTexture> temporaryRTs)
    {
        // An unknown name does nothing, and no entry is created.
        if (temporaryRTs.ContainsKey(rtName))
        {
            // Retrieve value
            TemporaryRenderTexture temporaryRenderTexture = temporaryRTs[rtName];

            // Update
            temporaryRenderTexture.stat = temporaryRenderTexture.stat - 1;

            RenderTexture.ReleaseTemporary(temporaryRenderTexture.rt);
            temporaryRTs[rtName] = temporaryRenderTexture;
        }
    }

    public static void DebugTemporaryRenderTexture(Dictionary<RTNames, TemporaryRenderTexture> temporaryRTs)
    {
        foreach (var temporaryRT in temporaryRTs)
        {
            Debug.Log(temporaryRT.Key.ToString());
            Debug.Log(temporaryRT.Value.stat);
        }
    }

    /// <summary>
    /// rt is the texture most recently obtained under a name, and stat counts gets minus releases
    /// for it.
    /// </summary>
    public struct TemporaryRenderTexture
    {
        public RenderTexture rt;
        public int stat;
    }

    public enum RTNames
    {
        MaskAndDistortionRT, DownSampleRT, blurTempRT, blurPass1RT, blurPass2RT, blurPass3RT, finaleRT
    }

    /// <summary>
    /// The members take the values 0 to 4 in declaration order.
    /// </summary>
    public enum PassIndex
    {
        BloomPrefilter,
        HorizontalBlur,
        VerticalBlur,
        BloomCombine,
        FinalComposite
    }
}
