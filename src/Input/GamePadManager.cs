/*
 * Polls one player's controller each update and hands the snapshot first to the before-update
 * subscribers, then to the after-update subscribers, with nothing in between. The latest snapshot
 * stays readable through State until the next Update.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Alrotec.XEngine.Input
{
    public class GamePadManager
    {
        private PlayerIndex index;
        private GamePadState state;
        private Alrotec.XEngine.Input.Pattern.GamePadPatterns patterns;

        private BeforePlayerPadUpdate beforeUpdateHandler;
        public event BeforePlayerPadUpdate OnBeforePlayerPadUpdate
        {
            add { lock (this) { beforeUpdateHandler += value; } }
            remove { lock (this) { beforeUpdateHandler -= value; } }
        }

        private AfterPlayerPadUpdate afterUpdateHandler;
        public event AfterPlayerPadUpdate OnAfterPlayerPadUpdate
        {
            add { lock (this) { afterUpdateHandler += value; } }
            remove { lock (this) { afterUpdateHandler -= value; } }
        }

        public GamePadState State
        {
            get { return state; }
        }

        public PlayerIndex Index
        {
            get { return index; }
        }

        public Alrotec.XEngine.Input.Pattern.GamePadPatterns Patterns
        {
            get { return this.patterns; }
        }

        public GamePadManager(PlayerIndex playerIndex)
        {
            this.index = playerIndex;
            this.patterns = new Alrotec.XEngine.Input.Pattern.GamePadPatterns();
        }

        public void Update(float elapsedTime)
        {
            // IndependentAxes applies the dead zone to each thumbstick axis separately; before the
            // first Update, State holds the default GamePadState.
            this.state = GamePad.GetState(index, GamePadDeadZone.IndependentAxes);

            // Both handler lists receive the same state value, so after-handlers see exactly what
            // before-handlers saw.
            if (beforeUpdateHandler != null)
                beforeUpdateHandler(state);

            if (afterUpdateHandler != null)
                afterUpdateHandler(state);
        }
    }
}
