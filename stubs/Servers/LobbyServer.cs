// Stand-in for the lobby server (UDP 2996), on the game's own NetServer and message contracts: it logs
// players in, lists the players of a room and their details, relays chat (not to players who blocked
// the speaker), keeps the players' games, forwards a join to its host (the joiner waits listed in that
// game) and pings every player (keep-alive), logging out one that stops answering. Ids the client does
// not name, as the client reads them: 77 players list, 78 joined, 79 left, 80 chat, 82 details,
// 83 keep-alive, 75 logout.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Game;
using LiteNetLib;

namespace Servers
{
    public sealed class LobbyServer : IDisposable
    {
        private const double KeepAliveSeconds = 10d;

        private const double EchoTimeoutSeconds = 35d;

        private sealed class Player
        {
            public NetPeer Peer;

            public NetworkMessages.PlayerId Id;

            public NetworkMessages.RoomDetails Login;

            public byte[] Details;

            public DateTime LastEcho;

            public NetworkMessages.ServerInfo Game;

            public readonly Dictionary<NetworkMessages.PlayerId, NetworkMessages.PlayerFlags> Blocks = new Dictionary<NetworkMessages.PlayerId, NetworkMessages.PlayerFlags>();

            public override string ToString()
            {
                return Login.Host + " " + Id;
            }
        }

        private readonly NetServer server = new NetServer("Lobby", 256);

        private readonly Dictionary<NetPeer, Player> players = new Dictionary<NetPeer, Player>();

        private ushort lastTable;

        private DateTime nextKeepAlive;

        private Thread thread;

        private volatile bool stopping;

        public bool Start()
        {
            server.NetworkReceiveCallback = (peer, reader, channel, method) => Receive(peer, NetworkMessages.ParsePacket(reader.GetRemainingBytes()));
            server.PeerDisconnectedCallback = (peer, info) => Leave(peer);
            if (!server.Start(NetworkMessages.ControlPort, NetworkMessages.ConnectionKey))
            {
                return false;
            }
            thread = new Thread(Run) { IsBackground = true, Name = "LobbyServer" };
            thread.Start();
            return true;
        }

        private void Run()
        {
            while (!stopping)
            {
                server.PollEvents();
                if (DateTime.UtcNow >= nextKeepAlive)
                {
                    nextKeepAlive = DateTime.UtcNow.AddSeconds(KeepAliveSeconds);
                    foreach (Player player in players.Values.ToList())
                    {
                        if (DateTime.UtcNow > player.LastEcho.AddSeconds(EchoTimeoutSeconds))
                        {
                            Send(player.Peer, NetworkMessages.MessageId.Id75, new NetworkMessages.PlayerRequest { Player = NetworkMessages.ToNetworkOrder(player.Id) });
                            Leave(player.Peer);
                        }
                        else
                        {
                            Send(player.Peer, NetworkMessages.MessageId.Id83, new NetworkMessages.PlayerQuery { Sender = NetworkMessages.ToNetworkOrder(player.Id) });
                        }
                    }
                }
                Thread.Sleep(10);
            }
        }

        private void Send<T>(NetPeer peer, NetworkMessages.MessageId id, T body) where T : new()
        {
            server.SendToPeer(peer, NetworkMessages.Serialize(id, body, NetworkMessages.CompressionMethod.Unreliable));
        }

        private static T Read<T>(NetworkMessages.NetworkPacket packet) where T : class, new()
        {
            return NetworkMessages.DeserializeObject<T>(packet.Body);
        }

        private IEnumerable<Player> Room(NetworkMessages.Room room)
        {
            return players.Values.Where(p => p.Login.RoomInfo.Is(room)).ToList();
        }

        private Player Find(NetworkMessages.PlayerId networkId)
        {
            NetworkMessages.PlayerId id = NetworkMessages.ToHostOrder(networkId);
            return players.Values.FirstOrDefault(p => p.Id.IsSame(id));
        }

        private static NetworkMessages.PlayerEntry Entry(Player player)
        {
            return new NetworkMessages.PlayerEntry
            {
                Player = player.Id,
                Name = player.Login.Host,
                Title = player.Login.Password,
                Description = player.Login.Region,
                Label = player.Login.Tag,
                Data = player.Login.Token,
                Grade = player.Login.Grade,
                IsActive = player.Login.IsReady
            };
        }

        private void Receive(NetPeer peer, NetworkMessages.NetworkPacket packet)
        {
            if (packet == null)
            {
                return;
            }
            if (packet.Id == NetworkMessages.MessageId.Id70)
            {
                // The init request carries the user id, echoed back.
                Send(peer, NetworkMessages.MessageId.Id71, Read<NetworkMessages.TableIndex>(packet));
            }
            else if (packet.Id == NetworkMessages.MessageId.Id72)
            {
                Login(peer, Read<NetworkMessages.RoomDetails>(packet));
            }
            else if (players.TryGetValue(peer, out Player player))
            {
                InLobby(player, packet);
            }
        }

        private void Login(NetPeer peer, NetworkMessages.RoomDetails login)
        {
            if (login == null)
            {
                return;
            }
            ushort userId = NetworkMessages.ToHostOrder(login.Capacity);
            NetworkMessages.UserRole? refused = null;
            if (string.IsNullOrEmpty(login.Title) || login.RoomInfo?.IsSetup(false) != true)
            {
                refused = NetworkMessages.UserRole.Primary;
            }
            else if (players.Values.Any(p => p.Peer != peer && p.Id.UserId == userId && p.Login.Host == login.Host))
            {
                refused = NetworkMessages.UserRole.Quaternary;
            }
            if (refused.HasValue)
            {
                Send(peer, NetworkMessages.MessageId.Id74, new NetworkMessages.UserRoomEntry { UserId2 = login.Capacity, Role = refused.Value });
                return;
            }
            Player player = new Player { Peer = peer, Id = new NetworkMessages.PlayerId(++lastTable, userId), Login = login, LastEcho = DateTime.UtcNow };
            players[peer] = player;
            Send(peer, NetworkMessages.MessageId.Id73, new NetworkMessages.PlayerProfile { Owner = NetworkMessages.ToNetworkOrder(player.Id) });
            NetworkMessages.PlayerEntry entry = Entry(player);
            entry.ToNetworkOrder();
            foreach (Player other in Room(login.RoomInfo).Where(p => p != player))
            {
                Send(other.Peer, NetworkMessages.MessageId.Id78, entry);
            }
            Console.WriteLine("Lobby: {0} logged in to {1}.", player, login.RoomInfo);
        }

        /// <summary>
        /// A player leaves the lobby (logout, disconnect or silence): the others of its room are told,
        /// the game it hosts ends and it leaves the games it was in.
        /// </summary>
        private void Leave(NetPeer peer)
        {
            if (!players.Remove(peer, out Player player))
            {
                return;
            }
            foreach (Player other in Room(player.Login.RoomInfo))
            {
                Send(other.Peer, NetworkMessages.MessageId.Id79, new NetworkMessages.PlayerRequest { Player = NetworkMessages.ToNetworkOrder(player.Id) });
                if (other.Game?.Slots != null && other.Game.Slots.Any(s => NetworkMessages.ToHostOrder(s.Player).IsSame(player.Id)))
                {
                    other.Game.Slots = other.Game.Slots.Where(s => !NetworkMessages.ToHostOrder(s.Player).IsSame(player.Id)).ToArray();
                    other.Game.Count = NetworkMessages.ToNetworkOrder((ushort)other.Game.Slots.Length);
                }
            }
            GamesChanged(player);
            Console.WriteLine("Lobby: {0} left.", player);
        }

        private void GamesChanged(Player player)
        {
            foreach (Player other in Room(player.Login.RoomInfo))
            {
                Send(other.Peer, NetworkMessages.MessageId.Id95, (object)null);
            }
        }

        private void InLobby(Player player, NetworkMessages.NetworkPacket packet)
        {
            switch (packet.Id)
            {
                case NetworkMessages.MessageId.Id75:
                    Leave(player.Peer);
                    break;
                case NetworkMessages.MessageId.Id76:
                    NetworkMessages.RoomRequest request = Read<NetworkMessages.RoomRequest>(packet);
                    NetworkMessages.ByteOrderedBatch list = new NetworkMessages.ByteOrderedBatch { Entries = Room(request?.Room2 ?? player.Login.RoomInfo).Select(Entry).ToArray() };
                    list.ToNetworkOrder();
                    Send(player.Peer, NetworkMessages.MessageId.Id77, list);
                    break;
                case NetworkMessages.MessageId.Id80:
                    NetworkMessages.PlayerMessage chat = Read<NetworkMessages.PlayerMessage>(packet);
                    if (chat == null)
                    {
                        break;
                    }
                    chat.Player = NetworkMessages.ToNetworkOrder(player.Id);
                    foreach (Player other in Room(player.Login.RoomInfo).Where(p => !(p.Blocks.TryGetValue(player.Id, out NetworkMessages.PlayerFlags flags) && flags.IsVip)))
                    {
                        Send(other.Peer, NetworkMessages.MessageId.Id80, chat);
                    }
                    break;
                case NetworkMessages.MessageId.Id81:
                    Player wanted = Find(Read<NetworkMessages.PlayerLink>(packet)?.Destination ?? default(NetworkMessages.PlayerId));
                    if (wanted?.Details != null)
                    {
                        SendDetails(wanted, player);
                    }
                    break;
                case NetworkMessages.MessageId.Id82:
                    player.Details = Read<NetworkMessages.PlayerTransfer>(packet)?.Payload;
                    // A joiner no longer joining (refused, or given up) leaves the game it waited in.
                    if (player.Details != null && App.Core.DataHelpers.DeserializeProto<MultiplayerSession.PlayerStatusInfo>(player.Details, true)?.Status != MultiplayerSession.PlayerStatus.Joining)
                    {
                        foreach (Player other in Room(player.Login.RoomInfo).Where(p => p.Game?.Slots != null && p.Game.Slots.Any(s => s.Slot == NetworkMessages.SlotState.State2 && NetworkMessages.ToHostOrder(s.Player).IsSame(player.Id))))
                        {
                            other.Game.Slots = other.Game.Slots.Where(s => !NetworkMessages.ToHostOrder(s.Player).IsSame(player.Id)).ToArray();
                            other.Game.Count = NetworkMessages.ToNetworkOrder((ushort)other.Game.Slots.Length);
                            GamesChanged(other);
                        }
                    }
                    foreach (Player other in Room(player.Login.RoomInfo).Where(p => p != player && player.Details != null))
                    {
                        SendDetails(player, other);
                    }
                    break;
                case NetworkMessages.MessageId.Id83:
                    player.LastEcho = DateTime.UtcNow;
                    break;
                case NetworkMessages.MessageId.Id90:
                    NetworkMessages.ServerInfo[] games = Room(player.Login.RoomInfo).Where(p => p.Game != null).Select(p => p.Game).ToArray();
                    Send(player.Peer, NetworkMessages.MessageId.Id91, new NetworkMessages.ServerGroup { Count = NetworkMessages.ToNetworkOrder((ushort)games.Length), Servers = games });
                    break;
                case NetworkMessages.MessageId.Id92:
                    NetworkMessages.PlayerNote create = Read<NetworkMessages.PlayerNote>(packet);
                    bool created = create != null && player.Game == null;
                    if (created)
                    {
                        player.Game = new NetworkMessages.ServerInfo
                        {
                            Name = create.Note,
                            Count = NetworkMessages.ToNetworkOrder((ushort)1),
                            Slots = new[] { new NetworkMessages.PlayerSlot { Player = NetworkMessages.ToNetworkOrder(player.Id), Slot = NetworkMessages.SlotState.State1 } }
                        };
                    }
                    // 1: created; 2: this player already hosts a game.
                    Send(player.Peer, NetworkMessages.MessageId.Id93, new NetworkMessages.ProtocolVersion { Version = (byte)(created ? 1 : 2) });
                    GamesChanged(player);
                    break;
                case NetworkMessages.MessageId.Id94:
                    NetworkMessages.ServerInfo update = Read<NetworkMessages.ServerInfo>(packet);
                    if (player.Game != null && update != null)
                    {
                        player.Game = update;
                        GamesChanged(player);
                    }
                    break;
                case NetworkMessages.MessageId.Id96:
                    player.Game = null;
                    GamesChanged(player);
                    break;
                case NetworkMessages.MessageId.Id99:
                    NetworkMessages.PlayerPair join = Read<NetworkMessages.PlayerPair>(packet);
                    Player host = join == null ? null : Find(join.Second);
                    if (host != null && !(host.Blocks.TryGetValue(player.Id, out NetworkMessages.PlayerFlags blocked) && blocked.IsBlocked))
                    {
                        Send(host.Peer, NetworkMessages.MessageId.Id99, join);
                        // The joiner is listed in the host's game, waiting (State2), until the host's update answers.
                        if (host.Game?.Slots != null && !host.Game.Slots.Any(s => NetworkMessages.ToHostOrder(s.Player).IsSame(player.Id)))
                        {
                            host.Game.Slots = host.Game.Slots.Append(new NetworkMessages.PlayerSlot { Player = NetworkMessages.ToNetworkOrder(player.Id), Slot = NetworkMessages.SlotState.State2 }).ToArray();
                            host.Game.Count = NetworkMessages.ToNetworkOrder((ushort)host.Game.Slots.Length);
                            GamesChanged(host);
                        }
                    }
                    break;
                case NetworkMessages.MessageId.Id100:
                    NetworkMessages.PlayerFlags block = Read<NetworkMessages.PlayerFlags>(packet);
                    if (block != null)
                    {
                        player.Blocks[NetworkMessages.ToHostOrder(block.Player)] = block;
                    }
                    break;
            }
        }

        private void SendDetails(Player of, Player to)
        {
            Send(to.Peer, NetworkMessages.MessageId.Id82, new NetworkMessages.PlayerTransfer
            {
                From = NetworkMessages.ToNetworkOrder(of.Id),
                To = NetworkMessages.ToNetworkOrder(to.Id),
                Amount = NetworkMessages.ToNetworkOrder(of.Details.Length),
                Payload = of.Details
            });
        }

        public void Dispose()
        {
            stopping = true;
            thread?.Join();
            server.Stop();
        }
    }
}
