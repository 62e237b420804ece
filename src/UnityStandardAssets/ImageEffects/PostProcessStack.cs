/*
 * Combines bloom, screen distortion and chromatic aberration in one material whose shader keywords
 * follow the saved preferences. Enable turns the component off when none of the three is chosen,
 * and it records whether bloom runs and whether a mask is needed. CheckResources, run from the
 * base Enable, first decides between a float mask and a source-format mask. Each frame, an
 * inactive replacement camera can render tagged objects into the mask, and bloom builds a blurred
 * texture through three halving blur levels and a combining pass. A final pass then writes the
 * result to destination.
 */
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	[RequireComponent(typeof(Camera))]
	[ExecuteInEditMode]
	public class PostProcessStack : PostProcessBase
	{
		/// <summary>
		/// The values are shader pass indices used in OnRenderImage, so their order must match
		/// postProcessShader's passes.
		/// </summary>
		enum BloomPass { DownSample, BlurHorizontal, BlurVertical, ComputeBokeh, Final }

		[SerializeField]
		private Camera replacementCamera;

		[SerializeField]
		private Shader replacementShader;

		[SerializeField]
		private LayerMask replacementCameraCullingMask;

		/// <summary>
		/// Set by CheckResources from ARGBFloat support; Enable and OnRenderImage read it, so
		/// CheckResources must run first.
		/// </summary>
		private bool highQualityReplacementRT;
		static string replacementTag = "BloomType";
		static Color maskBackgroundColor = new Color(0.0f, 0.5f, 0.5f, 1);

		private bool bloom;
		/// <summary>
		/// Set when bloom or distortion is on; with chromatic aberration alone, no mask is
		/// rendered.
		/// </summary>
		private bool needReplacementTexture;
		
		public override void Enable() 
		{
			base.Enable();
			if (!isActive)
			{
				enabled = false;
				return;
			}

			Preferences preferences = SaveManager.instance.preferences;
			bloom = preferences.bloom;
			// With all three effects off, the component stays disabled and isActive is cleared.
			if(!bloom && !preferences.distortion && !preferences.chromaticAberration)
			{
				isActive = false;
				enabled = false;
				return;
			}
			enabled = true;
				
			if (bloom)
			{
				material.EnableKeyword (bloomKeyword);
			}
			else
			{
				material.DisableKeyword (bloomKeyword);
			}
			
			if (preferences.distortion)
			{
				material.EnableKeyword(distortionKeyword);
				// The precision keyword is enabled only when the mask falls back to the source
				// format.
				if (highQualityReplacementRT)
				{
					material.DisableKeyword(fixDistortionPrecisionkeyword);
				}
				else
				{
					material.EnableKeyword(fixDistortionPrecisionkeyword); // correct precision errors in distortion areas
				}
			}
			else
			{
				material.DisableKeyword(distortionKeyword);
			}
			
			if (preferences.chromaticAberration)
			{
				material.EnableKeyword(chromaticAberrationKeyword);
			}
			else
			{
				material.DisableKeyword(chromaticAberrationKeyword);
			}

			if (!preferences.bloom && !preferences.distortion)
			{
				needReplacementTexture = false;
			}
			else
			{
				needReplacementTexture = true;
			}
		}

		public override bool CheckResources()
		{			
			if (!base.CheckResources())
				return false;
			
			// A missing float format is not a failure; it only selects the lower-precision mask
			// path.
			if (SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.ARGBFloat))
			{
				highQualityReplacementRT = true;
			}
			else
			{
				highQualityReplacementRT = false;
			}
			return true;
		}

		// Remplace the camera rendering with a special black and white shaders camera
		public void SetUpCamera()
		{
			// Kept inactive so it renders only when OnRenderImage calls RenderWithShader.
			replacementCamera.gameObject.SetActive(false);
			replacementCamera.CopyFrom(postProcessCamera);
			replacementCamera.clearFlags = CameraClearFlags.SolidColor;
			replacementCamera.backgroundColor = maskBackgroundColor;
			// Full viewport, so the mask lines up with the whole source frame.
			replacementCamera.rect = new Rect(0, 0, 1, 1);
			replacementCamera.cullingMask = (int)replacementCameraCullingMask;
		}
		
		private static int blurredID = Shader.PropertyToID("_Blurred");
		private static int maskAndDistortionID = Shader.PropertyToID("_MaskAndDistortion");
		private static int blurDistanceID = Shader.PropertyToID("_BlurDistance");
		/// <summary>
		/// Shader keywords toggled by Enable; the names must match the keywords declared in
		/// postProcessShader.
		/// </summary>
		private static string fixDistortionPrecisionkeyword = "_FIX_DISTORTION_PRECISION";
		private static string bloomKeyword = "_BLOOM";
		private static string distortionKeyword = "_DISTORTION";
		private static string chromaticAberrationKeyword = "_CHROMATIC_ABERRATION";
		
		void OnRenderImage(RenderTexture source, RenderTexture destination)
		{
			// Clears the name map each frame; every texture acquired below is released before this
			// method returns.
			temporaryRTs.Clear();

			if (needReplacementTexture)
			{
				bool useHighQualityMask = highQualityReplacementRT;

				if (useHighQualityMask)
				{
					PostProcessUtilities.GetTemporaryRenderTexture(source.width, source.height, RenderTextureFormat.ARGBFloat,
						PostProcessUtilities.RTNames.MaskAndDistortionRT, temporaryRTs);
				}
				else
				{
					PostProcessUtilities.GetTemporaryRenderTexture(source.width, source.height, source.format,
						PostProcessUtilities.RTNames.MaskAndDistortionRT, temporaryRTs);
				}
				//Render all glowing objects on the render texture
				replacementCamera.targetTexture = temporaryRTs[PostProcessUtilities.RTNames.MaskAndDistortionRT].rt;
				replacementCamera.RenderWithShader(replacementShader, replacementTag);

				// The mask is bound before the bloom and final passes, which run with this same
				// material.
				material.SetTexture(maskAndDistortionID, temporaryRTs[PostProcessUtilities.RTNames.MaskAndDistortionRT].rt);
			}

			if (bloom)
			{
				// For 1920x1080: downsample and first blur at 960x540, second at 480x270, third at
				// 240x135, and the combine back at 480x270.
				var rtW = source.width/2;
				var rtH = source.height/2;
				var width = rtW;
				var height = rtH;
			
				PostProcessUtilities.GetTemporaryRenderTexture(width, height, source.format, PostProcessUtilities.RTNames.DownSampleRT, temporaryRTs);
				
				Graphics.Blit (source, temporaryRTs[PostProcessUtilities.RTNames.DownSampleRT].rt, material, (int) BloomPass.DownSample);

				// BLUR - RENDER .. 

				material.SetFloat(blurDistanceID, 1.0f);
				// The blur distance grows with each level (1, 2, then 3) as the textures shrink.
				PostProcessUtilities.GetTemporaryRenderTexture(width, height, source.format, PostProcessUtilities.RTNames.blurPass1RT, temporaryRTs);
				PostProcessUtilities.GetTemporaryRenderTexture(width, height, source.format, PostProcessUtilities.RTNames.blurTempRT, temporaryRTs);

				Graphics.Blit (temporaryRTs[PostProcessUtilities.RTNames.DownSampleRT].rt, temporaryRTs[PostProcessUtilities.RTNames.blurTempRT].rt, material, (int)BloomPass.BlurHorizontal);
				Graphics.Blit (temporaryRTs[PostProcessUtilities.RTNames.blurTempRT].rt, temporaryRTs[PostProcessUtilities.RTNames.blurPass1RT].rt, material, (int)BloomPass.BlurVertical);
				// DownSampleRT and blurTempRT are freed once read, so blurTempRT can be requested
				// again at the next size.
				PostProcessUtilities.ReleaseTemporaryRenderTexture(PostProcessUtilities.RTNames.DownSampleRT, temporaryRTs);
				PostProcessUtilities.ReleaseTemporaryRenderTexture(PostProcessUtilities.RTNames.blurTempRT, temporaryRTs);

			// 2nd Downsample

				width = width / 2;
				height = height / 2;

				material.SetFloat(blurDistanceID, 2.0f);
				
				PostProcessUtilities.GetTemporaryRenderTexture(width, height, source.format, PostProcessUtilities.RTNames.blurPass2RT, temporaryRTs);
				PostProcessUtilities.GetTemporaryRenderTexture(width, height, source.format, PostProcessUtilities.RTNames.blurTempRT, temporaryRTs);

				Graphics.Blit (temporaryRTs[PostProcessUtilities.RTNames.blurPass1RT].rt, temporaryRTs[PostProcessUtilities.RTNames.blurTempRT].rt, material, (int)BloomPass.BlurHorizontal);
				Graphics.Blit (temporaryRTs[PostProcessUtilities.RTNames.blurTempRT].rt, temporaryRTs[PostProcessUtilities.RTNames.blurPass2RT].rt, material, (int)BloomPass.BlurVertical);
				PostProcessUtilities.ReleaseTemporaryRenderTexture(PostProcessUtilities.RTNames.blurTempRT, temporaryRTs);
				// blurPass1RT is no longer needed; blurPass2RT stays alive because the combining
				// pass reads it.
				PostProcessUtilities.ReleaseTemporaryRenderTexture(PostProcessUtilities.RTNames.blurPass1RT, temporaryRTs);


			// 3rd Downsample

				width = width / 2;
				height = height / 2;

				material.SetFloat(blurDistanceID, 3.0f);
				PostProcessUtilities.GetTemporaryRenderTexture(width, height, source.format, PostProcessUtilities.RTNames.blurPass3RT, temporaryRTs);
				PostProcessUtilities.GetTemporaryRenderTexture(width, height, source.format, PostProcessUtilities.RTNames.blurTempRT, temporaryRTs);

				Graphics.Blit (temporaryRTs[PostProcessUtilities.RTNames.blurPass2RT].rt, temporaryRTs[PostProcessUtilities.RTNames.blurTempRT].rt, material, (int)BloomPass.BlurHorizontal);
				Graphics.Blit (temporaryRTs[PostProcessUtilities.RTNames.blurTempRT].rt, temporaryRTs[PostProcessUtilities.RTNames.blurPass3RT].rt, material, (int)BloomPass.BlurVertical);
				PostProcessUtilities.ReleaseTemporaryRenderTexture(PostProcessUtilities.RTNames.blurTempRT, temporaryRTs);

				// This steps back up one level, to blurPass2RT's size. With integer halving, an
				// odd size can come back one pixel smaller: 341 gives 170, then 340.
				width *= 2;
				height *= 2;

				PostProcessUtilities.GetTemporaryRenderTexture(width, height, source.format, PostProcessUtilities.RTNames.blurTempRT, temporaryRTs);

				// The combining pass reads blurPass3RT as its source and blurPass2RT through
				// _Blurred.
				material.SetTexture(blurredID, temporaryRTs[PostProcessUtilities.RTNames.blurPass2RT].rt);

				Graphics.Blit(temporaryRTs[PostProcessUtilities.RTNames.blurPass3RT].rt, temporaryRTs[PostProcessUtilities.RTNames.blurTempRT].rt, material, (int)BloomPass.ComputeBokeh);
				PostProcessUtilities.ReleaseTemporaryRenderTexture(PostProcessUtilities.RTNames.blurPass3RT, temporaryRTs);
				PostProcessUtilities.ReleaseTemporaryRenderTexture(PostProcessUtilities.RTNames.blurPass2RT, temporaryRTs);

				// _Blurred is rebound to the combined result, so the final pass reads it instead
				// of the released blurPass2RT.
				material.SetTexture(blurredID, temporaryRTs[PostProcessUtilities.RTNames.blurTempRT].rt);
			}

			// The final pass always runs with whichever keywords Enable set, writing into a
			// full-size texture that is then copied to destination.
			PostProcessUtilities.GetTemporaryRenderTexture(source.width, source.height, source.format, PostProcessUtilities.RTNames.finaleRT, temporaryRTs);
			Graphics.Blit(source, temporaryRTs[PostProcessUtilities.RTNames.finaleRT].rt, material, (int)BloomPass.Final);			
			
			// remove allocated textures
			if (needReplacementTexture)
			{
				// The mask and the bloom result are released only after the final pass has read
				// them, and the camera is detached from the mask first.
				replacementCamera.targetTexture = null;
				
				PostProcessUtilities.ReleaseTemporaryRenderTexture(PostProcessUtilities.RTNames.MaskAndDistortionRT, temporaryRTs);
			}
			if (bloom)
			{
				PostProcessUtilities.ReleaseTemporaryRenderTexture(PostProcessUtilities.RTNames.blurTempRT, temporaryRTs);
			}
			
			Graphics.Blit(temporaryRTs[PostProcessUtilities.RTNames.finaleRT].rt, destination);
			PostProcessUtilities.ReleaseTemporaryRenderTexture(PostProcessUtilities.RTNames.finaleRT, temporaryRTs);
		}	
	}	
}
