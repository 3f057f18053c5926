/*
 * Converts stored user data into the forms the rest of the program uses. SaveFileReader decrypts
 * and decompresses a save file into SaveData and rejects it unless its version passes the check
 * against FileVersion. ToLibraryFormat then maps SaveData, its GameRecords and their PlayerRecords
 * onto GameStatistics types. UserFileConverter reads an older fixed-layout file into the packed
 * UserFile struct through store.ReadStructFile, checks its size, version and text fields, builds
 * an Account2 from it, and then writes an options file built from the nested blocks. The structs
 * must match that file byte for byte, because the size check depends on them.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using Engine;
using App.Core;
using App.Menus;
using Game;
using Utilities;

namespace App.Cameras
{
    internal static class SaveFileReader
    {
        /// <summary>
        /// SaveData.Version is checked against this value in Deserialize. It is the same value as
        /// AppInfo.LegacyFileVersion.
        /// </summary>
        public const float FileVersion = 2.2F;

        /// <summary>
        /// Read and decrypt the user file. Return null on error.
        /// </summary>
        internal static SaveData LoadFile(EncryptedStore store, String fileName)
        {
            // When FileStore.h returns false for the name, nothing is decrypted and null is
            // returned.
            if (!FileStore.h(fileName, false))
                return null;

            Byte[] bytes = store.Decrypt(FileStore.H(fileName));
            // A null result from Decrypt ends the load with null. Otherwise the bytes go to
            // Deserialize, which can still return null.
            return (bytes == null) ? null : Deserialize(bytes);
        }


        /// <summary>
        /// Returns null for null input, a failed decompression, or a version that fails the check.
        /// Callers cannot tell these cases apart from the return value, only from the log.
        /// </summary>
        internal static SaveData Deserialize(Byte[] data)
        {
            if (data == null)
            {
                Log2.LogNoteK(null);
                return null;
            }


            SaveData user = EncryptedStore.DecompressObject<SaveData>(data, out Boolean ok);
            // Both the out flag and the object are tested, so a call that reports success but
            // yields null still counts as a failure.
            if (!ok || user == null)
                return null;


            // The data is rejected whenever TimeUtil.A returns false for the stored version and
            // FileVersion. Both values are logged.
            if (!TimeUtil.A(user.Version, FileVersion))
            {
                Log2.LogStep($"Version in file is {user.Version} not {FileVersion}.");
                return null;
            }


            return user;
        }

        /// <summary>
        /// Shape the decompressed save data takes. ToLibraryFormat maps it onto
        /// GameStatistics.StatsFileData.
        /// </summary>
        public class SaveData
        {
            [System.Reflection.Obfuscation]
            public Single Version;
            [System.Reflection.Obfuscation]
            public GameRecord[] SGames;
            [System.Reflection.Obfuscation]
            public string User;
            [System.Reflection.Obfuscation]
            public UserCabinet.CabinetData CabinetFileData;


            /// <summary>
            /// Copies the version and user name, converts each game in order, and builds new
            /// cabinet data from the stored one. A null input is logged and returns null.
            /// </summary>
            public static GameStatistics.StatsFileData ToLibraryFormat(SaveData input)
            {
                if (input == null)
                {
                    Log2.LogNoteD(null);
                    return null;
                }

                GameStatistics.StatsFileData output = new GameStatistics.StatsFileData()
                {
                    Version = input.Version,
                    UserName = input.User,
                };

                // With no games array, Games stays unset. Each slot gets ToLibraryGame's result,
                // so a game that fails conversion leaves a null entry at its index and the array
                // does not shrink.
                if (input.SGames != null)
                {
                    output.Games = new GameStatistics.GameRecord[input.SGames.Length];
                    for (Int32 k = 0; k < output.Games.Length; k++)
                    {
                        output.Games[k] = GameRecord.ToLibraryGame(input.SGames[k]);
                    }
                }

                // Cabinet data is carried over only when present. Otherwise output.CabinetData
                // keeps its default.
                if (input.CabinetFileData != null)
                {
                    Log2.LogNoteH(null);
                    output.CabinetData = new UserCabinet.CabinetData(input.CabinetFileData);
                }

                return output;
            }
        }

        public class GameRecord
        {
            [System.Reflection.Obfuscation]
            public Int32 Date;
            [System.Reflection.Obfuscation]
            public Int32 GT;
            [System.Reflection.Obfuscation]
            public Int32 NP;
            [System.Reflection.Obfuscation]
            public Int32 LP;
            [System.Reflection.Obfuscation]
            public Int32 NHP;
            [System.Reflection.Obfuscation]
            public string GR;
            [System.Reflection.Obfuscation]
            public PlayerRecord[] Players;


            /// <summary>
            /// Returns null for null input, missing players, a player count outside 0 to 5, or
            /// fewer player entries than that count. Date and rules are decoded first, so that work
            /// is thrown away if a later check fails.
            /// </summary>
            internal static GameStatistics.GameRecord ToLibraryGame(GameRecord input)
            {
                if (input == null)
                {
                    Log2.LogNoteD(null);
                    return null;
                }

                GameStatistics.GameRecord output = new GameStatistics.GameRecord();


                // Date packs Year * 416 + Month * 32 + Day, which is 13 slots of 32 per year. For
                // Date 900: 900 / 416 = 2 leaves 68, and 68 / 32 = 2 leaves 4, giving Year 2,
                // Month 2, Day 4.
                Int32 days = input.Date;
                output.Date.Year = days / 416;
                days -= (output.Date.Year * 416);
                output.Date.Month = (SByte)(days / 32);
                days -= output.Date.Month * 32;
                output.Date.Day = (SByte)days;


                // Game type, user player index and variant are narrowed from Int32 by casts. GT
                // passes through SByte before it becomes the enum.
                output.GameMode = (GameStatistics.GameType)((SByte)input.GT);
                output.UserPlayerIndex = (SByte)input.LP;
                output.Variant = (Int16)input.NHP;

                // Rules are read only when GR has at least 8 characters; a null or shorter string
                // leaves Rules at its default. Each character maps to its offset from 'A', so
                // "ACB" gives 0, 2, 1. Characters 6 and 7 go to Cell08 and Cell09, and anything
                // past index 7 is ignored.
                if (input.GR?.Length >= 8)
                {
                    output.Rules.Cell01 = (SByte)(input.GR[0] - 'A');
                    output.Rules.Cell02 = (SByte)(input.GR[1] - 'A');
                    output.Rules.Cell03 = (SByte)(input.GR[2] - 'A');
                    output.Rules.Cell04 = (SByte)(input.GR[3] - 'A');
                    output.Rules.Cell05 = (SByte)(input.GR[4] - 'A');
                    output.Rules.Cell06 = (SByte)(input.GR[5] - 'A');
                    output.Rules.Cell08 = (SByte)(input.GR[6] - 'A');
                    output.Rules.Cell09 = (SByte)(input.GR[7] - 'A');
                }


                if (input.Players == null)
                {
                    Log2.LogStep("No players");
                    return null;
                }


                // NP must lie in 0 to 5. A count of 0 passes and yields an empty Players array.
                if (input.NP < 0 || input.NP > 5)
                {
                    Log2.LogStep("Bad num players: " + input.NP);
                    return null;
                }


                // Entries beyond NP are allowed and ignored, because only the first NP are
                // converted.
                if (input.Players.Length < input.NP)
                {
                    Log2.LogStep("Not enough players.");
                    return null;
                }


                output.Players = new GameStatistics.PlayerRecord[input.NP];
                // An SByte counter is enough because NP is at most 5. A null entry in the input
                // becomes a null slot through ToLibraryPlayer.
                for (SByte i = 0; i < output.Players.Length; i++)
                {
                    output.Players[i] = PlayerRecord.ToLibraryPlayer(input.Players[i]);
                }


                return output;
            }
        }

        public class PlayerRecord
        {
            [System.Reflection.Obfuscation]
            public Int32 CPI;
            [System.Reflection.Obfuscation]
            public Int32 AIL;
            [System.Reflection.Obfuscation]
            public string UN;
            [System.Reflection.Obfuscation]
            public Int32 UID;
            [System.Reflection.Obfuscation]
            public Int32 SC;
            [System.Reflection.Obfuscation]
            public Int32 SM;


            /// <summary>
            /// Maps one stored player field by field using narrowing casts. Null input is logged
            /// and returns null.
            /// </summary>
            internal static GameStatistics.PlayerRecord ToLibraryPlayer(PlayerRecord input)
            {
                if (input == null)
                {
                    Log2.LogNoteD(null);
                    return null;
                }

                // Values outside each target range are not rejected here. In an unchecked context
                // they wrap: for example, UID 70000 becomes 4464 as a UInt16.
                GameStatistics.PlayerRecord output = new GameStatistics.PlayerRecord()
                {
                    Seat = (SByte)input.CPI,
                    Group = (SByte)input.AIL,
                    Name = input.UN,
                    PlayerId = (UInt16)input.UID,
                    Score = (Int16)input.SC,
                    Tally = (Byte)input.SM,
                };


                return output;
            }
        }
    }


    /// <summary>
    /// Converts a version 2 user file into an Account2 and an options file. It returns false when
    /// any check fails up to and including the fileSystem.A step. Once that step passes it returns
    /// true, even if building or writing the options throws.
    /// </summary>
    public static class UserFileConverter
    {
        /// <summary>
        /// The file's Version is passed to TimeUtil.A together with this value, and a false result
        /// stops the conversion.
        /// </summary>
        private const float SourceVersion = 2F;

        /// <summary>
        /// Checks run in a fixed order: file presence, no existing target, exact size, store
        /// present, struct read, version and id fields, then the text fields. Only after that come
        /// the account steps and then the options. Moving a step earlier would act on a file whose
        /// checks have not yet passed.
        /// </summary>
        public static bool ConvertUserFile(DisplayProfile profile, LaunchManager launcher, FileSystem2 fileSystem, EncryptedStore store, String userFileName,
            String serializedUserFileName)
        {
            if (!FileStore.h(userFileName, true))
                return false; // User file must exist in this method.
            if (FileStore.h(serializedUserFileName, false))
            {
                Log2.LogStep($"New user file exists already: {serializedUserFileName}");
                return false; // Don't want to overwrite other file.
            }


            UserFile userFile = default(UserFile);
            // The expected size comes from the packed UserFile layout. The file on disk must be
            // exactly 16 bytes longer than that.
            Int64 fileSizeExpected = DataHelpers.GetStructSize(userFile);
            Int64? fileSizeActual = FileStore.f(userFileName, true);
            if (fileSizeActual == null)
            {
                Log2.LogStep("Cannot get old user file size.");
                return false;
            }

            // Any mismatch aborts. For example, a 10000-byte struct needs a 10016-byte file, and a
            // 10020-byte file logs Diff -4. The block sizes logged below show which block's size
            // to compare.
            if (fileSizeActual.Value != (fileSizeExpected + 16L))
            {
                Log2.LogWarn($"UI:  {DataHelpers.GetStructSize(userFile)}");
                Log2.LogWarn($"IO:  {DataHelpers.GetStructSize(default(UserOptions))}");
                Log2.LogWarn($"GP:  {DataHelpers.GetStructSize(default(GameStateBlock))}");
                Log2.LogWarn($"MP:  {DataHelpers.GetStructSize(default(NetworkBlock))}");
                Log2.LogWarn($"MG:  {DataHelpers.GetStructSize(default(SeatBlock))}");
                Log2.LogWarn($"MQ:  {DataHelpers.GetStructSize(default(PhotoBlock))}");
                Log2.LogWarn($"DO:  {DataHelpers.GetStructSize(default(DecksBlock))}");
                Log2.LogWarn($"CO:  {DataHelpers.GetStructSize(default(CameraBlock))}");
                Log2.LogWarn($"LO:  {DataHelpers.GetStructSize(default(ColourBlock))}");
                Log2.LogWarn($"SO:  {DataHelpers.GetStructSize(default(SetsBlock))}");
                Log2.LogWarn($"MI:  {DataHelpers.GetStructSize(default(DisplayBlock))}");
                Log2.LogWarn($"PO:  {DataHelpers.GetStructSize(default(PrintBlock))}");
                Log2.LogWarn($"MN:  {DataHelpers.GetStructSize(default(ProfileBlock))}");
                Log2.LogWarn($"DO:  {DataHelpers.GetStructSize(default(PathsBlock))}");
                Log2.LogStep(string.Format("Old file size {0} != {1} + {2} (Diff: {3}).", fileSizeActual, fileSizeExpected, 16, (fileSizeExpected + 16L) - fileSizeActual));
                return false;
            }


            // A null store stops the method here, before any struct is read.
            if (store == null)
            {
                Log2.LogStep("Encryption not setup.");
                return false;
            }
            // Fills userFile in place through ref. A false result aborts without further logging
            // here.
            if (!store.ReadStructFile<UserFile>(userFileName, ref userFile))
            {
                return false;
            }

            if (!TimeUtil.A(userFile.Version, SourceVersion))
            {
                Log2.LogStep("Cannot convert user file with version of " + userFile.Version.ToString() + ".");
                return false;
            }


            // Camera.Current is accepted from 0 to 12 inclusive; it is later cast to Int16 for the
            // camera options.
            if (userFile.Id <= 0u || userFile.Version < 2d || userFile.Version >= 3d || userFile.Options.Camera.Current < 0 || userFile.Options.Camera.Current > 12)
            {
                // The id must be greater than 0 or something is wrong.
                // Don't open if the file version is less than 2.0 or greater than or equal to 3.0.
                Log2.LogStep("Problem in old user file.");

                return false;
            }

            // The game version is stored as fixed-size text and must parse as an invariant-culture
            // integer.
            String sGameVersion = DataHelpers.FixedBytesToString(userFile.GameVersionBytes);
            if (StringUtil.A(sGameVersion))
            {
                return false;
            }


            if (!int.TryParse(sGameVersion, NumberStyles.Integer, CultureInfo.InvariantCulture, out Int32 intGameVersion))
            {
                Log2.LogStep("Could not parse game version text: " + sGameVersion);
                return false;
            }
            // The accepted range is 2000 to 2999. For example, the text "2840" parses to 2840,
            // which is later stored as 2.84.
            if (intGameVersion < 2000 || intGameVersion >= 3000)
            {
                Log2.LogStep("Bad game version: " + intGameVersion);
                return false;
            }

            // The user name and the publish name each stop the conversion when StringUtil.A
            // returns true for them.
            String user = DataHelpers.FixedBytesToString(userFile.UserNameBytes);
            if (StringUtil.A(user))
                return false;

            String publishName = DataHelpers.FixedBytesToString(userFile.PublishNameBytes);
            if (StringUtil.A(publishName))
                return false;

            // The Size field is passed to Account2 as the old user id.
            UInt32 oldUserId = userFile.Size;
            OptionsManager.UserExtraData userExtraData = new OptionsManager.UserExtraData();
            Account2 userData = new Account2(profile, launcher, null, user, null, publishName, oldUserId, userExtraData);
            userData.iH = userFile.Version;
            // Stores the game version divided by 1000, so 2840 becomes 2.84F.
            userData.ig = intGameVersion / 1000F;
            // If userData.A rejects the stored Id, a second try maps it into the range 1 to 29999
            // with Id % 29999 + 1. For example, 70000 % 29999 = 10002, giving 10003. A second
            // rejection aborts.
            if (!userData.A(userFile.Id))
            {
                Log2.LogHint("ID was invalid. Converting it to a valid one.");

                // fix weird cases that may or may not occur.
                if (!userData.A(userFile.Id % 29999u + 1u))
                {
                    return false;
                }
            }


            // Conversion fails if fileSystem.A returns false for the new data. Options are written
            // only after this succeeds.
            if (!fileSystem.A(userData, false, true))
                return false;


            // folderSave comes from FontPathResolver.c applied to the old file name and is used to
            // place the options file.
            String folderSave = FontPathResolver.c(userFileName);
            // Everything in this block is best effort: any exception is logged and swallowed, and
            // the method still returns true.
            try
            {
                // Taking a ref local avoids copying the large UserOptions struct for each field
                // read below.
                ref UserOptions o = ref userFile.Options;

                OptionsManager.OptionsData j = new OptionsManager.OptionsData();
                // The options version is fixed and equals AppInfo.ConversionVersion. Revision
                // carries the file's Key.
                j.Version = 2.84F;
                j.Revision = userFile.Key;
                j.ScoreTable = o.GameState;
                // PlayerState is passed in, but the returned record comes from
                // PlayerSetup.Randomize.
                j.AudioSettings = GameStateBlock.ToLibraryState(in o.PlayerState);
                j.HostOptions = new LaunchManager.Options() { OptionsSubScreenId = ScreenId.None };
                j.CameraSettings = new CameraController2.CameraOptions()
                {
                    Current = (Int16)o.Camera.Current,
                };
                // Channel1 equal to 1 selects point lighting, and any other value selects
                // directional. Channel2 is cast straight to the colour set enum, with no range
                // check.
                j.InputSettings = new LightingSettings.Options()
                {
                    ColourSet = (LightingSettings.ColourSet)o.Colours.Channel2,
                    MainColour = new ColourRGB(o.Colours.MainColour.Red, o.Colours.MainColour.Green, o.Colours.MainColour.Blue),
                    System = o.Colours.Channel1 == 1 ? LightingSettings.System.Point : LightingSettings.System.Directional,
                    DirectionalAmbientLevel = o.Colours.Brightness,
                };
                j.SetOptions = new Board.SetsOptions()
                {
                    Setup = true,
                    CurSetDesktop = o.Sets.Flags2,
                    WhichDesktop = o.Sets.Flag1,
                    WhichMobile = o.Sets.Flag4,
                    CurSetPhone = o.Sets.Count1,
                    CurSetTablet = o.Sets.Count2,
                    UsingCustomPhoto = o.Profile.Setting4 > 0,
                };

                // Only the first ten of the sixteen card-back slots are copied. The deck name is a
                // fixed string rather than a value read from the file.
                DeckManager.DecksOptions decks = new DeckManager.DecksOptions((CardsCore.Cards)null, false);
                decks.LockFourCols = o.Decks.LockFourCols > 0;
                decks.UserCardBacksDesktop = new String[] {
                    o.Decks.CardBack1.GetText(), o.Decks.CardBack2.GetText(),
                    o.Decks.CardBack3.GetText(), o.Decks.CardBack4.GetText(),
                    o.Decks.CardBack5.GetText(), o.Decks.CardBack6.GetText(),
                    o.Decks.CardBack7.GetText(), o.Decks.CardBack8.GetText(),
                    o.Decks.CardBack9.GetText(), o.Decks.CardBack10.GetText() };
                decks.CurDeckNameDesktop = "Belgian 1";
                decks.CurBackDesktop = o.Decks.CurBack;
                decks.PublishName = DataHelpers.FixedBytesToString(o.Paths.PublishName);
                decks.PrintCardsBlurCards = o.Print.BlurCards > 0;
                decks.PrintCardsCardsShape = o.Print.CardsShape;
                decks.PrintCardsImagesSize = o.Print.ImagesSize;
                j.DeckOptions = decks;

                // SByte flags become bools through > 0, so negative values read as false. Handicap
                // stays an SByte of 1 or 0 rather than a bool.
                j.Gameplay = new OptionsManager.GameplayOptions()
                {
                    AiLevel = o.Display.Shape,
                    ShowHints = o.Display.Style > 0,
                    HandSpacing = o.Display.Scale,
                    AutoSort = o.Display.Theme > 0,
                    CardScale = o.Display.Opacity,
                    Seed = o.Display.Width2,
                    DefaultScale = o.Display.Spacing,
                    Zoom = o.Display.Margin2,
                    EnableSound = o.Display.Visible > 0,
                    ShowTimer = o.Display.Enabled > 0,
                    Handicap = o.Display.Highlight > 0 ? (SByte)1 : (SByte)0,
                    Vibrate = o.Display.Compact > 0,
                    FontScale = o.Display.Tint,
                    TrickDelay = o.Display.Flip,
                    TurnDelay = o.Display.Animated,
                    AnimationSpeed = o.Display.Rounded,
                    Timeout = o.Display.Shadow,
                    Fullscreen = o.Display.Grid > 0,
                    MasterVolume = o.Display.Zoom,
                    ScoreHolder = new IntHolder((Int32)o.Display.Height2),
                    MaxPlayers = o.Display.Layer,
                    ShowCards = o.Display.Layout > 0,
                    Speed = o.Display.Tooltip,
                };
                j.Display = new OptionsManager.DisplayOptions()
                {
                    Top = o.Profile.Setting5,
                    ProfileName = o.Profile.Title.GetText(),
                    Compact = o.Profile.Level > 0,
                };
                // The server address starts empty and both sound volumes are fixed at 1. The byte
                // flags become bools through > 0, as above.
                j.MultiplayerOptions = new MultiplayerSession2.Options()
                {
                    ServerIPHolder = new StringHolder(),
                    PortNum = o.Network.PortNumber,
                    ShowComingOnline = o.Network.ComingOnlineByte > 0,
                    ShowGoingOffline = o.Network.GoingOfflineFlag > 0,
                    ShowNumberOnline = o.Network.GoingOfflineByte > 0,
                    ConnSounds = o.Network.ConnSounds,
                    ConnSoundsVolume = 1f,
                    AutoLogin = o.Network.ConnSoundsByte > 0,
                    ChatSoundsOn = o.Network.ChatSounds > 0,
                    ChatSoundsVolume = 1f,
                    ClosePortsOnExit = o.Network.ChatSoundsByte > 0,
                    ListsChatTextsSize_100 = o.Network.ChatTextsSize,
                    ListsChatTextsAlpha_100 = o.Network.ChatTextsAlpha,
                    PlayerQuittingGameData = new MultiplayerSession2.PlayerQuittingGameData(),
                };
                // The board grid comes from the network seat block, and the players again come
                // from ToLibraryState.
                j.Extras = new GameData.SaveData()
                {
                    Board = new GameData.BoardState() { Grid = o.Network.Seats.Seat },
                    Players = GameStateBlock.ToLibraryState(in o.Network.State),
                };

                // Scores are filled only when SeatFlags is present. The loop copies five entries,
                // so the array must hold at least five.
                if (o.Network.Seats.SeatFlags != null)
                {
                    j.Extras.Board.Scores = new SByte[5];
                    for (Int32 k = 0; k < 5; k++)
                    {
                        j.Extras.Board.Scores[k] = o.Network.Seats.SeatFlags[k];
                    }
                }

                // Saved with the options-file extension for folderSave through fileSystem.A. An
                // exception here is caught below.
                OptionsManager.SaveOptions(fileSystem.A(folderSave, OptionsManager.GetFileExtension(OptionsManager.FileKind.OptionsFile), false, false), j);
            }
            catch (Exception ex)
            {
                Log2.LogHint("Could not save options:");
                Log2.LogException(ex, null);
            }

            // True means the account steps succeeded. It does not show that the options file was
            // written.
            return true;
        }


        /// <summary>
        /// Packed block of 38 bytes: 1 flag byte, 5 seat bytes and 32 checksum bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct GameStateBlock
        {
            public SByte Flags;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
            public SByte[] SeatOrder;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] Checksum;

            /// <summary>
            /// Returns a fresh record filled by PlayerSetup.Randomize; the block's fields are not
            /// read.
            /// </summary>
            public static GameData.PlayerRecord ToLibraryState(in GameStateBlock block)
            {
                GameData.PlayerRecord record = new GameData.PlayerRecord();
                PlayerSetup.Randomize(ref record);
                return record;
            }
        }

        /// <summary>
        /// Fixed 512-byte text field. GetText turns it into a String through
        /// DataHelpers.FixedBytesToString.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct TextBlock
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 512)]
            public byte[] Text;

            public String GetText()
            {
                return DataHelpers.FixedBytesToString(Text);
            }
        }

        /// <summary>
        /// 565 bytes packed: nine setting bytes, a 12-byte label, a 512-byte title, a level byte
        /// and 31 extra bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct ProfileBlock
        {
            public SByte Setting1;
            public SByte Setting2;
            public SByte Setting3;
            public SByte Setting4;
            public SByte Setting5;
            public SByte Setting6;
            public SByte Setting7;
            public SByte Setting8;
            public SByte Setting9;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public byte[] Label;
            public TextBlock Title;
            public SByte Level;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 31)]
            public byte[] Extra;
        }

        /// <summary>
        /// 8234 bytes packed: four shorts, a lock byte, sixteen 512-byte card backs, the current
        /// back, 31 padding bytes and one checksum byte.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct DecksBlock
        {
            public short Width;
            public short Height;
            public short Depth;
            public short Margin;
            public SByte LockFourCols;
            public TextBlock CardBack1;
            public TextBlock CardBack2;
            public TextBlock CardBack3;
            public TextBlock CardBack4;
            public TextBlock CardBack5;
            public TextBlock CardBack6;
            public TextBlock CardBack7;
            public TextBlock CardBack8;
            public TextBlock CardBack9;
            public TextBlock CardBack10;
            public TextBlock CardBack11;
            public TextBlock CardBack12;
            public TextBlock CardBack13;
            public TextBlock CardBack14;
            public TextBlock CardBack15;
            public TextBlock CardBack16;
            public SByte CurBack;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 31)]
            public byte[] Padding;
            private byte Checksum1;
        }

        /// <summary>
        /// 452 bytes packed: twelve 32-byte matrices, the Int32 current index and 64 padding bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct CameraBlock
        {
            public MatrixBlock Camera1;
            public MatrixBlock Camera2;
            public MatrixBlock Camera3;
            public MatrixBlock Camera4;
            public MatrixBlock Camera5;
            public MatrixBlock Camera6;
            public MatrixBlock Camera7;
            public MatrixBlock Camera8;
            public MatrixBlock Camera9;
            public MatrixBlock Camera10;
            public MatrixBlock Camera11;
            public MatrixBlock Camera12;
            public Int32 Current;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] Padding;
        }

        /// <summary>
        /// 28 bytes packed: brightness, four channel bytes, a 12-byte colour, four more channel
        /// bytes and ambient.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct ColourBlock
        {
            public float Brightness;
            public SByte Channel1;
            public SByte Channel2;
            public SByte Channel3;
            public SByte Channel4;
            public RgbBlock MainColour;
            public SByte Channel5;
            public SByte Channel6;
            public SByte Channel7;
            public SByte Channel8;
            public float Ambient;
        }

        /// <summary>
        /// Three bytes. BlurCards is read as a &gt; 0 flag, and the other two as raw values.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct PrintBlock
        {
            public SByte BlurCards;
            public SByte CardsShape;
            public SByte ImagesSize;
        }

        /// <summary>
        /// A seat grid followed by 5 flag bytes and 128 extra bytes. The total depends on the size
        /// of GameData.CellGrid.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct SeatBlock
        {
            public GameData.CellGrid Seat;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
            public SByte[] SeatFlags;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public byte[] Extra;
        }

        /// <summary>
        /// Field order fixes the offset of every later field, including the nested seat, state and
        /// photo blocks. Inserting or resizing any field shifts everything after it and changes the
        /// UserFile size that the converter checks.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct NetworkBlock
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] Token;
            public UInt16 PortNumber;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 227)]
            public byte[] Reserved;
            public SeatBlock Seats;
            public GameStateBlock State;
            public SByte ComingOnlineFlag;
            public SByte ComingOnlineByte;
            public SByte GoingOfflineFlag;
            public SByte GoingOfflineByte;
            public SByte ConnSounds;
            public SByte ConnSoundsByte;
            public SByte ChatSounds;
            public SByte ChatSoundsByte;
            public SByte ChatTextsSize;
            public SByte ChatTextsAlpha;
            public PhotoBlock Client;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
            public byte[] Data;
            private byte Checksum1;
        }

        /// <summary>
        /// Top-level file layout. With Pack = 1, the fixed fields around Options add up to 224
        /// bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct UserFile
        {
            public float Version;
            public UInt32 Id;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
            public byte[] Header;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 66)]
            public byte[] Body;
            public UserOptions Options;
            public UInt32 Key;
            public UInt32 Size;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] PublishNameBytes;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
            public byte[] UserNameBytes;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public byte[] GameVersionBytes;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 93)]
            public byte[] Trailer;
        }

        /// <summary>
        /// 600 bytes packed. The private reserved bytes only hold space, so later fields such as
        /// Tint and Zoom stay at their offsets in the file.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct DisplayBlock
        {
            public SByte Shape;
            public SByte Style;
            private SByte reserved1;
            private SByte reserved2;
            public float Scale;
            public SByte Theme;
            private SByte reserved3;
            private SByte reserved4;
            private SByte reserved5;
            public float Opacity;
            public short Width2;
            private SByte reserved6;
            private SByte reserved7;
            public float Spacing;
            public float Margin2;
            public SByte Visible;
            public SByte Enabled;
            public SByte Highlight;
            public SByte Compact;
            public SByte Pad8;
            private SByte reserved8;
            private SByte reserved9;
            private SByte reserved10;
            public float Tint;
            public SByte Flip;
            public SByte Animated;
            public SByte Rounded;
            public SByte Shadow;
            public SByte Border;
            public SByte Grid;
            private SByte reserved11;
            private SByte reserved12;
            public float Zoom;
            public TextBlock Caption;
            public short Height2;
            public SByte Layer;
            public SByte Layout;
            public SByte Snap;
            public SByte Tooltip;
            public SByte Sort;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 29)]
            public byte[] Data2;
        }

        /// <summary>
        /// Eight floats, 32 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct MatrixBlock
        {
            public float Value1;
            public float Value2;
            public float Value3;
            public float Value4;
            public float Value5;
            public float Value6;
            public float Value7;
            public float Value8;
        }

        /// <summary>
        /// Three floats, 12 bytes, copied into ColourRGB as the main colour.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct RgbBlock
        {
            public float Red;
            public float Green;
            public float Blue;
        }

        /// <summary>
        /// 36 bytes packed: a short, four flag bytes, two shorts, 25 data bytes and one checksum
        /// byte.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct SetsBlock
        {
            public short Flags2;
            public SByte Flag1;
            public SByte Flag2;
            public SByte Flag3;
            public SByte Flag4;
            public short Count1;
            public short Count2;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 25)]
            public byte[] Data3;
            private byte Checksum1;
        }

        /// <summary>
        /// 1302 bytes packed. PublishName here feeds the publish name of the deck options.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct PathsBlock
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 512)]
            public byte[] Path1;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 512)]
            public byte[] Path2;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 66)]
            public byte[] PublishName;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 82)]
            public byte[] Path3;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 130)]
            public byte[] Path4;
        }

        /// <summary>
        /// 22 bytes packed: two bytes, 16 bytes of photo data and four more bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct PhotoBlock
        {
            public SByte Photo1;
            public SByte Photo2;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] PhotoData;
            public SByte Photo3;
            public SByte Photo4;
            public SByte Photo5;
            public SByte Photo6;
        }

        /// <summary>
        /// The options section of UserFile. The buffer and checksum fields keep later blocks at
        /// their file offsets, so they count toward the size check even though the converter never
        /// reads them.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct UserOptions
        {
            public GameData.CellGrid GameState;
            public GameStateBlock PlayerState;
            private byte Checksum1;
            public DecksBlock Decks;
            private byte Checksum2;
            private byte Checksum3;
            public CameraBlock Camera;
            public ColourBlock Colours;
            public SetsBlock Sets;
            public DisplayBlock Display;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 517)]
            public byte[] Buffer1;
            public ProfileBlock Profile;
            public NetworkBlock Network;
            public PrintBlock Print;
            public PathsBlock Paths;
            private byte Checksum4;
            private byte Checksum5;
            private byte Checksum6;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 168)]
            public byte[] Buffer2;
            public SByte Flag5;
            public SByte Flag6;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 126)]
            public byte[] Buffer3;
        }
    }
}
