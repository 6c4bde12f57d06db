/*
 * Plain holder for a piece of debug text with its screen position and color. All four constructors
 * pass through ini, which fills an omitted position with the origin and an omitted color with
 * black.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alrotec.XEngine.Debug.Log
{
    public class TextOnScreen
    {
        private string text;
        public string Text
        {
            get { return text; }
            set { text = value; }
        }
        private Vector2 position;
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }
        private Color color;
        public Color Color
        {
            get { return color; }
            set { color = value; }
        }

        public TextOnScreen()
        {
            ini("", new Vector2(0.0f, 0.0f), Color.Black);
        }
        public TextOnScreen(string text, Vector2 position)
        {
            ini(text, position, Color.Black);
        }
        public TextOnScreen(string text)
        {
            ini(text, new Vector2(0.0f, 0.0f), Color.Black);
        }
        public TextOnScreen(string text, Vector2 position, Color color)
        {
            ini(text, position, color);
        }

        /// <summary>
        /// Because it is public, it can also reassign all three values of an existing instance in
        /// one call, with no checks on them.
        /// </summary>
        public void ini(string text, Vector2 position, Color color)
        {
            this.text = text;
            this.position = position;
            this.color = color;
        }
    }
}
