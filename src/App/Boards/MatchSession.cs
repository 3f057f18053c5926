using Account;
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

        private bool chatInput;

        private bool loggedIn;

        private bool dirty;

        private bool hidden;

        private string status;

        private string detailFirst;

        private string detailSecond;

        public MatchSession(ScreenHost host, NetworkOptionsController.SessionProvider sessionProvider, string passwordPrefix) : base(host)
        {
            this.sessionProvider = sessionProvider;
        }

        public ChatSource ChatSource => ChatTextsList;

        public Button ChatInputButton => ChatSendButton;

        public Button ChatOutputButton => ChatFaceButton;

        public override bool OnHostReady(WindowManager manager)
        {
            if (!base.OnHostReady(manager))
            {
                return false;
            }

            hidden = false;
            dirty = true;
            NetworkController network = sessionProvider?.Invoke();
            if (network == null)
            {
                Log2.LogStep("No network controller.");
                return false;
            }
            return network.AttachMatchSession(this);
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

        public void SetDetails(string first, string second)
        {
            detailFirst = first;
            detailSecond = second;
            dirty = true;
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
        /// Whether there is something new to show.
        /// </summary>
        public void Poll(out bool redraw)
        {
            redraw = dirty;
        }

        public void Redraw()
        {
            dirty = false;
            if (hidden)
            {
                return;
            }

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
