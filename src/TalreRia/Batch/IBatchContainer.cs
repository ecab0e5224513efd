using System;
using System.Collections.Generic;

namespace TalreRia.Batch
{
	/// <summary>
	/// Items collected until the batch expires; on Expire the listeners receive them all.
	/// </summary>
	public interface IBatchContainer<T>
	{
		event Action<List<T>> OnExpired;

		bool IsExpired { get; }

		/// <summary>
		/// When the batch expires, in seconds since the Unix epoch.
		/// </summary>
		long ExpiresTimestamp { get; }

		int Capacity { get; }
		List<T> Items { get; }
		int Count { get; }

		void Add(T item);
		void Expire();
	}
}
