/*
 * Describes a gamepad pattern in which every button, D-pad direction, thumbstick axis and trigger
 * is either a required value or left unspecified. The constructor marks all of them unspecified
 * and the pad as connected, so a fresh instance matches any connected pad. Equals tests a live XNA
 * GamePadState against the pattern, checking only the specified fields and returning false at the
 * first mismatch. PGamePadButtons groups the ten button requirements and hashes them together.
 */
using Microsoft.Xna.Framework.Input;

namespace Alrotec.XEngine.Input.Pattern
{
    /// <summary>
    /// Represents the state of a game gamePad controller, including the current capabilities and (when
    /// connected) a set of flags for included buttons and electronic directional pad (D-pad) positions,
    /// the positions of the two thumbsticks, the position of the left and right trigger, and the levels and threshold settings for the vibration motors if present.
    /// </summary>
    public class PGamePadState
    {

        #region Data

        /// <summary>
        /// Checked before any input: two disconnected states match with nothing else compared,
        /// while a connection mismatch fails at once.
        /// </summary>
        public bool IsConnected;
        public PGamePadButtons Buttons;
        public PGamePadDPad DPad;
        public PGamePadThumbSticks ThumbSticks;

        public PGamePadTriggers Triggers;

        #endregion

        #region Controller Methods

        /// <summary>
        /// Undefined and null act as wildcards in Equals; a caller sets only the fields the pattern
        /// needs, e.g. just Buttons.A, to match any connected pad whose A button is in that state.
        /// </summary>
        public PGamePadState()
        {
            this.IsConnected = true;
            // Buttons is a struct field, so its members can be assigned in place without building
            // a new value first.
            this.Buttons.A = PButtonState.Undefined;
            this.Buttons.B = PButtonState.Undefined;
            this.Buttons.Back = PButtonState.Undefined;
            this.Buttons.LeftShoulder = PButtonState.Undefined;
            this.Buttons.LeftStick = PButtonState.Undefined;
            this.Buttons.RightShoulder = PButtonState.Undefined;
            this.Buttons.RightStick = PButtonState.Undefined;
            this.Buttons.Start = PButtonState.Undefined;
            this.Buttons.X = PButtonState.Undefined;
            this.Buttons.Y = PButtonState.Undefined;

            this.DPad.Down = PButtonState.Undefined;
            this.DPad.Left = PButtonState.Undefined;
            this.DPad.Right = PButtonState.Undefined;
            this.DPad.Up = PButtonState.Undefined;

            // Nullable axis values: null means any stick position is accepted.
            this.ThumbSticks.Left.X = null;
            this.ThumbSticks.Left.Y = null;
            this.ThumbSticks.Right.X = null;
            this.ThumbSticks.Right.Y = null;

            this.Triggers.Left = null;
            this.Triggers.Right = null;
        }
        
        public override int GetHashCode()
        {
            return this.Buttons.GetHashCode() ^
                this.DPad.GetHashCode() ^
                this.IsConnected.GetHashCode() ^
                this.ThumbSticks.GetHashCode() ^
                this.Triggers.GetHashCode();
        }

        /// <summary>
        /// Only a GamePadState can match: null returns false, and any other type fails the unboxing
        /// cast, which is caught and reported as false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            GamePadState newState;
            try
            {
                newState = (GamePadState)obj;
            }
            catch (System.Exception)
            {
                return false;
            }

            if (!newState.IsConnected && !this.IsConnected)
                return true;

            if (newState.IsConnected != this.IsConnected)
                return false;

            if (this.Buttons.A != PButtonState.Undefined)
            {
                // The XNA button value is cast to PButtonState by its underlying number, so the
                // two enums must share the values for pressed and released.
                if (this.Buttons.A != (PButtonState)newState.Buttons.A)
                    return false;
            }

            if (this.Buttons.B != PButtonState.Undefined)
            {
                if (this.Buttons.B != (PButtonState)newState.Buttons.B)
                    return false;
            }

            if (this.Buttons.Back != PButtonState.Undefined)
            {
                if (this.Buttons.Back != (PButtonState)newState.Buttons.Back)
                    return false;
            }

            if (this.Buttons.LeftShoulder != PButtonState.Undefined)
            {
                if (this.Buttons.LeftShoulder != (PButtonState)newState.Buttons.LeftShoulder)
                    return false;
            }

            if (this.Buttons.LeftStick != PButtonState.Undefined)
            {
                if (this.Buttons.LeftStick != (PButtonState)newState.Buttons.LeftStick)
                    return false;
            }

            if (this.Buttons.RightShoulder != PButtonState.Undefined)
            {
                if (this.Buttons.RightShoulder != (PButtonState)newState.Buttons.RightShoulder)
                    return false;
            }

            if (this.Buttons.RightStick != PButtonState.Undefined)
            {
                if (this.Buttons.RightStick != (PButtonState)newState.Buttons.RightStick)
                    return false;
            }

            if (this.Buttons.Start != PButtonState.Undefined)
            {
                if (this.Buttons.Start != (PButtonState)newState.Buttons.Start)
                    return false;
            }

            if (this.Buttons.X != PButtonState.Undefined)
            {
                if (this.Buttons.X != (PButtonState)newState.Buttons.X)
                    return false;
            }

            if (this.Buttons.Y != PButtonState.Undefined)
            {
                if (this.Buttons.Y != (PButtonState)newState.Buttons.Y)
                    return false;
            }

            if (this.DPad.Down != PButtonState.Undefined)
            {
                if (this.DPad.Down != (PButtonState)newState.DPad.Down)
                    return false;
            }

            if (this.DPad.Left != PButtonState.Undefined)
            {
                if (this.DPad.Left != (PButtonState)newState.DPad.Left)
                    return false;
            }

            if (this.DPad.Right != PButtonState.Undefined)
            {
                if (this.DPad.Right != (PButtonState)newState.DPad.Right)
                    return false;
            }

            if (this.DPad.Up !=  PButtonState.Undefined)
            {
                if (this.DPad.Up != (PButtonState)newState.DPad.Up)
                    return false;
            }

            // Stick axes are compared as exact floats, so a specified value matches only that
            // exact reading, e.g. 1.0 for a stick pushed fully but not 0.99.
            if (this.ThumbSticks.Left.X.HasValue)
            {
                if (this.ThumbSticks.Left.X.Value != newState.ThumbSticks.Left.X)
                    return false;
            }

            if (this.ThumbSticks.Left.Y.HasValue)
            {
                if (this.ThumbSticks.Left.Y.Value != newState.ThumbSticks.Left.Y)
                    return false;
            }

            if (this.ThumbSticks.Right.X.HasValue)
            {
                if (this.ThumbSticks.Right.X.Value != newState.ThumbSticks.Right.X)
                    return false;
            }

            if (this.ThumbSticks.Right.Y.HasValue)
            {
                if (this.ThumbSticks.Right.Y.Value != newState.ThumbSticks.Right.Y)
                    return false;
            }

            if (this.Triggers.Left.HasValue)
            {
                // Inside the HasValue branch GetValueOrDefault returns the stored value, so this
                // compares the same way as the Value reads used for the sticks.
                if (this.Triggers.Left.GetValueOrDefault() != newState.Triggers.Left)
                    return false;
            }

            if (this.Triggers.Right.HasValue)
            {
                if (this.Triggers.Right.GetValueOrDefault() != newState.Triggers.Right)
                    return false;
            }

            // Reached only when every specified field matched; a connected pattern with nothing
            // specified lands here for any connected pad.
            return true;
        }

        #endregion
    }

        

    /// <summary>
    /// Value type holding one requirement per button; Undefined in any member leaves that button
    /// free in PGamePadState.Equals.
    /// </summary>
    public struct PGamePadButtons
    {
        public PButtonState A;
        public PButtonState B;
        public PButtonState Back;
        public PButtonState LeftShoulder;
        public PButtonState LeftStick;
        public PButtonState RightShoulder;
        public PButtonState RightStick;
        public PButtonState Start;
        public PButtonState X;
        public PButtonState Y;

        public override int GetHashCode()
        {
            // XOR of the ten button hashes, so the result does not depend on the order they are
            // combined in.
            return A.GetHashCode() ^
                B.GetHashCode() ^
                Back.GetHashCode() ^
                LeftShoulder.GetHashCode() ^
                LeftStick.GetHashCode() ^
                RightShoulder.GetHashCode() ^
                RightStick.GetHashCode() ^
                Start.GetHashCode() ^
                X.GetHashCode() ^
                Y.GetHashCode();
        }

    }
}
