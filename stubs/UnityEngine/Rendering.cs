// Stand-in for the Unity engine (not the real engine): meshes, renderers, materials, textures, lights, reflection probes, particle systems, the camera and the UnityEngine.Rendering enums.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum IndexFormat { UInt16 = 0, UInt32 = 1 }
    public enum BlendMode { Zero = 0, One = 1, DstColor = 2, SrcColor = 3, OneMinusDstColor = 4, SrcAlpha = 5, OneMinusSrcColor = 6, DstAlpha = 7, OneMinusDstAlpha = 8, SrcAlphaSaturate = 9, OneMinusSrcAlpha = 10 }
    public enum ReflectionProbeMode { Baked = 0, Realtime = 1, Custom = 2 }
    public enum ReflectionProbeRefreshMode { OnAwake = 0, EveryFrame = 1, ViaScripting = 2 }
    public enum ReflectionProbeTimeSlicingMode { AllFacesAtOnce = 0, IndividualFaces = 1, NoTimeSlicing = 2 }
    public enum ReflectionProbeClearFlags { Skybox = 1, SolidColor = 2 }
}

namespace UnityEngine
{
    public class Mesh : Object
    {
        internal Vector3[] verts = new Vector3[0];
        internal int[] tris = new int[0];
        Vector2[] uvs = new Vector2[0];
        Vector3[] norms = new Vector3[0];

        public IndexFormat indexFormat { get; set; }
        public Bounds bounds { get; set; }
        public int vertexCount => verts.Length;

        /// <summary>Setting the vertices recomputes the bounds, as the engine does.</summary>
        public Vector3[] vertices { get => (Vector3[])verts.Clone(); set { verts = value == null ? new Vector3[0] : (Vector3[])value.Clone(); RecalculateBounds(); } }
        public int[] triangles { get => (int[])tris.Clone(); set => tris = value == null ? new int[0] : (int[])value.Clone(); }
        public Vector2[] uv { get => (Vector2[])uvs.Clone(); set => uvs = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        public Vector3[] normals { get => (Vector3[])norms.Clone(); set => norms = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }

        public void Clear()
        {
            verts = new Vector3[0]; tris = new int[0]; uvs = new Vector2[0]; norms = new Vector3[0];
            bounds = default;
        }

        public void Optimize() { }

        public void RecalculateBounds()
        {
            if (verts.Length == 0) { bounds = default; return; }
            Vector3 min = verts[0], max = verts[0];
            foreach (var v in verts) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        /// <summary>Each vertex gets the normalised sum of the (area-weighted) normals of its triangles.</summary>
        public void RecalculateNormals()
        {
            var n = new Vector3[verts.Length];
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                int a = tris[i], b = tris[i + 1], c = tris[i + 2];
                Vector3 f = Vector3.Cross(verts[b] - verts[a], verts[c] - verts[a]);
                n[a] += f; n[b] += f; n[c] += f;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            norms = n;
        }
    }

    public class MeshFilter : Component
    {
        Mesh stored;
        /// <summary>Gives an empty mesh when none is set, as the engine instantiates one.</summary>
        public Mesh mesh { get { if (stored == null) stored = new Mesh(); return stored; } set => stored = value; }
        public Mesh sharedMesh { get => stored; set => stored = value; }
    }

    public class Renderer : Component
    {
        Material[] slots = new Material[0];
        bool[] own = new bool[0];

        public bool enabled { get; set; } = true;

        protected internal override void onAdded() => sharedMaterials = new[] { new Material { name = "Default-Material" } };

        /// <summary>World-space box around the 8 corners of the object's mesh bounds; zero-size at the position without a mesh.</summary>
        public Bounds bounds
        {
            get
            {
                MeshFilter f = GetComponent<MeshFilter>();
                Mesh m = f != null ? f.sharedMesh : null;
                if (m == null) return new Bounds(transform.position, Vector3.zero);
                return worldBounds(transform, m.bounds.center, m.bounds.extents);
            }
        }

        internal static Bounds worldBounds(Transform t, Vector3 center, Vector3 extents)
        {
            Vector3 min = Vector3.zero, max = Vector3.zero;
            for (int i = 0; i < 8; i++)
            {
                Vector3 p = t.TransformPoint(center + new Vector3((i & 1) == 0 ? -extents.x : extents.x, (i & 2) == 0 ? -extents.y : extents.y, (i & 4) == 0 ? -extents.z : extents.z));
                if (i == 0) { min = p; max = p; } else { min = Vector3.Min(min, p); max = Vector3.Max(max, p); }
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }

        Material ownCopy(int i)
        {
            if (!own[i] && slots[i] != null) { slots[i] = new Material(slots[i]) { name = slots[i].name + " (Instance)" }; own[i] = true; }
            return slots[i];
        }

        /// <summary>This renderer's own copy of the first material, made on first read.</summary>
        public Material material
        {
            get => slots.Length == 0 ? null : ownCopy(0);
            set => sharedMaterial = value;
        }
        public Material sharedMaterial
        {
            get => slots.Length == 0 ? null : slots[0];
            set
            {
                if (slots.Length == 0) { sharedMaterials = new[] { value }; return; }
                slots[0] = value; own[0] = false;
            }
        }
        public Material[] materials
        {
            get { for (int i = 0; i < slots.Length; i++) ownCopy(i); return (Material[])slots.Clone(); }
            set => sharedMaterials = value;
        }
        public Material[] sharedMaterials
        {
            get => (Material[])slots.Clone();
            set { slots = value == null ? new Material[0] : (Material[])value.Clone(); own = new bool[slots.Length]; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly HashSet<string> keywords = new HashSet<string>();

        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            renderQueue = source.renderQueue;
            foreach (var kv in source.colors) colors[kv.Key] = kv.Value;
            foreach (var kv in source.floats) floats[kv.Key] = kv.Value;
            foreach (var kv in source.ints) ints[kv.Key] = kv.Value;
            foreach (var kv in source.textures) textures[kv.Key] = kv.Value;
            keywords.UnionWith(source.keywords);
        }

        public int renderQueue { get; set; } = 2000;
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public string[] shaderKeywords => new List<string>(keywords).ToArray();

        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out Color c) ? c : default;
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float f) ? f : 0f;
        public void SetInt(string name, int value) => ints[name] = value;
        public int GetInt(string name) => ints.TryGetValue(name, out int i) ? i : 0;
        public void SetTexture(string name, Texture value) => textures[name] = value;
        public Texture GetTexture(string name) => textures.TryGetValue(name, out Texture t) ? t : null;
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
        public bool HasProperty(string name) => colors.ContainsKey(name) || floats.ContainsKey(name) || ints.ContainsKey(name) || textures.ContainsKey(name);
    }

    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
    }

    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }

        public void SetPixels(Color[] colors) => pixels = (Color[])colors.Clone();
        public Color[] GetPixels() => (Color[])pixels.Clone();
        public void SetPixel(int x, int y, Color color) => pixels[index(x, y)] = color;
        public Color GetPixel(int x, int y) => pixels[index(x, y)];
        int index(int x, int y) => Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1);
        public void Apply() { }
    }

    public class RenderTexture : Texture { }

    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3, Disc = 4 }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public float range { get; set; } = 10f;
        public float intensity { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
    }

    public class ReflectionProbe : Behaviour
    {
        public RenderTexture realtimeTexture { get; set; }
        public ReflectionProbeMode mode { get; set; } = ReflectionProbeMode.Baked;
        public ReflectionProbeRefreshMode refreshMode { get; set; } = ReflectionProbeRefreshMode.OnAwake;
        public ReflectionProbeTimeSlicingMode timeSlicingMode { get; set; } = ReflectionProbeTimeSlicingMode.AllFacesAtOnce;
        public int importance { get; set; } = 1;
        public float intensity { get; set; } = 1f;
        public float blendDistance { get; set; } = 1f;
        public Vector3 size { get; set; } = new Vector3(10, 10, 10);
        public Vector3 center { get; set; }
        public int resolution { get; set; } = 128;
        public bool hdr { get; set; } = true;
        public float shadowDistance { get; set; } = 100f;
        public ReflectionProbeClearFlags clearFlags { get; set; } = ReflectionProbeClearFlags.Skybox;
        public int cullingMask { get; set; } = -1;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
    }

    [RequireComponent(typeof(ParticleSystemRenderer))]
    public class ParticleSystem : Component
    {
        Vector3 shapeRotation;

        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;

        /// <summary>A module struct that writes through to this system, so a local copy changes it.</summary>
        public ShapeModule shape => new ShapeModule(this);

        public struct ShapeModule
        {
            readonly ParticleSystem system;
            internal ShapeModule(ParticleSystem system) { this.system = system; }
            public Vector3 rotation { get => system.shapeRotation; set => system.shapeRotation = value; }
        }
    }

    public class ParticleSystemRenderer : Renderer { }

    /// <summary>A perspective camera at its transform looking along +z; screen coordinates start bottom-left.</summary>
    public class Camera : Behaviour
    {
        float? fixedAspect;

        public float fieldOfView { get; set; } = 60f;
        public float aspect { get => fixedAspect ?? (float)Screen.width / Screen.height; set => fixedAspect = value; }
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public int cullingMask { get; set; } = -1;
        public float depth { get; set; }
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;

        /// <summary>The first enabled camera on an active object, in creation order.</summary>
        public static Camera main
        {
            get
            {
                foreach (var g in EngineHost.AllObjects)
                    if (g.activeInHierarchy)
                        foreach (var c in g.GetComponents<Camera>()) if (c.enabled) return c;
                return null;
            }
        }

        // Camera-space point (before rotation) at viewport (vx, vy) and depth z.
        Vector3 viewToLocal(float vx, float vy, float z)
        {
            float h = orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * 0.5f * Math.PI / 180.0);
            return new Vector3((2f * vx - 1f) * h * aspect, (2f * vy - 1f) * h, z);
        }

        /// <summary>Starts on the near plane, as the engine's ray does.</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            Quaternion r = transform.rotation;
            Vector3 near = transform.position + r * viewToLocal(position.x, position.y, nearClipPlane);
            Vector3 dir = orthographic ? r * Vector3.forward : r * viewToLocal(position.x, position.y, 1f);
            return new Ray(near, dir);
        }

        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(new Vector3(position.x / pixelWidth, position.y / pixelHeight, 0));

        /// <summary>z is the distance from the camera along its forward axis.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) =>
            transform.position + transform.rotation * viewToLocal(position.x / pixelWidth, position.y / pixelHeight, position.z);

        public Vector3 ViewportToWorldPoint(Vector3 position) =>
            transform.position + transform.rotation * viewToLocal(position.x, position.y, position.z);

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector3 unit = viewToLocal(1f, 1f, orthographic ? 1f : l.z);
            return new Vector3((l.x / unit.x + 1f) * 0.5f, (l.y / unit.y + 1f) * 0.5f, l.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }
    }
}
