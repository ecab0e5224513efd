using System;
using System.Collections.Generic;
using TalreRia;
using UnityEngine;

/// <summary>
/// A point in real (UTC) time. The server sends times as seconds from now, and FromOffset fixes
/// them against the clock, so the time left keeps counting down between replies. A default
/// Timestamp is undefined and counts as long past.
/// </summary>
public struct Timestamp
{
	public interface IDuration
	{
		/// <summary>
		/// 0 at the start, 1 at the end.
		/// </summary>
		float PercentComplete { get; }
	}

	/// <summary>
	/// The span between two timestamps, for progress bars.
	/// </summary>
	public class Duration : IDuration
	{
		private Timestamp mStart;
		private Timestamp mEnd;

		public Duration(Timestamp start, Timestamp end)
		{
			mStart = start;
			mEnd = end;
		}

		/// <summary>
		/// Clamped to 0..1; a span of zero length or less is complete.
		/// </summary>
		public float PercentComplete
		{
			get
			{
				double total = (mEnd.mTime - mStart.mTime).TotalSeconds;
				if (total <= 0)
				{
					return 1f;
				}
				return Mathf.Clamp01((float)((DateTime.UtcNow - mStart.mTime).TotalSeconds / total));
			}
		}
	}

	private DateTime mTime;

	private Timestamp(DateTime time)
	{
		mTime = time;
	}

	/// <summary>
	/// The time the given number of seconds from now; a negative offset lies in the past.
	/// </summary>
	public static Timestamp FromOffset(float seconds)
	{
		return new Timestamp(DateTime.UtcNow.AddSeconds(seconds));
	}

	public bool IsDefined
	{
		get { return mTime != default(DateTime); }
	}

	/// <summary>
	/// Seconds until this time; negative once it has passed.
	/// </summary>
	public float RawSecondsFromNow
	{
		get { return (float)(mTime - DateTime.UtcNow).TotalSeconds; }
	}

	/// <summary>
	/// Seconds until this time, never below 0.
	/// </summary>
	public float SecondsFromNow
	{
		get { return Mathf.Max(0f, RawSecondsFromNow); }
	}

	public bool IsComplete
	{
		get { return RawSecondsFromNow <= 0f; }
	}

	public bool IsIncomplete
	{
		get { return !IsComplete; }
	}

	/// <summary>
	/// The time left as a countdown, rounded up to whole seconds: "02:05", or "01:02:05" past an
	/// hour.
	/// </summary>
	public string FormatSecondsFromNow()
	{
		return FormatSecondsFromNow(Mathf.CeilToInt(SecondsFromNow));
	}

	public static string FormatSecondsFromNow(int seconds)
	{
		return TimeUtil.SecsToString(seconds);
	}

	/// <summary>
	/// Spelled out with the units that are not zero: 3725 gives "1 hour 2 minutes 5 seconds", 0
	/// gives "0 seconds".
	/// </summary>
	public static string FormatHumanLong(int seconds)
	{
		List<string> parts = new List<string>();
		AddUnit(parts, seconds / 86400, "day");
		AddUnit(parts, (seconds / 3600) % 24, "hour");
		AddUnit(parts, (seconds / 60) % 60, "minute");
		AddUnit(parts, seconds % 60, "second");
		if (parts.Count == 0)
		{
			return "0 seconds";
		}
		return string.Join(" ", parts.ToArray());
	}

	static void AddUnit(List<string> parts, int count, string unit)
	{
		if (count != 0)
		{
			parts.Add(count + " " + unit + (count == 1 ? string.Empty : "s"));
		}
	}
}
