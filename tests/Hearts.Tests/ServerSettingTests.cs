using System;
using System.Reflection;
using Account;
using Utilities;
using Xunit;

namespace Hearts.Tests
{
    /// <summary>
    /// HEARTS_SERVER moves every server the program talks to onto one host, each on its own port; unset, the code's own addresses stand.
    /// </summary>
    public class ServerSettingTests
    {
        private static string AccountHost()
        {
            return (string)typeof(AccountService).GetMethod("GetServerHost", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        }

        [Fact]
        public void SetItNamesTheHostOfEveryServerUnsetTheCodesOwn()
        {
            const string script = "https://www.gamevendor.example/cgi-bin/common/updater/CheckVersionV2.cgi?v=1";
            string before = Environment.GetEnvironmentVariable("HEARTS_SERVER");
            try
            {
                Environment.SetEnvironmentVariable("HEARTS_SERVER", null);
                Assert.Equal("www.game-server.example", AccountHost());
                Assert.Equal("203.0.113.10", Http.ServerHost("203.0.113.10"));
                Assert.Equal(script, Http.ServerUrl(script));

                Environment.SetEnvironmentVariable("HEARTS_SERVER", "127.0.0.1");
                Assert.Equal("127.0.0.1", AccountHost());
                Assert.Equal("127.0.0.1", Http.ServerHost("203.0.113.10"));
                Assert.Equal("http://127.0.0.1:8080/cgi-bin/common/updater/CheckVersionV2.cgi?v=1", Http.ServerUrl(script));
            }
            finally
            {
                Environment.SetEnvironmentVariable("HEARTS_SERVER", before);
            }
        }
    }
}
