// Stand-in for the account server (www.game-server.example, TCP 8120), which is not on this machine: the game's
// own server side (MessageServer with the key "NewtorkEncV100", ProgramRegistry.ValidateProgram, the contracts of
// App.Core.Messages) answering the requests the client sends. It keeps in memory the accounts it registered
// (name, email, extra id, password hash, country, avatar) and answers logins from them (the client checks the
// password hash itself); rankings, levels and recent games are built from the game results it is sent. Nobody is
// subscribed: the subscription, player-status and trial requests answer "not subscribed" unless a test's own call
// to Subscribe says otherwise.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using App.Core;
using App.Widgets;
using Game;

namespace Servers
{
    public sealed class AccountServer : IDisposable
    {
        private sealed class Account
        {
            public string Name;
            public string Email;
            public string ExtraId;
            public string PasswordHash;
            public string Country;
            public string Avatar;
            public string NewAvatar;
            public bool Renamed;
        }

        private sealed class Seat
        {
            public string Name;
            public short Score;
            public int Place;
            public bool Quit;
        }

        private sealed class PlayedGame
        {
            public DateTime Date;
            public NetworkMessages.GameType GameType;
            public Seat[] Seats;
        }

        private readonly object gate = new object();
        private readonly List<Account> accounts = new List<Account>();
        private readonly List<PlayedGame> games = new List<PlayedGame>();
        private readonly Dictionary<string, Messages.TicketOptions> subscriptions = new Dictionary<string, Messages.TicketOptions>(StringComparer.OrdinalIgnoreCase);
        private MessageServer server;
        private Thread thread;
        private volatile bool stopping;

        public bool Start()
        {
            ProgramRegistry.MarkInitialised();
            server = new MessageServer(false, ProgramRegistry.EncryptionTag, (ushort)ProgramRegistry.Port, Answer, null);
            if (!server.StartListening())
            {
                server = null;
                return false;
            }
            thread = new Thread(Run) { IsBackground = true, Name = "Account stand-in" };
            thread.Start();
            return true;
        }

        public void Dispose()
        {
            stopping = true;
            thread?.Join(2000);
            server?.Stop();
            thread = null;
            server = null;
        }

        /// <summary>A test's own call: the account holds a subscription until the given day.</summary>
        public void Subscribe(string userName, CalendarDate expiry)
        {
            lock (gate)
            {
                subscriptions[userName] = new Messages.TicketOptions { IsEnabled = true, Level = expiry, Limit = 1 };
            }
        }

        private void Run()
        {
            while (!stopping)
            {
                if (server.Poll())
                {
                    server.ProcessClients(out bool decodeFailed);
                }
                else
                {
                    Thread.Sleep(5);
                }
            }
        }

        private MessageServer.Response Answer(MessageServer.Response request, out bool disconnect)
        {
            disconnect = false;
            lock (gate)
            {
                switch (request.ResponseId)
                {
                    case 5: return Answer<Messages.AccountRecord>(request, message => message.Result, FindAccount);
                    case 7: return Answer<Messages.MemberRecord>(request, message => message.Result, UpdateAccount);
                    case 9: return Answer<Messages.Participant>(request, message => message.Result, Register);
                    case 10: return Answer<Messages.RoomAssignment>(request, message => message.Result, Rating);
                    case 12: return Answer<Messages.RoomBooking>(request, message => message.Result, RankingTable);
                    case 14: return Answer<Messages.RoomEntry>(request, message => message.Result, RecentGames);
                    case 16: return Answer<Messages.AssignmentDetails>(request, message => message.Result, RecordGame);
                    case 18: return Answer<Messages.RequestInfo>(request, message => message.Result, RecordQuits);
                    case 20: return Answer<Messages.BookingInfo>(request, message => message.Result, RecordLeave);
                    case 22: return Answer<Messages.LoginInfo>(request, message => message.Result, message => Subscription(message.UserName));
                    case 23: return Answer<Messages.LoginInfo>(request, message => message.Result, message => Subscription(message.UserName));
                    case 25: return Answer<Messages.TicketRecord>(request, message => message.Result, message => Subscription(message.UserName));
                    default: return Error("Unknown request (" + request.ResponseId + ").");
                }
            }
        }

        /// <summary>Reads the request, checks the program that sent it, and answers it.</summary>
        private static MessageServer.Response Answer<T>(MessageServer.Response request, Func<T, ProgramRegistry.ProgramData> program, Func<T, MessageServer.Response> answer)
            where T : new()
        {
            T message = MessageServer.Deserialize<T>(request.Payload, out bool success);
            if (!success || message == null)
            {
                return Error("The request could not be read.");
            }
            if (!ProgramRegistry.ValidateProgram(program(message), out string error, out ushort? version))
            {
                if (version.HasValue)
                {
                    return MessageServer.CreateResponse<Messages.ProtocolVersion>(4, new Messages.ProtocolVersion { SendVersion = ProgramRegistry.ProtocolVersion, ReceiveVersion = version.Value });
                }
                return Error(error);
            }
            MessageServer.Response response = answer(message);
            Console.WriteLine("account: request " + request.ResponseId + " (" + message + ") -> " + response.ResponseId);
            return response;
        }

        private static MessageServer.Response Error(string text)
        {
            return MessageServer.CreateResponse<Messages.ErrorResult>(3, new Messages.ErrorResult { Message = text });
        }

        private static MessageServer.Response Summary(Messages.AccountSummary summary)
        {
            return MessageServer.CreateResponse<Messages.AccountSummary>(6, summary);
        }

        private static MessageServer.Response Flag(bool done, string reason = null)
        {
            return MessageServer.CreateResponse<Messages.OptionalFlag>(8, new Messages.OptionalFlag(done, reason));
        }

        private static bool Same(string first, string second)
        {
            return !string.IsNullOrEmpty(first) && string.Equals(first, second, StringComparison.OrdinalIgnoreCase);
        }

        private Account Find(string name, string email, string extraId)
        {
            return accounts.FirstOrDefault(account => Same(name, account.Name) || Same(email, account.Email) || Same(extraId, account.ExtraId));
        }

        /// <summary>
        /// Basic: is the name, email or extra id free; Standard: may a new account take this name;
        /// Premium: the account's profile (none when it is not held), with the hash it registered,
        /// laid out as the client reads it (AccountService.GetUserInfo's callers): field 14 the
        /// email, field 3 the country, 4 and 5 the avatar texts, 7 above zero the address verified
        /// (no mail is sent here, so a registered address counts as confirmed).
        /// </summary>
        private MessageServer.Response FindAccount(Messages.AccountRecord request)
        {
            Account account = Find(request.UserName, request.Email, request.ExtraId);
            if (request.Tier == Messages.AccountTier.Basic)
            {
                return Summary(new Messages.AccountSummary { Restricted = account == null });
            }
            if (request.Tier == Messages.AccountTier.Standard)
            {
                return Summary(account == null
                    ? new Messages.AccountSummary { Restricted = true }
                    : new Messages.AccountSummary { Restricted = false, Email = "That user name is already taken." });
            }
            if (account == null && request.IsLocked && !request.IsEnabled)
            {
                return Summary(new Messages.AccountSummary { Restricted = false, Email = "The account was not found." });
            }
            if (account == null)
            {
                return Summary(new Messages.AccountSummary { Restricted = true });
            }
            return Summary(new Messages.AccountSummary
            {
                Restricted = true,
                UserName = account.Name,
                Email = null,
                Profile = new Messages.ProfileData
                {
                    Nickname = account.Name,
                    CountryCode = account.Email,
                    AvatarUrl = account.Country,
                    RankIndex = account.Avatar,
                    Bio = account.NewAvatar,
                    Tier = 1,
                    AuthType = account.ExtraId,
                    PasswordHash = account.PasswordHash,
                },
            });
        }

        /// <summary>
        /// A change to the account named by the identity: its name (once), its country, a linked
        /// extra id, its avatar, the email and extra id it syncs, or a new email (which waits for a
        /// confirmation mail this stand-in cannot send, so the address stays).
        /// </summary>
        private MessageServer.Response UpdateAccount(Messages.MemberRecord request)
        {
            Messages.UserIdentity identity = request.Identity ?? new Messages.UserIdentity();
            Account account = Find(identity.UserName, identity.Email, null);
            if (account == null)
            {
                return Flag(false, "The account was not found.");
            }
            if (!string.IsNullOrEmpty(request.Alias))
            {
                if (account.Renamed)
                {
                    return Flag(false, "The user name has already been changed once.");
                }
                if (Find(request.Alias, null, null) != null)
                {
                    return Flag(false, "That user name is already taken.");
                }
                foreach (Seat seat in games.SelectMany(game => game.Seats).Where(seat => Same(seat.Name, account.Name)))
                {
                    seat.Name = request.Alias;
                }
                account.Name = request.Alias;
                account.Renamed = true;
            }
            if (!string.IsNullOrEmpty(request.Phone) && Find(null, request.Phone, null) != null)
            {
                return Flag(false, "That email is already in use.");
            }
            if (!string.IsNullOrEmpty(request.Country))
            {
                account.Country = request.Country;
            }
            if (!string.IsNullOrEmpty(request.Address))
            {
                account.ExtraId = request.Address;
            }
            if (!string.IsNullOrEmpty(request.Region))
            {
                account.NewAvatar = request.Region;
            }
            if (request.IsActive)
            {
                account.Email = string.IsNullOrEmpty(identity.Email) ? account.Email : identity.Email;
                account.ExtraId = string.IsNullOrEmpty(identity.ExtraId) ? account.ExtraId : identity.ExtraId;
            }
            return Flag(true);
        }

        /// <summary>A new account: its name, email and extra id must be free.</summary>
        private MessageServer.Response Register(Messages.Participant request)
        {
            if (string.IsNullOrEmpty(request.UserName))
            {
                return Summary(new Messages.AccountSummary { Restricted = false, Email = "No user name was given." });
            }
            if (Find(request.UserName, null, null) != null)
            {
                return Summary(new Messages.AccountSummary { Restricted = false, Email = "That user name is already taken." });
            }
            if (Find(null, request.Email, null) != null)
            {
                return Summary(new Messages.AccountSummary { Restricted = false, IsEmailVerified = true, Email = "That email is already in use." });
            }
            if (Find(null, null, request.ExtraId) != null)
            {
                return Summary(new Messages.AccountSummary { Restricted = false, Email = "That account is already registered." });
            }
            accounts.Add(new Account
            {
                Name = request.UserName,
                Email = request.Email,
                ExtraId = request.ExtraId,
                PasswordHash = request.Avatar,
                Country = request.CountryCode,
                Avatar = request.AvatarUrl,
            });
            return Summary(new Messages.AccountSummary { Restricted = true, UserName = request.UserName });
        }

        /// <summary>
        /// The old network game type (which the profile asks about) ranks with the competitive
        /// games that followed it.
        /// </summary>
        private static NetworkMessages.GameType Ranked(NetworkMessages.GameType type)
        {
            return type == NetworkMessages.GameType.NormalGameOld ? NetworkMessages.GameType.Competitive : type;
        }

        /// <summary>The games of a room's type in a period: this month, last month or all time.</summary>
        private IEnumerable<PlayedGame> GamesIn(NetworkMessages.Room room, bool thisMonth, bool lastMonth)
        {
            DateTime month = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            if (lastMonth)
            {
                month = month.AddMonths(-1);
            }
            return games.Where(game => Ranked(game.GameType) == Ranked(room?.GameType ?? 0)
                && (!(thisMonth || lastMonth) || (game.Date.Year == month.Year && game.Date.Month == month.Month)));
        }

        /// <summary>
        /// A player's standing over games: Label the name, Total played, Yes won (first place),
        /// No lost (last place or quit), the rest placed; Count the level, the points of the
        /// places (three for first of four, none for last).
        /// </summary>
        private static Messages.VoteTally Tally(string name, IEnumerable<PlayedGame> played)
        {
            Messages.VoteTally tally = new Messages.VoteTally { Label = name };
            foreach (PlayedGame game in played)
            {
                Seat seat = game.Seats.FirstOrDefault(entry => Same(entry.Name, name));
                if (seat == null)
                {
                    continue;
                }
                tally.Total++;
                if (seat.Quit || seat.Place == game.Seats.Length - 1)
                {
                    tally.No++;
                }
                else if (seat.Place == 0)
                {
                    tally.Yes++;
                }
                tally.Count += (ushort)(seat.Quit ? 0 : game.Seats.Length - 1 - seat.Place);
            }
            return tally;
        }

        /// <summary>Every account's standing, highest level first; Rank is the place in that order.</summary>
        private Messages.VoteTally[] Standings(IEnumerable<PlayedGame> played)
        {
            Messages.VoteTally[] tallies = accounts.Select(account => Tally(account.Name, played))
                .OrderByDescending(tally => tally.Count).ThenByDescending(tally => tally.Yes).ThenBy(tally => tally.Label, StringComparer.OrdinalIgnoreCase).ToArray();
            for (int index = 0; index < tallies.Length; index++)
            {
                tallies[index].Rank = index;
            }
            return tallies;
        }

        private MessageServer.Response Rating(Messages.RoomAssignment request)
        {
            Messages.VoteTally tally = Standings(GamesIn(request.Venue, request.IsTurnMade, request.IsLastMove)).FirstOrDefault(entry => Same(entry.Label, request.Note));
            if (tally == null)
            {
                return Error("The account was not found.");
            }
            return MessageServer.CreateResponse<Messages.VoteTally>(11, tally);
        }

        /// <summary>The rankings table: every account held, Limit the asking player's rank.</summary>
        private MessageServer.Response RankingTable(Messages.RoomBooking request)
        {
            Messages.VoteTally[] tallies = Standings(GamesIn(request.Venue, request.IsTurnMade, request.IsLastMove));
            Messages.VoteTally own = tallies.FirstOrDefault(tally => Same(tally.Label, request.Note));
            return MessageServer.CreateResponse<Messages.CountSummary>(13, new Messages.CountSummary
            {
                Total = tallies.Length,
                Limit = own?.Rank,
                Tallies = tallies,
            });
        }

        /// <summary>
        /// The player's last ten games of the room's type, newest first: each player's name and
        /// score, the player marked, the winner (IsOpen) and the loser (IsReserved).
        /// </summary>
        private MessageServer.Response RecentGames(Messages.RoomEntry request)
        {
            Messages.DaySchedule[] days = GamesIn(request.Venue, false, false)
                .Where(game => game.Seats.Any(seat => Same(seat.Name, request.Note)))
                .OrderByDescending(game => game.Date).Take(10)
                .Select(game => new Messages.DaySchedule
                {
                    Date = game.Date,
                    Slots = game.Seats.Select(seat => new Messages.SlotEntry
                    {
                        Label = seat.Name,
                        Offset = seat.Score,
                        IsBooked = Same(seat.Name, request.Note),
                        IsOpen = seat.Place == 0 && !seat.Quit,
                        IsReserved = seat.Quit || seat.Place == game.Seats.Length - 1,
                    }).ToArray(),
                }).ToArray();
            return MessageServer.CreateResponse<Messages.GroupList>(15, new Messages.GroupList { Days = days });
        }

        /// <summary>
        /// A finished game's seats, best first: a rated game is kept, and each player gets back
        /// the level it now holds, all time (MatchId) and this month (Round).
        /// </summary>
        private MessageServer.Response RecordGame(Messages.AssignmentDetails request)
        {
            if (request.Venue == null || request.Seats == null || request.Seats.Length == 0)
            {
                return MessageServer.CreateResponse<Messages.RankingList>(17, new Messages.RankingList { Error = "No players were sent." });
            }
            if (request.IsAgeGated)
            {
                games.Add(new PlayedGame
                {
                    Date = DateTime.Now,
                    GameType = request.Venue.GameType,
                    Seats = request.Seats.Select((seat, index) => new Seat { Name = seat.Name, Score = seat.Column, Place = index, Quit = seat.Grade == 0 }).ToArray(),
                });
            }
            NetworkMessages.MatchInfo[] rankings = request.Seats.Select(seat => new NetworkMessages.MatchInfo(
                Tally(seat.Name, GamesIn(request.Venue, false, false)).Count,
                Tally(seat.Name, GamesIn(request.Venue, true, false)).Count)).ToArray();
            return MessageServer.CreateResponse<Messages.RankingList>(17, new Messages.RankingList { Rankings = rankings });
        }

        /// <summary>The players who quit a game (the host's report): a game needs its players' names.</summary>
        private MessageServer.Response RecordQuits(Messages.RequestInfo request)
        {
            if (request.Tags == null || request.Tags.Length == 0)
            {
                return MessageServer.CreateResponse<Messages.TextValue>(19, new Messages.TextValue("No players were sent."));
            }
            return MessageServer.CreateResponse<Messages.TextValue>(19, new Messages.TextValue());
        }

        /// <summary>
        /// A player who left a game early: kept as a game that player lost, unless the player was
        /// winning when leaving.
        /// </summary>
        private MessageServer.Response RecordLeave(Messages.BookingInfo request)
        {
            Account account = Find(request.QueueName, null, null);
            if (account == null || request.Venue == null)
            {
                return MessageServer.CreateResponse<Messages.LabelValue>(21, new Messages.LabelValue("The account was not found."));
            }
            if (!request.IsPasswordSet)
            {
                games.Add(new PlayedGame
                {
                    Date = DateTime.Now,
                    GameType = request.Venue.GameType,
                    Seats = new[] { new Seat { Name = account.Name, Quit = true } },
                });
            }
            return MessageServer.CreateResponse<Messages.LabelValue>(21, new Messages.LabelValue());
        }

        private MessageServer.Response Subscription(string userName)
        {
            if (userName == null || !subscriptions.TryGetValue(userName, out Messages.TicketOptions options))
            {
                options = new Messages.TicketOptions { IsEnabled = false };
            }
            return MessageServer.CreateResponse<Messages.TicketOptions>(24, options);
        }
    }
}
