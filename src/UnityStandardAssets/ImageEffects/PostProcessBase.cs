/*
 * Base component for camera post-processing. It listens to PostProcessManager.OnPostProcess and,
 * on each call, checks again whether the saved preferences allow the effect and whether its shader
 * yields a usable material. Subclasses override Enable and CheckResources, and they share the
 * material and the map of named temporary render textures.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	[RequireComponent (typeof(Camera))]
	[ExecuteInEditMode]
	public class PostProcessBase : MonoBehaviour {
	
		[SerializeField]
		protected Camera postProcessCamera;

		[SerializeField]
		protected Shader postProcessShader;
				
		protected bool isActive;

		protected Material material;
		
		protected Dictionary<PostProcessUtilities.RTNames, PostProcessUtilities.TemporaryRenderTexture> temporaryRTs = new Dictionary<PostProcessUtilities.RTNames, PostProcessUtilities.TemporaryRenderTexture>();
		
		
		protected virtual void Awake ()
		{
			PostProcessManager.OnPostProcess += Enable;
		}
		
		protected virtual void OnDestroy ()
		{
			PostProcessManager.OnPostProcess -= Enable;
		}
		
		protected virtual void OnDisable () 
		{
			// Unity's bool conversion of a destroyed or missing material is false, so this only
			// destroys a live one. A later CheckResources then sees a null material and builds a
			// new one.
			if(!!material)
				DestroyImmediate(material);
		}
		
		public virtual void Enable()
		{
			isActive = SaveManager.instance.preferences.postProcess;
			if (isActive)
			{
				isActive = CheckResources();
			}
		}
		
		protected bool CheckShaderAndCreateMaterial (Shader shader)
		{
			if(!shader) 
			{
				Debug.Log("Missing shader in " + ToString ());
				return false;
			}
			
			if (material != null && material.shader == shader && shader.isSupported)
				return true;

			if(!shader.isSupported) 
			{
				Debug.Log("The shader " + shader.ToString() + " on effect "+ ToString() + " is not supported on this platform!");
				return false;
			}

			
			material = new Material (shader);
			material.hideFlags = HideFlags.DontSave;
			return true;
		}

		public virtual bool CheckResources ()
		{
			return CheckShaderAndCreateMaterial(postProcessShader);
		}
	}	
}
