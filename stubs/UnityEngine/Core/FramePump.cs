// NOT an engine API: the frame pump that a host or a test calls to run the engine's frames here, where no engine runs.
// Each frame: Start, Update, Invoke calls, coroutines, the tween hook, LateUpdate, end-of-frame coroutines, scene
// loads, then the destroys that are due.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
	public static class FramePump
	{
		class Scheduled
		{
			public MonoBehaviour owner;
			public string method;
			public Object target;
			public float at;
		}

		static readonly List<Scheduled> sInvokes = new List<Scheduled>();
		static readonly List<Scheduled> sDestroys = new List<Scheduled>();
		static readonly List<Action> sEndOfFrame = new List<Action>();

		/// <summary>Raised once a frame after Update and the coroutines, before LateUpdate.</summary>
		internal static event Action Updating;

		/// <summary>Runs one frame.</summary>
		public static void RunFrame()
		{
			Time.BeginFrame();
			MonoBehaviour[] live = MonoBehaviour.sLive.ToArray();
			foreach (MonoBehaviour mb in live)
			{
				if (mb.mRunning && !mb.mStarted && !mb.mDestroyed)
				{
					mb.mStarted = true;
					mb.SendMessageInternal("Start");
				}
			}
			Send(live, "Update");
			RunInvokes();
			StepCoroutines(false);
			if (Updating != null)
			{
				try
				{
					Updating();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			Send(MonoBehaviour.sLive.ToArray(), "LateUpdate");
			StepCoroutines(true);
			Action[] endOfFrame = sEndOfFrame.ToArray();
			sEndOfFrame.Clear();
			foreach (Action a in endOfFrame)
			{
				a();
			}
			RunDestroys();
		}

		/// <summary>Runs frames until the condition holds or the time runs out; returns the condition.</summary>
		public static bool RunUntil(Func<bool> condition, float timeoutSeconds)
		{
			DateTime end = DateTime.UtcNow.AddSeconds(timeoutSeconds);
			while (!condition())
			{
				if (DateTime.UtcNow > end)
				{
					return false;
				}
				RunFrame();
				Thread.Sleep(1);
			}
			return true;
		}

		/// <summary>Runs frames for the given real time.</summary>
		public static void RunFor(float seconds)
		{
			RunUntil(() => false, seconds);
		}

		static void Send(MonoBehaviour[] live, string message)
		{
			foreach (MonoBehaviour mb in live)
			{
				if (mb.mRunning && mb.mStarted && !mb.mDestroyed)
				{
					mb.SendMessageInternal(message);
				}
			}
		}

		static void StepCoroutines(bool endOfFrame)
		{
			List<Coroutine> all = new List<Coroutine>();
			foreach (MonoBehaviour mb in MonoBehaviour.sLive.ToArray())
			{
				all.AddRange(mb.mCoroutines);
			}
			foreach (Coroutine co in all)
			{
				if (co.IsReady(endOfFrame))
				{
					co.Step();
				}
			}
		}

		internal static void AtEndOfFrame(Action action)
		{
			sEndOfFrame.Add(action);
		}

		// Invoke

		internal static void ScheduleInvoke(MonoBehaviour owner, string method, float delay)
		{
			sInvokes.Add(new Scheduled { owner = owner, method = method, at = Time.time + delay });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			sInvokes.RemoveAll(s => s.owner == (object)owner && (method == null || s.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return sInvokes.Exists(s => s.owner == (object)owner && s.method == method);
		}

		static void RunInvokes()
		{
			foreach (Scheduled s in sInvokes.ToArray())
			{
				if (s.at > Time.time)
				{
					continue;
				}
				sInvokes.Remove(s);
				if (s.owner != null && s.owner.isActiveAndEnabled)
				{
					s.owner.SendMessageInternal(s.method);
				}
			}
		}

		// Destroy

		internal static void ScheduleDestroy(Object target, float delay)
		{
			sDestroys.Add(new Scheduled { target = target, at = Time.time + delay });
		}

		static void RunDestroys()
		{
			foreach (Scheduled s in sDestroys.ToArray())
			{
				if (s.at <= Time.time)
				{
					sDestroys.Remove(s);
					Object.DestroyNow(s.target);
				}
			}
		}
	}
}
