using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Alrotec.XEngine.Rendering.Interfaces

{
    /// <summary>
    /// Interface for loadable objects (shaders,meshes,etc)
    /// </summary>
    public interface ILoadable
    {
        /// <summary>
        /// Loads graphics content
        /// </summary>
        /// <param name="myDevice"></param>
        /// <param name="myLoader"></param>
        void LoadGraphicsContent(GraphicsDevice myDevice, ContentManager myLoader);
    }
}
