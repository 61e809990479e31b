using System;
using UnityEngine;

namespace MyClasses
{
	/// <summary>
	/// Unix times in milliseconds, on the engine's real-time clock (Time.realtimeSinceStartup)
	/// counted from the wall-clock time at which that clock started, so that session timers move
	/// with the frames the engine runs.
	/// </summary>
	public static class MyTime
	{
		private static long startUnixTime = -1;
		private static float lastRealtime;

		/// <summary>
		/// Now, in milliseconds since 1970-01-01 UTC.
		/// </summary>
		public static long CurrentUnixTime
		{
			get
			{
				float realtime = Time.realtimeSinceStartup;
				// The engine's clock starts again from 0 when the engine is restarted: anchor it anew.
				if (startUnixTime < 0 || realtime < lastRealtime)
				{
					startUnixTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - (long)(realtime * 1000.0);
				}
				lastRealtime = realtime;
				return startUnixTime + (long)(realtime * 1000.0);
			}
		}

		/// <summary>
		/// The next local midnight, in milliseconds since 1970-01-01 UTC.
		/// </summary>
		public static long TomorrowUnixTime
		{
			get
			{
				DateTime midnight = DateTimeOffset.FromUnixTimeMilliseconds(CurrentUnixTime).LocalDateTime.Date.AddDays(1);
				return new DateTimeOffset(midnight, TimeZoneInfo.Local.GetUtcOffset(midnight)).ToUnixTimeMilliseconds();
			}
		}
	}
}
