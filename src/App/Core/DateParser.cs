using System.Text.RegularExpressions;
using Utilities;

// ReSharper disable BuiltInTypeReferenceStyle

namespace App.Core
{
    //##################################################
    /// <summary>
    /// Help useing time.
    /// </summary>
    public static class DateParser
    {
        //##################################################
        /// <summary>
        /// Convert a string to a Date.
        /// </summary>
        /// <param name="str">The string to convert.</param>
        /// <returns>The string converted to a date, null on error.</returns>
        /// <remarks>
        /// The string MUST be of the form "1970-01-01 00:00:00".
        /// </remarks>
        public static BlockExpiry? ParseDateStamp(string str)
        {
            if (str == null)
            {
                Log2.LogNoteD(null);
                return null;
            }

            // The pattern is not anchored, so a timestamp inside a longer string still matches.
            // Only the first match is used.
            var regex = new Regex(@"(\d{4})-(\d{2})-(\d{2}) (\d{2}):(\d{2}):(\d{2})");
            var match = regex.Match(str);
            if (!match.Success)
            {
                Log2.LogStep($"Not a valid string: {str}");
                return null;
            }

            try
            {
                var year = int.Parse(match.Groups[1].Value);
                // Each two-digit field fits in an sbyte because the largest is 99. Checking that
                // the values are in range is left to IsValid.
                var month = sbyte.Parse(match.Groups[2].Value);
                var day = sbyte.Parse(match.Groups[3].Value);
                var hour = sbyte.Parse(match.Groups[4].Value);
                var min = sbyte.Parse(match.Groups[5].Value);
                var sec = sbyte.Parse(match.Groups[6].Value);

                var date = new BlockExpiry(year, month, day, hour, min, sec);
                if (!date.IsValid())
                {
                    Log2.LogStep($"Date is not vaild: {str}");
                    return null;
                }

                return date;
            }
            catch (System.Exception)
            {
                Log2.LogStep($"Could not parse string: {str}");
                return null;
            }
        }

        //==================================================
        /// <summary>
        /// Convert a date to a short string. 
        /// </summary>
        /// <param name="date">The date to convert.</param>
        /// <param name="monFirst">If true, put the month first.</param>
        /// <param name="curYear">The current year; for displaying the year.</param>
        /// <returns>The converted string.</returns>
        public static string FormatDate(CalendarDate date, bool monFirst, int? curYear = null)
        {
            int year;
            if (curYear != null)
            {
                year = (int)curYear;
            }
            else
            {
                year = CalendarDate.Now().Year;
            }

            // The year is left out when it matches the current year. Example: day 5, month 3 gives
            // "3/5" with monFirst, or "5/3" without it.
            if (year == date.Year)
            {
                return monFirst ? date.Month + "/" + date.Day : date.Day + "/" + date.Month;
            }

            // This keeps only the last three digits of the year, not two. Example: 2023 - 2 * 1000
            // = 23, and 1999 gives 999. Leading zeros are not padded, so 2005 shows as 5.
            var lowYear = date.Year - date.Year / 1000 * 1000;
            return monFirst ? date.Month + "/" + date.Day + "/" + lowYear :
                date.Day + "/" + date.Month + "/" + lowYear;
        }
    }
}
