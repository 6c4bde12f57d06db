/*
 * Animates the AlphaFactor of a TexturedTile from startAlpha to endAlpha over the keyframe's time
 * span, at a constant rate computed when the first frame starts. Controls of any other type are
 * left unchanged.
 */
using Microsoft.Xna.Framework.Graphics;
using Alrotec.XEngine.Screen.Controls;



namespace Alrotec.XEngine.Screen.Animation
{
    public class AlphaKeyFrame : ControlKeyFrame
    {
        private float startAlpha;
        public float StartAlpha
        {
            get { return startAlpha; }
            set { startAlpha = value; }
        }
        private float endAlpha;
        public float EndAlpha
        {
            get { return endAlpha; }
            set { endAlpha = value; }
        }
        private float currentAlphaValue;
        private float _alphaIncPerSec;

        public AlphaKeyFrame(ScreenControl controlToAnimate, float startTime, float endTime)
            : base(controlToAnimate, startTime, endTime)
        {
        }

        protected override void onAnimate(float time)
        {
            // A positive time plays forward from startAlpha, otherwise backward from endAlpha.
            // Example: alpha 0 to 1 over times 0 to 2 gives a rate of 0.5, so a localElapsedTime
            // of 1 yields 0.5 in either direction.
            if (time > 0)
                currentAlphaValue = startAlpha + _alphaIncPerSec * localElapsedTime;
            else
                currentAlphaValue = endAlpha - _alphaIncPerSec * (endTime - localElapsedTime);

            if (control is TexturedTile)
                (control as TexturedTile).AlphaFactor = currentAlphaValue;
        }

        protected override void onFirstFrame()
        {
            base.onFirstFrame();
            // Equal start and end times divide by zero, which for floats gives an infinite or NaN
            // rate.
            _alphaIncPerSec = (endAlpha - startAlpha) / (endTime - startTime);
        }

        protected override void onLastFrame(float time)
        {
            base.onLastFrame(time);
            // Sets the exact end value for the direction played, so rounding in the last
            // interpolated step does not remain.
            if (time > 0)
            {                
                if (control is TexturedTile)
                    (control as TexturedTile).AlphaFactor = endAlpha;
            }
            else
            {
                if (control is TexturedTile)
                    (control as TexturedTile).AlphaFactor = startAlpha;
            }
        }
    }
}
