/*
 * Guards arrays against null, empty and out-of-range access, returning false, zero, default(T) or
 * a placeholder string instead of throwing. Each check tests null first, then a negative index,
 * then the upper bound, and Boolean flags choose which of those cases are reported through Log2,
 * except that a negative index is logged whatever the flags say. The static methods at the top
 * only forward to the extension methods below, so each behaviour lives in one place; CountValid
 * alone adds a reflection lookup on T. RandomItem takes its index from RandomHelper.NextIntBelow
 * once the array is known to hold items.
 */
#region using

using System;
using System.Diagnostics;

#endregion

namespace Utilities
{
    //-----------------------------------------------------------------

    public static class ArrayUtil
    {
        // Names the callers use
        public static Boolean A<T>(T[] a, Boolean logErr = false) => a.IsNullOrEmpty(logErr);
        public static Boolean Empty<T>(T[] a, Boolean logErr = false) => a.IsNullOrEmpty(logErr);
        public static Boolean IsEmpty<T>(T[] a, Boolean logErr = false) => a.IsNullOrEmpty(logErr);
        public static Boolean a<T>(T[] a, Boolean logErr = false) => a.HasItems(logErr);
        public static Boolean Any<T>(T[] a, Boolean logErr = false) => a.HasItems(logErr);
        public static Boolean HasAny<T>(T[] a, Boolean logErr = false) => a.HasItems(logErr);
        public static Boolean IsNotNullOrEmpty<T>(T[] a, Boolean logErr = false) => a.HasItems(logErr);
        /// <summary>
        /// With the one-letter names the argument types pick the target: A(arr) or A(arr, true)
        /// reaches IsNullOrEmpty, A(arr, 3) reaches IsValidIndex, A(arr, true, true) reaches Last,
        /// and lowercase a(arr) and a(arr, 3) reach HasItems and GetAt.
        /// </summary>
        public static Boolean A<T>(T[] a, Int32 num, Boolean logErr = false, Boolean logIfOutOfRange = true) => a.IsValidIndex(num, logErr, logIfOutOfRange);
        public static Boolean HasIndex<T>(T[] a, Int32 num, Boolean logErr = false, Boolean logIfOutOfRange = true) => a.IsValidIndex(num, logErr, logIfOutOfRange);
        public static Boolean Valid<T>(T[] a, Int32 num, Boolean logErr = false, Boolean logIfOutOfRange = true) => a.IsValidIndex(num, logErr, logIfOutOfRange);
        /// <summary>
        /// These GetAt forwarders default logErr to true, unlike the check forwarders above, so an
        /// out-of-range read is logged unless the caller opts out.
        /// </summary>
        public static T a<T>(T[] a, Int32 num, Boolean logErr = true, Boolean logIfOutOfRange = true) => a.GetAt(num, logErr, logIfOutOfRange);
        public static T Get<T>(T[] a, Int32 num, Boolean logErr = true, Boolean logIfOutOfRange = true) => a.GetAt(num, logErr, logIfOutOfRange);
        public static T GetOrNull<T>(T[] a, Int32 num, Boolean logErr = true, Boolean logIfOutOfRange = true) => a.GetAt(num, logErr, logIfOutOfRange);
        public static T SafeGet<T>(T[] a, Int32 num, Boolean logErr = true, Boolean logIfOutOfRange = true) => a.GetAt(num, logErr, logIfOutOfRange);
        /// <summary>
        /// With no default values, only a call with exactly three arguments lands on Last.
        /// </summary>
        public static T A<T>(T[] a, Boolean logErr, Boolean logIfNoArray) => a.Last(logErr, logIfNoArray);
        /// <summary>
        /// B, Count and SafeLength all forward to LengthOrZero, so a null array counts as 0 items.
        /// </summary>
        public static Int32 B<T>(T[] a, Boolean logErr = false) => a.LengthOrZero(logErr);
        public static Int32 Count<T>(T[] a, Boolean logErr = false) => a.LengthOrZero(logErr);
        public static Int32 SafeLength<T>(T[] a, Boolean logErr = false) => a.LengthOrZero(logErr);
        /// <summary>Counts the items that are set: not null and, for items with an IsValid(), valid.</summary>
        public static Int32 CountValid<T>(T[] a, Boolean logErr = false)
        {
            // GetMethod looks for a public method named IsValid with no parameters, once per call;
            // when T has none, every non-null item counts, so for a value type without IsValid the
            // result is simply the length.
            System.Reflection.MethodInfo isValid = typeof(T).GetMethod("IsValid", Type.EmptyTypes);
            // Null or empty arrays give 0 before any item is read; otherwise the count is the
            // length of the filtered copy built by FindAll, e.g. {x, null, y} where y.IsValid()
            // returns false gives 1.
            return a.IsNullOrEmpty(logErr) ? 0 : Array.FindAll(a, x => x != null && (isValid == null || (Boolean)isValid.Invoke(x, null))).Length;
        }

        #region Items

        //-----------------------------------------------------------------

        [DebuggerStepThrough]
        public static Boolean IsNullOrEmpty<T>
                                     (this T[] a_array,
                                      Boolean a_log_err = false)
        {
            // Null is tested before Length so reading Length can't throw; both cases return true,
            // but they log through different calls (LogNoteF for null, LogNoteK for empty) and
            // only when a_log_err is set.
            if (a_array == null)
            {
                if (a_log_err)
                    Log2.LogNoteF();

                return true;
            }

            if (a_array.Length == 0)
            {
                if (a_log_err)
                    Log2.LogNoteK();

                return true;
            }

            return false;
        }

        //-----------------------------------------------------------------

        [DebuggerStepThrough]
        public static Boolean HasItems<T>
                                     (this T[] a_array,
                                      Boolean a_log_err = false)
        {
            // The inverse of IsNullOrEmpty, with the same order of tests and the same logging
            // calls.
            if (a_array == null)
            {
                if (a_log_err)
                    Log2.LogNoteF();

                return false;
            }

            if (a_array.Length == 0)
            {
                if (a_log_err)
                    Log2.LogNoteK();

                return false;
            }

            return true;
        }

        //-----------------------------------------------------------------

        [DebuggerStepThrough]
        public static Boolean IsValidIndex<T>
                                     (this T[] a_array,
                                      Int32 a_num,
                                      Boolean a_log_err = false,
                                      Boolean a_log_if_out_of_range = true)
        {
            if (a_array == null)
            {
                if (a_log_err)
                    Log2.LogNoteF();

                return false;
            }

            // A negative index is logged whatever the flags are.
            if (a_num < 0)
            {
                Log2.LogStep($"Bad item num {a_num}.");
                return false;
            }

            // Example: with Length 3, index 3 fails here and, with the default flag, logs "Only 3
            // elements exist (3).".
            if (a_num >= a_array.Length)
            {
                if (a_log_if_out_of_range)
                    Log2.LogStep($"Only {a_array.Length} elements exist ({a_num}).");

                return false;
            }

            return true;;
        }

        //-----------------------------------------------------------------

        [DebuggerStepThrough]
        public static T GetAt<T>
                                     (this T[] a_array,
                                      Int32 a_num,
                                      Boolean a_log_err = true,
                                      Boolean a_log_if_out_of_range = true)
        {
            // Same order of tests as IsValidIndex, but each failure returns default(T), so a
            // caller can't tell a failed read from a stored null or zero. The null-array log
            // follows a_log_if_out_of_range, while a_log_err governs the upper-bound log.
            if (a_array == null)
            {
                if (a_log_if_out_of_range)
                    Log2.LogNoteF();

                return default(T);
            }

            if (a_num < 0)
            {
                Log2.LogStep("Bad num: " + a_num.ToString());
                return default(T);
            }

            if (a_num >= a_array.Length)
            {
                if (a_log_err)
                    Log2.LogStep($"Bad num {a_num} ({a_array.Length}).");

                return default(T);
            }

            return a_array[a_num];
        }

        //-----------------------------------------------------------------

        [DebuggerStepThrough]
        public static T Last<T>
                                     (this T[] a_array,
                                      Boolean a_log_err = true,
                                      Boolean a_log_if_no_array = true)
        {
            // A null array is logged according to a_log_if_no_array and an empty one according to
            // a_log_err; both return default(T).
            if (a_array == null)
            {
                if (a_log_if_no_array)
                    Log2.LogNoteF();

                return default(T);
            }

            if (a_array.Length == 0)
            {
                if (a_log_err)
                    Log2.LogStep("No items.");

                return default(T);
            }

            return a_array[a_array.Length - 1];
        }

        //-----------------------------------------------------------------

        public static T RandomItem<T>
                                     (this T[] a_array,
                                      Boolean a_log_err = true,
                                      Boolean a_log_if_no_array = true)
        {
            // The same guards as Last mean the random index is only drawn when there is at least
            // one item.
            if (a_array == null)
            {
                if (a_log_if_no_array)
                    Log2.LogNoteF();

                return default(T);
            }

            if (a_array.Length == 0)
            {
                if (a_log_err)
                    Log2.LogStep("No items.");

                return default(T);
            }

            var num = RandomHelper.NextIntBelow(a_array.Length);
            return a_array[num];
        }

        //-----------------------------------------------------------------

        [DebuggerStepThrough]
        public static Int32 LengthOrZero<T>
                                   (this T[] a_array,
                                    Boolean a_log_error = false)
        {
            // Lets callers loop up to the returned length without a separate null test, since null
            // yields 0.
            if (a_array == null)
            {
                if (a_log_error)
                    Log2.LogNoteF();

                return 0;
            }

            return a_array.Length;
        }

        //-----------------------------------------------------------------

        [DebuggerStepThrough]
        public static String ToDisplayString<T>
                                   (this T[] a_array)
        {
            // A null array and an empty one get distinct markers, but a one-element array holding
            // null also prints "(null)".
            if (a_array == null)
                return "(null)";

            if (a_array.Length == 0)
                return "(empty)";

            var result = "";
            for (var i = 0; i < a_array.Length; i++)
            {
                if (a_array[i] != null)
                    result += a_array[i].ToString();
                else
                    result += "(null)";

                // The separator goes only between items, so {1, null, 3} prints "1, (null), 3".
                if (i < a_array.Length - 1)
                    result += ", ";
            }

            return result;
        }

        //-----------------------------------------------------------------

        #endregion
    }
}
