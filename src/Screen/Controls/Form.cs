/*
 * Base screen control for menus driven by a gamepad or the keyboard. Each Update turns newly
 * pressed buttons, D-pad directions, left-stick flicks and keys into FormKeys values passed to the
 * virtual OnKeyPress. It then calls OnUpdate and finally stores the current pad and keyboard
 * states as the previous ones for the next call. Pad managers and their previous states sit in two
 * lists paired by index; by default only player one's pad is watched.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Alrotec.XEngine;
using Alrotec.XEngine.Input;
using Alrotec.XEngine.Screen.Controls;

namespace Alrotec.XEngine.Screen.Controls
{
    public class Form : ScreenControl
    {
        public enum FormKeys { Left, Right, Up, Down, Ok, Cancel };

        public delegate void FormNotificationDelegate(string Message);

        private List<GamePadManager> gamePadManagers;
        private List<GamePadState> gamePadPreviousState;
        private KeyboardState keyboardPreviousState;

        /// <summary>
        /// Replaces the watched pads and resets their previous states to defaults, so a button held
        /// at that moment can count as a new press on the next Update.
        /// </summary>
        public void SetGamePadManagers(GamePadManager[] padManagers)
        {
            gamePadManagers.Clear();
            gamePadPreviousState.Clear();

            foreach (GamePadManager p in padManagers)
            {
                gamePadManagers.Add(p);
                gamePadPreviousState.Add(new GamePadState());
            }

        }

        public Form()
        {
            gamePadManagers = new List<GamePadManager>();
            gamePadManagers.Add(Engine.Instance.InputManger.Pads.PlayerOne);

            gamePadPreviousState = new List<GamePadState>();
            gamePadPreviousState.Add(new GamePadState());

            // This is a virtual call from the base constructor, so an override runs before the
            // derived class's constructor body.
            OnInitialize();
        }
        protected virtual void OnInitialize()
        {

        }

        protected virtual void OnUpdate(float elapsedTime)
        {
        }

        protected override void OnRender(GraphicsDevice device, SpriteBatch spriteBatch)
        {
        }

        protected override void OnLoadGraphicContent(GraphicsDevice myDevice, ContentManager myLoader)
        {

        }

        public event FormNotificationDelegate OnNotification;

        protected void Notify(string Message)
        {
            if (OnNotification != null)
                OnNotification(Message);
        }

        private void processInput(GamePadState padState, GamePadState padStatePrevious)
        {
            // An unchanged packet number means the pad reports nothing new since the stored state,
            // so no edges are checked.
            if (padState.PacketNumber == padStatePrevious.PacketNumber)
                return;

            // Button and D-pad edges exclude each other and are checked in the order A, B, Left,
            // Right, Up, Down. The first new press returns, so pressing A and B together yields
            // only Ok.
            if (padState.Buttons.A == ButtonState.Pressed &&
                padStatePrevious.Buttons.A == ButtonState.Released)
            {
                OnKeyPress(FormKeys.Ok);
                return;
            }

            if (padState.Buttons.B == ButtonState.Pressed &&
                padStatePrevious.Buttons.B == ButtonState.Released)
            {
                OnKeyPress(FormKeys.Cancel);
                return;
            }

            if (padState.DPad.Left == ButtonState.Pressed &&
                padStatePrevious.DPad.Left == ButtonState.Released)
            {
                OnKeyPress(FormKeys.Left);
                return;
            }

            if (padState.DPad.Right == ButtonState.Pressed &&
                padStatePrevious.DPad.Right == ButtonState.Released)
            {
                OnKeyPress(FormKeys.Right);
                return;
            }

            if (padState.DPad.Up == ButtonState.Pressed &&
                padStatePrevious.DPad.Up == ButtonState.Released)
            {
                OnKeyPress(FormKeys.Up);
                return;
            }

            if (padState.DPad.Down == ButtonState.Pressed &&
                padStatePrevious.DPad.Down == ButtonState.Released)
            {
                OnKeyPress(FormKeys.Down);
                return;
            }

            // Stick checks run only when no button edge fired, and they do not exclude each other,
            // so a diagonal flick can raise both Right and Up. A key fires when the axis crosses
            // 0.85: previous 0.5 and now 0.9 gives Right, and holding 0.9 does not repeat it.
            if (padState.ThumbSticks.Left.X > 0.85 &&
                padStatePrevious.ThumbSticks.Left.X < 0.85)
            {
                OnKeyPress(FormKeys.Right);
            }

            if (padState.ThumbSticks.Left.X < -0.85 &&
                padStatePrevious.ThumbSticks.Left.X > -0.85)
            {
                OnKeyPress(FormKeys.Left);

            }

            if (padState.ThumbSticks.Left.Y > 0.85 &&
                padStatePrevious.ThumbSticks.Left.Y < 0.85)
            {
                OnKeyPress(FormKeys.Up);

            }

            if (padState.ThumbSticks.Left.Y < -0.85 &&
                padStatePrevious.ThumbSticks.Left.Y > -0.85)
            {
                OnKeyPress(FormKeys.Down);

            }
        }

        private void processKeyboard(KeyboardState currentState, KeyboardState previousState)
        {
            // Enter and A both map to Ok, and Escape and B to Cancel. Each check is independent,
            // so several keys pressed in the same frame produce several OnKeyPress calls.
            if (((currentState.IsKeyDown(Keys.Enter) &&
                previousState.IsKeyUp(Keys.Enter)) ||
                (currentState.IsKeyDown(Keys.A) &&
                previousState.IsKeyUp(Keys.A))))
            {
                OnKeyPress(FormKeys.Ok);
            }

            if (((currentState.IsKeyDown(Keys.Escape) &&
                previousState.IsKeyUp(Keys.Escape)) ||
                (currentState.IsKeyDown(Keys.B) &&
                previousState.IsKeyUp(Keys.B))))
            {
                OnKeyPress(FormKeys.Cancel);
            }



            if (currentState.IsKeyDown(Keys.Left) &&
                previousState.IsKeyUp(Keys.Left))
            {
                OnKeyPress(FormKeys.Left);
            }

            if (currentState.IsKeyDown(Keys.Right) &&
                previousState.IsKeyUp(Keys.Right))
            {
                OnKeyPress(FormKeys.Right);
            }

            if (currentState.IsKeyDown(Keys.Up) &&
                previousState.IsKeyUp(Keys.Up))
            {
                OnKeyPress(FormKeys.Up);
            }

            if (currentState.IsKeyDown(Keys.Down) &&
                previousState.IsKeyUp(Keys.Down))
            {
                OnKeyPress(FormKeys.Down);
            }
        }

        public virtual void OnKeyPress(FormKeys key)
        {

        }

        public void Update(float elapsedTime)
        {
            for (int i = 0; i < gamePadManagers.Count; i++)
            {
                processInput(gamePadManagers[i].State, gamePadPreviousState[i]);
            }

            // keyboardPreviousState starts as a default state, so keys already held at the first
            // Update count as presses.
            processKeyboard(Keyboard.GetState(), keyboardPreviousState);

            OnUpdate(elapsedTime);

            // Previous states are captured after OnKeyPress and OnUpdate have run. This loop
            // relies on both lists having the same length, which SetGamePadManagers keeps true.
            for (int i = 0; i < gamePadPreviousState.Count; i++)
            {
                gamePadPreviousState[i] = gamePadManagers[i].State;
            }
            keyboardPreviousState = Keyboard.GetState();
        }
    }
}
