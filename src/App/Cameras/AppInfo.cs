/*
 * Holds version numbers and fixed names as compile-time constants. ConversionVersion and
 * LegacyFileVersion share their values with the converter and the save reader.
 */
namespace App.Cameras
{
    public class AppInfo
    {
        public const float ProductVersion = 3F;
        public const float ProductVersionAlt = 3F;
        public const float ConversionVersion = 2.84F;
        public const float ConversionVersionAlt = 2.84F;
        public const float FileFormatVersion = 3F;
        public const float LegacyFileVersion = 2.2F;
        public const string RegistryKeyN3 = "HeartsN3";
        public const float LatestVersion = 3.22F;
        public const string ShortName = "Hearts";
        public const float LatestVersionAlt = 3.22F;
        /// <summary>
        /// This is LatestVersion multiplied by 1000, the same scaling the converter uses for game
        /// version text.
        /// </summary>
        public const int LatestVersionCode = 3220;
        public const string WindowTitle = "TelriLia' Hearts 3";
        public const string ShortProductName = "Hearts";
        public const string CompanyProductName = "TelriLia Hearts";
        public const string NullName = null;
        public const string RegistryFileName = "TelriLia' Hearts.reg";
    }
}
