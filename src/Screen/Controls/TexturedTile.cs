/*
 * Draws one texture stretched over the control's rectangle through a loaded shader's effect.
 * OnLoadGraphicContent creates the shader and loads the texture, so it must run before any render.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Alrotec.XEngine.Rendering;

namespace Alrotec.XEngine.Screen.Controls {
	public class TexturedTile : ScreenControl {


		private string textureAsset, shaderAsset;
		protected Texture2D texture;
		protected Shader shader;
		protected Color modColor = Color.White;
		private float alphaFactor = 1;

		public event Shader.ShaderParameterMethod OnSetShaderParameters;


		public TexturedTile(string textureAsset, string shaderAsset){
			this.textureAsset = textureAsset;
			this.shaderAsset = shaderAsset;
		}




		protected override void OnLoadGraphicContent(GraphicsDevice myDevice, ContentManager myLoader) {
			shader = new Shader(shaderAsset);
			shader.LoadGraphicsContent(myDevice, myLoader);
			texture = myLoader.Load<Texture2D>(textureAsset);
		}


		/// <summary>
		/// AlphaFactor is set only if the effect declares that parameter. After that, subscribers
		/// to OnSetShaderParameters can set further values. The sprite is drawn once for each pass
		/// of the current technique.
		/// </summary>
		protected override void OnRender(GraphicsDevice device, SpriteBatch spriteBatch) {

			if (shader.Effect.Parameters["AlphaFactor"] != null) {
				shader.Effect.Parameters["AlphaFactor"].SetValue(alphaFactor);
			}
			if( OnSetShaderParameters!=null) {
				OnSetShaderParameters(shader.Effect);
			}
			shader.Effect.Begin();
			foreach (EffectPass pass in shader.Effect.CurrentTechnique.Passes) {
				pass.Begin();
				DrawSpriteUtil(spriteBatch, texture);
				pass.End();
			}
			shader.Effect.End();
		}

		public Color ModulationColor { get { return modColor; } set { modColor = value; } }
		public float AlphaFactor { get { return alphaFactor; } set { alphaFactor = value; } }

		/// <summary>
		/// The draw is tinted by the modulation color and placed at the control's layer depth. Rect
		/// is computed again on every call.
		/// </summary>
		protected void DrawSpriteUtil(SpriteBatch spriteBatch, Texture2D texture) {
			spriteBatch.Draw(texture, Rect, null, modColor, 0, Vector2.Zero, SpriteEffects.None, LayerDepth);
		}

	}
}
