/*
 * Animates a screen control's width and height linearly between a start size and an end size over
 * the keyframe's time span. onFirstFrame derives per-second rates from the span, onAnimate applies
 * them to the local elapsed time, and onLastFrame snaps to the exact end size, or to the start
 * size when played in reverse.
 */
using Alrotec.XEngine.Screen.Controls;
namespace Alrotec.XEngine.Screen.Animation
{
    public class SizeKeyFrame : ControlKeyFrame
    {
        //Variables de inicio
        private int startWidth;
        private int startHeight;
        //Variables de destino
        private int endWidth;
        private int endHeight;
        //Variables movimiento
        private float _WidthIncPerSec;//Incremento por segundo a lo ancho
        private float _HeightIncPerSec;//Incremento por segundo a lo alto

        public SizeKeyFrame(ScreenControl controlToAnimate , float startTime , float endTime) :
            base(controlToAnimate , startTime , endTime)
        {
            
        }

        public int StartWidth
        {
            get { return startWidth; }
            set { startWidth = value; }
        }

        public int StartHeight
        {
            get { return startHeight; }
            set { startHeight = value; }
        }

        public int EndWidth
        {
            get { return endWidth; }
            set { endWidth = value; }
        }

        public int EndHeight
        {
            get { return endHeight; }
            set { endHeight = value; }
        }
        protected override void onAnimate(float time)
        {
            // The sign of time picks the direction; zero counts as reverse.
            if (time > 0)
            {
                // Forward: e.g. start width 100, end width 300 and times 1 to 3 give 100 per
                // second, so 0.5 s of local time yields 150.
                control.Width = startWidth + (_WidthIncPerSec * localElapsedTime);
                control.Height = startHeight + (_HeightIncPerSec * localElapsedTime);
            }
            else //Animacion inversa
            {
                float invertedLocalElapsedTime = endTime - localElapsedTime;
                control.Width = endWidth - (_WidthIncPerSec * invertedLocalElapsedTime);
                control.Height = endHeight - (_HeightIncPerSec * invertedLocalElapsedTime);
            }
        }

        protected override void onFirstFrame()
        {
            base.onFirstFrame();
            //Calculamos el incremento en de anchura y altura
            _WidthIncPerSec = (endWidth - startWidth) / (endTime - startTime);
            _HeightIncPerSec = (endHeight - startHeight) / (endTime - startTime);
        }

        protected override void onLastFrame(float time)
        {
            base.onLastFrame(time);
            if (time > 0)
            {
                // Setting the exact end size removes any rounding left by the per-frame steps.
                control.Width = endWidth;
                control.Height = endHeight;
            }
            else //Animacion inversa
            {
                control.Width = startWidth;
                control.Height = startHeight;
            }
        }
    }
}
