/*
 * Base for a game state that owns its own content manager, built on the engine's service
 * container, and runs subclass hooks in a fixed order: Load calls OnInitialize then OnLoad, and
 * Unload calls OnUnload then OnDestroy. Notify passes a result string to OnNotification
 * subscribers.
 */
using System;
using Microsoft.Xna.Framework.Content;

namespace Alrotec.XEngine
{
    public abstract class GameState
    {
        protected abstract void OnLoad();
        protected abstract void OnUnload();
        protected abstract void OnInitialize();
        protected abstract void OnDestroy();

        private ContentManager contentManager;

        public ContentManager ContentManager
        {
            get { return this.contentManager; }
        }

        /// <summary>
        /// Reading Engine.Instance runs the engine's static constructor if needed, so a state can
        /// be built before anything else touches the engine.
        /// </summary>
        public GameState()
        {
            this.contentManager = new ContentManager(Engine.Instance.Services);
        }

        public delegate void GameStateNotification(String Result);

        private GameStateNotification notificationHandler;
        public event GameStateNotification OnNotification
        {
            add { lock (this) { notificationHandler += value; } }
            remove { lock (this) { notificationHandler -= value; } }
        }

        protected void Notify(String Result)
        {
            if (notificationHandler != null)
            {
                notificationHandler(Result);
            }
        }

        public void Load()
        {
            this.OnInitialize();
            this.OnLoad();
        }

        public void Unload()
        {
            this.OnUnload();
            this.OnDestroy();
        }
    }
}
