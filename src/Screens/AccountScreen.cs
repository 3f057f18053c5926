/*
 * Builds an account screen that shows a user's details, online ranking totals and recent games,
 * and reacts to its buttons. OnData fetches the account and its two rankings, picks a colour
 * palette, may try a connection, then calls RefreshControls. RefreshControls lays out the controls
 * and fills the info, rankings and games lists from the cached account data and rankings. The
 * first OnRedraw calls RefreshFromServer once. OnCommand routes each button to a handler, and
 * several handlers open dialogs whose callbacks do the work. SyncAccountWithServer copies changed
 * server fields into the local account data and reruns RefreshControls after each change.
 */
using Account;
using Utilities;
using App.Widgets;
using App.Cameras;
using Game;
using App.Menus;
using App.Core;
using Engine;

namespace Screens
{
    /// <summary>
    /// OnData sets the account, accountData and ranking fields that RefreshControls and the fill
    /// methods read, so it has to run before them. RefreshFromServer and SyncAccountWithServer also
    /// end in RefreshControls.
    /// </summary>
    public class AccountScreen : AccountProfileWindow
    {
        /// <summary>
        /// Read for its State flags when placing the back button and the main window. It may be
        /// null, so each use goes through null-conditional access.
        /// </summary>
        private LaunchManager launchManager;
        /// <summary>
        /// Both providers are delegates invoked when needed rather than values captured once.
        /// accountProvider supplies the object whose iJ is the account. profileProvider supplies
        /// the current MultiplayerSession2, which decides the game type and the unranked message,
        /// and both results are passed to Logout.
        /// </summary>
        private AccountScreens.AccountProvider accountProvider;
        private AccountScreens.ProfileProvider profileProvider;
        private NetworkAccount account;
        private NetworkAccount.AccountData accountData;
        /// <summary>
        /// Snapshots taken in OnData. FillGamesList reads only the all-time records, while
        /// FillRankingsList shows both rankings side by side and tolerates either being null.
        /// </summary>
        private NetworkAccount.RoomRanking allTimeRanking;
        private NetworkAccount.RoomRanking monthlyRanking;
        /// <summary>
        /// Set after the first OnRedraw's RefreshFromServer call and never cleared in this class,
        /// so the automatic server refresh happens once per instance.
        /// </summary>
        private bool refreshed;
        /// <summary>
        /// Set only when TryConnect succeeds, so a failed attempt is tried again on the next
        /// OnData.
        /// </summary>
        private bool connectAttempted;
        /// <summary>
        /// Email cut to fit the current layout. RefreshControls builds it before FillInfoList shows
        /// it for guest accounts.
        /// </summary>
        private string shortEmail;
        /// <summary>
        /// Both values feed DateParser.FormatDate in FillGamesList. They are set in OnData from the
        /// current date and the account's country code.
        /// </summary>
        private int currentYear;
        private bool useCountryDateFormat;
        /// <summary>
        /// Palette chosen in OnData by window.g(). The Dim variants colour games-list cells for
        /// non-spectator entries. The full variants colour spectator entries and the ranking rows.
        /// </summary>
        private ColourRGBA labelColour;
        private ColourRGBA valueColour;
        private ColourRGBA winColourDim;
        private ColourRGBA winColour;
        private ColourRGBA placeColourDim;
        private ColourRGBA placeColour;
        private ColourRGBA lossColourDim;
        private ColourRGBA lossColour;
        private ColourRGBA highlightColour;

        /// <summary>
        /// Static because the static OnRankingsInfoResult callback needs them. Each
        /// ShowRankingsInfo call overwrites both, so the callback uses whatever the latest call
        /// stored.
        /// </summary>
        private static DisplayProfile rankingsInfoProfile;
        private static WindowManager rankingsInfoWindowManager;

        public AccountScreen(ScreenHost host,
                    LaunchManager launcher,
                    AccountScreens.AccountProvider accountSource,
                    AccountScreens.ProfileProvider profileSource) :

            base(host)
        {
            launchManager = launcher;
            accountProvider = accountSource;
            profileProvider = profileSource;
        }

        /// <summary>
        /// The order of steps matters. Account and options come first because every later step
        /// reads them. The palette, rankings and date fields are all set before RefreshControls,
        /// because the fill methods it calls use them. The back-button and games-area adjustments
        /// follow once RefreshControls has run.
        /// </summary>
        override public void OnData(object data)
        {
            account = accountProvider?.Invoke()?.iJ;
            Log2.LogCondition(account != null, "No account");
            accountData = account.GetAccountData();
            Log2.LogCondition(accountData != null, "No account options");

            // When CanAutoRetry() is true, a Normal room for this program is registered with the
            // account before the rankings are read. RefreshControls picks Competitive as the game
            // type under the same condition.
            if (MultiplayerSession2.CanAutoRetry())
            {
                account.AddRoomRanking(new NetworkMessages.Room(account.GetProgramName(),
                                    NetworkMessages.GameType.Normal,
                                    null));
            }

            // window.g() selects between a palette built on black labels and values and one built
            // on white. In the black palette the loss colours also pass through E(0.3f).
            if (window.g())
            {
                labelColour = new ColourRGBA(Colour.Black, 0.4f);
                valueColour = new ColourRGBA(Colour.Black, 1);
                winColourDim = new ColourRGBA(Colour.GreenA3, 0.7f);
                winColour = new ColourRGBA(Colour.GreenA3, 1);
                placeColourDim = new ColourRGBA(Colour.Gray3, 0.7f);
                placeColour = new ColourRGBA(Colour.Gray3, 0.8f);
                lossColourDim = new ColourRGBA(Colour.RedA2, 0.7f).E(0.3f);
                lossColour = new ColourRGBA(Colour.RedA2, 1f).E(0.3f);
                highlightColour = new ColourRGBA(Colour.PinkB3, 0.3f);
            }
            else
            {
                labelColour = new ColourRGBA(Colour.White, 0.5f);
                valueColour = new ColourRGBA(Colour.White, 1);
                winColourDim = new ColourRGBA(Colour.GreenA, 0.7f);
                winColour = new ColourRGBA(Colour.GreenA, 1);
                placeColourDim = new ColourRGBA(Colour.Gray, 0.7f);
                placeColour = new ColourRGBA(Colour.Gray, 0.8f);
                lossColourDim = new ColourRGBA(Colour.RedA, 0.7f);
                lossColour = new ColourRGBA(Colour.RedA, 1f);
                highlightColour = new ColourRGBA(Colour.PinkB1, 0.3f);
            }

            // The first argument tells the two rankings apart: false gives the all-time ranking
            // and true the monthly one. Both are cached for the fill methods.
            allTimeRanking = account.GetCurrentRanking(false, false, false);
            monthlyRanking = account.GetCurrentRanking(true, false, false);
            bool serverError;

            // A connection is tried only when the account is verified but its details are not yet
            // IsSetup2. Once an attempt succeeds, later OnData calls skip this step.
            if (!connectAttempted && accountData.IsVerified &&
                !accountData.Details.IsSetup2)
            {
                if (account.TryConnect(out serverError, NetworkAccount.AccountType.None, null, true))
                {
                    connectAttempted = true;
                }
            }

            // The year is cached so each game's date is formatted against it. The country code
            // decides whether the country-specific date format is used.
            var dateNow = CalendarDate.K();
            currentYear = dateNow.Year;
            useCountryDateFormat = CalendarDate.A(accountData.Details.CountryCode);

            MainWindow?.Z();
            MainWindow?.Y();

            // Runs before the layout adjustments below, so those adjustments work on controls that
            // RefreshControls has already configured.
            RefreshControls();

            if (DeviceDetector.IsHybridDesktopOrOff())
            {
                MainWindow.aX();
            }

            // Back-button handling applies only on a hybrid desktop or an active hybrid tablet.
            // With the launcher's CCV flag set, the launcher configures the screen and the games
            // area heights are recomputed from BackButton.aD() less the layout gap. Without the
            // flag, the button is placed from the main window's values.
            if (DeviceDetector.IsHybridDesktopOrOff() ||
                DeviceDetector.IsHybridTabletActive())
            {
                if (BackButton != null)
                {
                    if (launchManager?.State?.CCV == true)
                    {
                        LaunchManager.ConfigureScreen(ScreenInfo, BackButton, true, true);

                        if ((GamesBackground?.n() ?? false) &&
                            (((Button)GamesButton)?.n() ?? false))
                        {
                            var adjLayout = LaunchManager.GetLayoutMetrics(ScreenInfo);
                            BackButton.H(MainWindow.aE() - adjLayout.Gap);
                            // refShadowY is measured before GamesBackground is resized, so
                            // GamesButton keeps the same difference from the background's aG().
                            // For example, background 200 and button 190 give 10; after the
                            // background becomes 150, the button is set to 140. Measuring it
                            // afterwards would lose that offset.
                            var refShadowY = GamesBackground.aG() - GamesButton.aG();
                            GamesBackground.SetHeightTo(BackButton.aD() - adjLayout.Gap);
                            GamesButton.SetHeightTo(GamesBackground.aG() - refShadowY);
                        }
                    }
                    else
                    {
                        if (MainWindow.A() &&
                            MainWindow.@as())
                        {
                            BackButton.at();
                        }
                        else
                        {
                            BackButton.AlignRightEdge();
                            BackButton.H(MainWindow.aE() - MainWindow.aP() - 10);
                        }
                    }
                }
            }

            // The first argument is true only when the launcher's CCv flag is set; this is a
            // different member from CCV above. A null launchManager or State gives false.
            MainWindow.A(launchManager?.State?.CCv == true ? true : false,
                    0.1,
                    false,
                    1f,
                    true);

            account.PrepareNetworkSetup();
        }

        /// <summary>
        /// Pulls both rankings from the server and rebuilds the controls. It returns silently when
        /// the account is missing or not set up, so the "Contacting server" notice appears only for
        /// set-up users.
        /// </summary>
        private void RefreshFromServer()
        {
            if (account?.IsUserSetup() != true)
            {
                return;
            }

            window.c(null, "Contacting server ... ");

            // The single & evaluates both UpdateRanking calls even when the first fails, so the
            // monthly ranking is still requested. updated is true only if both succeed.
            bool updated = account.UpdateRanking(false, false) & account.UpdateRanking(true, false);
            window.ap();
            if (!updated)
            {
                window.c("Could not get information from server.");
            }

            // Controls are rebuilt even after a failure, so they show whatever the ranking fields
            // hold.
            RefreshControls();
        }

        /// <summary>
        /// Rebuilds each section from the cached fields: info list, action buttons, avatar,
        /// rankings list, games list and the game-type state. It does nothing until accountData has
        /// Details and InfoButton exists. It is called again after every server change, and each
        /// fill method first calls J() on its list before adding rows.
        /// </summary>
        private void RefreshControls()
        {
            if (!(accountData?.Details is NetworkAccount.AccountDetails info))
            {
                return;
            }

            if (InfoButton == null)
            {
                return;
            }

            // Reset on each pass, so it stays null unless the details are IsSetup2.
            shortEmail = null;

            if (info.IsSetup2)
            {
                // Email length limits per layout, indexed by
                // ScreenInfo.A(DisplayProfile.Layout.Unset), which must be 0 to 4; -1 means no
                // limit. With a limit of 16, a 25-character email becomes its first 13 characters
                // plus "...", 16 in total. An email of 16 characters or fewer is kept whole.
                var m = new int[5] { -1, 16, 20, 16, 20 };
                if (m[(int)ScreenInfo.A(DisplayProfile.Layout.Unset)] < 0)
                {
                    shortEmail = info.Email;
                }
                else if (info.Email.Length >
                    m[(int)ScreenInfo.A(DisplayProfile.Layout.Unset)])
                {
                    shortEmail =
                        info.Email.Substring(0,
                            m[(int)ScreenInfo.A(DisplayProfile.Layout.Unset)] - 3) + "...";
                }
                else
                {
                    shortEmail = info.Email;
                }
            }

            if (InfoButton != null)
            {
                InfoButton.A(false,
                        0f,
                        0f,
                        null,
                        true,
                        null,
                        null,
                        true,
                        0.6f,
                        true,
                        1f,
                        null,
                        null,
                        null);

                ((Button)InfoButton).q();

                // Matches what FillInfoList writes. Under IsSetup2 the rows are label and value
                // pairs, so InfoButton is given 2 and Right alignment for index 0. Otherwise there
                // is the single "Not Connected" row, so it is given 1.
                if (accountData.Details.IsSetup2)
                {
                    InfoButton.A(false,
                            false,
                            false,
                            false,
                            0,
                            false,
                            0f);
                    InfoButton.A(false,
                            0f,
                            0f,
                            0f,
                            true,
                            null,
                            null,
                            true,
                            0.9f,
                            true,
                            1f,
                            null,
                            null,
                            null);
                    InfoButton.A(2);
                    InfoButton.A(0, TextRenderer.HorizontalAlign.Right);
                    InfoButton.A(1, TextRenderer.HorizontalAlign.None);
                    // Indexed by the same layout value as the email limits, so it also needs five
                    // entries. Only layout index 3 widens index 0 to 40.
                    int[] cellWidth = { 35, 35, 35, 40, 35 };
                    InfoButton.A(0, cellWidth[(int)ScreenInfo.A(DisplayProfile.Layout.Unset)], true);
                }
                else
                {
                    InfoButton.A(false,
                            false,
                            false,
                            false,
                            0,
                            false,
                            0f);
                    InfoButton.A(false,
                            0f,
                            0f,
                            0f,
                            false,
                            0f,
                            0f,
                            false,
                            0f,
                            false,
                            0f,
                            null,
                            null,
                            null);

                    InfoButton.A(1);
                }

                // Runs after shortEmail is set above, because guest rows display it.
                FillInfoList();
            }

            // For a verified account, DisconnectButton's new coordinate is derived from
            // EditDetailsButton and its offset from UpdateDetailsButton, so those two must already
            // be placed. The hybrid phone check chooses which accessor pair is used.
            if (VerifyButton != null)
            {
                if (account?.GetAccountData().IsVerified == true)
                {
                    VerifyButton.at();

                    if (DeviceDetector.IsHybridPhoneActive() && ScreenInfo.aS())
                    {
                        DisconnectButton.G(EditDetailsButton.aG() + (EditDetailsButton.aF() - UpdateDetailsButton.aG()));
                    }
                    else
                    {
                        DisconnectButton.f(EditDetailsButton.af() + (EditDetailsButton.ae() - UpdateDetailsButton.af()));
                    }
                }
            }

            // When the feature is disabled, the edit, disconnect and delete buttons get at().
            // VerifyButton is then moved against EditDetailsButton or just past
            // UpdateDetailsButton, depending on ScreenInfo.C.
            if (NetworkAccount.IsFeatureDisabled())
            {
                EditDetailsButton?.at();
                DisconnectButton?.at();
                DeleteButton?.at();

                if (ScreenInfo.C(DisplayProfile.Layout.Unset))
                {
                    VerifyButton.a(EditDetailsButton.x());
                }
                else
                {
                    VerifyButton.d(UpdateDetailsButton.af() + 10);
                }
            }

            // When ScreenInfo.C returns false, the action buttons whose n() is true are collected
            // in a fixed order: Update, Edit, Verify, Disconnect, Delete. They are handed to
            // MainWindow.A with 10f, so changing the order here changes their arrangement.
            if (ScreenInfo.C(DisplayProfile.Layout.Unset) == false)
            {
                System.Collections.Generic.List<Button> stack =
                    new System.Collections.Generic.List<Button>();
                if (UpdateDetailsButton?.n() == true)
                {
                    stack.Add(UpdateDetailsButton);
                }

                if (EditDetailsButton?.n() == true)
                {
                    stack.Add(EditDetailsButton);
                }

                if (VerifyButton?.n() == true)
                {
                    stack.Add(VerifyButton);
                }

                if (DisconnectButton?.n() == true)
                {
                    stack.Add(DisconnectButton);
                }

                if (DeleteButton?.n() == true)
                {
                    stack.Add(DeleteButton);
                }

                MainWindow?.A(stack, true, false, 10f);
            }

            UpdateAvatarView();

            // The rankings section is filled only when GetSecondaryFlag() is true. Otherwise all
            // four rankings controls get at().
            if (Account.LoginSession.GetSecondaryFlag())
            {
                if (RankingsButton != null)
                {
                    RankingsButton.A(true,
                            true,
                            false,
                            true,
                            0,
                            false,
                            0f);
                    RankingsButton.A(3);
                    RankingsButton.A(0, TextRenderer.HorizontalAlign.Right);
                    RankingsButton.A(1, TextRenderer.HorizontalAlign.Right);
                    RankingsButton.A(2, TextRenderer.HorizontalAlign.Right);
                    // The first header is left empty for the row labels FillRankingsList writes,
                    // followed by the All Time and This Month value columns.
                    RankingsButton.A(new string[] { "", "All Time", "This Month", });
                    var m = new int[5] { 30, 30, 30, 30, 30 };
                    RankingsButton.A(0, m[(int)ScreenInfo.A(DisplayProfile.Layout.Unset)], true);
                    FillRankingsList();
                }
            }
            else
            {
                RankingsBackground?.at();
                RankingsButton?.at();
                RankingsInfoButton?.at();
                RankingsUpdateButton?.at();
            }

            if (Account.LoginSession.GetQuaternaryFlag())
            {
                if (GamesButton != null)
                {
                    GamesButton.A(true,
                            true,
                            false,
                            true,
                            0,
                            false,
                            0f);
                    ((Button)GamesButton).q();
                    // The value 1 + Level * 2 matches FillGamesList's layout: index 0 holds the
                    // date, then each player has a name and a rank. For example, Level 2 gives 5:
                    // date, Player 1, its rank, Player 2, its rank. The nine headers cover up to
                    // four players.
                    GamesButton.A(1 + Account.LoginSession.Level * 2);
                    GamesButton.A(new string[] {
                "Date",
                "Player 1",
                "",
                "Player 2",
                "",
                "Player 3",
                "",
                "Player 4",
                ""});

                    // Per-layout widths for each player's name cells (m) and rank cells (n).
                    // Layout index 2 narrows names to 12, and the date width is 15 at Level 2 and
                    // 12 otherwise.
                    var m = new int[5] { 16, 16, 12, 16, 16 };
                    var n = new int[5] { 6, 6, 6, 6, 6 };

                    //set for selected grid size
                    int lx = (int)ScreenInfo.A(DisplayProfile.Layout.Unset);

                    GamesButton.A(0, TextRenderer.HorizontalAlign.None);
                    if (Account.LoginSession.Level == 2)
                    {
                        GamesButton.A(0, 15, true);
                    }
                    else
                    {
                        GamesButton.A(0, 12, true);
                    }

                    // For Level 3 the loop sets indexes 1 to 6: px 0 gives 1 and 2, px 1 gives 3
                    // and 4, px 2 gives 5 and 6.
                    for (int px = 0; px < Account.LoginSession.Level; px++)
                    {
                        GamesButton.A(1 + px * 2, TextRenderer.HorizontalAlign.None);
                        GamesButton.A(1 + px * 2 + 1, TextRenderer.HorizontalAlign.None);
                        GamesButton.A(1 + px * 2, m[lx], true);
                        GamesButton.A(1 + px * 2 + 1, n[lx], true);
                    }

                    FillGamesList();
                }
            }
            else
            {
                GamesBackground?.at();
                GamesButton?.at();
            }

            // The game type is Competitive whenever CanAutoRetry() is true. Otherwise it is the
            // session's own type if that session is ranked or casual, and Unset in every other
            // case. Unset passes false to RankingsUpdateButton, RankingsButton and GamesButton.
            var gt = NetworkMessages.GameType.Unset;
            MultiplayerSession2 gss = profileProvider?.Invoke();

            if (MultiplayerSession2.CanAutoRetry())
            {
                gt = NetworkMessages.GameType.Competitive;
            }
            else if (gss != null &&
                gss.IsRankedOrCasual())
            {
                gt = gss.GetGameType();
            }
            RankingsUpdateButton?.A(gt != NetworkMessages.GameType.Unset);
            ((Button)RankingsButton)?.A(gt != NetworkMessages.GameType.Unset);
            ((Button)GamesButton)?.A(gt != NetworkMessages.GameType.Unset);

            // The section titles get the game-type text appended only when a type was chosen
            // outside auto-retry. Under auto-retry they keep their current text.
            if (MultiplayerSession2.CanAutoRetry() ==
                false &&
                gt != NetworkMessages.GameType.Unset)
            {
                RankingsBackground?.B("Your Level" +
                    MultiplayerSession.A(gt, true, false));

                GamesBackground?.B("Games Played" +
                    MultiplayerSession.A(gt, true, false));
            }
        }

        /// <summary>
        /// Writes the Name row, then E-Mail for guest accounts or the provider name for any other
        /// kind except None, then Country. Cell 0 of each row gets labelColour and cell 1 gets
        /// valueColour. Both null guards only log and return before J(), leaving the list
        /// untouched.
        /// </summary>
        private void FillInfoList()
        {
            if (accountData == null)
            {
                Log2.LogNoteR(null);
                return;
            }

            if (InfoButton == null)
            {
                Log2.LogNoteF(null);
                return;
            }
            InfoButton.J();

            if (accountData.Details.IsSetup2)
            {
                InfoButton.A(new string[] {
                $"{Localization.B("Scores_NameTitle", "Name", false)}:",
                accountData.UserName},
                true);
                if (accountData.AccountKind == NetworkAccount.AccountType.Guest)
                {
                    InfoButton.A(new string[] {
                        $"{Localization.B("ContactsNew_EMail", "E-Mail", false)}:",
                        shortEmail},
                        true);
                }
                else if (accountData.AccountKind != NetworkAccount.AccountType.None)
                {
                    InfoButton.A(new string[] {
                        $"Account:",
                        AccountProviders.GetProviderName(accountData.AccountKind)},
                        true);
                }
                InfoButton.A(new string[] {
                    $"{Localization.B("UserNew_CountryText", "Country", false)}:",
                    account.GetCountryInfo().ayp},
                    true);
                for (int i = 0; i < InfoButton.L(); i++)
                {
                    InfoButton.A(i, 0, labelColour);
                    InfoButton.A(i, 1, valueColour);
                }
            }
            else
            {
                InfoButton.A(new string[] {"( Not Connected. )" },
                true);
                for (int i = 0; i < InfoButton.L(); i++)
                {
                    InfoButton.A(i, labelColour);
                }
            }
        }

        /// <summary>
        /// Reapplies the avatar settings and reloads the avatar only when an AvatarButton and an
        /// avatar view both exist; otherwise nothing happens.
        /// </summary>
        private void UpdateAvatarView()
        {
            if (AvatarButton != null &&
                account.GetAvatarView() != null)
            {
                account.ApplyAvatarSettings();
                account.ReloadAvatar();
            }
        }

        /// <summary>
        /// Adds one row per all-time record; the monthly ranking is not used here. For up to four
        /// entries, names go to 1, 3, 5 and 7 and ranks to 2, 4, 6 and 8. Entries past the fourth
        /// are ignored, and fewer entries leave later cells unset. A null ranking or zero records
        /// leaves the list empty after J().
        /// </summary>
        private void FillGamesList()
        {
            if (accountData == null ||
                accountData.Details.IsSetup2 == false)
            {
                return;
            }

            if (GamesButton == null)
            {
                return;
            }
            GamesButton.J();

            if (allTimeRanking == null)
            {
                return;
            }

            int numRows = 0;
            if (allTimeRanking?.Records != null)
            { numRows = allTimeRanking.Records.Length; }

            if (numRows == 0)
            {
                return;
            }

            for (var i = 0; i < numRows; i++)
            {
                var b = allTimeRanking.Records[i];
                GamesButton.j();
                GamesButton.A(i, 0, DateParser.FormatDate(b.Timestamp.Date, useCountryDateFormat, currentYear));

                if (b.Entries != null)
                {
                    if (b.Entries.Length >= 1) GamesButton.A(i, 1, b.Entries[0].Name);
                    if (b.Entries.Length >= 2) GamesButton.A(i, 3, b.Entries[1].Name);
                    if (b.Entries.Length >= 3) GamesButton.A(i, 5, b.Entries[2].Name);
                    if (b.Entries.Length >= 4) GamesButton.A(i, 7, b.Entries[3].Name);

                    if (b.Entries.Length >= 1) GamesButton.A(i, 2, b.Entries[0].Rank.ToString());
                    if (b.Entries.Length >= 2) GamesButton.A(i, 4, b.Entries[1].Rank.ToString());
                    if (b.Entries.Length >= 3) GamesButton.A(i, 6, b.Entries[2].Rank.ToString());
                    if (b.Entries.Length >= 4) GamesButton.A(i, 8, b.Entries[3].Rank.ToString());

                    // run 0 colours the name cell and run 1 the rank cell, so both cells of a
                    // player share one colour. For example, the second entry colours indexes 3 and
                    // 4.
                    for (var run = 0; run < 2; run++)
                    {
                        if (b.Entries.Length >= 1) GamesButton.A(i, 1 + run, GetEntryColour(b.Entries[0]));
                        if (b.Entries.Length >= 2) GamesButton.A(i, 3 + run, GetEntryColour(b.Entries[1]));
                        if (b.Entries.Length >= 3) GamesButton.A(i, 5 + run, GetEntryColour(b.Entries[2]));
                        if (b.Entries.Length >= 4) GamesButton.A(i, 7 + run, GetEntryColour(b.Entries[3]));
                    }
                }
            }
        }

        /// <summary>
        /// Spectator entries get the full colours and all others the Dim ones, with the same
        /// priority in both: IsPlaying beats IsBot, which beats IsReady; highlightColour is shared.
        /// A spectator bot that is not playing gets winColour, and the same entry without
        /// IsSpectator gets winColourDim.
        /// </summary>
        private ColourRGBA GetEntryColour(NetworkAccount.RankingEntry entry)
        {
            if (entry.IsSpectator)
            {
                if (entry.IsPlaying)
                {
                    return highlightColour;
                }
                if (entry.IsBot)
                {
                    return winColour;
                }
                if (entry.IsReady)
                {
                    return lossColour;
                }

                return placeColour;
            }

            if (entry.IsPlaying)
            {
                return highlightColour;
            }
            if (entry.IsBot)
            {
                return winColourDim;
            }
            if (entry.IsReady)
            {
                return lossColourDim;
            }

            return placeColourDim;
        }

        /// <summary>
        /// Builds the Level, Played, Won, Placed and Lost rows with all-time and monthly values. If
        /// only one ranking exists, the other column shows "0" through FormatWithPercent. With
        /// neither ranking, one message row depends on whether the current session is ranked or
        /// casual.
        /// </summary>
        private void FillRankingsList()
        {
            if (accountData == null ||
                 accountData.Details.IsSetup2 == false)
            {
                return;
            }

            if (RankingsButton == null)
            {
                return;
            }
            RankingsButton.J();

            if (allTimeRanking != null ||
                monthlyRanking != null)
            {
                // Level and Played pass a total of 0, so they show bare numbers. Won, Placed and
                // Lost divide by Capacity to add a percentage.
                RankingsButton.A(new string[] {
                    "Level:",
                    FormatWithPercent(allTimeRanking?.Score, 0),
                    FormatWithPercent(monthlyRanking?.Score, 0),
                }, true);

                RankingsButton.A(new string[] {
                    "Played:",
                    FormatWithPercent(allTimeRanking?.Capacity, 0),
                    FormatWithPercent(monthlyRanking?.Capacity, 0),
                }, true);

                RankingsButton.A(new string[] {
                    "Won:",
                    FormatWithPercent(allTimeRanking?.UsedCount, allTimeRanking?.Capacity),
                    FormatWithPercent(monthlyRanking?.UsedCount, monthlyRanking?.Capacity),
                }, true);

                RankingsButton.A(new string[] {
                    "Placed:",
                    FormatWithPercent(allTimeRanking?.GetRemaining(), allTimeRanking?.Capacity),
                    FormatWithPercent(monthlyRanking?.GetRemaining(), monthlyRanking?.Capacity),
                }, true);

                RankingsButton.A(new string[] {
                    "Lost:",
                    FormatWithPercent(allTimeRanking?.ReservedCount, allTimeRanking?.Capacity),
                    FormatWithPercent(monthlyRanking?.ReservedCount, monthlyRanking?.Capacity),
                }, true);

                // Colours are applied by row index, so rows 2, 3 and 4 must stay Won, Placed and
                // Lost to get the win, place and loss colours. Reordering the rows above requires
                // changing this block too.
                for (var row = 0; row < RankingsButton.L(); row++)
                {
                    RankingsButton.A(row, 0, labelColour);
                }
                for (var col = 1; col <= 2; col++)
                {
                    RankingsButton.A(0, col, valueColour);
                    RankingsButton.A(1, col, valueColour);
                    RankingsButton.A(2, col, winColour);
                    RankingsButton.A(3, col, placeColour);
                    RankingsButton.A(4, col, lossColour);
                }
            }
            else
            {
                var gss = profileProvider?.Invoke();
                if (gss != null && gss.IsRankedOrCasual())
                {
                    RankingsButton.A(new string[] {"( Not Ranked Yet )" },
                        true);
                }
                else
                {
                    RankingsButton.A(new string[] {"(Not logged in)" },
                        true);
                }
            }
        }

        /// <summary>
        /// A null part counts as 0. A null or zero total skips the percentage, which also avoids
        /// dividing by zero. For part 3 and total 8, per is 37.5, and the result is "3 (" followed
        /// by MathUtil.a(37.5) and "%)".
        /// </summary>
        private string FormatWithPercent(uint? part, uint? total)
        {
            if (part == null)
            {
                part = 0;
            }
            if (total == null ||
                total == 0)
            {
                return part.ToString();
            }

            var per = ((float)part.Value * 100f) /
                    (float)total.Value;

            return string.Format("{0} ({1}%)",
                                    part,
                                    MathUtil.a(per));
        }

        /// <summary>
        /// Updates the avatar view on every redraw while AvatarButton.n() is true.
        /// RefreshFromServer is called on the first redraw only, and refreshed is set even when
        /// that call returned early or failed, so no automatic retry follows.
        /// </summary>
        override public void OnRedraw()
        {
            if (AvatarButton?.n() ?? false)
            {
                account.GetAvatarView()?.Update();
            }

            if (!refreshed)
            {
                RefreshFromServer();
                refreshed = true;
            }
        }

        /// <summary>
        /// Reacts only to InputEvent.Yc. It needs AvatarButton to pass n() and fail Bk(), and an
        /// avatar view to exist. The bubble is then shown at AvatarButton.am() deflated by 2f.
        /// </summary>
        override public void OnEvent(InputEvent ev)
        {
            if (ev == InputEvent.Yc)
            {
                Engine.Dimension b, b2;
                SpeechBubble c;
                if (AvatarButton?.n() == true &&
                    account.GetAvatarView() != null)
                {
                    if (AvatarButton.Bk() == false)
                    {
                        c = account.GetAvatarView();
                        {
                            b = AvatarButton.am();
                            b2 = DimensionExtensions.Deflate(in b, 2f);
                        }

                        c.ShowBubble(in b2,
                            false,
                            true,
                            true,
                            false);
                    }
                }
            }
        }

        /// <summary>
        /// Maps each button to its handler and returns true when one matched. BackButton is
        /// compared before the general aX() test, and any other button returns false.
        /// </summary>
        override public bool OnCommand(Button button, Button.ButtonSnapshot snapshot)
        {
            if (button == UpdateDetailsButton)
            {
                SyncAccountWithServer();
            }
            else if (button == EditDetailsButton)
            {
                ChangeEmail();
            }
            else if (button == AvatarButton)
            {
                ShowAvatarScreen();
            }
            else if (button == VerifyButton)
            {
                CheckVerification();
            }
            else if (button == DisconnectButton)
            {
                ConfirmDisconnect();
            }
            else if (button == DeleteButton)
            {
                ConfirmDelete();
            }
            else if (button == RankingsInfoButton)
            {
                ShowRankingsInfo(ScreenInfo, window);
            }
            else if (button == RankingsUpdateButton)
            {
                RefreshFromServer();
            }
            else if (button == BackButton)
            {
                Close();
            }
            else if (button.aX())
            {
                Close();
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fetches the user's record and copies changed fields into accountData, calling
        /// RefreshControls after each change. It returns false without changes when accountData is
        /// missing, the details are not IsSetup2, the server gives no record, or the server's
        /// nickname differs from the local user name. ChangeEmail depends on this result.
        /// </summary>
        internal bool SyncAccountWithServer()
        {
            if (accountData == null)
            {
                Log2.LogStep("No account options.");
                return false;
            }

            if (accountData.Details.IsSetup2 == false)
            {
                window.C("Connect or Register first");
                return false;
            }

            window.c(null, "Contacting server...");

            var online = AccountService.GetUserInfo(accountData.UserName, accountData.ExtraId, out bool serverError, true);
            window.ap();
            if (online == null)
            {
                window.c("Could not get information from server.");
                return false;
            }

            if (StringUtil.A(accountData.UserName, online.Nickname) == false)
            {
                Log2.LogStep("Username " +
                    accountData.UserName +
                    " is not the same as on the server (" +
                    online.Nickname + ").");
                window.c("There was a problem getting your user information.");
                return false;

            }

            if (StringUtil.A(accountData.Details.Email, online.CountryCode) == false)
            {
                Log2.LogSuccess("Email is now: " + online.CountryCode);
                accountData.Details.Email = online.CountryCode;
                RefreshControls();
            }

            if (StringUtil.A(accountData.Details.CountryCode, online.AvatarUrl) == false)
            {
                Log2.LogSuccess("Country code is now: " + online.AvatarUrl);
                accountData.Details.CountryCode = online.AvatarUrl;
                RefreshControls();
            }

            // The avatar ids are replaced together when either differs.
            if (account.GetAvatarView() != null &&
                (StringUtil.A(accountData.Details.PrimaryAvatarId, online.RankIndex) == false ||
                StringUtil.A(accountData.Details.SecondaryAvatarId, online.Bio) == false))
            {
                Log2.LogSuccess("Avatar has been updated.");
                accountData.Details.PrimaryAvatarId = online.RankIndex;
                accountData.Details.SecondaryAvatarId = online.Bio;
                account.ApplyAvatarSettings();
                RefreshControls();
            }

            // Verification follows Tier: any value above 0 counts as verified, so 0 or a negative
            // value clears IsVerified.
            if (accountData.IsVerified != (online.Tier > 0))
            {
                Log2.LogSuccess("Status is now: " + online.Tier.ToString());
                accountData.IsVerified = (online.Tier > 0);
                RefreshControls();
            }

            return true;
        }

        /// <summary>
        /// Repeats SyncAccountWithServer's checks with its own messages. It opens the registration
        /// screen only after a successful sync, so the form starts from the latest server data.
        /// </summary>
        internal void ChangeEmail()
        {
            if (accountData == null)
            {
                Log2.LogStep("No account options.");
                return;
            }

            if (accountData.Details.IsSetup2 == false)
            {
                window.C("Connect or Register first");
                return;
            }

            if (!SyncAccountWithServer())
            { return; }

            window.A(AccountScreens.RegistrationScreenId, "_^_Change_#_");
        }

        private void ShowAvatarScreen()
        {
            screen.A(AccountScreens.AvatarScreenId, null);
        }

        /// <summary>
        /// Asks the server for the user's rank. A positive value marks the account verified and
        /// rebuilds the controls. Zero or below opens a dialog offering to re-send the email, and
        /// its answer goes to OnResendEmailResult. With no answer, only an error message is shown.
        /// </summary>
        private void CheckVerification()
        {
            if (account == null)
            {
                return;
            }

            window.c(null, "Connecting...");

            bool answered = AccountService.GetUserRank(account.GetAccountData().UserName, out sbyte verified);
            window.ap();
            if (!answered)
            {
                window.b(null, "Problem contacting the server");
                return;
            }

            if (verified > 0)
            {
                account.GetAccountData().IsVerified = true;
                RefreshControls();
            }
            else
            {
                window.an();
                window.a("Re-send email", "Ok");

                window.B(null,
                    "An email was sent to you when you registered with information of how to verify your account.\n\nIf you cannot find the email check your mail program's \"Spam\", \"Junk\" or \"Bulk\" folders.",
                    OnResendEmailResult);
            }
        }

        /// <summary>
        /// Only the BSO result continues. A null account counts as failure, and the confirmation
        /// appears only when ConnectAccount returns true.
        /// </summary>
        private void OnResendEmailResult(WindowManager.DialogResult result)
        {
            if (result != WindowManager.DialogResult.BSO)
            {
                return;
            }

            window.c(null, "Contacting server...");

            bool resent = account != null && account.ConnectAccount(window, true);
            window.ap();
            if (resent)
            {
                window.A("The activation email was re-sent.",
                    2d,
                    false);
            }
        }

        private void ConfirmDisconnect()
        {
            window.B(null,
                "This will limit some of the game's features.\n\nContinue?",
                OnDisconnectResult);
        }

        /// <summary>
        /// On BSO, logs out with freshly invoked providers and then closes the screen. Any other
        /// result changes nothing.
        /// </summary>
        private void OnDisconnectResult(WindowManager.DialogResult result)
        {
            if (result != WindowManager.DialogResult.BSO)
            {
                return;
            }

            account.Logout(accountProvider?.Invoke(), profileProvider?.Invoke());

            Close();
        }

        private void ConfirmDelete()
        {
            window.B(null,
                "You can delete your TelriLia Network Account from your online Profile page." +
                "\n\nTo delete the local user in this app, first sign out from the main screen and then go to the load user screen." +
                "\n\nGo to your TelriLia Network Account profile page now?",
                OnDeleteResult);
        }

        /// <summary>
        /// On BSO, opens the profile page built from the user name, which is passed as null when
        /// account is null.
        /// </summary>
        private void OnDeleteResult(WindowManager.DialogResult result)
        {
            if (result != WindowManager.DialogResult.BSO)
            {
                return;
            }

            BrowserHelper.a(ScreenInfo,
                window,
                null,
                AccountProviders.GetProfileUrl(account?.GetUserName()),
                BrowserHelper.BrowserMode.Account,
                BrowserHelper.BrowserTarget.Default);
        }

        /// <summary>
        /// Shared by BackButton, any aX() button and a confirmed disconnect.
        /// </summary>
        private void Close()
        {
            shortEmail = null;
            window.A();
        }

        /// <summary>
        /// Logs and returns when either argument is null, when windowManager.p() is false, or when
        /// aN() is true. The dialog title is left out when GetQuitPermitted() is true.
        /// </summary>
        public static void ShowRankingsInfo(DisplayProfile profile, WindowManager windowManager)
        {
            if (profile == null ||
                windowManager == null)
            {
                Log2.LogNoteD(null);
                return;
            }

            if (windowManager.p() == false ||
                windowManager.aN())
            {
                Log2.LogNoteE(null);
                return;
            }

            rankingsInfoProfile = profile;
            rankingsInfoWindowManager = windowManager;
            windowManager.a("Ok", "More Info...");
            windowManager.B(MultiplayerSession2.GetQuitPermitted() ? null : "Online Rankings",
"Your online rankings are updated after each online game you play, and are calculated based on your result and also to some extent on the levels of your opponents." +
"\n\nYour level may also decline after periods of inactivity. System wide level changes may also be made from time to time on the server if deemed necessary.",
                            OnRankingsInfoResult);
        }

        /// <summary>
        /// Unlike the other dialog handlers here, BSO ends the dialog and every other result opens
        /// the rankings page. The page uses the profile and window manager stored by the latest
        /// ShowRankingsInfo call.
        /// </summary>
        private static void OnRankingsInfoResult(WindowManager.DialogResult result)
        {
            if (result == WindowManager.DialogResult.BSO)
            {
                return;
            }

            BrowserHelper.A(rankingsInfoProfile,
                rankingsInfoWindowManager,
                null,
                "network/rankings",
                BrowserHelper.BrowserMode.Info,
                BrowserHelper.BrowserTarget.Default);
        }
    }
}
