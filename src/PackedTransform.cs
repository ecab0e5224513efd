/*
 * Stores a transform's local position, uniform scale and Euler rotation as seven 16-bit
 * fixed-point integers, and rebuilds them into a Transform or a matrix. Pack multiplies each value
 * by its static scale factor and rounds it into a short. The Unpack overloads divide those factors
 * back out and write either local values, world values composed from a parent, or the cached
 * unpacked matrix. Equality and hashing look only at the seven shorts and ignore unpacked.
 */
using System;
using UnityEngine;

[Serializable]
public partial struct PackedTransform{
	public short posX;public short posY;public short posZ;
	public short uscale;
	public short rotX;public short rotY;public short rotZ;
	/// <summary>
	/// Cache filled only by Unpack(Matrix4x4). It is not saved and does not take part in equality.
	/// </summary>
	[NonSerialized]public Matrix4x4 unpacked;

	/// <summary>
	/// Fixed-point factors: position steps of 1/200 unit, rotation steps of 1/180 degree, scale
	/// steps of 1/100. For example, a position of 1.234 packs to 247 and unpacks to 1.235.
	/// </summary>
	public static float sQuatScale = 180.0f;
	public static float sScaleScale = 100.0f;
	public static float sPositionScale = 200.0f;
	/// <summary>
	/// The reciprocals are computed from the scales when the type is initialized, so they do not
	/// follow later changes to those fields.
	/// </summary>
	public static float sPosScaleMult = 1.0f/sPositionScale;
	public static float sQuatScaleMult = 1.0f/sQuatScale;
	public static float sScaleScaleMult = 1.0f/sScaleScale;

	public void Pack(Transform t){
		Vector3 p = t.localPosition;
		Vector3 r = t.localRotation.eulerAngles;
		// Only the x component is kept, so scale is treated as uniform.
		float s = t.localScale.x;

		// A short holds up to 32767, so a packed position must stay within about ±163.8 units on
		// each axis.
		p *= sPositionScale;
		// Angles are first rounded to a tenth of a degree and then wrapped into [-180, 180). For
		// example, 270.04 becomes 270.0, then -90, and packs as -16200.
		r *= 10.0f;
		r.x = Mathf.Round(r.x);
		r.y = Mathf.Round(r.y);
		r.z = Mathf.Round(r.z);
		r *= 0.1f;
		r.x = Mathf.Repeat(r.x+180.0f, 360.0f)-180.0f;
		r.y = Mathf.Repeat(r.y+180.0f, 360.0f)-180.0f;
		r.z = Mathf.Repeat(r.z+180.0f, 360.0f)-180.0f;
		// After wrapping, the largest magnitude is 180 × 180 = 32400, which fits in a short.
		r *= sQuatScale;
		s *= sScaleScale;

		posX = (short)Mathf.RoundToInt(p.x);
		posY = (short)Mathf.RoundToInt(p.y);
		posZ = (short)Mathf.RoundToInt(p.z);
		uscale = (short)Mathf.RoundToInt(s);
		rotX = (short)Mathf.RoundToInt(r.x);
		rotY = (short)Mathf.RoundToInt(r.y);
		rotZ = (short)Mathf.RoundToInt(r.z);
	}
	void Unpack(out Vector3 p, out Quaternion r, out float s){
		p = new Vector3((float)posX, (float)posY, (float)posZ) / sPositionScale;
		r = Quaternion.Euler(new Vector3((float)rotX, (float)rotY, (float)rotZ) / sQuatScale);
		s = (float)uscale / sScaleScale;
	}
	public void Unpack(Transform t){
		Vector3 p;
		Quaternion r;
		float s = 0.0f;
		Unpack(out p, out r, out s);
		t.localPosition = p;
		t.localRotation = r;
		t.localScale = new Vector3(s, s, s);
	}
	/// <summary>
	/// World position is the local position run through parentMtx, and rotation is parentQuat
	/// applied to the local rotation. The parent's scale multiplies the local scale, and the result
	/// is written to localScale.
	/// </summary>
	public void Unpack(Transform t, Matrix4x4 parentMtx, Quaternion parentQuat, float parentScale){
		Vector3 p = new Vector3((float)posX, (float)posY, (float)posZ);
		Vector3 r = new Vector3((float)rotX, (float)rotY, (float)rotZ);
		float s = (float)uscale;

		p /= sPositionScale;
		r /= sQuatScale;
		s /= sScaleScale;
		s *= parentScale;

		t.position = parentMtx.MultiplyPoint3x4(p);
		t.rotation = parentQuat * Quaternion.Euler(r);
		t.localScale = new Vector3(s, s, s);
	}
	public void Unpack(Matrix4x4 parent){
		float px = (float)posX * sPosScaleMult;
		float py = (float)posY * sPosScaleMult;
		float pz = (float)posZ * sPosScaleMult;
		float rx = (float)rotX * sQuatScaleMult;
		float ry = (float)rotY * sQuatScaleMult;
		float rz = (float)rotZ * sQuatScaleMult;
		float s = (float)uscale * sScaleScaleMult;

		Quaternion r = Quaternion.Euler(rx, ry, rz);
		unpacked.SetTRS(new Vector3(px,py,pz), r, new Vector3(s,s,s));
		// SetTRS builds the local matrix, and pre-multiplying by parent turns it into a
		// parent-space matrix.
		unpacked = parent * unpacked;
	}
	static bool Compare(PackedTransform a, PackedTransform b){
		return a.posX == b.posX && a.posY == b.posY && a.posZ == b.posZ && a.rotX == b.rotX && a.rotY == b.rotY && a.rotZ == b.rotZ && a.uscale == b.uscale;
	}
	public override bool Equals (object obj){
		if(obj == null) return false;
		// The type test must pass before the unboxing cast, so other types return false rather
		// than throw.
		return obj is PackedTransform && Compare((PackedTransform)obj, this);
	}
	public bool Equals (PackedTransform e){
		return Compare(e, this);
	}
	public override int GetHashCode (){
		// An XOR of the fields means equal values always share a hash. Field permutations, such as
		// swapping posX and posY, collide.
		return posX.GetHashCode() ^ posY.GetHashCode() ^ posZ.GetHashCode() ^ 
			   rotX.GetHashCode() ^ rotY.GetHashCode() ^ rotZ.GetHashCode() ^ uscale.GetHashCode();
	}
	public static bool operator == (PackedTransform a, PackedTransform b){
		return Compare(a, b);
	}
	public static bool operator != (PackedTransform a, PackedTransform b){
		return !(a == b);
	}
}
