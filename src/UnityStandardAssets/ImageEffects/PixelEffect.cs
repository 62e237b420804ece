/*
 * Pixelation effect: each frame is copied into a small point-filtered texture and back, so the
 * screen shows large square pixels.
 */
using UnityEngine;
namespace UnityStandardAssets.ImageEffects
{
	public class PixelEffect : PostEffectsBase
	{
		[SerializeField]
		private int verticalPixelCount;

		private RenderTexture renderTexture;

		public override bool CheckResources()
		{
			CheckSupport(false);

			return isSupported;				
		}
		
		// called when the effect is enabled, and when the scene is loaded
		private void OnEnable()
		{
			if (!CheckResources())
			{
				enabled = false;
			}
		}

	    private void OnRenderImage(RenderTexture source, RenderTexture destination)
	    {
		    int targetHeight = verticalPixelCount;
		    // Width follows the source aspect ratio: 1920x1080 with verticalPixelCount 180 gives
		    // 180 x 1.777 = 320. The count must be positive to give a valid texture.
		    int targetWidth = (int) (verticalPixelCount * ((float)source.width / source.height));

		    RenderTexture tempRT = RenderTexture.GetTemporary(targetWidth, targetHeight, 0, source.format, RenderTextureReadWrite.Default);
		    tempRT.filterMode = FilterMode.Point;
		    Graphics.Blit(source, tempRT);
		    Graphics.Blit(tempRT, destination);
		    RenderTexture.ReleaseTemporary(tempRT);

	    }
	    
	}
}
