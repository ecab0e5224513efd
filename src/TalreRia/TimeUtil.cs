/*
 * Converts server time values, given as seconds or milliseconds after the Unix epoch, into UTC
 * DateTime values, and formats durations as clock text or rough "time ago" phrases.
 */
using System;

namespace TalreRia
{
	public static class TimeUtil
	{
		// epoch used for server time
		public readonly static DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		public static string SecsToString( int seconds )
		{
			// Hours appear only strictly above one hour: 3725 gives "01:02:05", while exactly 3600
			// gives "60:00".
			if ( seconds > 3600 )
			{
				return string.Format( "{0:00}:{1:00}:{2:00}", ( seconds / 3600 ), ( seconds / 60 ) % 60, ( seconds % 60 ) );
			}
			else
			{
				return string.Format( "{0:00}:{1:00}", ( seconds / 60 ), ( seconds % 60 ) );
			}
		}

		public static DateTime TimeSinceHeartbeat(long heartbeat)
		{
			// heartbeat is seconds since the epoch, and the result is a UTC point in time, not a
			// duration.
			DateTime playerLastSeen = epoch.AddSeconds(heartbeat);
			return playerLastSeen;
		}

		public static DateTime TimeSinceEpoch(long milliseconds)
		{
			return epoch.AddMilliseconds(milliseconds);
		}

		public static string FormatTimeAgo(DateTime timeAgo)
		{
			// The absolute difference is used, so future times are also phrased as "ago";
			// Convert.ToInt64 rounds to the nearest second.
			return FormatTimeAgo(Convert.ToInt64(Math.Abs((DateTime.UtcNow - timeAgo).TotalSeconds)));
		}

		public static string FormatTimeAgo(long secondsAgo)
		{
			DateTime time = DateTime.UtcNow.AddSeconds(secondsAgo * -1);

			// Rebuilding the span from two UtcNow reads gives about secondsAgo, give or take the
			// ticks between the reads.
			TimeSpan timeSinceNow = new TimeSpan(DateTime.UtcNow.Ticks - time.Ticks);
			double seconds = Math.Abs(timeSinceNow.TotalSeconds);
			if (seconds < 1 * 60)
			{
				return timeSinceNow.Seconds == 1 ? "one second ago" : timeSinceNow.Seconds + " seconds ago";
			}
			if (seconds < 2 * 60)
			{
				return "a minute ago";
			}
			if (seconds < 45 * 60)
			{
				return timeSinceNow.Minutes + " minutes ago";
			}
			if (seconds < 90 * 60)
			{
				return "an hour ago";
			}
			if (seconds < 24 * 60 * 60)
			{
				return timeSinceNow.Hours + " hours ago";
			}
			if (seconds < 48 * 60 * 60)
			{
				return "yesterday";
			}
			if (seconds < 30 * 24 * 60 * 60 )
			{
				return timeSinceNow.Days + " days ago";
			}
			// Months are 30-day blocks, so 100 days gives "3 months ago". From 360 to 364 days the
			// years value is 0, and "one year ago" is shown.
			if (seconds < 12 * 30 * 24 * 60 * 60 )
			{
				int months = Convert.ToInt32(Math.Floor((double)timeSinceNow.Days / 30));
				return months <= 1 ? "one month ago" : months + " months ago";
			}
			int years = Convert.ToInt32(Math.Floor((double)timeSinceNow.Days / 365));
			return years <= 1 ? "one year ago" : years + " years ago";
		}
	}
}
