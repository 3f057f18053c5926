/*
 * Builds and holds a network-game pre-game screen: one window named MainWin inside a desktop
 * collection named PreMpGame, filled with player, rule, computer-player, chat and status controls.
 * OnHostReady hands the window manager to BuildPreGameCollection. BuildPreGameCollection adds the
 * collection and picks one of five Create*Window methods from the manager's layout. Each
 * Create*Window creates the window, fills it through its matching Add*Controls method and passes
 * this host to the window's SetController. The fourteen control fields are shared state: OnLoad
 * and every Add*Controls set them to null first, so after a build they point at the controls of
 * the layout built last. Display must be set by a constructor or BindContext before any
 * Create*Window runs, because each one reads Display.Options.
 */
using Utilities;
using App.Widgets;
using App.Core;

namespace App.Menus
{
    /// <summary>
    /// The Control that owns the pre-game window. It builds the window tree, keeps references to
    /// the controls it creates and passes itself to SetController on the window it creates. Its
    /// lifecycle members (OnLoad, OnHostReady, OnData, OnRedraw, OnEvent, OnCommand) override those
    /// of Control.
    /// </summary>
    public class PreGameWindowHost : Control
    {
        /// <summary>
        /// The PreMpGame collection that holds MainWindow. BuildPreGameCollection clears it on
        /// entry and stores a value only after the collection was added and a layout method ran. It
        /// stays null when the manager, the desktop or the collection is missing.
        /// </summary>
        public WindowWorkspace PreGameCollection;
        /// <summary>
        /// The window created by the last Create*Window call. Each of those methods nulls it first,
        /// so a failed AddWindow leaves it null instead of pointing at a window from an earlier
        /// build.
        /// </summary>
        public Window MainWindow;
        /// <summary>
        /// Framed panels. In every layout the coordinates place the player list and the
        /// computer-player row inside PlayersFrame, and RulesList and RulesChange inside
        /// RulesFrame. ChatHistoryFrame sits below RulesFrame in the desktop and landscape layouts
        /// and to its left in the portrait ones.
        /// </summary>
        public PushButton PlayersFrame, RulesFrame, ChatHistoryFrame;
        /// <summary>
        /// The player list, created by AddList under the name Players. Nothing in this class adds
        /// rows to it.
        /// </summary>
        public ChatSource PlayersList;
        /// <summary>
        /// The computer-player row, laid out left to right on one line inside PlayersFrame: a
        /// right-aligned Space label, a Star field created with empty text, and a Word button
        /// captioned Select.
        /// </summary>
        public Button CompPlayersText, CompPlayersField, CompPlayersSelect;
        /// <summary>
        /// The details box named Rules. Every layout places it inside RulesFrame, below
        /// RulesChange.
        /// </summary>
        public DetailsBox RulesList;
        /// <summary>
        /// RulesChange sits at RulesFrame's top-right corner. StatusLabel is a Space button on the
        /// HorzLine texture, with starting text Ok and white text at 0.82 alpha and 0.8 scale in
        /// every layout. Start, Chat, ChatFace and Leave form the bottom row.
        /// </summary>
        public Button RulesChange, StatusLabel, StartButton, ChatButton, LeaveButton, ChatFaceButton;
        /// <summary>
        /// The display profile of the bound window. The constructors and BindContext copy it from
        /// window.Display, and every Create*Window reads Display.Options.FitToScreen, so it has to
        /// be non-null before a window is built.
        /// </summary>
        public DisplayProfile Display;
        
        /// <summary>
        /// Builds the host under a window manager. Display starts null and OnLoad clears every
        /// window and control reference. The context is then bound only when a screen handler was
        /// given.
        /// </summary>
        public PreGameWindowHost(WindowManager pParent, ScreenHost pBaseHandler) : base(pParent, pBaseHandler)
        {
            this.Display = null;
            // OnLoad is called directly here, before any binding, so every control and window
            // field starts at null.
            this.OnLoad();
            // BindContext calls GetWindow on the handler, so it runs only when a handler was
            // passed.
            if (pBaseHandler != null)
                this.BindContext(pBaseHandler);
            // Reads Display again from this.window. After BindContext this gives the value
            // BindContext already stored. Without a handler it takes the display of whatever
            // window the base constructor left, or Display stays null.
            if (this.window != null)
                this.Display = this.window.Display;
        }
        
        /// <summary>
        /// The same sequence as the other constructor, for a host built from a screen handler
        /// alone, with no window manager passed to the base.
        /// </summary>
        public PreGameWindowHost(ScreenHost pParentHandler) : base(pParentHandler)
        {
            this.Display = null;
            // Resetting before binding means a later BindContext cannot be undone by the reset.
            this.OnLoad();
            if (pParentHandler != null)
                this.BindContext(pParentHandler);
            if (this.window != null)
                this.Display = this.window.Display;
        }
        
        /// <summary>
        /// Binds this control to a screen handler and caches that handler's window and the window's
        /// display profile. The Create*Window methods depend on the Display stored here.
        /// </summary>
        public void BindContext(ScreenHost pParentHandler)
        {
            // The handler and its window are expected to exist. This line hands that condition to
            // Log2.LogCondition with an empty message.
            Log2.LogCondition(pParentHandler != null && pParentHandler.GetWindow() != null, ""); 
            // The base binding runs first; then the window is read from the same handler, so both
            // refer to one handler.
            base.BindContext(pParentHandler);
            this.window = pParentHandler.GetWindow();
            // A null window gives a null Display. Any Create*Window call made after that would
            // read Options from a null profile, so rebinding to a handler that has a window must
            // come first.
            this.Display = this.window != null ? this.window.Display : null;
        }
        
        /// <summary>
        /// Binds to the handler, then asks it to attach this control under the given screen id. The
        /// handler's answer is returned unchanged, so false means the attach failed even though the
        /// binding already happened.
        /// </summary>
        public bool BindAndAttach(ScreenHost pParentHandler, ScreenId pParams)
        {
            Log2.LogCondition(pParentHandler != null, "");
            this.BindContext(pParentHandler);
            // The cast passes this host as a plain Control to AttachScreen.
            return pParentHandler.AttachScreen(pParams, (Control)this);
        }
        
        /// <summary>
        /// Incoming data is ignored; no field changes.
        /// </summary>
        public override void OnData(object pParams)
        {
        }
        
        /// <summary>
        /// The body is empty, so a redraw request changes nothing in this host.
        /// </summary>
        public override void OnRedraw()
        {
        }
        
        /// <summary>
        /// Input events are dropped without any effect on the host's state.
        /// </summary>
        public override void OnEvent(InputEvent pArg1)
        {
        }
        
        /// <summary>
        /// Returns false for every button and snapshot. No command, including those from
        /// StartButton, ChatButton or LeaveButton, is reported as handled by this host.
        /// </summary>
        public override bool OnCommand(Button pCaller, Button.ButtonSnapshot pArgs)
        {
            return false;
        }
        
        /// <summary>
        /// Runs once the window manager is ready. Builds the collection on the manager's default
        /// desktop and returns true only if a collection came back.
        /// </summary>
        public override bool OnHostReady(WindowManager pMWin)
        {
            // Without a manager there is no desktop or layout to build from, so the host reports
            // failure.
            if (pMWin == null)
            {
                Log2.LogStep("No mwin");
                return false;
            }
            else
            {
                // GetDefaultDesktop may return null here; BuildPreGameCollection then calls it
                // again itself and returns null if it is still missing. A window that fails to
                // build does not make the result false, because only the collection is tested.
                if (this.BuildPreGameCollection(pMWin, pMWin.GetDefaultDesktop()) == null)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Adds the PreMpGame collection to a desktop and fills it with the window for the
        /// manager's current layout. Returns the collection, or null when the manager is null, no
        /// desktop is available or AddCollection fails. PreGameCollection mirrors the returned
        /// value.
        /// </summary>
        public WindowWorkspace BuildPreGameCollection(WindowManager pMWin, PopupCollectionManager pDesk)
        {
            // Cleared first, so every early return leaves PreGameCollection null instead of
            // holding an older collection.
            this.PreGameCollection = null;
            if (pMWin == null)
            {
                Log2.LogStep("No mwin");
                return null;
            }
            PopupCollectionManager desk;
            // A desktop passed in is used as given; only a null argument falls back to the
            // manager's default desktop.
            if (pDesk != null)
                desk = pDesk;
            else
            {
                desk = pMWin.GetDefaultDesktop();
                if (desk == null)
                {
                    Log2.LogStep("Could not get default desktop");
                    return null;
                }
            }
            // Each successful call adds a collection named PreMpGame to the chosen desktop.
            WindowWorkspace c = desk.AddCollection("PreMpGame");
            if (c != null)
            {
				bool done = false;
                // The collection receives the manager's layout here. The Create*Window chosen
                // below calls SetLayout on it again with its own value, and that second call comes
                // last.
                c.SetLayout(pMWin.GetLayout());
                // Each test calls GetLayout afresh, and the tests are separate ifs, not else-ifs;
                // done records whether any of them matched. Example: Layout.Desktop matches none
                // of the five tests, so done stays false and the fallback below builds the desktop
                // window.
                if (pMWin.GetLayout() == DisplayProfile.Layout.Standard)
                {
                    this.CreateDesktopWindow(c);
					done = true;
                }
				if (pMWin.GetLayout() == DisplayProfile.Layout.PhonePortrait)
				{
					this.CreatePhonePortraitWindow(c);
					done = true;
				}
				if (pMWin.GetLayout() == DisplayProfile.Layout.PhoneLandscape)
				{
					this.CreatePhoneLandscapeWindow(c);
					done = true;
				}
				if (pMWin.GetLayout() == DisplayProfile.Layout.TabletPortrait)
				{
					this.CreateTabletPortraitWindow(c);
					done = true;
				}
				if (pMWin.GetLayout() == DisplayProfile.Layout.TabletLandscape)
				{
					this.CreateTabletLandscapeWindow(c);
					done = true;
				}
				// The fallback covers any layout outside the five handled ones, such as Desktop,
				// and builds the desktop window for it.
				if (!done)
				{
					this.CreateDesktopWindow(c);
					done = true;
				}
            }
            else
            {
                Log2.LogStep("Could not create collection 'PreMpGame'");
                return null;
            }
            // The collection is stored and returned even when the Create*Window call inside
            // returned null, because that result is not checked.
            this.PreGameCollection = c;
            return c;
        }
        
        /// <summary>
        /// Adds the control set for a layout to an existing window without creating a window. It
        /// dispatches the same way as BuildPreGameCollection but calls the Add*Controls methods, so
        /// the control fields end up pointing at the new set.
        /// </summary>
        public bool ApplyLayout(DisplayProfile.Layout pSize, Window pWin)
        {
            // A null window returns false after the log call, before any control field is touched.
            if (pWin == null)
            {
                Log2.LogNoteF(null);
                return false;
            }
            // done records only that some branch ran, and the fallback sets it in every remaining
            // case. With a non-null window the method therefore returns true, even when an
            // Add*Controls call reports missing controls.
            bool done = false;
            if (pSize == DisplayProfile.Layout.Standard)
            {
                this.AddDesktopControls(pWin);
                done = true;
            }
            if (pSize == DisplayProfile.Layout.PhonePortrait)
            {
                this.AddPhonePortraitControls(pWin);
                done = true;
            }
            if (pSize == DisplayProfile.Layout.PhoneLandscape)
            {
                this.AddPhoneLandscapeControls(pWin);
                done = true;
            }
            if (pSize == DisplayProfile.Layout.TabletPortrait)
            {
                this.AddTabletPortraitControls(pWin);
                done = true;
            }
            if (pSize == DisplayProfile.Layout.TabletLandscape)
            {
                this.AddTabletLandscapeControls(pWin);
                done = true;
            }
            // Layouts outside the five listed, Desktop among them, receive the desktop control
            // set.
            if (!done)
            {
                this.AddDesktopControls(pWin);
                done = true;
            }
            return done;
        }

        /// <summary>
        /// Builds the desktop-sized MainWin in the collection and fills it with the desktop control
        /// set. Returns null only when AddWindow fails.
        /// </summary>
        public Window CreateDesktopWindow(WindowWorkspace pColl)
        {
            this.MainWindow = null;
            // The window is 640 wide, starts at Y 30 and is 450 high, so its bottom sits at 30 +
            // 450 = 480. Every other layout also keeps Y + Height at 480 (50 + 430, 55 + 425, 35 +
            // 445, 40 + 440). This layout alone has a full title (CompactTitle false) and BWW
            // null; the other four set BWW to Chat.
            Window.WindowOptions info = new Window.WindowOptions { X = 0, Y = 30f, Width = 640f, Height = 450f, Anchor = Window.WindowAnchor.Centre, Modal = false, Style = Window.WindowAnchor2.Standard, CompactTitle = false, BWr = true, BWs = "MWIN_TEXBUT_DEFAULT", Font = "Main", TitleTexture = "MWIN_TEXBUT_DEFAULT", ExitTexture = null, Title = "Network Game", TitleButtonTexture = "MWIN_TEXBUT_NONE",
                TitleIcon = null, ExitText = "Exit", BWW = null, ExtraTexture = null, HelpText = null };
            // Sets the collection's layout to Desktop, replacing the value BuildPreGameCollection
            // set before this call.
            pColl.SetLayout(DisplayProfile.Layout.Desktop);
            // MainWindow was nulled above, so a failed AddWindow leaves it null.
            this.MainWindow = pColl.AddWindow("MainWin", info);
            if (this.MainWindow == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }
            // Window text style: black at 0.8 alpha, unit scale, centred, no offset. These four
            // calls repeat in every Create*Window.
            this.MainWindow.SetTextColour(0f, 0f, 0f, 0.8f);
            this.MainWindow.SetTextScale(1f, 1f);
            this.MainWindow.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            this.MainWindow.SetTextOffset(0, 0);
            // A missing control is only logged. The window is still returned and still gets its
            // controller, and any control whose creation failed stays null in its field.
            if (!this.AddDesktopControls(this.MainWindow))
            {
                Log2.LogStep("Could not add buttons to window");
            }
            // The desktop layout passes true for both fit flags; the four phone and tablet layouts
            // pass true and false.
            if (this.Display.Options.FitToScreen)
                this.MainWindow.SetFitToScreen(true, true);
            // Registers this host with the window through SetController, as the last step after
            // all controls exist.
            this.MainWindow.SetController((Control)this);
            return this.MainWindow;
        }

        /// <summary>
        /// Creates the fourteen desktop controls through the window's factory in a fixed order:
        /// frames, list, computer-player row, rules, status and bottom row, chat history. A failed
        /// creation clears done but the rest are still attempted, so the result is false with a
        /// partial set rather than an early stop.
        /// </summary>
        public bool AddDesktopControls(Window pWin)
        {
            // All fourteen references are cleared before building, so a null window or a failed
            // creation never leaves a control from an earlier layout in a field.
            this.PlayersFrame = this.RulesFrame = null;
            this.PlayersList = null;
            this.CompPlayersText = this.CompPlayersField = this.CompPlayersSelect = null;
            this.RulesList = null;
            this.RulesChange = this.StatusLabel = this.StartButton = this.ChatButton = this.LeaveButton = this.ChatFaceButton = null;
            this.ChatHistoryFrame = null;
            if (pWin == null)
            {
                Log2.LogStep("No window");
                return false;
            }

            bool done = true;
            // The left panel spans x 10 to 375 and y 15 to 330 in window coordinates. It holds the
            // player list (15 to 370, 50 to 275) and the computer-player row at y 295.
            this.PlayersFrame = pWin.GetFactory().AddFrame("PlayersFrame", "MWIN_TEXBUT_DEFAULT", " PLAYERS", 10f, 15f, 365f, 315f);
            if (this.PlayersFrame != null)
            {
                this.PlayersFrame.SetFont("Main");
                this.PlayersFrame.SetTextColour(0f, 0f, 0f, 0.74f);
                this.PlayersFrame.SetTextScale(0.9f, 0.9f);
                this.PlayersFrame.SetTextAlign(TextRenderer.HorizontalAlign.None);
                // The frame tint is white at 0.75 alpha, the value used on most frames across the
                // layouts.
                this.PlayersFrame.SetFrameColour(1f, 1f, 1f, 0.75f);
            }
            else
                done = false;

            // The right panel spans x 390 to 630, leaving 15 units after PlayersFrame and 10
            // before the window's 640 edge. Its height of 200 ends it at y 215.
            this.RulesFrame = pWin.GetFactory().AddFrame("RulesFrame", "MWIN_TEXBUT_DEFAULT", " RULES", 390f, 15f, 240f, 200f);
            if (this.RulesFrame != null)
            {
                this.RulesFrame.SetFont("Main");
                this.RulesFrame.SetTextColour(0f, 0f, 0f, 0.74f);
                this.RulesFrame.SetTextScale(0.9f, 0.9f);
                this.RulesFrame.SetTextAlign(TextRenderer.HorizontalAlign.None);
                this.RulesFrame.SetFrameColour(1f, 1f, 1f, 0.75f);
            }
            else
                done = false;

            // The list spans 15 to 370, 5 units inside the frame on each side, and leaves 20 units
            // between its bottom at 275 and the computer-player row.
            this.PlayersList = pWin.GetFactory().AddList("Players", "Back4", 15f, 50f, 355f, 225f);
            if (this.PlayersList != null)
            {
                this.PlayersList.SetFont("Main");
                this.PlayersList.SetTextColour(0f, 0f, 0f, 0.8f);
                this.PlayersList.SetTextScale(1f, 1f);
                this.PlayersList.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;

            // The computer-player row runs from y 295 to 320, inside PlayersFrame's bottom at 330.
            // The label spans 40 to 160, the field 170 to 260 and Select 275 to 320.
            this.CompPlayersText = pWin.GetFactory().AddButton("CompPlayersText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Computer Players:", 40f, 295f, 120f, 25f);
            if (this.CompPlayersText != null)
            {
                this.CompPlayersText.SetFont("Main");
                this.CompPlayersText.SetTextColour(0f, 0f, 0f, 0.8f);
                this.CompPlayersText.SetTextScale(1f, 1f);
                this.CompPlayersText.SetTextAlign(TextRenderer.HorizontalAlign.Right);
            }
            else
                done = false;

            // The field is created with empty text, and nothing in this class writes a value into
            // it.
            this.CompPlayersField = pWin.GetFactory().AddButton("CompPlayers", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 170f, 295f, 90f, 25f);
            if (this.CompPlayersField != null)
            {
                this.CompPlayersField.SetFont("Main");
                this.CompPlayersField.SetTextColour(0f, 0f, 0f, 0.8f);
                this.CompPlayersField.SetTextScale(1f, 1f);
                this.CompPlayersField.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;

            this.CompPlayersSelect = pWin.GetFactory().AddButton("CompPlayersSelect", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Select", 275f, 295f, 45f, 25f);
            if (this.CompPlayersSelect != null)
            {
                this.CompPlayersSelect.SetFont("Main");
                this.CompPlayersSelect.SetTextColour(0f, 0f, 0f, 0.8f);
                this.CompPlayersSelect.SetTextScale(1f, 1f);
                this.CompPlayersSelect.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;

            // The rules box spans 395 to 625 and 45 to 210. That is 5 units inside RulesFrame on
            // the left, right and bottom, with 30 units on top for the caption and RulesChange.
            this.RulesList = pWin.GetFactory().AddDetails("Rules", "Back4", 395f, 45f, 230f, 165f);
            if (this.RulesList != null)
            {
                this.RulesList.SetFont("Main");
                this.RulesList.SetTextColour(0f, 0f, 0f, 0.74f);
                this.RulesList.SetTextScale(0.9f, 0.9f);
                this.RulesList.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;

            // RulesChange spans 565 to 625 and y 18 to 36, in the strip above RulesList's top at
            // 45.
            this.RulesChange = pWin.GetFactory().AddButton("RulesChange", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Change", 565f, 18f, 60f, 18f);
            if (this.RulesChange != null)
            {
                this.RulesChange.SetFont("Main");
                this.RulesChange.SetTextColour(0f, 0f, 0f, 0.74f);
                this.RulesChange.SetTextScale(0.9f, 0.9f);
                this.RulesChange.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;
            /* the bottom controls */
            this.StatusLabel = pWin.GetFactory().AddButton("Status", Button.ButtonKind.Space, "HorzLine", "Ok", 120f, 355f, 400f, 30f);
            // StatusLabel spans x 120 to 520, centred on 320 (half of 640), at y 355 to 385,
            // between the panels and the bottom row.
            if (this.StatusLabel != null)
            {
                this.StatusLabel.SetFont("Main");
                this.StatusLabel.SetTextColour(1f, 1f, 1f, 0.82f);
                this.StatusLabel.SetTextScale(0.8f, 0.8f);
                this.StatusLabel.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;

            // Start Game spans 235 to 435 at y 408 to 440, which ends 10 units above the window
            // height of 450.
            this.StartButton = pWin.GetFactory().AddButton("Start", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Start Game", 235f, 408f, 200f, 32f);
            if (this.StartButton != null)
            {
                this.StartButton.SetFont("Main");
                this.StartButton.SetTextColour(0f, 0f, 0f, 0.8f);
                this.StartButton.SetTextScale(1f, 1f);
                this.StartButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;

            // Chat (10 to 70) and ChatFace (75 to 100) share the left end of the bottom row; Leave
            // takes 540 to 630 on the right.
            this.ChatButton = pWin.GetFactory().AddButton("Chat", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Chat", 10f, 412f, 60f, 25f);
            if (this.ChatButton != null)
            {
                this.ChatButton.SetFont("Main");
                this.ChatButton.SetTextColour(0f, 0f, 0f, 0.8f);
                this.ChatButton.SetTextScale(1f, 1f);
                this.ChatButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;

            this.LeaveButton = pWin.GetFactory().AddButton("Leave", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Leave", 540f, 412f, 90f, 25f);
            if (this.LeaveButton != null)
            {
                this.LeaveButton.SetFont("Main");
                this.LeaveButton.SetTextColour(0f, 0f, 0f, 0.8f);
                this.LeaveButton.SetTextScale(1f, 1f);
                this.LeaveButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;

            this.ChatFaceButton = pWin.GetFactory().AddButton("ChatFace", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "", 75f, 412f, 25f, 25f);
            if (this.ChatFaceButton != null)
            {
                // ChatFace has no caption. SetStandardOverlay puts the Face overlay on it before
                // the text styling, as in every layout.
                this.ChatFaceButton.SetStandardOverlay(Renderer.StdOverlay.Face);
                this.ChatFaceButton.SetFont("Main");
                this.ChatFaceButton.SetTextColour(0f, 0f, 0f, 0.8f);
                this.ChatFaceButton.SetTextScale(1f, 1f);
                this.ChatFaceButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;

            // The chat history panel sits under RulesFrame at x 390 to 630 and y 220 to 330, so
            // its bottom lines up with PlayersFrame's at 330.
            this.ChatHistoryFrame = pWin.GetFactory().AddFrame("ChatHistoryFrame", "MWIN_TEXBUT_DEFAULT", "CHAT HISTORY PLACEHOLDER", 390f, 220f, 240f, 110f);
            if (this.ChatHistoryFrame != null)
            {
                this.ChatHistoryFrame.SetFont("Main");
                this.ChatHistoryFrame.SetTextColour(0f, 0f, 0f, 0.74f);
                this.ChatHistoryFrame.SetTextScale(0.9f, 0.9f);
                this.ChatHistoryFrame.SetTextAlign(TextRenderer.HorizontalAlign.None);
                this.ChatHistoryFrame.SetFrameColour(1f, 1f, 1f, 0.75f);
            }
            else
                done = false;

            // One summary log covers any number of failed controls; individual failures are not
            // reported on their own.
            if (!done)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }
            return true;
        }

        /// <summary>
        /// The phone portrait window starts at Y 50, is 430 high and has a compact title and BWW
        /// Chat. The steps are otherwise the same as in CreateDesktopWindow.
        /// </summary>
        public Window CreatePhonePortraitWindow(WindowWorkspace pColl)
        {
            this.MainWindow = null;
            Window.WindowOptions info = new Window.WindowOptions { X = 0, Y = 50f, Width = 640f, Height = 430f, Anchor = Window.WindowAnchor.Centre, Modal = false, 
                Style = Window.WindowAnchor2.Standard, CompactTitle = true, BWr = true, BWs = "MWIN_TEXBUT_DEFAULT", Font = "Main", TitleTexture = "MWIN_TEXBUT_DEFAULT", ExitTexture = null, Title = "Network Game", TitleButtonTexture = "MWIN_TEXBUT_NONE",
                TitleIcon = null, ExitText = "Exit", BWW = "Chat", ExtraTexture = null, HelpText = null };
            // Overrides the layout BuildPreGameCollection set with PhonePortrait.
            pColl.SetLayout(DisplayProfile.Layout.PhonePortrait);
            this.MainWindow = pColl.AddWindow("MainWin", info);
            if (this.MainWindow == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }
            this.MainWindow.SetTextColour(0f, 0f, 0f, 0.8f);
            this.MainWindow.SetTextScale(1f, 1f);
            this.MainWindow.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            this.MainWindow.SetTextOffset(0, 0);
            // As on the desktop, missing controls are logged and the window is still returned with
            // its controller set.
            if (!this.AddPhonePortraitControls(this.MainWindow))
            {
                Log2.LogStep("Could not add buttons to window");
            }
            // The second fit flag is false here, as in the other three non-desktop layouts.
            if (this.Display.Options.FitToScreen)
                this.MainWindow.SetFitToScreen(true, false);
            this.MainWindow.SetController((Control)this);
            return this.MainWindow;
        }

        /// <summary>
        /// The portrait arrangement stretches the player panel across the full width, places chat
        /// history and rules side by side beneath it, and puts the status strip and button row at
        /// the bottom.
        /// </summary>
        public bool AddPhonePortraitControls(Window pWin)
        {
            this.PlayersFrame = this.RulesFrame = null;
            this.PlayersList = null;
            this.CompPlayersText = this.CompPlayersField = this.CompPlayersSelect = null;
            this.RulesList = null;
            this.RulesChange = this.StatusLabel = this.StartButton = this.ChatButton = this.LeaveButton = this.ChatFaceButton = null;
            this.ChatHistoryFrame = null;
            if (pWin == null)
            {
                Log2.LogStep("No window");
                return false;
            }

            bool done = true;
            // The players panel spans 15 to 625 and 5 to 200, with a blank caption and the Back2
            // texture. The list inside takes 20 to 615 and 10 to 150.
            this.PlayersFrame = pWin.GetFactory().AddFrame("PlayersFrame", "Back2", " ", 15f, 5f, 610f, 195f);
            if (this.PlayersFrame != null)
            {
                this.PlayersFrame.SetFont("Main");
                this.PlayersFrame.SetTextColour(0f, 0f, 0f, 0.74f);
                this.PlayersFrame.SetTextScale(0.8f, 0.8f);
                this.PlayersFrame.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                this.PlayersFrame.SetFrameColour(1f, 1f, 1f, 0.75f);
            }
            else
                done = false;

            // RulesFrame (260 to 630, 210 to 340) gets no SetFrameColour call in this layout,
            // unlike the desktop and tablet layouts.
            this.RulesFrame = pWin.GetFactory().AddFrame("RulesFrame", "Back2", " Rules", 260f, 210f, 370f, 130f);
            if (this.RulesFrame != null)
            {
                this.RulesFrame.SetFont("Main");
                this.RulesFrame.SetTextColour(0f, 0f, 0f, 0.74f);
                this.RulesFrame.SetTextScale(0.8f, 0.8f);
                this.RulesFrame.SetTextAlign(TextRenderer.HorizontalAlign.None);
            }
            else
                done = false;

            this.PlayersList = pWin.GetFactory().AddList("Players", "MWIN_TEXBUT_DEFAULT", 20f, 10f, 595f, 140f);
            if (this.PlayersList != null)
            {
                this.PlayersList.SetFont("Main");
                this.PlayersList.SetTextColour(0f, 0f, 0f, 0.74f);
                this.PlayersList.SetTextScale(0.9f, 0.9f);
                this.PlayersList.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;

            // The computer-player row runs from y 155 to 195, just inside the panel's bottom at
            // 200. The label spans 20 to 310 and the field 305 to 475, so the two overlap by 5
            // units; Select spans 490 to 620.
            this.CompPlayersText = pWin.GetFactory().AddButton("CompPlayersText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Computer Players:", 20f, 155f, 290f, 40f);
            if (this.CompPlayersText != null)
            {
                this.CompPlayersText.SetFont("Main");
                this.CompPlayersText.SetTextColour(0f, 0f, 0f, 0.74f);
                this.CompPlayersText.SetTextScale(0.9f, 0.9f);
                this.CompPlayersText.SetTextAlign(TextRenderer.HorizontalAlign.Right);
            }
            else
                done = false;

            this.CompPlayersField = pWin.GetFactory().AddButton("CompPlayers", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 305f, 155f, 170f, 40f);
            if (this.CompPlayersField != null)
            {
                this.CompPlayersField.SetFont("Main");
                this.CompPlayersField.SetTextColour(0f, 0f, 0f, 0.74f);
                this.CompPlayersField.SetTextScale(0.9f, 0.9f);
                this.CompPlayersField.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;

            this.CompPlayersSelect = pWin.GetFactory().AddButton("CompPlayersSelect", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Select", 490f, 155f, 130f, 40f);
            if (this.CompPlayersSelect != null)
            {
                this.CompPlayersSelect.SetFont("Main");
                this.CompPlayersSelect.SetTextColour(0f, 0f, 0f, 0.74f);
                this.CompPlayersSelect.SetTextScale(0.9f, 0.9f);
                this.CompPlayersSelect.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;
            
            // The rules box spans 270 to 625 and 240 to 335, below RulesChange, which ends at y
            // 235.
            this.RulesList = pWin.GetFactory().AddDetails("Rules", "MWIN_TEXBUT_NONE", 270f, 240f, 355f, 95f);
            if (this.RulesList != null)
            {
                this.RulesList.SetFont("Main");
                this.RulesList.SetTextColour(0f, 0f, 0f, 0.74f);
                this.RulesList.SetTextScale(0.8f, 0.8f);
                this.RulesList.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;

            this.RulesChange = pWin.GetFactory().AddButton("RulesChange", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Change", 490f, 210f, 135f, 25f);
            if (this.RulesChange != null)
            {
                this.RulesChange.SetFont("Main");
                this.RulesChange.SetTextColour(0f, 0f, 0f, 0.74f);
                this.RulesChange.SetTextScale(0.9f, 0.9f);
                this.RulesChange.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;
            /* the bottom controls */
            this.StatusLabel = pWin.GetFactory().AddButton("Status", Button.ButtonKind.Space, "HorzLine", "Ok", 12.5f, 350f, 615f, 25f);
            // The status strip spans 12.5 to 627.5 at y 350 to 375. The half-unit start centres
            // its 615 width on 320.
            if (this.StatusLabel != null)
            {
                this.StatusLabel.SetFont("Main");
                this.StatusLabel.SetTextColour(1f, 1f, 1f, 0.82f);
                this.StatusLabel.SetTextScale(0.8f, 0.8f);
                this.StatusLabel.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;

            this.StartButton = pWin.GetFactory().AddButton("Start", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Start", 215f, 380f, 210f, 45f);
            if (this.StartButton != null)
            {
                // Start is captioned Start instead of Start Game here and shrinks to fit. It spans
                // 215 to 425, centred on 320, at y 380 to 425, within the 430 height.
                this.StartButton.SetShrinkToFit(true);
                this.StartButton.SetFont("Main");
                this.StartButton.SetTextColour(0f, 0f, 0f, 0.8f);
                this.StartButton.SetTextScale(1f, 1f);
                this.StartButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;

            // The bottom row runs left to right: Chat 15 to 105, ChatFace 115 to 170, Start, then
            // Leave 470 to 625.
            this.ChatButton = pWin.GetFactory().AddButton("Chat", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Chat", 15f, 380f, 90f, 45f);
            if (this.ChatButton != null)
            {
                this.ChatButton.SetFont("Main");
                this.ChatButton.SetTextColour(0f, 0f, 0f, 0.8f);
                this.ChatButton.SetTextScale(1f, 1f);
                this.ChatButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;

            this.LeaveButton = pWin.GetFactory().AddButton("Leave", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Leave", 470f, 380f, 155f, 45f);
            if (this.LeaveButton != null)
            {
                this.LeaveButton.SetFont("Main");
                this.LeaveButton.SetTextColour(0f, 0f, 0f, 0.8f);
                this.LeaveButton.SetTextScale(1f, 1f);
                this.LeaveButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;

            this.ChatFaceButton = pWin.GetFactory().AddButton("ChatFace", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "", 115f, 380f, 55f, 45f);
            if (this.ChatFaceButton != null)
            {
                this.ChatFaceButton.SetStandardOverlay(Renderer.StdOverlay.Face);
                this.ChatFaceButton.SetFont("Main");
                this.ChatFaceButton.SetTextColour(0f, 0f, 0f, 0.8f);
                this.ChatFaceButton.SetTextScale(1f, 1f);
                this.ChatFaceButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;

            // Chat history sits left of RulesFrame at x 15 to 245 and shares its y range of 210 to
            // 340. It leaves a 15-unit gap before RulesFrame starts at 260.
            this.ChatHistoryFrame = pWin.GetFactory().AddFrame("ChatHistoryFrame", "MWIN_TEXBUT_DEFAULT", "CHAT HISTORY PLACEHOLDER", 15f, 210f, 230f, 130f);
            if (this.ChatHistoryFrame != null)
            {
                this.ChatHistoryFrame.SetFont("Main");
                this.ChatHistoryFrame.SetTextColour(0f, 0f, 0f, 0.74f);
                this.ChatHistoryFrame.SetTextScale(0.8f, 0.8f);
                this.ChatHistoryFrame.SetTextAlign(TextRenderer.HorizontalAlign.None);
                this.ChatHistoryFrame.SetFrameColour(1f, 1f, 1f, 0.75f);
            }
            else
                done = false;

            if (!done)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }
            return true;
        }

        /// <summary>
        /// The phone landscape window starts at Y 55, is 425 high and has a compact title and BWW
        /// Chat.
        /// </summary>
        public Window CreatePhoneLandscapeWindow(WindowWorkspace pColl)
        {
            this.MainWindow = null;
            Window.WindowOptions info = new Window.WindowOptions { X = 0, Y = 55f, Width = 640f, Height = 425f, Anchor = Window.WindowAnchor.Centre, Modal = false,
                Style = Window.WindowAnchor2.Standard, CompactTitle = true, BWr = true, BWs = "MWIN_TEXBUT_DEFAULT", Font = "Main", TitleTexture = "MWIN_TEXBUT_DEFAULT", ExitTexture = null, Title = "Network Game", TitleButtonTexture = "MWIN_TEXBUT_NONE",
                TitleIcon = null, ExitText = "Exit", BWW = "Chat", ExtraTexture = null, HelpText = null };
            pColl.SetLayout(DisplayProfile.Layout.PhoneLandscape);
            this.MainWindow = pColl.AddWindow("MainWin", info);
            if (this.MainWindow == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }
            this.MainWindow.SetTextColour(0f, 0f, 0f, 0.8f);
            this.MainWindow.SetTextScale(1f, 1f);
            this.MainWindow.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            this.MainWindow.SetTextOffset(0, 0);
            if (!this.AddPhoneLandscapeControls(this.MainWindow))
            {
                Log2.LogStep("Could not add buttons to window");
            }
            if (this.Display.Options.FitToScreen)
                this.MainWindow.SetFitToScreen(true, false);
            this.MainWindow.SetController((Control)this);
            return this.MainWindow;
        }
        
        /// <summary>
        /// The landscape arrangement uses two columns, players on the left and rules above chat
        /// history on the right, with the status strip and buttons across the bottom.
        /// </summary>
        public bool AddPhoneLandscapeControls(Window pWin)
        {
            this.PlayersFrame = this.RulesFrame = null;
            this.PlayersList = null;
            this.CompPlayersText = this.CompPlayersField = this.CompPlayersSelect = null;
            this.RulesList = null;
            this.RulesChange = this.StatusLabel = this.StartButton = this.ChatButton = this.LeaveButton = this.ChatFaceButton = null;
            this.ChatHistoryFrame = null;
            if (pWin == null)
            {
                Log2.LogStep("No window");
                return false;
            }

            bool done = true;
            // The left column panel spans 5 to 345 and 5 to 325. The list inside spans 10 to 340
            // and 10 to 255.
            this.PlayersFrame = pWin.GetFactory().AddFrame("PlayersFrame", "Back2", " ", 5f, 5f, 340f, 320f);
            if (this.PlayersFrame != null)
            {
                this.PlayersFrame.SetFont("Main");
                this.PlayersFrame.SetTextColour(0f, 0f, 0f, 0.74f);
                this.PlayersFrame.SetTextScale(0.8f, 0.8f);
                this.PlayersFrame.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                this.PlayersFrame.SetFrameColour(1f, 1f, 1f, 0.75f);
            }
            else
                done = false;

            // The rules panel spans 355 to 635 and 5 to 160. Its caption has no leading space and
            // it gets no frame tint.
            this.RulesFrame = pWin.GetFactory().AddFrame("RulesFrame", "Back2", "Rules", 355f, 5f, 280f, 155f);
            if (this.RulesFrame != null)
            {
                this.RulesFrame.SetFont("Main");
                this.RulesFrame.SetTextColour(0f, 0f, 0f, 0.74f);
                this.RulesFrame.SetTextScale(0.8f, 0.8f);
                this.RulesFrame.SetTextAlign(TextRenderer.HorizontalAlign.None);
            }
            else
                done = false;

            this.PlayersList = pWin.GetFactory().AddList("Players", "MWIN_TEXBUT_DEFAULT", 10f, 10f, 330f, 245f);
            if (this.PlayersList != null)
            {
                this.PlayersList.SetFont("Main");
                this.PlayersList.SetTextColour(0f, 0f, 0f, 0.74f);
                this.PlayersList.SetTextScale(0.9f, 0.9f);
                this.PlayersList.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;

            this.CompPlayersText = pWin.GetFactory().AddButton("CompPlayersText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Computer Players:", 10f, 265f, 150f, 50f);
            if (this.CompPlayersText != null)
            {
                // All three computer-player controls shrink to fit in this layout. The row runs
                // from y 265 to 315, with the label at 10 to 160, the field at 165 to 260 and
                // Select at 270 to 335.
                this.CompPlayersText.SetShrinkToFit(true);
                this.CompPlayersText.SetFont("Main");
                this.CompPlayersText.SetTextColour(0f, 0f, 0f, 0.74f);
                this.CompPlayersText.SetTextScale(0.9f, 0.9f);
                this.CompPlayersText.SetTextAlign(TextRenderer.HorizontalAlign.Right);
            }
            else
                done = false;

            this.CompPlayersField = pWin.GetFactory().AddButton("CompPlayers", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 165f, 265f, 95f, 50f);
            if (this.CompPlayersField != null)
            {
                this.CompPlayersField.SetShrinkToFit(true);
                this.CompPlayersField.SetFont("Main");
                this.CompPlayersField.SetTextColour(0f, 0f, 0f, 0.74f);
                this.CompPlayersField.SetTextScale(0.9f, 0.9f);
                this.CompPlayersField.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;

            this.CompPlayersSelect = pWin.GetFactory().AddButton("CompPlayersSelect", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Select", 270f, 265f, 65f, 50f);
            if (this.CompPlayersSelect != null)
            {
                this.CompPlayersSelect.SetShrinkToFit(true);
                this.CompPlayersSelect.SetFont("Main");
                this.CompPlayersSelect.SetTextColour(0f, 0f, 0f, 0.74f);
                this.CompPlayersSelect.SetTextScale(0.9f, 0.9f);
                this.CompPlayersSelect.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;
            
            // The rules box spans 360 to 630 and 55 to 155, below RulesChange, which covers 540 to
            // 635 and 5 to 45.
            this.RulesList = pWin.GetFactory().AddDetails("Rules", "MWIN_TEXBUT_NONE", 360f, 55f, 270f, 100f);
            if (this.RulesList != null)
            {
                this.RulesList.SetFont("Main");
                this.RulesList.SetTextColour(0f, 0f, 0f, 0.74f);
                this.RulesList.SetTextScale(0.8f, 0.8f);
                this.RulesList.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;

            this.RulesChange = pWin.GetFactory().AddButton("RulesChange", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Change", 540f, 5f, 95f, 40f);
            if (this.RulesChange != null)
            {
                this.RulesChange.SetFont("Main");
                this.RulesChange.SetTextColour(0f, 0f, 0f, 0.74f);
                this.RulesChange.SetTextScale(0.9f, 0.9f);
                this.RulesChange.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;
            /* the bottom controls */
            this.StatusLabel = pWin.GetFactory().AddButton("Status", Button.ButtonKind.Space, "HorzLine", "Ok", 10f, 332f, 620f, 29f);
            // The status strip spans 10 to 630 and y 332 to 361, between the columns' bottom at
            // 325 and the buttons at 370.
            if (this.StatusLabel != null)
            {
                this.StatusLabel.SetFont("Main");
                this.StatusLabel.SetTextColour(1f, 1f, 1f, 0.82f);
                this.StatusLabel.SetTextScale(0.8f, 0.8f);
                this.StatusLabel.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;

            this.StartButton = pWin.GetFactory().AddButton("Start", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Start Game", 230f, 370f, 180f, 50f);
            if (this.StartButton != null)
            {
                // Start Game spans 230 to 410, centred on 320, at y 370 to 420, leaving 5 units of
                // the 425 height.
                this.StartButton.SetShrinkToFit(true);
                this.StartButton.SetFont("Main");
                this.StartButton.SetTextColour(0f, 0f, 0f, 0.8f);
                this.StartButton.SetTextScale(1f, 1f);
                this.StartButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;

            // The bottom row holds Chat at 10 to 95, ChatFace at 105 to 150, Start in the centre
            // and Leave at 490 to 630.
            this.ChatButton = pWin.GetFactory().AddButton("Chat", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Chat", 10f, 370f, 85f, 50f);
            if (this.ChatButton != null)
            {
                this.ChatButton.SetFont("Main");
                this.ChatButton.SetTextColour(0f, 0f, 0f, 0.8f);
                this.ChatButton.SetTextScale(1f, 1f);
                this.ChatButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;

            this.LeaveButton = pWin.GetFactory().AddButton("Leave", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Leave", 490f, 370f, 140f, 50f);
            if (this.LeaveButton != null)
            {
                this.LeaveButton.SetFont("Main");
                this.LeaveButton.SetTextColour(0f, 0f, 0f, 0.8f);
                this.LeaveButton.SetTextScale(1f, 1f);
                this.LeaveButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;

            this.ChatFaceButton = pWin.GetFactory().AddButton("ChatFace", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "", 105f, 370f, 45f, 50f);
            if (this.ChatFaceButton != null)
            {
                this.ChatFaceButton.SetStandardOverlay(Renderer.StdOverlay.Face);
                this.ChatFaceButton.SetFont("Main");
                this.ChatFaceButton.SetTextColour(0f, 0f, 0f, 0.8f);
                this.ChatFaceButton.SetTextScale(1f, 1f);
                this.ChatFaceButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;

            // Chat history spans 355 to 635 and 170 to 325, so it ends level with PlayersFrame at
            // 325.
            this.ChatHistoryFrame = pWin.GetFactory().AddFrame("ChatHistoryFrame", "MWIN_TEXBUT_DEFAULT", "CHAT HISTORY PLACEHOLDER", 355f, 170f, 280f, 155f);
            if (this.ChatHistoryFrame != null)
            {
                this.ChatHistoryFrame.SetFont("Main");
                this.ChatHistoryFrame.SetTextColour(0f, 0f, 0f, 0.74f);
                this.ChatHistoryFrame.SetTextScale(0.8f, 0.8f);
                this.ChatHistoryFrame.SetTextAlign(TextRenderer.HorizontalAlign.None);
                // The frame tint alpha is 0.65 here, against 0.75 on the other tinted frames.
                this.ChatHistoryFrame.SetFrameColour(1f, 1f, 1f, 0.65f);
            }
            else
                done = false;

            if (!done)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }
            return true;
        }

        /// <summary>
        /// The tablet portrait window starts at Y 35, is 445 high and has a compact title and BWW
        /// Chat.
        /// </summary>
        public Window CreateTabletPortraitWindow(WindowWorkspace pColl)
        {
            this.MainWindow = null;
            Window.WindowOptions info = new Window.WindowOptions { X = 0, Y = 35f, Width = 640f, Height = 445f, Anchor = Window.WindowAnchor.Centre, Modal = false, 
                Style = Window.WindowAnchor2.Standard, CompactTitle = true, BWr = true, BWs = "MWIN_TEXBUT_DEFAULT", Font = "Main", TitleTexture = "MWIN_TEXBUT_DEFAULT", ExitTexture = null, Title = "Network Game", TitleButtonTexture = "MWIN_TEXBUT_NONE",
                TitleIcon = null, ExitText = "Exit", BWW = "Chat", ExtraTexture = null, HelpText = null };
            pColl.SetLayout(DisplayProfile.Layout.TabletPortrait);
            this.MainWindow = pColl.AddWindow("MainWin", info);
            if (this.MainWindow == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }
            this.MainWindow.SetTextColour(0f, 0f, 0f, 0.8f);
            this.MainWindow.SetTextScale(1f, 1f);
            this.MainWindow.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            this.MainWindow.SetTextOffset(0, 0);
            if (!this.AddTabletPortraitControls(this.MainWindow))
            {
                Log2.LogStep("Could not add buttons to window");
            }
            if (this.Display.Options.FitToScreen)
                this.MainWindow.SetFitToScreen(true, false);
            this.MainWindow.SetController((Control)this);
            return this.MainWindow;
        }

        /// <summary>
        /// Tablet portrait follows the phone portrait arrangement, using the Back1 texture and
        /// larger text on the players panel.
        /// </summary>
        public bool AddTabletPortraitControls(Window pWin)
        {
            this.PlayersFrame = this.RulesFrame = null;
            this.PlayersList = null;
            this.CompPlayersText = this.CompPlayersField = this.CompPlayersSelect = null;
            this.RulesList = null;
            this.RulesChange = this.StatusLabel = this.StartButton = this.ChatButton = this.LeaveButton = this.ChatFaceButton = null;
            this.ChatHistoryFrame = null;
            if (pWin == null)
            {
                Log2.LogStep("No window");
                return false;
            }
            
            bool done = true;
            this.PlayersFrame = pWin.GetFactory().AddFrame("PlayersFrame", "Back1", " ", 10f, 5f, 620f, 215f);
            if (this.PlayersFrame != null)
            {
                this.PlayersFrame.SetFont("Main");
                // The players panel spans 10 to 630 and 5 to 220. Its text is black at 0.8 alpha
                // and scale 1, not the 0.74 alpha used on the other frames.
                this.PlayersFrame.SetTextColour(0f, 0f, 0f, 0.8f);
                this.PlayersFrame.SetTextScale(1f, 1f);
                this.PlayersFrame.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                this.PlayersFrame.SetFrameColour(1f, 1f, 1f, 0.75f);
            }
            else
                done = false;

            this.RulesFrame = pWin.GetFactory().AddFrame("RulesFrame", "Back1", " Rules", 275f, 230f, 355f, 145f);
            if (this.RulesFrame != null)
            {
                this.RulesFrame.SetFont("Main");
                this.RulesFrame.SetTextColour(0f, 0f, 0f, 0.74f);
                this.RulesFrame.SetTextScale(0.8f, 0.8f);
                this.RulesFrame.SetTextAlign(TextRenderer.HorizontalAlign.None);
                this.RulesFrame.SetFrameColour(1f, 1f, 1f, 0.75f);
            }
            else
                done = false;

            // The list spans 22.5 to 617.5 and 10 to 175. The half-unit start centres its 595
            // width on 320.
            this.PlayersList = pWin.GetFactory().AddList("Players", "MWIN_TEXBUT_DEFAULT", 22.5f, 10f, 595f, 165f);
            if (this.PlayersList != null)
            {
                this.PlayersList.SetFont("Main");
                this.PlayersList.SetTextColour(0f, 0f, 0f, 0.8f);
                this.PlayersList.SetTextScale(1f, 1f);
                this.PlayersList.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;

            this.CompPlayersText = pWin.GetFactory().AddButton("CompPlayersText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Computer Players:", 115f, 182f, 195f, 30f);
            if (this.CompPlayersText != null)
            {
                // The row runs from y 182 to 212, inside the panel's bottom at 220. The label
                // spans 115 to 310, the field 310 to 455 starting where the label ends, and Select
                // 475 to 555. All three shrink to fit.
                this.CompPlayersText.SetShrinkToFit(true);
                this.CompPlayersText.SetFont("Main");
                this.CompPlayersText.SetTextColour(0f, 0f, 0f, 0.8f);
                this.CompPlayersText.SetTextScale(1f, 1f);
                this.CompPlayersText.SetTextAlign(TextRenderer.HorizontalAlign.Right);
            }
            else
                done = false;

            this.CompPlayersField = pWin.GetFactory().AddButton("CompPlayers", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 310f, 182f, 145f, 30f);
            if (this.CompPlayersField != null)
            {
                this.CompPlayersField.SetShrinkToFit(true);
                this.CompPlayersField.SetFont("Main");
                this.CompPlayersField.SetTextColour(0f, 0f, 0f, 0.8f);
                this.CompPlayersField.SetTextScale(1f, 1f);
                this.CompPlayersField.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;

            this.CompPlayersSelect = pWin.GetFactory().AddButton("CompPlayersSelect", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Select", 475f, 182f, 80f, 30f);
            if (this.CompPlayersSelect != null)
            {
                this.CompPlayersSelect.SetShrinkToFit(true);
                this.CompPlayersSelect.SetFont("Main");
                this.CompPlayersSelect.SetTextColour(0f, 0f, 0f, 0.8f);
                this.CompPlayersSelect.SetTextScale(1f, 1f);
                this.CompPlayersSelect.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;
            
            // The rules box spans 285 to 620 and 260 to 370, inside RulesFrame (275 to 630, 230 to
            // 375). RulesChange sits above it at 232 to 252.
            this.RulesList = pWin.GetFactory().AddDetails("Rules", "MWIN_TEXBUT_NONE", 285f, 260f, 335f, 110f);
            if (this.RulesList != null)
            {
                this.RulesList.SetFont("Main");
                this.RulesList.SetTextColour(0f, 0f, 0f, 0.74f);
                this.RulesList.SetTextScale(0.8f, 0.8f);
                this.RulesList.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;

            this.RulesChange = pWin.GetFactory().AddButton("RulesChange", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Change", 520f, 232f, 110f, 20f);
            if (this.RulesChange != null)
            {
                this.RulesChange.SetFont("Main");
                this.RulesChange.SetTextColour(0f, 0f, 0f, 0.74f);
                this.RulesChange.SetTextScale(0.9f, 0.9f);
                this.RulesChange.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;
            /* the bottom controls */
            this.StatusLabel = pWin.GetFactory().AddButton("Status", Button.ButtonKind.Space, "HorzLine", "Ok", 10f, 381f, 620f, 20f);
            // The status strip spans 10 to 630 at y 381 to 401. At 20 units it is the thinnest of
            // the five layouts.
            if (this.StatusLabel != null)
            {
                this.StatusLabel.SetFont("Main");
                this.StatusLabel.SetTextColour(1f, 1f, 1f, 0.82f);
                this.StatusLabel.SetTextScale(0.8f, 0.8f);
                this.StatusLabel.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;

            this.StartButton = pWin.GetFactory().AddButton("Start", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Start Game", 220f, 408f, 200f, 30f);
            if (this.StartButton != null)
            {
                // Start Game spans 220 to 420, centred on 320, at y 408 to 438 within the 445
                // height, and shrinks to fit.
                this.StartButton.SetShrinkToFit(true);
                this.StartButton.SetFont("Main");
                this.StartButton.SetTextColour(0f, 0f, 0f, 0.8f);
                this.StartButton.SetTextScale(1f, 1f);
                this.StartButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;

            // The bottom row holds Chat at 10 to 95, ChatFace at 105 to 150 and Leave at 490 to
            // 630, the same x spans as phone landscape.
            this.ChatButton = pWin.GetFactory().AddButton("Chat", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Chat", 10f, 408f, 85f, 30f);
            if (this.ChatButton != null)
            {
                this.ChatButton.SetFont("Main");
                this.ChatButton.SetTextColour(0f, 0f, 0f, 0.8f);
                this.ChatButton.SetTextScale(1f, 1f);
                this.ChatButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;

            this.LeaveButton = pWin.GetFactory().AddButton("Leave", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Leave", 490f, 408f, 140f, 30f);
            if (this.LeaveButton != null)
            {
                this.LeaveButton.SetFont("Main");
                this.LeaveButton.SetTextColour(0f, 0f, 0f, 0.8f);
                this.LeaveButton.SetTextScale(1f, 1f);
                this.LeaveButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;

            this.ChatFaceButton = pWin.GetFactory().AddButton("ChatFace", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "", 105f, 408f, 45f, 30f);
            if (this.ChatFaceButton != null)
            {
                this.ChatFaceButton.SetStandardOverlay(Renderer.StdOverlay.Face);
                this.ChatFaceButton.SetFont("Main");
                this.ChatFaceButton.SetTextColour(0f, 0f, 0f, 0.8f);
                this.ChatFaceButton.SetTextScale(1f, 1f);
                this.ChatFaceButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;

            // Chat history spans 10 to 265 and 230 to 375, matching RulesFrame's y range. It
            // leaves a 10-unit gap before RulesFrame starts at 275.
            this.ChatHistoryFrame = pWin.GetFactory().AddFrame("ChatHistoryFrame", "MWIN_TEXBUT_DEFAULT", "CHAT HISTORY PLACEHOLDER", 10f, 230f, 255f, 145f);
            if (this.ChatHistoryFrame != null)
            {
                this.ChatHistoryFrame.SetFont("Main");
                this.ChatHistoryFrame.SetTextColour(0f, 0f, 0f, 0.74f);
                this.ChatHistoryFrame.SetTextScale(0.8f, 0.8f);
                this.ChatHistoryFrame.SetTextAlign(TextRenderer.HorizontalAlign.None);
                this.ChatHistoryFrame.SetFrameColour(1f, 1f, 1f, 0.75f);
            }
            else
                done = false;

            if (!done)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }
            return true;
        }

        /// <summary>
        /// The tablet landscape window starts at Y 40, is 440 high and has a compact title and BWW
        /// Chat.
        /// </summary>
        public Window CreateTabletLandscapeWindow(WindowWorkspace pColl)
        {
            this.MainWindow = null;
            Window.WindowOptions info = new Window.WindowOptions { X = 0, Y = 40f, Width = 640f, Height = 440f, Anchor = Window.WindowAnchor.Centre, Modal = false, 
                Style = Window.WindowAnchor2.Standard, CompactTitle = true, BWr = true, BWs = "MWIN_TEXBUT_DEFAULT", Font = "Main", TitleTexture = "MWIN_TEXBUT_DEFAULT", ExitTexture = null, Title = "Network Game", TitleButtonTexture = "MWIN_TEXBUT_NONE",
                TitleIcon = null, ExitText = "Exit", BWW = "Chat", ExtraTexture = null, HelpText = null };
            pColl.SetLayout(DisplayProfile.Layout.TabletLandscape);
            this.MainWindow = pColl.AddWindow("MainWin", info);
            if (this.MainWindow == null)
            {
                Log2.LogStep("Could not add window");
                return null;
            }
            this.MainWindow.SetTextColour(0f, 0f, 0f, 0.8f);
            this.MainWindow.SetTextScale(1f, 1f);
            this.MainWindow.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            this.MainWindow.SetTextOffset(0, 0);
            if (!this.AddTabletLandscapeControls(this.MainWindow))
            {
                Log2.LogStep("Could not add buttons to window");
            }
            if (this.Display.Options.FitToScreen)
                this.MainWindow.SetFitToScreen(true, false);
            this.MainWindow.SetController((Control)this);
            return this.MainWindow;
        }
        
        /// <summary>
        /// Tablet landscape uses the two-column arrangement of phone landscape, with the Back1
        /// texture, a Players caption and wider margins.
        /// </summary>
        public bool AddTabletLandscapeControls(Window pWin)
        {
            this.PlayersFrame = this.RulesFrame = null;
            this.PlayersList = null;
            this.CompPlayersText = this.CompPlayersField = this.CompPlayersSelect = null;
            this.RulesList = null;
            this.RulesChange = this.StatusLabel = this.StartButton = this.ChatButton = this.LeaveButton = this.ChatFaceButton = null;
            this.ChatHistoryFrame = null;
            if (pWin == null)
            {
                Log2.LogStep("No window");
                return false;
            }
            
            bool done = true;
            // The players panel spans 10 to 350 and 10 to 340 and is captioned Players. The list
            // inside starts at y 45, below the caption, and ends at 290.
            this.PlayersFrame = pWin.GetFactory().AddFrame("PlayersFrame", "Back1", "Players", 10f, 10f, 340f, 330f);
            if (this.PlayersFrame != null)
            {
                this.PlayersFrame.SetFont("Main");
                this.PlayersFrame.SetTextColour(0f, 0f, 0f, 0.74f);
                this.PlayersFrame.SetTextScale(0.8f, 0.8f);
                this.PlayersFrame.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
                this.PlayersFrame.SetFrameColour(1f, 1f, 1f, 0.75f);
            }
            else
                done = false;

            // The rules panel spans 360 to 630 and 10 to 180, leaving 10 units after PlayersFrame
            // and 10 before the window edge.
            this.RulesFrame = pWin.GetFactory().AddFrame("RulesFrame", "Back1", " Rules", 360f, 10f, 270f, 170f);
            if (this.RulesFrame != null)
            {
                this.RulesFrame.SetFont("Main");
                this.RulesFrame.SetTextColour(0f, 0f, 0f, 0.74f);
                this.RulesFrame.SetTextScale(0.8f, 0.8f);
                this.RulesFrame.SetTextAlign(TextRenderer.HorizontalAlign.None);
                this.RulesFrame.SetFrameColour(1f, 1f, 1f, 0.75f);
            }
            else
                done = false;

            this.PlayersList = pWin.GetFactory().AddList("Players", "MWIN_TEXBUT_DEFAULT", 15f, 45f, 330f, 245f);
            if (this.PlayersList != null)
            {
                this.PlayersList.SetFont("Main");
                this.PlayersList.SetTextColour(0f, 0f, 0f, 0.8f);
                this.PlayersList.SetTextScale(1f, 1f);
                this.PlayersList.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;

            this.CompPlayersText = pWin.GetFactory().AddButton("CompPlayersText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Computer Players:", 25f, 300f, 135f, 35f);
            if (this.CompPlayersText != null)
            {
                // The row runs from y 300 to 335, with the label at 25 to 160, the field at 160 to
                // 255 and Select at 265 to 345. All three shrink to fit.
                this.CompPlayersText.SetShrinkToFit(true);
                this.CompPlayersText.SetFont("Main");
                this.CompPlayersText.SetTextColour(0f, 0f, 0f, 0.74f);
                this.CompPlayersText.SetTextScale(0.9f, 0.9f);
                this.CompPlayersText.SetTextAlign(TextRenderer.HorizontalAlign.Right);
            }
            else
                done = false;

            this.CompPlayersField = pWin.GetFactory().AddButton("CompPlayers", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 160f, 300f, 95f, 35f);
            if (this.CompPlayersField != null)
            {
                this.CompPlayersField.SetShrinkToFit(true);
                this.CompPlayersField.SetFont("Main");
                this.CompPlayersField.SetTextColour(0f, 0f, 0f, 0.74f);
                this.CompPlayersField.SetTextScale(0.9f, 0.9f);
                this.CompPlayersField.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;

            this.CompPlayersSelect = pWin.GetFactory().AddButton("CompPlayersSelect", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Select", 265f, 300f, 80f, 35f);
            if (this.CompPlayersSelect != null)
            {
                // Only this layout marks CompPlayersSelect as highlighted; the other four leave it
                // at the factory's default.
                this.CompPlayersSelect.SetHighlighted(true);
                this.CompPlayersSelect.SetShrinkToFit(true);
                this.CompPlayersSelect.SetFont("Main");
                this.CompPlayersSelect.SetTextColour(0f, 0f, 0f, 0.74f);
                this.CompPlayersSelect.SetTextScale(0.9f, 0.9f);
                this.CompPlayersSelect.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;
            
            // The rules box spans 365 to 625 and 45 to 180, ending level with RulesFrame's bottom
            // at 180.
            this.RulesList = pWin.GetFactory().AddDetails("Rules", "MWIN_TEXBUT_NONE", 365f, 45f, 260f, 135f);
            if (this.RulesList != null)
            {
                this.RulesList.SetFont("Main");
                this.RulesList.SetTextColour(0f, 0f, 0f, 0.74f);
                this.RulesList.SetTextScale(0.8f, 0.8f);
                this.RulesList.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;

            this.RulesChange = pWin.GetFactory().AddButton("RulesChange", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Change", 555f, 10f, 75f, 25f);
            if (this.RulesChange != null)
            {
                this.RulesChange.SetFont("Main");
                this.RulesChange.SetTextColour(0f, 0f, 0f, 0.74f);
                this.RulesChange.SetTextScale(0.9f, 0.9f);
                this.RulesChange.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;
            /* the bottom controls */
            this.StatusLabel = pWin.GetFactory().AddButton("Status", Button.ButtonKind.Space, "HorzLine", "Ok", 10f, 350f, 620f, 30f);
            // The status strip spans 10 to 630 at y 350 to 380, between the panels' bottom at 340
            // and the buttons at 390.
            if (this.StatusLabel != null)
            {
                this.StatusLabel.SetFont("Main");
                this.StatusLabel.SetTextColour(1f, 1f, 1f, 0.82f);
                this.StatusLabel.SetTextScale(0.8f, 0.8f);
                this.StatusLabel.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;

            this.StartButton = pWin.GetFactory().AddButton("Start", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Start Game", 225f, 390f, 190f, 41f);
            if (this.StartButton != null)
            {
                // Start Game spans 225 to 415 at y 390 to 431. Unlike the other non-desktop
                // layouts, it does not shrink to fit.
                this.StartButton.SetFont("Main");
                this.StartButton.SetTextColour(0f, 0f, 0f, 0.8f);
                this.StartButton.SetTextScale(1f, 1f);
                this.StartButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;

            // The bottom row holds Chat at 10 to 90, ChatFace at 100 to 140 and Leave at 500 to
            // 630.
            this.ChatButton = pWin.GetFactory().AddButton("Chat", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Chat", 10f, 390f, 80f, 41f);
            if (this.ChatButton != null)
            {
                this.ChatButton.SetFont("Main");
                this.ChatButton.SetTextColour(0f, 0f, 0f, 0.8f);
                this.ChatButton.SetTextScale(1f, 1f);
                this.ChatButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;

            this.LeaveButton = pWin.GetFactory().AddButton("Leave", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Leave", 500f, 390f, 130f, 41f);
            if (this.LeaveButton != null)
            {
                this.LeaveButton.SetFont("Main");
                this.LeaveButton.SetTextColour(0f, 0f, 0f, 0.8f);
                this.LeaveButton.SetTextScale(1f, 1f);
                this.LeaveButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;

            this.ChatFaceButton = pWin.GetFactory().AddButton("ChatFace", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "", 100f, 390f, 40f, 41f);
            if (this.ChatFaceButton != null)
            {
                this.ChatFaceButton.SetStandardOverlay(Renderer.StdOverlay.Face);
                this.ChatFaceButton.SetFont("Main");
                this.ChatFaceButton.SetTextColour(0f, 0f, 0f, 0.8f);
                this.ChatFaceButton.SetTextScale(1f, 1f);
                this.ChatFaceButton.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            }
            else
                done = false;

            // Chat history spans 360 to 630 and 190 to 340, so its bottom matches PlayersFrame's
            // at 340.
            this.ChatHistoryFrame = pWin.GetFactory().AddFrame("ChatHistoryFrame", "MWIN_TEXBUT_DEFAULT", "CHAT HISTORY PLACEHOLDER", 360f, 190f, 270f, 150f);
            if (this.ChatHistoryFrame != null)
            {
                this.ChatHistoryFrame.SetFont("Main");
                this.ChatHistoryFrame.SetTextColour(0f, 0f, 0f, 0.74f);
                this.ChatHistoryFrame.SetTextScale(0.8f, 0.8f);
                this.ChatHistoryFrame.SetTextAlign(TextRenderer.HorizontalAlign.None);
                this.ChatHistoryFrame.SetFrameColour(1f, 1f, 1f, 0.75f);
            }
            else
                done = false;

            if (!done)
            {
                Log2.LogStep("Could not add button(s) to window");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Resets every window and control reference the host keeps: the collection, MainWindow and
        /// all fourteen controls. Display is left alone. The constructors call it before binding;
        /// calling it after a build only drops the references, because nothing here removes the
        /// collection or window from the desktop.
        /// </summary>
        public override void OnLoad()
        {
            this.PreGameCollection = null;
            this.MainWindow = null;
            this.PlayersFrame = this.RulesFrame = null;
            this.PlayersList = null;

            this.CompPlayersText = this.CompPlayersField = this.CompPlayersSelect = null;
            this.RulesList = null;
            this.RulesChange = this.StatusLabel = this.StartButton = this.ChatButton = this.LeaveButton = this.ChatFaceButton = null;
            this.ChatHistoryFrame = null;
        }
    }
}
