// Stand-in for UnityEngine: Collision2D, ContactPoint2D and RaycastHit2D (2D physics handed on to Aether.Physics2D).
namespace UnityEngine
{
    /// <summary>What OnCollisionEnter2D receives: the other side of the contact.</summary>
    public class Collision2D
    {
        private readonly Collider2D _collider;
        private readonly Rigidbody2D _rigidbody;
        private readonly ContactPoint2D[] _contacts;

        internal Collision2D(Collider2D collider, Rigidbody2D rigidbody, ContactPoint2D[] contacts)
        {
            _collider = collider;
            _rigidbody = rigidbody;
            _contacts = contacts;
        }

        public Collider2D collider { get { return _collider; } }
        public Rigidbody2D rigidbody { get { return _rigidbody; } }
        public ContactPoint2D[] contacts { get { return _contacts; } }

        /// <summary>The other rigidbody's GameObject, or the other collider's when it has none.</summary>
        public GameObject gameObject
        {
            get { return _rigidbody != null ? _rigidbody.gameObject : _collider.gameObject; }
        }
    }

    public struct ContactPoint2D
    {
        internal Vector2 _point;
        internal Vector2 normal;
        internal Collider2D collider;
        internal Collider2D otherCollider;

        public Vector2 point { get { return _point; } }
    }

    public struct RaycastHit2D
    {
        internal Collider2D _collider;
        internal Vector2 point;
        internal Vector2 normal;
        internal float fraction;

        public Collider2D collider { get { return _collider; } }

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit._collider != null;
        }
    }
}
