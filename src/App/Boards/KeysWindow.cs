/*
 * Builds the keyboard-shortcuts screen with the same host, collection and window steps as the
 * country screen, but with a single layout. CreateKeysCollection adds a "Keys" collection, and
 * CreateKeysWindow adds a 640 by 480 window forced to Desktop layout. AddKeyButtons then fills
 * that window with two textless panels, a heading, a Mappings list, a mouse-controls button and a
 * note. ApplyLayout calls AddKeyButtons for any layout. The input and command hooks do nothing.
 */
using Utilities;
using App.Menus;
using App.Core;
using App.Widgets;
namespace App.Boards
{
	/// <summary>
	/// A GUI for displaying keyboard shortcuts.
	/// </summary>
	public class KeysWindow : Control
	{
		/// <summary>
		/// Caches the display profile we were built against.
		/// </summary>
		public DisplayProfile Profile;
		public WindowWorkspace KeysCollection;
		public Window MainWindow;
		public Button BgButton;
		public Button NoteLabel;
		public Button TextBgButton;
		/// <summary>
		/// Declared as ChatSource rather than Button, but AddKeyButtons casts it to Button for part
		/// of its set-up.
		/// </summary>
		public ChatSource Mappings;
		public Button MouseControlsButton;
		public Button UnavailableNote;

		#region Constructors
		/// <summary>
		/// Same order as the country screen: OnLoad clears the fields, BindContext runs only for a
		/// non-null host, and Profile is then copied from window if one is known.
		/// </summary>
		public KeysWindow (WindowManager pm, ScreenHost i) : base (pm, i)
		{
			Profile = null; this.OnLoad (); if (i != null) { this.BindContext (i); }

			if (window != null) {
				Profile = window.Profile;
			}
		}

		public KeysWindow (ScreenHost i) : base (i)
		{
			Profile = null; this.OnLoad (); if (i != null) { this.BindContext (i); }

			if (window != null) {
				Profile = window.Profile;
			}
		}

		/// <summary>
		/// Both the host and its window are dereferenced, so neither may be null. Profile is
		/// refreshed on every call.
		/// </summary>
		public void BindContext (ScreenHost i)
		{
			Log2.LogCondition (i != null && i.GetWindow () != null, "");
			base.BindContext (i);
			window = i.GetWindow ();
			// We also cache the display profile we were built against.
			Profile = window.Profile;
		}
			
		public bool ShowInSession (ScreenHost mwin, ScreenId pg)
		{
			Log2.LogCondition (mwin != null, "");
			this.BindContext (mwin);

			return mwin.A (pg, this);
		}
		#endregion

		public override void OnData (object p)
		{
		}

		// Also unused.
		public override void OnRedraw ()
		{
		}

		// We're only listening to events, but we don't do anything with the events
		// received.
		public override void OnEvent (InputEvent e)
		{
		}
			
		// This GUI has no command Events or events.
		public override bool OnCommand (Button c, Button.ButtonSnapshot eventtype)
		{
			return false;
		}


		#region Main method
		/// <summary>
		/// Succeeds whenever the "Keys" collection is added, even if its window or buttons could
		/// not be made.
		/// </summary>
		public override bool OnHostReady (WindowManager mwh)
		{
			if (mwh == null) {
				Log2.LogStep ("No mwin");
				return false;
			}
			if (this.CreateKeysCollection (mwh, mwh.N ()) == null) {
				return false;
			}

			return true;
		}

		public WindowWorkspace CreateKeysCollection (WindowManager mwh, PopupCollectionManager desktop)
		{
			// Cleared first so that every early return leaves it null.
			KeysCollection = null;
			if (mwh == null) {
				Log2.LogStep ("No mwin");
				return null;
			}

			PopupCollectionManager containingDesktop;
			if (desktop != null) {
				containingDesktop = desktop;
			} else {
				containingDesktop = mwh.N ();
				if (containingDesktop == null) {
					Log2.LogStep ("Could not get default desktop");
					return null;
				}
			}
			WindowWorkspace mwin = containingDesktop.AddCollection ("Keys");
			if (mwin != null) {
				bool bDone = false;

				mwin.SetLayout (mwh.b ());
				// Both branches call CreateKeysWindow. The reported layout therefore only sets the
				// collection's layout briefly, until CreateKeysWindow replaces it with Desktop.
				if (mwh.b () == DisplayProfile.Layout.Desktop) {
					this.CreateKeysWindow (mwin);
					bDone = true;
				}
			
				if (!bDone) {
					this.CreateKeysWindow (mwin);
					bDone = true;
				}
			} else {
				Log2.LogStep ("Could not create collection 'Keys'");
				return null;
			}

			KeysCollection = mwin;
			return mwin;
		}
		/// <summary>
		/// Refresh this gui with the specified layout and window.
		/// </summary>
		public bool ApplyLayout (DisplayProfile.Layout selected, Window win)
		{
			if (win == null) {
				Log2.LogNoteF (null);
				return false;
			}

			bool bDone = false;
			// Every layout ends up in AddKeyButtons. Any non-null window yields true, even if
			// adding the buttons failed.
			if (selected == DisplayProfile.Layout.Desktop) {
				this.AddKeyButtons (win);
				bDone = true;
			}
			
			if (!bDone) {
				this.AddKeyButtons (win);
				bDone = true;
			}

			return bDone;
		}
		#endregion

		#region Window helpers
		/// <summary>
		/// Given a Window, creates the decoration inside: buttons, widgets, etc.
		/// </summary>
		/// <param name="mwin">The Window to build.</param>
		public Window CreateKeysWindow (WindowWorkspace mwin)
		{
			MainWindow = null;
			Window.WindowOptions copyArgs = new Window.WindowOptions () {
				BWn = Window.WindowAnchor2.Standard,
				BWO = 0, BWo = 0, BWP = 640, BWp = 480,
				BWQ = Window.WindowAnchor.BWG,
				BWq = false, BWR = false, BWr = false,
				BWs = "MWIN_TEXBUT_NONE",
				BWv = null, BWt = "MWIN_FONT_DEFAULT",
				BWw = null, BWT = "MWIN_TEXBUT_NONE", BWS = null,
				BWV = null, BWW = null, BWX = null, BWx = null, BWY = null
			};


			// Always Desktop, whatever layout CreateKeysCollection applied just before.
			mwin.SetLayout (DisplayProfile.Layout.Desktop);
			MainWindow = mwin.AddWindow ("MainWin", copyArgs);
			if (MainWindow == null) {
				Log2.LogStep ("Could not add window");
				return null;
			}
			MainWindow.A (1, 1, 1, 1);
			MainWindow.A (1, 1);
			MainWindow.A (TextRenderer.HorizontalAlign.None);

			// And then position it within its parent window.
			MainWindow.B (0, 0);

			if (!this.AddKeyButtons (MainWindow)) {
				Log2.LogStep ("Could not add buttons to window");
			}
			if (Profile.ScreenMetrics.IsDesktop) {
				MainWindow.A (true, true);
			}
			MainWindow.A (this);
			return MainWindow;
		}

		/// <summary>
		/// Adds the GUI and widgets for people playing on a desktop.
		/// </summary>
		/// <param name="mwin">The Window to add the GUI to.</param>
		public bool AddKeyButtons (Window mwin)
		{
			// All six fields are cleared before the null check, so a failed call leaves no
			// references to buttons from a previous build.
			BgButton = null;
			NoteLabel = null;
			TextBgButton = null;
			Mappings = null;
			MouseControlsButton = null;
			UnavailableNote = null;

			if (mwin == null) {
				Log2.LogStep ("No window");
				return false;
			}
			bool eOk = true;

			// Background boxes.
			BgButton = mwin.Bm ().A ("Bg", Button.ButtonKind.Space, "Back1", "", 90.5f, 87.0f, 459, 295);
			// The panels and lists are centred across the 640 width: Bg 90.5 + 459 + 90.5, note
			// 95.5 + 449 + 95.5 and TextBg 102.5 + 435 + 102.5. Each sums to 640.
			if (BgButton != null) {
				BgButton.a ("Main");
				BgButton.B (1.0f, 1.0f, 1.0f, 0.8f);
				BgButton.b (1, 1);
				BgButton.A (TextRenderer.HorizontalAlign.Centre);
			} else {
				eOk = false;
			}
			NoteLabel = mwin.Bm ().A ("Note", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "The following keys can be used while playing a game:", 95.5f, 93f, 449, 16);
			if (NoteLabel != null) {
				NoteLabel.a ("Main");
				NoteLabel.B (1.0f, 1.0f, 1.0f, 0.8f);
				NoteLabel.b (1, 1);
				NoteLabel.A (TextRenderer.HorizontalAlign.Centre);
				NoteLabel.C ("Keys_Note");
			} else {
				eOk = false;
			}
			TextBgButton = mwin.Bm ().A ("TextBg", Button.ButtonKind.Space, "Back4", "", 102.5f, 114f, 435, 262);
			if (TextBgButton != null) {
				TextBgButton.a ("Main");
				TextBgButton.B (1.0f, 1.0f, 1.0f, 0.8f);
				TextBgButton.b (1, 1);
				TextBgButton.A (TextRenderer.HorizontalAlign.Centre);
			} else {
				eOk = false;
			}
			// Keys and description.
			Mappings = mwin.Bm ().A ("Mappings", "MWIN_TEXBUT_DEFAULT", 108.49f, 117.64f, 423.03f, 227.66f);
			// Created through an A overload that takes no kind or display text. The result is cast
			// to Button for its scale and alignment calls, so whatever that overload returns must
			// also be a Button. Here 108.49 + 423.03 + 108.49 ≈ 640, so it is centred.
			if (Mappings != null) {
				Mappings.a ("Main");
				Mappings.B (1.0f, 1.0f, 1.0f, 0.8f);
				((Button)Mappings).b (1, 1);
				((Button)Mappings).A (TextRenderer.HorizontalAlign.None);
			} else {
				eOk = false;
			}
			// Gets E(true), a dimmer 0.7 alpha and 0.9 scale, and then a second, four-value b
			// call. The unavailable note beside it receives the same treatment.
			MouseControlsButton = mwin.Bm ().A ("MouseControls", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Mouse Controls", 425f, 354.49f, 105.0f, 20.0f);
			if (MouseControlsButton != null) {
				MouseControlsButton.E (true);
				MouseControlsButton.a ("Main");
				MouseControlsButton.B (1.0f, 1.0f, 1.0f, 0.7f);
				MouseControlsButton.b (0.9f, 0.9f);
				MouseControlsButton.A (TextRenderer.HorizontalAlign.Centre);
				MouseControlsButton.C ("Keys_ExtraMouseControls");
				MouseControlsButton.b (1.0f, 1.0f, 1.0f, 0.907f);
			} else {
				eOk = false;
			}
			UnavailableNote = mwin.Bm ().A ("KeysUnavailableMpNote", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Note: Some shortcuts are not available in online games.", 110f, 357f, 305f, 16f);
			if (UnavailableNote != null) {
				UnavailableNote.a ("Main");
				UnavailableNote.B (1.0f, 1.0f, 1.0f, 0.7f);
				UnavailableNote.b (0.9f, 0.9f);
				UnavailableNote.A (TextRenderer.HorizontalAlign.None);
				UnavailableNote.C ("Keys_UnavailableMp");
				UnavailableNote.b (1.0f, 1.0f, 1.0f, 0.88f);
			} else {
				eOk = false;
			}

			// Logs once and returns false if any of the six widgets failed. The widgets that were
			// created stay assigned.
			if (!eOk) {
				Log2.LogStep ("Could not add button(s) to window");
				return false;
			}

			return true;
		}


		/// <summary>
		/// Called by both constructors before binding, so every reference starts null. Profile is
		/// cleared by the constructors instead.
		/// </summary>
		public override void OnLoad ()
		{
			KeysCollection = null;
			MainWindow = null;
			BgButton = null;
			NoteLabel = null;
			TextBgButton = null;
			Mappings = null;
			MouseControlsButton = null;
			UnavailableNote = null;
		}
		#endregion
	}
}
