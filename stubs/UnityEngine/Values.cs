// Stand-in for the Unity engine (UnityEngine): vectors, colours, Mathf and Random, with only the
// members that src/ and example/ call.
using System;

namespace UnityEngine {
    /// <summary>
    /// The float overload here can never return max, since NextDouble stays below 1, while Unity's
    /// float Random.Range can return max.
    /// </summary>
    public struct Vector2 {
        public float x, y;

        public Vector2(float x, float y) {
            this.x = x;
            this.y = y;
        }

        public float magnitude => MathF.Sqrt(x * x + y * y);

        public static implicit operator Vector3(Vector2 v) {
            return new Vector3(v.x, v.y, 0);
        }

        public static implicit operator Vector2(Vector3 v) {
            return new Vector2(v.x, v.y);
        }
    }

    public struct Vector3 {
        public float x, y, z;

        public Vector3(float x, float y, float z) {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);

        public static Vector3 Scale(Vector3 a, Vector3 b) {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b) {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 a, float d) {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        public static Vector3 operator /(Vector3 a, float d) {
            return new Vector3(a.x / d, a.y / d, a.z / d);
        }
    }

    public struct Color {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1) {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Mathf {
        public static float Abs(float f) {
            return Math.Abs(f);
        }

        public static float Round(float f) {
            return MathF.Round(f);
        }
    }

    public static class Random {
        static System.Random generator = new System.Random();

        /// <summary>
        /// Excludes max.
        /// </summary>
        public static int Range(int min, int max) {
            return generator.Next(min, max);
        }

        public static float Range(float min, float max) {
            return min + (float)generator.NextDouble() * (max - min);
        }

        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax) {
            float h = Range(hueMin, hueMax), s = Range(saturationMin, saturationMax), v = Range(valueMin, valueMax);
            float channel(float n) {
                float k = (n + h * 6) % 6;
                return v - v * s * Math.Clamp(Math.Min(k, 4 - k), 0, 1);
            }
            return new Color(channel(5), channel(3), channel(1));
        }
    }
}
