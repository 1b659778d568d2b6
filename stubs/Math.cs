// A plain stand-in for the Unity engine: vector, rotation and float math. Rotations hand on to
// System.Numerics.
using Numerics = System.Numerics;

namespace UnityEngine
{
    /// <summary>
    /// Vector3 does component-wise arithmetic and Euclidean distance. Quaternion builds rotations
    /// from Euler degrees, composes and inverts them, and turns vectors by them. Mathf passes
    /// single-precision calls to System.MathF and derives Rad2Deg from PI.
    /// </summary>
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        public static Vector3 operator *(float d, Vector3 a)
        {
            return a * d;
        }

        public static Vector3 operator /(Vector3 a, float d)
        {
            return new Vector3(a.x / d, a.y / d, a.z / d);
        }

        public static float Distance(Vector3 a, Vector3 b)
        {
            Vector3 v = a - b;
            return Mathf.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);
        }
    }

    public struct Quaternion
    {
        private Numerics.Quaternion q;

        private Quaternion(Numerics.Quaternion q)
        {
            this.q = q;
        }

        public static Quaternion identity
        {
            get { return new Quaternion(Numerics.Quaternion.Identity); }
        }

        /// <summary>
        /// Degrees, applied z, then x, then y, as Unity does.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            float toRad = Mathf.PI / 180f;
            return new Quaternion(Numerics.Quaternion.CreateFromYawPitchRoll(y * toRad, x * toRad, z * toRad));
        }

        public static Quaternion Inverse(Quaternion rotation)
        {
            return new Quaternion(Numerics.Quaternion.Inverse(rotation.q));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(a.q * b.q);
        }

        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            Numerics.Vector3 v = Numerics.Vector3.Transform(new Numerics.Vector3(point.x, point.y, point.z), rotation.q);
            return new Vector3(v.X, v.Y, v.Z);
        }
    }

    public static class Mathf
    {
        public const float PI = System.MathF.PI;
        public const float Rad2Deg = 180f / PI;

        public static float Cos(float f)
        {
            return System.MathF.Cos(f);
        }

        public static float Sin(float f)
        {
            return System.MathF.Sin(f);
        }

        public static float Atan2(float y, float x)
        {
            return System.MathF.Atan2(y, x);
        }

        public static float Sqrt(float f)
        {
            return System.MathF.Sqrt(f);
        }

        public static float Pow(float f, float p)
        {
            return System.MathF.Pow(f, p);
        }

        public static int RoundToInt(float f)
        {
            return (int)System.Math.Round(f);
        }
    }
}
