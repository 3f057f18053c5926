/*
 * Base for menu screens built on a button panel, which forward each screen lifecycle callback to
 * the state machine's menu controller and then call an overridable hook. The constructor caches
 * the game, host, program and window, registers the screen for redraws, and calls Initialize.
 * Attach builds the panel and stores the menu buttons in Session. OnEnter gets the speech bubble,
 * and OnShow, OnHide and OnEvent pass it with Session to the controller. OnState clears both and
 * resets through ResetTo.
 */
using App.Cameras;
using App.Core;
using App.Widgets;
using Game;

namespace App.Menus
{
    public abstract class ButtonScreenBase : ScreenBase
    {
        internal HeartsForm Handle;
        internal GameScreen Host;
        internal HeartsGame Context;
        internal WindowManager ViewInfo;
        private SpeechBubble speechBubble;
        internal MainMenuScreen.MenuButtons Session;
        /// <summary>
        /// The index is passed to BuildButtonPanel when Attach builds the panel.
        /// </summary>
        internal abstract int GetIndex();

        /// <summary>
        /// Gets the built panel; returning false makes Attach return false.
        /// </summary>
        internal abstract bool AcceptInput(ButtonGrid grid);

        internal virtual void Initialize()
        {
        }

        internal virtual void PrepareInput()
        {
        }

        internal virtual void OnShown()
        {
        }

        internal virtual void OnLeave()
        {
        }

        /// <summary>
        /// TryLoad checks this only after the controller's resource check passes.
        /// </summary>
        internal virtual bool CanProceed()
        {
            return true;
        }

        internal virtual void OnReset()
        {
        }

        internal virtual void OnRelease()
        {
        }

        internal virtual void OnGesture(InputEvent inputEvent)
        {
        }

        internal virtual void OnRestart()
        {
        }

        public ButtonScreenBase(HeartsGame game, GameScreen host, ScreenId screenId) : base(host, screenId)
        {
            Context = game;
            Host = host;
            Handle = Context.GetProgram();
            ViewInfo = ((ScreenHost)Host).GetWindow();
            Host.RequestRedraw().RegisterRequest(screenId);
            // Initialize runs from here, before the body of the deriving class's constructor.
            Initialize();
        }

        public override ScreenBase.SetupData GetSetup()
        {
            return new ScreenBase.SetupData()
            {
                AnimateOpen = false,
                PosX = 1,
                PosY = 2,
                ButtonText = "MWIN_TEXBUT_NONE"
            };
        }

        public override bool Attach(ButtonGrid grid)
        {
            PrepareInput();
            // Session is assigned through the out parameter; if GetUser returns null, null is
            // passed.
            var panel = MainMenuScreen.BuildButtonPanel(Context, this, grid, GetIndex(), Context.GetUser()?.A(true), new Button.ListSource2(Context.GetStateMachine().c().GetWindowHost), out Session);

            if (!AcceptInput(panel))
                return false;

            return true;
        }

        public override void OnEnter(object argument)
        {
            // The bubble taken here is reused by OnShow, OnHide and OnEvent until OnState clears
            // it.
            speechBubble = Context.GetSeatState(false);
            Context.GetStateMachine().c().ResetMenu(Session, speechBubble);
            // The null-conditional chain skips the animation when there is no Session or primary
            // button.
            Session?.PrimaryButton?.T().A(Context.GetModules().avt.CCv, 0.1, false, 1f, false);
            Session?.RefreshButtons();
            OnShown();
        }

        public override void OnShow()
        {
            Context.GetStateMachine().c().TearDownMenu(Session, speechBubble);
            OnLeave();
        }

        public bool TryLoad()
        {
            // Resources are checked first, so CanProceed is not called when they fail.
            if (!Context.GetStateMachine().c().GetResources())
                return false;

            if (!CanProceed())
                return false;

            return true;
        }

        public void ResetTo(ScreenId? target = null)
        {
            // The hook runs before the controller switches screens; a null target is passed on
            // unchanged.
            OnReset();
            Context.GetStateMachine().c().ReturnToScreen(target);
        }

        public override void OnHide()
        {
            Context.GetStateMachine().c().FinishDeactivation(Session, speechBubble);
            OnRelease();
        }

        public override void OnEvent(InputEvent inputEvent)
        {
            Context.GetStateMachine().c().ApplyFocusScale(inputEvent, Session, speechBubble);
            OnGesture(inputEvent);
        }

        internal void FindWindow(bool value)
        {
            // The providers are set before the switch to the replay state, which receives the flag
            // boxed.
            Context.GetStateMachine().H().SetProviders(new ReplayScreen.AvatarProvider(GetAvatarTextures), new ReplayScreen.TextureLookup(Context.GetHeartsGame().A));
            GoTo(GameScreen.ReplayState, (object)value);
        }

        internal void ChangeToNewState(ScreenId target, object data) => base.GoTo(target, data);

        internal WindowManager GUI() => ViewInfo;

        internal void Update() => Relayout();

        internal ScreenHost GetScreens() => GetManager();

        internal void EnsureLoaded()
        {
            base.GoTo(ActionIds.Options, null);
        }

        internal void Unload()
        {
            // The pending request is cleared; if GoBack returns false, the screen falls back to
            // the main state.
            Context.GetStateMachine().c().PendingRequest = null;

            if (!GoBack())
                base.GoTo(GameScreen.MainState, null);
        }

        public override void OnState(ScreenId? target)
        {
            // The fields are cleared before ResetTo, so the hooks see no stale session; OnRestart
            // runs last.
            Session = null;
            speechBubble = null;

            ResetTo(target);
            OnRestart();
        }

        private AvatarTextures GetAvatarTextures()
        {
            return Context.GetPlayerSettings()?.i();
        }
    }
}
