namespace Utilities
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Runtime.InteropServices;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using global::Engine;
    using App.Widgets;

    /// <summary>
    /// The application base: owns the window and the frame loop and calls the hooks of the
    /// program in this order: a() creates the game, B() loads and C() starts it; every update
    /// A(in InputEvent) once per input event, A(true) and d(); every draw E(); c() and D() on a
    /// resize or device reset; e()/F() on focus gained/lost; b() on unload; f() on dispose.
    /// The UI works in a virtual 640x480 space stretched over the window; input positions are
    /// fractions (0 to 1) of the window.
    /// </summary>
    public abstract class DisplayProfile : RenderHost
    {
        public enum Layout
        {
            Unset = -1,
            Desktop = 0,
            PhonePortrait = 1,
            PhoneLandscape = 2,
            TabletPortrait = 3,
            TabletLandscape = 4,
            Standard = Desktop,
            Profile = Desktop,
            Portrait = Desktop,
            Other = Desktop,
            Generic = Desktop,
            Phone = PhonePortrait
        }

        /// <summary>
        /// Screen orientation: 0 unknown, Bjk/BjL portrait, Bjl/BjM landscape.
        /// </summary>
        public enum ScreenOrientation
        {
            Bjk = 1,
            BjL = 2,
            Bjl = 3,
            BjM = 4
        }

        /// <summary>
        /// Pointer mode; Bjd shows the system mouse cursor over the window.
        /// </summary>
        public enum PointerMode
        {
            Bjd
        }

        public enum HostOption
        {
            Reach,
            HiDef
        }

        public delegate void WindowedModeHandler();

        public delegate void UpdateHandler();

        public delegate bool CreateHandler();

        public delegate void ResetHandler();

        public delegate void ReleaseHandler();

        public delegate void DrawHandler();

        private const double IdleFrameSeconds = 1.0 / 15.0;

        /// <summary>
        /// Set by MacSystemServices.ExitWithCallback; null when the window was simply closed.
        /// </summary>
        public static int? ExitCode;

        public static int nU
        {
            get { return ExitCode ?? 0; }
            set { ExitCode = value; }
        }

        private readonly string appName;
        private readonly string programFont;
        private readonly InputEvents input = new InputEvents();
        private readonly List<InputEvents.InputEvent> events = new List<InputEvents.InputEvent>();
        private bool fullScreenKey;
        private readonly ScreenView screenView;
        private readonly ScaleView scaleView;
        private CreateHandler createHandlers;
        private ResetHandler resetHandlers;
        private ReleaseHandler releaseHandlers;
        private DrawHandler drawHandlers;
        private UpdateHandler updateHandlers;
        private Layout layout;
        private ScreenOrientation orientation;
        private bool loaded;
        private bool started;
        private bool finished;
        private bool idle;
        private int deviceResets;
        private TimeSpan activeFrameTime;
        private GameTime lastGameTime = new GameTime();
        private string screenshotPath;
        private bool screenshotCreateFolder;
        private TextBanner banner;

        private double bannerUntil;

        /// <summary>
        /// The game clock in seconds, advanced once per update.
        /// </summary>
        public double oj;

        /// <summary>
        /// Seconds since the previous update.
        /// </summary>
        public float Op;

        /// <summary>
        /// Folder of the log file.
        /// </summary>
        public string OZ;

        /// <summary>
        /// The "windowed" action offered by the exit dialog.
        /// </summary>
        public WindowedModeHandler OC;

        /// <summary>
        /// The program's main font.
        /// </summary>
        public TextRenderer MainFont;

        /// <summary>
        /// The dim overlay, drawn last in the program's E().
        /// </summary>
        public DimOverlay OO;

        /// <summary>
        /// The latest lines of the program's loggers, for the log panel.
        /// </summary>
        public readonly Screens.LogStore LogBuffer = new Screens.LogStore(5000);

        public readonly DisplayOptions Options = new DisplayOptions();

        public readonly DisplaySettings Settings = new DisplaySettings();

        public readonly Preferences prefs = new Preferences();

        public readonly UserScale User = new UserScale();

        /// <param name="windowed">Starts in a window rather than full screen.</param>
        /// <param name="graphicsProfile">The graphics profile asked of the device; null keeps MonoGame's.</param>
        /// <param name="contentRoot">Root folder of the content manager; null is the working folder.</param>
        /// <param name="name">Window title and the name of the data folder.</param>
        /// <param name="vsync">Synchronizes presents with the vertical retrace.</param>
        /// <param name="fallbackProfile">The graphics profile used when the device refuses the first.</param>
        /// <param name="mainFont">Font asset of the program font MainFont; null is the default TrueType font.</param>
        protected DisplayProfile(bool windowed, HostOption? graphicsProfile, string contentRoot, string name, bool vsync, HostOption? fallbackProfile, string mainFont)
        {
            appName = name;
            programFont = mainFont;
            screenView = new ScreenView(this);
            scaleView = new ScaleView(this);

            ScreenMetrics = new global::Utilities.Metrics(this);
            Content.RootDirectory = contentRoot ?? ".";
            Window.Title = name ?? string.Empty;
            Window.ClientSizeChanged += OnClientSizeChanged;
            Window.TextInput += OnTextInput;
            Window.KeyDown += (sender, e) => input.AddKey(e.Key, true);
            Window.KeyUp += (sender, e) => input.AddKey(e.Key, false);

            deviceManager.IsFullScreen = !windowed;
            deviceManager.SynchronizeWithVerticalRetrace = vsync;
            deviceManager.PreferredBackBufferWidth = 1024;
            deviceManager.PreferredBackBufferHeight = 768;
            if (graphicsProfile.HasValue)
            {
                deviceManager.GraphicsProfile = (GraphicsProfile)graphicsProfile.Value;
            }
            if (fallbackProfile.HasValue)
            {
                deviceManager.PreparingDeviceSettings += (sender, e) =>
                {
                    if (!GraphicsAdapter.DefaultAdapter.IsProfileSupported(e.GraphicsDeviceInformation.GraphicsProfile))
                    {
                        e.GraphicsDeviceInformation.GraphicsProfile = (GraphicsProfile)fallbackProfile.Value;
                    }
                };
            }
            deviceManager.DeviceCreated += (sender, e) => createHandlers?.Invoke();
            deviceManager.DeviceReset += OnDeviceReset;
            deviceManager.DeviceDisposing += (sender, e) => releaseHandlers?.Invoke();

            activeFrameTime = TargetElapsedTime;
            layout = DeviceDetector.IsHybridDesktopOrOff() ? Layout.Desktop : Layout.TabletLandscape;
            OZ = SystemPaths.GetAppDataSubPath(name, "Logs", true);
        }

        #region Hooks of the program

        protected abstract bool a();

        protected abstract bool B();

        protected abstract bool C();

        protected abstract void b();

        protected abstract void c();

        protected abstract bool d();

        protected abstract void D();

        protected abstract void E();

        protected abstract void e();

        protected abstract void F();

        protected abstract void f();

        protected abstract void A(bool doUpdateAppTime);

        protected abstract bool A(in InputEvents.InputEvent ev);

        protected abstract App.Menus.StartupSettings GetStartupSettings();

        #endregion

        #region Frame loop

        protected override void Initialize()
        {
            RenderState = new BlendModes(this);
            MainFont = new TextRenderer(this, new TextRenderer.FontSettings(programFont ?? DynamicFontFactory.DefaultFont) { FontSize = DynamicFontFactory.DefaultSize });
            OO = new DimOverlay(this);
            WatchMouseButtons();
            base.Initialize();
        }

        protected override void LoadContent()
        {
            loaded = true;
            if (!a())
            {
                Log2.LogStep("Could not create the game.");
                Exit();
                return;
            }
            if (!B())
            {
                Log2.LogStep("Could not load the game.");
                Exit();
                return;
            }
            if (!C())
            {
                Log2.LogStep("Could not start the game.");
                Exit();
                return;
            }
            started = true;
        }

        protected override void Update(GameTime gameTime)
        {
            lastGameTime = gameTime;
            if (!started)
            {
                base.Update(gameTime);
                return;
            }

            double elapsed = gameTime.ElapsedGameTime.TotalSeconds;
            Op = (float)elapsed;
            oj += elapsed;
            OO.Update(DeltaSeconds);
            if (banner != null && Time >= bannerUntil)
            {
                banner.Dispose();
                banner = null;
            }

            events.Clear();
            input.Collect(Mouse.GetState(), Window.ClientBounds.Size, events);
            foreach (InputEvents.InputEvent ev in events)
            {
                if (ev.Kind != InputEvents.InputKind.BJt)
                {
                    Invalidate();
                }
                // Alt + Enter switches between full screen and a window (the keys help lists it
                // where there is a screen); its press and release go no further.
                if (ev.Kind == InputEvents.InputKind.BJv && ev.Key == KeyCode.Enter && IsAltHeld() && !DeviceDetector.IsHeadless())
                {
                    fullScreenKey = aN();
                    continue;
                }
                if (ev.Kind == InputEvents.InputKind.BJV && ev.Key == KeyCode.Enter && fullScreenKey)
                {
                    fullScreenKey = false;
                    continue;
                }
                A(in ev);
            }

            A(true);
            if (d())
            {
                updateHandlers?.Invoke();
            }
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            if (started)
            {
                E();
                drawHandlers?.Invoke();
                if (screenshotPath != null)
                {
                    SaveScreenshot(screenshotPath, screenshotCreateFolder);
                    screenshotPath = null;
                }
            }
            base.Draw(gameTime);
        }

        protected override void UnloadContent()
        {
            started = false;
            if (loaded)
            {
                loaded = false;
                b();
            }
            base.UnloadContent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && !finished)
            {
                finished = true;
                f();
                if (watchedInput == input)
                {
                    SDL_DelEventWatch(buttonWatch, IntPtr.Zero);
                    watchedInput = null;
                }
            }
            base.Dispose(disposing);
        }

        protected override void OnActivated(object sender, EventArgs args)
        {
            if (started)
            {
                e();
            }
            base.OnActivated(sender, args);
        }

        protected override void OnDeactivated(object sender, EventArgs args)
        {
            if (started)
            {
                F();
            }
            base.OnDeactivated(sender, args);
        }

        private void OnClientSizeChanged(object sender, EventArgs args)
        {
            Rectangle bounds = Window.ClientBounds;
            if (bounds.Width <= 0 || bounds.Height <= 0)
            {
                return;
            }
            // A size change resets the device, and OnDeviceReset then does the re-layout once.
            int resets = deviceResets;
            if (!deviceManager.IsFullScreen && (deviceManager.PreferredBackBufferWidth != bounds.Width || deviceManager.PreferredBackBufferHeight != bounds.Height))
            {
                deviceManager.PreferredBackBufferWidth = bounds.Width;
                deviceManager.PreferredBackBufferHeight = bounds.Height;
                deviceManager.ApplyChanges();
            }
            if (resets == deviceResets)
            {
                RaiseHostUpdate();
                if (started)
                {
                    c();
                }
            }
            if (started)
            {
                D();
            }
        }

        private void OnDeviceReset(object sender, EventArgs args)
        {
            deviceResets++;
            resetHandlers?.Invoke();
            RaiseHostUpdate();
            if (started)
            {
                c();
            }
        }

        private delegate int SdlEventFilter(IntPtr userdata, IntPtr sdlEvent);

        private const uint SdlMouseMotion = 0x400;
        private const uint SdlMouseButtonDown = 0x401;
        private const uint SdlMouseButtonUp = 0x402;

        private static SdlEventFilter buttonWatch;
        private static InputEvents watchedInput;
        private static GameWindow watchedWindow;

        [DllImport("libSDL2-2.0.so.0")]
        private static extern void SDL_AddEventWatch(SdlEventFilter filter, IntPtr userdata);

        [DllImport("libSDL2-2.0.so.0")]
        private static extern void SDL_DelEventWatch(SdlEventFilter filter, IntPtr userdata);

        /// <summary>
        /// Takes the mouse buttons from the window's events rather than the state of each frame, so
        /// a click shorter than a frame is not lost.
        /// </summary>
        private void WatchMouseButtons()
        {
            try
            {
                buttonWatch = OnSdlEvent;
                watchedInput = input;
                watchedWindow = Window;
                SDL_AddEventWatch(buttonWatch, IntPtr.Zero);
                input.ButtonsQueued = true;
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                watchedInput = null;
                Log2.LogHint("Mouse buttons are read once a frame: " + ex.Message);
            }
        }

        private static int OnSdlEvent(IntPtr userdata, IntPtr sdlEvent)
        {
            uint type = (uint)Marshal.ReadInt32(sdlEvent);
            // The pointer's place comes from its moves too: the mouse state keeps the press point
            // while a button is held (under X), so a dragged slider or thumb would not follow.
            if (type == SdlMouseMotion && watchedInput != null)
            {
                watchedInput.Moved = new Point(Marshal.ReadInt32(sdlEvent, 20), Marshal.ReadInt32(sdlEvent, 24));
            }
            if ((type == SdlMouseButtonDown || type == SdlMouseButtonUp) && watchedInput != null)
            {
                byte button = Marshal.ReadByte(sdlEvent, 16);
                sbyte id = button == 1 ? (sbyte)0 : button == 3 ? (sbyte)1 : button == 2 ? (sbyte)2 : (sbyte)-1;
                if (id >= 0)
                {
                    Rectangle bounds = watchedWindow.ClientBounds;
                    Vector2 position = new Vector2(Marshal.ReadInt32(sdlEvent, 20) / (float)Math.Max(1, bounds.Width), Marshal.ReadInt32(sdlEvent, 24) / (float)Math.Max(1, bounds.Height));
                    watchedInput.AddButton(id, type == SdlMouseButtonDown, position);
                }
            }
            return 1;
        }

        private void OnTextInput(object sender, TextInputEventArgs args)
        {
            if (!char.IsControl(args.Character))
            {
                input.AddText(args.Character);
            }
        }

        /// <summary>
        /// Draws and presents one frame at once, for long steps that would otherwise leave the
        /// window stale.
        /// </summary>
        public void Y()
        {
            if (GraphicsDevice == null || !BeginDraw())
            {
                return;
            }
            Draw(lastGameTime);
            EndDraw();
        }

        public void DrawFrame()
        {
            Y();
        }

        /// <summary>
        /// Wakes the loop from the idle frame rate so the change is drawn at full rate.
        /// </summary>
        public void Invalidate()
        {
            if (idle)
            {
                idle = false;
                TargetElapsedTime = activeFrameTime;
            }
        }

        /// <summary>
        /// Drops to the idle frame rate until I() or any input.
        /// </summary>
        public void i()
        {
            if (!idle)
            {
                idle = true;
                activeFrameTime = TargetElapsedTime;
                TargetElapsedTime = TimeSpan.FromSeconds(IdleFrameSeconds);
            }
        }

        public void I()
        {
            Invalidate();
        }

        public void RequestRedraw()
        {
            Invalidate();
        }

        public void aa()
        {
            Invalidate();
        }

        public void A(UpdateHandler handler)
        {
            updateHandlers += handler;
        }

        public void AddHandler(CreateHandler handler)
        {
            createHandlers += handler;
        }

        public void AddHandler(ResetHandler handler)
        {
            resetHandlers += handler;
        }

        public void AddHandler(ReleaseHandler handler)
        {
            releaseHandlers += handler;
        }

        public void AddHandler(DrawHandler handler)
        {
            drawHandlers += handler;
        }

        public void RemoveHandler(CreateHandler handler)
        {
            createHandlers -= handler;
        }

        public void RemoveHandler(ResetHandler handler)
        {
            resetHandlers -= handler;
        }

        public void RemoveHandler(ReleaseHandler handler)
        {
            releaseHandlers -= handler;
        }

        public void RemoveHandler(DrawHandler handler)
        {
            drawHandlers -= handler;
        }

        /// <summary>
        /// Runs what waits for the end of the frame loop (pending popups, the exit callback) and
        /// flushes the log. Called once, after Run and Dispose.
        /// </summary>
        public static void Shutdown()
        {
            MacSystemServices.FinishExit();
            NLog.LogManager.Flush();
            NLog.LogManager.Shutdown();
        }

        #endregion

        #region Time

        public double Time { get { return oj; } }

        public double m_now { get { return oj; } }

        public double CurrentTime { get { return oj; } }

        public double TotalTime { get { return oj; } }

        public double TotalSeconds { get { return oj; } }

        public float DeltaSeconds { get { return Op; } }

        public float FrameTime { get { return Op; } }

        public float DeltaTime { get { return Op; } }

        /// <summary>
        /// The game clock the given seconds ago.
        /// </summary>
        public double C(double seconds)
        {
            return Time - seconds;
        }

        /// <summary>
        /// True when interval seconds of the game clock have passed since the timer last fired,
        /// or when it never fired; the timer is then restarted.
        /// </summary>
        public bool A(ref double? timer, double interval)
        {
            if (timer.HasValue && Time - timer.Value < interval)
            {
                return false;
            }
            timer = Time;
            return true;
        }

        public bool IsTimeElapsed(ref double? timer, double interval)
        {
            return A(ref timer, interval);
        }

        /// <summary>
        /// True when seconds have passed since the timer last fired, or when it never fired; the
        /// timer is then restarted at now.
        /// </summary>
        public static bool A(DateTime now, ref DateTime? timer, double seconds)
        {
            if (timer.HasValue && (now - timer.Value).TotalSeconds < seconds)
            {
                return false;
            }
            timer = now;
            return true;
        }

        /// <summary>
        /// True once the UTC time has reached the deadline.
        /// </summary>
        public static bool A(DateTime deadlineUtc)
        {
            return DateTime.UtcNow >= deadlineUtc;
        }

        public static bool A(DateTime now, DateTime time)
        {
            return now >= time;
        }

        public static DateTime A(DateTime now, double seconds)
        {
            return now.AddSeconds(seconds);
        }

        #endregion

        #region Screen and layout

        public ScreenView Display { get { return screenView; } }

        public ScreenView Screen { get { return screenView; } }

        public ScaleView Viewport { get { return scaleView; } }

        public ScaleView Metrics { get { return scaleView; } }

        public ScaleView Scale { get { return scaleView; } }

        public ScreenView GetScreen()
        {
            return screenView;
        }

        public global::Utilities.Metrics GetMetrics()
        {
            return ScreenMetrics;
        }

        public BlendModes Graphics { get { return RenderState; } }

        public BlendModes Engine { get { return RenderState; } }

        public BlendModes Renderer { get { return RenderState; } }

        public BlendModes Batcher { get { return RenderState; } }

        public BlendModes Batch { get { return RenderState; } }

        public BlendModes Instance { get { return RenderState; } }

        public BlendModes Cameras { get { return RenderState; } }

        public BlendModes Smoothing { get { return RenderState; } }

        /// <summary>
        /// Pixels per virtual unit on each axis.
        /// </summary>
        public Vector2 k()
        {
            return new Vector2(ScreenMetrics.ScaleX, ScreenMetrics.ScaleY);
        }

        /// <summary>
        /// The virtual screen area.
        /// </summary>
        public Dimension L()
        {
            return ScreenMetrics.C();
        }

        public Dimension j()
        {
            return L();
        }

        public Dimension GetBounds()
        {
            return L();
        }

        public Dimension GetScreenBounds()
        {
            return L();
        }

        public Dimension ScreenArea { get { return L(); } }

        public Dimension GetScreenArea()
        {
            return L();
        }

        /// <summary>
        /// A window position (fractions of the window) in virtual units.
        /// </summary>
        public Vector2 A(in Vector2 position)
        {
            Size area = ScreenMetrics.a();
            return new Vector2(position.X * area.W, position.Y * area.H);
        }

        public Vector2 ToScreen(in Vector2 position)
        {
            return A(in position);
        }

        /// <summary>
        /// A window position (fractions of the window) centred on the window: -1 to 1, y up.
        /// </summary>
        public Vector2 B(in Vector2 position)
        {
            return new Vector2(position.X * 2f - 1f, 1f - position.Y * 2f);
        }

        /// <summary>
        /// Hands the input since the last update, the pointer position among it, to the program now.
        /// </summary>
        public void s()
        {
            List<InputEvents.InputEvent> now = new List<InputEvents.InputEvent>();
            input.Collect(Mouse.GetState(), Window.ClientBounds.Size, now);
            foreach (InputEvents.InputEvent ev in now)
            {
                A(in ev);
            }
        }

        /// <summary>
        /// Widens or narrows a virtual width so a square of that height looks square on the
        /// stretched window.
        /// </summary>
        public void AdjustWidth(ref float width)
        {
            Vector2 scale = k();
            if (scale.X > 0f)
            {
                width *= scale.Y / scale.X;
            }
        }

        public void A(ref float width)
        {
            AdjustWidth(ref width);
        }

        public void a(ref float width)
        {
            AdjustWidth(ref width);
        }

        public void ScaleWidth(ref float width)
        {
            AdjustWidth(ref width);
        }

        /// <summary>
        /// Rounds a virtual width to whole pixels.
        /// </summary>
        public void SnapSize(ref float size)
        {
            float scale = k().X;
            if (scale > 0f)
            {
                size = MathF.Round(size * scale) / scale;
            }
        }

        public void SnapScale(ref float scale)
        {
            SnapSize(ref scale);
        }

        /// <summary>
        /// The size of the primary display in pixels.
        /// </summary>
        public static Dimension? ScreenDimensions()
        {
            DisplayMode mode = GraphicsAdapter.DefaultAdapter?.CurrentDisplayMode;
            if (mode == null)
            {
                return null;
            }
            return new Dimension(0f, 0f, mode.Width, mode.Height);
        }

        public bool A(out IDimension bounds)
        {
            Dimension? screen = ScreenDimensions();
            bounds = screen.HasValue ? new IDimension(0, 0, (int)screen.Value.W, (int)screen.Value.H) : default(IDimension);
            return screen.HasValue;
        }

        public Layout A(Layout which)
        {
            return which == Layout.Unset ? layout : which;
        }

        public Layout GetLayout(Layout which)
        {
            return A(which);
        }

        public int GetLayoutIndex(Layout which)
        {
            return (int)A(which);
        }

        public bool IsLayout(Layout which)
        {
            return A(which) == Layout.Desktop;
        }

        /// <summary>
        /// True for the phone and tablet layouts.
        /// </summary>
        public bool a(Layout which)
        {
            return A(which) != Layout.Desktop;
        }

        public bool B(Layout which)
        {
            Layout l = A(which);
            return l == Layout.PhonePortrait || l == Layout.PhoneLandscape;
        }

        public bool c(Layout which)
        {
            Layout l = A(which);
            return l == Layout.TabletPortrait || l == Layout.TabletLandscape;
        }

        public bool E(Layout which)
        {
            Layout l = A(which);
            return l == Layout.PhonePortrait || l == Layout.TabletPortrait;
        }

        public bool C(Layout which)
        {
            Layout l = A(which);
            return l == Layout.PhoneLandscape || l == Layout.TabletLandscape;
        }

        public bool F(Layout which)
        {
            return A(which) == Layout.PhonePortrait;
        }

        public bool f(Layout which)
        {
            return A(which) == Layout.PhoneLandscape;
        }

        public bool IsPhoneLayout(Layout which)
        {
            return B(which);
        }

        public bool IsTabletLayout(Layout which = Layout.Unset)
        {
            return c(which);
        }

        public bool IsSmallLayout(Layout which)
        {
            return B(which);
        }

        public bool IsWideLayout(Layout which)
        {
            return !E(which);
        }

        public bool IsPortrait(Layout which = Layout.Unset)
        {
            return E(which);
        }

        public bool Lay_Is_Short(Layout which)
        {
            return A(which) == Layout.PhoneLandscape;
        }

        public bool Lay_Is_Tall(Layout which)
        {
            return E(which);
        }

        /// <summary>
        /// The orientation asked for by the game; the window's own shape while none was asked.
        /// </summary>
        public ScreenOrientation ap()
        {
            if (orientation != 0)
            {
                return orientation;
            }
            return ar() ? ScreenOrientation.Bjk : ScreenOrientation.Bjl;
        }

        public void A(ScreenOrientation screenOrientation)
        {
            orientation = screenOrientation;
        }

        /// <summary>
        /// True when the window is taller than wide.
        /// </summary>
        public bool ar()
        {
            Dimension size = ScreenMetrics.A();
            return size.H > size.W;
        }

        public bool aS()
        {
            return !ar();
        }

        public bool IsLandscape()
        {
            return aS();
        }

        public bool IsWidescreen()
        {
            Dimension size = ScreenMetrics.A();
            return size.H > 0f && size.W / size.H > 1.5f;
        }

        public bool IsWideAspect()
        {
            return IsWidescreen();
        }

        public bool am()
        {
            return IsFullscreen();
        }

        public bool aM()
        {
            return !IsFullscreen();
        }

        /// <summary>
        /// Switches between full screen and a window.
        /// </summary>
        public bool aN()
        {
            deviceManager.ToggleFullScreen();
            return true;
        }

        /// <summary>
        /// True while the window shows its title bar, that is, while it is not full screen.
        /// </summary>
        public bool HasFrameTitle()
        {
            return !IsFullscreen();
        }

        public bool IsInBackground()
        {
            return !IsActive;
        }

        [DllImport("libSDL2-2.0.so.0")]
        private static extern int SDL_FlashWindow(IntPtr window, int operation);

        /// <summary>
        /// Flashes the window until it gets the focus.
        /// </summary>
        public void RequestAttention()
        {
            if (IsActive)
            {
                return;
            }
            try
            {
                SDL_FlashWindow(Window.Handle, 2);
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                Log2.LogStep("Cannot flash the window: " + ex.Message);
            }
        }

        #endregion

        #region Keyboard

        public bool A(KeyCode key)
        {
            return Keyboard.GetState().IsKeyDown((Keys)key);
        }

        public bool IsKeyDown(KeyCode key)
        {
            return A(key);
        }

        public bool IsShiftHeld()
        {
            KeyboardState keys = Keyboard.GetState();
            return keys.IsKeyDown(Keys.LeftShift) || keys.IsKeyDown(Keys.RightShift);
        }

        public bool IsControlHeld()
        {
            KeyboardState keys = Keyboard.GetState();
            return keys.IsKeyDown(Keys.LeftControl) || keys.IsKeyDown(Keys.RightControl);
        }

        private static bool IsAltHeld()
        {
            KeyboardState keys = Keyboard.GetState();
            return keys.IsKeyDown(Keys.LeftAlt) || keys.IsKeyDown(Keys.RightAlt);
        }

        private static bool IsCommandHeld()
        {
            KeyboardState keys = Keyboard.GetState();
            return keys.IsKeyDown(Keys.LeftWindows) || keys.IsKeyDown(Keys.RightWindows);
        }

        public bool aE()
        {
            return IsShiftHeld();
        }

        public bool aG()
        {
            return IsControlHeld();
        }

        public bool af()
        {
            return IsControlHeld();
        }

        public bool ae()
        {
            return IsAltHeld();
        }

        public bool ag()
        {
            return IsCommandHeld();
        }

        /// <summary>
        /// True while a command modifier is held, so keys are commands rather than typing.
        /// </summary>
        public bool aH()
        {
            return IsControlHeld() || IsCommandHeld();
        }

        public bool IsLowerEndOnly()
        {
            return IsShiftHeld();
        }

        public bool IsUpperEndOnly()
        {
            return IsControlHeld();
        }

        /// <summary>
        /// Sets the pointer mode.
        /// </summary>
        protected void A(PointerMode mode)
        {
            IsMouseVisible = mode == PointerMode.Bjd;
        }

        #endregion

        #region Program settings

        /// <summary>
        /// Applies the window settings changed since the start (size, full screen, vsync).
        /// </summary>
        protected void N()
        {
            deviceManager.ApplyChanges();
        }

        /// <summary>
        /// Lets the player resize the window.
        /// </summary>
        protected void a(bool allowResizing)
        {
            Window.AllowUserResizing = allowResizing;
        }

        /// <summary>
        /// The two-letter code of the player's country.
        /// </summary>
        public string Oq
        {
            get { return RegionInfo.CurrentRegion.TwoLetterISORegionName; }
        }

        public bool IsReleaseBuild()
        {
#if DEBUG
            return false;
#else
            return true;
#endif
        }

        /// <summary>
        /// No licence ships with this build, so it is never licensed.
        /// </summary>
        public bool IsLicensed()
        {
            return false;
        }

        /// <summary>
        /// Takes the new language for the window title and the program texts.
        /// </summary>
        public void SetLanguage(string languageCode)
        {
            try
            {
                CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo(languageCode);
            }
            catch (CultureNotFoundException)
            {
                Log2.LogStep("Unknown language " + languageCode);
            }
        }

        /// <summary>
        /// Rebuilds the program font after a language change.
        /// </summary>
        public void RefreshText()
        {
            MainFont?.LoadFont();
        }

        /// <summary>
        /// Called with every logger the program creates: its lines also go to LogBuffer.
        /// </summary>
        public void Log(Logger2 logger)
        {
            logger.AddListener(entry => LogBuffer.Add(entry.ToString()));
        }

        public void GetStartupSettings(Logger2 logger)
        {
            Log(logger);
        }

        public void A(Logger2 logger)
        {
            Log(logger);
        }

        /// <summary>
        /// Shows a one-line message banner at once, drawing a frame for it so it is seen during the
        /// blocking work that follows, and drops it a second later.
        /// </summary>
        public void A(string text, TextBanner.Anchor anchor, float scale)
        {
            A(text, 1d, anchor, scale);
        }

        /// <summary>
        /// Shows a one-line message banner for the given seconds.
        /// </summary>
        public void A(string text, double seconds, TextBanner.Anchor anchor, float scale)
        {
            if (banner != null && !banner.IsDisposed())
            {
                banner.Dispose();
            }
            banner = new TextBanner(this, MainFont, text, null, anchor, scale);
            banner.Show();
            Y();
            // Dropped on the frame's own thread (Update): the banner's timer disposes it from a pool
            // thread, which could take its sprite batch away in the middle of its Draw.
            bannerUntil = Time + seconds;
        }

        public void BeginDim(double seconds, ColourRGBA? colour)
        {
            OO?.Begin(seconds, colour);
        }

        public void EndDim(double seconds, ColourRGBA? colour)
        {
            OO?.End(seconds, colour);
        }

        public void a(double seconds)
        {
            BeginDim(seconds, null);
        }

        public void A(double seconds)
        {
            EndDim(seconds, null);
        }

        #endregion

        #region Files

        /// <summary>
        /// The program's data folder.
        /// </summary>
        public string c(bool create)
        {
            return SystemPaths.GetAppDataPath(appName, create);
        }

        public bool IsDefined()
        {
            return !StringUtil.A(appName) && !StringUtil.A(c(false));
        }

        public bool IsCreated(bool create)
        {
            string folder = c(create);
            return !StringUtil.A(folder) && Directory.Exists(folder);
        }

        public string a(string subFolder, bool create)
        {
            return SystemPaths.GetAppDataSubPath(appName, subFolder, create);
        }

        public string GetDataPath(string subFolder, bool create)
        {
            return a(subFolder, create);
        }

        public string CreateName(string subFolder, bool create)
        {
            return a(subFolder, create);
        }

        /// <summary>
        /// The path of a file in the data folder.
        /// </summary>
        public string Append(string fileName, bool create)
        {
            string folder = c(create);
            return StringUtil.A(folder) ? null : folder + "/" + fileName;
        }

        public string BuildUserDataFilename(string fileName, bool create)
        {
            return Append(fileName, create);
        }

        /// <summary>
        /// The path of a file in a sub folder of the data folder.
        /// </summary>
        public string A(string subFolder, string fileName, bool create)
        {
            string folder = a(subFolder, create);
            return StringUtil.A(folder) ? null : folder + "/" + fileName;
        }

        /// <summary>
        /// Saves a PNG of the next drawn frame at path.
        /// </summary>
        protected void C(string path, bool createFolder)
        {
            screenshotPath = path;
            screenshotCreateFolder = createFolder;
        }

        private void SaveScreenshot(string path, bool createFolder)
        {
            try
            {
                string folder = Path.GetDirectoryName(path);
                if (createFolder && !string.IsNullOrEmpty(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                int width = GraphicsDevice.PresentationParameters.BackBufferWidth;
                int height = GraphicsDevice.PresentationParameters.BackBufferHeight;
                Color[] pixels = new Color[width * height];
                GraphicsDevice.GetBackBufferData(pixels);
                for (int i = 0; i < pixels.Length; i++)
                {
                    pixels[i].A = 255;
                }
                using (Texture2D shot = new Texture2D(GraphicsDevice, width, height))
                using (FileStream file = File.Create(path))
                {
                    shot.SetData(pixels);
                    shot.SaveAsPng(file, width, height);
                }
                Log2.LogSuccess("Saved screenshot " + path);
            }
            catch (Exception ex)
            {
                Log2.LogStep("Could not save screenshot " + path + ": " + ex.Message);
            }
        }

        #endregion

        #region Nested types

        /// <summary>
        /// The window seen from the virtual space: Scale is pixels per virtual unit on each axis.
        /// </summary>
        public sealed class ScreenView
        {
            private readonly DisplayProfile owner;

            public ScreenView(DisplayProfile owner)
            {
                this.owner = owner;
            }

            public Vector2 Scale { get { return owner.k(); } }

            /// <summary>
            /// Turns pixel sizes (measured text) back into virtual units.
            /// </summary>
            public Vector2 FontScale
            {
                get
                {
                    Vector2 scale = owner.k();
                    return new Vector2(scale.X > 0f ? 1f / scale.X : 1f, scale.Y > 0f ? 1f / scale.Y : 1f);
                }
            }

            /// <summary>
            /// Factors that make a stretched scale uniform again.
            /// </summary>
            public float AspectX
            {
                get
                {
                    Vector2 scale = owner.k();
                    return scale.X > 0f ? Math.Min(scale.X, scale.Y) / scale.X : 1f;
                }
            }

            public float AspectY
            {
                get
                {
                    Vector2 scale = owner.k();
                    return scale.Y > 0f ? Math.Min(scale.X, scale.Y) / scale.Y : 1f;
                }
            }

            public float AspectRatio
            {
                get
                {
                    Dimension size = owner.ScreenMetrics.A();
                    return size.H > 0f ? size.W / size.H : 1f;
                }
            }

            public bool IsPhone { get { return DeviceDetector.IsHybridPhoneActive(); } }

            /// <summary>
            /// True when the window is smaller than the virtual space, so layouts shrink.
            /// </summary>
            public bool IsCompact()
            {
                Vector2 scale = owner.k();
                return Math.Min(scale.X, scale.Y) < 1f;
            }

            public bool IsViewportScreen { get { return DeviceDetector.IsHybridPhoneOrTablet(); } }

            public Vector2 Centre()
            {
                return owner.L().Center;
            }

            public Vector2 GetCentre()
            {
                return Centre();
            }

            public Size VirtualSize()
            {
                return owner.ScreenMetrics.a();
            }

            public Size GetSize()
            {
                Dimension size = owner.ScreenMetrics.A();
                return new Size(size.W, size.H);
            }

            public Dimension GetDefaultArea()
            {
                return owner.L();
            }

            /// <summary>
            /// The screen in the units the windows are laid out in (the status box sits at its
            /// bottom).
            /// </summary>
            public Rectangle GetBounds()
            {
                Dimension area = owner.L();
                return new Rectangle(0, 0, (int)area.W, (int)area.H);
            }
        }

        /// <summary>
        /// The uniform scale of the virtual space on the window (the smaller axis scale).
        /// </summary>
        public sealed class ScaleView
        {
            private readonly DisplayProfile owner;

            public ScaleView(DisplayProfile owner)
            {
                this.owner = owner;
            }

            public float Scale
            {
                get
                {
                    Vector2 scale = owner.k();
                    return Math.Min(scale.X, scale.Y);
                }
            }

            public float Factor { get { return Scale; } }

            /// <summary>
            /// Pixels per virtual unit vertically.
            /// </summary>
            public float UnitHeight { get { return owner.k().Y; } }

            public Size GetSize()
            {
                Dimension size = owner.ScreenMetrics.A();
                return new Size(size.W, size.H);
            }
        }

        /// <summary>
        /// A full-window colour drawn over everything, faded in and out.
        /// </summary>
        public sealed class DimOverlay
        {
            private readonly DisplayProfile owner;
            private SpriteBatch batch;
            private Texture2D pixel;
            private ColourRGBA colour = new ColourRGBA(0f, 0f, 0f, 0.5f);
            private float level;
            private float target;
            private float rate;

            public DimOverlay(DisplayProfile owner)
            {
                this.owner = owner;
            }

            public void Begin(double seconds, ColourRGBA? to)
            {
                if (to.HasValue)
                {
                    colour = to.Value;
                }
                Fade(1f, seconds);
            }

            public void End(double seconds, ColourRGBA? to)
            {
                if (to.HasValue)
                {
                    colour = to.Value;
                }
                Fade(0f, seconds);
            }

            private void Fade(float to, double seconds)
            {
                target = to;
                if (seconds <= 0d)
                {
                    level = to;
                    rate = 0f;
                    return;
                }
                rate = (float)(1d / seconds);
                owner.Invalidate();
            }

            public void Update(float seconds)
            {
                if (level < target)
                {
                    level = Math.Min(target, level + rate * seconds);
                }
                else if (level > target)
                {
                    level = Math.Max(target, level - rate * seconds);
                }
            }

            /// <summary>
            /// Draws the overlay at its current level.
            /// </summary>
            public void i()
            {
                if (level <= 0f || owner.GraphicsDevice == null)
                {
                    return;
                }
                if (batch == null || batch.GraphicsDevice != owner.GraphicsDevice)
                {
                    batch = new SpriteBatch(owner.GraphicsDevice);
                    pixel = new Texture2D(owner.GraphicsDevice, 1, 1);
                    pixel.SetData(new[] { Color.White });
                }
                Color tint = new Color(colour.R, colour.G, colour.B) * (colour.A * level);
                batch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
                batch.Draw(pixel, owner.GraphicsDevice.Viewport.Bounds, tint);
                batch.End();
            }
        }

        public sealed class DisplayOptions
        {
            public bool ShowOutlines;
            public bool UseRenderTargets;
            public bool ScaleToFit;
            public bool FitToScreen;
            public bool EnableEditing;
            public bool FullScreen;
        }

        public sealed class DisplaySettings
        {
            public bool UseFocusBorder;
            public bool ShowWindowBorder;
            public bool KeyboardNavigation;
            public bool Accessible;
            public bool MaximiseDialogs;
            public bool Option;
            public bool IsDesktop = DeviceDetector.IsHybridDesktopOrOff();
        }

        public sealed class Preferences
        {
            public bool useTutorial;
        }

        public sealed class UserScale
        {
            public float Level = 1f;
        }

        #endregion
    }
}
