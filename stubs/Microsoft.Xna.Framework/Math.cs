// Stand-in for XNA Game Studio 1.0's math types (Microsoft.Xna.Framework), written from XEngine's calls.
// The math is real: row vectors, right-handed, `a * b` applies a then b, done through System.Numerics.
using System;
using N = System.Numerics;

namespace Microsoft.Xna.Framework
{
    public enum PlayerIndex { One, Two, Three, Four }

    public static class MathHelper
    {
        public static float ToRadians(float degrees) { return degrees * (float)(Math.PI / 180.0); }
        public static float ToDegrees(float radians) { return radians * (float)(180.0 / Math.PI); }
    }

    public struct Vector2
    {
        public float X, Y;
        public Vector2(float x, float y) { X = x; Y = y; }
        public static Vector2 Zero { get { return new Vector2(); } }
    }

    public struct Vector3
    {
        public float X, Y, Z;
        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }

        internal Vector3(N.Vector3 v) : this(v.X, v.Y, v.Z) { }
        internal N.Vector3 ToNumerics() { return new N.Vector3(X, Y, Z); }

        public static Vector3 Zero { get { return new Vector3(); } }
        public static Vector3 One { get { return new Vector3(1, 1, 1); } }
        public static Vector3 UnitX { get { return new Vector3(1, 0, 0); } }
        public static Vector3 UnitY { get { return new Vector3(0, 1, 0); } }
        public static Vector3 UnitZ { get { return new Vector3(0, 0, 1); } }

        public float Length() { return ToNumerics().Length(); }

        public void Normalize() { this = new Vector3(N.Vector3.Normalize(ToNumerics())); }

        public static void Cross(ref Vector3 a, ref Vector3 b, out Vector3 result)
        {
            result = new Vector3(N.Vector3.Cross(a.ToNumerics(), b.ToNumerics()));
        }

        public static void Dot(ref Vector3 a, ref Vector3 b, out float result)
        {
            result = N.Vector3.Dot(a.ToNumerics(), b.ToNumerics());
        }

        public static Vector3 Negate(Vector3 v) { return new Vector3(-v.X, -v.Y, -v.Z); }
        public static Vector3 Multiply(Vector3 v, float f) { return new Vector3(v.X * f, v.Y * f, v.Z * f); }

        public static Vector3 Transform(Vector3 v, Matrix m)
        {
            return new Vector3(N.Vector3.Transform(v.ToNumerics(), m.ToNumerics()));
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
    }

    public struct Vector4
    {
        public float X, Y, Z, W;
        public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
        public static Vector4 One { get { return new Vector4(1, 1, 1, 1); } }
    }

    public struct Quaternion
    {
        public float X, Y, Z, W;
        public Quaternion(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }

        internal Quaternion(N.Quaternion q) : this(q.X, q.Y, q.Z, q.W) { }
        internal N.Quaternion ToNumerics() { return new N.Quaternion(X, Y, Z, W); }

        public static Quaternion Identity { get { return new Quaternion(0, 0, 0, 1); } }
    }

    public struct Matrix
    {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        internal Matrix(N.Matrix4x4 m)
        {
            M11 = m.M11; M12 = m.M12; M13 = m.M13; M14 = m.M14;
            M21 = m.M21; M22 = m.M22; M23 = m.M23; M24 = m.M24;
            M31 = m.M31; M32 = m.M32; M33 = m.M33; M34 = m.M34;
            M41 = m.M41; M42 = m.M42; M43 = m.M43; M44 = m.M44;
        }

        internal N.Matrix4x4 ToNumerics()
        {
            return new N.Matrix4x4(M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44);
        }

        public static Matrix Identity { get { return new Matrix(N.Matrix4x4.Identity); } }

        public Vector3 Translation
        {
            get { return new Vector3(M41, M42, M43); }
            set { M41 = value.X; M42 = value.Y; M43 = value.Z; }
        }

        public static Matrix CreateScale(Vector3 scale) { return new Matrix(N.Matrix4x4.CreateScale(scale.ToNumerics())); }
        public static Matrix CreateTranslation(Vector3 position) { return new Matrix(N.Matrix4x4.CreateTranslation(position.ToNumerics())); }
        public static Matrix CreateFromQuaternion(Quaternion q) { return new Matrix(N.Matrix4x4.CreateFromQuaternion(q.ToNumerics())); }

        public static Matrix CreateFromAxisAngle(Vector3 axis, float angle)
        {
            return new Matrix(N.Matrix4x4.CreateFromAxisAngle(axis.ToNumerics(), angle));
        }

        public static Matrix CreateLookAt(Vector3 eye, Vector3 target, Vector3 up)
        {
            return new Matrix(N.Matrix4x4.CreateLookAt(eye.ToNumerics(), target.ToNumerics(), up.ToNumerics()));
        }

        public static Matrix Transform(Matrix value, Quaternion rotation)
        {
            return new Matrix(N.Matrix4x4.Transform(value.ToNumerics(), rotation.ToNumerics()));
        }

        public bool Decompose(out Vector3 scale, out Quaternion rotation, out Vector3 translation)
        {
            N.Vector3 s, t;
            N.Quaternion r;
            bool res = N.Matrix4x4.Decompose(ToNumerics(), out s, out r, out t);
            scale = new Vector3(s);
            rotation = new Quaternion(r);
            translation = new Vector3(t);
            return res;
        }

        public static Matrix operator *(Matrix a, Matrix b) { return new Matrix(a.ToNumerics() * b.ToNumerics()); }
    }

    public struct Rectangle
    {
        public int X, Y, Width, Height;
        public Rectangle(int x, int y, int width, int height) { X = x; Y = y; Width = width; Height = height; }
        public int Top { get { return Y; } }
    }

    public struct Color
    {
        public byte R, G, B, A;
        public Color(byte r, byte g, byte b, byte a) { R = r; G = g; B = b; A = a; }

        public static Color White { get { return new Color(255, 255, 255, 255); } }
        public static Color Black { get { return new Color(0, 0, 0, 255); } }
        public static Color Red { get { return new Color(255, 0, 0, 255); } }
        public static Color CornflowerBlue { get { return new Color(100, 149, 237, 255); } }
    }
}
