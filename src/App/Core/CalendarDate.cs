using System;
using App.Menus;
using ProtoBuf;

namespace App.Core
{
    /// <summary>
    /// A calendar day (no time). Year 0 means unset. Month and day are not checked on creation:
    /// IsValidFrom tells whether they are in range and Normalize rolls an overlong day into the
    /// next month.
    /// </summary>
    [ProtoContract]
    public struct CalendarDate : IComparable<CalendarDate>
    {
        [ProtoMember(1)]
        public int Year;

        [ProtoMember(2)]
        public sbyte Month;

        [ProtoMember(3)]
        public sbyte Day;

        public CalendarDate(int year, sbyte month, sbyte day)
        {
            Year = year;
            Month = month;
            Day = day;
        }

        public CalendarDate(in DateTime date)
        {
            Year = date.Year;
            Month = (sbyte)date.Month;
            Day = (sbyte)date.Day;
        }

        public static CalendarDate Today() => new CalendarDate(DateTime.Now);

        public static CalendarDate Now() => Today();

        public static CalendarDate K() => Today();

        /// <summary>Today in UTC, the day the servers count with.</summary>
        public static CalendarDate k() => new CalendarDate(DateTime.UtcNow);

        /// <summary>True for the countries that write the month first (US).</summary>
        public static bool A(string countryCode) => countryCode != null && string.Equals(countryCode, "US", StringComparison.OrdinalIgnoreCase);

        public void A(DateTime date) => this = new CalendarDate(date);

        public bool IsValidFrom(int firstYear, bool logErrors)
        {
            if (Year >= firstYear && Month >= 1 && Month <= 12 && Day >= 1 && Day <= 31) return true;
            if (logErrors) Utilities.Log2.LogStep("Bad date: " + this);
            return false;
        }

        public bool A(int firstYear, bool logErrors) => IsValidFrom(firstYear, logErrors);

        public void Normalize()
        {
            if (IsValidFrom(1, false)) this = new CalendarDate(new DateTime(Year, Month, 1).AddDays(Day - 1));
        }

        /// <summary>The day at midnight; the unset day (year 0) is the earliest DateTime.</summary>
        public DateTime ToDateTime(bool utc) => Year == 0 ? DateTime.MinValue : new DateTime(Year, Month, Day, 0, 0, 0, utc ? DateTimeKind.Utc : DateTimeKind.Local);

        public DateTime A(bool utc) => ToDateTime(utc);

        public CalendarDate AddDays(int days) => new CalendarDate(ToDateTime(false).AddDays(days));

        public CalendarDate B(int days) => AddDays(days);

        public CalendarDate AddMonths(int months) => new CalendarDate(ToDateTime(false).AddMonths(months));

        public CalendarDate AddYears(int years) => new CalendarDate(ToDateTime(false).AddYears(years));

        public CalendarDate StartOfMonth() => new CalendarDate(Year, Month, 1);

        public CalendarDate c() => StartOfMonth();

        public CalendarDate EndOfMonth() => new CalendarDate(Year, Month, (sbyte)DateTime.DaysInMonth(Year, Month));

        public CalendarDate StartOfYear() => new CalendarDate(Year, 1, 1);

        public CalendarDate EndOfYear() => new CalendarDate(Year, 12, 31);

        /// <summary>Day of the year, 1 for 1 January.</summary>
        public int C() => ToDateTime(false).DayOfYear;

        public string ToDisplayString(LaunchManager.DateFormat format) => DateParser.FormatDate(this, format == LaunchManager.DateFormat.US);

        public string a() => ToString();

        public override string ToString() => Year.ToString("D4") + "-" + Month.ToString("D2") + "-" + Day.ToString("D2");

        public int CompareTo(CalendarDate other)
        {
            if (Year != other.Year) return Year.CompareTo(other.Year);
            if (Month != other.Month) return Month.CompareTo(other.Month);
            return Day.CompareTo(other.Day);
        }

        public static bool operator <(CalendarDate a, CalendarDate b) => a.CompareTo(b) < 0;

        public static bool operator >(CalendarDate a, CalendarDate b) => a.CompareTo(b) > 0;

        public static bool operator <=(CalendarDate a, CalendarDate b) => a.CompareTo(b) <= 0;

        public static bool operator >=(CalendarDate a, CalendarDate b) => a.CompareTo(b) >= 0;

        public static bool operator ==(CalendarDate a, CalendarDate b) => a.CompareTo(b) == 0;

        public static bool operator !=(CalendarDate a, CalendarDate b) => a.CompareTo(b) != 0;

        public static TimeSpan operator -(CalendarDate a, CalendarDate b) => a.ToDateTime(false) - b.ToDateTime(false);

        public override bool Equals(object obj) => obj is CalendarDate other && this == other;

        public override int GetHashCode() => HashCode.Combine(Year, Month, Day);
    }
}
