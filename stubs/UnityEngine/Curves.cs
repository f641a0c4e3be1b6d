// Stand-in for the Unity engine (not the real engine): value types and maths.
// Mathf, Random, Hash128, AnimationCurve and Keyframe.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
        public static int Abs(int i) => Math.Abs(i);
        public static float Min(float a, float b) => a < b ? a : b;
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static float Clamp01(float v) => v < 0f ? 0f : v > 1f ? 1f : v;
        public static float Sign(float f) => f >= 0f ? 1f : -1f;
        public static float Round(float f) => (float)Math.Round(f);
        public static int RoundToInt(float f) => (int)Math.Round(f);
        public static float Floor(float f) => (float)Math.Floor(f);
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
        public static float InverseLerp(float a, float b, float v) => a != b ? Clamp01((v - a) / (b - a)) : 0f;

        // 2D gradient (Perlin) noise in 0..1; the tables are read-only, so any thread may call it.
        static readonly int[] perm = MakePermutation();
        static readonly float[] gradX = { 1, -1, 1, -1, 1, -1, 0, 0 };
        static readonly float[] gradY = { 1, 1, -1, -1, 0, 0, 1, -1 };

        static int[] MakePermutation()
        {
            int[] p = new int[512];
            for (int i = 0; i < 256; i++) p[i] = i;
            uint s = 0x9E3779B9;
            for (int i = 255; i > 0; i--)
            {
                s ^= s << 13; s ^= s >> 17; s ^= s << 5;
                int j = (int)(s % (uint)(i + 1));
                (p[i], p[j]) = (p[j], p[i]);
            }
            for (int i = 0; i < 256; i++) p[i + 256] = p[i];
            return p;
        }

        static double Fade(double t) => t * t * t * (t * (t * 6 - 15) + 10);
        static double Grad(int h, double x, double y) => gradX[h & 7] * x + gradY[h & 7] * y;

        public static float PerlinNoise(float x, float y)
        {
            double fx = Math.Floor(x), fy = Math.Floor(y);
            int X = (int)((long)fx & 255), Y = (int)((long)fy & 255);
            double dx = x - fx, dy = y - fy, u = Fade(dx), v = Fade(dy);
            int a = perm[X] + Y, b = perm[X + 1] + Y;
            double n0 = Grad(perm[a], dx, dy), n1 = Grad(perm[b], dx - 1, dy);
            double n2 = Grad(perm[a + 1], dx, dy - 1), n3 = Grad(perm[b + 1], dx - 1, dy - 1);
            double top = n0 + (n1 - n0) * u, bottom = n2 + (n3 - n2) * u;
            return Clamp01((float)((top + (bottom - top) * v + 1) * 0.5));
        }
    }

    public static class Random
    {
        static readonly object gate = new object();
        /// <summary>
        /// An unseeded System.Random with no InitState, so unlike Unity's Random, a sequence cannot
        /// be replayed from a seed.
        /// </summary>
        static System.Random rng = new System.Random();

        // 0..1, both ends included
        public static float value { get { lock (gate) return (float)(rng.Next() / (double)(int.MaxValue - 1)); } }

        public static float Range(float min, float max) => min + (max - min) * value;

        public static int Range(int min, int max)
        {
            if (max <= min) return min;
            lock (gate) return rng.Next(min, max);
        }
    }

    public struct Hash128
    {
        // running 128-bit state: after each Append, state = MD5(state bytes + appended bytes)
        ulong u64_0, u64_1;

        public void Append(string data) => Mix(Encoding.UTF8.GetBytes(data ?? ""));
        public void Append(int data) => Mix(BitConverter.GetBytes(data));

        /// <summary>
        /// Chains MD5 over the state and the data, so hashes here do not equal those Unity's
        /// Hash128 gives for the same appended values.
        /// </summary>
        void Mix(byte[] data)
        {
            byte[] buf = new byte[16 + data.Length];
            BitConverter.TryWriteBytes(buf.AsSpan(0, 8), u64_0);
            BitConverter.TryWriteBytes(buf.AsSpan(8, 8), u64_1);
            data.CopyTo(buf, 16);
            byte[] h = MD5.HashData(buf);
            u64_0 = BitConverter.ToUInt64(h, 0);
            u64_1 = BitConverter.ToUInt64(h, 8);
        }

        public override string ToString()
        {
            byte[] b = new byte[16];
            BitConverter.TryWriteBytes(b.AsSpan(0, 8), u64_0);
            BitConverter.TryWriteBytes(b.AsSpan(8, 8), u64_1);
            return Convert.ToHexStringLower(b);
        }
    }

    public struct Keyframe
    {
        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    public class AnimationCurve
    {
        Keyframe[] m_Keys = new Keyframe[0];

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys
        {
            get => (Keyframe[])m_Keys.Clone();
            set
            {
                Keyframe[] k = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                Array.Sort(k, (p, q) => p.time.CompareTo(q.time));
                m_Keys = k;
            }
        }

        public int length => m_Keys.Length;

        // Reads only; safe on worker threads.
        public float Evaluate(float t)
        {
            Keyframe[] k = m_Keys;
            if (k.Length == 0) return 0f;
            if (t <= k[0].time) return k[0].value;
            if (t >= k[k.Length - 1].time) return k[k.Length - 1].value;
            int lo = 0, hi = k.Length - 1;
            while (hi - lo > 1)
            {
                int mid = (lo + hi) / 2;
                if (k[mid].time <= t) lo = mid; else hi = mid;
            }
            Keyframe a = k[lo], b = k[hi];
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float dt = b.time - a.time, s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * a.outTangent * dt
                 + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * b.inTangent * dt;
        }
    }
}
