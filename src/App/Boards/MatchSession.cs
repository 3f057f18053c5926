using System.Collections.Generic;
using Account;
using Game;
using App.Menus;
using App.Widgets;
using Utilities;

namespace App.Boards
{
    /// <summary>
    /// The lobby screen (mpLY) while connected: it attaches itself to the network controller when
    /// built and shows the status, the details and the chat the controller feeds it.
    /// </summary>
    public class MatchSession : LobbyScreen
    {
        private readonly NetworkOptionsController.SessionProvider sessionProvider;

        private bool chatVisible;

        private ChatSession menu;

        private int pendingMenuItem = -1;

        private bool chatInput;

        private bool loggedIn;

        private bool dirty;

        private bool hidden;

        private string status;

        private string detailFirst;

        private string detailSecond;

        private readonly List<NetworkMessages.PlayerId> lobbyPlayerIds = new List<NetworkMessages.PlayerId>();

        public MatchSession(ScreenHost host, NetworkOptionsController.SessionProvider sessionProvider, string passwordPrefix) : base(host)
        {
            this.sessionProvider = sessionProvider;
        }

        public ChatSource ChatSource => ChatTextsList;

        public Button ChatInputButton => ChatActivityLabel;

        public Button ChatOutputButton => ChatFaceButton;

        public override bool OnHostReady(WindowManager manager)
        {
            if (!base.OnHostReady(manager))
            {
                return false;
            }

            hidden = false;
            dirty = true;
            foreach (ChatSource list in new[] { ExistingGamesList, CurrentGamePlayers, LobbyPlayersList })
            {
                list?.SetColumnCount(1);
            }
            NetworkController network = sessionProvider?.Invoke();
            if (network == null)
            {
                Log2.LogStep("No network controller.");
                return false;
            }
            // The bar shows the game we are in: none after a game that ended away from the lobby, or a new login.
            SetDetails(network.GetLobbySession()?.GetLobbyStateInfo()?.CurrentGame);
            return network.AttachMatchSession(this);
        }

        /// <summary>
        /// The lobby's buttons ask the lobby session for their action, which runs on its next
        /// update: create, join the game selected in the list, invite the selected player, start or
        /// end our game. Back leaves the lobby for the menus (still logged in), Menu offers the chat
        /// settings and the blocked players; Chat tells how a line is started (on the desktop: the
        /// Spacebar), the face shows the emoticons to send one (while a line is typed it sends the
        /// line).
        /// </summary>
        public override bool OnCommand(Button button, Button.ButtonSnapshot snapshot)
        {
            NetworkController network = sessionProvider?.Invoke();
            MultiplayerSession.LobbyState lobby = network?.GetLobbySession()?.GetLobbyStateInfo();
            if (button == MenuButton && lobby != null)
            {
                ShowMenu();
                return true;
            }
            if (button == MenuButton || MainWindow != null && MainWindow.A(button))
            {
                if (network == null)
                {
                    window?.GoHome();
                }
                return network == null || network.CanLeaveLobby();
            }
            if (lobby == null)
            {
                return network?.TryShowChatText(button, snapshot) ?? false;
            }
            if (button == CreateGameButton)
            {
                lobby.WantCreateGame = true;
            }
            else if (button == JoinGameButton && ExistingGamesList?.GetSelectedRow() >= 0)
            {
                lobby.JoinGameNumber = ExistingGamesList.GetSelectedRow();
                lobby.WantJoinGame = true;
            }
            else if (button == GameInviteButton && LobbyPlayersList?.GetSelectedRow() >= 0 && LobbyPlayersList.GetSelectedRow() < lobbyPlayerIds.Count)
            {
                lobby.SelectedPlayers.Add(lobbyPlayerIds[LobbyPlayersList.GetSelectedRow()]);
                lobby.WantInvite = true;
            }
            else if (button == GameStartButton)
            {
                lobby.WantStartGame = true;
            }
            else if (button == GameEndButton)
            {
                lobby.WantEndGame = true;
            }
            else if (button == ChatSendButton)
            {
                return network.TryStartChat();
            }
            else if (button == ChatFaceButton && !network.CanSendChat())
            {
                network.SetChatSurface(button);
            }
            else
            {
                return network.TryShowChatText(button, snapshot);
            }
            return true;
        }

        /// <summary>
        /// The lobby's Menu: its chat settings and blocked players (the network controller's lobby
        /// windows, placed at the button). A choice runs on the next redraw, once the pop-up's
        /// callback has returned.
        /// </summary>
        private void ShowMenu()
        {
            menu?.A();
            menu = new ChatSession();
            menu.A("Chat Settings", item => { pendingMenuItem = 0; return true; }, false);
            menu.A("Blocked Players", item => { pendingMenuItem = 1; return true; }, false);
            menu.A(MenuButton, ChatSession.PopupPlacement.Bnt, null, null, false, true);
        }

        public override void OnRedraw()
        {
            if (dirty)
            {
                Redraw();
            }
            int item = pendingMenuItem;
            pendingMenuItem = -1;
            NetworkController network = sessionProvider?.Invoke();
            if (item < 0 || network == null)
            {
                return;
            }
            menu?.A();
            menu = null;
            if (item == 0)
            {
                network.OpenBlockList(MenuButton);
            }
            else
            {
                network.OpenBlockedPlayers(MenuButton);
            }
        }

        public void SetChatVisible(bool visible, bool input)
        {
            chatVisible = visible || input;
            chatInput = input;
            dirty = true;
            Redraw();
        }

        public void SetStatus(bool append, string text)
        {
            status = append && StringUtil.HasText(status) ? status + " " + text : text;
            dirty = true;
        }

        /// <summary>
        /// Shows the game being set up: its name, then its players.
        /// </summary>
        public void SetDetails(MultiplayerSession.LobbyGame game)
        {
            MultiplayerSession lobby = sessionProvider?.Invoke()?.GetLobbySession();
            detailFirst = game?.Name;
            detailSecond = game == null || game.CountPlayers() == 0 ? null : string.Join(", ", game.Players.ConvertAll(player => PlayerName(lobby, player.Id)));
            dirty = true;
        }

        private static string PlayerName(MultiplayerSession lobby, NetworkMessages.PlayerId id)
        {
            return lobby?.FindPlayer(id, (sbyte)1, false)?.Name ?? id.ToString();
        }

        /// <summary>
        /// The games of the lobby, the players of our game and the players in the lobby.
        /// </summary>
        private void FillLists()
        {
            MultiplayerSession lobby = sessionProvider?.Invoke()?.GetLobbySession();
            if (lobby == null)
            {
                return;
            }

            if (ExistingGamesList != null)
            {
                int selected = ExistingGamesList.GetSelectedRow();
                ExistingGamesList.ClearRows();
                for (int i = 0; i < lobby.GetLobbyGameCountValue(); i++)
                {
                    MultiplayerSession.LobbyGame game = lobby.GetLobbyGame(i);
                    ExistingGamesList.AddRow(new[] { string.Format("{0} ({1})", PlayerName(lobby, game.GetHost()?.Id ?? default(NetworkMessages.PlayerId)), game.CountPlayers()) }, false);
                }
                Reselect(ExistingGamesList, selected);
            }

            if (CurrentGamePlayers != null)
            {
                CurrentGamePlayers.ClearRows();
                foreach (MultiplayerSession.GamePlayer player in lobby.GetLobbyGameData()?.Players ?? new List<MultiplayerSession.GamePlayer>())
                {
                    CurrentGamePlayers.AddRow(new[] { PlayerName(lobby, player.Id) }, false);
                }
                CurrentGamePlayers.Refresh(false);
            }

            if (LobbyPlayersList != null)
            {
                int selected = LobbyPlayersList.GetSelectedRow();
                LobbyPlayersList.ClearRows();
                lobbyPlayerIds.Clear();
                lock (lobby.PlayersLock)
                {
                    foreach (MultiplayerSession.PlayerEntry player in lobby.Players)
                    {
                        if (player != null && player.IsInLobby())
                        {
                            LobbyPlayersList.AddRow(new[] { player.Name }, false);
                            lobbyPlayerIds.Add(player.Id);
                        }
                    }
                }
                Reselect(LobbyPlayersList, selected);
            }
        }

        /// <summary>
        /// A list filled again keeps the row that was selected while that row still exists.
        /// </summary>
        private static void Reselect(ChatSource list, int row)
        {
            if (row >= 0 && row < list.GetRowCount())
            {
                list.SelectRow(row, 0, false, 0);
            }
            list.Refresh(false);
        }

        public void OnLoggedIn()
        {
            loggedIn = true;
            Refresh();
        }

        public void Refresh()
        {
            dirty = true;
            Redraw();
        }

        /// <summary>
        /// The lobby's games or state changed: the lists are shown again from the session.
        /// </summary>
        public void Poll(out bool redraw)
        {
            Redraw();
            redraw = true;
        }

        public void Redraw()
        {
            dirty = false;
            if (hidden)
            {
                return;
            }

            FillLists();
            StatusLabel?.SetText(status ?? (loggedIn ? "" : "Connecting..."));
            InfoLabel?.SetText(StringUtil.HasText(detailSecond) ? detailFirst + "\n" + detailSecond : detailFirst ?? "");
            foreach (Button button in new[] { ChatSendButton, ChatFaceButton, ChatActivityLabel })
            {
                if (button == null)
                {
                    continue;
                }
                if (chatVisible && (chatInput || button == ChatActivityLabel))
                {
                    button.Show();
                }
                else
                {
                    button.Hide();
                }
            }
        }

        public void Hide()
        {
            hidden = true;
            foreach (Button button in new[] { StatusLabel, InfoLabel, ChatSendButton, ChatFaceButton, ChatActivityLabel })
            {
                button?.Hide();
            }
        }

        /// <summary>
        /// The lobby may be left unless we are still waiting for the server to let us in.
        /// </summary>
        public bool d()
        {
            return loggedIn || !StringUtil.HasText(status);
        }

        public void E()
        {
            Reset();
        }

        public void Reset()
        {
            loggedIn = false;
            hidden = false;
            status = null;
            detailFirst = null;
            detailSecond = null;
            chatVisible = false;
            chatInput = false;
            dirty = true;
        }
    }
}
