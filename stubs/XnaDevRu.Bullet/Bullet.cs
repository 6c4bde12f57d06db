// Stand-in for the XnaDevRu.Bullet members that XEngine's PhysicsManager and CollisionNode call.
// The simulation is handed on to Jitter2 (NuGet): a body of mass 0 is static, a kinematic one follows the
// transform set on it or on its motion state, a dynamic one falls under the world's gravity and collides.
using System;
using System.Collections.Generic;
using Jitter2.LinearMath;
using Microsoft.Xna.Framework;

namespace XnaDevRu.Bullet
{
    public enum CollisionFlags { KinematicObject = 2 }
    public enum ActivationState { DisableDeactivation = 4 }

    public class CollisionDispatcher { }
    public class OverlappingPairCache { }

    public class AxisSweep3 : OverlappingPairCache
    {
        /// <summary>
        /// The world bounds and the handle count are ignored, unlike Bullet, where an object
        /// outside these bounds finds no collision pairs.
        /// </summary>
        public AxisSweep3(Vector3 worldAabbMin, Vector3 worldAabbMax, int maxHandles) { }
    }

    public static class MathHelper
    {
        /// <summary>The physics and the display share one matrix convention here.</summary>
        public static Matrix GetDisplayMatrix(Matrix matrix) { return matrix; }
    }

    public abstract class CollisionShape
    {
        public abstract void CalculateLocalInertia(float mass, out Vector3 inertia);
        internal abstract Jitter2.Collision.Shapes.RigidBodyShape CreateJitterShape();
    }

    public class BoxShape : CollisionShape
    {
        private Vector3 halfExtents;
        public BoxShape(Vector3 boxHalfExtents) { halfExtents = boxHalfExtents; }

        public override void CalculateLocalInertia(float mass, out Vector3 inertia)
        {
            float x2 = 4 * halfExtents.X * halfExtents.X, y2 = 4 * halfExtents.Y * halfExtents.Y, z2 = 4 * halfExtents.Z * halfExtents.Z;
            inertia = new Vector3(mass / 12 * (y2 + z2), mass / 12 * (x2 + z2), mass / 12 * (x2 + y2));
        }

        internal override Jitter2.Collision.Shapes.RigidBodyShape CreateJitterShape()
        {
            // Jitter's box is built from full side lengths, hence the doubling of Bullet's half
            // extents.
            return new Jitter2.Collision.Shapes.BoxShape(new JVector(2 * halfExtents.X, 2 * halfExtents.Y, 2 * halfExtents.Z));
        }
    }

    public class CollisionObject
    {
        private Matrix worldTransform = Matrix.Identity;
        private CollisionFlags collisionFlags;
        internal CollisionShape shape;
        internal Jitter2.Dynamics.RigidBody body;
        internal bool moved;

        internal CollisionObject() { }

        /// <summary>Where the object is; set it to move the object before the next step.</summary>
        public Matrix WorldTransform
        {
            get { return worldTransform; }
            set { worldTransform = value; moved = true; }
        }

        public CollisionFlags CollisionFlags
        {
            get { return collisionFlags; }
            set { collisionFlags = value; ApplyMotionType(); }
        }

        /// <summary>
        /// Kept only so callers can set and read it; it is never passed to Jitter, so it has no
        /// effect on whether a body sleeps.
        /// </summary>
        public ActivationState ActivationState { get; set; }

        internal virtual float Mass { get { return 0; } }

        internal void ApplyMotionType()
        {
            if (body == null)
                return;
            if ((collisionFlags & CollisionFlags.KinematicObject) != 0)
                body.MotionType = Jitter2.Dynamics.MotionType.Kinematic;
            else if (Mass == 0)
                body.MotionType = Jitter2.Dynamics.MotionType.Static;
            else
            {
                body.MotionType = Jitter2.Dynamics.MotionType.Dynamic;
                body.SetMassInertia(Mass);
            }
        }

        /// <summary>The transform a move from outside asks for, or null.</summary>
        internal virtual Matrix? TakeMove()
        {
            if (!moved)
                return null;
            moved = false;
            return worldTransform;
        }

        /// <summary>Puts the Jitter body's pose after a step back into the object.</summary>
        internal virtual void SetPose(Matrix pose) { worldTransform = pose; }
    }
}

namespace XnaDevRu.Bullet.Dynamics
{
    public class SequentialImpulseConstraintSolver { }

    public abstract class MotionState
    {
        public abstract void SetWorldTransform(Matrix worldTransform);
        internal bool moved;
        internal abstract Matrix GetWorldTransform();
        internal abstract void SetPose(Matrix pose);
    }

    public class DefaultMotionState : MotionState
    {
        private Matrix graphicsWorldTransform;

        /// <summary>
        /// centerOfMassOffset is ignored, unlike Bullet, which applies this offset between the
        /// body's transform and the graphics transform.
        /// </summary>
        public DefaultMotionState(Matrix startTransform, Matrix centerOfMassOffset)
        {
            graphicsWorldTransform = startTransform;
        }

        public Matrix GraphicsWorldTransform { get { return graphicsWorldTransform; } }

        /// <summary>Moves the body that holds this motion state before the next step.</summary>
        public override void SetWorldTransform(Matrix worldTransform)
        {
            graphicsWorldTransform = worldTransform;
            moved = true;
        }

        internal override Matrix GetWorldTransform() { return graphicsWorldTransform; }
        internal override void SetPose(Matrix pose) { graphicsWorldTransform = pose; }
    }

    public class RigidBody : CollisionObject
    {
        private float mass;
        private MotionState motionState;
        private float linearDamping, angularDamping, friction, restitution;

        public RigidBody(float mass, MotionState motionState, CollisionShape collisionShape, Vector3 localInertia,
            float linearDamping, float angularDamping, float friction, float restitution)
        {
            this.mass = mass;
            this.motionState = motionState;
            this.shape = collisionShape;
            this.linearDamping = linearDamping;
            this.angularDamping = angularDamping;
            this.friction = friction;
            this.restitution = restitution;
            if (motionState != null)
                SetPose(motionState.GetWorldTransform());
        }

        public MotionState MotionState { get { return motionState; } }
        internal override float Mass { get { return mass; } }

        public static RigidBody Upcast(CollisionObject collisionObject) { return collisionObject as RigidBody; }

        /// <summary>Damping in Bullet's units, lost velocity a second, given to Jitter as a fraction of each 1/60 s step.</summary>
        public void SetDamping(float linearDamping, float angularDamping)
        {
            this.linearDamping = linearDamping;
            this.angularDamping = angularDamping;
            ApplyMaterial();
        }

        internal void ApplyMaterial()
        {
            if (body == null)
                return;
            // Worked case: a linear damping of 0.3 becomes 0.005 for each step, and any value of
            // 60 or more is clamped to 1.
            body.Damping = (Math.Clamp(linearDamping / 60, 0, 1), Math.Clamp(angularDamping / 60, 0, 1));
            body.Friction = friction;
            body.Restitution = restitution;
        }

        internal override Matrix? TakeMove()
        {
            Matrix? move = base.TakeMove();
            if (motionState != null && motionState.moved)
            {
                motionState.moved = false;
                move = motionState.GetWorldTransform();
            }
            return move;
        }

        internal override void SetPose(Matrix pose)
        {
            base.SetPose(pose);
            if (motionState != null)
                motionState.SetPose(pose);
        }
    }

    public class DiscreteDynamicsWorld
    {
        private const float MaxStep = 1.0f / 60;
        private Jitter2.World world = new Jitter2.World();
        private List<CollisionObject> objects = new List<CollisionObject>();

        /// <summary>
        /// The dispatcher, pair cache and solver are ignored; Jitter's own world does the collision
        /// detection and the solving.
        /// </summary>
        public DiscreteDynamicsWorld(CollisionDispatcher dispatcher, OverlappingPairCache pairCache, SequentialImpulseConstraintSolver constraintSolver)
        {
        }

        public Vector3 Gravity
        {
            get { return new Vector3(world.Gravity.X, world.Gravity.Y, world.Gravity.Z); }
            set { world.Gravity = new JVector(value.X, value.Y, value.Z); }
        }

        public void AddRigidBody(RigidBody body)
        {
            AddCollisionObject(body);
        }

        public void AddCollisionObject(CollisionObject collisionObject)
        {
            Jitter2.Dynamics.RigidBody body = world.CreateRigidBody();
            body.AddShape(collisionObject.shape.CreateJitterShape());
            collisionObject.body = body;
            collisionObject.ApplyMotionType();
            if (collisionObject is RigidBody)
                ((RigidBody)collisionObject).ApplyMaterial();
            MoveBody(collisionObject, collisionObject.WorldTransform);
            objects.Add(collisionObject);
        }

        public void RemoveCollisionObject(CollisionObject collisionObject)
        {
            if (objects.Remove(collisionObject))
            {
                world.Remove(collisionObject.body);
                collisionObject.body = null;
            }
        }

        /// <summary>Advances the world by timeStep seconds, in steps of at most 1/60 s; 0 moves nothing.</summary>
        public void StepSimulation(float timeStep)
        {
            foreach (CollisionObject o in objects)
            {
                Matrix? move = o.TakeMove();
                if (move.HasValue)
                    MoveBody(o, move.Value);
            }
            // Worked case: a timeStep of 0.025 runs one step of 1/60 s and then one of about
            // 0.0083 s; Bullet's own stepSimulation instead takes fixed substeps and interpolates
            // the shown transforms.
            for (; timeStep > 0; timeStep -= MaxStep)
                world.Step(Math.Min(timeStep, MaxStep), false);
            foreach (CollisionObject o in objects)
            {
                JQuaternion q = o.body.Orientation;
                JVector p = o.body.Position;
                o.SetPose(Matrix.CreateFromQuaternion(new Quaternion(q.X, q.Y, q.Z, q.W)) * Matrix.CreateTranslation(new Vector3(p.X, p.Y, p.Z)));
            }
        }

        public void Dispose(bool disposing)
        {
            world.Dispose();
        }

        private static void MoveBody(CollisionObject o, Matrix transform)
        {
            Vector3 scale, translation;
            Quaternion rotation;
            transform.Decompose(out scale, out rotation, out translation);
            o.body.Position = new JVector(translation.X, translation.Y, translation.Z);
            o.body.Orientation = new JQuaternion(rotation.X, rotation.Y, rotation.Z, rotation.W);
            // A kinematic body is placed at the new pose with zero velocity, unlike Bullet, which
            // gives a kinematic body the velocity of its motion state's move.
            if (o.body.MotionType == Jitter2.Dynamics.MotionType.Kinematic)
                o.body.Velocity = JVector.Zero;
        }
    }
}
