// Stand-in for XNA Game Studio 1.0's host (Game, components, GraphicsDeviceManager), written from XEngine's calls.
// A plain host: Run creates the device, initializes the game and ticks it with a fixed 1/60 s until Exit.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public class GameTime
    {
        private TimeSpan elapsedGameTime;
        public GameTime(TimeSpan elapsedGameTime) { this.elapsedGameTime = elapsedGameTime; }
        public TimeSpan ElapsedGameTime { get { return elapsedGameTime; } }
    }

    public class GameServiceContainer : IServiceProvider
    {
        private Dictionary<Type, object> services = new Dictionary<Type, object>();
        public void AddService(Type type, object provider) { services[type] = provider; }

        public object GetService(Type type)
        {
            object service;
            services.TryGetValue(type, out service);
            return service;
        }
    }

    public class Game
    {
        /// <summary>
        /// Each tick is told exactly 1/60 s and the loop never waits on the clock, so frames run as
        /// fast as the code allows, unlike XNA's fixed-step Game, which paces ticks to real time.
        /// </summary>
        private static readonly TimeSpan FrameTime = TimeSpan.FromSeconds(1.0 / 60);
        private GameServiceContainer services = new GameServiceContainer();
        private GameComponentCollection components;
        private bool exiting;
        internal bool initialized;

        public Game() { components = new GameComponentCollection(this); }

        public GameServiceContainer Services { get { return services; } }
        public GameComponentCollection Components { get { return components; } }

        internal GraphicsDevice GraphicsDevice
        {
            get { return ((GraphicsDeviceManager)services.GetService(typeof(GraphicsDeviceManager))).GraphicsDevice; }
        }

        public void Run()
        {
            ((GraphicsDeviceManager)services.GetService(typeof(GraphicsDeviceManager))).CreateDevice();
            Initialize();
            while (!exiting)
                Tick();
        }

        public void Tick()
        {
            GameTime gameTime = new GameTime(FrameTime);
            Update(gameTime);
            Draw(gameTime);
        }

        public void Exit() { exiting = true; }

        protected virtual void Initialize()
        {
            foreach (GameComponent component in components)
                component.Initialize();
            initialized = true;
            LoadGraphicsContent(true);
        }

        protected virtual void LoadGraphicsContent(bool loadAllContent) { }

        /// <summary>
        /// Every component is updated in the order it was added, with no check of Enabled and no
        /// sorting by UpdateOrder, as XNA does.
        /// </summary>
        protected virtual void Update(GameTime gameTime)
        {
            foreach (GameComponent component in components)
                component.Update(gameTime);
        }

        /// <summary>
        /// Draws every drawable component in the order it was added, ignoring Visible and
        /// DrawOrder, which XNA checks and sorts by.
        /// </summary>
        protected virtual void Draw(GameTime gameTime)
        {
            foreach (GameComponent component in components)
                if (component is DrawableGameComponent)
                    ((DrawableGameComponent)component).Draw(gameTime);
        }
    }

    public class GameComponentCollection : Collection<GameComponent>
    {
        private Game game;
        internal GameComponentCollection(Game game) { this.game = game; }

        protected override void InsertItem(int index, GameComponent item)
        {
            base.InsertItem(index, item);
            if (game.initialized)
                item.Initialize();
        }
    }

    public class GameComponent
    {
        private Game game;
        public GameComponent(Game game) { this.game = game; }
        public Game Game { get { return game; } }
        public virtual void Initialize() { }
        public virtual void Update(GameTime gameTime) { }
    }

    public class DrawableGameComponent : GameComponent
    {
        public DrawableGameComponent(Game game) : base(game) { }
        public GraphicsDevice GraphicsDevice { get { return Game.GraphicsDevice; } }

        public override void Initialize()
        {
            base.Initialize();
            LoadGraphicsContent(true);
        }

        public virtual void Draw(GameTime gameTime) { }
        protected virtual void LoadGraphicsContent(bool loadAllContent) { }
        protected virtual void UnloadGraphicsContent(bool unloadAllContent) { }
    }

    public class GraphicsDeviceManager
    {
        private GraphicsDevice graphicsDevice;

        public GraphicsDeviceManager(Game game)
        {
            game.Services.AddService(typeof(GraphicsDeviceManager), this);
        }

        public int PreferredBackBufferWidth { get; set; }
        public int PreferredBackBufferHeight { get; set; }
        public bool IsFullScreen { get; set; }
        public GraphicsDevice GraphicsDevice { get { return graphicsDevice; } }

        public void ApplyChanges()
        {
            if (graphicsDevice != null)
                CreateDevice();
        }

        internal void CreateDevice()
        {
            graphicsDevice = new GraphicsDevice(PreferredBackBufferWidth, PreferredBackBufferHeight);
        }
    }
}
