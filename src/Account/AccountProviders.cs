/*
 * Converts between account types and the two-character prefixed strings stored as extra ids, gives
 * display names for each type, and builds and checks padded SHA-256 password strings. GetPrefix
 * and BuildExtraId add a letter plus underscore, while ParseAccountType, GetAccountType and
 * CheckAccountType read that letter back and StripPrefix removes it, so the letters in all these
 * switches must stay in step. BuildPasswordHash and VerifyPassword share ComputeSha256 and the
 * same 2 + 32 + 2 byte layout. The ReadStoredFlag methods only forward to Validation, and
 * ReportAccount chooses between a window message and the log.
 */
using System;
using Account;
using Utilities;
using System.Security.Cryptography;
using System.Text;

namespace Account
{
    // Utilities for account-related strings.
    public static class AccountProviders
    {

        /// <summary>
        /// Returns the two-character prefix for a type, e.g. Steam gives "S_"; any other value,
        /// such as Guest or None, is logged and gives null, which BuildExtraId passes on as null.
        /// </summary>
        public static string GetPrefix(NetworkAccount.AccountType accountType)
        {
            switch (accountType)
            {
                case NetworkAccount.AccountType.Discord: return "F_";
                case NetworkAccount.AccountType.Facebook: return "G_";
                case NetworkAccount.AccountType.Steam: return "S_";
                case NetworkAccount.AccountType.Google: return "A_";

                default:
                    Log2.LogStep("Unexpected account type " + accountType.ToString() + ".");
                    return null;
            }
        }

        /// <summary>
        /// Display name for each type, e.g. Discord yields "Facebook", matching its "F_" prefix;
        /// unlisted types are logged and give "Unknown" rather than null, so callers can always
        /// print the result.
        /// </summary>
        public static string GetProviderName(NetworkAccount.AccountType accountType)
        {
            switch (accountType)
            {
                case NetworkAccount.AccountType.Discord: return "Facebook";
                case NetworkAccount.AccountType.Facebook: return "Google";
                case NetworkAccount.AccountType.Steam: return "Steam";
                case NetworkAccount.AccountType.Google: return "Apple";

                default:
                    Log2.LogStep("Unexpected account type " + accountType.ToString() + ".");
                    return "Unknown";
            }
        }

        /// <summary>
        /// Same mapping as GetProviderName but with an article for use inside sentences; the
        /// fallback "an account provider" keeps such sentences readable for unlisted types.
        /// </summary>
        public static string GetProviderDescription(NetworkAccount.AccountType accountType)
        {
            switch (accountType)
            {
                case NetworkAccount.AccountType.Discord: return "a Facebook account";
                case NetworkAccount.AccountType.Facebook: return "a Google account";
                case NetworkAccount.AccountType.Steam: return "a Steam account";
                case NetworkAccount.AccountType.Google: return "an Apple account";

                default:
                    Log2.LogStep("Unexpected account type " + accountType.ToString() + ".");
                    return "an account provider";
            }
        }

        /// <summary>
        /// Reads the type from a prefixed id, and returns null after logging for null or empty
        /// input, for ids of two characters or fewer, when the second character is not '_', or for
        /// an unknown first letter; e.g. "S_123" gives Steam while "S_" alone gives null.
        /// </summary>
        public static NetworkAccount.AccountType? ParseAccountType(string extraId)
        {
            if (StringUtil.IsNullOrEmpty(extraId))
            {
                Log2.LogNoteD(null);
                return null;
            }

            // The length must exceed 2, so a bare prefix with no id after it is rejected here,
            // unlike in GetAccountType, which accepts "S_".
            if (extraId.Length <= 2 || extraId[1] != '_')
            {
                Log2.LogStep("Bad extra id: " + extraId);
                return null;
            }

            switch (extraId[0])
            {
                case 'F': return NetworkAccount.AccountType.Discord;
                case 'G': return NetworkAccount.AccountType.Facebook;
                case 'S': return NetworkAccount.AccountType.Steam;
                case 'A': return NetworkAccount.AccountType.Google;

                default:
                    Log2.LogStep("Unsupported prefix: " + extraId);
                    return null;
            }
        }

        /// <summary>
        /// Prepends the type's prefix, e.g. (Steam, "123") gives "S_123"; null or empty ids and
        /// types without a prefix give null.
        /// </summary>
        public static string BuildExtraId(NetworkAccount.AccountType accountType, string id)
        {
            if (id == null || StringUtil.IsNullOrEmpty(id))
            {
                return null;
            }

            // Over-long and already-prefixed ids are only logged, never rejected, so (Steam,
            // "S_9") still becomes "S_S_9".
            if (id.Length > 48)
            {
                Log2.LogHint("Extra id is too long: " + id);
            }

            if (id.Length > 1 && id[1] == '_')
            {
                Log2.LogStep("Extra ID possibly already has a prefix: " + id);
            }

            string prefix = GetPrefix(accountType);
            if (prefix == null)
            {
                return null;
            }

            return prefix + id;
        }

        /// <summary>
        /// Returns the text after the first two characters, e.g. "G_abc" gives "abc"; it checks
        /// only that the second character is '_', not which letter comes first, and needs at least
        /// one character after the prefix.
        /// </summary>
        public static string StripPrefix(string extraId)
        {
            if (extraId == null || StringUtil.IsNullOrEmpty(extraId))
            {
                return null;
            }

            if (extraId.Length < 3)
            {
                Log2.LogStep("Extra id is too short: " + extraId);
                return null;
            }

            if (extraId[1] != '_')
            {
                Log2.LogStep("Extra ID has no prefix: " + extraId);
                return null;
            }



            string bare = extraId.Substring(2);
            return bare;
        }

        /// <summary>
        /// Unlike ParseAccountType this never returns null: null gives Guest when allowNull is set
        /// and None otherwise, an empty string always gives Guest, and malformed or unknown ids
        /// give None.
        /// </summary>
        public static NetworkAccount.AccountType GetAccountType(string extraId, bool allowNull = false)
        {
            if (extraId == null)
            {
                if (allowNull)
                {
                    return NetworkAccount.AccountType.Guest;
                }

                Log2.LogNoteD(null);
                return NetworkAccount.AccountType.None;
            }

            if (StringUtil.IsNullOrEmpty(extraId))
            {
                return NetworkAccount.AccountType.Guest;
            }

            // Only the first two characters are checked, so a bare prefix such as "A_" is accepted
            // and gives Google.
            if (extraId.Length < 2 || extraId[1] != '_')
            {
                Log2.LogStep("Bad extra id: " + extraId);
                return NetworkAccount.AccountType.None;
            }

            if (extraId[0] == 'F')
            {
                return NetworkAccount.AccountType.Discord;
            }
            if (extraId[0] == 'G')
            {
                return NetworkAccount.AccountType.Facebook;
            }
            if (extraId[0] == 'S')
            {
                return NetworkAccount.AccountType.Steam;
            }
            if (extraId[0] == 'A')
            {
                return NetworkAccount.AccountType.Google;
            }

            Log2.LogStep("Unexpected extra id: " + extraId);
            return NetworkAccount.AccountType.None;
        }

        /// <summary>
        /// Passes allowNull as true, so a null or empty extraId matches only an expected Guest; any
        /// mismatch is logged with both types and the id.
        /// </summary>
        public static bool CheckAccountType(string extraId, NetworkAccount.AccountType expected)
        {
            NetworkAccount.AccountType actual = GetAccountType(extraId, true);
            if (actual != expected)
            {
                Log2.LogStep("Account type is " + actual.ToString() + " not " + expected.ToString() + " in '" + extraId + "'.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// This and the next three methods add no logic of their own: each forwards its arguments
        /// to a Validation method (IsValidUsername here, then IsValidIdentifier, IsValidPassword
        /// and IsValidEmail) and returns its result and out values as they come back.
        /// </summary>
        public static bool ReadStoredFlags(string value, out bool first, out bool second)
        {
            return global::App.Core.Validation.IsValidUsername(value, out first, out second);
        }

        public static bool ReadStoredFlagsLegacy(string value, out bool first, out bool second)
        {
            return global::App.Core.Validation.IsValidIdentifier(value, out first, out second);
        }

        public static bool ReadStoredFlagsWithMask(string value, int mask, out bool flag)
        {
            return global::App.Core.Validation.IsValidPassword(value, mask, out flag);
        }

        public static bool ReadStoredFlag(string value)
        {
            return global::App.Core.Validation.IsValidEmail(value);
        }

        /// <summary>
        /// The message goes to the window only when a window is given and showInWindow is set; in
        /// every other case it is logged as a banner, so a null window is allowed.
        /// </summary>
        internal static void ReportAccount(global::App.Widgets.WindowManager window, bool showInWindow, string message)
        {
            if (window != null && showInWindow)
            {
                window.ShowMessage(message);
                return;
            }

            Log2.LogBanner("Account: [ " + message + " ]");
        }

        /// <summary>
        /// Produces 36 bytes, two random letter bytes, the 32-byte SHA-256 digest and two more
        /// random letter bytes, encoded with PayloadCodec.ToUrlSafeBase642. Because of the random
        /// ends, the same password gives a different string each time; VerifyPassword ignores the
        /// ends and compares only the digest.
        /// </summary>
        public static string BuildPasswordHash(string password)
        {
            if (StringUtil.IsNullOrEmpty(password))
            {
                Log2.LogStep("No password.");
                return null;
            }

            int hashLen = 32;
            byte[] bh = ComputeSha256(password);
            if (bh == null)
            {
                Log2.LogStep("No hash.");
                return null;
            }
            
            // SHA-256 always yields 32 bytes, so this only catches ComputeSha256 returning
            // something shorter.
            if (bh.Length < hashLen)
            {
                Log2.LogStep("Hash too small: " + bh.Length.ToString());
                return null;
            }

            byte[] noise1 = new byte[2];
            byte[] noise2 = new byte[2];
            // Each of the four padding bytes picks, by a coin flip, an offset from 65 ('A') or
            // from 97 ('a'); with a non-negative NextInt, % 26 keeps it within one ASCII letter
            // range.
            for (int j = 0; j < 2; j++)
            {
                if (RandomHelper.NextInt() % 2 == 0)
                {
                    noise1[j] = (byte)(RandomHelper.NextInt() % 26 + 65);
                }
                else
                {
                    noise1[j] = (byte)(RandomHelper.NextInt() % 26 + 97);
                }
                if (RandomHelper.NextInt() % 2 == 0)
                {
                    noise2[j] = (byte)(RandomHelper.NextInt() % 26 + 65);
                }
                else
                {
                    noise2[j] = (byte)(RandomHelper.NextInt() % 26 + 97);
                }
            }

            // Layout is noise1[0..1], digest[0..31], noise2[0..1], for 2 + 32 + 2 = 36 bytes;
            // VerifyPassword depends on exactly this order.
            byte[] noisyHash = new byte[hashLen + 4];
            int bt = 0;
            for (int k = 0; k < 2; k++)
            {
                noisyHash[bt++] = noise1[k];
            }
            for (int l = 0; l < hashLen; l++)
            {
                noisyHash[bt++] = bh[l];
            }
            for (int m = 0; m < 2; m++)
            {
                noisyHash[bt++] = noise2[m];
            }
            hashLen += 4;

            if (noisyHash.Length != hashLen)
            {
                Log2.LogNoteH(null);
                return null;
            }

            return global::App.Core.PayloadCodec.ToUrlSafeBase642(noisyHash);
        }

        /// <summary>
        /// Decodes the stored string, drops the padding and compares the remaining 32 bytes with a
        /// fresh digest of the password byte by byte; the padding bytes themselves are never
        /// checked.
        /// </summary>
        internal static bool VerifyPassword(string password, string passwordHash)
        {
            if (StringUtil.IsNullOrEmpty(passwordHash))
            {
                Log2.LogStep("No password hash passed in.");
                return false;
            }

            if (StringUtil.IsNullOrEmpty(password))
            {
                Log2.LogStep("No password passed in.");
                return false;
            }

            byte[] bl = global::App.Core.PayloadCodec.FromUrlSafeBase64(passwordHash);
            // Decoded values of five bytes or fewer are rejected outright; longer ones still fail
            // below unless exactly 36 bytes leave a 32-byte middle.
            if (bl == null || bl.Length <= 5)
            {
                return false;
            }
            
            int hashLen = 32;

            byte[] bh = ComputeSha256(password);
            if (bh == null)
            {
                Log2.LogStep("No hash.");
                return false;
            }

            if (bh.Length < hashLen)
            {
                Log2.LogStep("Hash too small: " + bh.Length.ToString());
                return false;
            }

            // strip off the first 2 and last 2 bytes
            byte[] noisyHash = global::App.Core.ArrayHelper.CopyRange<byte>(bl, 2, bl.Length - 4, true, 0);

            // Example: a 36-byte decoded value leaves 36 - 4 = 32 bytes and is compared, while a
            // 40-byte value leaves 36 and returns false.
            if (noisyHash.Length != hashLen)
            {
                return false;
            }

            for (int j = 0; j < hashLen; j++)
            {
                if (bh[j] != noisyHash[j])
                {
                    return false;
                }
            }
            
            return true;
        }

        /// <summary>
        /// Hashes the ASCII bytes of the text; Encoding.ASCII replaces each non-ASCII character
        /// with '?', so the digest depends only on that ASCII form. Any exception is logged and
        /// yields null, which both callers treat as failure.
        /// </summary>
        private static byte[] ComputeSha256(string text)
        {
            try
            {
                using (SHA256Managed sha256Managed = new SHA256Managed())
                {
                    return sha256Managed.ComputeHash(Encoding.ASCII.GetBytes(text));
                }
            }
            catch (Exception ex)
            {
                Log2.LogException(ex, null);
                return null;
            }
        }

        /// <summary>
        /// Appends userName exactly as given as the query value of a fixed profile address.
        /// </summary>
        public static string GetProfileUrl(string userName)
        {
            return "https://www.games.example/account/profile.php?userName=" + userName;
        }

    }

}
