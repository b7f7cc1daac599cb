// Stand-in for Box2DX: a small copy of its API that hands the physics work to Aether.Physics2D.
namespace Box2DX.Dynamics
{
    using Box2DX.Collision;
    using Box2DX.Common;

    /// <summary>
    /// Receives contact reports during World.Step. Override what you need; the base methods do
    /// nothing. Bodies must not be created or destroyed from these calls.
    /// </summary>
    public abstract class ContactListener
    {
        /// <summary>
        /// A contact point began: two shapes started touching there.
        /// </summary>
        public virtual void Add(ContactPoint point)
        {
        }

        /// <summary>
        /// A contact point is still there, once per step.
        /// </summary>
        public virtual void Persist(ContactPoint point)
        {
        }

        /// <summary>
        /// A contact point went away.
        /// </summary>
        public virtual void Remove(ContactPoint point)
        {
        }

        /// <summary>
        /// Impulses the solver used at a contact point.
        /// </summary>
        public virtual void Result(ContactResult point)
        {
        }
    }

    public class ContactPoint
    {
        public Shape Shape1;
        public Shape Shape2;
        /// <summary>
        /// World position of the point.
        /// </summary>
        public Vector2 Position;
        /// <summary>
        /// Velocity of the point on shape 2 relative to shape 1, before the solver.
        /// </summary>
        public Vector2 Velocity;
        /// <summary>
        /// Unit normal pointing from shape 1 to shape 2.
        /// </summary>
        public Vector2 Normal;
        public float Friction;
        public float Restitution;
    }

    public class ContactResult
    {
        public Shape Shape1;
        public Shape Shape2;
        public Vector2 Position;
        public Vector2 Normal;
        public float NormalImpulse;
        public float TangentImpulse;
    }
}
