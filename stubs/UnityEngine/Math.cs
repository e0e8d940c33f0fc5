// Stand-in for Unity's math types: Vector2, Vector3, Quaternion, Color (with real HSV conversion),
// Gradient, Mathf and Random (seeded with InitState).
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero
        {
            get { return new Vector2(0f, 0f); }
        }

        public float magnitude
        {
            get { return (float)Math.Sqrt(x * x + y * y); }
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }

        public override string ToString()
        {
            return "(" + x.ToString("F2") + ", " + y.ToString("F2") + ")";
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0f)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
        public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }

        public float magnitude
        {
            get { return (float)Math.Sqrt(x * x + y * y + z * z); }
        }

        public Vector3 normalized
        {
            get { return magnitude > 1E-05f ? this / magnitude : zero; }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

        public override string ToString()
        {
            return "(" + x.ToString("F2") + ", " + y.ToString("F2") + ", " + z.ToString("F2") + ")";
        }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public static Quaternion identity
        {
            get { return new Quaternion { w = 1f }; }
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            Vector3 n = axis.normalized;
            float half = angle * Mathf.Deg2Rad / 2f;
            float s = (float)Math.Sin(half);
            return new Quaternion { x = n.x * s, y = n.y * s, z = n.z * s, w = (float)Math.Cos(half) };
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }
        public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }

        public static void RGBToHSV(Color rgb, out float H, out float S, out float V)
        {
            float max = Math.Max(rgb.r, Math.Max(rgb.g, rgb.b));
            float min = Math.Min(rgb.r, Math.Min(rgb.g, rgb.b));
            float delta = max - min;
            V = max;
            S = max > 0f ? delta / max : 0f;
            if (delta == 0f)
            {
                H = 0f;
                return;
            }
            if (max == rgb.r)
            {
                H = (rgb.g - rgb.b) / delta;
            }
            else if (max == rgb.g)
            {
                H = 2f + (rgb.b - rgb.r) / delta;
            }
            else
            {
                H = 4f + (rgb.r - rgb.g) / delta;
            }
            H /= 6f;
            if (H < 0f)
            {
                H += 1f;
            }
        }

        public static Color HSVToRGB(float H, float S, float V)
        {
            float h = (H - (float)Math.Floor(H)) * 6f;
            int sector = (int)h;
            float f = h - sector;
            float p = V * (1f - S);
            float q = V * (1f - S * f);
            float t = V * (1f - S * (1f - f));
            switch (sector)
            {
                case 0: return new Color(V, t, p);
                case 1: return new Color(q, V, p);
                case 2: return new Color(p, V, t);
                case 3: return new Color(p, q, V);
                case 4: return new Color(t, p, V);
                default: return new Color(V, p, q);
            }
        }

        public override string ToString()
        {
            // Prints hex bytes, e.g. (1, 0.5, 0, 1) gives #FF8000FF; Unity's Color.ToString prints
            // RGBA with three decimals instead.
            return "#" + Byte(r) + Byte(g) + Byte(b) + Byte(a);
        }

        static string Byte(float c)
        {
            return ((int)Math.Round(Mathf.Clamp(c, 0f, 1f) * 255f)).ToString("X2");
        }
    }

    /// <summary>
    /// Has no colour keys and no Evaluate, unlike Unity's Gradient, so it carries no colours.
    /// </summary>
    public class Gradient
    {
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;

        public static float Abs(float f) { return Math.Abs(f); }
        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
        public static float Round(float f) { return (float)Math.Round(f); }
        public static int RoundToInt(float f) { return (int)Math.Round(f); }
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }

        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : value > max ? max : value;
        }

        public static int Clamp(int value, int min, int max)
        {
            return value < min ? min : value > max ? max : value;
        }
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static void InitState(int seed)
        {
            random = new System.Random(seed);
        }

        public static float Range(float minInclusive, float maxInclusive)
        {
            // NextDouble never reaches 1, so maxInclusive itself is never returned, unlike Unity's
            // float Range, which can return it.
            return minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            // A reversed range gives minInclusive here, while Unity draws from the reversed range
            // instead.
            return maxExclusive <= minInclusive ? minInclusive : random.Next(minInclusive, maxExclusive);
        }
    }
}
