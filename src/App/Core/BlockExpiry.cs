using System;
using ProtoBuf;

namespace App.Core
{
    /// <summary>
    /// A UTC moment kept as a calendar day plus the seconds since midnight, as sent over the
    /// network and stored in files.
    /// </summary>
    [ProtoContract]
    public struct BlockExpiry : IComparable<BlockExpiry>
    {
        [ProtoMember(1)]
        public CalendarDate Date;

        [ProtoMember(2)]
        public int Time;

        public BlockExpiry(DateTime time)
        {
            Date = new CalendarDate(time);
            Time = (int)time.TimeOfDay.TotalSeconds;
        }

        public BlockExpiry(CalendarDate date, int time)
        {
            Date = date;
            Time = time;
        }

        public BlockExpiry(int year, sbyte month, sbyte day, sbyte hour, sbyte minute, sbyte second)
        {
            Date = new CalendarDate(year, month, day);
            Time = hour * 3600 + minute * 60 + second;
        }

        public static BlockExpiry Now() => new BlockExpiry(DateTime.UtcNow);

        public static BlockExpiry d() => Now();

        public static BlockExpiry e() => Now();

        public bool IsValid()
        {
            if (!Date.IsValidFrom(1, false) || Time < 0 || Time >= 24 * 3600) return false;
            return Date.Day <= DateTime.DaysInMonth(Date.Year, Date.Month);
        }

        public DateTime ToDateTime() => Date.ToDateTime(true).AddSeconds(Time);

        public DateTime A() => ToDateTime();

        public BlockExpiry AddHours(double hours) => new BlockExpiry(ToDateTime().AddHours(hours));

        public BlockExpiry AddDays(double days) => new BlockExpiry(ToDateTime().AddDays(days));

        /// <summary>The stamp form DateParser.ParseDateStamp reads back: "1970-01-01 00:00:00".</summary>
        public string c() => ToString();

        public override string ToString() => Date + " " + (Time / 3600).ToString("D2") + ":" + (Time / 60 % 60).ToString("D2") + ":" + (Time % 60).ToString("D2");

        public int CompareTo(BlockExpiry other)
        {
            int result = Date.CompareTo(other.Date);
            return result != 0 ? result : Time.CompareTo(other.Time);
        }

        public static bool operator <(BlockExpiry a, BlockExpiry b) => a.CompareTo(b) < 0;

        public static bool operator >(BlockExpiry a, BlockExpiry b) => a.CompareTo(b) > 0;

        public static bool operator <=(BlockExpiry a, BlockExpiry b) => a.CompareTo(b) <= 0;

        public static bool operator >=(BlockExpiry a, BlockExpiry b) => a.CompareTo(b) >= 0;

        public static bool operator ==(BlockExpiry a, BlockExpiry b) => a.CompareTo(b) == 0;

        public static bool operator !=(BlockExpiry a, BlockExpiry b) => a.CompareTo(b) != 0;

        public override bool Equals(object obj) => obj is BlockExpiry other && this == other;

        public override int GetHashCode() => HashCode.Combine(Date, Time);
    }
}
