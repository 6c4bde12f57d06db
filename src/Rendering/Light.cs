/*
 * Models a light as a camera-like frame: an eye position plus three axes from which a view matrix
 * is built. LookAt sets all three axes from a target and an up vector, builds the matrix, and
 * derives the accumulated pitch and heading that Rotate later advances and clamps. Setting
 * EyePosition only rebuilds the matrix from the current axes. Rotate turns the axes and
 * re-orthogonalizes them before rebuilding. DebugFPSUpdate drives position and rotation from a
 * gamepad, and the diffuse and specular colours are plain stored values.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Microsoft.Xna.Framework.Input;

namespace Alrotec.XEngine.Rendering
{
    public class Light
    {
        #region Variables

        private Vector3 eye;
        private Vector3 xAxis;
        private Vector3 yAxis;
        private Vector3 zAxis;
        private Matrix viewMatrix;

        /// <summary>
        /// Both colours default to white at full alpha.
        /// </summary>
        private Vector4 diffuseColor = Vector4.One;
        private Vector4 specularColor = Vector4.One;

        /// <summary>
        /// Pitch is kept within [-90, 90] degrees by Rotate; heading is wrapped by 360 when it
        /// passes ±360.
        /// </summary>
        private float accumPitchDegrees;
        private float accumHeadingDegrees;

        #endregion

        #region Properties

        public Matrix ViewMatrix
        {
            get { return viewMatrix; }
        }

        public Vector3 EyePosition
        {
            get { return eye; }
            set
            {
                eye = value;
                UpdateViewMatrix(false);
            }
        }

        public Vector4 DiffuseColor
        {
            get { return diffuseColor; }
            set { diffuseColor = value; }
        }

        public Vector4 SpecularColor
        {
            get { return specularColor; }
            set { specularColor = value; }
        }

        /// <summary>
        /// Axis X of the light (left Axis)
        /// </summary>
        public Vector3 XAxis
        {
            get { return xAxis; }
        }

        /// <summary>
        /// Axis Y of the light (Up Axis)
        /// </summary>
        public Vector3 YAxis
        {
            get { return yAxis; }
        }

        /// <summary>
        /// Axis Z of the light (Direction)
        /// </summary>
        public Vector3 ZAxis
        {
            get { return zAxis; }
        }


        public Vector3 ViewVector
        {
            // zAxis points from the target back to the eye, so its negation points toward where
            // the light looks.
            get { return Vector3.Negate(zAxis); }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// default constructor
        /// </summary>
        public Light()
        {
            // The axes are set here but viewMatrix is not built, so ViewMatrix stays all zero
            // until LookAt, the EyePosition setter or a rotation runs.
            eye = new Vector3(0, 0, 0);
            xAxis = Vector3.UnitX;
            yAxis = Vector3.UnitY;
            zAxis = Vector3.UnitZ;
        }
        #endregion

        #region Methods

        public void LookAt(Vector3 eyePosition, Vector3 at, Vector3 up)
        {
            eye = eyePosition;

            zAxis = eye - at;
            zAxis.Normalize();

            // x = up × z and then y = z × x give a right-handed orthonormal frame even when up is
            // not perpendicular to the view direction.
            Vector3.Cross(ref up, ref zAxis, out xAxis);
            xAxis.Normalize();

            Vector3.Cross(ref zAxis, ref xAxis, out yAxis);
            yAxis.Normalize();

            xAxis.Normalize();

            // The axes fill the columns of the rotation part and row 4 holds minus each axis
            // dotted with the eye, which is the layout Matrix.CreateLookAt produces; for an eye at
            // (0,0,10) looking at the origin with up Y, z=(0,0,1), x=(1,0,0), y=(0,1,0) and
            // M43=-10.
            viewMatrix.M11 = xAxis.X;
            viewMatrix.M21 = xAxis.Y;
            viewMatrix.M31 = xAxis.Z;

            Vector3.Dot(ref xAxis, ref eye, out viewMatrix.M41);
            viewMatrix.M41 = -viewMatrix.M41;

            viewMatrix.M12 = yAxis.X;
            viewMatrix.M22 = yAxis.Y;
            viewMatrix.M32 = yAxis.Z;

            Vector3.Dot(ref yAxis, ref eye, out viewMatrix.M42);
            viewMatrix.M42 = -viewMatrix.M42;

            viewMatrix.M13 = zAxis.X;
            viewMatrix.M23 = zAxis.Y;
            viewMatrix.M33 = zAxis.Z;

            Vector3.Dot(ref zAxis, ref eye, out viewMatrix.M43);
            viewMatrix.M43 = -viewMatrix.M43;

            viewMatrix.M14 = 0;
            viewMatrix.M24 = 0;
            viewMatrix.M34 = 0;
            viewMatrix.M44 = 1;

            // M23 and M13/M33 are the components of zAxis, so pitch is -asin(z.Y) and heading is
            // -atan2(z.X, z.Z); an eye at (10,0,0) looking at the origin gives z=(1,0,0), pitch 0
            // and heading -90.
            accumPitchDegrees = MathHelper.ToDegrees((float)-Math.Asin(viewMatrix.M23));
            accumHeadingDegrees = MathHelper.ToDegrees((float)-Math.Atan2(viewMatrix.M13, viewMatrix.M33));
        }

        /// <summary>
        /// With orthogonalize set, y is rebuilt from z and x, and then x from y and z, which
        /// removes drift left by repeated rotations; without it the current axes are used as they
        /// are.
        /// </summary>
        private void UpdateViewMatrix(bool orthogonalize)
        {
            if (orthogonalize)
            {
                zAxis.Normalize();

                Vector3.Cross(ref zAxis, ref xAxis, out yAxis);
                yAxis.Normalize();

                Vector3.Cross(ref yAxis, ref zAxis, out xAxis);
                xAxis.Normalize();
            }

            viewMatrix.M11 = xAxis.X;
            viewMatrix.M21 = xAxis.Y;
            viewMatrix.M31 = xAxis.Z;

            Vector3.Dot(ref xAxis, ref eye, out viewMatrix.M41);
            viewMatrix.M41 = -viewMatrix.M41;

            viewMatrix.M12 = yAxis.X;
            viewMatrix.M22 = yAxis.Y;
            viewMatrix.M32 = yAxis.Z;

            Vector3.Dot(ref yAxis, ref eye, out viewMatrix.M42);
            viewMatrix.M42 = -viewMatrix.M42;

            viewMatrix.M13 = zAxis.X;
            viewMatrix.M23 = zAxis.Y;
            viewMatrix.M33 = zAxis.Z;

            Vector3.Dot(ref zAxis, ref eye, out viewMatrix.M43);
            viewMatrix.M43 = -viewMatrix.M43;

            viewMatrix.M14 = 0;
            viewMatrix.M24 = 0;
            viewMatrix.M34 = 0;
            viewMatrix.M44 = 1;
        }

        private void Rotate(float head, float pitch)
        {
            accumPitchDegrees += pitch;

            //if: the pitch goes beyond the 90-180-270-360 limits, adjust pitch to stay in these ranges
            if (accumPitchDegrees > 90.0f)
            {
                // Only the part that reaches the limit is applied: with accumulated pitch at 80
                // and a step of 20, the sum of 100 becomes a step of 10 and the total is held at
                // 90.
                pitch = 90.0f - (accumPitchDegrees - pitch);
                accumPitchDegrees = 90.0f;
            }

            if (accumPitchDegrees < -90.0f)
            {
                pitch = -90.0f - (accumPitchDegrees - pitch);
                accumPitchDegrees = -90.0f;
            }

            accumHeadingDegrees += head;

            //if: heading goes beyond the 90-180-270-360, adjust to stay in range
            if (accumHeadingDegrees > 360.0f)
            {
                // For example, 370 wraps to 10. A single step larger than 360 can leave the value
                // beyond the range after one wrap.
                accumHeadingDegrees -= 360.0f;
            }

            if (accumHeadingDegrees < -360.0f)
            {
                accumHeadingDegrees += 360.0f;
            }

            if (head != 0.0f)
            {
                // Heading turns around world Y, so yAxis is not rotated here; the orthogonalize
                // pass recomputes it from z and x.
                Matrix matrix = Matrix.CreateFromAxisAngle(Vector3.UnitY, MathHelper.ToRadians(head));

                xAxis = Vector3.Transform(xAxis, matrix);
                zAxis = Vector3.Transform(zAxis, matrix);
            }

            if (pitch != 0.0f)
            {
                // Pitch turns around the light's own x axis, which has already been turned by the
                // heading step.
                Matrix matrix = Matrix.CreateFromAxisAngle(xAxis, MathHelper.ToRadians(pitch));

                yAxis = Vector3.Transform(yAxis, matrix);
                zAxis = Vector3.Transform(zAxis, matrix);
            }

            UpdateViewMatrix(true);
        }

        //temporal, debug
        public void DebugFPSUpdate(GamePadState gamePad)
        {
            // The left stick's X is negated before being used as heading and its Y is used as
            // pitch; Rotate already rebuilds the matrix.
            Rotate(gamePad.ThumbSticks.Left.X * -1.0f, gamePad.ThumbSticks.Left.Y);

            // The right stick moves along the look direction and the x axis at up to 4 units per
            // call for full deflection; each EyePosition assignment rebuilds the matrix.
            EyePosition += Vector3.Multiply(ViewVector, gamePad.ThumbSticks.Right.Y * 4) + Vector3.Multiply(XAxis, gamePad.ThumbSticks.Right.X * 4);

            if (gamePad.DPad.Up == ButtonState.Pressed)
                EyePosition += Vector3.Multiply(YAxis, 4);

            if (gamePad.DPad.Down == ButtonState.Pressed)
                EyePosition += Vector3.Multiply(YAxis, -4);

            UpdateViewMatrix(false);

            if (gamePad.Buttons.RightShoulder == ButtonState.Pressed)
            {
                // The right shoulder re-aims the light at the origin with world up, which resets
                // its axes and its accumulated angles.
                LookAt(EyePosition, new Vector3(0, 0, 0), Vector3.UnitY);
            }
        }


        #endregion
    }
}
