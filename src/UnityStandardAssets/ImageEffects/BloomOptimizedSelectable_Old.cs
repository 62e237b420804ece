/*
 * Bloom effect that makes only chosen objects glow. An inactive replacement camera renders tagged
 * objects into a mask, the frame is halved through that mask, blurred over four rounds of two
 * passes, and composited back over the source. SetUpCamera and Initialize must both run before
 * rendering. When the preferences request a performance check, it also averages ten FPS reports
 * and can switch post-processing off.
 */
using UnityEngine;
namespace UnityStandardAssets.ImageEffects
{
	[RequireComponent(typeof(Camera))]
	[AddComponentMenu("Image Effects/Bloom and Glow/Bloom Optimized Selectable Old")]
	public class BloomOptimizedSelectable_Old : PostEffectsBase
	{
		[SerializeField]
		private Camera bloomCamera;

		[SerializeField]
		private Camera replacementCamera;

		[SerializeField]
		private Shader replacementShader;

		[SerializeField]
		private Shader fastBloomShader;

		[SerializeField]
		private LayerMask replacementCameraCullingMask;

		[SerializeField]
		private bool debug;
		
		private Material fastBloomMaterial;
		
		/// <summary>
		/// Shader property IDs; they keep their default value until Initialize is called.
		/// </summary>
		private int paramsID;
		private int blurSizeID;
		private int bloomID;
		private int maskID;

		//FPS check
		private int checkPerformanceIterations;
		/// <summary>
		/// Records whether OnEnable added the FPS handler, so that OnDisable removes it only in
		/// that case.
		/// </summary>
		private bool onFpsUpdateSubscribed;
		private float fpsMoy;

		/// <summary>
		/// RenderWithShader draws only objects whose shaders carry this tag, using the replacement
		/// shader's subshader with the matching tag value.
		/// </summary>
		private static string replacementTag = "BloomType";
		private static Color maskBackgroundColor = new Color(0.0f, 0.5f, 0.5f, 1);
		
		private void Awake()
		{
			onFpsUpdateSubscribed = false;
		}

		public void Initialize()
		{
			paramsID = Shader.PropertyToID("_Params");
			blurSizeID = Shader.PropertyToID("_BlurSize");
			bloomID = Shader.PropertyToID("_Bloom");
			maskID = Shader.PropertyToID("_Mask");
		}

		public override bool CheckResources()
		{
			CheckSupport(false);
			fastBloomMaterial = CheckShaderAndCreateMaterial(fastBloomShader, fastBloomMaterial); 

			if (!isSupported)
				ReportAutoDisable ();
			return isSupported;				
		}

		// called when the effect is enabled, and when the scene is loaded
		private void OnEnable()
		{
			// A failed resource check disables the component but still falls through to the FPS
			// subscription below.
			if(!CheckResources())
			{
				enabled = false;
			}
			if(SaveManager.instance != null && SaveManager.instance.preferences.checkPerformance)
			{
				fpsMoy = 0;
				onFpsUpdateSubscribed = true;
				PerformanceMonitoring.OnFpsUpdate += OnFpsUpdate;
			}
		}

		// called when the effect is disabled and when the scene is closed
		private void OnDisable()
		{
			if(fastBloomMaterial)
				DestroyImmediate(fastBloomMaterial);
			if(onFpsUpdateSubscribed)
			{
				onFpsUpdateSubscribed = false;
				PerformanceMonitoring.OnFpsUpdate -= OnFpsUpdate;
			}
		}

		void OnFpsUpdate(float fps, float _fpsMoy)
		{
			if(SaveManager.instance.preferences.checkPerformance)
			{
				checkPerformanceIterations++;
				// Samples are added after this check, so on the 11th call fpsMoy holds the first
				// ten. For example, ten reports of 20 fps give 200 / 10 = 20, which is below 25,
				// so post-processing is switched off.
				if(checkPerformanceIterations > 10)
				{
					// Clearing the flag makes later calls do nothing, although the handler stays
					// subscribed until OnDisable.
					SaveManager.instance.preferences.checkPerformance = false;
					if((fpsMoy / 10) < 25.0f) // we check performance with all options enabled so bloom is the fps killer
					{
						SaveManager.instance.preferences.postProcess = false;
					}
					SaveManager.instance.Save();
				}
				fpsMoy += fps;
			}
		}

		// Remplace the camera rendering with a special black and white shaders camera
		public void SetUpCamera()
		{
			// Kept inactive so it never renders by itself; OnRenderImage drives it through
			// RenderWithShader.
			replacementCamera.gameObject.SetActive(false);
			replacementCamera.CopyFrom(bloomCamera);
			replacementCamera.clearFlags = CameraClearFlags.SolidColor;
			replacementCamera.backgroundColor = maskBackgroundColor;
			replacementCamera.rect = new Rect(0, 0, 1, 1);
			replacementCamera.cullingMask = (int)replacementCameraCullingMask;
		}
		
		// called by camera to apply image effect
		private void OnRenderImage (RenderTexture source, RenderTexture destination)
		{			
			RenderTexture maskRT = RenderTexture.GetTemporary (source.width, source.height, 0, source.format, RenderTextureReadWrite.Linear);
			maskRT.filterMode = FilterMode.Bilinear;
			//Render all glowing objects on the render texture
			replacementCamera.targetTexture = maskRT;
			replacementCamera.RenderWithShader (replacementShader, replacementTag);

			fastBloomMaterial.SetVector (paramsID, new Vector4(0.25f, 1.0f, 0.25f, 1.0f)); //(Downscale, Intensity, Threshold)

			// Half resolution, so 1920x1080 gives 960x540; every blur buffer uses this size.
			int rtW = source.width/2;
			int rtH = source.height/2;

			source.filterMode = FilterMode.Bilinear;
			//Get the downscale image of 50%
			RenderTexture buffer = RenderTexture.GetTemporary (rtW, rtH, 0, source.format);
			buffer.filterMode = FilterMode.Bilinear;
			fastBloomMaterial.SetTexture (maskID, maskRT);
			// Pass 1 reads the mask bound on the line above, so SetTexture must come before this
			// Blit.
			Graphics.Blit (source, buffer, fastBloomMaterial, 1);

			if (debug)
			{
				Graphics.Blit (buffer, destination);
			}
			else
			{	
				//We navigate between the two buffers creating the blurred image
				//Here it is buffer, rtW and rtH
				for(int i=0; i<4; i++)
				{
					// The blur width grows each round: 0.004, 0.008, 0.012, then 0.016.
					fastBloomMaterial.SetFloat (blurSizeID, 0.004f * (i+1));

					RenderTexture buffer2 = RenderTexture.GetTemporary (rtW, rtH, 0, source.format);
					buffer2.filterMode = FilterMode.Bilinear;
					Graphics.Blit (buffer, buffer2, fastBloomMaterial, 2);
					// Each source buffer is released right after it is read, so only one blur
					// buffer stays alive between passes.
					RenderTexture.ReleaseTemporary (buffer);
					buffer = buffer2;	
					buffer2 = RenderTexture.GetTemporary (rtW, rtH, 0, source.format);
					buffer2.filterMode = FilterMode.Bilinear;
					Graphics.Blit (buffer, buffer2, fastBloomMaterial, 3);
					RenderTexture.ReleaseTemporary (buffer);
					buffer = buffer2;
				}

				fastBloomMaterial.SetTexture (bloomID, buffer);
				
				Graphics.Blit (source, destination, fastBloomMaterial, 0);
			}

			replacementCamera.targetTexture = null;
			RenderTexture.ReleaseTemporary (maskRT);
			// buffer holds either the last blur result or, in debug mode, the downscaled image;
			// both paths release it here.
			RenderTexture.ReleaseTemporary (buffer);
		}	
	}

}
