using System;
using Account;
using App.Core;
using Game;
using Servers;
using Xunit;

namespace Hearts.Tests
{
    /// <summary>
    /// The online account jobs through the program's own AccountService, against the account
    /// stand-in on this machine (HEARTS_SERVER=127.0.0.1, TCP 8120).
    /// </summary>
    public class AccountTests
    {
        private static readonly NetworkMessages.Room Competitive = new NetworkMessages.Room("Hearts", NetworkMessages.GameType.Competitive);

        private static void WithServer(Action<AccountServer> test)
        {
            string before = Environment.GetEnvironmentVariable("HEARTS_SERVER");
            Environment.SetEnvironmentVariable("HEARTS_SERVER", "127.0.0.1");
            LoginSession.Initialize(true, true, 2, 3, false, true, true, 4, true);
            ProgramRegistry.Register(ProgramRegistry.ProgramId.Hearts, 3.22f);
            AccountServer server = new AccountServer();
            try
            {
                Assert.True(server.Start());
                test(server);
            }
            finally
            {
                server.Dispose();
                Environment.SetEnvironmentVariable("HEARTS_SERVER", before);
            }
        }

        private static bool Register(string name, string password, string email, out bool emailInUse)
        {
            return AccountService.RegisterAccount(NetworkAccount.AccountType.Guest, name, password, null, email, "GB", null, out emailInUse, null, false);
        }

        [Fact]
        public void RegisteredAccountTakesItsNameAndEmail() => WithServer(server =>
        {
            Assert.True(AccountService.CheckAccountByName("Ann", out string error));
            Assert.True(Register("Ann", "secret1", "ann@example.com", out bool emailInUse));
            Assert.False(AccountService.CheckAccountByName("Ann", out error));
            Assert.False(AccountService.CheckAccountByEmail("ann@example.com", out error));
            Assert.Equal("That user name is already taken.", AccountService.ValidateUserName("ann"));

            Assert.False(Register("Bob", "secret2", "ann@example.com", out emailInUse));
            Assert.True(emailInUse);
            Assert.True(Register("Bob", "secret2", "bob@example.com", out emailInUse));
        });

        [Fact]
        public void LogInIsRefusedAWrongPasswordAndAnUnknownName() => WithServer(server =>
        {
            Assert.True(Register("Ann", "secret1", "ann@example.com", out bool emailInUse));
            Assert.False(AccountService.LogIn(null, "Ann", "secret2", false));
            Assert.False(AccountService.LogIn(null, "Nobody", "secret1", false));
            Assert.True(AccountService.LogIn(null, "Ann", "secret1", false));
            Assert.True(AccountService.LogIn(null, "ann@example.com", "secret1", false));
        });
    }
}
