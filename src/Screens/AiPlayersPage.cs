/*
 * Shows the AI opponents for a game: a player-count selector, one picture button per seat and a
 * chooser dialog that lists 17 roster players. OnData reads the count and the roster flags,
 * installs Render_Child as the seat buttons' draw handler and calls ApplyPlayerCount, which lays
 * the seat rows out and enables or disables them. Clicking a seat opens ShowSeatChooser; the
 * chosen index comes back through the shared pageOut holder to CallBack_Child, which writes it
 * into the display options or into a given record. Player textures are created lazily by OnTick
 * and released by DisposeSprites when the page closes.
 */
using System;
using System.Collections.Generic;

namespace Screens
{
    public class AiPlayersPage : App.Menus.PlayerSetupPanel
    {
        /// <summary>
        /// Called when a chooser that was opened with a callback closes, with the dialog result,
        /// the seat index and the chosen player index.
        /// </summary>
        public delegate void PlayerChoiceCallback(App.Widgets.WindowManager.DialogResult result, int seat, int choice);

        private global::Game.HeartsGame CardCore;
        /// <summary>
        /// Selected index of the count list, which is the player count minus 3: 0 for "3", 1 for
        /// "4", 2 for "5".
        /// </summary>
        private int currAmount;
        /// <summary>
        /// Holds the chooser's current selection; ShowSeatChooser presets it and CallBack_Child
        /// reads the final value.
        /// </summary>
        private Engine.IntHolder pageOut;
        /// <summary>
        /// Seat whose chooser is open, -1 until the first ShowSeatChooser call.
        /// </summary>
        private int pageF;
        /// <summary>
        /// Optional record that receives the choice on OK when a callback is also given.
        /// </summary>
        private global::Game.GameData.PlayerRecord pageResCall;
        private PlayerChoiceCallback pageCal;
        private string[] optPage = new string[] { "3", "4", "5" };
        /// <summary>
        /// One texture per roster player, indexed by player number 0 to 16; a null entry 0 tells
        /// OnTick to create them.
        /// </summary>
        private App.Widgets.Texture[] PagePlayerImage;
        /// <summary>
        /// Flag index for each roster player's country, drawn by Render_Child.
        /// </summary>
        private short[] PagePlayerIcon;
        /// <summary>
        /// Last enable state given to ApplyPlayerCount; passing -1 reuses it.
        /// </summary>
        private sbyte pageGResetS;

        public App.Widgets.Button bjg => this.FrameBackground;
        public App.Widgets.Button bjh => this.PlayerCountText;
        public App.Widgets.Button bji => this.Player2Picture;
        public App.Widgets.Button bjK => this.Player3Picture;
        public App.Widgets.Button bjl => this.Player4Picture;
        /// <summary>
        /// Forwards to ApplyLayout with the same arguments.
        /// </summary>
        public bool A(global::Utilities.DisplayProfile.Layout view, App.Widgets.Window win) => this.ApplyLayout(view, win);
        /// <summary>
        /// Forwards to OnLoad.
        /// </summary>
        public void A() => this.OnLoad();

        public AiPlayersPage(global::Game.HeartsGame c, App.Widgets.ScreenHost i)
            : base(i)
        {
            CardCore = c;
            // Index 1 selects four players until OnData reads the stored count.
            currAmount = 1;

            pageOut = new Engine.IntHolder(-1);

            this.pageF = -1;

            this.PagePlayerImage = new App.Widgets.Texture[17];
            for (int j = 0; j < 17; j++)
            {
                this.PagePlayerImage[j] = null;
            }

            this.PagePlayerIcon = new short[17];
            for (int j = 0; j < 17; j++)
            {
                this.PagePlayerIcon[j] = -1;
            }

            this.pageGResetS = -1;
        }

        public override void OnRedraw()
        {
        }

        public override void OnEvent(App.Widgets.InputEvent Batch)
        {
            return;
        }

        /// <summary>
        /// Creates a texture for every roster player and loads its image. Returns true only if all
        /// 17 loads succeed; a failed load leaves its texture in place and the loop goes on with
        /// the rest.
        /// </summary>
        public bool CreateSprites()
        {
            bool fail = true;

            for (int k = 0; k < 17; k++)
            {
                // An entry that already exists is logged and replaced.
                if (this.PagePlayerImage[k] != null)
                {
                    global::Utilities.Log2.LogCritical("AIP " + k.ToString() + " Already created");
                    this.PagePlayerImage[k] = null;
                }

                this.PagePlayerImage[k] = new App.Widgets.Texture(this.Profile, (string) null, false);
                if (!global::Game.PlayerSetup.LoadPlayerImage(k, this.PagePlayerImage[k]))
                {
                    fail = false;
                }
            }
            return fail;
        }

        /// <summary>
        /// Disposes and clears each texture, so the next OnTick builds a fresh set.
        /// </summary>
        public void DisposeSprites()
        {
            for (int k = 0; k < 17; k++)
            {
                if (this.PagePlayerImage[k] != null)
                {
                    this.PagePlayerImage[k].Dispose();
                    this.PagePlayerImage[k] = null;
                }
            }
        }

        public override void OnData(object Input)
        {
            // Flag indices are refreshed from each roster player's country.
            for (int k = 0; k < 17; k++)
            {
                this.PagePlayerIcon[k] = (short) App.Menus.CountryFlagDisplay.CodeToIndex(global::Game.PlayerSetup.PlayerRoster[k].Country, true);
            }

            // A stored count of 5, for example, gives index 2.
            this.currAmount = CardCore.GetDisplayOptions().PlayerCount - 3;
            this.PlayerCountText.SetStrings(2, this.optPage);
            this.PlayerCountText.SelectIndex(this.currAmount);

            // The count is locked while a game is in progress.
            this.PlayerCountText.SetLocked(this.CardCore.GetHeartsGame().IsInProgress((string) null, false, false));
            // The ids 91 to 93 passed here reach Render_Child as pageY, which maps them back to
            // seats 0 to 2.
            this.Player2Picture.SetDrawHandler(new App.Widgets.Button.DrawHandler(this.Render_Child), 91, (object) null);
            this.Player3Picture.SetDrawHandler(new App.Widgets.Button.DrawHandler(this.Render_Child), 92, (object) null);
            this.Player4Picture.SetDrawHandler(new App.Widgets.Button.DrawHandler(this.Render_Child), 93, (object) null);

            // State 0 disables the seat controls. When networking is ready it is always 0;
            // otherwise it is 1 with no game in progress and 0 during a game.
            if (CardCore.IsNetworkReady())
            {
                global::Utilities.Log2.LogStep("Should not be called.");
                this.ApplyPlayerCount((sbyte) 0);
            }
            else
            {
                this.ApplyPlayerCount((sbyte) (1 - (this.CardCore.GetHeartsGame().IsInProgress((string) null, false, false)
                                                    ? 1
                                                    : 0)));
            }
        }

        /// <summary>
        /// Creates sprites on the first tick after they go missing, then redraws the window every
        /// tick; returns true.
        /// </summary>
        public override bool OnTick()
        {
            if (this.PagePlayerImage[0] == null)
            {
                this.CreateSprites();
            }
            if (this.MainWindow != null)
            {
                this.MainWindow.Redraw();
            }
            return true;
        }

        /// <summary>
        /// Moves the visible buttons along the GetNext chain from FrameBackground so the frame's
        /// top sits at h.Y and its centre at h.CenterX, centring groups within the window in
        /// between. Stops if the frame is hidden, has no window, or no visible buttons are found.
        /// </summary>
        internal void ArrangeRow(Engine.Dimension h)
        {
            if (this.FrameBackground?.GetVisible() != true)
            {
                global::Utilities.Log2.LogNoteR(null);
                return;
            }

            App.Widgets.Window k = this.FrameBackground.GetWindow();
            if (k == null)
            {
                return;
            }

            System.Collections.Generic.List<App.Widgets.Button> r =
                new System.Collections.Generic.List<App.Widgets.Button>();
            for (App.Widgets.Button BU = this.FrameBackground;
                 BU != null;
                 BU = BU.GetNext())
            {
                if (BU?.GetVisible() == true)
                {
                    r.Add(BU);
                }
            }

            if (global::Utilities.ListUtil.IsNullOrEmpty(r))
            {
                global::Utilities.Log2.LogNoteH(null);
                return;
            }

            // Vertical shift: a frame top of 100 and h.Y of 40 move every button by -60.
            float LOC_move = h.Y - this.FrameBackground.GetTop();
            foreach (App.Widgets.Button c in r)
            {
                c.SetY(c.GetY() + LOC_move);
            }

            // The frame, label and count are taken out so the other buttons are centred as their
            // own group, then the label with the count, then the frame alone.
            r.Remove(this.FrameBackground);
            r.Remove(this.PlayersLabel);
            r.Remove(this.PlayerCountText);
            k.CentreGroup(r, true, false, 0);
            k.CentreGroup(new App.Widgets.Button[]
                              {
                                  this.PlayersLabel,
                                  this.PlayerCountText
                              },
                          true,
                          false);
            k.CentreGroup(new App.Widgets.Button[]
                              {
                                  this.FrameBackground
                              },
                          true,
                          false);
            // Horizontal shift so the frame's centre matches h.CenterX, so 320 - 300 moves every
            // button 20 to the right; the three removed buttons are added back first so they move
            // too.
            float LOC_height = h.CenterX - this.FrameBackground.GetCenterX();
            r.Add(this.FrameBackground);
            r.Add(this.PlayersLabel);
            r.Add(this.PlayerCountText);
            foreach (App.Widgets.Button t in r)
            {
                t.SetX(t.GetX() + LOC_height);
            }
            // Player 4's row is put on the same Y as player 3's row.
            this.Player4Label.SetY(this.Player3Label.GetY());
            this.Player4Name.SetY(this.Player3Name.GetY());
            this.Player4Picture.SetY(this.Player3Picture.GetY());
        }

        /// <summary>
        /// Lays out the seat rows for the current count and enables or disables the seat controls.
        /// forcestate -1 reuses pageGResetS and any other value is stored; 0 disables the controls
        /// and anything else enables them.
        /// </summary>
        public void ApplyPlayerCount(sbyte forcestate)
        {
            if (forcestate == -1)
            {
                forcestate = this.pageGResetS;
            }
            else
            {
                this.pageGResetS = forcestate;
            }

            // Player 4's controls show only for four or more players (currAmount 1 or more).
            this.Player4Label.SetVisible(this.currAmount >= 1);
            this.Player4Picture.SetVisible(this.currAmount >= 1);
            this.Player4Name.SetVisible(this.currAmount >= 1);

            // Each row array ends with null, and slot 2 is cleared too for three players, so the
            // placing loop below skips each pair that contains a null.
            App.Widgets.Button[] TOP_OFF = new App.Widgets.Button[]
            {
                this.Player2Label,
                this.Player3Label,
                this.Player4Label,
                null
            };
            App.Widgets.Button[] TOP_NAME = new App.Widgets.Button[]
            {
                this.Player2Picture,
                this.Player3Picture,
                this.Player4Picture,
                null
            };
            App.Widgets.Button[] TOP_NCOL = new App.Widgets.Button[]
            {
                this.Player2Name,
                this.Player3Name,
                this.Player4Name,
                null
            };

            // Hide player 4 with three players.
            if (this.currAmount == 0)
            {
                TOP_OFF[2] = null;
                TOP_NAME[2] = null;
                TOP_NCOL[2] = null;
            }

            // Set positions X
            float LOC_gapsize = 20;
            // The first column starts at x 5, and each later one at the previous X plus W plus 20,
            // so X 5 with width 100 puts the next at 125. Y values are kept.
            TOP_OFF[0].SetPosition(5, TOP_OFF[0].GetDimension().Y);
            TOP_NAME[0].SetPosition(5, TOP_NAME[0].GetDimension().Y);
            TOP_NCOL[0].SetPosition(5, TOP_NCOL[0].GetDimension().Y);

            for (int i = 1; i < 4; i++)
            {
                if (TOP_OFF[i] != null && TOP_OFF[i - 1] != null)
                {
                    TOP_OFF[i].SetPosition(TOP_OFF[i - 1].GetDimension().X
                                           + TOP_OFF[i - 1].GetDimension().W
                                           + LOC_gapsize, TOP_OFF[i].GetDimension().Y);
                }
                if (TOP_NAME[i] != null && TOP_NAME[i - 1] != null)
                {
                    TOP_NAME[i].SetPosition(TOP_NAME[i - 1].GetDimension().X
                                            + TOP_NAME[i - 1].GetDimension().W
                                            + LOC_gapsize, TOP_NAME[i].GetDimension().Y);
                }
                if (TOP_NCOL[i] != null && TOP_NCOL[i - 1] != null)
                {
                    TOP_NCOL[i].SetPosition(TOP_NCOL[i - 1].GetDimension().X
                                            + TOP_NCOL[i - 1].GetDimension().W
                                            + LOC_gapsize, TOP_NCOL[i].GetDimension().Y);
                }
            }

            for (int i = 0; i < 4; i++)
            {
                if (TOP_NCOL[i] != null)
                {
                    // Names come from the roster entry that the display options assign to seat i.
                    TOP_NCOL[i].SetCaption(global::Game.PlayerSetup.PlayerRoster[(int) this.CardCore.GetDisplayOptions().GetCell(i)].Name);
                }
            }
            // Each row is then centred in the window.
            this.Player2Label.GetWindow()
                             .CentreGroup(TOP_OFF,
                                          true,
                                          false);
            this.Player2Label.GetWindow()
                             .CentreGroup(TOP_NAME,
                                          true,
                                          false);
            this.Player2Label.GetWindow()
                             .CentreGroup(TOP_NCOL,
                                          true,
                                          false);

            // The count selector, seat buttons and navigator follow forcestate; Render_Child also
            // draws seat images at half opacity while Player2Picture is disabled.
            this.PlayerCountText.SetEnabled(forcestate != 0);
            this.Player2Picture.SetEnabled(forcestate != 0);
            this.Player3Picture.SetEnabled(forcestate != 0);
            this.Player4Picture.SetEnabled(forcestate != 0);

            if (this.MainWindow != null &&
                this.MainWindow.GetNavigator() != null)
            {
                this.MainWindow.GetNavigator().SetEnabled(forcestate != 0);
            }

            return;
        }

        /// <summary>
        /// Maps the count control, the three seat buttons (seats 0 to 2), confirm and cancel to
        /// their actions; returns false for anything else.
        /// </summary>
        public override bool OnCommand(App.Widgets.Button cl,
                                       App.Widgets.Button.ButtonSnapshot item)
        {
            if (cl == this.PlayerCountText)
            {
                this.Action_Back();
            }
            else if (cl == this.Player2Picture)
            {
                this.ShowSeatChooser(0, null, null);
            }
            else if (cl == this.Player3Picture)
            {
                this.ShowSeatChooser(1, null, null);
            }
            else if (cl == this.Player4Picture)
            {
                this.ShowSeatChooser(2, null, null);
            }
            else if (cl.IsConfirmButton())
            {
                this.NextButton();
            }
            else if (cl.IsCancelButton())
            {
                this.Back();
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Turns the list index into a count, so index 2 stores 5, then re-lays out with the stored
        /// enable state.
        /// </summary>
        private void Action_Back()
        {
            this.currAmount = this.PlayerCountText.GetSelection();
            this.CardCore.GetDisplayOptions().PlayerCount = (sbyte) (this.currAmount + 3);

            this.ApplyPlayerCount(-1);

            return;
        }

        /// <summary>
        /// Player chooser for a seat.
        /// </summary>
        /// <param name="pageItem">Seat index.</param>
        public void ShowSeatChooser(int pageItem,
                                    global::Game.GameData.PlayerRecord lister = null,
                                    PlayerChoiceCallback callback = null)
        {
            // Per-layout dialog values, indexed by GetLayoutIndex, which must lie between 0 and 4
            // for these five-entry tables; they feed ShowChooser's fourth to sixth arguments.
            int[] LOC_NEEDED_W = new int[] { 4, 5, 4, 4, 4 };
            float[] LOC_NEEDED_PAGE = new float[] { 230f, 500f, 350f, 430f, 330f };
            float[] LOC_NEEDED_YES = new float[] { 300f, 350f, 350f, 300f, 350f };
            int LOC_COR_PAGE = (int) this.Profile.GetLayoutIndex(global::Utilities.DisplayProfile.Layout.Unset);

            // Just in case.
            for (int k = 0; k < 17; k++)
            {
                this.PagePlayerIcon[k] = (short) App.Menus.CountryFlagDisplay.CodeToIndex(global::Game.PlayerSetup.PlayerRoster[k].Country, true);
            }

            // The seat, target record and callback are kept for CallBack_Child, which runs when
            // the dialog closes.
            this.pageF = pageItem;
            this.pageResCall = lister;
            this.pageCal = callback;

            // Preselects the player now in that seat, taken from the record if one is given and
            // from the display options otherwise.
            if (lister != null)
            {
                this.pageOut.SetValue((int) lister.GetCell(pageItem));
            }
            else
            {
                this.pageOut.SetValue((int) this.CardCore.GetDisplayOptions().GetCell(pageItem));
            }

            this.window.ShowChooser("CHOOSE PLAYER",
                                    (string) null,
                                    17,
                                    LOC_NEEDED_W[LOC_COR_PAGE],
                                    LOC_NEEDED_PAGE[LOC_COR_PAGE],
                                    LOC_NEEDED_YES[LOC_COR_PAGE],
                                    new App.Widgets.WindowManager.DialogSelectHandler(this.Child_PageN),
                                    true,
                                    true,
                                    this.pageOut,
                                    new App.Widgets.WindowManager.DialogAuxHandler(this.BackButton),
                                    (App.Widgets.WindowManager.DialogAuxHandler2) null,
                                    new App.Widgets.WindowManager.DialogCallback(this.CallBack_Child));
            // The dialog list is centred, drawn by Render_Child and rebuilt so these settings take
            // effect.
            this.window.GetList()
                       .SetAlignment(global::Utilities.TextRenderer.HorizontalAlign.Centre);
            this.window.GetList()
                       .SetRenderHandler(new App.Widgets.Button.RenderHandler(this.Render_Child), (object) null);
            this.window.GetList()
                       .Rebuild();
        }

        /// <summary>
        /// Row label provider: the roster name, or empty text for rows outside 0 to 16.
        /// </summary>
        private string Child_PageN(int item,
                                   App.Widgets.Button MEN)
        {
            if (item < 0 || item >= 17)
            {
                global::Utilities.Log2.LogStep("Bad row " + item.ToString() + ".");
                return "";
            }
            return global::Game.PlayerSetup.PlayerRoster[item].Name;
        }

        /// <summary>
        /// Draws a player image and flag inside area, for both chooser rows and seat buttons. The
        /// per-layout tables are indexed by GetLayoutIndex, like those in ShowSeatChooser.
        /// </summary>
        private void Render_Child(App.Widgets.Button Men,
                                  in Engine.Dimension area,
                                  App.Widgets.Renderer.State states,
                                  System.Nullable<Engine.ColourRGBA> col,
                                  int pageY,
                                  object p15PlayerImage)
        {
            float[] renderXL = new float[] { 50, 130, 100, 120, 85 };
            float[] renderXR = new float[] { 60, 110, 70, 115, 75 };
            float[] renderBoxMP = new float[] { 5, 5, 2, 5, 5 };
            float[] renderBoxHP = new float[] { 10, 10, 5, 10, 10 };
            float[] renderSpinWidth = new float[] { 30, 60, 50, 60, 50 };
            float[] renderSpinHeigh = new float[] { 30, 40, 60, 40, 50 };

            if (this.CardCore == null ||
                this.CardCore.GetDisplayOptions() == null)
            {
                global::Utilities.Log2.LogStep("No game.");
                return;
            }

            int LOC_COR_PAGE = (int) this.Profile.GetLayoutIndex(global::Utilities.DisplayProfile.Layout.Unset);

            bool LOC_GET_90;

            // Rows 91 to 94 are the seat buttons, mapped to their players.
            if (pageY >= 91 &&
                pageY <= 94)
            {
                pageY = pageY - 91;
                pageY = this.CardCore.GetDisplayOptions().GetCell(pageY);
                LOC_GET_90 = true;
            }
            else
            {
                LOC_GET_90 = false;
            }

            // A bad index or a missing texture draws nothing.
            if (pageY < 0 || pageY >= 17)
            {
                global::Utilities.Log2.LogStep("Bad row " + pageY.ToString() + ".");
                return;
            }

            if (this.PagePlayerImage[pageY] == null)
            {
                global::Utilities.Log2.LogStep("No tex.");
                return;
            }

            float boxPosX;
            float PLocSX = renderBoxMP[LOC_COR_PAGE];
            float PLocSY = renderBoxHP[LOC_COR_PAGE];
            float BotSpace = 0;
            float bSizeY = 2;

            // Seat buttons inset the image by 3 at the top and 3 at the bottom and use the
            // renderXL width; list rows use no top inset, 2 at the bottom and the renderXR width.
            if (LOC_GET_90)
            {
                BotSpace = 3;
                bSizeY = 3;

                boxPosX = renderXL[LOC_COR_PAGE];
            }
            else
            {
                if (pageY == 0)
                {
                    BotSpace = 0;
                }

                boxPosX = renderXR[LOC_COR_PAGE];
            }

            float LOC_opacity = 1;
            // Seat images dim to half while the seat buttons are disabled; a frame tint alpha
            // under 1 multiplies in, so 0.5 × 0.6 gives 0.3.
            if (LOC_GET_90 && this.Player2Picture != null && !this.Player2Picture.IsEnabled())
            {
                LOC_opacity = 0.5f;
            }

            System.Nullable<Engine.ColourRGBA> cTintOver =
                this.FrameBackground?.GetTint();
            if (cTintOver != null &&
                cTintOver.Value.A < 1)
            {
                LOC_opacity *= cTintOver.Value.A;
            }

            PLocSX *= this.Profile.Scale.Factor;
            PLocSY *= this.Profile.Scale.Factor;
            boxPosX *= this.Profile.Scale.Factor;

            // Image box: x is area.X plus the scaled inset, width is the scaled box width, and
            // height is area.H minus both insets, so a seat button of height 80 gives 80 − 3 − 3 =
            // 74.
            this.PagePlayerImage[pageY].SetCoords(area.X + PLocSX,
                                                  area.Y + BotSpace,
                                                  boxPosX,
                                                  area.H - BotSpace - bSizeY);
            this.PagePlayerImage[pageY].SetColour(1, 1, 1, LOC_opacity);

            // Icon
            float iconW = renderSpinWidth[LOC_COR_PAGE];
            float iconH = renderSpinHeigh[LOC_COR_PAGE];

            // Smaller on the seat buttons.
            if (LOC_GET_90)
            {
                iconW *= 0.8f;
                iconH *= 0.8f;
            }

            // Res Scale
            iconW *= this.Profile.Scale.Factor;
            // The flag box sits at the right edge, inset by the scaled PLocSY, and is centred
            // vertically in area.
            Engine.Dimension picDim = new Engine.Dimension(area.X + area.W - iconW - PLocSY,
                                                           area.Y + area.H / 2 - iconH / 2,
                                                           iconW,
                                                           iconH);

            this.CardCore.GetModules().Overlay.DrawFlagScaled(this.PagePlayerIcon[pageY],
                                                              in picDim,
                                                              LOC_opacity,
                                                              null);
            // The tint is reset after the flag is drawn.
            this.CardCore.GetModules().Overlay.ResetTint();
            return;
        }

        private void BackButton(int d)
        {
            this.window.HandleExtraButton();
            return;
        }

        /// <summary>
        /// Handles the chooser closing; it needs display options, an open seat and a non-negative
        /// selection.
        /// </summary>
        private void CallBack_Child(App.Widgets.WindowManager.DialogResult r)
        {
            if (this.CardCore == null ||
                this.CardCore.GetDisplayOptions() == null)
            {
                global::Utilities.Log2.LogNoteR(null);
                return;
            }

            if (this.pageF < 0 ||
                this.pageOut == null ||
                this.pageOut.GetValue() < 0)
            {
                global::Utilities.Log2.LogNoteH(null);
                return;
            }

            // The callback is cleared before it is invoked, so it fires once per ShowSeatChooser
            // call. It receives the result even when that is not OK, while the record is written
            // only on OK.
            if (this.pageCal != null)
            {
                PlayerChoiceCallback wrapper = this.pageCal;
                this.pageCal = null;

                if (r == App.Widgets.WindowManager.DialogResult.OK && this.pageResCall != null)
                {
                    this.pageResCall.SetCell(this.pageF,
                                             (sbyte) this.pageOut.GetValue());
                }
                this.pageResCall = null;

                wrapper(r, this.pageF, this.pageOut.GetValue());
            }
            else
            {
                // Without a callback, only OK changes the seat in the display options, and
                // ApplyPlayerCount then refreshes the captions with the stored state.
                if (r != App.Widgets.WindowManager.DialogResult.OK)
                {
                    return;
                }

                this.CardCore.GetDisplayOptions().SetCell(this.pageF, (sbyte) this.pageOut.GetValue());
                this.ApplyPlayerCount(-1);
            }
        }

        /// <summary>
        /// Any game in progress must end before continuing. In loading mode a toast refuses, in the
        /// ending state only a log is written, and otherwise the user is asked to confirm; with no
        /// game running the reset runs at once.
        /// </summary>
        private void NextButton()
        {
            if (this.CardCore.GetHeartsGame().IsInProgress((string) null, false, false))
            {
                if (this.CardCore.IsLoadingMode())
                {
                    this.window.ShowToast("You cannot change game settings during a network game.");
                }
                else if (this.CardCore.IsEndingState())
                {
                    global::Utilities.Log2.LogNoteS(null);
                }
                else
                {
                    this.window.ShowYesNo(null,
                                          "This will end the current game.\n\nContinue?",
                                          new App.Widgets.WindowManager.DialogCallback(this.Action_ResetTo_NoS));
                }
            }
            else
            {
                this.Action_ResetTo_NoS(App.Widgets.WindowManager.DialogResult.OK);
            }
        }

        /// <summary>
        /// On OK, resets the game, reloads the page through OnData and runs OnTick to rebuild the
        /// sprites and redraw.
        /// </summary>
        private void Action_ResetTo_NoS(App.Widgets.WindowManager.DialogResult h)
        {
            if (h != App.Widgets.WindowManager.DialogResult.OK)
            {
                return;
            }

            this.CardCore.GetHeartsGame().Reset((string) null,
                                                false);
            this.OnData(null);
            this.OnTick();
        }

        /// <summary>
        /// Closes the window and releases the textures; OnTick recreates them if the page ticks
        /// again.
        /// </summary>
        private void Back()
        {
            this.window.Close();
            this.DisposeSprites();
        }
    }
}
