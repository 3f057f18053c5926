/*
 * Loads per-language .txt files, keeps the list of available languages and answers lookups of
 * named text tokens in the chosen language. InitializeFromDirectory scans a directory, registers
 * it as the first search path and reads each file's display name and flag code. AddLanguagePath
 * may add more paths while state is 1. CommitLanguage then moves state to 2 and parses the current
 * language from every path into tokenLists[0]. Lookups search that list by token name and can fall
 * back to English tokens, which are loaded into tokenLists[1] on first need and copied across.
 * Language switches reparse the files and call the registered handlers with the new flag code.
 */
using System.Collections.Generic;

using Utilities;

namespace App.Core
{
    public static class Localization
    {
        /// <summary>
        /// Initialize scans this folder for language files, and LoadCommonTexts registers it as a
        /// search path.
        /// </summary>
        private static readonly string commonTextsPath = DeviceDetector.AssetsFolder + "/Common/CommonTexts";
        /// <summary>
        /// Only ever used as an extra search path, through LoadCardTexts. Files here must carry the
        /// same names as the scanned language files, because LoadLanguage builds each file path
        /// from the language's file name.
        /// </summary>
        private static readonly string cardsTextsPath = DeviceDetector.AssetsFolder + "/Common/CardsTexts";

        /// <summary>
        /// Only trimmed from the end of Language= and FlagCountryCode= values. Full texts have
        /// spaces trimmed and nothing else.
        /// </summary>
        private static readonly char[] lineEndChars = { '\r', '\n', ' ', '\t' };

        /// <summary>
        /// Receives CurrentFlagCode() after CommitLanguage, and after SetLanguage or
        /// SetLanguageIndex loads a different language.
        /// </summary>
        public delegate void LanguageChangedHandler(string flagCode);
        private static LanguageChangedHandler languageChanged = null;

        /// <summary>
        /// 0 means before setup or after Reset. 1 means InitializeFromDirectory succeeded and paths
        /// may still be added. 2 means CommitLanguage ran and full texts may be parsed.
        /// AddLanguagePath and CommitLanguage require 1, and LoadLanguage with namesOnly false
        /// requires 2.
        /// </summary>
        private static sbyte state = 0;

        private static bool onlyEnglish = false;
        /// <summary>
        /// Index into languages. It is -1 while InitializeFromDirectory looks for the default, and
        /// the accessors check it against languages.Count before every use.
        /// </summary>
        private static int currentLanguage = 0;
        /// <summary>
        /// Set only by UpdateLanguageId from the current file name. Any unrecognised name maps to
        /// English, so IsEnglish() also returns true for unsupported languages.
        /// </summary>
        private static LanguageId currentLanguageId = LanguageId.English;

        /// <summary>
        /// One entry per accepted file, in the order reader.b() returned them. Positions in this
        /// list are the language indices that every index-based method uses.
        /// </summary>
        private static List<LanguageEntry> languages = new List<LanguageEntry>();
        /// <summary>
        /// Search paths in registration order. Index 0 is the directory given to
        /// InitializeFromDirectory, and AddToken writes only there.
        /// </summary>
        private static List<LanguageDirectory> directories = new List<LanguageDirectory>();

        /// <summary>
        /// Index 0 holds the current language's tokens, and index 1 caches English tokens for the
        /// fallback in GetTokenIndex. Only Reset empties index 1, so the cache survives language
        /// switches.
        /// </summary>
        private static List<TextToken>[] tokenLists = { new(), new() };
        /// <summary>
        /// GetTokenIndex sets this to 1 only while it loads or searches English, so during that
        /// time LoadLanguage, ClearTokens and ParseLanguageFile all work on the English list.
        /// </summary>
        private static sbyte activeList = 0; // Default index 0 to list with custom texts.

        /// <summary>
        /// Chosen by UpdateLanguageId, which compares the current file name case-insensitively with
        /// the lowercase English names of these values.
        /// </summary>
        internal enum LanguageId
        {
            English = 0,
            German = 1,
            Spanish = 2,
            Portuguese = 3,
            French = 4,
            Italian = 5,
            Japanese = 6,
            Korean = 7
        }

        /// <summary>
        /// One segment of a token's value; ParseLanguageFile splits values at single '#'
        /// characters.
        /// </summary>
        internal sealed class TextPart
        {
            LocalizedText text;

            internal TextPart()
            {
            }

            internal LocalizedText GetText() { return text; }
            internal int GetTextLength()
            {
                return TextExtensions.Length(text);
            }

            // Sets the text.
            internal bool SetText(LocalizedText value)
            {
                // An empty value is refused: the error is logged, the stored text is cleared and
                // false is returned, so a failed set never leaves the previous text in place.
                if (TextExtensions.IsEmpty(value)) { Log2.LogErrorCode(Log2.ErrorKind.IncorrectParameters); ClearText(); return false; }
                text = value;
                return true;
            }

            internal void ClearText()
            {
                text = null;
            }

            ~TextPart()
            {
                ClearText();
            }
        }

        /// <summary>
        /// A named row from a language file. subTexts holds its '#'-separated segments in file
        /// order, and the sub-text numbers used by lookups index this list.
        /// </summary>
        internal sealed class TextToken
        {
            string tokenName;
            internal List<TextPart> subTexts = new();

            internal TextToken()
            {
            }

            internal string GetTokenName() { return tokenName; }
            internal int GetTokenNameLength()
            {
                return tokenName.Length;
            }

            internal bool SetTokenName(string name)
            {
                // Same rule as TextPart.SetText: an empty name clears the field and returns false.
                if (string.IsNullOrEmpty(name)) { Log2.LogErrorCode(Log2.ErrorKind.IncorrectParameters); ClearTokenName(); return false; }
                tokenName = name;
                return true;
            }

            internal void ClearTokenName()
            {
                tokenName = null;
            }

            ~TextToken()
            {
                ClearTokenName();
                subTexts.Clear();
            }
        }

        /// <summary>
        /// Describes one language file. fileName is the file name without ".txt", displayName comes
        /// from the file's Language= line and flagCode from its FlagCountryCode= line.
        /// </summary>
        internal sealed class LanguageEntry
        {
            string fileName;
            string displayName;
            string flagCode;

            internal LanguageEntry()
            {
            }

            internal string GetFileName() { return fileName; }
            internal string GetDisplayName() { return displayName; }
            internal string GetFlagCode() { return flagCode; }

            internal bool SetFileName(string value)
            {
                if (string.IsNullOrEmpty(value)) { Log2.LogErrorCode(Log2.ErrorKind.IncorrectParameters); fileName = null; return false; }
                fileName = value;
                return true;
            }

            internal bool SetDisplayName(string value)
            {
                if (string.IsNullOrEmpty(value)) { Log2.LogErrorCode(Log2.ErrorKind.IncorrectParameters); displayName = null; return false; }
                displayName = value;
                return true;
            }

            internal bool SetFlagCode(string value)
            {
                if (string.IsNullOrEmpty(value)) { Log2.LogErrorCode(Log2.ErrorKind.IncorrectParameters); flagCode = null; return false; }
                flagCode = value;
                return true;
            }

            ~LanguageEntry()
            {
                Clear();
            }
            private void Clear()
            {
                fileName = null;
                displayName = null;
                flagCode = null;
            }
        }

        /// <summary>
        /// One search path. LoadLanguage reads path + "/" + fileName + ".txt" from each registered
        /// path in order.
        /// </summary>
        internal class LanguageDirectory
        {
            string path;

            internal LanguageDirectory()
            {
            }

            internal string GetPath() { return path; }

            internal bool SetPath(string value)
            {
                if (string.IsNullOrEmpty(value)) { Log2.LogErrorCode(Log2.ErrorKind.IncorrectParameters); ClearPath(); return false; }
                path = value;
                return true;
            }

            internal void ClearPath()
            {
                path = null;
            }

            ~LanguageDirectory()
            {
                ClearPath();
            }
        }

        /// <summary>
        /// Handlers combine into one multicast delegate, so each added handler is called in turn
        /// with the flag code.
        /// </summary>
        public static void AddChangedHandler(LanguageChangedHandler handler)
        {
            languageChanged += handler;
        }

        public static void RemoveChangedHandler(LanguageChangedHandler handler)
        {
            languageChanged -= handler;
        }

        // 'defaultLanguage': the language to start with; English when it is empty.
        public static bool InitializeFromDirectory(string path, string defaultLanguage = "English", bool englishOnly = false)
        {
            // A repeat call is allowed: it logs AlreadySetup and starts over, clearing the
            // language and path lists. Old tokens are left for LoadLanguage to clear.
            if (state != 0)
            {
                Log2.LogErrorCode(Log2.ErrorKind.AlreadySetup);
                state = 0;
            }
            onlyEnglish = englishOnly;
            // -1 means the default has not been found yet; it is replaced after the scan.
            currentLanguage = -1;

            languages.Clear();
            directories.Clear();

            // Make sure the directory exists.
            if (!FileStore.I(path, false))
            {
                // A false result is reported as a missing directory, and Reset returns the class
                // to state 0.
                Log2.LogStep("Languages directory does not exist: " + path); Reset(); return false;
            }
            ArchiveReader reader = new();
            // IsLanguageFile is handed to reader.A along with the path. A false result here or
            // from reader.B aborts the setup through Reset.
            if (!reader.A(path, IsLanguageFile, true))
            {
                Log2.LogStep("dirList.OpenDir() failed");
                Reset(); return false;
            }

            if (!reader.B()) { Reset(); return false; }

            string fileName = null;
            do
            {
                // The loop keeps reading while reader.b() yields text; the first empty result ends
                // it.
                fileName = reader.b();

                if (StringUtil.HasText(fileName))
                {
                    // When restricted, only the English file is used.
                    if (!englishOnly || StringUtil.IsEqualTo(fileName, "English.txt"))
                    {
                        // Create a language object
                        LanguageEntry entry = new();

                        // Filename with extension removed.
                        entry.SetFileName(fileName.Substring(0, fileName.Length - 4));

                        // Set the default language (we will finish the language setup after this loop is done).
                        if (StringUtil.HasText(defaultLanguage) && StringUtil.IsEqualTo(entry.GetFileName(), defaultLanguage))
                        {
                            // The default is matched against the name without extension, so
                            // defaultLanguage "German" matches "German.txt". languages.Count is
                            // the index this entry is about to receive.
                            currentLanguage = languages.Count;
                        }
                        else if (!StringUtil.HasText(defaultLanguage) && StringUtil.IsEqualTo(entry.GetFileName(), "English"))
                        {
                            // When no default is given, English.txt becomes current if it was
                            // scanned.
                            currentLanguage = languages.Count;
                        }

                        languages.Add(entry);
                    }

                }

            } while (StringUtil.HasText(fileName));

            reader.C();
            reader.c();

            // An empty scan leaves nothing to use. So does englishOnly when there is no
            // English.txt.
            if (languages.Count == 0)
            {
                Log2.LogStep("No language files found in directory: " + path);
                Reset();
                return false;
            }

            // The default is not among the files, so the first scanned file is used instead. For
            // example, with defaultLanguage "Dutch" and German.txt scanned first, the result is
            // index 0, German.
            if (currentLanguage < 0)
            {
                if (StringUtil.HasText(defaultLanguage))
                {
                    Log2.LogStep("Could not find default language <" + defaultLanguage + "> - using language 0 <" + languages[0].GetFileName() + ">");
                }
                else
                {
                    Log2.LogStep("Could not find default language - using language 0 <" + languages[0].GetFileName() + ">");
                }

                currentLanguage = 0;
            }

            // Add language file paths
            if (!RegisterLanguagePath(path))
            {
                // The scanned directory becomes search path 0. LoadLanguage fails when no path is
                // registered, so this step has to come before the names pass below.
                Reset(); return false;
            }

            // Read all language names and flags.
            for (int i = 0; i < languages.Count; i++)
            {
                // Names-only pass: it reads Language= and FlagCountryCode= from each file. A file
                // missing either line is only logged, and the missing field stays null on that
                // entry.
                if (!LoadLanguage(i, true))
                {
                    Log2.LogStep("Failed to get language name <" + languages[i].GetFileName() + ">");
                }
            }

            // Done loading all languages information.

            UpdateLanguageId();
            // State 1 now allows AddLanguagePath and CommitLanguage. No full texts are loaded yet.
            state = 1;
            return true;
        }

        public static bool Initialize(string defaultLanguage = "English", bool englishOnly = false)
        {
            // Same setup, scanning the fixed CommonTexts folder under DeviceDetector.AssetsFolder.
            return InitializeFromDirectory(commonTextsPath, defaultLanguage, englishOnly);
        }

        private static bool RegisterLanguagePath(string path)
        {
            // Make sure the directory exists.
            if (!FileStore.I(path, false))
            {
                // Returns false without calling Reset; each caller decides what happens next.
                Log2.LogStep("Languages directory does not exist: " + path); return false;
            }

            // Make sure the path has not already been added.
            for (int i = 0; i < directories.Count; i++)
            {
                // Paths are compared with StringUtil.IsEqualTo, so registering the same string
                // twice returns false. For example, LoadCommonTexts after Initialize returns false
                // because Initialize already registered that folder.
                if (StringUtil.IsEqualTo(directories[i].GetPath(), path))
                {
                    Log2.LogStep("Path already present:" + path); return false;
                }
            }

            // Create path struct.
            LanguageDirectory directory = new();

            if (!directory.SetPath(path)) { return false; }

            directories.Add(directory);

            return true;
        }

        public static bool LoadCommonTexts()
        {
            return AddLanguagePath(commonTextsPath);
        }

        /// <summary>
        /// Adds the CardsTexts folder as a further search path. Its texts are read at
        /// CommitLanguage, after those of the paths registered before it.
        /// </summary>
        public static bool LoadCardTexts()
        {
            return AddLanguagePath(cardsTextsPath);
        }

        public static bool AddLanguagePath(string path)
        {
            // Check that library is in the right state.
            if (state != 1)
            {
                // Paths are accepted only between InitializeFromDirectory and CommitLanguage.
                // Later calls log and return false, and the path is not added.
                Log2.LogNoteR(null); return false;
            }

            if (!RegisterLanguagePath(path)) { return false; }

            return true;
        }

        public static void CommitLanguage()
        {
            // Check that library is in the right state.
            if (state != 1)
            {
                // Valid once, right after setup. A second call finds state 2 and only logs.
                Log2.LogNoteR(null); return;
            }

            // Change the state of the string library.
            state = 2;

            // State must already be 2, because LoadLanguage refuses full parsing in any other
            // state. This call reads texts from every registered path into tokenLists[0].
            LoadLanguage(currentLanguage, false);

            // LogLanguageNotice runs only when the committed language is not index 0.
            if (CurrentLanguageIndex() > 0)
            {
                LogLanguageNotice();
            }

            // Handlers receive the committed language's flag code, which is the FlagCountryCode
            // value read from its file.
            languageChanged?.Invoke(CurrentFlagCode());
        }

        /// <summary>
        /// Returns null for null. It returns the input unchanged when acceptAny is true and
        /// StringUtil.HasText accepts the input. Otherwise it returns "English": ("German", false,
        /// true) gives "English", and ("", false, true) logs "String is empty." and gives
        /// "English".
        /// </summary>
        public static string ValidateLanguage(string language, bool acceptAny, bool logErrors)
        {
            if (language == null)
            {
                if (logErrors)
                {
                    Log2.LogErrorCode(Log2.ErrorKind.IncorrectParameters);
                }

                return null;
            }
            else if (StringUtil.HasText(language) && acceptAny)
            {
                return language;
            }
            else if (StringUtil.IsNullOrEmpty(language) && logErrors)
            {
                Log2.LogTo(Log2.LogDestination.Console, "String is empty.");
            }

            if (language.Equals("English"))
            {
                return language;
            }

            return "English";
        }

        // Accepts only ".txt" files.
        private static bool IsLanguageFile(int index, string fileName, string directory)
        {
            // Check if the string is too short.
            int length = fileName.Length;
            // Four characters or fewer cannot hold both a name and ".txt", so a file named ".txt"
            // alone is rejected.
            if (length <= 4)
            {
                return false;
            }

            // Check that the string ends with ".txt"
            if (!StringUtil.IsEqualTo(fileName.Substring(length - 4), ".txt"))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Maps the current file name to a LanguageId by case-insensitive comparison with fixed
        /// English names, so a file named "GERMAN.txt" gives German.
        /// </summary>
        private static void UpdateLanguageId()
        {
            if (languages.Count == 0)
            {
                Log2.LogStep("No languages"); currentLanguageId = LanguageId.English;
                return;
            }
            // An out-of-range index is corrected to 0 here. Callers therefore run this right after
            // changing currentLanguage.
            if (!(currentLanguage > -1) || currentLanguage >= languages.Count)
            {
                Log2.LogStep("Bad cur lang value " + currentLanguage + " (" + languages.Count + ")"); currentLanguage = 0; currentLanguageId = LanguageId.English;
                return;
            }

            string name = languages[currentLanguage].GetFileName();
            if (StringUtil.IsNullOrEmpty(name))
            {
                Log2.LogStep("No lang name in english."); currentLanguageId = LanguageId.English;
                return;
            }

            if (StringUtil.EqualsIgnoreCase(name, "english")) { currentLanguageId = LanguageId.English; return; }
            else if (StringUtil.EqualsIgnoreCase(name, "german")) { currentLanguageId = LanguageId.German; return; }
            else if (StringUtil.EqualsIgnoreCase(name, "spanish")) { currentLanguageId = LanguageId.Spanish; return; }
            else if (StringUtil.EqualsIgnoreCase(name, "portuguese")) { currentLanguageId = LanguageId.Portuguese; return; }
            else if (StringUtil.EqualsIgnoreCase(name, "french")) { currentLanguageId = LanguageId.French; return; }
            else if (StringUtil.EqualsIgnoreCase(name, "italian")) { currentLanguageId = LanguageId.Italian; return; }
            else if (StringUtil.EqualsIgnoreCase(name, "japanese")) { currentLanguageId = LanguageId.Japanese; return; }
            else if (StringUtil.EqualsIgnoreCase(name, "korean")) { currentLanguageId = LanguageId.Korean; return; }

            // Any other name, such as "Dutch", is logged and counts as English. GetTokenIndex then
            // skips its English fallback for that language.
            Log2.LogStep("Language not fully supported: " + name); currentLanguageId = LanguageId.English;
        }

        /// <summary>
        /// Each Is* test only reads currentLanguageId, which starts as English and changes only in
        /// UpdateLanguageId.
        /// </summary>
        public static bool IsEnglish()
        {
            if (currentLanguageId == LanguageId.English) { return true; }

            return false;
        }

        public static bool IsGerman()
        {
            if (currentLanguageId == LanguageId.German) { return true; }

            return false;
        }

        public static bool IsSpanish()
        {
            if (currentLanguageId == LanguageId.Spanish) { return true; }

            return false;
        }

        public static bool IsPortuguese()
        {
            if (currentLanguageId == LanguageId.Portuguese) { return true; }

            return false;
        }

        public static bool IsFrench()
        {
            if (currentLanguageId == LanguageId.French) { return true; }

            return false;
        }

        public static bool IsItalian()
        {
            if (currentLanguageId == LanguageId.Italian) { return true; }

            return false;
        }

        public static bool IsJapanese()
        {
            if (currentLanguageId == LanguageId.Japanese) { return true; }

            return false;
        }

        public static bool IsKorean()
        {
            if (currentLanguageId == LanguageId.Korean) { return true; }

            return false;
        }

        // Parses the text file for given language.
        // State change.
        // 'namesOnly' only reads the language name and flag code.
        private static bool LoadLanguage(int index, bool namesOnly)
        {
            // Check that library is in the right state.
            if (!namesOnly)
            {
                // Full parsing needs state 2, which CommitLanguage sets. The names-only pass
                // during setup runs before that point.
                if (state != 2)
                {
                    Log2.LogNoteR(null);
                    return false;
                }
            }

            // Ensure paths not empty.
            if (directories.Count < 1)
            {
                // With no registered path there are no files to read. Setup registers the first
                // path through RegisterLanguagePath.
                Log2.LogNoteR(null);
                return false;
            }

            // Check number
            if (index < 0 || index >= languages.Count)
            {
                Log2.LogErrorCode(Log2.ErrorKind.InternalError);
                return false;
            }

            // Remove all unwanted data.
            ClearTokens();


            // Load all paths in order.
            for (int i = 0; i < directories.Count; i++)
            {
                // Only the active list was cleared above. Tokens from each path are then appended
                // in registration order, so when a name appears in two paths, the lookups' linear
                // search finds the earlier path's token.
                string directory = directories[i].GetPath();
                string fileName = languages[index].GetFileName();
                if (StringUtil.HasText(directory) && StringUtil.HasText(fileName))
                {
                    // A file that cannot be read stops the loop and returns false. Tokens already
                    // read from earlier paths stay in the list.
                    if (!ParseLanguageFile(directory + "/" + fileName + ".txt", index, namesOnly))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        // Sets the language data in 'index'.
        // State change.
        private static bool ParseLanguageFile(string filePath, int index, bool namesOnly)
        {
            // If file.c returns false, the failure is logged as an unopened file and nothing is
            // parsed.
            FileStore file = new();

            if (!file.c(filePath, true))
            {
                Log2.LogStep("Could not open file: " + filePath);
                return false;
            }

            if (namesOnly)
            {
                // Only load language name and language code
                bool hasName = false;
                bool hasFlag = false;
                string line = null;
                while ((line = file.C()) != null)
                {
                    int length = line.Length;
                    // Both passes skip empty lines and lines starting with ';' or '['.
                    if (length > 0 && line[0] != ';' && line[0] != '[')
                    {
                        int separator = -1;
                        // Setting i to length stops the scan at the first '=', so any later '='
                        // characters stay in the value.
                        for (int i = 0; i < length; i++)
                        {
                            if (line[i] == '=')
                            {
                                separator = i;
                                i = length;
                            }
                        }

                        // separator > 0 rejects lines with no '=' (separator stays -1) and lines
                        // whose '=' comes first (empty key).
                        if (separator > 0 && length > separator)
                        {
                            // Keys are matched by exact prefix, so "Language = X" written with
                            // spaces is not recognised. The value is everything after the first
                            // '=' with trailing whitespace removed, so "Language=Deutsch\r" gives
                            // "Deutsch".
                            if (line.StartsWith("Language="))
                            {
                                string name = line.Substring(separator + 1);
                                name = name.TrimEnd(lineEndChars);

                                languages[index].SetDisplayName(name);

                                hasName = true;
                            }
                            if (line.StartsWith("FlagCountryCode="))
                            {
                                string flag = line.Substring(separator + 1);
                                flag = flag.TrimEnd(lineEndChars);

                                languages[index].SetFlagCode(flag);

                                hasFlag = true;
                            }

                            // Reading stops once both values are known, so later lines of the file
                            // are never read in this pass.
                            if (hasName && hasFlag)
                            {
                                file.F();
                                return true;
                            }
                        }

                    }
                }

                // If the end is reached without both values, each missing one is logged and false
                // is returned. A value that was found stays on the entry.
                if (!hasName)
                {
                    Log2.LogStep("Could not get language name.");
                }
                if (!hasFlag)
                {
                    Log2.LogStep("No FlagCountryCode entry.");
                }

                file.F();

                return false;
            }

            // Load all data

            string row = null;
            while ((row = file.C()) != null)
            {
                int rowLength = row.Length;
                if (rowLength > 0 && row[0] != ';' && row[0] != '[')
                {
                    int equalsPos = -1;
                    for (int i = 0; i < rowLength; i++)
                    {
                        if (row[i] == '=')
                        {
                            equalsPos = i;
                            i = rowLength;
                        }
                    }

                    // Every accepted row becomes a new token, even when a token with that name
                    // already exists.
                    if (equalsPos > 0 && rowLength > equalsPos)
                    {
                        TextToken token = new();
                        // The name is everything before the first '=' with spaces trimmed, so "
                        // Title =Hi" gives "Title".
                        string part = row.Substring(0, equalsPos).Trim(' ');
                        token.SetTokenName(part);
                        token.subTexts.Clear();

                        int partStart = equalsPos + 1;
                        // pos runs one past the last character so the final segment is closed at
                        // pos == rowLength. Since equalsPos < rowLength, every token gets at least
                        // one segment, which is empty if nothing follows '='.
                        for (int pos = equalsPos + 1; pos <= rowLength; pos++)
                        {
                            // A segment ends at a '#' that has no '#' on either side, so "##"
                            // stays in the text for the unescape step below. For example,
                            // "Greet=Hello#World" splits at index 11 into "Hello" and "World".
                            if (pos == rowLength || (row[pos] == '#' && (pos == rowLength - 1 || row[pos + 1] != '#') && (pos == 0 || row[pos - 1] != '#')))
                            {
                                TextPart textPart = new();

                                int partLength = pos - partStart;

                                string text = "";
                                // head stops just before the separator, so
                                // head.Substring(partStart) is exactly the current segment.
                                string head = row.Substring(0, pos);

                                // A backslash followed by 'n' in the file becomes a real newline,
                                // so the four characters a, \, n, b turn into two lines.
                                if (head.Substring(partStart).Contains("\\n"))
                                {
                                    int count = partLength;
                                    part = head.Substring(partStart);
                                    for (int c = 0; c < count; c++)
                                    {
                                        if (part[c] == '\\' && c + 1 < count && part[c + 1] == 'n') { text += "\n"; partLength--; c++; }
                                        else { text += part[c].ToString(); }
                                    }
                                }
                                else
                                {
                                    text = head.Substring(partStart);
                                }

                                // The next segment starts just after the '#'.
                                partStart = pos + 1;

                                // Only the first "##" becomes "#", so "50##off" gives "50#off".
                                int escape = text.IndexOf("##");
                                if (escape >= 0)
                                {
                                    text = text.Substring(0, escape) + text.Substring(escape + 1);
                                }

                                // Each segment has leading and trailing spaces trimmed, but not
                                // tabs or line ends.
                                textPart.SetText(new LocalizedText(text.Trim(' ')));

                                token.subTexts.Add(textPart);
                            }
                        }

                        // Tokens go to whichever list is active, which is tokenLists[1] during
                        // GetTokenIndex's English load.
                        tokenLists[activeList].Add(token);
                    }
                }
            }

            file.F();

            return true;
        }

        // Don't call this function until after the languages have been set.
        public static bool HasLanguages()
        {
            if (languages.Count >= 1) { return true; }

            return false;
        }

        public static int LanguageCount()
        {
            return languages.Count;
        }

        public static string GetLanguageFileName(int index)
        {
            // These accessors return null for out-of-range indices instead of throwing.
            if (index < 0 || index >= languages.Count) { return null; }

            return languages[index].GetFileName();
        }

        public static string GetLanguageDisplayName(int index)
        {
            if (index < 0 || index >= languages.Count) { return null; }

            return languages[index].GetDisplayName();
        }

        public static string GetLanguageFlagCode(int index)
        {
            if (index < 0 || index >= languages.Count) { return null; }

            return languages[index].GetFlagCode();
        }

        /// <summary>
        /// Decided only by flag code. "UK" gives true; JP, KP, KR and CN give false; any other
        /// code, such as "FR", also gives true.
        /// </summary>
        public static bool IsWesternCountry(int index)
        {
            string flag = GetLanguageFlagCode(index);

            if (StringUtil.IsEqualTo(flag, "UK")) { return true; }
            else if (StringUtil.IsEqualTo(flag, "JP")) { return false; }
            else if (StringUtil.IsEqualTo(flag, "KP")) { return false; }
            else if (StringUtil.IsEqualTo(flag, "KR")) { return false; }
            else if (StringUtil.IsEqualTo(flag, "CN")) { return false; }

            return true;
        }

        public static string CurrentLanguageFileName()
        {
            if (currentLanguage < 0 || currentLanguage >= languages.Count) { return null; }

            return languages[currentLanguage].GetFileName();
        }

        public static string CurrentLanguageDisplayName()
        {
            if (currentLanguage < 0 || currentLanguage >= languages.Count) { return null; }

            return languages[currentLanguage].GetDisplayName();
        }

        public static string CurrentFlagCode()
        {
            // Out of range gives "" here, unlike the null returned by the name accessors. A
            // language whose file had no FlagCountryCode line still gives null.
            if (currentLanguage < 0 || currentLanguage >= languages.Count) { return ""; }

            return languages[currentLanguage].GetFlagCode();
        }

        public static bool CurrentIsWesternCountry()
        {
            return IsWesternCountry(currentLanguage);
        }

        public static int CurrentLanguageIndex()
        {
            // With no languages this logs and returns 0. An out-of-range index is reset to 0 and
            // its LanguageId recomputed, so whenever any language exists the result is a usable
            // index.
            if (languages.Count < 1)
            {
                Log2.LogNoteR(null);
                return 0;
            }

            if (currentLanguage < 0 || currentLanguage >= languages.Count)
            {
                Log2.LogStep("Bad cur lang: " + currentLanguage);
                currentLanguage = 0;
                UpdateLanguageId();
                return 0;
            }

            return currentLanguage;
        }

        public static bool SetLanguage(string language)
        {
            if (languages.Count < 1) { return false; }

            for (int i = 0; i < languages.Count; i++)
            {
                // Names match file names without ".txt", ignoring case. Picking the current
                // language returns true without reparsing and without calling the handlers.
                if (StringUtil.EqualsIgnoreCase(language, languages[i].GetFileName()))
                {
                    if (currentLanguage == i)
                    {
                        return true; // Same.
                    }

                    // Only the active list, tokenLists[0], is emptied; the cached English list
                    // survives the switch.
                    ClearTokens();

                    currentLanguage = i;
                    UpdateLanguageId();
                    // LoadLanguage parses only at state 2. If this runs before CommitLanguage, it
                    // returns false with currentLanguage and its id already changed and no handler
                    // call.
                    if (!LoadLanguage(currentLanguage, false))
                    {
                        return false;
                    }

                    // Handlers are called only after a successful load.
                    languageChanged?.Invoke(CurrentFlagCode());

                    return true;
                }
            }

            Log2.LogStep("Language does not exist: " + language);
            return false;
        }

        /// <summary>
        /// Works like SetLanguage but takes a position in scan order. An out-of-range index is
        /// logged and nothing changes.
        /// </summary>
        public static bool SetLanguageIndex(int index)
        {
            if (index < 0 || index >= languages.Count)
            {
                Log2.LogStep("Bad lang num: " + index);
                return false;
            }

            if (currentLanguage == index)
            {
                return true; // Same
            }

            ClearTokens();

            currentLanguage = index;
            UpdateLanguageId();
            if (!LoadLanguage(currentLanguage, false))
            {
                return false;
            }

            languageChanged?.Invoke(CurrentFlagCode());

            return true;
        }

        // Returns the language for a country code.
        // Returns null in case of failure.
        public static string GetLanguageForCountry(string countryCode)
        {
            if (StringUtil.IsNullOrEmpty(countryCode)) { Log2.LogNoteD(null); return null; }

            // Needs at least one scanned language, but the returned name need not be one of them.
            // Codes are checked in the order English, Spanish, Portuguese, German and then Japan,
            // and the first hit wins, so "GQ", which is in both the Spanish and Portuguese lists,
            // gives "Spanish". Unmatched codes such as "FR" give null.
            if (languages.Count < 1) { return null; }

            // English language countries
            foreach (string code in new string[] { "US", "GB", "UK", "IE", "CA", "AU", "NZ", "AG", "BS", "BZ", "DM", "GD", "GY", "JM", "KN", "LC", "VC", "TT" })
            {
                if (StringUtil.IsEqualTo(countryCode, code)) { return "English"; }
            }

            // Spanish language countries
            foreach (string code in new string[] { "ES", "AR", "BO", "CL", "CO", "CR", "CU", "EC", "DO", "GT", "GQ", "HN", "MX", "NI", "PA", "PE", "PR", "PY", "SV", "UY", "VE" })
            {
                if (StringUtil.IsEqualTo(countryCode, code)) { return "Spanish"; }
            }

            // Portuguese language countries
            foreach (string code in new string[] { "BR", "MZ", "AO", "PT", "GW", "TL", "GQ", "MO", "CV", "ST" })
            {
                if (StringUtil.IsEqualTo(countryCode, code)) { return "Portuguese"; }
            }

            // German language countries
            foreach (string code in new string[] { "DE", "AT", "LI", "CH" })
            {
                if (StringUtil.IsEqualTo(countryCode, code)) { return "German"; }
            }

            // Japanese
            if (StringUtil.IsEqualTo(countryCode, "JP")) { return "Japanese"; }

            Log2.LogHint("No language for country code: " + countryCode);

            return null;
        }

        // Checks that the text exists.
        public static bool HasToken(string token)
        {
            return HasTokenSubText(token, 0);
        }
        /// <summary>
        /// Searches only the active list, with no English fallback. A token whose sub-text number
        /// is out of range counts as missing.
        /// </summary>
        public static bool HasTokenSubText(string token, int subText)
        {
            if (languages.Count < 1)
            {
                return false;
            }

            if (GetTokenIndex(token, subText, false) >= 0) { return true; }

            return false;
        }

        // Use this function if the text is the only text with that token.
        public static LocalizedText GetTokenText(string token)
        {
            // Sub text 0 is the whole value when the row has no '#'.
            return GetSubText(token, 0);
        }
        public static LocalizedText GetTokenEntry(string token)
        {
            return GetTokenText(token);
        }
        // Get custom text.
        public static LocalizedText GetSubText(string token, int subText)
        {
            // loadEnglish is true here, so a token missing from the current language may be
            // fetched from English and copied into it. GetTokenIndex has already range-checked the
            // sub-text number used below.
            int index = GetTokenIndex(token, subText, true);
            if (index < 0)
            {
                Log2.LogStep("Token not found: " + token + ":" + subText);
                return null;
            }

            return tokenLists[activeList][index].subTexts[subText].GetText();
        }
        public static LocalizedText FindSubText(string token, int subText)
        {
            return GetSubText(token, subText);
        }

        // Use this function if the text is the only text with that token.
        // Returns the token's text, or 'fallback' when there is none.
        public static LocalizedText GetTextOrDefault(string token, string fallback, bool loadEnglish = false)
        {
            // With no scanned language, the fallback is wrapped and returned without any search.
            // The English fallback runs only when loadEnglish is true.
            if (!HasLanguages()) { return new LocalizedText(fallback); }

            int index = GetTokenIndex(token, 0, loadEnglish);
            if (index < 0)
            {
                return new LocalizedText(fallback);
            }

            return tokenLists[activeList][index].subTexts[0].GetText();
        }

        // Returns the sub text of the token, or 'fallback' when there is none.
        public static LocalizedText GetSubTextOrDefault(string token, int subText, string fallback, bool loadEnglish = false)
        {
            if (!HasLanguages()) { return new LocalizedText(fallback); }

            // A token that exists but lacks this sub text also yields the fallback, because
            // GetTokenIndex returns -1 for it.
            int index = GetTokenIndex(token, subText, loadEnglish);
            if (index < 0)
            {
                return new LocalizedText(fallback);
            }
            return tokenLists[activeList][index].subTexts[subText].GetText();
        }
        public static LocalizedText FindTextOrDefault(string token, string fallback, bool loadEnglish = false)
        {
            return GetTextOrDefault(token, fallback, loadEnglish);
        }
        public static LocalizedText FindSubTextOrDefault(string token, int subText, string fallback, bool loadEnglish = false)
        {
            return GetSubTextOrDefault(token, subText, fallback, loadEnglish);
        }

        public static LocalizedText GetTokenByIndex(int index)
        {
            return GetSubTextByIndex(index, 0);
        }
        public static LocalizedText GetTokenEntryByIndex(int index)
        {
            return GetTokenByIndex(index);
        }
        // This function should not used (much).
        public static LocalizedText GetSubTextByIndex(int index, int subText)
        {
            // Indices are positions in the active list. That list is rebuilt on every language
            // load, and English copies are added at its end.
            if (index < 0 || index >= tokenLists[activeList].Count)
            {
                Log2.LogStep("Token " + index + " does not exist");
                return null;
            }

            TextToken token = tokenLists[activeList][index];
            if (subText < 0 || subText >= token.subTexts.Count)
            {
                Log2.LogStep("Sub text num " + subText + " does not exist in token " + token.GetTokenName());
                return null;
            }

            return token.subTexts[subText].GetText();
        }
        public static LocalizedText FindSubTextByIndex(int index, int subText)
        {
            return GetSubTextByIndex(index, subText);
        }

        // Use this function if you are only using one parameter.
        public static string FormatText(string token, string first)
        {
            return FormatText(token, first, (string)null, (string)null);
        }
        // Two parameters.
        public static string FormatText(string token, string first, string second)
        {
            return FormatText(token, first, second, (string)null);
        }
        /* Replaces %1, %2 and %3 in the token's text; %% gives a single %. */
        public static string FormatText(string token, string first, string second, string third)
        {
            // The token name and the first value are required. second and third may be null, in
            // which case %2 and %3 stay in the text as written.
            if (StringUtil.IsNullOrEmpty(token) || StringUtil.IsNullOrEmpty(first))
            {
                Log2.LogErrorCode(Log2.ErrorKind.IncorrectParameters); return null;
            }

            // Looked up through GetTokenText, so the English fallback applies.
            LocalizedText text = GetTokenText(token);
            if (TextExtensions.IsEmpty(text))
            {
                return null;
            }

            int length = text.Value.Length;

            string result = "";

            bool firstDone = false;
            bool secondDone = false;
            bool thirdDone = false;

            // Each placeholder is replaced at its first occurrence only; later copies stay as
            // written. For example, "%1 has %2%%" with "Ann" and "5" gives "Ann has 5%".
            for (int i = 0; i < length; i++)
            {
                if (i < length - 1)
                {
                    if (!firstDone && text.Value[i] == '%' && text.Value[i + 1] == '1')
                    {
                        result += first;

                        firstDone = true;

                        // i++ skips the placeholder's digit.
                        i++;
                    }
                    else if (second != null && !secondDone && text.Value[i] == '%' && text.Value[i + 1] == '2')
                    {
                        result += second;

                        secondDone = true;

                        i++;
                    }
                    else if (third != null && !thirdDone && text.Value[i] == '%' && text.Value[i + 1] == '3')
                    {
                        result += third;

                        thirdDone = true;

                        i++;
                    }
                    else if (text.Value[i] == '%' && text.Value[i + 1] == '%')
                    {
                        // Writes one '%' and skips the second, so "%%" yields "%".
                        result += text.Value[i].ToString();
                        i++;
                    }
                    else
                    {
                        result += text.Value[i].ToString();
                    }
                }
                else
                {
                    // The last character cannot start a placeholder, so it is copied unchanged.
                    result += text.Value[i].ToString();
                }
            }

            return result;
        }

        public static int TokenCount()
        {
            // Counts the active list, including English tokens copied in by fallback lookups.
            return tokenLists[activeList].Count;
        }

        public static string GetTokenNameAt(int index)
        {
            // Returns "" when there is no valid current language, so any search done through this
            // accessor matches nothing before setup.
            if (currentLanguage < 0 || currentLanguage >= languages.Count)
            {
                return "";
            }

            if (index < 0 || index >= tokenLists[activeList].Count)
            {
                return "";
            }

            return tokenLists[activeList][index].GetTokenName();
        }

        public static string GetTokenFirstText(int index)
        {
            if (currentLanguage < 0 || currentLanguage >= languages.Count) { return null; }

            if (index < 0 || index >= tokenLists[activeList].Count)
            {
                return null;
            }
            // subTexts[0] exists for every parsed or copied token. The ?. yields null when that
            // part's text was cleared.
            return tokenLists[activeList][index].subTexts[0].GetText()?.Value;
        }

        public static int GetTokenIndex(string token, bool loadEnglish = true)
        {
            return GetTokenIndex(token, 0, loadEnglish);
        }

        // Returns the index of a custom text.
        public static int GetTokenIndex(string token, int subText, bool loadEnglish = true)
        {
            // Check that the library is in the right state.
            if (!HasLanguages()) { Log2.LogNoteR(null); return -1; }

            if (StringUtil.IsNullOrEmpty(token)) { Log2.LogStep("Invalid token name"); return -1; }

            // Linear search for the correct custom text item.
            for (int count = tokenLists[activeList].Count, i = 0; i < count; i++)
            {
                // string.Equals makes the match case-sensitive, and the first token with the name
                // wins.
                if (token.Equals(tokenLists[activeList][i].GetTokenName()))
                {
                    // A found token without enough sub texts returns -1 at once, without trying
                    // English.
                    if (subText < 0 || subText >= tokenLists[activeList][i].subTexts.Count)
                    {
                        Log2.LogStep("Invalid sub text num " + subText + " for token " + token);
                        return -1;
                    }
                    return i;
                }
            }

            if (!loadEnglish) { return -1; }

            // Custom text not found. (Try the English texts.)
            if (!IsEnglish() && activeList == 0 && currentLanguage > 0)
            {
                // Load english texts

                if (tokenLists[1].Count == 0)
                {
                    // The fallback runs only when the current language is not index 0 and maps to
                    // a non-English id. The "English" list is whatever file has index 0. It is
                    // loaded while tokenLists[1] is empty by pointing activeList and
                    // currentLanguage at it for the LoadLanguage call and then restoring both. At
                    // state 1 LoadLanguage loads nothing, so the lookup ends in "No english
                    // texts".
                    Log2.LogSuccess("Loading english texts");
                    activeList = 1;

                    int savedLanguage = currentLanguage;
                    currentLanguage = 0;
                    LoadLanguage(currentLanguage, false);
                    currentLanguage = savedLanguage;

                    activeList = 0;
                }

                // Check if still empty
                if (tokenLists[1].Count == 0) { Log2.LogStep("No english texts."); return -1; }

                // Try english texts
                activeList = 1;

                // With activeList at 1, this call searches only the English list. The fallback
                // condition requires activeList 0, so the call cannot recurse further.
                int englishIndex = GetTokenIndex(token, subText, true);

                activeList = 0;

                // Check if it worked
                if (englishIndex >= 0)
                {
                    // Copy token to custom texts.

                    // Copy everything
                    TextToken source = tokenLists[1][englishIndex];

                    // A new token with new parts, holding the texts returned by GetText(), is
                    // appended to tokenLists[0]. The next lookup finds it there directly, and the
                    // returned index is its position at the end of that list.
                    TextToken copy = new();

                    string name = source.GetTokenName();
                    copy.SetTokenName(name);

                    for (int i = 0; i < source.subTexts.Count; i++)
                    {
                        TextPart sourcePart = source.subTexts[i];

                        TextPart copyPart = new();
                        copyPart.SetText(sourcePart.GetText());

                        copy.subTexts.Add(copyPart);
                    }

                    tokenLists[0].Add(copy);
                    return tokenLists[0].Count - 1;
                }
            }

            Log2.LogStep("Token not found: " + token);
            return -1;
        }

        // Returns the index of a custom text.
        // Out param sub text count.
        public static int FindTokenIndex(string token, out int subTextCount)
        {
            // Unlike GetTokenIndex, this never falls back to English and reports the sub-text
            // count instead of checking a sub-text number. subTextCount stays 0 when nothing is
            // found.
            subTextCount = 0;

            if (StringUtil.IsNullOrEmpty(token)) { Log2.LogStep("Invalid token"); return -1; }

            // Linear search for the correct custom text item.
            for (int count = tokenLists[activeList].Count, i = 0; i < count; i++)
            {
                if (token.Equals(GetTokenNameAt(i)))
                {
                    subTextCount = tokenLists[activeList][i].subTexts.Count;
                    return i;
                }
            }

            Log2.LogStep("Could not find token: " + token);
            return -1;
        }
        // String row token
        public static int FindTokenIndex(string token)
        {
            return FindTokenIndex(token, out int subTextCount);
        }

        // Compares the texts exactly first, then by their start.
        // Returns token index if success.
        public static int FindTextIndex(string text, bool exactOnly, bool logMissing = false, int startIndex = 0)
        {
            if (StringUtil.IsNullOrEmpty(text)) { Log2.LogErrorCode(Log2.ErrorKind.IncorrectParameters); return -1; }

            // Texts are compared with each token's first sub text, starting at startIndex. An
            // exact match anywhere beats a StartsWithText match earlier in the list.
            int count = TokenCount();

            // Scan through all text tokens and compare the text to that token.
            for (int i = startIndex; i < count; i++)
            {
                if (TextExtensions.EqualsText(GetTokenEntry(GetTokenNameAt(i)), text))
                {
                    return i;
                }
            }

            if (exactOnly)
            {
                if (logMissing) { Log2.LogStep("Text not found: " + text); }
                return -1;
            }

            for (int i = startIndex; i < count; i++)
            {
                if (TextExtensions.StartsWithText(GetTokenEntry(GetTokenNameAt(i)), text))
                {
                    return i;
                }
            }

            if (logMissing) { Log2.LogStep("Text not found: " + text); }
            return -1;
        }

        // If the token already exists, its index is returned.
        // Otherwise the token is appended to the English text file and the texts are parsed again.
        // Returns token index if success.
        public static int AddToken(string token, string value)
        {
            if (StringUtil.IsNullOrEmpty(token)) { Log2.LogNoteD(null); return -1; }

            // An existing name returns its index without touching any file.
            for (int i = 0; i < TokenCount(); i++)
            {
                if (StringUtil.IsEqualTo(GetTokenNameAt(i), token))
                {
                    return i;
                }
            }

            // Write the token to the english text file.
            if (directories.Count < 1) { Log2.LogNoteR(null); return -1; }

            // Only the entry named english, compared case-insensitively, is written, and only in
            // the first search path. The row is "token=value", or the bare token when value has no
            // text. It is handed to file.C after file.a and file.b both succeed.
            for (int i = 0; i < languages.Count; i++)
            {
                string fileName = languages[i].GetFileName();
                string directory = directories[0].GetPath();

                if (StringUtil.HasText(directory) && StringUtil.HasText(fileName) && StringUtil.EqualsIgnoreCase(fileName, "english"))
                {
                    string line = directory + "/" + fileName + ".txt";

                    FileStore file = new();
                    if (file.a(line) && file.b())
                    {
                        if (StringUtil.HasText(value))
                        {
                            line = token + "=" + value;
                        }
                        else
                        {
                            line = token;
                        }
                        if (!file.C(line))
                        {
                            Log2.LogStep("Could not append to file");
                        }
                        file.F();
                    }
                    else
                    {
                        file.F();

                        Log2.LogStep("Could not open file: " + line);
                    }
                }
            }

            // Synchronise tokens
            // Parse the text file again. Not ideal, but it will work.
            if (!LoadLanguage(currentLanguage, false))
            {
                Log2.LogStep("Failed parsing language: " + languages[currentLanguage].GetFileName());
            }

            // Check that the token now exists.
            for (int i = 0; i < TokenCount(); i++)
            {
                // The token is found only if the reparsed current-language files now contain it.
                if (StringUtil.IsEqualTo(GetTokenNameAt(i), token))
                {
                    return i;
                }
            }

            Log2.LogStep("Error adding token");
            return -1;
        }

        private static void LogLanguageNotice()
        {
            Log2.LogNoteW(null);
        }

        /* You should not call this one yourself. */
        // Frees all custom texts.
        private static void ClearTokens(List<TextToken> tokens = null)
        {
            // Defaults to the active list. Reset passes each list explicitly so that both are
            // emptied.
            if (tokens == null)
            {
                tokens = tokenLists[activeList];
            }

            if (tokens.Count == 0)
            {
                return;
            }

            // Clear custom texts
            for (int i = 0; i < tokens.Count; i++)
            {
                TextToken token = tokens[i];

                token.ClearTokenName();

                if (token.subTexts.Count > 0)
                {
                    for (int j = 0; j < token.subTexts.Count; j++)
                    {
                        token.subTexts[j].ClearText();
                    }
                    token.subTexts.Clear();
                }
            }

            tokens.Clear();
        }

        public static void Reset()
        {
            // Empties both token lists, the languages and the paths, and returns state to 0.
            // Registered handlers and currentLanguage are kept.
            ClearTokens(tokenLists[1]);
            ClearTokens(tokenLists[0]);

            languages.Clear();

            if (directories.Count > 0)
            {
                // Clear paths
                for (int i = 0; i < directories.Count; i++)
                {
                    directories[i].ClearPath();
                }
                directories.Clear();
            }

            state = 0;
        }
    

        // Names the callers use
        public static bool A(string path, string defaultLanguage, bool englishOnly) => InitializeFromDirectory(path, defaultLanguage, englishOnly);
        /// <summary>
        /// Each member below forwards to the method it names, with no further checks.
        /// </summary>
        public static bool A() => LoadCommonTexts();
        public static bool a() => LoadCardTexts();
        public static void B() => CommitLanguage();
        public static int g() => LanguageCount();
        public static void k() => Reset();
        public static bool B(string language) => SetLanguage(language);
        public static bool SetLanguage(int index) => SetLanguageIndex(index);
        public static string CurrentLanguageName() => CurrentLanguageFileName();
        public static string CurrentLanguageCode() => CurrentFlagCode();
        public static string GetLanguageName(int index) => GetLanguageFileName(index);
        public static string GetLanguageCode(int index) => GetLanguageFlagCode(index);
        /// <summary>
        /// True when the file's Language= line was read during setup.
        /// </summary>
        public static bool HasNativeName(int index) => !string.IsNullOrEmpty(GetLanguageDisplayName(index));
        public static string GetNativeName(int index) => GetLanguageDisplayName(index);
        public static string LanguageNameForCountry(string countryCode) => GetLanguageForCountry(countryCode);
        /// <summary>
        /// Looks for a .NET neutral culture whose EnglishName equals the current file name. For
        /// example, a file named "Arabic" matches the neutral Arabic culture and gives true; when
        /// no culture matches, the result is false.
        /// </summary>
        public static bool IsRightToLeft() => System.Array.Find(System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.NeutralCultures), c => c.EnglishName == CurrentLanguageFileName())?.TextInfo.IsRightToLeft == true;
        public static bool Has(string token) => HasToken(token);
        public static bool HasKey(string token) => HasToken(token);
        public static LocalizedText D(string token) => GetTokenText(token);
        public static LocalizedText Get(string token) => GetTokenText(token);
        public static LocalizedText GetText(string token) => GetTokenText(token);
        public static LocalizedText Find(string token) => GetTokenText(token);
        public static LocalizedText B(string token, int subText) => GetSubText(token, subText);
        public static LocalizedText GetListItem(string token, int subText) => GetSubText(token, subText);
        public static LocalizedText B(string token, string fallback, bool loadEnglish) => GetTextOrDefault(token, fallback, loadEnglish);
        public static LocalizedText Get(string token, string fallback, bool loadEnglish) => GetTextOrDefault(token, fallback, loadEnglish);
        public static LocalizedText GetOrDefault(string token, string fallback, bool loadEnglish) => GetTextOrDefault(token, fallback, loadEnglish);
        public static LocalizedText Lookup(string token, string fallback, bool loadEnglish) => GetTextOrDefault(token, fallback, loadEnglish);
        public static LocalizedText Get(string token, int subText, string fallback, bool loadEnglish) => GetSubTextOrDefault(token, subText, fallback, loadEnglish);
        public static LocalizedText D(int index) => GetTokenByIndex(index);
        public static LocalizedText a(int index, int subText) => GetSubTextByIndex(index, subText);
        public static LocalizedText GetEntry(int index, int subText) => GetSubTextByIndex(index, subText);
        public static LocalizedText GetListText(int index, int subText) => GetSubTextByIndex(index, subText);
        public static LocalizedText GetChoiceText(int index, int subText) => GetSubTextByIndex(index, subText);
        public static string A(string token, string first) => FormatText(token, first);
        public static string Format(string token, string first) => FormatText(token, first);
        public static string GetFormatted(string token, string first) => FormatText(token, first);
    }
}
