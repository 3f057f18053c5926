using System;
using System.Collections.Generic;
using App.Core;
using Utilities;

namespace Game
{
    /// <summary>
    /// The lobby join protocol between two players: a joiner's (or invited player's) join client
    /// reaches the host over a punched peer connection, asks with a PlayerAction (Reason2 Code0)
    /// and gets one back with the answer. In a PlayerAction, Player is the receiver and Target the
    /// sender.
    /// </summary>
    public partial class MultiplayerSession
    {
        /// <summary>
        /// A packet from the online server over the lobby client: the login replies while logging
        /// in, then a starting game's messages and the lobby's.
        /// </summary>
        internal void OnLobbyServerMessage(PeerHelper.PeerRef peer, NetworkMessages.NetworkPacket packet) {
            if (this.loginStep == LoginStep.WaitForInitResponse || this.loginStep == LoginStep.WaitForLogin) {
                this.HandleLoginMessage(peer, packet);
                return;
            }
            if (this.IsStartingOrStarted() && this.HandleStartingGameMessage(peer, packet)) {
                return;
            }
            this.SetSessionEvent(this.HandleLobbyMessage(peer, packet));
        }

        /// <summary>
        /// A message from a player of our lobby game (its kind in Priority): the host sends the
        /// game's details to a joiner who asks for them, the joiner takes them; a joiner told to
        /// start takes the game over to the table and tells the host it is ready.
        /// </summary>
        private void HandleLobbyGameCreated(PeerHelper.PeerRef peer, NetworkMessages.NetworkPacket packet) {
            switch ((ExternalMessageKind)packet.Priority) {
                case ExternalMessageKind.WantGameDetails:
                    this.ValidateHostedGame();
                    break;
                case ExternalMessageKind.GameDetails:
                    this.HandleGameDetails(packet);
                    break;
                case ExternalMessageKind.StartGame:
                    if (this.lobby.IsJoiningGame && this.lobby.StartingStage == 0 && this.FillPendingGame(this.gameConnectionProvider?.Invoke(GameConnectionKind.Create))) {
                        this.lobby.StartingStage = 1;
                        this.lobby.StartingGame = new StartingGameInfo();
                        this.SendExternalMessageFromGameClient(peer, (ExternalMessageKind)100);
                        this.MarkGameStarting();
                    }
                    break;
            }
        }

        /// <summary>
        /// The pending game the table is set up from: the lobby game's players (host first) with
        /// their names and peers.
        /// </summary>
        private bool FillPendingGame(MultiplayerSession2.PendingGame pending) {
            LobbyGame game = this.lobby.CurrentGame;
            if (pending == null || game == null || game.Players.Count < 1) {
                return false;
            }
            pending.gameTitle = game.Name;
            pending.hostId = game.Players[0].Id;
            pending.isRated = this.IsSupportedGameType();
            pending.playerCount = (sbyte)game.Players.Count;
            pending.players = game.Players.ConvertAll(gamePlayer => {
                PlayerEntry player = this.FindPlayer(gamePlayer.Id, (sbyte)1, false);
                return new MultiplayerSession2.GamePlayerEntry { playerId = gamePlayer.Id, playerName = player?.Name, countryCode = player?.CountryCode, avatarText = player?.AvatarText, avatarTextV2 = player?.AvatarText2, playerInfo = player?.Device ?? default(DeviceDetector.DeviceChar), playerRules = gamePlayer.Peer };
            }).ToArray();
            return true;
        }

        /// <summary>
        /// The server's news of the players of our room: the whole list (77, after which the lobby
        /// is ready for the games list), one who joined (78) or left (79), a chat line (80; no text:
        /// the speaker is typing) and a player's details (82, its status).
        /// </summary>
        private void HandleLobbyPlayersMessage(NetworkMessages.NetworkPacket packet) {
            if (packet.Id == NetworkMessages.MessageId.Id77 || packet.Id == NetworkMessages.MessageId.Id78) {
                NetworkMessages.ByteOrderedBatch list = packet.Id == NetworkMessages.MessageId.Id77 ? NetworkMessages.ReadPayload<NetworkMessages.ByteOrderedBatch>(packet)
                    : new NetworkMessages.ByteOrderedBatch { Entries = new[] { NetworkMessages.ReadPayload<NetworkMessages.PlayerEntry>(packet) } };
                list?.ToHostOrder();
                if (packet.Id == NetworkMessages.MessageId.Id77) {
                    this.ClearPlayerData();
                    this.playersReceived = true;
                    this.lobbyPhase = LobbyPhase.Ready;
                    this.nextInitialDataRequest = DateTime.MinValue;
                    this.SetStatus("", false);
                }
                foreach (NetworkMessages.PlayerEntry entry in list?.Entries ?? new NetworkMessages.PlayerEntry[0]) {
                    PlayerEntry player = new PlayerEntry { Id = entry.Player, Name = entry.Name, CountryCode = entry.Title, AvatarText = entry.Description, AvatarText2 = entry.Label, ExtraInfo = entry.Data, Device = (DeviceDetector.DeviceChar)entry.Grade, Verified = entry.IsActive, IsOurs = entry.Player.IsSame(this.loginId) };
                    this.UpdatePlayerLevel(player);
                    lock (this.playersLock) {
                        this.players.RemoveAll(p => p.Id.IsSame(player.Id));
                        this.players.Add(player);
                    }
                    this.SendBlockStatus(player);
                }
            } else if (packet.Id == NetworkMessages.MessageId.Id79) {
                NetworkMessages.PlayerId id = NetworkMessages.ToHostOrder(NetworkMessages.ReadPayload<NetworkMessages.PlayerRequest>(packet)?.Player ?? default(NetworkMessages.PlayerId));
                lock (this.playersLock) {
                    this.players.RemoveAll(p => p.Id.IsSame(id));
                }
            } else if (packet.Id == NetworkMessages.MessageId.Id80) {
                NetworkMessages.PlayerMessage chat = NetworkMessages.ReadPayload<NetworkMessages.PlayerMessage>(packet);
                int index = chat == null ? -1 : this.FindPlayerIndex(NetworkMessages.ToHostOrder(chat.Player), (sbyte)1, true);
                if (index >= 0) {
                    this.gameStartedHandler?.Invoke(index, this.players[index].Name, chat.Text, chat.Status, false);
                    if (StringUtil.a(chat.Text) && !this.players[index].IsOurs) {
                        this.RaiseClientEvent(ClientEvent.ChatIn);
                    }
                }
            } else {
                NetworkMessages.PlayerTransfer details = NetworkMessages.ReadPayload<NetworkMessages.PlayerTransfer>(packet);
                PlayerEntry player = details == null ? null : this.FindPlayer(NetworkMessages.ToHostOrder(details.From), (sbyte)1, true);
                PlayerStatusInfo status = player == null ? null : DataHelpers.DeserializeProto<PlayerStatusInfo>(details.Payload, true);
                if (status == null) {
                    return;
                }
                player.Status = status;
                player.DetailsState = 2;
                this.OnPlayerStatusChanged(player.Id);
            }
            this.SetPlayersDirtyFlag();
        }

        /// <summary>
        /// Host side: negative drops the player from the game, 0 is a player not connected yet,
        /// 1 a connected one. Slot 0 is ourselves.
        /// </summary>
        private int CheckGamePlayerConnection(int playerNumber) {
            GamePlayer player = this.lobby.CurrentGame?.GetPlayer(playerNumber);
            if (player == null) {
                return -1;
            }
            if (playerNumber == 0) {
                return 1;
            }
            if (player.State == NetworkMessages.SlotState.State7) {
                return player.LeftTime.HasValue && DateTime.UtcNow >= player.LeftTime.Value.AddSeconds(DisconnectGraceSeconds) ? -1 : 0;
            }
            if (player.Accepted && !PeerHelper.HasPeer(player.Peer)) {
                return -1;
            }
            return PeerHelper.HasPeer(player.Peer) ? 1 : 0;
        }

        /// <summary>
        /// The host invites the selected players: each gets a join client of its own through the
        /// server's forward, and the invite waits for its answer.
        /// </summary>
        private bool InvitePlayers() {
            if (!this.lobby.HasCreatedGame || this.lobby.CurrentGame == null) {
                this.logger.i("Not hosting a game.");
                return false;
            }
            if (this.lobby.JoinClient != null) {
                this.logger.i("Join client already exists.");
                return false;
            }
            NetworkMessages.PlayerId? invitee = null;
            foreach (NetworkMessages.PlayerId id in this.lobby.SelectedPlayers) {
                if (this.IsOwnPlayer(id) || this.FindGamePlayer(id, false) != null || this.CanInviteAgain(id)) {
                    continue;
                }
                invitee = id;
                break;
            }
            this.lobby.SelectedPlayers.Clear();
            if (!invitee.HasValue || this.lobby.CurrentGame.Players.Count >= this.UserInfo.MaxNumPlayers) {
                return false;
            }
            this.lobby.JoinClient = new JoinClientState {
                HostId = invitee.Value,
                Step = JoinClientStep.Start
            };
            this.UpdateInvitedPlayer(invitee.Value, true);
            return true;
        }

        /// <summary>
        /// The host starts the game once enough players are in and every joiner was accepted.
        /// </summary>
        private bool StartLobbyGame() {
            LobbyGame game = this.lobby.CurrentGame;
            if (!this.lobby.HasCreatedGame || game == null) {
                this.logger.i("Not hosting a game.");
                return false;
            }
            if (this.lobby.StartingStage != 0) {
                this.logger.i("Already starting a game");
                return false;
            }
            if (game.CountPlayers() < this.UserInfo.MinNumPlayers) {
                this.SetStatus("More players are needed to start.", false);
                return false;
            }
            for (int i = 1; i < game.Players.Count; i++) {
                if (game.Players[i].State != NetworkMessages.SlotState.State8 || !PeerHelper.HasPeer(game.Players[i].Peer)) {
                    this.SetStatus("All players have not joined yet.", false);
                    return false;
                }
            }
            if (!this.FillPendingGame(this.gameConnectionProvider?.Invoke(GameConnectionKind.Create))) {
                this.logger.i("Could not create the game.");
                return false;
            }
            this.lobby.StartingStage = 1;
            this.lobby.StartingGame = new StartingGameInfo();
            this.SetGameChangedFlag();
            return true;
        }

        /// <summary>
        /// A peer asking to connect must carry the connection text of a join under way: ours as
        /// joiner, or one naming us as host and a joiner we may accept. Null: not a join.
        /// </summary>
        private bool? CheckConnectionRequest(PeerHelper.PeerAddress address, string key) {
            if (this.UserInfo == null || StringUtil.A(key)) {
                return null;
            }
            if (this.lobby.JoinClient != null) {
                return ConnectionTextsMatch(key, this.BuildConnectionText(this.lobby.JoinClient.HostId, this.loginId));
            }
            NetworkMessages.PlayerId? host = this.GetHostFromConnectionText(key);
            NetworkMessages.PlayerId? joiner = this.GetJoinerFromConnectionText(key);
            if (!host.HasValue || !joiner.HasValue || !host.Value.IsSame(this.loginId)) {
                return null;
            }
            if (!ConnectionTextsMatch(key, this.BuildConnectionText(host.Value, joiner.Value))) {
                return false;
            }
            return this.lobby.HasCreatedGame ? this.CanAcceptJoin(joiner.Value, false) : this.CanJoinGame(false);
        }

        /// <summary>
        /// Our join client reached its host: the request goes out over the new peer.
        /// </summary>
        private bool HandlePeerConnected(PeerHelper.PeerRef peer, PeerHelper.PeerAddress address, string key) {
            JoinClientState joinClient = this.lobby.JoinClient;
            if (joinClient == null || joinClient.Step != JoinClientStep.WaitingForConnection) {
                return false;
            }
            if (!StringUtil.A(key) && !ConnectionTextsMatch(key, this.BuildConnectionText(joinClient.HostId, this.loginId))) {
                return false;
            }
            joinClient.Peer = new PeerHelper.PeerRef(peer, true);
            joinClient.Step = JoinClientStep.Connected;
            this.SendPlayerAction(joinClient.Peer, joinClient.HostId, NetworkMessages.JoinFailure.Code0);
            return true;
        }

        /// <summary>
        /// A peer reached us: it is our join client's host, or it is kept while we host or join and
        /// its request follows as a PlayerAction.
        /// </summary>
        private bool HandlePeerAccepted(PeerHelper.PeerRef peer, PeerHelper.PeerAddress address) {
            // Both ends of a punched link connect; when the connection our join client took is
            // dropped for the other one, the join goes on over the other.
            JoinClientState joinClient = this.lobby.JoinClient;
            if ((joinClient?.Step == JoinClientStep.Connected || joinClient?.Step == JoinClientStep.Done) && !(this.GetGameClient()?.IsPeerConnected(joinClient.Peer) ?? false)) {
                joinClient.Step = JoinClientStep.WaitingForConnection;
                joinClient.DisconnectDeadline = null;
            }
            if (this.lobby.JoinClient?.Step == JoinClientStep.WaitingForConnection) {
                return this.HandlePeerConnected(peer, address, null);
            }
            if (!this.lobby.HasCreatedGame && !this.lobby.IsJoiningGame && this.lobby.JoinClient == null && !this.CanJoinGame(false)) {
                return false;
            }
            if (this.sessionVerbosity > 0) {
                this.logger.C(string.Format("Accepted peer {0} from {1}.", peer, address));
            }
            return true;
        }

        /// <summary>
        /// A game peer went away: the host marks the player as left; a joiner whose host left ends
        /// the game. A start under way is aborted.
        /// </summary>
        private void HandleGamePeerDisconnect(bool quiet, PeerHelper.PeerRef peer, NetworkMessages.DisconnectInfo2 reason) {
            LobbyGame game = this.lobby.CurrentGame;
            int playerNumber = -1;
            for (int i = 0; game != null && i < game.Players.Count; i++) {
                if (PeerHelper.HasPeer(game.Players[i].Peer) && game.Players[i].Peer.IsSamePeer(peer)) {
                    playerNumber = i;
                    break;
                }
            }
            if (playerNumber < 0) {
                if (!quiet) {
                    this.logger.E(string.Format("Peer {0} is not in our game.", peer));
                }
                return;
            }
            PeerHelper.ClearPeer(game.Players[playerNumber].Peer, false);
            this.RaiseClientEvent(ClientEvent.PlayerDisconnected);
            if (this.lobby.StartingStage == 1) {
                this.AbortGameStart(true, true);
                return;
            }
            if (game.IsHost) {
                this.MarkGamePlayerLeft(playerNumber, this.GetJoinFailure(reason));
                this.SetGameChangedFlag();
                this.SendLobbyGameUpdate();
            } else if (playerNumber == 0 && this.lobby.StartingStage == 0) {
                this.SetStatus("The host left the game.", false);
                this.EndGame();
            }
        }

        /// <summary>
        /// The host moves two joiners' seats; the host's own seat stays first.
        /// </summary>
        private void HandlePlayerSwap(NetworkMessages.PlayerSwap message, sbyte which) {
            LobbyGame game = this.lobby.CurrentGame;
            if (message == null || game == null) {
                this.logger.i("No message or game.");
                return;
            }
            int left = this.FindGamePlayerIndex(NetworkMessages.ToHostOrder(message.Left), false);
            int right = this.FindGamePlayerIndex(NetworkMessages.ToHostOrder(message.Right), false);
            if (left < 1 || right < 1 || left == right) {
                this.logger.i(string.Format("Cannot swap players {0} and {1}.", left, right));
                return;
            }
            GamePlayer player = game.Players[left];
            game.Players[left] = game.Players[right];
            game.Players[right] = player;
            this.SetGameChangedFlag();
            if (game.IsHost) {
                this.SendLobbyGameUpdate();
            }
        }

        /// <summary>
        /// Code0 is a request (a join for a host, an invite otherwise) that waits for the user's
        /// answer; any other code answers our own request.
        /// </summary>
        private void HandlePlayerAction(PeerHelper.PeerRef peer, NetworkMessages.PlayerAction message) {
            if (message == null || this.UserInfo == null) {
                this.logger.i("No message");
                return;
            }
            NetworkMessages.PlayerId receiver = NetworkMessages.ToHostOrder(message.Player);
            NetworkMessages.PlayerId sender = NetworkMessages.ToHostOrder(message.Target);
            if (!receiver.IsSame(this.loginId) || sender.IsSame(this.loginId)) {
                this.logger.i(string.Format("Action is for {0} from {1}, not for us.", receiver, sender));
                return;
            }
            if (message.Reason2 == NetworkMessages.JoinFailure.Code0) {
                JoinRequestKind kind = this.lobby.HasCreatedGame ? JoinRequestKind.Join : JoinRequestKind.Invite;
                bool free = kind == JoinRequestKind.Join ? this.CanAcceptJoin(sender, true) : this.CanJoinGame(true);
                if (!free) {
                    this.SendPlayerAction(peer, sender, NetworkMessages.JoinFailure.Code6);
                    return;
                }
                PlayerEntry player = this.FindPlayer(sender, (sbyte)1, false);
                this.joinRequest = new JoinRequest {
                    Kind = kind,
                    Name = player?.Name,
                    CountryCode = player?.CountryCode,
                    Device = player?.Device ?? default(DeviceDetector.DeviceChar),
                    PlayerId = sender,
                    ClientId = sender,
                    Peer = kind == JoinRequestKind.Join ? new PeerHelper.PeerRef(peer, true) : null,
                    Deadline = DateTime.UtcNow.AddSeconds(InviteExpirySeconds)
                };
                if (kind == JoinRequestKind.Invite) {
                    this.lobby.JoinClient = new JoinClientState {
                        HostId = sender,
                        Step = JoinClientStep.Done,
                        Peer = new PeerHelper.PeerRef(peer, true)
                    };
                }
                this.UpdateInvitingPlayer(sender, true);
                this.userState = UserState.JoinPending;
                this.SendPlayerDetailsUpdate();
                this.RaiseClientEvent(ClientEvent.JoinRequestSent);
                return;
            }

            bool accept = message.Reason2 == NetworkMessages.JoinFailure.Code1;
            bool busy = message.Reason2 == NetworkMessages.JoinFailure.Code6;
            if (this.lobby.HasCreatedGame) {
                this.UpdateInvitedPlayer(sender, false);
                if (!accept) {
                    this.DestroyJoinClient(this.MakeDisconnectInfo(message.Reason2, -1));
                    this.AddInviteRefusal(sender);
                    this.SetStatus(busy ? "The player is busy." : "The invitation was refused.", false);
                    return;
                }
                this.lobby.JoinClient = null;
                this.lobby.CurrentGame.Players.Add(new GamePlayer {
                    Id = sender,
                    State = NetworkMessages.SlotState.State8,
                    Reason = NetworkMessages.JoinFailure.Code1,
                    Accepted = true,
                    JoinedTime = DateTime.UtcNow,
                    Peer = new PeerHelper.PeerRef(peer, true)
                });
                this.ClearRefusals(sender);
                this.RaiseClientEvent(ClientEvent.PlayerJoined);
                this.SetGameChangedFlag();
                this.SendLobbyGameUpdate();
                return;
            }
            if (!accept && !busy) {
                this.AddJoinRefusal(sender);
            }
            this.CompleteJoin(accept, busy, peer);
            if (!accept) {
                // A refused join ends: our waiting slot would start a new join client at once.
                this.SetStatus(busy ? "The host is busy with another request." : message.Reason2 == NetworkMessages.JoinFailure.Code3 ? "No more players can join this game." : "The host refused to let you join.", false);
                this.EndGame();
            }
        }

        /// <summary>
        /// The host drops a player who left (past the grace) or lost its peer. A joiner still
        /// waiting (own slot State2) whose host has no peer yet starts its join client; a join left
        /// unanswered past its time ends, one whose search found no host (own slot State7) too.
        /// </summary>
        private bool? CheckGamePlayer(int playerNumber, out sbyte flags) {
            flags = 0;
            LobbyGame game = this.lobby.CurrentGame;
            GamePlayer player = game?.GetPlayer(playerNumber);
            if (player != null && game.IsHost && this.CheckGamePlayerConnection(playerNumber) < 0) {
                this.ValidateHostedGame();
                flags = 1;
                return true;
            }
            if (player == null || game.IsHost || !this.lobby.IsJoiningGame) {
                return null;
            }
            GamePlayer own = this.SetLobbyDebug(false);
            if (own == null || own.State != NetworkMessages.SlotState.State2 && own.State != NetworkMessages.SlotState.State7) {
                return null;
            }
            if (playerNumber == 0 && own.State == NetworkMessages.SlotState.State2 && !PeerHelper.HasPeer(player.Peer) && this.lobby.JoinClient == null) {
                this.lobby.JoinClient = new JoinClientState {
                    HostId = player.Id,
                    Step = JoinClientStep.Start
                };
                flags = 10;
                return true;
            }
            if (player == own && DateTime.UtcNow >= this.lobby.GameStartTime.AddSeconds(JoinConnectTimeoutSeconds + InviteExpirySeconds)) {
                this.SetStatus("The host did not answer.", false);
                this.EndGame();
                flags = 1;
                return true;
            }
            return null;
        }

        private void SendPlayerAction(PeerHelper.PeerRef peer, NetworkMessages.PlayerId receiver, NetworkMessages.JoinFailure code) {
            NetworkMessages.PlayerAction action = new NetworkMessages.PlayerAction {
                Player = NetworkMessages.ToNetworkOrder(receiver),
                Target = NetworkMessages.ToNetworkOrder(this.loginId),
                Reason2 = code
            };
            ((PeerHelper.MultiplayerClientBase)this.GetGameClient())?.SendToPeer(peer, NetworkMessages.Serialize<NetworkMessages.PlayerAction>(NetworkMessages.MessageId.Id98, action, NetworkMessages.CompressionMethod.Unreliable, (byte)0), true);
        }
    }
}
