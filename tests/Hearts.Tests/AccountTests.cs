using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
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

        internal static void WithServer(Action<AccountServer> test)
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

        private static void Play(params string[] namesBestFirst)
        {
            MultiplayerSession2.SortableScore[] players = new MultiplayerSession2.SortableScore[namesBestFirst.Length];
            for (int index = 0; index < players.Length; index++)
            {
                players[index] = new MultiplayerSession2.SortableScore { playerName = namesBestFirst[index], userId = (ushort)(index + 1), score = (short)(10 * index), result = 1 };
            }
            AccountService.RankingsResult result = AccountService.GetRankingsAsync(Competitive, "game", players).Result;
            Assert.Null(result.Error);
            Assert.Equal(players.Length, result.Rankings.Length);
        }

        [Fact]
        public void ProfileShowsTheAccountAndTheRankingsOfTheGamesItWasSent() => WithServer(server =>
        {
            Assert.True(Register("Ann", "secret1", "ann@example.com", out bool emailInUse));
            Assert.True(Register("Bob", "secret2", "bob@example.com", out emailInUse));
            Play("Ann", "Bob");

            AccountService.UserInfo2 info = AccountService.GetUserInfo("Ann", null, out bool notFound);
            Assert.Equal("Ann", info.Nickname);
            Assert.Equal("ann@example.com", info.CountryCode);
            Assert.Equal("GB", info.AvatarUrl);
            NetworkMessages.Room profileRoom = new NetworkMessages.Room("Hearts", NetworkMessages.GameType.Normal);
            App.Core.Messages.VoteTally allTime = AccountService.GetRatings(profileRoom, false, false, "Ann", out string error);
            Assert.Equal(1u, allTime.Total);
            Assert.Equal(1u, allTime.Yes);
            NetworkAccount.RoomRanking ranking = new NetworkAccount.RoomRanking { Room = profileRoom };
            Assert.True(AccountService.LoadGames("Ann", ranking, out error));
            NetworkAccount.RankingEntry[] game = ranking.Records[0].Entries;
            Assert.Equal(new[] { "Ann", "Bob" }, Array.ConvertAll(game, entry => entry.Name));
            Assert.True(game[0].IsPlaying && game[0].IsBot);
            Assert.True(game[1].IsReady);
        });

        [Fact]
        public void RankingsListEveryAccountHeldWithTheAskersOwnRank() => WithServer(server =>
        {
            Assert.True(Register("Ann", "secret1", "ann@example.com", out bool emailInUse));
            Assert.True(Register("Bob", "secret2", "bob@example.com", out emailInUse));
            Assert.True(Register("Cat", "secret3", "cat@example.com", out emailInUse));
            Play("Bob", "Ann");

            App.Core.Messages.CountSummary allTime = AccountService.JoinSession(Competitive, "Cat", false, out string error);
            Assert.Equal(new[] { "Bob", "Ann", "Cat" }, Array.ConvertAll(allTime.Tallies, tally => tally.Label));
            Assert.Equal(2, allTime.Limit);
            App.Core.Messages.CountSummary lastMonth = AccountService.StartSession(Competitive, false, true, "Cat", false, out error);
            Assert.Equal(3, lastMonth.Tallies.Length);
            Assert.All(lastMonth.Tallies, tally => Assert.Equal(0u, tally.Total));
        });

        [Fact]
        public void GoogleSignInLinksItsIdToTheAccountOfItsEmail() => WithServer(server =>
        {
            Assert.True(Register("Ann", "secret1", "ann@example.com", out bool emailInUse));
            string extraId = AccountProviders.BuildExtraId(NetworkAccount.AccountType.Facebook, "1234567890");
            Assert.True(AccountService.CheckAccountByKey(extraId, out string error));
            Assert.False(AccountService.CheckAccountByEmail("ann@example.com", out error));
            Assert.True(AccountService.ChangePassword("ann@example.com", extraId));

            Assert.False(AccountService.CheckAccountByKey(extraId, out error));
            Assert.Equal("Ann", AccountService.GetUserInfo(null, extraId, out bool notFound).Nickname);
        });

        [Fact]
        public void NobodyIsSubscribedUnlessTheServerHoldsASubscription() => WithServer(server =>
        {
            Assert.True(Register("Ann", "secret1", "ann@example.com", out bool emailInUse));
            Assert.True(AccountService.GetPlayerStatus("Ann", out bool enabled, out CalendarDate? expiry, out sbyte type, out byte? quota, out string error));
            Assert.False(enabled);
            Assert.True(AccountService.UpdatePlayerStatus("Ann", false, null, true, 1, out enabled, out expiry, out type, out error));
            Assert.False(enabled);

            CalendarDate until = CalendarDate.Today().AddMonths(1);
            server.Subscribe("Ann", until);
            Assert.True(AccountService.GetPlayerStatus("Ann", out enabled, out expiry, out type, out quota, out error));
            Assert.True(enabled);
            Assert.Equal(until.Year, expiry.Value.Year);
            Assert.Equal(until.Month, expiry.Value.Month);
        });

        /// <summary>A request whose rest has not come holds up no other client's, and is answered once its rest comes.</summary>
        [Fact]
        public void AnUnfinishedRequestHoldsUpNoOtherAndIsAnsweredWhenItsRestComes() => WithServer(server =>
        {
            using TcpClient other = new TcpClient("127.0.0.1", ProgramRegistry.Port);
            NetworkStream stream = other.GetStream();
            stream.ReadTimeout = 10000;
            stream.WriteByte(99);
            System.Threading.Thread.Sleep(200);
            Assert.True(Register("Ann", "secret1", "ann@example.com", out bool emailInUse));
            byte[] body = PayloadCodec.EncryptAndDeflate(ProgramRegistry.EncryptionTag, new byte[] { 1, 2, 3 }, false);
            stream.Write(body, 0, body.Length);
            stream.WriteByte(0);
            Assert.Equal(3, stream.ReadByte());
        });

        [Fact]
        public void RequestsReportTheConnectionErrorWhenTheServerIsStopped() => WithServer(server =>
        {
            server.Dispose();
            Assert.Null(AccountService.CheckAccountByEmail("ann@example.com", out string error));
            Assert.Contains("refused", error);
            Assert.False(AccountService.LogIn(null, "Ann", "secret1", false));
        });

        [Fact]
        public void ARankingsReplyEndingInTwoPartsIsReadAndAnUnansweredRequestEndsAtTheTimeOut()
        {
            TcpListener server = new TcpListener(IPAddress.Loopback, 8120);
            server.Start();
            App.Menus.NetworkClient client = new App.Menus.NetworkClient("127.0.0.1", 1);
            try
            {
                Assert.True(client.Connect(out string error));
                using TcpClient accepted = server.AcceptTcpClient();
                Task<App.Menus.NetworkClient.Diagnostics2> reply = client.ExchangeSessionAsync(0, 0, false, true, Competitive, "game", new App.Core.Messages.SeatInfo[0]);
                NetworkStream stream = accepted.GetStream();
                stream.Read(new byte[4096], 0, 4096);
                byte[] payload = PayloadCodec.EncryptAndDeflate("NewtorkEncV100", DataHelpers.SerializeProto(new App.Core.Messages.RankingList { Error = "Busy" }, true), false);
                stream.WriteByte(17);
                stream.Write(payload, 0, payload.Length);
                stream.Write(new byte[] { 0, 0 }, 0, 2);
                System.Threading.Thread.Sleep(300);
                stream.Write(new byte[] { 0, 0 }, 0, 2);
                Assert.True(reply.Wait(TimeSpan.FromSeconds(10)));
                Assert.Equal("Busy", reply.Result.Response?.Error);

                reply = client.ExchangeSessionAsync(0, 0, false, true, Competitive, "game", new App.Core.Messages.SeatInfo[0]);
                Assert.True(reply.Wait(TimeSpan.FromSeconds(10)));
                Assert.Null(reply.Result.Response);
            }
            finally
            {
                client.Abort();
                server.Stop();
            }
        }
    }
}
