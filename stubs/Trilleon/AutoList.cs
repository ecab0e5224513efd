// Stand-in for Trilleon's AutoList: the list helpers its tests call on found objects.
using System.Collections.Generic;

namespace TrilleonAutomation
{
	public static class AutoList
	{
		/// <summary>One element picked at random; an empty list throws, as indexing it does.</summary>
		public static T Random<T>(this List<T> list)
		{
			return list[UnityEngine.Random.Range(0, list.Count)];
		}

		public static T First<T>(this List<T> list)
		{
			return list[0];
		}

		public static T Last<T>(this List<T> list)
		{
			return list[list.Count - 1];
		}

		public static bool Any<T>(this List<T> list)
		{
			return list.Count > 0;
		}
	}
}
