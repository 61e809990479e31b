using System;

namespace MyClasses
{
	/// <summary>
	/// Unix times in milliseconds.
	/// </summary>
	public static class MyTime
	{
		/// <summary>
		/// Now, in milliseconds since 1970-01-01 UTC.
		/// </summary>
		public static long CurrentUnixTime
		{
			get { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }
		}

		/// <summary>
		/// The next local midnight, in milliseconds since 1970-01-01 UTC.
		/// </summary>
		public static long TomorrowUnixTime
		{
			get
			{
				DateTime midnight = DateTime.Now.Date.AddDays(1);
				return new DateTimeOffset(midnight, TimeZoneInfo.Local.GetUtcOffset(midnight)).ToUnixTimeMilliseconds();
			}
		}
	}
}
