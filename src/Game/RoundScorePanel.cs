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
		/// Opens the panel (the in-game menu's Scores button, and each hand's end).
		/// </summary>
		public void C()
		{
			visible = true;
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
				alpha = System.Math.Min(1f, alpha + game.GetProgram().FrameTime / FadeTime);
			}
		}

		/// <summary>
		/// A press anywhere closes the open panel and is used up, except at a hand's end, where it
		/// goes on to the table to start the next hand.
		/// </summary>
		public bool HandleInput(in InputEvents.InputEvent e)
		{
			if (!visible || !e.IsPress)
			{
				return false;
			}
			visible = false;
			GameContext table = game.GetHeartsGame();
			return table == null || table.getState().PlayingVars.State != PlayingController.PlayingPhase.RoundEnding;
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
			float height = text.TextHeight();
			text.SetUniformScaleInUnits(height > 0f ? LineHeight * 0.8f / height : 1f);
			for (int i = 0; i < lines.Count; i++)
			{
				text.DrawTextCentred(area.CenterX, area.Y + LineHeight * (i + 1), new LocalizedText(lines[i]), false);
			}
			text.EndDrawing();
		}

		/// <summary>
		/// Makes the lines from the game's scores (the players, each hand's points, the totals)
		/// and sizes the panel to them.
		/// </summary>
		private void Layout()
		{
			lines.Clear();
			lines.Add("Scores");
			GameContext table = game.GetHeartsGame();
			if (table != null && table.IsReady(false))
			{
				ref GameTypes.GameVariables v = ref table.getVars();
				string[] names = new string[v.NumPlayers];
				string[] totals = new string[v.NumPlayers];
				for (int p = 0; p < v.NumPlayers; p++)
				{
					names[p] = v.Players[p].GetName();
					totals[p] = v.Players[p].Score.ToString();
				}
				lines.Add(string.Join("   ", names));
				for (int h = System.Math.Max(0, v.NumHandScoresRecorded - MaxLines); h < v.NumHandScoresRecorded && h < GameTypes.ScoreHistoryLength; h++)
				{
					string[] hand = new string[v.NumPlayers];
					for (int p = 0; p < v.NumPlayers; p++)
					{
						hand[p] = v.Players[p].ScoreHistory[h].ToString();
					}
					lines.Add((h + 1) + ":   " + string.Join("   ", hand));
				}
				lines.Add("Total:   " + string.Join("   ", totals));
			}
			else
			{
				lines.Add("No rounds yet");
			}
			area = new Dimension(320f - Width / 2f, top ?? DefaultTop, Width, LineHeight * (lines.Count + 1));
		}
	}
}
