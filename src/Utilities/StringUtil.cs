/*
 * Gathers null-tolerant String helpers: emptiness and equality checks, case changes, truncation,
 * substring search and extraction, and word-boundary matching. The short-named statics at the top
 * forward to the extension methods below or to String's own methods. Most helpers return false,
 * zero, null or an empty string for a null input, but CountOccurrences, ToTitleCase and
 * ExtractBetween need non-null arguments. ContainsWordStart and ContainsWholeWord search
 * case-insensitively and then ask the private IsWordBoundary whether each hit sits on a word
 * boundary.
 */
#region Using

using System;

#endregion

namespace Utilities
{
    public static class StringUtil
    {
        //-------------------------------------------------------------

        // Names the callers use
        public static Boolean A(String s) => String.IsNullOrEmpty(s);
        public static Boolean IsEmpty(String s) => String.IsNullOrEmpty(s);
        public static Boolean IsBlank(String s) => String.IsNullOrWhiteSpace(s);
        public static Boolean a(String s) => !String.IsNullOrEmpty(s);
        public static Boolean IsNotEmpty(String s) => !String.IsNullOrEmpty(s);
        public static Boolean IsSet(String s) => !String.IsNullOrEmpty(s);
        public static Boolean GotSomething(String s) => !String.IsNullOrEmpty(s);
        public static Boolean HasContent(String s) => !String.IsNullOrEmpty(s);
        public static Boolean IsNotBlank(String s) => !String.IsNullOrWhiteSpace(s);
        /// <summary>
        /// A(s, other) with two strings is ordinal, case-sensitive equality in which a null s is
        /// never equal, not even to null; B(s, other) ignores case and c(s, other) tests
        /// containment ignoring case.
        /// </summary>
        public static Boolean A(String s, String other) => s.IsEqualTo(other);
        public static Boolean AreEqual(String s, String other) => s.IsEqualTo(other);
        public static Boolean Matches(String s, String other) => s.IsEqualTo(other);
        public static Boolean B(String s, String other) => s.EqualsIgnoreCase(other);
        public static Boolean SameText(String s, String other) => s.EqualsIgnoreCase(other);
        public static Boolean EqualsNoCase(String s, String other) => s.EqualsIgnoreCase(other);
        public static Boolean c(String s, String other) => s.ContainsIgnoreCase(other);
        /// <summary>
        /// StartsWith and IndexOf here compare ordinally, and a null on either side yields false or
        /// -1 instead of throwing.
        /// </summary>
        public static Boolean StartsWith(String s, String other) => s != null && other != null && s.StartsWith(other, StringComparison.Ordinal);
        public static Int32 IndexOf(String s, String other) => s == null || other == null ? -1 : s.IndexOf(other, StringComparison.Ordinal);
        public static Int32 B(String s) => s.LengthOrZero();
        public static Int32 C(String s, String other) => s.CountOccurrences(other);
        public static String b(String s) => s.OrEmpty();
        public static String ToDisplayString(String s) => s.OrEmpty();
        /// <summary>
        /// Boolean.TryParse ignores case and surrounding white space, so " TRUE " is true, while
        /// "1", "yes" and null are false.
        /// </summary>
        public static Boolean IsTrue(String s) => Boolean.TryParse(s, out Boolean b) && b;

        public static Boolean IsNullOrEmpty(this String s)
        {
            return String.IsNullOrEmpty(s);
        }

        //-------------------------------------------------------------

        public static Boolean HasText(this String s)
        {
            return !String.IsNullOrEmpty(s);
        }

        //-------------------------------------------------------------

        public static Boolean IsEqualTo
                                         (this String a_string,
                                          String a_other)
        {
            // A null a_string gives false even when a_other is also null; otherwise Equals
            // compares ordinally and case-sensitively, and a null a_other gives false.
            if (a_string == null)
                return false;

            return a_string.Equals(a_other);
        }

        //-------------------------------------------------------------

        public static Boolean IsEqualOrBothEmpty
                                       (this String a_string,
                                        String a_other)
        {
            // null and "" count as equal here, unlike in IsEqualTo.
            if (a_string.IsNullOrEmpty())
                return a_other.IsNullOrEmpty();

            return a_string.Equals(a_other);
        }

        //-------------------------------------------------------------

        public static Boolean EqualsIgnoreCase
                                  (this String a_string,
                                   String a_other)
        {
            if (a_string == null)
                return false;

            return a_string.Equals
                            (a_other, StringComparison.OrdinalIgnoreCase);
        }

        //-------------------------------------------------------------

        public static Boolean EqualsCurrentCultureIgnoreCase
                                    (this String a_string,
                                     String a_other)
        {
            if (a_string == null)
                return false;

            // Uses the current culture's case rules, so letters whose case mapping depends on
            // culture can compare differently than in EqualsIgnoreCase.
            return a_string.Equals(a_other, StringComparison.CurrentCultureIgnoreCase);
        }
        
        //-------------------------------------------------------------

        public static Int32 LengthOrZero(this String a_s)
        {
            return a_s?.Length ?? 0;
        }

        //-------------------------------------------------------------

        public static Boolean ContainsChar(this String s, Char c)
        {
            if (s == null)
                return false;

            foreach (var c1 in s)
                if (c1 == c)
                    return true;

            return false;
        }

        //-------------------------------------------------------------

        public static String OrEmpty(this String a_s)
        {
            return a_s ?? "";
        }

        //-------------------------------------------------------------

        public static Int32? ToNullableInt(this String a_s)
        {
            if (a_s == null)
                return null;

            // TryParse uses the current culture and the Integer style: surrounding white space and
            // a leading sign are accepted, while "1.5", "1,000" or an out-of-range number give
            // null.
            if (Int32.TryParse(a_s, out var result))
                return result;

            return null;
        }

        //-------------------------------------------------------------

        public static Int32 CountOccurrences
                                          (this String str,
                                           String substr)
        {
            // Both inputs must be non-null, since ToCharArray runs before any length check.
            var str_chars = str.ToCharArray();
            var sub_chars = substr.ToCharArray();

            var str_len = str_chars.Length;
            var sub_len = sub_chars.Length;

            // An empty text or substring gives 0 instead of counting an empty match at every
            // position.
            if (str_len <= 0) return 0;
            if (sub_len <= 0) return 0;

            if (str_len < sub_len) return 0;

            var result = 0;

            // str_len - sub_len is the last start at which the substring still fits.
            for (var i = 0; i <= str_len - sub_len; i++)
            {
                var match = true;

                for (var j = 0; j < sub_len; j++)
                {
                    if (str_chars[i + j] != sub_chars[j])
                    {
                        match = false;
                        break;
                    }
                }

                if (match)
                {
                    result++;
                    // After a match the index jumps past it (the loop adds the final 1), so
                    // matches don't overlap: "aaaa" with "aa" counts 2, not 3.
                    i = i + sub_len - 1;
                }
            }

            return result;
        }

        //-------------------------------------------------------------

        public static String Capitalize(this String a_str)
        {
            if (String.IsNullOrEmpty(a_str))
                return String.Empty;

            // Only the first character is upper-cased, with current-culture rules, and the rest is
            // kept, so "hELLO" becomes "HELLO".
            return Char.ToUpper(a_str[0]) + a_str.Substring(1, a_str.Length - 1);
        }

        //-------------------------------------------------------------

        public static String CapitalizeLowerRest(this String a_str)
        {
            if (String.IsNullOrEmpty(a_str))
                return String.Empty;

            // The rest is lower-cased too, so "hELLO" becomes "Hello".
            return Char.ToUpper(a_str[0]) + a_str.Substring(1, a_str.Length - 1).ToLower();
        }

        //-------------------------------------------------------------

        public static String ToTitleCase(this String s)
        {
            // s must be non-null, since ToCharArray runs first.
            var array = s.ToCharArray();

            // Handle the first letter in the string.
            if (array.Length >= 1)
            {
                if (Char.IsLower(array[0]))
                {
                    array[0] = Char.ToUpper(array[0]);
                }
            }

            // Scan through the letters, checking for spaces and hyphens.
            // Uppercase the lowercase letters following them, lowercase the rest.
            for (int i = 1; i < array.Length; i++)
            {
                // Only a space or "-" starts a new word, and only a lower-case letter there is
                // raised: "mid-WEEK report" becomes "Mid-Week Report".
                if (array[i - 1] == ' ' || array[i - 1] == '-')
                {
                    if (Char.IsLower(array[i]))
                    {
                        array[i] = Char.ToUpper(array[i]);
                    }
                }
                else if (!Char.IsLower(array[i]))
                {
                    // Every other character not after a separator goes through ToLower;
                    // non-letters pass through unchanged.
                    array[i] = Char.ToLower(array[i]);
                }
            }

            return new String(array);
        }

        //-------------------------------------------------------------

        public static String Truncate
                                       (this String a_str,
                                        Int32 a_len,
                                        Boolean a_add_dots,
                                        Boolean a_dots_within_len = false)
        {
            if (a_str == null)
                return a_str;

            // A string already within a_len is returned as the same instance.
            if (a_str.Length <= a_len)
                return a_str;

            if (a_dots_within_len)
            {
                // Keeping the dots inside a_len needs dots requested and a_len above 3; otherwise
                // the call logs through Log2.LogNoteD and returns the whole string untouched.
                if (!a_add_dots || a_len <= 3)
                {
                    Log2.LogNoteD();
                    return a_str;
                }
            }

            if (a_add_dots)
            {
                // Example with "abcdefgh" and a_len 6: inside the length gives "abc..." (6 chars),
                // outside gives "abcdef..." (9 chars).
                var take = a_dots_within_len ? a_len - 3 : a_len;

                return a_str.Substring(0, take) + "...";
            }

            return a_str.Substring(0, a_len);
        }

        //-------------------------------------------------------------

        public static Boolean ContainsIgnoreCase
                                    (this String a_str,
                                     String a_substr)
        {
            if (a_str == null)
                return false;

            if (a_substr == null)
                return false;

            // Ordinal and case-insensitive; an empty a_substr is found at 0 and so yields true.
            if (a_str.IndexOf
                        (a_substr, StringComparison.OrdinalIgnoreCase) < 0)
            {
                return false;
            }

            return true;
        }

        //-------------------------------------------------------------

        public static Boolean ContainsWordStart
                                         (this String a_str,
                                          String a_substr)
        {
            if (a_str.IsNullOrEmpty()) return false;
            if (a_substr.IsNullOrEmpty()) return false;

            var start_pos = 0;
            while (true)
            {
                // Each pass finds the next case-insensitive hit at or after start_pos and accepts
                // it when IsWordBoundary sees a boundary between the character before it and its
                // first character.
                start_pos = a_str.IndexOf
                    (a_substr, start_pos, StringComparison.OrdinalIgnoreCase);

                if (start_pos < 0)
                    return false;

                // Example: "fooBar" with "bar" hits at 3, where "o" is lower case and "B" is not,
                // so true; in "foobar" there is no boundary and the loop ends.
                if (IsWordBoundary(a_str, start_pos - 1, start_pos))
                    return true;

                start_pos++;

                // A start past Length - a_substr.Length leaves no room for another hit, so the
                // search stops.
                if (start_pos <= 0 || start_pos > a_str.Length - a_substr.Length)
                    return false;
            }
        }

        //-------------------------------------------------------------

        public static Boolean ContainsWholeWord
                                     (this String a_str,
                                      String a_substr)
        {
            if (a_str.IsNullOrEmpty()) return false;
            if (a_substr.IsNullOrEmpty()) return false;

            var start_pos = 0;
            while (true)
            {
                start_pos = a_str.IndexOf
                    (a_substr, start_pos, StringComparison.OrdinalIgnoreCase);

                if (start_pos < 0)
                    return false;

                if (IsWordBoundary(a_str, start_pos - 1, start_pos))
                {
                    var end_pos = start_pos + a_substr.Length;

                    // A hit reaching the end of the string closes the word; otherwise its last
                    // character and the one after it must also form a boundary: "fooBarBaz" with
                    // "bar" ends at 6, where "r" and "B" differ in case, so the result is true.
                    if (end_pos >= a_str.Length)
                        return true;

                    if (IsWordBoundary(a_str, end_pos - 1, end_pos))
                        return true;
                }

                start_pos++;

                if (start_pos <= 0 || start_pos > a_str.Length - a_substr.Length)
                    return false;
            }
        }

        //-------------------------------------------------------------

        private static Boolean IsWordBoundary
                                    (String a_str,
                                     Int32 a_pos1,
                                     Int32 a_pos2)
        {
            // A boundary exists at either end of the string, next to punctuation or white space,
            // where lower-case-ness changes as in camelCase, or where a digit meets a non-digit;
            // "a" and "5" form one, two capital letters don't.
            if (a_str.IsNullOrEmpty())
                return true;

            // The callers pass a_pos1 = a_pos2 - 1; an inverted pair is logged and reported as no
            // boundary.
            if (a_pos1 >= a_pos2)
            {
                Log2.LogNoteD();
                return false;
            }

            if (a_pos1 < 0)
                return true;

            if (a_pos2 >= a_str.Length)
                return true;

            var c1 = a_str[a_pos1];
            var c2 = a_str[a_pos2];

            if (Char.IsPunctuation(c1) || Char.IsWhiteSpace(c1))
                return true;

            if (Char.IsPunctuation(c2) || Char.IsWhiteSpace(c2))
                return true;

            if (Char.IsLower(c1) != Char.IsLower(c2))
                return true;

            if (Char.IsDigit(c1) != Char.IsDigit(c2))
                return true;

            return false;
        }

        //-------------------------------------------------------------

        public static String SubstringFrom
                                       (this String a_s,
                                        String a_key,
                                        Boolean a_check_case = true)
        {
            if (a_s == null)
                return null;

            if (a_key == null)
                return null;

            int index;
            if (a_check_case)
            {
                // IndexOf(String) compares with the current culture, while the other branch is
                // ordinal; the result starts at the key itself, so "key=value" with "=" gives
                // "=value", and a missing key gives null.
                index = a_s.IndexOf(a_key);
            }
            else
            {
                // Does case insensitive search.
                index = a_s.IndexOf
                                (a_key, StringComparison.OrdinalIgnoreCase);
            }

            if (index < 0)
                return null;

            var result = a_s.Substring(index);

            return result;
        }

        //-------------------------------------------------------------

        public static String ExtractBetween
                                       (this String a_s,
                                        String a_from,
                                        String a_to,
                                        Boolean a_check_case = true)
        {
            // a_s, a_from and a_to must be non-null. a_to is searched only after the end of
            // a_from, so "<b>text</b>" with "<b>" and "</" gives "text"; if either marker is
            // missing the result is null.
            var comparison_type = StringComparison.OrdinalIgnoreCase;
            if (a_check_case)
                comparison_type = StringComparison.Ordinal;

            var pos1 = a_s.IndexOf(a_from, comparison_type);
            if (pos1 < 0)
                return null;

            pos1 += a_from.Length;

            var pos2 = a_s.IndexOf(a_to, pos1, comparison_type);
            if (pos2 < 0)
                return null;

            var result = a_s.Substring(pos1, pos2 - pos1);

            return result;
        }

        //-------------------------------------------------------------

        public static String Left
                                     (this String a_s,
                                      Int32 a_size)
        {
            if (a_s == null)
                return null;

            // A string shorter than a_size comes back whole as the same instance; otherwise only
            // the first a_size characters are kept.
            if (a_s.Length < a_size)
                return a_s;

            var result = a_s.Substring(0, a_size);

            return result;
        }
        
        //-------------------------------------------------------------
    }
}
