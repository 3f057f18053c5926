/*
 * Converts the SByte 1/0 encoding made by BoolFormatter.ToSByte back into a Boolean, and rejects
 * every other value.
 */
#region Usings

using System;

#endregion

namespace Utilities
{
    public static class ByteFlagConverter
    {
        //------------------------------------------------------------------------------

        /// <summary>
        /// Ja tiek padots 0 vai 1, atgriež atbilstošu t/f,
        /// citādi met izņēmumu.
        /// </summary>
        public static Boolean ToBool(this SByte v_int)
        {
            if (v_int == 1)
                return true;

            if (v_int == 0)
                return false;

            // Any other value, such as 2 or -1, throws a plain System.Exception that names the
            // value.
            throw new Exception("SByte value " + v_int.ToString() + " is not 0 or 1.");
        }

        //------------------------------------------------------------------------------
    }
}
