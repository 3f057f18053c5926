namespace App.Core
{
    using System;

    using Utilities;

    /// <summary>Provides more functionality for file/folder paths.</summary>
    public static class FontPathResolver
    {
        /// <summary>Removes both \ and / as the final characters.</summary>
        /// <param name="path">The base path.</param>
        /// <returns>The path, without a divider on the end.</returns>
        public static string TrimTrailingSlashes(string path)
        {
            // Backslashes are stripped first, then slashes, so "a/\" becomes "a" but "a\/" becomes
            // "a\". Null comes back as null.
            if (path == null) return path;
            return path.TrimEnd('\\').TrimEnd('/');
        }

        /// <summary>Replaces '\' with '/'.</summary>
        /// <param name="path">The base path.</param>
        /// <returns>The path, with only '/' dividers.</returns>
        public static string NormalizeSlashes(string path)
        {
            if (path == null) return path;
            return path.Replace('\\', '/');
        }

        /// <summary>Replaces the '\' dividers, and removes it from the end as well.</summary>
        /// <param name="path">The base path.</param>
        /// <returns>The path, with only '/' dividers, and no divider at the end.</returns>
        public static string NormalizeAndTrimEnd(string path)
        {
            // Normalising before trimming removes trailing backslashes too, so "fonts\" becomes
            // "fonts".
            if (path == null) return path;
            return NormalizeSlashes(path).TrimEnd('/');
        }

        /// <summary>Replaces the '\' dividers, and removes it from the start and end as well.</summary>
        /// <param name="path">The base path.</param>
        /// <returns>The path, with only '/' dividers, and no divider at the start or end.</returns>
        public static string NormalizeAndTrim(string path)
        {
            if (path == null) return path;
            // Leading dividers go as well, so "/fonts/" becomes "fonts".
            return NormalizeSlashes(path).Trim('/');
        }

        /// <summary>Gets the path, which ends before the last '/' or '\'.</summary>
        /// <param name="path">The base path, which must have at least 1 divider in it.</param>
        /// <param name="warnIfNotFound">If true, warns on not finding a '/'.</param>
        /// <returns>Null or empty string on error.</returns>
        public static string GetDirectoryName(string path, bool warnIfNotFound = true)
        {
            if (path == null || StringUtil.A(path))
            {
                if (warnIfNotFound) Log2.LogStep("No path.");
                return null;
            }

            // After trimming, "a/b/" is treated like "a/b" and yields "a". A path made only of
            // dividers is left with nothing, which the next check handles.
            path = NormalizeAndTrimEnd(path);
            if (StringUtil.A(path))
            {
                if (warnIfNotFound) Log2.LogStep("No path.");
                return null;
            }

            int di = LastSlashIndex(path);
            if (di < 0)
            {
                if (warnIfNotFound) Log2.LogStep("No path, only filename.");
                return null;
            }

            // A divider at index 0 means the parent is the root.
            if (di == 0) return "/"; // Just "/example.txt".
            else if (di == path.Length - 1) return path.Substring(path.Length - 1); // Just "example.txt/".
            
            // "fonts/ui/title.png" gives "fonts/ui".
            return path.Substring(0, di);
        }

        /// <summary>Gets the extension at the END of the fileName.</summary>
        /// <param name="fileName">The base path, which must have at least 1 divider in it.</param>
        /// <param name="warnIfNotFound">If true, warns on not finding a '.', after the last '/' or '\'.</param>
        /// <returns>Null or empty string on error.</returns>
        public static string GetExtension(string fileName, bool warnIfNotFound = true)
        {
            // This log ignores warnIfNotFound. Only the missing-extension log below honours it.
            if (fileName == null || StringUtil.A(fileName))
            {
                Log2.LogStep("No fileName.");
                return null;
            }

            // The dot search stops at the last divider, so dots in folder names never count:
            // "v1.2/readme" has no extension.
            int warnug = LastSlashIndex(fileName);
            // With no divider, the whole name is searched.
            if (warnug < 0) warnug = 0;

            int di = -1;
            int len = fileName.Length;
            if (len > warnug)
            {
                for (int i = len - 1; i >= warnug; i--)
                {
                    if (fileName[i] == '.')
                    {
                        di = i;
                        // Setting i to -1 ends the loop at the last dot, so "deck.tar.gz" gives
                        // "gz".
                        i = -1;
                    }
                }
            }

            // A dot at index 0 (".hidden") or at the very end ("name.") counts as no extension. A
            // dot right after a divider, as in "a/.b", still yields "b".
            if (di <= 0 || di >= len - 1)
            {
                if (warnIfNotFound) Log2.LogStep("No extension found: " + fileName);
                return null;
            }

            // The returned extension has no dot: "card.png" gives "png".
            return fileName.Substring(di + 1);
        }

        /// <summary>Gets wether the file is the extension given.</summary>
        /// <param name="fileName">The base path, which must have at least 1 divider in it.</param>
        /// <param name="extension">The extension we are looking for.</param>
        /// <param name="ignoreCase">If true, the case is ignored.</param>
        /// <param name="warnIfNotFound">If true, warns on not finding a '.', after the last '/' or '\'.</param>
        /// <returns>False on not found or error.</returns>
        public static bool ExtensionMatches(string fileName, string extension, bool ignoreCase = true, bool warnIfNotFound = true)
        {
            if (StringUtil.A(fileName) || StringUtil.A(extension))
            {
                Log2.LogNoteD(null);
                return false;
            }

            // The extension is compared without its dot, so "png" is the form that lines up with
            // "card.png".
            string check = GetExtension(fileName, warnIfNotFound);
            if (check == null) return false;

            if (ignoreCase) return StringUtil.A(check, extension);
            return StringUtil.B(check, extension);
        }

        /// <summary>Gets the fileName, which starts after the last '/' or '\'.</summary>
        /// <param name="path">The base path, which must contain a '/'.</param>
        /// <returns>Null or empty string on error.</returns>
        public static string GetFileName(string path)
        {
            if (path == null || StringUtil.A(path))
            {
                Log2.LogStep("No fileName.");
                return null;
            }

            int vg = LastSlashIndex(path);
            // With no divider the input comes back whole. A trailing divider gives an empty string
            // rather than null.
            if (vg < 0) return path; // No dividers.
            if (vg == path.Length - 1)
            {
                Log2.LogStep("No fileName in: " + path);
                return "";
            }

            return path.Substring(vg + 1);
        }

        /// <summary>Gets the filename, which ends with the extension.</summary>
        /// <param name="fileName">The base fileName, which can contain some path.</param>
        /// <param name="warnIfNoDot">If true, returns the fileName as it is if there is no dot.</param>
        /// <returns>Null or empty string on error.</returns>
        public static string RemoveExtension(string fileName, bool warnIfNoDot = false)
        {
            if (fileName == null || StringUtil.A(fileName))
            {
                Log2.LogStep("No fileName.");
                return null;
            }

            int vg = LastDotIndex(fileName);
            // A leading or trailing dot means no extension, the same rule as GetExtension.
            if (vg <= 0 || vg >= fileName.Length - 1 || vg < LastSlashIndex(fileName))
            {
                // When warnIfNoDot is true, the input comes back unchanged and nothing is logged.
                if (warnIfNoDot) return fileName;
                Log2.LogStep("No extension in [ [" + fileName + " ]].");
                return null;
            }

            return fileName.Substring(0, vg);
        }

        /// <summary>Gets the filename, which ends before the extension.</summary>
        /// <param name="path">The base path, which can contain some folder path.</param>
        /// <returns>Null or empty string on error.</returns>
        public static string GetFileNameWithoutExtension(string path)
        {
            // The extension goes first, then the folders: "fonts/title.ttf" gives "title". With
            // the default flag, a name without a dot yields null.
            return GetFileName(RemoveExtension(path));
        }

        /// <summary>Gets the subFolder, which ends before the '/' or '\' at the end.</summary>
        /// <param name="path">The base path, which must contain a '/' or '\'.</param>
        /// <returns>Null or empty string on error.</returns>
        public static string GetLastSegment(string path)
        {
            if (path == null || StringUtil.A(path))
            {
                Log2.LogStep("No path.");
                return null;
            }

            int vg = LastSlashIndex(path);
            if (vg < 0)
            {
                Log2.LogStep("No sub folder found.");
                return null;
            }

            // A trailing divider gives null here, where GetBaseName would drop it instead.
            if (vg == path.Length - 1)
            {
                Log2.LogStep("No subfolder after last divider in: " + path);
                return null;
            }

            return path.Substring(vg + 1);
        }

        /// <summary>Gets the path, which just ends before the last '/' or '\'.</summary>
        /// <param name="path">The base path, which must contain a '/' or '\'.</param>
        /// <param name="warnIfNotFound">If true, warns on not finding a '/'.</param>
        /// <returns>Null or empty string on error.</returns>
        public static string GetBaseName(string path, bool warnIfNotFound = true)
        {
            if (path == null || StringUtil.A(path))
            {
                if (warnIfNotFound) Log2.LogStep("No path.");
                return null;
            }

            int vg = LastSlashIndex(path);
            // No divider returns the input whole.
            if (vg < 0) return path;
            // Only the trailing divider is dropped, so "a/b/" gives "a/b", not "b".
            if (vg == path.Length - 1)
            {
                // 'C/' -> 'C'
                return path.Substring(0, path.Length - 1);
            }

            // 'C/B' -> 'B'
            return path.Substring(vg + 1);
        }

        /// <summary>Gets the path, which is before the last subfolder.</summary>
        /// <param name="path">The base path, which must contain a '/' or '\'.</param>
        /// <returns>Null or empty string on error.</returns>
        public static string GetParentFolder(string path)
        {
            if (path == null || StringUtil.A(path))
            {
                Log2.LogStep("No path.");
                return null;
            }

            // A trailing divider, or a path with no divider, makes this null, and so the result
            // null.
            string sub = GetLastSegment(path);
            if (StringUtil.A(sub)) return null;

            if (!path.EndsWith("/" + sub, StringComparison.OrdinalIgnoreCase) && !path.EndsWith("\\" + sub, StringComparison.OrdinalIgnoreCase))
            {
                Log2.LogStep("Path problem: " + path + " (" + sub + ")");
                return null;
            }
            
            // Removes the last segment plus the divider before it: "a/b/c" gives "a/b". "/c"
            // leaves nothing and returns null.
            path = path.Substring(0, path.Length - sub.Length - 1);
            if (path.Length == 0)
            {
                Log2.LogStep("No root in path: " + path);
                return null;
            }

            return path;
        }

        /// <summary>Gets the index of the last divider (\ or /).</summary>
        /// <param name="fileOrFolderPath">The full path (or filename.ext).</param>
        /// <param name="logErrorIfNoneFound">If true, logs errors if no divider is found.</param>
        /// <returns>-1 on error or not found.</returns>
        private static int LastSlashIndex(string fileOrFolderPath, bool logErrorIfNoneFound = false)
        {
            if (fileOrFolderPath == null || StringUtil.A(fileOrFolderPath))
            {
                Log2.LogStep("No path.");
                return -1;
            }

            // Scans from the end and accepts either divider, so the mixed "a\b/c" gives index 3.
            for (int i = fileOrFolderPath.Length - 1; i >= 0; i--)
            {
                if (fileOrFolderPath[i] == '/' || fileOrFolderPath[i] == '\\') return i;
            }

            if (logErrorIfNoneFound) Log2.LogStep("No slash found in: " + fileOrFolderPath);                
            return -1;
        }

        /// <summary>Gets the index of the last dot.</summary>
        /// <param name="path">The base path / filename.</param>
        /// <param name="logErrorIfNoneFound">If true, logs errors if the '.' is not found.</param>
        /// <returns>-1 on error or not found.</returns>
        private static int LastDotIndex(string path, bool logErrorIfNoneFound = false)
        {
            if (path == null || StringUtil.A(path))
            {
                Log2.LogStep("No path.");
                return -1;
            }

            // Returns the last dot anywhere in the string. Nothing here looks at dividers.
            for (int i = path.Length - 1; i >= 0; i--)
            {
                if (path[i] == '.') return i;
            }

            if (logErrorIfNoneFound) Log2.LogStep("No dot found in: " + path);                
            return -1;
        }

        /// <summary>Combines 2 file or folder names.</summary>
        /// <param name="oldFileOrFolder">The file, or folder.</param>
        /// <param name="newFileOrFolder">The file, or folder.</param>
        /// <param name="tryToCreateIfBase">If true, tries to create the base root, if the base is already a folder.</param>
        /// <param name="tryToCreateIfNew">If true, tries to create the new folder, if the new path points to a folder.</param>
        /// <returns>The file or folder.</returns>
        public static string CombinePath(string oldFileOrFolder, string newFileOrFolder, bool tryToCreateIfBase = false, bool tryToCreateIfNew = false)
        {
            if (StringUtil.A(oldFileOrFolder) || StringUtil.A(newFileOrFolder))
            {
                Log2.LogNoteD(null);
                return null;
            }

            // The create step runs on the base as given, before it is normalised. A false result
            // returns null before any joining.
            if (tryToCreateIfBase && !FileStore.I(oldFileOrFolder, true)) return null;
            oldFileOrFolder = NormalizeAndTrimEnd(oldFileOrFolder);
            // Only the base is normalised, and newFileOrFolder is appended unchanged. "fonts\"
            // plus "title.ttf" gives "fonts/title.ttf".
            string fi = oldFileOrFolder + "/" + newFileOrFolder;
            if (tryToCreateIfNew && !FileStore.h(fi, true)) return null;
            return fi;
        }

        /// <summary>Combines 3 file or folder names.</summary>
        /// <param name="folder1">The base folder.</param>
        /// <param name="folder2">The sub folder in folder1.</param>
        /// <param name="last">The upper root, or a filename.</param>
        /// <param name="tryToCreateFirst">If true, attempts to create the first folders if they don't exist.</param>
        /// <param name="tryToCreateLast">If true, attempts to create the last path if it doesn't exist.</param>
        /// <returns>The file, or folder path.</returns>
        public static string CombinePaths(string folder1, string folder2, string last, bool tryToCreateFirst = false, bool tryToCreateLast = false)
        {
            if (StringUtil.A(folder1) || StringUtil.A(folder2) || StringUtil.A(last))
            {
                Log2.LogNoteD(null);
                return null;
            }

            // tryToCreateFirst guards two steps: folder1 alone, then folder1 joined with folder2.
            if (tryToCreateFirst && !FileStore.I(folder1, true)) return null;
            folder1 = NormalizeAndTrimEnd(folder1);
            string fi = folder1 + "/" + folder2;
            if (tryToCreateFirst && !FileStore.I(fi, true)) return null;
            // A trailing divider on folder2 is trimmed here, so "x\", "y/" and "z.png" give
            // "x/y/z.png".
            fi = NormalizeAndTrimEnd(fi);
            string t3 = fi + "/" + last;
            if (tryToCreateLast && !FileStore.h(t3, true)) return null;
            return t3;
        }

        /// <summary>Adds fileOrFolder onto path, but will just return fileOrFolder if it is a complete rooted path already.</summary>
        /// <param name="path">The potential path, which can include just the drive and first folder path.</param>
        /// <param name="fileOrFolder">The file or folder name.</param>
        /// <param name="tryToCreateIfBase">If true, if the base folder does not exist, tries to create it on fileOrFolder.</param>
        /// <param name="tryToCreateIfNew">If true, tries to create the new path on fileOrFolder.</param>
        /// <returns>The combined path, or null/empty on not valid.</returns>
        public static string CombineOrAbsolute(string path, string fileOrFolder, bool tryToCreateIfBase = false, bool tryToCreateIfNew = false)
        {
            // When this check on path passes and fileOrFolder is not rooted, the two parts are
            // joined. Otherwise fileOrFolder comes back unjoined, after the optional create step.
            if (StringUtil.a(path) && !System.IO.Path.IsPathRooted(fileOrFolder)) return CombinePath(path, fileOrFolder, tryToCreateIfBase, tryToCreateIfNew);

            if (tryToCreateIfNew && !FileStore.h(fileOrFolder, true)) return null;
            return fileOrFolder;
        }
    

        // Names the callers use
        public static string B(string path) => NormalizeAndTrimEnd(path);
        public static string GetNoSuffix(string path) => NormalizeAndTrimEnd(path);
        public static string B(string fileName, bool warnIfNoDot) => RemoveExtension(fileName, warnIfNoDot);
        public static string A(string path, bool warnIfNotFound) => GetDirectoryName(path, warnIfNotFound);
        public static string GetDirectory(string path, bool warnIfNotFound) => GetDirectoryName(path, warnIfNotFound);
        public static string c(string path) => GetFileNameWithoutExtension(path);
        public static string GetName(string path) => GetBaseName(path);
        public static string Combine(string oldFileOrFolder, string newFileOrFolder, bool tryToCreateIfBase, bool tryToCreateIfNew) => CombinePath(oldFileOrFolder, newFileOrFolder, tryToCreateIfBase, tryToCreateIfNew);
    }
}
