// Stand-in for UnityEngine.Matrix4x4: the engine's 4x4 matrix maths (column vectors: M * v), for the game's calls.
using System;

namespace UnityEngine
{
	public struct Matrix4x4 : IEquatable<Matrix4x4>
	{
		public float m00, m10, m20, m30;
		public float m01, m11, m21, m31;
		public float m02, m12, m22, m32;
		public float m03, m13, m23, m33;

		public static Matrix4x4 zero { get { return new Matrix4x4(); } }

		public static Matrix4x4 identity
		{
			get
			{
				Matrix4x4 m = new Matrix4x4();
				m.m00 = 1f;
				m.m11 = 1f;
				m.m22 = 1f;
				m.m33 = 1f;
				return m;
			}
		}

		public Vector4 GetRow(int index)
		{
			switch (index)
			{
				case 0: return new Vector4(m00, m01, m02, m03);
				case 1: return new Vector4(m10, m11, m12, m13);
				case 2: return new Vector4(m20, m21, m22, m23);
				case 3: return new Vector4(m30, m31, m32, m33);
				default: throw new IndexOutOfRangeException("Invalid row index!");
			}
		}

		public void SetRow(int index, Vector4 row)
		{
			switch (index)
			{
				case 0: m00 = row.x; m01 = row.y; m02 = row.z; m03 = row.w; break;
				case 1: m10 = row.x; m11 = row.y; m12 = row.z; m13 = row.w; break;
				case 2: m20 = row.x; m21 = row.y; m22 = row.z; m23 = row.w; break;
				case 3: m30 = row.x; m31 = row.y; m32 = row.z; m33 = row.w; break;
				default: throw new IndexOutOfRangeException("Invalid row index!");
			}
		}

		/// <summary>Translation, then rotation, then scale: M = T * R * S.</summary>
		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			float x2 = q.x * 2f, y2 = q.y * 2f, z2 = q.z * 2f;
			float xx = q.x * x2, yy = q.y * y2, zz = q.z * z2;
			float xy = q.x * y2, xz = q.x * z2, yz = q.y * z2;
			float wx = q.w * x2, wy = q.w * y2, wz = q.w * z2;

			Matrix4x4 m;
			m.m00 = (1f - (yy + zz)) * s.x;
			m.m10 = (xy + wz) * s.x;
			m.m20 = (xz - wy) * s.x;
			m.m30 = 0f;
			m.m01 = (xy - wz) * s.y;
			m.m11 = (1f - (xx + zz)) * s.y;
			m.m21 = (yz + wx) * s.y;
			m.m31 = 0f;
			m.m02 = (xz + wy) * s.z;
			m.m12 = (yz - wx) * s.z;
			m.m22 = (1f - (xx + yy)) * s.z;
			m.m32 = 0f;
			m.m03 = pos.x;
			m.m13 = pos.y;
			m.m23 = pos.z;
			m.m33 = 1f;
			return m;
		}

		public void SetTRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			this = TRS(pos, q, s);
		}

		/// <summary>Transforms a position, with the perspective divide.</summary>
		public Vector3 MultiplyPoint(Vector3 point)
		{
			float x = m00 * point.x + m01 * point.y + m02 * point.z + m03;
			float y = m10 * point.x + m11 * point.y + m12 * point.z + m13;
			float z = m20 * point.x + m21 * point.y + m22 * point.z + m23;
			float w = m30 * point.x + m31 * point.y + m32 * point.z + m33;
			w = 1f / w;
			return new Vector3(x * w, y * w, z * w);
		}

		/// <summary>Transforms a position by the affine part only (no projection).</summary>
		public Vector3 MultiplyPoint3x4(Vector3 point)
		{
			return new Vector3(
				m00 * point.x + m01 * point.y + m02 * point.z + m03,
				m10 * point.x + m11 * point.y + m12 * point.z + m13,
				m20 * point.x + m21 * point.y + m22 * point.z + m23);
		}

		/// <summary>Transforms a direction (no translation).</summary>
		public Vector3 MultiplyVector(Vector3 vector)
		{
			return new Vector3(
				m00 * vector.x + m01 * vector.y + m02 * vector.z,
				m10 * vector.x + m11 * vector.y + m12 * vector.z,
				m20 * vector.x + m21 * vector.y + m22 * vector.z);
		}

		/// <summary>The general inverse; a singular matrix gives the zero matrix.</summary>
		public Matrix4x4 inverse
		{
			get
			{
				double a00 = m00, a01 = m01, a02 = m02, a03 = m03;
				double a10 = m10, a11 = m11, a12 = m12, a13 = m13;
				double a20 = m20, a21 = m21, a22 = m22, a23 = m23;
				double a30 = m30, a31 = m31, a32 = m32, a33 = m33;

				double b00 = a00 * a11 - a01 * a10;
				double b01 = a00 * a12 - a02 * a10;
				double b02 = a00 * a13 - a03 * a10;
				double b03 = a01 * a12 - a02 * a11;
				double b04 = a01 * a13 - a03 * a11;
				double b05 = a02 * a13 - a03 * a12;
				double b06 = a20 * a31 - a21 * a30;
				double b07 = a20 * a32 - a22 * a30;
				double b08 = a20 * a33 - a23 * a30;
				double b09 = a21 * a32 - a22 * a31;
				double b10 = a21 * a33 - a23 * a31;
				double b11 = a22 * a33 - a23 * a32;

				double det = b00 * b11 - b01 * b10 + b02 * b09 + b03 * b08 - b04 * b07 + b05 * b06;
				if (det == 0.0 || double.IsNaN(det))
				{
					return zero;
				}
				double inv = 1.0 / det;

				Matrix4x4 r;
				r.m00 = (float)((a11 * b11 - a12 * b10 + a13 * b09) * inv);
				r.m01 = (float)((-a01 * b11 + a02 * b10 - a03 * b09) * inv);
				r.m02 = (float)((a31 * b05 - a32 * b04 + a33 * b03) * inv);
				r.m03 = (float)((-a21 * b05 + a22 * b04 - a23 * b03) * inv);
				r.m10 = (float)((-a10 * b11 + a12 * b08 - a13 * b07) * inv);
				r.m11 = (float)((a00 * b11 - a02 * b08 + a03 * b07) * inv);
				r.m12 = (float)((-a30 * b05 + a32 * b02 - a33 * b01) * inv);
				r.m13 = (float)((a20 * b05 - a22 * b02 + a23 * b01) * inv);
				r.m20 = (float)((a10 * b10 - a11 * b08 + a13 * b06) * inv);
				r.m21 = (float)((-a00 * b10 + a01 * b08 - a03 * b06) * inv);
				r.m22 = (float)((a30 * b04 - a31 * b02 + a33 * b00) * inv);
				r.m23 = (float)((-a20 * b04 + a21 * b02 - a23 * b00) * inv);
				r.m30 = (float)((-a10 * b09 + a11 * b07 - a12 * b06) * inv);
				r.m31 = (float)((a00 * b09 - a01 * b07 + a02 * b06) * inv);
				r.m32 = (float)((-a30 * b03 + a31 * b01 - a32 * b00) * inv);
				r.m33 = (float)((a20 * b03 - a21 * b01 + a22 * b00) * inv);
				return r;
			}
		}

		public static Matrix4x4 operator *(Matrix4x4 lhs, Matrix4x4 rhs)
		{
			Matrix4x4 r;
			r.m00 = lhs.m00 * rhs.m00 + lhs.m01 * rhs.m10 + lhs.m02 * rhs.m20 + lhs.m03 * rhs.m30;
			r.m01 = lhs.m00 * rhs.m01 + lhs.m01 * rhs.m11 + lhs.m02 * rhs.m21 + lhs.m03 * rhs.m31;
			r.m02 = lhs.m00 * rhs.m02 + lhs.m01 * rhs.m12 + lhs.m02 * rhs.m22 + lhs.m03 * rhs.m32;
			r.m03 = lhs.m00 * rhs.m03 + lhs.m01 * rhs.m13 + lhs.m02 * rhs.m23 + lhs.m03 * rhs.m33;

			r.m10 = lhs.m10 * rhs.m00 + lhs.m11 * rhs.m10 + lhs.m12 * rhs.m20 + lhs.m13 * rhs.m30;
			r.m11 = lhs.m10 * rhs.m01 + lhs.m11 * rhs.m11 + lhs.m12 * rhs.m21 + lhs.m13 * rhs.m31;
			r.m12 = lhs.m10 * rhs.m02 + lhs.m11 * rhs.m12 + lhs.m12 * rhs.m22 + lhs.m13 * rhs.m32;
			r.m13 = lhs.m10 * rhs.m03 + lhs.m11 * rhs.m13 + lhs.m12 * rhs.m23 + lhs.m13 * rhs.m33;

			r.m20 = lhs.m20 * rhs.m00 + lhs.m21 * rhs.m10 + lhs.m22 * rhs.m20 + lhs.m23 * rhs.m30;
			r.m21 = lhs.m20 * rhs.m01 + lhs.m21 * rhs.m11 + lhs.m22 * rhs.m21 + lhs.m23 * rhs.m31;
			r.m22 = lhs.m20 * rhs.m02 + lhs.m21 * rhs.m12 + lhs.m22 * rhs.m22 + lhs.m23 * rhs.m32;
			r.m23 = lhs.m20 * rhs.m03 + lhs.m21 * rhs.m13 + lhs.m22 * rhs.m23 + lhs.m23 * rhs.m33;

			r.m30 = lhs.m30 * rhs.m00 + lhs.m31 * rhs.m10 + lhs.m32 * rhs.m20 + lhs.m33 * rhs.m30;
			r.m31 = lhs.m30 * rhs.m01 + lhs.m31 * rhs.m11 + lhs.m32 * rhs.m21 + lhs.m33 * rhs.m31;
			r.m32 = lhs.m30 * rhs.m02 + lhs.m31 * rhs.m12 + lhs.m32 * rhs.m22 + lhs.m33 * rhs.m32;
			r.m33 = lhs.m30 * rhs.m03 + lhs.m31 * rhs.m13 + lhs.m32 * rhs.m23 + lhs.m33 * rhs.m33;
			return r;
		}

		public static Vector4 operator *(Matrix4x4 lhs, Vector4 v)
		{
			return new Vector4(
				lhs.m00 * v.x + lhs.m01 * v.y + lhs.m02 * v.z + lhs.m03 * v.w,
				lhs.m10 * v.x + lhs.m11 * v.y + lhs.m12 * v.z + lhs.m13 * v.w,
				lhs.m20 * v.x + lhs.m21 * v.y + lhs.m22 * v.z + lhs.m23 * v.w,
				lhs.m30 * v.x + lhs.m31 * v.y + lhs.m32 * v.z + lhs.m33 * v.w);
		}

		public bool Equals(Matrix4x4 other)
		{
			return GetRow(0).Equals(other.GetRow(0)) && GetRow(1).Equals(other.GetRow(1))
				&& GetRow(2).Equals(other.GetRow(2)) && GetRow(3).Equals(other.GetRow(3));
		}

		public override bool Equals(object other)
		{
			return other is Matrix4x4 && Equals((Matrix4x4)other);
		}

		/// <summary>
		/// Hashes rows where Unity hashes columns, so the values differ from Unity's, though equal
		/// matrices still hash alike.
		/// </summary>
		public override int GetHashCode()
		{
			return GetRow(0).GetHashCode() ^ (GetRow(1).GetHashCode() << 2) ^ (GetRow(2).GetHashCode() >> 2) ^ (GetRow(3).GetHashCode() >> 1);
		}
	}
}
