// Stand-in for UnityEngine: rotation quaternion (Euler angles in degrees, applied Z, then X, then Y).
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Quaternion
    {
        /// <summary>
        /// Unity exposes x, y, z and w as public fields; here they are internal, so only engine
        /// code can read or set them.
        /// </summary>
        internal float x;
        internal float y;
        internal float z;
        internal float w;

        /// <summary>
        /// This constructor is internal here, while Unity's four-component constructor is public.
        /// </summary>
        internal Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        public Vector3 eulerAngles
        {
            get
            {
                // Rotation matrix entries of R = Ry * Rx * Rz, from the normalised quaternion.
                double n = (double)x * x + (double)y * y + (double)z * z + (double)w * w;
                double s = n > 0.0 ? 2.0 / n : 0.0;
                double m00 = 1.0 - s * ((double)y * y + (double)z * z);
                double m01 = s * ((double)x * y - (double)w * z);
                double m02 = s * ((double)x * z + (double)w * y);
                double m10 = s * ((double)x * y + (double)w * z);
                double m11 = 1.0 - s * ((double)x * x + (double)z * z);
                double m12 = s * ((double)y * z - (double)w * x);
                double m22 = 1.0 - s * ((double)x * x + (double)y * y);
                double sinX = Math.Clamp(-m12, -1.0, 1.0);
                double ax = Math.Asin(sinX);
                double ay;
                double az;
                if (Math.Abs(sinX) < 0.999999)
                {
                    ay = Math.Atan2(m02, m22);
                    az = Math.Atan2(m10, m11);
                }
                else
                {
                    // Gimbal lock: Y and Z turn about the same axis; put it all in Y.
                    az = 0.0;
                    ay = sinX > 0.0 ? Math.Atan2(m01, m00) : Math.Atan2(-m01, m00);
                }
                return new Vector3(Wrap360(ax), Wrap360(ay), Wrap360(az));
            }
            set
            {
                this = Euler(value);
            }
        }

        private static float Wrap360(double radians)
        {
            float deg = (float)(radians * (180.0 / Math.PI) % 360.0);
            if (deg < 0f)
            {
                deg += 360f;
            }
            return deg >= 360f ? 0f : deg + 0f;
        }

        public static Quaternion Euler(float x, float y, float z)
        {
            // qY * qX * qZ, expanded.
            double hx = x * (Math.PI / 360.0);
            double hy = y * (Math.PI / 360.0);
            double hz = z * (Math.PI / 360.0);
            double sx = Math.Sin(hx), cx = Math.Cos(hx);
            double sy = Math.Sin(hy), cy = Math.Cos(hy);
            double sz = Math.Sin(hz), cz = Math.Cos(hz);
            return new Quaternion(
                (float)(cy * sx * cz + sy * cx * sz),
                (float)(sy * cx * cz - cy * sx * sz),
                (float)(cy * cx * sz - sy * sx * cz),
                (float)(cy * cx * cz + sy * sx * sz));
        }

        public static Quaternion Euler(Vector3 euler)
        {
            return Euler(euler.x, euler.y, euler.z);
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            float m = axis.magnitude;
            if (m < 1e-6f)
            {
                return identity;
            }
            double half = angle * (Math.PI / 360.0);
            float s = (float)Math.Sin(half) / m;
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
        }

        public static Quaternion Slerp(Quaternion from, Quaternion to, float t)
        {
            t = Mathf.Clamp01(t);
            double dot = (double)from.x * to.x + (double)from.y * to.y + (double)from.z * to.z + (double)from.w * to.w;
            double sign = 1.0;
            if (dot < 0.0)
            {
                dot = -dot;
                sign = -1.0;
            }
            double wa;
            double wb;
            if (dot > 0.9995)
            {
                wa = 1.0 - t;
                wb = t;
            }
            else
            {
                double theta = Math.Acos(dot);
                double sinTheta = Math.Sin(theta);
                wa = Math.Sin((1.0 - t) * theta) / sinTheta;
                wb = Math.Sin(t * theta) / sinTheta;
            }
            wb *= sign;
            double rx = wa * from.x + wb * to.x;
            double ry = wa * from.y + wb * to.y;
            double rz = wa * from.z + wb * to.z;
            double rw = wa * from.w + wb * to.w;
            double len = Math.Sqrt(rx * rx + ry * ry + rz * rz + rw * rw);
            if (len < 1e-12)
            {
                return identity;
            }
            return new Quaternion((float)(rx / len), (float)(ry / len), (float)(rz / len), (float)(rw / len));
        }

        /// <summary>
        /// Inverse is internal here, while Unity's Quaternion.Inverse is public.
        /// </summary>
        internal static Quaternion Inverse(Quaternion q)
        {
            float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            if (n <= 0f)
            {
                return q;
            }
            return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
        }

        /// <summary>The rotation b followed by a; the engine's Transform composes rotations with it.</summary>
        internal static Quaternion Multiply(Quaternion a, Quaternion b)
        {
            // Unity composes rotations with a public operator * on two quaternions, which this
            // stub does not declare; outside code has no way to combine rotations.
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            // v' = v + 2w (q x v) + 2 q x (q x v), for a unit quaternion.
            float qx = rotation.x;
            float qy = rotation.y;
            float qz = rotation.z;
            float qw = rotation.w;
            float tx = 2f * (qy * point.z - qz * point.y);
            float ty = 2f * (qz * point.x - qx * point.z);
            float tz = 2f * (qx * point.y - qy * point.x);
            return new Vector3(
                point.x + qw * tx + (qy * tz - qz * ty),
                point.y + qw * ty + (qz * tx - qx * tz),
                point.z + qw * tz + (qx * ty - qy * tx));
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
        }
    }
}
