/*
 * Keeps one shared copy of a border material and one blurred render texture as statics, so every
 * caller draws with the same instances. GetMaterial clones the given material on first use and
 * turns on the blurred-image keyword. SetTexture binds the current texture to that copy, so it
 * only has an effect once both exist.
 */
using UnityEngine;

public class BorderBlurredImageManager : MonoBehaviour
{
    public static RenderTexture renderTexture;
    private static Material material;

    private static int blurredImageID = Shader.PropertyToID("_BlurredImage");
    private static string useBlurredImageKeyWord = "_USE_BLURRED_IMAGE";

    public static Material GetMaterial(Material originalMaterial)
    {
        if (material == null)
        {
            material = new Material(originalMaterial);
        }

        material.EnableKeyword(useBlurredImageKeyWord);

        return material;
    }

    public static void ClearMaterial()
    {
        if (material != null)
        {
            Destroy(material);
        }
    }

    public static void SetTexture()
    {
        if (material != null)
        {
            material.SetTexture(blurredImageID, renderTexture);
        }
    }

    public static void CreateBlurredRenderTexture(int width, int height)
    {
        ClearBlurredRenderTexture();

        // Depth 0 means the texture has no depth buffer and holds colour only.
        renderTexture = new RenderTexture(width, height, 0, RenderTextureFormat.Default);
        renderTexture.filterMode = FilterMode.Bilinear;
        // Mirror wrapping reflects the image at its edges, so samples taken just outside the
        // texture reuse nearby border pixels.
        renderTexture.wrapMode = TextureWrapMode.Mirror;
    }

    public static void ClearBlurredRenderTexture()
    {
        if (renderTexture != null)
        {
            Destroy(renderTexture);
        }
    }
}
