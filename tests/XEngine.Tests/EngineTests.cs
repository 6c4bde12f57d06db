/*
 * Checks the shared engine as EngineFixture left it after its single Run: the initialize events in
 * order, three frames run, a 1280 by 720 viewport and every manager set. It also checks that
 * LoadManagers loads a mesh attached to the scene while raising OnLoadTick. RunDrawList holds what
 * the three run frames drew.
 */
using System.Linq;
using Alrotec.XEngine;
using Alrotec.XEngine.Rendering.Objects;
using Alrotec.XEngine.Scene;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Xunit;

namespace XEngine.Tests
{
    [Collection("Engine")]
    public class EngineTests
    {
        private EngineFixture fixture;
        public EngineTests(EngineFixture fixture) { this.fixture = fixture; }

        [Fact]
        public void RunInitializesEveryManagerRunsFramesAndStops()
        {
            Engine engine = Engine.Instance;
            Assert.Equal(new[] { "before", "after" }, fixture.Events);
            Assert.Equal(3, fixture.FramesRun);
            Assert.Equal(1280, EngineFixture.Device.Viewport.Width);
            Assert.Equal(720, EngineFixture.Device.Viewport.Height);
            Assert.NotNull(engine.SceneManager.RootNode);
            Assert.NotNull(engine.CameraManager.GetCamera("default"));
            Assert.NotNull(engine.InputManger.Pads.PlayerOne);
            Assert.All(new object[] { engine.ShaderManager, engine.LogicManager, engine.ScreenManager, engine.PostProcessorManager,
                engine.PhysicsManager, engine.AudioManager, engine.DebugWriter, engine.ShadowMapTexture }, Assert.NotNull);

            // each frame: the shadow pass clears the shadow map white, then the scene is cleared with ClearColor
            var clears = fixture.RunDrawList.Where(d => d.Kind == "Clear").ToList();
            // Two clears per frame over three frames: the shadow pass clears its render target
            // white (Target set), then the scene clears to ClearColor on the back buffer (Target
            // null).
            Assert.Equal(6, clears.Count);
            Assert.Equal(Color.White, clears[0].Color);
            Assert.NotNull(clears[0].Target);
            Assert.Equal(engine.ClearColor, clears[1].Color);
            Assert.Null(clears[1].Target);
        }

        [Fact]
        public void LoadManagersLoadsSceneNodesAndRaisesLoadTicks()
        {
            int ticks = 0;
            Engine.LoadDelegate onTick = delegate { ticks++; };
            Engine.Instance.OnLoadTick += onTick;
            SceneNode node = Engine.Instance.SceneManager.RootNode.CreateChildSceneNode();
            NormalMappedMesh mesh = new NormalMappedMesh(@"Content\Models\Box");
            node.Attach(mesh);

            Engine.Instance.LoadManagers(new ContentManager(Engine.Instance.Services));

            // The handler and the node are removed before asserting, so a failed assert leaves no
            // extra node or load handler in the shared engine.
            Engine.Instance.OnLoadTick -= onTick;
            node.Destroy();
            Assert.NotNull(mesh.Model);
            Assert.True(ticks > 0);
        }
    }
}
