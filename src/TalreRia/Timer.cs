/*
 * Shared once-per-second ticker. A single coroutine runs only while EverySecond has subscribers:
 * the first subscriber starts it and removing the last one stops it. Each tick invokes every
 * current subscriber.
 */
using System;
using System.Collections;
using UnityEngine;

namespace TalreRia
{
	public class Timer : SingletonMonoBehaviour<Timer, CreateOnRequest>
	{
		private Coroutine _fireEverySecondCoroutine;

		private event Action _everySecond;

		public event Action EverySecond
		{
			add
			{
				if (_everySecond == null && _fireEverySecondCoroutine == null)
				{
					_fireEverySecondCoroutine = StartCoroutine(FireEverySecond());
				}
				_everySecond += value;
			}
			remove {
				_everySecond -= value;
				if (_everySecond == null && _fireEverySecondCoroutine != null)
				{
					StopCoroutine(_fireEverySecondCoroutine);
					_fireEverySecondCoroutine = null;
				}
			}
		}
		private IEnumerator FireEverySecond()
		{
			while (true)
			{
				// The wait comes before the call, so the first tick fires one second after the
				// coroutine starts, not immediately.
				yield return Yielders.Seconds(1);
				if (_everySecond != null)
				{
					_everySecond();
				}
			}
		}
	}
}
