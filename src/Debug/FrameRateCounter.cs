/*
 * Measures frames per second as a drawable game component. Draw counts each rendered frame, Update
 * turns the count into a rate once per accumulated second, and Draw prints the latest rate at the
 * top left with a one-pixel shadow.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Alrotec.XEngine.Debug
{
    public class FrameRateCounter : DrawableGameComponent
    {
        ContentManager content;
        SpriteBatch spriteBatch;
        SpriteFont spriteFont;

        int frameRate = 0;
        int frameCounter = 0;
        TimeSpan elapsedTime = TimeSpan.Zero;

        public FrameRateCounter(Game game)
            : base(game)
        {
            content = new ContentManager(game.Services);
        }

        protected override void LoadGraphicsContent(bool loadAllContent)
        {
            if (loadAllContent)
            {
                spriteBatch = new SpriteBatch(GraphicsDevice);
                // Created only on a full content load, so the sprite batch and font must exist
                // before the first Draw.
                spriteFont = content.Load<SpriteFont>(@"Content\Debug\DebugWriter");
            }
        }

        protected override void UnloadGraphicsContent(bool unloadAllContent)
        {
            if (unloadAllContent)
            {
                content.Unload();
            }
        }

        public override void Update(GameTime gameTime)
        {
            elapsedTime += gameTime.ElapsedGameTime;

            // The test is strictly greater, and the remainder is carried rather than reset to keep
            // long-run timing accurate; e.g. 0.98 s plus a 0.033 s frame gives 1.013 s, which
            // publishes the count and keeps 0.013 s for the next window.
            if (elapsedTime > TimeSpan.FromSeconds(1))
            {
                elapsedTime -= TimeSpan.FromSeconds(1);
                frameRate = frameCounter;
                frameCounter = 0;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            frameCounter++;

            string fps = string.Format("fps: {0}", frameRate);

            spriteBatch.Begin();
            // The black copy, one pixel down and right, is drawn first so the white text on top
            // stays readable on any background.
            spriteBatch.DrawString(spriteFont, fps, new Vector2(33, 33), Color.Black);
            spriteBatch.DrawString(spriteFont, fps, new Vector2(32, 32), Color.White);
            spriteBatch.End();
        }
    }
}
