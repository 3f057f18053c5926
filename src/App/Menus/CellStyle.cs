using System;

namespace App.Menus
{
	/// <summary>
	/// One candle of a chart series: the open, high, low and close values of a time slot, its
	/// volume and the moving averages at that slot.
	/// </summary>
	public class CellStyle
	{
		public DateTime Time;

		public decimal Open;

		public decimal High;

		public decimal Low;

		public decimal Close;

		public decimal Volume;

		public CellStyle.AverageSet Averages;

		public string ToText(string format)
		{
			return string.Format("{0:u} O {1} H {2} L {3} C {4} V {5}", this.Time, this.Open.ToString(format), this.High.ToString(format), this.Low.ToString(format), this.Close.ToString(format), this.Volume.ToString(format));
		}

		public struct AverageSet
		{
			public decimal Fast;

			public decimal Medium;

			public decimal Slow;
		}
	}
}
