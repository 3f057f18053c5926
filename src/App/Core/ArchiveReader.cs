using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Utilities;

namespace App.Core
{
    /// <summary>
    /// Lists the entries (files and sub folders, by name) of one folder, in name order, keeping
    /// those the filter accepts. Open, begin, read names until null, end, close.
    /// </summary>
    public class ArchiveReader
    {
        public delegate bool DirectoryFilter(int index, string name, string folder);

        private string folder;
        private DirectoryFilter filter;
        private List<string> entries;
        private int next = -1;

        public bool Open(string path, DirectoryFilter accept, bool logErrors)
        {
            Close();
            if (!FileStore.DirectoryExists(path, logErrors)) return false;
            folder = FontPathResolver.NormalizeAndTrimEnd(path);
            filter = accept;
            return true;
        }

        public bool A(string path, DirectoryFilter accept, bool logErrors) => Open(path, accept, logErrors);

        /// <summary>Opens the folder, making it first when it does not exist.</summary>
        public bool Create(string path, DirectoryFilter accept, bool logErrors)
        {
            return (FileStore.DirectoryExists(path, false) || FileStore.CreateDirectory(path, logErrors)) && Open(path, accept, logErrors);
        }

        public bool BeginSearch()
        {
            if (folder == null) return false;
            try
            {
                entries = new List<string>();
                int index = 0;
                foreach (string entry in Directory.EnumerateFileSystemEntries(folder).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal))
                {
                    if (filter == null || filter(index, entry, folder)) entries.Add(entry);
                    index++;
                }
                next = 0;
                return true;
            }
            catch (Exception e)
            {
                Log2.LogStep("Could not list " + folder + ": " + e.Message);
                return false;
            }
        }

        public bool Begin() => BeginSearch();

        public bool BeginEnumeration() => BeginSearch();

        public bool First() => BeginSearch();

        public bool B() => BeginSearch();

        /// <summary>The next entry's name; null after the last one.</summary>
        public string NextEntry()
        {
            if (entries == null || next < 0 || next >= entries.Count) return null;
            return entries[next++];
        }

        public string Next() => NextEntry();

        public string NextFileName() => NextEntry();

        public string GetNext() => NextEntry();

        public string b() => NextEntry();

        public void EndSearch()
        {
            entries = null;
            next = -1;
        }

        public void End() => EndSearch();

        public void EndEnumeration() => EndSearch();

        public void Reset() => EndSearch();

        public void c() => EndSearch();

        public void Close()
        {
            EndSearch();
            folder = null;
            filter = null;
        }

        public void C() => Close();

        /// <summary>The full path of an entry of the open folder.</summary>
        public string A(string name) => folder == null || StringUtil.A(name) ? null : folder + "/" + name;

        public string LoadToString(string name) => FileStore.ReadText(A(name));

        public static string[] GetFiles(string path, string[] extensions, out string error)
        {
            error = null;
            try
            {
                return Directory.GetFiles(path).Select(Path.GetFileName)
                    .Where(n => extensions == null || extensions.Any(e => n.EndsWith("." + e, StringComparison.OrdinalIgnoreCase))).ToArray();
            }
            catch (Exception e)
            {
                error = e.Message;
                return null;
            }
        }

        public static string[] GetFolders(string path, out string error)
        {
            error = null;
            try
            {
                return Directory.GetDirectories(path).Select(Path.GetFileName).ToArray();
            }
            catch (Exception e)
            {
                error = e.Message;
                return null;
            }
        }
    }
}
