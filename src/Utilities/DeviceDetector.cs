/*
 * Answers platform and capability questions from fixed values and maps platforms to
 * single-character codes. A ten-row Devices table ties each DeviceKind to a short name, a display
 * name and a DeviceChar. GetDeviceEntry walks the Is* predicates in a set order and picks a row by
 * index, and GetDeviceChar, GetDeviceCharString and GetDeviceDisplayName all go through it. The
 * predicates return constants, and IsMac is the only platform check that is true, so those lookups
 * resolve to the Mac row. A static hybridMode field holds the display mode that the SetHybrid*,
 * IsHybrid* and GetResolvedHybridMode methods share, and GetVersionString reads the OS version
 * through Plugin.DeviceInfo.
 */
namespace Utilities
{
    using System;
    using System.Globalization;
    using System.Reflection;
    using App.Core;
    using Plugin.DeviceInfo;
    using Plugin.DeviceInfo.Abstractions;

    public static class DeviceDetector
    {
        /// <summary>
        /// Detect (0) is the default value of hybridMode and means no mode has been forced;
        /// GetResolvedHybridMode turns it into a concrete mode.
        /// </summary>
        [Obfuscation]
        public enum HybridMode
        {
            Detect = 0,
            Desktop,
            Phone,
            TabletLQ,
            TabletHD
        }

        //Platforms
        private enum DeviceKind
        {
            /// <summary>
            /// Members are declared in the same order as the Devices table, so each kind's numeric
            /// value equals its row index there, from Pc at 0 to KindleKind at 9.
            /// </summary>
            Pc = 0,
            WindowsStore,
            XboxKind,
            MacKind,
            MacAppStoreKind,
            LinuxKind,
            IPadKind,
            IPhoneKind,
            AndroidKind,
            KindleKind,
        }

        /// <summary>
        /// Root prefix used by both AssetPath overloads; parts are joined with a forward slash on
        /// every platform.
        /// </summary>
        public static readonly string AssetsFolder = ("Assets");
        /// <summary>
        /// GetDeviceEntry picks rows by hard-coded index (IPhone 7, IPad 6, Kindle 9, Android 8,
        /// WindowsStore 1, Xbox 2, Pc 0, MacAppStore 4, Mac 3, Linux 5), and IsValidPlatform scans
        /// the first PlatformCount rows, so reordering, inserting or removing rows must be matched
        /// in both places.
        /// </summary>
        private static readonly DeviceEntry[] Devices = {
            new DeviceEntry(DeviceDetector.DeviceKind.Pc, "PC", "Windows Desktop", DeviceDetector.DeviceChar.WindowsDesktop),
            new DeviceEntry(DeviceDetector.DeviceKind.WindowsStore, "Windows Store", "Windows (Store Version)", DeviceDetector.DeviceChar.WindowsStoreChar),
            new DeviceEntry(DeviceDetector.DeviceKind.XboxKind, "Xbox", "Xbox", DeviceDetector.DeviceChar.Xbox),
            new DeviceEntry(DeviceDetector.DeviceKind.MacKind, "Mac", "Mac", DeviceDetector.DeviceChar.Mac),
            new DeviceEntry(DeviceDetector.DeviceKind.MacAppStoreKind, "Mac App Store", "Mac (App Store Version)", DeviceDetector.DeviceChar.MacAppStore),
            new DeviceEntry(DeviceDetector.DeviceKind.LinuxKind, "Linux", "Linux", DeviceDetector.DeviceChar.Linux),
            new DeviceEntry(DeviceDetector.DeviceKind.IPadKind, "iPad", "iPad", DeviceDetector.DeviceChar.IPad),
            new DeviceEntry(DeviceDetector.DeviceKind.IPhoneKind, "iPhone", "iPhone", DeviceDetector.DeviceChar.IPhone),
            new DeviceEntry(DeviceDetector.DeviceKind.AndroidKind, "Android", "Android", DeviceDetector.DeviceChar.Android),
            new DeviceEntry(DeviceDetector.DeviceKind.KindleKind, "Kindle", "Kindle", DeviceDetector.DeviceChar.Kindle),
        };

        /// <summary>
        /// Shared by every hybrid method. SetHybridMode assigns it only when IsHybridAvailable
        /// returns true, and that method returns false, so the field keeps Detect.
        /// </summary>
        private static HybridMode hybridMode = HybridMode.Detect;

        //Platform information
        private class DeviceEntry
        {
            public DeviceDetector.DeviceKind Kind;
            public string ShortName;
            public string DisplayName;
            public DeviceDetector.DeviceChar Code; //The character for the platform

            public DeviceEntry(DeviceDetector.DeviceKind kind, string shortName, string displayName, DeviceDetector.DeviceChar code)
            {
                this.Kind = kind;
                ShortName = shortName;
                DisplayName = displayName;
                this.Code = code;
            }
        }

        /// <summary>
        /// Each value is a character code, so casting to char gives the letter that is stored or
        /// parsed (WindowsDesktop is 'W'). Codes are case-sensitive: 'M' is Mac but 'm' is
        /// MacAppStore, 'R' is WindowsStoreChar but 'r' is Raspberry, and 'B' and 'b' are two
        /// separate Blackberry values. Only ten values have a Devices row; Unknown, Special,
        /// Raspberry, both Blackberry values and the four Reserved values do not.
        /// </summary>
        public enum DeviceChar
        {
            Unknown = '?',
            WindowsDesktop = 'W',
            WindowsStoreChar = 'R',
            Xbox = 'X',
            Mac = 'M',
            MacAppStore = 'm',
            Linux = 'L',
            IPad = 'P',
            IPhone = 'I',
            Android = 'A',
            Special = 'S',
            Kindle = 'F',
            Raspberry = 'r',
            Blackberry = 'B',
            BlackberryAlt = 'b',
            Reserved = '&',
            ReservedAlt = '#',
            ReservedTwo = '*',
            ReservedThree = '%',
        }

        //This constant should be used to initialize any arrays of all platforms
        public const int PlatformCount = 10;

        /// <summary>
        /// Returns true unconditionally. Every platform check ahead of it in GetDeviceEntry returns
        /// false, so that method reaches its IsMac test and returns the Mac row, which makes
        /// GetDeviceChar 'M' and GetDeviceDisplayName "Mac".
        /// </summary>
        public static bool IsMac()
        {
            return true;
        }

        /// <summary>
        /// This and the other platform and feature checks below return constants, and IsNotHeadless
        /// and IsHandheld inherit those values.
        /// </summary>
        public static bool IsPc()
        {
            return false;
        }

        public static bool IsLinux()
        {
            return false;
        }

        public static bool IsIPhone()
        {
            return false;
        }

        public static bool IsIPad()
        {
            return false;
        }

        public static bool IsAndroid()
        {
            return false;
        }

        public static bool IsKindle()
        {
            return false;
        }

        public static bool IsSmallScreen()
        {
            return false;
        }

        public static bool IsWindowsStore()
        {
            return false;
        }

        public static bool IsXbox()
        {
            return false;
        }

        public static bool IsHeadless()
        {
            return false;
        }

        public static bool IsTouchOnly()
        {
            return false;
        }

        public static bool IsMacAppStore()
        {
            return false;
        }

        public static bool IsConsoleLike()
        {
            return false;
        }

        public static bool CanUseSaves()
        {
            return true;
        }

        public static bool HasMouse()
        {
            return false;
        }

        public static bool IsWeb()
        {
            return false;
        }

        public static bool IsNotHeadless()
        {
            return !IsHeadless();
        }

        public static bool IsLimited()
        {
            return false;
        }

        /// <summary>
        /// The CanUse* methods return true. SystemPaths gates its desktop, documents and downloads
        /// lookups on CanUseFullscreen, CanUseNetwork and CanUseInput, so a false value would make
        /// those lookups return null.
        /// </summary>
        public static bool CanUseFullscreen()
        {
            return true;
        }

        public static bool CanUseNetwork()
        {
            return true;
        }

        public static bool CanUseAudio()
        {
            return true;
        }

        public static bool CanUseInput()
        {
            return true;
        }

        public static bool CanUseGraphics()
        {
            return true;
        }

        public static bool CanUseStorage()
        {
            return true;
        }

        /// <summary>
        /// Both inputs are false, so this returns false. It becomes true if either IsSmallScreen or
        /// IsLimited does.
        /// </summary>
        public static bool IsHandheld()
        {
            return IsSmallScreen() || IsLimited();
        }

        /// <summary>
        /// AssetPath("logo.png") gives "Assets/logo.png".
        /// </summary>
        public static string AssetPath(string fileName)
        {
            return DeviceDetector.AssetsFolder + "/" + fileName;
        }

        /// <summary>
        /// The folder goes through FontPathResolver.B before joining, while fileName is used as
        /// given, giving Assets/&lt;B(folder)&gt;/&lt;fileName&gt;.
        /// </summary>
        public static string AssetPath(string folder, string fileName)
        {
            return DeviceDetector.AssetsFolder + "/" + FontPathResolver.B(folder) + "/" + fileName;
        }

        /// <summary>
        /// Matches the character against each code case-sensitively. '?' returns Unknown without
        /// logging. Any unmatched character, including the four Reserved codes, returns Unknown and
        /// is logged when logUnknown is true. For example, 'm' gives MacAppStore, while 'Z' logs
        /// and gives Unknown. Placing the default label first in the switch has no effect on
        /// matching.
        /// </summary>
        public static DeviceChar ParseDeviceChar(char character, bool logUnknown = true)
        {
            switch (character)
            {
                default:
                    if (logUnknown)
                    {
                        Log2.LogStep("Unknown char: " + character);
                    }
                    return DeviceChar.Unknown;
                case (char)DeviceChar.Unknown:
                    return DeviceChar.Unknown;
                case (char)DeviceChar.WindowsDesktop:
                    return DeviceChar.WindowsDesktop;
                case (char)DeviceChar.WindowsStoreChar:
                    return DeviceChar.WindowsStoreChar;
                case (char)DeviceChar.Xbox:
                    return DeviceChar.Xbox;
                case (char)DeviceChar.Mac:
                    return DeviceChar.Mac;
                case (char)DeviceChar.MacAppStore:
                    return DeviceChar.MacAppStore;
                case (char)DeviceChar.Linux:
                    return DeviceChar.Linux;
                case (char)DeviceChar.IPad:
                    return DeviceChar.IPad;
                case (char)DeviceChar.IPhone:
                    return DeviceChar.IPhone;
                case (char)DeviceChar.Android:
                    return DeviceChar.Android;
                case (char)DeviceChar.Special:
                    return DeviceChar.Special;
                case (char)DeviceChar.Kindle:
                    return DeviceChar.Kindle;
                case (char)DeviceChar.Raspberry:
                    return DeviceChar.Raspberry;
                case (char)DeviceChar.Blackberry:
                    return DeviceChar.Blackberry;
                case (char)DeviceChar.BlackberryAlt:
                    return DeviceChar.BlackberryAlt;
            }
        }

        /// <summary>
        /// True only for the five desktop codes W, R, M, m and L. Xbox, the mobile codes, Special,
        /// Raspberry, Blackberry and Unknown give false.
        /// </summary>
        public static bool IsDesktopChar(DeviceChar deviceChar)
        {
            switch (deviceChar)
            {
                case DeviceChar.WindowsDesktop:
                    return true;
                case DeviceChar.WindowsStoreChar:
                    return true;
                case DeviceChar.Mac:
                    return true;
                case DeviceChar.MacAppStore:
                    return true;
                case DeviceChar.Linux:
                    return true;
                default:
                    return false;
            }
        }

        public static bool IsXboxChar(DeviceChar deviceChar)
        {
            if (deviceChar == DeviceChar.Xbox)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only the desktop and Store Windows codes count; Xbox ('X') does not.
        /// </summary>
        public static bool IsWindowsChar(DeviceChar deviceChar)
        {
            if (deviceChar == DeviceChar.WindowsStoreChar || deviceChar == DeviceChar.WindowsDesktop)
            {
                return true;
            }
            return false;
        }

        public static bool IsMacChar(DeviceChar deviceChar)
        {
            switch (deviceChar)
            {
                case DeviceChar.Mac:
                    return true;
                case DeviceChar.MacAppStore:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Searches Devices in order and returns the first ShortName whose Code matches, so Mac
        /// gives "Mac". Codes with no row, such as Special, Raspberry or Unknown, are logged and
        /// give null, so callers must handle null.
        /// </summary>
        public static string GetDeviceShortName(DeviceChar deviceChar)
        {
            foreach (DeviceEntry entry in DeviceDetector.Devices)
            {
                if (entry.Code == deviceChar)
                {
                    return entry.ShortName;
                }
            }
            Log2.LogStep("Unsupported device char: " + deviceChar);
            return null;
        }

        /// <summary>
        /// Returning false is what keeps SetHybridMode from changing hybridMode.
        /// </summary>
        public static bool IsHybridAvailable()
        {
            return false;
        }

        /// <summary>
        /// When hybrid is unavailable, asking for Detect leaves the field as it is and still
        /// reports success. Any other mode is logged and refused with false. The SetHybrid*
        /// wrappers below discard this result.
        /// </summary>
        public static bool SetHybridMode(HybridMode mode)
        {
            if (IsHybridAvailable())
            {
                DeviceDetector.hybridMode = mode;
                return true;
            }
            if (mode == HybridMode.Detect)
            {
                return true;
            }
            Log2.LogStep("Hybrid mode is not available.");
            return false;
        }

        /// <summary>
        /// A forced mode is logged and returned as stored. Under Detect, the checks run in priority
        /// order: TabletHD, tablet, phone, then phone-or-tablet. Each of them requires
        /// HasHybridMode, which is false while the mode is Detect, so this path returns Desktop.
        /// </summary>
        public static HybridMode GetResolvedHybridMode()
        {
            if (!IsHybridDetect())
            {
                Log2.LogStep("Hybrid mode is set to: " + hybridMode);
                return hybridMode;
            }
            if (IsHybridTabletHDActive())
            {
                return HybridMode.TabletHD;
            }
            if (IsHybridTabletActive())
            {
                return HybridMode.TabletLQ;
            }
            if (IsHybridPhoneActive())
            {
                return HybridMode.Phone;
            }
            if (IsHybridPhoneOrTablet())
            {
                Log2.LogNoteH(null);
                return HybridMode.Phone;
            }
            return HybridMode.Desktop;
        }

        /// <summary>
        /// True once any mode other than Detect is stored. The *Active checks and
        /// IsHybridPhoneOrTablet all require it.
        /// </summary>
        public static bool HasHybridMode()
        {
            return DeviceDetector.hybridMode != HybridMode.Detect;
        }

        public static HybridMode GetHybridMode()
        {
            return DeviceDetector.hybridMode;
        }

        public static void SetHybridDetect()
        {
            DeviceDetector.SetHybridMode(HybridMode.Detect);
        }

        public static void SetHybridDesktop()
        {
            DeviceDetector.SetHybridMode(HybridMode.Desktop);
        }

        public static void SetHybridPhone()
        {
            DeviceDetector.SetHybridMode(HybridMode.Phone);
        }

        public static void SetHybridTabletLQ()
        {
            DeviceDetector.SetHybridMode(HybridMode.TabletLQ);
        }

        public static void SetHybridTabletHD()
        {
            DeviceDetector.SetHybridMode(HybridMode.TabletHD);
        }

        public static bool IsHybridDetect()
        {
            return DeviceDetector.hybridMode == HybridMode.Detect;
        }

        public static bool IsHybridDesktop()
        {
            return (DeviceDetector.hybridMode == HybridMode.Desktop);
        }

        public static bool IsHybridPhone()
        {
            return (DeviceDetector.hybridMode == HybridMode.Phone);
        }

        public static bool IsHybridTablet()
        {
            return (DeviceDetector.hybridMode == HybridMode.TabletLQ || DeviceDetector.hybridMode == HybridMode.TabletHD);
        }

        public static bool IsHybridTabletLQ()
        {
            return (DeviceDetector.hybridMode == HybridMode.TabletLQ);
        }

        public static bool IsHybridTabletHD()
        {
            return (DeviceDetector.hybridMode == HybridMode.TabletHD);
        }

        /// <summary>
        /// True for Detect or Desktop, that is, whenever no phone or tablet mode is in force.
        /// </summary>
        public static bool IsHybridDesktopOrOff()
        {
            return (!HasHybridMode() || DeviceDetector.IsHybridDesktop());
        }

        public static bool IsHybridPhoneOrTablet()
        {
            return (HasHybridMode() && (DeviceDetector.IsHybridPhone() || DeviceDetector.IsHybridTablet()));
        }

        public static bool IsHybridTabletHDActive()
        {
            return (HasHybridMode() && DeviceDetector.IsHybridTabletHD());
        }

        public static bool IsHybridTabletLQActive()
        {
            return (HasHybridMode() && DeviceDetector.IsHybridTabletLQ());
        }

        public static bool IsHybridTabletActive()
        {
            return (HasHybridMode() && DeviceDetector.IsHybridTablet());
        }

        public static bool IsHybridPhoneActive()
        {
            return (HasHybridMode() && DeviceDetector.IsHybridPhone());
        }

        /// <summary>
        /// The checks run in a fixed priority order and the first true one wins: iPhone before
        /// iPad, Kindle before Android, Windows Store and Xbox before PC, and Mac App Store before
        /// Mac. Each ignore flag skips only its own check. So a device where both IsKindle and
        /// IsAndroid hold returns the Android row when ignoreKindle is set. If no check holds, it
        /// logs and returns null.
        /// </summary>
        private static DeviceEntry GetDeviceEntry(bool ignoreWindowsStore = false, bool ignoreXbox = false, bool ignoreMacAppStore = false, bool ignoreKindle = false)
        {
            if (DeviceDetector.IsIPhone())
            {
                return DeviceDetector.Devices[7];
            }
            if (DeviceDetector.IsIPad())
            {
                return DeviceDetector.Devices[6];
            }
            if (DeviceDetector.IsKindle() && !ignoreKindle)
            {
                return DeviceDetector.Devices[9];
            }
            if (DeviceDetector.IsAndroid())
            {
                return DeviceDetector.Devices[8];
            }
            if (DeviceDetector.IsWindowsStore() && !ignoreWindowsStore)
            {
                return DeviceDetector.Devices[1];
            }
            if (DeviceDetector.IsXbox() && !ignoreXbox)
            {
                return DeviceDetector.Devices[2];
            }
            if (DeviceDetector.IsPc())
            {
                return DeviceDetector.Devices[0];
            }
            if (DeviceDetector.IsMacAppStore() && !ignoreMacAppStore)
            {
                return DeviceDetector.Devices[4];
            }
            if (DeviceDetector.IsMac())
            {
                return DeviceDetector.Devices[3];
            }
            if (DeviceDetector.IsLinux())
            {
                return DeviceDetector.Devices[5];
            }
            Log2.LogStep("Unknown device.");
            return null;
        }

        /// <summary>
        /// A null entry becomes Unknown ('?'), so callers never see null here. With the current
        /// predicates the result is Mac for any flags, since none of the checks the flags skip is
        /// true.
        /// </summary>
        public static DeviceChar GetDeviceChar(bool ignoreWindowsStore = false, bool ignoreXbox = false, bool ignoreMacAppStore = false, bool ignoreKindle = false)
        {
            DeviceEntry entry = DeviceDetector.GetDeviceEntry(ignoreWindowsStore, ignoreXbox, ignoreMacAppStore, ignoreKindle);
            if (entry == null)
            {
                return DeviceChar.Unknown;
            }
            return entry.Code;
        }

        /// <summary>
        /// Casts the code to char and returns it as a one-character string, such as "M" for Mac or
        /// "?" when no row matches.
        /// </summary>
        public static string GetDeviceCharString(bool ignoreWindowsStore = false, bool ignoreXbox = false, bool ignoreMacAppStore = false, bool ignoreKindle = false)
        {
            return ((char)DeviceDetector.GetDeviceChar(ignoreWindowsStore, ignoreXbox, ignoreMacAppStore, ignoreKindle)).ToString();
        }

        /// <summary>
        /// Returns the literal "Unknown" rather than null when GetDeviceEntry finds nothing.
        /// </summary>
        public static string GetDeviceDisplayName(bool ignoreWindowsStore = false, bool ignoreXbox = false, bool ignoreMacAppStore = false, bool ignoreKindle = false)
        {
            DeviceEntry entry = DeviceDetector.GetDeviceEntry(ignoreWindowsStore, ignoreXbox, ignoreMacAppStore, ignoreKindle);
            if (entry == null)
            {
                return "Unknown";
            }
            return entry.DisplayName;
        }

        /// <summary>
        /// Treats the byte as a character code and accepts it only if one of the first
        /// PlatformCount rows has that code. Byte 77 ('M') is valid, while 'S' (Special) is not
        /// because it has no row. PlatformCount must not exceed the length of Devices, or the loop
        /// indexes past the array.
        /// </summary>
        public static bool IsValidPlatform(byte platform, bool logInvalid = false)
        {
            for (int index = 0; index < PlatformCount; ++index)
            {
                if ((char)platform == (char)DeviceDetector.Devices[index].Code)
                {
                    return true;
                }
            }
            if (logInvalid)
            {
                Log2.LogStep("Invalid platform: " + ((char)platform).ToString());
            }
            return false;
        }

        /// <summary>
        /// Builds an underscore-joined version such as "2_1_0" from CrossDeviceInfo.Current. When
        /// VersionNumber has major 0, it parses the Version text instead. If that still gives no
        /// positive major, it falls back to VersionNumber. A null device info, or any exception,
        /// including one from a null VersionNumber, is logged and gives null.
        /// </summary>
        public static string GetVersionString ()
        {
            try
            {
                IDeviceInfo deviceInfo = CrossDeviceInfo.Current;
                if (deviceInfo == null)
                {
                    Log2.LogStep("No device info.");
                    return null;
                }
                if(deviceInfo.VersionNumber.Major == 0)
                {
                    int major = 0, minor = 0, build = 0;
                    try
                    {
                        if (deviceInfo.Version != null)
                        {
                            // Only text starting with "Version " that splits on spaces into at
                            // least three parts is parsed, with parts[1] holding the dot-separated
                            // numbers. "Version 4.2 beta" splits into Version, 4.2 and beta,
                            // giving major 4, minor 2, build 0 and the result "4_2_0". "Version
                            // 4.2" alone has two parts and is not parsed.
                            if (deviceInfo.Version.StartsWith("Version "))
                            {
                                string[] parts = deviceInfo.Version.Split(' ');
                                if (parts.Length >= 3)
                                {
                                    string[] numbers = parts[1].Split('.');
                                    if (numbers != null && numbers.Length >= 3)
                                    {
                                        // A field that fails to parse is reset to 0, so "Version
                                        // 4.x.1 z" gives major 4, minor 0, build 1.
                                        if (Int32.TryParse(numbers[0], NumberStyles.Number, CultureInfo.InvariantCulture, out major) == false)
                                        {
                                            major = 0;
                                        }
                                        if (Int32.TryParse(numbers[1], NumberStyles.Number, CultureInfo.InvariantCulture, out minor) == false)
                                        {
                                            minor = 0;
                                        }
                                        if (Int32.TryParse(numbers[2], NumberStyles.Number, CultureInfo.InvariantCulture, out build) == false)
                                        {
                                            build = 0;
                                        }
                                    }
                                    else if (numbers != null && numbers.Length == 2)
                                    {
                                        if (Int32.TryParse(numbers[0], NumberStyles.Number, CultureInfo.InvariantCulture, out major) == false)
                                        {
                                            major = 0;
                                        }
                                        if (Int32.TryParse(numbers[1], NumberStyles.Number, CultureInfo.InvariantCulture, out minor) == false)
                                        {
                                            minor = 0;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Log2.LogException(e, null);
                    }
                    // Only a positive major counts as success. Otherwise the code logs and drops
                    // through to VersionNumber, whose string then starts with 0.
                    if (major > 0 && minor >= 0 && build >= 0)
                    {
                        return major.ToString() + "_" + minor + "_" + build;
                    }
                    Log2.LogStep("No version information.");
                }
                Version version = CrossDeviceInfo.Current.VersionNumber;
                // System.Version reports Build as -1 when only major and minor were given, so
                // Math.Max turns Version(2, 1) into "2_1_0" rather than "2_1_-1".
                return version.Major + "_" + version.Minor + "_" + Math.Max(0, version.Build);
            }
            catch(Exception e)
            {
                Log2.LogException(e, null);
                return null;
            }
        }
    }
}
