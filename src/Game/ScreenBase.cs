/*
 * Gives each screen a shared lifecycle: a subclass supplies SetupData through GetSetup and fills a
 * ButtonGrid in Attach, and the base handles everything around that. EnsureSetup builds the
 * ScreenBridge and the ScreenWindow once. TryLoad or EnsureLoaded then registers the bridge with
 * the ScreenHost under screenId, and Show opens the window, attaches the content and activates the
 * screen. The bridge passes host callbacks back into the screen: readiness, data, ticks, redraws,
 * events and commands. SetState, reached through GoTo, GoBack or a close, closes the window and
 * clears shown. Show needs the window that EnsureSetup creates, so a load or Reload must come
 * before it.
 */
using System;
using Utilities;
using App.Core;
using App.Widgets;
using Engine;

namespace Game {
	public abstract class ScreenBase {
		private readonly DisplayProfile displayProfile;
		/// <summary>
		/// Stays null until EnsureSetup runs, which creates it together with screenWindow, so a
		/// non-null bridge means setup is done.
		/// </summary>
		private ScreenBridge bridge;
		private ScreenWindow screenWindow;

		/// <summary>
		/// loaded follows registration with the host and changes only when the host call succeeds.
		/// shown is set by Show and cleared by SetState.
		/// </summary>
		private bool loaded;
		private bool shown;
		private ScreenId screenId;
		private readonly ScreenHost screenHost;
		private readonly WindowManager windowManager;

		public abstract SetupData GetSetup();
		public virtual void OnEnter(object e) { }
		public virtual void OnShow() { }
		public virtual void OnHide() { }
		public virtual void OnEvent(InputEvent e) {}

		public virtual bool HandleInput(in InputEvents.InputEvent input) {
			return false;
		}

		public abstract bool Attach(ButtonGrid window);

		public virtual void OnState(ScreenId? e) {}

		/// <summary>
		/// Each dependency is read from the one before it: host, then window manager, then display
		/// profile. Each is checked with Log2.LogCondition.
		/// </summary>
		public ScreenBase(ScreenHost screenManager, ScreenId screenId) {
			screenHost = screenManager;
			Log2.LogCondition(screenManager != null);

			windowManager = screenManager.GetWindow();
			Log2.LogCondition(windowManager != null);

			displayProfile = windowManager.B();
			Log2.LogCondition(displayProfile != null);

			this.screenId = screenId;
			Log2.LogCondition(this.screenId.a());
		}

		/// <summary>
		/// When GetSetup returns null, the step is logged and the window is still built, with
		/// AnimateOpen treated as true.
		/// </summary>
		private void EnsureSetup() {
			if (bridge != null) {
				return;
			}

			var e = GetSetup();

			if (e == null) {
				Log2.LogStep("No window setup data.");
			}

			bridge = new ScreenBridge(windowManager, this);

			screenWindow = new ScreenWindow(windowManager, e?.AnimateOpen ?? true);
		}

		/// <summary>
		/// Differs from EnsureLoaded only when already loaded: here that is logged and reported as
		/// false, while EnsureLoaded returns true. If the host refuses, loaded stays false, so the
		/// call can be retried.
		/// </summary>
		public bool TryLoad() {
			if (loaded) {
				Log2.LogNoteB();
				
				return false;
			}

			EnsureSetup();

			if (!screenHost.A(screenId, bridge)) {
				return false;
			}

			loaded = true;

			return true;
		}

		public bool EnsureLoaded() {
			if (loaded) {
				return true;
			}

			EnsureSetup();

			if (!screenHost.A(screenId, bridge)) {
				return false;
			}

			loaded = true;

			return true;
		}

		/// <summary>
		/// Returns false if nothing is loaded or the host's B refuses. In both cases loaded is left
		/// as it was.
		/// </summary>
		public bool Unload() {
			if (!loaded) {
				return false;
			}

			if (!screenHost.B(screenId)) {
				return false;
			}

			loaded = false;

			return true;
		}

		/// <summary>
		/// GetSetup is called again here, so it must return usable data on every call. No sizes are
		/// passed, so ComputeBounds falls back to the workspace clip area. The window refreshes
		/// only after Attach succeeds, so it is sized with its content in place.
		/// </summary>
		internal bool ShowWindow(bool changeFade = false, float? fadeAmount = null) {
			EnsureSetup();

			var setup = GetSetup();

			if (setup == null) {
				Log2.LogStep("No window setup data.");
				return false;
			}

			var window = screenWindow.Open(setup.PosX, setup.PosY, null, null, null, null, null, setup.LeftText, setup.RightText, setup.ButtonText,
				setup.HasCloseAction ? RequestClose : (Action) null, setup.HeaderText, setup.FooterText, setup.CloseAction, setup.NoteText, setup.SubNoteText, changeFade,
				fadeAmount);

			if (window == null) {
				return false;
			}

			if (!Attach(window)) {
				return false;
			}

			screenWindow.Refresh();

			return true;
		}

		/// <summary>
		/// screenWindow is null until EnsureSetup has run. Without a prior load or Reload, this
		/// logs and returns false.
		/// </summary>
		public bool Show(bool changeFade = true, float? fadeAmount = null, object data = null) {
			if (screenWindow == null) {
				Log2.LogNoteR();
				return false;
			}

			if (!ShowWindow(changeFade, fadeAmount)) {
				return false;
			}

			shown = true;

			Activate(data);

			return true;
		}

		/// <summary>
		/// The state callbacks are handed to the host before OnEnter runs, so the subclass can
		/// navigate from inside OnEnter. The bridge's OnData also comes through here.
		/// </summary>
		internal void Activate(object e) {
			screenHost.A(new ScreenHost.ScreenState(GoTo,
				GoBack,
				Reload), true);

			OnEnter(e);
		}

		public DisplayProfile GetResources() {
			return displayProfile;
		}

		public WindowManager GetHost() {
			return windowManager;
		}

		public ScreenHost GetManager() {
			return screenHost;
		}

		public Window FindWindow(bool e = true) {
			if (screenWindow == null) {
				if (e) {
					Log2.LogNoteF();
				}

				return null;
			}

			return screenWindow.GetWindow(e);
		}


		public ScreenWindow GetWindowHost() {
			if (screenWindow == null) {
				Log2.LogNoteF();
				return null;
			}

			return screenWindow;
		}

		public bool IsWindowOpen() {
			return screenWindow?.IsOpen() ?? false;
		}

		public void RefreshWindow() {
			screenWindow?.Refresh();
		}

		/// <summary>
		/// Clears and rebuilds the grid content, redraws the window, then calls OnShow.
		/// </summary>
		public void Relayout() {
			if (GetWindowHost() == null) {
				return;
			}

			if (GetWindowHost().Presenter == null) {
				Log2.LogNoteF();
				return;
			}

			GetWindowHost().Presenter.Clear();
			Attach(GetWindowHost().Presenter);
			GetWindowHost().Redraw();
			OnShow();
		}

		internal void Redraw() {
			OnHide();
		}

		private void DispatchEvent(InputEvent e) {
			OnEvent(e);
		}

		private void DispatchState(ScreenId? e) {
			OnState(e);
		}

		/// <summary>
		/// While shown, this passes null to SetState and returns true. Otherwise it passes
		/// windowManager.j() and returns the result of windowManager.A().
		/// </summary>
		public bool GoBack() {
			bool wasOn = shown;
			SetState(shown ? null : (ScreenId?) windowManager.j());
			if (wasOn) {
				return true;
			}

			if (windowManager.A()) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// The state change and window close happen before the window manager is told about e.
		/// </summary>
		public void GoTo(ScreenId e, object n = null) {
			SetState(e);
			windowManager.A(e, n);
		}

		/// <summary>
		/// Refuses while shown. It tears down with reloading set, so SetPopupMode is skipped. The
		/// new window defaults AnimateOpen to false, unlike EnsureSetup, and opens without a fade
		/// change.
		/// </summary>
		private bool Reload() {
			if (shown) {
				Log2.LogHint("Cannot reload screen so going back.");
				SetState(null);
				return false;
			}

			EnsureSetup();

			Teardown(true);

			screenWindow = new ScreenWindow(windowManager, GetSetup()?.AnimateOpen ?? false);
			ShowWindow(false);

			OnShow();

			return true;
		}

		/// <summary>
		/// OnState runs before the window closes, so the subclass still sees the open window.
		/// </summary>
		public void SetState(ScreenId? e) {
			DispatchState(e);

			Teardown(false);

			if (shown) {
				shown = false;
			}
		}

		private void Teardown(bool reloading) {
			screenWindow?.Close();
			
			if (!reloading) {
				// Only non-reload teardowns switch the host to popup mode.
				screenHost?.SetPopupMode(true);
			}
		}

		public override string ToString() {
			return "SB_" + screenId;
		}

		private void RequestClose() {
			GoBack();
		}

		public class SetupData {
			public bool AnimateOpen;
			public int PosX;
			public int PosY;
			public string LeftText;
			public string RightText;
			public string ButtonText;
			public bool HasCloseAction;
			public string HeaderText;
			public string FooterText;
			public string NoteText;
			public string SubNoteText;
			public Action CloseAction;
		}

		public class ScreenBridge : Control {
			private readonly ScreenBase screen;

			/// <summary>
			/// The screen's HandleInput is added to the control's inputHandler, so the host's input
			/// reaches the subclass.
			/// </summary>
			public ScreenBridge(WindowManager e, ScreenBase n) : base(e, e?.I()) {
				screen = n;
				inputHandler += screen.HandleInput;
			}

			public override bool OnHostReady(WindowManager e) {
				return screen.ShowWindow(false, null);
			}

			public override void OnData(object e) {
				screen.Activate(e);
			}

			/// <summary>
			/// Refreshes and calls OnShow only while the window is fully open, and always returns
			/// true.
			/// </summary>
			public override bool OnTick() {
				if (screen.IsWindowOpen()) {
					screen.RefreshWindow();
					screen.OnShow();
				}

				return true;
			}

			public override void OnRedraw() {
				screen.Redraw();
			}

			public override void OnEvent(InputEvent e) {
				screen.DispatchEvent(e);
			}

			/// <summary>
			/// When e.aX() holds, this goes back and reports the command as handled. Otherwise it
			/// logs and returns false.
			/// </summary>
			public override bool OnCommand(Button e, Button.ButtonSnapshot n) {
				if (e.aX()) {
					Log2.LogNoteH();
					GoBack();
					return true;
				}

				Log2.LogNoteM();
				return false;
			}

			public void GoBack() {
				screen.GoBack();
			}

			public override void OnLoad() {}

			public override string ToString() {
				return "CON_" + screen;
			}
		}
	}
}
