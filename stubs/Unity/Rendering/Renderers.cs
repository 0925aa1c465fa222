// Stand-in for the Unity engine's materials, shaders, renderers, meshes and cameras (no drawing; projection math is real).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly List<string> idNames = new List<string>();
        /// <summary>Shaders that loaded bundles hold; Find looks among them.</summary>
        internal static readonly List<Shader> loaded = new List<Shader>();

        public Shader(string name) { this.name = name; }
        public static Shader Find(string name) => loaded.LastOrDefault(s => s && s.name == name);
        public static int PropertyToID(string name) { lock (ids) { if (!ids.TryGetValue(name, out var id)) { id = ids[name] = idNames.Count; idNames.Add(name); } return id; } }
        internal static string IdName(int id) { lock (ids) return idNames[id]; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public Material(Shader shader) { this.shader = shader; name = shader ? shader.name : ""; }
        public Material(Material source) { shader = source.shader; name = source.name; renderQueue = source.renderQueue; foreach (var p in source.props) props[p.Key] = p.Value; }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        T Get<T>(string n, T def) => props.TryGetValue(n, out var v) && v is T t ? t : def;
        /// <summary>
        /// HasProperty here is true only for names something has set on this material, while Unity
        /// reports whether the shader declares the property; likewise the getters fall back to
        /// fixed defaults (white, (1, 1, 0, 0), 0, null) rather than the shader's own property
        /// defaults.
        /// </summary>
        public bool HasProperty(string n) => props.ContainsKey(n);
        public bool HasProperty(int id) => HasProperty(Shader.IdName(id));
        public void SetFloat(string n, float v) => props[n] = v;
        public void SetFloat(int id, float v) => SetFloat(Shader.IdName(id), v);
        public float GetFloat(string n) => Get(n, 0f);
        public float GetFloat(int id) => GetFloat(Shader.IdName(id));
        public void SetInt(string n, int v) => props[n] = (float)v;
        public void SetInt(int id, int v) => SetInt(Shader.IdName(id), v);
        public int GetInt(string n) => (int)Get(n, 0f);
        public int GetInt(int id) => GetInt(Shader.IdName(id));
        public void SetColor(string n, Color v) => props[n] = v;
        public void SetColor(int id, Color v) => SetColor(Shader.IdName(id), v);
        public Color GetColor(string n) => Get(n, Color.white);
        public Color GetColor(int id) => GetColor(Shader.IdName(id));
        public void SetVector(string n, Vector4 v) => props[n] = v;
        public void SetVector(int id, Vector4 v) => SetVector(Shader.IdName(id), v);
        public Vector4 GetVector(string n) => Get(n, new Vector4(1, 1, 0, 0));
        public Vector4 GetVector(int id) => GetVector(Shader.IdName(id));
        public void SetTexture(string n, Texture v) => props[n] = v;
        public void SetTexture(int id, Texture v) => SetTexture(Shader.IdName(id), v);
        public Texture GetTexture(string n) => Get<Texture>(n, null);
        public Texture GetTexture(int id) => GetTexture(Shader.IdName(id));
    }

    public class Renderer : Component
    {
        Material[] shared = Array.Empty<Material>();
        bool own;
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public Material sharedMaterial { get => shared.Length > 0 ? shared[0] : null; set { shared = new[] { value }; own = false; } }
        public Material[] sharedMaterials { get => (Material[])shared.Clone(); set { shared = (Material[])value.Clone(); own = false; } }

        // Like Unity, reading material(s) gives this renderer its own copies once.
        public Material material { get => materials.FirstOrDefault(); set => sharedMaterial = value; }
        public Material[] materials
        {
            get
            {
                if (!own) { shared = shared.Select(m => m ? new Material(m) { name = m.name + " (Instance)" } : m).ToArray(); own = true; }
                return (Material[])shared.Clone();
            }
            set { shared = (Material[])value.Clone(); own = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public Vector2 size { get; set; } = Vector2.one;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = { Vector3.zero, Vector3.forward };
        public int positionCount { get => positions.Length; set => Array.Resize(ref positions, value); }
        public bool loop { get; set; }
        public float widthMultiplier { get; set; } = 1;
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
        public void SetPositions(Vector3[] ps) { for (var i = 0; i < ps.Length && i < positions.Length; i++) positions[i] = ps[i]; }
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = Array.Empty<Vector3>();
        public int[] triangles { get; set; } = Array.Empty<int>();
        public void Clear() { vertices = Array.Empty<Vector3>(); triangles = Array.Empty<int>(); }
    }

    public class MeshFilter : Component
    {
        Mesh m;
        public Mesh mesh { get => m ??= new Mesh(); set => m = value; }
    }

    /// <summary>A camera with Unity's perspective (or orthographic) projection on the screen or its target texture.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60;
        public float nearClipPlane { get; set; } = 0.3f;
        public float depth { get; set; }
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5;
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public int pixelWidth => targetTexture ? targetTexture.width : (int)(Screen.width * rect.width);
        public int pixelHeight => targetTexture ? targetTexture.height : (int)(Screen.height * rect.height);
        public float aspect => (float)pixelWidth / pixelHeight;

        public static Camera[] allCameras => FindObjectsOfType<Camera>().Where(c => c.enabled).OrderBy(c => c.depth).ToArray();
        /// <summary>
        /// When no enabled camera carries the MainCamera tag, this falls back to the enabled camera
        /// with the lowest depth, whereas Unity's Camera.main gives null in that case.
        /// </summary>
        public static Camera main => allCameras.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? allCameras.FirstOrDefault();

        /// <summary>
        /// Renders nothing in this stub, unlike Unity, which draws the camera's view into its
        /// target at once.
        /// </summary>
        public void Render() { }

        Vector3 ViewPoint(Vector3 screen, float z)
        {
            float nx = screen.x / pixelWidth * 2 - 1, ny = screen.y / pixelHeight * 2 - 1;
            if (orthographic) return new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, z);
            var t = Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            return new Vector3(nx * t * aspect * z, ny * t * z, z);
        }

        Vector3 ToWorld(Vector3 view) => transform.position + transform.rotation * view;

        public Ray ScreenPointToRay(Vector3 pos)
        {
            var near = ToWorld(ViewPoint(pos, nearClipPlane));
            var dir = orthographic ? transform.forward : near - transform.position;
            return new Ray(near, dir);
        }

        public Vector3 ScreenToWorldPoint(Vector3 pos) => ToWorld(ViewPoint(pos, pos.z));

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            var v = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            if (orthographic) return new Vector3((v.x / (orthographicSize * aspect) + 1) / 2 * pixelWidth, (v.y / orthographicSize + 1) / 2 * pixelHeight, v.z);
            var t = Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            var z = Math.Abs(v.z) < 1e-6f ? 1e-6f : v.z;
            return new Vector3((v.x / (z * t * aspect) + 1) / 2 * pixelWidth, (v.y / (z * t) + 1) / 2 * pixelHeight, v.z);
        }

    }
}
