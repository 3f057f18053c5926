/*
 * Control is the base for screen content; it holds its WindowManager and ScreenHost and routes
 * commands to OnCommand. ScreenHost owns a ScreenManager built in its constructor and forwards
 * screen registration, switching, back navigation, updates, drawing and input to it. OnOpened and
 * OnClosed only run once Initialize has registered them. Show, ShowScreen, Hide, SwitchTo and Back
 * wrap their work in PlayTone(-1) and PlayTone(1), calling UpdateOverlay in between. A ScreenState
 * can take over SwitchTo and Back through callbacks. An optional Transition built by SetupFade
 * shows an overlay whose alpha depends on the current screen and on window activation.
 */
using Utilities;
using App.Core;
using Engine;
using System;

namespace App.Widgets
{
    /// <summary>
    /// Subclasses implement the lifecycle hooks; A is a plain entry point that forwards to
    /// OnCommand.
    /// </summary>
    public abstract class Control
    {
        public WindowManager window;
        public ScreenHost screen;
        public InputHandler inputHandler;

        /// <summary>
        /// With a null host, window stays null. The host's window is read only here, so a later
        /// BindContext does not change window.
        /// </summary>
        public Control(ScreenHost e = null)
        {
            screen = e;

            if (screen != null)
            {
                window = screen.GetWindow();
            }
        }
        public Control(WindowManager e)
        {
            window = e;
            screen = null;
        }
        public Control(WindowManager e, ScreenHost f)
        {
            window = e;
            screen = f;
        }
        public virtual bool OnTick()
        {
            return false;
        }
        /// <summary>
        /// Returns screen, which may be null; unless e is true, the null check is first passed to
        /// Log2.LogCondition.
        /// </summary>
        public ScreenHost SaveIfConfirmed(bool e = false)
        {
            if (!e)
            {
                Log2.LogCondition(screen != null, "");
            }

            return screen;
        }
        /// <summary>
        /// Replaces the host but leaves window as it was.
        /// </summary>
        public void BindContext(ScreenHost e)
        {
            Log2.LogCondition(e != null, "");

            screen = e;
        }
        public abstract bool OnHostReady(WindowManager e);
        public abstract void OnLoad();
        public abstract void OnData(object e);
        public abstract void OnRedraw();
        public abstract void OnEvent(InputEvent e);
        public abstract bool OnCommand(Button e, Button.ButtonSnapshot f);
        public bool A(Button e, Button.ButtonSnapshot f)
        {
            return OnCommand(e, f);
        }
        /// <summary>
        /// The event is passed as a readonly reference, so handlers can read it but not reassign
        /// it.
        /// </summary>
        public delegate bool InputHandler(in InputEvents.InputEvent gjEvent);
    }
    public class ScreenHost
    {
        private readonly DisplayProfile displayProfile;

        private readonly ScreenManager screens; //Screens

        private readonly WindowManager windowManager;

        private readonly bool darkenOnTransition; //Darken on transition?

        /// <summary>
        /// Created once by SetupFade; UpdateOverlay returns, HideOverlay does nothing and
        /// OnActivationChanged logs while it is null.
        /// </summary>
        private Transition fade;

        /// <summary>
        /// These pairs hold the overlay switch and alpha for two cases: screens active on a screen
        /// other than overlayExcludedScreen, and everything else.
        /// </summary>
        private bool showOverlayOnScreen;
        private bool showOverlayElsewhere;
        private ScreenId? overlayExcludedScreen;
        private float screenOverlayAlpha;
        private float otherOverlayAlpha;
        /// <summary>
        /// While true, window activation changes leave the overlay alone.
        /// </summary>
        private bool overlayLocked;
        /// <summary>
        /// Passed to displayProfile by PlayTone. FadeInTime and FadeOutTime are the overlay fade
        /// durations, with 1 used instead of FadeOutTime on deactivation.
        /// </summary>
        private const double TransitionTime = .15;
        private const float FadeInTime = 0.1f;
        private const float FadeOutTime = 0.2f;

        /// <summary>
        /// Passed when the fade starts and replaced by whatever SetFadeDelay receives from the
        /// fade-out handler.
        /// </summary>
        private double? fadeDelay;

        /// <summary>
        /// The active state, always held as a copy; savedScreenState is the one SetPopupMode(true)
        /// restores.
        /// </summary>
        private ScreenState screenState;

        private ScreenState savedScreenState;

        public delegate void ScreenCallback(ScreenId screenID, object pack);

        public delegate bool CloseCallback();

        /// <summary>
        /// Called by Initialize, where a false result makes Initialize fail.
        /// </summary>
        public virtual bool CanShow()
        {
            return true;
        }
        public virtual void OnShowing()
        { }
        public virtual void OnScreenChanged(ScreenId ID)
        { }
        public virtual void OnHiding()
        { }
        public virtual void OnScreenEntered(ScreenId ID)
        { }
        public virtual void OnUpdate()
        { }

        public WindowManager GetWindow()
        {
            return windowManager;
        }

        public void RequestRedraw()
        {
            screens.Ra = true;
        }
        public void RequestLayout()
        {
            screens.RA = true;
        }

        /// <summary>
        /// screens is built before this host is passed to windowManager.A. Overlays start shown on
        /// screens and hidden elsewhere at alpha 1, but nothing is visible until SetupFade creates
        /// fade.
        /// </summary>
        public ScreenHost(DisplayProfile iWC, WindowManager iWM, bool darkTransitions = false)
        {
            displayProfile = iWC;

            windowManager = iWM;

            Log2.LogCondition(windowManager != null, "No mwin");

            darkenOnTransition = darkTransitions;

            showOverlayOnScreen = true;
            showOverlayElsewhere = false;
            screenOverlayAlpha = 1;
            otherOverlayAlpha = 1;

            overlayLocked = false;

            screens = new ScreenManager(displayProfile, windowManager);
            windowManager.A(this);
        }
        public bool Initialize()
        {
            // screens.H runs before the handlers are registered; Refresh and Restart repeat only
            // the H call.
            screens.H();

            screens.A(new ScreenManager.OpenHandler(OnOpened));
            screens.A(new ScreenManager.CloseHandler(OnClosed));

            //Setup the screens
            if (CanShow() == false)
            {
                Log2.LogStep("Could not setup program's screens");
                return false;
            }

            return true;
        }
        /// <summary>
        /// Returns whatever screens.A reports for the id and control.
        /// </summary>
        public bool AddScreen(ScreenId screenID, Control iOB)
        {
            if (screens.A(screenID, iOB) == false)
            {
                return false;
            }

            return true;
        }
        //  A null screen is none to add: the callers that pass null (the table's keys, the account's
        //  avatar link) go to that screen.
        public bool A(ScreenId screenID, Control iOB) { if (iOB == null) { SwitchTo(screenID, null); return true; } return AddScreen(screenID, iOB); }
        /// <summary>
        /// The short members from here on forward to AddScreen, RemoveScreen, SwitchTo,
        /// GetCurrentScreen or IsOpen. Overloads sharing a name pick by the static type of the
        /// second argument, so a Control registers and any other object switches.
        /// </summary>
        public bool RegisterScreen(ScreenId screenID, Control iOB) { return AddScreen(screenID, iOB); }
        public bool EnterScreen(ScreenId screenID, Control iOB) { return AddScreen(screenID, iOB); }
        public bool Attach(ScreenId screenID, Control iOB) { return AddScreen(screenID, iOB); }
        public bool Setup(ScreenId screenID, Control iOB) { return AddScreen(screenID, iOB); }
        public bool ShowScreen(ScreenId screenID, Control iOB) { return AddScreen(screenID, iOB); }
        public void ShowScreen(ScreenId screenID, object iP) { SwitchTo(screenID, iP); }
        public bool registerAndLoad(ScreenId screenID, Control iOB) { return AddScreen(screenID, iOB); }
        public bool RunPref(ScreenId screenID, Control iOB) { return AddScreen(screenID, iOB); }
        public bool Open(ScreenId screenID, Control iOB) { return AddScreen(screenID, iOB); }
        public bool AttachScreen(ScreenId screenID, Control iOB) { return AddScreen(screenID, iOB); }
        public bool ActivateScreen(ScreenId screenID, Control iOB) { return AddScreen(screenID, iOB); }
        public bool B(ScreenId screenID) { return RemoveScreen(screenID); }
        public void OpenScreen(ScreenId screenID, object iP) { SwitchTo(screenID, iP); }
        public void A(ScreenId screenID, object iP) { SwitchTo(screenID, iP); }
        public void GoTo(ScreenId screenID, object iP) { SwitchTo(screenID, iP); }
        public ScreenId GetScreen() { return GetCurrentScreen(); }
        public bool j() { return IsOpen(); }
        public bool RemoveScreen(ScreenId screenID)
        {
            if (screens.A(screenID) == false)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Registered by Initialize as the open handler. With ScreenId.None current it does
        /// nothing; otherwise it calls OnHiding and then windowManager.N().c().
        /// </summary>
        private void OnOpened()
        {
            if (screens == null)
            {
                Log2.LogNoteR();
                return;
            }

            if (screens.F() == ScreenId.None)
            {
                return;
            }

            OnHiding();
            windowManager.N().c();
        }
        /// <summary>
        /// Registered by Initialize as the close handler; passes the screen current at that moment
        /// to OnScreenEntered.
        /// </summary>
        private void OnClosed()
        {
            if (screens == null)
            {
                Log2.LogNoteR();
                return;
            }

            OnScreenEntered(screens.F());
        }
        /// <summary>
        /// OnScreenChanged runs after screens.A, so it receives the screen that is current once
        /// showing.
        /// </summary>
        public void Show(bool? animated = null)
        {
            if (screens == null)
            {
                Log2.LogNoteR();
                return;
            }

            PlayTone(-1);

            OnShowing();
            screens.A(animated);
            OnScreenChanged(GetCurrentScreen());

            UpdateOverlay(false);
            PlayTone(1);
        }
        /// <summary>
        /// Unlike IsOpen, it does not consult windowManager.p().
        /// </summary>
        public bool IsActive()
        {
            if (screens == null)
            {
                return false;
            }

            return screens.E();
        }
        /// <summary>
        /// If screens are already on, it logs and behaves as SwitchTo(screenID), ignoring animated.
        /// Otherwise screens.a(screenID) runs before screens.A(animated), and unlike Show it does
        /// not call OnScreenChanged.
        /// </summary>
        public void ShowScreen(ScreenId screenID, bool? animated = null)
        {
            if (screens == null)
            {
                Log2.LogNoteR();
                return;
            }

            if (screens.E())
            {
                Log2.LogStep("Screens are already on.");
                SwitchTo(screenID);
                return;
            }

            screens.a(screenID);
            PlayTone(-1);

            OnShowing();
            screens.A(animated);

            UpdateOverlay(false);
            PlayTone(1);
        }
        public void Hide(bool? animated = null)
        {
            if (screens == null)
            {
                Log2.LogNoteR();
                return;
            }

            // Not being on is only logged; the hide still runs.
            if (!screens.E())
            {
                Log2.LogStep("Screens are not on.");
            }

            PlayTone(-1);
            screens.A(animated, null);
            if (windowManager.p())
            {
                windowManager.N().c();
            }
            OnUpdate();

            UpdateOverlay(false);
            PlayTone(1);
        }
        /// <summary>
        /// min asks to remember the current state, and nothing is saved when it is false. When min
        /// is true and the current state differs from e by SameAs, a copy goes to savedScreenState.
        /// With min false, an existing state is replaced after a log note. e itself is copied, so
        /// later changes to it do not reach the host.
        /// </summary>
        public void SetScreenState(ScreenState e, bool min)
        {
            if (e == null)
            {
                Log2.LogNoteD();
                return;
            }

            if (screenState != null && (!min))
            {
                Log2.LogNoteT();
            }

            // If e matches the current state, savedScreenState keeps whatever it held before.
            if (min &&
               screenState != null && e.SameAs(screenState) == false)
            {
                savedScreenState = new ScreenState(screenState);
            }

            screenState = new ScreenState(e);

            if (screens != null)
            {
                screens.A(screenState.screenChangeHandler);
            }
            else
            {
                Log2.LogNoteR();
            }
        }
        public void A(ScreenState e, bool min) { SetScreenState(e, min); }
        /// <summary>
        /// With e true and a saved state, the saved state becomes current again and is consumed. In
        /// every other case, including e true with nothing saved, both states are cleared and
        /// screens gets a null handler.
        /// </summary>
        public void SetPopupMode(bool e)
        {
            if (e && savedScreenState != null)
            {
                screenState = new ScreenState(savedScreenState);
                savedScreenState = null;

                if (screens != null)
                {
                    screens.A(screenState.screenChangeHandler);
                }

                return;
            }

            screenState = null;
            savedScreenState = null;
            if (screens != null)
            {
                screens.A((ScreenManager.ScreenChangeHandler)null);
            }
        }
        /// <summary>
        /// A current screenCallback takes over the switch: the state is cleared first, then the
        /// callback gets the id and payload. On that path screens, tones and overlay are not
        /// touched. Otherwise, when windowManager.aN() holds, it logs and calls windowManager.aS()
        /// before screens.A switches.
        /// </summary>
        public void SwitchTo(ScreenId screenID, object iP = null)
        {
            if (screenState?.screenCallback != null)
            {
                // Read before SetPopupMode(false) clears screenState, so the callback can still
                // run and may set a new state.
                ScreenCallback pFS_Val = screenState?.screenCallback;
                SetPopupMode(false);

                pFS_Val(screenID, iP);
                return;
            }
            if (screens == null || windowManager == null)
            {
                Log2.LogNoteR();
                return;
            }

            if (windowManager.aN())
            {
                Log2.LogStep("Called when a popup was on. Turning popup off...");
                windowManager.aS();
            }

            PlayTone(-1);
            screens.A(screenID, iP);

            UpdateOverlay(false);
            PlayTone(1);
        }
        /// <summary>
        /// A current closeCallback is handled the same way and its result returned. Otherwise it
        /// returns what screens.C() reports, after the overlay update.
        /// </summary>
        public bool Back()
        {
            if (screenState?.closeCallback != null)
            {
                CloseCallback pFS_Val = screenState?.closeCallback;

                SetPopupMode(false);
                return pFS_Val();
            }

            if (screens == null)
            {
                Log2.LogNoteR();
                return false;
            }

            PlayTone(-1);
            bool hi_Ret = screens.C();

            UpdateOverlay(false);
            PlayTone(1);

            return hi_Ret;
        }
        public void Update()
        {
            if (screens == null)
            {
                Log2.LogNoteR();
                return;
            }

            screens.c();
        }
        public void Draw()
        {
            if (screens == null)
            {
                Log2.LogNoteR();
                return;
            }

            screens.D();
        }
        public void Clear()
        {
            if (screens == null)
            {
                Log2.LogNoteR();
                return;
            }

            screens.d();
        }
        public bool HasScreen(ScreenId screenID)
        {
            if (screens == null)
            {
                Log2.LogNoteR();
                return false;
            }

            return screens.a(screenID);
        }
        /// <summary>
        /// Returns ScreenId.None when screens is null.
        /// </summary>
        public ScreenId GetCurrentScreen()
        {
            if (screens == null)
            {
                Log2.LogNoteR();
                return ScreenId.None;
            }

            return screens.F();
        }
        public void ShowPopup(ScreenId screenID)
        {
            if (screens == null)
            {
                Log2.LogNoteR();
                return;
            }

            screens.B(screenID);
        }
        /// <summary>The screen the current one goes back to (the rules screen asks it to tell the pre-game table).</summary>
        public ScreenId GetNextScreen()
        {
            if (screens == null)
            {
                Log2.LogNoteR();
                return ScreenId.None;
            }

            return screens.G();
        }
        public void SetScreen(ScreenId screenID)
        {
            screens.b(screenID);
        }
        /// <summary>
        /// Returns the same screens.G() value as GetNextScreen.
        /// </summary>
        public ScreenId GetPreviousScreen()
        {
            return screens.G();
        }
        public bool IsPopupOpen()
        {
            return screens.e();
        }
        public void HandleEvent(InputEvent e)
        {
            screens.A(e);
        }
        public bool HandleInput(in InputEvents.InputEvent e)
        {
            return screens.A(in e);
        }
        /// <summary>
        /// Only acts when the host was built with darkTransitions true. A negative e calls
        /// displayProfile.a and zero or positive calls displayProfile.A, both with 0.15.
        /// </summary>
        public void PlayTone(sbyte e)
        {
            if (!darkenOnTransition)
            {
                return; //disabled
            }

            if (e < 0)
            {
                displayProfile.a(TransitionTime);
            }
            else
            {
                displayProfile.A(TransitionTime);
            }
        }
        /// <summary>
        /// Requires windowManager.p() as well as screens.E().
        /// </summary>
        public bool IsOpen()
        {
            if (!windowManager.p())
            {
                return false;
            }

            return screens.E();
        }
        /// <summary>
        /// Works only once; a second call logs and changes nothing. g and h set the on-screen and
        /// elsewhere alphas, with null keeping the current ones. i is the initial fade delay, and j
        /// is the screen excluded from the on-screen case.
        /// </summary>
        public void SetupFade(SoundEngine e, string f, float? g = null, float? h = null, double? i = null, ScreenId? j = null)
        {
            if (fade != null)
            {
                Log2.LogNoteB();
                return;
            }

            // fade is created before the overlay setters run, because UpdateOverlay returns while
            // it is null.
            fade = new Transition(displayProfile, e, f);

            overlayExcludedScreen = j;

            displayProfile.Activated += new EventHandler<EventArgs>(OnActivated);
            displayProfile.Deactivated += new EventHandler<EventArgs>(OnDeactivated);

            SetScreenOverlay(g, false);
            SetOtherOverlay(h, false);

            // fadeDelay is assigned after the two overlay updates above, so those use the delay
            // held before this call.
            fadeDelay = i;
        }
        /// <summary>
        /// Activation reapplies the overlay, and deactivation fades it out over 1 instead of
        /// FadeOutTime. A locked overlay ignores both.
        /// </summary>
        private void OnActivationChanged(bool e)
        {
            if (fade == null)
            {
                Log2.LogNoteH();
                return;
            }

            if (overlayLocked)
            {
                return;
            }

            if (e)
            {
                UpdateOverlay(false);
            }
            else
            {
                HideOverlay(true);
            }
        }
        public bool HasTransition()
        {
            return fade != null;
        }
        /// <summary>
        /// Any alpha above 0 turns the on-screen overlay on, but UpdateOverlay still hides it at
        /// 0.01 or below. Null keeps the stored alpha and just refreshes, and min2 picks fade.A
        /// over fade.a when the alpha is applied.
        /// </summary>
        public void SetScreenOverlay(float? min, bool min2 = false)
        {
            if (min != null)
            {
                screenOverlayAlpha = min.Value;
                showOverlayOnScreen = (min.Value > 0);
            }

            UpdateOverlay(min2);
        }
        /// <summary>
        /// The elsewhere switch uses 0.01 as its threshold, matching the check in UpdateOverlay.
        /// </summary>
        public void SetOtherOverlay(float? min, bool min2 = false)
        {
            if (min != null)
            {
                otherOverlayAlpha = min.Value;
                showOverlayElsewhere = (min.Value > 0.01f);
            }

            UpdateOverlay(min2);
        }
        /// <summary>
        /// null leaves the lock unchanged.
        /// </summary>
        public void SetOverlayLocked(bool? e)
        {
            if (e != null)
            {
                overlayLocked = e.Value;
            }
        }
        /// <summary>
        /// Uses the on-screen pair while screens are active and the current screen is not
        /// overlayExcludedScreen. When that is null the comparison is always unequal, so no screen
        /// is excluded. Either pair counts as hidden at alpha 0.01 or below, so an on-screen alpha
        /// of 0.005 hides the overlay.
        /// </summary>
        private void UpdateOverlay(bool e = false)
        {
            if (fade == null)
            {
                return;
            }

            bool hi_ShowOverlay;
            float hi_JB;

            if (((screens?.E()) ?? false) && screens.F() != overlayExcludedScreen)
            {
                hi_ShowOverlay = showOverlayOnScreen;
                hi_JB = screenOverlayAlpha;
            }
            else
            {
                hi_ShowOverlay = showOverlayElsewhere;
                hi_JB = otherOverlayAlpha;
            }

            if (hi_ShowOverlay && hi_JB <= 0.01f)
            {
                hi_ShowOverlay = false;
            }

            // When shown, fade.A(null, null) runs first if fade.A() is false. The fade is then
            // started with fadeDelay and FadeInTime, or, if fade.B() already holds, continued
            // through fade.C with FadeInTime.
            if (hi_ShowOverlay)
            {
                if (fade.A() == false)
                {
                    fade.A((string)null, (float?)null);
                }

                if (e)
                {
                    fade.A(hi_JB);
                }
                else
                {
                    fade.a(hi_JB);
                }

                if (fade.B() == false)
                {
                    fade.A(true, false, fadeDelay, FadeInTime);
                }
                else
                {
                    fade.C(FadeInTime);
                }
            }
            else
            {
                HideOverlay(false);
            }
        }
        /// <summary>
        /// Only runs when fade.A() holds. The fade-out lasts 1 when e is true and FadeOutTime
        /// otherwise, and SetFadeDelay is passed as the FadedOutHandler so any delay it receives
        /// lands in fadeDelay.
        /// </summary>
        private void HideOverlay(bool e = false)
        {
            if ((fade?.A()) ?? false)
            {
                fade.A(e ? 1 : FadeOutTime, true, new Transition.FadedOutHandler(SetFadeDelay), e);
            }
        }
        public void Refresh()
        {
            screens.H();
        }
        public void Restart()
        {
            Refresh();
        }
        private void OnActivated(object obj, EventArgs ea)
        {
            OnActivationChanged(true);
        }
        private void OnDeactivated(object obj, EventArgs ea)
        {
            OnActivationChanged(false);
        }

        private void SetFadeDelay(double? min)
        {
            fadeDelay = min;
        }
        /// <summary>
        /// Bundles the callbacks that let a caller take over SwitchTo, Back and screen-change
        /// handling; ScreenHost keeps only copies of it.
        /// </summary>
        public class ScreenState
        {
            public ScreenCallback screenCallback;
            public CloseCallback closeCallback;
            public ScreenManager.ScreenChangeHandler screenChangeHandler;

            public ScreenState(ScreenCallback f, CloseCallback g, ScreenManager.ScreenChangeHandler h)
            {
                screenCallback = f;
                closeCallback = g;
                screenChangeHandler = h;
            }

            /// <summary>
            /// A null source is logged and leaves all three fields null.
            /// </summary>
            public ScreenState(ScreenState e)
            {
                if (e == null)
                {
                    Log2.LogNoteD();
                    return;
                }

                screenCallback = e.screenCallback;
                closeCallback = e.closeCallback;
                screenChangeHandler = e.screenChangeHandler;
            }

            /// <summary>
            /// Compares each delegate with delegate equality, so two delegates for the same method
            /// and target count as equal; a null e is never equal.
            /// </summary>
            public bool SameAs(ScreenState e)
            {
                if (e == null)
                {
                    return false;
                }

                if (e.screenCallback != screenCallback)
                {
                    return false;
                }

                if (e.closeCallback != closeCallback)
                {
                    return false;
                }

                if (e.screenChangeHandler != screenChangeHandler)
                {
                    return false;
                }

                return true;
            }
        }
    }
}
