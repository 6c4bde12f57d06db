/*
 * Wraps a Bullet physics world and keeps it in step with the scene graph. Bodies are built from
 * scene nodes, added to the world and recorded as CollisionNode links. Each unpaused Update
 * advances the simulation, then lets every link copy transforms between its body and its node. Box
 * shapes can be sized from a model's vertex extents. Gravity and the pause flag are shared by all
 * bodies in the current world.
 */
using System.Collections.Generic;

#region windows(for now)
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
#endregion
using XnaDevRu.Bullet;
using XnaDevRu.Bullet.Dynamics;
using Alrotec.XEngine.Rendering.Objects;
using Alrotec.XEngine.Scene;

namespace Alrotec.XEngine.Physics
{
    public class PhysicsManager
    {

        /// <summary>
        /// Multiplier on the elapsed time given to the simulation, so 2.0 runs physics at double
        /// speed.
        /// </summary>
        float timeSpeed = 1.0f;

        bool paused = false;

        CollisionDispatcher collisionDispatcher;
        OverlappingPairCache broadphase;
        SequentialImpulseConstraintSolver solver;
        DiscreteDynamicsWorld world;

        public bool Paused { get 
        { return paused; 
        }
            set { paused = value; } 
        }
        /// <summary>
        /// Kept here as well as on the world so that a rebuilt world gets the same gravity.
        /// </summary>
        Vector3 gravity = new Vector3(0, -50, 0);

        public Vector3 Gravity
        {
            get { return gravity; }
            // Assumes the world exists, which the constructor guarantees by building it first.
            set
            {
                this.gravity = value;
                world.Gravity = gravity;
            }
        }

        List<CollisionNode> collisionNodes;

        public PhysicsManager()
        {
            CreatePhysicsWorld();

            collisionNodes = new List<CollisionNode>();
        }

        /// <summary>
        /// Disposes any existing world and builds a new one with the stored gravity; bodies added
        /// before this belong to the old world and are not moved over.
        /// </summary>
        public void CreatePhysicsWorld()
        {
            if (world != null)
            {
                collisionDispatcher = null;
                broadphase = null;
                world.Dispose(false);
                world = null;
            }

            collisionDispatcher = new CollisionDispatcher();
            Vector3 worldMin = new Vector3(-10000, -10000, -10000);
            Vector3 worldMax = new Vector3(10000, 10000, 10000);
            // The broadphase covers a cube 20000 units wide centred on the origin, with room for
            // up to 32766 object handles.
            broadphase = new AxisSweep3(worldMin, worldMax, 32766);
            solver = new SequentialImpulseConstraintSolver();
            world = new DiscreteDynamicsWorld(collisionDispatcher, broadphase, solver);
            world.Gravity = gravity;
        }

        internal void LoadGraphicsContent(GraphicsDevice graphicsDevice, ContentManager contentManager)
        {

        }

        internal void Initialize()
        {

        }

        public void Render(GraphicsDevice myDevice)
        {
        }

        /// <summary>
        /// Called by the engine before each frame is sent to the framework for rendering. This is where
        /// you should update physiscs, AI, Game Logic, and other Per-Frame activities.
        /// </summary>
        /// <param name="elapsedTime">Elapsed Time since last Update</param>
        public void Update(float elapsedTime)
        {

            // While paused, neither the simulation nor the node links are updated, so scene nodes
            // keep their last synced transforms.
            if (!paused)
            {
                world.StepSimulation(elapsedTime* timeSpeed);
                foreach (CollisionNode collisionNode in collisionNodes)
                {
                    collisionNode.UpdateNode();
                }
            }

        }

        /// <summary>
        /// The box's size is the given scale times the model's half extents; with no entity or
        /// model, the scale alone is used. For example, scale (2,1,1) with half extents (3,0.5,1)
        /// gives a box of (6,0.5,1).
        /// </summary>
        public BoxShape CreateShapeFromModel(Entity ent, Vector3 scale)
        {
            Vector3 modelSize;

            if (ent != null && ent.Model != null)
            {
                modelSize = GetModelSize(ent.Model);
                scale.X *= modelSize.X;
                scale.Y *= modelSize.Y;
                scale.Z *= modelSize.Z;
            }

            BoxShape shape = new BoxShape(scale);
            return shape;
        }

        public CollisionObject CreateKinematicObject(SceneNode linkedSceneNode, float mass, CollisionShape shape)
        {

            Vector3 translation;
            Vector3 scale;
            Quaternion qRot;

            // Only rotation and translation are carried into the body's start transform; the
            // node's scale is dropped here and must be applied through the shape.
            linkedSceneNode.WorldMatrix.Decompose(out scale, out qRot, out translation);
            Matrix s = Matrix.Identity;

            s = Matrix.Transform(s, qRot);
            s.Translation = translation;

            RigidBody rigidBody = CreateRigidBody(mass, s, shape);
            rigidBody.SetDamping(.3f, .3f);
            // Kinematic and never deactivated, so the body stays awake while the scene node moves
            // it through the NodeDriven link.
            rigidBody.CollisionFlags = CollisionFlags.KinematicObject;
            rigidBody.ActivationState = ActivationState.DisableDeactivation;

            CollisionNode collisionNode = new CollisionNode(rigidBody, linkedSceneNode, CollisionNode.TransformType.NodeDriven);
            collisionNodes.Add(collisionNode);

            return rigidBody;
        }

        public CollisionObject CreateCollisionObject(SceneNode linkedSceneNode, float mass, CollisionShape shape, CollisionNode.TransformType xformType)
        {
            Vector3 translation;
            Vector3 scale;
            Quaternion qRot;

            linkedSceneNode.WorldMatrix.Decompose(out scale, out qRot, out translation);
            Matrix s = Matrix.Identity;

            s = Matrix.Transform(s, qRot);
            s.Translation = translation;

            RigidBody rigidBody = CreateRigidBody(mass, s, shape);
            // Damping is far lower than for kinematic bodies, so these bodies lose little speed to
            // damping.
            rigidBody.SetDamping(.0003f, .0003f);

            CollisionNode collisionNode = new CollisionNode(rigidBody, linkedSceneNode, xformType);
            collisionNodes.Add(collisionNode);

            return rigidBody;
        }

        public void DestroyObject(CollisionObject collisionObject)
        {
            CollisionNode collisionNodeToRemove = null;

            // If several links share the object, the last one found is removed; if none does,
            // nothing is removed.
            foreach (CollisionNode Col in collisionNodes)
            {
                if (Col.CollisionObject == collisionObject)
                {
                    collisionNodeToRemove = Col;
                }
            }

            collisionNodes.Remove(collisionNodeToRemove);
            // A zero-length step that also syncs the remaining links once before the object leaves
            // the world.
            Update(0);


            try
            {
                this.world.RemoveCollisionObject(collisionObject);

            }
            catch (System.Exception)
            {
                Engine.Instance.DebugWriter.WriteLine("EXCEPTION: PhysicsManager.DestroyObject");
            }

        }

        public void RemoveCollisionObject(CollisionObject colObj)
        {
            world.RemoveCollisionObject(colObj);
        }

        public void AddCollisionObject(CollisionObject colObj)
        {
            world.AddCollisionObject(colObj);
        }

        RigidBody CreateRigidBody(float mass, Matrix startTransform, CollisionShape shape)
        {
            // Zero mass makes a static body, which keeps zero local inertia; any other mass gets
            // inertia from the shape.
            bool isDynamic = (mass != 0.0f);

            Vector3 localInertia = new Vector3();
            if (isDynamic)
            {
                shape.CalculateLocalInertia(mass, out localInertia);
            }

            DefaultMotionState motionState = new DefaultMotionState(startTransform, Matrix.Identity);
            RigidBody body = new RigidBody(
                mass,
                motionState,
                shape,
                localInertia,
                .0f,
                0.0f,
                .5f,
                .0f
                );

            // Every body made here is added to the world at once, so callers must not add it
            // again.
            this.world.AddRigidBody(body);

            return body;
        }

        /// <summary>
        /// Returns half the width of the axis-aligned box around all vertices. Each vertex's
        /// position is read from its first 12 bytes as three floats; if x spans -2 to 4, the X
        /// result is 3.
        /// </summary>
        Vector3 GetModelSize(Model model)
        {
            Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    int vertexStride = meshPart.VertexStride;
                    int vertexBufferSize = meshPart.NumVertices;
                    byte[] vertexData = new byte[vertexStride * vertexBufferSize];
                    // Reads only this part's vertices, starting at its stream offset plus its base
                    // vertex times the stride.
                    mesh.VertexBuffer.GetData(meshPart.StreamOffset + meshPart.BaseVertex * vertexStride, vertexData, 0, vertexData.Length, 1);

                    for (int i = 0; i < vertexData.Length; i += vertexStride)
                    {
                        float x = System.BitConverter.ToSingle(vertexData, i);
                        float y = System.BitConverter.ToSingle(vertexData, i + 4);
                        float z = System.BitConverter.ToSingle(vertexData, i + 8);

                        if (x < min.X)
                            min.X = x;
                        if (x > max.X)
                            max.X = x;
                        if (y < min.Y)
                            min.Y = y;
                        if (y > max.Y)
                            max.Y = y;
                        if (z < min.Z)
                            min.Z = z;
                        if (z > max.Z)
                            max.Z = z;
                    }
                }
            }

            return new Vector3((max.X - min.X) / 2, (max.Y - min.Y) / 2, (max.Z - min.Z) / 2);
        }
    }
}
