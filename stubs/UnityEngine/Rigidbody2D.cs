// Stand-in for UnityEngine: Rigidbody2D and ForceMode2D (2D physics handed on to Aether.Physics2D).
using System;
using nkast.Aether.Physics2D.Dynamics;

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1,
    }

    /// <summary>A body of the physics world. Velocity and pending forces live here between steps and
    /// are handed to the Aether body for each step; the body never turns (platformer bodies keep their
    /// transform's rotation). A kinematic body follows its transform only: forces, gravity and velocity
    /// do not move it, and turning kinematic clears the velocity.</summary>
    public class Rigidbody2D : Component
    {
        [SerializeField] private float _mass = 1f;
        [SerializeField] private float _drag;
        [SerializeField] private float _gravityScale = 1f;
        [SerializeField] private bool _isKinematic;

        // Runtime state; never serialized, so a clone starts at rest.
        [NonSerialized] internal int id;
        [NonSerialized] internal Vector2 _velocity;
        [NonSerialized] internal Vector2 force;
        [NonSerialized] internal Body body;
        [NonSerialized] internal int seen;

        public Rigidbody2D()
        {
            Physics2D.Created(this);
        }

        public Vector2 velocity
        {
            get { return _velocity; }
            set { _velocity = value; }
        }

        public float mass
        {
            get { return _mass; }
            set { _mass = value; }
        }

        /// <summary>Linear damping, Aether's: v *= 1 - dt * drag (clamped to 0..1) each step.</summary>
        public float drag
        {
            get { return _drag; }
            set { _drag = value; }
        }

        public float gravityScale
        {
            get { return _gravityScale; }
            set { _gravityScale = value; }
        }

        public bool isKinematic
        {
            get { return _isKinematic; }
            set
            {
                if (value && !_isKinematic)
                {
                    _velocity = Vector2.zero;
                    force = Vector2.zero;
                }
                _isKinematic = value;
            }
        }

        public void AddForce(Vector2 force)
        {
            AddForce(force, ForceMode2D.Force);
        }

        /// <summary>Force accumulates until the next step; an impulse changes the velocity at once.</summary>
        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (_isKinematic) return;
            if (mode == ForceMode2D.Impulse) _velocity += force / EffectiveMass;
            else this.force += force;
        }

        internal float EffectiveMass
        {
            get { return Math.Max(_mass, 0.0001f); }
        }
    }
}
