// Stand-in for XNA Game Studio 1.0's input devices (Microsoft.Xna.Framework.Input), written from XEngine's calls.
// GamePad.GetState and Keyboard.GetState give the state last handed to SetState: the hand on the pad and the
// keyboard, for tests and the example. A pad never set is not connected, with everything released.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Input
{
    public enum ButtonState { Released = 0, Pressed = 1 }
    public enum GamePadDeadZone { IndependentAxes }
    public enum Keys { A, B, Enter, Escape, Left, Right, Up, Down }

    public struct GamePadButtons
    {
        public ButtonState A, B, Back, LeftShoulder, LeftStick, RightShoulder, RightStick, Start, X, Y;
    }

    public struct GamePadDPad
    {
        public ButtonState Up, Down, Left, Right;
    }

    public struct GamePadThumbSticks
    {
        public Vector2 Left, Right;
    }

    public struct GamePadTriggers
    {
        public float Left, Right;
    }

    public struct GamePadState
    {
        public bool IsConnected;
        public int PacketNumber;
        public GamePadButtons Buttons;
        public GamePadDPad DPad;
        public GamePadThumbSticks ThumbSticks;
        public GamePadTriggers Triggers;
    }

    public static class GamePad
    {
        private static Dictionary<PlayerIndex, GamePadState> states = new Dictionary<PlayerIndex, GamePadState>();
        private static int packetNumber;

        /// <summary>Puts the pad of a player in a state; each call is a new packet.</summary>
        public static void SetState(PlayerIndex playerIndex, GamePadState state)
        {
            state.PacketNumber = ++packetNumber;
            states[playerIndex] = state;
        }

        public static GamePadState GetState(PlayerIndex playerIndex, GamePadDeadZone deadZone)
        {
            GamePadState state;
            states.TryGetValue(playerIndex, out state);
            return state;
        }
    }

    public struct KeyboardState
    {
        private Keys[] pressedKeys;
        public KeyboardState(params Keys[] keys) { pressedKeys = keys; }
        public bool IsKeyDown(Keys key) { return pressedKeys != null && System.Array.IndexOf(pressedKeys, key) >= 0; }
        public bool IsKeyUp(Keys key) { return !IsKeyDown(key); }
    }

    public static class Keyboard
    {
        private static KeyboardState state;

        /// <summary>Puts the keyboard in a state: the keys given are down.</summary>
        public static void SetState(KeyboardState newState) { state = newState; }
        public static KeyboardState GetState() { return state; }
    }
}
