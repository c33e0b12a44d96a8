// Stand-in for UnityEngine: Collider2D, BoxCollider2D and CircleCollider2D (2D physics handed on to Aether.Physics2D).
using System;
using nkast.Aether.Physics2D.Dynamics;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        /// <summary>Sides below this (world units) are widened to it, so no shape is degenerate.</summary>
        internal const float MinSize = 0.001f;

        [SerializeField] private bool _isTrigger;
        [SerializeField] private PhysicsMaterial2D _sharedMaterial;

        // Physics2D's bookkeeping for this collider; never serialized, so a clone starts without it.
        [NonSerialized] internal int id;
        [NonSerialized] internal Fixture fixture;
        [NonSerialized] internal Body body;
        [NonSerialized] internal bool ownsBody;
        [NonSerialized] internal Rigidbody2D attachedRigidbody;
        [NonSerialized] internal float[] shapeKey;
        [NonSerialized] internal int filterLayer = -1;
        [NonSerialized] internal int seen;
        [NonSerialized] internal int shapeVersion;
        [NonSerialized] internal Pose2D syncedPose;

        protected Collider2D()
        {
            Physics2D.Created(this);
        }

        public bool isTrigger
        {
            get { return _isTrigger; }
            set { _isTrigger = value; }
        }

        public PhysicsMaterial2D sharedMaterial
        {
            get { return _sharedMaterial; }
            set { _sharedMaterial = value; }
        }

        /// <summary>World AABB of the shape as the transform places it now (z: the transform's, no depth).</summary>
        public Bounds bounds
        {
            get
            {
                Transform t = transform;
                Vector3 p = t.position;
                float[] s = WorldShape(p, t.rotation, t.lossyScale);
                float z = p.z;
                if (s.Length == 3) return new Bounds(new Vector3(s[0], s[1], z), new Vector3(2f * s[2], 2f * s[2], 0f));
                float minX = s[0], maxX = s[0], minY = s[1], maxY = s[1];
                for (int i = 2; i < s.Length; i += 2)
                {
                    minX = Math.Min(minX, s[i]);
                    maxX = Math.Max(maxX, s[i]);
                    minY = Math.Min(minY, s[i + 1]);
                    maxY = Math.Max(maxY, s[i + 1]);
                }
                return new Bounds(new Vector3((minX + maxX) * 0.5f, (minY + maxY) * 0.5f, z), new Vector3(maxX - minX, maxY - minY, 0f));
            }
        }

        /// <summary>The shape in world space for a transform at p, q with lossy scale s: a box gives its
        /// four corners (x0, y0, ... x3, y3) in outline order, a circle (centre x, centre y, radius).</summary>
        internal abstract float[] WorldShape(Vector3 p, Quaternion q, Vector3 s);
    }

    /// <summary>What a collider's fixture was last built from: its transform, the frame of the body it
    /// is on, and the version of its shape settings.</summary>
    internal struct Pose2D
    {
        internal Vector3 position, scale, framePosition;
        internal Quaternion rotation, frameRotation;
        internal Rigidbody2D owner;
        internal int shapeVersion;
        internal bool valid;

        internal bool Same(Pose2D o)
        {
            return valid && o.valid && ReferenceEquals(owner, o.owner) && shapeVersion == o.shapeVersion
                && Eq(position, o.position) && Eq(scale, o.scale) && Eq(framePosition, o.framePosition)
                && Eq(rotation, o.rotation) && Eq(frameRotation, o.frameRotation);
        }

        private static bool Eq(Vector3 a, Vector3 b)
        {
            return a.x == b.x && a.y == b.y && a.z == b.z;
        }

        private static bool Eq(Quaternion a, Quaternion b)
        {
            return a.x == b.x && a.y == b.y && a.z == b.z && a.w == b.w;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] private Vector2 _center;
        [SerializeField] private Vector2 _size = new Vector2(1f, 1f);

        public Vector2 center
        {
            get { return _center; }
            set
            {
                _center = value;
                shapeVersion++;
            }
        }

        public Vector2 size
        {
            get { return _size; }
            set
            {
                _size = value;
                shapeVersion++;
            }
        }

        internal override float[] WorldShape(Vector3 p, Quaternion q, Vector3 s)
        {
            // Half sides in scaled units, kept apart from the centre so a tiny side only widens.
            float hx = Math.Max(Math.Abs(_size.x * s.x), MinSize) * 0.5f;
            float hy = Math.Max(Math.Abs(_size.y * s.y), MinSize) * 0.5f;
            float cx = _center.x * s.x, cy = _center.y * s.y;
            Vector3 a = p + q * new Vector3(cx - hx, cy - hy, 0f), b = p + q * new Vector3(cx + hx, cy - hy, 0f);
            Vector3 c = p + q * new Vector3(cx + hx, cy + hy, 0f), d = p + q * new Vector3(cx - hx, cy + hy, 0f);
            return new float[] { a.x, a.y, b.x, b.y, c.x, c.y, d.x, d.y };
        }
    }

    public class CircleCollider2D : Collider2D
    {
        [SerializeField] private float _radius = 0.5f;
        [SerializeField] private Vector2 _center;

        public float radius
        {
            get { return _radius; }
            set
            {
                _radius = value;
                shapeVersion++;
            }
        }

        /// <summary>Offset of the centre in local units (Unity 4's CircleCollider2D.center).</summary>
        internal Vector2 center
        {
            get { return _center; }
            set
            {
                _center = value;
                shapeVersion++;
            }
        }

        internal override float[] WorldShape(Vector3 p, Quaternion q, Vector3 s)
        {
            Vector3 c = p + q * new Vector3(_center.x * s.x, _center.y * s.y, 0f);
            float r = Math.Max(Math.Abs(_radius) * Math.Max(Math.Abs(s.x), Math.Abs(s.y)), MinSize * 0.5f);
            return new float[] { c.x, c.y, r };
        }
    }
}
