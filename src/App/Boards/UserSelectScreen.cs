/*
 * Drives the screen where a saved player is picked, a new one is started, or the game language is
 * changed. OnData rebuilds the screen each time it is entered. It loads the title and text art
 * through ApplyFileBindings, lays out the title and buttons, and may schedule an automatic load of
 * the last user with SetPendingUser. A scheduled load is timed by the pendingLoadTime and
 * tickCount fields: OnEvent counts ticks while a load is pending, and OnRedraw calls
 * LoadPendingUser once enough time has passed. The language dialog is opened by the flag button or
 * by OnRedraw, and its close handler switches language, reloads the art, saves settings and runs
 * OnData again.
 */
namespace App.Boards
{
    using System;
    using System.Collections.Generic;

    using Foundation;

    using Utilities;
    using Engine;

    using App.Menus;

    using App.Core;
    using App.Widgets;
    using Screens;
    using App.Cameras;

    public class UserSelectScreen : UserMenu
    {
        public delegate void LanguageChosenCallback();
        /// <summary>
        /// App group container identifier that GetSharedFolderPath passes to
        /// NSFileManager.GetContainerUrl.
        /// </summary>
        const string SharedGroupId = "XXXXXXXXXX.CommonFiles";
        readonly LaunchManager launchManager;
        readonly FileSystem2 fileSystem;
        readonly App.Core.UserScreenHost userScreens;
        /// <summary>
        /// Picture set used for the title when the title style is Strong; LayoutUserPanel falls
        /// back to it when playerImage is not loaded.
        /// </summary>
        readonly PictureSetManager backgroundPictures; // Background
        /// <summary>
        /// Single title texture, loaded when the title style is Light.
        /// </summary>
        readonly Texture playerImage; // Player image
        readonly Texture textImage; // Text Image
        /// <summary>
        /// Picture set used when the text style is Strong; GetSecondaryFrames hands it out.
        /// </summary>
        readonly PictureSetManager textBackgroundPictures; // Background for text image.
        /// <summary>
        /// Earliest time the pending user may be loaded, or null when no load is scheduled.
        /// SetPendingUser sets it to half a second ahead. OnData clears it, and so does OnRedraw
        /// when the load fires.
        /// </summary>
        DateTime? pendingLoadTime;
        /// <summary>
        /// Number of Tick events received while pendingLoadTime is set; reset whenever a load is
        /// scheduled or fires.
        /// </summary>
        int tickCount;
        /// <summary>
        /// When true, OnRedraw opens the language menu as soon as no dialog is open and then sets
        /// it to false; null and false both mean nothing is pending.
        /// </summary>
        bool? languageMenuPending;
        /// <summary>
        /// Set one second ahead after a language change; until then OnRedraw skips both its dialog
        /// checks and the pending-load check.
        /// </summary>
        DateTime? loadDelayUntil;
        /// <summary>
        /// Name handed to LoadPendingUser; it stays set after a load attempt.
        /// </summary>
        string pendingUserName; // user name.
        /// <summary>
        /// Language index chosen in the list dialog; recreated by every ShowLanguageMenu and read
        /// when the dialog closes with OK.
        /// </summary>
        IntHolder selectedLanguage;
        /// <summary>
        /// Called at most once per language dialog, after an OK close; it is cleared before it is
        /// invoked.
        /// </summary>
        LanguageChosenCallback languageChosenCallback;
        /// <summary>
        /// The launch manager and file system both come through the host k, so k must be non-null.
        /// The four picture holders start empty and are filled later by ApplyFileBindings.
        /// </summary>
        public UserSelectScreen(WindowManager i, App.Widgets.ScreenHost j, App.Core.UserScreenHost k) : base(i, j)
        {
            Log2.LogCondition(k != null, "No user screens");
            userScreens = k;
            launchManager = k.GetSession();
            fileSystem = launchManager.Display;
            backgroundPictures = new(Display);
            playerImage = new(Display, null, false);
            textImage = new(Display, null, false);
            textBackgroundPictures = new(Display);
        }

        /// <summary>
        /// Returns true when the active screen is any of the four screen IDs that UserScreenHost
        /// registers: select, load, new user and country. A null window is logged and gives false.
        /// </summary>
        public bool IsInLoadingState(WindowManager i)
        {
            if (i == null)
            {
                Log2.LogNoteD(null);
                return false;
            }
            if (i.GetActiveScreen() == App.Core.UserScreenHost.UserSelectState)
            {
                return true;
            }
            if (i.GetActiveScreen() == App.Core.UserScreenHost.LoadUserState)
            {
                return true;
            }
            if (i.GetActiveScreen() == App.Core.UserScreenHost.NewUserState)
            {
                return true;
            }
            if (i.GetActiveScreen() == CountryFlagDisplay.CountryKey)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Rebuilds the screen on entry; it is also called again after a failed load and after a
        /// language change. The local k is the auto-load flag. It starts false, is set by
        /// TryGetLastUser, and is forced back to false when a module action is pending or a
        /// language must be chosen first.
        /// </summary>
        public override void OnData(object i)
        {
            if (MainWindow != null)
            {
                MainWindow.ResetScroll();
                MainWindow.ResetSelection();
            }
            pendingLoadTime = null;
            tickCount = 0;
            string j = null;
            bool k = false;
            // The list is refreshed before the Manage button is enabled, because the enable test
            // reads its user count.
            UserListView l = userScreens.GetUserListScreen();
            if (l != null)
            {
                l.Refresh();
            }
            else
            {
                Log2.LogStep("No ulCC.");
            }
            if (ManageButton != null)
            {
                ManageButton.SetVisible(!DeviceDetector.IsSmallScreen());
                ManageButton.SetEnabled(l != null && l.GetUserCount() > 0);
            }
            else
            {
                Log2.LogStep("No manage button");
            }
            if (l != null)
            {
                string m;
                // When a last user is reported, the name comes from the saved LastUserLoaded
                // setting, not from the list's out value.
                if (l.TryGetLastUser(out k, out m))
                {
                    j = launchManager.Module.Settings.LastUserLoaded;
                }
                // On a hybrid phone or tablet with no users yet, the New button gets a fixed
                // rectangle 400 wide and 40 high at y 400.
                if (DeviceDetector.IsHybridPhoneOrTablet() && l.GetUserCount() == 0)
                {
                    NewButton.SetRect(120f, 400f, 400f, 40f);
                }
            }
            this.ShowSplashOverlay();
            if (launchManager.State.ShowCountryFlag || launchManager.State.LanguageSelection && Localization.LanguageCount() > 1)
            {
                launchManager.Overlay?.CanShow();
            }
            // Must run before LayoutUserPanel, which takes the title picture from the textures
            // loaded here.
            ApplyFileBindings();
            this.LayoutUserPanel(TitlePicture, false);
            this.UpdateUserAvatar(window, LangFlagButton);
            // In landscape on a hybrid phone, the language flag is moved 5 units below the title's
            // bottom edge, but only when both are visible.
            if (DeviceDetector.IsHybridPhoneActive() && Display.IsLandscape())
            {
                if (TitlePicture?.IsVisible() ?? false)
                {
                    if (LangFlagButton?.IsVisible() ?? false)
                    {
                        LangFlagButton.SetPositionY(TitlePicture.GetBottomEdge() + 5f);
                    }
                }
            }
            if (LoadProgressLabel != null)
            {
                LoadProgressLabel.Hide();
            }
            DeviceButton?.Hide();
            ImportButton?.Hide();
            // Flow layout stacks all visible buttons with LayoutButtons. Otherwise New, SignIn,
            // Manage and Exit are collected in that order, and only if visible, and then arranged
            // through the New button's layout.
            if (this.IsFlowActive())
            {
                LayoutButtons(Display, this.GetVisibleButtons(), TitlePicture);
            }
            else
            {
                List<Button> n = new();
                if (NewButton?.IsVisible() ?? false)
                {
                    n.Add(NewButton);
                }
                if (SignInButton?.IsVisible() ?? false)
                {
                    n.Add(SignInButton);
                }
                if (ManageButton?.IsVisible() ?? false)
                {
                    n.Add(ManageButton);
                }
                if (ExitButton?.IsVisible() ?? false)
                {
                    n.Add(ExitButton);
                }
                NewButton?.GetLayout().Arrange(n, true, false, null);
                NewButton?.GetLayout().Arrange(n, true, false, 0f);
            }
            NewButton?.GetLayout().Animate(this.IsAutoLayoutEnabled(), 0.1, false, 1f, false);
            if (this.IsAutoLayoutEnabled())
            {
                TitlePicture?.ClearAnimation();
            }
            // A pending module action cancels the automatic user load; the action itself runs at
            // the very end, after the screen is laid out.
            if (launchManager.Module.HasPendingAction())
            {
                k = false;
            }
            // Language selection is on but no language has been saved yet, so the load is
            // cancelled and OnRedraw is asked to open the language menu.
            if (launchManager.State.LanguageSelection && StringUtil.IsEmpty(launchManager.Module.Settings.LanguageName))
            {
                k = false;
                languageMenuPending = true;
            }
            // Auto-load needs both a saved name and a flag that survived the checks above.
            if (StringUtil.IsNotEmpty(j) & k)
            {
                this.SetPendingUser(j);
            }
            if (launchManager.Module.HasPendingAction())
            {
                launchManager.Module.RunPendingAction(window);
            }
        }

        /// <summary>
        /// Returns State.FlowLayout, or false (with a log) when the launch manager or its state is
        /// null.
        /// </summary>
        public bool IsFlowActive()
        {
            if (launchManager?.State == null)
            {
                Log2.LogNoteR(null);
                return false;
            }
            return launchManager.State.FlowLayout;
        }

        /// <summary>
        /// Stacks the buttons top-down from y 0. Each one is sized to the layout metrics' MenuWidth
        /// by ItemHeight and centred on the screen's horizontal centre. For example, with
        /// ItemHeight 40 and Gap 10, three buttons land at 0, 50 and 100. A visible l is then
        /// placed at 150, under the last button. An empty or null list returns at once, so o[0]
        /// below always exists.
        /// </summary>
        public static void LayoutButtons(DisplayProfile i, List<Button> j, Button k = null, Button l = null)
        {
            if (!ListUtil.HasItems(j))
            {
                Log2.LogNoteD(null);
                return;
            }
            LaunchManager.LayoutMetrics m = LaunchManager.GetLayoutMetrics(i);
            float n = 0f;
            List<Button> o;
            foreach (Button q in j)
            {
                q.SetAutoWidth(false);
                q.SetAutoHeight(false);
                q.SetWidth(m.MenuWidth);
                q.SetHeight(m.ItemHeight);
                q.CentreHorizontallyAt(i.GetScreen().GetCentre().X);
                q.SetPositionY(n);
                // GetHeight is read after SetHeight, so each step is the metric item height plus
                // the gap.
                n += q.GetHeight() + m.Gap;
            }
            // The extra label l is sized and placed only when visible, using TopOffset as its
            // width and the Small font.
            if (l?.IsVisible() == true)
            {
                l.SetAutoWidth(false);
                l.SetAutoHeight(false);
                l.SetWidth(m.TopOffset);
                l.SetHeight(m.LabelHeight);
                l.CentreHorizontallyAt(ListUtil.LastItem(j, true).GetCentreX());
                l.SetPositionY(n);
                l.SetFont("Small");
            }
            o = new();
            foreach (Button q in j)
            {
                o.Add(q);
            }
            // l joins the arranged list whenever it is non-null, even if it was not visible and so
            // not positioned above.
            if (l != null)
            {
                o.Add(l);
            }
            o[0].GetLayout().Arrange(o, true, false, 0f);
            // With an anchor k, the vertical arrangement is offset by minus half of k's bottom
            // edge: a bottom edge of 120 gives -60.
            if (k != null)
            {
                k.GetLayout().Arrange(o, false, true, -k.GetBottomEdge() / 2f);
            }
            else
            {
                o[0].GetLayout().Arrange(o, false, true, 0f);
            }
        }

        /// <summary>
        /// Returns State.AutoLayout, or false (with a log) when the launch manager or its state is
        /// null.
        /// </summary>
        public bool IsAutoLayoutEnabled()
        {
            if (launchManager?.State == null)
            {
                Log2.LogNoteR(null);
                return false;
            }
            return launchManager.State.AutoLayout;
        }

        /// <summary>
        /// Keeps this fixed order so the layout is stable; null buttons and hidden ones are left
        /// out.
        /// </summary>
        List<Button> GetVisibleButtons()
        {
            Button[] m = new Button[] { NewButton, SignInButton, ManageButton, ImportButton, DeviceButton, ExitButton };
            var i = new List<Button>();
            foreach (Button l in m)
            {
                if (l?.IsVisible() == true)
                {
                    i.Add(l);
                }
            }
            return i;
        }

        /// <summary>
        /// Does nothing when the overlay is already active or the splash is turned off.
        /// </summary>
        private void ShowSplashOverlay()
        {
            if (userScreens.OverlayManager.IsActive() || !launchManager.State.ShowSplash)
            {
                return;
            }
            userScreens.OverlayManager.Open(null, LaunchManager.ContentPaths.SplashTtxPath, null, null, 0f, 0f, null, null, null, this);

            // The input blocker is 240×scale wide and 240 high. It is centred on x 320 and placed
            // midway between the title's bottom (0 without a title) and 10 above the Manage
            // button's top (480 without one). For example, a title bottom of 100 and a Manage top
            // of 410 give a midpoint of 250 and a top of 130; with scale 1 the left edge is 200.
            float i = 240f * Display.Metrics.Scale;
            float j = 240f;
            float k = 0f;
            float l = 480f;
            if (TitlePicture != null)
            {
                k = TitlePicture.Area.Bottom;
            }
            if (ManageButton != null)
            {
                l = ManageButton.GetTop() - 10f;
            }
            float m = (l - k) / 2f + k;
            userScreens.OverlayManager.SetInputBlocker(320f - i / 2f, m - j / 2f, i, j, true);
            // The overlay is started and then paused at once, so it begins in a paused state.
            userScreens.OverlayManager.Start();
            userScreens.OverlayManager.Pause();
        }

        /// <summary>
        /// Schedules loading of user i. An empty name is logged and ignored. Every action button is
        /// hidden so nothing else can be chosen while the load is pending.
        /// </summary>
        public void SetPendingUser(string i)
        {
            if (StringUtil.IsEmpty(i))
            {
                Log2.LogNoteD(null);
                return;
            }
            pendingUserName = i;
            ManageButton?.Hide();
            ExitButton?.Hide();
            DeviceButton?.Hide();
            NewButton?.Hide();
            SignInButton?.Hide();
            LangFlagButton?.Hide();
            ImportButton?.Hide();
            if (!DeviceDetector.IsHybridPhoneOrTablet())
            {
                userScreens.OverlayManager.Pause();
            }
            // The load fires in OnRedraw no sooner than this; tickCount restarts so the two-tick
            // test counts only ticks after scheduling.
            pendingLoadTime = DateTime.Now.AddSeconds(0.5);
            tickCount = 0;
            // The progress label takes the Manage button's spot at its bottom-right and shows the
            // player name.
            if (LoadProgressLabel != null)
            {
                LoadProgressLabel.Show();
                if (ManageButton != null)
                {
                    LoadProgressLabel.PlaceAtRightBottom(ManageButton, 0f, 0f);
                }
                ShowLoadingText(Display, LoadProgressLabel, pendingUserName);
            }
        }

        /// <summary>
        /// Tries to load pendingUserName from the file system.
        /// </summary>
        private void LoadPendingUser()
        {
            if (StringUtil.IsEmpty(pendingUserName))
            {
                Log2.LogNoteH(null);
                return;
            }
            string i;
            bool j, k;
            Account2 l;
            // On failure, the module's last user is set to null and the buttons are restored with
            // the same visibility rules used elsewhere. OnData then runs again to rebuild the
            // screen.
            if (!fileSystem.TryLoadUser(pendingUserName, null, false, out i, out j, out k, out l))
            {
                launchManager.Module.SetLastUser(null, false, false);
                LoadProgressLabel?.Hide();
                ExitButton?.Show();
                NewButton?.SetVisible(!DeviceDetector.IsSmallScreen());
                SignInButton?.Show();
                ManageButton?.SetVisible(!DeviceDetector.IsSmallScreen());
                ManageButton?.SetEnabled((userScreens.GetUserListScreen()?.GetUserCount() > 0));
                LangFlagButton?.SetVisible(launchManager.State.LanguageSelection && Localization.LanguageCount() > 1);
                OnData(null);
                return;
            }
            // On success, the third out flag decides whether b receives the new-user screen's
            // country code. The same flag goes to the account's load callback, and then the
            // overlay is closed.
            if (k) l.b(userScreens.GetNewUserScreen()?.GetCountryCode());
            userScreens.InvokeUserCallback(l, k, false);
            userScreens.OverlayManager.Close();
        }

        /// <summary>
        /// Writes the loading caption on button j. It uses the localized "Users_LoadingPlayer"
        /// format when that key exists, and an English fallback otherwise. Tablet portrait switches
        /// to the Small3 font. An empty name gives "Loading...", and a null button returns after
        /// logging.
        /// </summary>
        public static void ShowLoadingText(DisplayProfile i, Button j, string k)
        {
            if (j == null)
            {
                Log2.LogNoteD(null);
                return;
            }
            j.ClearText();
            if (StringUtil.IsNotEmpty(k))
            {
                string l;
                if (Localization.HasKey("Users_LoadingPlayer"))
                {
                    l = Localization.GetFormatted("Users_LoadingPlayer", k);
                }
                else
                {
                    l = "Loading player " + k + "...";
                }
                j.SetCaption(l);
                if (i.GetLayout(DisplayProfile.Layout.Unset) == DisplayProfile.Layout.TabletPortrait)
                {
                    j.SetFont("Small3");
                }
            }
            else
            {
                Log2.LogHint("No user name.");
                j.SetCaption("Loading...");
            }
        }

        /// <summary>
        /// Returns the full path of the shared folder inside the app group container, or null. Null
        /// results cover: no folder name set, no container, a missing path, a path that is a file,
        /// or a directory FileStore cannot see. Any exception is logged and also gives null.
        /// </summary>
        private string GetSharedFolderPath()
        {
            if (StringUtil.IsEmpty(fileSystem.SharedFolderName))
            {
                Log2.LogNoteH(null);
                return null;
            }
            try
            {
                NSFileManager i = NSFileManager.DefaultManager;
                var j = i.GetContainerUrl(SharedGroupId);
                if (j == null)
                {
                    Log2.LogStep("Could not get group url.");
                    return null;
                }
                string k = j.Path + "/" + fileSystem.SharedFolderName;
                var l = false;
                // FileExists reports through l whether the path is a directory.
                if (!i.FileExists(k, ref l))
                {
                    Log2.LogInfo("Shared folder does not exist.");
                    return null;
                }
                // A plain file is in the folder's place, so removing it is attempted and any error
                // is ignored; null is returned either way.
                if (!l)
                {
                    Log2.LogStep("Shared folder is not a folder.");
                    try
                    {
                        i.Remove(k, out var __);
                    }
                    catch (Exception)
                    {
                    }
                    return null;
                }
                if (!FileStore.DirectoryExists(k, false))
                {
                    Log2.LogStep("Shared folder directory does not appear to exist.");
                    return null;
                }
                return k;
            }
            catch (Exception e)
            {
                Log2.LogException(e, null);
                return null;
            }
        }

        /// <summary>
        /// Turns button l into the current language's flag. It shows l only when language selection
        /// is on and more than one language exists, and hides it otherwise. A language code with no
        /// flag index (negative) clears the picture.
        /// </summary>
        public void UpdateUserAvatar(WindowManager k, Button l)
        {
            if (k == null || l == null)
            {
                return;
            }

            if (launchManager.State.LanguageSelection && Localization.LanguageCount() > 1)
            {
                l.Show();
                int langIdx = CountryFlagDisplay.CodeToIndex(Localization.CurrentLanguageCode(), false);

                if (langIdx >= 0)
                {
                    launchManager.Overlay.GetFlagTexCoords(langIdx, out TexCoords o);
                    launchManager.Overlay.ComputeFlagSize(l.GetBounds().Size, true, out Size flagSize, out float scale);
                    l.SetTexture(launchManager.Overlay.GetFlagSprite(), (sbyte)0);
                    l.SetTexCoords(in o);

                    // The flag is centred through padding: half of the leftover width and height
                    // plus 1, or plus 8 on hybrid desktop/off. For example, a 60×40 button with a
                    // 40×30 flag gives x 10 and y 5, so padding of 11 and 6.
                    float x = (l.GetBounds().W - flagSize.W) / 2f;
                    float y = (l.GetBounds().H - flagSize.H) / 2f;

                    float padding = 1f;
                    if (DeviceDetector.IsHybridDesktopOrOff())
                    {
                        padding = 8f;
                    }
                    l.SetPaddingPair(x + padding, y + padding);
                }
                else
                {
                    l.ClearPicture();
                }
            }
            else
            {
                l.Hide();
            }
        }

        public bool e() => ApplyFileBindings();
        public void G() => ResetAssets();

        /// <summary>
        /// Loads the title and text art for the current state. Each asset is loaded only if its
        /// style matches and its holder is still empty, so ResetAssets must run first to force a
        /// reload, as a language change does. Always returns true.
        /// </summary>
        public bool ApplyFileBindings()
        {
            launchManager.RegisterFileResolver(null);

            if (launchManager.State.TitleStyle == LaunchManager.EffectStyle.Light && launchManager.ItemPath(LaunchManager.ContentItem.Reserved00) != null
                && !playerImage.IsLoaded())
            {
                // For a localised title, a per-language file is tried first. With language code
                // fr, base title and extension png, the name becomes title_fr.png, and it is used
                // only if that file exists.
                if (launchManager.State.LocalisedTitle)
                {
                    string imagePath = launchManager.ItemPath(LaunchManager.ContentItem.Reserved00);
                    if (imagePath != null)
                    {
                        if (launchManager.State.LanguageSelection)
                        {
                            string lang = Localization.CurrentLanguageCode();
                            if (StringUtil.IsNotEmpty(lang))
                            {
                                string ext = FontPathResolver.GetExtension(imagePath, true);
                                string basePath = FontPathResolver.RemoveExtension(imagePath, false);
                                string fn = basePath + "_" + lang + "." + ext;
                                if (FileStore.Exists(fn, false))
                                {
                                    imagePath = fn;
                                }
                            }
                        }

                        // PNG and TGA files may carry alpha, so they are drawn blended; other
                        // formats are drawn opaque.
                        var renderPass = Texture.RenderPass.Opaque;
                        var format = Texture.DetectFormat(imagePath, Texture.TextureFormat.Unknown);
                        if (format == Texture.TextureFormat.Png || format == Texture.TextureFormat.Tga)
                        {
                            renderPass = Texture.RenderPass.Blended;
                        }
                        playerImage.Load(imagePath, true, renderPass);
                    }
                }
                else
                {
                    // The non-localised title is loaded with the Standard render pass and the
                    // first flag false.
                    playerImage.Load(launchManager.ItemPath(LaunchManager.ContentItem.Reserved00), false, Texture.RenderPass.Standard);
                }
            }

            // A Strong title style loads a picture set instead of a single texture, and creates
            // its graphics only if the file loaded.
            if (launchManager.State.TitleStyle == LaunchManager.EffectStyle.Strong && launchManager.ItemPath(LaunchManager.ContentItem.Reserved01) != null
                && backgroundPictures.GetSetCount() <= 0)
            {
                if (backgroundPictures.LoadFromFile(null, launchManager.ItemPath(LaunchManager.ContentItem.Reserved01), false, true))
                {
                    backgroundPictures.CreateGraphics(-1);
                }
            }

            // The text art follows the same Light (texture) and Strong (picture set) split as the
            // title, using the text style.
            if (launchManager.State.TextStyle == LaunchManager.EffectStyle.Light && launchManager.ItemPath(LaunchManager.ContentItem.GgTextPng) != null
                && !textImage.IsLoaded())
            {
                textImage.Load(launchManager.ItemPath(LaunchManager.ContentItem.GgTextPng), false, Texture.RenderPass.Standard);
            }

            if (launchManager.State.TextStyle == LaunchManager.EffectStyle.Strong && launchManager.ItemPath(LaunchManager.ContentItem.GgTextTtx) != null
                && textBackgroundPictures.GetSetCount() <= 0)
            {
                if (textBackgroundPictures.LoadFromFile(null, launchManager.ItemPath(LaunchManager.ContentItem.GgTextTtx), false, true))
                {
                    textBackgroundPictures.CreateGraphics(-1);
                }
            }

            // The splash overlay is prepared only where it is used: splash enabled and not a
            // hybrid phone or tablet.
            if (launchManager.State.ShowSplash && !DeviceDetector.IsHybridPhoneOrTablet())
            {
                userScreens.OverlayManager.Prepare();
            }

            return true;
        }

        public Texture GetPortraitImage()
        {
            return playerImage;
        }

        /// <summary>
        /// Returns the text-style picture set, not the title one.
        /// </summary>
        public PictureSetManager GetSecondaryFrames()
        {
            return textBackgroundPictures;
        }

        public void A(Button i, bool j) => LayoutUserPanel(i, j);

        /// <summary>
        /// Sets up the title button i. Its picture is playerImage when loaded, otherwise the
        /// background picture set if it has any sets. Its bounds come from the state when both
        /// sides are positive, and from per-layout defaults otherwise.
        /// </summary>
        public void LayoutUserPanel(Button i, bool j)
        {
            if (i == null)
            {
                return;
            }
            i.ClearTexture();
            if (playerImage.IsLoaded())
            {
                i.SetTexture(playerImage, (sbyte)0);
            }
            else if (backgroundPictures.GetSetCount() > 0)
            {
                i.SetPicture(backgroundPictures, true, 1f);
            }
            if (launchManager.State.TitleBounds.W > 0f && launchManager.State.TitleBounds.H > 0f)
            {
                i.SetBounds(in launchManager.State.TitleBounds);
            }
            else
            {
                // Default title width and height, indexed by the display layout's integer value;
                // five entries.
                float[] k = new float[] { 400, 620, 400, 460, 360 };
                float[] l = new float[] { 90, 65, 90, 60, 75 };
                Dimension m = i.GetBounds();
                m.W = k[(int)Display.GetLayout(DisplayProfile.Layout.Unset)];
                m.H = l[(int)Display.GetLayout(DisplayProfile.Layout.Unset)];
                // Scaling the width happens before centring, so 400 at scale 1.5 becomes 600 with
                // X of 320 − 300 = 20.
                if (launchManager.State.TitleWidthScale > 0d)
                {
                    m.W *= (float)launchManager.State.TitleWidthScale;
                }
                // The height scales about its own middle: Y 20 and H 90 at scale 2 give a middle
                // of 65, H 180 and Y −25.
                if (launchManager.State.TitleHeightScale > 0d)
                {
                    float n = m.Y + m.H / 2; // middle
                    m.H *= (float)launchManager.State.TitleHeightScale;
                    m.Y = n - m.H / 2;
                }
                m.X = 320 - m.W / 2;
                i.SetBounds(in m);
            }
            // Custom title overrides are applied independently. The text offset is applied only
            // when its X is non-zero, and the colour only when its alpha is above zero.
            if (launchManager.State.CustomTitle)
            {
                if (StringUtil.IsNotEmpty(launchManager.State.TitleTexture))
                {
                    i.SetTextureName(launchManager.State.TitleTexture);
                }
                if (launchManager.ItemPath(LaunchManager.ContentItem.Reserved02) != null)
                {
                    i.SetCaption(launchManager.ItemPath(LaunchManager.ContentItem.Reserved02));
                }
                if (launchManager.State.TitleTextOffset.X != 0f)
                {
                    i.SetTextOffset(launchManager.State.TitleTextOffset.X, launchManager.State.TitleTextOffset.Y);
                }
                if (launchManager.State.TitleTextColour.Alpha > 0f)
                {
                    ColourRGBA? o = launchManager.State.TitleTextColour;
                    i.SetTextColour(in o);
                }
            }
        }

        /// <summary>
        /// Releases everything ApplyFileBindings loads, which empties the holders so its guards
        /// allow a fresh load. The overlay is unloaded only on platforms where it was prepared.
        /// </summary>
        public void ResetAssets()
        {
            playerImage.Release();
            backgroundPictures.ReleaseGraphics(-1);
            backgroundPictures.ReleaseAll();
            textImage.Release();
            textBackgroundPictures.ReleaseAll();
            if (!DeviceDetector.IsHybridPhoneOrTablet())
            {
                userScreens.OverlayManager.Unload();
            }
        }

        /// <summary>
        /// Runs every redraw. The overlay is updated only while the select screen is active on
        /// non-hybrid devices.
        /// </summary>
        public override void OnRedraw()
        {
            if (window.GetActiveScreen() == App.Core.UserScreenHost.UserSelectState && !DeviceDetector.IsHybridPhoneOrTablet())
            {
                userScreens.OverlayManager.Update();
            }

            // The language menu waits until no other dialog is open, and opens only once.
            if (languageMenuPending == true)
            {
                if (!window.IsDialogOpen())
                {
                    this.ShowLanguageMenu(false, true, null);
                    languageMenuPending = false;
                }
            }
            else
            {
                // Any open dialog, or an active post-language delay, holds back the pending load.
                if (window.IsDialogOpen())
                {
                    return;
                }

                if (loadDelayUntil != null)
                {
                    if (DateTime.Now < loadDelayUntil)
                    {
                        return;
                    }
                    loadDelayUntil = null;
                }

                // The load fires on the select screen once pendingLoadTime has passed and either
                // two ticks have arrived or another half second has gone by. For example, with a
                // load scheduled at t=0 it can fire from t=0.5 if two ticks came, and from t=1.0
                // otherwise. A busy main window postpones it without clearing the schedule.
                if (window.GetActiveScreen() == App.Core.UserScreenHost.UserSelectState
                    && pendingLoadTime != null && DateTime.Now > pendingLoadTime)
                {
                    if (tickCount >= 2 || DateTime.Now > pendingLoadTime?.AddSeconds(0.5))
                    {
                        if (MainWindow?.IsBusy() != true)
                        {
                            pendingLoadTime = null;
                            tickCount = 0;
                            this.LoadPendingUser();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps each known button to its action and returns true; any other button returns false.
        /// </summary>
        public override bool OnCommand(Button i, Button.ButtonSnapshot j)
        {
            if (i == NewButton)
            {
                OnPlayClicked();
            }
            else if (i == SignInButton)
            {
                OnOptionsClicked();
            }
            else if (i == ManageButton)
            {
                OnLoadClicked();
            }
            else if (i == LangFlagButton)
            {
                this.ShowLanguageMenu(true, false, null);
            }
            else if (i == ExitButton)
            {
                OpenMainMenu();
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Tick events drive the overlay on the select screen and count toward the pending load's
        /// two-tick test.
        /// </summary>
        public override void OnEvent(InputEvent i)
        {
            if (i == InputEvent.Tick)
            {
                if (!DeviceDetector.IsHybridPhoneOrTablet() && window.GetActiveScreen() == App.Core.UserScreenHost.UserSelectState)
                {
                    userScreens.OverlayManager.OnTick(0);
                }

                if (pendingLoadTime != null)
                {
                    tickCount++;
                }
            }
        }

        /// <summary>
        /// Closes the overlay and opens the network sign-in screen. The sign-in phase is set first
        /// when the SignIn button is visible, and reset otherwise.
        /// </summary>
        public void OnPlayClicked()
        {
            if (!DeviceDetector.IsHybridPhoneOrTablet())
            {
                userScreens.OverlayManager.Close();
            }
            if (SignInButton?.IsVisible() ?? false)
            {
                ConnectScreen.SetPhaseFirst();
            }
            else
            {
                ConnectScreen.ResetPhase();
            }
            window.ShowScreen(AccountScreens.NetworkSignInScreenId, "");
        }

        /// <summary>
        /// Opens the same network sign-in screen in its second phase.
        /// </summary>
        public void OnOptionsClicked()
        {
            ConnectScreen.SetPhaseSecond();
            window.ShowScreen(AccountScreens.NetworkSignInScreenId, "");
        }

        /// <summary>
        /// Closes the overlay and shows the saved-user list screen.
        /// </summary>
        public void OnLoadClicked()
        {
            if (!DeviceDetector.IsHybridPhoneOrTablet())
            {
                userScreens.OverlayManager.Close();
            }
            window.ShowScreen(App.Core.UserScreenHost.LoadUserState, null);
        }

        /// <summary>
        /// Opens the language list dialog, preselecting the current language, and stores k for
        /// OnLanguageDialogClosed.
        /// </summary>
        public void ShowLanguageMenu(bool i = true, bool j = false, LanguageChosenCallback k = null)
        {
            languageChosenCallback = k;
            selectedLanguage = new IntHolder(Localization.CurrentLanguageIndex());

            // When j is set, the preselection follows the language whose name matches the local
            // country's language.
            if (j && launchManager is not null && launchManager.Overlay is not null && StringUtil.IsNotEmpty(launchManager?.Overlay.GetLocalCountryCode()))
            {
                string imageKey = Localization.LanguageNameForCountry(launchManager?.Overlay?.GetLocalCountryCode());
                if (StringUtil.IsNotEmpty(imageKey))
                {
                    // The loop does not stop at a match, so the last matching index wins.
                    for (int i1 = 0; i1 < Localization.LanguageCount(); i1++)
                    {
                        if (StringUtil.AreEqual(Localization.GetLanguageName(i1), imageKey))
                        {
                            selectedLanguage.Set(i1);
                        }
                    }
                }
            }

            // The dialog height is item height × language count + 10, so 6 languages of height 40
            // give 250. It stays at 100 when no list style exists. The width comes from a
            // per-layout table.
            float k2 = 100f;
            WindowManager.DialogListItem l = window.GetListItemStyle();
            if (l != null)
            {
                k2 = l.ItemHeight * Localization.LanguageCount() + 10f;
            }
            var widths = new int[] { 200, 350, 250, 250, 200 };
            window.ShowListDialog(Localization.Lookup("Users_SelectALanguage", "Select a language", false)?.Text,
                 null, Localization.LanguageCount(), -1,
                 widths[(int)Display.GetLayout(DisplayProfile.Layout.Unset)], k2,
                 new WindowManager.DialogSelectHandler(GetLanguageItemText), true, i, selectedLanguage,
                 new WindowManager.DialogAuxHandler(OnLanguageSelected),
                 null, new WindowManager.DialogCallback(OnLanguageDialogClosed));
            var j2 = window.GetDialogList();
            if (j2 == null)
            {
                return;
            }
            j2.SetTextAlign(TextRenderer.HorizontalAlign.None);
            j2.SetRenderHandler(new Button.RenderHandler(DrawLanguageFlag), null);
            // On hybrid desktop/off while on the select screen, the list is scaled to 0.7 and
            // brought to the front.
            if (DeviceDetector.IsHybridDesktopOrOff())
            {
                ScreenId? m = window.GetScreens()?.GetCurrentScreen();
                if (m == App.Core.UserScreenHost.UserSelectState)
                {
                    j2.GetLayout()?.SetScale(0.7f);
                    j2.GetLayout()?.SetOffset(0f);
                    window.BringDialogToFront();
                }
            }
            // Headless or controller input needs the list focused to be navigable.
            if (DeviceDetector.IsHeadless() || window.IsControllerActive())
            {
                j2.SetFocusable(true, true);
                j2.Controller.Focus(j2, null);
            }
        }

        /// <summary>
        /// Prefers the language's native name when one exists.
        /// </summary>
        private string GetLanguageItemText(int i, Button j)
        {
            if (Localization.HasNativeName(i))
            {
                return Localization.GetNativeName(i);
            }
            return Localization.GetLanguageName(i);
        }

        /// <summary>
        /// Records the highlighted language. On headless, controller or hybrid phone/tablet the
        /// dialog closes at once; elsewhere it stays open for confirmation.
        /// </summary>
        void OnLanguageSelected(int i)
        {
            selectedLanguage.Set(i);
            if (DeviceDetector.IsHeadless() || window.IsControllerActive() || DeviceDetector.IsHybridPhoneOrTablet())
            {
                window.CloseDialog();
            }
        }

        /// <summary>
        /// Draws item l's language flag inset on the right of the item's bounds. A null button,
        /// missing overlay, negative item index or missing item bounds draws nothing.
        /// </summary>
        private void DrawLanguageFlag(Button i, in Dimension area, Renderer.State j, ColourRGBA? k, int l, object m)
        {
            if (i == null)
            {
                return;
            }
            if (launchManager == null || launchManager.Overlay == null)
            {
                return;
            }
            if (l >= 0)
            {
                Dimension? n = i.GetItemBounds(l);
                if (n != null)
                {
                    Dimension o = n.Value;
                    launchManager.Overlay.DrawFlagInsetRight(CountryFlagDisplay.CodeToIndex(Localization.GetLanguageCode(l), false), in o, false,
                            0f, null);
                }
            }
        }

        /// <summary>
        /// Applies the chosen language, but only for an OK result with a dialog still present.
        /// </summary>
        private void OnLanguageDialogClosed(WindowManager.DialogResult i)
        {
            if (i != WindowManager.DialogResult.Ok)
            {
                return;
            }
            if (window == null || !window.HasDialog())
            {
                Log2.LogNoteH(null);
                return;
            }
            window.DismissDialog();
            // Text direction is captured before switching, so a change between left-to-right and
            // right-to-left can be detected.
            bool j = Localization.IsRightToLeft();
            Localization.SetLanguage(selectedLanguage.Get());
            // Assets are released and reloaded so a localised title for the new language is picked
            // up.
            ResetAssets();
            ApplyFileBindings();
            if (Localization.IsRightToLeft() != j)
            {
                // The file system's handler takes priority for a direction change; without one,
                // the display is updated directly.
                if (fileSystem?.TextDirectionChanged != null)
                {
                    fileSystem.TextDirectionChanged.Invoke();
                }
                else
                {
                    Display.SetLanguage(Localization.CurrentLanguageCode());
                    Display?.RefreshText();
                }
            }
            window.Relayout();
            if (launchManager?.Module != null)
            {
                launchManager.Module.Settings.LanguageName = Localization.CurrentLanguageName();
                launchManager.Module.Settings.LanguageWasSet = true;
                launchManager.Module.SaveSettings(false);
            }
            bool reloaded = false;
            if (window.GetScreens()?.IsOpen() ?? false)
            {
                ScreenId? k = window.GetScreens()?.GetCurrentScreen();
                if (k == App.Core.UserScreenHost.UserSelectState)
                {
                    // On the select screen, loads are held off for one second and the screen is
                    // rebuilt; otherwise the screen stack is just updated.
                    loadDelayUntil = DateTime.Now.AddSeconds(1);
                    OnData(null);
                    reloaded = true;
                }
            }
            if (!reloaded)
            {
                window.GetScreens().Update();
            }
            // The callback is cleared before it runs, so a callback that reopens the menu can
            // install a new one.
            var m = languageChosenCallback;
            languageChosenCallback = null;
            m?.Invoke();
        }

        /// <summary>
        /// Closes the overlay where it is used, then calls MacSystemServices.ExitWithCallback with
        /// 0.
        /// </summary>
        public void OpenMainMenu()
        {
            if (!DeviceDetector.IsHybridPhoneOrTablet())
            {
                userScreens.OverlayManager.Close();
            }
            MacSystemServices.ExitWithCallback(Display, 0, null);
        }
    }
}
