using System;
using Microsoft.Xna.Framework;
using XnaDevRu.Bullet;
using XnaDevRu.Bullet.Dynamics;
using Alrotec.XEngine.Scene;

namespace Alrotec.XEngine.Physics
{
    public class CollisionNode
    {
        /// <summary>
        /// PhysicsDriven copies the physics transform onto the node, NodeDriven copies the node
        /// onto the physics object, and None copies nothing.
        /// </summary>
        public enum TransformType { PhysicsDriven, NodeDriven, None };

        private CollisionObject collisionObject;
        public CollisionObject CollisionObject
        {
            get { return collisionObject; }
        }

        private SceneNode linkedSceneNode;
        public SceneNode LinkedSceneNode
        {
            get { return linkedSceneNode; }
        }

        private TransformType transformType;

        // temporal
        Matrix _WorldMatrix = Matrix.Identity;
        /// <summary>
        /// Scratch values reused by UpdateNode on every call.
        /// </summary>
        Vector3 _position = new Vector3();
        Vector3 _scale = Vector3.One;
        Quaternion _rotation = Quaternion.Identity;

        public CollisionNode(CollisionObject collision, SceneNode node, TransformType xformType)
        {
            createCollisionNode(collision, node, xformType);
        }

        public CollisionNode(CollisionObject collision, SceneNode node)
        {
            createCollisionNode(collision, node, TransformType.PhysicsDriven);
        }

        private void createCollisionNode(CollisionObject collision, SceneNode node, TransformType xformType)
        {
            // The physics world transform is applied as the node's own position and rotation, so
            // the node must hang directly under the root.
            if (xformType == TransformType.PhysicsDriven && node.Parent != Engine.Instance.SceneManager.RootNode)
                throw (new Exception("A 'PhysicsDriven' object must be associated with a SceneNode which parent is RootNode"));

            collisionObject = collision;
            linkedSceneNode = node;
            transformType = xformType;
        }

        public void UpdateNode()
        {
            // tengo que actualizar la posicion y rotacion
            // del objeto que controla la fisica

            RigidBody body = RigidBody.Upcast(collisionObject);
            if (transformType == TransformType.PhysicsDriven)
            {
                // A rigid body with a motion state supplies its graphics transform. Anything else
                // uses the object's raw world transform.
                if (body != null && body.MotionState != null)
                {
                    // Assumes a DefaultMotionState; any other motion state type makes this cast
                    // throw.
                    DefaultMotionState ms = (DefaultMotionState)(body.MotionState);
                    _WorldMatrix = XnaDevRu.Bullet.MathHelper.GetDisplayMatrix(ms.GraphicsWorldTransform);
                }
                else
                {
                    _WorldMatrix = XnaDevRu.Bullet.MathHelper.GetDisplayMatrix(collisionObject.WorldTransform);
                }

                // Scale from the decomposition is discarded; only position and rotation reach the
                // node.
                _WorldMatrix.Decompose(out _scale, out _rotation, out _position);

                // A NaN Z keeps the node's previous position, but the rotation is still applied.
                if (!float.IsNaN(_position.Z))
                {
                    linkedSceneNode.Position = _position;
                }
                else
                    linkedSceneNode.Position = linkedSceneNode.Position;

                linkedSceneNode.Rotation = _rotation;
            }

            if (transformType == TransformType.NodeDriven)
            {
                if (body != null && body.MotionState != null)
                {
                    DefaultMotionState ms = (DefaultMotionState)(body.MotionState);
                    ms.SetWorldTransform(linkedSceneNode.WorldMatrix);
                }
                else
                {
                    collisionObject.WorldTransform = linkedSceneNode.WorldMatrix;
                }
            }
        }

     
    }
}
