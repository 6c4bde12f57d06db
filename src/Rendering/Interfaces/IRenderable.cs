using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace Alrotec.XEngine.Rendering.Interfaces
{
    /// <summary>
    /// Defines a member renderable object (graphics object)
    /// </summary>
    public interface IRenderable
    {
        /// <summary>
        /// One call serves both normal drawing and, with isShadowMode set, shadow mode.
        /// </summary>
        void Render(Matrix worldMatrix, GraphicsDevice myDevice, bool isShadowMode);
    }

}
