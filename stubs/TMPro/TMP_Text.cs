// Stand-in for TextMesh Pro (TMPro namespace): TMP_Text / TextMeshProUGUI keep their text, font,
// material, size and gradient settings; the font and gradient assets are plain data assets.
// Nothing is laid out or drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Asset : ScriptableObject
    {
        public Material material;
    }

    public class TMP_FontAsset : TMP_Asset
    {
    }

    public class TMP_ColorGradient : ScriptableObject
    {
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected Material m_sharedMaterial;
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected float m_fontSizeMin = 18f;
        [SerializeField] protected float m_fontSizeMax = 72f;
        [SerializeField] protected bool m_enableVertexGradient;
        [SerializeField] protected TMP_ColorGradient m_fontColorGradientPreset;

        public virtual string text
        {
            get { return m_text; }
            set
            {
                if (m_text == value)
                {
                    return;
                }
                m_text = value;
                SetVerticesDirty();
            }
        }

        // Setting a font also takes the font's own material, as TextMesh Pro does.
        public TMP_FontAsset font
        {
            get { return m_fontAsset; }
            set
            {
                if (m_fontAsset == value)
                {
                    return;
                }
                m_fontAsset = value;
                if (value != null)
                {
                    m_sharedMaterial = value.material;
                }
                SetAllDirty();
            }
        }

        public virtual Material fontSharedMaterial
        {
            get { return m_sharedMaterial; }
            set
            {
                if (m_sharedMaterial == value)
                {
                    return;
                }
                m_sharedMaterial = value;
                SetMaterialDirty();
            }
        }

        /// <summary>
        /// The size and gradient setters here only store the value; TextMesh Pro's setters also
        /// mark the text for a new layout and mesh.
        /// </summary>
        public float fontSize
        {
            get { return m_fontSize; }
            set { m_fontSize = value; }
        }

        public float fontSizeMin
        {
            get { return m_fontSizeMin; }
            set { m_fontSizeMin = value; }
        }

        public float fontSizeMax
        {
            get { return m_fontSizeMax; }
            set { m_fontSizeMax = value; }
        }

        public bool enableVertexGradient
        {
            get { return m_enableVertexGradient; }
            set { m_enableVertexGradient = value; }
        }

        public TMP_ColorGradient colorGradientPreset
        {
            get { return m_fontColorGradientPreset; }
            set { m_fontColorGradientPreset = value; }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
