/*
 * Keeps the current user's record of finished games in memory and moves it to and from a per-user
 * stats file or a byte array. RecordGame builds a GameRecord from the game that just ended. It
 * then runs ValidateStatsFile, which can convert an older V2 file into the V3 format. It reloads
 * every stored game, appends the new one and saves the whole list. Loading goes through LoadGames
 * and LoadGamesFromFile. Those check each record with IsValidGame, can filter by GameType and skip
 * entries that already match one in the list. Saving sorts a copy by date and keeps a ".bak" copy
 * so a failed write can be rolled back. The nested record types provide the protobuf layout and
 * the score queries used against a PlayerKey.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using ProtoBuf;

using Utilities;
using Game;
using App.Core;
using App.Menus;

namespace App.Cameras
{
    /// <summary>
    /// Manages stats and saved games.
    /// </summary>
    public partial class GameStatistics
    {
        /// <summary>
        /// Upper bound on players per record; PlayerCount caps at this and IsValidGame rejects
        /// anything above it.
        /// </summary>
        public const int MaxPlayers = 5;

        private readonly HeartsForm _program;
        private readonly HeartsGame _game;
        /// <summary>
        /// The one shared in-memory list. Every load, save, record and clear path reads or rewrites
        /// it, so its contents depend on the order of those calls.
        /// </summary>
        private readonly List<GameRecord> _games;

        public int GameCount() { return _games.Count; }

        /// <summary>
        /// Hands out the live list itself, so callers that add or remove entries change what the
        /// next save writes.
        /// </summary>
        public List<GameRecord> GetGames() { return _games; }

        private GameType _gameType;

        /// <summary>
        /// Marks which type filter the current list was loaded with. LoadGamesOfType uses it to
        /// skip a reload. LoadGamesFromFile, SaveGamesToFileOrData and Clear reset it to null,
        /// which forces the next LoadGamesOfType to read the file again.
        /// </summary>
        private GameType? _loadedGameType;

        public GameType GetGameType() { return _gameType; }

        /// <summary>
        /// Construction.
        /// </summary>
        public GameStatistics(HeartsGame e)
        {
            // The program object is taken from the game here, so every later path and key lookup
            // goes through that same instance.
            _game = e;
            _program = e.GetProgram();

            _games = new List<GameRecord>();
            _gameType = GameType.Unset;
            _loadedGameType = null;
        }

        /// <summary>
        /// .st3 holds the current format and .sta the V2 format. .stx is the name a V2 file is
        /// given when its conversion fails, so the conversion is not tried again on it.
        /// </summary>
        public static readonly string Version3Extension = ".st3";
        public static readonly string Version2Extension = ".sta";
        public static readonly string BackupExtension = ".stx";

        /// <summary>
        /// Returns null when no user is present, and every caller treats a null path as "nothing to
        /// do". Both formats are built by the same call under "Users" from the user's B() value.
        /// Only the extension differs: Version2 gives .sta and any other value gives .st3.
        /// </summary>
        private string GetStatsFilePath(StatsFormat e = StatsFormat.Version3)
        {
            if (!_game.HasUser())
            {
                Log2.LogStep("User not loaded");
                return null;
            }

            if (e == StatsFormat.Version2)
            {
                return _program.A("Users", _game.GetUser().B() + Version2Extension, true);
            }

            return _program.A("Users", _game.GetUser().B() + Version3Extension, true);
        }

        /// <summary>
        /// Makes sure a usable V3 file exists and converts from V2 first if needed. It returns true
        /// only when LoadStatsFile accepts the V3 file at the end. A false result can mean there is
        /// no user, no file at all, a V2 file that failed conversion, or an unreadable V3 file.
        /// </summary>
        public bool ValidateStatsFile()
        {
            string st3 = GetStatsFilePath(StatsFormat.Version3);
            string sta = GetStatsFilePath(StatsFormat.Version2);

            if (StringUtil.A(st3))
                return false;

            var trace = new Log2.PerformanceTimer();

            // Conversion runs only when the FileStore.h test fails for the .st3 path and passes
            // for the .sta path. Once a V3 file exists, the V2 file is no longer looked at.
            if (!FileStore.h(st3) && FileStore.h(sta))
            {
                Log2.LogProgress("Converting V2 stats...");

                // V2 files are read with the secondary key, while everything in V3 uses the
                // primary key.
                SaveFileReader.SaveData sv = SaveFileReader.LoadFile(_program.GetSecondaryKey(), sta);

                if (sv == null)
                {
                    Log2.LogCritical("Renaming invalid V2 stats file: " + sta);
                    FileStore.a(sta, sta.Replace(Version2Extension, BackupExtension));
                    return false;
                }

                StatsFileData sv3 = SaveFileReader.SaveData.ToLibraryFormat(sv);

                if (sv3 == null || ArrayUtil.A(sv3.Games, false))
                {
                    Log2.LogCritical("Renaming empty V2 stats file: " + sta);
                    FileStore.a(sta, sta.Replace(Version2Extension, BackupExtension));
                    return false;
                }

                // SaveStatsFile rejects any version other than exactly 3.0f, so the converted data
                // has to be stamped before it is saved.
                sv3.Version = 3.0f;

                // Records whose Players array fails ArrayUtil.A or whose first name fails
                // StringUtil.A are counted for the warning. The list is then rebuilt from the
                // records that pass the matching lowercase checks.
                List<GameRecord> emptyGames = sv3.Games.Where(x => ArrayUtil.A(x.Players, false) || StringUtil.A(x.Players[0].Name)).ToList();

                if (emptyGames.Any())
                {
                    // The percentage is taken over the list before filtering. For example, 3 empty
                    // records out of 40 gives 3*100/40 = 7.5, which is passed to MathUtil.a.
                    int percent = MathUtil.a((emptyGames.Count * 100.0f) / sv3.Games.Length);
                    Log2.LogWarn($"Removing {emptyGames.Count} ({percent}%) empty games.");

                    List<GameRecord> filtered = sv3.Games.Where(x => ArrayUtil.a(x.Players, false) && StringUtil.a(x.Players[0].Name)).ToList();
                    sv3.Games = ArrayHelper.ToArrayCopy(filtered, true);
                }

                ushort? userId = _game.GetUser()?.A();
                string userName = _game.GetUser()?.A(true);

                // The ownership filter runs only when the user's A() returns a value; otherwise
                // every remaining record is kept.
                if (userId.HasValue)
                {
                    // A record is counted when UserPlayerIndex is negative. It is also counted
                    // when the player at that index carries a different PlayerId and its name
                    // fails the StringUtil.A comparison with the user's name. A seat that cannot
                    // be fetched is not counted.
                    List<GameRecord> notUser = sv3.Games.Where(
                        x =>
                        {
                            if (x.UserPlayerIndex >= 0)
                            {
                                ushort? id = ArrayUtil.a(x.Players, x.UserPlayerIndex, true, true)?.PlayerId;
                                if (id != userId.Value)
                                {
                                    PlayerRecord player = ArrayUtil.a(x.Players, x.UserPlayerIndex, true, true);
                                    if (player == null)
                                        return false;
                                    return !StringUtil.A(player.Name, userName);
                                }

                                return false;
                            }

                            return true;
                        }).ToList();

                    if (notUser.Any())
                    {
                        int percent = MathUtil.a((notUser.Count * 100.0f) / sv3.Games.Length);
                        Log2.LogWarn($"Removing {notUser.Count} ({percent}%) games without the user.");

                        // The kept set is every record that has at least one player with the
                        // user's PlayerId, at any seat.
                        List<GameRecord> filtered = sv3.Games.Where(
                            x =>
                            {
                                if (ArrayUtil.a(x.Players, false))
                                    return x.Players.Count(p => p.PlayerId == userId.Value) >= 1;

                                return false;
                            }).ToList();

                        sv3.Games = ArrayHelper.ToArrayCopy(filtered, true);
                    }
                }

                // If filtering removed every record, the V2 file gets the backup name and no V3
                // file is written.
                if (ArrayUtil.A(sv3.Games, false))
                {
                    Log2.LogCritical("Renaming empty V2 stats file: " + sta);
                    FileStore.a(sta, sta.Replace(Version2Extension, BackupExtension));
                    return false;
                }

                // Records are saved oldest first; SortGames orders them by Date.
                sv3.SortGames();

                if (!SaveStatsFile(st3, sv3))
                    return false;

                Log2.LogProgress("Conversion complete.");
                trace.Report("Convert");
            }

            // This check is reached both after a conversion and when no conversion was needed, so
            // it also covers a failed or skipped conversion.
            if (!FileStore.h(st3))
                return false;

            if (LoadStatsFile(st3) == null)
            {
                Log2.LogCritical("Invalid stats file: " + st3);
                return false;
            }

            trace.ReportEnd("Check");
            return true;
        }

        /// <summary>
        /// Reads with the primary key. It rejects a file whose version fails the TimeUtil.A
        /// comparison against 3.0f, and also a file with no games, which LoadStatsData allows.
        /// </summary>
        private StatsFileData LoadStatsFile(string e)
        {
            if (!FileStore.h(e))
                return null;

            if (_program.GetPrimaryKey().B<StatsFileData>(e) is not StatsFileData f)
                return null;

            if (!TimeUtil.A(f.Version, 3.0f))
            {
                Log2.LogStep($"Version in file is {f.Version} not {3.0f}.");
                return null;
            }

            if (ArrayUtil.A(f.Games, false))
            {
                Log2.LogCritical("No data in file.");
                return null;
            }

            return f;
        }

        /// <summary>
        /// Byte-array counterpart of LoadStatsFile. It returns null when decoding reports failure
        /// or gives nothing, or when the version check fails. An empty Games array is passed
        /// through.
        /// </summary>
        private StatsFileData LoadStatsData(byte[] e)
        {
            if (e == null)
            {
                Log2.LogNoteK();
                return null;
            }

            StatsFileData f = _program.GetPrimaryKey().A<StatsFileData>(e, out bool ok);
            if (!ok || f == null)
                return null;

            if (!TimeUtil.A(f.Version, 3.0f))
            {
                Log2.LogStep($"Version in file is {f.Version} not {3.0f}.");
                return null;
            }

            return f;
        }

        /// <summary>
        /// Refuses an empty path, null data, or any Version other than exactly 3.0f. It returns the
        /// primary key's result for the write.
        /// </summary>
        private bool SaveStatsFile(string e, StatsFileData f)
        {
            if (StringUtil.A(e) || f == null)
            {
                Log2.LogNoteD();
                return false;
            }

            if (f.Version != 3.0f)
            {
                Log2.LogStep("Bad version: " + f.Version);
                return false;
            }

            return _program.GetPrimaryKey().a(e, f);
        }

        /// <summary>
        /// Records the game that just ended at most once, then rewrites the whole stats file with
        /// it added. It returns early with nothing written when there is no lobby host in loading
        /// mode, when the host's network type is not one of the three handled cases, when the
        /// variables are not set up, when there is no user, or when this game was already recorded.
        /// </summary>
        public void RecordGame()
        {
            // Games default to the computer type. Only when IsLoadingMode is true does the lobby
            // host's network game type pick one of the three Mp values.
            GameType gameType = GameType.Comp;

            if (_game.IsLoadingMode())
            {
                if (_game.GetLobbyHost() == null)
                {
                    Log2.LogStep("No mp.");
                    return;
                }

                switch (_game.GetLobbyHost().b())
                {
                    case NetworkMessages.GameType.Competitive:
                        gameType = GameType.MpCompetitive;
                        break;
                    case NetworkMessages.GameType.Casual:
                        gameType = GameType.MpCasual;
                        break;
                    case NetworkMessages.GameType.Private:
                        gameType = GameType.MpPrivate;
                        break;
                    default:
                        Log2.LogStep("Unsupported game type " + _game.GetLobbyHost().b());
                        return;
                }
            }

            GameContext.MainVars mainVars = _game.GetHeartsGame().c();
            ref readonly GameTypes.GameVariables vars = ref _game.GetHeartsGame().e();

            if (mainVars == null || !vars.IsSetUp(true))
            {
                Log2.LogStep("No vars.");
                return;
            }

            if (StringUtil.A(GetStatsFilePath(StatsFormat.Version3)))
                return;

            if (mainVars.GameAddedToStats)
            {
                Log2.LogStep("Game already added to stats.");
                return;
            }

            // The flag is set before the file work below, so a second call for the same game
            // returns at the check above, even if that save fails.
            mainVars.GameAddedToStats = true;

            CalendarDate now = CalendarDate.K();
            _game.GetHelpOverlay().A(true);

            var game = new GameRecord
            {
                Date = now,
                GameMode = gameType,
                UserPlayerIndex = _game.GetHeartsGame().LocalPlayerNum,
                Players = new PlayerRecord[vars.NumPlayers],
                Rules = _game.GetHeartsGame().aHB.A(false)
            };

            // Each seat becomes one PlayerRecord in seat order. The Tally starts at zero and is
            // filled by the loop below.
            for (sbyte m = 0; m < vars.NumPlayers; m++)
            {
                ref readonly GameTypes.PlayerState player = ref vars.Players[m];
                game.Players[m] = new PlayerRecord
                {
                    Seat = player.Wins,
                    Group = player.Losses,
                    Name = player.GetName(),
                    PlayerId = player.Id,
                    Score = player.Score,
                    Tally = 0
                };
            }

            game.Variant = vars.NumHandScoresCounter;

            // Each recorded PlayerBurned entry adds one to that player's Tally, and out-of-range
            // entries are skipped. For example, entries [2, 0, 2] with NumPlayers 4 give player 2
            // a Tally of 2 and player 0 a Tally of 1.
            for (short p = 0; p < vars.NumHandScoresRecorded; p++)
            {
                if (vars.PlayerBurned[p] >= 0 && vars.PlayerBurned[p] < vars.NumPlayers)
                    game.Players[vars.PlayerBurned[p]].Tally++;
            }

            // Conversion first, then a load of every type (Unset means no filter), so the save
            // below rewrites all stored games plus the new one. Loading only the current type
            // would drop the others from the file.
            ValidateStatsFile();
            LoadGamesOfType(GameType.Unset);
            _games.Add(game);
            TrySaveGames(null, null);
            _game.GetHudManager()?.b();
        }

        /// <summary>
        /// Returns null for any index outside the list. When f is true it also logs the failed
        /// range condition first; passing false skips only the log.
        /// </summary>
        public GameRecord GetGame(int e, bool f = true)
        {
            if (f && !(e >= 0 && e < GameCount()))
            {
                Log2.LogCondition(e >= 0 && e < GameCount(), "");
                return null;
            }

            if (e < 0 || e >= GameCount())
                return null;

            return _games[e];
        }

        public int GetMaxPlayers() { return MaxPlayers; }

        /// <summary>
        /// Display text for each type; Unset and any unknown value give "?".
        /// </summary>
        public string GetGameTypeName(GameType e)
        {
            switch (e)
            {
                case GameType.MpNormalOld:
                    return "Older Network Games";
                case GameType.MpCompetitive:
                    return "Competitive Network Games";
                case GameType.MpCasual:
                    return "Casual Network Games";
                case GameType.MpPrivate:
                    return "Private Network Games";
                case GameType.Comp:
                    return "Games vs. Computer";
                default:
                    return "?";
            }
        }

        /// <summary>
        /// Returns 1 when the player has the lowest score, -1 when the player has the highest, and
        /// 0 otherwise. The lowest check comes first, so if all scores are equal, for example [10,
        /// 10, 10], every player gets 1. A null record or a seat outside PlayerCount also gives 0.
        /// </summary>
        public sbyte GetPlayerStanding(GameRecord e, sbyte f)
        {
            if (e == null)
            {
                Log2.LogNoteD();
                return 0;
            }

            if (f < 0 || f >= e.PlayerCount())
            {
                Log2.LogNoteH();
                return 0;
            }

            short lowest = e.Players.Min(x => x.Score);
            short highest = e.Players.Max(x => x.Score);

            PlayerRecord player = e.Players[f];
            if (player.Score == lowest)
                return 1;
            if (player.Score == highest)
                return -1;
            return 0;
        }

        /// <summary>
        /// Empties the list and resets both the type and the cache marker, so the next
        /// LoadGamesOfType always reads from storage.
        /// </summary>
        public void Clear()
        {
            _games.Clear();
            _gameType = GameType.Unset;
            _loadedGameType = null;
        }

        /// <summary>
        /// Loads stats into the list. Here e is the format, f the type filter, g receives the
        /// stored user name, h keeps the current games, i is an explicit path, j is raw data, k
        /// checks duplicates against the whole list and l also loads the cabinet. It returns false
        /// when LoadGamesFromFile fails; in that case the list is empty, or holds the saved entries
        /// again when h was true.
        /// </summary>
        public bool LoadGames(StatsFormat e, GameType f, out string g, bool h = false, string i = null, byte[] j = null, bool k = false, bool l = false)
        {
            GameRecord[] backup = null;

            // Keeping games only matters when there are some; with an empty list the load behaves
            // like a normal fresh load.
            if (h && GameCount() == 0)
                h = false;

            // With h set, the list is not cleared. Loaded games are appended after the current
            // ones, and the duplicate check in LoadGamesFromFile compares against them. The copy
            // lets a failed load put the list back as it was.
            if (h)
            {
                int count = GameCount();
                backup = new GameRecord[count];
                for (int o = 0; o < count; o++)
                    backup[o] = _games[o];
            }
            else
            {
                Clear();
            }

            _gameType = f;

            if (!LoadGamesFromFile(e, f, i, j, out g, k, l))
            {
                Clear();

                if (h)
                {
                    for (int p = 0; p < backup.Length; p++)
                        _games.Add(backup[p]);
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Loads V3 stats from the user's default path, filtered to type e, or keeps the current
        /// list when it was already loaded for e and is not empty. The cache marker is only set
        /// when something was loaded, so an empty result is read again on the next call.
        /// </summary>
        public bool LoadGamesOfType(GameType e)
        {
            if (_loadedGameType == e && GameCount() > 0)
                return true;

            if (!LoadGames(StatsFormat.Version3, e, out string userName, false, null, null, false, false))
                return false;

            if (GameCount() > 0)
                _loadedGameType = e;

            return true;
        }

        /// <summary>
        /// An empty list counts as success and nothing is written. Otherwise it saves to e, or to
        /// the user's default path when e is empty, with f stored as the user name.
        /// </summary>
        public bool TrySaveGames(string e = null, string f = null)
        {
            if (GameCount() == 0)
                return true;

            if (SaveGamesToFileOrData(true, e, f) != null)
                return true;

            return false;
        }

        /// <summary>
        /// Returns the stats as bytes instead of writing a file, with e stored as the user name. It
        /// returns null when the list is empty or encoding fails.
        /// </summary>
        public byte[] SerializeGames(string e = null)
        {
            byte[] f = SaveGamesToFileOrData(false, null, e);
            if (f == null)
            {
                Log2.LogNoteK();
                return null;
            }

            return f;
        }

        /// <summary>
        /// Returns null on failure. On success it returns the encoded bytes when toFile is false,
        /// and a one-byte marker after a file write; callers only test for non-null.
        /// </summary>
        private byte[] SaveGamesToFileOrData(bool toFile, string filePath, string userName)
        {
            var trace = new Log2.PerformanceTimer();

            // Any save clears the cache marker, so the next LoadGamesOfType reads back what was
            // written.
            _loadedGameType = null;

            if (GameCount() == 0)
                return null;

            // The records are copied into a new array and that array is sorted. The order of
            // _games itself is left unchanged.
            var data = new StatsFileData { Version = 3.0f, Games = new GameRecord[GameCount()] };

            for (int n = 0; n < data.Games.Length; n++)
                data.Games[n] = _games[n];

            trace.Report("Setup data");

            data.SortGames();

            trace.Report("Sort data");

            if (userName != null)
                data.UserName = userName;

            // A new CabinetData built from the store's data is embedded only when the store exists
            // and its Trophies pass ArrayUtil.a. Otherwise the file carries no cabinet.
            UserCabinet.CabinetData cabinet = _game.GetUsersStore()?.GetData();
            if (cabinet != null && ArrayUtil.a(cabinet.Trophies, false))
                data.CabinetData = new UserCabinet.CabinetData(cabinet);

            trace.Report("Cabinet");

            if (!toFile)
            {
                byte[] bytes = _program.GetPrimaryKey().A(data);
                if (bytes == null)
                    return null;

                trace.ReportEnd("Encrypted data");
                return bytes;
            }

            // An explicit filePath is used when StringUtil.a accepts it; otherwise the user's
            // default V3 path is used.
            string path = StringUtil.a(filePath) ? filePath : GetStatsFilePath(StatsFormat.Version3);
            if (StringUtil.A(path))
                return null;

            // When a file is already there, any older ".bak" goes through FileStore.G, then
            // FileStore.a is called from path to backupPath. If that call reports failure,
            // backupPath is reset to null so the failure branch below does not try to restore.
            string backupPath = null;
            if (FileStore.h(path))
            {
                backupPath = path + ".bak";
                if (FileStore.h(backupPath))
                    FileStore.G(backupPath, true);

                if (!FileStore.a(path, backupPath))
                    backupPath = null;
            }

            // When the write fails and a backup was made, whatever is at path goes through
            // FileStore.G and FileStore.a is called from the backup back to path before returning
            // null.
            if (!SaveStatsFile(path, data))
            {
                if (backupPath != null)
                {
                    if (FileStore.h(path))
                        FileStore.G(path, true);
                    FileStore.a(backupPath, path);
                }
                return null;
            }

            trace.ReportEnd("Save data");
            return new byte[] { 1 };
        }

        /// <summary>
        /// Rejects a null record and any record outside these ranges: year 2000 or later, month
        /// 1–12, day 1–31 for every month, at most MaxPlayers players, a non-negative Variant, and
        /// Rules.Cell01 from 0 to 2. For example, Cell01 = 3 passes the first test but fails the
        /// second.
        /// </summary>
        private bool IsValidGame(in GameRecord sg)
        {
            if (sg == null)
            {
                Log2.LogNoteD();
                return false;
            }

            if (sg.Date.Year < 2000 || sg.Date.Month < 1 || sg.Date.Month > 12 || sg.Date.Day < 1 || sg.Date.Day > 31
                || sg.PlayerCount() < 0 || sg.PlayerCount() > MaxPlayers || sg.Variant < 0 || sg.Rules.Cell01 < 0)
            {
                Log2.LogStep($"Invalid sg ({sg.Date}, {sg.PlayerCount()}, {sg.Variant}, {sg.Rules.Cell01}).");
                return false;
            }

            if (sg.Rules.Cell01 >= 3)
            {
                Log2.LogHint($"Invalid sg ({sg.Rules.Cell01}).");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fills _games from a file or from bytes without clearing it first; LoadGames decides
        /// whether to clear. It returns false for a type outside Unset..MpPrivate, a missing
        /// source, a failed decode, or a file with no game array. A zero-length game array returns
        /// true with nothing added.
        /// </summary>
        private bool LoadGamesFromFile(StatsFormat format, GameType gameType, string filePath, byte[] data, out string userName, bool checkAll, bool loadCabinet)
        {
            var trace = new Log2.PerformanceTimer();

            userName = null;

            if (gameType < GameType.Unset || gameType > GameType.MpPrivate)
            {
                Log2.LogNoteD();
                return false;
            }

            // The marker is cleared before any reading, so a failed load never leaves a stale
            // cache match.
            _loadedGameType = null;

            string path = null;
            // Data takes precedence: when bytes are given, path stays null and no file checks run.
            // An explicit filePath must pass FileStore.h(filePath, true); otherwise the default
            // path for the format is used.
            if (data == null)
            {
                if (filePath != null)
                {
                    if (!FileStore.h(filePath, true))
                        return false;

                    path = filePath;
                }
                else
                {
                    path = GetStatsFilePath(format);
                    if (StringUtil.A(path))
                        return false;

                    if (!FileStore.h(path))
                        return false;
                }
            }

            StatsFileData stats = null;
            SaveFileReader.SaveData oldStats = null;

            // V3 uses the primary-key loaders, while V2 uses SaveFileReader with the secondary key
            // for files or Deserialize for bytes. Any other format value is rejected.
            if (format == StatsFormat.Version3)
            {
                if (data != null)
                    stats = LoadStatsData(data);
                else
                    stats = LoadStatsFile(path);

                if (stats == null)
                    return false;
            }
            else if (format == StatsFormat.Version2)
            {
                if (data != null)
                    oldStats = SaveFileReader.Deserialize(data);
                else
                    oldStats = SaveFileReader.LoadFile(_program.GetSecondaryKey(), path);

                if (oldStats == null)
                    return false;
            }
            else
            {
                Log2.LogNoteH();
                return false;
            }

            trace.Report("Load data");

            if (stats != null)
                userName = stats.UserName;
            else
                userName = oldStats.User;

            // A stored cabinet replaces the users store's data and is saved only when its Trophies
            // pass ArrayUtil.a. At most one of the two branches can apply, because only one of
            // stats and oldStats is set.
            if (loadCabinet)
            {
                if (stats?.CabinetData != null && ArrayUtil.a(stats.CabinetData.Trophies, false))
                {
                    _game.GetUsersStore()?.SetData(stats.CabinetData);
                    _game.GetUsersStore()?.Save();
                }

                if (oldStats?.CabinetFileData != null && ArrayUtil.a(oldStats.CabinetFileData.Trophies, false))
                {
                    _game.GetUsersStore()?.SetData(oldStats.CabinetFileData);
                    _game.GetUsersStore()?.Save();
                }
            }

            // The load fails only when the decoded object has no game array at all.
            if (stats?.Games == null)
            {
                if (oldStats?.SGames == null)
                {
                    Log2.LogStep("No games data.");
                    return false;
                }
            }

            int count = stats != null ? stats.Games.Length : oldStats.SGames.Length;
            if (count == 0)
                return true;

            // V2 entries are converted one at a time. Invalid records, and records of another type
            // when a filter is set, are skipped without failing the load.
            for (int r = 0; r < count; r++)
            {
                GameRecord game;
                if (stats != null)
                    game = stats.Games[r];
                else
                    game = SaveFileReader.GameRecord.ToLibraryGame(oldStats.SGames[r]);

                if (game == null || !IsValidGame(in game))
                    continue;

                if (gameType != GameType.Unset && game.GameMode != gameType)
                    continue;

                bool exists = false;
                if (_games.Count > 0)
                {
                    // Duplicates are looked for only among the last 20 entries unless checkAll is
                    // set. For example, with 50 games already in the list, only indexes 30–49 are
                    // compared. Entries added earlier in this same loop count too.
                    int start = _games.Count - 20;
                    if (start < 0)
                        start = 0;
                    if (checkAll)
                        start = 0;

                    for (int v = start; v < _games.Count; v++)
                    {
                        GameRecord existing = _games[v];
                        // A duplicate needs the same day and month plus MatchesRecord. The year is
                        // not compared here.
                        if (existing.Date.Day == game.Date.Day && existing.Date.Month == game.Date.Month && existing.MatchesRecord(game))
                        {
                            if (!checkAll)
                                Log2.LogSuccess("Entry exists already.");

                            exists = true;
                            break;
                        }
                    }
                }

                if (!exists)
                    _games.Add(game);
            }

            trace.ReportEnd("Populate");
            return true;
        }

        /// <summary>
        /// Empties the list and returns early when there is no user. The parameter is not used.
        /// </summary>
        public void Refresh(sbyte e)
        {
            Clear();

            if (StringUtil.A(GetStatsFilePath(StatsFormat.Version3)))
                return;

            Log2.LogStep("Update");
        }

        /// <summary>
        /// Clears memory first, so the list is empty even when there is no user and no file to
        /// remove. The V3 file then goes through FileStore.G.
        /// </summary>
        public void DeleteStatsFile()
        {
            Clear();

            string path = GetStatsFilePath(StatsFormat.Version3);
            if (StringUtil.A(path))
                return;

            if (FileStore.h(path))
                FileStore.G(path, true);
        }

        public void ClearGames()
        {
            Clear();
        }

        /// <summary>
        /// Identifies a player for the score queries: either "the local user" or a non-user player
        /// by id and name.
        /// </summary>
        internal class PlayerKey
        {
            public bool IsLocal;
            public ushort PlayerId;
            public string PlayerName;

            /// <summary>
            /// With a null record or an unset IsUser, the key keeps its defaults (false, 0, null).
            /// Such a key can only match a non-user player with id 0 and a name that passes the
            /// StringUtil.A test against null.
            /// </summary>
            public PlayerKey(PlayerRecord p)
            {
                if (p == null)
                {
                    Log2.LogNoteD();
                    return;
                }

                if (!p.IsUser.HasValue)
                {
                    Log2.LogNoteR();
                    return;
                }

                IsLocal = p.IsUser.Value;
                PlayerId = p.PlayerId;
                PlayerName = p.Name;
            }

            public override string ToString()
            {
                if (IsLocal)
                    return "Local";
                return $"{PlayerName}:{PlayerId}";
            }
        }

        [ProtoContract]
        public partial class GameRecord
        {
            /// <summary>
            /// The ProtoMember numbers define the stored layout. Renumbering or reusing them would
            /// change how existing .st3 files and serialized bytes are read.
            /// </summary>
            [ProtoMember(1)]
            public CalendarDate Date;                // When
            [ProtoMember(2)]
            public GameType GameMode;          // What type
            [ProtoMember(3)]
            public sbyte UserPlayerIndex;             // My player index
            [ProtoMember(4)]
            public PlayerRecord[] Players;             // Players
            [ProtoMember(5)]
            public GameData.CellGrid Rules;
            [ProtoMember(6)]
            public short Variant;

            /// <summary>
            /// Caps the count at MaxPlayers. For example, a Players array of length 7 reports 5, so
            /// loops bounded by PlayerCount never read past seat 5.
            /// </summary>
            public sbyte PlayerCount()
            {
                if (Players == null)
                {
                    return 0;
                }
                if (Players.Length > MaxPlayers)
                {
                    Log2.LogStep("Bad length.");
                    return MaxPlayers;
                }
                return (sbyte)Players.Length;
            }

            /// <summary>
            /// IsUser has no ProtoMember and is never stored, so records read from storage leave it
            /// null. MatchesKey returns false for every player until this method has set the flags
            /// from UserPlayerIndex.
            /// </summary>
            internal void MarkUserPlayer()
            {
                if (Players != null)
                {
                    for (sbyte i = 0; i < Players.Length; i++)
                        Players[i].IsUser = i == UserPlayerIndex;
                }
            }

            /// <summary>
            /// Same kind of game, user seat, rules, hands and players (the date is compared by the caller).
            /// </summary>
            public bool MatchesRecord(GameRecord g)
            {
                if (g == null)
                {
                    Log2.LogNoteD();
                    return false;
                }
                // Players are compared seat by seat, so the same players in a different seat order
                // do not match.
                if (GameMode != g.GameMode || UserPlayerIndex != g.UserPlayerIndex || Variant != g.Variant || !Rules.MatchesCells(in g.Rules))
                    return false;
                if (PlayerCount() != g.PlayerCount())
                    return false;
                for (int i = 0; i < PlayerCount(); i++)
                {
                    if (!Players[i].MatchesRecord(in g.Players[i]))
                        return false;
                }
                return true;
            }

            /// <summary>
            /// Both score helpers return 0 when Players fails ArrayUtil.A; otherwise they return
            /// the minimum or maximum score.
            /// </summary>
            internal short LowestScore()
            {
                if (ArrayUtil.A(Players, false))
                    return 0;

                return Players.Min(x => x.Score);
            }

            internal short HighestScore()
            {
                if (ArrayUtil.A(Players, false))
                    return 0;

                return Players.Max(x => x.Score);
            }

            /// <summary>
            /// Returns every player tied at the lowest score, or null rather than an empty list.
            /// Callers use ?. on the result.
            /// </summary>
            internal List<PlayerRecord> GetLowestScorers()
            {
                if (ArrayUtil.A(Players, false))
                    return null;

                short mostPoints = LowestScore();
                var result = Players.Where(x => x.Score == mostPoints).ToList();

                if (ListUtil.A(result))
                    return null;

                return result;
            }

            /// <summary>
            /// Excludes both extremes. For example, scores [3, 7, 7, 12] give the two 7s, while
            /// scores [5, 9] or [4, 4] give null.
            /// </summary>
            internal List<PlayerRecord> GetMiddleScorers()
            {
                if (ArrayUtil.A(Players, false))
                    return null;

                short mostPoints = LowestScore();
                short bestPoints = HighestScore();

                var result = Players.Where(x => x.Score != mostPoints && x.Score != bestPoints).ToList();

                if (ListUtil.A(result))
                    return null;

                return result;
            }

            internal List<PlayerRecord> GetHighestScorers()
            {
                if (ArrayUtil.A(Players, false))
                    return null;

                short bestPoints = HighestScore();
                var result = Players.Where(x => x.Score == bestPoints).ToList();

                if (ListUtil.A(result))
                    return null;

                return result;
            }

            /// <summary>
            /// Each of these three checks is false when the list is null or when no player in it
            /// matches the key through MatchesKey.
            /// </summary>
            internal bool IsLowestScorer(PlayerKey p)
            {
                var result = GetLowestScorers();
                return result?.Any(x => x.MatchesKey(p)) ?? false;
            }

            internal bool IsMiddleScorer(PlayerKey p)
            {
                var result = GetMiddleScorers();
                return result?.Any(x => x.MatchesKey(p)) ?? false;
            }

            internal bool IsHighestScorer(PlayerKey p)
            {
                var result = GetHighestScorers();
                return result?.Any(x => x.MatchesKey(p)) ?? false;
            }

            /// <summary>
            /// Divides the player's score by the highest score. For example, 5 out of a highest 20
            /// gives 0.25. It returns 0 when there are no players, when the highest score is 0 or
            /// below, or when the key matches no player.
            /// </summary>
            internal float GetPlayerScoreRatio(PlayerKey p)
            {
                if (Players == null)
                    return 0.0f;

                short maxPoints = HighestScore();
                if (maxPoints <= 0)
                    return 0.0f;

                var result = Players.Where(x => x.MatchesKey(p)).FirstOrDefault();
                if (result == null)
                {
                    Log2.LogStep($"Player {p} not in game {this}.");
                    return 0.0F;
                }

                return (float)result.Score / (float)maxPoints;
            }

            /// <summary>
            /// Uses the first player that matches the key and returns its Tally, or 0 when none
            /// matches.
            /// </summary>
            internal byte GetPlayerTally(PlayerKey p)
            {
                if (Players == null)
                    return 0;

                var result = Players.Where(x => x.MatchesKey(p)).FirstOrDefault();
                if (result == null)
                {
                    Log2.LogStep($"Player {p} not in game {this}.");
                    return 0;
                }

                return result.Tally;
            }

            /// <summary>
            /// Lists up to four players by name and score; a record with five players shows only
            /// the count.
            /// </summary>
            public override string ToString()
            {
                string date = Date.a();

                if (ArrayUtil.A(Players, false))
                    return date + " (No Players)";

                if (Players.Length == 1)
                    return $"{date} ({Players[0]})";

                if (Players.Length == 2)
                    return $"{date} ({Players[0]}, {Players[1]})";

                if (Players.Length == 3)
                    return $"{date} ({Players[0]}, {Players[1]}, {Players[2]})";

                if (Players.Length == 4)
                    return $"{date} ({Players[0]}, {Players[1]}, {Players[2]}, {Players[3]})";

                return $"{date} ({Players.Length} Players)";
            }
        }

        [ProtoContract]
        public class PlayerRecord
        {
            /// <summary>
            /// As with GameRecord, these member numbers define the stored layout. IsUser below is
            /// not part of it.
            /// </summary>
            [ProtoMember(1)]
            public sbyte Seat;
            [ProtoMember(2)]
            public sbyte Group;
            [ProtoMember(3)]
            public string Name;             // Name
            [ProtoMember(4)]
            public ushort PlayerId;             // Id
            [ProtoMember(5)]
            public short Score;
            [ProtoMember(6)]
            public byte Tally;

            internal bool? IsUser;

            /// <summary>
            /// Exposes Tally under this name as a read-only value.
            /// </summary>
            public byte bqI => Tally;

            /// <summary>
            /// Compares all six stored fields, names through StringUtil.A. IsUser is not compared.
            /// </summary>
            public bool MatchesRecord(in PlayerRecord p)
            {
                if (p == null)
                {
                    Log2.LogNoteD();
                    return false;
                }

                if (Seat != p.Seat)
                    return false;

                if (Group != p.Group)
                    return false;

                if (!StringUtil.A(Name, p.Name))
                    return false;

                if (PlayerId != p.PlayerId)
                    return false;

                if (Score != p.Score)
                    return false;

                if (Tally != p.Tally)
                    return false;

                return true;
            }

            /// <summary>
            /// Returns false while IsUser is unset. A local key matches any player flagged as the
            /// user, whatever its id or name. A non-local key matches only a non-user player with
            /// the same PlayerId whose name passes StringUtil.A. The f parameter is not used.
            /// </summary>
            internal bool MatchesKey(PlayerKey p, bool f = true)
            {
                if (p == null)
                    return false;

                if (!IsUser.HasValue)
                    return false;

                if (p.IsLocal && IsUser.Value)
                    return true;

                if (p.IsLocal != IsUser.Value)
                    return false;

                if (p.PlayerId != PlayerId)
                    return false;

                if (!StringUtil.A(p.PlayerName, Name))
                    return false;

                return true;
            }

            public override string ToString() { return $"{Name} ({Score})"; }
        }

        /// <summary>
        /// The numeric values match the file generations: 3 for .st3 and 2 for .sta.
        /// </summary>
        public enum StatsFormat : sbyte
        {
            Version3 = 3,
            Version2 = 2,
        }

        [ProtoContract]
        public class StatsFileData
        {
            /// <summary>
            /// SaveStatsFile accepts only exactly 3.0f here.
            /// </summary>
            [ProtoMember(1)]
            public float Version;            // VERSION
            [ProtoMember(2)]
            public GameRecord[] Games;             // Games
            [ProtoMember(3)]
            public string UserName;            // Name
            [ProtoMember(4)]
            public UserCabinet.CabinetData CabinetData;          // CabinetFileData

            /// <summary>
            /// Sorts in place by Date.CompareTo, oldest first. A null entry compares as equal to
            /// anything.
            /// </summary>
            internal void SortGames()
            {
                if (Games == null)
                {
                    Log2.LogNoteR();
                    return;
                }

                Array.Sort(Games, (p, op) =>
                {
                    if (p == null || op == null)
                    {
                        Log2.LogNoteK();
                        return 0;
                    }
                    return p.Date.CompareTo(op.Date);
                });
            }
        }

        [Obfuscation]
        public enum GameType : sbyte
        {
            /// <summary>
            /// Unset doubles as "no filter" in LoadGamesFromFile, which accepts values from -1 up
            /// to MpPrivate.
            /// </summary>
            Unset = -1,
            Comp = 0,
            MpNormalOld = 1,
            MpCompetitive = 2,
            MpCasual = 3,
            MpPrivate = 4,
        }
    }
}
