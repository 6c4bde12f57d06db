/*
 * Single entry point for input: owns one GamePadsManager, exposes it as Pads, and passes each
 * Update's elapsed time on to it.
 */
namespace Alrotec.XEngine.Input
{
    public class InputManager
    {
        private GamePadsManager padsManager;
        public GamePadsManager Pads
        {
            get { return padsManager; }
        }

        public InputManager()
        {
            this.padsManager = new GamePadsManager();
        }

        public void Update(float elapsedTime)
        {
            this.padsManager.Update(elapsedTime);
        }
    }
}
