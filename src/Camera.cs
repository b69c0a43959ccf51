/*
 * Keeps a camera as a position, a rotation quaternion, a view matrix and a projection matrix, and
 * keeps the first three consistent. The camera's right, up and direction axes are read back from
 * the view matrix columns. Every rotation or position change rewrites the translation row as minus
 * the position projected onto those axes. Assigning View works backwards to recover rot and pos.
 * The projection methods set proj and remember near and far.
 */
using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace VisControls
{
	/// <summary>
	/// Determines a world point and how to view the world
	/// </summary>
	[Serializable]
	public class Camera
	{
		//Moving camera in up/right direction
		public Vector3 ViewUp
		{
			get {return new Vector3(view.M12, view.M22, view.M32);}
		}
		public Vector3 ViewRight
		{
			get {return new Vector3(view.M11, view.M21, view.M31);}
		}
		public Vector3 ViewDir
		{
			get {return new Vector3(view.M13, view.M23, view.M33);}
		}

		public Matrix View
		{
			set
			{
				view = value;
				rot = Quaternion.RotationMatrix(view);
				// The negated translation gives the position in camera axes. Transforming it by
				// the inverse rotation, with translation cleared first, maps it back to world
				// space.
				pos = -new Vector3(view.M41, view.M42, view.M43);
				Matrix m = view;
				m.M41 = m.M42 = m.M43 = 0f;
				m.Invert();
				pos.TransformNormal(m);
			}
			get { return view; }
		}
		public Matrix Proj
		{
			set { proj = value; }
			get { return proj; }
		}

		public float Far {get {return far;}}
		public float Near {get {return near;}}

		public Vector3 YawPitchRoll
		{
			get
			{
				Vector3 yawPitchRoll = new Vector3();
				// Pitch comes from -M32. Near ±90° its cosine is about zero, so yaw and roll can't
				// be separated. Yaw is then set to 0 and roll is taken from the first column.
				yawPitchRoll.X = (float)Math.Asin(-view.M32);
				float cos = (float)Math.Cos(yawPitchRoll.X);
				if (cos > 0.0001f)
				{
					yawPitchRoll.Z = (float)Math.Atan2(view.M12, view.M22);
					yawPitchRoll.Y =(float)Math.Atan2(view.M31, view.M33);
				}
				else
				{
					yawPitchRoll.Z = (float)Math.Atan2(-view.M21, view.M11);
					yawPitchRoll.Y = 0f;
				}
				return yawPitchRoll;
			}
		}

		public Vector3 Position
		{
			set
			{
				pos = value;
				// For example, with identity rotation and pos (0,0,-5), this gives M43 = 5.
				view.M41 = -Vector3.Dot(ViewRight, pos);
				view.M42 = -Vector3.Dot(ViewUp, pos);
				view.M43 = -Vector3.Dot(ViewDir, pos);
			}
			get { return pos; }
		}
		public Quaternion Rotation
		{
			set
			{
				rot = value;
				view = Matrix.RotationQuaternion(rot);
				// Only the rotation changes here: pos is kept, and the translation is recomputed
				// from the new axes.
				view.M41 = -Vector3.Dot(ViewRight, pos);
				view.M42 = -Vector3.Dot(ViewUp, pos);
				view.M43 = -Vector3.Dot(ViewDir, pos);
			}
			get { return rot; }
		}

		private Vector3 pos = new Vector3();
		private Quaternion rot = new Quaternion();
		private Matrix view = new Matrix();
		private Matrix proj = new Matrix();
		/// <summary>
		/// These are only set by the projection methods, and reset leaves them unchanged.
		/// </summary>
		float near, far;

		public Camera()
		{
			reset();
		}

		public void reset()
		{
			pos = new Vector3(0,0,0);
			rot = Quaternion.Identity;
			view = Matrix.Identity;
			proj = Matrix.Identity;
		}

		//Flip x
		public void flip()
		{
			// Negates the right axis and its translation, mirroring x. A later rotate,
			// rotateOriented or Rotation assignment rebuilds view from rot and drops the
			// mirroring.
			view.M11 = -view.M11;
			view.M21 = -view.M21;
			view.M31 = -view.M31;
			view.M41 = -view.M41;
		}

		public void lookAt(Vector3 target, Vector3 up)
		{
			// Looks from the current pos, which is left unchanged.
			view = Matrix.LookAtLH(pos, target, up);
			rot = Quaternion.RotationMatrix(view);
		}

		//Rotation
		public void rotate(Vector3 ang)
		{
			if (ang.X != 0f)
			{
				// Each nonzero angle turns about a unit axis carried by the current rotation,
				// applied in X, Y, Z order. The matrix is rebuilt from the updated rot before each
				// step.
				Matrix mr = Matrix.RotationQuaternion(rot);
				Vector3 axis = new Vector3(1f,0f,0f);
				axis.TransformNormal(mr);
				rot *= Quaternion.RotationAxis(axis, ang.X);
			}
			if (ang.Y != 0f)
			{
				Matrix mr = Matrix.RotationQuaternion(rot);
				Vector3 axis = new Vector3(0f,1f,0f);
				axis.TransformNormal(mr);
				rot *= Quaternion.RotationAxis(axis, ang.Y);
			}
			if (ang.Z != 0f)
			{
				Matrix mr = Matrix.RotationQuaternion(rot);
				Vector3 axis = new Vector3(0f,0f,1f);
				axis.TransformNormal(mr);
				rot *= Quaternion.RotationAxis(axis, ang.Z);
			}

			view = Matrix.RotationQuaternion(rot);

			//Make view changes
			view.M41 = -Vector3.Dot(ViewRight, pos);
			view.M42 = -Vector3.Dot(ViewUp, pos);
			view.M43 = -Vector3.Dot(ViewDir, pos);
		}

		public void rotateOriented(Vector3 ang)
		{
			if (ang.X != 0f)
			{
				// Unlike rotate, the fixed unit axes are used without transforming them.
				rot *= Quaternion.RotationAxis(new Vector3(1f,0f,0f), ang.X);
			}
			if (ang.Y != 0f)
			{
				rot *= Quaternion.RotationAxis(new Vector3(0f,1f,0f), ang.Y);
			}
			if (ang.Z != 0f)
			{
				rot *= Quaternion.RotationAxis(new Vector3(0f,0f,1f), ang.Z);
			}

			view = Matrix.RotationQuaternion(rot);

			//Make view changes
			view.M41 = -Vector3.Dot(ViewRight, pos);
			view.M42 = -Vector3.Dot(ViewUp, pos);
			view.M43 = -Vector3.Dot(ViewDir, pos);
		}

		//Movement
		public void move(Vector3 dp)
		{
			Position = pos + dp;
		}

		public void moveOriented(Vector3 dp)
		{
			// For example, dp (0,0,1) moves one unit along ViewDir.
			Position = pos + dp.X*ViewRight + dp.Y*ViewUp + dp.Z*ViewDir;
		}

		//Projection
		public void perspectiveProj(float width, float height, float near, float far)
		{
			// Scales the larger side down to near. For example, 800×600 with near 1 gives a 1 ×
			// 0.75 view volume at the near plane.
			float ratio = near/(width>height?width:height);
			proj = Matrix.PerspectiveLH(width*ratio, height*ratio, near, far);
			this.near = near;
			this.far = far;
		}

		public void perspectiveProjEx(float widht, float height, float near, float far)
		{
			proj = Matrix.PerspectiveLH(widht, height, near, far);
			this.near = near;
			this.far = far;
		}

		public void perspectiveProjFov(float fovy, float aspect, float near, float far)
		{
			proj = Matrix.PerspectiveFovLH(fovy, aspect, near, far);
			this.near = near;
			this.far = far;
		}

		public void orthoProj(float widht, float height, float near, float far)
		{
			proj = Matrix.OrthoLH(widht, height, near, far);
			this.near = near;
			this.far = far;
		}
	}
}
