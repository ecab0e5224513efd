/*
 * Collects items into a batch whose expiry time is fixed at construction; Expire marks the batch
 * done and hands the live item list to OnExpired subscribers.
 */
using System;
using System.Collections.Generic;

namespace TalreRia.Batch
{
	public class BatchContainer<T> : IBatchContainer<T>
	{
		protected long _expiresTimestamp; // number of seconds since epoch
		protected int _capacity;
		protected List<T> _items;

		public BatchContainer(int batchMaxSize, double batchTimeoutSeconds)
		{
			// Expiry is absolute: seconds since TimeUtil.epoch plus the timeout, truncated by the
			// cast, so 1000.7 s now with a 30 s timeout gives 1030.
			long secondsTillExpiry = (long) (DateTime.UtcNow.Subtract(TimeUtil.epoch).Add(TimeSpan.FromSeconds(batchTimeoutSeconds)).TotalSeconds);
			_expiresTimestamp = secondsTillExpiry;
			_capacity = batchMaxSize;
			_items = new List<T>();
			IsExpired = false;
		}

		public event Action<List<T>> OnExpired;

		// IBatchContainer
		public bool IsExpired { get; protected set; }

		public long ExpiresTimestamp
		{
			get{ return _expiresTimestamp; }
			protected set{ _expiresTimestamp = value; }
		}

		public int Capacity
		{
			get { return _capacity; }
		}

		public List<T> Items
		{
			get { return _items; }
			protected set { _items = value; }
		}

		public int Count
		{
			get { return _items.Count; }
		}

		public virtual void Add(T item)
		{
			Items.Add(item);
		}

		public virtual void Expire()
		{
			IsExpired = true;
			if (OnExpired != null)
				OnExpired(Items);
		}
	}
}
