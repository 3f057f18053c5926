/*
 * Keeps the state of a multi-round tournament with 3 or 4 seats per table, and stores it with
 * protobuf through an encrypted store. Setup calls Reset, then BuildGames, CreatePlayers and
 * LoadPlayerPictures once PlayerCount and CompetitionType2 are set; CreatePlayers needs the games
 * that BuildGames makes. During play, the first match of the current round is treated as the local
 * player's table, results go through callbacks, and ComputeRankings turns finished matches into
 * stats and an order. The callbacks and file paths are not protobuf members, so Load reads a bare
 * copy and CopyFrom moves its data into the live instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ProtoBuf;
using Utilities;
using App.Core;
using App.Menus;

namespace App.Cameras
{
	[ProtoContract]
	public class Tournament
	{
		/// <summary>
		/// Hooks the host passes to the constructor, so the class itself only does bookkeeping.
		/// Several callers below treat a missing hook as a failure, and others simply skip it.
		/// </summary>
		public delegate Schedule.PlayerEntry[] PlayerFactory(int num);
		public delegate bool PlayerPictureLoader(Schedule.PlayerEntry player);
		public delegate byte[] DataSerializer(Tournament tournament);
		public delegate bool TournamentValidator(Tournament tournament);
		public delegate bool OtherGamesFiller(Tournament tournament, out bool didFill);
		public delegate void ScoreReporter(ScreenId setup);
		public delegate void TournamentClosed(Tournament tournament);
		public delegate void MatchInitializer(Tournament tournament, TournamentSetupScreen dis, TournamentScreen dspu);
		public delegate bool OutcomeSetter(Tournament tournament, bool local, ScoreReporter setup);
		public delegate bool TrophyAddingHandler(Tournament tournament, UserCabinet.Trophy trophy);
		public delegate UserCabinet CabinetProvider(Tournament tournament);

		#region Properties
		/// <summary>
		/// Neither this nor the other fields without ProtoMember are serialized, so an instance
		/// read from disk has no paths or callbacks.
		/// </summary>
		readonly DisplayProfile 			file;
		readonly EncryptedStore loader;
		[ProtoMember(1)]
		public Schedule.FlagSettings		Options;
		[ProtoMember(2)]
		public Schedule.Round2		[]Games;
		[ProtoMember(3)]
		public Schedule.PlayerEntry			[]Players;
		[ProtoMember(4)]
		public CompetitionType	CompetitionType2;
		[ProtoMember(5)]
		public sbyte						PlayerCount;
		[ProtoMember(6)]
		public int							CurrentGameIndex;
		[ProtoMember(7)]
		public DateTime?					CompletedAt;
		[ProtoMember(8)]
		public bool							Added;
		[ProtoMember(9)]
		public byte							[]Data;
		/// <summary>
		/// Alias for Data, so both names read and write the same serialized field.
		/// </summary>
		public byte[] RulesData { get { return Data; } set { Data = value; } }

		readonly string					folderName;
		readonly string					name;
		/// <summary>
		/// Filled by ComputeRankings: entry r holds the index into Players of the player ranked r.
		/// It is not serialized.
		/// </summary>
		public int							[]PlayerOrder;
		readonly PlayerFactory					playersCreator;
		readonly PlayerPictureLoader					playerPictureLoader;
		readonly DataSerializer					saveCabinetCreator;

		readonly MatchInitializer					setupMatchCallback;
		readonly OutcomeSetter					startGameCallback;
		readonly OtherGamesFiller					fillOtherGamesCallback;
		readonly TournamentClosed					cleanupCallback;
		readonly TrophyAddingHandler					trophyAddingCallback;
		readonly CabinetProvider					lookupCabinetCallback;

		[Obfuscation]
		public enum CompetitionType : sbyte
		{
			Sprint = 0,
			Standard = 1,
			Marathon = 2,
		}
		#endregion

		/// <summary>
		/// Options is copied through the FlagSettings copy constructor rather than shared. Reset
		/// runs last, so the new tournament starts cleared and Data already holds the serializer's
		/// output.
		/// </summary>
		public Tournament(DisplayProfile passedFile, EncryptedStore passedLoader, Schedule.FlagSettings passedOptions, string passedFolderName, string passedName, PlayerFactory passedPlayersCreator, PlayerPictureLoader passedPlayerPictureLoader, DataSerializer passedSaveCabinetCreator, MatchInitializer passedSetupMatchCallback, OutcomeSetter passedStartGameCallback, OtherGamesFiller passedFillOtherGamesCallback, TournamentClosed passedCleanupCallback, TrophyAddingHandler passedTrophyAddingCallback, CabinetProvider passedLookupCabinetCallback)
		{
			file = passedFile;
			loader = passedLoader;
			Options = new Schedule.FlagSettings(passedOptions);
			folderName = passedFolderName;
			name = passedName;
			playersCreator = passedPlayersCreator;
			playerPictureLoader = passedPlayerPictureLoader;
			saveCabinetCreator = passedSaveCabinetCreator;
			setupMatchCallback = passedSetupMatchCallback;
			startGameCallback = passedStartGameCallback;
			fillOtherGamesCallback = passedFillOtherGamesCallback;
			cleanupCallback = passedCleanupCallback;
			trophyAddingCallback = passedTrophyAddingCallback;
			lookupCabinetCallback = passedLookupCabinetCallback;

			Reset();
		}

		/// <summary>
		/// Used for deserialization. An instance made this way has null callbacks, a null store and
		/// null paths, so it should only act as a CopyFrom source.
		/// </summary>
		public Tournament()
		{
		}

		/// <summary>
		/// Deep-copies the games and players entry by entry, so later edits do not reach the
		/// source. Options, CompletedAt and PlayerOrder are not copied. If source.Players is null,
		/// the current Players stays as it was.
		/// </summary>
		public bool CopyFrom(Tournament source)
		{
			if (source == null)
			{
				Log2.LogNoteD("Setup failed.");
				return false;
			}
			Games = null;
			if (source.Games != null)
			{
				Games = new Schedule.Round2[source.Games.Length];
				for (int i = 0; i < source.Games.Length; i++)
				{
					Games[i] = new Schedule.Round2(source.Games[i]);
				}
			}
			if (source.Players != null)
			{
				Players = new Schedule.PlayerEntry[source.Players.Length];
				for (int i = 0; i < source.Players.Length; i++)
				{
					Players[i] = new Schedule.PlayerEntry(source.Players[i]);
				}
			}
			CompetitionType2 = source.CompetitionType2;
			PlayerCount = source.PlayerCount;
			CurrentGameIndex = source.CurrentGameIndex;
			Added = source.Added;

			Data = ArrayHelper.CloneArray(source.Data, false);

			return true;
		}

		#region Setup
		/// <summary>
		/// Pictures are released before Players is cleared, because afterwards the textures can no
		/// longer be reached. Serialize runs last, so Data reflects the cleared state.
		/// </summary>
		public void Reset()
		{
			ReleasePlayerPictures();
			CompetitionType2 = CompetitionType.Sprint;
			PlayerCount = 0;
			Games = null;
			CurrentGameIndex = 0;
			Players = null;
			CompletedAt = null;
			Added = false;
			Serialize();
		}
		internal void Serialize()
		{
			// Data becomes null when no serializer was supplied.
			Data = saveCabinetCreator?.Invoke(this);
		}
		/// <summary>
		/// Repeats one schedule per stage: Sprint uses one, Standard two and Marathon three. The
		/// large schedule is used for 4 seats and the small one for 3. For example, 3 seats with
		/// Marathon gives three small schedules joined end to end, and each round is copied into a
		/// new Round2. Any other combination fails, and a successful build restarts at round 0.
		/// </summary>
		internal bool BuildGames()
		{
			if (PlayerCount == 0)
			{
				Log2.LogNoteR("Bad num sides.");
				return false;
			}
			if (PlayerCount == 4 && CompetitionType2 == CompetitionType.Sprint)
			{
				Games = Schedule.CreateLargeSchedule(true);
			}
			else if (PlayerCount == 3 && CompetitionType2 == CompetitionType.Sprint)
			{
				Games = Schedule.CreateSmallSchedule(true);
			}
			else if (PlayerCount == 4 && CompetitionType2 == CompetitionType.Standard)
			{
				Schedule.Round2[] group1 = Schedule.CreateLargeSchedule(true);
				Schedule.Round2[] group2 = Schedule.CreateLargeSchedule(true);
				Games = new Schedule.Round2[group1.Length + group2.Length];
				for (int i = 0; i < group1.Length; i++)
				{
					Games[i] = new Schedule.Round2(group1[i]);
				}
				for (int i = 0; i < group2.Length; i++)
				{
					Games[i + group1.Length] = new Schedule.Round2(group2[i]);
				}
			}
			else if (PlayerCount == 3 && CompetitionType2 == CompetitionType.Standard)
			{
				Schedule.Round2[] group1 = Schedule.CreateSmallSchedule(true);
				Schedule.Round2[] group2 = Schedule.CreateSmallSchedule(true);
				Games = new Schedule.Round2[group1.Length + group2.Length];
				for (int i = 0; i < group1.Length; i++)
				{
					Games[i] = new Schedule.Round2(group1[i]);
				}
				for (int i = 0; i < group2.Length; i++)
				{
					Games[i + group1.Length] = new Schedule.Round2(group2[i]);
				}
			}
			else if (PlayerCount == 4 && CompetitionType2 == CompetitionType.Marathon)
			{
				Schedule.Round2[] group1 = Schedule.CreateLargeSchedule(true);
				Schedule.Round2[] group2 = Schedule.CreateLargeSchedule(true);
				Schedule.Round2[] group3 = Schedule.CreateLargeSchedule(true);
				Games = new Schedule.Round2[group1.Length + group2.Length + group3.Length];
				for (int i = 0; i < group1.Length; i++)
				{
					Games[i] = new Schedule.Round2(group1[i]);
				}
				for (int i = 0; i < group2.Length; i++)
				{
					Games[i + group1.Length] = new Schedule.Round2(group2[i]);
				}
				for (int i = 0; i < group3.Length; i++)
				{
					Games[i + group1.Length + group2.Length] = new Schedule.Round2(group3[i]);
				}
			}
			else if (PlayerCount == 3 && CompetitionType2 == CompetitionType.Marathon)
			{
				Schedule.Round2[] group1 = Schedule.CreateSmallSchedule(true);
				Schedule.Round2[] group2 = Schedule.CreateSmallSchedule(true);
				Schedule.Round2[] group3 = Schedule.CreateSmallSchedule(true);
				Games = new Schedule.Round2[group1.Length + group2.Length + group3.Length];
				for (int i = 0; i < group1.Length; i++)
				{
					Games[i] = new Schedule.Round2(group1[i]);
				}
				for (int i = 0; i < group2.Length; i++)
				{
					Games[i + group1.Length] = new Schedule.Round2(group2[i]);
				}
				for (int i = 0; i < group3.Length; i++)
				{
					Games[i + group1.Length + group2.Length] = new Schedule.Round2(group3[i]);
				}
			}
			else
			{
				Log2.LogStep(string.Format("Not supported for {0} x {1}.", PlayerCount, CompetitionType2));
				return false;
			}
			// Rejects a schedule that came back empty.
			if (!ArrayUtil.Any(Games, false))
			{
				Log2.LogNoteH("Bad games.");
				return false;
			}
			CurrentGameIndex = 0;
			return true;
		}
		/// <summary>
		/// Needs Games to exist first. The pool is PlayerCount squared: 16 for four seats and 9 for
		/// three. On any failure, Players is cleared so a partial list never stays behind.
		/// </summary>
		internal bool CreatePlayers()
		{
			if (PlayerCount == 0 || ArrayUtil.Empty(Games, false))
			{
				Log2.LogNoteR("Bad setup.");
				return false;
			}
			int numPlayers;
			if (PlayerCount == 4)
			{
				numPlayers = 16;
			}
			else if (PlayerCount == 3)
			{
				numPlayers = 9;
			}
			else
			{
				Log2.LogStep(string.Format("Not supported for {0} x {1}.", PlayerCount, CompetitionType2));
				return false;
			}
			Players = playersCreator?.Invoke(numPlayers);
			if (Players == null)
			{
				Log2.LogStep("No players.");
				return false;
			}
			if (Players.Length != numPlayers)
			{
				Log2.LogStep("Bad num players: " + Players.Length);
				Players = null;
				return false;
			}
			for (int i = 0; i < Players.Length; i++)
			{
				// A null entry also counts as not set up, because the null-conditional result is
				// then not true.
				if (Players[i]?.IsNameValid() != true)
				{
					Log2.LogStep("Player not setup: " + i);
					Players = null;
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Loads a picture only for players who have neither a texture nor an avatar, so calling
		/// this again is cheap. A failed load clears Players. An empty roster counts as success.
		/// </summary>
		internal bool LoadPlayerPictures()
		{
			if (Players == null)
			{
				return true;
			}
			for (int i = 0; i < Players.Length; i++)
			{
				if (Players[i].Texture == null && Players[i].Avatar == null)
				{
					if (playerPictureLoader?.Invoke(Players[i]) != true)
					{
						Log2.LogStep("Could not load player picture: " + i);
						Players = null;
						return false;
					}
				}
			}
			return true;
		}
		internal void ReleasePlayerPictures()
		{
			if (Players == null)
			{
				return;
			}
			for (int i = 0; i < Players.Length; i++)
			{
				if (Players[i]?.Texture != null || Players[i].Avatar != null)
				{
					Players[i]?.Texture?.Dispose();
					Players[i].Texture = null;
					Players[i].Avatar = null;
				}
			}
		}
		#endregion

		/// <summary>
		/// With no folder, the file goes under the display profile's path. Otherwise it is
		/// folder/name_Tournament.dat, for example name "A" in folder "x" gives
		/// "x/A_Tournament.dat".
		/// </summary>
		public string GetFilePath()
		{
			if (StringUtil.IsEmpty(folderName))
			{
				return file.Append(name + "_Tournament.dat", false);
			}
			return folderName + "/" + name + "_Tournament.dat";
		}

		/// <summary>
		/// A missing file returns false without touching the state. An unreadable file, or one
		/// whose data cannot be copied, is deleted and the state is reset. A file that reads but
		/// fails IsValid resets the state but stays on disk.
		/// </summary>
		public bool Load()
		{
			if (!FileStore.Exists(GetFilePath(), false))
			{
				return false;
			}
			Tournament passedTournament = loader.LoadObject<Tournament>(GetFilePath());
			if (passedTournament == null)
			{
				Log2.LogStep("Could not read data.");
				FileStore.Delete(GetFilePath(), true);
				Reset();
				return false;
			}
			if (!CopyFrom(passedTournament))
			{
				Log2.LogStep("Could not setup data.");
				FileStore.Delete(GetFilePath(), true);
				Reset();
				return false;
			}
			if (!IsValid(true))
			{
				Reset();
				return false;
			}
			return true;
		}
		/// <summary>
		/// Refuses to write a tournament missing a seat count, games or players.
		/// </summary>
		public bool Save()
		{
			if (!IsValid(false))
			{
				return false;
			}
			if (!loader.SaveObjectFile<Tournament>(GetFilePath(), this))
			{
				return false;
			}
			return true;
		}
		void Delete()
		{
			// The tournament file path is passed to the file delete call.
			FileStore.Delete(GetFilePath(), true);
		}
		#region Callbacks
		/// <summary>
		/// Only forwards to the host's match setup. Without a hook, it logs and does nothing.
		/// </summary>
		internal void InitializeMatch(TournamentSetupScreen dis, TournamentScreen dspu)
		{
			if (setupMatchCallback == null)
			{
				Log2.LogNoteR("No callbacks.");
				return;
			}
			setupMatchCallback(this, dis, dspu);
		}
		#endregion
		public bool IsValid(bool log = false)
		{
			if (PlayerCount == 0 || ArrayUtil.Empty(Games, false) || ArrayUtil.Empty(Players, false))
			{
				if (log)
				{
					Log2.LogNoteR("Corrupt data.");
				}
				return false;
			}
			return true;
		}
		/// <summary>
		/// Returns null when CurrentGameIndex is outside Games, so callers only need a null check.
		/// </summary>
		public Schedule.Round2 GetCurrentGame()
		{
			if (!ArrayUtil.Valid(Games, CurrentGameIndex, true, true))
			{
				return null;
			}
			return ArrayUtil.Get(Games, CurrentGameIndex, true, true);
		}
		/// <summary>
		/// The local player's table is the first match of the current round. Its seat count must
		/// equal PlayerCount, and exactly one seat may have PlayerNumber 0; that seat's position is
		/// returned through localPlayerIndex. Zero or several such seats make the result null.
		/// </summary>
		public Schedule.Match2 GetLocalPlayerTable(out int? localPlayerIndex)
		{
			localPlayerIndex = null;
			Schedule.Round2 currentGame = GetCurrentGame();
			if (currentGame == null)
			{
				return null;
			}
			Schedule.Match2 game = ArrayUtil.Get(currentGame.Matches, 0, true, true);
			if (game == null)
			{
				return null;
			}
			if (ArrayUtil.Count(game.Seats, false) != PlayerCount)
			{
				Log2.LogStep(string.Format("Bad num players ({0} != {1}).", ArrayUtil.Count(game.Seats, false), PlayerCount));
				return null;
			}
			for (int i = 0; i < PlayerCount; i++)
			{
				if (game.Seats[i].PlayerNumber == 0)
				{
					if (localPlayerIndex == null)
					{
						localPlayerIndex = i;
					}
					else
					{
						Log2.LogStep("Multiple local players.");
						return null;
					}
				}
			}
			if (localPlayerIndex == null)
			{
				Log2.LogStep("No local player.");
				return null;
			}
			return game;
		}
		internal bool IsLocalResultSet()
		{
			Schedule.Match2 game = GetLocalPlayerTable(out int? localPlayerIndex);
			if (game == null)
			{
				return false;
			}
			// Any StartSide other than the enum's default counts as a recorded result.
			return game.StartSide != default(Schedule.StartSide);
		}
		internal bool IsLocalWinner()
		{
			Schedule.Match2 game = GetLocalPlayerTable(out int? localPlayerIndex);
			if (game == null)
			{
				return false;
			}
			return game.StartSide == Schedule.StartSide.Away;
		}
		internal bool IsLocalLoser()
		{
			Schedule.Match2 game = GetLocalPlayerTable(out int? localPlayerIndex);
			if (game == null)
			{
				return false;
			}
			return game.StartSide == Schedule.StartSide.Neutral;
		}
		/// <summary>
		/// The host hook runs first; only if it succeeds is the local match marked Away. A missing
		/// or failing hook leaves the match unchanged.
		/// </summary>
		internal bool RecordResult(bool local, ScoreReporter setup)
		{
			if (startGameCallback == null)
			{
				Log2.LogNoteR("No callbacks.");
				return false;
			}
			if (!startGameCallback(this, local, setup))
			{
				Log2.LogStep("Callback failed.");
				return false;
			}
			Schedule.Match2 game = GetLocalPlayerTable(out int? localPlayerIndex);
			if (game == null)
			{
				return false;
			}
			game.StartSide = Schedule.StartSide.Away;
			return true;
		}
		/// <summary>
		/// Does nothing until the local match has a result. Rankings are recomputed and saved only
		/// when the hook reports that it actually filled games.
		/// </summary>
		internal void FillOtherGames()
		{
			Schedule.Match2 game = GetLocalPlayerTable(out int? localPlayerIndex);
			if (game == null)
			{
				return;
			}
			if (game.StartSide == default(Schedule.StartSide))
			{
				return;
			}
			bool didFill = false;
			if (fillOtherGamesCallback?.Invoke(this, out didFill) != true)
			{
				Log2.LogStep("Problem filling other games.");
				return;
			}
			if (didFill == true)
			{
				ComputeRankings();
				Save();
			}
		}
		/// <summary>
		/// The round counts as complete only when every match in it has StartSide Neutral.
		/// </summary>
		internal bool IsGameComplete()
		{
			Schedule.Round2 game = GetCurrentGame();
			if (game == null)
			{
				return false;
			}
			foreach (Schedule.Match2 subgame in game.Matches)
			{
				if (subgame.StartSide != Schedule.StartSide.Neutral)
				{
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// True only when the current round is complete and it is the last round. For example, with
		/// 6 rounds CurrentGameIndex must be 5. The first success stamps CompletedAt, and later
		/// calls keep that time.
		/// </summary>
		internal bool CanComplete()
		{
			if (Games == null)
			{
				Log2.LogNoteR("Bad play.");
				return false;
			}
			if (!IsGameComplete())
			{
				return false;
			}
			if (CurrentGameIndex < ArrayUtil.Count(Games, false) - 1)
			{
				return false;
			}
			if (CompletedAt == null)
			{
				CompletedAt = DateTime.Now;
			}
			return true;
		}
		/// <summary>
		/// Clears every player's stats, then scores only matches whose StartSide is Neutral.
		/// Players is indexed by each seat's PlayerNumber.
		/// </summary>
		public void ComputeRankings()
		{
			if (Games == null)
			{
				Log2.LogNoteR("Bad state.");
				return;
			}
			foreach (Schedule.PlayerEntry player in Players)
			{
				player.Stats = new Schedule.PlayerStats();
			}
			foreach (Schedule.Round2 game in Games)
			{
				foreach (Schedule.Match2 subgame in game.Matches)
				{
					if (subgame.StartSide == Schedule.StartSide.Neutral)
					{
						int maxScore = subgame.Seats.Max(p => p.Table);
						int minScore = subgame.Seats.Min(p => p.Table);
						for (int i = 0; i < subgame.Seats.Length; i++)
						{
							Schedule.Seat player = subgame.Seats[i];
							Schedule.PlayerEntry playerData = Players[player.PlayerNumber];
							// When the option is enabled, the lowest Table value wins and the
							// highest counts as a draw; otherwise it is the other way round. For
							// example, with tables 5,3,3,1 and the option off, 5 wins, 1 draws and
							// both 3s lose. If all tables are equal, every seat takes the first
							// branch and gets a win.
							if (Options.IsEnabled)
							{
								if (player.Table == minScore)
								{
									playerData.Stats.Wins += 1;
								}
								else if (player.Table == maxScore)
								{
									playerData.Stats.Draws += 1;
								}
								else
								{
									playerData.Stats.Losses += 1;
								}
							}
							else
							{
								if (player.Table == maxScore)
								{
									playerData.Stats.Wins += 1;
								}
								else if (player.Table == minScore)
								{
									playerData.Stats.Draws += 1;
								}
								else
								{
									playerData.Stats.Losses += 1;
								}
							}
						}
					}
				}
			}
			List<Tuple<int, uint>> players = new List<Tuple<int, uint>>();
			for (int i = 0; i < Players.Length; i++)
			{
				players.Add(new Tuple<int, uint>(i, Players[i].Stats.GetScore()));
			}
			// Sorts by score, highest first, and breaks ties by the lower player index. For
			// example, scores [2,5,5] sort to indexes 1,2,0.
			players.Sort((x, y) =>
			{
				if (x.Item2 == y.Item2)
				{
					return x.Item1.CompareTo(y.Item1);
				}
				else
				{
					return y.Item2.CompareTo(x.Item2);
				}
			});
			for (int i = 0; i < Players.Length; i++)
			{
				// Seat is the player's rank. In the example above, player 1 gets 0, player 2 gets
				// 1 and player 0 gets 2, and PlayerOrder becomes [1,2,0].
				Players[players[i].Item1].Seat = i;
			}
			PlayerOrder = new int[players.Count];
			for (int i = 0; i < players.Count; i++)
			{
				PlayerOrder[i] = players[i].Item1;
			}
		}
		/// <summary>
		/// The cleanup hook runs after the file is deleted but before Reset, so it still sees the
		/// finished tournament's data.
		/// </summary>
		public void Close()
		{
			Delete();
			cleanupCallback?.Invoke(this);
			Reset();
		}
		/// <summary>
		/// Added blocks adding the same tournament's trophy twice. The optional trophy hook can
		/// veto. If a cabinet hook exists, the cabinet must be found and must accept the trophy.
		/// The result is whatever Save returns after Added is set.
		/// </summary>
		internal bool AddTrophy(UserCabinet.Trophy passedCabinetply)
		{
			if (passedCabinetply == null)
			{
				Log2.LogNoteD("Bad play.");
				return false;
			}
			if (Added)
			{
				Log2.LogStep("Already added.");
				return false;
			}
			if (trophyAddingCallback != null && !trophyAddingCallback(this, passedCabinetply))
			{
				Log2.LogStep("Trophy being added callback failed.");
				return false;
			}
			if (lookupCabinetCallback != null)
			{
				UserCabinet cabinet = lookupCabinetCallback(this);
				if (cabinet == null)
				{
					Log2.LogStep("No cabinet data.");
					return false;
				}
				if (!cabinet.AddTrophy(passedCabinetply))
				{
					return false;
				}
			}
			Added = true;
			return Save();
		}
	}
}
