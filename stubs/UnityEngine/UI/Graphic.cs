// Stand-in for the UnityEngine.UI graphics (Graphic, MaskableGraphic, Image, RawImage, Text,
// VertexHelper): they keep their values; nothing is drawn, so no mesh is ever built.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// The graphics only hold their values. SetVerticesDirty and SetMaterialDirty have empty
    /// bodies, where Unity queues a canvas rebuild. OnPopulateMesh only clears the helper, where
    /// Unity adds a quad for the rect. Setting raycastTarget only stores it, without Unity's
    /// raycast registration. Image's pixelsPerUnit and SetNativeSize follow Unity's arithmetic,
    /// with 100 when there is no sprite or canvas.
    /// </summary>
    public abstract class Graphic : UIBehaviour
    {
        private static Material s_DefaultUI;

        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public static Material defaultGraphicMaterial
        {
            get
            {
                if (s_DefaultUI == null)
                {
                    s_DefaultUI = new Material(Shader.Find("UI/Default"));
                }
                return s_DefaultUI;
            }
        }

        public virtual Material defaultMaterial
        {
            get { return defaultGraphicMaterial; }
        }

        public virtual Color color
        {
            get { return m_Color; }
            set
            {
                if (m_Color == value)
                {
                    return;
                }
                m_Color = value;
                SetVerticesDirty();
            }
        }

        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultMaterial; }
            set
            {
                if (m_Material == value)
                {
                    return;
                }
                m_Material = value;
                SetMaterialDirty();
            }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        public virtual void SetAllDirty()
        {
            SetMaterialDirty();
            SetVerticesDirty();
        }

        public virtual void SetVerticesDirty()
        {
        }

        public virtual void SetMaterialDirty()
        {
        }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class VertexHelper : IDisposable
    {
        private readonly List<Vector3> m_Positions = new List<Vector3>();

        public int currentVertCount
        {
            get { return m_Positions.Count; }
        }

        public void Clear()
        {
            m_Positions.Clear();
        }

        public void Dispose()
        {
            Clear();
        }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set
            {
                if (m_Sprite == value)
                {
                    return;
                }
                m_Sprite = value;
                SetAllDirty();
            }
        }

        // Sprite pixels per unit over the canvas' reference pixels per unit.
        public float pixelsPerUnit
        {
            get
            {
                float spritePixelsPerUnit = m_Sprite != null ? m_Sprite.pixelsPerUnit : 100f;
                Canvas canvas = GetComponentInParent<Canvas>();
                float referencePixelsPerUnit = canvas != null ? canvas.referencePixelsPerUnit : 100f;
                return spritePixelsPerUnit / referencePixelsPerUnit;
            }
        }

        public void SetNativeSize()
        {
            if (m_Sprite == null)
            {
                return;
            }
            RectTransform rect = rectTransform;
            float ppu = pixelsPerUnit;
            rect.anchorMax = rect.anchorMin;
            rect.sizeDelta = new Vector2(m_Sprite.rect.width / ppu, m_Sprite.rect.height / ppu);
            SetAllDirty();
        }
    }

    public class RawImage : MaskableGraphic
    {
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = string.Empty;

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                string newText = value ?? string.Empty;
                if (m_Text == newText)
                {
                    return;
                }
                m_Text = newText;
                SetVerticesDirty();
            }
        }
    }
}
