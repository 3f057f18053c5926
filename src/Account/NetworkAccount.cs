/*
 * Keeps a player's network account in memory and ties it to per-user files, the account server,
 * avatar rendering and per-room rankings. Account state lives in accountData, which is saved as
 * protobuf through an EncryptedStore or FileStore and checked against a version on load. Most
 * operations first call IsUserSetup, which needs both a user name and Details.IsSetup2. Login and
 * TryConnect fill accountData from AccountService lookups, and UpdateCountryInfo and the avatar
 * methods then derive display state from it. Two RoomRanking lists track rooms: AddRoomRanking
 * selects the current entry by index, UpdateRanking refreshes it from the server, and SaveRankings
 * and LoadRankings persist both lists.
 */
using System;
using ProtoBuf;

namespace Account
{
    /// <summary>
    /// The constructor builds the avatar objects before anything else, because ApplyAvatarSettings
    /// and ReloadAvatar later dereference avatarBubble and avatarTextures without null checks.
    /// </summary>
    public class NetworkAccount
    {
        // PRIVATE

        Utilities.DisplayProfile profile;

        /// <summary>
        /// Supplies programName, the default FileSystem2 (Display) used when a method is given
        /// none, and the Overlay that UpdateCountryInfo requires. It may be null, and then every
        /// file method called without an explicit fileSystem logs and returns false.
        /// </summary>
        App.Menus.LaunchManager launcher;
        string programName;

        /// <summary>
        /// ResetAccount, LoadAccountFile and Logout replace this object wholesale. A reference
        /// taken earlier from GetAccountData then still points to the old object.
        /// </summary>
        NetworkAccount.AccountData accountData;

        /// <summary>
        /// Only UpdateCountryInfo rebuilds this, and it is never written to disk.
        /// </summary>
        NetworkAccount.CountryInfo countryInfo;

        /// <summary>
        /// A profile.Time value; UpdateMenuItems skips work until the time reaches it, and a value
        /// of 0 makes the next call rebuild the menu text.
        /// </summary>
        double nextMenuRefresh;
        /// <summary>
        /// -1 means no current room. AddRoomRanking sets these to list positions and
        /// GetCurrentRanking reads them, so removing earlier entries from a list would shift the
        /// position they point at.
        /// </summary>
        int allTimeIndex;
        int monthlyIndex;
        /// <summary>
        /// Entries are RoomRanking objects owned by this instance. SaveRankings and LoadRankings
        /// copy them one by one instead of sharing references with SaveData.
        /// </summary>
        System.Collections.Generic.List<NetworkAccount.RoomRanking> allTimeRankings;
        System.Collections.Generic.List<NetworkAccount.RoomRanking> monthlyRankings;

        internal const int MaxRankingCount = 32;
        internal const int ListPageSize = 4;
        internal const int InitialRankingCount = 2;

        /// <summary>
        /// LoadRankings deletes any ranking file whose FileVersion is not exactly this value. The
        /// comparison is float equality against the same constant that SaveRankings writes.
        /// </summary>
        const float fileVersion = 1.1f;

        NetworkAccount.StatusCallback statusCallback;
        /// <summary>
        /// Created once in CreateAvatar and never replaced. DisposeAvatar only unloads its
        /// resources, so UpdateAvatar can load them again later.
        /// </summary>
        App.Cameras.AvatarTextures avatarTextures;
        App.Cameras.SpeechBubble avatarBubble;

        public const int DefaultRankLimit = 20;
        public const int RetryCount = 3;
        public const int PageSize = 50;
        public const int MaxListItems = 100;

        public const int MaxTextLength = 128;

        /// <summary>
        /// SaveAccountData stamps every saved AccountData with this value, and LoadAccountFile
        /// deletes any file that carries a different one.
        /// </summary>
        internal const int AccountFileVersion = 300;

        // File

        public static readonly string AccountFileSuffix = ".acn";
        /// <summary>
        /// Each suffix is passed to fileSystem.A together with a user name to form a per-user path.
        /// The legacy suffix is only read, as the source for ImportLegacyAccount.
        /// </summary>
        public static readonly string LegacyAccountFileSuffix = ".acc";
        public static readonly string RankingFileSuffix = ".acr";

        /// <summary>
        /// These are the key and app name of the SaveStorage slot that holds the serialized
        /// SubscriptionCache. SaveSubscriptionCache and MergeSubscriptionCache build identical
        /// StorageOptions from them so that they reach the same slot.
        /// </summary>
        static readonly string subscriptionStorageName = "SubEncKey10";
        static readonly string storageAppName = "GgNetworkSD";

        /// <summary>
        /// Starts at DateTime's default value, so the first RefreshSubscription call always
        /// contacts the server. ApplySubscription moves it three hours ahead after each server
        /// answer.
        /// </summary>
        DateTime nextSubscriptionCheck;

        public string GetProgramName() { return programName; }
        public NetworkAccount.AccountData GetAccountData() { return accountData; }
        public NetworkAccount.AccountDetails GetAccountDetails() { return accountData.Details; }

        /// <summary>
        /// Logs when the name fails the StringUtil.A check but still returns it, so callers can
        /// receive an empty or null name.
        /// </summary>
        public string GetUserName()
        {
            if (Utilities.StringUtil.A(accountData.UserName)) Utilities.Log2.LogNoteR(null);
            return accountData.UserName;
        }

        public NetworkAccount.CountryInfo GetCountryInfo() { return countryInfo; }

        /// <summary>
        /// These short-named members only forward to the descriptive methods; none of them adds
        /// logic of its own.
        /// </summary>
        public string A() => GetProgramName();
        public NetworkAccount.AccountData a() => GetAccountData();
        public NetworkAccount.AccountDetails B() => GetAccountDetails();
        public string b() => GetUserName();
        public bool e() => IsUserSetup();
        public bool g() => IsVerifiedUser();
        public bool a(Game.NetworkMessages.Room room) => RecordRoom(room);
        public App.Cameras.AvatarTextures i() => GetAvatarManager();
        public App.Cameras.SpeechBubble J() => GetAvatarView();
        public void Apply() => ApplyAvatarSettings();
        public void Refresh() => ReloadAvatar();

        /// <summary>
        /// The LoginSession.Level and programName checks are reported through Log2. Their order
        /// matters: the lists must exist before ResetAccount clears them, and the avatar objects
        /// must exist before any account data is applied.
        /// </summary>
        public NetworkAccount(Utilities.DisplayProfile displayProfile, App.Menus.LaunchManager launchManager)
        {
            Utilities.Log2.LogCondition(LoginSession.Level > 0, "Global variables not setup.");

            profile = displayProfile;
            launcher = launchManager;
            // With a null launcher, programName is null and the NotSetup check below reports it.
            programName = launcher?.ProgramName;

            Utilities.Log2.LogConditionCode(programName != null, Utilities.Log2.ErrorKind.NotSetup);

            Utilities.Log2.LogConditionCode(App.Core.EnumNameHelper.A(programName, false, false, false, false), Utilities.Log2.ErrorKind.IncorrectParameters);

            // Must run before ResetAccount and before any load, because ApplyAvatarSettings reads
            // avatarBubble.settings.
            CreateAvatar();

            allTimeIndex = -1;
            monthlyIndex = -1;
            allTimeRankings = new System.Collections.Generic.List<NetworkAccount.RoomRanking>();
            monthlyRankings = new System.Collections.Generic.List<NetworkAccount.RoomRanking>();

            // Runs after the lists are created, so ResetAccount finds a non-null allTimeRankings
            // and clears it.
            this.ResetAccount();
            this.ResetRefreshTime();
        }

        /// <summary>
        /// Starts a blank account that already carries the current file version, so a later save
        /// produces a file that LoadAccountFile accepts. Only allTimeRankings is cleared here;
        /// monthlyRankings and both index fields are left as they are.
        /// </summary>
        public void ResetAccount()
        {
            accountData = new NetworkAccount.AccountData();
            accountData.Version = AccountFileVersion;
            accountData.SkipPrompt = false;

            countryInfo = new NetworkAccount.CountryInfo();

            // The null check covers any call made before the constructor has created the list.
            if (allTimeRankings != null)
            {
                allTimeRankings.Clear();
            }
        }

        public void ResetRefreshTime()
        {
            nextMenuRefresh = 0;
        }

        /// <summary>
        /// Asks the server to register the user and leaves accountData unchanged; the caller must
        /// still run CreateAccount or TryConnect to fill the local state. The method returns false
        /// on bad input, on a provider-type mismatch, or when AccountService.RegisterAccount fails.
        /// </summary>
        public bool RegisterUser(NetworkAccount.AccountType accountType, ushort code, string userName, string extraId, string email, string countryCode)
        {
            bool exists;

            // A zero code is rejected along with a missing user name or email.
            if (userName == null || Utilities.StringUtil.A(userName) || email == null || Utilities.StringUtil.A(email) || code == 0)
            {
                Utilities.Log2.LogNoteD(null);
                return false;
            }

            // AccountProviders.CheckAccountType decides whether the email fits the requested
            // account type. A false result returns here without logging.
            if (AccountProviders.CheckAccountType(email, accountType) == false) return false;

            // The exists flag returned by the server is not looked at; any failure simply returns
            // false.
            if (AccountService.RegisterAccount(accountType, userName, null, email, null, extraId, countryCode, out exists, null, false) == false)
            {
                Utilities.Log2.LogStep("Register new user failed.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds a fresh local account from the given values without contacting the server, then
        /// derives the country name and avatar from them. Guest accounts need an email, every other
        /// type needs an extra id, and the extra id must also pass
        /// AccountProviders.CheckAccountType.
        /// </summary>
        public bool CreateAccount(NetworkAccount.AccountType accountType, string userName, string password, string extraId, string email, string countryCode, string avatarText, sbyte verified)
        {
            if (userName == null || Utilities.StringUtil.A(userName) || countryCode == null)
            {
                Utilities.Log2.LogNoteD(null);
                return false;
            }

            // Guests are told apart by email, and all other kinds by the provider id held in
            // extraId.
            if (accountType == NetworkAccount.AccountType.Guest)
            {
                if (email == null || Utilities.StringUtil.A(email))
                {
                    Utilities.Log2.LogStep("No email.");
                    return false;
                }
            }
            else
            {
                if (extraId == null || Utilities.StringUtil.A(extraId))
                {
                    Utilities.Log2.LogStep("No id.");
                    return false;
                }
            }

            // Runs for guests as well, so a guest's extraId is also checked against the Guest
            // type.
            if (AccountProviders.CheckAccountType(extraId, accountType) == false) return false;

            // Initiate

            this.ResetAccount();

            // Example: a Guest created with verified 0 gives IsVerified false, a Guest with
            // verified 1 gives true, and any type other than Guest or None is verified whatever
            // value is passed.
            accountData.IsVerified = (verified > 0 || (accountType != NetworkAccount.AccountType.Guest && accountType != NetworkAccount.AccountType.None));
            accountData.AccountKind = accountType;

            accountData.UserName = userName;
            accountData.Password = password;
            accountData.ExtraId = extraId;

            accountData.Details.Email = email;
            accountData.Details.CountryCode = countryCode;

            // The avatar text is parsed once and written back in two forms, 1 and 2, which fill
            // the primary and secondary id fields.
            App.Cameras.AvatarData avatar = new App.Cameras.AvatarData();
            avatar.ParseAvatarText(avatarText);

            accountData.Details.PrimaryAvatarId = avatar.ToAvatarText(1);
            accountData.Details.SecondaryAvatarId = avatar.ToAvatarText(2);

            // Setting IsSetup2 together with a user name is what makes IsUserSetup return true.
            // UpdateCountryInfo below depends on that.
            accountData.Details.IsSetup2 = true;

            //

            this.UpdateCountryInfo();

            // Pushes the new avatar ids into avatarBubble and presents it.
            this.ApplyAvatarSettings();

            return true;
        }

        // Network Account Management

        public static bool IsFeatureDisabled()
        {
            return false;
        }

        /// <summary>
        /// Checks the stored account against the server. A missing or non-provider extra id, a user
        /// the server no longer knows, or a nickname mismatch each call Logout and return false. A
        /// failed lookup that returns null info only returns false, so a connection failure leaves
        /// the local account in place.
        /// </summary>
        public bool ValidateAccount()
        {
            AccountService.UserInfo2 info;
            bool notFound;

            if (IsFeatureDisabled() == false)
            {
                Utilities.Log2.LogNoteN(null);
                return false;
            }

            // Returns false quietly when there is no account, no user name, or the account was
            // never set up, so only a set-up account can be logged out below.
            if (accountData == null || Utilities.StringUtil.A(accountData.UserName) || accountData.Details?.IsSetup2 != true) return false;

            // Verify user.

            if (Utilities.StringUtil.A(accountData.ExtraId))
            {
                Utilities.Log2.LogStep("No extra id set.");
                Logout(null, null);
                return false;
            }
            else
            {
                // Guest and None accounts cannot be checked by extra id, so they are treated as
                // invalid and logged out.
                NetworkAccount.AccountType type = AccountProviders.GetAccountType(accountData.ExtraId, false);
                if (type == NetworkAccount.AccountType.None || type == NetworkAccount.AccountType.Guest)
                {
                    Utilities.Log2.LogStep("Invalid extra id.");
                    Logout(null, null);
                    return false;
                }
            }

            // The lookup is by extra id only, and showErrors is set to true.
            info = AccountService.GetUserInfo(null, accountData.ExtraId, out notFound, true);
            if (notFound)
            {
                Utilities.Log2.LogStep("User does not exist anymore.");
                Logout(null, null);
                return false;
            }

            // A null result without notFound is read as a connection failure and keeps the
            // account.
            if (info == null)
            {
                Utilities.Log2.LogStep("Did not get user information from the server.");
                return false; // Failure to connect to server.
            }

            // StringUtil.A with two arguments compares the server nickname with the local name; a
            // mismatch logs out.
            if (!Utilities.StringUtil.A(info.Nickname, accountData.UserName))
            {
                Utilities.Log2.LogStep("Account username '" + accountData.UserName + "' is not server one '" + info.Nickname + "'.");
                Logout(null, null);
                return false;
            }

            if (Utilities.StringUtil.a(info.CountryCode) && Utilities.StringUtil.A(accountData.Details.Email, info.CountryCode) == false)
            {
                Utilities.Log2.LogSuccess("Need to update the locally stored email address.");
                accountData.Details.Email = info.CountryCode;
            }

            return true;
        }

        /// <summary>
        /// True only when both the user name passes StringUtil.a and Details.IsSetup2 is set.
        /// Either one on its own is logged as an inconsistent state and gives false.
        /// </summary>
        public bool IsUserSetup()
        {
            if (Utilities.StringUtil.a(accountData.UserName) && accountData.Details.IsSetup2) return true;
            else if (accountData.Details.IsSetup2) { Utilities.Log2.LogNoteH(null); return false; }
            else if (Utilities.StringUtil.a(accountData.UserName)) { Utilities.Log2.LogStep("Internal Error (alt)."); return false; }

            return false;
        }

        /// <summary>
        /// Requires a set-up account; IsVerified on its own is not enough.
        /// </summary>
        public bool IsVerifiedUser()
        {
            if (IsUserSetup() && accountData.IsVerified) return true; // Ok
            return false; // Not setup
        }

        /// <summary>
        /// Only logs, and returns true whatever the account state is.
        /// </summary>
        public bool CheckNotSteam()
        {
            if (IsUserSetup() == false) Utilities.Log2.LogNoteR(null);
            else if (AccountProviders.GetAccountType(accountData.ExtraId, false) == NetworkAccount.AccountType.Steam) Utilities.Log2.LogStep("Account type should not be Steam (" + accountData.ExtraId + ").");

            return true;
        }

        /// <summary>
        /// Rejects a null or empty code before storing it. UpdateCountryInfo then refreshes the
        /// display name, which stays empty unless the user is set up.
        /// </summary>
        public bool SetCountry(string countryCode)
        {
            if (countryCode == null || Utilities.StringUtil.A(countryCode)) { Utilities.Log2.LogNoteD(null); return false; }

            accountData.Details.CountryCode = countryCode;
            this.UpdateCountryInfo();
            return true;
        }

        // Account Info

        bool LoadAccountFile(string path, App.Core.FileSystem2 fileSystem = null)
        {
            // The path must be non-empty and FileStore.h must report the file as present before
            // any read is tried.
            if (path == null || Utilities.StringUtil.A(path)) { Utilities.Log2.LogNoteD(null); return false; }
            if (App.Core.FileStore.h(path, false) == false) { Utilities.Log2.LogStep("File does not exist."); return false; }

            // Falls back to the launcher's Display when the caller passes no file system.
            if (fileSystem == null) fileSystem = launcher?.Display;
            if (fileSystem == null) { Utilities.Log2.LogStep("No user manager."); return false; }

            // An EncryptedStore on the file system takes priority, and FileStore.K is used when
            // there is none. The result replaces accountData directly.
            if (fileSystem.io != null) accountData = fileSystem.io.LoadObject<NetworkAccount.AccountData>(path);
            else accountData = App.Core.FileStore.K<NetworkAccount.AccountData>(path);
            // A null read resets the account to blank, so the object is never left null.
            if (accountData == null)
            {
                Utilities.Log2.LogStep("Deleting invalid account file.");
                ResetAccount();
                return false;
            }

            // Example: a file saved with Version 200 while AccountFileVersion is 300 is deleted,
            // the account is reset, and the method returns false; the user then has to sign in
            // again.
            if (accountData.Version != AccountFileVersion)
            {
                Utilities.Log2.LogStep(string.Format("Deleting older account file (V:{0}).", accountData.Version));
                App.Core.FileStore.G(path, true);
                ResetAccount();
                return false;
            }

            //

            if (Utilities.StringUtil.A(accountData.Details.GetPreferredAvatarId()))
            {
                // When the file has no avatar id, the server is asked for one, as long as there is
                // a user name or an extra id to look it up by.
                if (Utilities.StringUtil.a(accountData.UserName) || Utilities.StringUtil.a(accountData.ExtraId))
                {
                    Utilities.Log2.LogProgress("Account: Getting avatar from server.");

                    AccountService.UserInfo2 info;
                    bool notFound;

                    // Looks up by extra id when one is set, and otherwise by user name. A null
                    // reply leaves the ids empty, and ApplyAvatarSettings below then fills them
                    // from the bubble's current settings.
                    info = AccountService.GetUserInfo(Utilities.StringUtil.A(accountData.ExtraId) ? accountData.UserName : null, Utilities.StringUtil.a(accountData.ExtraId) ? accountData.ExtraId : null, out notFound, true);
                    if (info != null)
                    {
                        accountData.Details.PrimaryAvatarId = info.RankIndex;
                        accountData.Details.SecondaryAvatarId = info.Bio;
                    }
                }
            }

            //

            ApplyAvatarSettings();

            // Success means the account file loaded and passed the version check; it does not
            // depend on the avatar lookup.
            return true;
        }

        /// <summary>
        /// Loads the account file, importing the legacy file first if the current one is missing,
        /// then the optional ranking file. It returns the account-load result, so a missing or bad
        /// ranking file does not make the method fail.
        /// </summary>
        public bool LoadAccountFiles(string userName, App.Core.FileSystem2 fileSystem = null)
        {
            string fileName;

            //

            if (fileSystem == null) fileSystem = launcher?.Display;
            if (fileSystem == null) { Utilities.Log2.LogStep("No user manager."); return false; }

            if (userName == null || Utilities.StringUtil.A(userName)) { Utilities.Log2.LogStep("No user name."); return false; }

            // fileSystem.A turns the user name and suffix into the full path.
            fileName = fileSystem.A(userName, AccountFileSuffix, false, false); // Account info
            if (Utilities.StringUtil.A(fileName)) { Utilities.Log2.LogStep("No fileName."); return false; }

            // With no current file, the legacy file is converted into it. The method returns false
            // when the legacy path fails StringUtil.a or ImportLegacyAccount reports failure.
            if (App.Core.FileStore.h(fileName, false) == false)
            {
                string backupName;

                backupName = fileSystem.A(userName, LegacyAccountFileSuffix, false, false); // Backup
                if (Utilities.StringUtil.a(backupName) == false || LegacyAccountMigrator.ImportLegacyAccount(backupName, fileSystem.iP, fileName, fileSystem.io) == false) return false;
            }

            // The rankings below load even when this fails, so the ranking lists can change while
            // the account is reset.
            bool loaded = LoadAccountFile(fileName, fileSystem);

            // The same fileName variable is reused for the ranking path.
            fileName = fileSystem.A(userName, RankingFileSuffix, false, false); // Ranking

            if (Utilities.StringUtil.a(fileName) && App.Core.FileStore.h(fileName, false) == true)
            {
                LoadRankings(fileName, fileSystem);
            }

            // Country info is rebuilt only for an account that both loaded and is set up.
            if (loaded && IsUserSetup())
            {
                UpdateCountryInfo();
            }

            return loaded;
        }

        /// <summary>
        /// Writes accountData to path. A mismatch between the stored user name and displayName is
        /// only logged; the save still goes ahead.
        /// </summary>
        bool SaveAccountFile(string displayName, string path, App.Core.FileSystem2 fileSystem = null)
        {
            if (displayName == null || Utilities.StringUtil.A(displayName) || path == null || Utilities.StringUtil.A(path)) { Utilities.Log2.LogNoteD(null); return false; }

            if (fileSystem == null) fileSystem = launcher?.Display;
            if (fileSystem == null) { Utilities.Log2.LogStep("No user manager."); return false; }

            // A null stored user name skips the comparison entirely.
            if (accountData.UserName != null && !Utilities.StringUtil.A(accountData.UserName, displayName))
            {
                if (CheckNotSteam()) Utilities.Log2.LogStep("Account user name is '" + accountData.UserName + "' not '" + displayName + "'.");
                else Utilities.Log2.LogCritical("Note: Account user name is '" + accountData.UserName + "' not '" + displayName + "'.");
            }

            // Uses the file system's EncryptedStore, which may be null; SaveAccountData then
            // writes through FileStore instead.
            if (SaveAccountData(accountData, fileSystem.io, path) == false) return false;

            return true;
        }

        /// <summary>
        /// Stamps data.Version on the caller's object before writing, so the passed object is
        /// changed even when the write fails.
        /// </summary>
        internal static bool SaveAccountData(NetworkAccount.AccountData data, App.Core.EncryptedStore store, string path)
        {
            // Without this stamp, LoadAccountFile would delete the file on its next read.
            data.Version = AccountFileVersion;
            if (store != null) { if (store.SaveObjectFile<NetworkAccount.AccountData>(path, data) == false) { Utilities.Log2.LogStep("Could not save account options to file."); return false; } }
            else if (App.Core.FileStore.a<NetworkAccount.AccountData>(path, data) == false) { Utilities.Log2.LogStep("Could not save account options to file."); return false; }

            return true;
        }

        /// <summary>
        /// Saves copies of both ranking lists to path. It needs a set-up user, and it skips entries
        /// that are null, have an unset room or have a negative State.
        /// </summary>
        bool SaveRankings(string path, App.Core.FileSystem2 fileSystem = null)
        {
            if (path == null || Utilities.StringUtil.A(path)) { Utilities.Log2.LogNoteD(null); return false; }

            // Returns false without touching the file for a user who is not set up, so
            // CreateAccountFiles can end with no ranking file.
            if (IsUserSetup() == false) return false;

            if (fileSystem == null) fileSystem = launcher?.Display;
            if (fileSystem == null) { Utilities.Log2.LogStep("No user manager."); return false; }

            // The list fields are left null when their source list is empty, and LoadRankings
            // treats null lists as having nothing to restore.
            NetworkAccount.SaveData data = new NetworkAccount.SaveData();

            data.FileVersion = fileVersion;

            if (allTimeRankings != null && allTimeRankings.Count > 0)
            {
                data.AllTimeRankings = new System.Collections.Generic.List<NetworkAccount.RoomRanking>();

                for (int index = 0; index < allTimeRankings.Count; index++)
                {
                    var ranking = allTimeRankings[index];
                    // Entries with State 0 (updated) and State 1 (waiting to update) are both
                    // kept; only negative states are dropped.
                    if (ranking != null && ranking.Room?.IsSetup(true) == true && ranking.State >= 0) data.AllTimeRankings.Add(new NetworkAccount.RoomRanking(allTimeRankings[index]));
                }
            }

            if (monthlyRankings != null && monthlyRankings.Count > 0)
            {
                // Day is stamped only when there are monthly entries, and LoadRankings compares it
                // with the value the same expression gives at load time.
                data.Day = App.Core.CalendarDate.k().c();
                data.MonthlyRankings = new System.Collections.Generic.List<NetworkAccount.RoomRanking>();

                for (int index = 0; index < monthlyRankings.Count; index++)
                {
                    var ranking = monthlyRankings[index];
                    if (ranking != null && ranking.Room?.IsSetup(true) == true && ranking.State >= 0) data.MonthlyRankings.Add(new NetworkAccount.RoomRanking(monthlyRankings[index]));
                }
            }

            // Writes through the EncryptedStore when there is one, and through FileStore
            // otherwise, the same as the account file.
            if (fileSystem?.io != null)
            {
                if (fileSystem.io.SaveObjectFile<NetworkAccount.SaveData>(path, data) == false) return false;
            }
            else
            {
                if (App.Core.FileStore.a<NetworkAccount.SaveData>(path, data) == false) return false;
            }

            return true;
        }

        /// <summary>
        /// Replaces both ranking lists with the file's contents. A version mismatch, or any invalid
        /// entry, deletes the file. An invalid entry also clears the lists it had already filled.
        /// </summary>
        bool LoadRankings(string path, App.Core.FileSystem2 fileSystem = null)
        {
            if (path == null || Utilities.StringUtil.A(path)) { Utilities.Log2.LogNoteD(null); return false; }

            if (App.Core.FileStore.h(path, false) == false) { Utilities.Log2.LogNoteF(null); return false; }

            if (fileSystem == null) fileSystem = launcher?.Display;
            if (fileSystem == null) { Utilities.Log2.LogStep("No user manager."); return false; }

            NetworkAccount.SaveData data;

            if (fileSystem.io != null) data = fileSystem.io.LoadObject<NetworkAccount.SaveData>(path);
            else data = App.Core.FileStore.K<NetworkAccount.SaveData>(path);

            // An unreadable file returns false but is not deleted, and the lists keep their
            // previous contents.
            if (data == null) return false;

            // Example: a file written with FileVersion 1.0 does not equal 1.1f, so it is deleted
            // and nothing is loaded.
            if (data.FileVersion != fileVersion)
            {
                Utilities.Log2.LogStep("Version not ok: " + data.FileVersion.ToString());
                App.Core.FileStore.G(path, true);
                return false;
            }

            // Both lists are emptied before filling, so entries already in memory do not survive a
            // successful load.
            allTimeRankings.Clear();
            monthlyRankings.Clear();

            if (data.AllTimeRankings != null)
            {
                foreach (var ranking in data.AllTimeRankings)
                {
                    // One bad all-time entry clears the whole list and deletes the file, so a
                    // partial list is never kept.
                    if (ranking != null && ranking.Room?.IsSetup(true) == true && ranking.State >= 0) allTimeRankings.Add(new NetworkAccount.RoomRanking(ranking));
                    else { Utilities.Log2.LogStep("Problem in file."); allTimeRankings.Clear(); App.Core.FileStore.G(path, true); return false; }
                }
            }

            // Monthly entries are restored only when the saved Day matches the current value;
            // otherwise monthlyRankings stays empty after the clear above.
            if (data.MonthlyRankings != null && data.Day == App.Core.CalendarDate.k().c())
            {
                foreach (var ranking in data.MonthlyRankings)
                {
                    // A bad monthly entry also clears the all-time entries loaded just before it.
                    if (ranking != null && ranking.Room?.IsSetup(true) == true && ranking.State >= 0) monthlyRankings.Add(new NetworkAccount.RoomRanking(ranking));
                    else { Utilities.Log2.LogStep("Problem in file."); allTimeRankings.Clear(); monthlyRankings.Clear(); App.Core.FileStore.G(path, true); return false; }
                }
            }

            return true;
        }

        /// <summary>
        /// Writes fresh account and ranking files for fileUserName, deleting any existing ones
        /// first. displayName is used only for the user-name check in SaveAccountFile. The return
        /// value reflects only the account file.
        /// </summary>
        public bool CreateAccountFiles(string displayName, string fileUserName, App.Core.FileSystem2 fileSystem = null)
        {
            if (fileSystem == null) fileSystem = launcher?.Display;
            if (fileSystem == null) { Utilities.Log2.LogStep("No user manager."); return false; }

            if (displayName == null || Utilities.StringUtil.A(displayName)) { Utilities.Log2.LogStep("No user display name."); return false; }
            if (fileUserName == null || Utilities.StringUtil.A(fileUserName)) { Utilities.Log2.LogStep("No userNameForFiles."); return false; }

            string fileName = fileSystem.A(fileUserName, AccountFileSuffix, false, false); // Account info
            if (Utilities.StringUtil.A(fileName)) { Utilities.Log2.LogStep("No fileName."); return false; }
            // Any existing file is deleted before saving, so a failed save leaves no account file
            // at all.
            if (App.Core.FileStore.h(fileName, false)) App.Core.FileStore.G(fileName, true);

            // The ranking files below are still rewritten when this save fails.
            bool saved = SaveAccountFile(displayName, fileName, fileSystem);

            // Unlike the account path, this path is checked only for null.
            fileName = fileSystem.A(fileUserName, RankingFileSuffix, false, false); // Ranking
            if (fileName != null)
            {
                if (App.Core.FileStore.h(fileName, false)) App.Core.FileStore.G(fileName, true);

                // The result is not checked; SaveRankings writes nothing when the user is not set
                // up.
                SaveRankings(fileName, fileSystem);
            }

            return saved;
        }

        // Management

        public bool ConnectAccount(App.Widgets.WindowManager windows, bool showPopups)
        {
            // Popups are switched off when windows.p() is false or windows.aN() is true, and the
            // rest of the method then reports silently.
            if (showPopups)
            {
                if (!windows.p() || windows.aN())
                {
                    Utilities.Log2.LogStep("Cannot show popups");
                    showPopups = false;
                }
            }

            // With no user name, the failure is reported through AccountProviders.ReportAccount
            // instead of asking the server.
            if (Utilities.StringUtil.A(accountData.UserName)) { Utilities.Log2.LogStep("No user name"); AccountProviders.ReportAccount(windows, showPopups, "Internal Error (NUN)."); return false; }
            // Passes only the user name; the server-side check and any popups are handled by
            // AccountService.ValidateAccount.
            return AccountService.ValidateAccount(accountData.UserName, windows, showPopups);
        }

        /// <summary>
        /// Fills accountData from a server lookup. With a provider type and id, the lookup is by
        /// the built extra id; with None or Guest, it is by the stored user name. notFound is true
        /// only when the server says the user does not exist.
        /// </summary>
        public bool TryConnect(out bool notFound, NetworkAccount.AccountType type = NetworkAccount.AccountType.None, string id = null, bool showErrors = true)
        {
            notFound = false;
            // Details is replaced before any lookup, so every failure path leaves IsSetup2 false
            // and IsUserSetup false.
            accountData.Details = new NetworkAccount.AccountDetails();
            NetworkAccount.AccountDetails details = accountData.Details;

            // Provider accounts are found by id, and their user name is taken from the server
            // instead of the local one.
            if (type != NetworkAccount.AccountType.None && type != NetworkAccount.AccountType.Guest)
            {
                string extraId;
                AccountService.UserInfo2 info;

                if (id == null || Utilities.StringUtil.A(id)) { Utilities.Log2.LogNoteD(null); return false; }

                // AccountProviders.BuildExtraId combines the type and id; a result that fails
                // StringUtil.A ends the attempt.
                extraId = AccountProviders.BuildExtraId(type, id);
                if (Utilities.StringUtil.A(extraId)) return false;
                info = AccountService.GetUserInfo(null, extraId, out notFound, showErrors);
                if (info == null) { extraId = null; return false; }

                accountData.UserName = info.Nickname;

                details.Email = info.CountryCode;
                details.CountryCode = info.AvatarUrl;

                details.PrimaryAvatarId = info.RankIndex;
                details.SecondaryAvatarId = info.RankIndex;

                accountData.ExtraId = extraId;
                // Any account found through a provider id is marked verified.
                accountData.IsVerified = true;
            }
            else
            {
                AccountService.UserInfo2 info;

                if (Utilities.StringUtil.A(accountData.UserName)) { Utilities.Log2.LogStep("No account user name"); return false; }
                // The cast picks the string overload for the extra-id argument.
                info = AccountService.GetUserInfo(accountData.UserName, (string)null, out notFound, showErrors);
                if (info == null) return false;

                details.Email = info.CountryCode;
                details.CountryCode = info.AvatarUrl;

                details.PrimaryAvatarId = info.RankIndex;
                details.SecondaryAvatarId = info.RankIndex;

                // Name-based accounts are verified only when the server's Tier is above zero.
                accountData.IsVerified = info.Tier > 0;
            }

            // Set only after a successful lookup, which completes the setup that IsUserSetup
            // checks.
            details.IsSetup2 = true;

            // Runs after IsSetup2 is set, because UpdateCountryInfo returns early for users who
            // are not set up.
            UpdateCountryInfo();

            return true;
        }

        /// <summary>
        /// Rebuilds countryInfo from Details.CountryCode. It needs a set-up user and a launcher
        /// with an Overlay; otherwise the name stays empty and the method returns false.
        /// </summary>
        bool UpdateCountryInfo()
        {
            // A new object is assigned first, so a failure never leaves the previous country name
            // visible.
            countryInfo = new NetworkAccount.CountryInfo();

            if (IsUserSetup() == false) { Utilities.Log2.LogStep("User not setup."); return false; }

            if (launcher?.Overlay == null) { Utilities.Log2.LogStep("No countries."); return false; }

            // CountryFlagDisplay.CodeToName maps the stored code to a display name.
            countryInfo.CountryName = App.Menus.CountryFlagDisplay.CodeToName(accountData.Details.CountryCode);

            return true;
        }

        /// <summary>
        /// Completes setup for a stored name-based account by asking the server. It needs a user
        /// name, a password and the verified flag, and messages go through windows when it is not
        /// null.
        /// </summary>
        public bool Login(App.Widgets.WindowManager windows)
        {
            // An account that is already set up is reported as success without contacting the
            // server.
            if (IsUserSetup())
            {
                windows?.c("You are already logged in.");
                return true;
            }

            if (Utilities.StringUtil.A(accountData.UserName)) { windows?.c("Username is not ok."); return false; }
            if (Utilities.StringUtil.A(accountData.Password)) { windows?.c("Password is not ok."); return false; }
            if (accountData.IsVerified == false) { windows?.c("This account is not verified."); return false; }

            // Shows a progress message before the blocking lookup.
            windows?.c((string)null, "Connecting...");

            bool notFound;
            // Only name-based lookup is used here, so the stored password is checked for presence
            // but is not sent by this call.
            if (this.TryConnect(out notFound, NetworkAccount.AccountType.None, null, true) == false)
            {
                if (notFound) windows?.c("This account does not exist.");
                else windows?.c("Could not connect.");

                return false;
            }

            // Forces the next UpdateMenuItems call to rebuild the menu text with the new state.
            ResetRefreshTime();

            return true;
        }

        public void SetupNetworkAccount(App.Widgets.WindowManager windows, string name, System.Action onComplete)
        {
            if (IsFeatureDisabled() == false) { Utilities.Log2.LogNoteN(null); return; }
            if (IsUserSetup()) return;

            windows?.c((string)null, "Setting up your network account...");

            // The callback shows a non-empty message only when windows.aN() returns false, and
            // then runs onComplete.
            this.SetStatusCallback(windows, name, (message) =>
            {
                if (windows?.aN() == false && Utilities.StringUtil.a(message)) windows?.c(message);

                onComplete?.Invoke();
            });
        }

        public void SetStatusCallback(App.Widgets.WindowManager windows, string name, NetworkAccount.StatusCallback callback)
        {
            if (IsFeatureDisabled() == false) { Utilities.Log2.LogNoteN(null); return; }
            statusCallback = callback;
            Utilities.Log2.LogNoteH(null);
        }

        /// <summary>
        /// Clears the in-memory account and, when an Account2 is given, deletes its account file so
        /// that the next LoadAccountFiles finds nothing. Rankings, countryInfo and the subscription
        /// cache are not touched.
        /// </summary>
        public void Logout(App.Core.Account2 account, Game.MultiplayerSession2 session)
        {
            // The avatar is unloaded before the account data it depends on is dropped.
            StopAvatar();

            session?.Disconnect();

            // Unlike ResetAccount, this leaves Version at its default value, but the file is
            // deleted below, so nothing old gets reloaded.
            accountData = new NetworkAccount.AccountData();
            ResetRefreshTime();

            // With no Account2, only memory is cleared and the saved file remains.
            if (account != null)
            {
                string fileName = account.B(AccountFileSuffix); // Account info
                if (Utilities.StringUtil.a(fileName) && App.Core.FileStore.h(fileName, false)) App.Core.FileStore.G(fileName, true);
            }
        }

        /// <summary>
        /// Same result as IsUserSetup.
        /// </summary>
        public bool IsSetupComplete()
        {
            if (IsUserSetup()) return true;

            return false;
        }

        /// <summary>
        /// Forwards to UpdateAvatar.
        /// </summary>
        public bool RefreshAvatar()
        {
            return UpdateAvatar();
        }

        public void StopAvatar()
        {
            DisposeAvatar();
        }

        public void UpdateMenuItems(App.Widgets.Button accountItem, App.Widgets.Button actionItem)
        {
            // Menu text is rebuilt at most once per 10 units of profile.Time. ResetRefreshTime sets
            // the next refresh to 0 to force one.
            if (profile.Time < nextMenuRefresh) return;
            nextMenuRefresh = profile.Time + 10;

            // The text depends on setup and the verified flag; each button is optional and skipped
            // when null.
            if (accountItem != null)
            {
                if (IsUserSetup())
                {
                    if (accountData.IsVerified == true) accountItem.B("Network Account: " + accountData.UserName);
                    else accountItem.B("Network Account: " + accountData.UserName + " (Not Verified)");
                }
                else accountItem.B("Network Account: Not setup");
            }

            if (actionItem != null)
            {
                if (IsUserSetup()) actionItem.B("Details");
                else actionItem.B("Setup");
            }
        }

        /// <summary>
        /// Makes room the current entry in both ranking lists, adding a new entry with State 1 to
        /// each list that lacks it. The indexes are cleared first, so a rejected room leaves no
        /// current ranking.
        /// </summary>
        public bool AddRoomRanking(Game.NetworkMessages.Room room) // Setup levels (and allow submission)
        {
            int allTime, monthly;

            //

            allTimeIndex = -1;
            monthlyIndex = -1;

            if (room?.IsSetup(true) != true) { Utilities.Log2.LogNoteD(null); return false; }

            //

            if (allTimeRankings != null)
            {
                // Example: with three all-time entries and no match, a new entry goes in at index
                // 3 and allTimeIndex becomes 3. With a match at index 1, nothing is added and
                // allTimeIndex becomes 1.
                if (FindAllTimeRanking(room, out allTime, false) == null || allTime < 0)
                {
                    // Stores a new Room built from the argument, not the caller's object.
                    allTimeRankings.Add(new NetworkAccount.RoomRanking() { Room = new Game.NetworkMessages.Room(room), State = 1 }); // Setup
                    allTime = allTimeRankings.Count - 1;
                }

                allTimeIndex = allTime;
            }
            else Utilities.Log2.LogNoteR(null);

            if (monthlyRankings != null)
            {
                if (FindMonthlyRanking(room, out monthly, false) == null || monthly < 0)
                {
                    monthlyRankings.Add(new NetworkAccount.RoomRanking() { Room = new Game.NetworkMessages.Room(room), State = 1 }); // Setup
                    monthly = monthlyRankings.Count - 1;
                }

                monthlyIndex = monthly;
            }
            else Utilities.Log2.LogNoteR(null);

            return true;
        }

        /// <summary>
        /// Linear search by Room.Is; index is -1 whenever null is returned, including for a null
        /// list or an unset room.
        /// </summary>
        public NetworkAccount.RoomRanking FindAllTimeRanking(Game.NetworkMessages.Room room, out int index, bool logMissing)
        {
            index = -1;
            if (allTimeRankings == null) { Utilities.Log2.LogNoteR(null); return null; }
            if (room?.IsSetup(true) != true) { Utilities.Log2.LogNoteD(null); return null; }

            for (int position = 0; position < allTimeRankings.Count; position++)
            {
                var ranking = allTimeRankings[position];
                // Null entries and entries without a room are skipped instead of matched.
                if (ranking != null && ranking.Room?.Is(room) == true)
                {
                    index = position;
                    return ranking;
                }
            }

            // A missing room is logged only on request, because AddRoomRanking treats it as a
            // normal case.
            if (logMissing) Utilities.Log2.LogNoteF(null);
            return null;
        }

        /// <summary>
        /// Mirrors FindAllTimeRanking for the monthly list.
        /// </summary>
        public NetworkAccount.RoomRanking FindMonthlyRanking(Game.NetworkMessages.Room room, out int index, bool logMissing)
        {
            index = -1;
            if (monthlyRankings == null) { Utilities.Log2.LogNoteR(null); return null; }
            if (room?.IsSetup(true) != true) { Utilities.Log2.LogNoteD(null); return null; }

            for (int position = 0; position < monthlyRankings.Count; position++)
            {
                var ranking = monthlyRankings[position];
                if (ranking != null && ranking.Room?.Is(room) == true)
                {
                    index = position;
                    return ranking;
                }
            }

            if (logMissing) Utilities.Log2.LogNoteF(null);
            return null;
        }

        /// <summary>
        /// Returns the entry chosen by the last AddRoomRanking for the monthly or the all-time
        /// list. daily is not supported and always yields null, and monthly takes precedence when
        /// both flags are set.
        /// </summary>
        internal NetworkAccount.RoomRanking GetCurrentRanking(bool monthly, bool daily, bool logMissing = true)
        {
            NetworkAccount.RoomRanking ranking;

            //

            if (monthly)
            {
                if (monthlyRankings == null || monthlyIndex < 0)
                {
                    if (logMissing) Utilities.Log2.LogNoteF(null);
                    return null;
                }

                // ListUtil.A fetches the element at monthlyIndex.
                ranking = Utilities.ListUtil.A(monthlyRankings, monthlyIndex, true);
                // An entry whose room is no longer set up is removed and the index cleared, so
                // later calls return null until AddRoomRanking runs again.
                if (ranking == null || ranking.Room?.IsSetup(true) != true)
                {
                    Utilities.Log2.LogStep("Invalid monthly ranking " + monthlyIndex.ToString() + ".");
                    monthlyRankings.RemoveAt(monthlyIndex);
                    monthlyIndex = -1;
                    return null;
                }

                return ranking;
            }
            else if (daily) { Utilities.Log2.LogNoteM(null); return null; }
            else
            {
                // The all-time branch applies the same rules to allTimeRankings and allTimeIndex.
                if (allTimeRankings == null || allTimeIndex < 0)
                {
                    if (logMissing) Utilities.Log2.LogNoteF(null);
                    return null;
                }

                ranking = Utilities.ListUtil.A(allTimeRankings, allTimeIndex, true);
                if (ranking == null || ranking.Room?.IsSetup(true) != true)
                {
                    Utilities.Log2.LogStep("Invalid all time ranking " + allTimeIndex.ToString() + ".");
                    allTimeRankings.RemoveAt(allTimeIndex);
                    allTimeIndex = -1;
                    return null;
                }

                return ranking;
            }
        }

        public bool UpdateRanking(bool monthly, bool daily)
        {
            // Clears the current entry's counts and records, then fills them from
            // AccountService.GetRatings. On failure the entry keeps zero counts and State 1.
            NetworkAccount.RoomRanking ranking = GetCurrentRanking(monthly, daily);

            if (ranking == null) return false;

            //

            ranking.Capacity = 0;
            ranking.UsedCount = 0;
            ranking.ReservedCount = 0;
            ranking.Score = 0;
            ranking.Records = null;
            // State 1 marks the entry as waiting; it becomes 0 only after the server reply has
            // been copied in.
            ranking.State = 1;

            App.Core.Messages.VoteTally tally;
            string message;

            // message is logged only when the call fails.
            tally = AccountService.GetRatings(ranking.Room, monthly, daily, GetUserName(), out message);
            if (tally == null)
            {
                if (Utilities.StringUtil.a(message)) Utilities.Log2.LogStep("Msg: " + message);
                return false;
            }

            // Tally fields map as Total to Capacity, Yes to UsedCount, No to ReservedCount and
            // Count to Score.
            ranking.Capacity = tally.Total;
            ranking.UsedCount = tally.Yes;
            ranking.ReservedCount = tally.No;
            ranking.Score = tally.Count;

            //

            if (LoginSession.QuaternaryFlag && monthly == false && daily == false) SubmitRanking(ranking);

            // Set even when the optional SubmitRanking call failed.
            ranking.State = 0;

            return true;
        }

        /// <summary>
        /// Passes the ranking to AccountService.LoadGames and logs any server message; the result
        /// is returned but UpdateRanking ignores it.
        /// </summary>
        bool SubmitRanking(NetworkAccount.RoomRanking ranking)
        {
            string message;
            bool result = AccountService.LoadGames(GetUserName(), ranking, out message);
            if (Utilities.StringUtil.a(message)) Utilities.Log2.LogStep("Msg: " + message);
            return result;
        }

        /// <summary>
        /// Adds room to both lists if needed and marks both entries as State 1. The result is false
        /// only when setup fails or the all-time entry cannot be found; a missing monthly entry is
        /// ignored.
        /// </summary>
        public bool RecordRoom(Game.NetworkMessages.Room room) // Setup levels (and allow submission)
        {
            if (room?.IsSetup(true) != true) { Utilities.Log2.LogNoteD(null); return false; }

            //

            bool result = true;
            // AddRoomRanking already sets the current indexes, so the searches below only serve to
            // reach the entries.
            if (AddRoomRanking(room) == false) { Utilities.Log2.LogNoteH(null); return false; }

            NetworkAccount.RoomRanking ranking;
            int index;

            // Searching with logMissing true logs any room that AddRoomRanking did not add.
            ranking = this.FindAllTimeRanking(room, out index, true); // Setup
            if (ranking != null) { ranking.State = 1; }
            else result = false;

            ranking = this.FindMonthlyRanking(room, out index, true);
            if (ranking != null) { ranking.State = 1; }

            return result;
        }

        /// <summary>
        /// Pushes the user name, email and extra id to the server once per saved account. It needs
        /// a set-up user with at least one of email or extra id.
        /// </summary>
        public bool PrepareNetworkSetup()
        {
            if (IsUserSetup() == false ||
                (Utilities.StringUtil.A(GetAccountDetails().Email) && Utilities.StringUtil.A(GetAccountData().ExtraId))) { Utilities.Log2.LogNoteR(null); return false; }

            // IsSynced is stored in the account file, so an account synced before is not sent
            // again after reloading.
            if (GetAccountData().IsSynced) return true;
            // Without LoginSession.PrimaryFlag, this returns success without sending and without
            // setting IsSynced, so a later call with the flag set will still send.
            if (!LoginSession.PrimaryFlag) return true; // Success

            if (AccountService.UpdateProfile(GetUserName(), GetAccountDetails().Email, GetAccountData().ExtraId) == false) return false;

            // Set only after UpdateProfile succeeds, so a failed send is retried on the next call.
            GetAccountData().IsSynced = true;

            return true;
        }

        // Avatar

        public App.Cameras.AvatarTextures GetAvatarManager() { return avatarTextures; }
        public App.Cameras.SpeechBubble GetAvatarView() { return avatarBubble; }

        /// <summary>
        /// The bubble renders with the texture manager created just before it and shares the same
        /// profile.
        /// </summary>
        void CreateAvatar()
        {
            avatarTextures = new App.Cameras.AvatarTextures(profile, true, true);
            avatarBubble = new App.Cameras.SpeechBubble(profile, null, avatarTextures);
        }

        /// <summary>
        /// Reloads avatar textures for a set-up account that has an avatar id. Returning true when
        /// there is nothing to load means "no error", not "loaded".
        /// </summary>
        public bool UpdateAvatar()
        {
            if (IsSetupComplete() == false) return true;
            if (Utilities.StringUtil.A(accountData.Details.GetPreferredAvatarId())) return true; // Not set

            // Existing textures are unloaded before the reload.
            DisposeAvatar(); // Stop updating

            if (avatarBubble == null) { Utilities.Log2.LogStep("No avatar"); return false; }

            // The result comes from avatarTextures.LoadResources.
            return avatarTextures.LoadResources();
        }

        /// <summary>
        /// Safe to call before or after the avatar exists, because of the null check.
        /// </summary>
        public void DisposeAvatar()
        {
            if (avatarTextures != null) avatarTextures.Unload();
        }

        /// <summary>
        /// Assumes the constructor has run; avatarTextures is not checked for null.
        /// </summary>
        public void ReloadAvatar()
        {
            avatarTextures.EnsureLoaded();
        }

        /// <summary>
        /// Keeps the bubble and the stored avatar ids in agreement. A stored id is parsed into the
        /// bubble's settings; with no id, the bubble's current settings are written into both id
        /// fields instead. The bubble is then presented either way.
        /// </summary>
        public void ApplyAvatarSettings()
        {
            if (Utilities.StringUtil.a(accountData.Details.GetPreferredAvatarId())) { avatarBubble.settings.ParseAvatarText(accountData.Details.GetPreferredAvatarId()); avatarBubble.ApplySettings(null); }
            else
            {
                Utilities.Log2.LogHint("Avatar text was not set.");
                // The fallback stores forms 1 and 2 into the primary and secondary ids, the same
                // split CreateAccount uses.
                accountData.Details.PrimaryAvatarId = avatarBubble.settings.ToAvatarText(1); accountData.Details.SecondaryAvatarId = avatarBubble.settings.ToAvatarText(2);
            }
            avatarBubble.Present(false);
        }

        /// <summary>
        /// Stores the bubble's current settings in both avatar id fields, and calls AccountService
        /// only for a set-up user.
        /// </summary>
        public void SaveAvatarIds()
        {
            accountData.Details.PrimaryAvatarId = avatarBubble.settings.ToAvatarText(1); accountData.Details.SecondaryAvatarId = avatarBubble.settings.ToAvatarText(2);

            if (IsUserSetup()) AccountService.ResetPassword(GetUserName(), accountData.Details.SecondaryAvatarId);
        }

        /// <summary>
        /// Returns a snapshot of the stored subscription fields, refreshing them from the server
        /// first when refresh is true. It returns null with an error text when there are no account
        /// details or the refresh fails; on success error is set to null.
        /// </summary>
        public NetworkAccount.SubscriptionStatus? GetSubscriptionStatus(bool refresh, ref string error, bool force = false)
        {
            NetworkAccount.AccountDetails details = accountData?.Details;
            if (details == null) { Utilities.Log2.LogNoteR(null); error = "UI Not Setup"; return null; }

            if (refresh)
            {
                // A refresh skipped by the three-hour throttle counts as success and returns the
                // stored values.
                if (RefreshSubscription(ref error, force) == false) return null;
            }

            error = null;

            // Example: SubscriptionType 2 with IsPromptPending false gives IsTrial true (2 >= 1)
            // and IsPending true (2 > 1). Type 0 gives both false unless the prompt flag is set.
            return new NetworkAccount.SubscriptionStatus()
            {
                IsTrial = details.SubscriptionType >= 1,

                ExpiryDate = details.ExpiryDate,
                Level = details.SubscriptionLevel,

                IsPending = (details.IsPromptPending == true || details.SubscriptionType > 1)
            };
        }

        /// <summary>
        /// Fetches the subscription status, merges it with the SaveStorage cache, applies it to
        /// Details and writes the cache back. It contacts the server only when forced or once
        /// nextSubscriptionCheck has passed.
        /// </summary>
        bool RefreshSubscription(ref string error, bool force = false)
        {
            string message;

            NetworkAccount.AccountDetails details = accountData?.Details;
            if (details == null) { Utilities.Log2.LogNoteR(null); error = "Not Setup"; return false; }

            // A throttled call returns true without changing anything, so callers cannot tell a
            // skip from a real update.
            if (force == false && DateTime.Now < nextSubscriptionCheck) return true;

            //

            bool found;
            App.Core.CalendarDate? expiry;
            sbyte type;
            System.Nullable<byte> level;

            // On failure the server message, if any, replaces the generic error text.
            if (AccountService.GetPlayerStatus(accountData.UserName, out found, out expiry, out type, out level, out message) == false)
            {
                error = "Get subscription info error.";
                if (Utilities.StringUtil.a(message)) { error = "Server: " + message; Utilities.Log2.LogStep("Msg: " + message); }
                return false;
            }

            error = null;

            // The merge must come before ApplySubscription, and the cache is saved afterwards, so
            // a cached type and expiry carry through to Details and back to storage.
            MergeSubscriptionCache(ref found, ref expiry, ref type, level);
            ApplySubscription(found, expiry, type, true, level, message);

            SaveSubscriptionCache();

            return true;
        }

        /// <summary>
        /// Writes a server or cached answer into Details and restarts the three-hour throttle.
        /// SubscriptionLevel changes only when updateLevel is set, and the prompt flag is raised
        /// for found subscriptions of any type other than 1.
        /// </summary>
        void ApplySubscription(bool found, App.Core.CalendarDate? expiry, sbyte type, bool updateLevel, System.Nullable<byte> level, string message)
        {
            NetworkAccount.AccountDetails details = accountData?.Details;

            if (details == null) { Utilities.Log2.LogNoteR(null); return; }

            if (Utilities.StringUtil.a(message)) Utilities.Log2.LogStep("Message: " + message);

            // The throttle restarts on every apply, including those made through FetchSubscription
            // and FetchSubscriptionAt.
            nextSubscriptionCheck = DateTime.Now.AddHours(3); // Wait no less than 3 hours.

            // When nothing is found the prompt flag is cleared. The expiry and type assignments
            // below run in every case, so they overwrite the reset with the values passed in.
            if (found == false)
            {
                // Reset

                details.ExpiryDate = default(App.Core.CalendarDate);
                details.SubscriptionType = 0;
                details.IsPromptPending = false;
            }

            // A null expiry becomes the default CalendarDate, which GetState then reads as
            // NotStarted.
            if (expiry.HasValue) details.ExpiryDate = expiry.Value;
            else details.ExpiryDate = default(App.Core.CalendarDate);
            details.SubscriptionType = type;
            if (updateLevel) details.SubscriptionLevel = level;

            // Example: found with type 2 sets IsPromptPending. Found with type 1 leaves the flag
            // as it was. Not found leaves it false from the reset above.
            if (found)
            {
                if (type != 1) details.IsPromptPending = true; // Show window
            }
        }

        /// <summary>
        /// Asks the server directly with flag, without the throttle or the cache merge. It leaves
        /// SubscriptionLevel unchanged and then writes the cache. success and the return value are
        /// true only after a server answer has been applied.
        /// </summary>
        public bool FetchSubscription(bool flag, out string error, out bool success)
        {
            bool found;
            App.Core.CalendarDate? expiry;
            sbyte type;

            string message;

            //

            error = null;
            success = false;

            if (AccountService.GetPlayerStatusWithFlag(accountData.UserName, flag, out found, out expiry, out type, out message) == false) { if (Utilities.StringUtil.a(message)) Utilities.Log2.LogStep("Msg: " + message); return false; }

            ApplySubscription(found, expiry, type, false, null, message);

            SaveSubscriptionCache();

            success = true;

            return true;
        }

        /// <summary>
        /// Sends date, option and value to AccountService.UpdatePlayerStatus and applies the
        /// returned status the same way FetchSubscription does.
        /// </summary>
        public bool FetchSubscriptionAt(bool flag, App.Core.CalendarDate? date, bool option, sbyte value, out string error, out bool success)
        {
            bool found;
            App.Core.CalendarDate? expiry;
            sbyte type;

            string message;

            //

            error = null;
            success = false;

            if (AccountService.UpdatePlayerStatus(accountData.UserName, flag, date, option, value, out found, out expiry, out type, out message) == false) { if (Utilities.StringUtil.a(message)) Utilities.Log2.LogStep("Msg: " + message); return false; }

            ApplySubscription(found, expiry, type, false, null, message);

            SaveSubscriptionCache();

            success = true;

            return true;
        }

        /// <summary>
        /// Builds the subscription page link from programName and the stored user name as query
        /// values. The method always returns true and always sets openExternally to false.
        /// </summary>
        public bool GetSubscriptionUrl(out string url, out bool openExternally)
        {
            url = "https://www.studio.example/account/subscription_ig.php?program=" + programName + "&userName=" + accountData.UserName;
            // Only provider accounts with an extra id that passes StringUtil.a get the eid and dtn
            // values; guest and None accounts do not.
            if (accountData.AccountKind != NetworkAccount.AccountType.Guest && accountData.AccountKind != NetworkAccount.AccountType.None && Utilities.StringUtil.a(accountData.ExtraId))
            {
                url += "&eid=" + accountData.ExtraId;
                url += string.Format("&dtn={0}", App.Core.BlockExpiry.e().c());
            }

            openExternally = false;
            return true;
        }

        /// <summary>
        /// Both of these forward to GetSubscriptionUrl and give the same result.
        /// </summary>
        public bool GetSubscriptionLink(out string url, out bool openExternally)
        {
            return GetSubscriptionUrl(out url, out openExternally);
        }

        public bool GetSubscriptionPageUrl(out string url, out bool openExternally)
        {
            return GetSubscriptionUrl(out url, out openExternally);
        }

        /// <summary>
        /// Sets the prompt flag and writes it to the cache. It fails only when there are no account
        /// details.
        /// </summary>
        public bool SetShowPrompt(bool show = true)
        {
            NetworkAccount.AccountDetails details = accountData?.Details;
            if (details == null) { Utilities.Log2.LogNoteR(null); return false; }

            details.IsPromptPending = show;

            SaveSubscriptionCache();

            return true;
        }

        /// <summary>
        /// Writes SubscriptionType, ExpiryDate and the prompt flag to the SaveStorage slot, outside
        /// the account file. A serialization failure is dropped silently.
        /// </summary>
        void SaveSubscriptionCache()
        {
            NetworkAccount.AccountDetails details = accountData?.Details;
            if (details == null) { Utilities.Log2.LogNoteR(null); return; }

            // The prompt flag is stored in the IsOptedOut field. MergeSubscriptionCache does not
            // read it back.
            byte[] data = App.Core.DataHelpers.SerializeProto<NetworkAccount.SubscriptionCache>(new NetworkAccount.SubscriptionCache() { Type = details.SubscriptionType, ExpiryDate = details.ExpiryDate, IsOptedOut = details.IsPromptPending }, true);
            if (data == null) return;

            Utilities.SaveStorage.Save(subscriptionStorageName, new Utilities.SaveStorage.StorageOptions(null, storageAppName, false, true, false, false), data);
        }

        /// <summary>
        /// Combines the server answer with the cached one, changing only the ref values. A missing
        /// or unreadable cache leaves the server values untouched.
        /// </summary>
        void MergeSubscriptionCache(ref bool found, ref App.Core.CalendarDate? expiry, ref sbyte type, System.Nullable<byte> level)
        {
            NetworkAccount.SubscriptionCache cache;

            //

            byte[] data = Utilities.SaveStorage.Load(subscriptionStorageName, new Utilities.SaveStorage.StorageOptions(null, storageAppName, false, true, false, false), false);
            if (data == null) return;

            cache = App.Core.DataHelpers.DeserializeProto<NetworkAccount.SubscriptionCache>(data, true);
            if (cache == null) return;

            // Example: the server reports nothing found but the cache has Type 2. found becomes
            // true, and expiry and type are taken from the cache while the server values are
            // dropped.
            if (found == false && cache.Type > 0)
            {
                found = true;
                expiry = cache.ExpiryDate;
                type = cache.Type;
                return;
            }

            // Runs only when the server type is above zero. Example: server type 1 and cache type
            // 2 give type 2, and of the two expiry dates the earlier one is kept.
            if (type > 0)
            {
                if (cache.Type > type) type = cache.Type;
                // With a null expiry the lifted comparison is false, so a null server expiry stays
                // null.
                if (cache.ExpiryDate < expiry) expiry = cache.ExpiryDate;
            }
        }

        // Data

        [ProtoContract]
        public class AccountData // Account
        {
            /// <summary>
            /// Protobuf tag numbers identify fields in saved account files. Changing or reusing
            /// them makes old files read into the wrong fields, and the only guard on load is the
            /// Version check.
            /// </summary>
            [ProtoMember(1)] public int Version;

            [ProtoMember(2)] public string UserName;
            [ProtoMember(3)] public string Password;

            [ProtoMember(4)] public bool IsVerified;
            /// <summary>
            /// The initializer gives a new AccountData non-null Details, which most methods
            /// dereference without checking.
            /// </summary>
            [ProtoMember(5)] public NetworkAccount.AccountDetails Details = new NetworkAccount.AccountDetails();
            [ProtoMember(6)] public NetworkAccount.AccountType AccountKind;
            /// <summary>
            /// Set by PrepareNetworkSetup after a successful profile upload and saved with the
            /// account.
            /// </summary>
            [ProtoMember(7)] public bool IsSynced;
            [ProtoMember(8)] public bool IsLocked;
            [ProtoMember(9)] public bool SkipPrompt;
            /// <summary>
            /// Holds the id built by AccountProviders.BuildExtraId. ValidateAccount and the
            /// subscription link read it to tell provider accounts from guest and None accounts.
            /// </summary>
            [ProtoMember(10)] public string ExtraId;

            /// <summary>
            /// Read-only alias of UserName.
            /// </summary>
            public string ayg => UserName;
        }

        /// <summary>
        /// Only TryConnect, CreateAccount and the subscription methods write these fields, and all
        /// of them are saved with the account through tag 5 of AccountData.
        /// </summary>
        [ProtoContract]
        public class AccountDetails // Info from server (for display purposes)
        {
            [ProtoMember(1)] public bool IsSetup2;
            [ProtoMember(2)] public string Email;
            [ProtoMember(3)] public string CountryCode; // Country Code, e.g. AU
            /// <summary>
            /// A default value means no subscription date; the IsDatedAfter2021 check turns such a
            /// value into NotStarted.
            /// </summary>
            [ProtoMember(4)] public App.Core.CalendarDate ExpiryDate;
            /// <summary>
            /// Above zero means a subscription exists; 1 is treated as a trial that needs no
            /// prompt, and values above 1 raise the prompt.
            /// </summary>
            [ProtoMember(5)] public sbyte SubscriptionType;
            [ProtoMember(6)] public string PrimaryAvatarId;
            [ProtoMember(7)] public bool IsPromptPending; // Show window
            /// <summary>
            /// Null when no level is known. Only RefreshSubscription changes it.
            /// </summary>
            [ProtoMember(8)] public System.Nullable<byte> SubscriptionLevel;
            [ProtoMember(9)] public string SecondaryAvatarId;

            public string ayl => Email;
            public string ayM => CountryCode;
            public string ayn => PrimaryAvatarId;
            public string ayP => SecondaryAvatarId;

            /// <summary>
            /// Returns SecondaryAvatarId when it passes StringUtil.a, and PrimaryAvatarId
            /// otherwise. The avatar checks in LoadAccountFile, UpdateAvatar and
            /// ApplyAvatarSettings all go through this method.
            /// </summary>
            public string GetPreferredAvatarId() // For Display Purposes
            {
                if (Utilities.StringUtil.a(SecondaryAvatarId)) return SecondaryAvatarId;
                return PrimaryAvatarId;
            }
        }

        // For UI only (don't save)
        public class CountryInfo
        {
            /// <summary>
            /// Filled only by UpdateCountryInfo, and empty whenever that method fails.
            /// </summary>
            public string CountryName;

            public string ayp => CountryName;
        }

        /// <summary>
        /// Part of RoomRanking.Records and saved inside the ranking file, so its tag numbers are
        /// bound to that file format as well.
        /// </summary>
        [ProtoContract]
        public class RankingData
        {
            [ProtoMember(1)] public sbyte Type;
            [ProtoMember(2)] public RankingEntry[] Entries;
            [ProtoMember(3)] public App.Core.BlockExpiry Timestamp;

            public RankingData()
            {
            }

            /// <summary>
            /// Entries are copied one by one through the RankingEntry copy constructor, so the new
            /// array does not share entry objects with source.
            /// </summary>
            public RankingData(RankingData source)
            {
                Type = source.Type;
                Timestamp = source.Timestamp;
                if (source.Entries != null)
                {
                    Entries = new RankingEntry[source.Entries.Length];
                    for (int index = 0; index < source.Entries.Length; index++)
                    {
                        Entries[index] = new RankingEntry(source.Entries[index]);
                    }
                }
            }
        }

        /// <summary>
        /// A plain value holder; both copy constructors set every field.
        /// </summary>
        [ProtoContract]
        public class RankingEntry
        {
            [ProtoMember(1)] public string Name;
            [ProtoMember(2)] public short Rank;
            [ProtoMember(3)] public bool IsPlaying;
            [ProtoMember(4)] public bool IsSpectator;
            [ProtoMember(5)] public bool IsBot;
            [ProtoMember(6)] public bool IsReady;

            public RankingEntry()
            {
            }

            public RankingEntry(RankingEntry source)
            {
                Name = source.Name;
                Rank = source.Rank;
                IsPlaying = source.IsPlaying;
                IsSpectator = source.IsSpectator;
                IsBot = source.IsBot;
                IsReady = source.IsReady;
            }

            /// <summary>
            /// Builds an entry from a server SlotEntry, one field at a time.
            /// </summary>
            public RankingEntry(App.Core.Messages.SlotEntry entry)
            {
                Name = entry.Label;
                Rank = entry.Offset;
                IsPlaying = entry.IsBooked;
                IsSpectator = entry.IsPublic;
                IsBot = entry.IsOpen;
                IsReady = entry.IsReserved;
            }
        }

        /// <summary>
        /// One room's rating counts and state, held in the two ranking lists and saved in the
        /// ranking file.
        /// </summary>
        [ProtoContract]
        public class RoomRanking
        {
            [ProtoMember(1)] public Game.NetworkMessages.Room Room;
            [ProtoMember(2)] public uint Capacity;
            [ProtoMember(3)] public uint UsedCount;
            [ProtoMember(4)] public uint ReservedCount;
            [ProtoMember(5)] public ushort Score;
            /// <summary>
            /// 1 means set up or waiting for an update, and 0 means updated. Negative values are
            /// dropped by SaveRankings and make LoadRankings delete the file.
            /// </summary>
            [ProtoMember(6)] public sbyte State;
            [ProtoMember(7)] public RankingData[] Records;

            public RoomRanking()
            {
            }

            /// <summary>
            /// Deep copy: the room goes through the Room copy constructor and each record through
            /// RankingData's, so edits to the copy do not reach source.
            /// </summary>
            public RoomRanking(RoomRanking source)
            {
                Room = new Game.NetworkMessages.Room(source.Room);
                Capacity = source.Capacity;
                UsedCount = source.UsedCount;
                ReservedCount = source.ReservedCount;
                Score = source.Score;
                State = source.State;
                if (source.Records != null)
                {
                    Records = new RankingData[source.Records.Length];
                    for (int index = 0; index < source.Records.Length; index++)
                    {
                        Records[index] = new RankingData(source.Records[index]);
                    }
                }
            }

            /// <summary>
            /// Example: Capacity 10, UsedCount 4 and ReservedCount 3 give 3. UsedCount 6 with
            /// ReservedCount 5 exceeds 10, so the method logs and returns 0 instead of wrapping the
            /// unsigned subtraction.
            /// </summary>
            public uint GetRemaining()
            {
                if (UsedCount + ReservedCount > Capacity)
                {
                    Utilities.Log2.LogNoteH(null);
                    return 0;
                }

                return Capacity - (UsedCount + ReservedCount);
            }
        }

        /// <summary>
        /// The on-disk layout of the ranking file, versioned by FileVersion.
        /// </summary>
        [ProtoContract]
        class SaveData
        {
            [ProtoMember(1)] public float FileVersion;
            [ProtoMember(2)] public System.Collections.Generic.List<NetworkAccount.RoomRanking> AllTimeRankings;
            [ProtoMember(3)] public System.Collections.Generic.List<NetworkAccount.RoomRanking> MonthlyRankings;
            /// <summary>
            /// Compared against the current value on load to decide whether the monthly list is
            /// still current.
            /// </summary>
            [ProtoMember(4)] public App.Core.CalendarDate Day;
        }

        /// <summary>
        /// The type of the callback that SetStatusCallback stores.
        /// </summary>
        public delegate void StatusCallback(string message);

        /// <summary>
        /// Saved as an int in AccountData.AccountKind, so renumbering would change the meaning of
        /// existing account files.
        /// </summary>
        public enum AccountType : int
        {
            None = 0,
            Guest = 1,
            Discord = 2,
            Facebook = 3,
            Steam = 4,
            Google = 5,
            iOSGameCenter = 6,
            Android = 7,
            AndroidAmazon = 8,
        }

        /// <summary>
        /// Computed by SubscriptionStatus.GetState and used to choose GetDescription's text.
        /// </summary>
        public enum SubscriptionState : int
        {
            NotStarted = 0,
            TrialExpired = 1,
            SubscriptionExpired = 2,
            TrialActive = 3,
            SubscriptionActive = 4,
        }

        /// <summary>
        /// A value snapshot built by GetSubscriptionStatus. Changing it does not change the
        /// account's Details.
        /// </summary>
        public struct SubscriptionStatus
        {
            public bool IsTrial;

            public App.Core.CalendarDate ExpiryDate;
            public System.Nullable<byte> Level;

            public bool IsPending;

            public bool IsDatedAfter2021()
            {
                if (ExpiryDate.Year >= 2021) return true;
                return false;
            }

            /// <summary>
            /// A date that fails IsDatedAfter2021 is logged and counted as expired.
            /// </summary>
            public bool IsExpired()
            {
                if (IsDatedAfter2021() == false) { Utilities.Log2.LogNoteF(null); return true; }
                // Compares only the date parts of ExpiryDate.A(true) and today in UTC. The <=
                // means an expiry dated today already counts as expired.
                if (ExpiryDate.A(true).Date <= System.DateTime.UtcNow.Date) return true;
                return false;
            }

            /// <summary>
            /// True only for a dated expiry that is later than today.
            /// </summary>
            public bool IsActive() { return IsDatedAfter2021() == true && IsExpired() == false; }

            /// <summary>
            /// Example: a trial whose expiry is later than today gives TrialActive, the same trial
            /// with a past or today's expiry gives TrialExpired, and a default expiry gives
            /// NotStarted whatever IsTrial says.
            /// </summary>
            public NetworkAccount.SubscriptionState GetState()
            {
                if (!IsDatedAfter2021()) return NetworkAccount.SubscriptionState.NotStarted;

                if (IsExpired() == true)
                {
                    if (IsTrial == true) return NetworkAccount.SubscriptionState.TrialExpired;
                    return NetworkAccount.SubscriptionState.SubscriptionExpired;
                }
                else
                {
                    if (IsTrial == true) return NetworkAccount.SubscriptionState.TrialActive;
                    return NetworkAccount.SubscriptionState.SubscriptionActive;
                }
            }

            /// <summary>
            /// date is formatted even for NotStarted, where the text does not use it.
            /// </summary>
            public string GetDescription()
            {
                string date = ExpiryDate.A(true).ToLongDateString();

                switch (GetState())
                {
                    case NetworkAccount.SubscriptionState.NotStarted: return "Start a free 30 Day trial!";

                    case NetworkAccount.SubscriptionState.TrialExpired: return "Your trial period expired on " + date + ".";
                    case NetworkAccount.SubscriptionState.SubscriptionExpired: return "Your subscription expired on " + date + ".";
                    case NetworkAccount.SubscriptionState.TrialActive: return "Your trial period is active until " + date + ".";
                    case NetworkAccount.SubscriptionState.SubscriptionActive: return "Your subsciption is active until " + date + ".";

                    default:
                        Utilities.Log2.LogNoteH(null);
                        return "?";
                }
            }
        }

        /// <summary>
        /// The protobuf layout of the SaveStorage slot shared by SaveSubscriptionCache and
        /// MergeSubscriptionCache; its tag numbers must stay stable across program runs.
        /// </summary>
        [ProtoContract]
        class SubscriptionCache // Used for caching
        {
            [ProtoMember(1)] public sbyte Type;
            [ProtoMember(2)] public App.Core.CalendarDate ExpiryDate;
            [ProtoMember(3)] public bool IsOptedOut;

            /// <summary>
            /// A short debug text showing all three fields, with the bool formatted by
            /// BoolFormatter.B.
            /// </summary>
            public override string ToString()
            {
                return $"T: {Type}, ED: {ExpiryDate}, OTE: {Utilities.BoolFormatter.B(IsOptedOut)}";
            }
        }
    }
}
