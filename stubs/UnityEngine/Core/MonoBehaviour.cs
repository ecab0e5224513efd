// Stand-in for UnityEngine.MonoBehaviour: messages found by name, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal static readonly List<MonoBehaviour> sLive = new List<MonoBehaviour>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> sMessages = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		internal bool mAwoken;
		internal bool mStarted;
		internal List<Coroutine> mCoroutines = new List<Coroutine>();

		internal override void ResetForCopy()
		{
			base.ResetForCopy();
			mAwoken = false;
			mStarted = false;
			mCoroutines = new List<Coroutine>();
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}

		// Messages

		/// <summary>The most derived parameterless method of that name, at any access level, or null.</summary>
		internal static MethodInfo FindMessage(Type type, string name)
		{
			Dictionary<string, MethodInfo> byName;
			if (!sMessages.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, MethodInfo>();
				sMessages[type] = byName;
			}
			MethodInfo method;
			if (!byName.TryGetValue(name, out method))
			{
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && method == null; t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (m.Name == name && m.GetParameters().Length == 0 && !m.IsGenericMethodDefinition)
						{
							method = m;
							break;
						}
					}
				}
				byName[name] = method;
			}
			return method;
		}

		internal bool HasMessage(string name)
		{
			return FindMessage(GetType(), name) != null;
		}

		/// <summary>Calls the message if the script has it; an exception is logged and the frame goes on.</summary>
		internal void SendMessageInternal(string name)
		{
			MethodInfo method = FindMessage(GetType(), name);
			if (method == null)
			{
				return;
			}
			try
			{
				object result = method.Invoke(this, null);
				// Any message that returns IEnumerator starts a coroutine here; Unity allows this
				// for Start and a few others, not for Awake or Update.
				IEnumerator routine = result as IEnumerator;
				if (routine != null)
				{
					StartCoroutine(routine);
				}
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
		}

		// Coroutines

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return StartCoroutineNamed(routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo method = null;
			for (Type t = GetType(); t != null && method == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == methodName && m.GetParameters().Length == (value == null ? 0 : 1))
					{
						method = m;
						break;
					}
				}
			}
			if (method == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator routine = (IEnumerator)method.Invoke(this, value == null ? null : new object[] { value });
			return StartCoroutineNamed(routine, methodName);
		}

		Coroutine StartCoroutineNamed(IEnumerator routine, string methodName)
		{
			if (routine == null)
			{
				return null;
			}
			if (mGameObject == null || !mGameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + (mGameObject != null ? mGameObject.name : name) + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(this, routine, methodName);
			mCoroutines.Add(co);
			co.Step();
			return co;
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && routine.mOwner == this)
			{
				routine.Stop();
			}
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine co in mCoroutines.ToArray())
			{
				if (co.mRoot == routine)
				{
					co.Stop();
				}
			}
		}

		/// <summary>Stops only the coroutines that were started by that name, as the engine does.</summary>
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine co in mCoroutines.ToArray())
			{
				if (co.mMethodName == methodName)
				{
					co.Stop();
				}
			}
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine co in mCoroutines.ToArray())
			{
				co.Stop();
			}
		}

		// Invoke

		public void Invoke(string methodName, float time)
		{
			FramePump.ScheduleInvoke(this, methodName, time);
		}

		public void CancelInvoke(string methodName)
		{
			FramePump.CancelInvoke(this, methodName);
		}

		public void CancelInvoke()
		{
			FramePump.CancelInvoke(this, null);
		}

		public bool IsInvoking(string methodName)
		{
			return FramePump.IsInvoking(this, methodName);
		}
	}
}
