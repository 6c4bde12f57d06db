/*
 * Covers the screen layer: game states and their load cycle and notifications, the post-processing
 * chain, forms and tiles that draw and turn pad and keyboard input into form keys, control
 * docking, and the keyframe animator. Input is faked by setting GamePad and Keyboard states before
 * EngineFixture.Frame, which returns the frame's DrawnItem list. That list is used to check
 * sprites, render targets and clears. Tests that add a form to the ScreenManager remove it again
 * and reset the faked input. Later tests in the shared "Engine" collection therefore start with no
 * form listening and no button held.
 */
using System.Collections.Generic;
using System.Linq;
using Alrotec.XEngine;
using Alrotec.XEngine.Rendering;
using Alrotec.XEngine.Screen;
using Alrotec.XEngine.Screen.Controls;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace XEngine.Tests
{
    [Collection("Engine")]
    public class ScreenTests
    {
        /// <summary>
        /// Records each lifecycle callback. OnLoad also raises "loaded", which the test's handler
        /// adds to the same list between "load" and "unload".
        /// </summary>
        class LevelState : GameState
        {
            public List<string> Calls = new List<string>();
            protected override void OnInitialize() { Calls.Add("initialize"); }
            protected override void OnLoad() { Calls.Add("load"); Notify("loaded"); }
            protected override void OnUnload() { Calls.Add("unload"); }
            protected override void OnDestroy() { Calls.Add("destroy"); }
        }

        /// <summary>
        /// A form at (100, 50) that is 400 by 300. Each key it receives is stored and announced as
        /// "key " followed by the key.
        /// </summary>
        class MenuForm : Form
        {
            public List<FormKeys> Keys = new List<FormKeys>();

            public MenuForm()
            {
                X = 100;
                Y = 50;
                Width = 400;
                Height = 300;
            }

            /// <summary>
            /// Notify passes the text to OnNotification handlers, which the input test collects to
            /// compare with the stored keys.
            /// </summary>
            public override void OnKeyPress(FormKeys key) { Keys.Add(key); Notify("key " + key); }
        }

        [Fact]
        public void GameStateLoadsUnloadsAndNotifies()
        {
            LevelState state = new LevelState();
            state.OnNotification += delegate(string result) { state.Calls.Add(result); };

            // Load is expected to run initialize and then load, and Unload to run unload and then
            // destroy. Afterwards the state's ContentManager must still load a texture.
            state.Load();
            state.Unload();

            Assert.Equal(new[] { "initialize", "load", "loaded", "unload", "destroy" }, state.Calls);
            Assert.NotNull(state.ContentManager.Load<Texture2D>(@"Content\Textures\Blank"));
        }

        [Fact]
        public void PostProcessorChainTakesTheSceneThroughEachEffectToTheScreen()
        {
            PostProcessor first = new PostProcessor(@"Content\Shaders\Blank");
            PostProcessor last = new PostProcessor(@"Content\Shaders\Custom");
            ContentManager content = new ContentManager(Engine.Instance.Services);
            first.LoadGraphicsContent(EngineFixture.Device, content);
            last.LoadGraphicsContent(EngineFixture.Device, content);
            List<Effect> effects = new List<Effect>();
            first.OnEffectBegin += effects.Add;
            last.OnEffectBegin += effects.Add;
            // The second call replaces the one-processor chain with two processors. Each
            // processor's effect must begin exactly once, with last's effect before first's.
            Engine.Instance.PostProcessorManager.SetPostProcessor(first);
            Engine.Instance.PostProcessorManager.SetPostProcessor(first, last);

            List<DrawnItem> frame = EngineFixture.Frame();

            // The effects are captured here, because after the chain is cleared and first is
            // reloaded and destroyed, both processors' Effect is expected to be null.
            Effect[] chain = { last.Effect, first.Effect };
            Engine.Instance.PostProcessorManager.SetPostProcessor(null);
            first.LoadGraphicsContent(EngineFixture.Device, content);
            first.Destroy();
            // The scene is cleared with the engine's clear color into an off-screen target. The
            // first sprite draws that target's texture into another target, and the second sprite
            // draws the result to the back buffer at the full 1280 by 720. Both targets must be
            // disposed once the chain is cleared.
            RenderTarget2D sceneTarget = frame.Single(d => d.Kind == "Clear" && d.Color.Equals(Engine.Instance.ClearColor)).Target;
            DrawnItem[] quads = frame.Where(d => d.Kind == "Sprite").ToArray();
            Assert.NotNull(sceneTarget);
            Assert.Equal(2, quads.Length);
            Assert.Same(sceneTarget.GetTexture(), quads[0].Texture);
            Assert.NotNull(quads[0].Target);
            Assert.Same(quads[0].Target.GetTexture(), quads[1].Texture);
            Assert.Null(quads[1].Target);
            Assert.True(quads[0].Target.IsDisposed && sceneTarget.IsDisposed);
            Assert.Equal(new Rectangle(0, 0, 1280, 720), quads[1].Destination);
            Assert.Equal(chain, effects);
            Assert.Null(first.Effect);
            Assert.Null(last.Effect);
        }

        [Fact]
        public void FormsDrawTheirTilesAndTurnPressesIntoKeysOncePerPress()
        {
            MenuForm form = new MenuForm();
            TexturedTile tile = new TexturedTile(@"Content\Textures\Blank", @"Content\Shaders\Blank");
            // Fill docking makes the tile cover the whole form, so its sprite is expected at (100,
            // 50, 400, 300), tinted red.
            tile.DockMode = ScreenControl.DockingModes.Fill;
            tile.AlphaFactor = 0.5f;
            tile.ModulationColor = Color.Red;
            form.AddChildControl(tile);
            List<string> notes = new List<string>();
            form.OnNotification += notes.Add;
            float alpha = 0;
            // Reads the alpha factor the tile hands its shader while drawing; 0.5 is expected.
            tile.OnSetShaderParameters += delegate(Effect e) { alpha = e.Parameters["AlphaFactor"].GetValueSingle(); };
            Engine.Instance.ScreenManager.AddForm(form);
            Engine.Instance.LoadManagers(new ContentManager(Engine.Instance.Services));
            GamePadState pad = new GamePadState();
            pad.IsConnected = true;
            pad.Buttons.A = ButtonState.Pressed;
            // The pad's A button and the Escape key are down on the first frame, giving Ok and
            // Cancel. The same pad state is set again for the second frame, and Escape stays down,
            // yet neither key may repeat, so each press counts once.
            GamePad.SetState(PlayerIndex.One, pad);
            Keyboard.SetState(new KeyboardState(Keys.Escape));

            List<DrawnItem> frame = EngineFixture.Frame();
            GamePad.SetState(PlayerIndex.One, pad);
            EngineFixture.Frame();
            // With the tile hidden, the next frame must draw no sprite.
            tile.Visible = false;
            List<DrawnItem> hidden = EngineFixture.Frame();
            Engine.Instance.ScreenManager.RemoveForm(form);
            // After the form is removed, a stick pushed down adds no key, so only Ok and Cancel
            // are recorded.
            pad.ThumbSticks.Left = new Vector2(0, -0.9f);
            GamePad.SetState(PlayerIndex.One, pad);
            EngineFixture.Frame();
            GamePad.SetState(PlayerIndex.One, new GamePadState());
            Keyboard.SetState(new KeyboardState());

            DrawnItem sprite = frame.Single(d => d.Kind == "Sprite");
            Assert.Equal(new Rectangle(100, 50, 400, 300), sprite.Destination);
            Assert.Equal(Color.Red, sprite.Color);
            Assert.Equal(0.5f, alpha);
            Assert.DoesNotContain(hidden, d => d.Kind == "Sprite");
            Assert.Equal(new[] { Form.FormKeys.Ok, Form.FormKeys.Cancel }, form.Keys);
            Assert.Equal(new[] { "key Ok", "key Cancel" }, notes);
        }

        [Fact]
        public void ThumbstickPastThresholdCountsAsADirection()
        {
            MenuForm form = new MenuForm();
            // The form listens only to player two's pad, so the states set below do not reach
            // forms reading player one.
            form.SetGamePadManagers(new[] { Engine.Instance.InputManger.Pads.PlayerTwo });
            Engine.Instance.ScreenManager.AddForm(form);
            // Each state lasts one frame: 0.9 right, 0.5 right, 0.9 left, 0.9 up, 0.8 up, then
            // 0.86 down. The expected keys are Right, Left, Up, Down: the 0.5 and 0.8 pushes that
            // follow a push in the same direction add nothing.
            foreach (Vector2 stick in new[] { new Vector2(0.9f, 0), new Vector2(0.5f, 0), new Vector2(-0.9f, 0), new Vector2(0, 0.9f), new Vector2(0, 0.8f), new Vector2(0, -0.86f) })
            {
                GamePadState pad = new GamePadState();
                pad.IsConnected = true;
                pad.ThumbSticks.Left = stick;
                GamePad.SetState(PlayerIndex.Two, pad);
                EngineFixture.Frame();
            }
            Engine.Instance.ScreenManager.RemoveForm(form);
            GamePad.SetState(PlayerIndex.Two, new GamePadState());

            Assert.Equal(new[] { Form.FormKeys.Right, Form.FormKeys.Left, Form.FormKeys.Up, Form.FormKeys.Down }, form.Keys);
        }

        [Fact]
        public void ChildRectDocksInsideItsParentForEveryMode()
        {
            MenuForm form = new MenuForm();
            TexturedTile tile = new TexturedTile(null, null);
            tile.X = 5;
            tile.Y = 6;
            tile.Width = 40;
            tile.Height = 30;
            form.AddChildControl(tile);
            // Expected rectangles for a 40 by 30 tile with offset (5, 6) inside the form at (100,
            // 50, 400, 300). Edge modes stretch along that edge and ignore the offset. Corner
            // modes keep the size and apply the offset from that corner. For example, BottomRight
            // gives x = 100 + 400 - 5 - 40 = 455 and y = 50 + 300 - 6 - 30 = 314.
            Dictionary<ScreenControl.DockingModes, Rectangle> expected = new Dictionary<ScreenControl.DockingModes, Rectangle>
            {
                { ScreenControl.DockingModes.Top, new Rectangle(100, 50, 400, 30) },
                { ScreenControl.DockingModes.Bottom, new Rectangle(100, 320, 400, 30) },
                { ScreenControl.DockingModes.Left, new Rectangle(100, 50, 40, 300) },
                { ScreenControl.DockingModes.Right, new Rectangle(460, 50, 40, 300) },
                { ScreenControl.DockingModes.Fill, new Rectangle(100, 50, 400, 300) },
                { ScreenControl.DockingModes.TopLeft, new Rectangle(105, 56, 40, 30) },
                { ScreenControl.DockingModes.TopRight, new Rectangle(455, 56, 40, 30) },
                { ScreenControl.DockingModes.BottomLeft, new Rectangle(105, 314, 40, 30) },
                { ScreenControl.DockingModes.BottomRight, new Rectangle(455, 314, 40, 30) },
            };

            foreach (KeyValuePair<ScreenControl.DockingModes, Rectangle> mode in expected)
            {
                tile.DockMode = mode.Key;
                Assert.Equal(mode.Value, tile.Rect);
            }
            // A form with no parent that fills is expected to cover the 1280 by 720 screen. A
            // child control must have a greater layer depth than its form.
            Assert.Equal(new Rectangle(0, 0, 1280, 720), new MenuForm { DockMode = ScreenControl.DockingModes.Fill }.Rect);
            Assert.True(tile.LayerDepth > form.LayerDepth);
        }

        [Fact]
        public void AnimatorPlaysKeyFramesForwardsThenBackwardsSnappingToTheirEnds()
        {
            TexturedTile tile = new TexturedTile(null, null);
            ControlAnimator animator = new ControlAnimator(1);
            // Alpha goes from 0 to 1 over the time span 0 to 0.5. Position goes from (0, 0) to
            // (100, 50) over 0.5 to 1. Size goes from (10, 10) to (110, 60) over 0.2 to 0.8. After
            // the first 0.25 step, alpha is halfway at 0.5.
            animator.AddAlphaKeyFrame(tile, 0, 0.5f, 0, 1);
            animator.AddPositionKeyFrame(tile, 0.5f, 1, 0, 100, 0, 50);
            animator.AddSizeKeyFrame(tile, 0.2f, 0.8f, 10, 110, 10, 60);
            int finished = 0;
            animator.OnAnimationFinished += delegate { finished++; };

            animator.Animate(0.25f);
            float alphaHalfway = tile.AlphaFactor;
            // Three more steps reach time 1, where every value sits at its end and the finished
            // event has fired once.
            for (int i = 0; i < 3; i++)
                animator.Animate(0.25f);
            float[] end = { tile.AlphaFactor, tile.X, tile.Y, tile.Width, tile.Height, finished };
            // A negative speed runs time back from 1 to 0 in four steps. This returns every value
            // to its start and fires finished a second time.
            animator.Speed = -1;
            for (int i = 0; i < 4; i++)
                animator.Animate(0.25f);

            Assert.Equal(0.5f, alphaHalfway);
            Assert.Equal(new float[] { 1, 100, 50, 110, 60, 1 }, end);
            Assert.Equal(new float[] { 0, 0, 0, 10, 10, 2 }, new float[] { tile.AlphaFactor, tile.X, tile.Y, tile.Width, tile.Height, finished });
        }
    }
}
