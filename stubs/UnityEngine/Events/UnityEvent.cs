// Stand-in for UnityEngine.Events.UnityEvent: events whose runtime listeners are really called.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	/// <summary>
	/// Holds the runtime listeners. A copy made by Instantiate gets a fresh event without them, as in the engine.
	/// </summary>
	public abstract class UnityEventBase : IInstantiateCopy
	{
		readonly List<Delegate> mListeners = new List<Delegate>();

		public void RemoveAllListeners()
		{
			mListeners.Clear();
		}

		internal void AddDelegate(Delegate call)
		{
			if (call != null)
			{
				mListeners.Add(call);
			}
		}

		internal void RemoveDelegate(Delegate call)
		{
			mListeners.RemoveAll(d => d.Equals(call));
		}

		/// <summary>
		/// Calls each listener on a snapshot of the list, in order. A listener whose target object was destroyed is
		/// skipped; an exception is logged and the next listener still runs.
		/// </summary>
		internal void InvokeAll(Action<Delegate> call)
		{
			foreach (Delegate d in mListeners.ToArray())
			{
				Object target = d.Target as Object;
				if (!ReferenceEquals(target, null) && target == null)
				{
					continue;
				}
				try
				{
					call(d);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		object IInstantiateCopy.CopyForInstantiate()
		{
			return Activator.CreateInstance(GetType(), true);
		}
	}

	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call)
		{
			AddDelegate(call);
		}

		public void RemoveListener(UnityAction call)
		{
			RemoveDelegate(call);
		}

		public void Invoke()
		{
			InvokeAll(d => ((UnityAction)d)());
		}
	}

	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call)
		{
			AddDelegate(call);
		}

		public void RemoveListener(UnityAction<T0> call)
		{
			RemoveDelegate(call);
		}

		public void Invoke(T0 arg0)
		{
			InvokeAll(d => ((UnityAction<T0>)d)(arg0));
		}
	}
}
