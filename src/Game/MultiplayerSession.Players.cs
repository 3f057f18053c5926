using System.Collections.Generic;
using Utilities;

namespace Game
{
    public partial class MultiplayerSession
    {
        public List<PlayerEntry> Players => this.players;

        public object PlayersLock => this.playersLock;

        public bool VersionTooOld => this.versionTooOld;

        public string LatestVersionText => this.requiredVersion;

        public bool SendChat(string text, sbyte? setting, string userText) => this.SendChatText(text, setting, userText);

        public void SetGameStarted(bool started) => this.OnLobbyGameStarted(started);

        public bool Send<T>(NetworkMessages.MessageId id, T payload) where T : class, new() => this.SendToServer(id, payload);

        public PlayerEntry FindPlayer(int index, sbyte which, bool verbose) => this.GetPlayer(index, which, verbose);

        public void AnswerJoinRequest(bool accept, bool busy) => this.RespondToRequest(accept, busy);

        public bool A(MultiplayerSession2.UserInfo info) => this.SetUserInfo(info);

        public bool A(out bool done) => this.UpdateLogin(out done);

        public void A(NetworkMessages.DisconnectInfo2 reason) => this.Logout(reason);

        public void A(bool finish, NetworkMessages.DisconnectInfo2 reason) => this.Exit(finish, reason);

        public static string A(NetworkMessages.GameType gameType, bool bracketed, bool verbose) => GetGameTypeName(gameType, bracketed, verbose);

        public static object StartedGameLock() {
            return startedGameLock;
        }

        public MultiplayerSession2.UserInfo GetOwnUser(bool verbose) {
            if (this.UserInfo == null && verbose) {
                this.logger.i("No user info.");
            }
            return this.UserInfo;
        }

        /// <summary>
        /// The index of the lobby player with that id; which as in GetPlayer (0 not ours, 1 any,
        /// 2 ours only).
        /// </summary>
        public int FindPlayerIndex(NetworkMessages.PlayerId id, sbyte which, bool verbose) {
            lock (this.playersLock) {
                for (int i = 0; i < this.players.Count; i++) {
                    PlayerEntry player = this.players[i];
                    if (player == null || !player.Id.IsSame(id)) {
                        continue;
                    }
                    if (which == 2 && !player.IsOurs || which == 0 && player.IsOurs) {
                        break;
                    }
                    return i;
                }
            }
            if (verbose) {
                this.logger.i("Player not found: " + id + ".");
            }
            return -1;
        }

        public PlayerEntry FindPlayer(NetworkMessages.PlayerId id, sbyte which, bool verbose) {
            int index = this.FindPlayerIndex(id, which, verbose);
            lock (this.playersLock) {
                return index >= 0 && index < this.players.Count ? this.players[index] : null;
            }
        }

        public PlayerEntry FindPlayer(string name, ushort userId, sbyte which, bool verbose) {
            lock (this.playersLock) {
                foreach (PlayerEntry player in this.players) {
                    if (player != null && player.Id.UserId == userId && StringUtil.AreEqual(player.Name, name) && !(which == 2 && !player.IsOurs) && !(which == 0 && player.IsOurs)) {
                        return player;
                    }
                }
            }
            if (verbose) {
                this.logger.i("Player not found: " + name + " (" + userId + ").");
            }
            return null;
        }

        public bool IsOwnPlayer(NetworkMessages.PlayerId id) {
            PlayerEntry player = this.FindPlayer(id, (sbyte)1, false);
            return player != null ? player.IsOurs : id.IsSame(this.loginId);
        }

        public bool IsOwnGamePlayer(GamePlayer player) {
            return player != null && this.IsOwnPlayer(player.Id);
        }

        public int FindGamePlayerIndex(NetworkMessages.PlayerId id, bool verbose) {
            List<GamePlayer> gamePlayers = this.lobby?.CurrentGame?.Players;
            for (int i = 0; gamePlayers != null && i < gamePlayers.Count; i++) {
                if (gamePlayers[i] != null && gamePlayers[i].Id.IsSame(id)) {
                    return i;
                }
            }
            if (verbose) {
                this.logger.i("Game player not found: " + id + ".");
            }
            return -1;
        }

        /// <summary>
        /// A game's details hold a named game and, for each of its players (1 to the array size),
        /// a valid id. Count is in network order, as sent.
        /// </summary>
        public bool IsGameDetailsValid(GameDetailsMessage details, bool sending) {
            if (details == null || details.Players == null || StringUtil.A(details.Name) || details.Name.Length > MaxRoomNameLength) {
                this.logger.i("Bad game details (" + (sending ? "out" : "in") + ").");
                return false;
            }
            int count = NetworkMessages.ToHostOrder(details.Count);
            if (count < 1 || count > details.Players.Length) {
                this.logger.i("Bad game details player count " + count + ".");
                return false;
            }
            for (int i = 0; i < count; i++) {
                if (details.Players[i] == null || !details.Players[i].Id.IsValid(true)) {
                    this.logger.i("Bad game details player " + i + ".");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Whether the local players list agrees with the server: with no entry, that our own player
        /// is listed once the list has come; with an entry, that the player is listed under that
        /// name.
        /// </summary>
        private bool CheckPlayerEntry(NetworkMessages.PlayerEntry entry) {
            if (entry == null) {
                return !this.playersReceived || this.FindOwnPlayerIndex(false) >= 0;
            }
            PlayerEntry player = this.FindPlayer(NetworkMessages.ToHostOrder(entry.Player), (sbyte)1, false);
            return player != null && StringUtil.AreEqual(player.Name, entry.Name);
        }
    }
}
