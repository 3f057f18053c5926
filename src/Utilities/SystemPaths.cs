/*
 * Looks up user and system folders through Environment.GetFolderPath and builds paths beneath
 * them. The special-folder getters pass the folder through FontPathResolver.B, or return null
 * after logging. The Get*Path and Get*SubPath methods hand that result to CombinePath or
 * CombineSubPath, which join parts with "/" and can create directories. A null from any step
 * propagates to the caller, so callers must check for null.
 */
namespace Utilities
{
    using System;
    using App.Core;

    public static class SystemPaths
    {
        /// <summary>
        /// Reads the Personal folder and passes it through FontPathResolver.B. It returns null,
        /// with a console message, when StringUtil.A holds for the result or an exception occurs.
        /// </summary>
        public static string GetHomeFolder()
        {
            string home = null;
            try
            {
                home = FontPathResolver.B(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
                if (StringUtil.A(home))
                {
                    Console.WriteLine("Error: Could not get home folder.");
                    Log2.LogStep("Could not get home folder.");
                    return null;
                }
                return home;
            }
            catch (Exception exc)
            {
                Console.WriteLine("Exception getting home folder: " + exc);
                Log2.LogException(exc, null);
                return null;
            }
        }

        public static string GetDesktopFolder(bool logErrors = true)
        {
            // Gated on DeviceDetector.CanUseFullscreen, which returns true, so the lookup runs; a
            // false value would make this return null.
            if (DeviceDetector.CanUseFullscreen() == false)
            {
                Log2.LogNoteJ(null);
                return null;
            }
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            if (StringUtil.A(folder))
            {
                if (logErrors)
                {
                    Log2.LogStep("Could not get the desktop directory.");
                }
                return null;
            }
            return FontPathResolver.B(folder);
        }

        public static string GetDesktopPath(string subFolder, bool create = false)
        {
            return SystemPaths.CombinePath(SystemPaths.GetDesktopFolder(true), subFolder, create);
        }

        public static string GetDocumentsFolder(bool logErrors = true)
        {
            if (DeviceDetector.CanUseNetwork() == false)
            {
                Log2.LogNoteJ(null);
                return null;
            }
            // Personal and MyDocuments are the same enum value, so both calls request the same
            // folder. Whether "/Documents" is appended depends on StringUtil.a and StringUtil.A.
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            if (StringUtil.a(folder))
            {
                string documents = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                if (StringUtil.A(folder, documents))
                {
                    folder += "/Documents";
                }
            }
            if (StringUtil.A(folder))
            {
                if (logErrors)
                {
                    Log2.LogStep("Could not get the documents directory.");
                }
                return null;
            }
            return FontPathResolver.B(folder);
        }

        public static string GetDocumentsPath(string subFolder, bool create = false)
        {
            return SystemPaths.CombinePath(SystemPaths.GetDocumentsFolder(true), subFolder, create);
        }

        /// <summary>
        /// The path is rooted at GetDocumentsFolder, giving
        /// &lt;documents&gt;/&lt;folder&gt;/&lt;subFolder&gt;.
        /// </summary>
        public static string GetDesktopSubPath(string folder, string subFolder, bool create = false)
        {
            return SystemPaths.CombineSubPath(SystemPaths.GetDocumentsFolder(true), folder, subFolder, create);
        }

        public static string GetDownloadsFolder(bool logErrors = true)
        {
            if (DeviceDetector.CanUseInput() == false)
            {
                Log2.LogNoteJ(null);
                return null;
            }
            // The home folder (the Mac host's Personal folder; on .NET, Personal is Documents).
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            // The folder is accepted only if it is non-null and StringUtil.C(folder, "/") returns
            // 2. Otherwise the received value is logged and null is returned.
            if (folder == null || StringUtil.C(folder, "/") != 2)
            {
                Log2.LogStep("Could not get users home folder.");
                if (folder != null)
                {
                    Log2.LogStep("Got: " + folder);
                }
                return null;
            }
            folder += "/Downloads";
            if (StringUtil.A(folder))
            {
                if (logErrors)
                {
                    Log2.LogStep("Could not get the downloads directory.");
                }
                return null;
            }
            // The Downloads path must also pass FileStore.I(folder, false) before it is returned.
            if (FileStore.I(folder, false) == false)
            {
                if (logErrors)
                {
                    Log2.LogStep("Downloads folder not accessible.");
                }
                return null;
            }
            return FontPathResolver.B(folder);
        }

        public static string GetDownloadsPath(string subFolder, bool create = false)
        {
            return SystemPaths.CombinePath(SystemPaths.GetDownloadsFolder(true), subFolder, create);
        }

        public static string GetAppDataFolder(bool logErrors = true)
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            if (StringUtil.A(folder))
            {
                if (logErrors)
                {
                    Log2.LogStep("Could not get the user application data directory.");
                }
                return null;
            }
            return FontPathResolver.B(folder);
        }

        public static string GetAppDataPath(string subFolder, bool create = false)
        {
            return SystemPaths.CombinePath(SystemPaths.GetAppDataFolder(true), subFolder, create);
        }

        public static string GetAppDataSubPath(string folder, string subFolder, bool create = false)
        {
            return SystemPaths.CombineSubPath(SystemPaths.GetAppDataFolder(true), folder, subFolder, create);
        }

        public static string GetLocalAppDataFolder(bool logErrors = true)
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            if (StringUtil.A(folder))
            {
                if (logErrors)
                {
                    Log2.LogStep("Could not get the local user application data directory.");
                }
                return null;
            }
            return FontPathResolver.B(folder);
        }

        public static string GetLocalAppDataPath(string subFolder, bool create = false)
        {
            return SystemPaths.CombinePath(SystemPaths.GetLocalAppDataFolder(true), subFolder, create);
        }

        public static string GetLocalAppDataSubPath(string folder, string subFolder, bool create = false)
        {
            return SystemPaths.CombineSubPath(SystemPaths.GetLocalAppDataFolder(true), folder, subFolder, create);
        }

        public static string GetPicturesFolder(bool logErrors = true)
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            if (StringUtil.A(folder))
            {
                if (logErrors)
                {
                    Log2.LogStep("Could not get the photos directory.");
                }
                return null;
            }
            return FontPathResolver.B(folder);
        }

        public static string GetCommonFolder(bool create = false)
        {
            // Two fixed folder names beneath the application data folder. With create true, both
            // levels are created if needed.
            string folder = SystemPaths.GetAppDataSubPath("TelriLia", "Common", create);
            if (StringUtil.A(folder))
            {
                Log2.LogStep("Could not create/get directory");
                return null;
            }
            return folder;
        }

        public static string GetCommonPath(string subFolder, bool create = false)
        {
            // Passes create on to GetCommonFolder, so with create true the base folder is created
            // as well as the final path component.
            return SystemPaths.CombinePath(SystemPaths.GetCommonFolder(create), subFolder, create);
        }

        public static string GetWorkingFolder(bool logErrors = true)
        {
            try
            {
                // Returns the process's current directory as is, without FontPathResolver.B. A
                // NotSupportedException is logged as a short message, and other exceptions are
                // logged with details.
                string folder = System.IO.Directory.GetCurrentDirectory();
                if (StringUtil.A(folder))
                {
                    if (logErrors)
                    {
                        Log2.LogStep("No CWD.");
                    }
                    return null;
                }
                else
                {
                    return folder;
                }
            }
            catch (NotSupportedException)
            {
                if (logErrors)
                {
                    Log2.LogStep("Not supported.");
                }
                return null;
            }
            catch (Exception exc)
            {
                if (logErrors)
                {
                    Log2.LogException(exc, null);
                }
                return null;
            }
        }

        public static bool SetWorkingFolder(string folder)
        {
            try
            {
                // Any exception, such as a missing folder or a null argument, is logged and
                // reported as false.
                System.IO.Directory.SetCurrentDirectory(folder);
                return true;
            }
            catch (NotSupportedException)
            {
                Log2.LogStep("Not supported.");
                return false;
            }
            catch (Exception exc)
            {
                Log2.LogException(exc, null);
                return false;
            }
        }

        /// <summary>
        /// Joins with "/", so "/home/user/AppData" and "Logs" give "/home/user/AppData/Logs". If
        /// StringUtil.A holds for either part, it returns null; this is how a failed folder lookup
        /// reaches the caller. With create set, FileStore.e(path, true) is called only when
        /// FileStore.I(path, false) fails, and null is returned if both fail.
        /// </summary>
        private static string CombinePath(string baseFolder, string subFolder, bool create = false)
        {
            if (StringUtil.A(baseFolder) || StringUtil.A(subFolder))
            {
                Log2.LogNoteD(null);
                return null;
            }
            string path = baseFolder + "/" + subFolder;
            if (create && FileStore.I(path, false) == false && FileStore.e(path, true) == false)
            {
                Log2.LogStep("Could not create directory:" + path);
                return null;
            }
            return path;
        }

        /// <summary>
        /// Builds base/folder first and then appends subFolder, passing create to both steps. With
        /// create true, the middle folder is made before the last one, and a failure at either
        /// level returns null.
        /// </summary>
        private static string CombineSubPath(string baseFolder, string folder, string subFolder, bool create = false)
        {
            if (StringUtil.A(baseFolder) || StringUtil.A(folder) || StringUtil.A(subFolder))
            {
                Log2.LogNoteD(null);
                return null;
            }
            string path = SystemPaths.CombinePath(baseFolder, folder, create);
            if (StringUtil.A(path))
            {
                return null;
            }
            return SystemPaths.CombinePath(path, subFolder, create);
        }
    }
}
