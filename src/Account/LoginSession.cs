/*
 * Holds login configuration in static fields that Initialize sets and getters read. Initialize
 * also forwards the tertiary flag and autoRetry to MultiplayerSession2; autoRetry is not kept
 * here. Until Initialize runs, IsConfigured stays false and every getter logs and returns false
 * instead of the stored value, so Initialize must be called first.
 */
using Account;
using Utilities;
using Plugin.DeviceInfo;

namespace Account
{
	public class LoginSession
	{
		/// <summary>
		/// Calling this again overwrites every value; SetFlags always receives true as its second
		/// argument.
		/// </summary>
		public static void Initialize(bool primaryFlag, bool secondaryFlag, sbyte primaryIndex, sbyte secondaryIndex, bool tertiaryFlag, bool autoRetry, bool quaternaryFlag, short level, bool verboseMode)
		{
			PrimaryFlag = primaryFlag;
			SecondaryFlag = secondaryFlag;
			PrimaryIndex = primaryIndex;
			SecondaryIndex = secondaryIndex;
			TertiaryFlag = tertiaryFlag;
			QuaternaryFlag = quaternaryFlag;
			Level = level;
			VerboseMode = verboseMode;
			IsConfigured = true;
			global::Game.MultiplayerSession2.SetFlags(TertiaryFlag, true);
			global::Game.MultiplayerSession2.SetAutoRetry(autoRetry);
		}

		internal static bool IsConfigured = false;
		internal static bool PrimaryFlag = false;
		internal static bool SecondaryFlag = false;
		/// <summary>
		/// Both indices stay -1 until Initialize supplies them.
		/// </summary>
		internal static sbyte PrimaryIndex = -1;
		internal static sbyte SecondaryIndex = -1;
		internal static bool TertiaryFlag = false;
		internal static bool QuaternaryFlag = false;
		internal static short Level = 0;
		internal static bool VerboseMode = false;

		/// <summary>
		/// Every getter follows this pattern: false with a log note before Initialize, the stored
		/// flag after.
		/// </summary>
		public static bool GetPrimaryFlag()
		{
			if (!IsConfigured)
			{
				Log2.LogNoteR(null);
				return false;
			}
			return PrimaryFlag;
		}

		public static bool GetSecondaryFlag()
		{
			if (!IsConfigured)
			{
				Log2.LogNoteR(null);
				return false;
			}
			return SecondaryFlag;
		}

        public static bool GetTertiaryFlag()
        {
            if (!IsConfigured)
            {
                Log2.LogNoteR(null);
                return false;
            }
            return TertiaryFlag;
        }

        public static bool GetQuaternaryFlag()
        {
            if (!IsConfigured)
            {
                Log2.LogNoteR(null);
                return false;
            }
            return QuaternaryFlag;
        }
    }
}
