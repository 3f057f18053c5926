/*
 * Turns a Boolean into 1 or 0, as SByte or Byte, or into fixed English word pairs. The short-named
 * members at the top only forward to ToSByte, ToYOrN and ToYesNo.
 */
#region Using

using System;

#endregion
namespace Utilities
{
    //-------------------------------------------------------------
    
    public static class BoolFormatter
    {
        /// <summary>
        /// true maps to 1 and false to 0. ByteFlagConverter.ToBool turns the SByte form back into a
        /// Boolean.
        /// </summary>
        // Names the callers use
        public static SByte A(Boolean v_bool) => v_bool.ToSByte();
        public static SByte ToInt(Boolean v_bool) => v_bool.ToSByte();
        /// <summary>
        /// Only the case of the name tells these apart: b gives "Y" or "N", while B and ToStr give
        /// "Yes" or "No".
        /// </summary>
        public static String b(Boolean v_bool) => v_bool.ToYOrN();
        public static String B(Boolean v_bool) => v_bool.ToYesNo();
        public static String ToStr(Boolean v_bool) => v_bool.ToYesNo();

        public static SByte ToSByte(this Boolean v_bool)
        {
            if (v_bool)
                return 1;

            return 0;
        }

        //-------------------------------------------------------------

        public static Byte ToByte(this Boolean v_bool)
        {
            // The same 1 and 0 as ToSByte, in the unsigned type.
            if (v_bool)
                return 1;

            return 0;
        }

        //-------------------------------------------------------------

        public static String ToYesNo(this Boolean v_bool)
        {
            if (v_bool)
                return "Yes";

            return "No";
        }

        //-------------------------------------------------------------

        public static String ToYOrN(this Boolean v_bool)
        {
            if (v_bool)
                return "Y";

            return "N";
        }

        //-------------------------------------------------------------

        public static String ToOnOff(this Boolean v_bool)
        {
            if (v_bool)
                return "On";

            return "Off";
        }

        //-------------------------------------------------------------

        public static String ToOkText(this Boolean v_bool)
        {
            // false gives the two-word "Not ok", where the other pairs use one word for each side.
            if (v_bool)
                return "Ok";

            return "Not ok";
        }

        //-------------------------------------------------------------

        public static String ToDownUp(this Boolean v_bool)
        {
            // true gives "Down", so callers must pass the "is down" state; passing "is up"
            // reverses the label.
            if (v_bool)
                return "Down";

            return "Up";
        }
    }
}
