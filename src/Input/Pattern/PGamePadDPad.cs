/*
 * Holds one button state for each direction of a gamepad's directional pad, and combines the four
 * states into a single hash with XOR.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace Alrotec.XEngine.Input.Pattern
{
    public struct PGamePadDPad
    {
        public PButtonState Down;
        public PButtonState Left;
        public PButtonState Right;
        public PButtonState Up;

        public override int GetHashCode()
        {
            // XOR does not depend on order, so two pads whose direction states are swapped produce
            // the same hash.
            return Down.GetHashCode() ^ Left.GetHashCode() ^ Right.GetHashCode() ^ Up.GetHashCode();
        }
    }
}
