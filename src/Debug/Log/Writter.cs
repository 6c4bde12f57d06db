/*
 * Queues debug text for one frame and draws it all in a single batch. WriteLine overloads wrap
 * text, position and color into TextOnScreen entries stored under a caller's name or a random
 * "line" key, and overloads without a position stack entries downward from a running cursor. Flush
 * draws every queued entry, empties the queue and returns the cursor to InitialPosition, so text
 * must be written again each frame. LoadAssets has to run before Flush and before any cursor-based
 * overload, because both read the font.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Alrotec.XEngine.Debug.Log
{
    public class Writter
    {
        #region Data
        private SpriteFont font;
        private string fontAsset;
        private SpriteBatch foregroundBatch;
        /// <summary>
        /// Entries are keyed by name; a name already present keeps its first entry, and later
        /// writes under it are dropped until the next Flush.
        /// </summary>
        private Dictionary<string, TextOnScreen> texts;
        private Color color;
        /// <summary>
        /// Cursor for the overloads without a position; it moves down one font line per accepted
        /// entry and is reset only in Flush, so a new InitialPosition takes effect from the next
        /// Flush.
        /// </summary>
        private Vector2 currentPosition;
        private Vector2 iniPosition;
        private ContentManager writerContentManager;
        private Random randomNames; 

        public Vector2 InitialPosition
        {
            get { return iniPosition; }
            set { iniPosition = value; }
        }
        #endregion

        #region Constructors

        public Writter(GraphicsDevice graphic, string fontAsset, Color color)
        {
            constructor(graphic, fontAsset, color);
        }

        public Writter(GraphicsDevice graphic, string fontAsset)
        {
            constructor(graphic, fontAsset, Color.Red);
        }

        private void constructor(GraphicsDevice graphic, string fontAsset, Color color)
        {
            // Requires the engine singleton to exist when the writer is constructed.
            writerContentManager = new ContentManager(Engine.Instance.Services);
            this.fontAsset = fontAsset;
            this.color = color;
            texts = new Dictionary<string, TextOnScreen>(10);
            foregroundBatch = new SpriteBatch(graphic);
            iniPosition = new Vector2(0, 0);
            currentPosition = iniPosition;
            randomNames = new Random();

        }
        #endregion

        #region Load and Unload

        public void LoadAssets()
        {
            font = writerContentManager.Load<SpriteFont>(fontAsset);
        }

        public void UnloadAssets()
        {
            writerContentManager.Unload();
        }
        #endregion

        #region Write Methods

        private bool Add(string infoName, TextOnScreen textInfo)
        {
            bool added = false;
            if (!texts.ContainsKey(infoName))
            {
                texts.Add(infoName, textInfo);
                added = true;
            }
            return added;
        }

        private bool Add(TextOnScreen textInfo)
        {
            // Random numbers let unnamed lines coexist; if a number repeats within the same frame,
            // the inner Add rejects the entry and that line is not drawn.
            string key = "line " + randomNames.Next().ToString();
            return Add(key, textInfo);
        }

        public void WriteLine(TextOnScreen textInfo)
        {
            this.Add(textInfo);
        }
        public void WriteLine(string infoName, TextOnScreen textInfo)
        {
            this.Add(infoName, textInfo);
        }

        public void WriteLine(string text, Vector2 position, Color color)
        {
            TextOnScreen newText = new TextOnScreen(text, position, color);
            Add(newText);
        }

        public void WriteLine(string infoName, string text, Vector2 position, Color color)
        {            
            TextOnScreen newText = new TextOnScreen(text, position, color);
            Add(infoName, newText);            
        }

        public void WriteLine(string text, Vector2 position)
        {
            TextOnScreen newText = new TextOnScreen(text, position, color);
            Add(newText);
        }

        public void WriteLine(string infoName, string text, Vector2 position)
        {
            TextOnScreen newText = new TextOnScreen(text, position, color);
            Add(infoName,newText);

        }

        public void WriteLine(string text, Color color)
        {
            TextOnScreen newText = new TextOnScreen(text, currentPosition, color);
            if (this.Add(newText))
            {
                // The cursor advances only when the entry was stored, so a rejected duplicate
                // leaves no gap; e.g. with a LineSpacing of 20, three accepted lines sit at Y 0,
                // 20 and 40.
                currentPosition.Y += font.LineSpacing;
            }
        }

        public void WriteLine(string infoName, string text, Color color)
        {
            TextOnScreen newText = new TextOnScreen(text, currentPosition, color);
            if (Add(infoName, newText))
            {
                currentPosition.Y += font.LineSpacing;
            }
        }

        public void WriteLine(string text)
        {
            TextOnScreen newText = new TextOnScreen(text, currentPosition, color);
            if (Add(newText))
            {
                currentPosition.Y += font.LineSpacing;
            }
        }

        public void WriteLine(string infoName, string text)
        {
            TextOnScreen newText = new TextOnScreen(text, currentPosition, color);
            if (Add(infoName, newText))
            {
                currentPosition.Y += font.LineSpacing;
            }       
            
        }
        #endregion

        #region Flush Methods

        public void Flush()
        {
            foregroundBatch.Begin();
            foreach (TextOnScreen text in texts.Values)
            {
                foregroundBatch.DrawString(font, text.Text, text.Position, text.Color);
            }
            foregroundBatch.End();

            // Clearing after drawing makes the queue last one frame, and resetting the cursor
            // starts the next frame's stack at the top again.
            texts.Clear();
            currentPosition = iniPosition;
        }
        #endregion
    }
}
