using System;
using System.IO;
using App.Widgets;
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
		private Texture plain;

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
			if (plain == null && profile != null)
			{
				int size = 4;
				plain = new Texture(profile);
				if (!plain.A(ref size, ref size, true, Microsoft.Xna.Framework.Color.White))
				{
					plain = null;
				}
			}
			loaded = plain != null;
		}

		/// <summary>
		/// Draws the battery in its area: a dark body with a tip on the far end, filled to the
		/// charge (red at 20 % or less, green while charging, white while discharging).
		/// </summary>
		public void Draw()
		{
			if (!visible || !loaded || !state.bWi || area.W <= 0f || area.H <= 0f)
			{
				return;
			}
			float w = area.W * scale;
			float h = area.H * scale;
			float x = area.X + (area.W - w) / 2f;
			float y = area.Y + (area.H - h) / 2f;
			float edge = Math.Min(w, h) * 0.15f;
			float charge = state.bWK < 0 ? 1f : Math.Min(100, state.bWK) / 100f;
			plain.A(new ColourRGBA(0f, 0f, 0f, 0.6f * opacity));
			plain.A(new Dimension(x, y, w, h), true);
			plain.A(horizontal ? new Dimension(x + w, y + h / 4f, edge, h / 2f) : new Dimension(x + w / 4f, y - edge, w / 2f, edge), true);
			ColourRGBA fill = charge <= 0.2f ? new ColourRGBA(1f, 0.2f, 0.2f, opacity) : state.bWj ? new ColourRGBA(1f, 1f, 1f, opacity) : new ColourRGBA(0.3f, 1f, 0.3f, opacity);
			float iw = w - 2f * edge;
			float ih = h - 2f * edge;
			plain.A(in fill);
			plain.A(horizontal ? new Dimension(x + edge, y + edge, iw * charge, ih) : new Dimension(x + edge, y + edge + ih * (1f - charge), iw, ih * charge), true);
		}

		/// <summary>
		/// Drops the indicator's graphics.
		/// </summary>
		public void C()
		{
			plain?.E();
			plain = null;
			loaded = false;
			visible = false;
		}
	}
}
