/*
 * Keeps one OptionsData tree for a user: it is built from defaults, read from and written to a
 * per-user file, and moved between that file and the running game. The constructor and LoadOptions
 * both start from ResetDefaults. TryLoadOptions then swaps in the file's contents, rebuilds
 * missing sub-objects and sends camera, board and deck settings into the game through
 * ApplyOptions. CaptureOptions does the reverse: it pulls those three settings back out of the
 * game, stamps the current version and writes the tree with SaveOptions. The game and account
 * given to the constructor are used by every step, and no file path can be built without the
 * account.
 */
namespace App.Cameras
{
    #region Using Directives

    using System;

    using Engine;

    using Utilities;
    using App.Core;
    using App.Menus;
    using Game;

    #endregion

    /// <summary>
    /// Manages the user's options and their options file.
    /// </summary>
    public class OptionsManager
    {
        /// <summary>
        /// Chooses which extension GetFileExtension returns; OptionsFile is the only member, and
        /// any other value, reachable only by a cast, gets null.
        /// </summary>
        public enum FileKind
        {
            OptionsFile,
        }

        public const ContactOptions.AppInfo DefaultSkill = ContactOptions.AppInfo.bvs;

        /// <summary>
        /// ResetDefaults uses this for both MaxPlayers and AnimationSpeed; as a constant it
        /// converts to those sbyte fields only while it stays within -128 to 127, so a larger value
        /// stops those assignments from compiling.
        /// </summary>
        public const int DefaultCount = 15;

        /// <summary>
        /// ResetDefaults, TryLoadOptions, ApplyOptions and CaptureOptions all call methods on this
        /// with no null check, so it must be non-null from construction on.
        /// </summary>
        private readonly HeartsGame game = null;

        /// <summary>
        /// May be null; GetUserExtraData then returns null, and GetOptionsFilePath and
        /// CaptureOptions stop before any file work.
        /// </summary>
        private readonly Account2 account = null;

        /// <summary>
        /// The single live options tree; GetOptions hands out this reference, so a caller holding
        /// it keeps the old tree once ResetDefaults or TryLoadOptions assigns a new one.
        /// </summary>
        private OptionsData options = null;

        internal const float DefaultSpacing = 0.1f;

        /// <summary>
        /// Per-account data held in account.ij; GetUserExtraData creates one on demand and refuses
        /// to return an object of any other type.
        /// </summary>
        [System.Reflection.Obfuscation(ApplyToMembers = false)]
        public class UserExtraData
        {
            [System.Reflection.Obfuscation]
            public string GameVersion_1000_Unused;

            public UserExtraData()
            {
                // Running Reset here means a freshly created instance already carries the string
                // Reset writes.
                Reset();
            }

            /// <summary>
            /// Same effect as Reset under a second name.
            /// </summary>
            public void A() => Reset();

            public void Reset()
            {
                // Stores the int literal as its decimal text, since the field is a string rather
                // than a number.
                GameVersion_1000_Unused = 3220.ToString();
            }
        }

        /// <summary>
        /// Stored in GameplayOptions.Skill; ResetDefaults picks Standard, which is also that
        /// field's initial value.
        /// </summary>
        public enum SkillLevel
        {
            Standard,
            Alternate,
            Extended,
        }

        /// <summary>
        /// Protobuf contract: each ProtoMember number identifies a field in saved files, so
        /// existing numbers must stay unchanged and unique, while names may change and new fields
        /// need unused numbers.
        /// </summary>
        [ProtoBuf.ProtoContract]
        public class GameplayOptions
        {
            /// <summary>
            /// Leaves every field at its initializer, mostly zero, false or null; ResetDefaults
            /// writes the working defaults afterwards.
            /// </summary>
            public GameplayOptions()
            {
            }

            [ProtoBuf.ProtoMember(1)]
            public sbyte AiLevel = 0;

            [ProtoBuf.ProtoMember(2)]
            public bool ShowHints = false;

            [ProtoBuf.ProtoMember(3)]
            public float HandSpacing = 0;

            [ProtoBuf.ProtoMember(4)]
            public bool AutoSort = false;

            [ProtoBuf.ProtoMember(5)]
            public float CardScale = 0;

            [ProtoBuf.ProtoMember(6)]
            public short Seed = 0;

            [ProtoBuf.ProtoMember(7)]
            public float DefaultScale = 0;

            [ProtoBuf.ProtoMember(8)]
            public float Zoom = 0;

            [ProtoBuf.ProtoMember(9)]
            public bool EnableSound = false;

            [ProtoBuf.ProtoMember(10)]
            public bool ShowTimer = false;

            [ProtoBuf.ProtoMember(11)]
            public sbyte Handicap = 0;

            [ProtoBuf.ProtoMember(12)]
            public bool Vibrate = false;

            [ProtoBuf.ProtoMember(13)]
            public bool ShowTooltips = false;

            [ProtoBuf.ProtoMember(14)]
            public float FontScale = 0;

            [ProtoBuf.ProtoMember(15)]
            public sbyte TrickDelay = 0;

            [ProtoBuf.ProtoMember(16)]
            public sbyte TurnDelay = 0;

            [ProtoBuf.ProtoMember(17)]
            public sbyte AnimationSpeed = 0;

            [ProtoBuf.ProtoMember(18)]
            public sbyte Timeout = 0;

            [ProtoBuf.ProtoMember(19)]
            public bool Fullscreen = false;

            [ProtoBuf.ProtoMember(20)]
            public float MasterVolume = 0;

            [ProtoBuf.ProtoMember(21)]
            public string Language = null;

            /// <summary>
            /// Starts null here; ResetDefaults gives it new IntHolder(0).
            /// </summary>
            [ProtoBuf.ProtoMember(22)]
            public IntHolder ScoreHolder = null;

            /// <summary>
            /// Has no initializer, so it starts at the sbyte default 0 like its neighbours;
            /// ResetDefaults sets it to DefaultCount, 15.
            /// </summary>
            [ProtoBuf.ProtoMember(23)]
            public sbyte MaxPlayers;

            [ProtoBuf.ProtoMember(24)]
            public bool ShowCards = false;

            [ProtoBuf.ProtoMember(25)]
            public sbyte Speed = 0;

            [ProtoBuf.ProtoMember(26)]
            public SkillLevel Skill = SkillLevel.Standard;

            [ProtoBuf.ProtoMember(27)]
            public float MinScale = 0;

            [ProtoBuf.ProtoMember(28)]
            public float Margin = 0;

            [ProtoBuf.ProtoMember(29)]
            public bool Mirror = false;

            [ProtoBuf.ProtoMember(30)]
            public bool Tutorial = false;

            [ProtoBuf.ProtoMember(31)]
            public float CardSpacing = 0;

            [ProtoBuf.ProtoMember(32)]
            public sbyte Columns = 0;

            [ProtoBuf.ProtoMember(33)]
            public sbyte Rows = 0;

            [ProtoBuf.ProtoMember(34)]
            public bool Online = false;

            /// <summary>
            /// Nullable, so no value can be told apart from any real date.
            /// </summary>
            [ProtoBuf.ProtoMember(35)]
            public CalendarDate? Region = null;

            // Callers' names by field order: ProtoMember 1, 2, 3 ... = bpD, bpd, bpE, bpe ... (bpH = 9, bph = 10).
            public bool bpd { get => ShowHints; set => ShowHints = value; }
            /// <summary>
            /// Each alias reads and writes the named field directly, so a value set through either
            /// name is seen through the other.
            /// </summary>
            public float bpF { get => CardScale; set => CardScale = value; }
            public short bpf { get => Seed; set => Seed = value; }
            public bool bpH { get => EnableSound; set => EnableSound = value; }
            public bool bph { get => ShowTimer; set => ShowTimer = value; }
            public sbyte bpI { get => Handicap; set => Handicap = value; }
            public bool bpi { get => Vibrate; set => Vibrate = value; }
            public float bpj { get => FontScale; set => FontScale = value; }
            public sbyte bpK { get => TrickDelay; set => TrickDelay = value; }
            public sbyte bpL { get => AnimationSpeed; set => AnimationSpeed = value; }
            public sbyte bpl { get => Timeout; set => Timeout = value; }
            public sbyte bpO { get => MaxPlayers; set => MaxPlayers = value; }
            public sbyte bpP { get => Speed; set => Speed = value; }
            public SkillLevel bpp { get => Skill; set => Skill = value; }
            public bool bpt { get => Online; set => Online = value; }
        }

        /// <summary>
        /// Every field starts at zero, false or null; ResetDefaults only swaps in a whole new
        /// object and sets none of these fields.
        /// </summary>
        [ProtoBuf.ProtoContract]
        public class DisplayOptions
        {
            public DisplayOptions()
            {
            }

            [ProtoBuf.ProtoMember(1)]
            public sbyte Top = 0;

            [ProtoBuf.ProtoMember(2)]
            public sbyte Bottom = 0;

            [ProtoBuf.ProtoMember(3)]
            public sbyte Left = 0;

            [ProtoBuf.ProtoMember(4)]
            public sbyte Right = 0;

            [ProtoBuf.ProtoMember(5)]
            public sbyte Alpha = 0;

            [ProtoBuf.ProtoMember(6)]
            public sbyte Layer = 0;

            [ProtoBuf.ProtoMember(7)]
            public sbyte Priority = 0;

            [ProtoBuf.ProtoMember(8)]
            public sbyte Flags = 0;

            [ProtoBuf.ProtoMember(9)]
            public String ProfileName = null;

            [ProtoBuf.ProtoMember(10)]
            public bool Compact = false;

            [ProtoBuf.ProtoMember(11)]
            public sbyte Theme = 0;

            [ProtoBuf.ProtoMember(12)]
            public String Path = null;

            [ProtoBuf.ProtoMember(13)]
            public int Version = 0;

            [ProtoBuf.ProtoMember(14)]
            public sbyte TitlesNoticeLevel = 0;

            [ProtoBuf.ProtoMember(15)]
            public IntHolder TitlesPage = null;
        }

        /// <summary>
        /// Unlike the other groups, these start with sounds on at volume 1f and MusicWhenInactive
        /// off; ResetDefaults never touches this object, so these initializers are the defaults.
        /// </summary>
        [ProtoBuf.ProtoContract]
        public class SoundOptions
        {
            [ProtoBuf.ProtoMember(1)]
            public bool CardSoundsOn = true;

            [ProtoBuf.ProtoMember(2)]
            public float CardSoundsVolume = 1f;

            [ProtoBuf.ProtoMember(3)]
            public bool GameSoundsOn = true;

            [ProtoBuf.ProtoMember(4)]
            public float GameSoundsVolume = 1f;

            [ProtoBuf.ProtoMember(5)]
            public bool MenuSoundsOn = true;

            [ProtoBuf.ProtoMember(6)]
            public float MenuSoundsVolume = 1f;

            [ProtoBuf.ProtoMember(7)]
            public float MenuMusicVolume = 1f;

            [ProtoBuf.ProtoMember(8)]
            public float GameMusicVolume = 1f;

            [ProtoBuf.ProtoMember(9)]
            public bool MusicWhenInactive = false;
        }

        [ProtoBuf.ProtoContract]
        public class InputPrefs
        {
            [ProtoBuf.ProtoMember(1)]
            public sbyte ClickMode = 0; // 0 a click plays, 1 the play waits and a second click cancels it, 2 a first click selects
        }

        /// <summary>
        /// Held in OptionsData.Value; every field starts at zero or null, and no method of this
        /// class sets them.
        /// </summary>
        [ProtoBuf.ProtoContract]
        public class ReplayPrefs
        {
            [ProtoBuf.ProtoMember(1)]
            public sbyte PlayerOptions_GameTypeSet = 0;

            [ProtoBuf.ProtoMember(2)]
            public string PlayerOptions_ReplayFile = null;

            [ProtoBuf.ProtoMember(3)]
            public int PlayerOptions_ReplayState_i32 = 0;
        }

        /// <summary>
        /// Held in OptionsData.Prefs; all seven fields start at 0.
        /// </summary>
        [ProtoBuf.ProtoContract]
        public class StatisticsPrefs
        {
            [ProtoBuf.ProtoMember(1)]
            public sbyte statisticsShowType = 0;

            [ProtoBuf.ProtoMember(2)]
            public sbyte statisticsShowDateSelection = 0;

            [ProtoBuf.ProtoMember(3)]
            public sbyte statisticsShowDateRange = 0;

            [ProtoBuf.ProtoMember(4)]
            public sbyte statisticsShowMonth = 0;

            [ProtoBuf.ProtoMember(5)]
            public sbyte statisticsShowYear = 0;

            [ProtoBuf.ProtoMember(6)]
            public sbyte statisticsShowGameRange = 0;

            [ProtoBuf.ProtoMember(7)]
            public sbyte statisticsGameTypeFilter = 0;
        }

        /// <summary>
        /// Another protobuf contract whose fields all start at zero, false or null through their
        /// initializers.
        /// </summary>
        [ProtoBuf.ProtoContract]
        public class ExtendedOptions
        {
            public ExtendedOptions()
            {
            }

            [ProtoBuf.ProtoMember(1)]
            public sbyte CardBack = 0;

            [ProtoBuf.ProtoMember(2)]
            public sbyte CardFace = 0;

            [ProtoBuf.ProtoMember(3)]
            public sbyte DeckSize = 0;

            [ProtoBuf.ProtoMember(4)]
            public sbyte DeckStyle = 0;

            [ProtoBuf.ProtoMember(5)]
            public bool ShowNames = false;

            [ProtoBuf.ProtoMember(6)]
            public bool ShowScores = false;

            [ProtoBuf.ProtoMember(7)]
            public bool UseBots = false;

            [ProtoBuf.ProtoMember(8)]
            public bool UseChat = false;

            [ProtoBuf.ProtoMember(9)]
            public bool ShowHelp = false;

            [ProtoBuf.ProtoMember(10)]
            public sbyte Opponents = 0;

            [ProtoBuf.ProtoMember(11)]
            public sbyte Partners = 0;

            [ProtoBuf.ProtoMember(12)]
            public sbyte Seats = 0;

            [ProtoBuf.ProtoMember(13)]
            public bool Shuffle = false;

            [ProtoBuf.ProtoMember(14)]
            public bool Reverse = false;

            [ProtoBuf.ProtoMember(15)]
            public int TimeLimit = 0;

            [ProtoBuf.ProtoMember(16)]
            public int PointLimit = 0;

            [ProtoBuf.ProtoMember(17)]
            public short StartScore = 0;

            [ProtoBuf.ProtoMember(18)]
            public int RoundLimit = 0;

            [ProtoBuf.ProtoMember(19)]
            public int BidLimit = 0;

            [ProtoBuf.ProtoMember(20)]
            public short EndScore = 0;

            [ProtoBuf.ProtoMember(21)]
            public bool Sounds = false;

            [ProtoBuf.ProtoMember(22)]
            public bool Music = false;

            [ProtoBuf.ProtoMember(23)]
            public bool Hints = false;

            [ProtoBuf.ProtoMember(24)]
            public bool Animations = false;

            [ProtoBuf.ProtoMember(25)]
            public bool Ranked = false;

            [ProtoBuf.ProtoMember(26)]
            public String Background = null;

            [ProtoBuf.ProtoMember(27)]
            public sbyte Tempo = 0;

            [ProtoBuf.ProtoMember(28)]
            public bool Confirm = false;
        }

        /// <summary>
        /// Root of what the options file holds. Members with initializers exist after construction,
        /// while HostOptions, CameraSettings, InputSettings and DeckOptions start null and are set
        /// by ResetDefaults or rebuilt by TryLoadOptions.
        /// </summary>
        [ProtoBuf.ProtoContract]
        public class OptionsData
        {
            /// <summary>
            /// The current options version.
            /// </summary>
            internal const float CurrentVersion = 2.84f;

            /// <summary>
            /// Set to CurrentVersion by ResetDefaults and CaptureOptions; TryLoadOptions passes the
            /// loaded value and CurrentVersion to TimeUtil.A and throws the file away when that
            /// fails.
            /// </summary>
            [ProtoBuf.ProtoMember(1)]
            public float Version = 0;

            /// <summary>
            /// UpdateRevision sets this to 0 at the end of every ResetDefaults, and nothing in this
            /// class raises it.
            /// </summary>
            [ProtoBuf.ProtoMember(2)]
            public uint Revision = 0;

            [ProtoBuf.ProtoMember(3)]
            public GameData.CellGrid ScoreTable = new GameData.CellGrid();

            [ProtoBuf.ProtoMember(4)]
            public GameData.PlayerRecord AudioSettings = new GameData.PlayerRecord();

            [ProtoBuf.ProtoMember(5)]
            public LaunchManager.Options HostOptions = null;

            [ProtoBuf.ProtoMember(6)]
            public CameraController2.CameraOptions CameraSettings = null;

            [ProtoBuf.ProtoMember(7)]
            public LightingSettings.Options InputSettings = null;

            /// <summary>
            /// Set with default(...) rather than new, and TryLoadOptions calls ResetIfNotSetup on
            /// it without a null check.
            /// </summary>
            [ProtoBuf.ProtoMember(8)]
            public Board.SetsOptions SetOptions = default(Board.SetsOptions);

            [ProtoBuf.ProtoMember(9)]
            public DeckManager.DecksOptions DeckOptions = null;

            [ProtoBuf.ProtoMember(10)]
            public GameplayOptions Gameplay = new GameplayOptions();

            [ProtoBuf.ProtoMember(11)]
            public DisplayOptions Display = new DisplayOptions();

            [ProtoBuf.ProtoMember(12)]
            public MultiplayerSession2.Options MultiplayerOptions = new MultiplayerSession2.Options();

            [ProtoBuf.ProtoMember(13)]
            public GameData.SaveData Extras = new GameData.SaveData();

            [ProtoBuf.ProtoMember(14)]
            public SoundOptions Sound = new SoundOptions();

            [ProtoBuf.ProtoMember(15)]
            public StatisticsPrefs Prefs = new StatisticsPrefs();

            [ProtoBuf.ProtoMember(16)]
            public uint bQp = 0; // elapsed time of the game in play, in seconds

            [ProtoBuf.ProtoMember(17)]
            public ReplayPrefs Value = new ReplayPrefs();

            [ProtoBuf.ProtoMember(18)]
            public InputPrefs Input = new InputPrefs();

            // Names the callers use
            public DisplayOptions Settings { get => Display; set => Display = value; }
            /// <summary>
            /// bQu and betopts both alias MultiplayerOptions, and bQt, mainopts and Options all
            /// alias Gameplay, so assigning through any of them replaces that one shared field.
            /// </summary>
            public LightingSettings.Options bQS { get => InputSettings; set => InputSettings = value; }
            public MultiplayerSession2.Options bQu { get => MultiplayerOptions; set => MultiplayerOptions = value; }
            public MultiplayerSession2.Options betopts { get => MultiplayerOptions; set => MultiplayerOptions = value; }
            public GameData.SaveData bQV { get => Extras; set => Extras = value; }
            public GameplayOptions bQt { get => Gameplay; set => Gameplay = value; }
            public GameplayOptions mainopts { get => Gameplay; set => Gameplay = value; }
            public GameplayOptions Options { get => Gameplay; set => Gameplay = value; }
        };

        [System.Diagnostics.DebuggerStepThrough]
        public OptionsData GetOptions()
        {
            // Returns the live tree itself, so edits made through it are what CaptureOptions later
            // saves.
            return options;
        }

        public OptionsManager(HeartsGame parentKitGame, Account2 actUserData)
        {
            game = parentKitGame;
            account = actUserData;

            // Runs only after both fields are set, because ResetDefaults reads game for the user
            // and the cards.
            ResetDefaults();
        }

        public void ResetDefaults()
        {
            // A fresh tree replaces the old one entirely, so any field not assigned below keeps
            // its class initializer rather than an earlier value.
            options = new OptionsData();
            options.Version = OptionsData.CurrentVersion;

            options.Gameplay.AiLevel = 3;
            options.Gameplay.ShowHints = true;
            options.Gameplay.AutoSort = true;
            options.Gameplay.HandSpacing = 0.5f;
            options.Gameplay.CardScale = 0.5f;
            options.Gameplay.MinScale = 0.25f;
            options.Gameplay.Margin = 0.0f;
            options.Gameplay.Mirror = false;
            options.Gameplay.Tutorial = true;
            options.Gameplay.CardSpacing = DefaultSpacing;
            options.Gameplay.Seed = 0;
            options.Gameplay.EnableSound = false;
            options.Gameplay.ShowTimer = false;
            options.Gameplay.Handicap = 0;
            options.Gameplay.MasterVolume = 100.0f;
            options.Gameplay.ShowTooltips = true;
            options.Gameplay.Vibrate = false;
            options.Gameplay.FontScale = 0.5f;
            // Comes from GetScale: 7.5 on a hybrid phone or tablet, 4.0 elsewhere.
            options.Gameplay.DefaultScale = GetScale();
            options.Gameplay.Zoom = 1.0f;
            options.Display = new DisplayOptions();

            // A missing user passes null through the ?. operator instead of throwing; the game
            // itself must exist.
            options.HostOptions = new LaunchManager.Options(game.GetUser()?.iI);
            options.CameraSettings = new CameraController2.CameraOptions();
            options.InputSettings = new LightingSettings.Options();
            options.SetOptions = Board.DefaultSetup();
            options.DeckOptions = DeckManager.CreateOptions(game.GetCards());
            // CameraSettings has to be built on the line above before Current can be set on it.
            options.CameraSettings.Current = 1;

            options.Gameplay.ScoreHolder = new IntHolder(0);
            options.Gameplay.MaxPlayers = DefaultCount;
            options.Gameplay.ShowCards = false;
            options.Gameplay.Fullscreen = false;
            options.Gameplay.TrickDelay = 0;
            options.Gameplay.TurnDelay = 0;
            // Shares DefaultCount with MaxPlayers, so changing the constant moves both defaults.
            options.Gameplay.AnimationSpeed = DefaultCount;
            options.Gameplay.Timeout = 30;
            options.Gameplay.Speed = 0;
            options.Gameplay.Skill = SkillLevel.Standard;
            
            // Passed by ref, so the called method can replace the AudioSettings instance and not
            // only change its contents; the next line does the same for ScoreTable.
            PlayerSetup.Randomize(ref options.AudioSettings);
            GameOptions.ResetRules(ref options.ScoreTable);

            // Each of these sub-objects resets itself; this method does not set their fields.
            options.MultiplayerOptions.SetDefault();

            options.Extras.ResetAll();

            // Last step, so every reset tree ends with Revision 0.
            UpdateRevision();
        }

        public static float GetScale()
        {
            // Static, so it needs no instance.
            if (DeviceDetector.IsHybridPhoneOrTablet())
            {
                return 7.5f;
            }
            return 4.0f;
        }

        /// <summary>
        /// Resets the revision number in the options.
        /// </summary>
        private void UpdateRevision()
        {
            // Guards the case where options has not been assigned yet; after any ResetDefaults it
            // is set.
            if (options != null)
            {
                options.Revision = 0;
            }
        }

        /// <summary>
        /// Gets the user's extra data, creating it when missing.
        /// </summary>
        /// <param name="doWarn"></param>
        /// <returns></returns>
        public UserExtraData GetUserExtraData(bool doWarn = false)
        {
            Log2.LogCondition(doWarn || account != null, "");
            // With no account there is nowhere to keep the data, so null is returned.
            if (account == null)
            {
                return null;
            }

            // A missing object is created and stored on the account, so later calls return that
            // same instance.
            if (account.ij == null)
            {
                account.ij = new UserExtraData();
            }
            // An object of another type is logged with its runtime type and left in place; the
            // caller gets null, not a replacement.
            if (!(account.ij is UserExtraData))
            {
                Log2.LogStep("User extra data has type: " + account.ij.GetType());
                return null;
            }
            return (UserExtraData)account.ij;
        }

        /// <summary>
        /// Gets an <see cref="System.String"/> object containing the extension of the specified openable file type.
        /// </summary>
        /// <param name="fileType">The file type.</param>
        /// <returns>An <see cref="System.String"/> object containing the file extension or the <see langword="null"/> value.</returns>
        public static string GetFileExtension(FileKind fileType)
        {
            // OptionsFile maps to .opn; any other value is logged and gives null, which
            // GetOptionsFilePath turns into a null path.
            if (fileType == FileKind.OptionsFile)
            {
                return ".opn";
            }
            Log2.LogStep("Unsupported file type: " + fileType);
            return null;
        }

        /// <summary>
        /// Gets an <see cref="System.String"/> object containing the name of the user's file of the specified type.
        /// </summary>
        /// <param name="fileType">The file type.</param>
        /// <param name="doHistory">A true/false value passed on to the user's file lookup.</param>
        /// <returns>An <see cref="System.String"/> object containing the file name or the <see langword="null"/> value.</returns>
        private string GetOptionsFilePath(FileKind fileType, bool doHistory = false)
        {
            // Returns null with no account, when StringUtil.A holds for account.B(), or with no
            // account.iG, so every caller must treat a null path as no file.
            if ((account == null) || StringUtil.A(account.B()) || (account.iG == null))
            {
                Log2.LogStep("User not setup.");
                return null;
            }
            string extension = GetFileExtension(fileType);
            if (StringUtil.A(extension))
            {
                return null;
            }
            // The same account.B() value, the extension and doHistory go to account.iG.A, and its
            // result is returned as the path.
            return account.iG.A(account.B(), extension, doHistory, false);
        }

        /// <summary>
        /// Resets the options and loads them from the user's options file,
        /// <para/> falling back to the defaults when that fails.
        /// </summary>
        /// <param name="doSystemOnly">A true/false value indicating if the options file should be deleted and the defaults used.</param>
        /// <param name="newUser"></param>
        public bool LoadOptions(bool doSystemOnly, bool newUser)
        {
            // Stays true unless TryLoadOptions fails, and the newUser or doSystemOnly path counts
            // as success.
            bool wasMatch = true;

            ResetDefaults();

            if (!TryLoadOptions(doSystemOnly, newUser))
            {
                // Needed because a failed load can leave options holding a tree read from the
                // file, for example one whose Version failed the check, or null when the read
                // returned nothing.
                ResetDefaults();
                wasMatch = false;
            }

            return wasMatch;
        }

        /// <summary>
        /// Loads the options from the user's options file if existing,
        /// <para/> and applies them to the game.
        /// </summary>
        /// <param name="doSystemOnly">A true/false value indicating if the options file should be deleted and the defaults used.</param>
        /// <param name="newUser"></param>
        public bool TryLoadOptions(bool doSystemOnly, bool newUser)
        {
            // No path, for instance with no account, fails the load and leaves LoadOptions to fall
            // back on defaults.
            string optionsFileName = GetOptionsFilePath(FileKind.OptionsFile, false);
            if (StringUtil.A(optionsFileName))
            {
                return false;
            }

            // A new user or doSystemOnly takes this path before any read: the path goes to
            // FileStore.A, defaults are rebuilt and true is returned, so LoadOptions does not
            // reset again and ApplyOptions is not reached.
            if (newUser || doSystemOnly)
            {
                FileStore.A(null, optionsFileName, true);
                ResetDefaults();
                return true;
            }

            // When FileStore.b returns false for the path, nothing is read and the load fails.
            if (!FileStore.b(null, optionsFileName, false))
            {
                return false;
            }

            bool byteSizeMatch;
            // options is assigned before it is checked, so on the failure returns below it may
            // hold null or a rejected tree until LoadOptions resets it.
            options = FileStore.a<OptionsData>(null, optionsFileName, out byteSizeMatch);
            // A null result and a false byteSizeMatch both count as a bad file: the path goes to
            // FileStore.A and the load fails.
            if ((options == null) || (!byteSizeMatch))
            {
                // Bad options file
                FileStore.A(null, optionsFileName, true);
                return false;
            }

            // Previous Versions
            if (!TimeUtil.A(options.Version, OptionsData.CurrentVersion))
            {
                // Logs both versions, then handles the file the same way as a bad read.
                Log2.LogStep(string.Format("Invalid version in options file ({0} not {1}).", options.Version, OptionsData.CurrentVersion));
                FileStore.A(null, optionsFileName, true);
                return false;
            }

            // Sub-objects a file may lack are rebuilt as ResetDefaults builds them, except
            // DeckOptions, which uses the DecksOptions constructor with true instead of
            // DeckManager.CreateOptions.
            if (options.HostOptions == null)
            {
                options.HostOptions = new LaunchManager.Options(game.GetUser()?.iI);
            }

            if (options.CameraSettings == null)
            {
                options.CameraSettings = new CameraController2.CameraOptions();
            }

            if (options.InputSettings == null)
            {
                options.InputSettings = new LightingSettings.Options();
            }
            // ValidateLight runs on every InputSettings, including one just created above.
            options.InputSettings.ValidateLight();

            // SetOptions gets no null check; ResetIfNotSetup is called on whatever the file
            // produced.
            options.SetOptions.ResetIfNotSetup();

            if (options.DeckOptions == null)
            {
                options.DeckOptions = new DeckManager.DecksOptions(game.GetCards(), true);
            }

            if (options.MultiplayerOptions == null)
            {
                Log2.LogStep("No MP options.");
                options.MultiplayerOptions = new MultiplayerSession2.Options();
            }
            // UpdateBlockedPlayers runs whether the multiplayer options were loaded or just
            // created.
            options.MultiplayerOptions.UpdateBlockedPlayers();

            // Reached only after a successful file load, so only loaded trees are pushed into the
            // game.
            ApplyOptions();

            return true;
        }

        private void ApplyOptions()
        {
            // Camera settings go to the Options of the object GetTimers returns; if it or
            // CameraSettings is missing, one log line covers either case.
            if ((game.GetTimers() != null) && (options.CameraSettings != null))
            {
                game.GetTimers().Options.A(options.CameraSettings);
            }
            else
            {
                Log2.LogStep("No cameras or camera options.");
            }

            if (game.GetUiPanels() != null)
            {
                // SetOptions is handed over as it stands, after TryLoadOptions has run
                // ResetIfNotSetup on it.
                game.GetUiPanels().Setup2 = options.SetOptions;
                // The saved boards are listed and the chosen one read, so the table shows it and
                // Ctrl+number reaches the saved boards.
                game.GetUiPanels().RefreshBoards();
            }
            else
            {
                Log2.LogStep("No sets.");
            }

            if ((game.GetGameRules() != null) && (options.DeckOptions != null))
            {
                // Copies with true here, while CaptureOptions builds new DecksOptions from these
                // same rules with false.
                game.GetGameRules().Options.CopyFrom(options.DeckOptions, true);
            }
            else
            {
                Log2.LogStep("No decks or deck options.");
            }
        }

        /// <summary>
        /// Captures the current settings of the game and writes them to the user's options file,
        /// <para/> and returning if the data was written.
        /// </summary>
        /// <returns></returns>
        public bool CaptureOptions()
        {
            // Without an account there is no file path, so capturing stops before the tree is
            // touched.
            if (account == null)
            {
                Log2.LogStep("No user.");
                return false;
            }

            // Each of the three settings is taken from the game when its source exists and
            // otherwise replaced by a fresh default, so all three are reassigned on every capture.
            if (game.GetTimers() != null)
            {
                options.CameraSettings = new CameraController2.CameraOptions(game.GetTimers().Options);
            }
            else
            {
                options.CameraSettings = new CameraController2.CameraOptions();
            }

            if (game.GetUiPanels() != null)
            {
                // Assigned directly, unlike the camera and deck settings, which are copied through
                // a constructor.
                options.SetOptions = game.GetUiPanels().Setup2;
            }
            else
            {
                options.SetOptions = new Board.SetsOptions();
            }

            if (game.GetGameRules() != null)
            {
                options.DeckOptions = new DeckManager.DecksOptions(game.GetGameRules().Options, false);
            }
            else
            {
                options.DeckOptions = DeckManager.CreateOptions(game.GetCards());
            }

            // Stamped so the next TryLoadOptions compares CurrentVersion with itself in its
            // version check.
            options.Version = OptionsData.CurrentVersion;

            // A null path from GetOptionsFilePath makes SaveOptions return false, and that result
            // is passed straight back.
            if (!SaveOptions(GetOptionsFilePath(FileKind.OptionsFile), options))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes the specified options data, <paramref name="data" />, to the file <paramref name="fileName" />.
        /// </summary>
        /// <param name="fileName">The name of the options file.</param>
        /// <param name="data">The <see cref="OptionsData" /> object that will be written to the options file.</param>
        /// <returns>A true/false value indicating the success of the function.</returns>
        public static bool SaveOptions(string fileName, OptionsData data)
        {
            // Static, so any tree can be written to any path; null data is logged, while a path
            // for which StringUtil.A holds returns false with no log line.
            if (data == null)
            {
                Log2.LogNoteD("Null data.");
                return false;
            }
            if (StringUtil.A(fileName))
            {
                return false;
            }
            // The bool from this FileStore.a overload is the result of the save.
            return FileStore.a<OptionsData>(null, fileName, data);
        }
    }
}
