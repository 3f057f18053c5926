/*
 * Binds the general option controls to the main and betting options of the game state and fits the
 * page to the device. OnData fills each control that is present and gives it an Action_ callback
 * that writes the chosen value back into GetGameState(true). It also hides some controls and
 * resizes the background to match. OnCommand handles the back button, which goes to the main menu,
 * and the two info buttons.
 */
using System;
using App.Widgets;
using Utilities;

namespace Screens
{
    /// <summary>
    /// General options page.
    /// </summary>
    public class GeneralOptionsPage : App.Menus.MainWindowLayout
    {
        private global::Game.HeartsGame CardCore;
        private readonly string[] coptVisSettings = new string[] { "Auto", "Portrait", "Landscape" };
        private readonly string[] coptSkyscraper = new string[] { "Relaxed", "Neat", "Perfect" };

        public GeneralOptionsPage(global::Game.HeartsGame e, App.Widgets.ScreenHost f)
            : base(f)
        {
            this.CardCore = e;
            return;
        }

        public override void OnRedraw()
        {
            return;
        }

        public override void OnEvent(App.Widgets.InputEvent e)
        {
            return;
        }

        public override void OnData(object e)
        {
            // Options page.
            this.MainWindow = this.Effects?.GetWindow() ?? this.MainWindow;
            this.MainWindow?.GetPanel().Reset();

            if (this.Rotation != null &&
                this.Rotation.IsActive())
            {
                // Rotation's three labels select a SkillLevel value, which Action_ControlView
                // stores back.
                this.Rotation.SetStrings(3, this.coptVisSettings);
                this.Rotation.SetValueWithFlag<App.Cameras.OptionsManager.SkillLevel>(this.CardCore.GetGameState(true).mainopts.Skill, new App.Widgets.Button.ButtonCallback(this.Action_ControlView), false);
            }
            if (this.ConfirmInput != null)
            {
                // ConfirmInput is shown only on hybrid phones or tablets; elsewhere it and its
                // text are deactivated.
                if (global::Utilities.DeviceDetector.IsHybridPhoneOrTablet())
                {
                    this.ConfirmInput.SetToken(3, "General_ConfirmCardList_Mobile");
                    this.ConfirmInput.SetValueWithFlag<sbyte>(this.CardCore.GetGameState(true).mainopts.Speed, new App.Widgets.Button.ButtonCallback(this.Action_ConfirmInput), false);
                }
                else
                {
                    this.ConfirmInputText?.Deactivate();
                    this.ConfirmInput.Deactivate();
                }
            }

            if (this.Effects != null)
            {
                this.Effects.SetToken(4, "General_EffectsList");
                this.Effects.SetValueWithFlag<short>(this.CardCore.GetGameState(true).mainopts.Seed, new App.Widgets.Button.ButtonCallback(this.Action_Effects), false);
            }

            if (this.PlayLayout != null)
            {
                // Columns is clamped to 0 to 2 before binding so it indexes one of the three
                // labels; a stored 5 becomes 2.
                global::Utilities.MathUtil.Clamp(ref this.CardCore.GetGameState(true).mainopts.Columns,
                                                 0,
                                                 (sbyte) (this.coptSkyscraper.Length - 1));

                this.PlayLayout.SetStringArray(this.coptSkyscraper);
                this.PlayLayout.SetValueWithFlag<sbyte>(this.CardCore.GetGameState(true).mainopts.Columns, new App.Widgets.Button.ButtonCallback(this.Action_PlayLayout), false);
            }

            if (this.ShuffleMethod != null)
            {
                // The labels are the ShuffleMethod enum names, and the stored value is clamped to
                // their index range in the same way.
                string[] methodlist = App.Core.EnumNameHelper.GetNames(typeof(CardsCore.Cards.ShuffleMethod), false);

                global::Utilities.MathUtil.Clamp(ref this.CardCore.GetGameState(true).betopts.ShuffleMethod,
                                                 0,
                                                 (sbyte) (methodlist.Length - 1));

                // List-style control: it is bound with SetValue and read back with
                // GetSelectedSByte.
                this.ShuffleMethod.SetListStrings(methodlist);
                this.ShuffleMethod.SetValue<sbyte>(this.CardCore.GetGameState(true).betopts.ShuffleMethod, new App.Widgets.Button.ButtonCallback(this.Action_ChangeShuffleMethod), false);
            }

            if (this.Device != null)
            {
                this.Device.Hide();
            }

            // When HybridMode is active, it is hidden with its text and info; if Device is missing
            // or inactive, the background also shrinks by HybridMode's height, so 400 − 50 gives
            // 350.
            if (this.HybridMode != null &&
                this.HybridMode.IsActive())
            {
                this.HybridMode.Hide();

                if (this.HybridModeText != null)
                {
                    this.HybridModeText.Hide();
                }

                if (this.HybridModeInfo != null)
                {
                    this.HybridModeInfo.Hide();
                }

                if (this.Background != null)
                {
                    if (this.Device == null ||
                        this.Device.IsActive() == false)
                    {
                        Engine.Dimension g = this.Background.GetDimension();
                        g.H -= this.HybridMode.GetDimension().H;
                        this.Background.SetDimension(g);
                    }
                }
            }

            // On desktop or an active tablet, with neither hybrid control active, the background
            // is resized to end 15 below ShuffleMethod; a missing Background or ShuffleMethod
            // counts as inactive.
            if (global::Utilities.DeviceDetector.IsHybridDesktopOrOff() ||
                global::Utilities.DeviceDetector.IsHybridTabletActive())
            {
                if (this.HybridMode?.IsActive() != true &&
                    this.Device?.IsActive() != true)
                {
                    if (this.Background?.IsActive() ?? false)
                    {
                        if (this.ShuffleMethod?.IsActive() ?? false)
                        {
                            this.Background.SetHeightTo(this.ShuffleMethod.GetBottom() + 15);
                        }
                    }
                }
            }

            // The background is animated before the window transition; the transition's first
            // argument is true only when the modules, their State and its IsReady flag are all
            // present and true.
            this.CardCore.GetStateMachine().GetLayout().GetAnimator(false).Animate(this.Background);
            App.Menus.LaunchManager modules = this.CardCore.GetModules();
            this.MainWindow?.StartTransition(modules?.State?.IsReady == true,
                                           0.1,
                                           false,
                                           1f,
                                           false);

            return;
        }

        /// <summary>
        /// Back calls SaveIfConfirmed with forcing true, which returns to the main menu; Rotation
        /// only runs ValidateGame; false is returned for any other button.
        /// </summary>
        public override bool OnCommand(App.Widgets.Button InputMgr, App.Widgets.Button.ButtonSnapshot InputItem)
        {
            if (this.MainWindow != null && InputMgr == this.MainWindow.GetBackButton())
            {
                this.SaveIfConfirmed(true);
            }
            else if (InputMgr == this.Rotation)
            {
                this.ValidateGame();
            }
            else if (InputMgr == this.PlayLayoutInfo)
            {
                this.Action_DragInfo();
            }
            else if (InputMgr == this.ShuffleMethodInfo)
            {
                this.Action_ShuffleHelp();
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Rescales the cards using the scale from OptionsManager.GetScale.
        /// </summary>
        public void ApplyDefaultCardBack()
        {
            this.CardCore.GetCards().ApplyScale(App.Cameras.OptionsManager.GetScale());
        }

        /// <summary>
        /// Only logs, and only when the game or its state is missing.
        /// </summary>
        public void ValidateGame()
        {
            if (this.CardCore == null ||
                this.CardCore.GetGameState(true) == null)
            {
                global::Utilities.Log2.LogNoteR(null);
                return;
            }
            return;
        }

        private void Action_DragInfo()
        {
            this.window.ShowToast("This option specifies how played cards are positioned on the table.");
            return;
        }

        private void Action_ShuffleHelp()
        {
            // The message is shown only when the window allows it.
            if (this.window?.CanShow(false) != true)
            {
                return;
            }

            this.window.ShowMessage("Deck Shuffling Methods",
                                    (string) null,
                                    "The 'Shuffling Method' setting in the 'Main Options' screen controls how the deck is shuffled for all deals in local games, and for deals when you are the dealer in online games.\n\n"
                                    + "The 'Standard' setting uses the Fisher-Yates shuffling method to shuffle the cards.\n\n"
                                    + "The other methods simulate human shuffling of the deck by using a combination of Overhand and Riffle shuffles.\n\n"
                                    + "The 'Random All' setting picks a different shuffle method for each deal. The 'Random Human' setting does the same but does not use the 'Standard' method.\n\n"
                                    + "For the first deal of a game, the deck starts out sorted before the shuffling takes place. For future deals within a game, the deck is first formed using the cards that are on the table, and then the cards are shuffled.",
                                    "MWIN_TEXBUT_NONE",
                                    350f,
                                    180f,
                                    (sbyte) 1,
                                    (sbyte) 0,
                                    false,
                                    (App.Widgets.WindowManager.DialogCallback) null);
            return;
        }

        /// <summary>
        /// Passes false, so SaveIfConfirmed returns without leaving the page; h is always set to
        /// true.
        /// </summary>
        public void OnConfirm(bool el, out bool h)
        {
            h = true;
            SaveIfConfirmed(false);
            return;
        }

        /// <summary>
        /// Only a forcing call opens the main menu.
        /// </summary>
        public void SaveIfConfirmed(bool forcing)
        {
            if (!forcing)
            {
                return;
            }

            CardCore.ShowMainMenu();
            return;
        }

        /// <summary>
        /// Stores the button's sbyte value as a SkillLevel.
        /// </summary>
        private void Action_ControlView(App.Widgets.Button h)
        {
            this.CardCore.GetGameState(true).mainopts.Skill = (App.Cameras.OptionsManager.SkillLevel) h.GetSByte();
            return;
        }

        private void Action_ConfirmInput(App.Widgets.Button h)
        {
            this.CardCore.GetGameState(true).mainopts.Speed = h.GetSByte();
            return;
        }

        private void Action_Effects(App.Widgets.Button h)
        {
            this.CardCore.GetGameState(true).mainopts.Seed = h.GetShort();
            return;
        }

        private void Action_PlayLayout(App.Widgets.Button h)
        {
            this.CardCore.GetGameState(true).mainopts.Columns = h.GetSByte();
            return;
        }

        /// <summary>
        /// List control, so the index comes from GetSelectedSByte.
        /// </summary>
        private void Action_ChangeShuffleMethod(App.Widgets.Button h)
        {
            this.CardCore.GetGameState(true).betopts.ShuffleMethod = h.GetSelectedSByte();
            return;
        }
    }
}
