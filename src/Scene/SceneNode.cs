/*
 * Forms a scene graph in which each node keeps a local position, scale and rotation, an optional
 * attached entity, and child nodes. Update walks down from a node, rebuilding a node's local
 * matrix only when one of its transform values changed and multiplying it by the parent's world
 * matrix. Render and LoadGraphicsContent walk the same tree depth first, passing the world matrix
 * or the content manager to the attached entity when it implements IRenderable or ILoadable.
 * Destroy removes a whole subtree from its parent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alrotec.XEngine.Rendering.Objects;

namespace Alrotec.XEngine.Scene
{
    public class SceneNode
    {
        protected Vector3 position = Vector3.Zero;
        protected Vector3 scale = Vector3.One;
        protected Quaternion rotation = Quaternion.Identity;
        private bool visible = true;

        /// <summary>
        /// All three start true so that the first Update builds the local matrix; the setters set
        /// them again, and any one of them triggers a full rebuild.
        /// </summary>
        protected bool flagPositionUpdated = true;
        protected bool flagRotationUpdated = true;
        protected bool flagScaleUpdated = true;

        protected SceneNode parentSceneNode;
        protected Collection<SceneNode> childSceneNodes;
        protected Entity attachedEntity;
        /// <summary>
        /// Static, so only one root can be created per program run, across every scene.
        /// </summary>
        private static bool rootSceneNodeCreated = false;
        protected Matrix worldMatrix;
        /// <summary>
        /// worldMatrix is meaningful only after the first Update.
        /// </summary>
        protected Matrix localMatrix;

        /// <summary>
        /// Held per node; children made by CreateChildSceneNode start with no subscribers, so ticks
        /// from deeper levels reach only handlers attached to those nodes.
        /// </summary>
        private Engine.LoadDelegate loadTickHandler;
        public event Engine.LoadDelegate OnLoadTick
        {
            add { lock (this) { loadTickHandler += value; } }
            remove { lock (this) { loadTickHandler -= value; } }
        }

        /// <summary>
        /// Protected, so outside subclasses nodes come only from CreateRootSceneNode or
        /// CreateChildSceneNode.
        /// </summary>
        protected SceneNode()
        {
            this.childSceneNodes = new Collection<SceneNode>();
        }

        public SceneNode CreateChildSceneNode()
        {
            SceneNode child = new SceneNode();
            child.parentSceneNode = this;
            addChildSceneNode(child);
            return child;
        }

        /// <summary>
        /// Also registers the child with the engine's scene manager under nodeName.
        /// </summary>
        public SceneNode CreateChildSceneNode(String nodeName)
        {
            SceneNode child = CreateChildSceneNode();
            {
                XEngine.Engine.Instance.SceneManager.RegisterNode(child, nodeName);
            }
            return child;
        }

        internal void addChildSceneNode(SceneNode node)
        {
            this.childSceneNodes.Add(node);
        }

        /// <summary>
        /// Any previously attached entity is told it has no parent before the new one is linked, so
        /// a node holds at most one entity.
        /// </summary>
        public void Attach(Entity entity)
        {
            if (this.attachedEntity != null)
            {
                this.attachedEntity.setParentSceneNode(null);
            }

            entity.setParentSceneNode(this);
            this.attachedEntity = entity;
        }

        public bool Visible
        {
            get
            {
                return this.visible;
            }

            set
            {
                this.visible = value;
            } 
        }

        public Vector3 Position
        {
            get
            {
                return this.position;
            }
            set
            {
                this.position = value;
                this.flagPositionUpdated = true;
            }
        }

        public Vector3 Scale
        {
            get
            {
                return this.scale;
            }
            set
            {
                this.scale = value;
                this.flagScaleUpdated = true;
            }
        }

        public Quaternion Rotation
        {
            get
            {
                return this.rotation;
            }
            set
            {
                this.rotation = value;
                this.flagRotationUpdated = true;
            }
        }

        public Matrix WorldMatrix
        {
            get
            {
                return this.worldMatrix;
            }
        }

        public Entity AttachedEntity
        {
            get
            {
                return this.attachedEntity;
            }
        }

        public SceneNode Parent
        {
            get
            {
                return this.parentSceneNode;
            }
        }

        /// <summary>
        /// A second call throws, even after the first root has been destroyed, because the flag is
        /// never reset.
        /// </summary>
        internal static SceneNode CreateRootSceneNode()
        {
            if (SceneNode.rootSceneNodeCreated == false)
            {
                SceneNode.rootSceneNodeCreated = true;
                return new SceneNode();
            }
            else
            {
                throw new Exception("Root Scene Node already created!");
            }
        }

        /// <summary>
        /// The node's own tick fires after its entity loads, then once more after each child
        /// subtree; a node with two leaf children therefore raises three ticks on its own handler.
        /// </summary>
        internal void LoadGraphicsContent(GraphicsDevice graphicsDevice, Microsoft.Xna.Framework.Content.ContentManager contentManager)
        {
            if (attachedEntity is XEngine.Rendering.Interfaces.ILoadable)
                (attachedEntity as XEngine.Rendering.Interfaces.ILoadable).LoadGraphicsContent(graphicsDevice, contentManager);

            if (loadTickHandler != null)
                loadTickHandler();

            foreach (SceneNode child in childSceneNodes)
            {
                child.LoadGraphicsContent(graphicsDevice, contentManager);
                if (loadTickHandler != null)
                    loadTickHandler();
            }
        }

        /// <summary>
        /// An invisible node skips both its entity and its whole subtree; entities draw with the
        /// world matrix from the last Update.
        /// </summary>
        public virtual void Render(GraphicsDevice device, bool isShadowMode)
        {
            if (this.visible)
            {
                if (attachedEntity is XEngine.Rendering.Interfaces.IRenderable)
                    (attachedEntity as XEngine.Rendering.Interfaces.IRenderable).Render(worldMatrix, device, isShadowMode);

                foreach (SceneNode child in this.childSceneNodes)
                {
                    child.Render(device, isShadowMode);
                }
            }
        }

        /// <summary>
        /// Example: scale 2, position (1,0,0), identity rotation, and a parent world that
        /// translates by (0,5,0). The local point (1,0,0) scales to (2,0,0), moves to (3,0,0), and
        /// the parent takes it to (3,5,0). The world matrix is recomputed on every call, so a
        /// parent's movement still reaches children whose own values have not changed.
        /// </summary>
        public virtual void Update(Matrix parentWorldMatrix)
        {
            if (flagPositionUpdated || flagRotationUpdated || flagScaleUpdated)
                computeLocalMatrix();

            this.worldMatrix = this.localMatrix * parentWorldMatrix;

            foreach (SceneNode child in this.childSceneNodes)
            {
                child.Update(this.worldMatrix);
            }
        }

        protected void computeLocalMatrix()
        {
            // XNA multiplies row vectors, so this order scales first, then rotates, then
            // translates.
            this.localMatrix = Matrix.CreateScale(this.scale) * Matrix.CreateFromQuaternion(this.rotation) * Matrix.CreateTranslation(this.position);
            this.flagPositionUpdated = false;
            this.flagRotationUpdated = false;
            this.flagScaleUpdated = false;
        }

        public void Destroy()
        {
            // Children are copied first because each child's Destroy removes itself from this
            // collection, which would break enumeration of the live collection.
            SceneNode[] temp = new SceneNode[childSceneNodes.Count];
            childSceneNodes.CopyTo(temp,0);
            foreach (SceneNode node in temp)
            {
                node.Destroy();
            }
            childSceneNodes.Clear();
            // Requires a parent node.
            parentSceneNode.childSceneNodes.Remove(this);
        }
    }
}
