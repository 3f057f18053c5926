using System.Text;
using Utilities;

namespace App.Core
{
    /// <summary>
    /// Help useing Lists.
    /// </summary>
    public static class ListHelper
    {
        //##################################################
        // Methods
        //==================================================
        /// <summary>
        /// Duplicate a list.
        /// </summary>
        /// <typeparam name="T">The list type.</typeparam>
        /// <param name="source">The source list.</param>
        /// <param name="pad">If true, log a null source.</param>
        /// <returns>The new list, null on error.</returns>
        public static System.Collections.Generic.List<T> CloneList<T>(System.Collections.Generic.List<T> source, bool pad = true)
        {
            // A null source always returns null; pad only controls whether that case is logged.
            if (source == null)
            {
                if (pad) Log2.LogNoteF(null);
                return null;
            }

            try
            {
                var list = new System.Collections.Generic.List<T>();
                // The copy is shallow: both lists hold the same element references.
                foreach (var listNode in source)
                {
                    list.Add(listNode);
                }

                return list;
            }
            catch (System.Exception exception)
            {
                Log2.LogException(exception, null);
                return null;
            }
        }
        //==================================================
        /// <summary>
        /// Check that the lists match in being null and in count.
        /// </summary>
        /// <typeparam name="T">The list type.</typeparam>
        /// <param name="list1">List 1.</param>
        /// <param name="list2">List 2.</param>
        /// <param name="labelPrefix">Optional label for error messages.</param>
        /// <param name="pad">If true, two null lists match and a single null list is not reported.</param>
        /// <param name="checkDifference">If true, print difference mesages.</param>
        /// <returns>If true, the lists match.</returns>
        public static bool CheckListsSameShape<T>(System.Collections.Generic.List<T> list1, System.Collections.Generic.List<T> list2,
            string labelPrefix = null, bool pad = true, bool checkDifference = false)
        {
            var l = new ListCompareLabel<T> { Label = labelPrefix };
            // This follows the same rules as ArrayHelper.CheckSameShape. Two nulls match only when
            // pad is true, and a single null always fails.
            if (list1 == null && list2 == null)
            {
                if (pad == false)
                {
                    Log2.LogStep(PrintPrefix(ref l) + "Both lists are null.");
                    return false;
                }

                return true;
            }

            if (list1 == null)
            {
                // A single null list is logged when pad is false or when checkDifference is true.
                if (pad == false || checkDifference == true)
                {
                    Log2.LogStep(PrintPrefix(ref l) + "List 1 is null");
                }

                return false;
            }

            if (list2 == null)
            {
                if (pad == false || checkDifference == true)
                {
                    Log2.LogStep(PrintPrefix(ref l) + "List 2 is null");
                }

                return false;
            }

            // Only the counts are compared here. No method in this class compares the elements.
            if (list1.Count != list2.Count)
            {
                if (checkDifference == true)
                {
                    Log2.LogStep(PrintPrefix(ref l) + $"Lengths not the same ({list1.Count}, {list2.Count}).");
                }

                return false;
            }

            return true;
        }

        //==================================================
        /// <summary>
        /// Convert the list to a string,
        /// </summary>
        /// <typeparam name="T">The list type.</typeparam>
        /// <param name="list">The list to convert.</param>
        /// <returns>A string converted list.</returns>
        public static string ListToString<T>(System.Collections.Generic.List<T> list)
        {
            if (list == null)
            {
                return "(null)";
            }

            if (list.Count == 0)
            {
                return "(empty)";
            }

            var b = new StringBuilder();

            for (var i = 0; i < list.Count; i++)
            {
                // A null element in a list of a reference type is written as "(null)".
                b.Append(list[i] == null ? "(null)" : list[i].ToString());
                if (i < list.Count - 1)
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
        private static string PrintPrefix<T>(ref ListCompareLabel<T> label)
        {
            // The prefix is empty when no label is set, otherwise the label in parentheses
            // followed by a space.
            if (!StringUtil.IsSet(label.Label))
            {
                return "";
            }

            return "(" + label.Label + ") ";
        }

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        private struct ListCompareLabel<T>
        {
            public string Label;
        }
    }
}
