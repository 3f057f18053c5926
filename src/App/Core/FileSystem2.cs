using System;
using System.Linq;
using Account;
using App.Menus;
using App.Widgets;
using Utilities;

namespace App.Core
{
    /// <summary>
    /// The players' files: the players' folder, each player's record (name + RecordSuffix), the
    /// shared settings, loading and creating players. A loaded player is handed to the load
    /// handler, which starts the session.
    /// </summary>
    public class FileSystem2
    {
        public const string RecordSuffix = ".usr";
        public const string LegacyRecordSuffix = ".user";
        private const string SharedSettingsFile = "Shared.set";

        public delegate void cej();
        public delegate bool UserLoadedHandler(Account2 account, bool newUser, bool cancel);
        public delegate bool UserFileConvertHandler(DisplayProfile profile, LaunchManager launcher, FileSystem2 fileSystem, EncryptedStore store, string userFileName, string serializedUserFileName);
        public delegate void DeleteUserFilesHandler(string fileNamePrefix, bool doPreventDeletion);
        public delegate void UserChangeHandler(string ownerName, string previousName, string newName);

        /// <summary>Settings shared by every player of this installation.</summary>
        [ProtoBuf.ProtoContract]
        public class SharedSettings
        {
            [ProtoBuf.ProtoMember(1)]
            public bool BeL;
        }

        private readonly DisplayProfile profile;
        private readonly LaunchManager launcher;
        private readonly float fileVersion;
        private readonly EncryptedStore primaryStore;
        private readonly EncryptedStore secondaryStore;
        private readonly Type extraDataType;
        private readonly UserLoadedHandler loadHandler;
        private readonly UserFileConvertHandler converter;
        private readonly string appId;
        private SharedSettings shared;
        private UserChangeHandler onChangeUser;

        public string SharedFolderName;
        public Action TextDirectionChanged;

        public FileSystem2(DisplayProfile profile, LaunchManager launcher, float fileVersion, sbyte previousVersion, EncryptedStore primaryStore, EncryptedStore secondaryStore, cej firstHandler, Type extraDataType, UserLoadedHandler loadHandler, UserFileConvertHandler converter, string appId, string sharedFolderName, DeleteUserFilesHandler deleteHandler, SharedSettings settings)
        {
            this.profile = profile;
            this.launcher = launcher;
            this.fileVersion = fileVersion;
            this.primaryStore = primaryStore;
            this.secondaryStore = secondaryStore;
            this.extraDataType = extraDataType;
            this.loadHandler = loadHandler;
            this.converter = converter;
            this.appId = appId;
            SharedFolderName = sharedFolderName;
            shared = settings;
        }

        /// <summary>The store for the players' files; null while its key is not usable.</summary>
        public EncryptedStore io => primaryStore != null && primaryStore.IsReady() ? primaryStore : null;

        /// <summary>The store the older apps wrote with; null while its key is not usable.</summary>
        public EncryptedStore iP => secondaryStore != null && secondaryStore.IsReady() ? secondaryStore : null;

        /// <summary>The players' folder.</summary>
        public string A(bool create, bool logErrors)
        {
            string folder = profile != null ? profile.a("Users", create) : SystemPaths.GetAppDataSubPath(appId, "Users", create);
            if (StringUtil.A(folder) && logErrors) Log2.LogStep("No users folder.");
            return folder;
        }

        /// <summary>The path of one of a player's files: the players' folder, the name, the suffix.</summary>
        public string A(string userName, string suffix, bool create, bool logErrors)
        {
            if (StringUtil.A(userName))
            {
                if (logErrors) Log2.LogNoteD(null);
                return null;
            }
            string folder = A(create, logErrors);
            return StringUtil.A(folder) ? null : folder + "/" + userName + suffix;
        }

        public void AddOnChangeUser(UserChangeHandler handler)
        {
            onChangeUser += handler;
        }

        /// <summary>True when name is a usable player (and file) name; reason says why not.</summary>
        public static bool ValidateName(string name, int maxLength, string extraChars, out string reason, bool logErrors)
        {
            reason = null;
            if (StringUtil.A(name)) reason = "empty";
            else if (name.Length > maxLength) reason = "too long";
            else if (name.Length < Validation.MinUsernameLength) reason = "too short";
            else if (name.Trim() != name || name.Contains("  ")) reason = "bad spaces";
            else if (!name.All(c => char.IsAsciiLetterOrDigit(c) || c == ' ' || extraChars?.IndexOf(c) >= 0)) reason = "bad characters";
            if (reason == null) return true;
            if (logErrors) Log2.LogStep("Bad name '" + name + "': " + reason);
            return false;
        }

        /// <summary>
        /// Loads the named player, or creates it when it has no record yet (newUser). The player's
        /// network account is loaded (created for a new player) and the load handler is attached.
        /// </summary>
        public bool TryLoadUser(string userName, string displayName, bool logErrors, out string error, out bool converted, out bool newUser, out Account2 account)
        {
            converted = false;
            newUser = false;
            account = null;
            if (!ValidateName(userName, Validation.MaxUsernameLength, null, out error, logErrors)) return false;
            string path = A(userName, RecordSuffix, true, true);
            if (path == null)
            {
                error = "no users folder";
                return false;
            }
            string legacyPath = A(userName, LegacyRecordSuffix, false, false);
            if (!FileStore.h(path, false) && converter != null && FileStore.h(legacyPath, false))
            {
                converted = converter(profile, launcher, this, iP, legacyPath, path);
            }
            if (FileStore.h(path, false))
            {
                account = LoadRecord(path);
                if (account == null)
                {
                    error = "bad player file";
                    return false;
                }
            }
            else
            {
                newUser = true;
                account = new Account2(profile, launcher, this, userName, null, displayName, (uint)DataHelpers.RandomBelow((int)Account2.MaxId) + 1, null);
                account.iH = fileVersion;
                account.ig = launcher?.TimeScale ?? fileVersion;
            }
            account.iG = this;
            if (extraDataType != null && account.ij == null) account.ij = Activator.CreateInstance(extraDataType);
            account.iJ ??= new NetworkAccount(profile, launcher);
            if (!account.iJ.LoadAccountFiles(userName, this) && !account.iJ.CreateAccountFiles(account.GetName(true), userName, this))
            {
                error = "could not set up the player's account";
                return false;
            }
            if (!A(account, false, true))
            {
                error = "could not save the player";
                return false;
            }
            account.Handlers = new Account2.LoadHandlers { LoadHandler = loadHandler };
            account.iK = true;
            launcher?.Module?.SetLastUser(userName, true, false);
            return true;
        }

        private Account2 LoadRecord(string path)
        {
            EncryptedStore store = io;
            return store != null ? store.LoadObject<Account2>(path) : FileStore.K<Account2>(path);
        }

        /// <summary>Saves a player's record. The second flag is kept as the callers pass it: nothing in the tree renames a player.</summary>
        public bool A(Account2 account, bool rename, bool logErrors)
        {
            if (account == null || StringUtil.A(account.B()))
            {
                if (logErrors) Log2.LogNoteD(null);
                return false;
            }
            account.iG = this;
            string path = A(account.B(), RecordSuffix, true, logErrors);
            if (path == null) return false;
            EncryptedStore store = io;
            bool saved = store != null ? store.SaveObjectFile(path, account) : FileStore.a(path, account);
            // The player's network account (avatar, country, rankings) is kept in its own files.
            if (saved && account.iJ != null) saved = account.iJ.CreateAccountFiles(account.GetName(true), account.B(), this);
            if (!saved && logErrors) Log2.LogStep("Could not save player " + account.B());
            return saved;
        }

        /// <summary>
        /// Sets up a player signed in to (or registered with) the game network: its account files
        /// and its record, then loads it. The player takes the name it was given at the player
        /// select, else the account's user name.
        /// </summary>
        public bool A(string userName, string displayName, NetworkAccount.AccountType accountType, string passwordHash, string extraId, string email, string countryCode, string avatarText, int verified, WindowManager windows)
        {
            displayName = StringUtil.a(displayName) ? displayName : userName;
            if (!ValidateName(displayName, Validation.MaxUsernameLength, null, out string reason, true))
            {
                windows?.b(null, "The player name is not ok (" + reason + ").");
                return false;
            }
            Account2 account = new Account2(profile, launcher, this, displayName, new NetworkAccount(profile, launcher), displayName, (uint)DataHelpers.RandomBelow((int)Account2.MaxId) + 1, null);
            account.iH = fileVersion;
            account.ig = launcher?.TimeScale ?? fileVersion;
            account.iI = countryCode;
            if (!account.iJ.CreateAccount(accountType, userName, passwordHash, extraId, email, countryCode, avatarText, (sbyte)verified)) return false;
            if (!account.iJ.CreateAccountFiles(displayName, displayName, this)) return false;
            if (!A(account, false, true)) return false;
            // The new player is loaded at once, as one chosen at the player select is.
            return TryLoadUser(displayName, null, true, out string error, out bool converted, out bool newUser, out Account2 loaded) && loadHandler?.Invoke(loaded, newUser, false) == true;
        }

        /// <summary>The shared settings, read from their file the first time; create makes them when missing.</summary>
        public SharedSettings a(bool create, bool logErrors)
        {
            if (shared != null) return shared;
            string path = profile?.Append(SharedSettingsFile, create);
            if (path != null && FileStore.h(path, false)) shared = FileStore.K<SharedSettings>(path);
            if (shared == null && create) shared = new SharedSettings();
            if (shared == null && logErrors) Log2.LogStep("No shared settings.");
            return shared;
        }

        /// <summary>Saves the shared settings.</summary>
        public bool a()
        {
            string path = profile?.Append(SharedSettingsFile, true);
            return shared != null && path != null && FileStore.a(path, shared);
        }
    }
}
