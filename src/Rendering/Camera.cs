using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace Alrotec.XEngine.Rendering {
	/// <summary>
	/// The camera looks down its negative Z axis (see ViewVector), and zAxis points back toward the
	/// viewer.
	/// </summary>
	public class Camera {
		private float accumPitchDegrees;
		private float accumHeadingDegrees;

		/// <summary>
		/// Default camera fieldOfView on x axis
		/// </summary>
		public const float DEFAULT_FOVX = 90;

		/// <summary>
		/// Default distance to the camera end
		/// </summary>
		public const float DEFAULT_ZFAR = 1000;

		/// <summary>
		/// Default distance to the camera start
		/// </summary>
		public const float DEFAULT_ZNEAR = 1;

		private float fovx;
		private float znear;
		private float zfar;


		private Vector3 eye;
		private Vector3 xAxis;
		private Vector3 yAxis;
		private Vector3 zAxis;
		private Matrix viewMatrix, projMatrix;

		public Matrix ViewMatrix { get { return viewMatrix; } }
		public Matrix ProjectionMatrix { get { return projMatrix; } }

		/// <summary>
		/// Position of the camera eye
		/// </summary>
		public Vector3 EyePosition {
			get { return eye;}
			set {
				eye = value;
				UpdateViewMatrix(false);
			}
		}

		/// <summary>
		/// Camera X axis vector
		/// </summary>
		public Vector3 XAxis { get { return xAxis; } }
		/// <summary>
		/// Camera Y axis vector
		/// </summary>
		public Vector3 YAxis { get { return yAxis; } }
		/// <summary>
		/// Camera Z axis vector
		/// </summary>
		public Vector3 ZAxis { get { return zAxis; } }

		public Camera() {
			eye = new Vector3(0, 0, 0);
			xAxis = Vector3.UnitX;
			yAxis = Vector3.UnitY;
			zAxis = Vector3.UnitZ;
			int width = Engine.Instance.GraphicDeviceManager.GraphicsDevice.Viewport.Width;
			int height = Engine.Instance.GraphicDeviceManager.GraphicsDevice.Viewport.Height;
			// The aspect ratio is read from the viewport once, at construction.
			float aspect = width / (float)height;
			this.Perspective(DEFAULT_FOVX, aspect, DEFAULT_ZNEAR, DEFAULT_ZFAR);
			// Identity matches the starting eye at the origin looking down -Z, and it stays until
			// LookAt or EyePosition changes it.
			viewMatrix = Matrix.Identity;
		}

		/// <summary>
		/// Return the camera view vector
		/// </summary>
		public Vector3 ViewVector {
			get { return  Vector3.Negate(zAxis);}
		}


		/// <summary>
		/// Setup perspective projection matrix
		/// </summary>
		/// <param name="fovx">the field of view on x axis, ie. 90</param>
		/// <param name="aspect">the aspect ratio, ie. 4/3</param>
		/// <param name="znear">distance to view start, ie., 1</param>
		/// <param name="zfar">distance to view end, ie. 1000</param>
		public void Perspective(float fovx, float aspect, float znear, float zfar) {

			this.fovx = fovx;
			this.znear = znear;
			this.zfar = zfar;

			// fovx is horizontal and the vertical angle is derived from it. With fovx 90 and
			// aspect 4/3: xScale 1, yScale 0.75, fovy ≈ 73.7°, a ≈ 1.333, and f = xScale = 1.
			float xScale = 1.0f / (float)System.Math.Tan(MathHelper.ToRadians(fovx) / 2);
			float yScale = 1.0f / aspect;
			float fovy = 2 * (float)System.Math.Atan(yScale / xScale);

			float a = 1.0f / (float)System.Math.Tan(0.5f * fovy);
			float f = a * yScale;

			projMatrix.M11 = f;
			projMatrix.M12 = 0f;
			projMatrix.M13 = 0f;
			projMatrix.M14 = 0f;

			projMatrix.M21 = 0f;
			projMatrix.M22 = a;
			projMatrix.M23 = 0f;
			projMatrix.M24 = 0f;

			projMatrix.M31 = 0f;
			projMatrix.M32 = 0f;
			// After the divide, near maps to -1 and far to +1. With znear 1 and zfar 1000: M33 ≈
			// -1.002 and M43 ≈ -2.002.
			projMatrix.M33 = (zfar + znear) / (znear - zfar);
			projMatrix.M34 = -1f;

			projMatrix.M41 = 0f;
			projMatrix.M42 = 0f;
			projMatrix.M43 = (2 * zfar * znear) / (znear - zfar);
			projMatrix.M44 = 0f;
		}

		/// <summary>
		/// LookAt an specific poitn in space
		/// </summary>
		/// <param name="eyePosition">The position of the eye</param>
		/// <param name="at">Where to look at</param>
		/// <param name="up">The vector to be considered as UP</param>
		public void LookAt(Vector3 eyePosition, Vector3 at, Vector3 up) {
			eye = eyePosition;

			// zAxis points from the target to the eye. If at equals eye, or up is parallel to that
			// direction, a zero vector gets normalized and the axes become NaN.
			zAxis = eye - at;
			zAxis.Normalize();
			Vector3.Cross(ref up, ref zAxis, out xAxis);
			xAxis.Normalize();
			Vector3.Cross(ref zAxis, ref xAxis, out yAxis);
			yAxis.Normalize();
			xAxis.Normalize();
			viewMatrix.M11 = xAxis.X; viewMatrix.M21 = xAxis.Y; viewMatrix.M31 = xAxis.Z;
			// Each translation term is minus the dot product of that axis with the eye, which
			// moves the eye to the origin.
			Vector3.Dot(ref xAxis, ref eye, out viewMatrix.M41); viewMatrix.M41 = -viewMatrix.M41;
			viewMatrix.M12 = yAxis.X; viewMatrix.M22 = yAxis.Y; viewMatrix.M32 = yAxis.Z;
			Vector3.Dot(ref yAxis, ref eye, out viewMatrix.M42); viewMatrix.M42 = -viewMatrix.M42;
			viewMatrix.M13 = zAxis.X; viewMatrix.M23 = zAxis.Y; viewMatrix.M33 = zAxis.Z;
			Vector3.Dot(ref zAxis, ref eye, out viewMatrix.M43); viewMatrix.M43 = -viewMatrix.M43;
			viewMatrix.M14 = 0f; viewMatrix.M24 = 0f; viewMatrix.M34 = 0f; viewMatrix.M44 = 1f;
			// Pitch and heading are recovered from the new matrix so that Rotate's clamp continues
			// from this orientation.
			accumPitchDegrees = MathHelper.ToDegrees((float)-System.Math.Asin(viewMatrix.M23));
			accumHeadingDegrees = MathHelper.ToDegrees((float)-System.Math.Atan2(viewMatrix.M13, viewMatrix.M33));
		}

		/// <summary>
		/// Update view matrix using changed axis
		/// </summary>
		/// <param name="orthogonalize"></param>
		private void UpdateViewMatrix(bool orthogonalize) {
			// zAxis is kept as the reference and y then x are rebuilt from it, which removes the
			// drift left by repeated rotations.
			if (orthogonalize) {
				zAxis.Normalize();
				Vector3.Cross(ref zAxis, ref xAxis, out yAxis);
				yAxis.Normalize();
				Vector3.Cross(ref yAxis, ref zAxis, out xAxis);
				xAxis.Normalize();
			}

			viewMatrix.M11 = xAxis.X; viewMatrix.M21 = xAxis.Y; viewMatrix.M31 = xAxis.Z;
			Vector3.Dot(ref xAxis, ref eye, out viewMatrix.M41); viewMatrix.M41 = -viewMatrix.M41;
			viewMatrix.M12 = yAxis.X; viewMatrix.M22 = yAxis.Y; viewMatrix.M32 = yAxis.Z;
			Vector3.Dot(ref yAxis, ref eye, out viewMatrix.M42); viewMatrix.M42 = -viewMatrix.M42;
			viewMatrix.M13 = zAxis.X; viewMatrix.M23 = zAxis.Y; viewMatrix.M33 = zAxis.Z;
			Vector3.Dot(ref zAxis, ref eye, out viewMatrix.M43); viewMatrix.M43 = -viewMatrix.M43;
			viewMatrix.M14 = 0f; viewMatrix.M24 = 0f; viewMatrix.M34 = 0f; viewMatrix.M44 = 1f;
		}

		/// <summary>
		/// Rolate the camera
		/// </summary>
		/// <param name="head">the heading</param>
		/// <param name="pitch">the pitch</param>
		private void Rotate(float head, float pitch) {
			// Accumulate and clamp the accumulated heading
			// (we want unlimited left/right look, but limited up/down look)
			accumPitchDegrees += pitch;
			// Pitch is clamped to ±90 by trimming this call's pitch to what is left. With 80
			// accumulated and 15 requested, the total would be 95, so the pitch becomes 10 and the
			// total 90.
			if (accumPitchDegrees > 90.0f) {
				// If we've gone over the top, adjust pitch by the accumulated value
				pitch = 90.0f - (accumPitchDegrees - pitch);
				accumPitchDegrees = 90.0f;
			}
			if (accumPitchDegrees < -90.0f) {
				// If we've gone over the top, adjust pitch by the accumulated value
				pitch = -90.0f - (accumPitchDegrees - pitch);
				accumPitchDegrees = -90.0f;
			}
			accumHeadingDegrees += head;
			// A single wrap only: heading stays within ±360 as long as one call turns less than
			// 360 degrees.
			if (accumHeadingDegrees > 360.0f)
				accumHeadingDegrees -= 360.0f;
			if (accumHeadingDegrees < -360.0f)
				accumHeadingDegrees += 360.0f;

			// Build a rotation matrix
			Matrix rot;

			// Heading is given around the global Y axis
			if (head != 0.0f) {
				// Heading turns about the world Y axis and pitch about the camera's own X axis, so
				// no roll builds up.
				rot = Matrix.CreateFromAxisAngle(Vector3.UnitY, MathHelper.ToRadians(head));
				xAxis = Vector3.Transform(xAxis, rot);
				zAxis = Vector3.Transform(zAxis, rot);
			}

			// Pitch is given around the local X axis
			if (pitch != 0.0f) {
				rot = Matrix.CreateFromAxisAngle(xAxis, MathHelper.ToRadians(pitch));
				yAxis = Vector3.Transform(yAxis, rot);
				zAxis = Vector3.Transform(zAxis, rot);
			}

			// Update vectors
			UpdateViewMatrix(true);
		}

		/// <summary>
		/// A simple first person camera test
		/// </summary>
		/// <param name="gamePad"></param>
		public void DebugFPSUpdate(GamePadState gamePad) {
			// Stick values in -1..1 become up to 1 degree per call, so the turn speed depends on
			// the call rate. X is negated so that pushing right turns right.
			Rotate(gamePad.ThumbSticks.Left.X * -1, gamePad.ThumbSticks.Left.Y);
			EyePosition += Vector3.Multiply(ViewVector, gamePad.ThumbSticks.Right.Y * 4) +
				Vector3.Multiply(XAxis, gamePad.ThumbSticks.Right.X * 4);

			if (gamePad.DPad.Up == ButtonState.Pressed) {
				EyePosition += Vector3.Multiply(YAxis, 4);
			}
			if (gamePad.DPad.Down == ButtonState.Pressed) {
				EyePosition += Vector3.Multiply(YAxis, -4);
			}
			UpdateViewMatrix(false);
			if (gamePad.Buttons.RightShoulder == ButtonState.Pressed) {
				// The right shoulder snaps the view to the world origin.
				LookAt(EyePosition, new Vector3(0, 0, 0), Vector3.UnitY);
			}
		}
	}
}
