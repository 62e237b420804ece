/*
 * Writes a blurred, reduced copy of the camera image into BorderBlurredImageManager's render
 * texture, while the frame itself passes through unchanged. Enable keeps it off unless
 * post-processing and the border preference are on, the screen ratio is at least the reference
 * ratio, and no GameManager is running with more than one player. SetActive then creates or clears
 * the shared texture, toggles the component and raises OnEnablePostProcessBorder. A resolution
 * change re-runs Enable.
 */
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	[RequireComponent (typeof(Camera))]
	[ExecuteInEditMode]
	public class PostProcessBorder : PostProcessBase
	{
		/// <summary>
		/// The values are shader pass indices, so their order must match the passes in
		/// postProcessShader.
		/// </summary>
		enum BorderPass { BlurHorizontal, BlurVertical }

		public delegate void EnablePostProcessBorderEvent(bool isActive);
		public static event EnablePostProcessBorderEvent OnEnablePostProcessBorder;      
		public override void Enable() 
		{
			base.Enable();
			if (!isActive)
			{
				SetActive(false);
				return;
			}

			if (GameManager.instance != null && MainManager.instance.playersCount > 1)
			{
				isActive = false;
				SetActive(false);
				return;
			}
			
			if (ScreenResolutionManager.GetScreenRatio () < ScreenResolutionManager.referenceRatio)
			{
				isActive = false;
				SetActive(false);
				return;
			}
			isActive = SaveManager.instance.preferences.borderEffect;
			SetActive(isActive);
		}

		void SetActive (bool active)
		{
			if (active)
			{			
				// Sized from the camera's full pixel size, not the reduced size that is later
				// rendered into it.
				BorderBlurredImageManager.CreateBlurredRenderTexture(postProcessCamera.pixelWidth, postProcessCamera.pixelHeight);
				BorderBlurredImageManager.SetTexture();
			}
			else
			{
				BorderBlurredImageManager.ClearBlurredRenderTexture();
			}
			// Turning the component off runs the inherited OnDisable, which destroys the material.
			enabled = active;
			if (OnEnablePostProcessBorder != null)
			{
				OnEnablePostProcessBorder(active);
			}
		}

		protected override void Awake()
		{
			base.Awake();
			ScreenResolutionManager.OnResolutionChange += OnResolutionChange;
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
			ScreenResolutionManager.OnResolutionChange -= OnResolutionChange;
		}

		private static int blurDistanceID = Shader.PropertyToID("_BlurDistance");

		void OnRenderImage(RenderTexture source, RenderTexture destination)
		{	
			// quarter resolution
			int width = source.width / 2;
			// For 1920x1080, the first blur runs at 960x540 and the second at 480x270.
			int height = source.height / 2;

			// Blur
			material.SetFloat (blurDistanceID, 1.0f);
			
			// Setup the temporary resources used
			PostProcessUtilities.GetTemporaryRenderTexture(width, height, source.format, PostProcessUtilities.RTNames.blurPass1RT, temporaryRTs);
			PostProcessUtilities.GetTemporaryRenderTexture(width, height, source.format, PostProcessUtilities.RTNames.blurTempRT, temporaryRTs);
			
			// Do Gaussian blur here
			// downsample + horizontal gauss    (source -> blurTempRT)
			Graphics.Blit (source, temporaryRTs[PostProcessUtilities.RTNames.blurTempRT].rt, material, (int) BorderPass.BlurHorizontal);
			// vertical gauss                   (blurTempRT -> blurPass1RT)
			Graphics.Blit (temporaryRTs[PostProcessUtilities.RTNames.blurTempRT].rt, temporaryRTs[PostProcessUtilities.RTNames.blurPass1RT].rt, material, (int) BorderPass.BlurVertical);
			// blurTempRT is released here so that the name is free when it is requested again at
			// the smaller size.
			PostProcessUtilities.ReleaseTemporaryRenderTexture(PostProcessUtilities.RTNames.blurTempRT, temporaryRTs);

			// halve resolution again
			width = width / 2;
			height = height / 2;
			material.SetFloat(blurDistanceID, 2.0f);
			
			PostProcessUtilities.GetTemporaryRenderTexture(width, height, source.format, PostProcessUtilities.RTNames.blurPass2RT, temporaryRTs);
			PostProcessUtilities.GetTemporaryRenderTexture(width, height, source.format, PostProcessUtilities.RTNames.blurTempRT, temporaryRTs);

			//horizontal gauss (R)      (blurPass1RT -> blurTempRT)
			Graphics.Blit (temporaryRTs[PostProcessUtilities.RTNames.blurPass1RT].rt, temporaryRTs[PostProcessUtilities.RTNames.blurTempRT].rt, material, (int) BorderPass.BlurHorizontal);
			//vertical gauss (R)        (blurTempRT -> blurPass2RT)
			Graphics.Blit (temporaryRTs[PostProcessUtilities.RTNames.blurTempRT].rt, temporaryRTs[PostProcessUtilities.RTNames.blurPass2RT].rt, material, (int) BorderPass.BlurVertical);
			PostProcessUtilities.ReleaseTemporaryRenderTexture(PostProcessUtilities.RTNames.blurTempRT, temporaryRTs);

			PostProcessUtilities.ReleaseTemporaryRenderTexture(PostProcessUtilities.RTNames.blurPass1RT, temporaryRTs);
			
			// Blit scales the reduced result up to the size of the shared texture.
			Graphics.Blit (temporaryRTs[PostProcessUtilities.RTNames.blurPass2RT].rt, BorderBlurredImageManager.renderTexture);

			PostProcessUtilities.ReleaseTemporaryRenderTexture(PostProcessUtilities.RTNames.blurPass2RT, temporaryRTs);

			Graphics.Blit(source, destination);
		}	
		

		void OnResolutionChange ()
		{
			// Re-running Enable recreates the blurred texture at the camera's new pixel size when
			// the effect stays on.
			Enable();
		}
	}
}
