// Stand-in for Thread Ninja's MonoBehaviour extension: starts the routine as an ordinary coroutine of the behaviour.
using System.Collections;
using UnityEngine;

namespace CielaSpike
{
	public static class ThreadNinjaMonoBehaviourExtensions
	{
		public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine, out Task task)
		{
			task = new Task(routine);
			return behaviour.StartCoroutine(task);
		}
	}
}
