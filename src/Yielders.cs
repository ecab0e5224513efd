using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shared yield instructions, so coroutines do not allocate a new one on every wait.
/// </summary>
public static class Yielders
{
	private static Dictionary<float, WaitForSeconds> sSeconds = new Dictionary<float, WaitForSeconds>();

	public static readonly WaitForEndOfFrame EndOfFrame = new WaitForEndOfFrame();

	/// <summary>
	/// One WaitForSeconds per distinct duration, created on first use.
	/// </summary>
	public static WaitForSeconds Seconds(float seconds)
	{
		WaitForSeconds wait;
		if (!sSeconds.TryGetValue(seconds, out wait))
		{
			wait = new WaitForSeconds(seconds);
			sSeconds.Add(seconds, wait);
		}
		return wait;
	}
}
