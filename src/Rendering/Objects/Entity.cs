/*
 * Entity holds a loaded Model and a link to the SceneNode that owns it. CustomShaderMesh stores
 * model and shader asset names at construction, and LoadGraphicsContent loads the model, gets the
 * shader from the engine's ShaderManager and subscribes to that shader's parameter event. Render
 * then injects engine and material parameters for the given world matrix, picks the shadow or
 * default technique, assigns the shader's effect to every mesh part and draws each mesh.
 * LoadGraphicsContent must run before Render, because the model and the shader are both null until
 * then.
 */
using System;
using Alrotec.XEngine.Scene;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Alrotec.XEngine.Rendering.Interfaces;

namespace Alrotec.XEngine.Rendering.Objects
{
    public abstract class Entity
    {
        #region Model

        protected Model meshModel;
        /// <summary>
        /// Gets the Mesh Model
        /// </summary>
        public Model Model
        {
            get { return meshModel; }
        }

        SceneNode parentSceneNode;
        public SceneNode ParentSceneNode
        {
            get { return parentSceneNode; }
        }
        /// <summary>
        /// Assigned from outside the class; Entity never sets it itself.
        /// </summary>
        internal void setParentSceneNode(SceneNode node)
        {
            parentSceneNode = node;
        }
        #endregion
    }

    public class CustomShaderMesh : Entity , ILoadable , IRenderable
    {
        private Shader meshShader;

        /// <summary>
        /// Gets the Actual Shader
        /// </summary>
        public Shader Shader
        {
          get { return meshShader; }
        }

        //------------------------------------------
        // Model & Shader Asset
        //------------------------------------------
        private string modelAsset = "";
        /// <summary>
        /// Passed as both the key and the asset name when the ShaderManager loads the shader.
        /// </summary>
        private string shaderAsset = "";

        //------------------------------------------
        // Effect parameters:        
        //------------------------------------------
        
        // Color of the object
        protected Vector4 diffuseColor = new Vector4(0.5f, 0.5f, 0.5f, 1);
        // Shininess of the object. Range: >= 0
        // The lower the value, the bigger the highlight area.
        // i.e. higher values make the object glow.
        protected float shininess = 0.4f;
        /// <summary>
        /// Default sent as the SpecularPower effect parameter when the effect declares one.
        /// </summary>
        protected float specularPower = 4.0f;

        //------------------------------------------
        //Constructor
        //------------------------------------------
        public CustomShaderMesh(string ModelAsset , string ShaderAsset)
        {
            this.modelAsset = ModelAsset;
            this.shaderAsset = ShaderAsset;
        }

        //------------------------------------------
        //Load GraphicsContent 
        //------------------------------------------
        public void LoadGraphicsContent(GraphicsDevice myDevice,
                                ContentManager myLoader)
        {
            this.meshModel = myLoader.Load<Model>(modelAsset);
            this.meshShader = Engine.Instance.ShaderManager.LoadShader(shaderAsset, shaderAsset);
            // Material values are pushed through this event each time the shader's parameters are
            // injected, so later changes to DiffuseColor, Shininess or SpecularPower show on the
            // next Render.
            this.meshShader.OnSetShaderParameters += new Shader.ShaderParameterMethod(meshShader_OnSetShaderParameters);
            
        }

        public void Render(Matrix worldMatrix, GraphicsDevice myDevice, bool isShadowMode)
        {
            // Parameters go in before the technique is chosen and the meshes are drawn, so the
            // draw calls use this object's world matrix and material.
            meshShader.InjectParameters(worldMatrix);

            //select technique to use
            if (isShadowMode)
                meshShader.Effect.CurrentTechnique = meshShader.Effect.Techniques["ShadowMap"];
            else
                meshShader.Effect.CurrentTechnique = meshShader.Effect.Techniques[0];

            // Each part's effect is replaced by the shared shader effect on every call, overriding
            // whatever effect the model was loaded with; the effect must contain a technique named
            // ShadowMap for the shadow pass.
            foreach (ModelMesh mesh in meshModel.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                    part.Effect = meshShader.Effect;

                mesh.Draw();
            }
        }

        #region Effect Operations

        /// <summary>
        /// Sets the diffuse color of the mesh
        /// </summary>
        public Vector4 DiffuseColor
        {
            get { return this.diffuseColor; }
            set { this.diffuseColor = value; }
        }

        /// <summary>
        /// Sets the shininess of the the mesh highlight
        /// </summary>
        public float Shininess
        {
            get { return this.shininess; }
            set { this.shininess = value; }
        }
        
        /// <summary>
        /// Sets the specular power of the mesh highlight
        /// </summary>
        public float SpecularPower
        {
            get { return this.specularPower; }
            set { this.specularPower = value; }
        }

        #endregion

        //------------------------------------------
        // Shader Parameters
        //------------------------------------------
        void meshShader_OnSetShaderParameters(Effect shader)
        {
            //SpecularPower
            if (shader.Parameters["SpecularPower"] != null)
            {
                // Each parameter is set only if the effect declares it, so shaders without some of
                // these inputs still work with this mesh.
                shader.Parameters["SpecularPower"].SetValue(specularPower);
            }
            //Shininess
            if (shader.Parameters["Shininess"] != null)
            {
                shader.Parameters["Shininess"].SetValue(shininess);
            }
            //DiffuseColor
            if (shader.Parameters["DiffuseColor"] != null)
            {
                shader.Parameters["DiffuseColor"].SetValue(diffuseColor);
            }
        }
    }
}
