/*
 * Extends DateTime with calendar bounds for day, week, month and year, tick-based flooring and
 * rounding to multiples of a unit, Unix-second conversion and a set of display formats. The bounds
 * are rebuilt through the DateTime constructor and so come back with Kind Unspecified, while
 * flooring and rounding go through AddTicks and keep the input's Kind. Each Round method calls the
 * matching Floor method and then picks between that value and the next step up. The time labels
 * get their hour and minute digits from NumberScriptExtensions, drawn as superscript or subscript.
 */
#region Using

using System;

#endregion

namespace Utilities
{
    public static class DateTimeExtensions
    {
        //-------------------------------------------------------------

        public static DateTime PreviousMonday
                                         (this DateTime a_dt)
        {
            // A Monday returns its own midnight; otherwise the loop steps back a day at a time,
            // and since one of the six days before is always a Monday it returns from inside the
            // loop, e.g. a Thursday steps back three times.
            if (a_dt.DayOfWeek == DayOfWeek.Monday)
                return a_dt.Date.StartOfDay();

            for (var i = 0; i < 6; i++)
            {
                a_dt = a_dt.AddDays(-1);
                if (a_dt.DayOfWeek == DayOfWeek.Monday)
                    return a_dt.Date.StartOfDay();
            }

            return a_dt.Date.StartOfDay();
        }

        //-------------------------------------------------------------

        public static DateTime NextSunday
                              (this DateTime a_dt)
        {
            // A Sunday returns its own end of day; otherwise at most six steps forward reach the
            // next Sunday, e.g. a Friday steps forward twice, and the result is 23:59:59.999 on
            // that Sunday.
            if (a_dt.DayOfWeek == DayOfWeek.Sunday)
                return a_dt.Date.EndOfDay();

            for (var i = 0; i < 6; i++)
            {
                a_dt = a_dt.AddDays(1);
                if (a_dt.DayOfWeek == DayOfWeek.Sunday)
                    return a_dt.Date.EndOfDay();
            }

            return a_dt.Date.EndOfDay();
        }

        //-------------------------------------------------------------

        public static DateTime StartOfDay(this in DateTime dt)
        {
            // Time of day is zeroed and Kind becomes Unspecified whatever Kind the input had.
            return new DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0, 0);
        }

        //-------------------------------------------------------------

        public static DateTime EndOfDay(this in DateTime dt)
        {
            // The last whole millisecond of the day; ticks below a millisecond stay zero, so a
            // value later than .999 on the same day compares greater than this result.
            return
                    new DateTime
                            (dt.Year, dt.Month, dt.Day, 23, 59, 59, 999);
        }

        //-------------------------------------------------------------

        public static DateTime StartOfMonth(this in DateTime dt)
        {
            return new DateTime(dt.Year, dt.Month, 1, 0, 0, 0, 0);
        }

        //-------------------------------------------------------------

        public static DateTime EndOfMonth(this in DateTime dt)
        {
            // From the 31st, AddMonths clamps to the last day of the next month, StartOfMonth
            // takes day 1 of that month, and one day back lands on the last day of the starting
            // month.
            var tmp = dt.AddMonths(1);
            tmp = tmp.StartOfMonth();

            tmp = tmp.AddDays(-1);
            return tmp.EndOfDay();
        }

        //-------------------------------------------------------------

        public static DateTime StartOfYear(this in DateTime dt)
        {
            return new DateTime(dt.Year, 1, 1, 0, 0, 0, 0);
        }

        //-------------------------------------------------------------

        public static DateTime EndOfYear(this in DateTime dt)
        {
            // One year forward, back to January 1 of that year, then one day back gives December
            // 31 of the input's year.
            var tmp = dt.AddYears(1);
            tmp = tmp.StartOfYear();

            tmp = tmp.AddDays(-1);
            return tmp.EndOfDay();
        }

        //-------------------------------------------------------------

        /// <summary>
        /// Unix timestamp
        /// </summary>
        public static Int64 ToUnixSeconds(this in DateTime dt)
        {
            var dt1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Unspecified);
            // ToUniversalTime treats an Unspecified value as local time; Convert.ToInt64 rounds
            // TotalSeconds to the nearest whole number with ties to even, so 1.5 s gives 2 and 2.5
            // s also gives 2.
            return Convert.ToInt64((dt.ToUniversalTime() - dt1970).TotalSeconds);
        }

        //-------------------------------------------------------------

        public static DateTime AsUtc(this in DateTime dt)
        {
            // Only an Unspecified value is relabelled as UTC, with its clock reading kept; a Local
            // value is returned as it is, not converted.
            if (dt.Kind == DateTimeKind.Unspecified)
                return DateTime.SpecifyKind(dt, DateTimeKind.Utc);

            return dt;
        }

        //-------------------------------------------------------------

        public static DateTime FloorToMilliseconds
                                         (this in DateTime dt,
                                          Int32 a_divider = 1)
        {
            // A divider of zero or less would divide by zero or give a negative step, so it is
            // logged and the input is returned unchanged; the other Floor methods do the same.
            if (a_divider <= 0)
            {
                Log2.LogNoteD();
                return dt;
            }

            // 10,000 ticks make a millisecond, and buckets of a_divider milliseconds are counted
            // from tick 0, so with divider 250 a time ending in .730 floors to .500.
            return dt.AddTicks(-(dt.Ticks % (10000L * a_divider)));
        }

        //-------------------------------------------------------------

        public static DateTime FloorToSeconds
                                         (this in DateTime dt,
                                          Int32 a_divider = 1)
        {
            if (a_divider <= 0)
            {
                Log2.LogNoteD();
                return dt;
            }

            // 10,000,000 ticks make a second.
            return dt.AddTicks(-(dt.Ticks % (10000000L * a_divider)));
        }

        //-------------------------------------------------------------

        public static DateTime FloorToMinutes
                                         (this in DateTime dt,
                                          Int32 a_divider = 1)
        {
            if (a_divider <= 0)
            {
                Log2.LogNoteD();
                return dt;
            }

            // 600,000,000 ticks make a minute; with divider 15, 10:37:20 floors to 10:30, because
            // a day is a whole number of 15-minute steps from tick 0.
            return dt.AddTicks(-(dt.Ticks % (600000000L * a_divider)));
        }

        //-------------------------------------------------------------

        public static DateTime FloorToHours
                                         (this in DateTime dt,
                                          Int32 a_divider = 1)
        {
            if (a_divider <= 0)
            {
                Log2.LogNoteD();
                return dt;
            }

            // 36,000,000,000 ticks make an hour; a divider that doesn't divide 24, such as 5,
            // gives buckets that shift from day to day, because they are counted from tick 0 and
            // not from midnight.
            return dt.AddTicks(-(dt.Ticks % (36000000000L * a_divider)));
        }

        //-------------------------------------------------------------

        public static DateTime FloorToDays
                                         (this in DateTime dt,
                                          Int32 a_divider = 1)
        {
            if (a_divider <= 0)
            {
                Log2.LogNoteD();
                return dt;
            }

            // 864,000,000,000 ticks make a day; with a divider above 1 the buckets run from
            // DateTime.MinValue, not from the start of a week or month.
            return dt.AddTicks(-(dt.Ticks % (864000000000L * a_divider)));
        }

        //-------------------------------------------------------------

        public static DateTime RoundToSeconds
                                         (this in DateTime dt,
                                          Int32 divider = 1)
        {
            var low = dt.FloorToSeconds(divider);
            var hi = low.AddSeconds(divider);

            var diff = dt - low;

            // hi wins only when it is strictly closer, so a tie rounds down: 10:00:00.5 with
            // divider 1 gives 10:00:00.
            if (hi - dt < diff)
                return hi;

            return low;
        }

        //-------------------------------------------------------------

        public static DateTime RoundToMinutes
                                         (this in DateTime dt,
                                          Int32 divider = 1)
        {
            // Example: divider 15 and 10:37:30 give low 10:30 and hi 10:45; 7.5 minutes each way
            // is a tie, so the result is 10:30.
            var low = dt.FloorToMinutes(divider);
            var hi = low.AddMinutes(divider);

            var diff = dt - low;

            if (hi - dt < diff)
                return hi;

            return low;
        }

        //-------------------------------------------------------------

        public static DateTime RoundToHours
                                         (this in DateTime dt,
                                          Int32 divider = 1)
        {
            // Example: 10:31 with divider 1 is 29 minutes from 11:00 and 31 from 10:00, so the
            // result is 11:00.
            var low = dt.FloorToHours(divider);
            var hi = low.AddHours(divider);

            var diff = dt - low;

            if (hi - dt < diff)
                return hi;

            return low;
        }

        //-------------------------------------------------------------

        public static DateTime RoundToDays
                                         (this in DateTime dt,
                                          Int32 divider = 1)
        {
            // Exactly noon with divider 1 is a tie and stays on the earlier midnight.
            var low = dt.FloorToDays(divider);
            var hi = low.AddDays(divider);

            var diff = dt - low;

            if (hi - dt < diff)
                return hi;

            return low;
        }

        //-------------------------------------------------------------

        public static Boolean IsSameSecond
                                         (this in DateTime dt,
                                          DateTime other)
        {
            // Both sides are floored to the whole second before ==, which compares ticks and
            // ignores Kind, so 10:00:00.9 and 10:00:01.0 count as different seconds though only
            // 0.1 s apart.
            var dt1 = dt.FloorToSeconds(1);
            var dt2 = other.FloorToSeconds(1);

            return dt1 == dt2;
        }

        //-------------------------------------------------------------

        public static String ToDateLabel
                                     (this in DateTime dt,
                                      Boolean add_year)
        {
            string result;
            // "MMM" takes the month abbreviation from the current culture.
            if (add_year)
                result = dt.ToString("MMM dd yyyy");
            else
                result = dt.ToString("MMM dd");

            return result;
        }

        //-------------------------------------------------------------

        public static String ToDateTimeLabel
                                   (this in DateTime dt,
                                    Boolean add_year)
        {
            string result;
            // "d" is the current culture's short date pattern, so the form with the year can
            // differ in layout from the "MMM dd" one.
            if (add_year)
                result = dt.ToString("d");
            else
                result = dt.ToString("MMM dd");

            result += " ";

            // ToSuperscript writes no leading zero, so hours below 10 get a superscript zero
            // first; 9:05 ends as "⁰⁹⁻⁰⁵".
            if (dt.Hour < 10)
                result += NumberScriptExtensions.ToSuperscript(0);

            result += NumberScriptExtensions.ToSuperscript(dt.Hour);

            result += "⁻";

            if (dt.Minute < 10)
                result += NumberScriptExtensions.ToSuperscript(0);

            result += NumberScriptExtensions.ToSuperscript(dt.Minute);

            return result;
        }

        //-------------------------------------------------------------

        public static String ToDateHourLabel(this in DateTime dt)
        {
            var result = dt.ToString("MMM dd");

            result += " ";

            // Only the hour follows the date, padded to two superscript digits the same way.
            if (dt.Hour < 10)
                result += NumberScriptExtensions.ToSuperscript(0);

            result += NumberScriptExtensions.ToSuperscript(dt.Hour);

            return result;
        }

        //-------------------------------------------------------------

        public static String ToDateTimeDotLabel
                                     (this in DateTime dt,
                                      Boolean add_year)
        {
            string result;
            if (add_year)
                result = dt.ToString("d");
            else
                result = dt.ToString("MMM dd");

            result += " ";

            // Same padding as ToDateTimeLabel but with subscript digits and "⋅" between them, so
            // 9:05 ends as "₀₉⋅₀₅".
            if (dt.Hour < 10)
                result += NumberScriptExtensions.ToSubscript(0);

            result += NumberScriptExtensions.ToSubscript(dt.Hour);

            result += "⋅";

            if (dt.Minute < 10)
                result += NumberScriptExtensions.ToSubscript(0);

            result += NumberScriptExtensions.ToSubscript(dt.Minute);

            return result;
        }

        //-------------------------------------------------------------

        public static String ToShortDateTime(this in DateTime dt)
        {
            // Short date and short time patterns, both from the current culture.
            return dt.ToString("d") + " " + dt.ToString("t");
        }

        //-------------------------------------------------------------

        public static String ToShortDateLongTime(this in DateTime dt)
        {
            return dt.ToString("d") + " " + dt.ToString("T");
        }

        //-------------------------------------------------------------

        public static String ToLongDate(this in DateTime dt)
        {
            return dt.ToString("dddd, MMMM d, yyyy");
        }

        //-------------------------------------------------------------

        public static String ToTimeOfDay(this in DateTime dt)
        {
            // In a custom format ":" stands for the current culture's time separator, and HH is
            // the 24-hour clock.
            return dt.ToString("HH:mm:ss");
        }

        //-------------------------------------------------------------

        public static String ToTimeOfDayText(this in DateTime dt)
        {
            // Gives the same output as ToTimeOfDay.
            return dt.ToString("HH:mm:ss");
        }

        //-------------------------------------------------------------

        public static String ToTimeWithMillis(this in DateTime dt)
        {
            // "fff" adds the milliseconds as three digits, truncated rather than rounded.
            return dt.ToString("HH:mm:ss.fff");
        }

        //-------------------------------------------------------------

        public static String ToTimeWithMillisText(this in DateTime dt)
        {
            // Gives the same output as ToTimeWithMillis.
            return dt.ToString("HH:mm:ss.fff");
        }

        //-------------------------------------------------------------

        public static String ToDateTimeIso(this in DateTime dt)
        {
            // The dashes are literal, but ":" still follows the culture's time separator.
            return dt.ToString("yyyy-MM-dd HH:mm:ss");
        }

        //-------------------------------------------------------------

        public static String ToDateIso(this in DateTime dt)
        {
            return dt.ToString("yyyy-MM-dd");
        }

        //-------------------------------------------------------------
    }
}
