using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Alrotec.XEngine.Debug.Log;
using Microsoft.Xna.Framework.Content;

namespace Alrotec.XEngine.Input
{
    /// <summary>
    /// Owns one GamePadManager per player index, all four created up front. The PlayerOne to
    /// PlayerFour getters find their keys unless entries are removed through Players.
    /// </summary>
    public class GamePadsManager
    {
        #region Data

        private ContentManager xmlContentManager;

        public ContentManager XmlContentManager
        {
            get { return xmlContentManager; }
        }

        /// <summary>
        /// This event happens before the state of the pads is updated.
        /// Use this event to manage the entire game state
        /// , like magke it pause, call RecordState or RecordPattern methods, etc.
        /// </summary>
        public event BeforePadsUpdate OnBeforePadsUpdate;

        /// <summary>
        /// This event happens after the state of the pads have been updated,
        /// and the listeners for the patterns have been triggered.
        /// This event guarantees that the methods listening the pattern are called
        /// when the state pattern has already been matched, and no updates will has been done
        /// after this point. Then, it is the right place for calling RemovePatternListener for
        /// patterns that will not be used again or have generated already the desired events.
        /// 
        /// In general, use this event for procesing the state and the listeners for
        /// the pads, and OnBeforePadsUpdate for controling the entire game state.
        /// </summary>
        public event AfterPadsUpdate OnAfterPadsUpdate;

        private Dictionary<PlayerIndex, GamePadManager> players;

        public Dictionary<PlayerIndex, GamePadManager> Players
        {
            get { return players; }
        } 

        /// <summary>
        /// Gets the first player state manager
        /// </summary>
        public GamePadManager PlayerOne
        {
            get { return players[PlayerIndex.One]; }
        }

        /// <summary>
        /// Gets the second player state manager
        /// </summary>
        public GamePadManager PlayerTwo
        {
            get { return players[PlayerIndex.Two]; }
        }

        /// <summary>
        /// Gets the third player state manager
        /// </summary>
        public GamePadManager PlayerThree
        {
            get { return players[PlayerIndex.Three]; }
        }

        /// <summary>
        /// Gets the fourth player state manager
        /// </summary>
        public GamePadManager PlayerFour
        {
            get { return players[PlayerIndex.Four]; }
        }

        #endregion

        #region Control Methods

        /// <summary>
        /// Creates a new manager for the gamepads
        /// </summary>
        public GamePadsManager()
        {
            xmlContentManager = new ContentManager(Engine.Instance.Services);
            this.players = new Dictionary<PlayerIndex, GamePadManager>();
            GamePadManager playerOne = new GamePadManager(PlayerIndex.One);
            this.players.Add(PlayerIndex.One, playerOne);

            GamePadManager playerTwo = new GamePadManager(PlayerIndex.Two);
            this.players.Add(PlayerIndex.Two, playerTwo);

            GamePadManager playerThree = new GamePadManager(PlayerIndex.Three);
            this.players.Add(PlayerIndex.Three, playerThree);

            GamePadManager playerFour = new GamePadManager(PlayerIndex.Four);
            this.players.Add(PlayerIndex.Four, playerFour);
        }

        /// <summary>
        /// Total time since construction, never reset. Pattern matching gets this running clock,
        /// while pads and events get the frame delta.
        /// </summary>
        private float elapsedAcumTime = 0;

        /// <summary>
        /// Call this method when periodically updating the pads in the Xbox Manager
        /// </summary>
        public void Update(float elapsedTime)
        {
            elapsedAcumTime += elapsedTime;
            

            // Order matters. Pad states are refreshed first, then OnBeforePadsUpdate runs, then
            // patterns are matched against the fresh states. OnAfterPadsUpdate runs last, so its
            // listeners already see the matched results.
            foreach (KeyValuePair<PlayerIndex, GamePadManager> player in players)
            {
                player.Value.Update(elapsedTime);
            }
            
            if (OnBeforePadsUpdate != null)
                OnBeforePadsUpdate(elapsedTime);

            foreach (KeyValuePair<PlayerIndex, GamePadManager> player in players)
            {
                player.Value.Patterns.Match(player.Value.State , elapsedAcumTime);
            }
                        
            if (OnAfterPadsUpdate != null)
                OnAfterPadsUpdate(elapsedTime);


        }
        #endregion
    }

}
