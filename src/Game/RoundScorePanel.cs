using System.Collections.Generic;
using App.Widgets;
using Engine;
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
		private const float DefaultTop = 40f;
		private const float Width = 260f;
		private const float LineHeight = 18f;
		private const int MaxLines = 12;

		private readonly HeartsGame game;
		private bool visible;
		private float? top;
		private float alpha;
		private bool layoutDirty = true;
		private readonly List<string> lines = new List<string>();
		private Dimension area;
		private Texture plain;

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

		public void a() => Refresh();

		public void UpdateLayout() => Refresh();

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

		/// <summary>
		/// Draws the panel: a title, one line per round (the last MaxLines) and the totals.
		/// </summary>
		public void Draw()
		{
			if (!visible)
			{
				return;
			}
			if (layoutDirty)
			{
				Layout();
				layoutDirty = false;
			}
			if (plain == null)
			{
				int size = 4;
				plain = new Texture(game.GetProgram());
				if (!plain.A(ref size, ref size, true, Microsoft.Xna.Framework.Color.White))
				{
					plain = null;
					return;
				}
			}
			plain.A(new ColourRGBA(0f, 0f, 0f, 0.75f * alpha));
			plain.A(in area, true);
			TextRenderer text = game.GetWindowInfo();
			if (text == null)
			{
				return;
			}
			text.BeginDrawing(1, true);
			text.SetColourValue(new ColourRGBA(1f, 1f, 1f, alpha));
			text.SetUniformScaleInUnits(LineHeight * 0.7f);
			for (int i = 0; i < lines.Count; i++)
			{
				text.DrawTextCentred(area.CenterX, area.Y + LineHeight * (i + 1), new LocalizedText(lines[i]), false);
			}
			text.EndDrawing();
		}

		/// <summary>
		/// Makes the lines from the game's score sheet and sizes the panel to them.
		/// </summary>
		private void Layout()
		{
			lines.Clear();
			lines.Add("Scores");
			List<short[]> rounds = game.GetHeartsGame()?.Scores.Lines;
			int[] totals = null;
			if (rounds != null)
			{
				for (int r = 0; r < rounds.Count; r++)
				{
					short[] round = rounds[r];
					if (round == null)
					{
						continue;
					}
					if (totals == null)
					{
						totals = new int[round.Length];
					}
					for (int p = 0; p < round.Length && p < totals.Length; p++)
					{
						totals[p] += round[p];
					}
					if (r >= rounds.Count - MaxLines)
					{
						lines.Add((r + 1) + ":   " + string.Join("   ", round));
					}
				}
			}
			lines.Add(totals != null ? "Total:   " + string.Join("   ", totals) : "No rounds yet");
			area = new Dimension(320f - Width / 2f, top ?? DefaultTop, Width, LineHeight * (lines.Count + 1));
		}
	}
}
