// Stand-in for UnityEngine.Transform and RectTransform: parenting and real local-to-world transforms.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform mParent;
		internal List<Transform> mChildren = new List<Transform>();
		Vector3 mLocalPosition = Vector3.zero;
		Quaternion mLocalRotation = Quaternion.identity;
		Vector3 mLocalScale = Vector3.one;

		internal Transform()
		{
		}

		internal void CopyFrom(Transform other)
		{
			mGameObject = other.mGameObject;
			mParent = other.mParent;
			mChildren = other.mChildren;
			mLocalPosition = other.mLocalPosition;
			mLocalRotation = other.mLocalRotation;
			mLocalScale = other.mLocalScale;
			if (mParent != null)
			{
				mParent.mChildren[mParent.mChildren.IndexOf(other)] = this;
			}
			foreach (Transform child in mChildren)
			{
				child.mParent = this;
			}
		}

		internal override void ResetForCopy()
		{
			mParent = null;
			mChildren = new List<Transform>();
		}

		// Hierarchy

		public Transform parent
		{
			get { return mParent; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.mParent != null)
				{
					t = t.mParent;
				}
				return t;
			}
		}

		public int childCount { get { return mChildren.Count; } }

		public Transform GetChild(int index)
		{
			// An index out of range throws ArgumentOutOfRangeException from the list here, where
			// Unity throws a UnityException saying the child is out of bounds.
			return mChildren[index];
		}

		public void SetParent(Transform p)
		{
			SetParent(p, true);
		}

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == mParent)
			{
				return;
			}
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			bool ddol = root.mGameObject.mDontDestroyOnLoad;
			SetParentRaw(p);
			if (p == null)
			{
				mGameObject.mDontDestroyOnLoad = ddol;
			}
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = mParent != null ? mParent.lossyScale : Vector3.one;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			mGameObject.ActivateTree(null);
		}

		static float Div(float a, float b)
		{
			return b == 0f ? a : a / b;
		}

		internal void SetParentRaw(Transform p)
		{
			if (mParent != null)
			{
				mParent.mChildren.Remove(this);
			}
			mParent = p;
			if (p != null)
			{
				p.mChildren.Add(this);
			}
		}

		public void SetSiblingIndex(int index)
		{
			if (mParent != null)
			{
				mParent.mChildren.Remove(this);
				mParent.mChildren.Insert(Mathf.Clamp(index, 0, mParent.mChildren.Count), this);
			}
		}


		internal Transform FindDirectChild(string childName)
		{
			foreach (Transform child in mChildren)
			{
				if (child.mGameObject.name == childName)
				{
					return child;
				}
			}
			return null;
		}

		/// <summary>Finds a child by name or by path ("a/b"), inactive ones included.</summary>
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				t = t.FindDirectChild(part);
				if (t == null)
				{
					return null;
				}
			}
			return t;
		}

		public Transform FindChild(string path)
		{
			return Find(path);
		}

		public bool IsChildOf(Transform p)
		{
			for (Transform t = this; t != null; t = t.mParent)
			{
				if (t == p)
				{
					return true;
				}
			}
			return false;
		}

		public IEnumerator GetEnumerator()
		{
			return mChildren.ToArray().GetEnumerator();
		}

		// Local values

		public Vector3 localPosition
		{
			get { return mLocalPosition; }
			set { mLocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return mLocalRotation; }
			set { mLocalRotation = value; }
		}

		public Vector3 localScale
		{
			get { return mLocalScale; }
			set { mLocalScale = value; }
		}

		// World values

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.identity;
				local.SetTRS(mLocalPosition, mLocalRotation, mLocalScale);
				return mParent != null ? mParent.localToWorldMatrix * local : local;
			}
		}

		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		public Vector3 position
		{
			get { return mParent != null ? mParent.localToWorldMatrix.MultiplyPoint3x4(mLocalPosition) : mLocalPosition; }
			set { mLocalPosition = mParent != null ? mParent.worldToLocalMatrix.MultiplyPoint3x4(value) : value; }
		}

		public Quaternion rotation
		{
			get { return mParent != null ? mParent.rotation * mLocalRotation : mLocalRotation; }
			set { mLocalRotation = mParent != null ? Inverse(mParent.rotation) * value : value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			get
			{
				Vector3 s = mLocalScale;
				for (Transform t = mParent; t != null; t = t.mParent)
				{
					s = Vector3.Scale(s, t.mLocalScale);
				}
				return s;
			}
		}

		static Quaternion Inverse(Quaternion q)
		{
			return new Quaternion(-q.x, -q.y, -q.z, q.w);
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			return worldToLocalMatrix.MultiplyPoint3x4(p);
		}

		public void Rotate(Vector3 eulers)
		{
			mLocalRotation = mLocalRotation * Quaternion.Euler(eulers);
		}

		public void Rotate(float x, float y, float z)
		{
			Rotate(new Vector3(x, y, z));
		}

		public void LookAt(Transform target)
		{
			LookAt(target.position);
		}

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude > 0f)
			{
				rotation = Quaternion.LookRotation(dir);
			}
		}
	}

	public class RectTransform : Transform
	{
		public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }
		public enum Axis { Horizontal = 0, Vertical = 1 }

		public Vector2 anchoredPosition { get; set; }
		public Vector2 sizeDelta { get; set; }
		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

		internal RectTransform()
		{
		}

		/// <summary>The rectangle in local space, from the size and the pivot (layout is not computed).</summary>
		public Rect rect
		{
			get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); }
		}

		public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
		{
			bool horizontal = edge == Edge.Left || edge == Edge.Right;
			Vector2 s = sizeDelta;
			Vector2 p = anchoredPosition;
			if (horizontal)
			{
				s.x = size;
				p.x = edge == Edge.Left ? inset + size * pivot.x : -inset - size * (1f - pivot.x);
			}
			else
			{
				s.y = size;
				p.y = edge == Edge.Bottom ? inset + size * pivot.y : -inset - size * (1f - pivot.y);
			}
			// Anchors are left as they are here, whereas Unity also sets the anchors to the chosen
			// parent edge, so its inset is always measured from that edge.
			sizeDelta = s;
			anchoredPosition = p;
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			Vector2 s = sizeDelta;
			if (axis == Axis.Horizontal)
			{
				s.x = size;
			}
			else
			{
				s.y = size;
			}
			// The size goes straight into sizeDelta here; Unity subtracts the parent's size times
			// (anchorMax minus anchorMin), so the two agree only when the anchors on that axis
			// coincide. Example: with anchors 0 to 1 in a parent 200 wide, a size of 50 gives
			// Unity a sizeDelta of -150 but gives 50 here.
			sizeDelta = s;
		}
	}
}
