/*
 * Truncates DateTime values to whole seconds and counts seconds or milliseconds since
 * UnixTime.FirstJanuary1970Utc, flooring so 1.7 s gives 1 and -0.5 s gives -1; the subtraction
 * ignores Kind.
 */
using System;

namespace ZalviRo.Core.DateTimes
{
	public static class Extensions
	{
		public static DateTime WithoutMilliseconds(this DateTime dt)
		{
			return new DateTime(dt.Year, dt.Month, dt.Day,dt.Hour,dt.Minute,dt.Second,dt.Kind);
		}

		public static int ToEpoch(this DateTime dt)
		{
			return (int)Math.Floor((dt - UnixTime.FirstJanuary1970Utc).TotalSeconds);
		}

		public static long ToEpoch64(this DateTime dt)
		{
			return (long)Math.Floor((dt - UnixTime.FirstJanuary1970Utc).TotalSeconds);
		}

		public static long ToEpochMilliseconds(this DateTime dt)
		{
			return (long)Math.Floor((dt - UnixTime.FirstJanuary1970Utc).TotalMilliseconds);
		}
	}
}
