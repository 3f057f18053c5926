using System;
using System.Collections.Generic;
using Utilities;

namespace App.Widgets
{
    /// <summary>
    /// A pop-up menu of canned texts (quick chat) or of commands: pages of items, where an item
    /// either carries a text that is chosen or opens another page.
    /// Text files: "[Name]" starts the page Name ("Main" is the first page), ">Name" adds an item
    /// that opens the page Name, "#" starts a comment, any other line is a text item. A text item
    /// may hold {players} or {away}: it is repeated for every name the ChatTextCallback gives for
    /// ChatTextKind.LobbyPlayers/GamePlayersInLobby ({players}) or GamePlayersAway ({away}).
    /// A page that is empty when it is opened is asked of the ChatTextLoader by its name.
    /// The pop-up is a list dialog of the window toolkit: one list row per item and a Back button.
    /// </summary>
    public class ChatSession
    {
        public enum ChatTextSetting
        {
            Bnx = 0,
            BnY = 1,
            Bny = 2,
            BnZ = 3,
            None = 4,
        }

        public enum ChatTextKind
        {
            None = 0,
            LobbyPlayers = 1,
            Custom = 2,
            GamePlayersInLobby = 3,
            GamePlayersAway = 4,
        }

        /// <summary>
        /// Where the pop-up opens relative to what it is opened from.
        /// </summary>
        public enum PopupPlacement
        {
            Bnt = 0,
        }

        public delegate List<string> ChatTextCallback(ChatTextKind kind);

        public delegate string[] ChatTextLoader(string name);

        public delegate bool ChatTextFilter(string text);

        public delegate bool ChatTextErrorHandler(ChatItem item);

        /// <summary>
        /// An item: its text, the page it opens (Bnq) and the bubble effect sent with it (BnS).
        /// </summary>
        public class ChatItem
        {
            public ChatPage Bnq;

            public string Bnr;

            public ChatTextSetting? BnS;

            public ChatTextErrorHandler Handler;

            public override string ToString()
            {
                return Bnq != null ? Bnr + " >" : Bnr;
            }
        }

        /// <summary>
        /// A page of items.
        /// </summary>
        public class ChatPage
        {
            public readonly string Name;

            public List<ChatItem> Items = new List<ChatItem>();

            public ChatPage(string name)
            {
                Name = name;
            }

            public void a(ChatItem item)
            {
                Items.Add(item);
            }

            /// <summary>
            /// Removes the first item that opens the given page.
            /// </summary>
            public void A(ChatPage page)
            {
                int index = Items.FindIndex(item => item.Bnq == page);
                if (index >= 0)
                {
                    Items.RemoveAt(index);
                }
            }
        }

        public class clm
        {
        }

        private const string MainPage = "Main";

        private readonly List<ChatPage> pages = new List<ChatPage>();

        private readonly Stack<ChatPage> shown = new Stack<ChatPage>();

        private ChatTextCallback namesCallback;

        private ChatTextLoader loader;

        private ChatTextFilter filter;

        private ChatTextErrorHandler chosen;

        private bool closeOnChoose = true;

        private bool keepPage;

        private bool expandNames;

        private int selected;

        private WindowManager popupHost;

        private Window popupWindow;

        private int pendingChoice = -1;

        private Button.DrawHandler itemPainter;

        private Button anchor;

        private Engine.Dimension? anchorRect;

        private Microsoft.Xna.Framework.Vector2 scale = Microsoft.Xna.Framework.Vector2.One;

        public ChatSession()
        {
            pages.Add(new ChatPage(MainPage));
        }

        public ChatPage A(bool create)
        {
            return A(MainPage, create, false);
        }

        /// <summary>
        /// The page of that name; made when create is true.
        /// </summary>
        public ChatPage A(string name, bool? create, bool log)
        {
            ChatPage page = pages.Find(p => StringUtil.AreEqual(p.Name, name));
            if (page == null && create == true)
            {
                page = new ChatPage(name);
                pages.Add(page);
            }
            if (page == null && log)
            {
                Log2.LogStep("No chat page " + name + ".");
            }
            return page;
        }

        /// <summary>
        /// Puts the items of a page on the main page.
        /// </summary>
        public void a(ChatPage page, bool log)
        {
            ChatPage main = A(false);
            if (page == null || page == main)
            {
                if (log)
                {
                    Log2.LogStep("No page.");
                }
                return;
            }
            foreach (ChatItem item in page.Items)
            {
                main.a(item);
            }
        }

        /// <summary>
        /// Drops a page and every item that opens it.
        /// </summary>
        public void a(string name, bool? onlyIfEmpty, bool log)
        {
            ChatPage page = A(name, false, log);
            if (page == null || onlyIfEmpty == true && page.Items.Count > 0)
            {
                return;
            }
            pages.Remove(page);
            foreach (ChatPage other in pages)
            {
                other.Items.RemoveAll(item => item.Bnq == page);
            }
        }

        public bool c()
        {
            return A("Game", false, false) != null;
        }

        public void A(ChatTextCallback names, ChatTextLoader load, ChatTextFilter textFilter, ChatTextErrorHandler choose, clm unused)
        {
            namesCallback = names;
            loader = load;
            filter = textFilter;
            chosen = choose;
        }

        public void A(ChatTextErrorHandler choose)
        {
            chosen = choose;
        }

        /// <summary>
        /// A painter for the rows of the pop-up's list (null: the rows draw their text).
        /// </summary>
        public void A(Button.DrawHandler draw)
        {
            itemPainter = draw;
        }

        public void A(bool expand, bool keep)
        {
            expandNames = expand;
            keepPage = keep;
        }

        public void a(bool close)
        {
            closeOnChoose = close;
        }

        /// <summary>
        /// Empties all pages.
        /// </summary>
        public void b()
        {
            A();
            pages.Clear();
            pages.Add(new ChatPage(MainPage));
        }

        public void D()
        {
            foreach (ChatPage page in pages)
            {
                page.Items.Clear();
            }
        }

        public void B(bool keepMain)
        {
            pages.RemoveAll(p => !StringUtil.AreEqual(p.Name, MainPage));
            if (!keepMain)
            {
                A(false).Items.Clear();
            }
        }

        /// <summary>
        /// Adds a command item to the main page.
        /// </summary>
        public void A(string text, ChatTextErrorHandler handler, bool first)
        {
            ChatItem item = new ChatItem { Bnr = text, Handler = handler };
            if (first)
            {
                A(false).Items.Insert(0, item);
            }
            else
            {
                A(false).a(item);
            }
        }

        /// <summary>
        /// Reads the lines of a texts file into the pages.
        /// </summary>
        public void A(string[] lines, bool log)
        {
            Read(A(false), lines);
            if (log)
            {
                Log2.LogStep("Chat texts: " + pages.Count + " pages.");
            }
        }

        private void Read(ChatPage page, string[] lines)
        {
            if (lines == null)
            {
                return;
            }

            foreach (string raw in lines)
            {
                string line = raw?.Trim();
                if (string.IsNullOrEmpty(line) || line.StartsWith("#", StringComparison.Ordinal))
                {
                    continue;
                }

                if (line.StartsWith("[", StringComparison.Ordinal) && line.EndsWith("]", StringComparison.Ordinal))
                {
                    page = A(line.Substring(1, line.Length - 2).Trim(), true, false);
                    continue;
                }

                if (line.StartsWith(">", StringComparison.Ordinal))
                {
                    string name = line.Substring(1).Trim();
                    page.a(new ChatItem { Bnr = name, Bnq = A(name, true, false) });
                    continue;
                }

                if (filter != null && !filter(line))
                {
                    continue;
                }

                foreach (string text in ExpandNames(line))
                {
                    page.a(new ChatItem { Bnr = text });
                }
            }
        }

        private void Fill(ChatPage page)
        {
            if (page.Items.Count == 0 && loader != null)
            {
                Read(page, loader(page.Name));
            }
        }

        private IEnumerable<string> ExpandNames(string line)
        {
            string token = line.Contains("{players}") ? "{players}" : line.Contains("{away}") ? "{away}" : null;
            if (token == null)
            {
                yield return line;
                yield break;
            }

            if (!expandNames || namesCallback == null)
            {
                yield break;
            }

            List<string> names = token == "{away}" ? namesCallback(ChatTextKind.GamePlayersAway) : namesCallback(ChatTextKind.LobbyPlayers) ?? namesCallback(ChatTextKind.GamePlayersInLobby);
            if (names == null)
            {
                yield break;
            }
            foreach (string name in names)
            {
                yield return line.Replace(token, name);
            }
        }

        /// <summary>
        /// Whether the pop-up is open.
        /// </summary>
        public bool a()
        {
            return shown.Count > 0;
        }

        /// <summary>
        /// Closes the pop-up.
        /// </summary>
        public void A()
        {
            shown.Clear();
            pendingChoice = -1;
            Window window = popupWindow;
            popupWindow = null;
            if (window != null && popupHost?.GetLastDialog() == window)
            {
                popupHost.CloseDialog();
            }
        }

        /// <summary>
        /// Opens the pop-up just above the button (Bnt), left-pinned or right-aligned to it as the
        /// chat settings and blocked players menus are; keep holds the button's area as it is now,
        /// else every page shown is placed at the button's area then. popupScale scales its list.
        /// </summary>
        public bool A(Button from, PopupPlacement placement, Microsoft.Xna.Framework.Vector2? popupScale, object data, bool toggle, bool keep)
        {
            return Open(from?.J(), from, popupScale, toggle, keep);
        }

        public bool A(WindowManager from, PopupPlacement placement, Microsoft.Xna.Framework.Vector2? popupScale, object data, bool toggle, bool keep)
        {
            return Open(from, null, popupScale, toggle, keep);
        }

        private bool Open(WindowManager host, Button from, Microsoft.Xna.Framework.Vector2? popupScale, bool toggle, bool keep)
        {
            if (toggle && a())
            {
                A();
                return false;
            }

            ChatPage main = A(false);
            Fill(main);
            if (main.Items.Count == 0)
            {
                return false;
            }

            A();
            popupHost = host;
            anchor = from;
            anchorRect = keep ? from?.GetScreenBounds() : null;
            scale = popupScale ?? Microsoft.Xna.Framework.Vector2.One;
            selected = 0;
            shown.Push(main);
            ShowPage();
            return true;
        }

        /// <summary>
        /// Shows the page on top as a list dialog: its name as the title (none for the first page),
        /// one list row per item and Back.
        /// </summary>
        private void ShowPage()
        {
            ChatPage page = GetShownPage();
            if (popupHost == null || page == null)
            {
                return;
            }

            float row = Math.Max(popupHost.M().BSz, 20f) * scale.Y;
            string title = StringUtil.AreEqual(page.Name, MainPage) ? null : page.Name;
            float height = (title != null ? row + 10f : 10f) + page.Items.Count * (row + 2f) + row + 20f;
            popupHost.ShowChooser(title, null, page.Items.Count, page.Items.Count, 260f * scale.X, height, (index, button) => page.Items[index].ToString(), false, true, new Engine.IntHolder(selected), index => pendingChoice = index, null, OnPopupClosed);
            popupWindow = popupHost.GetLastDialog();
            popupHost.GetDialogList()?.b(scale.X, scale.Y);
            Engine.Dimension? at = anchorRect ?? anchor?.GetScreenBounds();
            if (at.HasValue && popupWindow != null)
            {
                Engine.Dimension area = popupWindow.GetDimension();
                popupWindow.SetPosition(at.Value.X <= area.CenterX ? 5f : at.Value.Right - area.W, Math.Max(at.Value.Y - 5f - area.H, 0f));
            }
            if (itemPainter != null)
            {
                popupHost.GetDialogList()?.SetRenderHandler((Button button, in Engine.Dimension area, Renderer.State state, Engine.ColourRGBA? tint, int index, object data) => itemPainter(button, in area, state, tint, index, page.Items.GetAtOrNull(index)), null);
            }
        }

        /// <summary>
        /// The dialog closed: an item chosen is taken; Back or Escape goes back a page. The next page
        /// shown, if any, opens again.
        /// </summary>
        private void OnPopupClosed(WindowManager.DialogResult result)
        {
            if (popupWindow == null)
            {
                return;
            }

            popupWindow = null;
            int choice = pendingChoice;
            pendingChoice = -1;
            if (choice >= 0)
            {
                selected = choice;
                Choose(choice);
            }
            else if (shown.Count > 0)
            {
                shown.Pop();
                selected = 0;
            }

            if (a() && popupWindow == null)
            {
                ShowPage();
            }
        }

        /// <summary>
        /// The page shown.
        /// </summary>
        public ChatPage GetShownPage()
        {
            return a() ? shown.Peek() : null;
        }

        /// <summary>
        /// Chooses an item of the page shown: a page item opens its page, a text or command item goes
        /// to its handler (or the session's) and closes the pop-up.
        /// </summary>
        public bool Choose(int index)
        {
            ChatPage page = GetShownPage();
            if (page == null || index < 0 || index >= page.Items.Count)
            {
                return false;
            }

            ChatItem item = page.Items[index];
            if (item.Bnq != null)
            {
                Fill(item.Bnq);
                shown.Push(item.Bnq);
                selected = 0;
                ShowPage();
                return true;
            }

            if (closeOnChoose)
            {
                A();
            }
            else if (!keepPage)
            {
                while (shown.Count > 1)
                {
                    shown.Pop();
                }
            }
            return (item.Handler ?? chosen)?.Invoke(item) ?? false;
        }

        /// <summary>
        /// Keys while open: the pop-up's dialog takes them through the window toolkit. Without a
        /// window, up/down mark an item, enter chooses it, escape goes back a page (and closes on
        /// the first page), and every key is taken.
        /// </summary>
        public bool A(in InputEvents.InputEvent e)
        {
            ChatPage page = GetShownPage();
            if (page == null || popupWindow != null)
            {
                return false;
            }

            if (e.Kind != InputEvents.InputKind.BJv)
            {
                return true;
            }

            if (e.Key == KeyCode.nM)
            {
                Choose(selected);
            }
            else if (e.Key == KeyCode.Up)
            {
                selected = selected > 0 ? selected - 1 : page.Items.Count - 1;
            }
            else if (e.Key == KeyCode.Down)
            {
                selected = selected < page.Items.Count - 1 ? selected + 1 : 0;
            }
            else if (e.Key == KeyCode.Escape)
            {
                shown.Pop();
                selected = 0;
            }
            return true;
        }
    }
}
