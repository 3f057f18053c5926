using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using Account;
using App.Cameras;
using App.Core;
using CardsCore;
using Game;
using Xunit;

namespace Hearts.Tests
{
    [Collection("Files")]
    public class FilesTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "HeartsFiles_" + Guid.NewGuid().ToString("N"));
        private readonly string oldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

        public FilesTests()
        {
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfigHome);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void OptionsFileRoundTripsAndDetectsAWrongSize()
        {
            string path = Path.Combine(folder, "Ann.opn");
            OptionsManager.OptionsData options = new OptionsManager.OptionsData { Version = 2.84f, Revision = 7 };
            options.Gameplay.ScoreHolder = new Engine.IntHolder(5);
            options.DeckOptions = new DeckManager.DecksOptions();
            Assert.True(OptionsManager.SaveOptions(path, options));

            OptionsManager.OptionsData read = FileStore.a<OptionsManager.OptionsData>(null, path, out bool sizeMatch);
            Assert.True(sizeMatch);
            Assert.Equal(2.84f, read.Version);
            Assert.Equal(7u, read.Revision);
            Assert.Equal(5, read.Gameplay.ScoreHolder.GetValue());
            Assert.Equal(options.DeckOptions.UserCardBacksDesktop.Length, read.DeckOptions.UserCardBacksDesktop.Length);

            File.AppendAllText(path, "\0");
            FileStore.a<OptionsManager.OptionsData>(null, path, out sizeMatch);
            Assert.False(sizeMatch);
        }

        [Fact]
        public void StatisticsFileRoundTripsOnlyWithItsKey()
        {
            string path = Path.Combine(folder, "Ann.st3");
            EncryptedStore store = new EncryptedStore("TestKey12", false);
            GameStatistics.StatsFileData stats = new GameStatistics.StatsFileData
            {
                Version = 3f,
                UserName = "Ann",
                Games = new[] { new GameStatistics.GameRecord { Date = new CalendarDate(2024, 5, 6) } },
            };
            Assert.True(store.a(path, stats));

            GameStatistics.StatsFileData read = store.B<GameStatistics.StatsFileData>(path);
            Assert.Equal("Ann", read.UserName);
            Assert.Equal(new CalendarDate(2024, 5, 6), read.Games.Single().Date);
            Assert.DoesNotContain("Ann", Encoding.UTF8.GetString(File.ReadAllBytes(path)));
            Assert.Null(new EncryptedStore("PRIMARY_KEY_PLACEHOLDER", true).B<GameStatistics.StatsFileData>(path));
        }

        [Fact]
        public void AwardsFileRoundTripsTheProgress()
        {
            string path = Path.Combine(folder, "Ann.awd");
            EncryptedStore store = new EncryptedStore("TestKey12", false);
            AwardCatalog Catalog()
            {
                AwardCatalog catalog = new AwardCatalog(null, store, null, true, null, null);
                catalog.e();
                catalog.A(new ScreenId(7u), 1, 5, 10, 20, true, 0, 0, null, null, "Winner", null, "Win games");
                catalog.b();
                return catalog;
            }
            AwardCatalog saved = Catalog();
            Assert.False(saved.a(2.2f, path, false));
            saved.A(new ScreenId(7u), true).A(12u);
            Assert.True(saved.F());

            AwardCatalog read = Catalog();
            Assert.True(read.a(2.2f, path, true));
            Assert.Equal(AwardCatalog.Level.Silver, read.A(new ScreenId(7u), true).a());
            Assert.Equal(20, read.A(new ScreenId(7u), true).B());
            Assert.False(Catalog().a(2.1f, path, false));
        }

        [Fact]
        public void LegacyAccountFileIsMigratedToTheNewAccountFile()
        {
            string oldPath = Path.Combine(folder, "Ann.acc");
            string newPath = Path.Combine(folder, "Ann.acn");
            File.WriteAllBytes(oldPath, LegacyRecord(100));
            MethodInfo import = typeof(LegacyAccountMigrator).GetMethod("ImportLegacyAccount", BindingFlags.Static | BindingFlags.NonPublic);

            Assert.True((bool)import.Invoke(null, new object[] { oldPath, null, newPath, null }));
            NetworkAccount.AccountData data = FileStore.K<NetworkAccount.AccountData>(newPath);
            Assert.Equal("Ann", data.UserName);
            Assert.Equal("secret", data.Password);
            Assert.True(data.IsVerified);
            Assert.Equal(NetworkAccount.AccountType.Facebook, data.AccountKind);
            Assert.True(data.SkipPrompt);
            Assert.Equal("X1", data.ExtraId);
            Assert.Equal("ann@mail.test", data.Details.Email);
            Assert.Equal("US", data.Details.CountryCode);
            Assert.Equal(new CalendarDate(2030, 1, 2), data.Details.ExpiryDate);

            File.WriteAllBytes(oldPath, LegacyRecord(99));
            Assert.False((bool)import.Invoke(null, new object[] { oldPath, null, Path.Combine(folder, "Bob.acn"), null }));
        }

        internal static byte[] LegacyRecord(int version)
        {
            MemoryStream record = new MemoryStream();
            void Text(string s, int width) => record.Write(Encoding.UTF8.GetBytes(s.PadRight(width, '\0')));
            record.Write(BitConverter.GetBytes(version));
            Text("Ann", 20);
            Text("secret", 49);
            Text("", 22);
            record.WriteByte(1);
            MemoryStream extra = new MemoryStream();
            extra.WriteByte(1);
            extra.Write(Encoding.UTF8.GetBytes("ann@mail.test".PadRight(100, '\0')));
            extra.Write(Encoding.UTF8.GetBytes("US\0"));
            extra.Write(new byte[5]);
            extra.WriteByte(0);
            extra.Write(BitConverter.GetBytes(2030));
            extra.WriteByte(1);
            extra.WriteByte(2);
            extra.WriteByte(0);
            extra.Write(new byte[56]);
            Assert.Equal(173, extra.Length);
            record.Write(extra.ToArray());
            record.WriteByte(1);
            record.WriteByte(3);
            record.WriteByte(0);
            record.WriteByte(0);
            record.WriteByte(1);
            Text("X1", 50);
            record.Write(new byte[12]);
            Assert.Equal(336, record.Length);
            return record.ToArray();
        }

        [Fact]
        public void MovedFilesPassMovesTheOldAppsFilesOnce()
        {
            string oldUsers = Path.Combine(folder, "Old Hearts", "Users");
            string users = Path.Combine(folder, "New Hearts", "Users");
            Directory.CreateDirectory(oldUsers);
            File.WriteAllText(Path.Combine(oldUsers, "Ann.acc"), "account");
            File.WriteAllText(Path.Combine(oldUsers, "Ann.txt"), "other");
            string[] apps = { "Old Hearts", "Missing App" };
            string[] extensions = { ".acc", ".awd" };

            Assert.Equal(1, MovedFilesService.A(apps, users, extensions, ".moved_files_v3"));
            Assert.Equal("account", File.ReadAllText(Path.Combine(users, "Ann.acc")));
            Assert.True(File.Exists(Path.Combine(oldUsers, "Ann.txt")));
            Assert.True(File.Exists(Path.Combine(users, ".moved_files_v3")));

            File.WriteAllText(Path.Combine(oldUsers, "Bob.awd"), "awards");
            Assert.Equal(0, MovedFilesService.A(apps, users, extensions, ".moved_files_v3"));
            Assert.False(File.Exists(Path.Combine(users, "Bob.awd")));
        }

        [Fact]
        public void PlayerRecordIsSavedInThePlayersFolder()
        {
            FileSystem2 files = new FileSystem2(null, null, 2.84f, 2, null, null, null, null, null, null, "Test Hearts", null, null, null);
            Account2 player = new Account2(null, null, null, "Ann", null, "Ann L", 42, null) { iI = "US", ii = 3 };
            Assert.True(files.A(player, false, true));

            string path = files.A("Ann", FileSystem2.RecordSuffix, false, false);
            Assert.Equal(Path.Combine(folder, "Test Hearts", "Users").Replace('\\', '/') + "/Ann.usr", path);
            Account2 read = FileStore.K<Account2>(path);
            Assert.Equal((ushort)42, read.GetId());
            Assert.Equal("Ann L", read.GetDisplayName(true));
            Assert.Equal(3, read.ii);
            Assert.Equal(App.Menus.LaunchManager.DateFormat.US, read.DateFormat);
            Assert.False(read.A(30000));
        }

        [Fact]
        public void PlayerCreatedThroughFileSystem2IsLoadedOnTheNextStart()
        {
            LoginSession.Initialize(true, true, 2, 3, false, true, true, 4, true);
            Account2 started = null;
            FileSystem2.UserLoadedHandler startSession = (account, newUser, cancel) => { started = account; return true; };
            App.Menus.LaunchManager launcher = new App.Menus.LaunchManager(null, "Hearts", 3.22f, null);
            FileSystem2 firstStart = new FileSystem2(null, launcher, 2.84f, 2, null, null, null, typeof(OptionsManager.UserExtraData), startSession, null, "Test Hearts", null, null, null);
            Assert.True(firstStart.TryLoadUser("Ann", "Ann L", true, out _, out bool converted, out bool newUser, out Account2 created));
            Assert.True(newUser);
            Assert.False(converted);

            FileSystem2 nextStart = new FileSystem2(null, launcher, 2.84f, 2, null, null, null, typeof(OptionsManager.UserExtraData), startSession, null, "Test Hearts", null, null, null);
            Assert.True(nextStart.TryLoadUser("Ann", null, true, out _, out _, out newUser, out Account2 loaded));
            Assert.False(newUser);
            Assert.Equal(created.GetId(), loaded.GetId());
            Assert.Equal("Ann L", loaded.GetDisplayName(true));
            Assert.True(loaded.iK);
            Assert.IsType<OptionsManager.UserExtraData>(loaded.ij);
            Assert.True(loaded.Handlers.LoadHandler(loaded, newUser, false));
            Assert.Same(loaded, started);
        }

        [Fact]
        public void LegacyPlayerFileIsConvertedWhenThePlayerLoads()
        {
            LoginSession.Initialize(true, true, 2, 3, false, true, true, 4, true);
            App.Menus.LaunchManager launcher = new App.Menus.LaunchManager(null, "Hearts", 3.22f, null);
            EncryptedStore oldStore = new EncryptedStore("TestKey12", false);
            FileSystem2 files = new FileSystem2(null, launcher, 2.84f, 2, null, oldStore, null, typeof(OptionsManager.UserExtraData), null, UserFileConverter.ConvertUserFile, "Test Hearts", null, null, null);

            Type userFile = typeof(UserFileConverter).GetNestedType("UserFile", BindingFlags.NonPublic);
            byte[] record = new byte[Marshal.SizeOf(userFile)];
            void Put(string field, byte[] value) => value.CopyTo(record, (int)Marshal.OffsetOf(userFile, field));
            Put("Version", BitConverter.GetBytes(2f));
            Put("Id", BitConverter.GetBytes(42u));
            Put("Size", BitConverter.GetBytes(42u));
            Put("PublishNameBytes", Encoding.ASCII.GetBytes("AL"));
            Put("UserNameBytes", Encoding.ASCII.GetBytes("Ann"));
            Put("GameVersionBytes", Encoding.ASCII.GetBytes("2840"));
            File.WriteAllBytes(files.A("Ann", FileSystem2.LegacyRecordSuffix, true, false), oldStore.Encrypt(record));

            Assert.True(files.TryLoadUser("Ann", null, true, out _, out bool converted, out bool newUser, out Account2 player));
            Assert.True(converted);
            Assert.False(newUser);
            Assert.Equal((ushort)42, player.GetId());
            Assert.Equal("AL", player.GetDisplayName(true));
            Assert.Equal(2.84f, FileStore.a<OptionsManager.OptionsData>(null, files.A("Ann", ".opn", false, false), out _).Version);
        }

        [Fact]
        public void PlayerNamesAreCheckedBeforeTheyBecomeFileNames()
        {
            Assert.True(FileSystem2.ValidateName("Ann Lee", 20, null, out _, false));
            Assert.False(FileSystem2.ValidateName("../Ann", 20, null, out string reason, false));
            Assert.Equal("bad characters", reason);
            Assert.False(FileSystem2.ValidateName("Al", 20, null, out reason, false));
            Assert.False(FileSystem2.ValidateName(" Ann", 20, null, out _, false));
            Assert.False(FileSystem2.ValidateName(new string('a', 21), 20, null, out _, false));
        }

        [Fact]
        public void CalendarDateRules()
        {
            CalendarDate date = new CalendarDate(2023, 2, 30);
            Assert.True(date.IsValidFrom(2000, false));
            date.Normalize();
            Assert.Equal(new CalendarDate(2023, 3, 2), date);
            Assert.False(new CalendarDate(1999, 1, 1).IsValidFrom(2000, false));
            Assert.False(new CalendarDate(2023, 13, 1).IsValidFrom(2000, false));
            Assert.Equal(new CalendarDate(2024, 2, 29), new CalendarDate(2024, 2, 10).EndOfMonth());
            Assert.Equal(new CalendarDate(2024, 2, 1), new CalendarDate(2024, 2, 10).c());
            Assert.Equal(366, new CalendarDate(2024, 12, 31).C());
            Assert.Equal(new CalendarDate(2023, 12, 31), new CalendarDate(2024, 1, 1).B(-1));
            Assert.True(new CalendarDate(2024, 1, 31) < new CalendarDate(2024, 2, 1));
            Assert.Equal(8.0, (new CalendarDate(2024, 3, 1) - new CalendarDate(2024, 2, 22)).TotalDays);
            Assert.Equal("3/1/24", new CalendarDate(2024, 3, 1).ToDisplayString(App.Menus.LaunchManager.DateFormat.US));
        }

        [Fact]
        public void BlockExpiryRules()
        {
            BlockExpiry start = new BlockExpiry(2024, 2, 28, 23, 30, 0);
            Assert.True(start.IsValid());
            Assert.False(new BlockExpiry(2023, 2, 29, 10, 0, 0).IsValid());
            Assert.False(new BlockExpiry(2024, 1, 1, 24, 0, 0).IsValid());

            BlockExpiry later = start.AddHours(1);
            Assert.Equal(new CalendarDate(2024, 2, 29), later.Date);
            Assert.Equal(30 * 60, later.Time);
            Assert.True(later >= start);
            Assert.True(new BlockExpiry(2024, 2, 28, 0, 0, 1) < start);
            Assert.Equal(DateTimeKind.Utc, start.ToDateTime().Kind);

            Assert.Equal("2024-02-28 23:30:00", start.c());
            Assert.Equal(start, DateParser.ParseDateStamp(start.c()));
        }

        [Fact]
        public void ZlibCodecRoundTripsAndReadsStandardZlib()
        {
            byte[] data = Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("Queen of spades. ", 50)));
            byte[] packed = PayloadCodec.Deflate(data);
            Assert.True(packed.Length < data.Length);
            Assert.Equal(data, PayloadCodec.Inflate(packed));

            MemoryStream standard = new MemoryStream();
            using (ZLibStream zlib = new ZLibStream(standard, CompressionLevel.Optimal, true))
            {
                zlib.Write(data);
            }
            Assert.Equal(data, PayloadCodec.Inflate(standard.ToArray()));
            Assert.Null(PayloadCodec.Inflate(new byte[] { 1, 2, 3 }));
        }

        [Fact]
        public void FixedWidthRecordsRoundTripAndStopAtTheEnd()
        {
            ByteArrays.BinaryRecordWriter writer = new ByteArrays.BinaryRecordWriter(66);
            writer.WriteString("203.0.113.10", 64);
            writer.WriteUShort(50010);
            byte[] bytes = writer.ToArray();
            Assert.Equal(66, bytes.Length);

            ByteArrays.BinaryRecordReader reader = new ByteArrays.BinaryRecordReader(bytes);
            Assert.Equal("203.0.113.10", reader.ReadString(64));
            Assert.Equal((ushort)50010, reader.ReadUShort());
            Assert.True(reader.EndRead());
            reader.ReadUShort();
            Assert.False(reader.IsOk());
            Assert.False(DataHelpers.IsByteArrayMode(false));
        }

        [Fact]
        public void ChatTextFilesReadAsTheChatLoaderReadsThem()
        {
            string root = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "Assets", "Common", "ChatTexts"))) root = Path.GetDirectoryName(root);
            foreach (string path in new[] { NetworkController.CommonChatTextsPath, NetworkController.LobbyChatTextsPath })
            {
                byte[] data = PayloadCodec.DecryptAndInflate(NetworkController.ChatTextsEncodingTag, File.ReadAllBytes(Path.Combine(root, path)));
                string[] lines = DataHelpers.Utf8BytesToString(data, false).Split('\n');
                Assert.StartsWith(">", lines[0]);
                Assert.Contains("[" + lines[0].Substring(1) + "]", lines);
            }
        }

        [Fact]
        public void LocalizationLoadsEnglishFromAssets()
        {
            string root = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "Assets", "Hearts", "Texts"))) root = Path.GetDirectoryName(root);
            string previous = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(root);
            try
            {
                Localization.k();
                Assert.True(Localization.A("Assets/Hearts/Texts", null, false));
                Assert.True(Localization.A());
                Assert.True(Localization.a());
                Localization.B();
                Assert.Equal(1, Localization.g());
                Assert.Equal("UK", Localization.CurrentLanguageCode());
                Assert.Equal("Off", Localization.D("Common_Off").Value);
                Assert.Equal("Point", Localization.B("Lights_SystemList", 1).Value);
                Assert.Equal("Select a language", Localization.Lookup("Users_SelectALanguage", "?", false).Value);
                Assert.Equal("fallback", Localization.Get("No_SuchKey", "fallback", false).Value);
            }
            finally
            {
                Localization.k();
                Directory.SetCurrentDirectory(previous);
            }
        }

        /// <summary>A row's "##" stands for '#' and leaves the next part whole; a row with "\n" may end in '\'.</summary>
        [Fact]
        public void LocalizationRowsKeepTheirPartsAfterADoubledHashAndAnEndingBackslash()
        {
            File.WriteAllText(Path.Combine(folder, "English.txt"), "Language=English\nFlagCountryCode=UK\nT_Hash=A##B#C\nT_Slash=x\\ny\\\n");
            try
            {
                Localization.k();
                Assert.True(Localization.A(folder, null, false));
                Localization.B();
                Assert.Equal("A#B", Localization.B("T_Hash", 0).Value);
                Assert.Equal("C", Localization.B("T_Hash", 1).Value);
                Assert.Equal("x\ny\\", Localization.D("T_Slash").Value);
            }
            finally
            {
                Localization.k();
            }
        }

        internal static string RepoRoot()
        {
            string root = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "Assets", "Hearts"))) root = Path.GetDirectoryName(root);
            return root;
        }

        /// <summary>A form as the program starts it (its keys, launcher, module settings and player files).</summary>
        private static App.Menus.HeartsForm StartForm(out App.Menus.LaunchManager launcher)
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            App.Menus.HeartsForm form = new App.Menus.HeartsForm(new string[0], true, null, null, "FilesTests", true, null, null, false);
            launcher = (App.Menus.LaunchManager)typeof(App.Menus.HeartsForm).GetField("launchManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            return form;
        }

        private static void StopForm(App.Menus.HeartsForm form)
        {
            form?.Dispose();
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        [Fact]
        public void LastPlayerIsRememberedAtTheNextStart()
        {
            App.Menus.HeartsForm form = StartForm(out App.Menus.LaunchManager launcher);
            try
            {
                Assert.Null(launcher.Module.Settings.LastUserLoaded);
                Assert.True(launcher.Display.TryLoadUser("Ann", "Ann", true, out _, out _, out bool newUser, out _));
                Assert.True(newUser);
            }
            finally
            {
                StopForm(form);
            }
            form = StartForm(out launcher);
            try
            {
                Assert.Equal("Ann", launcher.Module.Settings.LastUserLoaded);
            }
            finally
            {
                StopForm(form);
            }
        }

        /// <summary>
        /// The Tutorial (Help &amp; More) opens the shipped replay the way the Replays screen opens one:
        /// read with the program's key, accepted, set on the table and stepped to its end.
        /// </summary>
        [Fact]
        public void TutorialReplayOpensAndPlaysToItsEnd()
        {
            App.Menus.HeartsForm form = StartForm(out App.Menus.LaunchManager launcher);
            try
            {
                ReplayController.ReplaySave save = form.GetPrimaryKey().Deserialize_FromFile<ReplayController.ReplaySave>(Path.Combine(RepoRoot(), ResourcePaths.TutorialReplayPath));
                Assert.True(save.Game.Validate(false, null, false));
                Assert.True(save.Game.HasValidHands());
                Assert.True(save.Game.IsComplete);

                HeartsGame game = new HeartsGame(form, launcher, "Game", 0);
                game.StartSession(new Account2(form, launcher, null, "Ann", null, "Ann", 42, null) { iK = true }, false, false);
                GameContext table = game.GetHeartsGame();
                Assert.True(table.SetupWithReplayData(save, 0));
                ReplayController replay = table.D().GetClientNotifier();
                Assert.True(replay.StepCount() > 52);
                Assert.Equal(0, replay.CurrentStepIndex());
                table.A(GameContext.ReplayCommand.bmN, null);
                Assert.Equal(replay.StepCount() - 1, replay.CurrentStepIndex());
                for (int seat = 0; seat < save.Game.NumPlayers; seat++)
                    Assert.Equal(save.Game.Players[seat].Score, table.getVars().Players[seat].Score);
            }
            finally
            {
                StopForm(form);
            }
        }

        private sealed class NoGraphics : Microsoft.Xna.Framework.Graphics.IGraphicsDeviceService
        {
            public Microsoft.Xna.Framework.Graphics.GraphicsDevice GraphicsDevice => null;
            public event EventHandler<EventArgs> DeviceCreated { add { } remove { } }
            public event EventHandler<EventArgs> DeviceDisposing { add { } remove { } }
            public event EventHandler<EventArgs> DeviceReset { add { } remove { } }
            public event EventHandler<EventArgs> DeviceResetting { add { } remove { } }
        }

        /// <summary>
        /// The menu music loads as the sound manager loads it (a Song through the content manager). Where
        /// the machine has no audio the Song cannot be made, so there the content is read up to that
        /// point and the music file it names must be an Ogg Vorbis file.
        /// </summary>
        [Fact]
        public void MenuMusicLoadsAsASong()
        {
            Microsoft.Xna.Framework.GameServiceContainer services = new Microsoft.Xna.Framework.GameServiceContainer();
            services.AddService(typeof(Microsoft.Xna.Framework.Graphics.IGraphicsDeviceService), new NoGraphics());
            Microsoft.Xna.Framework.Content.ContentManager content = new Microsoft.Xna.Framework.Content.ContentManager(services, RepoRoot());
            try
            {
                Microsoft.Xna.Framework.Media.Song song = content.Load<Microsoft.Xna.Framework.Media.Song>(ResourcePaths.MenuMusicPath);
                Assert.True(song.Duration > TimeSpan.Zero);
            }
            catch (Microsoft.Xna.Framework.Audio.NoAudioHardwareException)
            {
                byte[] music = File.ReadAllBytes(Path.Combine(RepoRoot(), ResourcePaths.MenuMusicPath + ".ogg"));
                Assert.Equal("OggS", Encoding.ASCII.GetString(music, 0, 4));
                Assert.Equal("vorbis", Encoding.ASCII.GetString(music, 29, 6));
            }
        }

        /// <summary>The deck generator names every face by rank and suit, the back "ba" and the side "ds".</summary>
        [Fact]
        public void GeneratedCardFilesAreNamedByRankAndSuit()
        {
            Cards cards = new Cards((App.Menus.HeartsForm)RuntimeHelpers.GetUninitializedObject(typeof(App.Menus.HeartsForm)));
            System.Collections.Generic.HashSet<string> names = new System.Collections.Generic.HashSet<string>();
            for (int suit = 0; suit < 4; suit++)
                for (int rank = 1; rank <= Cards.MaxPartIndex; rank++)
                    Assert.True(names.Add(cards.GetRankSuitCode((Cards.Suit)suit, (Cards.Rank)rank)));
            Assert.True(names.Add(cards.GetRankSuitCode(Cards.Suit.Hearts, Cards.Rank.Zero)));
            Assert.True(names.Add(cards.GetRankSuitCode(Cards.Suit.Hearts, Cards.Rank.Unset)));
            Assert.DoesNotContain(names, n => n.Contains('?'));
            Assert.Contains("ba", names);
            Assert.Contains("ds", names);
            Assert.Equal("ah", cards.GetRankSuitCode(Cards.Suit.Hearts, Cards.Rank.AceLow));
            Assert.Equal("ah", cards.GetRankSuitCode(Cards.Suit.Hearts, Cards.Rank.AceHigh));
            Assert.Equal("tc", cards.GetRankSuitCode(Cards.Suit.Clubs, Cards.Rank.Ten));
        }
    }
}
