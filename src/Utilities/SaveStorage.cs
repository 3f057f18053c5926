/*
 * Lets callers save and load a byte payload under a key string and a StorageOptions, and both
 * calls go straight to StorageBackend. StorageOptions holds the publisher, the app name and the
 * naming flags that StorageBackend reads when it builds the entry name. Its values are fixed when
 * it is constructed.
 */
namespace Utilities
{
    using Engine;

    public static class SaveStorage {
        public readonly static string StorageRoot = "QSF366C2HS.CommonFiles";
        public static bool Save(string secretKey, StorageOptions options, byte[] data) { return StorageBackend.SaveData(secretKey, options, data); }
        public static byte[] Load(string secretKey, StorageOptions options, bool reportMissing) { return StorageBackend.LoadData(secretKey, options, reportMissing); }

        /// <summary>
        /// Every field is readonly and is read only through the getters below, so a StorageOptions
        /// cannot change after construction.
        /// </summary>
        public class StorageOptions {
            private readonly string publisher;
            private readonly string appName;
            private readonly bool platformTag;
            private readonly bool shared;
            private readonly bool base64Name;
            private readonly bool secure;

            public StorageOptions(string publisher, string appName, bool platformTag = false, bool shared = false, bool base64Name = false, bool secure = false) {
                this.publisher = publisher;
                this.appName = appName;
                this.platformTag = platformTag;
                this.shared = shared;
                this.base64Name = base64Name;
                this.secure = secure;
            }

            /// <summary>
            /// Only appName is checked here; an empty publisher and any set of flags still pass.
            /// </summary>
            public bool IsValid() {
                if (StringUtil.A(appName)) {
                    Log2.LogStep("No account/key name.");
                    return false;
                }

                return true;
            }

            public string GetPublisher() { return publisher; }
            /// <summary>
            /// The alias getters return the same fields as GetPublisher and GetAppName.
            /// </summary>
            public string GetPublisherAlias() { return publisher; }
            public string GetAppName() { return appName; }
            public string GetAppNameAlias() { return appName; }
            public bool HasPlatformTag() { return platformTag; }
            public bool IsShared() { return shared; }
            public bool HasBase64Name() { return base64Name; }
            public bool IsSecure() { return secure; }
        }
    }
}
