namespace App.Menus
{
    #region UsingDirectives

    using System;

    using Engine;

    using Utilities;
    using App.Core;
    using App.Widgets;
    using App.Cameras;
    using Game;
    using Account;

    #endregion

    /// <summary>
    /// Application for Hearts, creating the launch manager and the game object,
    /// <para /> and forwarding the application events to the game.
    /// </summary>
    public class HeartsForm : DisplayProfile
    {
        /// <summary>
        /// Folder passed to Localization in LoadLanguages.
        /// </summary>
        private static readonly string TextsFolder = DeviceDetector.AssetsFolder + @"/Hearts/Texts";

        /// <summary>
        /// Null means publish testing is off. Values 0 to 3 are the steps advanced by
        /// StepPublishTest, and 4 is reached only when it exits.
        /// </summary>
        internal int? publishStep = null;

        internal DateTime? publishDeadline = null;

        /// <summary>
        /// The primary encrypted store.
        /// </summary>
        private EncryptedStore primaryKey = null;

        /// <summary>
        /// The secondary encrypted store.
        /// </summary>
        private EncryptedStore secondaryKey = null;

        private LaunchManager launchManager;

        private HeartsGame game;

        private readonly DateTime startTime = DateTime.Now;

        public EncryptedStore GetPrimaryKey()
        {
            return primaryKey;
        }

        public EncryptedStore GetSecondaryKey()
        {
            return secondaryKey;
        }

        public HeartsForm(string[] args, bool firstOption, DisplayProfile.HostOption? primaryHost, string firstPath, string secondPath, bool secondOption, DisplayProfile.HostOption? secondaryHost, string thirdPath, bool doPublishTesting)
            : base(firstOption, primaryHost, firstPath, secondPath, secondOption, secondaryHost, thirdPath)
        {
            // Logging is set up first so every later constructor step can log.
            Log2.Initialize(OZ, "Hearts.log", true, true, "Hearts>", true, false, true, false);
            if (doPublishTesting)
            {
                Log2.LogSuccess("Doing publish testing.");
                // Setting a step value also stops InitializeModule from calling
                // launchManager.Module.A(false).
                publishStep = 0;
            }

            LoadLanguages();

            primaryKey = new EncryptedStore("PRIMARY_KEY_PLCH", true);
            secondaryKey = new EncryptedStore("SECOND_KEY_PLCH", false);

            // Order matters. InitializeLaunch creates launchManager, which InitializeModule and
            // RegisterMovedFiles both use.
            InitializeLaunch();
            InitializeModule();
            RegisterMovedFiles();

            base.A(DisplayProfile.PointerMode.Bjd);
            ScreenMetrics.A(true, true);
            ScreenMetrics.A(true);
        }

        /// <summary>
        /// Returns the <see cref="StartupSettings" /> object of the launch module.
        /// </summary>
        /// <returns>A <see cref="StartupSettings" /> object.</returns>
        protected override StartupSettings GetStartupSettings()
        {
            return launchManager.Module.D();
        }

        /// <summary>
        /// Loads the languages of the game texts.
        /// </summary>
        /// <returns>A true/false value indicating the success of the function.</returns>
        private bool LoadLanguages()
        {
            if (!Localization.A(TextsFolder, null, false))
            {
                return false;
            }

            if (!Localization.A())
            {
                return false;
            }

            if (!Localization.a())
            {
                return false;
            }

            Localization.B();

            if (Localization.g() < 1)
            {
                Log2.LogStep("Languages are missing");
            }

            return true;
        }

        private void InitializeLaunch()
        {
            #region The Initialization

            launchManager = new LaunchManager(this, "Hearts", 3.22f, item =>
            {
                if (item == LaunchManager.ContentItem.Reserved00)
                {
                    return ResourcePaths.MainTextAlias;
                }
                return null;
            });

            LaunchManager _Options = launchManager;

            // Matches OptionsData.CurrentVersion.
            float profNum = 2.84f;
            sbyte prevProfile = 2;
            EncryptedStore primaryStore = GetPrimaryKey();
            EncryptedStore secondaryStore = GetSecondaryKey();
            // GetUserExtraData returns null for extra data of any other type, so this must stay
            // OptionsManager.UserExtraData.
            Type extraDataType = typeof(OptionsManager.UserExtraData);
            FileSystem2.UserLoadedHandler cel = new FileSystem2.UserLoadedHandler(StartUserSession);
            FileSystem2.UserFileConvertHandler cek = new FileSystem2.UserFileConvertHandler(UserFileConverter.ConvertUserFile);
            string IDFilePath = "TelriLia Hearts";
            FileSystem2.DeleteUserFilesHandler ManifestHandler = new FileSystem2.DeleteUserFilesHandler(DeleteUserFiles);

            LaunchManager.LaunchState launchState = new LaunchManager.LaunchState()
            {
                ShadowStyle = LaunchManager.EffectStyle.Light,
                ShowLogo = true,
                ViewArea = new Dimension(0f, 0f, 10f, 10f)
            };
            launchState.StartAlpha = null;
            launchState.ShowBorder = false;
            launchState.IsPaused = true;
            launchState.Visible = true;
            launchState.TextStyle = LaunchManager.EffectStyle.None;
            launchState.UseAnimation = true;
            launchState.IsCentered = true;
            launchState.IsFullscreen = false;
            // Large panel on hybrid desktops and where the hybrid mode is off, small panel
            // otherwise.
            launchState.PanelStyle = DeviceDetector.IsHybridDesktopOrOff() ? LaunchManager.PanelSize.Large : LaunchManager.PanelSize.Small;
            launchState.HasFooter = true;
            launchState.Footer = "hearts/forums/mac.html";

            _Options.StartDisplay(
                profNum,
                prevProfile,
                primaryStore,
                secondaryStore,
                null,
                extraDataType,
                cel,
                cek,
                IDFilePath,
                null,
                ManifestHandler,
                null,
                in launchState
            );
            // Replaces the placeholder view area of 0, 0, 10, 10 set above with one sized from the
            // main menu buttons.
            UpdateViewArea();

            #endregion The Initialization

            // Only MainHeartsText.png resolves. Any other name is logged and returns null.
            launchManager.RegisterFileResolver((folder, fileName) =>
            {
                if (StringUtil.A(fileName, "MainHeartsText.png"))
                {
                    return ResourcePaths.MainTextAlias;
                }
                Log2.LogStep("Unexpected file <" + fileName + ">");
                return null;
            });
            launchManager.ShowOverlay(false);

            UserCabinet.Setup(this, GetPrimaryKey() /* This must be done after the initialization */, launchManager.Display);
        }

        private void UpdateViewArea()
        {
            Size size = MainMenuScreen.GetButtonSize(this);

            float spaceTop = MainMenuScreen.GetPanelPadding(this);

            // Centers the area horizontally on x = 320. For example, a button width of 200 gives x
            // = 320 - 100 = 220.
            launchManager.State.ViewArea = new Dimension(320f - (size.W / 2f), spaceTop, size.W, size.H);
        }

        /// <summary>
        /// Starts the launch module and applies its language.
        /// </summary>
        private void InitializeModule()
        {
            WindowDefs.WindowInfo info = default(WindowDefs.WindowInfo);
            info.CcL = AppUpdater.ProgramKind.Hearts;
            info.Ccl = AppUpdater.EditionKind.Full;
            info.CcM = 3.22f;
            info.Ccm = 3f;
            info.CcN = "TelriLia' Hearts 3";
            info.Ccq = true;
            info.CcR = true;
            info.Ccr = true;

            launchManager.StartModule(in info, GetPrimaryKey(), null);

            launchManager.Module.b();

            // A language stored by the launch module replaces the one chosen in LoadLanguages.
            if (StringUtil.a(launchManager.Module.aWd.LanguageName))
            {
                Localization.B(launchManager.Module.aWd.LanguageName);
            }

            N();

            base.a(true);

            SpeechBubble.FlipLayout();

            // This call is skipped during publish testing.
            if (!publishStep.HasValue)
            {
                launchManager.Module.A(false);
            }
        }

        private void RegisterMovedFiles()
        {
            // Covers files from all four app identifiers. The list of extensions differs from the
            // one used in DeleteUserFiles, for example the legacy account suffix and the version 2
            // statistics extension.
            MovedFilesService.A(new string[] { "TelriLia Hearts", "com.telrilia.HeartsMAS", "TelriLia Hearts Free", "com.telrilia.HeartsFreeMAS" }, launchManager.Display.A(true, true), new string[] { NetworkAccount.LegacyAccountFileSuffix, AchievementManager.AwardFileExtension, GameStatistics.Version2Extension }, ".moved_files_v3");
        }

        /// <summary>
        /// Creates the game object.
        /// </summary>
        /// <returns>A true/false value indicating the success of the function.</returns>
        protected override bool a()
        {
            // CanCreateGame always returns true, so this early return is never taken.
            if (!CanCreateGame())
            {
                return false;
            }

            CreateGame();

            // Cards are reset before SetupGame loads the assets.
            game.ResetCards();

            if (!SetupGame())
            {
                return false;
            }

            return true;
        }

        private void CreateGame()
        {
            string gameTypeName = "Game";
            int gameTypeID = 0;

            game = new HeartsGame(
                this,
                launchManager,
                gameTypeName,
                gameTypeID
                );
        }

        private bool CanCreateGame()
        {
            return true;
        }

        private bool SetupGame()
        {
            bool wasSetupSuccessful = true;

            // The sound manager is set up before the null check, so it runs even when no game
            // exists. It is shut down in f().
            HeartsSoundManager.Initialize(this);

            if (game == null)
            {
                Log2.LogStep("No game.");
                return false;
            }

            if (!game.LoadAssets())
            {
                wasSetupSuccessful = false;
            }

            return wasSetupSuccessful;
        }

        /// <summary>
        /// Deletes the saved files of the user with the specified file name prefix.
        /// </summary>
        /// <param name="fileNamePrefix">The prefix of the file names being deleted.</param>
        /// <param name="doPreventDeletion">This is a true/false value indicating if the files will be prevented from being deleted.</param>
        private void DeleteUserFiles(string fileNamePrefix, bool doPreventDeletion)
        {
            // When deletion is prevented, nothing is removed, not even part of the file set.
            if (doPreventDeletion)
            {
                return;
            }

            FileSystem2 fileSystem = launchManager?.Display;

            if (fileSystem == null)
            {
                Log2.LogNoteR("No file manager.");
                return;
            }

            // Builds each path from the prefix plus a fixed suffix. The .bak copy of the version 3
            // statistics file and the avatar image are removed as well.
            FileStore.g(fileSystem.A(fileNamePrefix, NetworkAccount.AccountFileSuffix, false, false), true);
            FileStore.g(fileSystem.A(fileNamePrefix, NetworkAccount.RankingFileSuffix, false, false), true);
            FileStore.g(fileSystem.A(fileNamePrefix, AchievementManager.AwardFileExtension, false, false), true);
            FileStore.g(fileSystem.A(fileNamePrefix, GameStatistics.Version3Extension, false, false), true);
            FileStore.g(fileSystem.A(fileNamePrefix, GameStatistics.Version3Extension + ".bak", false, false), true);
            FileStore.g(fileSystem.A(fileNamePrefix, GameStatistics.BackupExtension, false, false), true);
            FileStore.g(fileSystem.A(fileNamePrefix, "Avatar.tga", false, false), true);
        }

        /// <summary>
        /// Starts the game and does any custom processing.
        /// </summary>
        /// <returns>A true/false value indicating the success of the function.</returns>
        protected override bool B()
        {
            bool starter = true;

            if (!StartLaunch())
            {
                starter = false;
            }

            // game.LoadAll below is called without a null check, so a() must have created the game
            // first.
            Log2.LogCondition(game != null, "");

            if (!game.LoadAll())
            {
                starter = false;
            }

            return starter;
        }

        private bool StartLaunch()
        {
            launchManager.BeginLoad();

            launchManager.Overlay.TryLoadFlag(out _);

            PlatformIcons.LoadTexture(this);

            return true;
        }

        /// <summary>
        /// Ends the game and does any custom processing.
        /// </summary>
        protected override void b()
        {
            // The game is disposed before the launch manager it was built with.
            if (game != null)
            {
                game.Dispose();
            }

            EndLaunch();
        }

        private void EndLaunch()
        {
            // The overlay is still reached through launchManager after Dispose, so the order of
            // these steps matters.
            launchManager.Dispose();

            PlatformIcons.UnloadTexture();

            launchManager.Overlay.ReleaseFlag();
        }

        /// <summary>
        /// Starts the game.
        /// </summary>
        /// <returns>Whether the game was started.</returns>
        protected override bool C()
        {
            bool resumed = true;

            // game.StartGame is called whatever the result of this check, so the game must already
            // exist.
            Log2.LogCondition(game != null, "No game.");

            if (!game.StartGame())
            {
                resumed = false;
            }

            return resumed;
        }

        /// <summary>
        /// Updates the game.
        /// </summary>
        protected override void c()
        {
            if (game != null)
            {
                game.UpdateGame();
            }
        }

        protected override void e()
        {
            SetMusic(true);
        }

        protected override void F()
        {
            SetMusic(false);
        }

        /// <summary>
        /// Passes the specified state on to the game.
        /// </summary>
        /// <param name="doStartMenusMusic">The state passed on to the game.</param>
        private void SetMusic(bool doStartMenusMusic)
        {
            if (game == null)
            {
                Log2.LogStep("No game.");
                return;
            }

            game.HandleFocus(doStartMenusMusic);
        }

        /// <summary>
        /// Updates the view area and the score cards on hybrid phones and tablets.
        /// </summary>
        protected override void D()
        {
            if (!DeviceDetector.IsHybridPhoneOrTablet())
            {
                return;
            }

            UpdateViewArea();
            // ap() is passed on to the game's score cards.
            game?.ShowScoreCards(ap(), true);
        }

        /// <summary>
        /// Updates this instance.
        /// </summary>
        /// <param name="doUpdateAppTime">Whether to update the apps time, which should only be done once per frame.</param>
        protected override void A(bool doUpdateAppTime)
        {
            // The frame's update keeps the network-game flag as the game set it (PreMpGameController sets it
            // for an online table): it does not make every game a network game.
            game.ApplyNetworkState(doUpdateAppTime && game.IsNetworkReady());
        }

        /// <summary>
        /// Runs the publish test step and the game's back handling.
        /// </summary>
        /// <returns>An <see cref="bool"/> value indicating success.</returns>
        protected override bool d()
        {
            // Returns false when RenderState is null. When ScreenMetrics is null, it returns true without running the
            // test step or back handling.
            if (RenderState == null)
            {
                return false;
            }

            if (ScreenMetrics == null)
            {
                return true;
            }

            StepPublishTest();
            game?.RequestBack();
            return true;
        }

        /// <summary>
        /// Runs once per call of d(). Step 0 sets a deadline 7 seconds ahead. Step 1 shows a
        /// message when logging is on and adds 5 seconds; otherwise the old deadline has already
        /// passed, so step 2 runs on the next call. Step 2 saves a screenshot and waits 3 seconds,
        /// and step 3 exits.
        /// </summary>
        private void StepPublishTest()
        {
            if (!publishStep.HasValue)
            {
                return;
            }

            switch (publishStep.Value)
            {
                case 0:
                    publishDeadline = DateTime.Now.AddSeconds(7);
                    publishStep = publishStep.Value + 1;
                    break;

                case 1:
                    if (DateTime.Now > publishDeadline.Value)
                    {
                        if (Log2.IsEnabled)
                        {
                            game?.GetMenu()?.c("Errors Occurred.");
                            publishDeadline = DateTime.Now.AddSeconds(5);
                        }
                        publishStep = publishStep.Value + 1;
                    }
                    break;

                case 2:
                    if (DateTime.Now > publishDeadline.Value)
                    {
                        C("/Projects/Publish_Screenshot.png", true);
                        publishDeadline = DateTime.Now.AddSeconds(3);
                        publishStep = publishStep.Value + 1;
                    }
                    break;

                case 3:
                    if (DateTime.Now > publishDeadline.Value)
                    {
                        // The step is advanced before the exit call so a later call never reaches
                        // this case again.
                        publishStep = publishStep.Value + 1;
                        // The exit code is -1 when logging is enabled and 100 otherwise.
                        MacSystemServices.ExitWithCallback(this, Log2.IsEnabled ? -1 : 100, null);
                    }
                    break;
            }
        }

        /// <summary>
        /// Does any custom processing after the update manager is updated.
        /// </summary>
        protected override void E()
        {
            if (RenderState == null)
            {
                return;
            }

            game?.UpdateRender();

            if (OO != null)
            {
                OO.i();
            }
        }

        /// <summary>
        /// Passes an input event on to the game.
        /// </summary>
        /// <param name="ap"></param>
        /// <returns>A true/false value returned by the game.</returns>
        protected override bool A(in InputEvents.InputEvent ap)
        {
            if (ScreenMetrics == null)
            {
                return false;
            }

            if (game == null)
            {
                Log2.LogStep("No game.");
                return false;
            }

            return game.HandleInput(in ap);
        }

        /// <summary>
        /// Does any custom cleanup and releases the game, the sounds and the languages.
        /// </summary>
        protected override void f()
        {
            if (game != null)
            {
                // The game reference is cleared after its session is reset, so the null checks
                // elsewhere stop forwarding events to it.
                game.ResetSession();
                game = null;
            }

            HeartsSoundManager.Shutdown();

            Localization.k();
        }

        /// <summary>
        /// Passed to the launch manager as a callback. The game must exist by the time the launch
        /// manager calls it.
        /// </summary>
        private bool StartUserSession(Account2 account, bool firstFlag, bool secondFlag)
        {
            Log2.LogCondition(game != null, "No game.");
            return game.StartSession(account, firstFlag, secondFlag);
        }
    }
}
