/*
 * Holds left and right thumbstick values; the XOR hash does not distinguish which side holds which
 * value.
 */
namespace Alrotec.XEngine.Input.Pattern
{
    public struct PGamePadThumbSticks
    {
        public PGamePadVector Left;
        public PGamePadVector Right;

        public override int GetHashCode()
        {
            return Left.GetHashCode()
                ^ Right.GetHashCode();
        }
    }
}
