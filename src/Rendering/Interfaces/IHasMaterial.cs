using Microsoft.Xna.Framework;
namespace Alrotec.XEngine.Rendering.Interfaces
{
    /// <summary>
    /// Defines an interface for a material
    /// </summary>
    public interface IHasMaterial
    {
        void SetAmbientLightColor(Vector3 newColor);

        /// <summary>
        /// Takes no arguments, so it applies properties the implementer already holds.
        /// </summary>
        void SetMaterialProperties();

        void SetDiffuseColor(Vector3 newColor);
    }
}
