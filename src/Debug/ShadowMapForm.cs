/*
 * Debug form that draws the engine's current shadow map texture stretched over its own rectangle,
 * with a white tint so the colors are unmodified.
 */
using Alrotec.XEngine.Screen.Controls;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Alrotec.XEngine.Debug
{
    public class ShadowMapForm : Form
    {
        protected override void OnRender(GraphicsDevice device, SpriteBatch spriteBatch)
        {
            base.OnRender(device, spriteBatch);
            spriteBatch.Draw(Engine.Instance.ShadowMapTexture, Rect, null, Color.White);
        }
    }
}
