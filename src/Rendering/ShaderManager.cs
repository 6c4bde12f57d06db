/*
 * Records shaders to be loaded and holds scene-wide lighting values. It fills any effect's
 * engine-defined parameters from the active camera, the nearest lights, the shadow map and the
 * ambient colour. LoadShader only records a shader; its graphics content loads later, when
 * LoadGraphicsContent is called from Engine.LoadManagers, which raises one load tick per shader.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alrotec.XEngine.Rendering;

namespace Alrotec.XEngine.Rendering
{
    public class ShaderManager
    {
        /// <summary>
        /// Default ambient colour is 80% grey with full alpha.
        /// </summary>
        private Vector4 ambientColor = new Vector4(0.8f, 0.8f, 0.8f, 1);

        public Vector4 AmbientColor
        {
            get { return ambientColor; }
            set { ambientColor = value; }
        }

        /// <summary>
        /// Passed to effects as MaxDepth; the default is 200.
        /// </summary>
        private float shadowMaxDepth = 200.0f;

        public float ShadowMapDepth
        {
            get { return shadowMaxDepth; }
            set { shadowMaxDepth = value; }
        }
        

        private Engine.LoadDelegate loadTickHandler;
        public event Engine.LoadDelegate OnLoadTick
        {
            add { lock (this) { loadTickHandler += value; } }
            remove { lock (this) { loadTickHandler -= value; } }
        }

        /// <summary>
        /// A shader added after LoadGraphicsContent has run is not loaded unless that method runs
        /// again.
        /// </summary>
        public Shader LoadShader(string shaderHandler, string shaderAsset)
        {
            Shader newShader = new Shader(shaderAsset);
            loadedShaders.Add(newShader);
            return newShader;
        }

        private List<Shader> loadedShaders = new List<Shader>();

        internal void LoadGraphicsContent(GraphicsDevice graphicsDevice, Microsoft.Xna.Framework.Content.ContentManager contentManager)
        {
            // One tick per shader lets listeners count progress; with no shaders, no tick fires.
            foreach (Shader shader in loadedShaders)
            {
                shader.LoadGraphicsContent(graphicsDevice, contentManager);
                if (loadTickHandler != null)
                    loadTickHandler();
            }
        }

        Matrix LightWorldViewProjection = Matrix.Identity; 

        /// <summary>
        /// Each parameter is set only when the effect declares it, so one method serves effects
        /// with any subset of these names. An effect that declares View, Projection, EyePosition or
        /// LightWorldViewProjection needs an active camera.
        /// </summary>
        internal void ApplyEngineShaderParameters(Matrix worldMatrix, Microsoft.Xna.Framework.Graphics.Effect shaderEffect)
        {
            if (shaderEffect.Parameters["World"] != null)
                shaderEffect.Parameters["World"].SetValue(worldMatrix);

            if (shaderEffect.Parameters["View"] != null)
                shaderEffect.Parameters["View"].SetValue(Engine.Instance.CameraManager.ActiveCamera.ViewMatrix);

            if (shaderEffect.Parameters["Projection"] != null)
                shaderEffect.Parameters["Projection"].SetValue(Engine.Instance.CameraManager.ActiveCamera.ProjectionMatrix);

            if (shaderEffect.Parameters["EyePosition"] != null)
                shaderEffect.Parameters["EyePosition"].SetValue(Engine.Instance.CameraManager.ActiveCamera.EyePosition);

            // The second query, with true, picks the light used for the shadow transform. When
            // either query finds no light, that light's parameters keep whatever value the effect
            // last held.
            Light closestLight = Engine.Instance.SceneManager.GetClosestLight(worldMatrix,false);
            Light closestShadowLight = Engine.Instance.SceneManager.GetClosestLight(worldMatrix, true);
            if (closestLight != null)
            {
                if (shaderEffect.Parameters["LightPosition"] != null)
                    shaderEffect.Parameters["LightPosition"].SetValue(closestLight.EyePosition);

                if (shaderEffect.Parameters["LightDiffuseColor"] != null)
                    shaderEffect.Parameters["LightDiffuseColor"].SetValue(closestLight.DiffuseColor);

                // LightColor and LightDiffuseColor both receive the diffuse colour, so effects
                // using either name are lit.
                if (shaderEffect.Parameters["LightColor"] != null)
                    shaderEffect.Parameters["LightColor"].SetValue(closestLight.DiffuseColor);

                if (shaderEffect.Parameters["LightSpecularColor"] != null)
                    shaderEffect.Parameters["LightSpecularColor"].SetValue(closestLight.SpecularColor);
            }

            if (closestShadowLight != null)
            {
                if (shaderEffect.Parameters["LightWorldViewProjection"] != null)
                {
                    // The light transform reuses the active camera's projection matrix.
                    shaderEffect.Parameters["LightWorldViewProjection"].SetValue(worldMatrix * // model space to world space
                        Matrix.CreateLookAt(closestShadowLight.EyePosition, closestShadowLight.ZAxis, closestShadowLight.YAxis) * // world space to light space
                        Engine.Instance.CameraManager.ActiveCamera.ProjectionMatrix); // light space to projection space
                }
            }

            if (shaderEffect.Parameters["MaxDepth"] != null)
                shaderEffect.Parameters["MaxDepth"].SetValue(ShadowMapDepth);

            // Inside the shadow pass this is still the previous frame's map, null on the first
            // frame, because Engine assigns the texture only after that pass finishes.
            if (shaderEffect.Parameters["ShadowMap"] != null)
                shaderEffect.Parameters["ShadowMap"].SetValue(Engine.Instance.ShadowMapTexture);

            if (shaderEffect.Parameters["AmbientLightColor"] != null)
                shaderEffect.Parameters["AmbientLightColor"].SetValue(ambientColor);

        }
    }
}
