// Stand-in for Managed DirectX (namespace Microsoft.DirectX): the math that VisControls calls,
// in Direct3D's conventions (row vectors, v' = v·M, left-handed), handed on to System.Numerics.
using System;
using System.IO;
using N = System.Numerics;

namespace Microsoft.DirectX
{
    ///<summary>Three component vector</summary>
    [Serializable]
    public struct Vector3
    {
        public float X, Y, Z;

        public Vector3(float x, float y, float z)
        {
            X = x; Y = y; Z = z;
        }

        public static float Dot(Vector3 a, Vector3 b)
        {
            return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }

        public static Vector3 operator -(Vector3 a)
        {
            return new Vector3(-a.X, -a.Y, -a.Z);
        }

        public static Vector3 operator *(float s, Vector3 a)
        {
            return new Vector3(s * a.X, s * a.Y, s * a.Z);
        }

        ///<summary>Transforms this vector in place by the 3×3 part of m</summary>
        public void TransformNormal(Matrix m)
        {
            this = new Vector3(X * m.M11 + Y * m.M21 + Z * m.M31, X * m.M12 + Y * m.M22 + Z * m.M32, X * m.M13 + Y * m.M23 + Z * m.M33);
        }

        internal N.Vector3 ToNumerics()
        {
            return new N.Vector3(X, Y, Z);
        }
    }

    ///<summary>4×4 matrix; new Matrix() is all zero</summary>
    [Serializable]
    public struct Matrix
    {
        public float M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44;

        public static Matrix Identity
        {
            get { return From(N.Matrix4x4.Identity); }
        }

        ///<summary>Inverts this matrix in place</summary>
        public void Invert()
        {
            N.Matrix4x4 inverse;
            N.Matrix4x4.Invert(ToNumerics(), out inverse);
            this = From(inverse);
        }

        public static Matrix RotationQuaternion(Quaternion q)
        {
            return From(N.Matrix4x4.CreateFromQuaternion(q.ToNumerics()));
        }

        public static Matrix LookAtLH(Vector3 eye, Vector3 at, Vector3 up)
        {
            N.Vector3 e = eye.ToNumerics();
            N.Vector3 z = N.Vector3.Normalize(at.ToNumerics() - e);
            N.Vector3 x = N.Vector3.Normalize(N.Vector3.Cross(up.ToNumerics(), z));
            N.Vector3 y = N.Vector3.Cross(z, x);
            return From(new N.Matrix4x4(x.X, y.X, z.X, 0, x.Y, y.Y, z.Y, 0, x.Z, y.Z, z.Z, 0,
                -N.Vector3.Dot(x, e), -N.Vector3.Dot(y, e), -N.Vector3.Dot(z, e), 1));
        }

        public static Matrix PerspectiveLH(float w, float h, float zn, float zf)
        {
            return PerspectiveScaled(2 * zn / w, 2 * zn / h, zn, zf);
        }

        public static Matrix PerspectiveFovLH(float fovy, float aspect, float zn, float zf)
        {
            float yScale = (float)(1 / Math.Tan(fovy / 2));
            return PerspectiveScaled(yScale / aspect, yScale, zn, zf);
        }

        public static Matrix OrthoLH(float w, float h, float zn, float zf)
        {
            Matrix m = new Matrix();
            m.M11 = 2 / w;
            m.M22 = 2 / h;
            m.M33 = 1 / (zf - zn);
            m.M43 = zn / (zn - zf);
            m.M44 = 1;
            return m;
        }

        private static Matrix PerspectiveScaled(float xScale, float yScale, float zn, float zf)
        {
            Matrix m = new Matrix();
            m.M11 = xScale;
            m.M22 = yScale;
            m.M33 = zf / (zf - zn);
            m.M34 = 1;
            m.M43 = zn * zf / (zn - zf);
            return m;
        }

        internal N.Matrix4x4 ToNumerics()
        {
            return new N.Matrix4x4(M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44);
        }

        private static Matrix From(N.Matrix4x4 n)
        {
            return new Matrix
            {
                M11 = n.M11, M12 = n.M12, M13 = n.M13, M14 = n.M14,
                M21 = n.M21, M22 = n.M22, M23 = n.M23, M24 = n.M24,
                M31 = n.M31, M32 = n.M32, M33 = n.M33, M34 = n.M34,
                M41 = n.M41, M42 = n.M42, M43 = n.M43, M44 = n.M44
            };
        }
    }

    ///<summary>Rotation quaternion; new Quaternion() is all zero</summary>
    [Serializable]
    public struct Quaternion
    {
        public float X, Y, Z, W;

        public static Quaternion Identity
        {
            get { return From(N.Quaternion.Identity); }
        }

        ///<summary>Rotation of the 3×3 part of m</summary>
        public static Quaternion RotationMatrix(Matrix m)
        {
            return From(N.Quaternion.CreateFromRotationMatrix(m.ToNumerics()));
        }

        public static Quaternion RotationAxis(Vector3 axis, float angle)
        {
            return From(N.Quaternion.CreateFromAxisAngle(N.Vector3.Normalize(axis.ToNumerics()), angle));
        }

        ///<summary>Rotation q1 followed by q2</summary>
        public static Quaternion operator *(Quaternion q1, Quaternion q2)
        {
            return From(N.Quaternion.Concatenate(q1.ToNumerics(), q2.ToNumerics()));
        }

        internal N.Quaternion ToNumerics()
        {
            return new N.Quaternion(X, Y, Z, W);
        }

        private static Quaternion From(N.Quaternion n)
        {
            return new Quaternion { X = n.X, Y = n.Y, Z = n.Z, W = n.W };
        }
    }

    ///<summary>Stream over the texels of a locked surface: what is written lands in it</summary>
    public class GraphicsStream : MemoryStream
    {
        internal GraphicsStream(byte[] texels) : base(texels)
        {
        }
    }
}
