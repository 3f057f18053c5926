namespace App.Core
{
    using Utilities;

    /// <summary>A standard way to form 'true' statements.</summary>
    public static class DebugSettings
    {
        /// <summary>Returns true.</summary>
        /// <returns>True.</returns>
        public static bool Pass() { return true; }

        public static bool A() => Pass();

        public static bool a() => Fail();

        /// <summary>Returns true, logs the message (can be used for 'good' stuff).</summary>
        /// <param name="message">The message that is True.</param>
        /// <returns>True.</returns>
        public static bool Pass(string message)
        {
            // Logged with code 0. The return value does not depend on the logging.
            Log2.LogWithCode(0, message);
            return true;
        }

        /// <summary>Returns false.</summary>
        /// <returns>False.</returns>
        public static bool Fail() { return false; }

        /// <summary>Returns false.</summary>
        /// <param name="message">The message that is False.</param>
        /// <returns>False.</returns>
        public static bool Fail(string message)
        {
            // The message gets a "Not " prefix, so Fail("loaded") logs "Not loaded".
            Log2.LogWithCode(0, "Not " + message);
            return false;
        }
    }
}
