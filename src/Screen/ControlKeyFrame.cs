using Alrotec.XEngine.Screen.Controls;


namespace Alrotec.XEngine.Screen {
	/// <summary>
	/// A keyframe to animate a control, each keyframe is used to create a control animation (position, alpha, size, etc)
	/// </summary>
	public abstract class ControlKeyFrame {
		protected ScreenControl control;
		protected float startTime;
		protected float endTime;
		private bool animatedOnce;
		protected float localElapsedTime;

		public ScreenControl Control { get { return control; } }
		public float StartTime { get { return startTime; } }
		public float EndTime { get { return endTime; } }

		public ControlKeyFrame(ScreenControl controlToAnimate, float startTime, float endTime) {
			control = controlToAnimate;
			this.startTime = startTime;
			this.endTime = endTime;
		}

		/// <summary>
		/// Reset thei keyframe to be replayed
		/// </summary>
		/// <param name="speed"></param>
		public void Reset(float speed) {
			// Clearing this lets onFirstFrame fire again on replay.
			animatedOnce = false;
			if (speed < 0) {
				// Reverse playback runs the local clock down from endTime.
				localElapsedTime = endTime;
			}
			else {
				localElapsedTime = 0;
			}
		}

		/// <summary>
		/// Animate the control
		/// </summary>
		/// <param name="time">The time elapsed for this frame</param>
		/// <param name="totalTime">The total animation time</param>
		public void Animate(float time, float totalTime) {
			// Bounds are strict, so a tick landing exactly on startTime or endTime counts as
			// outside the window.
			if (totalTime > startTime && totalTime < endTime) {
				// The clock advances before onAnimate, so the first animated tick already includes
				// its own time.
				localElapsedTime += time;
				if (!animatedOnce) {
					animatedOnce = true;
					// Runs before onAnimate so subclasses can prepare values it relies on.
					onFirstFrame();
				}
				onAnimate(time);
			}
			else {
				// Fires once on leaving the window in either direction, and only if the frame was
				// active.
				if (animatedOnce) {
					animatedOnce = false;
					onLastFrame(time);
				}
			}
		}

		protected abstract void onAnimate(float time);

		/// <summary>
		/// Triggered only once on the first frame of animation
		/// </summary>
		protected virtual void onFirstFrame() {
		}

		/// <summary>
		/// Triggered only once when a reverse animation has stutdown (reach this key frame by backward animating)
		/// </summary>
		/// <param name="time"></param>
		protected virtual void onLastFrame(float time) {
		}
	}
}
