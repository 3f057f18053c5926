/*
 * Runs the in-game menu for an online session, with resume, chat, options, logs, quit and rules
 * buttons. OnData connects a ChatOverlay to the current session's chat, lays out the buttons by
 * device and orientation, and enables quit and resume from the session and window state. Resume or
 * back only sets IsClosing; the next OnRedraw leaves multiplayer and switches to the game state,
 * and every redraw also updates the chat overlay. Quitting goes through the session's end-game
 * request, whose handler can close the menu in the same way.
 */
namespace Screens
{
    /// <summary>
    /// In-game menu for an online game.
    /// </summary>
    public class LayoutOptionsPage : App.Menus.PauseMenu2
    {
        private readonly global::Game.HeartsGame CardCore;
        private global::Game.ClientSession.ChatOverlay SKY_RULER;

        private bool IsClosing;

        public LayoutOptionsPage(global::Game.HeartsGame e, App.Widgets.ScreenHost f)
            : base(f)
        {
            CardCore = e;
            return;
        }

        public override void OnData(object e)
        {
            if (this.RulesButton != null)
            {
                // The rules panel is attached to RulesButton when that button exists.
                this.CardCore.GetStateMachine().GetRulesPanel().Attach(this.RulesButton);
            }

            this.MainWindow.Prepare();

            // The overlay gets the session chat (null when there is no session), a scale of 0.75
            // on desktop or off and 1 elsewhere, and GetChatArea to find where to draw.
            this.SKY_RULER = new global::Game.ClientSession.ChatOverlay(this.Test()?.GetChat(),
                                                                       this.MainWindow,
                                                                       true,
                                                                       global::Utilities.DeviceDetector.IsHybridDesktopOrOff() ? 0.75f : 1,
                                                                       1,
                                                                       false,
                                                                       new global::Game.ClientSession.ChatOverlay.TableCardCallback(this.GetChatArea),
                                                                       null);
            this.Test()?.SetChatOverlay(this.SKY_RULER);

            // The chat itself is disabled, and the chat button is registered with the session.
            this.Test()?.GetChat()?.Enable(false);
            this.Test()?.SetChatButton(this.ChatButton);

            // Quit is available only while a session exists and is neither over nor leaving.
            if (this.CardCore.GetLobbyHost()?.GetSession() == null ||
                this.CardCore.GetLobbyHost().GetSession().IsOver() ||
                this.CardCore.GetLobbyHost().GetSession().IsLeaving())
            {
                this.QuitButton?.Deactivate();
            }
            else
            {
                this.QuitButton?.Activate();
            }

            // On desktop or off, options and logs stay hidden during LayoutPanel, then are placed
            // at ChatButton's position with no offset and shown.
            if (global::Utilities.DeviceDetector.IsHybridDesktopOrOff())
            {
                this.OptionsButton.Hide();
                this.LogsButton.Hide();

                PreMpGameController.LayoutPanel(this.Screen,
                                                this.ResumeButton,
                                                this.ChatButton,
                                                this.ChatFaceButton,
                                                this.QuitButton,
                                                true, true);
                this.OptionsButton.SetPositionRelativeTo(this.ChatButton, 0, 0);
                this.LogsButton.SetPositionRelativeTo(this.ChatButton, 0, 0);
                this.OptionsButton.Show();
                this.LogsButton.Show();
            }
            else
            {
                PreMpGameController.LayoutPanel(this.Screen,
                                                this.ResumeButton,
                                                this.ChatButton,
                                                this.ChatFaceButton,
                                                this.QuitButton,
                                                true, true);
            }

            // The history frame is hidden, but its dimension still supplies the overlay's area.
            this.ChatHistoryFrame.Hide();
            this.SKY_RULER?.SetActive(true);
            this.ShowRulesButton.Hide();

            // In portrait, options and logs are centred as a pair.
            if (this.Screen.IsPortrait(global::Utilities.DisplayProfile.Layout.Unset))
            {
                App.Widgets.Button[] TABLE =
                    new App.Widgets.Button[]
                    {
                        this.OptionsButton,
                        this.LogsButton
                    };

                this.MainWindow.CentreGroup(TABLE, true, false);
            }

            this.SKY_RULER?.DoPostChecks();

            // Resume is disabled unless the window is ready both to run and to page.
            if (!this.MainWindow.ReadyToRun()
                || !this.MainWindow.ReadyToPage())
            {
                this.ResumeButton?.Disable();
            }
        }

        public override void OnRedraw()
        {
            // The flag is cleared before Test_Back, so each close set by Action_Back runs once.
            if (this.IsClosing)
            {
                this.IsClosing = false;

                this.Test_Back();
            }

            this.SKY_RULER?.Update();
        }

        public override bool OnCommand(App.Widgets.Button InputMgr,
                                       App.Widgets.Button.ButtonSnapshot InputItem)
        {
            if (this.MainWindow != null &&
                this.MainWindow.IsBackButton(InputMgr))
            {
                this.Action_Back();
            }
            else if (InputMgr == this.ResumeButton)
            {
                this.Action_Back();
            }
            else if (InputMgr == this.OptionsButton)
            {
                this.Action_Options();
            }
            else if (InputMgr == this.QuitButton)
            {
                this.Action_QuitGame();
            }
            else if (InputMgr == this.LogsButton)
            {
                this.Action_Logs();
            }
            else if (InputMgr == this.ChatButton)
            {
                this.Test()?.ToggleChat(this.ChatButton, false);
            }
            else if (InputMgr == this.ChatFaceButton)
            {
                this.Test()?.ShowChatFaces(this.ChatButton);
            }
            else if (InputMgr == this.ShowRulesButton)
            {
                this.CardCore.GetStateMachine().GetRulesPanel().Show();
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Defers closing to the next OnRedraw.
        /// </summary>
        private void Action_Back()
        {
            this.IsClosing = true;

            return;
        }

        /// <summary>
        /// Between applying and restoring the backdrop, it leaves multiplayer, switches to
        /// GameState and resets the table, in that order.
        /// </summary>
        private void Test_Back()
        {
            App.Menus.MainMenuScreen.ApplyBackdrop(this.Screen);

            this.CardCore.GetMultiplayer().Leave();

            this.screen.GoTo(App.Menus.GameScreen.GameState, (object) null);

            this.CardCore.GetStateMachine().GetTable().Reset();

            App.Menus.MainMenuScreen.RestoreBackdrop(this.Screen);

            return;
        }

        private void Action_Options()
        {
            this.window.Open(App.Menus.ActionIds.Options,
                             (object) null);
            return;
        }

        private void Action_QuitGame()
        {
            // Nothing happens without a session; otherwise Action_QuitAfter is passed as the
            // handler.
            this.CardCore.GetLobbyHost()
                ?.GetSession()
                 ?.RequestEndGame(this.window,
                                  new global::Game.ClientSession.SessionDisposedHandler(this.Action_QuitAfter));
            return;
        }

        /// <summary>
        /// Closes the menu only when the window is open on PurchaseState.
        /// </summary>
        private void Action_QuitAfter(global::Game.ClientSession session)
        {
            if (!this.window.IsOpen() ||
                this.window.GetCurrentId() != App.Menus.GameScreen.PurchaseState)
            {
                return;
            }

            this.Action_Back();
        }

        private void Action_Logs()
        {
            this.window.Open(App.Menus.ActionIds.Logs,
                             (object) null);
            return;
        }

        /// <summary>
        /// Gets the current session, logging when it is missing.
        /// </summary>
        private global::Game.ClientSession Test(bool ErrorScr = true)
        {
            // Every call in this file uses the default argument, so each call logs when the
            // session is missing.
            global::Game.ClientSession sky = this.CardCore.GetLobbyHost()?.GetSession();

            if (sky == null)
            {
                if (ErrorScr)
                {
                    global::Utilities.Log2.LogNoteR((string) null);
                }
                return null;
            }
            return sky;
        }

        public override void OnEvent(App.Widgets.InputEvent e)
        {
            return;
        }

        /// <summary>
        /// Copies ChatHistoryFrame's dimension into DIM for the chat overlay.
        /// </summary>
        private void GetChatArea(ref Engine.Dimension DIM)
        {
            Engine.Dimension frame = this.ChatHistoryFrame.GetDimension();
            DIM.CopyFrom(in frame);
        }
    }
}
