/*
 * Drives the engine's pad manager through the stub GamePad: a test puts a pad in a state with
 * GamePad.SetState, runs a frame, and checks the pad events and the pattern matching that follow.
 * Patterns come from XML templates under Content\Patterns and are destroyed before asserting, so
 * none stay on player one for later tests. xUnit builds a new instance for each test and calls
 * Dispose after it, which resets the pads the tests touch.
 */
using System;
using System.Collections.Generic;
using Alrotec.XEngine;
using Alrotec.XEngine.Input;
using Alrotec.XEngine.Input.Pattern;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace XEngine.Tests
{
    [Collection("Engine")]
    public class InputTests : IDisposable
    {
        private static GamePadsManager Pads { get { return Engine.Instance.InputManger.Pads; } }

        /// <summary>Puts player one's pad in a state (A and B as given) and runs a frame.</summary>
        private static void PadFrame(bool a, bool b = false)
        {
            // A default state is disconnected, so IsConnected is set for the engine to see the
            // pad.
            GamePadState state = new GamePadState();
            state.IsConnected = true;
            state.Buttons.A = a ? ButtonState.Pressed : ButtonState.Released;
            state.Buttons.B = b ? ButtonState.Pressed : ButtonState.Released;
            GamePad.SetState(PlayerIndex.One, state);
            EngineFixture.Frame();
        }

        public void Dispose()
        {
            // A default state is disconnected with every button released, so no press carries over
            // into the next test.
            GamePad.SetState(PlayerIndex.One, new GamePadState());
            GamePad.SetState(PlayerIndex.Three, new GamePadState());
        }

        [Fact]
        public void FourPadsAreReadEveryFrameWithTheirEventsInOrder()
        {
            List<string> events = new List<string>();
            BeforePlayerPadUpdate before = delegate(GamePadState s) { events.Add("before three " + s.Buttons.X); };
            AfterPlayerPadUpdate after = delegate(GamePadState s) { events.Add("after three"); };
            BeforePadsUpdate beforeAll = delegate(float t) { events.Add("before pads"); };
            AfterPadsUpdate afterAll = delegate(float t) { events.Add("after pads"); };
            Pads.PlayerThree.OnBeforePlayerPadUpdate += before;
            Pads.PlayerThree.OnAfterPlayerPadUpdate += after;
            Pads.OnBeforePadsUpdate += beforeAll;
            Pads.OnAfterPadsUpdate += afterAll;
            GamePadState state = new GamePadState();
            state.IsConnected = true;
            state.Buttons.X = ButtonState.Pressed;
            GamePad.SetState(PlayerIndex.Three, state);

            EngineFixture.Frame();

            Pads.PlayerThree.OnBeforePlayerPadUpdate -= before;
            Pads.PlayerThree.OnAfterPlayerPadUpdate -= after;
            Pads.OnBeforePadsUpdate -= beforeAll;
            Pads.OnAfterPadsUpdate -= afterAll;
            // The before handler already sees X pressed from this frame's state; player three's
            // pair is expected to fire ahead of the all-pads pair.
            Assert.Equal(new[] { "before three Pressed", "after three", "before pads", "after pads" }, events);
            Assert.Equal(4, Pads.Players.Count);
            Assert.True(Pads.PlayerThree.State.IsConnected);
            // Player one was reset by Dispose and player four was never set, so both read as
            // disconnected.
            Assert.False(Pads.PlayerOne.State.IsConnected);
            Assert.False(Pads.PlayerFour.State.IsConnected);
        }

        [Fact]
        public void PatternFromTemplateFiresOnceWhenThePadGoesThroughItsStatesInTime()
        {
            GamePadPattern pattern = Pads.PlayerOne.Patterns.Load(@"Content\Patterns\DoubleTap");
            List<string> matched = new List<string>();
            pattern.OnPatternMatched += delegate { matched.Add("pattern"); };
            PatternsMatchedMethod onPatterns = delegate(string name) { matched.Add(name); };
            Pads.PlayerOne.Patterns.OnPatternsMatched += onPatterns;

            // Press, release, press makes the double tap; the fourth frame holds A down and is
            // expected not to fire it again.
            PadFrame(true);
            PadFrame(false);
            PadFrame(true);
            PadFrame(true);

            Pads.PlayerOne.Patterns.OnPatternsMatched -= onPatterns;
            Pads.PlayerOne.Patterns.Destroy(pattern);
            // The pattern's own event comes first, then the collection's, which is passed the
            // template's name.
            Assert.Equal(new[] { "pattern", "doubletap" }, matched);
            Assert.Equal(0.5f, pattern.Time);
        }

        [Fact]
        public void PatternTooSlowIsNotMatchedAndStartsAgain()
        {
            GamePadPattern pattern = Pads.PlayerOne.Patterns.Load(@"Content\Patterns\DoubleTap");
            int matches = 0;
            pattern.OnPatternMatched += delegate { matches++; };

            PadFrame(true);
            PadFrame(false);
            // If a frame is 1/60 s, as the 'fps: 60' check in DebugTests expects, these 40 idle
            // frames take about 0.67 s, longer than the 0.5 Time read back in the test above.
            for (int i = 0; i < 40; i++)
                EngineFixture.Frame();
            PadFrame(true);
            // No match has come from the late press; the release and press that follow match once,
            // so the late press began a fresh attempt.
            int tooSlow = matches;
            PadFrame(false);
            PadFrame(true);

            Pads.PlayerOne.Patterns.Destroy(pattern);
            Assert.Equal(0, tooSlow);
            Assert.Equal(1, matches);
        }

        [Fact]
        public void FieldsTheTemplateLeavesOutMatchAnyValue()
        {
            GamePadPattern pattern = Pads.PlayerOne.Patterns.Load(@"Content\Patterns\Press");
            int matches = 0;
            pattern.OnPatternMatched += delegate { matches++; };

            // B is held in both frames and the pattern still matches once, which the test ties to
            // the template leaving B out.
            PadFrame(true, true);
            PadFrame(false, true);

            Pads.PlayerOne.Patterns.Destroy(pattern);
            Assert.Equal(1, matches);
        }

        [Fact]
        public void DestroyedPatternIsGoneAndNoLongerMatched()
        {
            GamePadPattern pattern = Pads.PlayerOne.Patterns.Load(@"Content\Patterns\Press");
            int matches = 0;
            pattern.OnPatternMatched += delegate { matches++; };
            Assert.Same(pattern, Pads.PlayerOne.Patterns.GetPattern("press"));

            Pads.PlayerOne.Patterns.Destroy(pattern);
            // After Destroy, pressing A fires nothing and the name lookup throws
            // KeyNotFoundException.
            PadFrame(true);

            Assert.Throws<KeyNotFoundException>(() => Pads.PlayerOne.Patterns.GetPattern("press"));
            Assert.Equal(0, matches);
        }

        [Theory]
        [InlineData(@"Content\Patterns\NoName", "The name field from pattern xml template doesn't exist")]
        [InlineData(@"Content\Patterns\BadState", "The button state 'Down' found in the pattern xml template is not defined")]
        public void TemplateLackingAFieldOrWithAnUndefinedButtonStateIsRefused(string template, string message)
        {
            // xUnit's Assert.Throws wants exactly Exception, not a subclass, and the message must
            // match word for word.
            Exception e = Assert.Throws<Exception>(() => Pads.PlayerOne.Patterns.Load(template));
            Assert.Equal(message, e.Message);
        }
    }
}
