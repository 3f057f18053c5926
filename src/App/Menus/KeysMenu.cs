/*
 * Builds the key reference screen: one untitled 640 by 480 window with a column of seven action
 * captions beside a column of the keys for them, drawn over two panels and under a note line. The
 * constructors clear every widget field through OnLoad, then, given a host, BindContext stores the
 * host's window and its player profile in Settings. OnHostReady creates a "Keys" collection on the
 * default desktop, and CreateKeysWindow builds the window and calls AddKeyButtons to create and
 * store the seventeen widgets. Every display layout gets the same window and widget set. The data,
 * redraw, input and command handlers do no work here.
 */
using Utilities;
using App.Core;
using App.Widgets;

namespace App.Menus
{
    /// <summary>
    /// Control subclass whose fields keep the collection, window and the seventeen widgets made by
    /// the latest AddKeyButtons call.
    /// </summary>
    public class KeysMenu : Control
    {
        /// <summary>
        /// Player profile from the bound window. CreateKeysWindow reads
        /// Settings.Options.UseRenderTargets unguarded, so this must be set before it runs.
        /// </summary>
        public DisplayProfile Settings = null;
        /// <summary>
        /// Assigned only when CreateKeysCollection reaches its end; null after OnLoad and after any
        /// early return.
        /// </summary>
        public WindowWorkspace KeysCollection = null;
        public Window MainWindow = null;
        public Button BackgroundPanel = null; // Background
        public Button NoteText = null;
        public Button TextBackground = null; // Back2
        /// <summary>
        /// Left-column captions. Each shares its y position with the key label below whose name has
        /// the same stem, e.g. MainOptionsButton and MainOptionsKeyLabel both at 122.8.
        /// </summary>
        public Button MainOptionsButton = null; // Show Options
        public Button CamerasButton = null; // Select Camera
        public Button BoardsButton = null; // Select Board
        public Button EditBoardButton = null; // Edit Created Board
        public Button EditDeckButton = null; // Edit Created Card Deck
        public Button MainMenuButton = null; // Main Menu
        public Button FullscreenButton = null; // Toggle Fullscreen Mode
        /// <summary>
        /// Right-column key labels, each placed on its caption's row.
        /// </summary>
        public Button MainOptionsKeyLabel = null; // O
        public Button CamerasKeyLabel = null; // Number Keys
        public Button BoardsKeyLabel = null; // Control + Number Keys
        public Button EditBoardKeyLabel = null; // Shift + B
        public Button EditDeckKeyLabel = null; // Shift + D
        public Button MainMenuKeyLabel = null; // Escape
        public Button FullscreenKeyLabel = null; // Alt + Enter

        // constructors
        public KeysMenu(WindowManager mwin, ScreenHost mySS) : base(mwin, mySS)
        {
            // Cleared here because OnLoad does not touch Settings.
            Settings = null;
            this.OnLoad();

            // if we are given a screen host then bind to it
            if (mySS != null)
            {
                this.BindContext(mySS);
            }

            // With a null host, BindContext is skipped and this reads whatever window the base
            // constructor left.
            if (window != null)
            {
                Settings = window.player;
            }
        }
        /// <summary>
        /// Same sequence as the constructor above, with a base constructor that takes no window
        /// manager.
        /// </summary>
        public KeysMenu(ScreenHost mySS) : base(mySS)
        {
            Settings = null;
            this.OnLoad();

            // if we are given a screen host then bind to it
            if (mySS != null)
            {
                this.BindContext(mySS);
            }

            if (window != null)
            {
                Settings = window.player;
            }

        }

        // setup
        public void BindContext(ScreenHost mySS)
        {
            // This only logs the condition. Execution continues and dereferences mySS
            // anyway.
            Log2.LogCondition(mySS != null && mySS.GetWindow() != null, "");

            // necessary so that handlers know what window to look at in callbacks
            base.BindContext(mySS);
            // Taken after base.BindContext so this class's window field reflects the host after
            // the base binding.
            window = mySS.GetWindow();
            // A host without a window leaves Settings null.
            Settings = window != null ? window.player : null;
        }
        /// <summary>
        /// Binds to mySS, then returns whatever mySS.Setup reports for screen sco with this menu.
        /// </summary>
        public bool Show(ScreenHost mySS, ScreenId sco)
        {
            Log2.LogCondition(mySS != null, "");

            this.BindContext(mySS);
            return mySS.Setup(sco, this);
        }

        // events
        public override void OnData(object data)
        {
        }
        /// <summary>
        /// Redraw, input and data callbacks have empty bodies.
        /// </summary>
        public override void OnRedraw()
        {
        }
        public override void OnEvent(InputEvent ev)
        {
        }
        /// <summary>
        /// Returns false for every button and snapshot, so none of the caption buttons trigger
        /// anything from this menu.
        /// </summary>
        public override bool OnCommand(Button button, Button.ButtonSnapshot snapshot)
        {
            return false;
        }

        // mwin
        public override bool OnHostReady(WindowManager mwin)
        {
            // No window manager means nothing can be built, so this returns false before changing
            // any field.
            if (mwin == null)
            {
                Log2.LogStep("No mwin");
                return false;
            }
            // A null default desktop is retried inside CreateKeysCollection; a second null ends in
            // false here. A collection whose window failed still counts as success.
            if (this.CreateKeysCollection(mwin, mwin.GetDefaultDesktop()) == null)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Adds a "Keys" collection to coll, or to the default desktop when coll is null, and
        /// builds its window. Both the Desktop branch and the fallback call CreateKeysWindow, so
        /// every layout gets the same window.
        /// </summary>
        public WindowWorkspace CreateKeysCollection(WindowManager mwin, PopupCollectionManager coll)
        {
            // Cleared first so every early return leaves KeysCollection null.
            KeysCollection = null;
            if (mwin == null)
            {
                Log2.LogStep("No mwin");
                return null;
            }

            PopupCollectionManager useColl;
            if (coll != null)
            {
                useColl = coll;
            }
            else
            {
                useColl = mwin.GetDefaultDesktop();
                if (useColl == null)
                {
                    Log2.LogStep("Could not get default desktop");
                    return null;
                }
            }

            // Setup main dialog
            WindowWorkspace myColl = useColl.AddCollection("Keys");
            if (myColl != null)
            {
                bool fDone = false;
                // The collection takes the manager's layout here, but CreateKeysWindow then sets
                // it to Desktop.
                myColl.SetLayout(mwin.DLayout());

                if (mwin.DLayout() == DisplayProfile.Layout.Desktop)
                {
                    this.CreateKeysWindow(myColl);
                    fDone = true;
                }

                if (!fDone)
                {
                    this.CreateKeysWindow(myColl);
                    fDone = true;
                }

            }
            else
            {
                Log2.LogStep("Could not create collection 'Keys'");
                return null;
            }

            // Stored and returned even if CreateKeysWindow returned null, since its result is not
            // checked.
            KeysCollection = myColl;
            return myColl;
        }
        /// <summary>
        /// Adds the key widgets to win whatever layout l is. Returns false only for a null win,
        /// otherwise true regardless of what AddKeyButtons reports.
        /// </summary>
        public bool ArrangeForLayout(DisplayProfile.Layout l, Window win)
        {
            if (win == null)
            {
                Log2.LogNoteF(null);
                return false;
            }

            bool fDone = false;
            if (l == DisplayProfile.Layout.Desktop)
            {
                this.AddKeyButtons(win);
                fDone = true;
            }

            if (!fDone)
            {
                this.AddKeyButtons(win);
                fDone = true;
            }

            return fDone;
        }

        /// <summary>
        /// Builds a fixed-size 640 by 480 window at (0, 0) with no title, no Back button and no
        /// button text. Returns null if AddWindow fails.
        /// </summary>
        public Window CreateKeysWindow(WindowWorkspace w)
        {
            MainWindow = null;

            Window.WindowOptions wSU = new Window.WindowOptions();

            wSU.AnchorMode = Window.WindowAnchor2.Standard;
            wSU.X = 0;
            wSU.Y = 0;
            wSU.Width = 640;
            wSU.Height = 480;
            wSU.Anchor = Window.WindowAnchor.TopLeft;
            wSU.ShowTitle = false;
            wSU.Resizable = false;
            wSU.ShowBackButton = false;
            wSU.FrameTexture = "MWIN_TEXBUT_NONE";
            wSU.BWw = null;
            wSU.CloseTexture = null;
            wSU.BorderTexture = "MWIN_TEXBUT_NONE";
            wSU.Font = "MWIN_FONT_DEFAULT";
            wSU.Title = null;
            wSU.BackText = null;
            wSU.NextText = null;
            wSU.BeginText = null;
            wSU.EndText = null;
            wSU.HelpText = null;

            // Forced to Desktop for every layout, since this is the only builder.
            w.SetLayout(DisplayProfile.Layout.Desktop);
            MainWindow = w.AddWindow("MainWin", in wSU);
            if (MainWindow == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }

            // Background color (1, 1, 1, 1), where the help windows use (0, 0, 0, 0.8).
            MainWindow.SetBackgroundColor(1, 1, 1, 1);
            MainWindow.SetAlpha(1.0f, 1.0f);

            MainWindow.SetAlignment(TextRenderer.HorizontalAlign.None);

            MainWindow.SetPos(0, 0);

            // A widget failure is only logged; the window is still completed and returned.
            if (!this.AddKeyButtons(MainWindow))
            {
                Log2.LogStep("Could not add buttons to window");
            }

            // Here the second SetRenderTarget argument is true, where the help windows pass false.
            if (Settings.Options.UseRenderTargets)
            {
                MainWindow.SetRenderTarget(true, true);
            }

            // Registered as the window's logic only after every widget has been added.
            MainWindow.SetLogic(this);
            return MainWindow;
        }
        /// <summary>
        /// Creates the seventeen widgets and stores each in its field. Returns true only if every
        /// Add call returned non-null.
        /// </summary>
        public bool AddKeyButtons(Window win)
        {
            // All fields are cleared before the null check so a failed call leaves no widget from
            // an earlier window behind.
            BackgroundPanel = null;
            NoteText = null;
            TextBackground = null;
            MainOptionsButton = null;
            CamerasButton = null;
            BoardsButton = null;
            EditBoardButton = null;
            EditDeckButton = null;
            MainMenuButton = null;
            FullscreenButton = null;
            MainOptionsKeyLabel = null;
            CamerasKeyLabel = null;
            BoardsKeyLabel = null;
            EditBoardKeyLabel = null;
            EditDeckKeyLabel = null;
            MainMenuKeyLabel = null;
            FullscreenKeyLabel = null;


            if (win == null)
            {
                Log2.LogStep("No window");
                return false;
            }

            // Every widget is attempted even after a failure; fSuccess just records whether any
            // Add returned null.
            bool fSuccess = true;

            // Background
            BackgroundPanel = win.GetItems().Add("Bg", Button.ButtonKind.Word, "Back1", "", 150f, 89f, 341f, 214.27f);
            // The outer panel spans x 150 to 491 and y 89 to 303.27; its centre x is 320.5, close
            // to the middle of the 640-wide window.
            if (BackgroundPanel != null)
            {
                BackgroundPanel.SetColl("Main");
                BackgroundPanel.SetBackgroundColor(0, 0, 0, 0.8f);
                BackgroundPanel.SetAlpha(1, 1);
                BackgroundPanel.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                fSuccess = false;
            }

            // Note
            NoteText = win.GetItems().Add("Note", Button.ButtonKind.Word, "MWIN_TEXBUT_NONE", "The following keys can be used while playing a game:", 157.5f, 92f, 325f, 18f);
            // The note spans x 157.5 to 482.5 and y 92 to 110, ending one unit above the inner
            // panel's top at 111.
            if (NoteText != null)
            {
                NoteText.SetColl("Main");
                NoteText.SetBackgroundColor(0, 0, 0, 0.74f);
                NoteText.SetAlpha(0.9f, 0.9f);
                NoteText.SetAlignment(TextRenderer.HorizontalAlign.Centre);
                NoteText.SetBorderColor(1, 1, 1, 0.61f);
            }
            else
            {
                fSuccess = false;
            }

            // Back2
            TextBackground = win.GetItems().Add("TextBg", Button.ButtonKind.Word, "Back2", "", 159f, 111f, 323f, 186.27f);
            // The inner panel spans x 159 to 482 and y 111 to 297.27, 9 units in from the outer
            // panel on each side and 6 above its bottom.
            if (TextBackground != null)
            {
                TextBackground.SetColl("Main");
                TextBackground.SetBackgroundColor(0, 0, 0, 0.74f);
                TextBackground.SetAlpha(0.9f, 0.9f);
                TextBackground.SetAlignment(TextRenderer.HorizontalAlign.Centre);
            }
            else
            {
                fSuccess = false;
            }

            // Show Options
            MainOptionsButton = win.GetItems().Add("MainOptions", Button.ButtonKind.Word, "MWIN_TEXBUT_NONE", "Show Options", 169f, 122.8f, 154.4f, 21.47f);
            // Captions occupy x 169 to 323.4 and are right-aligned toward the key column. Rows are
            // 21.47 high and start about 23.74 apart, e.g. 122.8, then 146.54, then 170.29.
            if (MainOptionsButton != null)
            {
                MainOptionsButton.SetColl("Main");
                MainOptionsButton.SetBackgroundColor(0, 0, 0, 0.8f);
                MainOptionsButton.SetAlpha(1, 1);
                MainOptionsButton.SetAlignment(TextRenderer.HorizontalAlign.Right);
                MainOptionsButton.SetBorderColor(1, 1, 1, 0.571f);
            }
            else
            {
                fSuccess = false;
            }

            // Select Camera
            CamerasButton = win.GetItems().Add("Cameras2", Button.ButtonKind.Word, "MWIN_TEXBUT_NONE", "Select Camera", 169f, 146.54f, 154.4f, 21.47f);
            if (CamerasButton != null)
            {
                CamerasButton.SetColl("Main");
                CamerasButton.SetBackgroundColor(0, 0, 0, 0.8f);
                CamerasButton.SetAlpha(1, 1);
                CamerasButton.SetAlignment(TextRenderer.HorizontalAlign.Right);
                CamerasButton.SetBorderColor(1, 1, 1, 0.571f);
            }
            else
            {
                fSuccess = false;
            }

            // Select Board
            BoardsButton = win.GetItems().Add("Boards2", Button.ButtonKind.Word, "MWIN_TEXBUT_NONE", "Select Board", 169f, 170.29f, 154.4f, 21.47f);
            if (BoardsButton != null)
            {
                BoardsButton.SetColl("Main");
                BoardsButton.SetBackgroundColor(0, 0, 0, 0.8f);
                BoardsButton.SetAlpha(1, 1);
                BoardsButton.SetAlignment(TextRenderer.HorizontalAlign.Right);
                BoardsButton.SetBorderColor(1, 1, 1, 0.571f);
            }
            else
            {
                fSuccess = false;
            }

            // Edit Created Board
            EditBoardButton = win.GetItems().Add("EditBoard", Button.ButtonKind.Word, "MWIN_TEXBUT_NONE", "Edit Created Board", 169f, 194.03f, 154.4f, 21.47f);
            if (EditBoardButton != null)
            {
                EditBoardButton.SetColl("Main");
                EditBoardButton.SetBackgroundColor(0, 0, 0, 0.8f);
                EditBoardButton.SetAlpha(1, 1);
                EditBoardButton.SetAlignment(TextRenderer.HorizontalAlign.Right);
                EditBoardButton.SetBorderColor(1, 1, 1, 0.571f);
            }
            else
            {
                fSuccess = false;
            }

            // Edit Created Card Deck
            EditDeckButton = win.GetItems().Add("EditDeck", Button.ButtonKind.Word, "MWIN_TEXBUT_NONE", "Edit Created Card Deck", 169f, 217.78f, 154.4f, 21.47f);
            if (EditDeckButton != null)
            {
                EditDeckButton.SetColl("Main");
                EditDeckButton.SetBackgroundColor(0, 0, 0, 0.8f);
                EditDeckButton.SetAlpha(1, 1);
                EditDeckButton.SetAlignment(TextRenderer.HorizontalAlign.Right);
                EditDeckButton.SetBorderColor(1, 1, 1, 0.571f);
            }
            else
            {
                fSuccess = false;
            }

            // Main Menu
            MainMenuButton = win.GetItems().Add("MainMenu", Button.ButtonKind.Word, "MWIN_TEXBUT_NONE", "Main Menu", 169f, 241.52f, 154.4f, 21.47f);
            if (MainMenuButton != null)
            {
                MainMenuButton.SetColl("Main");
                MainMenuButton.SetBackgroundColor(0, 0, 0, 0.8f);
                MainMenuButton.SetAlpha(1, 1);
                MainMenuButton.SetAlignment(TextRenderer.HorizontalAlign.Right);
                MainMenuButton.SetBorderColor(1, 1, 1, 0.571f);
            }
            else
            {
                fSuccess = false;
            }

            // Toggle Fullscreen Mode
            FullscreenButton = win.GetItems().Add("Fullscreen", Button.ButtonKind.Word, "MWIN_TEXBUT_NONE", "Toggle Fullscreen Mode", 169f, 265.27f, 154.4f, 21.47f);
            // The last row ends at 286.74 (265.27 + 21.47), 10.53 above the inner panel's bottom
            // at 297.27.
            if (FullscreenButton != null)
            {
                FullscreenButton.SetColl("Main");
                FullscreenButton.SetBackgroundColor(0, 0, 0, 0.8f);
                FullscreenButton.SetAlpha(1, 1);
                FullscreenButton.SetAlignment(TextRenderer.HorizontalAlign.Right);
                FullscreenButton.SetBorderColor(1, 1, 1, 0.571f);
            }
            else
            {
                fSuccess = false;
            }

            // O
            MainOptionsKeyLabel = win.GetItems().Add("MainOptionsKey", Button.ButtonKind.Word, "MWIN_TEXBUT_NONE", "O", 331.49f, 122.8f, 142.59f, 21.47f);
            // Key labels start at x 331.49, 8.09 past the caption column's end at 323.4, and run
            // to 474.08. Unlike the captions they use no alignment and no border color.
            if (MainOptionsKeyLabel != null)
            {
                MainOptionsKeyLabel.SetColl("Main");
                MainOptionsKeyLabel.SetBackgroundColor(0, 0, 0, 0.8f);
                MainOptionsKeyLabel.SetAlpha(1, 1);
                MainOptionsKeyLabel.SetAlignment(TextRenderer.HorizontalAlign.None);
            }
            else
            {
                fSuccess = false;
            }

            // Number Keys
            CamerasKeyLabel = win.GetItems().Add("Cameras2Key", Button.ButtonKind.Word, "MWIN_TEXBUT_NONE", "Number Keys", 331.49f, 146.54f, 142.59f, 21.47f);
            if (CamerasKeyLabel != null)
            {
                CamerasKeyLabel.SetColl("Main");
                CamerasKeyLabel.SetBackgroundColor(0, 0, 0, 0.8f);
                CamerasKeyLabel.SetAlpha(1, 1);
                CamerasKeyLabel.SetAlignment(TextRenderer.HorizontalAlign.None);
            }
            else
            {
                fSuccess = false;
            }

            // Control + Number Keys
            BoardsKeyLabel = win.GetItems().Add("Boards2Key", Button.ButtonKind.Word, "MWIN_TEXBUT_NONE", "Control + Number Keys", 331.49f, 170.29f, 142.59f, 21.47f);
            if (BoardsKeyLabel != null)
            {
                BoardsKeyLabel.SetColl("Main");
                BoardsKeyLabel.SetBackgroundColor(0, 0, 0, 0.8f);
                BoardsKeyLabel.SetAlpha(1, 1);
                BoardsKeyLabel.SetAlignment(TextRenderer.HorizontalAlign.None);
            }
            else
            {
                fSuccess = false;
            }

            // Shift + B
            EditBoardKeyLabel = win.GetItems().Add("EditBoardKey", Button.ButtonKind.Word, "MWIN_TEXBUT_NONE", "Shift + B", 331.49f, 194.03f, 142.59f, 21.47f);
            if (EditBoardKeyLabel != null)
            {
                EditBoardKeyLabel.SetColl("Main");
                EditBoardKeyLabel.SetBackgroundColor(0, 0, 0, 0.8f);
                EditBoardKeyLabel.SetAlpha(1, 1);
                EditBoardKeyLabel.SetAlignment(TextRenderer.HorizontalAlign.None);
            }
            else
            {
                fSuccess = false;
            }

            // Shift + D
            EditDeckKeyLabel = win.GetItems().Add("EditDeckKey", Button.ButtonKind.Word, "MWIN_TEXBUT_NONE", "Shift + D", 331.49f, 217.78f, 142.59f, 21.47f);
            if (EditDeckKeyLabel != null)
            {
                EditDeckKeyLabel.SetColl("Main");
                EditDeckKeyLabel.SetBackgroundColor(0, 0, 0, 0.8f);
                EditDeckKeyLabel.SetAlpha(1, 1);
                EditDeckKeyLabel.SetAlignment(TextRenderer.HorizontalAlign.None);
            }
            else
            {
                fSuccess = false;
            }

            // Escape
            MainMenuKeyLabel = win.GetItems().Add("MainMenuKey", Button.ButtonKind.Word, "MWIN_TEXBUT_NONE", "Escape", 331.49f, 241.52f, 142.59f, 21.47f);
            if (MainMenuKeyLabel != null)
            {
                MainMenuKeyLabel.SetColl("Main");
                MainMenuKeyLabel.SetBackgroundColor(0, 0, 0, 0.8f);
                MainMenuKeyLabel.SetAlpha(1, 1);
                MainMenuKeyLabel.SetAlignment(TextRenderer.HorizontalAlign.None);
            }
            else
            {
                fSuccess = false;
            }

            // Alt + Enter
            FullscreenKeyLabel = win.GetItems().Add("FullscreenKey", Button.ButtonKind.Word, "MWIN_TEXBUT_NONE", "Alt + Enter", 331.49f, 265.27f, 142.59f, 21.47f);
            if (FullscreenKeyLabel != null)
            {
                FullscreenKeyLabel.SetColl("Main");
                FullscreenKeyLabel.SetBackgroundColor(0, 0, 0, 0.8f);
                FullscreenKeyLabel.SetAlpha(1, 1);
                FullscreenKeyLabel.SetAlignment(TextRenderer.HorizontalAlign.None);
            }
            else
            {
                fSuccess = false;
            }

            // One log line covers any number of failed widgets; the fields that did get a widget
            // keep it.
            if (!fSuccess)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }

            return true;
        }

        // defaults
        public override void OnLoad()
        {
            // Resets the collection, the window and all seventeen widget fields; Settings is left
            // to the constructors and BindContext.
            KeysCollection = null;
            MainWindow = null;
            BackgroundPanel = null;
            NoteText = null;
            TextBackground = null;
            MainOptionsButton = null;
            CamerasButton = null;
            BoardsButton = null;
            EditBoardButton = null;
            EditDeckButton = null;
            MainMenuButton = null;
            FullscreenButton = null;
            MainOptionsKeyLabel = null;
            CamerasKeyLabel = null;
            BoardsKeyLabel = null;
            EditBoardKeyLabel = null;
            EditDeckKeyLabel = null;
            MainMenuKeyLabel = null;
            FullscreenKeyLabel = null;
        }
    }
}
