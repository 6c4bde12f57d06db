namespace Alrotec.XEngine.Input.Pattern
{
    // The vector structure
    public struct PGamePadVector
    {
        /// <summary>
        /// Either axis may be null, leaving that axis unspecified.
        /// </summary>
        public float? X;
        public float? Y;
    }

    // Button state enumeration
    public enum PButtonState
    {
        Pressed = 1,
        Released = 0,
        Undefined = 2
    }
}
