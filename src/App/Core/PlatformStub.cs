/*
 * Platform service in which nothing happens: each query logs and returns false or null, while
 * Dismiss and SetEnabled change nothing.
 */
namespace App.Core
{
    using Utilities;

    public class PlatformStub
    {
        public delegate void StubCallback();
        private DisplayProfile displayProfile;
        public StubCallback CompletionHandler;
        public PlatformStub(DisplayProfile e)
        {
            displayProfile = e;
        }

        /// <summary>
        /// An empty URL logs its own message; every URL returns false.
        /// </summary>
        public bool OpenUrl(string e, bool f = true, bool g = false)
        {
            if (StringUtil.IsEmpty(e))
            {
                Log2.LogStep("No url.");
                return false;
            }
            Log2.LogNoteM(null);
            return false;
        }
        public bool TryOpen()
        {
            Log2.LogNoteM(null);
            return false;
        }
        public bool IsSupported()
        {
            Log2.LogNoteM(null);
            return false;
        }
        public void Dismiss()
        {
        }
        public string GetLocale()
        {
            Log2.LogNoteM(null);
            return null;
        }
        public string GetDeviceId()
        {
            Log2.LogNoteM(null);
            return null;
        }
        public void SetEnabled(bool e)
        {
            Log2.LogNoteM(null);
        }

        public bool IsRunning()
        {
            Log2.LogNoteM(null);
            return false;
        }
    }
}
