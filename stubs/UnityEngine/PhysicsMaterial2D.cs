// Stand-in for UnityEngine: PhysicsMaterial2D, friction and bounce of a collider (2D physics handed on to Aether.Physics2D).
namespace UnityEngine
{
    public class PhysicsMaterial2D : Object
    {
        /// <summary>Unity's defaults, also used for colliders without a material.</summary>
        internal const float DefaultFriction = 0.4f;
        internal const float DefaultBounciness = 0f;

        internal float friction = DefaultFriction;
        internal float bounciness = DefaultBounciness;

        internal PhysicsMaterial2D()
        {
        }

        internal PhysicsMaterial2D(string name, float friction, float bounciness)
        {
            this.name = name;
            this.friction = friction;
            this.bounciness = bounciness;
        }
    }
}
