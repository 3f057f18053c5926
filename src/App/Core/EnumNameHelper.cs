namespace App.Core
{
    using System;
    using System.Linq;
    using System.Text.RegularExpressions;

    using Utilities;

    /// <summary>Provides more functionality for string, plus char.</summary>
    public static class EnumNameHelper
    {
        #region Find and Replace

        /// <summary>Removes '\r' and '\n' from the end of the path if found.</summary>
        /// <param name="path">The base path, which might contain '\n' or '\r'.</param>
        /// <returns>The path, with all ending '\r' and '\n' removed.  Will return null on null or empty string (no warning for null or empty).</returns>
        public static string TrimNewlines(string path)
        {
            // Only trailing characters are stripped, in any mix: "a\r\nb\r\n" becomes "a\r\nb".
            // Inner line breaks stay.
            if (StringUtil.A(path)) return path;
            if (!path.Contains("\r") && !path.Contains("\n")) return path;
            return path.TrimEnd('\r', '\n');
        }
        #endregion

        #region Validate Methods

        /// <summary>Gets wether the 'c' is either within A-Z, or a-z.</summary>
        /// <param name="c">The character to check.</param>
        /// <returns>True if it is a valid character within A-Z or a-z.</returns>
        public static bool IsLetter(char c)
        {
            // ASCII only. Accented letters such as 'é' return false, unlike char.IsLetter.
            if (c >= 'A' && c <= 'Z') return true;
            if (c >= 'a' && c <= 'z') return true;
            return false;
        }

        /// <summary>Gets wether the 'c' is either within 0-9.</summary>
        /// <param name="c">The character to check.</param>
        /// <returns>True if it is a valid character within 0-9.</returns>
        public static bool IsDigit(char c)
        {
            // ASCII 0-9 only, so other Unicode digits return false.
            if (c >= '0' && c <= '9') return true;
            return false;
        }

        /// <summary>Gets wether the 'c' is either within A-Z, or a-z.</summary>
        /// <param name="c">The character to check.</param>
        /// <param name="allowSpaces">If true, allows spaces ' '.</param>
        /// <param name="allowDots">If true, allows periods '.'.</param>
        /// <param name="allowCommas">If true, allows commas ','.</param>
        /// <param name="allowSubtractions">If true, allows subtractions '-'.</param>
        /// <returns>True if it is a valid character within A-Z or a-z or 0-9.</returns>
        public static bool IsAllowedChar(char c, bool allowSpaces = false, bool allowDots = false, bool allowCommas = false, bool allowSubtractions = false)
        {
            // Letters and digits always pass. Each punctuation mark needs its own flag.
            if (c >= 'A' && c <= 'Z') return true;
            if (c >= 'a' && c <= 'z') return true;
            if (c >= '0' && c <= '9') return true;
            if (allowSpaces && c == ' ') return true;
            if (allowDots && c == '.') return true;
            if (allowCommas && c == ',') return true;
            if (allowSubtractions && c == '-') return true;
            return false;
        }

        /// <summary>Gets wether the 'path' is either within A-Z, or a-z.</summary>
        /// <param name="path">The path to check.</param>
        /// <param name="allowSpaces">If true, allows spaces ' '.</param>
        /// <param name="allowDots">If true, allows periods '.'.</param>
        /// <param name="allowCommas">If true, allows commas ','.</param>
        /// <param name="allowSubtractions">If true, allows subtractions '-'.</param>
        /// <returns>True if it is a valid character within A-Z or a-z or 0-9.</returns>
        public static bool IsAllowedText(string path, bool allowSpaces = false, bool allowDots = false, bool allowCommas = false, bool allowSubtractions = false)
        {
            if (StringUtil.A(path)) return false;
            int count = path.Length;
            for (int i = 0; i < count; i++)
            {
                // The first disallowed character ends the check.
                if (!IsAllowedChar(path[i], allowSpaces, allowDots, allowCommas, allowSubtractions)) return false;
            }

            return true;
        }

        /// <summary>Gets wether the 'st' start or end with a whitespace, which may not be wanted.</summary>
        /// <param name="str">The str to check.</param>
        /// <param name="logError">If true, logs an error if we find whitespace at the start or end.</param>
        /// <param name="showAsWarning">If true, shows the message as a warning.</param>
        /// <returns>True if it found space at the begining or end.</returns>
        public static bool HasEdgeWhitespace(string str, bool logError = false, bool showAsWarning = false)
        {
            if (StringUtil.A(str)) return false;
            // Only space and tab count here, so a leading or trailing newline is not reported.
            if (str[0] == ' ' || str[0] == '\t')
            {
                // logError takes priority, and showAsWarning is consulted only when logError is
                // false. The result is true either way.
                if (logError) Log2.LogStep("String starts with whitespace: " + str);
                else if (showAsWarning) Log2.LogHint("String starts with whitespace: " + str);
                return true;
            }

            int last = str.Length;
            // A single character was already checked as the first one.
            if (last == 1) return false;
            if (str[last - 1] == ' ' || str[last - 1] == '\t')
            {
                if (logError) Log2.LogStep("String ends with whitespace: " + str);
                else if (showAsWarning) Log2.LogHint("String ends with whitespace: " + str);
                return true;
            }

            return false;
        }

        /// <summary>Ensures the case is upper on the first char.</summary>
        /// <param name="name">The name to validate.</param>
        public static void CapitalizeFirst(ref string name)
        {
            if (StringUtil.A(name)) return;
            // ASCII only: 'b' - 'a' + 'A' gives 'B'. Any other first character is left as it is.
            if (name[0] >= 'a' && name[0] <= 'z') name = ((char)(name[0] - 'a' + 'A')) + name.Substring(1);
        }

        #endregion

        #region Simple Edits

        /// <summary>If the whole string is not upper, makes the first letter (thats either letter or a number) uppercase. Removes ALL whitespaces, and alternates with 1 space.</summary>
        /// <param name="str">To update.</param>
        /// <returns>Null on error.</returns>
        public static string ToTitleCase(string str)
        {
            if (StringUtil.A(str)) return str;
            if (!StringUtil.A(str.ToLower(), str)) return str;
            // Splitting on each separator keeps empty entries, so runs of spaces keep their count
            // when rejoined below, while every tab becomes one space.
            string[] words = str.Split(new[] { ' ', '\t' });
            if (ArrayUtil.B(words, false) == 0) return str;

            string re = "";
            foreach (string val in words)
            {
                if (re.Length > 0) re += " ";
                // The word is uppercased and then cut to its first character, so only that
                // character changes case.
                if (StringUtil.B(val) > 1) re += val.ToUpper().Substring(0, 1) + val.Substring(1);
                else re += val;
            }

            return re;
        }

        /// <summary>Gets wether the string contains an a-z or A-Z letter.</summary>
        /// <param name="str">The str to check.</param>
        /// <returns>True if a letter is in the string.</returns>
        public static bool ContainsLetter(string str)
        {
            if (StringUtil.A(str)) return false;
            foreach (char cur in str)
            {
                if (cur >= 'A' && cur <= 'Z') return true;
                if (cur >= 'a' && cur <= 'z') return true;
            }

            return false;
        }
        #endregion
        #region Chopping

        /// <summary>Gets the string, starting at the first found indexOf of subString.</summary>
        /// <param name="str">The string to search.</param>
        /// <param name="subString">The string to find the index of, which will be removed and the start of the string (or before).</param>
        /// <param name="returnEmptyOnNotFound">If true, the 'subString' is not included in the returned string.</param>
        /// <returns>Null or empty string on error, or null on not found.</returns>
        public static string SubstringFrom(string str, string subString, bool returnEmptyOnNotFound)
        {
            if (StringUtil.A(str)) return null;
            if (subString == null || StringUtil.A(subString))
            {
                Log2.LogNoteD(null);
                return null;
            }

            // string.IndexOf(string) compares using the current culture.
            int index = str.IndexOf(subString);
            if (index < 0) return null;

            // When true, the match itself is dropped: "id=42" with "=" gives "42", otherwise
            // "=42".
            if (returnEmptyOnNotFound) return str.Substring(index + subString.Length);
            return str.Substring(index);
        }

        /// <summary>Gets the string, which starts after the subString, and ends exactly every before endOfString.</summary>
        /// <param name="str">The string to search.</param>
        /// <param name="subString">The string to search for, which is replaced with an empty string.</param>
        /// <param name="endOfString">The string to search for, which is cut off what comes after in the string.</param>
        /// <returns>Null or empty string on error, or null on not found.</returns>
        public static string SubstringBetween(string str, string subString, string endOfString)
        {
            if (StringUtil.A(str)) return null;
            if (subString == null || StringUtil.A(subString))
            {
                Log2.LogNoteD(null);
                return null;
            }

            if (endOfString == null || StringUtil.A(endOfString))
            {
                Log2.LogNoteD(null);
                return null;
            }

            int startIndex = str.IndexOf(subString);
            if (startIndex < 0) return null;
            // startIndex now points just past subString.
            startIndex += subString.Length;
            int sInd2 = endOfString.Length;

            // rem is the last offset at which a whole endOfString still fits, and below zero
            // nothing fits. For "x[ab]y" with "[" and "]": startIndex is 2, sInd2 is 1 and rem is
            // 3.
            int rem = str.Length - startIndex - sInd2;
            if (rem < 0) return null;
            // Offsets are tried from 0 upward, so the nearest end marker wins. In the example i is
            // 2 and the result is "ab".
            for (int i = 0; i <= rem; i++)
            {
                if (StringUtil.A(str.Substring(startIndex + i).Substring(0, sInd2), endOfString.Substring(0, sInd2)))
                {
                    string re = "";
                    // An end marker right after subString gives an empty string, not null.
                    if (i > 0) re = str.Substring(startIndex, i);
                    return re;
                }
            }

            return null;
        }

        /// <summary>Chops off the string if it is longer than the max length (even through '...' if it is long enough.</summary>
        /// <param name="str">The string to chop.</param>
        /// <param name="maxLength">The max length of the string.</param>
        /// <param name="showDotsIfTooLong">Adds '...' at the end, if the string is longer than 'maxLength'.</param>
        public static void Truncate(ref string str, int maxLength, bool showDotsIfTooLong = false)
        {
            if (StringUtil.A(str)) return;
            if (str.Length <= maxLength) return;

            if (showDotsIfTooLong)
            {
                // Below 3 there is no room for the dots, so the string is left unchanged after the
                // log.
                if (maxLength < 3)
                {
                    Log2.LogNoteD(null);
                    return;
                }

                // The result is exactly maxLength long: a limit of 10 gives 7 characters plus
                // "...".
                str = str.Substring(0, maxLength - 3) + "...";
                return;
            }

            str = str.Substring(0, maxLength);
        }

        /// <summary>Removes ', ' or ',' at the end of the string if it exists.</summary>
        /// <param name="str">The string to make sure of.</param>
        /// <returns>Null on error.</returns>
        public static string RemoveTrailingComma(string str)
        {
            if (str == null) return null;
            // ", " is tested first so both characters go together. Only one comma is removed, so
            // "a,," gives "a,".
            if (str.EndsWith(", ")) return str.Substring(0, str.Length - 2);
            if (str.EndsWith(",")) return str.Substring(0, str.Length - 1);
            return str;
        }
        #endregion
        #region Index Functions

        /// <summary>Gets the first with that of the separationChar.</summary>
        /// <param name="str">The string to get the index of ch in.</param>
        /// <param name="ch">The character to split the string up with.</param>
        /// <returns>-1 on error or nothing found.</returns>
        public static int IndexOfChar(string str, char ch)
        {
            if (StringUtil.A(str)) return -1;
            int count = str.Length;
            for (int i = 0; i < count; i++)
            {
                // Ordinal comparison, returning the first match from the start.
                if (str[i] == ch) return i;
            }

            return -1;
        }
        #endregion
        #region Replace String

        /// <summary>Replaces the last occurrence of 'subString' in 'str' with 'newString'.</summary>
        /// <param name="str">The string to search.</param>
        /// <param name="subString">The string to search for, which is replaced with 'newString'.</param>
        /// <param name="newString">The string to put in instead of 'subString'.</param>
        /// <param name="matchCase">If true, the case must match; otherwise it is ignored.</param>
        /// <param name="isStartOfWord">If true makes sure the subString is at the start of the word.</param>
        /// <returns>Null or empty string on error, or null on not found.</returns>
        public static string ReplaceFirstMatch(string str, string subString, string newString, bool matchCase, bool isStartOfWord)
        {
            if (str == null || subString == null || StringUtil.A(subString) || StringUtil.A(newString))
            {
                Log2.LogNoteD(null);
                return null;
            }

            if (StringUtil.A(str)) return null;

            Regex rx;
            // subString goes into the pattern escaped, so characters such as '.' or '(' match
            // literally. With isStartOfWord, a word boundary is needed on both sides.
            if (isStartOfWord) rx = new Regex("^(.*)\\b" + Regex.Escape(subString) + "\\b(.*)$", matchCase ? RegexOptions.None : RegexOptions.IgnoreCase);
            else rx = new Regex("^(.*)" + Regex.Escape(subString) + "(.*)$", matchCase ? RegexOptions.None : RegexOptions.IgnoreCase);

            // Group 1 is greedy, so the last occurrence is the one replaced: "a-b-c" with "-" and
            // "+" gives "a-b+c".
            Match rxm = rx.Match(str);
            if (!rxm.Success) return null;

            // Each Group turns into its captured text when concatenated.
            return rxm.Groups[1] + newString + rxm.Groups[2];
        }

        /// <summary>Gets the first index of 'subString', calculdates the length of 'subString', and removes the 'subString' from 'str'.</summary>
        /// <param name="str">The string to search.</param>
        /// <param name="subString">The string to search for, which is replaced with an empty string.</param>
        /// <param name="replaced">Returns true if the string was replaced.</param>
        /// <returns>Returns the origional string (or an empty/null string) if the 'subString' was not found.</returns>
        public static string TryRemove(string str, string subString, out bool replaced)
        {
            // Cleared first so every early return reports no removal.
            replaced = false;
            if (StringUtil.A(str) || subString == null || StringUtil.A(subString)) return str;

            // Only the first occurrence goes: removing "-" from "a-b-c" gives "ab-c".
            int index = str.IndexOf(subString);
            if (index < 0) return str;

            if (index + subString.Length > str.Length) return str;
            try
            {
                string removed = str.Remove(index, subString.Length);
                replaced = true;
                return removed;
            }
            catch (Exception ex)
            {
                Log2.LogException(ex, null);
                return str;
            }
        }
        #endregion
        #region Casing

        /// <summary>Gets the plural version of 'str', or 'str' if count is 1.</summary>
        /// <param name="str">The base string, which is singular.</param>
        /// <param name="count">The numerical count of the part.</param>
        /// <returns>Null on error.</returns>
        public static string Pluralize(string str, int count)
        {
            // Both 1 and -1 stay singular. 0 and every other count get the plural.
            if (Math.Abs(count) == 1) return str;
            if (StringUtil.A(str)) return str;
            // Words already ending in 's' are returned unchanged, so "class" stays "class".
            if (str.EndsWith("s")) return str;
            return str + "s";
        }

        /// <summary>Gets the singular/plural version of 'str'.</summary>
        /// <param name="str">The base string, which is singular.</param>
        /// <param name="count">The numerical count of the part.</param>
        /// <returns>Null on error.</returns>
        public static string FormatCount(string str, int count)
        {
            // ("card", 3) gives "3 cards". ("card", 1) gives "1 card".
            return string.Format("{0} {1}", count, Pluralize(str, count));
        }
        #endregion
        #region Chop to Length Array

        /// <summary>Chops 'value' into multiple strings of at most size 'maxCharCount'.</summary>
        /// <param name="value">The value to get the multiple lines from for text.</param>
        /// <param name="maxCharCount">The largest number of characters in the string to return.</param>
        /// <returns>Lines from value, each with at most 'maxCharCount' characters.</returns>
        public static string[] WrapText(string value, int maxCharCount)
        {
            if (StringUtil.A(value))
            {
                return new[] { "" };
            }

            if (value.Length <= maxCharCount)
            {
                return new[] { value };
            }

            try
            {
                // The capturing group makes Regex.Split return each chunk, and the empty gaps
                // between matches are filtered out. A chunk holds at most maxCharCount characters
                // and must be followed by whitespace or the end. For "ace of spades" and 7 this
                // gives "ace of" and "spades".
                return Regex.Split(value, @"(.{1," + maxCharCount.ToString() + "})(?:\\s|$)").Where(x => x.Length > 0).ToArray();
            }
            catch (Exception ex)
            {
                // A maxCharCount of 0 builds "{1,0}", which Regex rejects, so the input comes back
                // as one line.
                Log2.LogException(ex, null);
                return new[] { value };
            }
        }
        #endregion
        #region Spacing

        /// <summary>Either makes the simpleInputString the character size/length given by adding spaces, or makes it shorter (with '...' if wanted).</summary>
        /// <param name="simpleInputString">The input string, or null.</param>
        /// <param name="exactLength">The exact length that the string MUST be.</param>
        /// <param name="chopIfTooLong">If true, chops the string if too long.</param>
        /// <param name="addDots">If true, ends a chopped string with '...'.</param>
        /// <returns>The input string with the exact character length.</returns>
        public static string FitToWidth(string simpleInputString, int exactLength, bool chopIfTooLong, bool addDots)
        {
            if (simpleInputString == null) simpleInputString = "";

            // A longer string is left as it is unless chopIfTooLong is set.
            if (simpleInputString.Length < exactLength)
            {
                while (simpleInputString.Length < exactLength)
                {
                    // Padding is added in blocks of nine spaces and cut back to exactLength, so
                    // the result is exactly that long.
                    simpleInputString += "         ";
                    if (simpleInputString.Length > exactLength) simpleInputString = simpleInputString.Substring(0, exactLength);
                }
            }
            else if (simpleInputString.Length > exactLength)
            {
                if (chopIfTooLong)
                {
                    simpleInputString = simpleInputString.Substring(0, exactLength);
                    // Dots need a width above 3: width 8 turns "Queen of Hearts" into "Queen...".
                    if (addDots && exactLength > 3)
                    {
                        simpleInputString = simpleInputString.Substring(0, exactLength - 3) + "...";
                    }
                }
            }

            return simpleInputString;
        }

        /// <summary>Chops off the string if it is longer than the max length (even through '...' if it is long enough.</summary>
        /// <param name="str">The string to chop.</param>
        /// <param name="maxLength">The max length of the string.</param>
        /// <param name="addDots">Adds '...' at the end, if the string is longer than 'maxLength'.</param>
        /// <param name="logErrorIfTooLong">If true, logs an error.</param>
        /// <param name="warnIfTooLong">If true, shows as a warning if too long.</param>
        /// <returns>'str', or the substring of 'str'.</returns>
        public static string Ellipsize(string str, int maxLength, bool addDots, bool logErrorIfTooLong = false, bool warnIfTooLong = false)
        {
            // A limit of zero or less logs and returns the input unchanged.
            if (maxLength <= 0)
            {
                Log2.LogNoteD(null);
                return str;
            }

            if (str == null) return str;
            if (str.Length <= maxLength) return str;
            if (logErrorIfTooLong) Log2.LogStep("String is too long: " + str);
            else if (warnIfTooLong) Log2.LogHint("String is too long: " + str);
            // A limit of exactly 3 cuts without dots, whereas Truncate allows them. Width 6 turns
            // "Diamonds" into "Dia...".
            if (addDots && maxLength > 3)
            {
                return str.Substring(0, maxLength - 3) + "...";
            }

            return str.Substring(0, maxLength);
        }
        #endregion
        #region Easily Understood

        /// <summary>Converts 'numberString' to a more understandable string by adding spaces and making letters lowercase.</summary>
        /// <param name="numberOrString">The number string to convert to something more understandable.</param>
        /// <param name="lowercase">If true, makes letters lowercase.</param>
        /// <returns>Null on error.</returns>
        public static string SplitCamelCase(object numberOrString, bool lowercase = false)
        {
            if (numberOrString == null) return null;

            // An enum value gives its member name here.
            string input = numberOrString.ToString();
            if (StringUtil.A(input))
            {
                Log2.LogStep("Empty string.");
                return input;
            }

            string importantly = "";
            // Null flags mean there is no previous character, so the first character never gets a
            // space.
            bool? wasUpper = null;
            bool? wasNumber = null;
            for (int i = 0; i < input.Length; i++)
            {
                char d = input[i];
                if (d == ' ')
                {
                    // Input that already holds a space comes back unchanged, with a log.
                    Log2.LogStep("String '" + input + "' has spaces already");
                    return input;
                }

                bool isN = IsDigit(d);
                // Digits count as upper case. A new word starts at a capital or digit after a
                // lowercase letter, at a digit after a non-digit, and at a non-digit after a
                // digit. "Level10Boss" gives "Level 10 Boss", while runs of capitals stay joined:
                // "HTTPCode" is unchanged.
                bool isU = (d >= 'A' && d <= 'Z') || isN;

                if (d == '_')
                {
                    importantly += " ";
                }
                else if ((wasUpper == false && isU) || (wasNumber == false && isN) || (wasNumber == true && !isN))
                {
                    // Only characters that start a later word are lowered, so "Level10Boss" gives
                    // "Level 10 boss". The first character keeps its case.
                    if (lowercase) // Force lowercase.
                    {
                        importantly += " " + char.ToLower(d);
                    }
                    else // Just add a space.
                    {
                        importantly += " " + d;
                    }
                }
                else
                {
                    importantly += d; // Append the letter exactly at its case.
                }

                wasUpper = isU;
                wasNumber = isN;
            }

            return importantly;
        }

        /// <summary>Makes enumNames more readable by adding spaces, and optionally lowercasing letters.</summary>
        /// <param name="e">The enumeration type to get the values from.</param>
        /// <param name="lowercase">If true, makes the letters lowercase.</param>
        /// <returns>Null on error.</returns>
        public static string[] GetEnumNames(Type e, bool lowercase = false)
        {
            try
            {
                // Enum.GetValues throws for a null or non-enum type, and the catch turns that into
                // null. Values come ordered by their underlying value, and members sharing a value
                // can give repeated names.
                var values = Enum.GetValues(e);
                if (values == null)
                {
                    Log2.LogStep("Got not values.");
                    return null;
                }

                string[] re = new string[values.Length];
                for (int i = 0; i < values.Length; i++)
                {
                    re[i] = SplitCamelCase(values.GetValue(i), lowercase);
                }

                return re;
            }
            catch (Exception ex)
            {
                Log2.LogException(ex, null);
                return null;
            }
        }
        #endregion
    

        // Names the callers use
        public static string[] GetNames(Type e, bool lowercase) => GetEnumNames(e, lowercase);
        public static string[] A(Type e, bool lowercase) => GetEnumNames(e, lowercase);
        public static bool A(string path, bool allowSpaces, bool allowDots, bool allowCommas, bool allowSubtractions) => IsAllowedText(path, allowSpaces, allowDots, allowCommas, allowSubtractions);
        public static bool NeedsTrim(string str, bool logError, bool showAsWarning) => HasEdgeWhitespace(str, logError, showAsWarning);
        public static string ReplaceWord(string str, string subString, string newString, bool matchCase, bool isStartOfWord) => ReplaceFirstMatch(str, subString, newString, matchCase, isStartOfWord);
        public static string[] B(string value, int maxCharCount) => WrapText(value, maxCharCount);
        public static string a(string str, int count) => FormatCount(str, count);
        public static string Clean(string path) => TrimNewlines(path);
    }
}
