/*
 * Builds fixed seating schedules for a 16-player or 9-player round-robin, holds the serializable
 * round, match and seat types those schedules are made of, and a session object that owns the two
 * tournament screens. Each create method fills a literal table of rounds and, when asked, shuffles
 * player numbers inside each match. The 1-based table numbers become 0-based through the Match2
 * flag. Round2, Match2 and Seat each have a copy constructor that rebuilds the objects one level
 * down, so a copied round shares no Match2 or Seat objects with its source. PlayerStats derives
 * percentages and a score from three counters.
 */
using System.Collections.Generic;
using System.Linq;

using App.Core;
using App.Menus;
using App.Widgets;
using Game;
using Utilities;

namespace App.Cameras
{
	public class Schedule
	{
		/// <summary>
		/// Returns 5 rounds of 4 four-seat matches; when e is true, the seat order inside every
		/// match is scrambled.
		/// </summary>
		public static Schedule.Round2[] CreateLargeSchedule(bool e)
		{
			// Each round seats every number from 1 to 16 exactly once. Player 1, for example,
			// meets 2,3,4 / 5,9,13 / 6,11,16 / 7,12,14 / 8,10,15, so it shares a match with each
			// of the other 15 once.
			Schedule.Round2[] f = new Schedule.Round2[]
			{
				new Schedule.Round2(new Schedule.Match2(1, 2, 3, 4, true), new Schedule.Match2(5, 6, 7, 8, true), new Schedule.Match2(9, 10, 11, 12, true), new Schedule.Match2(13, 14, 15, 16, true)),
				new Schedule.Round2(new Schedule.Match2(1, 5, 9, 13, true), new Schedule.Match2(2, 6, 10, 14, true), new Schedule.Match2(3, 7, 11, 15, true), new Schedule.Match2(4, 8, 12, 16, true)),
				new Schedule.Round2(new Schedule.Match2(1, 6, 11, 16, true), new Schedule.Match2(2, 5, 12, 15, true), new Schedule.Match2(3, 8, 9, 14, true), new Schedule.Match2(4, 7, 10, 13, true)),
				new Schedule.Round2(new Schedule.Match2(1, 7, 12, 14, true), new Schedule.Match2(2, 8, 11, 13, true), new Schedule.Match2(3, 5, 10, 16, true), new Schedule.Match2(4, 6, 9, 15, true)),
				new Schedule.Round2(new Schedule.Match2(1, 8, 10, 15, true), new Schedule.Match2(2, 7, 9, 16, true), new Schedule.Match2(3, 6, 12, 13, true), new Schedule.Match2(4, 5, 11, 14, true))
			};
			// Swapping only reorders player numbers between seats of one match, so who plays whom
			// in each round stays the same.
			if (e)
			{
				foreach (Schedule.Round2 r in f)
				{
					foreach (Schedule.Match2 k in r.Matches)
					{
						// The do-while below needs two different indices, and a single seat has
						// only index 0.
						if (k.Seats?.Length > 1)
						{
							// Twenty swaps per match; with 4 seats each pass exchanges two seats'
							// players.
							for (int l = 0; l < 20; l++)
							{
								int m = TimeUtil.A(k.Seats.Length, false);
								int n;
								// Draws again until n differs from m, so every pass really
								// exchanges two seats.
								do
								{
									n = TimeUtil.A(k.Seats.Length, false);
								}
								while (n == m);
								int o = k.Seats[m].PlayerNumber;
								k.Seats[m].PlayerNumber = k.Seats[n].PlayerNumber;
								k.Seats[n].PlayerNumber = o;
							}
						}
					}
				}
			}
			return f;
		}
		/// <summary>
		/// Same layout as the large schedule for 9 players: 4 rounds of 3 three-seat matches, with
		/// the same optional in-match shuffle.
		/// </summary>
		public static Schedule.Round2[] CreateSmallSchedule(bool e)
		{
			// Each round seats 1 to 9 once; player 1 meets 2,3 / 4,7 / 5,9 / 6,8, which is each
			// other player exactly once.
			Schedule.Round2[] f = new Schedule.Round2[]
			{
				new Schedule.Round2(new Schedule.Match2(1, 2, 3, true), new Schedule.Match2(4, 5, 6, true), new Schedule.Match2(7, 8, 9, true)),
				new Schedule.Round2(new Schedule.Match2(1, 4, 7, true), new Schedule.Match2(2, 5, 8, true), new Schedule.Match2(3, 6, 9, true)),
				new Schedule.Round2(new Schedule.Match2(1, 5, 9, true), new Schedule.Match2(2, 6, 7, true), new Schedule.Match2(3, 4, 8, true)),
				new Schedule.Round2(new Schedule.Match2(1, 6, 8, true), new Schedule.Match2(2, 4, 9, true), new Schedule.Match2(3, 5, 7, true))
			};
			if (e)
			{
				foreach (Schedule.Round2 r in f)
				{
					foreach (Schedule.Match2 k in r.Matches)
					{
						if (k.Seats?.Length > 1)
						{
							for (int l = 0; l < 20; l++)
							{
								int m = TimeUtil.A(k.Seats.Length, false);
								int n;
								do
								{
									n = TimeUtil.A(k.Seats.Length, false);
								}
								while (n == m);
								int o = k.Seats[m].PlayerNumber;
								k.Seats[m].PlayerNumber = k.Seats[n].PlayerNumber;
								k.Seats[n].PlayerNumber = o;
							}
						}
					}
				}
			}
			return f;
		}

		[ProtoBuf.ProtoContractAttribute]
		public class FlagSettings
		{
			/// <summary>
			/// Protobuf member numbers identify fields in stored data, so renumbering makes
			/// existing data unreadable.
			/// </summary>
			[ProtoBuf.ProtoMemberAttribute(1)]
			public bool IsEnabled;

			/// <summary>
			/// Second name for IsEnabled; both read and write the same field.
			/// </summary>
			public bool bTV { get { return IsEnabled; } set { IsEnabled = value; } }

			public FlagSettings(Schedule.FlagSettings e)
			{
				// A null source leaves IsEnabled at its default of false.
				if (e != null)
				{
					DataHelpers.CopyMembers(this, e);
				}
			}

			public FlagSettings()
			{
			}
		}
		[ProtoBuf.ProtoContractAttribute]
		public class Round2
		{
			[ProtoBuf.ProtoMemberAttribute(1)]
			public Schedule.Match2[] Matches;

			public Round2(Schedule.Match2 e, Schedule.Match2 f, Schedule.Match2 g, Schedule.Match2 h)
			{
				Matches = new Schedule.Match2[]
				{
					e,
					f,
					g,
					h
				};
			}

			public Round2(Schedule.Match2 e, Schedule.Match2 f, Schedule.Match2 g)
			{
				Matches = new Schedule.Match2[]
				{
					e,
					f,
					g
				};
			}

			public Round2()
			{
			}

			/// <summary>
			/// Deep copy: each match is rebuilt through the Match2 copy constructor. A null source
			/// is logged and leaves Matches null.
			/// </summary>
			public Round2(Schedule.Round2 e)
			{
				if (e == null)
				{
					Log2.LogNoteD(null);
					return;
				}
				if (e.Matches != null)
				{
					Matches = new Schedule.Match2[e.Matches.Length];
					for (int f = 0; f < e.Matches.Length; f++)
					{
						Matches[f] = new Schedule.Match2(e.Matches[f]);
					}
				}
			}

			public Schedule.Match2 GetMatch(int e)
			{
				return ArrayUtil.a<Schedule.Match2>(Matches, e, true, true);
			}
		}
		[ProtoBuf.ProtoContractAttribute]
		public class Match2
		{
			[ProtoBuf.ProtoMemberAttribute(1)]
			public Schedule.Seat[] Seats;

			[ProtoBuf.ProtoMemberAttribute(2)]
			public Schedule.StartSide StartSide;

			/// <summary>
			/// With i true the arguments are read as 1-based and stored minus one, so Match2(1, 2,
			/// 3, 4, true) holds players 0, 1, 2, 3.
			/// </summary>
			public Match2(int e, int f, int g, int h, bool i = false)
			{
				Seats = new Schedule.Seat[4];
				if (i)
				{
					Seats[0] = new Schedule.Seat(e - 1);
					Seats[1] = new Schedule.Seat(f - 1);
					Seats[2] = new Schedule.Seat(g - 1);
					Seats[3] = new Schedule.Seat(h - 1);
				}
				else
				{
					Seats[0] = new Schedule.Seat(e);
					Seats[1] = new Schedule.Seat(f);
					Seats[2] = new Schedule.Seat(g);
					Seats[3] = new Schedule.Seat(h);
				}
				StartSide = Schedule.StartSide.Home;
			}

			public Match2(int e, int f, int g, bool h = false)
			{
				Seats = new Schedule.Seat[3];
				if (h)
				{
					Seats[0] = new Schedule.Seat(e - 1);
					Seats[1] = new Schedule.Seat(f - 1);
					Seats[2] = new Schedule.Seat(g - 1);
				}
				else
				{
					Seats[0] = new Schedule.Seat(e);
					Seats[1] = new Schedule.Seat(f);
					Seats[2] = new Schedule.Seat(g);
				}
				StartSide = Schedule.StartSide.Home;
			}

			/// <summary>
			/// A null source is logged and returns with Seats null and StartSide at its default.
			/// </summary>
			public Match2(Schedule.Match2 e)
			{
				if (e == null)
				{
					Log2.LogNoteD(null);
					return;
				}
				Seats = ArrayHelper.CloneArray(e.Seats, false);
				if (Seats != null)
				{
					// Each cloned slot is replaced by a fresh Seat, so the copy and the source
					// never share Seat objects.
					for (int f = 0; f < Seats.Length; f++)
					{
						Seats[f] = new Schedule.Seat(e.Seats[f]);
					}
				}
				StartSide = e.StartSide;
			}

			public Match2()
			{
			}

			/// <summary>
			/// True when at least one seat holds player number e; false when Seats is null or
			/// nothing matches.
			/// </summary>
			public bool ContainsPlayer(int e)
			{
				if (Seats == null)
				{
					return false;
				}
				IEnumerable<Schedule.Seat> g = Seats.Where(s => s.PlayerNumber == e);
				if (g == null)
				{
					return false;
				}
				int h = g.Count();
				if (h == 0)
				{
					return false;
				}
				// A player in more than one seat is logged with the count but still counts as
				// present.
				if (h > 1)
				{
					Log2.LogStep(string.Format("Player {0} found {1} times.", e, h));
					return true;
				}
				return true;
			}
		}
		[ProtoBuf.ProtoContractAttribute]
		public class Seat
		{
			[ProtoBuf.ProtoMemberAttribute(1)]
			public int PlayerNumber;

			[ProtoBuf.ProtoMemberAttribute(2)]
			public int Table;

			public Seat(int e)
			{
				PlayerNumber = e;
			}

			/// <summary>
			/// Copies both PlayerNumber and Table.
			/// </summary>
			public Seat(Schedule.Seat e)
			{
				PlayerNumber = e.PlayerNumber;
				Table = e.Table;
			}

			public Seat()
			{
			}
		}
		[ProtoBuf.ProtoContractAttribute]
		public class PlayerEntry
		{
			[ProtoBuf.ProtoMemberAttribute(1)]
			public string Name;

			[ProtoBuf.ProtoMemberAttribute(2)]
			public int Id;

			/// <summary>
			/// Only Name and Id carry protobuf members; the fields from here down are not
			/// serialized.
			/// </summary>
			public Texture Texture;

			public Engine.TexCoords Portrait;

			public float Rating;

			public SpeechBubble Avatar;

			public float? Handicap;

			public Schedule.PlayerStats Stats;

			public int Seat;

			public PlayerEntry()
			{
				// Gives every default-built entry a Stats object with zero counters.
				Stats = new Schedule.PlayerStats();
			}

			public PlayerEntry(Schedule.PlayerEntry e)
			{
				if (e == null)
				{
					Log2.LogNoteD(null);
					return;
				}
				// After the member copy, the texture and avatar are dropped and Stats is rebuilt,
				// so the copy does not share them with the source.
				DataHelpers.CopyMembers(this, e);
				Avatar = null;
				Texture = null;
				Stats = new Schedule.PlayerStats(e.Stats);
			}

			public bool IsNameValid()
			{
				if (StringUtil.A(Name))
				{
					Log2.LogStep("No player name.");
					return false;
				}
				return true;
			}
		}
		public class PlayerStats
		{
			public uint Wins;

			public uint Losses;

			public uint Draws;

			public uint btE => Wins;

			public uint btF => Losses;

			public PlayerStats()
			{
			}

			/// <summary>
			/// A null source leaves all three counters at zero.
			/// </summary>
			public PlayerStats(Schedule.PlayerStats e)
			{
				if (e == null)
				{
					return;
				}
				Wins = e.Wins;
				Losses = e.Losses;
				Draws = e.Draws;
			}

			public uint GetTotalGames()
			{
				return Wins + Losses + Draws;
			}

			/// <summary>
			/// Returns a percentage from 0 to 100: 3 wins, 1 loss and 0 draws give 300 / 4 = 75. No
			/// games gives 0 instead of dividing by zero.
			/// </summary>
			public float GetWinRate()
			{
				uint e = GetTotalGames();
				if (e == 0u)
				{
					return 0f;
				}
				return Wins * 100f / e;
			}

			public float GetLossRate()
			{
				uint e = GetTotalGames();
				if (e == 0u)
				{
					return 0f;
				}
				return Losses * 100f / e;
			}

			public float GetDrawRate()
			{
				uint e = GetTotalGames();
				if (e == 0u)
				{
					return 0f;
				}
				return Draws * 100f / e;
			}

			/// <summary>
			/// Ten points per win and two per loss, draws add nothing: 3 wins and 1 loss give 32.
			/// The counters are cast to int, and a result at or below zero returns 0.
			/// </summary>
			public uint GetScore()
			{
				int e = (int)Wins * 10 + (int)Losses * 2;
				if (e <= 0)
				{
					return 0u;
				}
				return (uint)e;
			}

			public uint A() => GetTotalGames();

			public uint C() => GetScore();
		}
		/// <summary>
		/// Stored as a signed byte; both numeric Match2 constructors set Home.
		/// </summary>
		public enum StartSide : sbyte
		{
			Home,
			Away,
			Neutral
		}
	}

	/// <summary>
	/// Ties a screen host, a launch manager and a tournament factory to one setup screen and one
	/// management screen, both created once in the constructor.
	/// </summary>
	public class CabinetSession
	{
		private ScreenHost mHost;
		internal LaunchManager manager;
		private SessionFactory mFactory;
		private TournamentSetupScreen mNewSessionView;
		private TournamentScreen mManageSessionView;

		public TournamentSetupScreen GetNewSessionView()
		{
			return mNewSessionView;
		}

		public TournamentScreen GetManageSessionView()
		{
			return mManageSessionView;
		}

		public TournamentSetupScreen GetSetupScreen() => GetNewSessionView();

		public Tournament GetTournamentSetup() => CreateSession();

		/// <summary>
		/// Back to the setup screen after its rules were edited.
		/// </summary>
		public void Refresh(bool animated)
		{
			mHost.ShowScreen(NewSessionMode, animated);
		}

		public void ReturnToTournament()
		{
			mHost.ShowScreen(ManageSessionMode);
		}

		public CabinetSession(ScreenHost e, LaunchManager f, SessionFactory g)
		{
			mHost = e;
			manager = f;
			mFactory = g;
			// Both screens receive this session, the host and the fixed screen id that Refresh and
			// ReturnToTournament show.
			mNewSessionView = new TournamentSetupScreen(this, mHost, NewSessionMode);
			mManageSessionView = new TournamentScreen(this, mHost, ManageSessionMode);
		}

		/// <summary>
		/// Returns a new Tournament from the factory. A missing factory or a null result is logged
		/// and gives null, so callers such as GetTournamentSetup must check.
		/// </summary>
		internal Tournament CreateSession()
		{
			Tournament e = mFactory?.Invoke();
			if (e == null)
			{
				Log2.LogNoteF(null);
				return null;
			}
			return e;
		}

		/// <summary>
		/// Loads the setup screen first; if that fails, the management screen is not tried.
		/// </summary>
		public bool IsReady()
		{
			if (!((ScreenBase)mNewSessionView).TryLoad())
			{
				return false;
			}
			if (!((ScreenBase)mManageSessionView).TryLoad())
			{
				return false;
			}
			return true;
		}

		public bool CanClose()
		{
			return true;
		}

		public void OnOpen()
		{
		}

		public void OnClose()
		{
		}

		/// <summary>
		/// The check on e runs first; when it fails, the id is logged and rejected before the
		/// comparison with either session id.
		/// </summary>
		public static bool IsSessionMode(ScreenId e)
		{
			if (!e.a())
			{
				Log2.LogNoteD(null);
				return false;
			}
			if (e == NewSessionMode)
			{
				return true;
			}
			if (e == ManageSessionMode)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// These ids are how the host tells the two session screens apart; IsSessionMode accepts
		/// only these two.
		/// </summary>
		public static readonly ScreenId NewSessionMode = new ScreenId("tNEW");

		public static readonly ScreenId ManageSessionMode = new ScreenId("tMAN");

		public delegate Tournament SessionFactory();
	}
}
