using System.Collections.Generic;

namespace App.Menus
{
	/// <summary>
	/// The candles of one chart series, oldest first.
	/// </summary>
	public class CandleSet
	{
		public List<CellStyle> Candles = new List<CellStyle>();
	}
}
