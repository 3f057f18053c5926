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

        public void SetGameStarted(bool started) => this.SetInGameFlag(started);

        public bool Send<T>(NetworkMessages.MessageId id, T payload) where T : class, new() => this.SendToServer(id, payload);

        public PlayerEntry FindPlayer(int index, sbyte which, bool verbose) => this.GetPlayer(index, which, verbose);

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
    }
}
