// Stand-in for UnityEngine.GameObject: the object tree, its components, activation and the messages that follow it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> sAll = new List<GameObject>();

		internal readonly List<Component> mComponents = new List<Component>();
		internal Transform mTransform;
		internal bool mDontDestroyOnLoad;
		/// <summary>A prefab loaded from Resources: outside the scene, so its tree is never active in the hierarchy and never wakes.</summary>
		internal bool mIsPrefab;
		bool mActiveSelf = true;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			mTransform = new Transform();
			mTransform.mGameObject = this;
			mComponents.Add(mTransform);
			sAll.Add(this);
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components)
			{
				AddComponent(t);
			}
		}

		GameObject(bool bare)
		{
		}

		public Transform transform { get { return mTransform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any value is kept here; Unity accepts only layers 0 to 31 and logs an error for others.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is kept here, unlike Unity, which throws when the tag is not defined in the
		/// project.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public bool activeSelf { get { return mActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (mDestroyed)
				{
					return false;
				}
				for (Transform t = mTransform; t != null; t = t.mParent)
				{
					if (!t.mGameObject.mActiveSelf || t.mGameObject.mIsPrefab)
					{
						return false;
					}
				}
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (mDestroyed || mActiveSelf == value)
			{
				return;
			}
			mActiveSelf = value;
			ActivateTree(null);
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			return Primitives.Create(type);
		}

		// Components

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		/// <summary>Adds the components that the type's RequireComponent names first, as the engine does.</summary>
		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform))
			{
				return mTransform;
			}
			if (type == typeof(RectTransform))
			{
				return SwapToRectTransform();
			}
			foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type t in new[] { required.m_Type0, required.m_Type1, required.m_Type2 })
				{
					if (t != null && GetComponent(t) == null)
					{
						AddComponent(t);
					}
				}
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.mGameObject = this;
			mComponents.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				MonoBehaviour.sLive.Add(mb);
			}
			RefreshComponent(c, activeInHierarchy);
			return c;
		}

		RectTransform SwapToRectTransform()
		{
			RectTransform rt = mTransform as RectTransform;
			if (rt != null)
			{
				return rt;
			}
			rt = new RectTransform();
			rt.CopyFrom(mTransform);
			mComponents[mComponents.IndexOf(mTransform)] = rt;
			mTransform.mDestroyed = true;
			mTransform = rt;
			return rt;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in mComponents)
			{
				if (!c.mDestroyed && c is T)
				{
					return (T)(object)c;
				}
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in mComponents)
			{
				if (!c.mDestroyed && type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component c in mComponents)
			{
				if (!c.mDestroyed && c is T)
				{
					found.Add((T)(object)c);
				}
			}
			return found.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			CollectInChildren(this, includeInactive, found);
			return found.ToArray();
		}

		static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> found)
		{
			if (!includeInactive && !go.activeInHierarchy)
			{
				return;
			}
			found.AddRange(go.GetComponents<T>());
			foreach (Transform child in go.mTransform.mChildren.ToArray())
			{
				CollectInChildren(child.mGameObject, includeInactive, found);
			}
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = mTransform; t != null; t = t.mParent)
			{
				if (!t.mGameObject.activeInHierarchy)
				{
					continue;
				}
				T c = t.mGameObject.GetComponent<T>();
				if (c != null)
				{
					return c;
				}
			}
			return default(T);
		}

		// Lookup

		/// <summary>Finds an active object by name, or by path ("a/b"); a leading '/' looks among the roots only.</summary>
		public static GameObject Find(string name)
		{
			bool rootOnly = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in sAll.ToArray())
			{
				if (go.mDestroyed || !go.activeInHierarchy || go.name != parts[0] || (rootOnly && go.mTransform.mParent != null))
				{
					continue;
				}
				Transform t = go.mTransform;
				for (int i = 1; i < parts.Length && t != null; i++)
				{
					t = t.FindDirectChild(parts[i]);
				}
				if (t != null && t.mGameObject.activeInHierarchy)
				{
					return t.mGameObject;
				}
			}
			return null;
		}

		// Lifecycle

		/// <summary>Brings every behaviour of this subtree in line with its active and enabled state.</summary>
		internal void ActivateTree(List<Component> unused)
		{
			bool active = activeInHierarchy;
			foreach (Component c in mComponents.ToArray())
			{
				RefreshComponent(c, active);
			}
			foreach (Transform child in mTransform.mChildren.ToArray())
			{
				if (!child.mGameObject.mDestroyed)
				{
					child.mGameObject.ActivateTree(null);
				}
			}
		}

		internal static void RefreshComponent(Component c, bool goActive)
		{
			if (c.mDestroyed || c.mGameObject.mDestroyed)
			{
				return;
			}
			MonoBehaviour mb = c as MonoBehaviour;
			Behaviour b = c as Behaviour;
			if (b == null)
			{
				return;
			}
			if (mb != null && goActive && !mb.mAwoken)
			{
				mb.mAwoken = true;
				mb.SendMessageInternal("Awake");
				if (c.mDestroyed || c.mGameObject.mDestroyed)
				{
					return;
				}
				goActive = c.mGameObject.activeInHierarchy;
			}
			bool shouldRun = goActive && b.mEnabled;
			if (shouldRun && !b.mRunning)
			{
				b.mRunning = true;
				if (mb != null)
				{
					mb.SendMessageInternal("OnEnable");
				}
			}
			else if (!shouldRun && b.mRunning)
			{
				b.mRunning = false;
				if (mb != null)
				{
					mb.SendMessageInternal("OnDisable");
				}
			}
			if (mb != null && !goActive)
			{
				mb.StopAllCoroutines();
			}
		}

		internal void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			Behaviour b = c as Behaviour;
			if (b != null && b.mRunning)
			{
				b.mRunning = false;
				if (mb != null)
				{
					mb.SendMessageInternal("OnDisable");
				}
			}
			if (mb != null)
			{
				mb.StopAllCoroutines();
				if (mb.mAwoken)
				{
					mb.SendMessageInternal("OnDestroy");
				}
				MonoBehaviour.sLive.Remove(mb);
			}
			c.mDestroyed = true;
			mComponents.Remove(c);
		}

		internal void DestroyGameObject()
		{
			if (mDestroyed)
			{
				return;
			}
			foreach (Transform child in mTransform.mChildren.ToArray())
			{
				child.mGameObject.DestroyGameObject();
			}
			foreach (Component c in mComponents.ToArray())
			{
				if (!(c is Transform))
				{
					DestroyComponent(c);
				}
			}
			mTransform.SetParentRaw(null);
			mTransform.mDestroyed = true;
			mDestroyed = true;
			sAll.Remove(this);
		}

		/// <summary>Copies this subtree for Instantiate, recording each original and its copy in map; nothing is woken.</summary>
		internal GameObject CloneTree(Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(true);
			copy.name = name;
			copy.layer = layer;
			copy.tag = tag;
			copy.hideFlags = hideFlags;
			copy.mActiveSelf = mActiveSelf;
			map[this] = copy;
			foreach (Component c in mComponents)
			{
				if (c.mDestroyed)
				{
					continue;
				}
				Component cc = (Component)c.CloneMemberwise();
				cc.mGameObject = copy;
				cc.ResetForCopy();
				copy.mComponents.Add(cc);
				map[c] = cc;
				if (c == mTransform)
				{
					copy.mTransform = (Transform)cc;
				}
				if (cc is MonoBehaviour)
				{
					MonoBehaviour.sLive.Add((MonoBehaviour)cc);
				}
			}
			sAll.Add(copy);
			foreach (Transform child in mTransform.mChildren)
			{
				GameObject childCopy = child.mGameObject.CloneTree(map);
				childCopy.mTransform.mParent = copy.mTransform;
				copy.mTransform.mChildren.Add(childCopy.mTransform);
			}
			return copy;
		}
	}
}
