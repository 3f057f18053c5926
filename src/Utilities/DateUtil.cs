using System;
using System.Globalization;

namespace Utilities
{
	public static class DateUtil
	{
		/// <summary>Seconds since 1970-01-01 UTC; an unspecified kind is taken as UTC.</summary>
		public static long ToSeconds(DateTime time)
		{
			if (time.Kind == DateTimeKind.Unspecified)
			{
				time = DateTime.SpecifyKind(time, DateTimeKind.Utc);
			}
			return new DateTimeOffset(time).ToUnixTimeSeconds();
		}

		/// <summary>Short date and time in the current culture.</summary>
		public static string FormatDateTime(in DateTime time)
		{
			return time.ToString("g", CultureInfo.CurrentCulture);
		}
	}
}
