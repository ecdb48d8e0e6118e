using System;

namespace ZalviRo.Core.DateTimes
{
	public static class UnixTime
	{
		/// <summary>
		/// The Unix epoch, 1970-01-01 00:00:00 UTC.
		/// </summary>
		public static readonly DateTime FirstJanuary1970Utc = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
	}
}
