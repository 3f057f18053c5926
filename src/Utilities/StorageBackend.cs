/*
 * Saves a byte payload by encoding it with PayloadCodec under the given key and storing the
 * resulting string in KeychainStore under a name built from the options. Loading reads that string
 * back and decodes it with the same key. Both paths check the key and the options first, then call
 * BuildEntryName. The same options are needed on load as on save, or the name will differ. The
 * checks here log and return false or null.
 */
namespace Utilities
{
    using System;
    using Engine;
	
    internal static class StorageBackend {
        public static bool SaveData(string secretKey, SaveStorage.StorageOptions options, byte[] data) {
            if (StringUtil.A(secretKey)) {
                Log2.LogNoteD(null);
                return false;
            }

            if (options?.IsValid() != true) {
                Log2.LogNoteD(null);
                return false;
            }

            if (data == null || data.Length == 0) {
                Log2.LogNoteD(null);
                return false;
            }

            string entryName = BuildEntryName(options);
            if (StringUtil.A(entryName)) { return false; }

            /// Encrypted.
            string encrypted = App.Core.PayloadCodec.EncryptAndCompress(secretKey, data, false);
            if (StringUtil.A(encrypted)) {
                return false;
            }

            // The result of SaveSecret is returned unchanged as the result of the save.
            return KeychainStore.SaveSecret(entryName, options, encrypted);
        }

        public static byte[] LoadData(string secretKey, SaveStorage.StorageOptions options, bool reportMissing) {
            if (StringUtil.A(secretKey)) {
                Log2.LogNoteD(null);
                return null;
            }

            if (options?.IsValid() != true) {
                Log2.LogNoteD(null);
                return null;
            }

            string entryName = BuildEntryName(options);
            if (StringUtil.A(entryName)) {
                return null;
            }

            // failed separates an error from a missing entry. If failed is true, an error is
            // logged. If failed is false and the string is null, the entry is missing, and this is
            // logged only when reportMissing is set.
            bool failed;
            string stored = KeychainStore.LoadSecret(entryName, options, reportMissing, out failed);
            if (failed || stored == null) {
                if (!failed & reportMissing) {
                    Log2.LogStep("Not found.");
                }
                if (failed) {
                    Log2.LogStep("An error occurred.");
                }
                return null;
            }

            /// Decrypted.
            return App.Core.PayloadCodec.DecryptBase64ToBytes(secretKey, stored);
        }

        /// <summary>
        /// Example: publisher "com.pub", app "game" and secure set give "com.pub." then
        /// "com.pub.game." then "com.pub.game.S". Without "com." in the name, publisher "Pub" and
        /// app "Game" give "Pub Game ", and the trailing space is kept.
        /// </summary>
        private static string BuildEntryName(SaveStorage.StorageOptions options) {
            if (options?.IsValid() != true) {
                Log2.LogNoteD(null);
                return null;
            }

            string name = "";
            // The publisher and its separator are added only when the StringUtil.a check on it
            // passes.
            if (StringUtil.a(options.GetPublisher())) {
                name = options.GetPublisher();
                if (name.Contains("com.")) {
                    name += ".";
                } else {
                    name += " ";
                }
            }

            name += options.GetAppName();
            if (name.Contains("com.")) {
                name += ".";
            } else {
                name += " ";
            }

            if (options.IsSecure()) {
                name += "S";
            }

            if (options.HasPlatformTag()) {
                if (name.Contains("com.")) {
                    name += "p";
                    // The device character is cast to int, so the tag is its numeric code written
                    // as decimal text.
                    name += ((int)DeviceDetector.GetDeviceChar(false, false, false, false)).ToString();
                } else {
                    name += "P";
                    name += ((int)DeviceDetector.GetDeviceChar(false, false, false, false)).ToString();
                }
            }

            // TrimEnd removes only trailing dots. It therefore drops the separator only when no S
            // or platform tag was added after it.
            if (name.Contains("com.")) {
                name = name.TrimEnd('.');
            }

            // The name is encoded as ASCII before Base64. Any non-ASCII character becomes '?'
            // first.
            if (options.HasBase64Name()) {
                return ToBase64(name);
            }

            return name;
        }

        private static string ToBase64(string text) {
            if (StringUtil.A(text)) {
                Log2.LogNoteD(null);
                return text;
            }

            try {
                return Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(text));
            } catch (Exception ex) {
                Log2.LogException(ex, null);
                return null;
            }
        }
    }
}
