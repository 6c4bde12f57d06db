/*
 * Moves a control in a straight line between a start and an end position across its keyframe's
 * time window, forward or backward. The base class calls onFirstFrame once to work out the
 * movement rates, onAnimate on each frame inside the window, and onLastFrame once the window is
 * left, which snaps the control to the end point going forward or the start point going backward.
 */
using Alrotec.XEngine.Screen.Controls;


namespace Alrotec.XEngine.Screen.Animation {
	/// <summary>
	/// A keyframe to animate a control position
	/// </summary>
	public class PositionKeyFrame : ControlKeyFrame {
		private int startX;
		private int startY;
		private int endX;
		private int endY;

		public PositionKeyFrame(ScreenControl controlToAnimate, float startTime, float endTime) : base(controlToAnimate, startTime, endTime) {
		}

		public int StartX { get { return startX; } set { startX = value; } }
		public int StartY { get { return startY; } set { startY = value; } }

		public int EndX { get { return endX; } set { endX = value; } }
		public int EndY { get { return endY; } set { endY = value; } }

		/// <summary>
		/// The sign of time picks the direction. Going forward, the offset grows from the start
		/// point. Going backward, localElapsedTime starts at endTime and t measures the distance
		/// back from the end point. Each offset is cut to an integer.
		/// </summary>
		protected override void onAnimate(float time) {

			if (time > 0) {
				control.X = startX + (int)(_XIncPerSec * (localElapsedTime));
				control.Y = startY + (int)(_YIncPerSec * (localElapsedTime));
			}
			else {
				float t = endTime - localElapsedTime;
				control.X = endX - (int)(_XIncPerSec * (t));
				control.Y = endY - (int)(_YIncPerSec * (t));
			}
		}
		private float _XIncPerSec;
		private float _YIncPerSec;

		protected override void onFirstFrame() {
			base.onFirstFrame();

			// With startX 0, endX 100, startTime 1 and endTime 3, the rate is 100 / 2 = 50 per
			// time unit.
			_XIncPerSec = (endX - startX) / (endTime - startTime);
			_YIncPerSec = (endY - startY) / (endTime - startTime);
		}

		protected override void onLastFrame(float time) {
			base.onLastFrame(time);
			if (time > 0) {
				control.X = endX;
				control.Y = endY;
			}
			else {
				control.X = startX;
				control.Y = startY;
			}
		}
	}
}
