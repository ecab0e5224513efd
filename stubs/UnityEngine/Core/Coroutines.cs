// Stand-in for the engine's coroutine scheduler and its yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current { get { return null; } }

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public virtual void Reset()
		{
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float mSeconds;

		public WaitForSeconds(float seconds)
		{
			mSeconds = seconds;
		}
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float mWaitUntil;

		public WaitForSecondsRealtime(float time)
		{
			mWaitUntil = Time.realtimeSinceStartup + time;
		}

		public override bool keepWaiting { get { return Time.realtimeSinceStartup < mWaitUntil; } }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> mPredicate;

		public WaitWhile(Func<bool> predicate)
		{
			mPredicate = predicate;
		}

		public override bool keepWaiting { get { return mPredicate(); } }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> mPredicate;

		public WaitUntil(Func<bool> predicate)
		{
			mPredicate = predicate;
		}

		public override bool keepWaiting { get { return !mPredicate(); } }
	}

	public class AsyncOperation : YieldInstruction
	{
		bool mDone;

		public bool isDone { get { return mDone; } }
		/// <summary>
		/// Jumps from 0 to 1 here, unlike Unity, which reports progress in between while the
		/// operation loads.
		/// </summary>
		public float progress { get { return mDone ? 1f : 0f; } }
		/// <summary>
		/// Stored but ignored here; Unity uses it to order pending asynchronous operations.
		/// </summary>
		public int priority { get; set; }

		internal void SetDone()
		{
			mDone = true;
		}
	}

	/// <summary>A running coroutine: a stack of enumerators, the innermost running, resumed by the frame pump.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour mOwner;
		internal readonly IEnumerator mRoot;
		internal readonly string mMethodName;
		readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
		object mWaitingOn;
		float mResumeAt;
		internal bool mFinished;
		internal bool mAtEndOfFrame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			mOwner = owner;
			mRoot = routine;
			mMethodName = methodName;
			mStack.Push(routine);
		}

		internal void Stop()
		{
			Finish();
		}

		void Finish()
		{
			mFinished = true;
			mStack.Clear();
			mOwner.mCoroutines.Remove(this);
		}

		/// <summary>True when whatever it yielded on lets it go on now.</summary>
		internal bool IsReady(bool endOfFrame)
		{
			if (mFinished)
			{
				return false;
			}
			if (mWaitingOn is WaitForEndOfFrame)
			{
				// Resumes here after LateUpdate, as no frame is rendered; Unity resumes it after
				// rendering, just before the frame is shown.
				return endOfFrame;
			}
			if (endOfFrame)
			{
				return false;
			}
			if (mWaitingOn == null)
			{
				return true;
			}
			if (mWaitingOn is WaitForSeconds)
			{
				return Time.time >= mResumeAt;
			}
			if (mWaitingOn is Coroutine)
			{
				return ((Coroutine)mWaitingOn).mFinished;
			}
			if (mWaitingOn is AsyncOperation)
			{
				return ((AsyncOperation)mWaitingOn).isDone;
			}
			if (mWaitingOn is CustomYieldInstruction)
			{
				return !((CustomYieldInstruction)mWaitingOn).keepWaiting;
			}
			return true;
		}

		/// <summary>Runs the coroutine until its next yield; an exception is logged and ends it.</summary>
		internal void Step()
		{
			mWaitingOn = null;
			while (!mFinished)
			{
				if (mStack.Count == 0)
				{
					Finish();
					return;
				}
				IEnumerator top = mStack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish();
					return;
				}
				if (mFinished)
				{
					return;
				}
				if (!more)
				{
					mStack.Pop();
					continue;
				}
				object yielded = top.Current;
				if (yielded is IEnumerator && !(yielded is CustomYieldInstruction))
				{
					mStack.Push((IEnumerator)yielded);
					continue;
				}
				mWaitingOn = yielded;
				if (yielded is WaitForSeconds)
				{
					mResumeAt = Time.time + ((WaitForSeconds)yielded).mSeconds;
				}
				return;
			}
		}
	}
}
