/*
 * Formats a TimeSpan as a compact English duration whose unit follows its size: milliseconds below
 * 0.1 s, seconds with one decimal below 5 s, whole seconds below a minute, minutes with seconds
 * below 10 minutes, then minutes alone, then hours and minutes. Negative spans are formatted by
 * their absolute value behind a "-".
 */
#region Using

using System;

#endregion

namespace Utilities
{
    public static class TimeSpanExtensions
    {
        //-------------------------------------------------------------

        public static String ToShortDurationString(this TimeSpan a_ts)
        {
            var secs = a_ts.TotalSeconds;
            if (secs < 0)
                return "-" +
                        ToShortDurationString(TimeSpan.FromSeconds(-secs));

            if (secs == 0)
                return "0s";

            // Truncated, so 0.042 s gives "42ms".
            if (secs < 0.1)
                return ((Int32) a_ts.TotalMilliseconds) + "ms";

            // Exact whole values from 1 to 4 are caught here, so they print as "1s" rather than
            // "1.0s".
            if (secs == 1)
                return "1s";

            if (secs == 2)
                return "2s";

            if (secs == 3)
                return "3s";

            if (secs == 4)
                return "4s";

            if (secs < 5)
            {
                // 2.37 s gives 2 and 2370 / 100 = 23, whose last digit 3 makes "2.3s"; 0.5 s gives
                // "0.5s".
                var result = ((Int32)secs) + "." + (((Int32)(a_ts.TotalMilliseconds / 100)) % 10);
                return result + "s";
            }

            if (secs < 60)
                return ((Int32)secs) + "s";

            // minutes
            if (secs < 61)
                return "1m";

            // Seconds are truncated before dividing: 125.9 s gives 2 minutes and 5 seconds, "2m
            // 5s"; from 10 minutes on the seconds are dropped, and 180 s prints "3m".
            var mins = (Int32) secs / 60;
            var left_over_secs = (Int32) secs - mins * 60;

            if (mins < 10 && left_over_secs != 0)
                return $"{mins}m {left_over_secs}s";

            if (mins < 60)
                return mins + "m";

            // hours
            var hours = mins / 60;
            // 4500 s is 75 minutes, giving 1 hour and 15 minutes, "1h 15m"; 7200 s prints "2h".
            mins %= 60;

            if (mins == 0)
                return hours + "h";

            return $"{hours}h {mins}m";
        }

        //-------------------------------------------------------------
    }


    //-------------------------------------------------------------
}
