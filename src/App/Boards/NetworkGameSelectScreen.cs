/*
 * Lets the player pick a network game type and shows the account's subscription state, with
 * buttons to act on it. OnData rebuilds the whole layout on each call: it repositions the
 * game-type buttons, fetches the subscription status when logged in, and shows or collapses the
 * subscription panel depending on _showMessages. The subscription status, the show-messages flag
 * and the pending account message persist between calls. Subscription actions, refreshes and trial
 * results rerun OnData to bring the screen up to date. Competitive and casual requests need a
 * completed account and must pass CheckSubscription before the GameSelectHandler starts the game,
 * while private requests ask for a room name and validate it. Leaving can be intercepted once by
 * an extra trial offer, whose dialog answers are handled by the nested ExtraTrialOffer and
 * ExtraTrialCallback objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Account;
using Utilities;
using Game;
using Engine;
using App.Menus;
using App.Core;
using App.Widgets;
using App.Cameras;

namespace App.Boards
{
    public class NetworkGameSelectScreen : NetworkSelectMenu
    {
        private readonly LaunchManager _engineSettings;
        private readonly NetworkOptionsController.ContextProvider _getNetwork;
        private readonly NetworkOptionsController.GameSelectHandler _startNetwork;
        /// <summary>
        /// Null until a status is fetched, and kept between OnData calls. OnData refetches it only
        /// when logged in with subscription checks on. RefreshSubscription can set it back to null
        /// when no account is reachable.
        /// </summary>
        private NetworkAccount.SubscriptionStatus? _subscription;
        /// <summary>
        /// Has three states. Null means not yet decided, and OnData then sets it from the
        /// subscription. ShowMessagesAgain forces it to true, and CloseScreen resets it to null so
        /// the next opening decides again.
        /// </summary>
        private bool? _showMessages;
        /// <summary>
        /// Filled through the ref argument of GetSubscriptionStatus or by SetPendingRequest. OnData
        /// shows it once as a connection error when no status is available, then clears it.
        /// </summary>
        private string _defaultAccountMessage;
        /// <summary>
        /// Reused across prompts so accepted text stays. Most rejected names set it to null, so the
        /// next prompt starts from a new empty holder.
        /// </summary>
        private StringHolder _privateRoomName;
        /// <summary>
        /// Set when the extra trial offer is shown and never cleared here, so one screen instance
        /// makes the offer at most once.
        /// </summary>
        private bool _trialOffered;

        public NetworkGameSelectScreen(ScreenHost k, LaunchManager l, NetworkOptionsController.ContextProvider m, NetworkOptionsController.GameSelectHandler n)
            : base(k)
        {
            _engineSettings = l;
            _getNetwork = m;
            _startNetwork = n;
        }

        public override void OnData(object k)
        {
            this.MainWindow?.Z();
            this.MainWindow?.Y();

            // With networking disabled, the casual pair is left out and the private pair is moved
            // to sit 20 below the competitive pair. For example, a competitive button at Y 100
            // with height 40 puts the private button at Y 160.
            if (!MultiplayerSession2.GetNetworkEnabled())
            {
                CompetitiveButton?.C("Network_NetworkGame");
                PrivateButton?.C("Network_PrivateGame");
                CasualButton?.at();
                CasualInfoButton?.at();

                if (MainWindow != null && CompetitiveButton != null && CompetitiveInfoButton != null && PrivateButton != null && PrivateInfoButton != null)
                {
                    float gap = 20f;

                    Dimension above = CompetitiveButton.x();
                    Dimension below = PrivateButton.x();
                    // Only Y changes; X and size are kept from the private button's own dimension.
                    below.Y = above.Y + above.H + gap;
                    PrivateButton.a(in below);

                    above = CompetitiveInfoButton.x();
                    below = PrivateInfoButton.x();
                    below.Y = above.Y + above.H + gap;
                    PrivateInfoButton.a(in below);

                    this.MainWindow.A(new Button[]{CompetitiveButton, CompetitiveInfoButton, PrivateButton, PrivateInfoButton, null}, true, true);
                }
            }

            if (MainWindow != null && MainWindow.H() != null)
            {
                this.MainWindow.aT();
            }

            if (CustomButton != null)
            {
                this.CustomButton.at();
            }

            this.CompetitiveButton.aV();

            // Only buttons whose n() is true enter the list, each paired with its info button at
            // the same index; the custom button pairs with null. The stack starts at y 10, and
            // each entry advances y by ItemHeight plus Gap. With ItemHeight 40 and Gap 8, the
            // buttons sit at 10, 58 and 106.
            if (_engineSettings?.State?.CCV == true)
            {
                List<Button> buttons = new List<Button>();
                List<Button> exps = new List<Button>();

                if (CompetitiveButton?.n() == true)
                {
                    buttons.Add(CompetitiveButton);
                    exps.Add(CompetitiveInfoButton);
                }

                if (CasualButton?.n() == true)
                {
                    buttons.Add(CasualButton);
                    exps.Add(CasualInfoButton);
                }

                if (PrivateButton?.n() == true)
                {
                    buttons.Add(PrivateButton);
                    exps.Add(PrivateInfoButton);
                }

                if (CustomButton?.n() == true)
                {
                    buttons.Add(CustomButton);
                    exps.Add(null);
                }

                LaunchManager.LayoutMetrics metrics = LaunchManager.GetLayoutMetrics(Profile);
                float y = 10;

                for (int i = 0; i < buttons.Count; i++)
                {
                    Button button = buttons[i];
                    Button info = exps[i];

                    button.e(metrics.MenuWidth);
                    button.F(metrics.ItemHeight);
                    button.E(y);
                    button.AlignRightEdge();

                    if (info != null)
                    {
                        info.PlaceAtRightBottom(button, 0f, 0f);
                        // The info button's d() is set 10 past the main button's af() value.
                        info.d(button.af() + 10);
                    }

                    y += metrics.ItemHeight + metrics.Gap;

                    // For the last one.
                    if (i == buttons.Count - 1)
                    {
                        // The back button takes the y after the final entry, so with the three
                        // entries in the example above it sits at 154. When no button is visible
                        // the loop never runs and the back button is not placed.
                        this.BackButton.e(metrics.TopOffset);
                        this.BackButton.F(metrics.LabelHeight);
                        this.BackButton.E(y);
                        this.BackButton.AlignRightEdge();

                        this.BackButton.N();

                        this.BackButton.aU();

                        MainWindow.C(false);
                    }
                }
            }
            else
            {
                BackButton?.at();
            }

            // Logged in.
            bool loggedIn = _getNetwork?.Invoke()?.iJ?.IsSetupComplete() == true;

            // loggedIn is true only when the delegate, the context, its iJ account and completed
            // setup are all present. While logged in, each OnData refetches the status, and the
            // ref argument lets the account leave a message in _defaultAccountMessage.
            if (loggedIn && MultiplayerSession2.IsDebugOutputEnabled())
            {
                this._subscription = _getNetwork.Invoke().iJ.GetSubscriptionStatus(true,
                                                ref this._defaultAccountMessage, false);
            }

            // Decided only on the first pass after opening: the panel shows when there is no
            // status or the status is not active.
            if (this._showMessages == null)
            {
                this._showMessages = this._subscription == null || !this._subscription.Value.IsActive();
            }

            Button[] messages = new[] {
                this.SubscriptionFrame,
                this.SubscriptionInfoLabel,
                this.SubscriptionManageButton,
                this.SubscriptionActionButton,
                this.SubscriptionRefreshButton,
                this.SubscriptionHelpButton
            };

            // Every subscription widget gets at() first. Only the branch that shows the panel
            // calls N() on them again.
            foreach (Button c in messages)
            {
                c.at();
            }

            this.MainWindow.a(false, true);

            if (loggedIn && MultiplayerSession2.IsDebugOutputEnabled() && this._showMessages == true)
            {
                if (DeviceDetector.IsHybridDesktopOrOff())
                {
                    this.SubscriptionFrame?.A((float?)1.5f);
                }

                // Layout the messages.
                List<Button> items = this.MainWindow.Bq();

                // The two selectors are cached in static fields on first use and reused by later
                // calls. min is the smallest aF() and max is the largest aG() over the window's
                // items.
                float min = items.Min(ButtonOffsetSelectors.MinOffsetSelector ?? (ButtonOffsetSelectors.MinOffsetSelector = ButtonOffsetSelectors.Instance.GetPositionX));
                float max = items.Max(ButtonOffsetSelectors.MaxOffsetSelector ?? (ButtonOffsetSelectors.MaxOffsetSelector = ButtonOffsetSelectors.Instance.GetPositionY));

                // Splits the space between max and the frame's aF() with the space before min,
                // then shifts the items by the result. With min 20, max 260 and frame aF() 300,
                // the offset is (20 + 40) / 2 - 20 = 10.
                float offset = (min + (this.SubscriptionFrame.aF() - max)) / 2 - min;
                this.MainWindow.A(items, 0, offset);

                // Default message colours.
                foreach (Button c in messages)
                {
                    c.N();
                }

                if (this._subscription != null)
                {
                    this.SubscriptionInfoLabel.A(this._subscription.Value.GetDescription());
                    // TrialActive and SubscriptionActive both get "Subscribe". Any state not
                    // listed keeps the previous label.
                    switch (this._subscription.Value.GetState())
                    {
                        case NetworkAccount.SubscriptionState.NotStarted:
                            this.SubscriptionActionButton.B("Start Trial");
                            break;
                        case NetworkAccount.SubscriptionState.TrialExpired:
                            this.SubscriptionActionButton.B("Subscribe");
                            break;
                        case NetworkAccount.SubscriptionState.SubscriptionExpired:
                            this.SubscriptionActionButton.B("Renew");
                            break;
                        case NetworkAccount.SubscriptionState.TrialActive:
                            this.SubscriptionActionButton.B("Subscribe");
                            break;
                        case NetworkAccount.SubscriptionState.SubscriptionActive:
                            this.SubscriptionActionButton.B("Subscribe");
                            break;
                    }

                    // Expired states use ThemeColours.LC, an active subscription uses Lb, and
                    // every other state uses white.
                    switch (this._subscription.Value.GetState())
                    {
                        case NetworkAccount.SubscriptionState.TrialExpired:
                            this.SubscriptionInfoLabel.SetTextColour((ColourRGBA?)ThemeColours.LC);
                            break;
                        case NetworkAccount.SubscriptionState.SubscriptionExpired:
                            this.SubscriptionInfoLabel.SetTextColour((ColourRGBA?)ThemeColours.LC);
                            break;
                        case NetworkAccount.SubscriptionState.SubscriptionActive:
                            this.SubscriptionInfoLabel.SetTextColour((ColourRGBA?)ThemeColours.Lb);
                            break;
                        default:
                            this.SubscriptionInfoLabel.A((ColourRGB?)Colour.White);
                            break;
                    }
                }
                else
                {
                    // Without a status the panel reports a connection failure and the action
                    // button gets at(). OnSubscriptionAction also needs a status and only logs
                    // without one.
                    this.SubscriptionInfoLabel.A("Could not connect to the server.");
                    this.SubscriptionInfoLabel.SetTextColour((ColourRGBA?)ThemeColours.LC);

                    this.SubscriptionActionButton.at();
                }

                // On phone or tablet layouts where the action button's O() is true, the manage and
                // action buttons trade their ac() values.
                if (DeviceDetector.IsHybridPhoneOrTablet() &&
                    this.SubscriptionActionButton.O() == true)
                {
                    float temp = this.SubscriptionManageButton.ac();

                    this.SubscriptionManageButton.d(this.SubscriptionActionButton.ac());
                    this.SubscriptionActionButton.d(temp);
                }

                // On desktop the three buttons are chained from the refresh button: manage gets 10
                // less than refresh's ac(), then action gets 10 less than manage's new ac().
                if (DeviceDetector.IsHybridDesktopOrOff() &&
                    this.SubscriptionActionButton.n() == true &&
                    this.SubscriptionManageButton.n() == true &&
                    this.SubscriptionRefreshButton.n() == true)
                {
                    this.SubscriptionManageButton.g(this.SubscriptionRefreshButton.ac() - 10);
                    this.SubscriptionActionButton.g(this.SubscriptionManageButton.ac() - 10);
                }

                this.SubscriptionInfoLabel.Bd();

                // Run this again to redo the positions.
                this.MainWindow.aT();
            }
            else if (loggedIn && MultiplayerSession2.IsDebugOutputEnabled())
            {
                // Used when logged in but the panel is not wanted. The width index comes from
                // Profile.A, and values outside 0..4 would throw IndexOutOfRangeException.
                this.MainWindow.c("Subscription");
                float[] widths = {80, 150, 120, 130, 100};
                this.MainWindow.Options.BWz = widths[(int)this.Profile.A(DisplayProfile.Layout.Unset)];

                this.MainWindow.c(true);
            }
            else
            {
                this.MainWindow.aT();
            }

            if (this.Profile.ScreenMetrics.D())
            {
                // UI has been resized.
                this.MainWindow.aW();

                // The gap between the competitive button and its info button is measured before
                // realigning. It is then reused for all three info pairs, so their spacing stays
                // equal after the resize.
                float gap = this.CompetitiveInfoButton.ae() - this.CompetitiveButton.af();

                this.CompetitiveButton.AlignRightEdge();
                this.CasualButton.AlignRightEdge();
                this.PrivateButton.AlignRightEdge();
                this.CustomButton.AlignRightEdge();
                this.BackButton?.AlignRightEdge();

                this.CompetitiveInfoButton.d(this.CompetitiveButton.af() + gap);
                this.CasualInfoButton.d(this.CasualButton.af() + gap);
                this.PrivateInfoButton.d(this.PrivateButton.af() + gap);

                if (this._showMessages == true)
                {
                    this.MainWindow.A(messages, true, false);
                }
            }

            this.MainWindow.A(_engineSettings?.State?.CCv == true, 0.1, false,
                       1.0f, false);

            // The message is shown only when StringUtil.a accepts it, no status is known and
            // window.e(false) holds. Clearing it afterwards stops later OnData passes from
            // repeating the dialog.
            if (StringUtil.a(_defaultAccountMessage) && this._subscription == null &&
                this.window.e(false))
            {
                this.window.C(AccountService.GetConnectionErrorMessage(_defaultAccountMessage));
                this._defaultAccountMessage = null;
            }
        }

        public void SetPendingRequest(string k)
        {
            this._defaultAccountMessage = k;
        }
        public void A(string k) => SetPendingRequest(k);

        public override void OnRedraw()
        {
            // Virtual functions must be overridden, but do not have to do anything.
        }

        /// <summary>
        /// Order matters: the ax() test comes before both back tests, so any button whose ax() is
        /// true shows the messages again instead of going back. Returns false only for unmatched
        /// buttons.
        /// </summary>
        public override bool OnCommand(Button k, Button.ButtonSnapshot l)
        {
            if (k == this.CompetitiveButton)
            {
                this.RequestCompetitiveGame();
            }
            else if (k == this.CasualButton)
            {
                this.RequestCasualGame();
            }
            else if (k == this.PrivateButton)
            {
                this.RequestPrivateGame((string) null);
            }
            else if (k == this.CustomButton)
            {
                this.OnCustomPressed();
            }
            else if (k == this.CompetitiveInfoButton)
            {
                this.ShowCompetitiveInfo();
            }
            else if (k == this.CasualInfoButton)
            {
                this.ShowCasualInfo();
            }
            else if (k == this.PrivateInfoButton)
            {
                ShowPrivateInfo();
            }
            else if (k == this.SubscriptionHelpButton)
            {
                ShowSubscriptionInfo();
            }
            else if (k == this.SubscriptionActionButton)
            {
                this.OnSubscriptionAction();
            }
            else if (k == this.SubscriptionManageButton)
            {
                this.OpenSubscriptionManagement();
            }
            else if (k == this.SubscriptionRefreshButton)
            {
                this.RefreshSubscription();
            }
            else if (k.ax())
            {
                this.ShowMessagesAgain();
            }
            else if (k == this.BackButton)
            {
                this.HandleBack();
            }
            else if (MainWindow != null && this.MainWindow.A(k))
            {
                this.HandleBack();
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Besides answering, this shows the need-account message when setup is incomplete, so
        /// callers just return on false.
        /// </summary>
        private bool HasAccount()
        {
            bool noAccount = _getNetwork?.Invoke()?.iJ?.IsSetupComplete() != true;

            if (noAccount)
            {
                this.window.B(Localization.D("NetworkSelect_NeedAccountFirst"));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Steps run in order: the account check, the subscription check, then the same start path
        /// the dialog callback uses, passing BSO to proceed.
        /// </summary>
        public void RequestCompetitiveGame()
        {
            if (this.HasAccount() == false)
            {
                return;
            }

            // Subscribe screen will get shown, don't do anything more here.
            if (this.CheckSubscription())
            {
                return;
            }

            this.StartCompetitive(WindowManager.DialogResult.BSO);
        }

        /// <summary>
        /// Shaped as a dialog callback, so any result other than BSO cancels. The game type, a null
        /// room and true go to the handler.
        /// </summary>
        private void StartCompetitive(WindowManager.DialogResult k)
        {
            if (k != WindowManager.DialogResult.BSO)
            {
                return;
            }

            this._startNetwork?.Invoke(NetworkMessages.GameType.Competitive, null, true);
        }

        /// <summary>
        /// Casual games need networking enabled on top of the checks competitive games make. When
        /// networking is disabled the request only logs.
        /// </summary>
        private void RequestCasualGame()
        {
            if (MultiplayerSession2.GetNetworkEnabled() == false)
            {
                Log2.LogNoteH(null);
                return;
            }

            if (this.HasAccount() == false)
            {
                return;
            }

            // Subscribe screen will get shown, don't do anything more here.
            if (this.CheckSubscription())
            {
                return;
            }

            this.StartCasual(WindowManager.DialogResult.BSO);
        }

        private void StartCasual(WindowManager.DialogResult k)
        {
            if (k != WindowManager.DialogResult.BSO)
            {
                return;
            }

            this._startNetwork?.Invoke(NetworkMessages.GameType.Casual, null, true);
        }

        /// <summary>
        /// Only the subscription is checked here, not HasAccount. A given name starts the game
        /// directly. Otherwise a text prompt of at most 64 characters edits _privateRoomName and
        /// reports back through OnRoomNameEntered.
        /// </summary>
        private void RequestPrivateGame(string k)
        {
            if (this.CheckSubscription())
            {
                // Subscription screen will get shown, don't do anything more here.
                return;
            }

            if (k != null)
            {
                this.StartPrivate(k);
                return;
            }

            if (_privateRoomName == null)
            {
                _privateRoomName = new StringHolder("");
            }

            this.window.A(Button.ClickMode.None, false, true);
            this.window.A(
                        Localization.D("NetworkSelect_TypeRoomName")?.CRz,
                        Localization.D("NetworkSelect_AllPlayerUseSameRoomName")?.CRz,
                        _privateRoomName,
                        this.OnRoomNameEntered,
                        64,
                        null);
        }

        /// <summary>
        /// The checks run in order and the first match wins: empty, shorter than three characters,
        /// the StringUtil.c word list, the exact names Open, Normal or Local in any case, a
        /// case-sensitive "GG_" prefix, then the remaining two tests. For example, "ab" fails as
        /// too short before any word test runs. Only a name passing every test starts a game.
        /// </summary>
        private void OnRoomNameEntered(WindowManager.DialogResult k)
        {
            if (k != WindowManager.DialogResult.BSO)
            {
                return;
            }

            string l = this._privateRoomName?.Value;

            if (StringUtil.A(l))
            {
                this.window.c("You must enter a room name.");
            }
            else if (l.Length < 3)
            {
                this.window.c("The room name is too short.");
                this._privateRoomName = null;
            }
            else if (StringUtil.c(l, "telrilia") ||
                     StringUtil.c(l, "telrilia") ||
                     StringUtil.c(l, "official") ||
                     StringUtil.c(l, "casual") ||
                     StringUtil.c(l, "competitive") ||
                     StringUtil.c(l, "competetive") ||
                     StringUtil.c(l, "test"))
            {
                this.window.c("The name you picked contains a reserved word.");
                this._privateRoomName = null;
            }
            else if (l.Equals("Open", StringComparison.InvariantCultureIgnoreCase) ||
                     l.Equals("Normal", StringComparison.InvariantCultureIgnoreCase) ||
                     l.Equals("Local", StringComparison.InvariantCultureIgnoreCase))
            {
                this.window.c("That room name is reserved.");
                this._privateRoomName = null;
            }
            else if (l.StartsWith("GG_"))
            {
                this.window.c("Invalid room name.");
                this._privateRoomName = null;
            }
            else if (StringUtil.B(l, "test"))
            {
                this.window.c("You cannot use this room name.");
                this._privateRoomName = null;
            }
            else if (StringUtil.c(l, "official"))
            {
                this.window.c("Room names cannot contain the word \"Official\".");
                this._privateRoomName = null;
            }
            else
            {
                this.StartPrivate(l);
            }
        }

        /// <summary>
        /// Null names, and names StringUtil.A flags, only log a note, and no game starts.
        /// </summary>
        private void StartPrivate(string k)
        {
            if (k == null || StringUtil.A(k))
            {
                Log2.LogNoteD(null);
                return;
            }

            this._startNetwork?.Invoke(NetworkMessages.GameType.Private, k, true);
        }

        /// <summary>
        /// The custom button only runs the subscription check. That check shows the subscription
        /// dialog when one is required and otherwise does nothing.
        /// </summary>
        private void OnCustomPressed()
        {
            this.CheckSubscription();
        }

        private void ShowCompetitiveInfo()
        {
            if (MultiplayerSession2.GetNetworkEnabled())
            {
                this.window.B(Localization.D("NetworkSelect_CompetitiveGameInfo"));
            }
            else
            {
                this.window.B(Localization.D("NetworkSelect_NormalGameInfo"));
            }
        }

        private void ShowCasualInfo()
        {
            if (MultiplayerSession2.GetNetworkEnabled() == false)
            {
                Log2.LogNoteH(null);
                return;
            }

            this.window.B(Localization.D("NetworkSelect_CasualGameInfo"));
        }

        private void ShowPrivateInfo()
        {
            this.window.B(Localization.D("NetworkSelect_PrivateGameInfo"));
        }

        /// <summary>
        /// Returns true when it has shown the subscription dialog. Returns false when subscription
        /// checks are off or the status is active. A missing status counts as inactive.
        /// </summary>
        private bool CheckSubscription()
        {
            if (MultiplayerSession2.IsDebugOutputEnabled() == false)
            {
                return false;
            }

            if (_subscription != null && _subscription.Value.IsActive())
            {
                return false;
            }

            this.ShowSubscriptionInfo();

            return true;
        }

        /// <summary>
        /// Built from the requirement, then the status description when one is known, then the
        /// manage hint, with blank lines between them.
        /// </summary>
        private void ShowSubscriptionInfo()
        {
            string subscribeText = "A subscription is required to play online games.";
            subscribeText += "\n\n";

            if (_subscription != null)
            {
                subscribeText += _subscription.Value.GetDescription();
                subscribeText += "\n\n";
            }

            subscribeText += "Press 'Manage' to go online to check, update or cancel your subscription.";

            this.window.B("Subscription", subscribeText);
        }

        /// <summary>
        /// The state picks the account call. NotStarted fetches a trial, the trial and active
        /// states ask for the subscription URL, and SubscriptionExpired asks for the renewal link.
        /// A missing context or account leaves success false and shows the error dialog. On success
        /// the URL is opened, and an expRefresh of true from the call reruns OnData.
        /// </summary>
        private void OnSubscriptionAction()
        {
            if (_subscription == null)
            {
                Log2.LogNoteR(null);
                return;
            }

            bool success = false;

            string url = null;
            bool expRefresh = false;

            switch (_subscription.Value.GetState())
            {
                case NetworkAccount.SubscriptionState.NotStarted: // Start trial.
                    {
                        success = this._getNetwork?.Invoke()?.iJ?.FetchSubscription(false, out url, out expRefresh) == true;
                        break;
                    }
                case NetworkAccount.SubscriptionState.TrialExpired: // Subscribe.
                case NetworkAccount.SubscriptionState.TrialActive:
                case NetworkAccount.SubscriptionState.SubscriptionActive:
                    {
                        success = this._getNetwork?.Invoke()?.iJ?.GetSubscriptionUrl(out url, out expRefresh) == true;
                        break;
                    }
                case NetworkAccount.SubscriptionState.SubscriptionExpired: // Renew.
                    {
                        success = this._getNetwork?.Invoke()?.iJ?.GetSubscriptionLink(out url, out expRefresh) == true;
                        break;
                    }
            }

            if (!success)
            {
                this.window.b("Sorry", "There was a problem updating the subscription.");
                return;
            }

            this.OpenUrl(url);

            if (expRefresh == true)
            {
                this.OnData(null);
            }
        }

        private void OpenUrl(string k)
        {
            if (StringUtil.A(k))
            {
                return;
            }

            // Both browser calls in this class pass the same mode and target, with the profile and
            // window of this screen.
            BrowserHelper.a(this.Profile, this.window, null, k, BrowserHelper.BrowserMode.bVO, BrowserHelper.BrowserTarget.bVP);
        }

        /// <summary>
        /// A failed call returns with no message; only an empty URL is logged. expRefresh is not
        /// read here.
        /// </summary>
        private void OpenSubscriptionManagement()
        {
            string url = null;
            bool expRefresh = false;

            if (this._getNetwork?.Invoke()?.iJ?.GetSubscriptionUrl(out url, out expRefresh) != true)
            {
                return;
            }

            if (StringUtil.A(url))
            {
                Log2.LogNoteH(null);
                return;
            }

            BrowserHelper.a(this.Profile, this.window, null, url, BrowserHelper.BrowserMode.bVO, BrowserHelper.BrowserTarget.bVP);
        }

        /// <summary>
        /// Returns null, after logging, when subscription checks are off or no account is
        /// reachable.
        /// </summary>
        private NetworkAccount GetAccount()
        {
            if (MultiplayerSession2.IsDebugOutputEnabled() == false)
            {
                Log2.LogNoteH(null);
                return null;
            }

            NetworkAccount access = this._getNetwork?.Invoke()?.iJ;

            if (access == null)
            {
                Log2.LogNoteR(null);
                return null;
            }

            return access;
        }

        private void RefreshSubscription()
        {
            // A null account makes _subscription null, which the panel then reports as a
            // connection failure.
            this._subscription = this.GetAccount()?.GetSubscriptionStatus(true, ref _defaultAccountMessage, true);

            this.OnData((object) null);
        }

        private void ShowMessagesAgain()
        {
            this._showMessages = true;

            this.OnData(null);
        }

        /// <summary>
        /// Back is swallowed when the trial offer dialog opens. The screen then closes only if the
        /// player answers no.
        /// </summary>
        private void HandleBack()
        {
            if (this.OfferExtraTrial())
            {
                return;
            }

            this.CloseScreen();
        }

        /// <summary>
        /// Every check must pass: an account, the panel shown, a status with a Level, an expired
        /// status, no earlier offer, nothing pending, and at least Level.Value days between
        /// ExpiryDate and CalendarDate.k(). With Level 14, an expiry 20 days back allows the offer,
        /// and one 10 days back does not.
        /// </summary>
        private bool OfferExtraTrial()
        {
            ExtraTrialOffer offer = new ExtraTrialOffer();

            offer.owner = this;
            offer.account = this._getNetwork?.Invoke()?.iJ;

            if (offer.account == null)
            {
                return false;
            }

            if (this._showMessages != true)
            {
                return false;
            }

            if (this._subscription == null)
            {
                return false;
            }

            if (!this._subscription.Value.Level.HasValue)
            {
                return false;
            }

            if (this._subscription.Value.IsExpired() == false)
            {
                return false;
            }

            // Already asked.
            if (this._trialOffered == true)
            {
                return false;
            }

            // Already started.
            if (this._subscription.Value.IsPending == true)
            {
                return false;
            }

            // Not enough days since the expiry date.
            if ((CalendarDate.k() - this._subscription.Value.ExpiryDate).TotalDays < this._subscription.Value.Level.Value)
            {
                return false;
            }

            // Set before the dialog opens, so later back presses close the screen instead of
            // making the offer again.
            this._trialOffered = true;

            this.window.b("EXTRA FREE TRIAL OFFER!", "Would you like an extra 30 days free trial?", offer.OnTrialConfirmed);

            return true;
        }

        private void CloseScreen()
        {
            this._showMessages = null;

            this.window.A();
        }

        public override void OnEvent(InputEvent k)
        {
            // Virtual functions must be overridden, but do not have to do anything.
        }

        #region Nested type: ButtonOffsetSelectors

        /// <summary>
        /// Holds the two selectors passed to Min and Max in OnData. They are static and built once
        /// from the single Instance.
        /// </summary>
        [Serializable]
        private sealed class ButtonOffsetSelectors
        {
            public static Func<Button, float> MinOffsetSelector;
            public static Func<Button, float> MaxOffsetSelector;
            public static readonly ButtonOffsetSelectors Instance = new ButtonOffsetSelectors();

            public ButtonOffsetSelectors()
            {
            }

            internal float GetPositionX(Button k)
            {
                return k.aF();
            }

            internal float GetPositionY(Button k)
            {
                return k.aG();
            }
        }

        #endregion

        #region Nested type: ExtraTrialOffer

        /// <summary>
        /// Carries the account and the owning screen into the offer dialog's callback, which
        /// receives only the dialog result.
        /// </summary>
        private sealed class ExtraTrialOffer
        {
            public NetworkAccount account;
            public NetworkGameSelectScreen owner;

            public ExtraTrialOffer()
            {
            }

            internal void OnTrialConfirmed(WindowManager.DialogResult k)
            {
                // Runs for either answer, before the result is checked.
                this.account.SetShowPrompt(true);

                if (k == WindowManager.DialogResult.BSO)
                {
                    ExtraTrialCallback callback = new ExtraTrialCallback();

                    callback.parentOffer = this;

                    // On success the screen is redrawn and a confirmation follows, whose dismissal
                    // opens trialUrl. On failure the screen is redrawn only when expRefresh is
                    // true. The apology dialog's dismissal also opens trialUrl, which OpenUrl
                    // ignores when StringUtil.A flags it.
                    if (this.account.FetchSubscription(true, out callback.trialUrl, out var expRefresh))
                    {
                        if (StringUtil.a(callback.trialUrl))
                        {
                            Log2.LogStep("Got url: " + callback.trialUrl);
                        }

                        this.owner.OnData(null);

                        this.owner.window.A((string)null, "You extra free trial has started.", callback.OnTrialDismissed);

                        return;
                    }

                    if (expRefresh == true)
                    {
                        this.owner.OnData(null);
                    }

                    this.owner.window.A("Sorry", "There was a problem activating the extra free trial.", callback.OnTrialAcknowledged);
                }
                else
                {
                    // 'No' was pressed.
                    this.owner.CloseScreen();
                }
            }
        }

        #endregion

        #region Nested type: ExtraTrialCallback

        /// <summary>
        /// Keeps the trial URL filled by FetchSubscription's out argument. Both handlers open it
        /// whatever the dialog result.
        /// </summary>
        private sealed class ExtraTrialCallback
        {
            public string trialUrl;
            public ExtraTrialOffer parentOffer;

            public ExtraTrialCallback()
            {
            }

            internal void OnTrialDismissed(WindowManager.DialogResult k)
            {
                this.parentOffer.owner.OpenUrl(this.trialUrl);
            }

            internal void OnTrialAcknowledged(WindowManager.DialogResult k)
            {
                this.parentOffer.owner.OpenUrl(this.trialUrl);
            }
        }

        #endregion

    }
}
