/*
 * Lets the player configure a new tournament and start it. Attach asks the session for a
 * tournament, resets a player count below 3 to four players in Standard mode, and builds option
 * lists for competition type and players at the table, plus a summary line. Both lists write
 * straight into that tournament and recompute the summary. OnStart asks the session for the
 * tournament again and runs BuildGames, CreatePlayers and Save in that order, stopping at the
 * first failure. Only after all three succeed does it run the one-shot completion callback and
 * move to the session management mode.
 */
using System;
using Engine;
using App.Core;
using App.Widgets;
using App.Cameras;
using Utilities;

namespace App.Menus
{
    public class TournamentSetupScreen : Game.ScreenBase
    {
        //---- Constructors -----

        public TournamentSetupScreen(CabinetSession session, ScreenHost host, ScreenId id)
            : base(host, id)
        {
            // Kept for the whole screen lifetime; Attach, OnEnter, OnStart and OnSetupRules all
            // reach the tournament or manager through it.
            this.session = session;
            return;
        }

        //---- Methods -----

        public override SetupData GetSetup()
        {
            SetupData setup;

            // A new SetupData is built on each call: an animated window at position 3,3 titled
            // "New Tournament", with a close action.
            setup = new SetupData();
            setup.AnimateOpen = true;
            setup.PosY = 3;
            setup.PosX = 3;
            setup.LeftText = "New Tournament";
            setup.HasCloseAction = true;

            return setup;
        }

        public override bool Attach(ButtonGrid grid)
        {
            string textStyle;
            Tournament tournament;
            ButtonGrid.GridCell summaryControl;

            summaryControl = null;
            // With no tournament, Attach returns false before touching the grid, so no controls
            // are built.
            tournament = session.CreateSession();
            if (tournament == null)
            {
                return false;
            }

            // Picks the text from player count and type: 4 gives 16 players and 5, 10 or 15 rounds
            // for Sprint, Standard or anything else; any other count gives 9 players and 4, 8 or
            // 12. Example: PlayerCount 3 with Marathon gives "Players: 9\nRounds: 12".
            string GetSummaryText()
            {
                if (tournament.PlayerCount == 4)
                {
                    if (tournament.CompetitionType2 == Tournament.CompetitionType.Sprint)
                    {
                        return ("Players: 16\nRounds: 5");
                    }
                    else if (tournament.CompetitionType2 == Tournament.CompetitionType.Standard)
                    {
                        return ("Players: 16\nRounds: 10");
                    }
                    else
                    {
                        return ("Players: 16\nRounds: 15");
                    }
                }
                else
                {
                    if (tournament.CompetitionType2 == Tournament.CompetitionType.Sprint)
                    {
                        return ("Players: 9\nRounds: 4");
                    }
                    else if (tournament.CompetitionType2 == Tournament.CompetitionType.Standard)
                    {
                        return ("Players: 9\nRounds: 8");
                    }
                    else
                    {
                        return ("Players: 9\nRounds: 12");
                    }
                }
            }

            // summaryControl stays null until the summary row is added at the end of Attach, so
            // calls made before then do nothing.
            void RefreshSummary()
            {
                summaryControl?.Button?.e(true);
                summaryControl?.Button?.B(GetSummaryText());
            }

            // Keeps the players list index (PlayerCount - 3) at 0 or 1 for low counts. Example: a
            // count of 0 becomes 4, which selects "4". Counts above 4 are left unchanged.
            if (tournament.PlayerCount < 3)
            {
                tournament.CompetitionType2 = Tournament.CompetitionType.Standard;
                tournament.PlayerCount = 4;
            }

            // The option labels and lists use the "Small" style when this host check returns true,
            // otherwise "Buttons".
            if (GetHost().B().F(DisplayProfile.Layout.Unset))
            {
                textStyle = "Small";
            }
            else
            {
                textStyle = "Buttons";
            }

            // Row 1 of the outer grid is a fixed 10-pixel gap, and row 2 is sized to fit the Start
            // button.
            grid.SetLargePadding();
            grid.SetSmallCellPadding();
            grid.SetRowPixels(1, 10.0f);
            grid.FitRowToButton(2, 0.0f);

            {
                ButtonGrid startGrid;

                // The 60-pixel side columns around a star column hold the 100-pixel Start button
                // in the middle of the bottom row.
                startGrid = grid.AddSubGrid(0, 2, 3, 1, ButtonGrid.ColumnSpan(3));
                startGrid.SetColumnPixels(0, 60.0f);
                startGrid.SetColumnStars(1, 1.0f);
                startGrid.SetColumnPixels(2, 60.0f);
                startGrid.AddToggleButton(1, 0, "Start", OnStart, "MWIN_TEXBUT_DEFAULT", "Main", "Buttons", null, false, true, new ButtonGrid.CellOptions { FixedWidth = 100.0f });
            }

            {
                ButtonGrid optionsGrid;
                Button rulesButton;

                // Column 0 holds right-aligned labels and column 1 holds controls. Row 3 is the
                // summary, which spans both columns.
                optionsGrid = grid.AddSubGrid(0, 0, 2, 4, ButtonGrid.ColumnSpan(3));
                optionsGrid.SetSmallCellPadding();
                optionsGrid.FitRowToButton(0, 0.0f);
                optionsGrid.FitRowToButton(1, 0.0f);
                optionsGrid.SetColumnAlignment(0, ButtonGrid.TrackAlignment.Right);
                optionsGrid.SetColumnAuto(0);
                optionsGrid.SetColumnAuto(1);

                optionsGrid.AddTextButton(0, 0, "Type:", "MWIN_TEXBUT_NONE", "Main", textStyle, null, null, null);
                // The initial value and the callback both treat the sbyte as the enum's numeric
                // value. The names must therefore follow the enum's numeric order for the shown
                // label to match the stored type.
                optionsGrid.AddListCallbackButton<sbyte>(1, 0, new String[] { Tournament.CompetitionType.Sprint.ToString(), Tournament.CompetitionType.Standard.ToString(), Tournament.CompetitionType.Marathon.ToString() }, (sbyte)tournament.CompetitionType2, (Button button) => { tournament.CompetitionType2 = (Tournament.CompetitionType)button.GetSByte(); RefreshSummary(); }, "MWIN_TEXBUT_DEFAULT", "Main", textStyle, null, () => Log2.LogProgress("TS"), null, true);
                optionsGrid.AddTextButton(0, 1, "Players at Table:", "MWIN_TEXBUT_NONE", "Main", textStyle, null, null, null);
                // The stored count is the selection plus 3. Example: choosing "4" gives 1 + 3 = 4.
                optionsGrid.AddListCallbackButton<sbyte>(1, 1, new String[] { "3", "4" }, (sbyte)(tournament.PlayerCount - 3), (Button button) => { tournament.PlayerCount = (sbyte)(button.GetSByte() + 3); RefreshSummary(); }, "MWIN_TEXBUT_DEFAULT", "Main", textStyle, null, () => Log2.LogProgress("TPPG"), null, false);
                optionsGrid.AddTextButton(0, 2, "Rules:", "MWIN_TEXBUT_NONE", "Main", textStyle, null, null, null);

                // The null-conditional lets a missing cell yield a null button, and q is called
                // only when a button exists.
                rulesButton = optionsGrid.AddToggleButton(1, 2, "Setup Rules", OnSetupRules, "MWIN_TEXBUT_DEFAULT", "Main", textStyle, null, false, false, null)?.Button;
                if (rulesButton != null)
                {
                    rulesButton.q();
                }

                summaryControl = optionsGrid.AddTextButton(0, 3, GetSummaryText(), "MWIN_TEXBUT_NONE", "Main", "Small Gray", TextRenderer.HorizontalAlign.Centre, null, ButtonGrid.ColumnSpan(2));
            }

            // Runs after all controls exist; a missing window is skipped.
            base.FindWindow(true)?.Y();

            return true;
        }

        public override void OnEnter(Object data)
        {
            Window window;

            window = FindWindow(true);
            if (window == null)
            {
                return;
            }

            // A null manager or null State counts as false.
            window.A(session.manager != null && session.manager.State?.CCv == true, 0.1, false, 1.0f, false);

            return;
        }

        public bool Open(bool changeFade = true, float? fadeAmount = null, object data = null) => Show(changeFade, fadeAmount, data);

        public void SetCompletionCallback(Action callback)
        {
            // Replaces any earlier callback; OnStart clears it after running it once.
            completionCallback = callback;

            return;
        }

        private void OnStart()
        {
            Tournament tournament;

            // Asks the session again rather than reusing the tournament that Attach edited.
            tournament = session.CreateSession();
            if (tournament == null)
            {
                return;
            }

            // Any failing step returns silently: later steps do not run, the callback is kept, and
            // the screen stays open.
            if (!tournament.BuildGames())
            {
                return;
            }

            if (!tournament.CreatePlayers())
            {
                return;
            }

            if (!tournament.Save())
            {
                return;
            }

            if (completionCallback != null)
            {
                completionCallback();
                // Cleared so another successful start does not run it again unless it is set anew.
                completionCallback = null;
            }
            GoTo(CabinetSession.ManageSessionMode, null);

            return;
        }

        private void OnSetupRules()
        {
            Tournament tournament;

            tournament = session.CreateSession();
            if (tournament == null)
            {
                return;
            }

            // Passes this screen and null to the tournament.
            tournament.InitializeMatch(this, null);

            return;
        }

        public override void OnState(Nullable<ScreenId> state)
        {
            // State changes are ignored on this screen.
            return;
        }

        //---- Data -----
        private readonly CabinetSession session;
        private Action completionCallback;
    }
}
