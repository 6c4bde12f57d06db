using System.Collections.Generic;
using Alrotec.XEngine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace XEngine.Tests
{
    /// <summary>
    /// The engine is a process-wide singleton that initializes once: this runs it once, as a game does, for
    /// three frames, then every test goes on with it through Engine.Instance and Engine.Instance.Tick().
    /// </summary>
    public class EngineFixture
    {
        public int FramesRun;
        public List<string> Events = new List<string>();
        public List<DrawnItem> RunDrawList;

        class StopAfterFrames : GameComponent
        {
            private EngineFixture fixture;
            public StopAfterFrames(EngineFixture fixture) : base(Engine.Instance) { this.fixture = fixture; }

            public override void Update(GameTime gameTime)
            {
                // Stops during the third Update, so Run returns after exactly three frames; the
                // tests assert 3.
                if (++fixture.FramesRun == 3)
                    Engine.Instance.Stop();
            }
        }

        public EngineFixture()
        {
            Engine.Instance.OnBeforeInitialize += delegate { Events.Add("before"); };
            Engine.Instance.OnAfterInitialize += delegate
            {
                Events.Add("after");
                // This is done in the after-initialize handler, once the managers are initialized.
                Engine.Instance.CameraManager.SetActiveCamera("default");
                Engine.Instance.Components.Add(new StopAfterFrames(this));
            };
            Engine.Instance.Run();
            // Removes StopAfterFrames so later Tick calls neither count frames nor stop the engine
            // again.
            Engine.Instance.Components.Clear();
            // The list is copied before Clear, because Clear empties the same list the device
            // keeps using.
            RunDrawList = new List<DrawnItem>(Device.DrawList);
            Device.DrawList.Clear();
        }

        public static GraphicsDevice Device
        {
            get { return Engine.Instance.GraphicDeviceManager.GraphicsDevice; }
        }

        /// <summary>Runs one frame and gives what it drew.</summary>
        public static List<DrawnItem> Frame()
        {
            // The list is cleared first so only this frame's draws are returned. The copy survives
            // the next clear.
            Device.DrawList.Clear();
            Engine.Instance.Tick();
            return new List<DrawnItem>(Device.DrawList);
        }
    }

    [CollectionDefinition("Engine")]
    public class EngineCollection : ICollectionFixture<EngineFixture>
    {
    }
}
