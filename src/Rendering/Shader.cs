/*
 * Wraps an Effect that is either loaded later from a named asset or supplied ready-made;
 * InjectParameters applies the engine's shared parameters first and then lets subscribers set
 * their own.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Alrotec.XEngine.Rendering
{
    public class Shader 
    {
        public delegate void ShaderParameterMethod(Effect shader);
        public event ShaderParameterMethod OnSetShaderParameters;
        string asset;
        private Effect shaderEffect;
        public Effect Effect
        {
            get { return shaderEffect; }
        }
        public Shader(string ShaderAsset)
        {
            asset = ShaderAsset;
        }
        public Shader(Effect effect)
        {
            asset = "";
            shaderEffect = effect;
        }

        public void LoadGraphicsContent(GraphicsDevice device, ContentManager content)
        {
            // An empty asset marks an effect passed to the constructor, which a load must not
            // replace.
            if (asset != string.Empty)
                shaderEffect = content.Load<Effect>(asset);
        }

        public void InjectParameters(Matrix worldMatrix)
        {
            Engine.Instance.ShaderManager.ApplyEngineShaderParameters(worldMatrix, shaderEffect);
            // Subscribers run after the engine parameters, so a value they set under the same name
            // wins.
            if (OnSetShaderParameters != null)
                OnSetShaderParameters(shaderEffect);
        }

    }
}
