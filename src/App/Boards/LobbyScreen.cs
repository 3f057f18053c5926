/*
 * Builds the network games lobby as one window inside a "Lobby" collection and keeps every widget
 * it creates in public fields. Both constructors first clear all references through OnLoad, then
 * bind a host so that Display comes from the host window's Profile. OnHostReady calls CreateLobby,
 * which picks one of five Build*Window methods from manager.b(). Each builder sets the workspace
 * layout, adds a "MainWin" window, fills it through the matching Add*Controls method and only then
 * calls MainWindow.A(this). ApplyLayout makes the same five-way choice but only refills controls
 * on a window that already exists. The data, event and redraw overrides are empty, and OnCommand
 * returns false for every button.
 */
using System;
using App.Core;
using App.Menus;
using App.Widgets;
using Utilities;

namespace App.Boards {
	/// <summary>
	/// Each Build*Window reads Display, so Display must be set before any build. Every field below
	/// except Display is nulled by OnLoad. The 23 widget fields are nulled again at the start of
	/// each Add*Controls call, so after any call they hold only widgets from that call, or null.
	/// </summary>
	public class LobbyScreen : Control {
		/// <summary>
		/// Profile of the bound window. Every Build*Window dereferences Display.ScreenMetrics, so
		/// Display must be non-null before a builder runs. Only the constructors and BindContext
		/// assign it; OnLoad leaves it untouched.
		/// </summary>
		public DisplayProfile		Display;
		/// <summary>
		/// Collection from the last successful CreateLobby. CreateLobby nulls it on entry and
		/// assigns it only after AddCollection has returned a collection, so a failed call leaves
		/// it null instead of pointing at an older collection.
		/// </summary>
		public WindowWorkspace		LobbyCollection;
		/// <summary>
		/// Window added by the most recent Build*Window call. Each builder nulls it first, so it
		/// stays null if AddWindow fails. ApplyLayout never assigns it, even though it replaces the
		/// widgets.
		/// </summary>
		public Window	MainWindow;
		/// <summary>
		/// From here on, every Button field is created through the factory overload that takes a
		/// name, a ButtonKind, a graphic name, a text and four integers. All of them are assigned
		/// only inside the five Add*Controls methods.
		/// </summary>
		public Button	ExistingGamesBackground;
		public Button	ExistingGamesTitle;
		/// <summary>
		/// The ChatSource fields are created through the shorter factory overload: a name, a
		/// graphic name and four integers, with no kind or text. Every layout calls a and B on them
		/// directly and reaches b and A through a Button cast.
		/// </summary>
		public ChatSource	ExistingGamesList;
		/// <summary>
		/// CreateGameButton and JoinGameButton get a C call only in the four non-desktop layouts.
		/// There the texts are "Create Game" and "Join Game"; the desktop layout uses the shorter
		/// "Create" and "Join".
		/// </summary>
		public Button	CreateGameButton;
		public Button	JoinGameButton;
		public Button	CurrentGameBackground;
		public Button	CurrentGameTitle;
		public ChatSource	CurrentGamePlayers;
		/// <summary>
		/// The three game buttons get a C call in all five layouts, with Recommend_Invite,
		/// Common_ToStart and Common_ToEnd respectively.
		/// </summary>
		public Button		GameInviteButton;
		public Button		GameStartButton;
		public Button		GameEndButton;
		public Button		PlayersBackground;
		public Button		PlayersTitle;
		public ChatSource	LobbyPlayersList;
		public ChatSource	OnlinePlayersList;
		public ChatSource	PeoplePlayingList;
		public ChatSource	ChatTextsList;
		public Button		ChatActivityLabel;
		public Button		ChatSendButton;
		public Button		ChatFaceButton;
		/// <summary>
		/// In both tablet layouts InfoLabel and StatusLabel are created with identical four
		/// integers. In the desktop layout they differ only in the first and third values.
		/// </summary>
		public Button		InfoLabel;
		public Button		StatusLabel;
		public Button		MenuButton;




		/// <summary>
		/// The order here matters. Display is set to null first, so a null host leaves it null.
		/// OnLoad runs before BindContext, so all widget fields start out null before anything is
		/// bound.
		/// </summary>
		public LobbyScreen(WindowManager manager, ScreenHost host) :
			base(manager,host) {
			// ** Stuff
			Display		= null;
			
			// ** Init thyself
			OnLoad();
			// A null host is allowed here. Display then stays null, and any Build method will
			// throw at its Display.ScreenMetrics check until BindContext is called.
			if (host!=null) {
				BindContext(host);
			}
			// window is the inherited field. With a non-null host, BindContext has just assigned
			// it from host.GetWindow(), so this yields the same profile BindContext stored. With a
			// null host it reads whatever the base constructor left in window.
			if (window!=null) {
				Display	= window.Profile;
			}
		}


		/// Constructor with only necessary arguments.
		public LobbyScreen(ScreenHost host)
			: base(host) {
			// ** Stuff
			Display		= null;

			// ** Init thyself
			OnLoad();
			// The sequence matches the two-argument constructor, except that the base receives
			// only the host. A null host skips binding, and Display stays null until BindContext
			// is called.
			if (host!=null) {
				BindContext(host);
			}
			// As in the other constructor, this re-reads Profile from the inherited window field.
			// When no binding ran, it depends on what the base constructor set.
			if (window!=null) {
				Display	= window.Profile;
			}
		}


		/// <summary>
		/// Rebinds this screen to a host. Display must be set here because every Build method reads
		/// Display.ScreenMetrics.
		/// </summary>
		public void BindContext(ScreenHost host) {
			// The condition is only logged with an empty message. The lines below still
			// dereference host, so a null host throws.
			Log2.LogCondition(host!=null && host.GetWindow()!=null,"");
			// The base binding runs first. window is then assigned from host.GetWindow() after it,
			// so this method's value replaces any value the base call may have left in that field.
			base.BindContext(host);
			window		= host.GetWindow();
			// A host whose GetWindow() returns null gives Display = null here instead of throwing.
			// The exception is deferred to the first Build*Window call, which reads
			// Display.ScreenMetrics.
			Display		= window != null ? window.Profile : null;
		}


		/// Sets a connection to a  GUI window management.
		/// If an earlier connection exists in the object it gets overwritten.
		/// The window management will create a new window on the PC screen
		public bool Show(ScreenHost host, ScreenId screen) {
			// The result of this check is not acted on. Execution continues into BindContext with
			// the same host whether or not it is null.
			Log2.LogCondition(host!=null,"");
			BindContext(host);
			// Returns whatever host.A reports for this screen and the given screen id. Binding
			// comes first, so window and Display are set before the host receives this screen.
			return host.A(screen,this);
		}


	




		/// <summary>
		/// Clears the collection, the window and all 23 widget references, 25 assignments in all.
		/// Display is not cleared. Both constructors call this before binding, so every widget
		/// field is null until an Add*Controls call fills it.
		/// </summary>
		public override void OnLoad() {
			LobbyCollection			= null;
			MainWindow		= null;
			ExistingGamesBackground		= null;
			ExistingGamesTitle		= null;
			ExistingGamesList		= null;
			CreateGameButton		= null;
			JoinGameButton		= null;
			CurrentGameBackground		= null;
			CurrentGameTitle		= null;
			CurrentGamePlayers		= null;
			GameInviteButton		= null;
			GameStartButton		= null;
			GameEndButton		= null;
			PlayersBackground		= null;
			PlayersTitle		= null;
			LobbyPlayersList		= null;
			OnlinePlayersList		= null;
			PeoplePlayingList		= null;
			ChatTextsList		= null;
			ChatActivityLabel		= null;
			ChatSendButton		= null;
			ChatFaceButton		= null;
			InfoLabel		= null;
			StatusLabel		= null;
			MenuButton		= null;
		}


		/// <summary>
		/// Empty override: data passed to the screen is ignored.
		/// </summary>
		public override void OnData(object data) {
		}


		/// <summary>
		/// Empty override: input events have no effect on this screen's widgets.
		/// </summary>
		public override void OnEvent(InputEvent inputEvent) {
		}


		/// <summary>
		/// Empty override: this screen does no drawing work of its own on redraw.
		/// </summary>
		public override void OnRedraw() {
		}





		// ************************************* ON OWN *************************************

		public override bool OnCommand(Button button, Button.ButtonSnapshot snapshot) {
			// Returns false for every button and snapshot. That includes the Create, Join, Invite,
			// Start, End, Chat and Menu buttons built below; no command is handled by this screen.
			return false;
			}


		/// Update the status of the window.
		/// mwin is the GUI window manager and a connection to the PC screen
		public override bool OnHostReady(WindowManager manager) {
			// A null manager is logged and reported as false before CreateLobby runs, so
			// LobbyCollection keeps its previous value in this case.
			if (manager==null) {
				Log2.LogStep("No mwin");
				return false;
				}
			// manager.N() is passed as the collection manager. If it returns null, CreateLobby
			// calls manager.N() a second time and fails only if that also returns null. True means
			// only that a collection was created, because CreateLobby does not check whether the
			// window or controls were built.
			if (CreateLobby(manager,manager.N())==null) {
				return false;
				}
			return true;
			}


		/// Add a window with buttons depending on layout. Layout is the current mobile layout (computer, tablet portrait etc)
		/// The window is added to a given mobile layout at specific coordinates and with specific width and height.
		/// If not given mobile layout is added too.
		/// desk is the window group (on the computer screen).
		public WindowWorkspace CreateLobby(WindowManager manager, PopupCollectionManager desk) {
			// ** Changing
			LobbyCollection		= null;

			// A null manager returns before any collection is requested. LobbyCollection has
			// already been nulled above, so the field is null after this failure.
			if (manager==null) {
				Log2.LogStep("No mwin");
				return null;
				}
			PopupCollectionManager w	= null;
			// A non-null desk always takes priority. manager.N() is consulted only when desk is
			// null.
			if (desk!=null) {
				w	= desk;
				}
			else {
				w	= manager.N();
				if (w==null) {
					Log2.LogStep("Could not get default desktop");
					return null;
					}
				}


			// Every call that gets this far requests a collection named "Lobby". A null result is
			// logged and returned as null, leaving LobbyCollection null.
			WindowWorkspace t	= w.AddCollection("Lobby");
			if (t!=null) {


				// done records whether a builder has already run. The fallback checks below then
				// act only when no earlier branch matched.
				Boolean done	= false;

				// The collection gets the layout from manager.b() first. Each builder then calls
				// SetLayout again with its own fixed layout. For a value outside the five known
				// layouts, the collection therefore ends on Desktop after the fallback build.
				t.SetLayout(manager.b());
				// Example, assuming manager.b() returns the same value on each call: for
				// PhoneLandscape the Desktop and PhonePortrait checks fail, the third check builds
				// the phone landscape window and sets done, and the remaining checks leave it
				// alone.
				if (manager.b()==DisplayProfile.Layout.Desktop) {
					BuildDesktopWindow(t);
					done	= true;
					}
				if (manager.b()==DisplayProfile.Layout.PhonePortrait) {
					BuildPhonePortraitWindow(t);
					done	= true;
					}
				if (manager.b()==DisplayProfile.Layout.PhoneLandscape) {
					BuildPhoneLandscapeWindow(t);
					done	= true;
					}
				if (manager.b()==DisplayProfile.Layout.TabletPortrait) {
					BuildTabletPortraitWindow(t);
					done	= true;
					}
				if (manager.b()==DisplayProfile.Layout.TabletLandscape) {
					BuildTabletLandscapeWindow(t);
					done	= true;
					}
				if (!done && manager.b()==DisplayProfile.Layout.TabletPortrait) {
					BuildPhonePortraitWindow(t);
					done	= true;
					}
				if (!done && manager.b()==DisplayProfile.Layout.TabletLandscape) {
					BuildPhoneLandscapeWindow(t);
					done	= true;
					}
				// Any layout value that matched none of the checks above is built with the desktop
				// layout, so exactly one builder runs for a created collection.
				if (!done) {
					BuildDesktopWindow(t);
					done	= true;
					}
				}
			else {
				Log2.LogStep("Could not create collection 'Lobby'");
				return null;
				}
			// The builder's returned window is not checked. If AddWindow failed, the collection is
			// still stored and returned, and the failure shows only as MainWindow being null.
			LobbyCollection	= t;
			return t;
			}


		/// <summary>
		/// Takes the layout as an argument and only refills controls on the given window. It
		/// neither creates a window nor calls SetLayout, so MainWindow and the collection keep
		/// their state.
		/// </summary>
		public bool ApplyLayout(DisplayProfile.Layout layout, Window win) {
			// A null window is reported through LogNoteF with a null argument and returns false.
			// No widget field is cleared, because no Add*Controls method is reached.
			if (win==null) {
				Log2.LogNoteF(null);
				return false;
				}
			Boolean done	= false;
            // The dispatch mirrors CreateLobby but calls the Add*Controls methods directly. Each
            // call replaces all 23 widget fields with a new set created on win.
            if (layout == DisplayProfile.Layout.Desktop) {
				AddDesktopControls(win);
				done	= true;
				}
			if (layout==DisplayProfile.Layout.PhonePortrait) {
				AddPhonePortraitControls(win);
				done	= true;
				}
			if (layout==DisplayProfile.Layout.PhoneLandscape) {
				AddPhoneLandscapeControls(win);
				done	= true;
				}
			if (layout==DisplayProfile.Layout.TabletPortrait) {
				AddTabletPortraitControls(win);
				done	= true;
				}
			if (layout==DisplayProfile.Layout.TabletLandscape) {
				AddTabletLandscapeControls(win);
				done	= true;
				}
			if (!done && layout==DisplayProfile.Layout.TabletPortrait) {
				AddPhonePortraitControls(win);
				done	= true;
				}
			if (!done && layout==DisplayProfile.Layout.TabletLandscape) {
				AddPhoneLandscapeControls(win);
				done	= true;
				}
			// A layout matching none of the five checks gets the desktop controls, just as
			// CreateLobby falls back to the desktop window.
			if (!done) {
				AddDesktopControls(win);
				done	= true;
				}
			// done is true on every path that reaches this line, so a non-null window always
			// yields true. Whether every widget was created is visible only in the log line that
			// the Add*Controls method writes.
			return done;
			}





		/// Create a screen on o PC screen for a desktop.
		/// A Window is created with a specific name, position, and size
		public Window BuildDesktopWindow(WindowWorkspace workspace) {
			// * Changing
			MainWindow		= null;

			// * Created
			Window.WindowOptions r	= new Window.WindowOptions() {
				BWn		= Window.WindowAnchor2.Standard,
				BWO		= 0,
				BWo		= 30,
				BWP		= 640,
				BWp		= 450,
				BWQ		= Window.WindowAnchor.BWG,
				BWq		= true,
				BWR		= false,
				BWr		= true,
				BWs		= "MWIN_TEXBUT_DEFAULT",
				BWv		= "MWIN_TEXBUT_DEFAULT",
				BWw		= null,
				BWT		= "MWIN_TEXBUT_NONE",
				BWt		= "Main",
				BWS		= "Network Games Lobby",
				BWV		= "Back",
				BWW		= "Help",
				BWX		= "Network_Title",
				BWx		= "Common_ButtonGoBack",
				BWY		= "Common_Help",
				};
			// The options object above is the same in all five builders except for BWo and BWp.
			// Their sum is 480 in each: 30+450 here, 50+430 and 55+425 for the phone layouts,
			// 35+445 and 40+440 for the tablet layouts. This SetLayout fixes the collection to
			// Desktop whatever CreateLobby set before.
			workspace.SetLayout(DisplayProfile.Layout.Desktop);
			// MainWindow is assigned straight from AddWindow, so the field stays null if the
			// window cannot be added. All five builders use the same window name "MainWin".
			MainWindow		= workspace.AddWindow("MainWin",r);
			if (MainWindow==null) {
				Log2.LogStep("Could not add window");
				return null;
				}
			// These four calls are identical in all five builders and run before any control
			// exists on the window.
			MainWindow.A(1.0f,1.0f,1.0f,0.8f);
			MainWindow.A(1.0f,1.0f);
			MainWindow.A(TextRenderer.HorizontalAlign.Centre);
			MainWindow.B(0,0);
			
			// A failure to add controls is only logged. The window is still configured and
			// returned, possibly with some widget fields null.
			if (!AddDesktopControls(MainWindow)) {
				Log2.LogStep("Could not add buttons to window");
				}


			// Display is dereferenced here, so a screen that was never bound to a host with a
			// window throws at this line. The desktop builder passes true, true to A; the other
			// four builders pass true, false.
			if (Display.ScreenMetrics.IsDesktop) {
				MainWindow.A(true,true);
				}
			
			// The screen is handed to the window as the last step, after every widget has been
			// created.
			MainWindow.A(this);
			return MainWindow;
			}


		/// Add window with buttons to a specific mobile layout
		public bool AddDesktopControls(Window win) {
			// ** Changing
			ExistingGamesBackground		= null;
			// These resets and the null check follow the same order in all five Add*Controls
			// methods.
			ExistingGamesTitle		= null;
			ExistingGamesList		= null;
			CreateGameButton		= null;
			JoinGameButton		= null;
			CurrentGameBackground		= null;
			CurrentGameTitle		= null;
			CurrentGamePlayers		= null;
			GameInviteButton		= null;
			GameStartButton		= null;
			GameEndButton		= null;
			PlayersBackground		= null;
			PlayersTitle		= null;
			LobbyPlayersList		= null;
			OnlinePlayersList		= null;
			PeoplePlayingList		= null;
			ChatTextsList		= null;
			ChatActivityLabel		= null;
			ChatSendButton		= null;
			ChatFaceButton		= null;
			InfoLabel		= null;
			StatusLabel		= null;
			MenuButton		= null;


            // All 23 widget fields were cleared before this check. A call with a null window
            // therefore still wipes the references from any earlier layout and leaves every widget
            // field null.
            if (win == null) {
				Log2.LogStep("No window");
				return false;
				}
			// good starts true, and any widget the factory fails to create turns it false.
			// Creation continues for the remaining widgets, so a partial set can be left in the
			// fields.
			Boolean good	= true;


			// ** Creating
			ExistingGamesBackground	= win.Bm().A(
				"ExistingGamesBg",
				// ** Button
				Button.ButtonKind.Space,
				// Graphic
				"Back3",
				"",
				5,5,275,115
				);
            // Every widget block follows the same pattern. A null result only clears good; a
            // non-null result gets the "Main" name through a and then a fixed series of calls. In
            // this layout the backgrounds pass 0.8 as B's fourth value and 1.0, 1.0 to b.
            if (ExistingGamesBackground != null) {
				ExistingGamesBackground.a("Main");
				ExistingGamesBackground.B(1.0f,1.0f,1.0f,0.8f);
				ExistingGamesBackground.b(1.0f,1.0f);
				ExistingGamesBackground.A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}

			// ** Creating
			ExistingGamesTitle	= win.Bm().A(
				"ExistingGamesTitle",
				// ** Button
				Button.ButtonKind.Space,
				// Graphic
				"MWIN_TEXBUT_NONE",
				"Existing Games",
				8,11,80,20
				);
            // Titles use the MWIN_TEXBUT_NONE graphic and HorizontalAlign.None. After C they get a
            // second, four-value b call ending in 0.8666675f. In this layout ExistingGamesTitle
            // and PlayersTitle get E(true), but CurrentGameTitle does not.
            if (ExistingGamesTitle != null) {
				ExistingGamesTitle.E(true);
				ExistingGamesTitle.a("Main");
				ExistingGamesTitle.B(1.0f,1.0f,1.0f,0.7f);
				ExistingGamesTitle.b(0.8f,0.8f);
				ExistingGamesTitle.A(TextRenderer.HorizontalAlign.None);
				ExistingGamesTitle.C("Network_GamesText");
				ExistingGamesTitle.b(1.0f,1.0f,1.0f,0.8666675f);
            }
            else {
				good	= false;
				}
				
			// ** Creating
			ExistingGamesList	= win.Bm().A(
				"ExistingGames",
				// ** Button
				"Back3",
				10,35,265,80
				);
            // a and B are called on the ChatSource directly, while b and A go through a Button
            // cast. The cast succeeds only if the object the factory returned is a Button;
            // otherwise it throws InvalidCastException.
            if (ExistingGamesList != null) {
				ExistingGamesList.a("Main");
				ExistingGamesList.B(1.0f,1.0f,1.0f,0.8f);
				((Button)ExistingGamesList).b(1.0f,1.0f);
				((Button)ExistingGamesList).A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			CreateGameButton	= win.Bm().A(
				"CreateGame",
				// ** Button
				Button.ButtonKind.Word,
				// Graphic
				"MWIN_TEXBUT_DEFAULT",
				"Create",
				160,13,50,20
				);
            // In this layout Create and Join carry the short texts and get E(true) but no C call.
            // Their second value, 13, is close to the title's 11.
            if (CreateGameButton != null) {
				CreateGameButton.E(true);
				CreateGameButton.a("Main");
				CreateGameButton.B(1.0f,1.0f,1.0f,0.7f);
				CreateGameButton.b(0.9f,0.9f);
				CreateGameButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}
				
				
			// ** Creating
			JoinGameButton	= win.Bm().A(
				"JoinGame",
				// ** Button
				Button.ButtonKind.Word,
				// Graphic
				"MWIN_TEXBUT_DEFAULT",
				"Join",
				220,13,50,20
				);
            // Join's first value is 60 more than Create's, and both share third and fourth values
            // of 50 and 20. Create's first plus third is 210, ten less than Join's 220.
            if (JoinGameButton != null) {
				JoinGameButton.E(true);
				JoinGameButton.a("Main");
				JoinGameButton.B(1.0f,1.0f,1.0f,0.7f);
				JoinGameButton.b(0.9f,0.9f);
				JoinGameButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			CurrentGameBackground	= win.Bm().A(
				"CurGameBg",
				// ** Button
				Button.ButtonKind.Space,
				// Graphic
				"Back3",
				"",
				5,125,275,130
				);
            // The second panel starts at second value 125. That is 5 more than the first
            // background's 5 plus its fourth value 115.
            if (CurrentGameBackground != null) {
				CurrentGameBackground.a("Main");
				CurrentGameBackground.B(1.0f,1.0f,1.0f,0.8f);
				CurrentGameBackground.b(1.0f,1.0f);
				CurrentGameBackground.A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			CurrentGameTitle	= win.Bm().A(
				"CurGameTitle",
				// ** Button
				Button.ButtonKind.Space,
				// Graphic
				"MWIN_TEXBUT_NONE",
				"Current Game",
				8,130,75,20
				);
            // Unlike ExistingGamesTitle in this layout, CurrentGameTitle gets no E(true) call
            // before its configuration.
            if (CurrentGameTitle != null) {
				CurrentGameTitle.a("Main");
				CurrentGameTitle.B(1.0f,1.0f,1.0f,0.7f);
				CurrentGameTitle.b(0.8f,0.8f);
				CurrentGameTitle.A(TextRenderer.HorizontalAlign.None);
				CurrentGameTitle.C("Network_GameText");
				CurrentGameTitle.b(1.0f,1.0f,1.0f,0.8666675f);
            }
            else {
				good	= false;
				}
				
			// ** Creating
			CurrentGamePlayers	= win.Bm().A(
				"CurGamePlayers",
				// ** Button
				"Back3",
				10,155,265,95
				);
            // CurrentGamePlayers follows the ExistingGamesList pattern: second value 155 lies 25
            // below the title's 130, and the alignment is Centre.
            if (CurrentGamePlayers != null) {
				CurrentGamePlayers.a("Main");
				CurrentGamePlayers.B(1.0f,1.0f,1.0f,0.8f);
				((Button)CurrentGamePlayers).b(1.0f,1.0f);
				((Button)CurrentGamePlayers).A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			GameInviteButton	= win.Bm().A(
				"GameInvite",
				// ** Button
				Button.ButtonKind.Word,
				// Graphic
				"MWIN_TEXBUT_DEFAULT",
				"Invite",
				110,130,50,20
				);
            // The three game buttons share second value 130 with CurrentGameTitle. First plus
            // third gives 160, 225 and 270, each below the next button's first value of 170 and
            // 235. All three get E(true) and a C call.
            if (GameInviteButton != null) {
				GameInviteButton.E(true);
				GameInviteButton.a("Main");
				GameInviteButton.B(1.0f,1.0f,1.0f,0.7f);
				GameInviteButton.b(0.9f,0.9f);
				GameInviteButton.A(TextRenderer.HorizontalAlign.Centre);
				GameInviteButton.C("Recommend_Invite");
            }
            else {
				good	= false;
				}


			// ** Creating
			GameStartButton	= win.Bm().A(
				"GameStart",
				// ** Button
				Button.ButtonKind.Word,
				// Graphic
				"MWIN_TEXBUT_DEFAULT",
				"Start",
				170,130,55,20
				);
            // Start is 55 wide in its third value, 5 more than Invite; its C key is
            // Common_ToStart.
            if (GameStartButton != null) {
				GameStartButton.E(true);
				GameStartButton.a("Main");
				GameStartButton.B(1.0f,1.0f,1.0f,0.7f);
				GameStartButton.b(0.9f,0.9f);
				GameStartButton.A(TextRenderer.HorizontalAlign.Centre);
				GameStartButton.C("Common_ToStart");
            }
            else {
				good	= false;
				}
	

			// ** Creating
			GameEndButton	= win.Bm().A(
				"GameEnd",
				// ** Button
				Button.ButtonKind.Word,
				// Graphic
				"MWIN_TEXBUT_DEFAULT",
				"End",
				235,130,35,20
				);
            // End has the smallest third value of the game buttons, 35. Its first value, 235, plus
            // 35 reaches 270, inside the background's 5 + 275 = 280.
            if (GameEndButton != null) {
				GameEndButton.E(true);
				GameEndButton.a("Main");
				GameEndButton.B(1.0f,1.0f,1.0f,0.7f);
				GameEndButton.b(0.9f,0.9f);
				GameEndButton.A(TextRenderer.HorizontalAlign.Centre);
				GameEndButton.C("Common_ToEnd");
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			PlayersBackground	= win.Bm().A(
				"PlayersBg",
				// ** Button
				Button.ButtonKind.Space,
				// Graphic
				"Back3",
				"",
				285,5,350,410
				);
            // 285 plus 350 is 635, the largest first-plus-third sum in this layout, matched by
            // MenuButton at 575 plus 60.
            if (PlayersBackground != null) {
				PlayersBackground.a("Main");
				PlayersBackground.B(1.0f,1.0f,1.0f,0.8f);
				PlayersBackground.b(1.0f,1.0f);
				PlayersBackground.A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}


			// ** Creating
			PlayersTitle	= win.Bm().A(
				"PlayersTitle",
				// ** Button
				Button.ButtonKind.Space,
				// Graphic
				"MWIN_TEXBUT_NONE",
				"Players",
				290,11,85,20
				);
            // This is the only at() call in the desktop layout. PlayersTitle gets no C call in any
            // of the five layouts.
            if (PlayersTitle != null) {
				PlayersTitle.E(true);
				PlayersTitle.a("Main");
				PlayersTitle.B(1.0f,1.0f,1.0f,0.7f);
				PlayersTitle.b(0.8f,0.8f);
				PlayersTitle.A(TextRenderer.HorizontalAlign.None);
				PlayersTitle.b(1.0f,1.0f,1.0f,0.8666675f);
				PlayersTitle.at();
            }
            else {
				good	= false;
				}
				
			// ** Creating
			LobbyPlayersList	= win.Bm().A(
				"LobbyPlayers",
				// ** Button
				"Back3",
				290,10,342,335
				);
            // LobbyPlayers' second plus fourth value is 10 + 335 = 345. The two lists below it
            // start at 350.
            if (LobbyPlayersList != null) {
				LobbyPlayersList.a("Main");
				LobbyPlayersList.B(1.0f,1.0f,1.0f,0.7f);
				((Button)LobbyPlayersList).b(0.9f,0.9f);
				((Button)LobbyPlayersList).A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			OnlinePlayersList	= win.Bm().A(
				"OnlinePlayers",
				// ** Button
				"Back3",
				290,350,168,60
				);
            // OnlinePlayers and PeoplePlaying share second value 350 and size 168 by 60. The first
            // ends at 290 + 168 = 458, and the second starts at 462.
            if (OnlinePlayersList != null) {
				OnlinePlayersList.a("Main");
				OnlinePlayersList.B(1.0f,1.0f,1.0f,0.7f);
				((Button)OnlinePlayersList).b(0.9f,0.9f);
				((Button)OnlinePlayersList).A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			PeoplePlayingList	= win.Bm().A(
				"PeoplePlaying",
				// ** Button
				"Back3",
				462,350,168,60
				);
            // PeoplePlaying's first plus third is 462 + 168 = 630, five below the players
            // background's 635.
            if (PeoplePlayingList != null) {
				PeoplePlayingList.a("Main");
				PeoplePlayingList.B(1.0f,1.0f,1.0f,0.7f);
				((Button)PeoplePlayingList).b(0.9f,0.9f);
				((Button)PeoplePlayingList).A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			ChatTextsList	= win.Bm().A(
				"ChatTexts",
				// ** Button
				"Back3",
				5,260,275,155
				);
            // ChatTexts uses HorizontalAlign.None in all five layouts; the other ChatSource
            // widgets use Centre.
            if (ChatTextsList != null) {
				ChatTextsList.a("Main");
				ChatTextsList.B(1.0f,1.0f,1.0f,0.8f);
				((Button)ChatTextsList).b(1.0f,1.0f);
				((Button)ChatTextsList).A(TextRenderer.HorizontalAlign.None);
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			ChatActivityLabel	= win.Bm().A(
				"ChatActivity",
				// ** Button
				Button.ButtonKind.Space,
				// Graphic
				"MWIN_TEXBUT_DEFAULT",
				"(chat activity)",
				5,260,275,15
				);
            // ChatActivity shares its first three values, 5, 260 and 275, with ChatTexts but has a
            // fourth value of 15, and it is created after it. In all five layouts it is the only
            // widget given HorizontalAlign.Right.
            if (ChatActivityLabel != null) {
				ChatActivityLabel.a("Main");
				ChatActivityLabel.B(1.0f,1.0f,1.0f,0.7f);
				ChatActivityLabel.b(0.8f,0.8f);
				ChatActivityLabel.A(TextRenderer.HorizontalAlign.Right);
            }
            else {
				good	= false;
				}
				

			// ** Creating
			ChatSendButton	= win.Bm().A(
				"ChatSend",
				// ** Button
				Button.ButtonKind.Word,
				// Graphic
				"MWIN_TEXBUT_DEFAULT",
				"Chat",
				5,420,35,25
				);
            // In the desktop and phone portrait layouts ChatSend gets no E(true); the phone
            // landscape and both tablet layouts call it.
            if (ChatSendButton != null) {
				ChatSendButton.a("Main");
				ChatSendButton.B(1.0f,1.0f,1.0f,0.7f);
				ChatSendButton.b(0.9f,0.9f);
				ChatSendButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			ChatFaceButton	= win.Bm().A(
				"ChatFace",
				// ** Button
				Button.ButtonKind.Word,
				// Graphic
				"MWIN_TEXBUT_DEFAULT",
				"",
				46,420,24,25
				);
            // ChatFace is created with empty text. In every layout
            // SetStandardOverlay(Renderer.StdOverlay.Face) is its first configuration call, before
            // a and the rest.
            if (ChatFaceButton != null) {
				ChatFaceButton.SetStandardOverlay(Renderer.StdOverlay.Face);
				ChatFaceButton.a("Main");
				ChatFaceButton.B(1.0f,1.0f,1.0f,0.7f);
				ChatFaceButton.b(0.9f,0.9f);
				ChatFaceButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}
	

			// ** Creating
			InfoLabel	= win.Bm().A(
				"Info",
				// ** Button
				Button.ButtonKind.Space,
				// Graphic
				"StdWhite",
				"No Info.",
				75,420,490,25
				);
            // Only the desktop layout creates InfoLabel with the StdWhite graphic; the other four
            // use MWIN_TEXBUT_NONE.
            if (InfoLabel != null) {
				InfoLabel.a("Main");
				InfoLabel.B(1.0f,1.0f,1.0f,0.8f);
				InfoLabel.b(1.0f,1.0f);
				InfoLabel.A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			StatusLabel	= win.Bm().A(
				"Status",
				// ** Button
				Button.ButtonKind.Space,
				// Graphic
				"Back3",
				"Status: OK",
				80,420,480,25
				);
            // StatusLabel, at 80,420,480,25, is created after InfoLabel at 75,420,490,25. The two
            // share the same second and fourth values, and each first plus third gives 560 and
            // 565.
            if (StatusLabel != null) {
				StatusLabel.a("Main");
				StatusLabel.B(1.0f,1.0f,1.0f,0.8f);
				StatusLabel.b(1.0f,1.0f);
				StatusLabel.A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}


			// ** Creating
			MenuButton	= win.Bm().A(
				"Menu",
				// ** Button
				Button.ButtonKind.Word,
				// Graphic
				"MWIN_TEXBUT_DEFAULT",
				"Menu",
				575,420,60,25
				);
            // The Menu button's first plus third value is 575 + 60 = 635, equal to the players
            // background's right-hand sum.
            if (MenuButton != null) {
				MenuButton.a("Main");
				MenuButton.B(1.0f,1.0f,1.0f,0.7f);
				MenuButton.b(0.9f,0.9f);
				MenuButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}
	
			// Failure is reported only after all 23 creation attempts. The caller,
			// BuildDesktopWindow or ApplyLayout, decides what happens with false.
			if (!good) {
				Log2.LogStep("Could not add button(s) to window");
				return false;
				}
			return true;
			}

		

		/// Add window with buttons to a specific mobile layout
		public Window BuildPhonePortraitWindow(WindowWorkspace workspace) {
			// ** Changing
			MainWindow		= null;

			// * Created
			Window.WindowOptions r	= new Window.WindowOptions() {
				BWn		= Window.WindowAnchor2.Standard,
				BWO		= 0,
				BWo		= 50,
				BWP		= 640,
				BWp		= 430,
				BWQ		= Window.WindowAnchor.BWG,
				BWq		= true,
				BWR		= false,
				BWr		= true,
				BWs		= "MWIN_TEXBUT_DEFAULT",
				BWv		= "MWIN_TEXBUT_DEFAULT",
				BWw		= null,
				BWT		= "MWIN_TEXBUT_NONE",
				BWt		= "Main",
				BWS		= "Network Games Lobby",
				BWV		= "Back",
				BWW		= "Help",
				BWX		= "Network_Title",
				BWx		= "Common_ButtonGoBack",
				BWY		= "Common_Help",
				};
			// This follows the same sequence as BuildDesktopWindow. The options differ only in BWo
			// 50 and BWp 430, and the workspace is set to PhonePortrait.
			workspace.SetLayout(DisplayProfile.Layout.PhonePortrait);
			MainWindow		= workspace.AddWindow("MainWin",r);
			if (MainWindow==null) {
				Log2.LogStep("Could not add window");
				return null;
				}
			MainWindow.A(1.0f,1.0f,1.0f,0.8f);
			MainWindow.A(1.0f,1.0f);
			MainWindow.A(TextRenderer.HorizontalAlign.Centre);
			MainWindow.B(0,0);
			
			// As in every builder, a false result is only logged, and the window is still
			// returned.
			if (!AddPhonePortraitControls(MainWindow)) {
				Log2.LogStep("Could not add buttons to window");
				}


			// The phone portrait builder passes true, false here; only the desktop builder passes
			// true, true.
			if (Display.ScreenMetrics.IsDesktop) {
				MainWindow.A(true,false);
				}
			
			// The screen is handed to the window after all phone portrait widgets exist.
			MainWindow.A(this);
			return MainWindow;
			}


		/// Add window with buttons to a specific mobile layout
		public bool AddPhonePortraitControls(Window win) {
			// ** Changing
			ExistingGamesBackground		= null;
			ExistingGamesTitle		= null;
			ExistingGamesList		= null;
			CreateGameButton		= null;
			JoinGameButton		= null;
			CurrentGameBackground		= null;
			CurrentGameTitle		= null;
			CurrentGamePlayers		= null;
			GameInviteButton		= null;
			GameStartButton		= null;
			GameEndButton		= null;
			PlayersBackground		= null;
			PlayersTitle		= null;
			LobbyPlayersList		= null;
			OnlinePlayersList		= null;
			PeoplePlayingList		= null;
			ChatTextsList		= null;
			ChatActivityLabel		= null;
			ChatSendButton		= null;
			ChatFaceButton		= null;
			InfoLabel		= null;
			StatusLabel		= null;
			MenuButton		= null;
            // The clearing above runs before this check, so a null window leaves all 23 widget
            // fields null.
            if (win == null) {
				Log2.LogStep("No window");
				return false;
				}
			Boolean good	= true;

			// ** Creating
			ExistingGamesBackground	= win.Bm().A(
				"ExistingGamesBg",
				// ** Button
				Button.ButtonKind.Space,
				// Graphic
				"Back3",
				"",
				350,45,275,100
				);
            // The phone landscape layout uses the same values, 350,45,275,100, for this
            // background. Both phone layouts call at() on the same six widgets: the three
            // backgrounds, PeoplePlayingList, ChatTextsList and InfoLabel.
            if (ExistingGamesBackground != null) {
				ExistingGamesBackground.a("Main");
				ExistingGamesBackground.B(1.0f,1.0f,1.0f,0.8f);
				ExistingGamesBackground.b(1.0f,1.0f);
				ExistingGamesBackground.A(TextRenderer.HorizontalAlign.Centre);
				ExistingGamesBackground.at();
            }
            else {
				good	= false;
				}


			// ** Creating
			ExistingGamesTitle	= win.Bm().A(
				"ExistingGamesTitle",
				// ** Button
				Button.ButtonKind.Space,
				// Graphic
				"MWIN_TEXBUT_NONE",
				"Existing Games",
				10,5,275,20
				);
            // In this layout no title gets E(true), and the first b call on the titles passes 0.9,
            // 0.9 rather than 0.8.
            if (ExistingGamesTitle != null) {
				ExistingGamesTitle.a("Main");
				ExistingGamesTitle.B(1.0f,1.0f,1.0f,0.7f);
				ExistingGamesTitle.b(0.9f,0.9f);
				ExistingGamesTitle.A(TextRenderer.HorizontalAlign.None);
				ExistingGamesTitle.C("Network_GamesText");
				ExistingGamesTitle.b(1.0f,1.0f,1.0f,0.8666675f);
            }
            else {
				good	= false;
				}
				
			// ** Creating
			ExistingGamesList	= win.Bm().A(
				"ExistingGames",
				// ** Button
				"Back3",
				10,25,275,115
				);
            // The list's second value, 25, is the title's 5 plus its fourth value of 20.
            if (ExistingGamesList != null) {
				ExistingGamesList.a("Main");
				ExistingGamesList.B(1.0f,1.0f,1.0f,0.7f);
				((Button)ExistingGamesList).b(0.9f,0.9f);
				((Button)ExistingGamesList).A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			CreateGameButton	= win.Bm().A(
				"CreateGame",
				// ** Button
				Button.ButtonKind.Word,
				// Graphic
				"MWIN_TEXBUT_DEFAULT",
				"Create Game",
				10,145,120,40
				);
            // Phone portrait buttons use the larger values 120 and 40. Create and Join both get C
            // keys and no E(true).
            if (CreateGameButton != null) {
				CreateGameButton.a("Main");
				CreateGameButton.B(1.0f,1.0f,1.0f,0.7f);
				CreateGameButton.b(0.9f,0.9f);
				CreateGameButton.A(TextRenderer.HorizontalAlign.Centre);
				CreateGameButton.C("Network_CreateGame");
            }
            else {
				good	= false;
				}
				
				
			// ** Creating
			JoinGameButton	= win.Bm().A(
				"JoinGame",
				// ** Button
				Button.ButtonKind.Word,
				// Graphic
				"MWIN_TEXBUT_DEFAULT",
				"Join Game",
				165,145,120,40
				);
            // Join starts at 165; 165 + 120 = 285 matches the list's 10 + 275.
            if (JoinGameButton != null) {
				JoinGameButton.a("Main");
				JoinGameButton.B(1.0f,1.0f,1.0f,0.7f);
				JoinGameButton.b(0.9f,0.9f);
				JoinGameButton.A(TextRenderer.HorizontalAlign.Centre);
				JoinGameButton.C("Network_JoinGame");
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			CurrentGameBackground	= win.Bm().A(
				"CurGameBg",
				// ** Button
				Button.ButtonKind.Space,
				// Graphic
				"Back3",
				"",
				10,215,295,165
				);
            // In this layout the backgrounds use 0.7 and 0.9, 0.9, unlike the 0.8 and 1.0 used by
            // the desktop backgrounds.
            if (CurrentGameBackground != null) {
				CurrentGameBackground.a("Main");
				CurrentGameBackground.B(1.0f,1.0f,1.0f,0.7f);
				CurrentGameBackground.b(0.9f,0.9f);
				CurrentGameBackground.A(TextRenderer.HorizontalAlign.Centre);
				CurrentGameBackground.at();
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			CurrentGameTitle	= win.Bm().A(
				"CurGameTitle",
				// ** Button
				Button.ButtonKind.Space,
				// Graphic
				"MWIN_TEXBUT_NONE",
				"Current Game",
				10,195,165,20
				);
            // CurrentGameTitle's second value, 195, plus its fourth value of 20 gives 215, the
            // background's second value.
            if (CurrentGameTitle != null) {
				CurrentGameTitle.a("Main");
				CurrentGameTitle.B(1.0f,1.0f,1.0f,0.7f);
				CurrentGameTitle.b(0.9f,0.9f);
				CurrentGameTitle.A(TextRenderer.HorizontalAlign.None);
				CurrentGameTitle.C("Network_GameText");
				CurrentGameTitle.b(1.0f,1.0f,1.0f,0.8666675f);
            }
            else {
				good	= false;
				}
				
			// ** Creating
			CurrentGamePlayers	= win.Bm().A(
				"CurGamePlayers",
				// ** Button
				"Back3",
				20,220,275,110
				);
            // CurrentGamePlayers sits at 20,220, inside the background's first value 10 and second
            // value 215.
            if (CurrentGamePlayers != null) {
				CurrentGamePlayers.a("Main");
				CurrentGamePlayers.B(1.0f,1.0f,1.0f,0.7f);
				((Button)CurrentGamePlayers).b(0.9f,0.9f);
				((Button)CurrentGamePlayers).A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			GameInviteButton	= win.Bm().A(
				"GameInvite",
				// ** Button
				Button.ButtonKind.Word,
				// Graphic
				"MWIN_TEXBUT_DEFAULT",
				"Invite",
				21,335,90,39
				);
            // The game buttons are created Invite, Start, End, but their first values run 21, 199,
            // 120, so End's value falls between the other two.
            if (GameInviteButton != null) {
				GameInviteButton.a("Main");
				GameInviteButton.B(1.0f,1.0f,1.0f,0.7f);
				GameInviteButton.b(0.9f,0.9f);
				GameInviteButton.A(TextRenderer.HorizontalAlign.Centre);
				GameInviteButton.C("Recommend_Invite");
            }
            else {
				good	= false;
				}


			// ** Creating
			GameStartButton	= win.Bm().A(
				"GameStart",
				// ** Button
				Button.ButtonKind.Word,
				// Graphic
				"MWIN_TEXBUT_DEFAULT",
				"Start",
				199,335,95,39
				);
            if (GameStartButton != null) {
				GameStartButton.a("Main");
				GameStartButton.B(1.0f,1.0f,1.0f,0.7f);
				GameStartButton.b(0.9f,0.9f);
				GameStartButton.A(TextRenderer.HorizontalAlign.Centre);
				GameStartButton.C("Common_ToStart");
            }
            else {
				good	= false;
				}
	

			// ** Creating
			GameEndButton	= win.Bm().A(
				"GameEnd",
				// ** Button
				Button.ButtonKind.Word,
				// Graphic
				"MWIN_TEXBUT_DEFAULT",
				"End",
				120,335,70,39
				);
            // End is given third value 70, narrower than Invite's 90 and Start's 95, with the same
            // fourth value of 39.
            if (GameEndButton != null) {
				GameEndButton.a("Main");
				GameEndButton.B(1.0f,1.0f,1.0f,0.7f);
				GameEndButton.b(0.9f,0.9f);
				GameEndButton.A(TextRenderer.HorizontalAlign.Centre);
				GameEndButton.C("Common_ToEnd");
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			PlayersBackground	= win.Bm().A(
				"PlayersBg",
				// ** Button
				Button.ButtonKind.Space,
				// Graphic
				"Back3",
				"",
				305,25,310,130
				);
            // PlayersBackground here is 310 by 130 in its last two values and gets at().
            if (PlayersBackground != null) {
				PlayersBackground.a("Main");
				PlayersBackground.B(1.0f,1.0f,1.0f,0.8f);
				PlayersBackground.b(1.0f,1.0f);
				PlayersBackground.A(TextRenderer.HorizontalAlign.Centre);
				PlayersBackground.at();
            }
            else {
				good	= false;
				}


			// ** Creating
			PlayersTitle	= win.Bm().A(
				"PlayersTitle",
				// ** Button
				Button.ButtonKind.Space,
				// Graphic
				"MWIN_TEXBUT_NONE",
				"Players",
				310,5,165,20
				);
            // PlayersTitle here gets no at() call, unlike in the desktop and both tablet layouts.
            if (PlayersTitle != null) {
				PlayersTitle.a("Main");
				PlayersTitle.B(1.0f,1.0f,1.0f,0.7f);
				PlayersTitle.b(0.9f,0.9f);
				PlayersTitle.A(TextRenderer.HorizontalAlign.None);
				PlayersTitle.b(1.0f,1.0f,1.0f,0.8666675f);
            }
            else {
				good	= false;
				}

			// ** Creating
			LobbyPlayersList	= win.Bm().A(
				"LobbyPlayers",
				// ** Button
				"Back3",
				310,25,320,235
				);
            // LobbyPlayers' second plus fourth is 25 + 235 = 260. OnlinePlayers starts at second
            // value 265.
            if (LobbyPlayersList != null) {
				LobbyPlayersList.a("Main");
				LobbyPlayersList.B(1.0f,1.0f,1.0f,0.7f);
				((Button)LobbyPlayersList).b(0.9f,0.9f);
				((Button)LobbyPlayersList).A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			OnlinePlayersList	= win.Bm().A(
				"OnlinePlayers",
				// ** Button
				"Back3",
				310,265,320,115
				);
            if (OnlinePlayersList != null) {
				OnlinePlayersList.a("Main");
				OnlinePlayersList.B(1.0f,1.0f,1.0f,0.7f);
				((Button)OnlinePlayersList).b(0.9f,0.9f);
				((Button)OnlinePlayersList).A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			PeoplePlayingList	= win.Bm().A(
				"PeoplePlaying",
				// ** Button
				"Back3",
				465,320,150,85
				);
            // PeoplePlaying is the only phone portrait list created with an at() call; the same
            // holds in phone landscape.
            if (PeoplePlayingList != null) {
				PeoplePlayingList.a("Main");
				PeoplePlayingList.B(1.0f,1.0f,1.0f,0.7f);
				((Button)PeoplePlayingList).b(0.9f,0.9f);
				((Button)PeoplePlayingList).A(TextRenderer.HorizontalAlign.Centre);
				PeoplePlayingList.at();
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			ChatTextsList	= win.Bm().A(
				"ChatTexts",
				// ** Button
				"Back3",
				325,125,40,15
				);
            // ChatTexts has its smallest third and fourth values, 40 and 15, in this layout. The
            // other layouts use between 95 and 325 for the third and between 50 and 155 for the
            // fourth.
            if (ChatTextsList != null) {
				ChatTextsList.a("Main");
				ChatTextsList.B(1.0f,1.0f,1.0f,0.7f);
				((Button)ChatTextsList).b(0.9f,0.9f);
				((Button)ChatTextsList).A(TextRenderer.HorizontalAlign.None);
				ChatTextsList.at();
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			ChatActivityLabel	= win.Bm().A(
				"ChatActivity",
				// ** Button
				Button.ButtonKind.Space,
				// Graphic
				"MWIN_TEXBUT_DEFAULT",
				"(chat activity)",
				195,195,100,20
				);
            // ChatActivity here is 100 by 20 at 195,195. That is the same second value as
            // CurrentGameTitle.
            if (ChatActivityLabel != null) {
				ChatActivityLabel.a("Main");
				ChatActivityLabel.B(1.0f,1.0f,1.0f,0.7f);
				ChatActivityLabel.b(0.8f,0.8f);
				ChatActivityLabel.A(TextRenderer.HorizontalAlign.Right);
            }
            else {
				good	= false;
				}
				

			// ** Creating
			ChatSendButton	= win.Bm().A(
				"ChatSend",
				// ** Button
				Button.ButtonKind.Word,
				// Graphic
				"MWIN_TEXBUT_DEFAULT",
				"Chat",
				15,385,75,40
				);
            // ChatSend here is 75 by 40 in its last two values and gets no E(true).
            if (ChatSendButton != null) {
				ChatSendButton.a("Main");
				ChatSendButton.B(1.0f,1.0f,1.0f,0.7f);
				ChatSendButton.b(0.9f,0.9f);
				ChatSendButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			ChatFaceButton	= win.Bm().A(
				"ChatFace",
				// ** Button
				Button.ButtonKind.Word,
				// Graphic
				"MWIN_TEXBUT_DEFAULT",
				"",
				100,385,40,40
				);
            // ChatFace here starts at 100, ten past ChatSend's 15 + 75 = 90, with fourth value 40.
            if (ChatFaceButton != null) {
				ChatFaceButton.SetStandardOverlay(Renderer.StdOverlay.Face);
				ChatFaceButton.a("Main");
				ChatFaceButton.B(1.0f,1.0f,1.0f,0.7f);
				ChatFaceButton.b(0.9f,0.9f);
				ChatFaceButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}
	

			// ** Creating
			InfoLabel	= win.Bm().A(
				"Info",
				// ** Button
				Button.ButtonKind.Space,
				// Graphic
				"MWIN_TEXBUT_NONE",
				"No Info.",
				200,185,90,30
				);
            // InfoLabel here uses MWIN_TEXBUT_NONE and is the last of the six widgets in this
            // layout to get at().
            if (InfoLabel != null) {
				InfoLabel.a("Main");
				InfoLabel.B(1.0f,1.0f,1.0f,0.7f);
				InfoLabel.b(0.9f,0.9f);
				InfoLabel.A(TextRenderer.HorizontalAlign.Centre);
				InfoLabel.at();
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			StatusLabel	= win.Bm().A(
				"Status",
				// ** Button
				Button.ButtonKind.Space,
				// Graphic
				"Back3",
				"Status: OK",
				150,385,340,40
				);
            // StatusLabel runs from 150 with third value 340, giving 490. MenuButton starts at
            // 505.
            if (StatusLabel != null) {
				StatusLabel.a("Main");
				StatusLabel.B(1.0f,1.0f,1.0f,0.7f);
				StatusLabel.b(0.9f,0.9f);
				StatusLabel.A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}


			// ** Creating
			MenuButton	= win.Bm().A(
				"Menu",
				// ** Button
				Button.ButtonKind.Word,
				// Graphic
				"MWIN_TEXBUT_DEFAULT",
				"Menu",
				505,385,125,40
				);
            // Menu's first plus third is 505 + 125 = 630.
            if (MenuButton != null) {
				MenuButton.a("Main");
				MenuButton.B(1.0f,1.0f,1.0f,0.7f);
				MenuButton.b(0.9f,0.9f);
				MenuButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}
	
			// As in every Add*Controls, a false result is returned only after all widgets have
			// been attempted.
			if (!good) {
				Log2.LogStep("Could not add button(s) to window");
				return false;
				}
			return true;
			}


		/// Add window with buttons to a specific mobile layout
		public Window BuildPhoneLandscapeWindow(WindowWorkspace workspace) {
			// ** Changing
			MainWindow		= null;

			// * Created
			Window.WindowOptions r	= new Window.WindowOptions() {
				BWn		= Window.WindowAnchor2.Standard,
				BWO		= 0,
				BWo		= 55,
				BWP		= 640,
				BWp		= 425,
				BWQ		= Window.WindowAnchor.BWG,
				BWq		= true,
				BWR		= false,
				BWr		= true,
				BWs		= "MWIN_TEXBUT_DEFAULT",
				BWv		= "MWIN_TEXBUT_DEFAULT",
				BWw		= null,
				BWT		= "MWIN_TEXBUT_NONE",
				BWt		= "Main",
				BWS		= "Network Games Lobby",
				BWV		= "Back",
				BWW		= "Help",
				BWX		= "Network_Title",
				BWx		= "Common_ButtonGoBack",
				BWY		= "Common_Help",
				};
			// This follows the same sequence as the other builders. The options use BWo 55 and BWp
			// 425, and the workspace is set to PhoneLandscape.
			workspace.SetLayout(DisplayProfile.Layout.PhoneLandscape);
			MainWindow		= workspace.AddWindow("MainWin",r);
			if (MainWindow==null) {
				Log2.LogStep("Could not add window");
				return null;
				}
			MainWindow.A(1.0f,1.0f,1.0f,0.8f);
			MainWindow.A(1.0f,1.0f);
			MainWindow.A(TextRenderer.HorizontalAlign.Centre);
			MainWindow.B(0,0);
			
			if (!AddPhoneLandscapeControls(MainWindow)) {
				Log2.LogStep("Could not add buttons to window");
				}


			// The phone landscape builder passes true, false to A here.
			if (Display.ScreenMetrics.IsDesktop) {
				MainWindow.A(true,false);
				}
			
			// The screen is handed to the window only after the controls have been added.
			MainWindow.A(this);
			return MainWindow;
			}


		/// Add window with buttons to a specific mobile layout
		public bool AddPhoneLandscapeControls(Window win) {
			// ** Changing
			ExistingGamesBackground		= null;
			ExistingGamesTitle		= null;
			ExistingGamesList		= null;
			CreateGameButton		= null;
			JoinGameButton		= null;
			CurrentGameBackground		= null;
			CurrentGameTitle		= null;
			CurrentGamePlayers		= null;
			GameInviteButton		= null;
			GameStartButton		= null;
			GameEndButton		= null;
			PlayersBackground		= null;
			PlayersTitle		= null;
			LobbyPlayersList		= null;
			OnlinePlayersList		= null;
			PeoplePlayingList		= null;
			ChatTextsList		= null;
			ChatActivityLabel		= null;
			ChatSendButton		= null;
			ChatFaceButton		= null;
			InfoLabel		= null;
			StatusLabel		= null;
			MenuButton		= null;
            // As in every layout, the 23 fields were cleared before this null check.
            if (win == null) {
				Log2.LogStep("No window");
				return false;
				}
			Boolean good	= true;

			// ** Creating
			ExistingGamesBackground	= win.Bm().A(
				"ExistingGamesBg",
				// ** Button
				Button.ButtonKind.Space,
				// Graphic
				"Back3",
				"",
				350,45,275,100
				);
            // This background uses the same four values as in phone portrait, and at() is called
            // on it.
            if (ExistingGamesBackground != null) {
				ExistingGamesBackground.a("Main");
				ExistingGamesBackground.B(1.0f,1.0f,1.0f,0.8f);
				ExistingGamesBackground.b(1.0f,1.0f);
				ExistingGamesBackground.A(TextRenderer.HorizontalAlign.Centre);
				ExistingGamesBackground.at();
            }
            else {
				good	= false;
				}


			// ** Creating
			ExistingGamesTitle	= win.Bm().A(
				"ExistingGamesTitle",
				// ** Button
				Button.ButtonKind.Space,
				// Graphic
				"MWIN_TEXBUT_NONE",
				"Existing Games",
				10,5,145,25
				);
            // The phone landscape titles use fourth value 25 and, like phone portrait, 0.9, 0.9
            // for the first b call.
            if (ExistingGamesTitle != null) {
				ExistingGamesTitle.a("Main");
				ExistingGamesTitle.B(1.0f,1.0f,1.0f,0.7f);
				ExistingGamesTitle.b(0.9f,0.9f);
				ExistingGamesTitle.A(TextRenderer.HorizontalAlign.None);
				ExistingGamesTitle.C("Network_GamesText");
				ExistingGamesTitle.b(1.0f,1.0f,1.0f,0.8666675f);
            }
            else {
				good	= false;
				}
				
			// ** Creating
			ExistingGamesList	= win.Bm().A(
				"ExistingGames",
				// ** Button
				"Back3",
				10,35,195,135
				);
            // ExistingGames' second plus fourth is 35 + 135 = 170. CurrentGameTitle starts at
            // second value 175.
            if (ExistingGamesList != null) {
				ExistingGamesList.a("Main");
				ExistingGamesList.B(1.0f,1.0f,1.0f,0.7f);
				((Button)ExistingGamesList).b(0.9f,0.9f);
				((Button)ExistingGamesList).A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			CreateGameButton	= win.Bm().A(
				"CreateGame",
				// ** Button
				Button.ButtonKind.Word,
				// Graphic
				"MWIN_TEXBUT_DEFAULT",
				"Create Game",
				215,35,70,45
				);
            // Create and Join share first value 215 and size 70 by 45, and their second values
            // differ by 55. That places Join 10 below Create's 35 + 45 = 80.
            if (CreateGameButton != null) {
				CreateGameButton.a("Main");
				CreateGameButton.B(1.0f,1.0f,1.0f,0.7f);
				CreateGameButton.b(0.9f,0.9f);
				CreateGameButton.A(TextRenderer.HorizontalAlign.Centre);
				CreateGameButton.C("Network_CreateGame");
            }
            else {
				good	= false;
				}
				
				
			// ** Creating
			JoinGameButton	= win.Bm().A(
				"JoinGame",
				// ** Button
				Button.ButtonKind.Word,
				// Graphic
				"MWIN_TEXBUT_DEFAULT",
				"Join Game",
				215,90,70,45
				);
            // Join's second value, 90, is Create's 35 plus 45 plus 10.
            if (JoinGameButton != null) {
				JoinGameButton.a("Main");
				JoinGameButton.B(1.0f,1.0f,1.0f,0.7f);
				JoinGameButton.b(0.9f,0.9f);
				JoinGameButton.A(TextRenderer.HorizontalAlign.Centre);
				JoinGameButton.C("Network_JoinGame");
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			CurrentGameBackground	= win.Bm().A(
				"CurGameBg",
				// ** Button
				Button.ButtonKind.Space,
				// Graphic
				"Back3",
				"",
				10,200,280,165
				);
            // CurrentGameBackground here is 280 by 165 at 10,200 and gets at().
            if (CurrentGameBackground != null) {
				CurrentGameBackground.a("Main");
				CurrentGameBackground.B(1.0f,1.0f,1.0f,0.7f);
				CurrentGameBackground.b(0.9f,0.9f);
				CurrentGameBackground.A(TextRenderer.HorizontalAlign.Centre);
				CurrentGameBackground.at();
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			CurrentGameTitle	= win.Bm().A(
				"CurGameTitle",
				// ** Button
				Button.ButtonKind.Space,
				// Graphic
				"MWIN_TEXBUT_NONE",
				"Current Game",
				10,175,165,25
				);
            // CurrentGameTitle's 175 plus 25 equals the background's second value, 200.
            if (CurrentGameTitle != null) {
				CurrentGameTitle.a("Main");
				CurrentGameTitle.B(1.0f,1.0f,1.0f,0.7f);
				CurrentGameTitle.b(0.9f,0.9f);
				CurrentGameTitle.A(TextRenderer.HorizontalAlign.None);
				CurrentGameTitle.C("Network_GameText");
				CurrentGameTitle.b(1.0f,1.0f,1.0f,0.8666675f);
            }
            else {
				good	= false;
				}
				
			// ** Creating
			CurrentGamePlayers	= win.Bm().A(
				"CurGamePlayers",
				// ** Button
				"Back3",
				15,205,190,155
				);
            // CurrentGamePlayers' first plus third is 15 + 190 = 205, ten before the game buttons'
            // first value of 215.
            if (CurrentGamePlayers != null) {
				CurrentGamePlayers.a("Main");
				CurrentGamePlayers.B(1.0f,1.0f,1.0f,0.7f);
				((Button)CurrentGamePlayers).b(0.9f,0.9f);
				((Button)CurrentGamePlayers).A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			GameInviteButton	= win.Bm().A(
				"GameInvite",
				// ** Button
				Button.ButtonKind.Word,
				// Graphic
				"MWIN_TEXBUT_DEFAULT",
				"Invite",
				215,210,70,45
				);
            // The game buttons keep first value 215 and are stacked at 210, 265 and 320, each 55
            // apart. End's fourth value is 35 instead of 45.
            if (GameInviteButton != null) {
				GameInviteButton.a("Main");
				GameInviteButton.B(1.0f,1.0f,1.0f,0.7f);
				GameInviteButton.b(0.9f,0.9f);
				GameInviteButton.A(TextRenderer.HorizontalAlign.Centre);
				GameInviteButton.C("Recommend_Invite");
            }
            else {
				good	= false;
				}


			// ** Creating
			GameStartButton	= win.Bm().A(
				"GameStart",
				// ** Button
				Button.ButtonKind.Word,
				// Graphic
				"MWIN_TEXBUT_DEFAULT",
				"Start",
				215,265,70,45
				);
            if (GameStartButton != null) {
				GameStartButton.a("Main");
				GameStartButton.B(1.0f,1.0f,1.0f,0.7f);
				GameStartButton.b(0.9f,0.9f);
				GameStartButton.A(TextRenderer.HorizontalAlign.Centre);
				GameStartButton.C("Common_ToStart");
            }
            else {
				good	= false;
				}
	

			// ** Creating
			GameEndButton	= win.Bm().A(
				"GameEnd",
				// ** Button
				Button.ButtonKind.Word,
				// Graphic
				"MWIN_TEXBUT_DEFAULT",
				"End",
				215,320,70,35
				);
            if (GameEndButton != null) {
				GameEndButton.a("Main");
				GameEndButton.B(1.0f,1.0f,1.0f,0.7f);
				GameEndButton.b(0.9f,0.9f);
				GameEndButton.A(TextRenderer.HorizontalAlign.Centre);
				GameEndButton.C("Common_ToEnd");
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			PlayersBackground	= win.Bm().A(
				"PlayersBg",
				// ** Button
				Button.ButtonKind.Space,
				// Graphic
				"Back3",
				"",
				290,45,115,90
				);
            // PlayersBackground here is only 115 by 90, much smaller than the 300-plus third
            // values in the other layouts.
            if (PlayersBackground != null) {
				PlayersBackground.a("Main");
				PlayersBackground.B(1.0f,1.0f,1.0f,0.8f);
				PlayersBackground.b(1.0f,1.0f);
				PlayersBackground.A(TextRenderer.HorizontalAlign.Centre);
				PlayersBackground.at();
            }
            else {
				good	= false;
				}


			// ** Creating
			PlayersTitle	= win.Bm().A(
				"PlayersTitle",
				// ** Button
				Button.ButtonKind.Space,
				// Graphic
				"MWIN_TEXBUT_NONE",
				"Players",
				300,5,200,25
				);
            // PlayersTitle is 200 wide in its third value, the widest players title of the five
            // layouts.
            if (PlayersTitle != null) {
				PlayersTitle.a("Main");
				PlayersTitle.B(1.0f,1.0f,1.0f,0.7f);
				PlayersTitle.b(0.9f,0.9f);
				PlayersTitle.A(TextRenderer.HorizontalAlign.None);
				PlayersTitle.b(1.0f,1.0f,1.0f,0.8666675f);
            }
            else {
				good	= false;
				}

			// ** Creating
			LobbyPlayersList	= win.Bm().A(
				"LobbyPlayers",
				// ** Button
				"Back3",
				300,35,335,210
				);
            // LobbyPlayers' first plus third is 300 + 335 = 635, and OnlinePlayers shares the same
            // first and third values.
            if (LobbyPlayersList != null) {
				LobbyPlayersList.a("Main");
				LobbyPlayersList.B(1.0f,1.0f,1.0f,0.7f);
				((Button)LobbyPlayersList).b(0.9f,0.9f);
				((Button)LobbyPlayersList).A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			OnlinePlayersList	= win.Bm().A(
				"OnlinePlayers",
				// ** Button
				"Back3",
				300,250,335,115
				);
            // OnlinePlayers starts at second value 250, five after LobbyPlayers' 35 + 210 = 245.
            if (OnlinePlayersList != null) {
				OnlinePlayersList.a("Main");
				OnlinePlayersList.B(1.0f,1.0f,1.0f,0.7f);
				((Button)OnlinePlayersList).b(0.9f,0.9f);
				((Button)OnlinePlayersList).A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			PeoplePlayingList	= win.Bm().A(
				"PeoplePlaying",
				// ** Button
				"Back3",
				360,320,150,85
				);
            // PeoplePlaying uses the same last three values as in phone portrait, with first value
            // 360 instead of 465.
            if (PeoplePlayingList != null) {
				PeoplePlayingList.a("Main");
				PeoplePlayingList.B(1.0f,1.0f,1.0f,0.7f);
				((Button)PeoplePlayingList).b(0.9f,0.9f);
				((Button)PeoplePlayingList).A(TextRenderer.HorizontalAlign.Centre);
				PeoplePlayingList.at();
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			ChatTextsList	= win.Bm().A(
				"ChatTexts",
				// ** Button
				"Back3",
				435,140,95,50
				);
            // This is the only layout in which a ChatSource gets E(true), called through the
            // Button cast like b and A.
            if (ChatTextsList != null) {
				((Button)ChatTextsList).E(true);
				ChatTextsList.a("Main");
				ChatTextsList.B(1.0f,1.0f,1.0f,0.7f);
				((Button)ChatTextsList).b(0.9f,0.9f);
				((Button)ChatTextsList).A(TextRenderer.HorizontalAlign.None);
				ChatTextsList.at();
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			ChatActivityLabel	= win.Bm().A(
				"ChatActivity",
				// ** Button
				Button.ButtonKind.Space,
				// Graphic
				"MWIN_TEXBUT_DEFAULT",
				"(chat activity)",
				150,175,135,25
				);
            // ChatActivity here has second value 175, the same as CurrentGameTitle.
            if (ChatActivityLabel != null) {
				ChatActivityLabel.a("Main");
				ChatActivityLabel.B(1.0f,1.0f,1.0f,0.7f);
				ChatActivityLabel.b(0.8f,0.8f);
				ChatActivityLabel.A(TextRenderer.HorizontalAlign.Right);
            }
            else {
				good	= false;
				}
				

			// ** Creating
			ChatSendButton	= win.Bm().A(
				"ChatSend",
				// ** Button
				Button.ButtonKind.Word,
				// Graphic
				"MWIN_TEXBUT_DEFAULT",
				"Chat",
				10,370,70,50
				);
            // ChatSend here gets E(true), plus 0.8 as B's fourth value and 1.0, 1.0 for b. Every
            // other button in this layout uses 0.7 and 0.9, 0.9.
            if (ChatSendButton != null) {
				ChatSendButton.E(true);
				ChatSendButton.a("Main");
				ChatSendButton.B(1.0f,1.0f,1.0f,0.8f);
				ChatSendButton.b(1.0f,1.0f);
				ChatSendButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			ChatFaceButton	= win.Bm().A(
				"ChatFace",
				// ** Button
				Button.ButtonKind.Word,
				// Graphic
				"MWIN_TEXBUT_DEFAULT",
				"",
				90,370,45,50
				);
            // ChatFace starts at 90, ten past ChatSend's 10 + 70 = 80, and shares its fourth value
            // of 50.
            if (ChatFaceButton != null) {
				ChatFaceButton.SetStandardOverlay(Renderer.StdOverlay.Face);
				ChatFaceButton.a("Main");
				ChatFaceButton.B(1.0f,1.0f,1.0f,0.7f);
				ChatFaceButton.b(0.9f,0.9f);
				ChatFaceButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}
	

			// ** Creating
			InfoLabel	= win.Bm().A(
				"Info",
				// ** Button
				Button.ButtonKind.Space,
				// Graphic
				"MWIN_TEXBUT_NONE",
				"No Info.",
				175,140,135,50
				);
            // InfoLabel here gets both E(true) and at().
            if (InfoLabel != null) {
				InfoLabel.E(true);
				InfoLabel.a("Main");
				InfoLabel.B(1.0f,1.0f,1.0f,0.7f);
				InfoLabel.b(0.9f,0.9f);
				InfoLabel.A(TextRenderer.HorizontalAlign.Centre);
				InfoLabel.at();
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			StatusLabel	= win.Bm().A(
				"Status",
				// ** Button
				Button.ButtonKind.Space,
				// Graphic
				"Back3",
				"Status: OK",
				155,370,330,50
				);
            // StatusLabel gets E(true) here. Its first plus third is 155 + 330 = 485, before
            // MenuButton's 510.
            if (StatusLabel != null) {
				StatusLabel.E(true);
				StatusLabel.a("Main");
				StatusLabel.B(1.0f,1.0f,1.0f,0.7f);
				StatusLabel.b(0.9f,0.9f);
				StatusLabel.A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}


			// ** Creating
			MenuButton	= win.Bm().A(
				"Menu",
				// ** Button
				Button.ButtonKind.Word,
				// Graphic
				"MWIN_TEXBUT_DEFAULT",
				"Menu",
				510,370,120,50
				);
            // Menu's first plus third is 510 + 120 = 630.
            if (MenuButton != null) {
				MenuButton.a("Main");
				MenuButton.B(1.0f,1.0f,1.0f,0.7f);
				MenuButton.b(0.9f,0.9f);
				MenuButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}
	
			// The caller receives false after all attempts; the fields created before the failure
			// remain set.
			if (!good) {
				Log2.LogStep("Could not add button(s) to window");
				return false;
				}
			return true;
			}


		/// Add window with buttons to a specific mobile layout
		public Window BuildTabletPortraitWindow(WindowWorkspace workspace) {
			// ** Changing
			MainWindow		= null;

			// * Created
			Window.WindowOptions r	= new Window.WindowOptions() {
				BWn		= Window.WindowAnchor2.Standard,
				BWO		= 0,
				BWo		= 35,
				BWP		= 640,
				BWp		= 445,
				BWQ		= Window.WindowAnchor.BWG,
				BWq		= true,
				BWR		= false,
				BWr		= true,
				BWs		= "MWIN_TEXBUT_DEFAULT",
				BWv		= "MWIN_TEXBUT_DEFAULT",
				BWw		= null,
				BWT		= "MWIN_TEXBUT_NONE",
				BWt		= "Main",
				BWS		= "Network Games Lobby",
				BWV		= "Back",
				BWW		= "Help",
				BWX		= "Network_Title",
				BWx		= "Common_ButtonGoBack",
				BWY		= "Common_Help",
				};
			// This follows the same sequence as the other builders. The options use BWo 35 and BWp
			// 445, and the workspace is set to TabletPortrait.
			workspace.SetLayout(DisplayProfile.Layout.TabletPortrait);
			MainWindow		= workspace.AddWindow("MainWin",r);
			if (MainWindow==null) {
				Log2.LogStep("Could not add window");
				return null;
				}
			MainWindow.A(1.0f,1.0f,1.0f,0.8f);
			MainWindow.A(1.0f,1.0f);
			MainWindow.A(TextRenderer.HorizontalAlign.Centre);
			MainWindow.B(0,0);
			
			if (!AddTabletPortraitControls(MainWindow)) {
				Log2.LogStep("Could not add buttons to window");
				}


			// The tablet portrait builder passes true, false to A here.
			if (Display.ScreenMetrics.IsDesktop) {
				MainWindow.A(true,false);
				}
			
			// The screen is handed to the window after the tablet portrait widgets exist.
			MainWindow.A(this);
			return MainWindow;
			}


		/// Add window with buttons to a specific mobile layout
		public bool AddTabletPortraitControls(Window win) {
			// ** Changing
			ExistingGamesBackground		= null;
			ExistingGamesTitle		= null;
			ExistingGamesList		= null;
			CreateGameButton		= null;
			JoinGameButton		= null;
			CurrentGameBackground		= null;
			CurrentGameTitle		= null;
			CurrentGamePlayers		= null;
			GameInviteButton		= null;
			GameStartButton		= null;
			GameEndButton		= null;
			PlayersBackground		= null;
			PlayersTitle		= null;
			LobbyPlayersList		= null;
			OnlinePlayersList		= null;
			PeoplePlayingList		= null;
			ChatTextsList		= null;
			ChatActivityLabel		= null;
			ChatSendButton		= null;
			ChatFaceButton		= null;
			InfoLabel		= null;
			StatusLabel		= null;
			MenuButton		= null;
            // The clearing above runs before the null check here as well.
            if (win == null) {
				Log2.LogStep("No window");
				return false;
				}
			Boolean good	= true;

			// ** Creating
			ExistingGamesBackground	= win.Bm().A(
				"ExistingGamesBg",
				// ** Button
				Button.ButtonKind.Space,
				// Graphic
				"Back3",
				"",
				5,5,290,145
				);
            // In both tablet layouts at() is called on the three titles and on no other widget.
            // The phone layouts call it on backgrounds and lists instead.
            if (ExistingGamesBackground != null) {
				ExistingGamesBackground.a("Main");
				ExistingGamesBackground.B(1.0f,1.0f,1.0f,0.8f);
				ExistingGamesBackground.b(1.0f,1.0f);
				ExistingGamesBackground.A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}


			// ** Creating
			ExistingGamesTitle	= win.Bm().A(
				"ExistingGamesTitle",
				// ** Button
				Button.ButtonKind.Space,
				// Graphic
				"MWIN_TEXBUT_NONE",
				"Existing Games",
				10,10,125,10
				);
            // ExistingGamesTitle shares its first two values, 10 and 10, with ExistingGamesList
            // and has a fourth value of only 10.
            if (ExistingGamesTitle != null) {
				ExistingGamesTitle.a("Main");
				ExistingGamesTitle.B(1.0f,1.0f,1.0f,0.7f);
				ExistingGamesTitle.b(0.8f,0.8f);
				ExistingGamesTitle.A(TextRenderer.HorizontalAlign.None);
				ExistingGamesTitle.C("Network_GamesText");
				ExistingGamesTitle.b(1.0f,1.0f,1.0f,0.8666675f);
				ExistingGamesTitle.at();
            }
            else {
				good	= false;
				}
				
			// ** Creating
			ExistingGamesList	= win.Bm().A(
				"ExistingGames",
				// ** Button
				"Back3",
				10,10,280,105
				);
            // ExistingGames' second plus fourth is 10 + 105 = 115. The Create and Join buttons
            // start at 120.
            if (ExistingGamesList != null) {
				ExistingGamesList.a("Main");
				ExistingGamesList.B(1.0f,1.0f,1.0f,0.7f);
				((Button)ExistingGamesList).b(0.8f,0.8f);
				((Button)ExistingGamesList).A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			CreateGameButton	= win.Bm().A(
				"CreateGame",
				// ** Button
				Button.ButtonKind.Word,
				// Graphic
				"MWIN_TEXBUT_DEFAULT",
				"Create Game",
				20,120,120,25
				);
            // Create and Join share the last three values, 120, 120 and 25. Create's first value
            // is 20 and Join's is 160.
            if (CreateGameButton != null) {
				CreateGameButton.a("Main");
				CreateGameButton.B(1.0f,1.0f,1.0f,0.7f);
				CreateGameButton.b(0.9f,0.9f);
				CreateGameButton.A(TextRenderer.HorizontalAlign.Centre);
				CreateGameButton.C("Network_CreateGame");
            }
            else {
				good	= false;
				}
				
				
			// ** Creating
			JoinGameButton	= win.Bm().A(
				"JoinGame",
				// ** Button
				Button.ButtonKind.Word,
				// Graphic
				"MWIN_TEXBUT_DEFAULT",
				"Join Game",
				160,120,120,25
				);
            if (JoinGameButton != null) {
				JoinGameButton.a("Main");
				JoinGameButton.B(1.0f,1.0f,1.0f,0.7f);
				JoinGameButton.b(0.9f,0.9f);
				JoinGameButton.A(TextRenderer.HorizontalAlign.Centre);
				JoinGameButton.C("Network_JoinGame");
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			CurrentGameBackground	= win.Bm().A(
				"CurGameBg",
				// ** Button
				Button.ButtonKind.Space,
				// Graphic
				"Back3",
				"",
				5,155,290,135
				);
            // The second background starts at 155, five after the first's 5 + 145 = 150.
            if (CurrentGameBackground != null) {
				CurrentGameBackground.a("Main");
				CurrentGameBackground.B(1.0f,1.0f,1.0f,0.8f);
				CurrentGameBackground.b(1.0f,1.0f);
				CurrentGameBackground.A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			CurrentGameTitle	= win.Bm().A(
				"CurGameTitle",
				// ** Button
				Button.ButtonKind.Space,
				// Graphic
				"MWIN_TEXBUT_NONE",
				"Current Game",
				10,160,145,10
				);
            // CurrentGameTitle shares its first two values, 10 and 160, with CurrentGamePlayers.
            if (CurrentGameTitle != null) {
				CurrentGameTitle.a("Main");
				CurrentGameTitle.B(1.0f,1.0f,1.0f,0.7f);
				CurrentGameTitle.b(0.8f,0.8f);
				CurrentGameTitle.A(TextRenderer.HorizontalAlign.None);
				CurrentGameTitle.C("Network_GameText");
				CurrentGameTitle.b(1.0f,1.0f,1.0f,0.8666675f);
				CurrentGameTitle.at();
            }
            else {
				good	= false;
				}
				
			// ** Creating
			CurrentGamePlayers	= win.Bm().A(
				"CurGamePlayers",
				// ** Button
				"Back3",
				10,160,195,125
				);
            // CurrentGamePlayers' first plus third is 10 + 195 = 205. The game buttons start at
            // 215.
            if (CurrentGamePlayers != null) {
				CurrentGamePlayers.a("Main");
				CurrentGamePlayers.B(1.0f,1.0f,1.0f,0.7f);
				((Button)CurrentGamePlayers).b(0.8f,0.8f);
				((Button)CurrentGamePlayers).A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			GameInviteButton	= win.Bm().A(
				"GameInvite",
				// ** Button
				Button.ButtonKind.Word,
				// Graphic
				"MWIN_TEXBUT_DEFAULT",
				"Invite",
				215,175,69,30
				);
            // Invite and Start get E(true) in this layout, but End does not.
            if (GameInviteButton != null) {
				GameInviteButton.E(true);
				GameInviteButton.a("Main");
				GameInviteButton.B(1.0f,1.0f,1.0f,0.7f);
				GameInviteButton.b(0.9f,0.9f);
				GameInviteButton.A(TextRenderer.HorizontalAlign.Centre);
				GameInviteButton.C("Recommend_Invite");
            }
            else {
				good	= false;
				}


			// ** Creating
			GameStartButton	= win.Bm().A(
				"GameStart",
				// ** Button
				Button.ButtonKind.Word,
				// Graphic
				"MWIN_TEXBUT_DEFAULT",
				"Start",
				215,215,69,30
				);
            // Start's second value, 215, is Invite's 175 plus 30 plus 10.
            if (GameStartButton != null) {
				GameStartButton.E(true);
				GameStartButton.a("Main");
				GameStartButton.B(1.0f,1.0f,1.0f,0.7f);
				GameStartButton.b(0.9f,0.9f);
				GameStartButton.A(TextRenderer.HorizontalAlign.Centre);
				GameStartButton.C("Common_ToStart");
            }
            else {
				good	= false;
				}
	

			// ** Creating
			GameEndButton	= win.Bm().A(
				"GameEnd",
				// ** Button
				Button.ButtonKind.Word,
				// Graphic
				"MWIN_TEXBUT_DEFAULT",
				"End",
				215,255,69,25
				);
            // End has a fourth value of 25 instead of 30. Its 255 + 25 = 280 ends before the
            // background's 155 + 135 = 290.
            if (GameEndButton != null) {
				GameEndButton.a("Main");
				GameEndButton.B(1.0f,1.0f,1.0f,0.7f);
				GameEndButton.b(0.9f,0.9f);
				GameEndButton.A(TextRenderer.HorizontalAlign.Centre);
				GameEndButton.C("Common_ToEnd");
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			PlayersBackground	= win.Bm().A(
				"PlayersBg",
				// ** Button
				Button.ButtonKind.Space,
				// Graphic
				"Back3",
				"",
				300,5,335,400
				);
            // PlayersBackground's first plus third is 300 + 335 = 635.
            if (PlayersBackground != null) {
				PlayersBackground.a("Main");
				PlayersBackground.B(1.0f,1.0f,1.0f,0.8f);
				PlayersBackground.b(1.0f,1.0f);
				PlayersBackground.A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}


			// ** Creating
			PlayersTitle	= win.Bm().A(
				"PlayersTitle",
				// ** Button
				Button.ButtonKind.Space,
				// Graphic
				"MWIN_TEXBUT_NONE",
				"Players",
				300,10,125,10
				);
            // PlayersTitle shares first value 300 with the background and has fourth value 10,
            // like the other tablet portrait titles.
            if (PlayersTitle != null) {
				PlayersTitle.a("Main");
				PlayersTitle.B(1.0f,1.0f,1.0f,0.7f);
				PlayersTitle.b(0.8f,0.8f);
				PlayersTitle.A(TextRenderer.HorizontalAlign.None);
				PlayersTitle.b(1.0f,1.0f,1.0f,0.8666675f);
				PlayersTitle.at();
            }
            else {
				good	= false;
				}

			// ** Creating
			LobbyPlayersList	= win.Bm().A(
				"LobbyPlayers",
				// ** Button
				"Back3",
				305,10,325,300
				);
            // LobbyPlayers' second plus fourth is 10 + 300 = 310. The two lists below start at
            // 315.
            if (LobbyPlayersList != null) {
				LobbyPlayersList.a("Main");
				LobbyPlayersList.B(1.0f,1.0f,1.0f,0.7f);
				((Button)LobbyPlayersList).b(0.9f,0.9f);
				((Button)LobbyPlayersList).A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			OnlinePlayersList	= win.Bm().A(
				"OnlinePlayers",
				// ** Button
				"Back3",
				305,315,155,85
				);
            // OnlinePlayers ends at 305 + 155 = 460, and PeoplePlaying starts at 470 with the same
            // size.
            if (OnlinePlayersList != null) {
				OnlinePlayersList.a("Main");
				OnlinePlayersList.B(1.0f,1.0f,1.0f,0.7f);
				((Button)OnlinePlayersList).b(0.9f,0.9f);
				((Button)OnlinePlayersList).A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			PeoplePlayingList	= win.Bm().A(
				"PeoplePlaying",
				// ** Button
				"Back3",
				470,315,155,85
				);
            if (PeoplePlayingList != null) {
				PeoplePlayingList.a("Main");
				PeoplePlayingList.B(1.0f,1.0f,1.0f,0.7f);
				((Button)PeoplePlayingList).b(0.9f,0.9f);
				((Button)PeoplePlayingList).A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			ChatTextsList	= win.Bm().A(
				"ChatTexts",
				// ** Button
				"Back3",
				5,295,290,110
				);
            // ChatTexts' second value, 295, is five after the current game background's 290.
            if (ChatTextsList != null) {
				ChatTextsList.a("Main");
				ChatTextsList.B(1.0f,1.0f,1.0f,0.7f);
				((Button)ChatTextsList).b(0.9f,0.9f);
				((Button)ChatTextsList).A(TextRenderer.HorizontalAlign.None);
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			ChatActivityLabel	= win.Bm().A(
				"ChatActivity",
				// ** Button
				Button.ButtonKind.Space,
				// Graphic
				"MWIN_TEXBUT_DEFAULT",
				"(chat activity)",
				5,295,290,15
				);
            // ChatActivity repeats ChatTexts' first three values, 5, 295 and 290, with fourth
            // value 15, as in the desktop layout.
            if (ChatActivityLabel != null) {
				ChatActivityLabel.a("Main");
				ChatActivityLabel.B(1.0f,1.0f,1.0f,0.7f);
				ChatActivityLabel.b(0.8f,0.8f);
				ChatActivityLabel.A(TextRenderer.HorizontalAlign.Right);
            }
            else {
				good	= false;
				}
				

			// ** Creating
			ChatSendButton	= win.Bm().A(
				"ChatSend",
				// ** Button
				Button.ButtonKind.Word,
				// Graphic
				"MWIN_TEXBUT_DEFAULT",
				"Chat",
				5,410,60,30
				);
            // ChatSend here gets E(true), as it does in the phone landscape and tablet landscape
            // layouts.
            if (ChatSendButton != null) {
				ChatSendButton.E(true);
				ChatSendButton.a("Main");
				ChatSendButton.B(1.0f,1.0f,1.0f,0.7f);
				ChatSendButton.b(0.9f,0.9f);
				ChatSendButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			ChatFaceButton	= win.Bm().A(
				"ChatFace",
				// ** Button
				Button.ButtonKind.Word,
				// Graphic
				"MWIN_TEXBUT_DEFAULT",
				"",
				70,410,35,30
				);
            // ChatFace starts at 70, five after ChatSend's 5 + 60 = 65.
            if (ChatFaceButton != null) {
				ChatFaceButton.SetStandardOverlay(Renderer.StdOverlay.Face);
				ChatFaceButton.a("Main");
				ChatFaceButton.B(1.0f,1.0f,1.0f,0.7f);
				ChatFaceButton.b(0.9f,0.9f);
				ChatFaceButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}
	

			// ** Creating
			InfoLabel	= win.Bm().A(
				"Info",
				// ** Button
				Button.ButtonKind.Space,
				// Graphic
				"MWIN_TEXBUT_NONE",
				"No Info.",
				110,410,420,30
				);
            // InfoLabel gets E(true), and its four values 110,410,420,30 are the same as
            // StatusLabel's below.
            if (InfoLabel != null) {
				InfoLabel.E(true);
				InfoLabel.a("Main");
				InfoLabel.B(1.0f,1.0f,1.0f,0.7f);
				InfoLabel.b(0.9f,0.9f);
				InfoLabel.A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			StatusLabel	= win.Bm().A(
				"Status",
				// ** Button
				Button.ButtonKind.Space,
				// Graphic
				"Back3",
				"Status: OK",
				110,410,420,30
				);
            // StatusLabel is created after InfoLabel with identical values, and it also gets
            // E(true).
            if (StatusLabel != null) {
				StatusLabel.E(true);
				StatusLabel.a("Main");
				StatusLabel.B(1.0f,1.0f,1.0f,0.7f);
				StatusLabel.b(0.9f,0.9f);
				StatusLabel.A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}


			// ** Creating
			MenuButton	= win.Bm().A(
				"Menu",
				// ** Button
				Button.ButtonKind.Word,
				// Graphic
				"MWIN_TEXBUT_DEFAULT",
				"Menu",
				535,410,100,30
				);
            // Menu's first plus third is 535 + 100 = 635, after StatusLabel's 110 + 420 = 530.
            if (MenuButton != null) {
				MenuButton.a("Main");
				MenuButton.B(1.0f,1.0f,1.0f,0.7f);
				MenuButton.b(0.9f,0.9f);
				MenuButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}
	
			// As in the other layouts, false is returned only after all 23 attempts.
			if (!good) {
				Log2.LogStep("Could not add button(s) to window");
				return false;
				}
			return true;
			}


		/// Add window with buttons to a specific mobile layout
		public Window BuildTabletLandscapeWindow(WindowWorkspace workspace) {
			// ** Changing
			MainWindow		= null;

			// * Created
			Window.WindowOptions r	= new Window.WindowOptions() {
				BWn		= Window.WindowAnchor2.Standard,
				BWO		= 0,
				BWo		= 40,
				BWP		= 640,
				BWp		= 440,
				BWQ		= Window.WindowAnchor.BWG,
				BWq		= true,
				BWR		= false,
				BWr		= true,
				BWs		= "MWIN_TEXBUT_DEFAULT",
				BWv		= "MWIN_TEXBUT_DEFAULT",
				BWw		= null,
				BWT		= "MWIN_TEXBUT_NONE",
				BWt		= "Main",
				BWS		= "Network Games Lobby",
				BWV		= "Back",
				BWW		= "Help",
				BWX		= "Network_Title",
				BWx		= "Common_ButtonGoBack",
				BWY		= "Common_Help",
				};
			// This follows the same sequence as the other builders. The options use BWo 40 and BWp
			// 440, and the workspace is set to TabletLandscape.
			workspace.SetLayout(DisplayProfile.Layout.TabletLandscape);
			MainWindow		= workspace.AddWindow("MainWin",r);
			if (MainWindow==null) {
				Log2.LogStep("Could not add window");
				return null;
				}
			MainWindow.A(1.0f,1.0f,1.0f,0.8f);
			MainWindow.A(1.0f,1.0f);
			MainWindow.A(TextRenderer.HorizontalAlign.Centre);
			MainWindow.B(0,0);
			
			if (!AddTabletLandscapeControls(MainWindow)) {
				Log2.LogStep("Could not add buttons to window");
				}


			// The tablet landscape builder passes true, false to A here.
			if (Display.ScreenMetrics.IsDesktop) {
				MainWindow.A(true,false);
				}
			
			// The screen is handed to the window only after every tablet landscape widget exists.
			MainWindow.A(this);
			return MainWindow;
			}


		/// Add window with buttons to a specific mobile layout
		public bool AddTabletLandscapeControls(Window win) {
			// ** Changing
			ExistingGamesBackground		= null;
			ExistingGamesTitle		= null;
			ExistingGamesList		= null;
			CreateGameButton		= null;
			JoinGameButton		= null;
			CurrentGameBackground		= null;
			CurrentGameTitle		= null;
			CurrentGamePlayers		= null;
			GameInviteButton		= null;
			GameStartButton		= null;
			GameEndButton		= null;
			PlayersBackground		= null;
			PlayersTitle		= null;
			LobbyPlayersList		= null;
			OnlinePlayersList		= null;
			PeoplePlayingList		= null;
			ChatTextsList		= null;
			ChatActivityLabel		= null;
			ChatSendButton		= null;
			ChatFaceButton		= null;
			InfoLabel		= null;
			StatusLabel		= null;
			MenuButton		= null;
            // All 23 fields were nulled above before this check.
            if (win == null) {
				Log2.LogStep("No window");
				return false;
				}
			Boolean good	= true;

			// ** Creating
			ExistingGamesBackground	= win.Bm().A(
				"ExistingGamesBg",
				// ** Button
				Button.ButtonKind.Space,
				// Graphic
				"Back3",
				"",
				5,5,325,150
				);
            // ExistingGamesBackground here is 325 by 150; 5 + 325 = 330 leaves room for
            // PlayersBackground starting at 335.
            if (ExistingGamesBackground != null) {
				ExistingGamesBackground.a("Main");
				ExistingGamesBackground.B(1.0f,1.0f,1.0f,0.8f);
				ExistingGamesBackground.b(1.0f,1.0f);
				ExistingGamesBackground.A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}


			// ** Creating
			ExistingGamesTitle	= win.Bm().A(
				"ExistingGamesTitle",
				// ** Button
				Button.ButtonKind.Space,
				// Graphic
				"MWIN_TEXBUT_NONE",
				"Existing Games",
				0,5,145,15
				);
            // ExistingGamesTitle is the only widget in any layout created with first value 0, and
            // it gets at().
            if (ExistingGamesTitle != null) {
				ExistingGamesTitle.a("Main");
				ExistingGamesTitle.B(1.0f,1.0f,1.0f,0.7f);
				ExistingGamesTitle.b(0.8f,0.8f);
				ExistingGamesTitle.A(TextRenderer.HorizontalAlign.None);
				ExistingGamesTitle.C("Network_GamesText");
				ExistingGamesTitle.b(1.0f,1.0f,1.0f,0.8666675f);
				ExistingGamesTitle.at();
            }
            else {
				good	= false;
				}
				
			// ** Creating
			ExistingGamesList	= win.Bm().A(
				"ExistingGames",
				// ** Button
				"Back3",
				10,10,315,105
				);
            // ExistingGames' second plus fourth is 10 + 105 = 115, five before the buttons' 120.
            if (ExistingGamesList != null) {
				ExistingGamesList.a("Main");
				ExistingGamesList.B(1.0f,1.0f,1.0f,0.7f);
				((Button)ExistingGamesList).b(0.8f,0.8f);
				((Button)ExistingGamesList).A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			CreateGameButton	= win.Bm().A(
				"CreateGame",
				// ** Button
				Button.ButtonKind.Word,
				// Graphic
				"MWIN_TEXBUT_DEFAULT",
				"Create Game",
				30,120,120,28
				);
            // Create and Join share fourth value 28. Create's first value is 30 and Join's is 185,
            // each with third value 120.
            if (CreateGameButton != null) {
				CreateGameButton.a("Main");
				CreateGameButton.B(1.0f,1.0f,1.0f,0.7f);
				CreateGameButton.b(0.9f,0.9f);
				CreateGameButton.A(TextRenderer.HorizontalAlign.Centre);
				CreateGameButton.C("Network_CreateGame");
            }
            else {
				good	= false;
				}
				
				
			// ** Creating
			JoinGameButton	= win.Bm().A(
				"JoinGame",
				// ** Button
				Button.ButtonKind.Word,
				// Graphic
				"MWIN_TEXBUT_DEFAULT",
				"Join Game",
				185,120,120,28
				);
            if (JoinGameButton != null) {
				JoinGameButton.a("Main");
				JoinGameButton.B(1.0f,1.0f,1.0f,0.7f);
				JoinGameButton.b(0.9f,0.9f);
				JoinGameButton.A(TextRenderer.HorizontalAlign.Centre);
				JoinGameButton.C("Network_JoinGame");
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			CurrentGameBackground	= win.Bm().A(
				"CurGameBg",
				// ** Button
				Button.ButtonKind.Space,
				// Graphic
				"Back3",
				"",
				5,160,325,135
				);
            // The second background starts at 160, five after the first's 5 + 150 = 155.
            if (CurrentGameBackground != null) {
				CurrentGameBackground.a("Main");
				CurrentGameBackground.B(1.0f,1.0f,1.0f,0.8f);
				CurrentGameBackground.b(1.0f,1.0f);
				CurrentGameBackground.A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			CurrentGameTitle	= win.Bm().A(
				"CurGameTitle",
				// ** Button
				Button.ButtonKind.Space,
				// Graphic
				"MWIN_TEXBUT_NONE",
				"Current Game",
				45,160,145,15
				);
            // CurrentGameTitle has first value 45, unlike the 0 used for ExistingGamesTitle, and
            // gets at().
            if (CurrentGameTitle != null) {
				CurrentGameTitle.a("Main");
				CurrentGameTitle.B(1.0f,1.0f,1.0f,0.7f);
				CurrentGameTitle.b(0.8f,0.8f);
				CurrentGameTitle.A(TextRenderer.HorizontalAlign.None);
				CurrentGameTitle.C("Network_GameText");
				CurrentGameTitle.b(1.0f,1.0f,1.0f,0.8666675f);
				CurrentGameTitle.at();
            }
            else {
				good	= false;
				}
				
			// ** Creating
			CurrentGamePlayers	= win.Bm().A(
				"CurGamePlayers",
				// ** Button
				"Back3",
				10,165,240,125
				);
            // CurrentGamePlayers' first plus third is 10 + 240 = 250, five before the game
            // buttons' first value of 255.
            if (CurrentGamePlayers != null) {
				CurrentGamePlayers.a("Main");
				CurrentGamePlayers.B(1.0f,1.0f,1.0f,0.7f);
				((Button)CurrentGamePlayers).b(0.8f,0.8f);
				((Button)CurrentGamePlayers).A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			GameInviteButton	= win.Bm().A(
				"GameInvite",
				// ** Button
				Button.ButtonKind.Word,
				// Graphic
				"MWIN_TEXBUT_DEFAULT",
				"Invite",
				255,170,64,35
				);
            // The game buttons share first value 255 and third value 64 and are stacked at 170,
            // 215 and 260. None of them get E(true) in this layout.
            if (GameInviteButton != null) {
				GameInviteButton.a("Main");
				GameInviteButton.B(1.0f,1.0f,1.0f,0.7f);
				GameInviteButton.b(0.9f,0.9f);
				GameInviteButton.A(TextRenderer.HorizontalAlign.Centre);
				GameInviteButton.C("Recommend_Invite");
            }
            else {
				good	= false;
				}


			// ** Creating
			GameStartButton	= win.Bm().A(
				"GameStart",
				// ** Button
				Button.ButtonKind.Word,
				// Graphic
				"MWIN_TEXBUT_DEFAULT",
				"Start",
				255,215,64,35
				);
            // Start's second value, 215, is Invite's 170 plus 35 plus 10.
            if (GameStartButton != null) {
				GameStartButton.a("Main");
				GameStartButton.B(1.0f,1.0f,1.0f,0.7f);
				GameStartButton.b(0.9f,0.9f);
				GameStartButton.A(TextRenderer.HorizontalAlign.Centre);
				GameStartButton.C("Common_ToStart");
            }
            else {
				good	= false;
				}
	

			// ** Creating
			GameEndButton	= win.Bm().A(
				"GameEnd",
				// ** Button
				Button.ButtonKind.Word,
				// Graphic
				"MWIN_TEXBUT_DEFAULT",
				"End",
				255,260,64,25
				);
            // End has fourth value 25; 260 + 25 = 285 stays before the background's 160 + 135 =
            // 295.
            if (GameEndButton != null) {
				GameEndButton.a("Main");
				GameEndButton.B(1.0f,1.0f,1.0f,0.7f);
				GameEndButton.b(0.9f,0.9f);
				GameEndButton.A(TextRenderer.HorizontalAlign.Centre);
				GameEndButton.C("Common_ToEnd");
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			PlayersBackground	= win.Bm().A(
				"PlayersBg",
				// ** Button
				Button.ButtonKind.Space,
				// Graphic
				"Back3",
				"",
				335,5,300,385
				);
            // PlayersBackground's first plus third is 335 + 300 = 635.
            if (PlayersBackground != null) {
				PlayersBackground.a("Main");
				PlayersBackground.B(1.0f,1.0f,1.0f,0.8f);
				PlayersBackground.b(1.0f,1.0f);
				PlayersBackground.A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}


			// ** Creating
			PlayersTitle	= win.Bm().A(
				"PlayersTitle",
				// ** Button
				Button.ButtonKind.Space,
				// Graphic
				"MWIN_TEXBUT_NONE",
				"Players",
				310,10,145,15
				);
            // PlayersTitle's first value, 310, is smaller than its background's 335. It gets at()
            // like the other two tablet landscape titles.
            if (PlayersTitle != null) {
				PlayersTitle.a("Main");
				PlayersTitle.B(1.0f,1.0f,1.0f,0.7f);
				PlayersTitle.b(0.8f,0.8f);
				PlayersTitle.A(TextRenderer.HorizontalAlign.None);
				PlayersTitle.b(1.0f,1.0f,1.0f,0.8666675f);
				PlayersTitle.at();
            }
            else {
				good	= false;
				}

			// ** Creating
			LobbyPlayersList	= win.Bm().A(
				"LobbyPlayers",
				// ** Button
				"Back3",
				340,10,290,285
				);
            // LobbyPlayers' second plus fourth is 10 + 285 = 295. The two lists below start at
            // 300.
            if (LobbyPlayersList != null) {
				LobbyPlayersList.a("Main");
				LobbyPlayersList.B(1.0f,1.0f,1.0f,0.7f);
				((Button)LobbyPlayersList).b(0.9f,0.9f);
				((Button)LobbyPlayersList).A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			OnlinePlayersList	= win.Bm().A(
				"OnlinePlayers",
				// ** Button
				"Back3",
				340,300,150,85
				);
            // OnlinePlayers ends at 340 + 150 = 490, and PeoplePlaying starts at 495 with third
            // value 135.
            if (OnlinePlayersList != null) {
				OnlinePlayersList.a("Main");
				OnlinePlayersList.B(1.0f,1.0f,1.0f,0.7f);
				((Button)OnlinePlayersList).b(0.9f,0.9f);
				((Button)OnlinePlayersList).A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			PeoplePlayingList	= win.Bm().A(
				"PeoplePlaying",
				// ** Button
				"Back3",
				495,300,135,85
				);
            if (PeoplePlayingList != null) {
				PeoplePlayingList.a("Main");
				PeoplePlayingList.B(1.0f,1.0f,1.0f,0.7f);
				((Button)PeoplePlayingList).b(0.9f,0.9f);
				((Button)PeoplePlayingList).A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			ChatTextsList	= win.Bm().A(
				"ChatTexts",
				// ** Button
				"Back3",
				5,300,325,90
				);
            // ChatTexts' second value, 300, is five after the current game background's 160 + 135
            // = 295.
            if (ChatTextsList != null) {
				ChatTextsList.a("Main");
				ChatTextsList.B(1.0f,1.0f,1.0f,0.7f);
				((Button)ChatTextsList).b(0.9f,0.9f);
				((Button)ChatTextsList).A(TextRenderer.HorizontalAlign.None);
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			ChatActivityLabel	= win.Bm().A(
				"ChatActivity",
				// ** Button
				Button.ButtonKind.Space,
				// Graphic
				"MWIN_TEXBUT_DEFAULT",
				"(chat activity)",
				5,300,325,20
				);
            // ChatActivity shares ChatTexts' first three values, 5, 300 and 325, with fourth value
            // 20.
            if (ChatActivityLabel != null) {
				ChatActivityLabel.a("Main");
				ChatActivityLabel.B(1.0f,1.0f,1.0f,0.7f);
				ChatActivityLabel.b(0.8f,0.8f);
				ChatActivityLabel.A(TextRenderer.HorizontalAlign.Right);
            }
            else {
				good	= false;
				}
				

			// ** Creating
			ChatSendButton	= win.Bm().A(
				"ChatSend",
				// ** Button
				Button.ButtonKind.Word,
				// Graphic
				"MWIN_TEXBUT_DEFAULT",
				"Chat",
				5,400,55,35
				);
            // ChatSend here gets E(true) and is 55 by 35 in its last two values.
            if (ChatSendButton != null) {
				ChatSendButton.E(true);
				ChatSendButton.a("Main");
				ChatSendButton.B(1.0f,1.0f,1.0f,0.7f);
				ChatSendButton.b(0.9f,0.9f);
				ChatSendButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			ChatFaceButton	= win.Bm().A(
				"ChatFace",
				// ** Button
				Button.ButtonKind.Word,
				// Graphic
				"MWIN_TEXBUT_DEFAULT",
				"",
				65,400,30,35
				);
            // ChatFace starts at 65, five after ChatSend's 5 + 55 = 60.
            if (ChatFaceButton != null) {
				ChatFaceButton.SetStandardOverlay(Renderer.StdOverlay.Face);
				ChatFaceButton.a("Main");
				ChatFaceButton.B(1.0f,1.0f,1.0f,0.7f);
				ChatFaceButton.b(0.9f,0.9f);
				ChatFaceButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}
	

			// ** Creating
			InfoLabel	= win.Bm().A(
				"Info",
				// ** Button
				Button.ButtonKind.Space,
				// Graphic
				"MWIN_TEXBUT_NONE",
				"No Info.",
				115,400,410,35
				);
            // InfoLabel gets E(true), and its values 115,400,410,35 are identical to StatusLabel's
            // below.
            if (InfoLabel != null) {
				InfoLabel.E(true);
				InfoLabel.a("Main");
				InfoLabel.B(1.0f,1.0f,1.0f,0.7f);
				InfoLabel.b(0.9f,0.9f);
				InfoLabel.A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}
	
	
			// ** Creating
			StatusLabel	= win.Bm().A(
				"Status",
				// ** Button
				Button.ButtonKind.Space,
				// Graphic
				"Back3",
				"Status: OK",
				115,400,410,35
				);
            // StatusLabel is created after InfoLabel with the same four values and also gets
            // E(true).
            if (StatusLabel != null) {
				StatusLabel.E(true);
				StatusLabel.a("Main");
				StatusLabel.B(1.0f,1.0f,1.0f,0.7f);
				StatusLabel.b(0.9f,0.9f);
				StatusLabel.A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}


			// ** Creating
			MenuButton	= win.Bm().A(
				"Menu",
				// ** Button
				Button.ButtonKind.Word,
				// Graphic
				"MWIN_TEXBUT_DEFAULT",
				"Menu",
				545,400,90,35
				);
            // Menu's first plus third is 545 + 90 = 635, after StatusLabel's 115 + 410 = 525.
            if (MenuButton != null) {
				MenuButton.a("Main");
				MenuButton.B(1.0f,1.0f,1.0f,0.7f);
				MenuButton.b(0.9f,0.9f);
				MenuButton.A(TextRenderer.HorizontalAlign.Centre);
            }
            else {
				good	= false;
				}
	
			// As in every layout, false is returned only after every widget was attempted. The
			// fields created before any failure remain set.
			if (!good) {
				Log2.LogStep("Could not add button(s) to window");
				return false;
				}
			return true;
			}

	}
}
