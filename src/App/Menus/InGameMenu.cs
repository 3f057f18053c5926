/*
 * Builds and runs the in-game menu bar: a menu button that opens a context menu, a local clock and
 * a game clock, chat buttons in online games, and, in the bidding state, a full-screen layout with
 * a column of ten network buttons. Attach creates the buttons in a ButtonGrid, OnShow places them
 * and sets their text, and OnHide runs each frame to fade the bar, refresh the game clock once per
 * second and the local clock once per minute, and run at most one queued command. Context-menu
 * items only store a MenuCommand in pendingCommand, and the next OnHide call carries it out.
 * HandleMouse drives Show and Hide, and Hide waits two seconds before fading out. OnState drops
 * every button reference, so the methods guarded on menuButton do nothing until Attach runs again.
 */
using System;
using System.Collections.Generic;
using App.Core;
using App.Widgets;
using Game;
using Utilities;
namespace App.Menus
{
    /// <summary>
    /// The in-game menu bar showing the menu button, the game clock and the local time
    /// </summary>
    public class InGameMenu : ScreenBase
    {
        /// <summary>
        /// The commands that can be chosen from the context menu
        /// </summary>
        private enum MenuCommand
        {
            /// <summary>
            /// Return to the menus
            /// </summary>
            Menus,

            /// <summary>
            /// Scoring window
            /// </summary>
            Scores,

            /// <summary>
            /// Options window
            /// </summary>
            Options,

            /// <summary>
            /// Chat settings window
            /// </summary>
            ChatSettings,

            /// <summary>
            /// Blocked players window
            /// </summary>
            BlockedPlayers,

            /// <summary>
            /// Rules window
            /// </summary>
            Rules,

            /// <summary>
            /// End the current game
            /// </summary>
            EndGame
        }

        /// <summary>
        /// The menu fade-in alpha
        /// </summary>
        public float Opacity = 1f;

        /// <summary>
        /// The window colour
        /// </summary>
        public static readonly Engine.ColourRGB DarkGreyColour = new Engine.ColourRGB(0.2f, 0.2f, 0.2f);

        /// <summary>
        /// The colour of the menu button when the mouse is over it
        /// </summary>
        public static readonly Engine.ColourRGB BlackColour = new Engine.ColourRGB(0.0f, 0.0f, 0.0f);

        /// <summary>
        /// The absolute time at which the game clock is next updated
        /// </summary>
        private double nextGameClockUpdate = 0.000f;

        /// <summary>
        /// The absolute time at which the local clock is next updated
        /// </summary>
        private double nextLocalClockUpdate = 0.000f;

        /// <summary>
        /// The menu button text
        /// </summary>
        private readonly LocalizedText menuText;

        /// <summary>
        /// The game object
        /// </summary>
        private readonly HeartsGame heartsGame;

        /// <summary>
        /// The main form
        /// </summary>
        private readonly HeartsForm form;

        /// <summary>
        /// The menu text button
        /// </summary>
        private Button menuButton = null;

        /// <summary>
        /// The current game clock text button
        /// </summary>
        private Button gameClockButton = null;

        /// <summary>
        /// The time now text button
        /// </summary>
        private Button localClockButton = null;

        /// <summary>
        /// The text button for the chat
        /// </summary>
        private Button chatButton = null;

        /// <summary>
        /// The face button for the chat
        /// </summary>
        private Button chatFaceButton = null;

        /// <summary>
        /// The MPSI text button
        /// </summary>
        private Button mpsiButton = null;

        /// <summary>
        /// The panel behind the hand buttons
        /// </summary>
        private Button networkPanel = null;

        /// <summary>
        /// The hand buttons
        /// </summary>
        private Button[] networkButtons = null;

        /// <summary>
        /// Mouse within menu
        /// </summary>
        private bool mouseOverMenu = false;

        /// <summary>
        /// Render the menu full screen
        /// </summary>
        private bool fullScreen = false;

        /// <summary>
        /// Menu faded in and displaying
        /// </summary>
        private bool menuVisible = true;

        /// <summary>
        /// The absolute time the menu was last shown
        /// </summary>
        private double fadeInStartTime = 0.000f;

        /// <summary>
        /// The absolute time at which a delayed fade-out starts
        /// </summary>
        private double fadeOutTime = 0.000f;

        /// <summary>
        /// The dimensions of the part of the screen that the menu can take up when fullscreen
        /// </summary>
        private Engine.IDimension fullScreenArea;

        /// <summary>
        /// The menu command waiting to be run
        /// </summary>
        private System.Nullable<InGameMenu.MenuCommand> pendingCommand;

        /// <summary>
        /// The context menu
        /// </summary>
        private ChatSession contextMenu;

        /// <summary>
        /// The key whose press the table took
        /// </summary>
        private KeyCode? tableKey;

        /// <summary>
        /// Get the menu fade-in alpha
        /// </summary>
        public float GetOpacity()
        {
            // Within this class Opacity changes only in the constructor, in OnHide's fade steps
            // and in the forced resets in Show and Hide, and OnHide clamps it to the range 0 to 1.
            return this.Opacity;
        }

        /// <summary>
        /// Create the in-game menu
        /// </summary>
        public InGameMenu(HeartsGame gameIn, GameScreen parentIn, ScreenId commonIn)
            : base(parentIn, commonIn)
        {
            // The form is fetched once from the game and kept for the menu's lifetime; the layout,
            // timing and render-state calls below go through it.
            this.heartsGame = gameIn;
            this.form = this.heartsGame.GetProgram();
            this.menuVisible = true;
            // Zero in fadeInStartTime and fadeOutTime means no show time is recorded and no
            // delayed fade-out is pending; OnHide acts on fadeOutTime only when it is above zero.
            this.fadeInStartTime = 0.000f;
            this.fadeOutTime = 0.000f;
            this.Opacity = 1.0f;
            // Zero clock deadlines make the first unforced FindWindow and UpdateLocalClock calls
            // run at once, because both skip their time check while the deadline is still zero.
            this.nextGameClockUpdate = 0.000f;
            this.nextLocalClockUpdate = 0.000f;
            this.menuText = new LocalizedText("Menu");
            // Until LayoutButtons computes the real area in full-screen layout, the area is a
            // fixed 640 by 480 rectangle; OnState puts the same size back through RenderState.d.
            this.fullScreenArea = new Engine.IDimension(0, 0, 640, 480);
        }

        /// <summary>
        /// Get the current default configuration
        /// </summary>
        public override ScreenBase.SetupData GetSetup()
        {
            // A new SetupData is built on each call, so later calls are not affected if a caller
            // changes the returned object.
            return new ScreenBase.SetupData()
            {
                AnimateOpen = false,
                PosX = 1,
                PosY = 2,
                ButtonText = "MWIN_TEXBUT_NONE",
            };
        }

        /// <summary>
        /// Whether the menu is rendered full screen
        /// </summary>
        internal bool TryLoad()
        {
            // TryLoad only reports the fullScreen flag that Attach sets; OnState does not clear
            // it, so it keeps its last value until the next Attach, and it is false at
            // construction.
            return this.fullScreen;
        }

        /// <summary>
        /// Create the menu subcomponents
        /// </summary>
        /// <returns></returns>
        public override bool Attach(ButtonGrid rootIn)
        {
            // The handlers object carries the shared style, size and cell layout for CreateButton
            // and records in AllCreated whether a button failed; its Owner link lets the chat and
            // network callbacks reach this menu's fields.
            InGameMenu.MenuHandlers handlers = new InGameMenu.MenuHandlers();
            handlers.Owner = this;
            // Full-screen layout is chosen only in the bidding state, and only while the state
            // machine's H().i() is false.
            this.fullScreen = this.heartsGame.IsBiddingState() && !this.heartsGame.GetStateMachine().H().i();
            // When H().i() is true, Attach reports success without making a single button, so
            // menuButton stays null and LayoutButtons, Unload, UpdateVisibility and the other
            // methods guarded on it do nothing.
            if (this.heartsGame.GetStateMachine().H().i() == true)
            {
                return true;
            }
            LaunchManager.LayoutMetrics navigationMonitor = LaunchManager.GetLayoutMetrics(this.form);
            WindowManager.DialogListItem config = base.GetHost().M();
            // On a hybrid phone or tablet the button size is 90 percent of the layout metrics'
            // ItemHeight; elsewhere it is the config's BSz plus 5. The height floor is BSZ times
            // 0.9 or 1.1 on the same test, so with BSZ 40 minimumHeight is 36 on a hybrid device
            // and 44 elsewhere.
            float width = DeviceDetector.IsHybridPhoneOrTablet() ? navigationMonitor.ItemHeight * 0.9f : config.BSz + 5f;
            float minimumHeight = DeviceDetector.IsHybridPhoneOrTablet() ? config.BSZ * 0.9f : config.BSZ * 1.1f;
            float padding = 3.0f;
            // The margin table is indexed by the form's layout value cast to int, so that value
            // must lie between 0 and 4; all five entries are 2, so the margin does not vary by
            // layout.
            float margin = new float[]
            {
                2.000f,
                2.000f,
                2.000f,
                2.000f,
                2.000f,
            }[(int)this.form.A(DisplayProfile.Layout.Unset)];
            // Root row 1 gets a fixed pixel height of the button size plus padding on both sides,
            // so a width of 40 gives 46, while row 0 takes the remaining space by star sizing.
            float size = width + padding + padding;
            rootIn.SetPadding(0f, margin);
            rootIn.SetCellPadding(0f);
            rootIn.SetColumnStars(0, 1f);
            rootIn.SetRowStars(0, 1f);
            rootIn.SetRowPixels(1, size);
            // isPlaying decides whether the full-screen grid reserves a chat row, and, further
            // down, whether the chat buttons are made in that layout.
            bool isPlaying = this.heartsGame.IsNetworkReady();
            int gameColumn = 1;
            ButtonGrid game = null;
            // The row indexes start at -1 and only the full-screen branch fills all of them; the
            // windowed branch sets menuRow alone and the buttons use fixed rows there.
            int chatMenuRow = -1;
            int menuRow = -1;
            int gameClockMenuRow = -1;
            int localClockMenuRow = -1;
            if (this.TryLoad() == true)
            {
                // Rows are handed out in order from a counter. Online: chat gets row 0, row 1 is
                // skipped, then game clock 2, local clock 3 and menu 4, five rows in all. Offline:
                // chatMenuRow stays -1, row 0 is skipped, then game clock 1, local clock 2 and
                // menu 3, four rows.
                int rows = 0;
                chatMenuRow = (isPlaying == true ? rows++ : -1);
                rows++;
                gameClockMenuRow = rows++;
                localClockMenuRow = rows++;
                menuRow = rows++;
                // The game subgrid sits in row 0, column 1 of the root; a null result makes Attach
                // fail before any button exists.
                game = rootIn.AddSubGrid(0, gameColumn, rows, 1, null);
                if (game == null)
                {
                    return false;
                }
                // Every column of the subgrid gets an equal star share.
                for (int n = 0; n < game.ColumnCount(); n++)
                {
                    game.SetColumnStars(n, 1f);
                }
                Engine.ColourRGBA? psiLogoColour = null;
                // On a hybrid device, when the state machine's I().C() is below 1, that value is
                // turned into a colour through ColourRGBA.a and passed to the backdrop; otherwise
                // the backdrop gets null.
                if (DeviceDetector.IsHybridPhoneOrTablet() == true && this.heartsGame.GetStateMachine().I().C() < 1f)
                {
                    psiLogoColour = Engine.ColourRGBA.a(this.heartsGame.GetStateMachine().I().C());
                }
                game.SetBackdropButton(this.heartsGame.GetHeartsGame().aB(), new Engine.TexCoords(0f, 0.375f, 1f, 0.5f), new Texture.BackdropParts(5f, 0f, 0.015f, 0f, true), psiLogoColour, true, new Engine.Margin(0f, margin));
            }
            else
            {
                // The windowed layout uses a fixed four-row grid: chat in row 0, local clock in
                // row 1, game clock in row 2 and menu in row 3.
                game = rootIn.AddSubGrid(0, gameColumn, 4, 1, null);
                if (game == null)
                {
                    return false;
                }
                for (int n = 0; n < game.ColumnCount(); n++)
                {
                    game.SetColumnStars(n, 1f);
                }
                menuRow = 3;
            }
            // These settings apply to every CreateButton call below. AllCreated is set true first,
            // so only a failed creation can turn it false.
            handlers.StyleName = "MWIN_TEXBUT_DEFAULT";
            handlers.SizeName = "Small";
            handlers.ButtonLayout = new ButtonGrid.CellOptions()
            {
                FixedHeight = width,
                FixedWidth = minimumHeight,
            };
            handlers.AllCreated = true;
            // Every layout that gets this far creates the menu button, and pressing it runs
            // BuildContextMenu.
            this.menuButton = handlers.CreateButton(game, menuRow, "Menu", new Button.ListSource2(this.BuildContextMenu), 0);
            // Clock and chat buttons are made only outside the bidding state; in the bidding state
            // with H().i() false, the network column is made instead.
            if (this.heartsGame.IsBiddingState() == false)
            {
                // Chat buttons are made when online, and also in the windowed layout even when
                // offline; when the game is not network ready, LayoutButtons later removes them
                // from the window and nulls the fields.
                if (isPlaying == true || this.TryLoad() == false)
                {
                    // The chat text button and the face button share one grid cell, and
                    // LayoutButtons sets their sizes against each other in the online windowed
                    // layout. Their actions are set with MenuHandlers callbacks through
                    // SetTextSource, because the create call is passed null.
                    this.chatButton = handlers.CreateButton(game, this.TryLoad() == true ? chatMenuRow : 0, "Chat", null, 0);
                    this.chatButton.SetTextSource(new Button.ChangedHandler(handlers.ToggleChat), false);
                    this.chatFaceButton = handlers.CreateButton(game, this.TryLoad() == true ? chatMenuRow : 0, "", null, 0);
                    this.chatFaceButton.SetStandardOverlay(Renderer.StdOverlay.Face);
                    this.chatFaceButton.SetTextSource(new Button.ChangedHandler(handlers.OpenChatFace), false);
                }
                // When pressed, each clock button shows its own banner: ShowLocalTime for the
                // local clock and ShowGameTime for the game clock.
                this.localClockButton = handlers.CreateButton(game, this.TryLoad() == true ? localClockMenuRow : 1, "Clock", new Button.ListSource2(this.ShowLocalTime), 0);
                this.gameClockButton = handlers.CreateButton(game, this.TryLoad() == true ? gameClockMenuRow : 2, "Time", new Button.ListSource2(this.ShowGameTime), 0);
                if (this.TryLoad() == true)
                {
                    // In full-screen layout the clock buttons get the Small2 text size; the
                    // null-conditional calls skip a button whose creation failed.
                    this.localClockButton?.D("Small2");
                    this.gameClockButton?.D("Small2");
                }
            }
            else if (this.heartsGame.GetStateMachine().H().i() == false)
            {
                // The network column is a one-cell subgrid in row 1 of the game grid that holds a
                // ten-row frame; a null at either level makes Attach fail.
                ButtonGrid network = game.AddSubGrid(1, 0, 1, 1, null);
                if (network == null)
                {
                    return false;
                }
                int networkRowCount = 10;
                ButtonGrid networkFrame = network.AddSubGrid(0, 0, networkRowCount, 1, null);
                if (networkFrame == null)
                {
                    return false;
                }
                // Padding of 2 is added only when form.F for the unset layout is false;
                // LayoutButtons checks the same form.F before it shrinks the panel.
                if (this.form.F(DisplayProfile.Layout.Unset) == false)
                {
                    networkFrame.SetPadding(2f);
                    networkFrame.SetCellPadding(2f);
                }
                // The frame's backdrop is a white tint at 30 percent alpha, and the button it
                // returns is kept as networkPanel so LayoutButtons can size and align it.
                this.networkPanel = networkFrame.SetBackdropColour("StdWinBack", new Engine.ColourRGBA?(new Engine.ColourRGBA(1f, 1f, 1f, 0.3f)), false, null);
                handlers.ButtonLayout = new ButtonGrid.CellOptions()
                {
                    FixedHeight = width,
                };
                // There are ten slots, one per frame row. Rows 0 to 2 and 4 to 6 send replay
                // commands, row 3 is a plain text button for the hand count, and rows 7 to 9 are
                // the three toggles registered with the hearts game below. A slot holds null if
                // its button was not made, and unlike CreateButton these failures leave AllCreated
                // unchanged.
                this.networkButtons = new Button[networkRowCount];
                // Hybrid devices get the smaller Small3 size and shorter labels for the hand text
                // and for the last three toggles.
                string textSize = DeviceDetector.IsHybridPhoneOrTablet() == true ? "Small3" : "Small";
                string text2 = DeviceDetector.IsHybridPhoneOrTablet() == true ? "H.10" : "Hand 10/10";
                string text7 = DeviceDetector.IsHybridPhoneOrTablet() == true ? "Pause" : "NORMAL";
                string text8 = DeviceDetector.IsHybridPhoneOrTablet() == true ? "Medium" : "NORMAL";
                string text9 = DeviceDetector.IsHybridPhoneOrTablet() == true ? "Show" : "NORMAL";
                this.networkButtons[0] = networkFrame.AddToggleButton(0, 0, "<<<", new Button.ListSource2(handlers.SetModeMain), "MWIN_TEXBUT_DEFAULT", "Main", textSize, null, false, false, handlers.ButtonLayout)?.Button;
                this.networkButtons[1] = networkFrame.AddToggleButton(1, 0, " << ", new Button.ListSource2(handlers.SetModeSecond), "MWIN_TEXBUT_DEFAULT", "Main", textSize, null, false, false, handlers.ButtonLayout)?.Button;
                this.networkButtons[2] = networkFrame.AddToggleButton(2, 0, " < ", new Button.ListSource2(handlers.SetModeThird), "MWIN_TEXBUT_DEFAULT", "Main", textSize, null, false, false, handlers.ButtonLayout)?.Button;
                this.networkButtons[3] = networkFrame.AddTextButton(3, 0, text2, "MWIN_TEXBUT_NONE", "Main", textSize, null, null, handlers.ButtonLayout)?.Button;
                this.networkButtons[4] = networkFrame.AddToggleButton(4, 0, " > ", new Button.ListSource2(handlers.SetModeFourth), "MWIN_TEXBUT_DEFAULT", "Main", textSize, null, false, false, handlers.ButtonLayout)?.Button;
                this.networkButtons[5] = networkFrame.AddToggleButton(5, 0, " >> ", new Button.ListSource2(handlers.SetModeFifth), "MWIN_TEXBUT_DEFAULT", "Main", textSize, null, false, false, handlers.ButtonLayout)?.Button;
                this.networkButtons[6] = networkFrame.AddToggleButton(6, 0, ">>>", new Button.ListSource2(handlers.SetModeSixth), "MWIN_TEXBUT_DEFAULT", "Main", textSize, null, false, false, handlers.ButtonLayout)?.Button;
                this.networkButtons[7] = networkFrame.AddToggleButton(7, 0, text7, new Button.ListSource2(handlers.SelectSlotSeven), "MWIN_TEXBUT_DEFAULT", "Main", textSize, null, false, false, handlers.ButtonLayout)?.Button;
                this.networkButtons[8] = networkFrame.AddToggleButton(8, 0, text8, new Button.ListSource2(handlers.SelectSlotEight), "MWIN_TEXBUT_DEFAULT", "Main", textSize, null, false, false, handlers.ButtonLayout)?.Button;
                this.networkButtons[9] = networkFrame.AddToggleButton(9, 0, text9, new Button.ListSource2(handlers.SelectSlotNine), "MWIN_TEXBUT_DEFAULT", "Main", textSize, null, false, false, handlers.ButtonLayout)?.Button;
                // Buttons 7, 8 and 9 are registered with the hearts game's A, a and B, passing
                // false; SelectSlotSeven, SelectSlotEight and SelectSlotNine later call the same
                // three methods with true.
                this.heartsGame.GetHeartsGame().A(this.networkButtons[7], false);
                this.heartsGame.GetHeartsGame().a(this.networkButtons[8], false);
                this.heartsGame.GetHeartsGame().B(this.networkButtons[9], false);
                // The hand text button gets the text-edit texture, and SetHandCount(0, 0) then
                // clears the placeholder text it was created with.
                this.networkButtons[3].SetStandardTexture(Renderer.StandardTexture.TextEdit);
                this.networkButtons[3].q();
                this.SetHandCount(0, 0);
                // Each network button gets n(0.6f); the null-conditional skips slots whose button
                // was not made.
                foreach (Button button in this.networkButtons)
                {
                    button?.n(0.6f);
                }
            }
            // Any CreateButton failure since AllCreated was set makes Attach report failure.
            if (handlers.AllCreated == false)
            {
                return false;
            }
            this.heartsGame.IsNetworkReady();
            // On a hybrid device with I().C() below 1, the bar's buttons and the MPSI UI are
            // tinted through Colour.White.B(1 - C), so a C of 0.25 passes 0.75. When C is 1 or
            // more, the MPSI UI tint is cleared with null.
            if (DeviceDetector.IsHybridPhoneOrTablet())
            {
                if (this.heartsGame.GetStateMachine().I().C() < 1f)
                {
                    Engine.ColourRGB colour = Engine.Colour.White.B(1f - this.heartsGame.GetStateMachine().I().C());
                    this.menuButton?.a(colour);
                    this.chatButton?.a(colour);
                    this.chatFaceButton?.a(colour);
                    this.localClockButton?.a(colour);
                    this.gameClockButton?.a(colour);
                    this.heartsGame.GetGroup()?.GetMpsiUi()?.A(colour);
                }
                else
                {
                    this.heartsGame.GetGroup()?.GetMpsiUi()?.A((Engine.ColourRGB?)null);
                }
            }
            return true;
        }

        /// <summary>
        /// Reset the window's buttons when entering the window
        /// </summary>
        public override void OnEnter(object datumIn)
        {
            // On entry, every button listed in the base window's Bm().xu gets b(false), whatever
            // state it was left in.
            foreach (Button button in base.FindWindow(true).Bm().xu)
            {
                button.b(false);
            }
            if (this.heartsGame.IsNetworkReady() == true)
            {
                this.heartsGame.GetLobbyHost()?.h()?.A(null, null, null, null, true);
            }
        }

        /// <summary>
        /// Call once per frame if the window changes position during this frame; call after positions for this frame have been set
        /// </summary>
        public override void OnShow()
        {
            // The order matters. Buttons are placed first, Unload then sets the menu text and the
            // clocks, UpdateVisibility sets visibility and brightness, and the last two calls
            // force the game and local clocks to refresh whatever their next-update times.
            this.LayoutButtons();
            this.Unload();
            this.UpdateVisibility();
            this.FindWindow(true);
            this.UpdateLocalClock(true);
        }

        /// <summary>
        /// Set the layout for the menu buttons
        /// </summary>
        private void LayoutButtons()
        {
            // Nothing is laid out until Attach has made the menu button, and OnState clears it
            // again.
            if (this.menuButton == null)
            {
                return;
            }
            // The animator is first given null; only the windowed branch with two clock texts to
            // show passes it a value.
            this.heartsGame.GetAnimator().A(null);
            if (this.TryLoad() == true)
            {
                // UpdateVisibility runs before the list below is built, and the list keeps only
                // buttons whose n() reports true.
                this.UpdateVisibility();
                // The full-screen area takes its width from form.j() and its height from the menu
                // button's aF() less 6, so an aF of 420 gives an area 414 tall. The same area is
                // passed to the cards, and Redraw and ConvertPoint use it later.
                this.fullScreenArea = this.form.RenderState.d(0, 0, this.form.j().W, (int)this.menuButton.aF() - 6);
                this.heartsGame.GetCards().A(in this.fullScreenArea);
                // Buttons are listed in a fixed order: chat, face, local clock, game clock, MPSI
                // and menu. The MPSI button is added whenever it exists, after N() is called on
                // it, and the menu button always closes the list.
                List<Button> items = new List<Button>();
                if (this.chatButton?.n() ?? false)
                {
                    items.Add(this.chatButton);
                }
                if (this.chatFaceButton?.n() ?? false)
                {
                    items.Add(this.chatFaceButton);
                }
                if (this.localClockButton?.n() ?? false)
                {
                    items.Add(this.localClockButton);
                }
                if (this.gameClockButton?.n() ?? false)
                {
                    items.Add(this.gameClockButton);
                }
                if (this.mpsiButton != null)
                {
                    this.mpsiButton.N();
                    items.Add(this.mpsiButton);
                }
                items.Add(this.menuButton);
                // ListUtil.A and ListUtil.a each pick one item from the list. The first gets d(10)
                // and the second gets g(screen width less 10), using the same 10-pixel margin, and
                // the window's A then arranges the whole list.
                float leftMargin = 10f;
                ListUtil.A(items, true).d(leftMargin);
                ListUtil.a(items, true).g(this.form.ScreenMetrics.a().W - leftMargin);
                base.FindWindow(true).A(items, true, false, null);
                this.mpsiButton?.at();
            }
            else
            {
                // Gameplay.bpH decides whether the game clock is shown. ShowLocalClock decides for
                // the local clock: it is false in bidding and otherwise needs a bpI of at least 1.
                bool showGameClock = this.heartsGame.GetGameState(true).Gameplay.bpH;
                bool showCurrentClock = this.ShowLocalClock();
                // The right-margin table is indexed like the margin table in Attach, so it needs a
                // layout value from 0 to 4; a value of 1, for example, gives 7.
                float rightMargin = new float[]
                {
                    3.000f,
                    7.000f,
                    5.000f,
                    8.000f,
                    6.000f,
                }[(int)this.form.A(DisplayProfile.Layout.Unset)];
                float topMargin = 5f;
                // By default the local clock is set at the top margin, and the game clock goes
                // below it when the local clock's n() is true. With the local clock's aG() at 30,
                // the game clock gets E(35).
                this.menuButton.g(this.form.ScreenMetrics.a().W - rightMargin);
                if (this.localClockButton != null)
                {
                    this.localClockButton.d(rightMargin);
                    this.localClockButton.E(topMargin);
                }
                if (this.gameClockButton != null)
                {
                    this.gameClockButton.d(rightMargin);
                    this.gameClockButton.E(this.localClockButton?.n() ?? false ? this.localClockButton.aG() + topMargin : topMargin);
                }
                if (this.mpsiButton != null)
                {
                    // The MPSI button and the clock buttons take the menu button's x() box through
                    // a(), and then their own margins are applied.
                    this.mpsiButton.a(this.menuButton.x());
                    this.mpsiButton.f(rightMargin);
                }
                // timeText holds only the clocks that are to be shown, local clock first, and it
                // decides the final placement below.
                var timeText = new List<Button>();
                this.localClockButton?.a(this.menuButton.x());
                this.gameClockButton?.a(this.menuButton.x());
                if (showCurrentClock == true && this.localClockButton != null)
                {
                    timeText.Add(this.localClockButton);
                }
                if (showGameClock == true && this.gameClockButton != null)
                {
                    timeText.Add(this.gameClockButton);
                }
                // Offline with no MPSI button, the shown clocks are stacked, the second at the
                // first one's aG() plus the top margin. Otherwise a single clock gets the top
                // margin. With two, both get E(topMargin), the first gets d(rightMargin), the
                // second gets g(screen width less rightMargin), and the animator is given the
                // second one's aG() plus 5, so an aG of 25 gives 30.
                if (this.heartsGame.IsNetworkReady() == false && this.mpsiButton == null)
                {
                    if (timeText.Count >= 1)
                    {
                        timeText[0].d(rightMargin);
                    }
                    if (timeText.Count >= 2)
                    {
                        timeText[1].d(rightMargin);
                        timeText[1].E(timeText[0].aG() + topMargin);
                    }
                }
                else if (timeText.Count == 1)
                {
                    timeText[0].d(rightMargin);
                    timeText[0].E(topMargin);
                }
                else if (timeText.Count == 2)
                {
                    timeText[0].d(rightMargin);
                    timeText[0].E(topMargin);
                    timeText[1].g(this.form.ScreenMetrics.a().W - rightMargin);
                    timeText[1].E(topMargin);
                    this.heartsGame.GetAnimator().A(timeText[1].aG() + 5f);
                }

            }
            // Only the full-screen layout deals with the network panel. The panel is shrunk only
            // when form.F is true, a menu button exists and the panel's ad() is wider than the
            // computed width.
            if (this.fullScreen == true)
            {
                if (this.networkPanel != null && this.networkButtons != null)
                {
                    if (this.form.F(DisplayProfile.Layout.Unset) && this.menuButton != null)
                    {
                        // margin is the form's L().W less the menu button's af(), and width is
                        // L().W less twice the button's ad() and four margins. With L().W at 640,
                        // af at 630 and ad at 40, margin is 10 and width is 640 - 80 - 40 = 520.
                        float margin = this.form.L().W - this.menuButton.af();
                        float width =
                            (this.form.L().W - (this.menuButton.ad() * 2.0f) - (margin * 4.0f));
                        if (this.networkPanel.ad() > width)
                        {
                            // The same ratio scales the panel and every button: a panel ad() of
                            // 650 against a width of 520 gives 0.8, so the panel gets e(520) and a
                            // button with ad() 65 gets e(52). The buttons are chained from the
                            // panel's ac(): each gets d(row), and row then grows by that button's
                            // ad() as read after scaling.
                            float scale = width / this.networkPanel.ad();
                            this.networkPanel.e(this.networkPanel.ad() * scale);
                            float row = this.networkPanel.ac();
                            foreach (Button button in this.networkButtons)
                            {
                                button.d(row);
                                button.e(button.ad() * scale);
                                row += button.ad();
                            }
                            base.FindWindow(true)?.A(this.networkButtons, true, false);
                            // Once the window has arranged the buttons, the panel gets d() of 5
                            // less than the first button's ae(), and is widened to the af() of the
                            // button ArrayUtil.A picks, plus 5.
                            this.networkPanel.d(this.networkButtons[0].ae() - 5f);
                            this.networkPanel.SetWidthTo(ArrayUtil.A(this.networkButtons, true, true).af() + 5f);
                        }
                    }
                    // Whether it was scaled or not, the panel is aligned to the right edge and the
                    // window arranges the buttons once more.
                    this.networkPanel.AlignRightEdge();
                    base.FindWindow(true)?.A(this.networkButtons, true, false);
                }
            }
            else
            {
                // The windowed layout always gives the clocks the dark grey colour. Online, it
                // also places the chat buttons and passes a clock's aG() to the lobby host's
                // H().i().
                this.localClockButton?.A(InGameMenu.DarkGreyColour);
                this.gameClockButton?.A(InGameMenu.DarkGreyColour);
                if (this.heartsGame.IsNetworkReady())
                {
                    if (this.chatButton != null && this.chatFaceButton != null && this.menuButton != null)
                    {
                        if (this.TryLoad() == false)
                        {
                            // The prompt margin and height come from the ClientSession.aaq and aaR
                            // tables, indexed by the layout value, which must be a valid index for
                            // both. Hybrid devices use 75 percent of the margin and half the
                            // height, so 8 and 12 become 6 and 6.
                            float promptMargin = ClientSession.aaq[
                                (int)this.form.A(DisplayProfile.Layout.Unset)];
                            float promptHeight = ClientSession.aaR[
                                (int)this.form.A(DisplayProfile.Layout.Unset)];
                            if (DeviceDetector.IsHybridPhoneOrTablet())
                            {
                                promptMargin *= 0.75f;
                                promptHeight *= 0.5f;
                            }
                            // The chat button starts from the menu button's x() box and gets
                            // d(L().Right less the menu button's af()). Its e() is its ad() less
                            // promptMargin plus promptHeight, so an ad() of 100 with 6 and 6 gives
                            // e(88). The face button gets e(promptMargin) and d(the chat button's
                            // af() plus promptHeight).
                            this.chatButton.a(this.menuButton.x());
                            this.chatButton.d(
                                this.form.L().Right - this.menuButton.af());
                            this.chatButton.e(this.chatButton.ad() -
                                (promptMargin + promptHeight));
                            this.chatFaceButton.e(promptMargin);
                            this.chatFaceButton.d(this.chatButton.af() + promptHeight);
                            this.GetSession()?.C(this.chatButton);
                        }
                    }
                    else
                    {
                        // This runs online when the chat, face or menu button is null, and the
                        // chat buttons then keep the place the grid gave them.
                        Log2.LogNoteH(null);
                    }
                    // Online, the lobby host's H().i() gets the local clock's aG() plus 5 when
                    // that clock's n() is true and its ac() and aD() are both below 100. Failing
                    // that, the game clock is tried with the same test, and failing both it gets
                    // null. A local clock with aG() 30 passes 35.
                    if ((this.localClockButton?.n() ?? false) == true &&
                        this.localClockButton.ac() < 100.0f &&
                        this.localClockButton.aD() < 100.0f)
                    {
                        this.heartsGame.GetLobbyHost()?.H()?.i()?.A(this.localClockButton.aG() + 5f);
                    }
                    else
                    {
                        if ((this.gameClockButton?.n() ?? false) &&
                            this.gameClockButton.ac() < 100f &&
                            this.gameClockButton.aD() < 100f)
                        {
                            this.heartsGame.GetLobbyHost()?.H()?.i()?.A(this.gameClockButton.aG() + 5f);
                        }
                        else
                        {
                            this.heartsGame.GetLobbyHost()?.H()?.i()?.A(null);
                        }
                    }
                }
                else
                {
                    // Offline, chat buttons made by the windowed grid are removed from the
                    // window's Bm() and their fields are nulled, so the null-conditional calls
                    // elsewhere skip them.
                    if (this.chatButton != null && this.chatFaceButton != null)
                    {
                        base.FindWindow(true).Bm().a(this.chatButton);
                        base.FindWindow(true).Bm().a(this.chatFaceButton);
                        this.chatButton = null;
                        this.chatFaceButton = null;
                    }
                }
            }
        }

        /// <summary>
        /// Set the text for the clock buttons and the menu button
        /// </summary>
        public void Unload()
        {
            // Without a menu button Unload does nothing; otherwise it forces both clocks to
            // refresh and sets the menu text from the localized Menu text's Value.
            if (this.menuButton == null)
            {
                return;
            }
            this.FindWindow(true);
            this.UpdateLocalClock(true);
            this.menuButton.B(this.menuText?.Value);
        }

        /// <summary>
        /// Add the MPSI button if needed and return its size
        /// </summary>
        internal Engine.Dimension? GetResources()
        {
            // The MPSI button is added only while the manager is open on the GameState screen and
            // after Attach has made the menu button. Otherwise null is returned, and a note is
            // logged in the first case.
            if (!(base.GetManager().IsOpen() == true && base.GetManager().GetCurrentScreen() == GameScreen.GameState))
            {
                Log2.LogNoteH(null);
                return null;
            }
            if (this.menuButton == null)
            {
                return null;
            }

            // The MPSI button is made once, as a 20 by 20 button in the window's Bm(), and later
            // calls reuse it. Each call gives it the menu button's x() box, lays the whole bar out
            // again through OnShow, and returns the MPSI button's x() as it stands after that
            // layout.
            if (this.mpsiButton == null)
            {
                this.mpsiButton = base.FindWindow(true)?.Bm()?.A("Mpsi", "MPSI",
                    new Engine.Dimension(0, 0, 20, 20), "MWIN_TEXBUT_DEFAULT");
                this.mpsiButton.at();
            }
            this.mpsiButton.a(this.menuButton.x());
            this.OnShow();
            return this.mpsiButton.x();
        }

        /// <summary>
        /// Remove the MPSI button
        /// </summary>
        internal void GetHost()
        {

            // Removal uses the same screen check as GetResources and does nothing when there is no
            // MPSI button; after removal, OnShow lays the bar out again without it.
            if (!(base.GetManager().IsOpen() == true && base.GetManager().GetCurrentScreen() == GameScreen.GameState))
            {
                Log2.LogNoteH(null);
                return;
            }
            if (this.mpsiButton == null)
            {
                return;
            }
            base.FindWindow(true)?.Bm()?.a(this.mpsiButton);
            this.mpsiButton = null;
            this.OnShow();
        }

        /// <summary>
        /// Draw options depending upon the game's state
        /// </summary>
        private void UpdateVisibility()
        {
            // This method changes nothing except on the open GameState screen with a menu button.
            if (!(base.GetManager().IsOpen() == true && base.GetManager().GetCurrentScreen() == GameScreen.GameState))
            {
                return;
            }
            if (this.menuButton == null)
            {
                return;
            }
            // The menu button's B flag is true in full-screen layout, whenever Gameplay.bpi is
            // false, or while Opacity is above zero; so with bpi true it turns false once a
            // fade-out reaches zero.
            this.menuButton.B(
                this.TryLoad() == true ||
                this.heartsGame.GetGameState(true).Gameplay.bpi == false ||
                this.Opacity > 0f);
            this.localClockButton?.B(this.ShowLocalClock());
            this.gameClockButton?.B(this.heartsGame.GetGameState(true).Gameplay.bpH);
            // Brightness is the base alpha times Opacity, except in full-screen layout, where
            // Opacity is ignored. With bpi true the base is 0.75, so an Opacity of 0.5 gives
            // 0.375; with bpi false the base is Gameplay.bpj. The same value goes to the clocks,
            // the chat buttons and the group's UI scale.
            float alpha = this.GetBaseAlpha();
            float brightness = this.TryLoad() == true ? alpha : alpha * this.Opacity;
            this.menuButton.n(brightness);
            this.localClockButton?.n(brightness);
            this.gameClockButton?.n(brightness);
            this.heartsGame.GetGroup()?.SetUiScale(brightness);
            this.chatButton?.n(brightness);
            this.chatFaceButton?.n(brightness);
            // While the pointer is over the menu button, as HandleMouse tracks it, the button
            // turns from dark grey to black.
            if (this.mouseOverMenu == true)
            {
                this.menuButton.A(InGameMenu.BlackColour);
            }
            else
            {
                this.menuButton.A(InGameMenu.DarkGreyColour);
            }
            this.heartsGame.GetAnimator().a();
        }

        /// <summary>
        /// Check whether to show present time
        /// </summary>
        private bool ShowLocalClock()
        {
            // Bidding hides the local clock outright; otherwise it is shown when Gameplay.bpI is 1
            // or more.
            if (this.heartsGame.IsBiddingState() == true)
            {
                return false;
            }
            if (this.heartsGame.GetGameState(true).Gameplay.bpI >= 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get the menu base alpha
        /// </summary>
        private float GetBaseAlpha()
        {
            // Full-screen layout always uses full alpha. Otherwise bpi true gives a fixed 0.75,
            // and bpi false takes the alpha from Gameplay.bpj.
            if (this.TryLoad() == true)
            {
                return 1f;
            }
            else
            {
                if (this.heartsGame.GetGameState(true).Gameplay.bpi == true)
                {
                    return 0.75f;
                }
                else
                {
                    return this.heartsGame.GetGameState(true).Gameplay.bpj;
                }
            }
        }

        /// <summary>
        /// Always allow the window to be refreshed
        /// </summary>
        public bool RefreshWindow()
        {
            return true;
        }

        /// <summary>
        /// Nothing to lay out again
        /// </summary>
        public void Relayout()
        {
        }

        public void ResetView() => Relayout();

        public void Reset() => Relayout();

        /// <summary>
        /// Apply the full screen menu area
        /// </summary>
        public void Redraw()
        {
            // Only the full-screen layout with a menu button applies its area to the render state,
            // and ReleaseLayoutArea undoes it through RenderState.aS under the same condition.
            if (!this.TryLoad() || this.menuButton == null)
            {
                return;
            }
            this.form.RenderState.A(in this.fullScreenArea);
        }

        /// <summary>
        /// Release the full screen menu area
        /// </summary>
        public void ReleaseLayoutArea()
        {
            if (!this.TryLoad() || this.menuButton == null)
            {
                return;
            }
            this.form.RenderState.aS();
        }

        /// <summary>
        /// Once-per-frame processing
        /// </summary>
        public override void OnHide()
        {
            // options records whether Opacity moved this frame, so UpdateVisibility runs only on
            // frames where it changed.
            bool options = false;
            // The bar fades in only while bpi is true, the menu is marked visible and the game is
            // in Menu mode; in every other case with bpi true it fades toward zero. With bpi false
            // Opacity is left as it is, and Show and Hide hold it at 1 in that case.
            if (this.heartsGame.GetGameState(true).Gameplay.bpi == true &&
                this.menuVisible == true &&
                this.heartsGame.GetMode() == HeartsGame.GameMode.Menu)
            {
                if (this.Opacity < 1f)
                {
                    // Fading in runs at twice the fade-out rate. From 0 it reaches 1 after DeltaSeconds has
                    // totalled 0.5, against 1.0 for the fade-out.
                    this.Opacity += 2f * this.form.DeltaSeconds;
                    if (this.Opacity > 1f)
                    {
                        this.Opacity = 1f;
                    }
                    options = true;
                }
            }
            else
            {
                if (this.heartsGame.GetGameState(true).Gameplay.bpi == true && this.Opacity > 0f)
                {
                    this.Opacity -= 1f * this.form.DeltaSeconds;
                    if (this.Opacity <= 0f)
                    {
                        this.Opacity = 0f;
                    }
                    options = true;
                }
            }
            // The game clock check here is not forced, so it acts at most once per second of form
            // time; the local clock acts once per 60 seconds, and only while ShowLocalClock is
            // true.
            this.UpdateLocalClock(false);
            this.FindWindow(false);
            // A fade-out that Hide put off runs once form.Time passes fadeOutTime, and Hide(true)
            // then clears fadeOutTime, so this fires only once per deferral.
            if (this.fadeOutTime > 0f && this.menuVisible == true && this.form.Time > this.fadeOutTime)
            {
                this.Hide(true);
            }

            if (options == true)
            {
                this.UpdateVisibility();
            }
            // A command chosen in the context menu runs here, on the next call after its handler
            // stored it, and is then cleared. Only one command is held, so a later choice made
            // before this point replaces an earlier one.
            if (this.pendingCommand.HasValue)
            {
                switch (this.pendingCommand.Value)
                {
                    case InGameMenu.MenuCommand.Menus:
                        this.OpenMenus();
                        break;
                    case InGameMenu.MenuCommand.Scores:
                        this.ShowScores();
                        break;
                    case InGameMenu.MenuCommand.Options:
                        this.OpenOptions();
                        break;
                    case InGameMenu.MenuCommand.ChatSettings:
                        this.OpenChatSettings();
                        break;
                    case InGameMenu.MenuCommand.BlockedPlayers:
                        this.OpenBlockedPlayers();
                        break;
                    case InGameMenu.MenuCommand.Rules:
                        this.ShowRules();
                        break;
                    case InGameMenu.MenuCommand.EndGame:
                        this.ConfirmEndGame();
                        break;
                    default:
                        Log2.LogNoteM(null);
                        break;
                }
                this.pendingCommand = null;
            }
        }

        /// <summary>
        /// Set the game clock, resetting the message if the clock ticked
        /// </summary>
        public void FindWindow(bool forceIn = false)
        {
            // The deadline is skipped when the call is forced or the deadline is still zero. After
            // a run at form time 100.2, for example, the next unforced run waits until 101.2.
            if (forceIn == false && this.nextGameClockUpdate != 0f && this.form.Time < this.nextGameClockUpdate)
            {
                return;
            }
            // A missing game clock button is expected in the bidding state and is logged anywhere
            // else. The deadline is not moved on in that case, so the check is made again on the
            // next call.
            if (this.gameClockButton == null)
            {
                if (!this.heartsGame.IsBiddingState())
                {
                    Log2.LogNoteR(null);
                }
                return;
            }
            // The help overlay's A decides whether new game clock text is due. The text, the
            // overlay's c() Value or null, is set only when forced or when Gameplay.bpH shows the
            // game clock.
            if (this.heartsGame.GetHelpOverlay().A(forceIn) == true)
            {
                if (forceIn == true || this.heartsGame.GetGameState(true).Gameplay.bpH == true)
                {
                    this.gameClockButton.A(this.heartsGame.GetHelpOverlay().c()?.Value);
                }
            }
            // The next update is one second from now, whether or not the text changed.
            this.nextGameClockUpdate = this.form.Time + 1f;
        }

        /// <summary>
        /// Set the local clocks, resetting the message every minute
        /// </summary>
        private void UpdateLocalClock(bool forceIn = false)
        {
            // Unforced updates stop here while the local clock is not to be shown, and also
            // between deadlines.
            if (forceIn == false && this.ShowLocalClock() == false)
            {
                return;
            }
            if (forceIn == false && this.nextLocalClockUpdate != 0f && this.form.Time < this.nextLocalClockUpdate)
            {
                return;
            }
            if (this.localClockButton == null)
            {
                if (!this.heartsGame.IsBiddingState())
                {
                    Log2.LogNoteR(null);
                }
                return;
            }
            // The hour is put in 12-hour form: 13 becomes 1, 0 becomes 12, and 12 stays 12.
            // Minutes are padded to two digits, so 13:05 shows as 1:05 and 00:07 as 12:07, with no
            // AM or PM marker.
            int hour = System.DateTime.Now.Hour;
            int minute = System.DateTime.Now.Minute;
            if (hour > 12)
            {
                hour -= 12;
            }
            else if (hour == 0)
            {
                hour = 12;
            }
            this.localClockButton.A(String.Format("{0}:{1:D2}", hour, minute));
            // The next unforced update is 60 seconds of form time later, counted from this call
            // rather than from the start of a minute.
            this.nextLocalClockUpdate = this.form.Time + 60f;
        }

        /// <summary>
        /// Start fading in the menu
        /// </summary>
        /// <param name="forceIn">No animation if true</param>
        public void Show(bool forceIn)
        {
            // With bpi true, only a forced show jumps Opacity to 1; an unforced one marks the menu
            // visible and leaves OnHide to fade it in. With bpi false the menu is fully shown at
            // once either way.
            if (this.heartsGame.GetGameState(true).Gameplay.bpi == true)
            {
                this.menuVisible = true;
                if (forceIn == true)
                {
                    this.Opacity = 1.0f;
                    this.UpdateVisibility();
                }
            }
            else
            {
                this.menuVisible = true;
                this.Opacity = 1.0f;
                this.UpdateVisibility();
            }
            // Recording the show time starts the two-second window in which an unforced Hide is
            // put off, and clearing fadeOutTime cancels a fade-out that was already put off.
            this.fadeInStartTime = this.form.Time;
            this.fadeOutTime = 0f;
            this.heartsGame.GetAnimator().a();
        }

        public void SetVisible(bool visible)
        {
            // Both directions are forced, so neither a fade nor a deferral applies.
            if (visible) { Show(true); } else { Hide(true); }
        }

        /// <summary>
        /// Fade out the menu options
        /// </summary>
        /// <param name="forceOut">No animation if true</param>
        public void Hide(bool forceOut)
        {
            // An unforced hide within two seconds of the last show is put off. Shown at 10.0 and
            // hidden at 10.5, the fade-out is set for 12.5, and OnHide calls Hide(true) once
            // form.Time passes it; each new deferral moves it to 2 seconds after the latest call.
            if (forceOut == false && this.form.Time < this.fadeInStartTime + 2d)
            {
                this.fadeOutTime = this.form.Time + 2d;
                return;
            }
            // With bpi true, hiding only clears menuVisible and OnHide then fades Opacity down;
            // with bpi false the menu stays marked visible and is reset to full opacity.
            if (this.heartsGame.GetGameState(true).Gameplay.bpi == true)
            {
                this.menuVisible = false;
                this.heartsGame.GetAnimator().a();
            }
            else
            {
                this.menuVisible = true;
                this.Opacity = 1.0f;
                this.UpdateVisibility();
            }
            // With fadeInStartTime at zero, an unforced Hide is put off only during the first two
            // seconds of form time, until Show records a new time.
            this.fadeInStartTime = 0f;
            this.fadeOutTime = 0f;
        }

        /// <summary>
        /// Return whether the menu is set to visible
        /// </summary>
        public bool GoBack()
        {
            return this.menuVisible;
        }

        public void B(ScreenId? next) => SetState(next);

        /// <summary>
        /// Input events are not handled by the menu
        /// </summary>
        public override void OnEvent(InputEvent datum)
        {
        }

        /// <summary>
        /// The table's keys (Left, Right and Enter, as its hint says, and Space) go to the hand, not to
        /// the menu bar's buttons, while no dialog, context menu or chat line is open, in an online game
        /// too (as HeartsGame.HandleKeyDown); their release goes with them
        /// </summary>
        public override bool HandleInput(in InputEvents.InputEvent input)
        {
            // tableKey holds only the last key that was taken. A release of any other key falls
            // through to the checks below, and those accept only presses.
            if (input.Kind == InputEvents.InputKind.BJV && this.tableKey == input.Key)
            {
                this.tableKey = null;
                return true;
            }
            KeyCode key = input.Key;
            // Pressing Left in Menu mode with nothing else open goes to the hand and returns true.
            // Up, or Left while the context menu is showing, returns false and goes to the bar as
            // usual.
            if (input.Kind != InputEvents.InputKind.BJv || (key != KeyCode.Left && key != KeyCode.Right && key != KeyCode.Enter && key != KeyCode.Space) ||
                this.heartsGame.GetMode() != HeartsGame.GameMode.Menu || base.GetHost().aN() == true || this.contextMenu?.a() == true ||
                this.heartsGame.GetLobbyHost()?.IsInGameOrWaiting() == true)
            {
                return false;
            }
            // A key the hand refuses (not the player's turn, a card still moving) is still the table's.
            this.heartsGame.GetHeartsGame().A(key);
            this.tableKey = key;
            return true;
        }

        /// <summary>
        /// Handle the mouse along the top for the fading in of the menu
        /// </summary>
        public void HandleMouse(float x, float y)
        {
            // Hybrid phones and tablets ignore the mouse here altogether.
            if (DeviceDetector.IsHybridPhoneOrTablet() == true)
            {
                return;
            }
            if (this.menuButton != null)
            {
                if (this.heartsGame.GetGameState(true).Gameplay.bpi == true)
                {
                    // With bpi true, the bar is shown when the pointer is in a corner zone, where
                    // x is below 85 or above 555 and y is below 35 or at least 445, and hidden
                    // otherwise: (30, 20) shows it, while (320, 20) and (30, 200) hide it. Each
                    // call in a corner restarts the two-second window that puts off an unforced
                    // hide.
                    if ((x < 85 || x > 555) && (y < 35 || y >= 445))
                    {
                        this.Show(false);
                    }
                    else
                    {
                        this.Hide(false);
                    }
                }
                // Hover tracking runs while bpi is false or Opacity is above zero, and
                // UpdateVisibility runs only when the hover state flips, not on every move.
                if ((this.heartsGame.GetGameState(true).Gameplay.bpi == false) ||
                    (this.Opacity > 0))
                {
                    if (MathUtil.A(x, y, in this.menuButton.Bounds))
                    {
                        if (this.mouseOverMenu == false)
                        {
                            this.mouseOverMenu = true;
                            this.UpdateVisibility();
                        }
                    }
                    else
                    {
                        if (this.mouseOverMenu == true)
                        {
                            this.mouseOverMenu = false;
                            this.UpdateVisibility();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fix the fullscreen mouse position
        /// </summary>
        public void ConvertPoint(ref Microsoft.Xna.Framework.Vector2 datum)
        {
            // Only the full-screen layout rescales the point, dividing Y by the full-screen area's
            // height over the screen height. With an area 414 tall on a 480 screen the ratio is
            // 0.8625, so a Y of 207 becomes 240.
            if (this.TryLoad() == false)
            {
                return;
            }
            float scale = (float)this.fullScreenArea.H /
                (float)this.form.ScreenMetrics.A().H;
            datum.Y /= scale;
        }

        /// <summary>
        /// Get the client session if it is initialised
        /// </summary>
        private ClientSession GetSession(bool required = true)
        {
            // A missing client session returns null, and a note is logged only when required is
            // true.
            ClientSession networking = this.heartsGame.GetLobbyHost()?.H();
            if (networking == null)
            {
                if (required == true)
                {
                    Log2.LogNoteR(null);
                }
                return null;
            }
            return networking;
        }

        /// <summary>
        /// Make the context menu appear
        /// </summary>
        internal void BuildContextMenu()
        {
            // An earlier context menu is dropped before the new one is built; if its a() reports
            // true, a note is logged and it is closed with A() first.
            if (this.contextMenu != null)
            {
                if (this.contextMenu.a())
                {
                    Log2.LogNoteT(null);
                    this.contextMenu?.A();
                }
                this.contextMenu = null;
            }
            this.contextMenu = new ChatSession();
            // Items are added in a fixed order. Scores and Rules always come first. End Game
            // follows when the save state is bMU or the game is online, and HasSavedState is
            // false. Options follows when the hearts game's ae() is false, Chat Settings and
            // Blocked Players only online, and Menus always last. Each handler only stores a
            // command for OnHide.
            this.contextMenu.A("Scores", new ChatSession.ChatTextErrorHandler(this.OnScoresChosen), false);
            this.contextMenu.A("Rules", new ChatSession.ChatTextErrorHandler(this.OnRulesChosen), false);
            if (this.heartsGame.GetSaveState() == GameContext.GameKind.bMU || this.heartsGame.IsNetworkReady() == true)
            {
                if (this.heartsGame.HasSavedState() == false)
                {
                    this.contextMenu.A("End Game", new ChatSession.ChatTextErrorHandler(this.OnEndGameChosen), false);
                }
            }
            if (this.heartsGame.GetHeartsGame().ae() == false)
            {
                this.contextMenu.A("Options", new ChatSession.ChatTextErrorHandler(this.OnOptionsChosen), false);
            }
            if (this.heartsGame.IsNetworkReady() == true)
            {
                this.contextMenu.A("Chat Settings", new ChatSession.ChatTextErrorHandler(this.OnChatSettingsChosen), false);
                this.contextMenu.A("Blocked Players", new ChatSession.ChatTextErrorHandler(this.OnBlockedPlayersChosen), false);
            }
            this.contextMenu.A("Menus", new ChatSession.ChatTextErrorHandler(this.OnMenusChosen), false);

            // On a hybrid device, a menu button whose ad() is below the config's BSZ gets e(BSZ),
            // and then g() with its saved box's Right, for the popup placement. Afterwards it gets
            // its saved x() box back.
            WindowManager.DialogListItem config = base.GetHost().M();
            Engine.Dimension? menuOverride = null;
            if (DeviceDetector.IsHybridPhoneOrTablet() == true &&
                this.menuButton.ad() < config.BSZ)
            {
                menuOverride = this.menuButton.x();
                this.menuButton.e(config.BSZ);
                this.menuButton.g(menuOverride.Value.Right);
            }
            this.contextMenu.A(this.menuButton, ChatSession.PopupPlacement.Bnt, null, null, false, true);
            if (menuOverride.HasValue)
            {
                this.menuButton.a(menuOverride.Value);
            }
        }

        /// <summary>
        /// Return to the menus
        /// </summary>
        private bool OpenMenus()
        {
            // Returning to the menus closes the context menu and shows the menu with sound;
            // OpenOptions does the same without sound, then loads the screen from the state
            // machine's D().
            this.ShowMainMenu(true);
            return true;
        }

        /// <summary>
        /// Open the options
        /// </summary>
        private bool OpenOptions()
        {
            this.ShowMainMenu(false);
            ((ButtonScreenBase)this.heartsGame.GetStateMachine().D()).EnsureLoaded();
            MainMenuScreen.RestoreBackdrop(this.form);
            return true;
        }

        /// <summary>
        /// Show chat settings
        /// </summary>
        private bool OpenChatSettings()
        {
            this.heartsGame.GetLobbyHost()?.H()?.a(this.menuButton);
            return true;
        }

        /// <summary>
        /// Show blocked players
        /// </summary>
        private bool OpenBlockedPlayers()
        {
            this.heartsGame.GetLobbyHost()?.H()?.B(this.menuButton);
            return true;
        }

        /// <summary>
        /// Show the rules
        /// </summary>
        private bool ShowRules()
        {
            this.heartsGame.GetStateMachine().f().d();
            return true;
        }

        /// <summary>
        /// End the current game
        /// </summary>
        private bool ConfirmEndGame()
        {
            // Online games ask the lobby host's client session to end the game. Offline, the host
            // shows a confirmation dialog, and its answer goes to OnEndGameConfirmed.
            if (this.heartsGame.IsNetworkReady() == true)
            {
                this.heartsGame.GetLobbyHost()?.H()?.RequestEndGame(base.GetHost(), null);
                return true;
            }
            base.GetHost().b("END GAME?", "Are you sure you wish to end the current game?", new WindowManager.DialogCallback(this.OnEndGameConfirmed));
            return true;
        }

        /// <summary>
        /// Close the context menu and show the main menu
        /// </summary>
        private void ShowMainMenu(bool SoundIn = true)
        {
            // The context menu is closed and its reference dropped, so the next BuildContextMenu
            // finds no old menu to close.
            this.contextMenu?.A();
            this.contextMenu = null;
            this.heartsGame.SetMenuVisible(true, SoundIn);
        }

        /// <summary>
        /// Show scoring
        /// </summary>
        private void ShowScores()
        {
            this.heartsGame.GetAnimator().C();
        }

        /// <summary>
        /// Show the current local time
        /// </summary>
        private void ShowLocalTime()
        {
            // When the local clock button is null, the null Ba() result joins the string as empty
            // text, so the banner shows only the label.
            this.form.A("Current local time:  " +
                this.localClockButton?.Ba(),
                2d,
                TextBanner.Anchor.Bottom,
                1f);
        }

        /// <summary>
        /// Show the game clock text
        /// </summary>
        private void ShowGameTime()
        {
            this.form.A("Game time:  " + this.gameClockButton?.Ba(), 2d, TextBanner.Anchor.Bottom, 1f);
        }

        public void SetHandCount(int handIndex, int handCount)
        {
            // Hand counts are ignored before Attach builds the network column and after OnState
            // clears it.
            if (this.networkButtons == null)
            {
                return;
            }

            // A count of zero or less clears the text. Otherwise the index is shown counting from
            // one, so index 2 of 10 reads Hand 3 / 10.
            if (handCount <= 0)
            {
                this.networkButtons[3].A("");
                return;
            }
            this.networkButtons[3].A(string.Format("Hand {0} / {1}",
                handIndex + 1, handCount));
        }

        /// <summary>
        /// Release the menu buttons
        /// </summary>
        public override void OnState(System.Nullable<ScreenId> o)
        {
            // Every button reference is dropped, so the methods guarded on menuButton do nothing
            // until Attach runs again. The full-screen area goes back to 640 by 480, the cards get
            // D(), the MPSI tint is cleared on hybrid devices, and the lobby host's h() gets e().
            this.menuButton = null;
            this.gameClockButton = null;
            this.localClockButton = null;
            this.chatButton = null;
            this.chatFaceButton = null;
            this.mpsiButton = null;
            this.networkPanel = null;
            this.networkButtons = null;
            this.fullScreenArea = this.form.RenderState.d(0, 0, 640, 480);
            this.heartsGame.GetCards().D();
            if (DeviceDetector.IsHybridPhoneOrTablet() == true)
            {
                this.heartsGame.GetGroup()?.GetMpsiUi()?.A((Engine.ColourRGB?)null);
            }
            this.heartsGame.GetLobbyHost()?.h()?.e();
            this.Relayout();
        }

        /// <summary>
        /// Queue the scores window
        /// </summary>
        private bool OnScoresChosen(ChatSession.ChatItem item)
        {
            // Like every handler below, it only queues its command and returns true, and OnHide
            // runs the command on its next call.
            this.pendingCommand = InGameMenu.MenuCommand.Scores;
            return true;
        }

        /// <summary>
        /// Queue the rules window
        /// </summary>
        private bool OnRulesChosen(ChatSession.ChatItem item)
        {
            this.pendingCommand = InGameMenu.MenuCommand.Rules;
            return true;
        }

        /// <summary>
        /// Queue ending the game
        /// </summary>
        private bool OnEndGameChosen(ChatSession.ChatItem item)
        {
            this.pendingCommand = InGameMenu.MenuCommand.EndGame;
            return true;
        }

        /// <summary>
        /// Queue the options window
        /// </summary>
        private bool OnOptionsChosen(ChatSession.ChatItem item)
        {
            this.pendingCommand = InGameMenu.MenuCommand.Options;
            return true;
        }

        /// <summary>
        /// Queue the chat settings window
        /// </summary>
        private bool OnChatSettingsChosen(ChatSession.ChatItem item)
        {
            this.pendingCommand = InGameMenu.MenuCommand.ChatSettings;
            return true;
        }

        /// <summary>
        /// Queue the blocked players window
        /// </summary>
        private bool OnBlockedPlayersChosen(ChatSession.ChatItem item)
        {
            this.pendingCommand = InGameMenu.MenuCommand.BlockedPlayers;
            return true;
        }

        /// <summary>
        /// Queue the return to the menus
        /// </summary>
        private bool OnMenusChosen(ChatSession.ChatItem item)
        {
            this.pendingCommand = InGameMenu.MenuCommand.Menus;
            return true;
        }

        /// <summary>
        /// End the game once the player has confirmed
        /// </summary>
        private void OnEndGameConfirmed(WindowManager.DialogResult result)
        {
            // Only the BSO result goes on to end the game; any other result returns with nothing
            // changed.
            if (result != WindowManager.DialogResult.BSO)
            {
                return;
            }
            this.ShowMainMenu(false);
            this.heartsGame.GetStateMachine().D().A(true);
            MainMenuScreen.RestoreBackdrop(this.form);
        }

        /// <summary>
        /// Creates the menu buttons and handles their actions
        /// </summary>
        private sealed class MenuHandlers
        {
            /// <summary>
            /// Whether every button was created
            /// </summary>
            public bool AllCreated;

            /// <summary>
            /// The button style
            /// </summary>
            public string StyleName;

            /// <summary>
            /// The text size
            /// </summary>
            public string SizeName;

            /// <summary>
            /// The cell layout of the buttons
            /// </summary>
            public ButtonGrid.CellOptions ButtonLayout;

            /// <summary>
            /// The menu that owns the buttons
            /// </summary>
            public InGameMenu Owner;

            /// <summary>
            /// Add a button to the grid
            /// </summary>
            internal Button CreateButton(ButtonGrid grid, int row, string text, Button.ListSource2 action, int column)
            {
                // A null grid or a null result from AddToggleButton gives a null button and sets
                // AllCreated false. Every button gets the handler's style, the Main setting, the
                // handler's size and its cell layout.
                if (grid == null)
                {
                    Log2.LogNoteD(null);
                    this.AllCreated = false;
                    return null;
                }
                Button button = grid.AddToggleButton(row, column, text, action, this.StyleName, "Main", this.SizeName, null, false, false, this.ButtonLayout)?.Button;
                if (button == null)
                {
                    this.AllCreated = false;
                    return null;
                }
                return button;
            }

            /// <summary>
            /// Toggle the chat
            /// </summary>
            internal void ToggleChat(Button button)
            {
                // The chat callbacks go through the owning menu's GetSession(true), so with no
                // session a note is logged and nothing else happens. The button argument is
                // unused, and the owner's own chat button is passed instead.
                this.Owner.GetSession(true)?.A(this.Owner.chatButton, false);
            }

            /// <summary>
            /// Open the chat faces
            /// </summary>
            internal void OpenChatFace(Button button)
            {
                this.Owner.GetSession(true)?.b(this.Owner.chatFaceButton);
            }

            internal void SetModeMain()
            {
                // Buttons 0 to 2 and 4 to 6 each send one fixed ReplayCommand to the hearts game,
                // with null as the second argument.
                this.Owner.heartsGame.GetHeartsGame().A(GameContext.ReplayCommand.bmm, null);
            }

            internal void SetModeSecond()
            {
                this.Owner.heartsGame.GetHeartsGame().A(GameContext.ReplayCommand.bmn, null);
            }

            internal void SetModeThird()
            {
                this.Owner.heartsGame.GetHeartsGame().A(GameContext.ReplayCommand.bmo, null);
            }

            internal void SetModeFourth()
            {
                this.Owner.heartsGame.GetHeartsGame().A(GameContext.ReplayCommand.bmP, null);
            }

            internal void SetModeFifth()
            {
                this.Owner.heartsGame.GetHeartsGame().A(GameContext.ReplayCommand.bmO, null);
            }

            internal void SetModeSixth()
            {
                this.Owner.heartsGame.GetHeartsGame().A(GameContext.ReplayCommand.bmN, null);
            }

            internal void SelectSlotSeven()
            {
                // The slot toggles fetch their button through ArrayUtil.a with the index it was
                // made at, 7, 8 or 9, and pass it to the same method Attach used for that slot,
                // now with true.
                this.Owner.heartsGame.GetHeartsGame().A(ArrayUtil.a(this.Owner.networkButtons, 7, true, true), true);
            }

            internal void SelectSlotEight()
            {
                this.Owner.heartsGame.GetHeartsGame().a(ArrayUtil.a(this.Owner.networkButtons, 8, true, true), true);
            }

            internal void SelectSlotNine()
            {
                this.Owner.heartsGame.GetHeartsGame().B(ArrayUtil.a(this.Owner.networkButtons, 9, true, true), true);
            }
        }
    }
}
