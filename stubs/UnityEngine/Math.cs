// Stand-in for the Unity engine (maths: vectors, Quaternion, Color, Mathf, Random), not the engine itself:
// written for this project.
using System;
using System.Globalization;

namespace UnityEngine;

public struct Vector2
{
    public float x, y;

    public Vector2(float x, float y) => (this.x, this.y) = (x, y);

    public static Vector2 zero => new(0, 0);
    public static Vector2 one => new(1, 1);
    public static Vector2 up => new(0, 1);
    public static Vector2 down => new(0, -1);
    public static Vector2 left => new(-1, 0);
    public static Vector2 right => new(1, 0);
    public float magnitude => MathF.Sqrt(x * x + y * y);
    public Vector2 normalized => magnitude > 1e-5f ? this / magnitude : zero;

    public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
    public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
    public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
    public static Vector2 operator -(Vector2 a) => new(-a.x, -a.y);
    public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
    public static Vector2 operator *(float d, Vector2 a) => a * d;
    public static Vector2 operator /(Vector2 a, float d) => new(a.x / d, a.y / d);
    public static bool operator ==(Vector2 a, Vector2 b) => (a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) < 1e-10f;
    public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
    public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
    public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
    public override bool Equals(object o) => o is Vector2 v && x.Equals(v.x) && y.Equals(v.y);
    public override int GetHashCode() => HashCode.Combine(x, y);
    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y);
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);
    public Vector3(float x, float y) : this(x, y, 0) { }

    public static Vector3 zero => new(0, 0, 0);
    public static Vector3 one => new(1, 1, 1);
    public static Vector3 up => new(0, 1, 0);
    public static Vector3 down => new(0, -1, 0);
    public static Vector3 forward => new(0, 0, 1);
    public static Vector3 back => new(0, 0, -1);
    public static Vector3 left => new(-1, 0, 0);
    public static Vector3 right => new(1, 0, 0);
    public float sqrMagnitude => x * x + y * y + z * z;
    public float magnitude => MathF.Sqrt(sqrMagnitude);
    public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

    public void Normalize() => this = normalized;
    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    public static Vector3 Cross(Vector3 a, Vector3 b) => new(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);

    public static float Angle(Vector3 from, Vector3 to)
    {
        double d = Math.Sqrt((double)from.sqrMagnitude * to.sqrMagnitude);
        return d < 1e-15 ? 0f : (float)(Math.Acos(Math.Clamp(Dot(from, to) / d, -1.0, 1.0)) * Mathf.Rad2Deg);
    }

    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator -(Vector3 a) => new(-a.x, -a.y, -a.z);
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator *(float d, Vector3 a) => a * d;
    public static Vector3 operator /(Vector3 a, float d) => new(a.x / d, a.y / d, a.z / d);
    public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 9.99999944e-11f;
    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
    public override bool Equals(object o) => o is Vector3 v && x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z);
    public override int GetHashCode() => HashCode.Combine(x, y, z);
    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
}

public struct Quaternion
{
    public float x, y, z, w;

    public Quaternion(float x, float y, float z, float w) => (this.x, this.y, this.z, this.w) = (x, y, z, w);

    public static Quaternion identity => new(0, 0, 0, 1);

    public static Quaternion AngleAxis(float angle, Vector3 axis)
    {
        Vector3 n = axis.normalized;
        float half = angle * Mathf.Deg2Rad * 0.5f, s = MathF.Sin(half);
        return new Quaternion(n.x * s, n.y * s, n.z * s, MathF.Cos(half));
    }

    // Unity's order: Z first, then X, then Y.
    public static Quaternion Euler(float x, float y, float z) => AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
    public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

    public Vector3 eulerAngles
    {
        get
        {
            float m12 = 2 * (y * z - x * w);
            bool gimbal = Math.Abs(m12) >= 0.99999f;
            float ey = gimbal ? MathF.Atan2(2 * (y * w - x * z), 1 - 2 * (y * y + z * z)) : MathF.Atan2(2 * (x * z + y * w), 1 - 2 * (x * x + y * y));
            float ez = gimbal ? 0 : MathF.Atan2(2 * (x * y + z * w), 1 - 2 * (x * x + z * z));
            return new Vector3(Wrap(MathF.Asin(Math.Clamp(-m12, -1f, 1f))), Wrap(ey), Wrap(ez));
        }
    }

    private static float Wrap(float radians)
    {
        float a = radians * Mathf.Rad2Deg % 360f;
        a = a < 0 ? a + 360f : a;
        return a >= 360f ? 0f : a + 0f;
    }

    public static Quaternion Inverse(Quaternion q)
    {
        float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
        return n < 1e-20f ? identity : new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
    }

    public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);

    public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
    {
        Vector3 f = forward.normalized;
        if (f.sqrMagnitude < 1e-10f) return identity;
        Vector3 r = Vector3.Cross(upwards, f);
        if (r.sqrMagnitude < 1e-10f)
            r = Vector3.Cross(Math.Abs(f.z) < 0.9f ? Vector3.back : Vector3.up, f);
        r = r.normalized;
        Vector3 u = Vector3.Cross(f, r);
        // Rotation matrix columns r, u, f to quaternion.
        float t = r.x + u.y + f.z, s;
        if (t > 0)
        {
            s = MathF.Sqrt(t + 1) * 2;
            return new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, 0.25f * s);
        }
        if (r.x > u.y && r.x > f.z)
        {
            s = MathF.Sqrt(1 + r.x - u.y - f.z) * 2;
            return new Quaternion(0.25f * s, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
        }
        if (u.y > f.z)
        {
            s = MathF.Sqrt(1 + u.y - r.x - f.z) * 2;
            return new Quaternion((u.x + r.y) / s, 0.25f * s, (f.y + u.z) / s, (f.x - r.z) / s);
        }
        s = MathF.Sqrt(1 + f.z - r.x - u.y) * 2;
        return new Quaternion((f.x + r.z) / s, (f.y + u.z) / s, 0.25f * s, (r.y - u.x) / s);
    }

    public static float Angle(Quaternion a, Quaternion b)
    {
        float dot = Math.Min(Math.Abs(a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w), 1f);
        return dot > 0.999999f ? 0f : (float)(Math.Acos(dot) * 2 * Mathf.Rad2Deg);
    }

    public static Quaternion operator *(Quaternion a, Quaternion b) => new(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
        a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        var u = new Vector3(q.x, q.y, q.z);
        Vector3 t = 2 * Vector3.Cross(u, v);
        return v + q.w * t + Vector3.Cross(u, t);
    }
}

public struct Color
{
    public float r, g, b, a;

    public Color(float r, float g, float b, float a) => (this.r, this.g, this.b, this.a) = (r, g, b, a);
    public Color(float r, float g, float b) : this(r, g, b, 1f) { }

    public static Color red => new(1, 0, 0);
    public static Color green => new(0, 1, 0);
    public static Color blue => new(0, 0, 1);
    public static Color yellow => new(1, 0.92156863f, 0.015686275f);
    public static Color white => new(1, 1, 1);
    public static Color black => new(0, 0, 0);
    public static Color grey => new(0.5f, 0.5f, 0.5f);
    public static Color gray => grey;
    public static Color clear => new(0, 0, 0, 0);
    public static Color cyan => new(0, 1, 1);
    public static Color magenta => new(1, 0, 1);

    public static bool operator ==(Color p, Color q) => new Vector3(p.r - q.r, p.g - q.g, p.b - q.b).sqrMagnitude + (p.a - q.a) * (p.a - q.a) < 9.99999944e-11f;
    public static bool operator !=(Color p, Color q) => !(p == q);
    public override bool Equals(object o) => o is Color c && r.Equals(c.r) && g.Equals(c.g) && b.Equals(c.b) && a.Equals(c.a);
    public override int GetHashCode() => HashCode.Combine(r, g, b, a);
    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
}

public static class Mathf
{
    public const float PI = (float)Math.PI;
    public const float Deg2Rad = PI / 180f;
    public const float Rad2Deg = 180f / PI;
    public static readonly float Epsilon = float.Epsilon;

    public static float Sin(float f) => MathF.Sin(f);
    public static float Cos(float f) => MathF.Cos(f);
    public static float Atan(float f) => MathF.Atan(f);
    public static float Atan2(float y, float x) => MathF.Atan2(y, x);
    public static float Sqrt(float f) => MathF.Sqrt(f);
    public static float Abs(float f) => Math.Abs(f);
    public static int Abs(int i) => Math.Abs(i);
    public static float Min(float a, float b) => a < b ? a : b;
    public static int Min(int a, int b) => a < b ? a : b;
    public static float Max(float a, float b) => a > b ? a : b;
    public static int Max(int a, int b) => a > b ? a : b;
    public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
    public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
    public static float Clamp01(float v) => Clamp(v, 0f, 1f);
    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    public static bool Approximately(float a, float b) => Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), Epsilon * 8);
    public static int RoundToInt(float f) => (int)Math.Round(f);
    public static int FloorToInt(float f) => (int)Math.Floor(f);
}

public static class Random
{
    /// <summary>
    /// With this fixed seed every run produces the same sequence until InitState is called, unlike
    /// Unity, whose starting seed differs from run to run.
    /// </summary>
    private static System.Random generator = new System.Random(12345);

    public static void InitState(int seed) => generator = new System.Random(seed);

    // Upper bound exclusive; min when max <= min.
    public static int Range(int min, int max) => max <= min ? min : generator.Next(min, max);

    // Both bounds inclusive.
    public static float Range(float min, float max) => min + (max - min) * (float)(generator.Next(0, 0x1000001) / (double)0x1000000);

    public static float value => Range(0f, 1f);
}
