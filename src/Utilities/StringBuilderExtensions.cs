/*
 * Forces a StringBuilder to exactly a_start + a_size characters, either by adding spaces or by
 * cutting characters off the end. PadToWidth adds the spaces at the end, while PadLeftToWidth
 * inserts them at a_start so the field text is right-aligned. A null builder is logged and left
 * alone. Any exception from the builder calls, for instance from a negative target length or, in
 * PadLeftToWidth, an a_start past the current length, is caught and passed to Log2.LogException
 * instead of reaching the caller.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

#endregion

namespace Utilities
{
    public static class StringBuilderExtensions
    {
        //------------------------------------------------------------------------

        public static void PadToWidth
                                 (this StringBuilder a_sb,
                                  Int32 a_size,
                                  Int32 a_start = 0)
        {
            if (a_sb == null)
            {
                Log2.LogNoteF();
                return;
            }

            try
            {
                // The field covers a_start up to a_start + a_size; with Length 3, start 0 and size
                // 5, two spaces are appended.
                var needed_len = a_start + a_size;

                if (a_sb.Length < needed_len)
                {
                    a_sb.Append(' ', needed_len - a_sb.Length);
                }
                else if (a_sb.Length > needed_len)
                {
                    // A longer builder loses everything past the field, including any text after
                    // it.
                    a_sb.Remove(needed_len, a_sb.Length - needed_len);
                }
            }
            catch (Exception ex)
            {
                Log2.LogException(ex);
            }
        }

        //------------------------------------------------------------------------

        public static void PadLeftToWidth
                                 (this StringBuilder a_sb,
                                  Int32 a_size,
                                  Int32 a_start = 0)
        {
            if (a_sb == null)
            {
                Log2.LogNoteF();
                return;
            }

            try
            {
                var needed_len = a_start + a_size;

                if (a_sb.Length < needed_len)
                {
                    // Spaces go in at a_start and push the field text right: "abc" with start 0
                    // and size 5 becomes "  abc".
                    a_sb.Insert(a_start, " ", needed_len - a_sb.Length);
                }
                else if (a_sb.Length > needed_len)
                {
                    // Trimming still cuts from the end, so an over-long field keeps its left part.
                    a_sb.Remove(needed_len, a_sb.Length - needed_len);
                }
            }
            catch (Exception ex)
            {
                Log2.LogException(ex);
            }
        }

        //------------------------------------------------------------------------
    }
}
