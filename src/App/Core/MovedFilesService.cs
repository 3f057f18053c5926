using System.IO;
using System.Linq;
using Utilities;

namespace App.Core
{
    /// <summary>
    /// Moves the players' files the older apps kept in their own data folders into this app's
    /// players' folder, once: a marker file in the players' folder records that it was done.
    /// </summary>
    public static class MovedFilesService
    {
        /// <summary>
        /// Moves every file with one of the extensions from the "Users" folder of each old app id
        /// into usersFolder. A file already present in usersFolder is kept and the old one left.
        /// Returns the number of files moved, or -1 when nothing could be done.
        /// </summary>
        public static int A(string[] oldAppIds, string usersFolder, string[] extensions, string markerFileName)
        {
            if (oldAppIds == null || extensions == null || StringUtil.A(usersFolder) || StringUtil.A(markerFileName))
            {
                Log2.LogNoteD(null);
                return -1;
            }
            string marker = usersFolder + "/" + markerFileName;
            if (FileStore.h(marker, false)) return 0;
            if (!FileStore.I(usersFolder, false) && !FileStore.e(usersFolder, true)) return -1;
            int moved = 0;
            foreach (string appId in oldAppIds)
            {
                string oldFolder = SystemPaths.GetAppDataSubPath(appId, "Users", false);
                if (StringUtil.A(oldFolder) || !FileStore.I(oldFolder, false) || Path.GetFullPath(oldFolder) == Path.GetFullPath(usersFolder)) continue;
                foreach (string file in Directory.GetFiles(oldFolder).Where(f => extensions.Any(e => f.EndsWith(e, System.StringComparison.OrdinalIgnoreCase))))
                {
                    string target = usersFolder + "/" + Path.GetFileName(file);
                    if (!FileStore.h(target, false) && FileStore.Move(file, target)) moved++;
                }
            }
            FileStore.WriteText(marker, moved.ToString());
            Log2.LogSuccess("Moved " + moved + " files from older apps.");
            return moved;
        }
    }
}
