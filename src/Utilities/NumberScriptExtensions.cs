#region Using

using System;

#endregion
namespace Utilities
{
    //-------------------------------------------------------------
    
    public static class NumberScriptExtensions
    {
        //-------------------------------------------------------------

        readonly static Char[] SuperscriptDigits = new[] { '⁰', '¹', '²', '³', '⁴',
                                                           '⁵', '⁶', '⁷', '⁸', '⁹' };

        readonly static Char[] SubscriptDigits = new[] { '₀', '₁', '₂', '₃', '₄',
                                                         '₅', '₆', '₇', '₈', '₉' };

        //-------------------------------------------------------------

        public static String ToSuperscript(this Int32 v_int)
        {
            // Each decimal digit indexes the table through char - '0', so 42 becomes "⁴²". A
            // leading '-' on a negative value becomes the superscript minus '⁻'.
            var str = v_int.ToString();
            var len = str.Length;

            var result = "";
            for (var i = 0; i < len; i++)
            {
                result += str[i] == '-' ? '⁻' : SuperscriptDigits[str[i] - '0'];
            }

            return result;
        }

        //-------------------------------------------------------------

        public static String ToSubscript(this Int32 v_int)
        {
            var str = v_int.ToString();
            var len = str.Length;

            var result = "";
            for (var i = 0; i < len; i++)
            {
                // This uses the same digit mapping as ToSuperscript, so 42 becomes "₄₂", and
                // a leading '-' on a negative value becomes the subscript minus '₋'.
                result += str[i] == '-' ? '₋' : SubscriptDigits[str[i] - '0'];
            }

            return result;
        }

        //-------------------------------------------------------------
    }
}
