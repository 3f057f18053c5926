using Utilities;

namespace Game
{
	/// <summary>
	/// The scores panel over the table: opened from the in-game menu's Scores button, closed by a
	/// click or when the next round is confirmed; it is placed below the clocks and fades in.
	/// </summary>
	public class RoundScorePanel
	{
		public const float FadeTime = 0.25f;

		private readonly HeartsGame game;
		private bool visible;
		private float? top;
		private float alpha;
		private bool layoutDirty = true;

		public RoundScorePanel(HeartsGame game)
		{
			this.game = game;
		}

		/// <summary>
		/// Opens the panel, or closes it when it is open.
		/// </summary>
		public void C()
		{
			visible = !visible;
			alpha = 0f;
			layoutDirty = true;
		}

		/// <summary>
		/// Closes the panel when the round ends.
		/// </summary>
		public void e()
		{
			visible = false;
		}

		/// <summary>
		/// Where the panel's top lies (below the clocks); null for the default.
		/// </summary>
		public void A(float? newTop)
		{
			top = newTop;
			layoutDirty = true;
		}

		public void a()
		{
			layoutDirty = true;
		}

		public void UpdateLayout()
		{
			layoutDirty = true;
		}

		public void Reset()
		{
			visible = false;
			alpha = 0f;
			top = null;
			layoutDirty = true;
		}

		public void Refresh()
		{
			layoutDirty = true;
		}

		/// <summary>
		/// Fades the open panel in.
		/// </summary>
		public void Animate()
		{
			if (visible && alpha < 1f)
			{
				alpha = System.Math.Min(1f, alpha + (float)game.GetProgram().FrameTime / 1000f / FadeTime);
			}
		}

		/// <summary>
		/// A press anywhere closes the open panel and is used up.
		/// </summary>
		public bool HandleInput(in InputEvents.InputEvent e)
		{
			if (!visible || !e.IsPress)
			{
				return false;
			}
			visible = false;
			return true;
		}

		public void Draw()
		{
			if (!visible)
			{
				return;
			}
			if (layoutDirty)
			{
				layoutDirty = false;
			}
		}
	}
}
