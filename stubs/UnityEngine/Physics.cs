// Stand-in for the Unity engine (not the real engine): ray casts and box checks against box and mesh colliders, and the character controller.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>World-space box around the collider.</summary>
        public abstract Bounds bounds { get; }

        /// <summary>Hit along the ray within maxDistance, tested in the collider's local space (the ray parameter is the same there, the map being affine).</summary>
        internal abstract bool raycast(Ray ray, float maxDistance, out RaycastHit hit);

        internal RaycastHit makeHit(Ray ray, float t) =>
            new RaycastHit { point = ray.GetPoint(t), distance = t, collider = this };

        internal void localRay(Ray ray, out Vector3 origin, out Vector3 dir)
        {
            origin = transform.InverseTransformPoint(ray.origin);
            dir = transform.InverseTransformPoint(ray.origin + ray.direction) - origin;
        }

        // Slab test of a ray against an axis-aligned box; tEnter is where the ray enters.
        internal static bool slab(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float tEnter)
        {
            tEnter = float.NegativeInfinity;
            float tExit = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z;
                float lo = i == 0 ? min.x : i == 1 ? min.y : min.z, hi = i == 0 ? max.x : i == 1 ? max.y : max.z;
                if (Math.Abs(di) < 1e-12f) { if (oi < lo || oi > hi) return false; continue; }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                if (t1 > tEnter) tEnter = t1;
                if (t2 < tExit) tExit = t2;
                if (tEnter > tExit) return false;
            }
            return tExit >= 0;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        /// <summary>Fits the object's mesh when it has one, as the engine does.</summary>
        protected internal override void onAdded()
        {
            MeshFilter f = GetComponent<MeshFilter>();
            if (f != null && f.sharedMesh != null) { center = f.sharedMesh.bounds.center; size = f.sharedMesh.bounds.size; }
        }

        public override Bounds bounds => Renderer.worldBounds(transform, center, size * 0.5f);

        internal override bool raycast(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            localRay(ray, out Vector3 o, out Vector3 d);
            Vector3 half = size * 0.5f;
            // A ray starting inside the box does not hit it, as in the engine.
            if (!slab(o, d, center - half, center + half, out float t) || t < 0 || t > maxDistance) return false;
            hit = makeHit(ray, t);
            return true;
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }

        Mesh usedMesh()
        {
            if (sharedMesh != null) return sharedMesh;
            MeshFilter f = GetComponent<MeshFilter>();
            return f != null ? f.sharedMesh : null;
        }

        public override Bounds bounds => Renderer.worldBounds(transform, usedMesh());

        /// <summary>Nearest two-sided triangle hit (Möller–Trumbore).</summary>
        internal override bool raycast(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            Mesh m = usedMesh();
            if (m == null) return false;
            Bounds b = bounds;
            if (!slab(ray.origin, ray.direction, b.min, b.max, out _)) return false;
            localRay(ray, out Vector3 o, out Vector3 d);
            Vector3[] v = m.verts;
            int[] tri = m.tris;
            float best = maxDistance;
            int found = -1;
            for (int i = 0; i + 2 < tri.Length; i += 3)
            {
                Vector3 a = v[tri[i]], e1 = v[tri[i + 1]] - a, e2 = v[tri[i + 2]] - a;
                Vector3 p = Vector3.Cross(d, e2);
                float det = Vector3.Dot(e1, p);
                if (Math.Abs(det) < 1e-12f) continue;
                float inv = 1f / det;
                Vector3 s = o - a;
                float u = Vector3.Dot(s, p) * inv;
                if (u < 0 || u > 1) continue;
                Vector3 q = Vector3.Cross(s, e1);
                float w = Vector3.Dot(d, q) * inv;
                if (w < 0 || u + w > 1) continue;
                float t = Vector3.Dot(e2, q) * inv;
                if (t >= 0 && t <= best) { best = t; found = i; }
            }
            if (found < 0) return false;
            hit = makeHit(ray, best);
            return true;
        }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        /// <summary>Enabled colliders on active objects whose layer is in the mask.</summary>
        internal static IEnumerable<Collider> colliders(int layerMask)
        {
            foreach (var g in EngineHost.AllObjects)
                if (g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)
                    foreach (var c in g.GetComponents<Collider>()) if (c.enabled) yield return c;
        }

        internal static bool raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, Func<Collider, bool> skip)
        {
            hitInfo = default;
            bool any = false;
            foreach (var c in colliders(layerMask))
            {
                if (skip != null && skip(c)) continue;
                if (c.raycast(ray, maxDistance, out RaycastHit h) && (!any || h.distance < hitInfo.distance)) { hitInfo = h; any = true; }
            }
            return any;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            raycast(ray, out hitInfo, maxDistance, layerMask, null);

        /// <summary>True when the box (its rotated corners' axis-aligned box) overlaps the world bounds of a collider in the mask.</summary>
        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation = default, int layerMask = DefaultRaycastLayers)
        {
            if (orientation.x == 0 && orientation.y == 0 && orientation.z == 0 && orientation.w == 0) orientation = Quaternion.identity;
            Vector3 e = Vector3.zero;
            foreach (var axis in new[] { new Vector3(halfExtents.x, 0, 0), new Vector3(0, halfExtents.y, 0), new Vector3(0, 0, halfExtents.z) })
            {
                Vector3 r = orientation * axis;
                e += new Vector3(Math.Abs(r.x), Math.Abs(r.y), Math.Abs(r.z));
            }
            var box = new Bounds(center, e * 2f);
            foreach (var c in colliders(layerMask)) if (box.Intersects(c.bounds)) return true;
            return false;
        }

        public static void SyncTransforms() { }
    }

    [Flags]
    public enum CollisionFlags { None = 0, Below = 4 }

    /// <summary>Moves its transform; a downward move stops on the first collider below (not its own object's or its children's).</summary>
    public class CharacterController : Component
    {
        public float stepOffset { get; set; } = 0.3f;
        public bool isGrounded { get; private set; }

        public CollisionFlags Move(Vector3 motion)
        {
            Vector3 target = transform.position + motion;
            isGrounded = false;
            if (motion.y < 0)
            {
                // Cast down at the new x/z from stepOffset above the old height, so a small rise is climbed.
                float top = transform.position.y + stepOffset;
                var ray = new Ray(new Vector3(target.x, top, target.z), Vector3.down);
                if (Physics.raycast(ray, out RaycastHit hit, top - target.y, Physics.DefaultRaycastLayers, isMine))
                {
                    target.y = hit.point.y;
                    isGrounded = true;
                }
            }
            transform.position = target;
            return isGrounded ? CollisionFlags.Below : CollisionFlags.None;
        }

        // Its own object's and its children's colliders, and triggers, do not stop it.
        bool isMine(Collider c)
        {
            if (c.isTrigger) return true;
            for (Transform t = c.transform; t != null; t = t.parent) if (t == transform) return true;
            return false;
        }
    }
}
