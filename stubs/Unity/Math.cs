// Stand-in for the Unity engine: Vector2, Vector3, Quaternion, Color, Mathf, Random.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity's Vector2 also has arithmetic operators, Equals and magnitude members that this stub
    /// lacks.
    /// </summary>
    [Serializable]
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 zero => default;
        public static Vector2 one => new Vector2(1, 1);

        /// <summary>Equal within 1e-5, as the engine compares.</summary>
        public static bool operator ==(Vector2 a, Vector2 b) => (a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) < 1e-10f;
        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    [Serializable]
    public struct Vector3
    {
        /// <summary>
        /// Vector3 here has no == or != operator, unlike Unity's, which compares two vectors within
        /// a small tolerance.
        /// </summary>
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public Vector3(float x, float y) : this(x, y, 0) { }

        public static Vector3 zero => default;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    [Serializable]
    public struct Quaternion
    {
        /// <summary>
        /// Only x and w exist here; Unity's Quaternion also has y and z.
        /// </summary>
        public float x, w;

        public static Quaternion identity => new Quaternion { w = 1 };
    }

    [Serializable]
    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color black => new Color(0, 0, 0, 1);
    }

    public static class Mathf
    {
        public static int FloorToInt(float f) => (int)Math.Floor(f);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        /// <summary>An int from minInclusive up to maxExclusive (min when the range is empty).</summary>
        public static int Range(int minInclusive, int maxExclusive)
            => maxExclusive > minInclusive ? random.Next(minInclusive, maxExclusive) : minInclusive;
    }
}
