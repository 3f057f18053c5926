/*
 * Does for List<T> what ArrayUtil does for arrays: null-tolerant emptiness checks, bounds-checked
 * reads that return default(T), a count that treats null as zero and a display string. Unlike the
 * array versions, IsNullOrEmpty and HasItems take no flag and log nothing. The flags named
 * a_no_log_... turn logging on when true, which is their default. The static methods at the top
 * forward to the extension methods, and for the one-letter names the argument types choose the
 * target.
 */
#region using

using System;
using System.Collections.Generic;
using System.Diagnostics;

#endregion

namespace Utilities
{
    //-----------------------------------------------------------------

    public static class ListUtil
    {
        // Names the callers use
        public static Boolean A<T>(List<T> l) => l.IsNullOrEmpty();
        public static Boolean IsEmpty<T>(List<T> l) => l.IsNullOrEmpty();
        public static Boolean IsEmptyOrNull<T>(List<T> l) => l.IsNullOrEmpty();
        public static Boolean a<T>(List<T> l) => l.HasItems();
        public static Boolean HasAny<T>(List<T> l) => l.HasItems();
        /// <summary>
        /// A(list, 2, true, false) binds here to IsValidIndex, while A(list, 2) or A(list, 2, true)
        /// binds to GetAt below; A(list, true) reaches First and a(list, true) reaches Last.
        /// </summary>
        public static Boolean A<T>(List<T> l, Int32 num, Boolean logErr, Boolean logIfOutOfRange) => l.IsValidIndex(num, logErr, logIfOutOfRange);
        public static Boolean HasIndex<T>(List<T> l, Int32 num, Boolean logErr = false, Boolean logIfOutOfRange = true) => l.IsValidIndex(num, logErr, logIfOutOfRange);
        public static T A<T>(List<T> l, Int32 num, Boolean logErrIfOutOfRange = true) => l.GetAt(num, logErrIfOutOfRange);
        public static T GetAtOrDefault<T>(List<T> l, Int32 num, Boolean logErrIfOutOfRange = true) => l.GetAt(num, logErrIfOutOfRange);
        public static T A<T>(List<T> l, Boolean noLogIfEmpty) => l.First(noLogIfEmpty);
        public static T a<T>(List<T> l, Boolean noLogIfEmpty) => l.Last(noLogIfEmpty);
        public static T GetLast<T>(List<T> l, Boolean noLogIfEmpty = true) => l.Last(noLogIfEmpty);
        public static T LastItem<T>(List<T> l, Boolean noLogIfEmpty = true) => l.Last(noLogIfEmpty);
        public static Int32 B<T>(List<T> l, Boolean logErr = false) => l.CountOrZero(logErr);
        public static Int32 Count<T>(List<T> l, Boolean logErr = false) => l.CountOrZero(logErr);
        public static Int32 SafeCount<T>(List<T> l, Boolean logErr = false) => l.CountOrZero(logErr);

        #region Items

        //-----------------------------------------------------------------

        [DebuggerStepThrough]
        public static Boolean IsNullOrEmpty<T>
                                     (this List<T> a_list)
        {
            // No logging here: a null list and an empty one both simply yield true.
            if (a_list == null)
                return true;

            return a_list.Count == 0;
        }

        //-----------------------------------------------------------------

        [DebuggerStepThrough]
        public static Boolean HasItems<T>
                                     (this List<T> a_list)
        {
            if (a_list == null)
                return false;

            return a_list.Count > 0;
        }

        //-----------------------------------------------------------------

        [DebuggerStepThrough]
        public static Boolean IsValidIndex<T>
                                     (this List<T> a_list,
                                      Int32 a_num,
                                      Boolean a_log_err = false,
                                      Boolean a_log_if_out_of_range = true)
        {
            // Null, then a negative index (always logged), then Count; with Count 2, index 2 logs
            // "Only 2 elements exist (2)." when a_log_if_out_of_range is true.
            if (a_list == null)
            {
                if (a_log_err)
                    Log2.LogNoteF();

                return false;
            }

            if (a_num < 0)
            {
                Log2.LogStep($"Bad item num {a_num}.");
                return false;
            }

            if (a_num >= a_list.Count)
            {
                if (a_log_if_out_of_range)
                    Log2.LogStep($"Only {a_list.Count} elements exist ({a_num}).");

                return false;
            }

            return true;;
        }

        //-----------------------------------------------------------------

        [DebuggerStepThrough]
        public static T GetAt<T>
                                     (this List<T> a_list,
                                      Int32 a_num,
                                      Boolean a_log_err_if_out_of_range = true)
        {
            // A null list is logged every time here; only the upper-bound log is optional.
            if (a_list == null)
            {
                Log2.LogNoteF();
                return default (T);
            }

            if (a_num < 0)
            {
                Log2.LogStep("Bad num: " + a_num.ToString());
                return default (T);
            }

            if (a_num >= a_list.Count)
            {
                if (a_log_err_if_out_of_range)
                    Log2.LogStep($"Bad num {a_num} ({a_list.Count}).");

                return default (T);
            }

            return a_list[a_num];
        }

        //-----------------------------------------------------------------

        [DebuggerStepThrough]
        public static T GetAtOrNull<T>
                                     (this List<T> a_list,
                                      Int32 a_num,
                                      Boolean a_no_log_if_out_of_range = true,
                                      Boolean a_no_log_err = true)
            where T : class
        {
            // T is limited to reference types, so every failure returns null.
            // a_no_log_if_out_of_range governs the null-list log and a_no_log_err the
            // negative-index log, each logging when true; an index at or past Count returns null
            // with no log.
            if (a_list == null)
            {
                if (a_no_log_if_out_of_range)
                    Log2.LogNoteF();

                return default (T);
            }

            if (a_num < 0)
            {
                if (a_no_log_err)
                    Log2.LogStep("Bad num: " + a_num.ToString());

                return default (T);
            }

            if (a_num >= a_list.Count)
            {
                return default (T);
            }

            return a_list[a_num];
        }

        //-----------------------------------------------------------------

        [DebuggerStepThrough]
        public static T First<T>
                                     (this List<T> a_list,
                                      Boolean a_no_log_if_empty = true)
        {
            // A null list is always logged; an empty one logs "No items." when a_no_log_if_empty
            // is true, the default; both return default(T).
            if (a_list == null)
            {
                Log2.LogNoteF();

                return default (T);
            }

            if (a_list.Count == 0)
            {
                if (a_no_log_if_empty)
                    Log2.LogStep("No items.");

                return default (T);
            }

            return a_list[0];
        }

        //-----------------------------------------------------------------

        [DebuggerStepThrough]
        public static T Last<T>
                                     (this List<T> a_list,
                                      Boolean a_no_log_if_empty = true)
        {
            // Same guards as First, then reads index Count - 1.
            if (a_list == null)
            {
                Log2.LogNoteF();

                return default (T);
            }

            if (a_list.Count == 0)
            {
                if (a_no_log_if_empty)
                    Log2.LogStep("No items.");

                return default (T);
            }

            return a_list[a_list.Count - 1];
        }

        //-----------------------------------------------------------------

        public static T RandomItem<T>
                                     (this List<T> a_list,
                                      Boolean a_no_log_if_empty = true,
                                      Boolean a_no_log_if_list_null = true)
        {
            // a_no_log_if_list_null gates the null-list log and a_no_log_if_empty the empty-list
            // log, each logging when true; the random index is drawn only for a list with items.
            if (a_list == null)
            {
                if (a_no_log_if_list_null)
                    Log2.LogNoteF();

                return default(T);
            }

            if (a_list.Count == 0)
            {
                if (a_no_log_if_empty)
                    Log2.LogStep("No items.");

                return default(T);
            }

            var num = RandomHelper.NextIntBelow(a_list.Count);
            return a_list[num];
        }

        //-----------------------------------------------------------------

        [DebuggerStepThrough]
        public static Int32 CountOrZero<T>
                                   (this List<T> a_list,
                                    Boolean a_log_error = false)
        {
            // Returns 0 for a null list, so a count-bounded loop runs zero times.
            if (a_list == null)
            {
                if (a_log_error)
                    Log2.LogNoteF();

                return 0;
            }

            return a_list.Count;
        }

        //-----------------------------------------------------------------

        [DebuggerStepThrough]
        public static String ToDisplayString<T>
                                          (this List<T> a_list)
        {
            if (a_list == null)
                return "(null)";

            if (a_list.Count == 0)
                return "(empty)";

            var result = "";
            for (var i = 0; i < a_list.Count; i++)
            {
                if (a_list[i] != null)
                    result += a_list[i].ToString();
                else
                    result += "(null)";

                // The separator goes only between items, so ["a", null] prints "a, (null)".
                if (i < a_list.Count - 1)
                    result += ", ";
            }

            return result;
        }

        //-----------------------------------------------------------------

        #endregion
    }
}
