/*
 * Stores and reads one string secret per service and app name, either as a text file in the shared
 * app-group container or as a generic-password keychain item. SaveSecret and LoadSecret both
 * branch on options.IsShared(). The shared branch gets its file path from GetSharedFilePath. The
 * keychain branch identifies an item by the service plus the app name used as the account.
 * Failures come back as a false or null result, and the cause is logged.
 */
using System;
using Foundation;
using App.Core;
using Security;

namespace Utilities
    {
    public static class KeychainStore
        {
        /// <summary>
        /// Returns false for an empty service, invalid or null options, or a null value. An empty
        /// value string is accepted.
        /// </summary>
        public static bool SaveSecret(string service, SaveStorage.StorageOptions options, string value)
            {
            if (StringUtil.IsNullOrEmpty(service) || options?.IsValid() != true || value == null)
                {
                Log2.LogNoteD(null);
                return (false);
                }
            if (options.IsShared())
                {
                // Passing create true and mustExist false builds the folder if needed and allows
                // the file to be absent. The discarded failed flag is not needed, because a null
                // path is enough to abort.
                string dir = GetSharedFilePath(service, options, true, false, out _);
                if (dir == null)
                    {
                    return (false);
                    }
                // Any earlier file is removed before the new text is written.
                FileStore.DeleteFile(dir, true);
                return (FileStore.WriteText(dir, value));
                }
            //Else, NSQuery...
            try
                {
                string u = options.GetAppName();
                // The text is turned into bytes with the ASCII helper, and LoadSecret reverses
                // this with AsciiBytesToString.
                NSData data = NSData.FromArray(DataHelpers.StringToAsciiBytes(value, false));
                // Check if entry already exists...
                SecRecord srdata = new SecRecord(SecKind.GenericPassword);
                srdata.Service = service;
                srdata.Account = u;
                // Try to create...
                if (SecKeyChain.QueryAsData(srdata) == null)
                    {
                    // Reached only when no item matches this service and account, so the value is
                    // attached to the query record and added as a new item.
                    srdata.ValueData = data;
                    SecStatusCode error = SecKeyChain.Add(srdata);
                    if (error != SecStatusCode.Success)
                        {
                        Log2.LogStep("Err: " + error.ToString());
                        return (false);
                        }
                    return (true);
                    }
                // If exists, update...
                SecRecord dataSet = new SecRecord(SecKind.GenericPassword);
                dataSet.Service = service;
                dataSet.Account = u;
                dataSet.ValueData = data;
                // srdata has no ValueData and acts as the match query. dataSet carries the
                // replacement value.
                SecStatusCode rError = SecKeyChain.Update(srdata, dataSet);
                if (rError != SecStatusCode.Success)
                    {
                    Log2.LogStep("Err: " + rError.ToString());
                    return (false);
                    }
                }
            catch (Exception ex)
                {
                Log2.LogException(ex, null);
                return (false);
                }
            return (true);
            }

        /// <summary>
        /// Builds the path container/&lt;folder&gt;/&lt;appName&gt;. failed is true for errors: no
        /// file manager, no container URL, a folder that could not be created, or an exception. It
        /// is false for plain absence, where null is returned because the folder is missing and
        /// create is off, or because the file is missing and mustExist is on.
        /// </summary>
        private static string GetSharedFilePath(string service, SaveStorage.StorageOptions options, bool create, bool mustExist, out bool failed)
            {
            try
                {
                NSFileManager def = NSFileManager.DefaultManager;
                if (def == null)
                    {
                    Log2.LogStep("No default file manager.");
                    failed = true;
                    return (null);
                    }
                NSUrl gUrl = def.GetContainerUrl(SaveStorage.StorageRoot);
                if (gUrl == null)
                    {
                    Log2.LogStep("Could not get group url.");
                    failed = true;
                    return (null);
                    }
                string q1 = service;
                // The folder is the service name unless none of the platform-tag, base64-name or
                // secure flags is set; then the publisher is used. For example, no flags and an
                // empty publisher give container/Common/<appName>.
                if (!(options.HasPlatformTag() || options.HasBase64Name() || options.IsSecure()))
                    {
                    q1 = options.GetPublisher();
                    }
                if (StringUtil.IsNullOrEmpty(q1))
                    {
                    q1 = "Common";
                    }
                string dirPath = gUrl.Path + "/" + q1;
                if (create)
                    {
                    if (!FileStore.CreateDirectory(dirPath, false))
                        {
                        failed = true;
                        return (null);
                        }
                    }
                else if (!FileStore.DirectoryExists(dirPath, false))
                    {
                    failed = false;
                    return (null);
                    }
                failed = false;
                string fPath = dirPath + "/" + options.GetAppName();
                // failed is already false here, so a missing file counts as absence rather than an
                // error.
                if (mustExist && (!FileStore.FileExists(fPath, false)))
                    {
                    return (null);
                    }
                return (fPath);
                }
            catch (Exception ex)
                {
                Log2.LogException(ex, null);
                failed = true;
                return (null);
                }
            }

        /// <summary>
        /// failed starts true and is cleared only on a successful read or a missing keychain item.
        /// A caller can therefore tell "nothing stored" (null with failed false) from "error" (null
        /// with failed true).
        /// </summary>
        public static string LoadSecret(string service, SaveStorage.StorageOptions options, bool verbose, out bool failed)
            {
            failed = true;
            if (StringUtil.IsNullOrEmpty(service) || options?.IsValid() != true)
                {
                Log2.LogNoteD(null);
                return (null);
                }
            if (options.IsShared())
                {
                // failed is taken straight from the path lookup. A missing folder or file yields
                // null with failed false.
                string s1 = GetSharedFilePath(service, options, false, true, out failed);
                if (s1 == null)
                    {
                    if (verbose) { Log2.LogBanner("GPE: No gfn."); }
                    return (null);
                    }
                string res = FileStore.ReadText(s1);
                // failed still holds false from the path lookup, so a null read is reported the
                // same way as absence.
                if (res == null)
                    {
                    if (verbose) { Log2.LogBanner("GPE: Problem reading file."); }
                    return (null);
                    }
                failed = false;
                return (res);
                }
            //If not, NSQuery...
            else
                {
                SecRecord srData = new SecRecord(SecKind.GenericPassword)
                    {
                    Service = service,
                    Account = options.GetAppName()
                    };
                NSData passwordData = null;
                try
                    {
                    passwordData = SecKeyChain.QueryAsData(srData);
                    }
                catch (Exception ex)
                    {
                    // An exception here returns null with failed left true.
                    Log2.LogException(ex, "QueryAsData()");
                    return (null);
                    }
                if (passwordData == null)
                    {
                    if (verbose) { Log2.LogNoteF(null); }
                    failed = false;
                    return (null);
                    }
                try
                    {
                    byte[] data = passwordData.ToArray();
                    failed = false;
                    return (DataHelpers.AsciiBytesToString(data, false));
                    }
                catch (Exception ex)
                    {
                    // A conversion exception returns null with failed left true.
                    Log2.LogException(ex, "ToArray()");
                    return (null);
                    }
                }
            }
        }
    }
