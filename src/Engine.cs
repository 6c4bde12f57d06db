/*
 * Runs the game as a single XNA Game object, created by the static constructor and reached through
 * Instance, which owns one instance of each subsystem manager. Initialize builds the managers,
 * forwards their load progress ticks to OnLoadTick subscribers, and fires the before and after
 * initialize events around base initialization. Each Update advances input, logic, scene, screen
 * and physics in that order. Each Draw first renders the scene into a 1024 square shadow render
 * target and only then draws the main frame; ShaderManager reads that target's texture back
 * through ShadowMapTexture.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alrotec.XEngine.Scene;
using Alrotec.XEngine.Rendering;
using Alrotec.XEngine.Logic;
using Alrotec.XEngine.Input;
using Alrotec.XEngine.Rendering.Objects;
using Alrotec.XEngine.Screen;
using Alrotec.XEngine.Debug.Log;
using Alrotec.XEngine.Audio;
using Alrotec.XEngine.Physics;

namespace Alrotec.XEngine
{
    public class Engine : Game
    {
        /// <summary>
        /// Progress callback that carries no data; the shader manager and scene nodes reuse this
        /// type for their own load ticks.
        /// </summary>
        public delegate void LoadDelegate();

        private LoadDelegate loadTickHandler;
        /// <summary>
        /// The explicit accessors lock on the engine so that concurrent subscriptions do not lose
        /// handlers; raising the event reads the field without the lock.
        /// </summary>
        public event LoadDelegate OnLoadTick
        {
            add { lock (this) { loadTickHandler += value; } }
            remove { lock (this) { loadTickHandler -= value; } }
        }

        public delegate void EngineNotification();

        private EngineNotification beforeInitializeHandler;
        public event EngineNotification OnBeforeInitialize
        {
            add { lock (this) { beforeInitializeHandler += value; } }
            remove { lock (this) { beforeInitializeHandler -= value; } }
        }

        private EngineNotification afterInitializeHandler;
        public event EngineNotification OnAfterInitialize
        {
            add { lock (this) { afterInitializeHandler += value; } }
            remove { lock (this) { afterInitializeHandler -= value; } }
        }


        /// <summary>
        /// Set by the static constructor; the public setter lets other code replace it, and every
        /// reader of Engine.Instance then sees the replacement.
        /// </summary>
        private static Engine instance;
        public static Engine Instance
        {
            set { instance = value; }
            get { return instance; }
        }

        GraphicsDeviceManager graphicsDeviceManager;
        private Color clearColor = Color.CornflowerBlue;
        InputManager inputManager;
        SceneManager sceneManager;
        ShaderManager shaderManager;
        LogicManager logicManager;
        CameraManager cameraManager;
        ScreenManager screenManager;
        PostProcessorManager postProcessorManager;
        PhysicsManager physicsManager;
        AudioManager audioManager;
        Writter debugWriter;

        /// <summary>
        /// Runs before the first access to any static member, so Instance is already populated the
        /// first time it is read.
        /// </summary>
        static Engine()
        {
            instance = new Engine();
        }

        /// <summary>
        /// Private, so the only engine is the one the static constructor makes. It requests a
        /// 1280x720 window; if that exceeds the current display, the preferred size is left as it
        /// was.
        /// </summary>
        private Engine()
        {
            this.graphicsDeviceManager = new GraphicsDeviceManager(this);
            this.InitGraphicsMode(this.graphicsDeviceManager, 1280, 720, false);
        }

        protected override void Initialize()
        {
            // Only these three managers report load ticks, and each one is routed through
            // managers_OnLoadTick to the OnLoadTick subscribers.
            this.sceneManager = new SceneManager();
            this.sceneManager.OnLoadTick += managers_OnLoadTick;

            this.shaderManager = new ShaderManager();
            this.shaderManager.OnLoadTick += managers_OnLoadTick;

            this.screenManager = new ScreenManager();
            this.screenManager.OnLoadTick += managers_OnLoadTick;

            this.inputManager = new InputManager();
            this.physicsManager = new PhysicsManager();
            this.logicManager = new LogicManager();
            this.cameraManager = new CameraManager();
            this.postProcessorManager = new PostProcessorManager();
            this.audioManager = new AudioManager();
            // Must be created before base.Initialize, because LoadGraphicsContent calls its
            // LoadAssets.
            this.debugWriter = new Writter(this.graphicsDeviceManager.GraphicsDevice, @"Content\Debug\DebugWriter");

            // Goes through the static Instance, which must be this engine so that the sceneManager
            // just created is used; the camera covers the full viewport under the label "default".
            Instance.SceneManager.CreateCamera(this.graphicsDeviceManager.GraphicsDevice.Viewport, "default");

            // The render target has to exist before the first Draw, because RenderShadows binds
            // it.
            SetupShadowMap(this.graphicsDeviceManager.GraphicsDevice);

            // Subscribers here see every manager constructed, but neither base initialization nor
            // physics initialization has run yet.
            if (beforeInitializeHandler != null) beforeInitializeHandler();

            // XNA's own initialization runs here, including the graphics content load that reaches
            // LoadGraphicsContent.
            base.Initialize();

            // Physics is initialized after base initialization, so OnAfterInitialize subscribers
            // see it ready.
            physicsManager.Initialize();

            if (afterInitializeHandler != null) afterInitializeHandler();
        }

        /// <summary>
        /// Relays a tick from any of the three managers; with no subscribers the tick is dropped.
        /// </summary>
        void managers_OnLoadTick()
        {
            if (loadTickHandler != null) loadTickHandler();
        }

        /// <summary>
        /// Returns true only when the requested size is applied. Windowed mode accepts any size up
        /// to the current display mode, while full screen requires an exact width and height match
        /// among the adapter's supported modes. On false nothing is changed. Example: 1280x720
        /// windowed on a 1920x1080 display is applied; on a 1024x768 display both checks fail and
        /// false is returned.
        /// </summary>
        private bool InitGraphicsMode(GraphicsDeviceManager graphics, int iWidth, int iHeight, bool bFullScreen)
        {
            // If we aren't using a full screen mode, the height and width of the window can
            // be set to anything equal to or smaller than the actual screen size.
            if (bFullScreen == false)
            {
                if ((iWidth <= GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width)
                    && (iHeight <= GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height))
                {
                    graphics.PreferredBackBufferWidth = iWidth;
                    graphics.PreferredBackBufferHeight = iHeight;
                    graphics.IsFullScreen = bFullScreen;
                    graphics.ApplyChanges();
                    return true;
                }
            }
            else
            {
                // If we are using full screen mode, we should check to make sure that the display
                // adapter can handle the video mode we are trying to set. To do this, we will
                // iterate thorugh the display modes supported by the adapter and check them against
                // the mode we want to set.
                foreach (DisplayMode dm in GraphicsAdapter.DefaultAdapter.SupportedDisplayModes)
                {
                    // Check the width and height of each mode against the passed values
                    if ((dm.Width == iWidth) && (dm.Height == iHeight))
                    {
                        // The mode is supported, so set the buffer formats, apply changes and return
                        graphics.PreferredBackBufferWidth = iWidth;
                        graphics.PreferredBackBufferHeight = iHeight;
                        graphics.IsFullScreen = bFullScreen;
                        graphics.ApplyChanges();
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Base loading runs first, then the debug writer's assets; scene, screen, shader and
        /// physics content are loaded separately through LoadManagers.
        /// </summary>
        protected override void LoadGraphicsContent(bool loadAllContent)
        {
            base.LoadGraphicsContent(loadAllContent);
            debugWriter.LoadAssets();
        }

        /// <summary>
        /// Loads in the order screen, scene, shader, physics, each with the shared device and the
        /// caller's content manager.
        /// </summary>
        public void LoadManagers(Microsoft.Xna.Framework.Content.ContentManager content)
        {
            screenManager.LoadGraphicsContent(this.graphicsDeviceManager.GraphicsDevice, content);
            sceneManager.LoadGraphicsContent(this.graphicsDeviceManager.GraphicsDevice, content);
            shaderManager.LoadGraphicsContent(this.graphicsDeviceManager.GraphicsDevice, content);
            physicsManager.LoadGraphicsContent(this.graphicsDeviceManager.GraphicsDevice, content);
        }

        public Color ClearColor
        {
            get { return this.clearColor; }
            set { this.clearColor = value; }
        }

        /// <summary>
        /// The shadow pass must run first so that ShadowMapTexture holds this frame's map before
        /// the main scene pass uses it.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice device = this.graphicsDeviceManager.GraphicsDevice;

            RenderShadows(device);

            // Scene and physics are drawn between PreRender and PostRender; the screen manager and
            // the debug text are drawn after PostRender.
            postProcessorManager.PreRender(device);
            this.graphicsDeviceManager.GraphicsDevice.Clear(this.clearColor);
            // The shadow pass leaves depth writing on with a LessEqual test; this call sets
            // blending, alpha test and sampler 0 wrapping for the main pass.
            setDeviceStateDefault3D(device);

            sceneManager.Render(device, false);
            physicsManager.Render(device);
            postProcessorManager.PostRender(device);
            screenManager.Render(device);
            // Debug text queued during the frame is drawn last among the engine's own rendering.
            debugWriter.Flush();



            base.Draw(gameTime);

        }

        /// <summary>
        /// Allocated once in SetupShadowMap and reused every frame; txShadowMap is replaced with
        /// the resolved texture after every shadow pass.
        /// </summary>
        private RenderTarget2D rtShadowMap;
        private Texture2D txShadowMap;

        /// <summary>
        /// Null until the first Draw has finished its shadow pass.
        /// </summary>
        public Texture2D ShadowMapTexture
        {
            get { return txShadowMap; }
        }

        /// <summary>
        /// 1024x1024 with a single mip level in SurfaceFormat.Color.
        /// </summary>
        private void SetupShadowMap(GraphicsDevice device)
        {
            this.rtShadowMap = new RenderTarget2D(device, 1024, 1024, 1, SurfaceFormat.Color);
        }

        /// <summary>
        /// Renders the scene with isShadowMode true into rtShadowMap. Opaque, depth-tested state is
        /// set first so that blending or alpha testing left over from earlier drawing does not
        /// carry into the map.
        /// </summary>
        public void RenderShadows(GraphicsDevice device)
        {
            device.RenderState.AlphaBlendEnable = false;
            device.RenderState.AlphaTestEnable = false;

            device.RenderState.DepthBufferEnable = true;
            device.RenderState.DepthBufferFunction = CompareFunction.LessEqual;
            device.RenderState.DepthBufferWriteEnable = true;

            device.SetRenderTarget(0, rtShadowMap);
            graphicsDeviceManager.GraphicsDevice.Clear(Color.White);

            sceneManager.Render(graphicsDeviceManager.GraphicsDevice, true);

            // The target must be resolved before GetTexture returns its contents, and unbinding it
            // sends later drawing back to the back buffer.
            device.ResolveRenderTarget(0);
            device.SetRenderTarget(0, null);

            txShadowMap = rtShadowMap.GetTexture();
        }

        public GraphicsDeviceManager GraphicDeviceManager
        {
            get { return graphicsDeviceManager; }
        }

        public ShaderManager ShaderManager
        {
            get { return shaderManager; }
        }

        public SceneManager SceneManager
        {
            get { return sceneManager; }
        }

        public InputManager InputManger
        {
            get { return inputManager; }
        }

        public LogicManager LogicManager
        {
            get { return logicManager; }
        }

        public CameraManager CameraManager
        {
            get { return cameraManager; }
        }

        public ScreenManager ScreenManager
        {
            get { return screenManager; }
        }
        
        public PostProcessorManager PostProcessorManager
        {
            get { return postProcessorManager; }
        }

        public PhysicsManager PhysicsManager
        {
            get { return physicsManager; }
        }


        public AudioManager AudioManager
        {
            get { return audioManager; }
        }

        public Writter DebugWriter
        {
            get { return debugWriter; }
        }

        /// <summary>
        /// Elapsed time is passed in seconds, for example about 0.0167 at 60 updates per second;
        /// the scene manager update receives no time. Input is updated before logic, and physics
        /// runs last.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            this.inputManager.Update(elapsedTime);
            this.logicManager.Update(elapsedTime);
            this.sceneManager.Update();
            this.screenManager.Update(elapsedTime);
            this.physicsManager.Update(elapsedTime);

            base.Update(gameTime);
        }

        /// <summary>
        /// Delegates to Game.Exit, which ends the run loop.
        /// </summary>
        public void Stop()
        {
            base.Exit();
        }

        /// <summary>
        /// Default opaque state for the main pass: depth test on, blending and alpha test off, and
        /// wrap addressing in both directions on sampler 0.
        /// </summary>
        private void setDeviceStateDefault3D(GraphicsDevice device)
        {
            device.RenderState.DepthBufferEnable = true;
            device.RenderState.AlphaBlendEnable = false;
            device.RenderState.AlphaTestEnable = false;
            device.SamplerStates[0].AddressU = TextureAddressMode.Wrap;
            device.SamplerStates[0].AddressV = TextureAddressMode.Wrap;
        }
    }
}
