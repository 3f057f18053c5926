/*
 * Drives a deck-selection screen. It builds a preview from twenty sample card faces and thirty-two
 * card-back slots, fills the deck list and its controls, and answers button commands for creating,
 * applying, deleting and unlocking decks and for choosing backs. Cards, decks, the card loader and
 * resolution settings are fetched through supplier delegates on each use, and most entry points
 * return early when one of them yields null. OnData builds the view, while heavy regeneration is
 * deferred through StartPendingAction, which OnRedraw steps through as OnEvent reports frames.
 * Leaving goes through FinishEditing, which applies the deck and drops the loaded textures.
 */
using App.Boards;
using App.Cameras;
using App.Core;
using App.Menus;
using App.Widgets;
using Microsoft.Xna.Framework;
using Utilities;

namespace Screens {
	public class DeckScreen : DeckSelectScreen {
		/// <summary>
		/// Sizes cardSuits, cardRanks and cardFronts, and bounds each walk along the DeckSlot1
		/// button chain.
		/// </summary>
		public const int CardSlotCount = 20;
		/// <summary>
		/// Count of back buttons OnCommand scans on phone or tablet; MoveMenuForMobile walks
		/// Card1Button through Card12Button, the same twelve.
		/// </summary>
		public const int MobileCardCount = 12;
		/// <summary>
		/// AlignDesktopMenu lays these slots out as 8 columns by 4 rows, which is exactly 32 cells.
		/// </summary>
		const int CardBackCount = 32;
		/// <summary>
		/// Slots 22 to 31 hold user-chosen images kept in UserCardBacksDesktop at slot minus 22, so
		/// slot 25 reads entry 3; the ten slots match the ten edit buttons OnCommand scans.
		/// </summary>
		const int FirstUserCardBack = 22;

		/// <summary>
		/// The three suppliers are invoked again on every GetCards, GetDecks or GetCardLoader call,
		/// so this class keeps no result from them.
		/// </summary>
		DeckIds.CardsSupplier cardsSupplier;
		DeckIds.DecksSupplier decksSupplier;
		DeckIds.LoadCardsSupplier loadCardsSupplier;
		LaunchManager launchManager;
		ActionIds menuActions;
		FileSystem fileSystem;
		ContentLoader contentLoader;
		bool extraOptions;
		bool showFourColsLock;
		bool fourColsLocked;
		string fourColsLockMessage;
		sbyte[] cardSuits;
		sbyte[] cardRanks;
		/// <summary>
		/// Back slot whose image is being picked; -1 until OnCardBackClicked sets it, and
		/// SetCardBackImage reads it once the file chooser returns.
		/// </summary>
		int cardEditNum;
		/// <summary>
		/// Starts at -1; on desktop OnCloseClicked refuses to finish while it is below zero.
		/// </summary>
		sbyte saveGameState;
		Texture[] cardFronts;
		Texture[] cardBacks;
		Engine.StringHolder newDeckName;
		/// <summary>
		/// Deck name captured by RequestDeckSwitch, compared once the deferred regeneration has
		/// run, and restored as current by OnRenameResult.
		/// </summary>
		string pendingDeckName;
		/// <summary>
		/// Set from CurDeckNameDesktop only the first time OnData finds it null; FinishEditing
		/// reverts to it when leaving on a locked deck.
		/// </summary>
		public string LastSelectedDeckName;
		/// <summary>
		/// True after LockOverlay.a succeeded in LoadDeckView, so UnloadCards calls LockOverlay.A
		/// only to pair with a successful load.
		/// </summary>
		bool cardsRendererLoaded;
		/// <summary>
		/// Run by OnRedraw once regeneration is done, then cleared.
		/// </summary>
		PendingAction pendingAction;
		/// <summary>
		/// 0 means idle; 1 to 3 are the OnRedraw stages, and any higher value ends the sequence.
		/// </summary>
		sbyte pendingStep;
		bool waitPopupShown;
		/// <summary>
		/// Three states: false while waiting for OnEvent to report a frame, true once it has, null
		/// when nothing waits; OnEvent only turns false into true.
		/// </summary>
		bool? redrawDone;
		/// <summary>
		/// Created on first need by UpdateUnlockGlow.
		/// </summary>
		TimeUtil.GlowEffect unlockGlow;

		public DeckScreen(
				ScreenHost host,
				LaunchManager launchManager,
				ActionIds menuActions,
				FileSystem fileSystem,
				ContentLoader contentLoader,
				bool extraOptions,
				DeckIds.CardsSupplier cardsSupplier,
				DeckIds.DecksSupplier decksSupplier,
				DeckIds.LoadCardsSupplier loadCardsSupplier,
				bool showFourColsLock,
				bool fourColsLocked,
				string fourColsLockMessage)
				: base(host) {
			this.launchManager = launchManager;
			this.menuActions = menuActions;
			this.fileSystem = fileSystem;
			this.contentLoader = contentLoader;
			this.extraOptions = extraOptions;
			this.cardsSupplier = cardsSupplier;
			this.decksSupplier = decksSupplier;
			this.loadCardsSupplier = loadCardsSupplier;
			this.showFourColsLock = showFourColsLock;
			this.fourColsLocked = fourColsLocked;
			this.fourColsLockMessage = fourColsLockMessage;
			// A null message from the caller falls back to the localized standard text, whose
			// value may itself be null.
			if (this.fourColsLockMessage == null) {
				this.fourColsLockMessage = Localization.D("Decks_Lock4ColsMessageStd")?.Value;
			}
			// -1 in both fields means no back is being edited and no save state has been set.
			cardEditNum = -1;
			saveGameState = -1;
			cardFronts = new Texture[CardSlotCount];
			cardBacks = new Texture[CardBackCount];
			// Sample hand: suits 0 to 3 each repeated five times and ranks 1, 5, 11, 12, 13 in
			// every suit; slot i uses cardSuits[i] with cardRanks[i], so slot 7 is suit 1, rank
			// 11.
			cardSuits = new sbyte[CardSlotCount] {
							0, 0, 0, 0, 0,
							1, 1, 1, 1, 1,
							2, 2, 2, 2, 2,
							3, 3, 3, 3, 3
							};
			cardRanks = new sbyte[CardSlotCount] {
							1, 5, 11, 12, 13,
							1, 5, 11, 12, 13,
							1, 5, 11, 12, 13,
							1, 5, 11, 12, 13
							};
		}

		/* Local funcs. */
		bool IsDecksScreenActive() {
			if (window != null && window.I().j() && window.J() == DeckIds.aUU) {
				return true;
			}
			return false;
		}
		bool IsDecksFromGameActive() {
			// Second way into the screen: the window shows ActionIds.Options while
			// menuActions.A(false) resolves to DeckIds.aUW; A(false) is evaluated afresh for each
			// test.
			if (window != null && window.I().j() && window.J() == ActionIds.Options
					&& menuActions != null && menuActions.A(false) != null
					&& menuActions.A(false).C() == DeckIds.aUW) {
				return true;
			}
			return false;
		}
		bool IsInDecks() {
			if (IsDecksScreenActive()) {
				return true;
			}
			if (IsDecksFromGameActive()) {
				return true;
			}
			return false;
		}
		/// <summary>
		/// Null supplier logs a note, a null result logs a step; callers treat null as a reason to
		/// stop. GetDecks and GetCardLoader follow the same pattern.
		/// </summary>
		CardsCore.Cards GetCards() {
			if (cardsSupplier == null) {
				Log2.LogNoteR(null);
				return null;
			}
			CardsCore.Cards cards;
			cards = cardsSupplier.Invoke();
			if (cards == null) {
				Log2.LogStep("No cards.");
				return null;
			}
			return cards;
		}
		DeckManager GetDecks() {
			if (decksSupplier == null) {
				Log2.LogNoteR(null);
				return null;
			}
			DeckManager decks;
			decks = decksSupplier.Invoke();
			if (decks == null) {
				Log2.LogStep("No decks.");
				return null;
			}
			return decks;
		}
		CardDeckLoader GetCardLoader() {
			if (loadCardsSupplier == null) {
				Log2.LogNoteR(null);
				return null;
			}
			CardDeckLoader loader;
			loader = loadCardsSupplier.Invoke();
			if (loader == null) {
				Log2.LogStep("No loadCards.");
				return null;
			}
			return loader;
		}
		/// <summary>
		/// Resolution settings come from launchManager.Module, checked like the suppliers above.
		/// </summary>
		ResolutionSettings GetResolution() {
			if (launchManager == null) {
				Log2.LogNoteR(null);
				return null;
			}
			ResolutionSettings resolution;
			resolution = launchManager.Module;
			if (resolution == null) {
				Log2.LogStep("No Resolution.");
				return null;
			}
			return resolution;
		}
		/// <summary>
		/// Returns false with no work when neither deck route is active; IsInDecks is evaluated
		/// again before each later step.
		/// </summary>
		public bool LoadDeckView() {
			if (IsInDecks() == false) {
				Log2.LogStep("Not in decks.");
				return false;
			}
			if (DeviceDetector.IsHybridPhoneOrTablet() == false && IsInDecks()) {
				GenerateDeckImages();
			}
			if (IsInDecks()) {
				// Paired with the release in UnloadCards through cardsRendererLoaded.
				cardsRendererLoaded = LockOverlay.a(ScreenProfile);
			}
			return true;
		}
		/// <summary>
		/// Overwrites any action not yet run; step 1 and redrawDone false make the next OnRedraw
		/// begin the wait-and-regenerate sequence.
		/// </summary>
		void StartPendingAction(PendingAction action) {
			pendingAction = action;
			pendingStep = 1;
			redrawDone = false;
		}
		/// <summary>
		/// Needs all three suppliers; on phone or tablet it returns true without generating or
		/// loading anything.
		/// </summary>
		public bool GenerateDeckImages() {
			CardsCore.Cards cards;
			cards = GetCards();
			if (cards == null) {
				return false;
			}
			DeckManager decks;
			decks = GetDecks();
			if (decks == null) {
				return false;
			}
			CardDeckLoader loader;
			loader = GetCardLoader();
			if (loader == null) {
				return false;
			}
			if (DeviceDetector.IsHybridPhoneOrTablet()) {
				return true;
			}
			sbyte result;
			// A negative result aborts and zero skips generation; a positive one runs GenerateDeck
			// again with false as first argument, showing the localized message only when aN() is
			// false and the text passes StringUtil.a, and calling aS() only if it was shown.
			result = loader.GenerateDeck(true, 0, true);
			if (result < 0) {
				return false;
			}
			if (result > 0) {
				bool shown;
				shown = false;
				if (window.aN() == false) {
					string message;
					message = Localization.D("Decks_GenDeckMessage")?.Value;
					if (StringUtil.a(message)) {
						window.C((string)null, message);
						ScreenProfile.Y();
						shown = true;
					}
				}
				loader.GenerateDeck(false, 0, true);
				if (shown) {
					window.aS();
				}
			}
			/* Create the card fronts. */
			string deckPath;
			// Fronts are looked up as cards.m() + "/" + deck path + "/" + rank letter + suit
			// letter + ".tga".
			deckPath = cards.m() + "/" + decks.GetDeckPath() + "/";
			for (int i = 0; i < CardSlotCount; i++) {
				char rank, suit;
				// Ranks 2 to 9 become digits, 10 't', 11 'j', 12 'q', 13 'k', anything else 'a';
				// suits 0 'h', 1 's', 3 'c', any other 'd'. Slot 6 (suit 1, rank 5) gives "5s.tga"
				// and slot 0 (suit 0, rank 1) gives "ah.tga".
				if (cardRanks[i] >= 2 && cardRanks[i] <= 9) {
					rank = (char)('0' + cardRanks[i]);
				} else if (cardRanks[i] == 10) {
					rank = 't';
				} else if (cardRanks[i] == 11) {
					rank = 'j';
				} else if (cardRanks[i] == 12) {
					rank = 'q';
				} else if (cardRanks[i] == 13) {
					rank = 'k';
				} else {
					rank = 'a';
				}
				if (cardSuits[i] == 0) {
					suit = 'h';
				} else if (cardSuits[i] == 1) {
					suit = 's';
				} else if (cardSuits[i] == 3) {
					suit = 'c';
				} else {
					suit = 'd';
				}
				string file;
				file = deckPath + rank + suit + ".tga";
				// When the deck file is missing, the same name is tried under cards.OutputPath,
				// provided that path passes both checks.
				if (FileStore.h(file, false) == false && StringUtil.a(cards.OutputPath)
						&& FileStore.g(cards.OutputPath, true)) {
					Log2.LogHint("File not found: " + file);
					Log2.LogHint("Using cards generate path instead.");
					file = cards.OutputPath + "/"
							+ rank + suit + ".tga";
				}
				// A failed load leaves the slot null, and OnEvent skips null fronts when drawing.
				if (FileStore.h(file, false)) {
					/* Front found. */
					cardFronts[i] = new Texture(ScreenProfile, null, false);
					if (cardFronts[i].A(file, true, Texture.RenderPass.BMS)
							== false) {
						cardFronts[i] = null;
					}
				} else {
					Log2.LogStep("File not found: " + file);
				}
			}
			/* Create the card backs. */
			for (int i = 0; i < CardBackCount; i++) {
				// Return values are ignored here; a back that fails stays null in cardBacks.
				LoadCardBack(i);
			}
			return true;
		}
		/// <summary>
		/// Clears cardBacks[index] before any lookup, so every failure after the range check leaves
		/// the slot empty.
		/// </summary>
		public bool LoadCardBack(int index) {
			CardsCore.Cards cards;
			DeckManager decks;

			cards = GetCards();
			if (cards == null) {
				return false;
			}
			decks = GetDecks();
			if (decks == null) {
				return false;
			}
			if (GetCardLoader() == null) {
				return false;
			}
			if (DeviceDetector.IsHybridPhoneOrTablet()) {
				Log2.LogStep("Should not be called.");
				return false;
			}
			if (index < 0 || index >= CardBackCount) {
				Log2.LogStep("Bad num " + index + " (" + CardBackCount + ")");
				return false;
			}
			cardBacks[index] = null;
			/* Get the path to the back file. */
			string path;
			path = null;
			string extension;
			extension = null;
			// Slots below GetCardBackCount use the built-in list, ReducedCardBacks when cards.e()
			// holds, otherwise DesktopCardBacks with its BcI extension; slots 22 and up use a user
			// path only when cards.e() is false; any other slot gets no path.
			if (index < decks.GetCardBackCount()) {
				if (cards.e()) {
					path = CardDeckLoader.CardBacksFolder + "/" + decks.ReducedCardBacks[index].Bch;
				} else {
					path = CardDeckLoader.CardBacksFolder + "/" + decks.DesktopCardBacks[index].Bch;
					extension = decks.DesktopCardBacks[index].BcI;
				}
			} else if (index >= FirstUserCardBack && cards.e() == false) {
				int userIndex;
				userIndex = index - FirstUserCardBack;
				if (userIndex >= 0 && userIndex < decks.Options.UserCardBacksDesktop.Length) {
					path = decks.Options.UserCardBacksDesktop[userIndex];
				}
			}
			if (StringUtil.A(path)) {
				return false;
			}
			string file;
			// Without an extension the bare path is tried first, then each suffix in Texture.rn in
			// order, keeping the first file that exists; if none does, the bare path stays and
			// fails the next check.
			if (StringUtil.a(extension)) {
				file = path + "." + extension;
			} else {
				file = path;
				if (FileStore.h(file, false) == false) {
					/* The card file name didn't have
					an extension/suffix (e.x. .tga). Find the
					correct suffix. */
					foreach (string suffix in Texture.rn) {
						if (FileStore.h(path + "." + suffix, false)) {
							file = path + "." + suffix;
							break;
						}
					}
				}
			}
			if (FileStore.h(file, false) == false) {
				Log2.LogStep(string.Format(
						"Card back {0} does not exist ({1}).",
						index, file));
				// For user slots the stored path is cleared when the file is missing, and again
				// below when it will not load, so a bad entry is not tried next time.
				if (index >= FirstUserCardBack) {
					decks.Options.UserCardBacksDesktop[
							index - FirstUserCardBack] = null;
				}
				return false;
			}
			/* Set up the file. */
			cardBacks[index] = new Texture(
					ScreenProfile,
					null,
					false);
			if (cardBacks[index].A(file, false, Texture.RenderPass.BMv) == false) {
				Log2.LogStep("Could not load card back " + index
						+ " (" + file + ").");
				if (index >= FirstUserCardBack) {
					decks.Options.UserCardBacksDesktop[
							index - FirstUserCardBack] = null;
				}
				cardBacks[index] = null;
				return false;
			}
			return true;
		}
		/// <summary>
		/// Drops every front and back reference; the overlay release runs only if LoadDeckView
		/// loaded it.
		/// </summary>
		public void UnloadCards() {
			for (int i = 0; i < CardSlotCount; i++) {
				cardFronts[i] = null;
			}
			for (int i = 0; i < CardBackCount; i++) {
				cardBacks[i] = null;
			}
			if (cardsRendererLoaded) {
				LockOverlay.A();
				cardsRendererLoaded = false;
			}
		}

		/* Public class funcs. */
		public override void OnData(object data) {
			// Builds the whole view and returns before touching any control if cards, decks or
			// resolution is missing.
			CardsCore.Cards cards;
			DeckManager decks;
			ResolutionSettings resolution;

			cards = GetCards();
			if (cards == null) {
				return;
			}
			decks = GetDecks();
			if (decks == null) {
				return;
			}
			resolution = GetResolution();
			if (resolution == null) {
				return;
			}
			// MainWindow is taken from FourColsLockButton.T() before Z() and Y() run on it.
			MainWindow = FourColsLockButton.T();
			MainWindow?.Z();
			MainWindow?.Y();
			FourColsLockButton.SetToken(2, "Common_OffOnList");
			// The toggle callback writes straight into decks.Options.LockFourCols, so the option
			// changes as soon as the button does.
			FourColsLockButton.SetValueWithFlag<bool>(decks.Options.LockFourCols,
					new Button.ButtonCallback(
					(Button button) => {
						decks.Options.LockFourCols = button.GetBool();
					}
					),
					false);
			// Hides the lock button, its info button and label when the lock option is not
			// offered; the label text depends on fourColsLocked.
			if (showFourColsLock == false) {
				FourColsLockButton.at();
				FourColsLockInfoButton.at();
				FourColsLockLabel.at();
			}
			if (FourColsLockLabel != null) {
				if (fourColsLocked) {
					FourColsLockLabel.A(Localization.D("Decks_Lock4ColsText"));
				} else {
					FourColsLockLabel.A(Localization.D("Decks_Use4ColsText"));
				}
			}
			// Kept from the first OnData only, so reentry keeps the deck that was current on
			// arrival.
			if (LastSelectedDeckName == null) {
				LastSelectedDeckName = decks.Options.CurDeckNameDesktop;
			}
			// Clears textures on up to 20 deck slots; a shorter chain ends the walk through the
			// null check.
			if (DeckSlot1 != null) {
				Button slot;
				slot = DeckSlot1;
				for (int i = 0; i < CardSlotCount; i++) {
					if (slot != null) {
						slot.ClearTexture();
						slot = slot.GetNext();
					}
				}
			}
			if (DeviceDetector.IsHybridPhoneOrTablet() == false) {
				AlignDesktopMenu();
				cards.n();
				string deckName;
				// Current name is saved before LoadDeckView; if loading changed it, OnData
				// restarts for the new deck and the recursion ends once a load leaves the name
				// unchanged.
				deckName = decks.Options.CurDeckNameDesktop;
				LoadDeckView();
				if (StringUtil.A(decks.Options.CurDeckNameDesktop, deckName) == false) {
					CheckDesktopOnly();
					OnData(null);
					return;
				}
				// Records the name and texture quality that were just loaded.
				decks.Options.LastLoadedDeckNameDesktop = decks.Options.CurDeckNameDesktop;
				decks.Options.LastLoadedTexQualityDesktop = resolution.aWd.CardTexQuality;
				RebuildCardList();
				RefreshControls();
				SetButton.SetToken(2, "Decks_SetList");
				// The set callback stores the selection into DeckControlMenuCurrentSet, which
				// RefreshControls and OnEvent read to pick the deck or backs panel.
				SetButton.SetValueWithFlag<sbyte>(decks.Options.DeckControlMenuCurrentSet,
						new Button.ButtonCallback(
						(Button button) => {
							decks.Options.DeckControlMenuCurrentSet = (sbyte)button.GetSelection();
						}
						),
						false);
				TexQualButton.SetListByToken(4, "Decks_TexQualList");
				TexQualButton.SelectItem((int)resolution.aWd.CardTexQuality);
				Button cardButton;
				cardButton = Card1Button;
				// Walks 32 buttons from Card1Button with no null check, so that chain must hold at
				// least 32 buttons.
				for (int i = 0; i < CardBackCount; i++) {
					cardButton.ClearTexture();
					cardButton = cardButton.GetNext();
				}
				// Stretches CardsBackground up to NewButton's top while keeping its bottom: Y 200
				// and H 300 (bottom 500) with NewButton at Y 150 become Y 150 and H 350.
				if (cards.e() || DeviceDetector.CanUseAudio() == false) {
					if (NewButton != null && CardsBackground != null) {
						Engine.Dimension newArea, cardsArea;
						if (NewButton.n()) {
							Log2.LogNoteH(null);
						}
						newArea = NewButton.x();
						cardsArea = CardsBackground.x();
						cardsArea.H = cardsArea.Y + cardsArea.H - newArea.Y;
						cardsArea.Y = newArea.Y;
						CardsBackground.a(in cardsArea);
					}
				}
				UpdateUnlockButton();
			}
			if (DeviceDetector.IsHybridPhoneOrTablet()) {
				MoveMenuForMobile();
			}
			DeckButton?.SetFocusable(true, true);
			UpdatePrevButton();
		}
		/// <summary>
		/// The previous-screen control is shown only when launchManager.State reports CCv as true.
		/// </summary>
		void UpdatePrevButton() {
			Window mainWindow;
			bool showPrev;

			mainWindow = MainWindow;
			if (mainWindow == null) {
				return;
			}
			showPrev = false;
			if (launchManager != null) {
				if (launchManager.State?.CCv == true) {
					showPrev = true;
				}
			}
			mainWindow.A(showPrev, 0.1, true, 2.0f, false);
		}
		/// <summary>
		/// Runs only on an active hybrid phone with ScreenProfile.ar() true; the loop covers
		/// Card1Button through Card12Button inclusive because it stops at the button after
		/// Card12Button.
		/// </summary>
		void MoveMenuForMobile() {
			if (DeviceDetector.IsHybridPhoneOrTablet() == false) {
				return;
			}
			if (DeviceDetector.IsHybridPhoneActive() == false) {
				return;
			}
			if (ScreenProfile.ar() == false) {
				return;
			}
			Window controller;
			controller = Card1Button.Controller;
			if (controller == null) {
				Log2.LogNoteH(null);
				return;
			}
			controller.aV();
			FourColsLockButton?.FitHeightToParent();
			FourColsLockInfoButton?.FitHeightToParent();
			CardCustomButton?.FitToParentContent();
			Button button;
			button = Card1Button;
			while (button != Card12Button.GetNext()) {
				button.CentreVertically(50.0f * ScreenProfile.ScreenMetrics.So);
				button = button.GetNext();
			}
		}
		/// <summary>
		/// Margins are SetButton's offset inside BackgroundPanel. With setArea.H 40 and marginY 10,
		/// the menu moves down 60 and loses 70 in height, leaving one margin below; it is inset by
		/// marginX on both sides.
		/// </summary>
		void AlignDesktopMenu() {
			Engine.Dimension menuArea;
			Engine.Dimension setArea;

			menuArea = BackgroundPanel.x();
			setArea = SetButton.x();
			float marginX = setArea.X - menuArea.X;
			float marginY = setArea.Y - menuArea.Y;
			menuArea.Y += setArea.H + marginY + marginY;
			menuArea.H -= setArea.H + marginY + marginY + marginY;
			menuArea.X += marginX;
			menuArea.W -= marginX + marginX;
			BackButtonBackground.a(in menuArea);
			const float spacingX = 20.0f;
			const float spacingY = 8.0f;
			// Each cell is an eighth of the inner width minus spacing: inner width 840 with
			// marginX 20 gives (840 - 40) / 8 - 20 = 80; height splits into quarters the same way.
			float cardWidth = (menuArea.W - marginX - marginX) / 8.0f - spacingX;
			float cardHeight = (menuArea.H - marginY - marginY) / 4.0f - spacingY;
			Button backButton;
			backButton = Card1Button;
			Button editButton;
			editButton = Card23EditButton;
			int column = 0;
			int row = 0;
			for (int i = 0; i < CardBackCount; i++) {
				Engine.Dimension area;
				area.X = column * (cardWidth + spacingX) + menuArea.X
						+ marginX + spacingX / 2.0f;
				area.Y = row * (cardHeight + spacingY) + menuArea.Y
						+ marginY + spacingY / 2.0f;
				area.W = cardWidth;
				area.H = cardHeight;
				if (backButton != null) {
					backButton.a(in area);
					backButton = backButton.GetNext();
				}
				// User slots also place the next edit button over the bottom-right third of the
				// card cell.
				if (i >= FirstUserCardBack) {
					area.X += area.W - cardWidth / 3.0f;
					area.Y += area.H - cardHeight / 3.0f;
					area.W = cardWidth / 3.0f;
					area.H = cardHeight / 3.0f;
					if (editButton != null) {
						editButton.a(in area);
						editButton = editButton.GetNext();
					}
				}
				// Wraps after 8 columns, so slot 8 starts row 1 and slot 22, the first user slot,
				// sits in row 2, column 6.
				if (++column >= 8) {
					column = 0;
					row++;
				}
			}
			BackButtonBackground.a(in menuArea);
			/* Adjust the position of the menu to deal with
			differing texture sizes. */
			float offset = DeckButton.aD() - SetButton.aG() - 18.0f;
			// Offset is DeckButton.aD() minus SetButton.aG() minus 18; when non-zero, every button
			// in the chain from DeckButton where n() holds has it subtracted through E(), except
			// those labelled EngineConstants.CoZ or Coz.
			if (DeckButton.n() && offset != 0.0f) {
				Button button;
				button = DeckButton;
				while (button != null) {
					if (button.n()) {
						if (StringUtil.A(button.Label, EngineConstants.CoZ) == false
								&& StringUtil.A(button.Label, EngineConstants.Coz) == false) {
							button.E(button.aD() - offset);
						}
					}
					button = button.GetNext();
				}
			}
		}
		/// <summary>
		/// Only logs on phone or tablet; callers ignore the returned value.
		/// </summary>
		public bool CheckDesktopOnly() {
			if (DeviceDetector.IsHybridPhoneOrTablet()) {
				Log2.LogStep("Should not be called.");
				return false;
			}
			return true;
		}
		public override void OnRedraw() {
			UpdateUnlockGlow();
			// Sequence: show the wait popup, wait for a frame, regenerate images, then clean up
			// and run the pending action; each stage takes one OnRedraw.
			if (pendingStep > 0) {
				if (pendingStep == 1) {
					/* Create a waiting popup. */
					if (window.aN() == false) {
						waitPopupShown = true;
						window.C((string)null, "Please wait...");
					}
					// Setting redrawDone false again means a frame reported before this stage does
					// not count; step 2 needs a later OnEvent.
					pendingStep++;
					redrawDone = false;
				} else if (pendingStep == 2) {
					// Waits here until OnEvent has seen InputEvent.Yc.
					if (redrawDone != null && redrawDone.Value) {
						/* Proceed. */
						pendingStep++;
					}
				} else if (pendingStep == 3) {
					/* Create card textures. */
					GenerateDeckImages();
					// redrawDone becomes null so OnEvent stops changing it until the next
					// StartPendingAction.
					pendingStep++;
					redrawDone = null;
				} else {
					// Clears the state and closes the popup only if step 1 opened it, then runs
					// the action once and drops it.
					pendingStep = 0;
					redrawDone = null;
					window.ap();
					if (waitPopupShown) {
						window.aS();
						waitPopupShown = false;
					}
					if (pendingAction != null) {
						pendingAction.Invoke();
						pendingAction = null;
					}
				}
			}
		}
		public override bool OnCommand(Button button,
				Button.ButtonSnapshot snapshot) {
			CardsCore.Cards cards;
			DeckManager decks;

			// Every control matched below reports the command as handled by returning true.
			cards = GetCards();
			if (cards == null) {
				return false;
			}
			decks = GetDecks();
			if (decks == null) {
				return false;
			}
			if (button == FourColsLockButton) {
				OnSaveDeckClicked();
				return true;
			} else if (button == FourColsLockInfoButton) {
				OnLockFourColsClicked();
				return true;
			} else if (button == SetButton) {
				ReflowDecks();
				return true;
			} else if (button == DeckButton) {
				RequestDeckSwitch();
				return true;
			} else if (button == NewButton) {
				OnNewDeckClicked();
				return true;
			} else if (button == EditButton) {
				OnConfirmDeckAction();
				return true;
			} else if (button == DeleteButton) {
				OnDeleteDeckClicked();
				return true;
			} else if (button == PrintButton) {
				OnShowNameDialog();
				return true;
			} else if (button == UploadButton) {
				OnSendToGeneratorClicked();
				return true;
			} else if (button == TexQualButton) {
				OnTexQualityChanged(snapshot);
				return true;
			} else if (button == TexQualInfoButton) {
				ShowTexQualityInfo();
				return true;
			} else if (button == MoreButton) {
				// MoreButton passes cards.ff on the deck panel (set 0) and cards.fg otherwise.
				if (decks.Options.DeckControlMenuCurrentSet == 0) {
					cards.A((uint)cards.ff);
				} else {
					cards.A((uint)cards.fg);
				}
				return true;
			}
			/* Look for the card back buttons. */
			Button cardButton;
			cardButton = Card1Button;
			// Phone or tablet scans twelve back buttons; no match only logs and falls through.
			if (DeviceDetector.IsHybridPhoneOrTablet()) {
				for (int i = 0; i < MobileCardCount; i++) {
					if (cardButton != null) {
						if (button == cardButton) {
							OnCardBackSelected(snapshot, i);
							return true;
						}
						cardButton = cardButton.GetNext();
					}
				}
				Log2.LogStep("Mobile code not present.");
			} else {
				for (int i = 0; i < CardBackCount; i++) {
					if (cardButton != null) {
						if (button == cardButton) {
							OnCardBackSelected(snapshot, i);
							return true;
						}
						cardButton = cardButton.GetNext();
					}
				}
				// Edit buttons 0 to 9 map to slots 22 to 31; the third edit button (i = 2) opens
				// slot 24.
				cardButton = Card23EditButton;
				for (int i = 0; i < 10; i++) {
					if (cardButton != null) {
						if (button == cardButton) {
							OnCardBackClicked(snapshot, i + FirstUserCardBack);
							return true;
						}
						cardButton = cardButton.GetNext();
					}
				}
			}
			if (MainWindow != null) {
				// MainWindow.F() is the finish control: it finishes editing, opens the next menu,
				// and prompts if the deck is locked.
				if (button == MainWindow.F()) {
					bool finished;
					FinishEditing(true, true, out finished);
					return true;
				}
			}
			// TryUnlock returns true whenever cards and decks exist, which is already checked
			// above, so an unlock click counts as handled; any other button yields false.
			return (MainWindow != null && button == GetUnlockButton() && TryUnlock());
		}

		public void RebuildCardList() {
			CardsCore.Cards cards;
			DeckManager decks;

			// Fills the deck list on desktop; the alignment, lock-icon handler and CE() calls at
			// the end run on every device.
			cards = GetCards();
			if (cards == null) {
				return;
			}
			decks = GetDecks();
			if (decks == null) {
				return;
			}
			if (DeviceDetector.IsHybridPhoneOrTablet() == false) {
				string[] names;
				names = new string[cards.o()];
				for (int i = 0; i < cards.o(); i++) {
					names[i] = cards.GetDeckName(i, null, true);
				}
				// Unless cards.k() holds, a name ending in " 1" with no matching " 2" loses the
				// suffix: "Belgian 1" becomes "Belgian" when no "Belgian 2" exists.
				if (cards.k() == false) {
					for (int i = 0; i < names.Length; i++) {
						if (names[i] != null && names[i].EndsWith(" 1")) {
							string secondName;
							secondName = names[i]
									.Substring(0,
									names[i]
									.Length - 1)
									+ "2";
							bool found;
							found = false;
							foreach (string name in names) {
								if (StringUtil.A(name, secondName)) {
									found = true;
									break;
								}
							}
							if (found == false) {
								names[i] = names[i]
										.Substring(
										0,
										names[i]
										.Length - 2);
							}
						}
					}
				}
				DeckButton.q();
				DeckButton.A(cards.o(), -1, names);
				for (short i = 0; i < cards.o(); i++) {
					// User decks get a separate colour pair in the list.
					if (cards.A(i)?.IsUserDeck() ?? false) {
						DeckButton.A(i,
								window.A((Engine.ColourRGBA)Engine.Colour.TeaGreen.b(0.4f),
								(Engine.ColourRGBA)Engine.Colour.GreenA2));
					}
				}
				// The list shows the current deck index, and selecting an entry writes the chosen
				// index back through decks.SetCurrentDeckIndex.
				DeckButton.SetValue<short>(decks.GetCurrentDeckIndex(),
						new Button.ButtonCallback(
						(Button button) => {
							decks.SetCurrentDeckIndex((short)button.by());
						}
						));
			}
			DeckButton.A(TextRenderer.HorizontalAlign.None);
			DeckButton.A(new Button.RenderHandler(DrawLockIcon), (object)null);
			DeckButton.CE();
		}
		public void RefreshControls() {
			if (DeviceDetector.IsHybridPhoneOrTablet()) {
				return;
			}
			CardsCore.Cards cards;
			DeckManager decks;

			cards = GetCards();
			if (cards == null) {
				return;
			}
			decks = GetDecks();
			if (decks == null) {
				return;
			}
			/* Show the correct menu. */
			if (DeckButton == null) {
				return;
			}
			Button button;
			button = DeckButton;
			// Each chain walk stops after its end button, so TexQualInfoButton must be reachable
			// from DeckButton and Card32EditButton from BackButtonBackground.
			while (button != TexQualInfoButton.GetNext()) {
				button.B(decks.Options.DeckControlMenuCurrentSet == 0);
				button = button.GetNext();
			}
			// The Unlock button stands in that chain: it stays shown only for a locked deck.
			if (decks.Options.DeckControlMenuCurrentSet == 0) {
				UpdateUnlockButton();
			}
			button = BackButtonBackground;
			while (button != Card32EditButton.GetNext()) {
				button.B(decks.Options.DeckControlMenuCurrentSet == 1);
				button = button.GetNext();
			}
			LoadButton?.at();
			if (showFourColsLock == false) {
				FourColsLockButton.at();
				FourColsLockInfoButton.at();
				FourColsLockLabel.at();
			}
			// When cards.e() holds or audio is unavailable, the create, edit, print, upload and
			// delete controls are hidden.
			if (cards.e() || DeviceDetector.CanUseAudio() == false) {
				if (NewButton != null) {
					NewButton.at();
				}
				if (EditButton != null) {
					EditButton.at();
				}
				if (PrintButton != null) {
					PrintButton.at();
				}
				if (UploadButton != null) {
					UploadButton.at();
				}
				if (DeleteButton != null) {
					DeleteButton.at();
				}
			}
			if (decks.Options.DeckControlMenuCurrentSet == 0) {
				CardsCore.Cards.DeckInfo deck;
				deck = cards.A(decks.GetCurrentDeckIndex());
				// New decks are allowed while cards.o(), the same count that sizes the deck name
				// list, is below 100; edit, delete and upload need a user deck.
				NewButton.A(cards.o() < 100);
				EditButton.A(deck?.IsUserDeck() ?? false);
				DeleteButton.A(deck?.IsUserDeck() ?? false);
				UploadButton.A(deck?.IsUserDeck() ?? false);
				// Reduced mode: DeckButton becomes 25 times bx() tall and MoreButton, 80 wide,
				// sits 10 below it on the right; the early return skips the hide below.
				if (cards.e() && DeckButton != null && MoreButton != null) {
					Engine.Dimension area;
					area = DeckButton.x();
					area.H = 25.0f * DeckButton.bx();
					DeckButton.a(in area);
					area.Y += area.H + 10.0f;
					area.X += area.W - 80.0f;
					area.W = 80.0f;
					MoreButton.a(in area);
					MoreButton.N();
					return;
				}
				if (MoreButton != null) {
					MoreButton.at();
				}
			} else {
				// Backs panel: the selector is moved first, then each slot gets its texture or is
				// hidden.
				AlignActiveBack();
				Button backButton = Card1Button;
				Button editButton = Card23EditButton;
				for (int i = 0; i < CardBackCount; i++) {
					// Loaded slots past the built-in count show "+" on the edit button when
					// current and "-" otherwise; an empty user slot shows "+".
					if (cardBacks[i] != null) {
						backButton.SetTexture(cardBacks[i], 0);
						backButton.N();
						if (i >= decks.GetCardBackCount()) {
							if (decks.Options.CurBackDesktop == i) {
								editButton.B("+");
							} else {
								editButton.B("-");
							}
						}
					} else {
						backButton.ClearPicture();
						backButton.at();
						if (i >= FirstUserCardBack) {
							editButton.B("+");
						}
					}
					// Reduced mode hides every slot past the built-in backs along with its edit
					// button.
					if (cards.e() && i >= decks.GetCardBackCount()) {
						backButton.ClearPicture();
						backButton.at();
						editButton.at();
					}
					backButton = backButton.GetNext();
					if (i >= FirstUserCardBack) {
						editButton = editButton.GetNext();
					}
				}
				// Walks GetCardBackCount steps to the first slot after the built-ins (with 20
				// built-ins, the 21st button) and puts MoreButton, 25 high and 80 wide, along its
				// bottom, 10 in from the left.
				if (cards.e()) {
					Button lastButton;
					Engine.Dimension area;
					float bottom;
					lastButton = Card1Button;
					for (int i = 0; i < decks.GetCardBackCount(); i++) {
						lastButton = lastButton.GetNext();
					}
					area = lastButton.x();
					bottom = area.Y + area.H;
					area.H = 25.0f;
					area.Y = bottom - area.H;
					area.X += 10.0f;
					area.W = 80.0f;
					MoreButton.a(in area);
					MoreButton.N();
				} else {
					MoreButton.at();
				}
			}
		}
		void AlignActiveBack() {
			DeckManager decks;

			// An out-of-range CurBackDesktop is reset to 0 and written back, then the selector
			// frame is moved onto that button; back 5 lands on the sixth button.
			decks = GetDecks();
			if (decks == null) {
				return;
			}
			short current;
			current = decks.Options.CurBackDesktop;
			if (current < 0 || current >= CardBackCount) {
				current = 0;
				decks.Options.CurBackDesktop = current;
			}
			Button button;
			button = Card1Button;
			for (int i = 0; i < current; i++) {
				button = button.GetNext();
			}
			Engine.Dimension area;
			area = button.x();
			CardSelectorBackground.a(in area);
		}
		public override void OnEvent(InputEvent e) {
			bool began;
			CardsCore.Cards cards;
			DeckManager decks;
			CardDeckLoader loader;
			Button slot;

			// Only InputEvent.Yc is handled, and it advances a waiting pending sequence before any
			// supplier check can return.
			if (e != InputEvent.Yc) {
				return;
			}
			if (redrawDone == false) {
				redrawDone = true;
			}
			cards = GetCards();
			if (cards == null) {
				return;
			}
			decks = GetDecks();
			if (decks == null) {
				return;
			}
			loader = GetCardLoader();
			if (loader == null) {
				return;
			}
			if (DeckSlot1 == null) {
				return;
			}
			// Phone or tablet draws the sample hand as live cards face up, then restores the
			// previous face direction.
			if (DeviceDetector.IsHybridPhoneOrTablet()) {
				sbyte faceDirection;
				faceDirection = cards.GetFaceDirection();
				cards.SetFaceUp();
				began = ScreenProfile.RenderState.G(true);
				cards.BeginDraw();
				slot = DeckSlot1;
				for (int i = 0; i < CardSlotCount; i++) {
					if (slot != null) {
						CardsCore.Card card;
						card = new CardsCore.Card();
						bool faceUp;
						faceUp = true;
						// Only slot 19, the last of the twenty, is drawn face down.
						if (i >= 19) {
							faceUp = false;
						}
						card.A(cards, faceUp
								, (CardsCore.Cards.Suit)cardSuits[i]
								, (CardsCore.Cards.Rank)cardRanks[i]
								, 0, 0.0f, 0.0f, 0.0f);
						Vector3 position, scale;
						position = new Vector3(0.0f, 0.0f, 0.0f);
						scale = new Vector3(1.0f, 1.0f, 1.0f);
						Engine.Dimension area;
						float halfWidth, halfHeight;
						area = slot.am();
						halfWidth = ScreenProfile.j().HalfWidth;
						halfHeight = ScreenProfile.j().HalfHeight;
						// Slot centres map into a -1 to 1 range with Y flipped: a centre at
						// halfWidth gives X 0. Scale is slot size over card size over half screen:
						// width 100, CardWidth 50 and halfWidth 400 give 0.005.
						position.X = area.CenterX / halfWidth - 1.0f;
						position.Y = -(area.CenterY / halfHeight - 1.0f);
						scale.X = area.W / loader.CardWidth / halfWidth;
						scale.Y = area.H / loader.CardHeight / halfHeight;
						card.A(position, null, scale);
						Engine.ColourRGBA? tint;
						tint = slot.BK();
						if (tint != null) {
							cards.ApplyColour(tint);
						}
						cards.DrawCard(null, -1, card);
						if (tint != null) {
							cards.ApplyColour((Engine.ColourRGBA?)null);
						}
						slot = slot.GetNext();
					}
				}
				cards.SetFaceDirection(faceDirection);
				cards.EndDraw();
				if (began) {
					ScreenProfile.RenderState.aL();
				}
			} else {
				/* Draw the fronts for that backs' window. */
				if (decks.Options.DeckControlMenuCurrentSet != 0) {
					return;
				}
				began = ScreenProfile.RenderState.f(true);
				cards.BeginDraw();
				slot = DeckSlot1;
				for (int i = 0; i < CardSlotCount; i++) {
					if (slot != null) {
						if (cardFronts[i] != null) {
							Engine.Dimension area;
							Engine.Dimension inner;
							Engine.ColourRGBA? tint;
							area = slot.am();
							// Each front is drawn inset 2 from its slot, with the slot's tint
							// applied and cleared around the draw.
							inner = DimensionExtensions.Deflate(in area, 2.0f);
							tint = slot.BK();
							if (tint != null) {
								cardFronts[i].A(tint.Value);
							}
							cardFronts[i].B(in inner);
							cardFronts[i].H();
							if (tint != null) {
								cardFronts[i].A((Engine.ColourRGBA?)null);
							}
						}
						slot = slot.GetNext();
					}
				}
				cards.EndDraw();
				if (began) {
					ScreenProfile.RenderState.aL();
				}
			}
		}
		/// <summary>
		/// Locked entries get the icon: 16 times SN wide, 10 shorter than the row, 2 from the right
		/// edge and centred vertically; on a row at X 0 and W 200 with SN 1 it starts at X 182.
		/// Alpha is 0.4 times the tint alpha, or 0.4 with no tint.
		/// </summary>
		void DrawLockIcon(Button button, in Engine.Dimension area,
				Renderer.State state,
				Engine.ColourRGBA? tint, int index, object data) {
			if (GetCards() == null) {
				return;
			}
			if (IsDeckUnlocked((short)index)) {
				return;
			}
			Engine.Size iconSize;
			Engine.Dimension iconArea;
			iconSize = new Engine.Size(16.0f * ScreenProfile.ScreenMetrics.SN, area.H - 10.0f);
			iconArea = new Engine.Dimension(area.X + area.W - iconSize.W - 2.0f,
					area.CenterY - iconSize.H / 2.0f, iconSize.W,
					iconSize.H);
			LockOverlay.A(ScreenProfile, iconArea, 0.4f
					* (tint != null
					? tint.Value.A
					: 1.0f));
		}
		/// <summary>
		/// Only an existing deck that is not temporary counts as locked; missing suppliers or an
		/// unknown index count as unlocked. A null index means the current deck.
		/// </summary>
		bool IsDeckUnlocked(short? index) {
			CardsCore.Cards cards;

			cards = GetCards();
			if (cards == null) {
				return true;
			}
			if (GetDecks() == null) {
				return true;
			}
			short deckIndex;
			if (index != null) {
				deckIndex = index.Value;
			} else {
				deckIndex = GetCurrentDeckIndex();
			}
			CardsCore.Cards.DeckInfo deck;
			deck = cards.A(deckIndex);
			if (deck != null && deck.IsTemporary() == false) {
				return false;
			}
			return true;
		}
		/// <summary>
		/// Falls back to deck 0 when decks are missing.
		/// </summary>
		short GetCurrentDeckIndex() {
			DeckManager decks;

			decks = GetDecks();
			if (decks == null) {
				return 0;
			}
			return decks.GetCurrentDeckIndex();
		}
		/// <summary>
		/// Refreshes the controls, then on desktop or with hybrid off re-lays out the menu, side
		/// panels and selector.
		/// </summary>
		public void ReflowDecks() {
			RefreshControls();
			UpdateUnlockButton();
			if (DeviceDetector.IsHybridDesktopOrOff()) {
				AlignDesktopMenu();
				BackgroundPanel.at();
				SetButton.at();
				UnlockButton.d(DeckButton.ae());
				menuActions?.A(false)?.A(true);
				BackgroundPanel.AlignRightEdge();
				BackgroundPanel.N();
				SetButton.AlignRightEdge();
				SetButton.N();
				AlignActiveBack();
			}
			UpdatePrevButton();
		}
		public void OnTexQualityChanged(Button.ButtonSnapshot snapshot) {
			// Kind 0 snapshots are ignored, and so is a selection equal to the stored quality.
			if (snapshot.Kind == 0) {
				return;
			}
			CardsCore.Cards cards;
			ResolutionSettings resolution;

			cards = GetCards();
			if (cards == null) {
				return;
			}
			resolution = GetResolution();
			if (resolution == null) {
				return;
			}
			if (resolution.aWd.CardTexQuality == TexQualButton.GetSelectedSByte()) {
				return;
			}
			// The new quality is stored at once; the deferred sequence regenerates images with no
			// follow-up action.
			resolution.aWd.CardTexQuality = TexQualButton.GetSelectedSByte();
			if (DeviceDetector.IsHybridPhoneOrTablet() == false) {
				cards.MarkComplete();
			}
			StartPendingAction(null);
		}
		public void ShowTexQualityInfo() {
			window.A(Localization.D("Decks_TexQualText"), Localization.D("Decks_TexQualMessage"));
		}
		public void RequestDeckSwitch() {
			CardsCore.Cards cards;
			DeckManager decks;

			cards = GetCards();
			if (cards == null) {
				return;
			}
			decks = GetDecks();
			if (decks == null) {
				return;
			}
			if (GetCardLoader() == null) {
				return;
			}
			// Passes the localized please-wait text to window.c before the deferred regeneration
			// begins.
			window.c((string)null, Localization.D("Decks_PleaseWait")?.Value);
			CardsCore.Cards.DeckInfo deck;
			deck = cards.b(decks.Options.CurDeckNameDesktop);
			// For a user deck on desktop, the name is saved so the follow-up can detect a change;
			// if the current name differs after regeneration, the error dialog routes its answer
			// to OnRenameResult.
			if (DeviceDetector.IsHybridDesktopOrOff() && deck?.IsUserDeck() == true) {
				/* Save the deck name so we can check again later. */
				pendingDeckName = decks.Options.CurDeckNameDesktop;
				StartPendingAction(
						() => {
							if (StringUtil.A(decks.Options.CurDeckNameDesktop,
									pendingDeckName) == false) {
								window.b((string)null,
										Localization.D("Decks_ErrorLoadingDeckDelete")?.Value,
										new WindowManager.DialogCallback(OnRenameResult));
								return;
							}
							RefreshControls();
							UpdateUnlockButton();
						});
				return;
			}
			StartPendingAction(
					() => {
						RefreshControls();
						UpdateUnlockButton();
					});
		}
		void UpdateUnlockButton() {
			// Unlock button is passed true for a locked deck.
			UnlockButton?.B(IsDeckUnlocked(null) == false);
		}
		Button GetUnlockButton() {
			return UnlockButton;
		}
		/// <summary>
		/// Called on every OnRedraw; glows only while the unlock button's n() holds.
		/// </summary>
		void UpdateUnlockGlow() {
			Button button;
			button = GetUnlockButton();
			if (button == null) {
				return;
			}
			if (button.n() == false) {
				return;
			}
			if (unlockGlow == null) {
				unlockGlow = new TimeUtil.GlowEffect(ScreenProfile, true);
			}
			button.n(unlockGlow.A());
		}
		void OnUnlockPromptClosed(WindowManager.DialogResult result) {
			// A default dialog result closes the prompt without an unlock attempt.
			if (result == default(WindowManager.DialogResult)) {
				return;
			}
			TryUnlock();
		}
		bool TryUnlock() {
			CardsCore.Cards cards;
			DeckManager decks;
			cards = GetCards();
			if (cards == null) {
				return false;
			}
			decks = GetDecks();
			if (decks == null) {
				return false;
			}

			CardsCore.Cards.DeckInfo deck;
			deck = cards.A(decks.GetCurrentDeckIndex());
			// Only a locked deck goes further: when cards.k() holds and cards.L() is false the aWj
			// action opens with DlcPack; when L() is true an already-owned dialog appears whose
			// confirm opens the same action.
			if (deck != null && deck.IsTemporary() == false) {
				if (cards.k()) {
					if (cards.L() == false) {
						window.A(ActionIds.aWj, (object)CardsCore.Cards.DlcPack);
					} else {
						Log2.LogStep("The pack has already been activated.");
						window.a(Localization.B("Common_ButtonContinue", "Continue", false)?.Value, (string)null);
						window.B((string)null,
								Localization.B("Upgrades_YourAlreadyOwnThisItem",
								"You already own this item", false)?.Value,
								new WindowManager.DialogCallback(OnAlreadyOwnedClosed));
					}
				} else {
					Log2.LogNoteH(null);
				}
				UpdateUnlockButton();
			} else {
				Log2.LogNoteH(null);
			}
			return true;
		}
		public void OnRenameResult(WindowManager.DialogResult result) {
			// Any answer but BSO rebuilds the list; BSO makes the saved name current again and
			// runs the delete-confirm path with BSO.
			if (result != WindowManager.DialogResult.BSO) {
				RebuildCardList();
				RefreshControls();
				return;
			}
			DeckManager decks;

			decks = GetDecks();
			if (decks == null) {
				return;
			}
			decks.Options.CurDeckNameDesktop = pendingDeckName;
			OnDeleteConfirmed(WindowManager.DialogResult.BSO);
		}
		public void OnSaveDeckClicked() {
			// Phone or tablet takes the deck-switch path instead.
			if (DeviceDetector.IsHybridPhoneOrTablet()) {
				RequestDeckSwitch();
				return;
			}
			CardsCore.Cards cards;
			CardDeckLoader loader;

			cards = GetCards();
			if (cards == null) {
				return;
			}
			loader = GetCardLoader();
			if (loader == null) {
				return;
			}
			// Nothing happens when the loader's status equals cards.P(); otherwise the deck is
			// regenerated, faces reloaded and the view rebuilt.
			if (loader.RunStatusCallback() == cards.P()) {
				return;
			}
			window.c((string)null, Localization.D("Decks_PleaseWait")?.Value);
			loader.GenerateDeck(false, 0, true);
			loader.LoadCardFaces2(-1);
			LoadDeckView();
			window.ap();
		}
		public void OnLockFourColsClicked() {
			// Nothing is shown when StringUtil.A holds for the message; active hybrid phones pass
			// 0.8 to window.A before the dialog.
			if (StringUtil.A(fourColsLockMessage)) {
				Log2.LogNoteR(null);
				return;
			}
			if (DeviceDetector.IsHybridPhoneActive()) {
				window.A((float?)0.8f);
			}
			window.B(Localization.D("Decks_Lock4ColsText")?.Value, fourColsLockMessage);
		}
		public void OnNewDeckClicked() {
			if (DeviceDetector.IsHybridPhoneOrTablet() || DeviceDetector.CanUseAudio() == false) {
				Log2.LogStep("Should not be called.");
				return;
			}
			// Dialog edits this holder, and OnNewDeckNameEntered reads the name from it, trimmed
			// of spaces and tabs.
			newDeckName = new Engine.StringHolder("");
			window.A(Localization.D("Decks_CreateNewDeck")?.Value,
					Localization.D("Decks_EnterNameForNewDeck")?.Value, newDeckName,
					new WindowManager.DialogCallback(OnNewDeckDialogClosed), null,
					(WindowManager.DialogCancelHandler)null, null, null);
		}
		public void OnNewDeckNameEntered(WindowManager.DialogResult result, string text) {
			if (result != WindowManager.DialogResult.BSO) {
				return;
			}
			CardsCore.Cards cards;
			DeckManager decks;
			ResolutionSettings resolution;
			string name;
			sbyte installed;

			cards = GetCards();
			if (cards == null) {
				return;
			}
			decks = GetDecks();
			if (decks == null) {
				return;
			}
			resolution = GetResolution();
			if (resolution == null) {
				return;
			}
			name = null;
			if (newDeckName?.Value != null) {
				name = newDeckName.Value.Trim(' ', '\t');
			}
			if (name == null || StringUtil.A(name)) {
				window.A((LocalizedText)null, Localization.D("Decks_InvalidNewDeckName"));
				return;
			}
			// InstallDeck: -1 means the name exists, below -1 the folder could not be made, 0
			// creating it failed; any positive value goes on.
			installed = decks.InstallDeck(name, null);
			if (installed == -1) {
				window.A((LocalizedText)null, Localization.D("Decks_ErrorNameAlreadyExists"));
				return;
			}
			if (installed < -1) {
				window.A(Localization.B("Common_Error", "Error", false),
						Localization.D("Decks_ErrorCantCreateDirSeeLog"));
				return;
			}
			if (installed == 0) {
				window.A((LocalizedText)null, Localization.D("Decks_ErrorCreatingNewDeckDirSeeLog"));
				return;
			}
			decks.SaveSettings();
			string previousName;
			previousName = decks.Options.CurDeckNameDesktop;
			// Switches to the new name tentatively; if the current index does not then resolve to
			// a user deck, the previous name is restored.
			decks.Options.CurDeckNameDesktop = newDeckName.Value;
			if (cards.A(decks.GetCurrentDeckIndex())?.IsUserDeck() ?? false) {
				decks.ApplyDeck(0, true, resolution.aWd.CardTexQuality, window);
				UnloadCards();
				CheckDesktopOnly();
				window.A(DeckIds.aUu, (object)null);
			} else {
				decks.Options.CurDeckNameDesktop = previousName;
			}
		}
		public void OnConfirmDeckAction() {
			if (DeviceDetector.IsHybridPhoneOrTablet()) {
				Log2.LogStep("Should not be called.");
				return;
			}
			DeckManager decks;
			ResolutionSettings resolution;
			if (GetCards() == null) {
				return;
			}
			decks = GetDecks();
			if (decks == null) {
				return;
			}
			resolution = GetResolution();
			if (resolution == null) {
				return;
			}
			// Applies the current deck, drops textures and opens DeckIds.aUu.
			decks.ApplyDeck(0, true, resolution.aWd.CardTexQuality, window);
			UnloadCards();
			CheckDesktopOnly();
			window.A(DeckIds.aUu, (object)null);
		}
		public void OnDeleteDeckClicked() {
			if (DeviceDetector.IsHybridPhoneOrTablet()) {
				Log2.LogStep("Should not be called.");
				return;
			}
			CardsCore.Cards cards;
			DeckManager decks;
			cards = GetCards();
			if (cards == null) {
				return;
			}
			decks = GetDecks();
			if (decks == null) {
				return;
			}
			// Settings are saved before the user-deck check, so they are written even when no
			// dialog follows.
			decks.SaveSettings();
			if (cards.A(decks.GetCurrentDeckIndex())?.IsUserDeck() != true) {
				return;
			}
			window.B(Localization.D("Decks_DeleteDeck")?.Value,
					Localization.D("Decks_DeleteDeckMessage")?.Value,
					new WindowManager.DialogCallback(OnDeleteConfirmed));
		}
		void OnDeleteConfirmed(WindowManager.DialogResult result) {
			DeckManager decks;
			ResolutionSettings resolution;

			decks = GetDecks();
			if (decks == null) {
				return;
			}
			resolution = GetResolution();
			if (resolution == null) {
				return;
			}
			// Suppliers are checked before the result, so a missing one ends even a confirmed
			// delete.
			if (result != WindowManager.DialogResult.BSO) {
				return;
			}
			string deckName;
			// Textures are dropped before LoadDeckView so the view rebuilds from the applied deck.
			decks.ValidateUserDeck(out deckName);
			decks.ApplyDeck(0, true, resolution.aWd.CardTexQuality, window);
			UnloadCards();
			LoadDeckView();
			RebuildCardList();
			RefreshControls();
		}
		public void OnCardBackSelected(Button.ButtonSnapshot snapshot, int index) {
			CardsCore.Cards cards;
			DeckManager decks;
			ResolutionSettings resolution;

			cards = GetCards();
			if (cards == null) {
				return;
			}
			decks = GetDecks();
			if (decks == null) {
				return;
			}
			resolution = GetResolution();
			if (resolution == null) {
				return;
			}
			if (DeviceDetector.IsHybridPhoneOrTablet()) {
				Log2.LogStep("Mobile code not present.");
				return;
			}
			// Reselecting the current back does nothing.
			if (index == decks.Options.CurBackDesktop) {
				return;
			}
			short previousBack;
			previousBack = decks.Options.CurBackDesktop;
			/* Try to load the card back. */
			if (previousBack < 0) {
				// With no previous back (SetCardBackImage sets -1), the new index is also the
				// fallback, so a failed load keeps it selected.
				previousBack = (short)index;
			}
			decks.Options.CurBackDesktop = (short)index;
			decks.ApplyCardBacks(false);
			// Elements 0, 1, 8 and 10 and both B(0, 0) and B(0, -1) must succeed; any failure
			// restores the previous back, and every one after the first also calls cards.aA().
			if (cards.LoadElement(0) == false) {
				decks.Options.CurBackDesktop = previousBack;
				return;
			}
			if (cards.LoadElement(1) == false) {
				decks.Options.CurBackDesktop = previousBack;
				cards.aA();
				return;
			}
			if (cards.LoadElement(8) == false) {
				decks.Options.CurBackDesktop = previousBack;
				cards.aA();
				return;
			}
			if (cards.LoadElement(10) == false) {
				decks.Options.CurBackDesktop = previousBack;
				cards.aA();
				return;
			}
			if (cards.B(0, 0) == false) {
				decks.Options.CurBackDesktop = previousBack;
				cards.aA();
				return;
			}
			if (cards.B(0, -1) == false) {
				decks.Options.CurBackDesktop = previousBack;
				cards.aA();
				return;
			}
			cards.aA();
			if (snapshot != null) { /* Mouse pressed. */
				// ApplyDeck gets mode 2 and a flag set only when a snapshot is present, then the
				// card images are regenerated and the panel refreshed.
				decks.ApplyDeck(2, true, resolution.aWd.CardTexQuality, window);
			} else {
				decks.ApplyDeck(2, false, resolution.aWd.CardTexQuality, window);
			}
			cards.GenerateCardImages();
			RefreshControls();
		}
		public void OnCardBackClicked(Button.ButtonSnapshot snapshot, int index) {
			DeckManager decks;
			decks = GetDecks();
			if (decks == null) {
				return;
			}
			// Pressing the edit button of a loaded, non-current user back clears its stored path
			// and reloads the slot, which LoadCardBack empties first.
			if (cardBacks[index] != null && index != decks.Options.CurBackDesktop) {
				decks.Options.UserCardBacksDesktop[index - FirstUserCardBack] = null;
				LoadCardBack(index);
				RefreshControls();
				return;
			}
			cardEditNum = index;
			CheckDesktopOnly();
			bool cancelled;
			string file;
			// The chosen slot is recorded before the chooser opens, filtered to the Texture.rn
			// types; only a result passing StringUtil.a goes on.
			file = MacSystemServices.ChooseFileOfTypes(ScreenProfile, out cancelled, null,
					"Select an image for the back of the card:", Texture.rn);
			if (StringUtil.a(file)) {
				SetCardBackImage(file);
			}
		}
		public void SetCardBackImage(string file) {
			DeckManager decks;
			decks = GetDecks();
			if (decks == null) {
				return;
			}
			// The slot must lie in the user range (at least GetCardBackCount and below 32) and the
			// path at least 4 characters.
			if (cardEditNum < decks.GetCardBackCount() || cardEditNum >= CardBackCount
					|| StringUtil.A(file) || file.Length < 4) {
				return;
			}
			int userIndex;
			userIndex = cardEditNum - FirstUserCardBack;
			decks.Options.UserCardBacksDesktop[userIndex] = FontPathResolver.B(file, false);
			if (cardEditNum < decks.GetCardBackCount() || cardEditNum >= CardBackCount) {
				Log2.LogStep("Invalid _cardEditNum " + cardEditNum + ".");
				return;
			}
			if (LoadCardBack(cardEditNum) == false) {
				// A failed load stores an empty string instead of the rejected path.
				decks.Options.UserCardBacksDesktop[cardEditNum - FirstUserCardBack] = "";
				return;
			}
			// -1 makes sure OnCardBackSelected does not take the early return for an unchanged
			// back.
			decks.Options.CurBackDesktop = -1;
			OnCardBackSelected(null, cardEditNum);
		}
		public void OnShowNameDialog() {
			if (DeviceDetector.IsHybridPhoneOrTablet()) {
				Log2.LogStep("Should not be called.");
				return;
			}
			CheckDesktopOnly();
			// Opens DeckIds.aUV on desktop.
			window.A(DeckIds.aUV, (object)null);
		}
		public void OnSendToGeneratorClicked() {
			if (DeviceDetector.IsHybridPhoneOrTablet()) {
				Log2.LogStep("Should not be called.");
				return;
			}
			CardsCore.Cards cards;
			cards = GetCards();
			if (cards == null) {
				return;
			}
			CheckDesktopOnly();
			// At least one of the five DeckSettingsData fields must equal 1; otherwise a message
			// is shown and the aUv screen is not opened.
			if (cards.DeckSettingsData.BCC != 1 && cards.DeckSettingsData.Bbz != 1
					&& cards.DeckSettingsData.BbY != 1
					&& cards.DeckSettingsData.Bby != 1 && cards.DeckSettingsData.BbZ != 1) {
				window.A(Localization.D("DeckGen_SendDeckToGG"), Localization.D("DeckGen_SendDeckNeedImages"));
				return;
			}
			window.A(DeckIds.aUv, (object)null);
		}
		public void TryFinishEditing(bool promptIfLocked, out bool finished) {
			// Never opens the next menu; only the lock prompt is optional.
			FinishEditing(false, promptIfLocked, out finished);
		}
		public void FinishEditing(bool openNext, bool promptIfLocked, out bool finished) {
			// finished is false only when a lock prompt is shown; every other path reports true.
			finished = true;
			/* Apply changes to the selected deck. */
			DeckManager decks;
			decks = GetDecks();
			if (decks == null) {
				return;
			}
			ResolutionSettings resolution;
			resolution = GetResolution();
			if (resolution == null) {
				return;
			}
			CardsCore.Cards cards;
			cards = GetCards();
			if (IsDeckUnlocked(null) == false) {
				if (promptIfLocked) {
					window.a(Localization.D("Decks_Unlock")?.Value, Localization.D("Popup_Cancel")?.Value);
					window.B((string)null, Localization.D("Decks_DeckLocked")?.Value,
							new WindowManager.DialogCallback(OnUnlockPromptClosed));
					finished = false;
					return;
				}
				// Leaving on a locked deck without a prompt reverts to LastSelectedDeckName when
				// that deck exists and is temporary, otherwise to "Belgian 1", and regenerates the
				// images.
				if (LastSelectedDeckName != null
						&& StringUtil.A(decks.Options.CurDeckNameDesktop, LastSelectedDeckName)
						== false) {
					string deckName;
					CardsCore.Cards.DeckInfo lastDeck;
					deckName = null;
					lastDeck = cards.b(LastSelectedDeckName);
					if (lastDeck != null) {
						if (lastDeck.IsTemporary()) {
							deckName = LastSelectedDeckName;
						}
					}
					if (deckName == null) {
						deckName = "Belgian 1";
					}
					decks.Options.CurDeckNameDesktop = deckName;
					GenerateDeckImages();
				}
			}
			// Applying the deck before dropping textures leaves the deck and back data ready for
			// the next load.
			decks.RefreshDeckIfNeeded();
			/* Update the deck cards and back cards so we have the correct
			data the next time we load. */
			decks.ApplyDeck(0, true, resolution.aWd.CardTexQuality, window);
			UnloadCards();
			if (DeviceDetector.IsHybridPhoneOrTablet() == false) {
				CheckDesktopOnly();
			}
			// The next menu opens only when this screen was reached from the in-game options
			// route.
			if (openNext && IsDecksFromGameActive()) {
				menuActions.A(false).f();
			} else {
				if (openNext) {
					Log2.LogNoteH(null);
				}
			}
		}
		/// <summary>
		/// Forwards to OnCloseClicked.
		/// </summary>
		public void r() => OnCloseClicked();
		public void OnCloseClicked() {
			// Desktop refuses to close while saveGameState is below zero; the finish never prompts
			// or opens the next menu.
			if (DeviceDetector.IsHybridPhoneOrTablet() == false && saveGameState < 0) {
				Log2.LogStep("Save game state not set.");
				return;
			}
			bool finished;
			FinishEditing(false, false, out finished);
		}
		void OnAlreadyOwnedClosed(WindowManager.DialogResult result) {
			// Only BSO reopens the aWj action with DlcPack.
			if (result == WindowManager.DialogResult.BSO) {
				window.A(ActionIds.aWj, (object)CardsCore.Cards.DlcPack);
			}
		}
		void OnNewDeckDialogClosed(WindowManager.DialogResult result) {
			// Passes null text; the handler reads the typed name from newDeckName.
			OnNewDeckNameEntered(result, null);
		}

		/// <summary>
		/// Signature for the follow-up that OnRedraw runs at the end of a pending sequence.
		/// </summary>
		delegate void PendingAction();
	}
}
