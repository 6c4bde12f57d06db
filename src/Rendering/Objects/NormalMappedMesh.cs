/*
 * Loads a model asset and draws each of its meshes with a normal-mapping technique, or a
 * shadow-map technique in shadow mode. Every effect receives the engine's shared shader parameters
 * plus this mesh's specular settings. The asset name is given at construction, and meshModel is
 * assigned in LoadGraphicsContent, which must run before Render.
 */
using Alrotec.XEngine.Rendering.Objects;
using Alrotec.XEngine.Rendering.Interfaces;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Alrotec.XEngine.Rendering.Objects
{
    public class NormalMappedMesh : Entity, ILoadable, IRenderable
    {
        private string modelAsset = "";

        /// <summary>
        /// Default specular values, pushed to every effect on each Render call.
        /// </summary>
        protected float shininess = .4f;
        protected float specularPower = 4.0f;

        public NormalMappedMesh(string ModelAsset)
        {
            modelAsset = ModelAsset;
        }

        public void LoadGraphicsContent(GraphicsDevice myDevice, ContentManager myLoader)
        {
            meshModel = myLoader.Load<Model>(modelAsset);
        }

        public void Render(Matrix worldMatrix, GraphicsDevice myDevice, bool isShadowMode)
        {
            foreach (ModelMesh mesh in meshModel.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    //danger will robinson!!! only if shader techniques use the same containers names in our engine this is okay
                    Engine.Instance.ShaderManager.ApplyEngineShaderParameters(worldMatrix, effect);
                    
                    //specular parameters
                    if (effect.Parameters["SpecularPower"] != null)
                        effect.Parameters["SpecularPower"].SetValue(specularPower);
                    // Each parameter is set only when the effect declares it, because the
                    // parameter indexer returns null for a missing name.
                    if (effect.Parameters["Shininess"] != null)
                        effect.Parameters["Shininess"].SetValue(shininess);
                }

                //select technique to use
                if (isShadowMode)
                    mesh.Effects[0].CurrentTechnique = mesh.Effects[0].Techniques["ShadowMap"];
                else
                    mesh.Effects[0].CurrentTechnique = mesh.Effects[0].Techniques["NormalMapping"];

                // Draw uses each effect's current technique, and only Effects[0] was switched
                // above, so any further effects on a mesh keep the technique they had before.
                mesh.Draw();
            }
        }

        public float Shininess
        {
            get { return shininess; }
            set { shininess = value; }
        }

        public float SpecularPower
        {
            get { return specularPower; }
            set { specularPower = value; }
        }
    }
}
