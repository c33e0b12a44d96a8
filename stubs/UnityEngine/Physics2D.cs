// Stand-in for UnityEngine: Physics2D, the world, its step, messages and queries (2D physics handed on to Aether.Physics2D).
using System;
using System.Collections.Generic;
using nkast.Aether.Physics2D.Collision;
using nkast.Aether.Physics2D.Collision.Shapes;
using nkast.Aether.Physics2D.Dynamics;
using nkast.Aether.Physics2D.Dynamics.Contacts;
using AVector2 = nkast.Aether.Physics2D.Common.Vector2;
using ATransform = nkast.Aether.Physics2D.Common.Transform;
using AVertices = nkast.Aether.Physics2D.Common.Vertices;
using APoints = nkast.Aether.Physics2D.Common.FixedArray2<nkast.Aether.Physics2D.Common.Vector2>;

namespace UnityEngine
{
    /// <summary>One Aether world. Each active Rigidbody2D is a body (dynamic, or kinematic), each enabled
    /// collider on an active object a fixture: on the body of the nearest Rigidbody2D at or above it, else
    /// on a static body of its own. Before a step, transforms are written to the bodies; after it, dynamic
    /// bodies are read back into their transforms, then trigger and collision messages go out. Queries
    /// first bring the world up to the transforms, so they see what scripts just moved.</summary>
    public static class Physics2D
    {
        private static readonly Vector2 DefaultGravity = new Vector2(0f, -9.81f);
        private const int DefaultRaycastLayers = ~(1 << 2);

        // Unity's layer collision matrix is project data and not part of the api, so this project's
        // matrix is a fixed table here: every pair of layers collides except
        //   IgnorePlayerCollision, which collides with nothing on layer Player, and
        //   OnlyGround, which collides only with Ground.
        // It decides contacts and trigger overlaps; queries go by their layer mask alone, as in Unity.
        private static readonly int GroundLayer = LayerMask.NameToLayer("Ground");
        private static readonly int PlayerLayer = LayerMask.NameToLayer("Player");
        private static readonly int IgnorePlayerLayer = LayerMask.NameToLayer("IgnorePlayerCollision");
        private static readonly int OnlyGroundLayer = LayerMask.NameToLayer("OnlyGround");

        private static Vector2 _gravity = DefaultGravity;

        /// <summary>Unity 4's Physics2D.raycastsHitTriggers (true by default): whether Linecast sees
        /// triggers. Overlap queries always do (Water, Light2DCollider and GidnoraControl rely on it).</summary>
        internal static bool raycastsHitTriggers = true;
        private static World world;
        private static int nextId;
        private static int epoch;
        private static List<Rigidbody2D> rigidbodies = new List<Rigidbody2D>();
        private static List<Collider2D> colliders = new List<Collider2D>();
        private static readonly List<Rigidbody2D> newRigidbodies = new List<Rigidbody2D>();
        private static readonly List<Collider2D> newColliders = new List<Collider2D>();
        private static Dictionary<long, Pair> triggers = new Dictionary<long, Pair>();
        private static HashSet<long> touching = new HashSet<long>();
        private static readonly Dictionary<long, Pair> begun = new Dictionary<long, Pair>();
        private static readonly List<Fixture> found = new List<Fixture>();
        private static readonly QueryReportFixtureDelegate reportFound = ReportFound;

        /// <summary>Two colliders (lower id first), their rigidbodies then, and the contact points.</summary>
        private sealed class Pair
        {
            internal Collider2D a, b;
            internal Rigidbody2D ra, rb;
            internal Vector2[] points;
            internal Vector2 normal;
        }

        public static Vector2 gravity
        {
            get { return _gravity; }
            set { _gravity = value; }
        }

        // ----- queries -----

        /// <summary>The nearest collider on the segment whose layer is in the mask; triggers count unless
        /// raycastsHitTriggers is off, and a collider holding the start point is hit at once.</summary>
        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask)
        {
            Sync(false);
            RaycastHit2D hit = default(RaycastHit2D);
            Collider2D inside = OverlapPoint(start, layerMask, false, raycastsHitTriggers);
            if (inside != null)
            {
                hit._collider = inside;
                hit.point = start;
                hit.normal = (start - end).normalized;
                return hit;
            }
            if ((end - start).sqrMagnitude <= 0f) return hit;
            float best = float.MaxValue;
            world.RayCast((f, point, normal, fraction) =>
            {
                Collider2D c = f.Tag as Collider2D;
                if (c == null || !InMask(c, layerMask) || (f.IsSensor && !raycastsHitTriggers)) return -1f;
                if (fraction < best || (fraction == best && c.id < hit._collider.id))
                {
                    best = fraction;
                    hit._collider = c;
                    hit.point = new Vector2(point.X, point.Y);
                    hit.normal = new Vector2(normal.X, normal.Y);
                    hit.fraction = fraction;
                }
                return fraction;
            }, V(start), V(end));
            return hit;
        }

        public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB)
        {
            return OverlapAreaAll(pointA, pointB, DefaultRaycastLayers);
        }

        /// <summary>Every collider whose shape touches the axis-aligned box with these corners.</summary>
        public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB, int layerMask)
        {
            Sync(false);
            float minX = Math.Min(pointA.x, pointB.x), maxX = Math.Max(pointA.x, pointB.x);
            float minY = Math.Min(pointA.y, pointB.y), maxY = Math.Max(pointA.y, pointB.y);
            float hx = Math.Max(maxX - minX, Collider2D.MinSize) * 0.5f, hy = Math.Max(maxY - minY, Collider2D.MinSize) * 0.5f;
            AVertices box = new AVertices(4);
            box.Add(new AVector2(-hx, -hy));
            box.Add(new AVector2(hx, -hy));
            box.Add(new AVector2(hx, hy));
            box.Add(new AVector2(-hx, hy));
            return Overlap(new PolygonShape(box, 1f), new AVector2((minX + maxX) * 0.5f, (minY + maxY) * 0.5f), layerMask);
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            Sync(false);
            return Overlap(new CircleShape(Math.Max(radius, Collider2D.MinSize * 0.5f), 1f), V(point), layerMask);
        }

        /// <summary>A collider holding the point (the earliest made when several do), or null.</summary>
        public static Collider2D OverlapPoint(Vector2 point, int layerMask)
        {
            return OverlapPoint(point, layerMask, true, true);
        }

        private static Collider2D OverlapPoint(Vector2 point, int layerMask, bool sync, bool triggers)
        {
            if (sync) Sync(false);
            AVector2 p = V(point);
            Collider2D result = null;
            foreach (Fixture f in Candidates(new AABB(p, Collider2D.MinSize, Collider2D.MinSize)))
            {
                Collider2D c = (Collider2D)f.Tag;
                if (!InMask(c, layerMask) || (f.IsSensor && !triggers) || !f.TestPoint(ref p)) continue;
                if (result == null || c.id < result.id) result = c;
            }
            return result;
        }

        private static Collider2D[] Overlap(Shape shape, AVector2 at, int layerMask)
        {
            ATransform xf = new ATransform(at, 0f);
            shape.ComputeAABB(out AABB box, ref xf, 0);
            List<Collider2D> result = new List<Collider2D>();
            foreach (Fixture f in Candidates(box))
            {
                Collider2D c = (Collider2D)f.Tag;
                if (!InMask(c, layerMask) || result.Contains(c)) continue;
                ATransform fx = f.Body.GetTransform();
                if (nkast.Aether.Physics2D.Collision.Collision.TestOverlap(shape, 0, f.Shape, 0, ref xf, ref fx)) result.Add(c);
            }
            result.Sort((x, y) => x.id.CompareTo(y.id));
            return result.ToArray();
        }

        /// <summary>Fixtures whose broad-phase box meets this one, in a shared list: read it before the
        /// next call.</summary>
        private static List<Fixture> Candidates(AABB box)
        {
            found.Clear();
            world.QueryAABB(reportFound, ref box);
            return found;
        }

        private static bool ReportFound(Fixture f)
        {
            if (f.Tag is Collider2D && !found.Contains(f)) found.Add(f);
            return true;
        }

        private static bool InMask(Collider2D c, int layerMask)
        {
            return (layerMask & (1 << c.gameObject.layer)) != 0;
        }

        // ----- layer matrix -----

        private static int CollisionMask(int layer)
        {
            if (layer == OnlyGroundLayer) return 1 << GroundLayer;
            int mask = ~(1 << OnlyGroundLayer);
            if (layer == GroundLayer) mask |= 1 << OnlyGroundLayer;
            if (layer == PlayerLayer) mask &= ~(1 << IgnorePlayerLayer);
            if (layer == IgnorePlayerLayer) mask &= ~(1 << PlayerLayer);
            return mask;
        }

        internal static bool LayersCollide(int a, int b)
        {
            return (CollisionMask(a) & (1 << b)) != 0;
        }

        private static void SetFilter(Collider2D c, int layer)
        {
            c.filterLayer = layer;
            // Layers are packed into category bits 0 to 30 and bit 31 is masked off, so a collider
            // on layer 31 shares layer 30's category here, unlike Unity, which keeps all 32 layers
            // apart.
            c.fixture.CollisionCategories = (Category)(1 << Math.Clamp(layer, 0, 30));
            c.fixture.CollidesWith = (Category)(CollisionMask(layer) & int.MaxValue);
        }

        // ----- engine hooks -----

        internal static void Created(Collider2D c)
        {
            c.id = ++nextId;
            newColliders.Add(c);
        }

        internal static void Created(Rigidbody2D r)
        {
            r.id = ++nextId;
            newRigidbodies.Add(r);
        }

        /// <summary>Drops the world and everything in it; gravity back to its default.</summary>
        internal static void ResetWorld()
        {
            world = null;
            _gravity = DefaultGravity;
            raycastsHitTriggers = true;
            nextId = 0;
            epoch = 0;
            rigidbodies = new List<Rigidbody2D>();
            colliders = new List<Collider2D>();
            newRigidbodies.Clear();
            newColliders.Clear();
            triggers = new Dictionary<long, Pair>();
            touching = new HashSet<long>();
            begun.Clear();
        }

        /// <summary>One fixed step: transforms to bodies, forces and gravity, the Aether step, dynamic
        /// bodies back to transforms, then OnTrigger{Enter,Stay,Exit}2D and OnCollisionEnter2D.</summary>
        internal static void Step(float dt)
        {
            if (dt <= 0f) return;
            Sync(true);
            Dictionary<Rigidbody2D, AVector2> before = new Dictionary<Rigidbody2D, AVector2>(ReferenceEqualityComparer.Instance);
            foreach (Rigidbody2D r in rigidbodies)
            {
                Body body = r.body;
                if (body == null) continue;
                if (body.BodyType == BodyType.Dynamic)
                {
                    body.LinearVelocity = V(r._velocity);
                    body.LinearDamping = Math.Max(r.drag, 0f);
                    // Gravity as a force of its own, so each body has its gravityScale.
                    body.ApplyForce(V(r.force + _gravity * r.gravityScale * body.Mass));
                }
                else
                {
                    body.LinearVelocity = AVector2.Zero;
                }
                r.force = Vector2.zero;
                before[r] = body.Position;
            }
            begun.Clear();
            world.Step(dt);
            foreach (KeyValuePair<Rigidbody2D, AVector2> pair in before)
            {
                Rigidbody2D r = pair.Key;
                Body body = r.body;
                if (body.BodyType != BodyType.Dynamic) continue;
                r._velocity = new Vector2(body.LinearVelocity.X, body.LinearVelocity.Y);
                if (body.Position == pair.Value) continue;
                Transform t = r.transform;
                t.position = new Vector3(body.Position.X, body.Position.Y, t.position.z);
            }
            Dictionary<long, Pair> overlaps = FindOverlaps();
            HashSet<long> touchingNow = FindTouching();
            List<Pair> entered = new List<Pair>();
            foreach (KeyValuePair<long, Pair> pair in Sorted(begun))
                if (!touching.Contains(pair.Key)) entered.Add(pair.Value);
            touching = touchingNow;
            SendTriggers(overlaps);
            // Only OnCollisionEnter2D is sent; this stub never sends OnCollisionStay2D or
            // OnCollisionExit2D, which Unity does send.
            foreach (Pair p in entered) SendCollision(p);
        }

        // ----- world upkeep -----

        private static void EnsureWorld()
        {
            if (world != null) return;
            world = new World(AVector2.Zero);
            world.ContactManager.BeginContact = OnBeginContact;
        }

        private static bool InScene(Component c)
        {
            GameObject go = c.gameObject;
            return !c.destroyed && !ReferenceEquals(go, null) && !go.destroyed && !go.isAsset;
        }

        /// <summary>Brings bodies and fixtures up to the components. A full sync takes the components
        /// from Engine.Live; a query's sync takes the known ones plus those made since.</summary>
        private static void Sync(bool full)
        {
            EnsureWorld();
            epoch++;
            List<Rigidbody2D> oldRbs = rigidbodies;
            List<Collider2D> oldCols = colliders;
            IEnumerable<Rigidbody2D> rbs = full ? Engine.Live<Rigidbody2D>() : Concat(oldRbs, newRigidbodies);
            IEnumerable<Collider2D> cols = full ? Engine.Live<Collider2D>() : Concat(oldCols, newColliders);
            rigidbodies = new List<Rigidbody2D>(oldRbs.Count + newRigidbodies.Count);
            colliders = new List<Collider2D>(oldCols.Count + newColliders.Count);
            foreach (Rigidbody2D r in rbs)
            {
                if (r.seen == epoch || !InScene(r)) continue;
                r.seen = epoch;
                rigidbodies.Add(r);
                SyncBody(r);
            }
            foreach (Collider2D c in cols)
            {
                if (c.seen == epoch || !InScene(c)) continue;
                c.seen = epoch;
                colliders.Add(c);
                SyncCollider(c);
            }
            newRigidbodies.Clear();
            newColliders.Clear();
            foreach (Collider2D c in oldCols)
                if (c.seen != epoch) Detach(c);
            foreach (Rigidbody2D r in oldRbs)
                if (r.seen != epoch) RemoveBody(r);
            foreach (Rigidbody2D r in rigidbodies)
            {
                if (r.body == null || r.body.BodyType != BodyType.Dynamic) continue;
                float m = r.EffectiveMass;
                if (Math.Abs(r.body.Mass - m) > 1e-6f) r.body.Mass = m;
            }
        }

        private static IEnumerable<T> Concat<T>(List<T> known, List<T> made)
        {
            foreach (T item in known) yield return item;
            foreach (T item in made.ToArray()) yield return item;
        }

        private static void Pose(Transform t, out AVector2 position, out float angle)
        {
            Frame(new Pose2D { framePosition = t.position, frameRotation = t.rotation }, out position, out angle);
        }

        private static void Place(Body body, AVector2 position, float angle)
        {
            if (body.Position != position || body.Rotation != angle) body.SetTransform(position, angle);
        }

        private static void SyncBody(Rigidbody2D r)
        {
            if (!r.gameObject.activeInHierarchy)
            {
                if (r.body != null)
                {
                    RemoveBody(r);
                    r._velocity = Vector2.zero;
                    r.force = Vector2.zero;
                }
                return;
            }
            BodyType type = r.isKinematic ? BodyType.Kinematic : BodyType.Dynamic;
            Pose(r.transform, out AVector2 position, out float angle);
            if (r.body == null)
            {
                r.body = world.CreateBody(position, angle, type);
                r.body.Tag = r;
                // Rotation is always frozen here, so contacts never turn a body; in Unity a
                // dynamic Rigidbody2D rotates from collisions unless its rotation is fixed.
                r.body.FixedRotation = true;
                // Bodies here never fall asleep and are simulated every step, unlike Unity, where
                // a resting Rigidbody2D may sleep by default.
                r.body.SleepingAllowed = false;
                return;
            }
            if (r.body.BodyType != type) r.body.BodyType = type;
            Place(r.body, position, angle);
        }

        private static void RemoveBody(Rigidbody2D r)
        {
            if (r.body == null) return;
            foreach (Fixture f in new List<Fixture>(r.body.FixtureList))
                if (f.Tag is Collider2D c) Forget(c);
            world.Remove(r.body);
            r.body = null;
        }

        /// <summary>The nearest Rigidbody2D with a body on the collider's object or above it.</summary>
        private static Rigidbody2D Owner(Collider2D c)
        {
            for (Transform t = c.transform; t != null; t = t.parent)
            {
                Rigidbody2D r = t.gameObject.GetComponent<Rigidbody2D>();
                if (r != null) return r.body != null ? r : null;
            }
            return null;
        }

        private static void SyncCollider(Collider2D c)
        {
            if (!c.enabled || !c.gameObject.activeInHierarchy)
            {
                Detach(c);
                return;
            }
            Rigidbody2D owner = Owner(c);
            Transform t = c.transform;
            Pose2D pose = new Pose2D { position = t.position, rotation = t.rotation, scale = t.lossyScale, owner = owner, shapeVersion = c.shapeVersion, valid = true };
            if (owner == null || ReferenceEquals(owner.transform, t))
            {
                pose.framePosition = pose.position;
                pose.frameRotation = pose.rotation;
            }
            else
            {
                pose.framePosition = owner.transform.position;
                pose.frameRotation = owner.transform.rotation;
            }
            if (c.fixture != null && !pose.Same(c.syncedPose))
            {
                // Moved or reshaped: the same shape in the body's frame keeps the fixture (and its contacts).
                Frame(pose, out AVector2 position, out float angle);
                float[] key = Local(c.WorldShape(pose.position, pose.rotation, pose.scale), position, angle);
                if (!ReferenceEquals(c.attachedRigidbody, owner) || !Same(c.shapeKey, key)) Detach(c);
                else if (c.ownsBody) Place(c.body, position, angle);
            }
            if (c.fixture == null) Attach(c, pose);
            c.syncedPose = pose;
            int layer = c.gameObject.layer;
            if (layer != c.filterLayer) SetFilter(c, layer);
            if (c.fixture.IsSensor != c.isTrigger) c.fixture.IsSensor = c.isTrigger;
            SetMaterial(c);
        }

        private static void Frame(Pose2D pose, out AVector2 position, out float angle)
        {
            Vector3 right = pose.frameRotation * Vector3.right;
            position = new AVector2(pose.framePosition.x, pose.framePosition.y);
            angle = right.x == 0f && right.y == 0f ? 0f : MathF.Atan2(right.y, right.x);
        }

        private static void Attach(Collider2D c, Pose2D pose)
        {
            Frame(pose, out AVector2 position, out float angle);
            float[] key = Local(c.WorldShape(pose.position, pose.rotation, pose.scale), position, angle);
            Body body = pose.owner != null ? pose.owner.body : world.CreateBody(position, angle, BodyType.Static);
            c.fixture = body.CreateFixture(MakeShape(key));
            c.fixture.Tag = c;
            c.body = body;
            c.ownsBody = pose.owner == null;
            if (c.ownsBody) body.Tag = c;
            c.attachedRigidbody = pose.owner;
            c.shapeKey = key;
            c.filterLayer = -1;
        }

        private static void SetMaterial(Collider2D c)
        {
            PhysicsMaterial2D m = c.sharedMaterial;
            float friction = m != null ? m.friction : PhysicsMaterial2D.DefaultFriction;
            float bounce = m != null ? m.bounciness : PhysicsMaterial2D.DefaultBounciness;
            if (c.fixture.Friction != friction) c.fixture.Friction = friction;
            if (c.fixture.Restitution != bounce) c.fixture.Restitution = bounce;
        }

        private static void Detach(Collider2D c)
        {
            if (c.fixture == null) return;
            if (c.ownsBody) world.Remove(c.body);
            else if (c.body.World != null) c.body.Remove(c.fixture);
            Forget(c);
        }

        private static void Forget(Collider2D c)
        {
            c.fixture = null;
            c.body = null;
            c.ownsBody = false;
            c.attachedRigidbody = null;
            c.shapeKey = null;
            c.filterLayer = -1;
            c.syncedPose = default(Pose2D);
        }

        /// <summary>A world shape in the frame of a body at that position and angle.</summary>
        private static float[] Local(float[] shape, AVector2 position, float angle)
        {
            float cos = MathF.Cos(angle), sin = MathF.Sin(angle);
            float[] local = (float[])shape.Clone();
            int points = shape.Length == 3 ? 1 : shape.Length / 2;
            for (int i = 0; i < points; i++)
            {
                float dx = shape[2 * i] - position.X, dy = shape[2 * i + 1] - position.Y;
                local[2 * i] = dx * cos + dy * sin;
                local[2 * i + 1] = -dx * sin + dy * cos;
            }
            return local;
        }

        private static bool Same(float[] a, float[] b)
        {
            if (a == null || a.Length != b.Length) return false;
            for (int i = 0; i < a.Length; i++)
                if (Math.Abs(a[i] - b[i]) > 1e-4f) return false;
            return true;
        }

        private static Shape MakeShape(float[] key)
        {
            if (key.Length == 3)
            {
                CircleShape circle = new CircleShape(key[2], 1f);
                circle.Position = new AVector2(key[0], key[1]);
                return circle;
            }
            AVertices vertices = new AVertices(4);
            for (int i = 0; i < key.Length; i += 2) vertices.Add(new AVector2(key[i], key[i + 1]));
            return new PolygonShape(vertices, 1f);
        }

        // ----- messages -----

        private static long Key(Collider2D x, Collider2D y)
        {
            int lo = Math.Min(x.id, y.id), hi = Math.Max(x.id, y.id);
            return ((long)lo << 32) | (uint)hi;
        }

        private static Pair MakePair(Collider2D x, Collider2D y)
        {
            if (x.id > y.id)
            {
                Collider2D swap = x;
                x = y;
                y = swap;
            }
            return new Pair { a = x, b = y, ra = x.attachedRigidbody, rb = y.attachedRigidbody };
        }

        private static List<KeyValuePair<long, Pair>> Sorted(Dictionary<long, Pair> pairs)
        {
            List<KeyValuePair<long, Pair>> list = new List<KeyValuePair<long, Pair>>(pairs);
            list.Sort((x, y) => x.Key.CompareTo(y.Key));
            return list;
        }

        /// <summary>Sensor overlaps now: one side a trigger, at least one side on a rigidbody (so the
        /// search starts from the rigidbodies' fixtures), not the same body, layers colliding, shapes
        /// touching.</summary>
        private static Dictionary<long, Pair> FindOverlaps()
        {
            Dictionary<long, Pair> result = new Dictionary<long, Pair>();
            foreach (Rigidbody2D r in rigidbodies)
            {
                if (r.body == null) continue;
                ATransform xf = r.body.GetTransform();
                foreach (Fixture f in r.body.FixtureList)
                {
                    Collider2D c = (Collider2D)f.Tag;
                    // From the shape: Aether's Fixture.GetAABB keeps the box the fixture was made with.
                    f.Shape.ComputeAABB(out AABB box, ref xf, 0);
                    foreach (Fixture g in Candidates(box))
                    {
                        if (g.Body == r.body || !(f.IsSensor || g.IsSensor)) continue;
                        Collider2D other = (Collider2D)g.Tag;
                        long key = Key(c, other);
                        if (result.ContainsKey(key) || !LayersCollide(c.gameObject.layer, other.gameObject.layer)) continue;
                        ATransform gx = g.Body.GetTransform();
                        if (nkast.Aether.Physics2D.Collision.Collision.TestOverlap(f.Shape, 0, g.Shape, 0, ref xf, ref gx))
                            result[key] = MakePair(c, other);
                    }
                }
            }
            return result;
        }

        private static HashSet<long> FindTouching()
        {
            HashSet<long> result = new HashSet<long>();
            foreach (Contact contact in world.ContactList)
            {
                if (!contact.IsTouching || !contact.Enabled || contact.FixtureA.IsSensor || contact.FixtureB.IsSensor) continue;
                if (contact.FixtureA.Tag is Collider2D x && contact.FixtureB.Tag is Collider2D y) result.Add(Key(x, y));
            }
            return result;
        }

        /// <summary>Called by Aether inside the step when two solid fixtures start touching.</summary>
        private static bool OnBeginContact(Contact contact)
        {
            Fixture fa = contact.FixtureA, fb = contact.FixtureB;
            if (fa.IsSensor || fb.IsSensor || !(fa.Tag is Collider2D x) || !(fb.Tag is Collider2D y)) return true;
            contact.GetWorldManifold(out AVector2 normal, out APoints points);
            int count = Math.Max(1, Math.Min(contact.Manifold.PointCount, 2));
            Pair pair = MakePair(x, y);
            pair.points = new Vector2[count];
            for (int i = 0; i < count; i++) pair.points[i] = new Vector2(points[i].X, points[i].Y);
            // Aether's normal points from fixture A to fixture B; keep it from pair.a to pair.b.
            pair.normal = ReferenceEquals(pair.a, x) ? new Vector2(normal.X, normal.Y) : new Vector2(-normal.X, -normal.Y);
            begun[Key(x, y)] = pair;
            return true;
        }

        private static void SendTriggers(Dictionary<long, Pair> overlaps)
        {
            Dictionary<long, Pair> all = new Dictionary<long, Pair>(triggers);
            foreach (KeyValuePair<long, Pair> pair in overlaps) all[pair.Key] = pair.Value;
            Dictionary<long, Pair> previous = triggers;
            triggers = overlaps;
            foreach (KeyValuePair<long, Pair> entry in Sorted(all))
            {
                Pair p = entry.Value;
                bool was = previous.ContainsKey(entry.Key), now = overlaps.ContainsKey(entry.Key);
                if (!now)
                {
                    // A destroyed side gets no exit and is named in none (scripts see it as null).
                    if (p.a == null || p.b == null) continue;
                    Send(p.a, p.ra, "OnTriggerExit2D", p.b);
                    Send(p.b, p.rb, "OnTriggerExit2D", p.a);
                }
                else
                {
                    string message = was ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                    Send(p.a, p.ra, message, p.b);
                    Send(p.b, p.rb, message, p.a);
                }
            }
        }

        private static void SendCollision(Pair p)
        {
            if (p.a == null || p.b == null) return;
            Send(p.a, p.ra, "OnCollisionEnter2D", new Collision2D(p.b, p.rb, Contacts(p, false)));
            Send(p.b, p.rb, "OnCollisionEnter2D", new Collision2D(p.a, p.ra, Contacts(p, true)));
        }

        private static ContactPoint2D[] Contacts(Pair p, bool forB)
        {
            ContactPoint2D[] result = new ContactPoint2D[p.points.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i]._point = p.points[i];
                // The normal points away from the other collider, towards the one receiving it.
                result[i].normal = forB ? p.normal : -p.normal;
                result[i].collider = forB ? p.b : p.a;
                result[i].otherCollider = forB ? p.a : p.b;
            }
            return result;
        }

        /// <summary>To the collider's object and, when the rigidbody sits on another object, to that one
        /// too; disabled behaviours included, inactive or destroyed objects left out.</summary>
        private static void Send(Collider2D c, Rigidbody2D r, string message, object arg)
        {
            GameObject own = c.gameObject;
            if (own != null && own.activeInHierarchy) own.Broadcast(message, arg, true);
            if (r == null) return;
            GameObject body = r.gameObject;
            if (!ReferenceEquals(body, own) && body != null && body.activeInHierarchy) body.Broadcast(message, arg, true);
        }

        private static AVector2 V(Vector2 v)
        {
            return new AVector2(v.x, v.y);
        }
    }
}
