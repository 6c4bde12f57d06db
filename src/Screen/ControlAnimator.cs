/*
 * Plays a timed set of keyframes on screen controls by advancing one shared clock, which runs
 * forward or backward according to Speed. Each Animate call scales the frame time by Speed, adds
 * it to the elapsed time, and passes both the step and the new total to every keyframe. Once the
 * clock leaves the range for its direction, the finished event is raised. Changing Speed or
 * calling Reset moves the clock to 0 for forward play, or to totalTime for backward play, and
 * resets every keyframe with the speed.
 */
#region Using Statements
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Alrotec.XEngine.Screen.Animation;
using Alrotec.XEngine.Screen.Controls;
#endregion

namespace Alrotec.XEngine.Screen
{
    /// <summary>
    /// Animates form controls
    /// </summary>
    public class ControlAnimator
    {
        #region Variables

        //delegate used to notify end of animation
        public delegate void ControlAnimatorNotification();
        /// <summary>
        /// The callback fires on every Animate call made after the end is reached, not only once.
        /// </summary>
        private ControlAnimatorNotification onAnimationFinished;
        /// <summary>
        /// A negative speed plays the animation backward, from totalTime down to 0.
        /// </summary>
        private float speed = 1.0f;

        #endregion

        #region Variables

        private List<ControlKeyFrame> keyFrames;
        private float elapsedTime;
        private float totalTime;

        #endregion

        #region Event

        public event ControlAnimatorNotification OnAnimationFinished
        {
            add
            {
                onAnimationFinished += value;
            }
            remove
            {
                onAnimationFinished -= value;
            }
        }

        #endregion

        #region Constructor

        public ControlAnimator(float totalTime)
        {
            keyFrames = new List<ControlKeyFrame>();
            this.totalTime = totalTime;
        }

        #endregion

        #region Methods

        public void Animate(float time)
        {
            // For example, a speed of -2 and a step of 0.016 give -0.032, so a clock starting at
            // totalTime 1.0 moves to 0.968.
            time *= speed;
            elapsedTime += time;

            //animate keyframes, also on the last call so that they reach their last frame
            foreach (ControlKeyFrame myKeyFrame in keyFrames)
                myKeyFrame.Animate(time, elapsedTime);

            // With totalTime 1 and steps of 0.4, the third call reaches 1.2 and raises the event
            // after the keyframes have received that final step.
            if (!mustAnimate())
            {
                if(onAnimationFinished != null)
                    onAnimationFinished();
            }
        }

        private bool mustAnimate()
        {
            // A speed of 0 counts as forward play, but the clock never moves, so the end is
            // reached only if totalTime is 0 or less.
            if (speed >= 0)
                return elapsedTime < totalTime;
            return elapsedTime > 0;
        }

        public void AddKeyFrame(ControlKeyFrame keyFrame)
        {
            keyFrames.Add(keyFrame);
        }

        public void AddAlphaKeyFrame(ScreenControl control, float startTime, float endTime, float startAlpha, float endAlpha)
        {
            // Each helper builds a keyframe for one control over a start-to-end time window, sets
            // its start and end values, and adds it to the list.
            AlphaKeyFrame a = new AlphaKeyFrame(control, startTime, endTime);
            a.StartAlpha = startAlpha;
            a.EndAlpha = endAlpha;
            AddKeyFrame(a);
        }

        public void AddPositionKeyFrame(ScreenControl control, float startTime, float endTime, int startX, int endX, int startY, int endY)
        {
            PositionKeyFrame p = new PositionKeyFrame(control, startTime, endTime);
            p.StartX = startX;
            p.StartY = startY;
            p.EndX = endX;
            p.EndY = endY;
            AddKeyFrame(p);
        }

        public void AddSizeKeyFrame(ScreenControl control, float startTime, float endTime, int startWidth, int endWidth, int startHeight, int endHeight)
        {
            SizeKeyFrame s = new SizeKeyFrame(control, startTime, endTime);
            s.StartWidth = startWidth;
            s.StartHeight = startHeight;
            s.EndWidth = endWidth;
            s.EndHeight = endHeight;
            AddKeyFrame(s);
        }

        public float Speed
        {
            get
            {
                return speed;
            }
            set
            {
                speed = value;
                // Setting Speed restarts the animation from the start point for the new direction.
                Reset();
            }
        }

        /// <summary>
        /// Reset elapsedTime Variable
        /// </summary>
        public void  Reset()
        {
 	        // Backward play starts from the end, so mustAnimate counts down toward 0.
 	        if(speed >= 0)
                elapsedTime = 0.0f;
            else
                elapsedTime = totalTime;

            //reset keyframes
            foreach (ControlKeyFrame myKeyFrame in keyFrames)
                myKeyFrame.Reset(speed);
        }

        #endregion
    }
}
