// Stand-in for Thread Ninja's Task: here the routine runs as an ordinary coroutine on the main thread, and Ninja's jump counts as a plain yield.
using System.Collections;

namespace CielaSpike
{
	public class Task : IEnumerator
	{
		readonly IEnumerator mRoutine;
		bool mCancelled;

		internal Task(IEnumerator routine)
		{
			mRoutine = routine;
		}

		/// <summary>Stops the routine before its next step.</summary>
		public void Cancel()
		{
			mCancelled = true;
		}

		object IEnumerator.Current
		{
			get { return mRoutine.Current == Ninja.JumpToUnity ? null : mRoutine.Current; }
		}

		bool IEnumerator.MoveNext()
		{
			return !mCancelled && mRoutine.MoveNext();
		}

		void IEnumerator.Reset()
		{
			mRoutine.Reset();
		}
	}
}
