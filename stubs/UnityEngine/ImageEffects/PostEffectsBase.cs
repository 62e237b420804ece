// Stand-in for Unity Standard Assets' UnityStandardAssets.ImageEffects.PostEffectsBase, the base
// of the image effects: every effect is supported here and its material is made from its shader.
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(Camera))]
    public class PostEffectsBase : MonoBehaviour
    {
        protected bool isSupported = true;
        private List<Material> createdMaterials = new List<Material>();

        /// <summary>Returns m2Create when it already uses the shader, else a new material from it; null without a shader.</summary>
        protected Material CheckShaderAndCreateMaterial(Shader s, Material m2Create)
        {
            if (!s)
            {
                Debug.Log("Missing shader in " + ToString());
                enabled = false;
                return null;
            }
            if (m2Create && m2Create.shader == s)
            {
                return m2Create;
            }
            m2Create = new Material(s);
            m2Create.hideFlags = HideFlags.DontSave;
            createdMaterials.Add(m2Create);
            return m2Create;
        }

        protected bool CheckSupport(bool needDepth)
        {
            isSupported = true;
            return isSupported;
        }

        public virtual bool CheckResources()
        {
            Debug.LogWarning("CheckResources () for " + ToString() + " should be overwritten.");
            return isSupported;
        }

        protected void Start()
        {
            CheckResources();
        }

        protected void ReportAutoDisable()
        {
            Debug.LogWarning("The image effect " + ToString() + " has been disabled as it's not supported on the current platform.");
        }

        private void OnDestroy()
        {
            foreach (Material m in createdMaterials)
            {
                if (m)
                {
                    DestroyImmediate(m);
                }
            }
            createdMaterials.Clear();
        }
    }
}
