// Stand-in for UnityEngine: axis-aligned Bounds, Ray and RaycastHit.
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Bounds
    {
        private Vector3 m_Center;
        private Vector3 m_Extents;

        /// <summary>
        /// This constructor is internal in this stub, while Unity's Bounds(center, size)
        /// constructor is public, so game code cannot build a Bounds with it here.
        /// </summary>
        internal Bounds(Vector3 center, Vector3 size)
        {
            m_Center = center;
            m_Extents = size * 0.5f;
        }

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Extents * 2f; } set { m_Extents = value * 0.5f; } }
        public Vector3 extents { get { return m_Extents; } set { m_Extents = value; } }
        public Vector3 min { get { return m_Center - m_Extents; } set { SetMinMax(value, max); } }
        public Vector3 max { get { return m_Center + m_Extents; } set { SetMinMax(min, value); } }

        private void SetMinMax(Vector3 lo, Vector3 hi)
        {
            m_Extents = (hi - lo) * 0.5f;
            m_Center = lo + m_Extents;
        }

        // Slab test. distance is along the (normalised) ray to the entry point, 0 when the origin is inside.
        public bool IntersectRay(Ray ray, out float distance)
        {
            distance = 0f;
            Vector3 o = ray.origin;
            Vector3 d = ray.direction;
            Vector3 lo = min;
            Vector3 hi = max;
            float tNear = float.NegativeInfinity;
            float tFar = float.PositiveInfinity;
            if (!Slab(o.x, d.x, lo.x, hi.x, ref tNear, ref tFar)
                || !Slab(o.y, d.y, lo.y, hi.y, ref tNear, ref tFar)
                || !Slab(o.z, d.z, lo.z, hi.z, ref tNear, ref tFar))
            {
                return false;
            }
            if (tFar < 0f || tNear > tFar)
            {
                return false;
            }
            distance = tNear > 0f ? tNear : 0f;
            return true;
        }

        private static bool Slab(float o, float d, float lo, float hi, ref float tNear, ref float tFar)
        {
            if (MathF.Abs(d) < 1e-12f)
            {
                return o >= lo && o <= hi;
            }
            float t1 = (lo - o) / d;
            float t2 = (hi - o) / d;
            tNear = MathF.Max(tNear, MathF.Min(t1, t2));
            tFar = MathF.Min(tFar, MathF.Max(t1, t2));
            return true;
        }

        public bool Intersects(Bounds bounds)
        {
            Vector3 aMin = min;
            Vector3 aMax = max;
            Vector3 bMin = bounds.min;
            Vector3 bMax = bounds.max;
            return aMin.x <= bMax.x && aMax.x >= bMin.x
                && aMin.y <= bMax.y && aMax.y >= bMin.y
                && aMin.z <= bMax.z && aMax.z >= bMin.z;
        }

        /// <summary>
        /// Contains is internal here; in Unity Bounds.Contains(Vector3) is public.
        /// </summary>
        internal bool Contains(Vector3 point)
        {
            Vector3 lo = min;
            Vector3 hi = max;
            return point.x >= lo.x && point.x <= hi.x
                && point.y >= lo.y && point.y <= hi.y
                && point.z >= lo.z && point.z <= hi.z;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Center: {0}, Extents: {1}", m_Center, m_Extents);
        }
    }

    public struct Ray
    {
        private Vector3 m_Origin;
        private Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }

        /// <summary>
        /// The direction getter and setter are internal in this stub; Unity's Ray.direction is
        /// public.
        /// </summary>
        internal Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Origin: {0}, Dir: {1}", m_Origin, m_Direction);
        }
    }

    /// <summary>
    /// The struct is empty in this stub, while Unity's RaycastHit carries the hit point, normal,
    /// distance, collider and more.
    /// </summary>
    public struct RaycastHit
    {
    }
}
