using System.Text;
using Utilities;

namespace App.Core
{
    //##################################################
    /// <summary>
    /// Help useing arrays.
    /// </summary>
    public static class ArrayHelper
    {
        //==================================================
        /// <summary>
        /// Extracts a range from an array.
        /// </summary>
        /// <remarks>The destination array created is 0 based.</remarks>
        /// <typeparam name="T">The array type.</typeparam>
        /// <param name="source">The source array.</param>
        /// <param name="start">The start index in source.</param>
        /// <param name="count">The number of entries to extract.</param>
        /// <param name="pad">If true, log a null source.</param>
        /// <param name="extraEntries">Extra default entries to put before the extracted range.</param>
        /// <returns>The new array, null on error.</returns>
        public static T[] CopyRange<T>(T[] source, int start, int count, bool pad = true,
            int extraEntries = 0)
        {
            // A null source always returns null; the pad flag only decides whether that case is
            // logged.
            if (source == null)
            {
                if (pad) Log2.LogNoteD(null);
                return null;
            }

            if (start < 0)
            {
                Log2.LogNoteD(null);
                return null;
            }

            // Checked before the copy so an out-of-range request returns null with a readable
            // message instead of relying on the exception handler. A negative count passes this
            // check and is left to Array.Copy, which throws and lands in the catch below.
            if (start + count > source.Length)
            {
                Log2.LogStep($"Range not in source: {start} + {count} > {source.Length}");
                return null;
            }

            if (extraEntries < 0)
            {
                Log2.LogNoteD(null);
                return null;
            }

            try
            {
                // With extra entries the range is shifted right, so the first extraEntries slots
                // keep the default value of T. Example: start 2, count 3, extraEntries 2 gives a
                // 5-entry array whose entries 0 and 1 are default and whose entries 2 to 4 are
                // source[2..4].
                if (extraEntries > 0)
                {
                    var a = new T[count + extraEntries];
                    System.Array.Copy(source, start, a, extraEntries, count);
                    return a;
                }

                // When extraEntries is zero the result holds exactly count entries, so a count of
                // zero gives an empty array, not null.
                var b = new T[count];
                System.Array.Copy(source, start, b, 0, count);
                return b;
            }
            catch (System.Exception exception)
            {
                Log2.LogException(exception, null);
                return null;
            }
        }

        //==================================================
        /// <summary>
        /// Duplicate an array.
        /// </summary>
        /// <typeparam name="T">The array type.</typeparam>
        /// <param name="source">The source array.</param>
        /// <param name="pad">If true, log a null source.</param>
        /// <returns>The new array, null on error.</returns>
        public static T[] CloneArray<T>(T[] source, bool pad = true)
        {
            // Only the null case depends on pad; every other failure is logged through the
            // exception handler whatever pad is.
            if (source == null)
            {
                if (pad) Log2.LogNoteF(null);
                return null;
            }

            try
            {
                // The copy is shallow: for reference types both arrays point to the same objects.
                var a = new T[source.Length];
                System.Array.Copy(source, 0, a, 0, source.Length);
                return a;
            }
            catch (System.Exception exception)
            {
                Log2.LogException(exception, null);
                return null;
            }
        }

        //==================================================
        /// <summary>
        /// Covert List to []
        /// </summary>
        /// <typeparam name="T">The list type.</typeparam>
        /// <param name="source">The source list.</param>
        /// <param name="pad">If true, log a null source.</param>
        /// <returns>The new array, null on error.</returns>
        public static T[] ToArrayCopy<T>(System.Collections.Generic.List<T> source, bool pad = true)
        {
            // This null check comes first because calling source.ToArray() on a null list would
            // throw and be logged as an exception rather than as a null note.
            if (source == null)
            {
                if (pad) Log2.LogNoteF(null);
                return null;
            }

            try
            {
                // source.ToArray() already makes a new array, so the array is copied twice. The
                // pad flag is passed on, but CloneArray cannot see a null here.
                return CloneArray(source.ToArray(), pad);
            }
            catch (System.Exception exception)
            {
                Log2.LogException(exception, null);
                return null;
            }
        }

        //==================================================
        /// <summary>
        /// Merge two arrays together.
        /// </summary>
        /// <typeparam name="T">The array type.</typeparam>
        /// <param name="source1">The first source array.</param>
        /// <param name="source2">The second source array.</param>
        /// <param name="pad">If true, log a null source.</param>
        /// <returns>The new array, null on error.</returns>
        public static T[] Concatenate<T>(T[] source1, T[] source2, bool pad = true)
        {
            // Either source being null fails the whole merge; no partial result is built from the
            // other array.
            if (source1 == null || source2 == null)
            {
                if (pad) Log2.LogNoteF(null);
                return null;
            }

            try
            {
                // The first array fills indexes 0 to source1.Length - 1 and the second starts
                // right after it. Example: lengths 3 and 2 give a 5-entry array with source2 at
                // indexes 3 and 4.
                var a = new T[source1.Length + source2.Length];
                System.Array.Copy(source1, 0, a, 0, source1.Length);
                System.Array.Copy(source2, 0, a, source1.Length, source2.Length);
                return a;
            }
            catch (System.Exception exception)
            {
                Log2.LogException(exception, null);
                return null;
            }
        }

        //==================================================
        /// <summary>
        /// Merge a range of one array with a range of another array.
        /// </summary>
        /// <remarks>The first and second lengths may be different.</remarks>
        /// <typeparam name="T">The array type.</typeparam>
        /// <param name="source1">The first source array.</param>
        /// <param name="start1">The first range starting point.</param>
        /// <param name="length1">The first range length.</param>
        /// <param name="source2">The second source array.</param>
        /// <param name="start2">The second source starting point.</param>
        /// <param name="length2"> The second source length.</param>
        /// <param name="pad">If true, log a null source.</param>
        /// <returns>The new array, null on error.</returns>
        public static T[] ConcatenateRanges<T>(T[] source1, int start1, int length1,
            T[] source2, int start2, int length2, bool pad = true)
        {
            if (source1 == null || source2 == null)
            {
                if (pad) Log2.LogNoteF(null);
                return null;
            }

            // Unlike CopyRange, a zero length is rejected here, so empty ranges cannot be joined.
            if (start1 < 0 || length1 <= 0 || start2 < 0 || length2 <= 0)
            {
                Log2.LogNoteD(null);
                return null;
            }

            // The two ranges are checked separately so the log names which source was out of
            // bounds.
            if (start1 + length1 > source1.Length)
            {
                Log2.LogStep($"Bad source1 parameters ({start1} + {length1} > {source1.Length}).");
                return null;
            }

            if (start2 + length2 > source2.Length)
            {
                Log2.LogStep($"Bad source2 parameters ({start2} + {length2} > {source2.Length}).");
                return null;
            }

            try
            {
                // The first range goes to the start of the result and the second starts at
                // length1. Example: length1 4 and length2 2 give 6 entries with the second range
                // at indexes 4 and 5.
                var b = new T[length1 + length2];
                System.Array.Copy(source1, start1, b, 0, length1);
                System.Array.Copy(source2, start2, b, length1, length2);
                return b;
            }
            catch (System.Exception exception)
            {
                Log2.LogException(exception, null);
                return null;
            }
        }

        //==================================================
        /// <summary>
        /// Copy a range from one array into another array.
        /// </summary>
        /// <typeparam name="T">The array type.</typeparam>
        /// <param name="dest">The destination array.</param>
        /// <param name="start">The destination starting point.</param>
        /// <param name="source">The source array.</param>
        /// <param name="start2">the source starting point.</param>
        /// <param name="length">The length of the range.</param>
        /// <returns>True if successful.</returns>
        public static bool CopyInto<T>(ref T[] dest, int start,
            T[] source, int start2, int length)
        {
            // All argument problems are reported with the same note, so the log does not say which
            // argument was wrong.
            if (dest == null || start < 0 || source == null || start2 < 0 || length <= 0)
            {
                Log2.LogNoteD(null);
                return false;
            }

            // Both ranges are checked before copying, so dest is never partly written by a
            // rejected call.
            if (start + length > dest.Length)
            {
                Log2.LogStep($"Range not in dest: {start} + {length} > {dest.Length}");
                return false;
            }

            if (start2 + length > source.Length)
            {
                Log2.LogStep($"Range not in source: {start2} + {length} > {source.Length}");
                return false;
            }

            try
            {
                // dest is changed in place; ref is not needed for this copy because the array is
                // never replaced.
                System.Array.Copy(source, start2, dest, start, length);
            }
            catch (System.Exception exception)
            {
                Log2.LogException(exception, null);
                return false;
            }

            return true;
        }

        //==================================================
        /// <summary>
        /// Add an array to the end of another array.
        /// </summary>
        /// <typeparam name="T">The array type.</typeparam>
        /// <param name="dest">The destination array.</param>
        /// <param name="source">The source array.</param>
        /// <param name="start">The source array start position.</param>
        /// <param name="length">The source array length.</param>
        /// <returns>True if successful.</returns>
        public static bool AppendRange<T>(ref T[] dest, T[] source, int start, int length)
        {
            if (dest == null || source == null || start < 0 || length <= 0)
            {
                Log2.LogNoteD(null);
                return false;
            }

            // Only the source range needs a bounds check, because dest is grown to fit the
            // appended range.
            if (start + length > source.Length)
            {
                Log2.LogStep($"Range not in source: {start} + {length} > {source.Length}");
                return false;
            }

            // The old length is kept because the append starts at the old end of the array after
            // it is resized.
            var prevSize = dest.Length;

            try
            {
                // Resize.
                System.Array.Resize(ref dest, prevSize + length);

                // Copy.
                System.Array.Copy(source, start, dest, prevSize, length);
            }
            catch (System.Exception exception)
            {
                // If the copy throws after the resize, dest has already been replaced by the
                // longer array, with default values in the new slots.
                Log2.LogException(exception, null);
                return false;
            }

            return true;
        }

        //==================================================
        /// <summary>
        /// Check that the arrays match in being null and in length.
        /// </summary>
        /// <typeparam name="T">The array type.</typeparam>
        /// <param name="array0">The first array.</param>
        /// <param name="array1">The second array.</param>
        /// <param name="labelPrefix">Optional label for error messages.</param>
        /// <param name="pad">If true, two null arrays match and a single null array is not reported.</param>
        /// <param name="checkDifference">If true, print difference mesages.</param>
        /// <returns>If true, the arrays match.</returns>
        public static bool CheckSameShape<T>(T[] array0, T[] array1, string labelPrefix = null,
            bool pad = true, bool checkDifference = false)
        {
            var l = new GenericCompareLabel<T> { Label = labelPrefix };
            // Two null arrays count as a match only when pad is true; with pad false this is
            // logged and treated as a mismatch.
            if (array0 == null && array1 == null)
            {
                if (pad == false)
                {
                    Log2.LogStep(PrintPrefix(ref l) + "Both arrays are null.");
                    return false;
                }

                return true;
            }

            if (array0 == null)
            {
                // A single null array always fails. It is logged when pad is false or when
                // checkDifference is true.
                if (pad == false || checkDifference == true)
                {
                    Log2.LogStep(PrintPrefix(ref l) + "Array 1 is null");
                }

                return false;
            }

            if (array1 == null)
            {
                if (pad == false || checkDifference == true)
                {
                    Log2.LogStep(PrintPrefix(ref l) + "Array 2 is null");
                }

                return false;
            }

            // Only the lengths are compared here; the per-type Assert methods compare the entries.
            if (array0.Length != array1.Length)
            {
                if (checkDifference == true)
                {
                    Log2.LogStep(PrintPrefix(ref l) + $"Lengths not the same ({array0.Length}, {array1.Length}).");
                }

                return false;
            }

            return true;
        }

        //==================================================
        /// <summary>
        /// Check that the sbyte arrays are the same.
        /// </summary>
        /// <param name="array0">The first array.</param>
        /// <param name="array1">The second array.</param>
        /// <param name="labelPrefix">Optional label for error messages.</param>
        /// <param name="pad">If true, two null arrays match and a single null array is not reported.</param>
        /// <param name="checkDifference">If true, print difference mesages.</param>
        /// <returns>If true, the arrays match.</returns>
        public static bool AssertSbyteArrayEqual(sbyte[] array0, sbyte[] array1, string labelPrefix = null,
            bool pad = true, bool checkDifference = false)
        {
            var l = new SbyteCompareLabel { Label = labelPrefix };

            // The shape check returns true for two nulls only when pad is true, so reaching the
            // null test below means both arrays are null.
            if (!CheckSameShape(array0, array1, l.Label, pad, checkDifference))
            {
                return false;
            }

            // Once the shape check passes, array0 being null means array1 is null too, and two
            // null arrays count as equal.
            if (array0 == null)
            {
                return true;
            }

            for (var i = 0; i < array0.Length; i++)
            {
                if (array0[i] != array1[i])
                {
                    // Unlike the byte version, an entry mismatch is logged even when
                    // checkDifference is false.
                    Log2.LogStep(PrintPrefix(ref l) + $"Entry {i} is different ({array0[i]} != {array1[i]}).");
                    return false;
                }
            }

            return true;
        }

        //==================================================
        /// <summary>
        /// Check that the byte arrays are the same.
        /// </summary>
        /// <param name="array0">The first array.</param>
        /// <param name="array1">The second array.</param>
        /// <param name="labelPrefix">Optional label for error messages.</param>
        /// <param name="pad">If true, two null arrays match and a single null array is not reported.</param>
        /// <param name="checkDifference">If true, print difference mesages.</param>
        /// <returns>If true, the arrays match.</returns>
        public static bool AssertByteArrayEqual(byte[] array0, byte[] array1, string labelPrefix = null,
            bool pad = true, bool checkDifference = false)
        {
            var l = new ByteCompareLabel { Label = labelPrefix };

            if (!CheckSameShape(array0, array1, l.Label, pad, checkDifference))
            {
                return false;
            }

            if (array0 == null)
            {
                return true;
            }

            for (var i = 0; i < array0.Length; i++)
            {
                if (array0[i] != array1[i])
                {
                    // Here an entry mismatch is logged only when checkDifference is true. This
                    // differs from the sbyte, ushort and char versions.
                    if (checkDifference == true)
                    {
                        Log2.LogStep(PrintPrefix(ref l) + $"Entry {i} is different ({array0[i]} != {array1[i]}).");
                    }
                    return false;
                }
            }

            return true;
        }

        //==================================================
        /// <summary>
        /// Check that the ushort arrays are the same.
        /// </summary>
        /// <param name="array0">The first array.</param>
        /// <param name="array1">The second array.</param>
        /// <param name="labelPrefix">Optional label for error messages.</param>
        /// <param name="pad">If true, two null arrays match and a single null array is not reported.</param>
        /// <param name="checkDifference">If true, print difference mesages.</param>
        /// <returns>If true, the arrays match.</returns>
        public static bool AssertUshortArrayEqual(ushort[] array0, ushort[] array1, string labelPrefix = null,
            bool pad = true, bool checkDifference = false)
        {
            var l = new UshortCompareLabel { Label = labelPrefix };

            if (!CheckSameShape(array0, array1, l.Label, pad, checkDifference))
            {
                return false;
            }

            if (array0 == null)
            {
                return true;
            }

            for (var i = 0; i < array0.Length; i++)
            {
                if (array0[i] != array1[i])
                {
                    Log2.LogStep(PrintPrefix(ref l) + $"Entry {i} is different ({array0[i]} != {array1[i]}).");
                    return false;
                }
            }

            return true;
        }

        //==================================================
        /// <summary>
        /// Check that the char arrays are the same.
        /// </summary>
        /// <param name="array0">The first array.</param>
        /// <param name="array1">The second array.</param>
        /// <param name="labelPrefix">Optional label for error messages.</param>
        /// <param name="pad">If true, two null arrays match and a single null array is not reported.</param>
        /// <param name="checkDifference">If true, print difference mesages.</param>
        /// <returns>If true, the arrays match.</returns>
        public static bool AssertCharArrayEqual(char[] array0, char[] array1, string labelPrefix = null,
            bool pad = true, bool checkDifference = false)
        {
            var l = new CharCompareLabel { Label = labelPrefix };

            if (!CheckSameShape(array0, array1, l.Label, pad, checkDifference))
            {
                return false;
            }

            if (array0 == null)
            {
                return true;
            }

            for (var i = 0; i < array0.Length; i++)
            {
                if (array0[i] != array1[i])
                {
                    Log2.LogStep(PrintPrefix(ref l) + $"Entry {i} is different ({array0[i]} != {array1[i]}).");
                    return false;
                }
            }

            return true;
        }

        //==================================================
        /// <summary>
        /// Convert the array to a string,
        /// </summary>
        /// <typeparam name="T">The array type.</typeparam>
        /// <param name="array">The array to convert.</param>
        /// <returns>A string converted array.</returns>
        public static string ArrayToString<T>(T[] array)
        {
            if (array == null)
            {
                return "(null)";
            }

            if (array.Length == 0)
            {
                return "(empty)";
            }

            var b = new StringBuilder();

            for (var i = 0; i < array.Length; i++)
            {
                // A null entry in an array of a reference type is written as "(null)".
                b.Append(array[i]?.ToString() ?? "(null)");
                // The separator goes between entries only. Example: {1, 2, 3} gives "1, 2, 3".
                if (i < array.Length - 1)
                {
                    b.Append(", ");
                }
            }

            return b.ToString();
        }

        //==================================================
        /// <summary>
        /// The label prefix for messages, empty if there is no label.
        /// </summary>
        private static string PrintPrefix<T>(ref GenericCompareLabel<T> label)
        {
            // Each label struct has its own overload. All of them return an empty prefix when no
            // label is set, otherwise the label in parentheses followed by a space.
            if (!StringUtil.IsSet(label.Label))
            {
                return "";
            }

            return "(" + label.Label + ") ";
        }

        private static string PrintPrefix(ref SbyteCompareLabel label)
        {
            if (!StringUtil.IsSet(label.Label))
            {
                return "";
            }

            return "(" + label.Label + ") ";
        }

        private static string PrintPrefix(ref ByteCompareLabel label)
        {
            if (!StringUtil.IsSet(label.Label))
            {
                return "";
            }

            return "(" + label.Label + ") ";
        }

        private static string PrintPrefix(ref UshortCompareLabel label)
        {
            if (!StringUtil.IsSet(label.Label))
            {
                return "";
            }

            return "(" + label.Label + ") ";
        }

        private static string PrintPrefix(ref CharCompareLabel label)
        {
            if (!StringUtil.IsSet(label.Label))
            {
                return "";
            }

            return "(" + label.Label + ") ";
        }

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        private struct GenericCompareLabel<T>
        {
            public string Label;
        }

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        private struct ByteCompareLabel
        {
            public string Label;
        }

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        private struct CharCompareLabel
        {
            public string Label;
        }

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        private struct SbyteCompareLabel
        {
            public string Label;
        }

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        private struct UshortCompareLabel
        {
            public string Label;
        }
    }
}
