using System;
using System.IO;
using Engine;
using Utilities;

namespace App.Cameras
{
	/// <summary>
	/// The battery indicator on the table: reads the battery's charge and whether it runs on it,
	/// and keeps where (edge and area), how opaque and how large it is drawn.
	/// </summary>
	public class PanelLayout
	{
		public const string PowerSupplyFolder = "/sys/class/power_supply";

		/// <summary>
		/// bWi: a battery was found; bWj: the battery is discharging; bWK: charge in percent (-1
		/// when unknown).
		/// </summary>
		public class BatteryState
		{
			public bool bWi;
			public bool bWj;
			public int bWK = -1;
		}

		private readonly DisplayProfile profile;
		private readonly BatteryState state = new BatteryState();
		private string batteryFolder;
		private bool horizontal = true;
		private Dimension area;
		private float opacity = 1f;
		private float scale = 1f;
		private bool visible;
		private bool loaded;

		public PanelLayout(DisplayProfile profile)
		{
			this.profile = profile;
		}

		/// <summary>
		/// Reads the battery again.
		/// </summary>
		public void A()
		{
			if (batteryFolder == null && Directory.Exists(PowerSupplyFolder))
			{
				foreach (string folder in Directory.GetDirectories(PowerSupplyFolder, "BAT*"))
				{
					batteryFolder = folder;
					break;
				}
			}
			state.bWi = batteryFolder != null;
			if (!state.bWi)
			{
				state.bWj = false;
				state.bWK = -1;
				return;
			}
			try
			{
				int percent;
				state.bWK = int.TryParse(File.ReadAllText(Path.Combine(batteryFolder, "capacity")).Trim(), out percent) ? percent : -1;
				state.bWj = string.Equals(File.ReadAllText(Path.Combine(batteryFolder, "status")).Trim(), "Discharging", StringComparison.OrdinalIgnoreCase);
			}
			catch (IOException e)
			{
				Log2.LogStep("Battery: " + e.Message);
				state.bWK = -1;
			}
		}

		/// <summary>
		/// True when there is a battery to show.
		/// </summary>
		public bool a()
		{
			return state.bWi;
		}

		public BatteryState B()
		{
			return state;
		}

		public void SetPlacement(bool horizontal, Dimension area)
		{
			this.horizontal = horizontal;
			this.area = area;
		}

		public void SetOpacity(float opacity)
		{
			this.opacity = Math.Max(0f, Math.Min(1f, opacity));
		}

		public void A(float scale)
		{
			this.scale = scale;
		}

		public void A(bool show)
		{
			visible = show;
		}

		/// <summary>
		/// Makes the indicator's graphics.
		/// </summary>
		public void b()
		{
			loaded = profile != null;
		}

		/// <summary>
		/// Drops the indicator's graphics.
		/// </summary>
		public void C()
		{
			loaded = false;
			visible = false;
		}
	}
}
