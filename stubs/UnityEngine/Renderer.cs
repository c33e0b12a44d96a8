// Stand-in for UnityEngine: renderers keep state only (enabled, bounds, visibility); nothing is drawn.
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool _visible;

        /// <summary>Bounds in local space; a unit square by default, as a one-unit sprite.</summary>
        internal Bounds localBounds = new Bounds(Vector3.zero, new Vector3(1, 1, 0));

        public bool enabled { get; set; } = true;

        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                // Rotation is ignored here: the box is only scaled and moved, while Unity's bounds
                // enclose the rotated mesh.
                Vector3 size = Vector3.Scale(localBounds.size, new Vector3(System.Math.Abs(s.x), System.Math.Abs(s.y), System.Math.Abs(s.z)));
                return new Bounds(transform.TransformPoint(localBounds.center), size);
            }
        }

        public bool isVisible { get { return _visible; } }

        /// <summary>Sends OnBecameVisible/OnBecameInvisible when a renderer enters or leaves a camera's view.</summary>
        internal static void UpdateVisibility()
        {
            Camera[] cams = Engine.Live<Camera>().Where(c => c.enabled && c.gameObject.activeInHierarchy).ToArray();
            foreach (Renderer r in Engine.Live<Renderer>().ToList())
            {
                if (r.destroyed) continue;
                bool shown = r.enabled && r.gameObject.activeInHierarchy;
                bool visible = false;
                if (shown)
                {
                    Bounds b = r.bounds;
                    foreach (Camera cam in cams)
                    {
                        Bounds v = cam.ViewBounds;
                        if (b.max.x >= v.min.x && b.min.x <= v.max.x && b.max.y >= v.min.y && b.min.y <= v.max.y) visible = true;
                    }
                }
                if (visible == r._visible) continue;
                r._visible = visible;
                r.gameObject.Broadcast(visible ? "OnBecameVisible" : "OnBecameInvisible", null, true);
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        public string text { get; set; } = "";
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        internal virtual Bounds WorldBounds { get { return new Bounds(transform.position, Vector3.zero); } }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            // hitInfo stays empty even on a hit, while Unity's Collider.Raycast fills in its
            // point, normal and distance.
            hitInfo = new RaycastHit();
            if (!enabled || !gameObject.activeInHierarchy) return false;
            return WorldBounds.IntersectRay(ray, out float d) && d <= distance;
        }
    }

    public class BoxCollider : Collider
    {
        internal Vector3 center;
        internal Vector3 size = Vector3.one;

        internal override Bounds WorldBounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, new Vector3(System.Math.Abs(s.x), System.Math.Abs(s.y), System.Math.Abs(s.z))));
            }
        }
    }
}
