/*
 * Builds, resizes and removes one window for a screen. Open either uses a given workspace or
 * creates a new collection, sizes and configures a Window, wires the close and exit actions, and
 * wraps the window in a ButtonGrid kept as Presenter. Refresh resizes the window either to the
 * grid or to the saved sizes and clip area. Close undoes Open: it restores the fade, resets the
 * grid, and removes either the window or the whole collection, depending on ownsWorkspace.
 */
using System;
using System.Collections.Generic;
using Utilities;
using Engine;
using App.Core;
using App.Widgets;

namespace Game {
	public class ScreenWindow {
		private const string MainCollectionName = "SB_MainColl";
		private const string MainWindowName = "SB_MainWin";
		private readonly WindowManager windowManager;
		/// <summary>
		/// When true, Refresh sizes the window to the grid and centres it. When false, it uses the
		/// saved sizes or the clip area.
		/// </summary>
		private readonly bool fitToContent;
		private WindowWorkspace workspace;
		/// <summary>
		/// Set when Open created the collection itself. Close then removes the whole collection;
		/// otherwise it removes only the window.
		/// </summary>
		private bool ownsWorkspace;
		private Window window;
		private bool fadeChanged;
		/// <summary>
		/// The fade amount from before Open changed it, put back by Close.
		/// </summary>
		private float? previousFade;
		internal ButtonGrid Presenter;
		/// <summary>
		/// The sizes last passed to Open. Refresh reuses them to recompute bounds.
		/// </summary>
		private float? savedWidth;
		private float? savedHeight;
		private float? savedMaxWidth;
		private float? savedMaxHeight;

		public ScreenWindow(WindowManager e, bool f = true) {
			windowManager = e;
			fitToContent = f;
		}

		public ButtonGrid Open(int posX, int posY, WindowWorkspace targetWorkspace = null, float? width = null, float? height = null,
			float? maxWidth = null, float? maxHeight = null, string leftText = null, string rightText = null, string buttonText = null,
			Action closeAction = null, string headerText = null, string footerText = null, Action exitAction = null,
			string noteText = null, string subNoteText = null, bool changeFade = false, float? fadeAmount = null) {
			var callbacks = new Callbacks {
				CloseAction = closeAction,
				ExitAction = exitAction
			};

			// The current fade is captured before EnableFade so Close can restore it.
			if (changeFade) {
				previousFade = windowManager.N().GetFadeAmount();
				fadeChanged = true;
				windowManager.N().EnableFade(fadeAmount);
			}

			// A second Open without Close is only logged; the fields below are reassigned.
			if (workspace != null && window != null) {
				Log2.LogNoteB();
			} else if (workspace != null || window != null) {
				Log2.LogNoteH();
			}

			if (targetWorkspace != null) {
				workspace = targetWorkspace;
				ownsWorkspace = false;
			} else {
				List<WindowWorkspace> collections = windowManager.N().collections;
				// A null collections list adds null to the string, which concatenates as empty,
				// giving "SB_MainColl_".
				workspace = windowManager.N().AddCollection("SB_MainColl_" + (collections != null ? ListUtil.B(collections, false) : (int?) null));
				if (workspace == null) {
					Close();
					return null;
				}

				workspace.ApplyOwnerLayout();
				workspace.ResetClip();
				ownsWorkspace = true;
			}

			savedWidth = width;
			savedHeight = height;
			savedMaxWidth = maxWidth;
			savedMaxHeight = maxHeight;

			// Header, footer or a close action make the close group; note, subnote or an exit
			// action make the exit group. With only rightText set, hasButtons is true and both
			// groups are false.
			var hasCloseButtons = headerText != null || footerText != null || callbacks.CloseAction != null;
			var hasExitButtons = noteText != null || subNoteText != null || callbacks.ExitAction != null;
			var hasButtons = leftText != null || rightText != null || hasCloseButtons || hasExitButtons;

			var bounds = ComputeBounds(width, height, maxWidth, maxHeight, hasButtons);

			// The height is passed by ref to windowManager.B().A, which can adjust it before it is
			// used below.
			var buttonHeight = windowManager.M().BSx.Y;
			windowManager.B().A(ref buttonHeight);
			var options = new Window.WindowOptions {
				BWn = Window.WindowAnchor2.Standard
			};
			options.A(bounds);

			options.BWQ = Window.WindowAnchor.Plain;
			options.BWT = StringUtil.a(buttonText) ? buttonText : "MWIN_TEXBUT_DEFAULT";

			options.BWs = "MWIN_TEXBUT_DEFAULT";
			options.BWt = "Main";
			options.BWU = TextRenderer.HorizontalAlign.Centre;

			// A null Owner counts as false, so the text colour is white.
			var darkOwner = workspace.Owner?.g() == true;
			options.BWu = (ColourRGBA) (darkOwner ? Colour.Black : Colour.White);

			options.BWS = leftText;
			options.BWX = rightText;
			options.BWr = hasButtons;

			options.BWq = hasCloseButtons;
			options.BWV = headerText;
			options.BWx = footerText;
			// The header row height is fixed to buttonHeight only when StringUtil.A holds for both
			// texts; otherwise it stays null.
			options.BWZ = StringUtil.A(headerText) && StringUtil.A(footerText) ? buttonHeight : (float?) null;

			options.BWv = "MWIN_TEXBUT_DEFAULT";

			options.BWR = hasExitButtons;
			options.BWW = noteText;
			options.BWY = subNoteText;
			options.BWz = StringUtil.A(noteText) && StringUtil.A(subNoteText) ? buttonHeight : (float?) null;

			options.BWw = "MWIN_TEXBUT_DEFAULT";

			window = workspace.AddWindow(MainWindowName, options);

			if (window == null) {
				Close();
				return null;
			}

			if (callbacks.CloseAction != null) {
				window.A(new Button.ContextHandler(callbacks.InvokeClose));
				// With no header text, a close overlay is added through window.F().
				if (headerText == null) {
					window.F().A(Renderer.StdOverlay.Close);
				}
			}

			if (callbacks.ExitAction != null) {
				window.a(new Button.ContextHandler(callbacks.InvokeExit));
			}

			window.A(true, true);

			Presenter = new ButtonGrid(window, posX, posY, fitToContent, 0, 0);

			return Presenter;
		}

		/// <summary>
		/// Example: clip 800x600, no sizes given, buttons present and BSw of 40 gives 800x560; a
		/// maxHeight of 500 then cuts it to 800x500.
		/// </summary>
		private Dimension ComputeBounds(float? width, float? height, float? maxWidth, float? maxHeight, bool hasButtons) {
			if (workspace == null) {
				Log2.LogNoteR();
				return default(Dimension);
			}

			var bounds = new Dimension(0, 0, width ?? workspace.ClipArea.W, height ?? workspace.ClipArea.H);

			if (hasButtons && height == null) {
				bounds.H -= windowManager.M().BSw;
			}

			if (maxWidth != null && bounds.W > maxWidth) {
				bounds.W = maxWidth.Value;
			}

			if (maxHeight != null && bounds.H > maxHeight) {
				bounds.H = maxHeight.Value;
			}

			return bounds;
		}

		public void Refresh() {
			if (Presenter == null || window == null || workspace == null) {
				Log2.LogNoteR();
				return;
			}

			if (fitToContent) {
				// The grid refreshes first so its bounds are measured after its content changes.
				Presenter.Refresh();

				var e = Presenter.GetGridBounds();
				window.A(e, false);
				// A window fitted to its grid stands in the middle of the screen.
				window.CentreOnScreen();
			} else {
				// Only an owned workspace has its clip reset. window.aO() stands in for
				// hasButtons, and the grid refreshes inside the new bounds.
				if (ownsWorkspace) {
					workspace?.ResetClip();
				}

				if (window != null) {
					var e = ComputeBounds(savedWidth, savedHeight, savedMaxWidth, savedMaxHeight, window.aO());
					window.A(e, true);
				}

				Presenter.Refresh();
			}

			window?.A(true, true);
			Presenter.UpdateAll();
		}

		/// <summary>
		/// Open counts as open only when the grid, window and workspace all exist.
		/// </summary>
		public bool IsOpen() {
			if (Presenter == null || window == null || workspace == null) {
				return false;
			}

			return true;
		}

		public Window GetWindow(bool e = true) {
			if (window == null) {
				if (e) {
					Log2.LogNoteF();
				}

				return null;
			}

			return window;
		}

		public void Redraw() {
			Refresh();
		}

		/// <summary>
		/// Every step checks or clears its own field, so a second call finds nothing left to undo.
		/// </summary>
		public void Close() {
			if (fadeChanged) {
				windowManager.N().SetFadeAmount(previousFade);
				fadeChanged = false;
			}

			if (Presenter != null) {
				Presenter?.Reset();
				Presenter = null;
			}

			if (window != null && !ownsWorkspace && workspace != null) {
				workspace.RemoveWindow(window);
			}

			window = null;

			if (workspace != null && ownsWorkspace) {
				windowManager.N().RemoveCollection(workspace);
			}

			workspace = null;
			ownsWorkspace = false;
		}

		private sealed class Callbacks {
			public Action CloseAction;
			public Action ExitAction;

			/// <summary>
			/// The window argument is ignored; the stored action runs.
			/// </summary>
			internal void InvokeClose(Window e) {
				CloseAction();
			}

			internal void InvokeExit(Window e) {
				ExitAction();
			}
		}
	}
}
