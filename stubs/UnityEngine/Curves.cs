// Stand-in for the Unity engine (not the real engine): value types and maths.
// Mathf, Random, Hash128, AnimationCurve and Keyframe.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Infinity = float.PositiveInfinity;
        public const float NegativeInfinity = float.NegativeInfinity;
        public const float Epsilon = float.Epsilon;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;

        public static float Abs(float f) => Math.Abs(f);
        public static int Abs(int i) => Math.Abs(i);
        public static float Min(float a, float b) => a < b ? a : b;
        public static int Min(int a, int b) => a < b ? a : b;
        public static float Min(params float[] v) { if (v.Length == 0) return 0; float m = v[0]; foreach (float f in v) if (f < m) m = f; return m; }
        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;
        public static float Max(params float[] v) { if (v.Length == 0) return 0; float m = v[0]; foreach (float f in v) if (f > m) m = f; return m; }
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
        public static float Clamp01(float v) => v < 0f ? 0f : v > 1f ? 1f : v;
        public static float Sign(float f) => f >= 0f ? 1f : -1f;
        public static float Round(float f) => (float)Math.Round(f);
        public static int RoundToInt(float f) => (int)Math.Round(f);
        public static float Floor(float f) => (float)Math.Floor(f);
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static float Ceil(float f) => (float)Math.Ceiling(f);
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float InverseLerp(float a, float b, float v) => a != b ? Clamp01((v - a) / (b - a)) : 0f;
        public static bool Approximately(float a, float b) =>
            Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), Epsilon * 8);
        public static float Repeat(float t, float length) => Clamp(t - Floor(t / length) * length, 0f, length);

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
        static System.Random rng = new System.Random();

        public static void InitState(int seed) { lock (gate) rng = new System.Random(seed); }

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
        public void Append(float data) => Mix(BitConverter.GetBytes(data));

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

        public AnimationCurve() { }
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

        public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));

        public int AddKey(Keyframe key)
        {
            int i = 0;
            while (i < m_Keys.Length && m_Keys[i].time < key.time) i++;
            if (i < m_Keys.Length && m_Keys[i].time == key.time) return -1;
            Keyframe[] k = new Keyframe[m_Keys.Length + 1];
            Array.Copy(m_Keys, 0, k, 0, i);
            k[i] = key;
            Array.Copy(m_Keys, i, k, i + 1, m_Keys.Length - i);
            m_Keys = k;
            return i;
        }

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

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }
    }
}
