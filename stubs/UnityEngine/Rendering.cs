// Stand-in for the Unity engine (not the real engine): meshes, renderers, materials, textures, lights, reflection probes, particle systems, the camera and the UnityEngine.Rendering enums.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum IndexFormat { UInt32 = 1 }
    public enum BlendMode { SrcAlpha = 5, OneMinusSrcAlpha = 10 }
    public enum ReflectionProbeMode { Baked = 0, Realtime = 1 }
    public enum ReflectionProbeRefreshMode { OnAwake = 0, EveryFrame = 1 }
    public enum ReflectionProbeTimeSlicingMode { AllFacesAtOnce = 0, NoTimeSlicing = 2 }
    public enum ReflectionProbeClearFlags { Skybox = 1 }
}

namespace UnityEngine
{
    public class Mesh : Object
    {
        internal Vector3[] verts = new Vector3[0];
        internal int[] tris = new int[0];
        Vector2[] uvs = new Vector2[0];

        public IndexFormat indexFormat { get; set; }
        public Bounds bounds { get; set; }
        public int vertexCount => verts.Length;

        /// <summary>Setting the vertices recomputes the bounds, as the engine does.</summary>
        public Vector3[] vertices { get => (Vector3[])verts.Clone(); set { verts = value == null ? new Vector3[0] : (Vector3[])value.Clone(); RecalculateBounds(); } }
        /// <summary>
        /// Indices are stored without a check in this stub, unlike Unity, which refuses triangles
        /// whose indices point past the vertex count.
        /// </summary>
        public int[] triangles { get => (int[])tris.Clone(); set => tris = value == null ? new int[0] : (int[])value.Clone(); }
        public Vector2[] uv { get => (Vector2[])uvs.Clone(); set => uvs = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }

        public void Clear()
        {
            verts = new Vector3[0]; tris = new int[0]; uvs = new Vector2[0];
            bounds = default;
        }

        /// <summary>
        /// Does nothing in this stub, unlike Unity, where Mesh.Optimize reorders the vertex and
        /// index data; vertices and triangles keep their order here.
        /// </summary>
        public void Optimize() { }

        public void RecalculateBounds()
        {
            if (verts.Length == 0) { bounds = default; return; }
            Vector3 min = verts[0], max = verts[0];
            foreach (var v in verts) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        /// <summary>Nothing reads normals here: no pixels are drawn.</summary>
        public void RecalculateNormals() { }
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

        protected internal override void onAdded() => sharedMaterials = new[] { new Material { name = "Default-Material" } };

        /// <summary>World-space box around the 8 corners of the object's mesh bounds; zero-size at the position without a mesh.</summary>
        public Bounds bounds
        {
            get
            {
                MeshFilter f = GetComponent<MeshFilter>();
                return worldBounds(transform, f != null ? f.sharedMesh : null);
            }
        }

        internal static Bounds worldBounds(Transform t, Mesh m) =>
            m == null ? new Bounds(t.position, Vector3.zero) : worldBounds(t, m.bounds.center, m.bounds.extents);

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
        public Material material => slots.Length == 0 ? null : ownCopy(0);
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
        readonly HashSet<string> keywords = new HashSet<string>();

        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            renderQueue = source.renderQueue;
            foreach (var kv in source.colors) colors[kv.Key] = kv.Value;
            foreach (var kv in source.floats) floats[kv.Key] = kv.Value;
            foreach (var kv in source.ints) ints[kv.Key] = kv.Value;
            mainTexture = source.mainTexture;
            keywords.UnionWith(source.keywords);
        }

        public int renderQueue { get; set; } = 2000;
        public Texture mainTexture { get; set; }

        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out Color c) ? c : default;
        public void SetFloat(string name, float value) => floats[name] = value;
        public void SetInt(string name, int value) => ints[name] = value;
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
        /// <summary>
        /// True only for names set earlier through SetColor, SetFloat or SetInt in this stub,
        /// unlike Unity, which asks the material's shader whether it declares the property.
        /// </summary>
        public bool HasProperty(string name) => colors.ContainsKey(name) || floats.ContainsKey(name) || ints.ContainsKey(name);
    }

    public enum FilterMode { Point = 0, Bilinear = 1 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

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

        /// <summary>
        /// Takes an array of any length and replaces the stored pixels in this stub, unlike Unity,
        /// which throws when the array is smaller than width times height.
        /// </summary>
        public void SetPixels(Color[] colors) => pixels = (Color[])colors.Clone();
        public Color[] GetPixels() => (Color[])pixels.Clone();
        /// <summary>
        /// Uploads nothing in this stub, and GetPixels reads the stored array, so changes show
        /// without it; in Unity, Apply is needed before the texture is drawn.
        /// </summary>
        public void Apply() { }
    }

    public class RenderTexture : Texture { }

    public enum LightType { Point = 2 }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public float range { get; set; } = 10f;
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
        /// <summary>
        /// Starts only this system in this stub, unlike Unity, whose Play also starts child
        /// particle systems by default.
        /// </summary>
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
        public float fieldOfView { get; set; } = 60f;
        public float aspect => (float)Screen.width / Screen.height;
        public float nearClipPlane { get; set; } = 0.3f;
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;

        /// <summary>The first enabled camera on an active object, in creation order.</summary>
        public static Camera main
        {
            // No tag is checked in this stub, unlike Unity, where Camera.main only returns a
            // camera tagged MainCamera.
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
            float h = z * (float)Math.Tan(fieldOfView * 0.5f * Math.PI / 180.0);
            return new Vector3((2f * vx - 1f) * h * aspect, (2f * vy - 1f) * h, z);
        }

        /// <summary>Starts on the near plane, as the engine's ray does.</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            Quaternion r = transform.rotation;
            Vector3 near = transform.position + r * viewToLocal(position.x, position.y, nearClipPlane);
            Vector3 dir = r * viewToLocal(position.x, position.y, 1f);
            return new Ray(near, dir);
        }

        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(new Vector3(position.x / pixelWidth, position.y / pixelHeight, 0));

        /// <summary>z is the distance from the camera along its forward axis.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) =>
            transform.position + transform.rotation * viewToLocal(position.x / pixelWidth, position.y / pixelHeight, position.z);
    }
}
