// Stand-in for Unity's value types and small static helpers (Vector2/3, Quaternion, Color,
// Color32, Rect, Mathf, Random, Time, Debug): only what the scripts use, no rendering.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public override string ToString() => $"({x:F2}, {y:F2})";
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public Vector3(float x, float y) : this(x, y, 0) { }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 down => new Vector3(0, -1, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    /// <summary>Only rotation about z is modelled (what rotateZ tweens).</summary>
    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);
        /// <summary>
        /// Only z is used here: x and y are ignored, whereas Unity's Euler combines rotations about
        /// all three axes.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            float h = z * Mathf.Deg2Rad / 2;
            return new Quaternion(0, 0, (float)Math.Sin(h), (float)Math.Cos(h));
        }
        public Vector3 eulerAngles => new Vector3(0, 0, (float)(2 * Math.Atan2(z, w) / Mathf.Deg2Rad + 360) % 360);
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1, 1);
        public static Color clear => new Color(0, 0, 0, 0);
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static implicit operator Color32(Color c) =>
            new Color32(B(c.r), B(c.g), B(c.b), B(c.a));
        static byte B(float v) => (byte)Math.Round(Mathf.Clamp01(v) * 255);
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
        public static float Clamp01(float v) => Clamp(v, 0, 1);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
    }

    public static class Random
    {
        internal static System.Random rng = new System.Random();
        /// <summary>Inclusive of max, as Unity's float Range is.</summary>
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
        /// <summary>Exclusive of max; min when max &lt;= min.</summary>
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
    }

    public static class Time
    {
        /// <summary>The frame loop's fixed step.</summary>
        public const float step = 1f / 30f;
        /// <summary>
        /// Always one thirtieth of a second in this stub, whereas Unity's deltaTime is the measured
        /// length of the last frame.
        /// </summary>
        public static float deltaTime => step;
        public static float time => (float)(Engine.frame / 30.0);
    }

    /// <summary>Log lines go to standard error.</summary>
    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    }
}
