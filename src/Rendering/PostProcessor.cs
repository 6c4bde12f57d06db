using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Alrotec.XEngine.Rendering {
	/// <summary>
	/// A chain of full-screen passes. Each processor owns a render target. The scene is drawn into
	/// the last target, and PostRender then draws each target into the one before it, ending on the
	/// back buffer.
	/// </summary>
	public class PostProcessor {
		public delegate void PostProcessorEffect(Effect effect);

		private string shaderAsset;
		public event PostProcessorEffect OnEffectBegin;

		protected Effect shaderEffect;
		protected SpriteBatch spriteBatch;
		protected RenderTarget2D renderTarget;
		protected PostProcessor nextProcessor;

		public PostProcessor(string shaderAsset){
			this.shaderAsset = shaderAsset;
		}
		/// <summary>
		/// Return the processor effect
		/// </summary>
		public Effect Effect { get { return shaderEffect; } }

		/// <summary>
		/// Load grapjics resoices
		/// </summary>
		/// <param name="device"></param>
		/// <param name="loader"></param>
		public virtual void LoadGraphicsContent(GraphicsDevice device, ContentManager loader) {
			// Load the shader
			shaderEffect = loader.Load<Effect>(shaderAsset);
			// Release the frame buffer and sprite renderer of an earlier load
			if (renderTarget != null) {
				// spriteBatch is always created together with renderTarget, so a non-null target
				// means both need releasing before a reload.
				renderTarget.Dispose();
				spriteBatch.Dispose();
			}
			// Create the frame buffer
			renderTarget = new RenderTarget2D(device, device.Viewport.Width, device.Viewport.Height, 1, device.DisplayMode.Format);
			// Create the sprite renderer
			spriteBatch = new SpriteBatch(device);
		}

		/// <summary>
		/// Activate the render target of this processor
		/// </summary>
		/// <param name="device"></param>
		internal void activateRenderTarget(GraphicsDevice device) {
			//Activate the frame buffer. Everything that is drawn after this call will be rendered in the frame buffer
			device.SetRenderTarget(0, renderTarget);
		}

		/// <summary>
		/// Resolve render target
		/// </summary>
		/// <param name="device"></param>
		protected void resolveRenderTarget(GraphicsDevice device) {
			// Resolving makes the target's contents readable through GetTexture. It has to happen
			// before another target is set.
			device.ResolveRenderTarget(0);
		}


		/// <summary>
		/// Activate the render target of the last processor in the chain. The call must be followed by the
		/// Alrotec.XEngine.Rendering.PostProcessor.PostRender method. Use OnEffectBegin to set effect shader properties.
		/// </summary>
		/// <param name="device"></param>
		public void PreRender(GraphicsDevice device) {
			// Only the last processor's target receives the scene. The earlier targets are filled
			// during PostRender.
			if (nextProcessor == null) {
				activateRenderTarget(device);
			}
			else {
				nextProcessor.PreRender(device);
			}
		}

		/// <summary>
		/// previousProcessor is null for the head of the chain, which then draws to the back
		/// buffer.
		/// </summary>
		public void PostRender(GraphicsDevice device, PostProcessor previousProcessor) {
			if (nextProcessor != null) {
				// The tail goes first: a later processor must finish drawing into this one's
				// target before this one resolves it and passes it on.
				nextProcessor.PostRender(device, this);
				drawOnPreviousProcessor(device, previousProcessor);
			}
			else {
				drawOnPreviousProcessor(device, previousProcessor);
			}
		}
		protected virtual void drawOnPreviousProcessor(GraphicsDevice device, PostProcessor previousProcessor) {
			resolveRenderTarget(device);
			// if another processor was activated, draw into its render target
			if (previousProcessor != null) {
				previousProcessor.activateRenderTarget(device);
			}
			else {
				device.SetRenderTarget(0, null);
			}
			// The texture has the viewport's size, so the quad covers the whole screen.
			renderQuad(device, shaderEffect, renderTarget.GetTexture());
		}

		protected virtual void renderQuad(GraphicsDevice device, Effect shader, Texture2D texture) {
			renderQuad(device, shader, texture, new Rectangle(0, 0, texture.Width, texture.Height));
		}
		protected virtual void renderQuad(GraphicsDevice device, Effect shader, Texture2D texture, Rectangle destRect) {
			// The handler runs before Begin so the parameter values it sets apply to every pass.
			if (OnEffectBegin != null) {
				OnEffectBegin(shader);
			}
			shader.Begin();
			// Immediate sorting sends each Draw inside the current pass. SaveState restores the
			// device state afterwards.
			spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.SaveState);
			foreach (EffectPass pass in shader.CurrentTechnique.Passes) {
				pass.Begin();
				spriteBatch.Draw(texture, destRect, null, Color.White);
				pass.End();
			}
			spriteBatch.End();
			shader.End();
		}

		internal void setNextProcessor(PostProcessor nextProcessor) {
			this.nextProcessor = nextProcessor;
		}

		/// <summary>
		/// Release all resources
		/// </summary>
		public virtual void Destroy() {
			// The rest of the chain is released first.
			if (nextProcessor != null) {
				nextProcessor.Destroy();
			}
			if (renderTarget != null) {
				renderTarget.Dispose();
				spriteBatch.Dispose();
			}
			shaderEffect = null;
			spriteBatch = null;
			renderTarget = null;
		}
	}
}
