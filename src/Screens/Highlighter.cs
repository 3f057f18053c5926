using System;
using Engine;
using Utilities;

namespace Screens
{
	/// <summary>
	/// Follows a horizontal swipe over an area: the drag offset is kept between a minimum and a
	/// maximum, and when the pointer is let go the swipe reports its share of the range as an
	/// angle (negative: back, positive: forward).
	/// </summary>
	public class Highlighter
	{
		private Dimension area;
		private float min;
		private float max;
		private bool running;
		private bool dragging;
		private float startX;
		private float offset;
		private float released;

		public Highlighter(DisplayProfile profile)
		{
		}

		public void Start(Dimension area, bool horizontal, bool wrap, float start, int min, int max, int steps, int first, bool a, bool b, int c, int d, int e, int f, int g, bool h, int i)
		{
			this.area = area;
			this.min = Math.Min(min, max);
			this.max = Math.Max(min, max);
			offset = start;
			released = 0f;
			dragging = false;
			running = true;
		}

		public void Stop()
		{
			running = false;
			dragging = false;
			offset = 0f;
			released = 0f;
		}

		public bool IsRunning()
		{
			return running;
		}

		/// <summary>
		/// Per frame: an offset left after release springs back.
		/// </summary>
		public void Step()
		{
			if (!running || dragging)
			{
				return;
			}
			offset *= 0.8f;
			if (Math.Abs(offset) < 0.5f)
			{
				offset = 0f;
			}
		}

		/// <summary>
		/// The swipe just let go, as a share of the range; 0 while dragging or after it was read.
		/// </summary>
		public float GetAngle()
		{
			float angle = released;
			released = 0f;
			return angle;
		}

		public bool HandleInput(in InputEvents.InputEvent e)
		{
			if (!running)
			{
				return false;
			}
			switch (e.Kind)
			{
				case InputEvents.InputKind.PointerButton:
				case InputEvents.InputKind.Touch:
					if (!e.IsPress || !area.ContainsPoint(e.Position.X, e.Position.Y))
					{
						return false;
					}
					dragging = true;
					startX = e.Position.X - offset;
					return true;
				case InputEvents.InputKind.PointerMove:
				case InputEvents.InputKind.TouchMove:
					if (!dragging)
					{
						return false;
					}
					offset = Math.Max(min, Math.Min(max, e.Position.X - startX));
					return true;
				case InputEvents.InputKind.MouseUp:
					if (!dragging)
					{
						return false;
					}
					dragging = false;
					float range = offset < 0 ? -min : max;
					released = range > 0 ? -offset / range : 0f;
					return true;
			}
			return false;
		}
	}
}
