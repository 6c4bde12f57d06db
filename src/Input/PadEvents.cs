using Microsoft.Xna.Framework.Input;
namespace Alrotec.XEngine.Input
{
    #region Events

    /// <summary>
    /// Called before the pads are updated
    /// </summary>
    public delegate void BeforePadsUpdate(float elapsedTime);

    /// <summary>
    /// Called after the pads are updated
    /// </summary>
    public delegate void AfterPadsUpdate(float elapsedTime);

    /// <summary>
    /// Called before an individual player pad is updated
    /// </summary>
    public delegate void BeforePlayerPadUpdate(GamePadState state);

    /// <summary>
    /// Called after an individual player pad is updated
    /// </summary>
    public delegate void AfterPlayerPadUpdate(GamePadState state);

    #endregion
}
