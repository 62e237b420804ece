// Stand-in for the Unity engine (UnityEngine): cameras, renderers, materials, shaders, textures, sprites,
// meshes, canvases and the Animator. Values are kept; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7, ARGBFloat = 11 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureFormat { RGBA32 = 4, ARGB32 = 5, RGB24 = 3 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
    public enum RenderTextureReadWrite { Default = 0, Linear = 1, sRGB = 2 }
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public class Camera : Behaviour
    {
        static readonly List<Camera> all = new List<Camera>();
        public Camera() { all.Add(this); }
        /// <summary>
        /// Unlike Unity, which gives null when no enabled camera is tagged MainCamera, this falls
        /// back to the first active, enabled camera of any tag.
        /// </summary>
        public static Camera main => all.Find(c => c && c.isActiveAndEnabled && c.CompareTag("MainCamera")) ?? all.Find(c => c && c.isActiveAndEnabled);
        public float orthographicSize { get; set; } = 5f;
        /// <summary>
        /// A new camera here starts orthographic, whereas a new Unity camera starts in perspective.
        /// </summary>
        public bool orthographic { get; set; } = true;
        public float aspect => pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 16f / 9f;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        [field: SerializeField] public int cullingMask { get; set; } = -1; // kept by Instantiate, as the camera component's settings are
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.SolidColor;
        public Color backgroundColor { get; set; } = Color.black;
        public RenderTexture targetTexture { get; set; }
        public float depth { get; set; }
        public int pixelWidth => Mathf.RoundToInt((targetTexture != null ? targetTexture.width : Screen.width) * rect.width);
        public int pixelHeight => Mathf.RoundToInt((targetTexture != null ? targetTexture.height : Screen.height) * rect.height);
        public void RenderWithShader(Shader shader, string replacementTag) { }

        public void CopyFrom(Camera other)
        {
            orthographicSize = other.orthographicSize; orthographic = other.orthographic; rect = other.rect; cullingMask = other.cullingMask;
            clearFlags = other.clearFlags; backgroundColor = other.backgroundColor; targetTexture = other.targetTexture; depth = other.depth;
            transform.position = other.transform.position; transform.rotation = other.transform.rotation;
        }
        public void Render() { }

        /// <summary>
        /// The orthographic formula is used even when orthographic is false, where Unity would
        /// apply the perspective projection.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 local = transform.InverseTransformPoint(p);
            float halfH = orthographicSize, halfW = orthographicSize * aspect;
            return new Vector3(local.x / (2f * halfW) + 0.5f, local.y / (2f * halfH) + 0.5f, local.z);
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, float> globalFloats = new Dictionary<string, float>();
        static readonly Dictionary<string, Vector4> globalVectors = new Dictionary<string, Vector4>();
        static readonly HashSet<string> keywords = new HashSet<string>();
        static readonly List<string> ids = new List<string>();
        /// <summary>
        /// Any name gives a new shader here, while Unity gives null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
        /// <summary>
        /// Ids here count up from 0 in order of first use, and an id not handed out by this method
        /// makes the int overloads throw.
        /// </summary>
        public static int PropertyToID(string name) { int i = ids.IndexOf(name); if (i < 0) { ids.Add(name); i = ids.Count - 1; } return i; }
        internal static string IdToName(int id) => ids[id];
        public static void SetGlobalFloat(string name, float value) => globalFloats[name] = value;
        public static void SetGlobalFloat(int id, float value) => globalFloats[IdToName(id)] = value;
        public static float GetGlobalFloat(string name) => globalFloats.TryGetValue(name, out float v) ? v : 0f;
        public static float GetGlobalFloat(int id) => GetGlobalFloat(IdToName(id));
        public static void SetGlobalVector(string name, Vector4 value) => globalVectors[name] = value;
        public static void SetGlobalVector(int id, Vector4 value) => globalVectors[IdToName(id)] = value;
        public static void EnableKeyword(string keyword) => keywords.Add(keyword);
        public static void DisableKeyword(string keyword) => keywords.Remove(keyword);
        public static bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
        /// <summary>
        /// Always true here, whereas Unity reports whether the current hardware can run the shader.
        /// </summary>
        public bool isSupported => true;
    }

    /// <summary>Keeps named shader values (Material and MaterialPropertyBlock).</summary>
    public class ShaderValues
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();
        protected T Get<T>(string name) => values.TryGetValue(name, out object v) && v is T t ? t : default;
        public void SetFloat(string name, float v) => values[name] = v;
        public void SetFloat(int id, float v) => values[Shader.IdToName(id)] = v;
        public float GetFloat(string name) => Get<float>(name);
        public float GetFloat(int id) => Get<float>(Shader.IdToName(id));
        public void SetInt(string name, int v) => values[name] = (float)v;
        public void SetColor(string name, Color v) => values[name] = v;
        public void SetColor(int id, Color v) => values[Shader.IdToName(id)] = v;
        public Color GetColor(string name) => Get<Color>(name);
        public Color GetColor(int id) => Get<Color>(Shader.IdToName(id));
        public void SetVector(string name, Vector4 v) => values[name] = v;
        public void SetVector(int id, Vector4 v) => values[Shader.IdToName(id)] = v;
        public Vector4 GetVector(string name) => Get<Vector4>(name);
        public Vector4 GetVector(int id) => Get<Vector4>(Shader.IdToName(id));
        public void SetTexture(string name, Texture v) => values[name] = v;
        public void SetTexture(int id, Texture v) => values[Shader.IdToName(id)] = v;
        public Texture GetTexture(string name) => Get<Texture>(name);
    }

    public sealed class MaterialPropertyBlock : ShaderValues
    {
        public void Clear() => values.Clear();
        internal void CopyTo(MaterialPropertyBlock other) { other.values.Clear(); foreach (var p in values) other.values[p.Key] = p.Value; }
    }

    public class Material : Object
    {
        readonly ShaderValues shaderValues = new ShaderValues();
        readonly HashSet<string> keywords = new HashSet<string>();
        public Shader shader { get; set; }
        public Material(Shader shader) { this.shader = shader; name = shader?.name; }
        public Material(Material source) { shader = source.shader; name = source.name; CopyPropertiesFromMaterial(source); }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public void CopyPropertiesFromMaterial(Material m) { foreach (var p in m.shaderValues.values) shaderValues.values[p.Key] = p.Value; keywords.UnionWith(m.keywords); }
        public void SetFloat(string n, float v) => shaderValues.SetFloat(n, v);
        public void SetFloat(int id, float v) => shaderValues.SetFloat(id, v);
        public float GetFloat(string n) => shaderValues.GetFloat(n);
        public float GetFloat(int id) => shaderValues.GetFloat(id);
        public void SetInt(string n, int v) => shaderValues.SetInt(n, v);
        public void SetColor(string n, Color v) => shaderValues.SetColor(n, v);
        public void SetColor(int id, Color v) => shaderValues.SetColor(id, v);
        public Color GetColor(string n) => shaderValues.GetColor(n);
        public Color GetColor(int id) => shaderValues.GetColor(id);
        public void SetVector(string n, Vector4 v) => shaderValues.SetVector(n, v);
        public void SetVector(int id, Vector4 v) => shaderValues.SetVector(id, v);
        public Vector4 GetVector(string n) => shaderValues.GetVector(n);
        public void SetTexture(string n, Texture v) => shaderValues.SetTexture(n, v);
        public void SetTexture(int id, Texture v) => shaderValues.SetTexture(id, v);
        public Texture GetTexture(string n) => shaderValues.GetTexture(n);
        public void EnableKeyword(string k) => keywords.Add(k);
        public void DisableKeyword(string k) => keywords.Remove(k);
        public bool IsKeywordEnabled(string k) => keywords.Contains(k);
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    /// <summary>Pixels kept in memory; PNG files decoded and encoded for real (StbImageSharp).</summary>
    public class Texture2D : Texture
    {
        Color32[] pixels;
        /// <summary>
        /// The format and mipChain arguments are ignored, and every texture keeps Color32 pixels.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { this.width = width; this.height = height; pixels = new Color32[width * height]; }
        public Color[] GetPixels() => Array.ConvertAll(pixels, c => (Color)c);
        public void Apply() { }

        // Nothing is drawn, so what is read from the screen is blank pixels of the asked size.
        public void ReadPixels(Rect source, int destX, int destY) { }

        public bool LoadImage(byte[] data)
        {
            StbImageSharp.ImageResult image;
            try { image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            width = image.Width; height = image.Height;
            pixels = new Color32[width * height];
            // Unity's rows run bottom to top.
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int i = ((height - 1 - y) * width + x) * 4;
                    pixels[y * width + x] = new Color32(image.Data[i], image.Data[i + 1], image.Data[i + 2], image.Data[i + 3]);
                }
            return true;
        }

        public byte[] EncodeToPNG()
        {
            var data = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[y * width + x];
                    int i = ((height - 1 - y) * width + x) * 4;
                    data[i] = c.r; data[i + 1] = c.g; data[i + 2] = c.b; data[i + 3] = c.a;
                }
            using (var stream = new System.IO.MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
                return stream.ToArray();
            }
        }
    }

    public class RenderTexture : Texture
    {
        static readonly List<RenderTexture> pool = new List<RenderTexture>();
        public static RenderTexture active { get; set; }
        public RenderTextureFormat format { get; set; }
        public int depth { get; set; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default) { this.width = width; this.height = height; this.depth = depth; this.format = format; }
        public bool Create() => true;
        public void Release() { }

        public static RenderTexture GetTemporary(int width, int height, int depth = 0, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            // Only width, height and format are matched, so a pooled texture may come back with
            // another depth, which Unity would not do.
            RenderTexture rt = pool.Find(r => r.width == width && r.height == height && r.format == format);
            if (rt != null) { pool.Remove(rt); return rt; }
            return new RenderTexture(width, height, depth, format);
        }

        /// <summary>
        /// readWrite is dropped.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite) => GetTemporary(width, height, depth, format);
        public static void ReleaseTemporary(RenderTexture rt) { if (rt != null && !pool.Contains(rt)) pool.Add(rt); }
    }

    public static class Graphics
    {
        /// <summary>The last blit, for a reader that checks what the post-processing did.</summary>
        public static (Texture source, RenderTexture dest, Material material) LastBlit { get; private set; }
        /// <summary>
        /// Blit copies no pixels; each overload only records its arguments in LastBlit, which Unity
        /// does not have, and the pass number is dropped.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) => LastBlit = (source, dest, null);
        public static void Blit(Texture source, RenderTexture dest, Material mat) => LastBlit = (source, dest, mat);
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) => LastBlit = (source, dest, mat);
    }

    public class Sprite : Object
    {
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public Texture2D texture { get; set; }
        /// <summary>
        /// The bounds are centred on zero whatever the pivot, while Unity shifts them by the pivot.
        /// </summary>
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f));
        public float pixelsPerUnit { get; set; } = 100f;
        public Vector2 pivot { get; set; }
        /// <summary>
        /// The pivot is kept as given, whereas Unity takes a normalized pivot here and reports
        /// sprite.pivot in pixels.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, pivot = pivot, name = "" };
    }

    public class Mesh : Object
    {
        Bounds? boundsOverride;
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];
        public Color[] colors { get; set; } = new Color[0];
        public Bounds bounds { set => boundsOverride = value; get { if (boundsOverride.HasValue) return boundsOverride.Value; var b = new Bounds(vertices.Length > 0 ? vertices[0] : Vector3.zero, Vector3.zero); foreach (Vector3 v in vertices) b.Encapsulate(v); return b; } }
        public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; colors = new Color[0]; }
        public void RecalculateBounds() => boundsOverride = null;
        public void RecalculateNormals() { }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
        /// <summary>
        /// Both properties share one mesh, while Unity's mesh getter gives the filter its own copy.
        /// </summary>
        public Mesh sharedMesh { get => mesh; set => mesh = value; }
    }

    public class Renderer : Component
    {
        readonly MaterialPropertyBlock block = new MaterialPropertyBlock();
        Material materialValue;
        bool instanced;
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        /// <summary>
        /// Unity's isVisible means some camera sees the renderer; here it is only enabled and
        /// active in the hierarchy.
        /// </summary>
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public Material sharedMaterial { get => materialValue; set { materialValue = value; instanced = false; } }
        /// <summary>
        /// Only the first material is kept, and the getter gives a one-element array even when that
        /// material is null.
        /// </summary>
        public Material[] sharedMaterials { get => new[] { materialValue }; set => sharedMaterial = value.Length > 0 ? value[0] : null; }

        // Reading material gives this renderer its own copy, as the engine does.
        public Material material
        {
            get { if (!instanced && materialValue != null) { materialValue = new Material(materialValue); instanced = true; } return materialValue; }
            set { materialValue = value; instanced = true; }
        }

        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        /// <summary>
        /// A null block throws here, while Unity takes null as clearing the block.
        /// </summary>
        public void SetPropertyBlock(MaterialPropertyBlock b) => b.CopyTo(block);
        public void GetPropertyBlock(MaterialPropertyBlock b) => block.CopyTo(b);
    }

    public class MeshRenderer : Renderer
    {
        /// <summary>
        /// Rotation is ignored: the box is moved and scaled but never widened to hold the rotated
        /// mesh, unlike Unity's world bounds.
        /// </summary>
        public override Bounds bounds { get { var f = GetComponent<MeshFilter>(); Bounds b = f?.mesh != null ? f.mesh.bounds : new Bounds(); return new Bounds(transform.TransformPoint(b.center), Vector3.Scale(b.size, transform.lossyScale)); } }
    }

    public enum SpriteDrawMode { Simple = 0, Sliced = 1, Tiled = 2 }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public Vector2 size { get; set; } = Vector2.one;
        public SpriteDrawMode drawMode { get; set; }
        /// <summary>
        /// The sprite's or size's box is only scaled, with no pivot, flip or rotation, and with a
        /// sprite set, size is ignored whatever the draw mode.
        /// </summary>
        public override Bounds bounds => new Bounds(transform.position, Vector3.Scale(sprite != null ? sprite.bounds.size : (Vector3)size, transform.lossyScale));
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public float planeDistance { get; set; } = 100f;
        public float scaleFactor { get; set; } = 1f;
        public float referencePixelsPerUnit { get; set; } = 100f;
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    /// <summary>Keeps its parameters; there is no state machine.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        public float speed { get; set; } = 1f;
        public static int StringToHash(string name) => Shader.PropertyToID("anim:" + name);
        T Get<T>(int id) => parameters.TryGetValue(id, out object v) && v is T t ? t : default;
        public void SetBool(string name, bool v) => parameters[StringToHash(name)] = v;
        public void SetBool(int id, bool v) => parameters[id] = v;
        public bool GetBool(string name) => Get<bool>(StringToHash(name));
        public bool GetBool(int id) => Get<bool>(id);
        public void SetFloat(string name, float v) => parameters[StringToHash(name)] = v;
        public void SetFloat(int id, float v) => parameters[id] = v;
        public float GetFloat(string name) => Get<float>(StringToHash(name));
        public float GetFloat(int id) => Get<float>(id);
        public void SetInteger(string name, int v) => parameters[StringToHash(name)] = v;
        public void SetInteger(int id, int v) => parameters[id] = v;
        public int GetInteger(string name) => Get<int>(StringToHash(name));
        /// <summary>
        /// With no state machine, nothing ever consumes a trigger, so it stays set until
        /// ResetTrigger or Rebind.
        /// </summary>
        public void SetTrigger(string name) => parameters[StringToHash(name)] = true;
        public void SetTrigger(int id) => parameters[id] = true;
        public void ResetTrigger(string name) => parameters.Remove(StringToHash(name));
        public void ResetTrigger(int id) => parameters.Remove(id);
        public bool IsTriggerSet(string name) => Get<bool>(StringToHash(name));
        public bool IsTriggerSet(int id) => Get<bool>(id);
        public void Play(string state) { }
        public void Play(string state, int layer, float normalizedTime) { }
        public void Rebind() => parameters.Clear();
    }
}
