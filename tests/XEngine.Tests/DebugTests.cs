/*
 * Runs the shared engine one frame at a time and checks what its debug writer, shadow-map form and
 * frame-rate counter draw, as the Sprite and String items recorded on the stub device.
 * EngineFixture.Frame empties the device's list, ticks once and returns a copy, so a line written
 * before a call shows in that call's frame. The tests share one engine through the "Engine"
 * collection, so the ones that change the writer's start position, the components or the forms set
 * them back.
 */
using System.Collections.Generic;
using System.Linq;
using Alrotec.XEngine;
using Alrotec.XEngine.Debug;
using Alrotec.XEngine.Debug.Log;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace XEngine.Tests
{
    [Collection("Engine")]
    public class DebugTests
    {
        /// <summary>
        /// Runs one frame and keeps only its String items, so lines written just before are checked
        /// against that frame alone.
        /// </summary>
        private static List<DrawnItem> StringsOfAFrame()
        {
            return EngineFixture.Frame().Where(d => d.Kind == "String").ToList();
        }

        [Fact]
        public void WrittenLinesShowOnceWhereAndInTheColourWritten()
        {
            Writter writer = Engine.Instance.DebugWriter;
            writer.WriteLine("placed", new Vector2(5, 6), Color.White);
            writer.WriteLine("status", "first", Color.Black);
            writer.WriteLine("status", "second", Color.Black);
            writer.WriteLine("flowing");

            List<DrawnItem> strings = StringsOfAFrame();

            // A second write under the name 'status' in the same frame is expected not to show;
            // lines come in writing order, and 'flowing', written with no colour, is expected in
            // red.
            Assert.Equal(new[] { "placed", "first", "flowing" }, strings.Select(s => s.Text));
            Assert.Equal(new Vector2(5, 6), strings[0].Position);
            Assert.Equal(Color.White, strings[0].Color);
            Assert.Equal(Color.Black, strings[1].Color);
            Assert.Equal(Color.Red, strings[2].Color);
        }

        [Fact]
        public void FlowingLinesGoDownOneLineSpacingEachAndStartAgainNextFrame()
        {
            Writter writer = Engine.Instance.DebugWriter;
            writer.InitialPosition = new Vector2(10, 20);
            // This frame is thrown away so that the three lines below are the only ones in the
            // next.
            StringsOfAFrame();
            writer.WriteLine("one");
            writer.WriteLine("named", "two");
            writer.WriteLine("three", Color.White);
            List<DrawnItem> first = StringsOfAFrame();
            writer.WriteLine("again");
            List<DrawnItem> second = StringsOfAFrame();
            // The start position goes back to zero and a frame runs, so later tests on the shared
            // writer see the default.
            writer.InitialPosition = Vector2.Zero;
            StringsOfAFrame();

            // Unplaced lines start at Y 20 and step 16 each (20, 36, 52); the named line written
            // without a position flows with the others.
            Assert.Equal(new[] { 20f, 36f, 52f }, first.Select(s => s.Position.Y));
            Assert.Equal(new Vector2(10, 20), second.Single().Position);
            Assert.Equal("again", second.Single().Text);
        }

        [Fact]
        public void ShadowMapFormAndFrameRateCounterDraw()
        {
            ShadowMapForm form = new ShadowMapForm();
            form.Width = 256;
            form.Height = 256;
            Engine.Instance.ScreenManager.AddForm(form);
            Engine.Instance.LoadManagers(new ContentManager(Engine.Instance.Services));
            FrameRateCounter counter = new FrameRateCounter(Engine.Instance);
            Engine.Instance.Components.Add(counter);

            List<DrawnItem> frame = null;
            // Each Frame call empties the list first, so only the 61st frame's items are kept.
            for (int i = 0; i < 61; i++)
                frame = EngineFixture.Frame();
            Engine.Instance.Components.Remove(counter);
            Engine.Instance.ScreenManager.RemoveForm(form);

            DrawnItem shadowMap = frame.Single(d => d.Kind == "Sprite" && d.Texture == Engine.Instance.ShadowMapTexture);
            Assert.Equal(new Rectangle(0, 0, 256, 256), shadowMap.Destination);
            Assert.Contains(frame, d => d.Kind == "String" && d.Text == "fps: 60" && d.Color.Equals(Color.White));
        }
    }
}
