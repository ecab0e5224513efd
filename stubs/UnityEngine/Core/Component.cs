// Stand-in for UnityEngine.Component and UnityEngine.Behaviour: what is attached to a GameObject.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject mGameObject;

		public GameObject gameObject { get { return mGameObject; } }
		public Transform transform { get { return mGameObject.transform; } }

		public string tag
		{
			get { return mGameObject.tag; }
			// Any string is taken as a tag here, unlike Unity, which throws when the tag is not
			// defined in the project.
			set { mGameObject.tag = value; }
		}

		public T GetComponent<T>()
		{
			return mGameObject.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return mGameObject.GetComponent(type);
		}

		public T[] GetComponents<T>()
		{
			return mGameObject.GetComponents<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return mGameObject.GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return mGameObject.GetComponentInChildren<T>(includeInactive);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return mGameObject.GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return mGameObject.GetComponentsInChildren<T>(includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			return mGameObject.GetComponentInParent<T>();
		}

		/// <summary>Clears the engine's own state on a copy made by Instantiate.</summary>
		internal virtual void ResetForCopy()
		{
		}
	}

	public class Behaviour : Component
	{
		internal bool mEnabled = true;
		internal bool mRunning;

		public bool enabled
		{
			get { return mEnabled; }
			set
			{
				if (mEnabled == value)
				{
					return;
				}
				mEnabled = value;
				if (mGameObject != null)
				{
					GameObject.RefreshComponent(this, mGameObject.activeInHierarchy);
				}
			}
		}

		public bool isActiveAndEnabled { get { return mRunning; } }

		internal override void ResetForCopy()
		{
			mRunning = false;
		}
	}
}
