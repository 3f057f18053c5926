/*
 * Drives an editor screen for generating a user card deck. It takes card, deck, loader and
 * resolution objects from the constructor's suppliers and launch manager, builds seven pages of
 * controls whose commands all route back into one OnCommand dispatcher, and binds each list,
 * slider and colour picker to a field of cards.RenderSettings or cards.DeckSettingsData. The
 * current edit set, stored in decks.Options.DeckGenControlCurrentEditSet and meant to be one of
 * nine (0 to 8), decides which controls are shown, which sample card images are loaded from the
 * deck folder and which element file is watched on disk. Edits flow through ApplyCardSelection,
 * which rebuilds the sample cards and marks the deck changed, then through the Refresh methods
 * that redraw controls and thumbnails. OnRedraw polls the edited file for a new timestamp and also
 * steps a four-stage close sequence that saves against the snapshot taken in OnData, applies the
 * generated deck and leaves the screen.
 */
using System;

using App.Cameras;
using App.Core;
using App.Menus;
using App.Widgets;
using CardsCore;
using Utilities;

namespace Screens
{
	/// <summary>
	/// The nested page classes below exist only to forward their button commands to this class, so
	/// one dispatcher sees every control on every page.
	/// </summary>
	public class DeckGenScreen : App.Boards.DeckGenLayout
	{
		/// <summary>
		/// Number of edit sets, indexes 0 to 8. It sizes imageRows and cardCodeSets, and every
		/// per-set table in the static constructor must have this many entries.
		/// </summary>
		private const int EditSetCount = 9;
		/// <summary>
		/// Texture slots per edit set. It must be at least the largest entry of imageCounts, which
		/// is 13 for set 4, or LoadImages would index past the end of a row.
		/// </summary>
		private const int MaxImagesPerSet = 13;
		/// <summary>
		/// Cap on the visible rows of the picker lists set up in OnData: a catalogue of 25 entries
		/// shows 18 rows, and one of 5 shows all 5.
		/// </summary>
		private const int MaxVisibleListItems = 18;

		/// <summary>
		/// Optional hook tried at the end of the close sequence. Returning true means it handled
		/// the exit, and the default window navigation is skipped.
		/// </summary>
		public delegate bool FallbackHandler();

		/// <summary>
		/// One row of textures per edit set, allocated in the constructor and filled from the deck
		/// folder by LoadImages.
		/// </summary>
		private class ImageRow
		{
			public Texture[] Images;
		}

		/// <summary>
		/// Card codes for one edit set. Each code is two characters, a rank from 2-9, t, j, q, k or
		/// a, then a suit letter h, s, d or c. The same code is also the image file name.
		/// </summary>
		public class CardCodeSet
		{
			public string[] CardCodes;
		}

		/// <summary>
		/// Page wrapper whose only added behaviour is sending its commands to the owning screen.
		/// The other page wrappers below repeat this pattern for their own page types.
		/// </summary>
		private class MainPipsControls : App.Boards.DeckGenPipsPage
		{
			private DeckGenScreen owner;

			/// <summary>
			/// The base constructor gets null as its first argument. The stored owner is what links
			/// the page back to this screen.
			/// </summary>
			public MainPipsControls(ScreenHost host, DeckGenScreen screen) : base(null, host)
			{
				owner = screen;
			}

			/// <summary>
			/// Returns the owner's answer, so false still means the command was not handled.
			/// </summary>
			public override bool OnCommand(Button control, Button.ButtonSnapshot snapshot)
			{
				return owner.OnCommand(control, snapshot);
			}
		}

		private class ShapeControls : App.Boards.DeckGenShapePage
		{
			private DeckGenScreen owner;

			public ShapeControls(ScreenHost host, DeckGenScreen screen) : base(null, host)
			{
				owner = screen;
			}

			public override bool OnCommand(Button control, Button.ButtonSnapshot snapshot)
			{
				return owner.OnCommand(control, snapshot);
			}
		}

		private class BaseControls : App.Boards.DeckGenBasePage
		{
			private DeckGenScreen owner;

			public BaseControls(ScreenHost host, DeckGenScreen screen) : base(null, host)
			{
				owner = screen;
			}

			public override bool OnCommand(Button control, Button.ButtonSnapshot snapshot)
			{
				return owner.OnCommand(control, snapshot);
			}
		}

		private class SuitsControls : App.Boards.DeckGenSuitsPage
		{
			private DeckGenScreen owner;

			public SuitsControls(ScreenHost host, DeckGenScreen screen) : base(null, host)
			{
				owner = screen;
			}

			public override bool OnCommand(Button control, Button.ButtonSnapshot snapshot)
			{
				return owner.OnCommand(control, snapshot);
			}
		}

		private class RanksControls : App.Boards.DeckGenRanksPage
		{
			private DeckGenScreen owner;

			public RanksControls(ScreenHost host, DeckGenScreen screen) : base(null, host)
			{
				owner = screen;
			}

			public override bool OnCommand(Button control, Button.ButtonSnapshot snapshot)
			{
				return owner.OnCommand(control, snapshot);
			}
		}

		/// <summary>
		/// Derives from App.Boards.DeckGenScreen rather than from a page type, but forwards
		/// commands in the same way.
		/// </summary>
		private class AcesControls : App.Boards.DeckGenScreen
		{
			private DeckGenScreen owner;

			public AcesControls(ScreenHost host, DeckGenScreen screen) : base(null, host)
			{
				owner = screen;
			}

			public override bool OnCommand(Button control, Button.ButtonSnapshot snapshot)
			{
				return owner.OnCommand(control, snapshot);
			}
		}

		private class CourtControls : App.Boards.DeckGenCourtPage
		{
			private DeckGenScreen owner;

			public CourtControls(ScreenHost host, DeckGenScreen screen) : base(null, host)
			{
				owner = screen;
			}

			public override bool OnCommand(Button control, Button.ButtonSnapshot snapshot)
			{
				return owner.OnCommand(control, snapshot);
			}
		}

		/// <summary>
		/// One instance of each page. They are created in the constructor and bound to card data in
		/// OnData.
		/// </summary>
		private MainPipsControls mainPipsControls;
		private ShapeControls shapeControls;
		private BaseControls baseControls;
		private SuitsControls suitsControls;
		private RanksControls ranksControls;
		private AcesControls acesControls;
		private CourtControls courtControls;

		/// <summary>
		/// Dependencies passed to the constructor. Each Get method below checks for null before
		/// using them.
		/// </summary>
		private LaunchManager launchManager;
		private ActionIds actionIds;
		private DeckIds.CardsSupplier cardsSupplier;
		private DeckIds.DecksSupplier decksSupplier;
		private DeckIds.LoadCardsSupplier loadCardsSupplier;
		private FallbackHandler fallbackHandler;

		/// <summary>
		/// Working objects fetched at the start of each OnData. Most other methods use them without
		/// checking, so OnData must have filled them first.
		/// </summary>
		private CardsCore.Cards cards;
		private DeckManager decks;
		private CardDeckLoader cardLoader;
		private ResolutionSettings resolution;
		/// <summary>
		/// Timestamp of the edited element file at the last check. It is null when no time was
		/// read, and CheckFileChanged compares against it.
		/// </summary>
		private DateTime? lastFileTime;

		/// <summary>
		/// A negative value means not set. OnSaveRequested refuses to close while it stays
		/// negative, and the constructor starts it at -1.
		/// </summary>
		private sbyte saveGameState;
		/// <summary>
		/// Passed by ref to TimeUtil.A in OnRedraw, which decides on it whether the file poll runs.
		/// </summary>
		private double nextCheckTime;
		/// <summary>
		/// Set by ApplyCardSelection. It tells OnEditSetSelected, the close sequence and
		/// ApplyGeneratedDeck whether generated output still has to be applied.
		/// </summary>
		private bool deckChanged;

		/// <summary>
		/// Baseline of the two settings blocks. It is taken in OnData and again after each save,
		/// and HasUnsavedChanges compares the live values against it.
		/// </summary>
		private CardsCore.Cards.CardFaceStyle savedStyle;
		private CardsCore.Cards.CardLayout savedLayout;
		private Texture previewTexture;

		/// <summary>
		/// imageRows holds per-instance textures. imageCounts and cardCodeSets are static tables,
		/// filled once by the static constructor and shared by every instance.
		/// </summary>
		private ImageRow[] imageRows;
		private static int[] imageCounts;
		private static CardCodeSet[] cardCodeSets;

		/// <summary>
		/// State of the close sequence run from OnRedraw: closeStep 0 is idle and 1 to 4 are
		/// stages. OnEvent clears waitingForRedraw, which lets stage 2 advance.
		/// </summary>
		private int closeStep;
		private bool closeSave;
		private bool closeLeave;
		private bool waitingForRedraw;

		/// <summary>
		/// Stores the dependencies and builds every page. It also allocates all 9 by 13 textures
		/// plus the preview up front, so later loads and clears never meet a null slot. Card data
		/// is not touched until OnData.
		/// </summary>
		public DeckGenScreen(ScreenHost host, LaunchManager launchManager, ActionIds actionIds, DeckIds.CardsSupplier cardsSupplier, DeckIds.DecksSupplier decksSupplier, DeckIds.LoadCardsSupplier loadCardsSupplier, FallbackHandler fallbackHandler) : base(host)
		{
			this.launchManager = launchManager;
			this.actionIds = actionIds;
			this.cardsSupplier = cardsSupplier;
			this.decksSupplier = decksSupplier;
			this.loadCardsSupplier = loadCardsSupplier;
			this.fallbackHandler = fallbackHandler;

			this.mainPipsControls = new MainPipsControls(host, this);
			this.shapeControls = new ShapeControls(host, this);
			this.baseControls = new BaseControls(host, this);
			this.suitsControls = new SuitsControls(host, this);
			this.ranksControls = new RanksControls(host, this);
			this.acesControls = new AcesControls(host, this);
			this.courtControls = new CourtControls(host, this);

			// No file time has been read yet, and no save state is set, so OnSaveRequested logs
			// and returns until something sets it.
			this.lastFileTime = null;
			this.saveGameState = -1;

			// Starting values: no pending changes, and the poll tracker at zero.
			this.nextCheckTime = 0;
			this.deckChanged = false;
			this.imageRows = new ImageRow[EditSetCount];
			for (int i = 0; i < EditSetCount; i++)
			{
				this.imageRows[i] = new ImageRow();
				this.imageRows[i].Images = new Texture[MaxImagesPerSet];
				for (int j = 0; j < MaxImagesPerSet; j++)
				{
					this.imageRows[i].Images[j] = new Texture(base.bZK, null, false);
				}
			}
			this.previewTexture = new Texture(this.bZK, null, false);
		}

		/// <summary>
		/// Returns the supplied cards or null. A missing supplier is logged through LogNoteR, and a
		/// supplier returning null is logged as a step. GetDecks and GetCardLoader below follow the
		/// same pattern.
		/// </summary>
		private CardsCore.Cards GetCards()
		{
			if (cardsSupplier == null)
			{
				Log2.LogNoteR(null);
				return null;
			}
			CardsCore.Cards result = cardsSupplier.Invoke();
			if (result == null)
			{
				Log2.LogStep("No cards.");
				return null;
			}
			return result;
		}

		private DeckManager GetDecks()
		{
			if (decksSupplier == null)
			{
				Log2.LogNoteR(null);
				return null;
			}
			DeckManager result = decksSupplier.Invoke();
			if (result == null)
			{
				Log2.LogStep("No decks.");
				return null;
			}
			return result;
		}

		private CardDeckLoader GetCardLoader()
		{
			if (loadCardsSupplier == null)
			{
				Log2.LogNoteR(null);
				return null;
			}
			CardDeckLoader result = loadCardsSupplier.Invoke();
			if (result == null)
			{
				Log2.LogStep("No loadCards.");
				return null;
			}
			return result;
		}

		/// <summary>
		/// Unlike the other getters, this reads Module from launchManager rather than invoking a
		/// delegate.
		/// </summary>
		private ResolutionSettings GetResolution()
		{
			if (launchManager == null)
			{
				Log2.LogNoteR(null);
				return null;
			}
			ResolutionSettings result = launchManager.Module;
			if (result == null)
			{
				Log2.LogStep("No Resolution.");
				return null;
			}
			return result;
		}

		/// <summary>
		/// Returns true only when the window exists, passes its own I().j() check and J() equals
		/// DeckIds.aUu. A null cached reference is logged but does not change the answer, so
		/// callers that go on to use cards, decks or cardLoader still rely on OnData having filled
		/// them.
		/// </summary>
		private bool IsInDeckGen()
		{
			if (this.window != null && this.window.I().j() && this.window.J() == DeckIds.aUu)
			{
				if (cards == null || decks == null || cardLoader == null)
				{
					Log2.LogNoteH(null);
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Rebuilds the screen from current data. It stops early, leaving the controls untouched,
		/// if any of the four working objects is missing. Page setup runs only when bZk is null or
		/// has no ShapeText entry, and a page whose A call fails aborts everything after it. After
		/// the deck checks it generates the deck, snapshots the settings and binds every control to
		/// its field with a change callback. It then records the file time and refreshes.
		/// </summary>
		public override void OnData(object data)
		{
			cards = this.GetCards();
			if (cards == null)
			{
				return;
			}
			decks = this.GetDecks();
			if (decks == null)
			{
				return;
			}
			cardLoader = this.GetCardLoader();
			if (cardLoader == null)
			{
				return;
			}
			resolution = this.GetResolution();
			if (resolution == null)
			{
				return;
			}

			// bZL is replaced on every call and is handed to each page's A below.
			this.bZL = bZM.T();
			if (bZk == null || bZk.A(this.bZL.yN, "ShapeText", false) == null)
			{
				if (!this.mainPipsControls.A(this.bZL))
				{
					return;
				}
				if (!this.shapeControls.A(this.bZL))
				{
					return;
				}
				if (!this.baseControls.A(this.bZL))
				{
					return;
				}
				if (!this.suitsControls.A(this.bZL))
				{
					return;
				}
				if (!this.ranksControls.A(this.bZL))
				{
					return;
				}
				if (!this.acesControls.A(this.bZL))
				{
					return;
				}
				if (!this.courtControls.A(this.bZL))
				{
					return;
				}
			}

			// These calls run on every OnData, whether or not the pages were just set up.
			this.bZL.L();
			this.bZL?.Z();
			this.bZL?.Y();
			this.suitsControls.CAk.ClearTexture();
			this.suitsControls.CAl.ClearTexture();
			this.suitsControls.CAm.ClearTexture();
			this.suitsControls.CAn.ClearTexture();

			// Only user decks can be edited. An unknown deck name, or a deck that is not a user
			// deck, returns through window.A() without binding any control.
			CardsCore.Cards.DeckInfo deck = cards.b(decks.Options.CurDeckNameDesktop);
			if (deck == null)
			{
				base.window.A();
				return;
			}
			if (!deck.IsUserDeck())
			{
				Log2.LogStep("Deck " + decks.GetDesktopDeckIndex().ToString() + " is not a user deck.");
				base.window.A();
				return;
			}

			// Settings are loaded before generation. The deck index is read first so that a switch
			// of the desktop deck during TryGenerateDeck can be detected.
			decks.EnsureSettingsLoaded();
			int deckIndex = decks.GetDesktopDeckIndex();
			this.TryGenerateDeck();
			// If generation changed the current deck, the whole setup restarts for the new deck.
			// The cast does not change virtual dispatch, so this recurses into this override, and
			// the rest of the current call is skipped.
			if (decks.GetDesktopDeckIndex() != deckIndex)
			{
				Log2.LogStep("Current deck num has changed.");
				((Control)this).OnData(null);
				return;
			}

			// Fresh baseline: changes made from here on count as unsaved until SaveIfChanged
			// records them.
			this.deckChanged = false;
			this.savedStyle = cards.RenderSettings;
			this.savedLayout = cards.DeckSettingsData;

			this.bZM.B(decks.GetDeckPath());
			this.bzb.at();
			this.bZP.SetSegmentsEnabled(true);
			// The edit set list uses 9 tokens, matching EditSetCount. Its callback writes the
			// chosen set into deck options.
			this.bZP.SetToken(9, "DeckGen_EditList");
			this.bZP.SetValueWithFlag<sbyte>(decks.Options.DeckGenControlCurrentEditSet, new Button.ButtonCallback(this.OnEditSetChanged), false);
			this.mainPipsControls.bzP.SetSegmentsEnabled(true);
			this.mainPipsControls.bzP.SetToken(7, "DeckGen_MainPipsList");
			this.mainPipsControls.bzP.SetValueWithFlag<sbyte>((sbyte)cards.RenderSettings.EdgeMode, new Button.ButtonCallback(this.OnEdgeModeChanged), false);
			// Each slider gets a range and an initial value from RenderSettings. Its change
			// handler writes the slider value straight back into the same field, so the control
			// and the setting stay in step.
			this.bZO.SetFloatRange(0.0f, 1.0f, 0.1f, 0.0025f);
			this.bZO.SetValueWithHandler<float>(cards.RenderSettings.BorderWidth, new SliderControl.ValueChangedHandler(this.OnBorderWidthChanged), false);

			this.mainPipsControls.bzQ.SetFloatRange(0.1f, 3f, 0.1f, 0.0025f);
			this.mainPipsControls.bzQ.SetValueWithHandler<float>(cards.RenderSettings.InnerSize.W, new SliderControl.ValueChangedHandler(this.OnInnerWidthChanged), false);
			this.SetSliderDecimals(this.mainPipsControls.bzQ, 4);
			this.mainPipsControls.bzq.SetFloatRange(0.1f, 3f, 0.1f, 0.0025f);
			this.mainPipsControls.bzq.SetValueWithHandler<float>(cards.RenderSettings.InnerSize.H, new SliderControl.ValueChangedHandler(this.OnInnerHeightChanged), false);
			this.SetSliderDecimals(this.mainPipsControls.bzq, 4);
			this.mainPipsControls.bzR.SetFloatRange(0.2f, 2f, 0.1f, 0.0025f);
			this.mainPipsControls.bzR.SetValueWithHandler<float>(cards.RenderSettings.InnerRect.W, new SliderControl.ValueChangedHandler(this.OnInnerRectWidthChanged), false);
			this.SetSliderDecimals(this.mainPipsControls.bzR, 4);
			this.mainPipsControls.bzr.SetFloatRange(0.2f, 1.5f, 0.1f, 0.0025f);
			this.mainPipsControls.bzr.SetValueWithHandler<float>(cards.RenderSettings.InnerRect.H, new SliderControl.ValueChangedHandler(this.OnInnerRectHeightChanged), false);
			this.SetSliderDecimals(this.mainPipsControls.bzr, 4);
			this.mainPipsControls.bzS.SetFloatRange(-1f, 1f, 0.1f, 0.0025f);
			this.mainPipsControls.bzS.SetValueWithHandler<float>(cards.RenderSettings.InnerRect.X, new SliderControl.ValueChangedHandler(this.OnInnerRectXChanged), false);
			this.SetSliderDecimals(this.mainPipsControls.bzS, 4);
			this.mainPipsControls.bzs.SetFloatRange(-1f, 1f, 0.1f, 0.0025f);
			this.mainPipsControls.bzs.SetValueWithHandler<float>(cards.RenderSettings.InnerRect.Y, new SliderControl.ValueChangedHandler(this.OnInnerRectYChanged), false);
			this.SetSliderDecimals(this.mainPipsControls.bzs, 4);

			// Side pip controls are bound the same way. The Layer choice also decides, in
			// RefreshControls, whether the sliders from bzt to bzV are enabled.
			this.mainPipsControls.bzT.SetSegmentsEnabled(true);
			this.mainPipsControls.bzT.SetToken(4, "DeckGen_SidePipsList");
			this.mainPipsControls.bzT.SetValueWithFlag<sbyte>(cards.RenderSettings.Layer, new Button.ButtonCallback(this.OnLayerChanged), false);
			this.mainPipsControls.bzt.SetFloatRange(0.0f, 1.2f, 0.1f, 0.0025f);
			this.mainPipsControls.bzt.SetValueWithHandler<float>(cards.RenderSettings.OuterRect.X, new SliderControl.ValueChangedHandler(this.OnOuterRectXChanged), false);
			this.SetSliderDecimals(this.mainPipsControls.bzt, 4);
			this.mainPipsControls.bzU.SetFloatRange(-0.2f, 1.0f, 0.1f, 0.0025f);
			this.mainPipsControls.bzU.SetValueWithHandler<float>(cards.RenderSettings.OuterRect.Y, new SliderControl.ValueChangedHandler(this.OnOuterRectYChanged), false);
			this.SetSliderDecimals(this.mainPipsControls.bzU, 4);
			this.mainPipsControls.bzu.SetFloatRange(0.2f, 5f, 0.1f, 0.0025f);
			this.mainPipsControls.bzu.SetValueWithHandler<float>(cards.RenderSettings.OuterRect.W, new SliderControl.ValueChangedHandler(this.OnOuterRectWidthChanged), false);
			this.SetSliderDecimals(this.mainPipsControls.bzu, 4);
			this.mainPipsControls.bzV.SetFloatRange(0.2f, 5f, 0.1f, 0.0025f);
			this.mainPipsControls.bzV.SetValueWithHandler<float>(cards.RenderSettings.OuterRect.H, new SliderControl.ValueChangedHandler(this.OnOuterRectHeightChanged), false);
			this.SetSliderDecimals(this.mainPipsControls.bzV, 4);

			// The shape list starts at selection 0. Its picker shows at most 18 rows, yet its
			// height is 19 per entry across the full count, so 10 entries give 190.
			this.shapeControls.CAe.SetToken(1, "DeckGen_ShapeList");
			this.shapeControls.CAe.SetSelection(0, (sbyte)0);
			int num = cards.GetCount0();
			if (num >= MaxVisibleListItems)
			{
				num = MaxVisibleListItems;
			}
			this.shapeControls.CAF.A(cards.GetCount0(), num, new WindowManager.DialogSelectHandler(this.GetShapeItemName));
			this.shapeControls.CAF.a(cards.DeckSettingsData.PaddingY, new Button.ButtonCallback(this.OnShapeItemChanged));
			Engine.Dimension bounds = this.shapeControls.CAF.x();
			bounds.H = 19f * (float)cards.GetCount0();
			this.shapeControls.CAF.a(in bounds);
			this.baseControls.bZh.SetToken(2, "DeckGen_BaseList");
			this.baseControls.bZh.SetValueWithFlag<short>(cards.DeckSettingsData.LeftX, new Button.ButtonCallback(this.OnBaseSetChanged), false);
			num = cards.GetCount1();
			if (num >= MaxVisibleListItems)
			{
				num = MaxVisibleListItems;
			}
			this.baseControls.bZg.A(cards.GetCount1(), num, new WindowManager.DialogSelectHandler(this.GetBaseItemName));
			this.baseControls.bZg.a(cards.DeckSettingsData.OffsetX, new Button.ButtonCallback(this.OnBaseItemChanged));
			bounds = this.baseControls.bZg.x();
			// The base list height is fixed at 342, whatever its entry count.
			bounds.H = 342f;
			this.baseControls.bZg.a(in bounds);
			this.suitsControls.CAI.SetToken(2, "DeckGen_SuitsList");
			this.suitsControls.CAI.SetValueWithFlag<short>(cards.DeckSettingsData.LeftY, new Button.ButtonCallback(this.OnSuitsSetChanged), false);
			num = cards.GetCount2();
			if (num >= MaxVisibleListItems)
			{
				num = MaxVisibleListItems;
			}
			this.suitsControls.CAH.A(cards.GetCount2(), num, new WindowManager.DialogSelectHandler(this.GetSuitsItemName));
			this.suitsControls.CAH.a(cards.DeckSettingsData.OffsetY, new Button.ButtonCallback(this.OnSuitsItemChanged));
			bounds = this.suitsControls.CAH.x();
			// Height is 19 per entry, clipped so the list ends at 440. For example, with Y at 100
			// and 20 entries, an H of 380 would reach 480, so H becomes 440 - 100 = 340.
			bounds.H = 19 * cards.GetCount2();
			if (bounds.Bottom >= 440)
			{
				bounds.H = 440f - bounds.Y;
			}
			this.suitsControls.CAH.a(in bounds);
			this.ranksControls.bzY.SetToken(2, "DeckGen_RanksList");
			this.ranksControls.bzY.SetValueWithFlag<short>(cards.DeckSettingsData.RightX, new Button.ButtonCallback(this.OnRanksSetChanged), false);
			num = cards.GetCount3();
			if (num >= MaxVisibleListItems)
			{
				num = MaxVisibleListItems;
			}
			this.ranksControls.bzX.A(cards.GetCount3(), num, new WindowManager.DialogSelectHandler(this.GetRanksItemName));
			this.ranksControls.bzX.a(cards.DeckSettingsData.MarginX, new Button.ButtonCallback(this.OnRanksItemChanged));
			bounds = this.ranksControls.bzX.x();
			bounds.H = 19 * cards.GetCount3();
			if (bounds.Bottom >= 440f)
			{
				bounds.H = 440f - bounds.Y;
			}
			this.ranksControls.bzX.a(in bounds);
			this.ranksControls.bzX.CE();
			this.acesControls.AcesValue.SetToken(3, "DeckGen_AcesList");
			this.acesControls.AcesValue.SetValueWithFlag<short>(cards.DeckSettingsData.RightY, new Button.ButtonCallback(this.OnAcesSetChanged), false);
			num = cards.GetCount4();
			if (num >= MaxVisibleListItems)
			{
				num = MaxVisibleListItems;
			}
			this.acesControls.SysAcesValue.A(cards.GetCount4(), num, new WindowManager.DialogSelectHandler(this.GetAcesItemName));
			this.acesControls.SysAcesValue.a(cards.DeckSettingsData.MarginY, new Button.ButtonCallback(this.OnAcesItemChanged));
			bounds = this.acesControls.SysAcesValue.x();
			bounds.H = 19 * cards.GetCount4();
			if (bounds.Bottom >= 440f)
			{
				bounds.H = 440f - bounds.Y;
			}
			this.acesControls.SysAcesValue.a(in bounds);
			this.courtControls.bzg.SetToken(2, "DeckGen_CourtList");
			// Kings, queens and jacks each have a set list (Width, Height, PaddingX) and an item
			// list (GapX, GapY, Layer), all sized by GetCount5.
			this.courtControls.bzg.SetValueWithFlag<short>(cards.DeckSettingsData.Width, new Button.ButtonCallback(this.OnKingsSetChanged), false);
			num = cards.GetCount5();
			if (num >= MaxVisibleListItems)
			{
				num = MaxVisibleListItems;
			}
			this.courtControls.bze.A(cards.GetCount5(), num, new WindowManager.DialogSelectHandler(this.GetKingsItemName));
			this.courtControls.bze.a(cards.DeckSettingsData.GapX, new Button.ButtonCallback(this.OnKingsItemChanged));
			bounds = this.courtControls.bze.x();
			bounds.H = 19 * cards.GetCount5();
			if (bounds.Bottom >= 440f)
			{
				bounds.H = 440f - bounds.Y;
			}
			this.courtControls.bze.a(in bounds);
			this.courtControls.bzH.SetToken(2, "DeckGen_CourtList");
			this.courtControls.bzH.SetValueWithFlag<short>(cards.DeckSettingsData.Height, new Button.ButtonCallback(this.OnQueensSetChanged), false);
			num = cards.GetCount5();
			if (num >= MaxVisibleListItems)
			{
				num = MaxVisibleListItems;
			}
			this.courtControls.bzE.A(cards.GetCount5(), num, new WindowManager.DialogSelectHandler(this.GetQueensItemName));
			this.courtControls.bzE.a(cards.DeckSettingsData.GapY, new Button.ButtonCallback(this.OnQueensItemChanged));
			// The queens and jacks item lists reuse the bounds computed for the kings list, which
			// fits because all three hold GetCount5 entries.
			this.courtControls.bzE.a(in bounds);
			this.courtControls.bzh.SetToken(2, "DeckGen_CourtList");
			this.courtControls.bzh.SetValueWithFlag<short>(cards.DeckSettingsData.PaddingX, new Button.ButtonCallback(this.OnJacksSetChanged), false);
			num = cards.GetCount5();
			if (num >= MaxVisibleListItems)
			{
				num = MaxVisibleListItems;
			}
			this.courtControls.bzd.A(cards.GetCount5(), num, new WindowManager.DialogSelectHandler(this.GetJacksItemName));
			this.courtControls.bzd.a(cards.DeckSettingsData.Layer, new Button.ButtonCallback(this.OnJacksItemChanged));
			this.courtControls.bzd.a(in bounds);

			// Final shape list placement: X is taken from the CAe control, Y and height are kept,
			// and the width is fixed at 150.
			bounds = this.shapeControls.CAF.x();
			Engine.Dimension shapeBounds = this.shapeControls.CAe.x();
			this.shapeControls.CAF.A(shapeBounds.X, bounds.Y, 150f, bounds.H);
			this.baseControls.bZi.A<Engine.ColourRGB>(cards.RenderSettings.Bar, new ColourPicker.ColourPickedHandler(this.OnBackgroundColourChanged));
			this.baseControls.bZj.SetToken(2, "Common_NoYesList");
			// The show border toggle is bound here. The next line passes ShowBorder to the
			// background picker's A, and RefreshBaseColour repeats that whenever the toggle fires.
			this.baseControls.bZj.SetValueWithFlag<bool>(cards.RenderSettings.ShowBorder, new Button.ButtonCallback(this.OnShowBorderChanged), false);
			((Button)this.baseControls.bZi).A(cards.RenderSettings.ShowBorder);
			this.suitsControls.CAJ.SetToken(2, "Common_NoYesList");
			this.suitsControls.CAJ.SetValueWithFlag<bool>(cards.RenderSettings.IsHighlighted, new Button.ButtonCallback(this.OnHighlightChanged), false);
			this.suitsControls.CAK.SetToken(2, "DeckGen_WhiteBlackList");
			this.suitsControls.CAK.SetValueWithFlag<sbyte>(cards.RenderSettings.TextAlign, new Button.ButtonCallback(this.OnTextAlignChanged), false);
			this.suitsControls.CAL.A<Engine.ColourRGB>(cards.RenderSettings.HeartsColour, new ColourPicker.ColourPickedHandler(this.OnHeartsColourChanged));
			this.suitsControls.CAN.A<Engine.ColourRGB>(cards.RenderSettings.DiamondsColour, new ColourPicker.ColourPickedHandler(this.OnDiamondsColourChanged));
			this.suitsControls.CAM.A<Engine.ColourRGB>(cards.RenderSettings.ClubsColour, new ColourPicker.ColourPickedHandler(this.OnClubsColourChanged));
			this.suitsControls.CAO.A<Engine.ColourRGB>(cards.RenderSettings.SpadesColour, new ColourPicker.ColourPickedHandler(this.OnSpadesColourChanged));
			this.suitsControls.CAo.at();
			this.suitsControls.CAP.at();
			this.ranksControls.bzy.SetSegmentsEnabled(true);
			this.ranksControls.bzy.SetToken(4, "DeckGen_RanksOnList");
			this.ranksControls.bzy.SetValueWithFlag<sbyte>(cards.RenderSettings.LayerOrder, new Button.ButtonCallback(this.OnLayerOrderChanged), false);
			this.ranksControls.bzz.SetToken(2, "DeckGen_WhiteBlackList");
			this.ranksControls.bzz.SetValueWithFlag<sbyte>(cards.RenderSettings.Shade, new Button.ButtonCallback(this.OnShadeChanged), false);
			this.ranksControls.CAa.SetFloatRange(0f, 1f, 0f, 0f);
			this.ranksControls.CAa.SetValueWithHandler<float>(cards.RenderSettings.MarginRect.X, new SliderControl.ValueChangedHandler(this.OnMarginXChanged), false);
			this.ranksControls.CAB.SetFloatRange(0f, 1f, 0f, 0f);
			this.ranksControls.CAB.SetValueWithHandler<float>(cards.RenderSettings.MarginRect.Y, new SliderControl.ValueChangedHandler(this.OnMarginYChanged), false);
			this.ranksControls.CAb.SetFloatRange(0.3f, 4f, 0f, 0f);
			this.ranksControls.CAb.SetValueWithHandler<float>(cards.RenderSettings.MarginRect.W, new SliderControl.ValueChangedHandler(this.OnMarginWidthChanged), false);
			this.ranksControls.CAC.SetFloatRange(0.3f, 4f, 0f, 0f);
			this.ranksControls.CAC.SetValueWithHandler<float>(cards.RenderSettings.MarginRect.H, new SliderControl.ValueChangedHandler(this.OnMarginHeightChanged), false);
			this.ranksControls.bzZ.SetFloatRange(0f, 1f, 0f, 0f);
			this.ranksControls.bzZ.SetValueWithHandler<float>(cards.RenderSettings.Rotation, new SliderControl.ValueChangedHandler(this.OnRotationChanged), false);
			this.acesControls.CenterPipValue.SetToken(2, "Common_NoYesList");
			this.acesControls.CenterPipValue.SetValueWithFlag<sbyte>(cards.DeckSettingsData.Depth, new Button.ButtonCallback(this.OnDepthChanged), false);
			this.courtControls.bzI.SetFloatRange(0.2f, 1.05f, 0f, 0f);
			this.courtControls.bzI.SetValueWithHandler<float>(cards.RenderSettings.PaddingRect.W, new SliderControl.ValueChangedHandler(this.OnPaddingWidthChanged), false);
			this.SetSliderDecimals(this.courtControls.bzI, 4);
			this.courtControls.bzi.SetFloatRange(0.2f, 1.05f, 0f, 0f);
			this.courtControls.bzi.SetValueWithHandler<float>(cards.RenderSettings.PaddingRect.H, new SliderControl.ValueChangedHandler(this.OnPaddingHeightChanged), false);
			this.SetSliderDecimals(this.courtControls.bzi, 4);
			this.courtControls.bzJ.SetFloatRange(-1f, 1f, 0f, 0f);
			this.courtControls.bzJ.SetValueWithHandler<float>(cards.RenderSettings.PaddingRect.X, new SliderControl.ValueChangedHandler(this.OnPaddingXChanged), false);
			this.SetSliderDecimals(this.courtControls.bzJ, 4);
			this.courtControls.bzj.SetFloatRange(-1f, 1f, 0f, 0f);
			this.courtControls.bzj.SetValueWithHandler<float>(cards.RenderSettings.PaddingRect.Y, new SliderControl.ValueChangedHandler(this.OnPaddingYChanged), false);
			this.SetSliderDecimals(this.courtControls.bzj, 4);
			// A stored TextScale of zero or less is replaced by 1 before the slider is bound to
			// it.
			if (cards.RenderSettings.TextScale <= 0f)
			{
				cards.RenderSettings.TextScale = 1f;
			}
			this.courtControls.bzK.SetFloatRange(0.1f, 1f, 0f, 0f);
			this.courtControls.bzK.SetValueWithHandler<float>(cards.RenderSettings.TextScale, new SliderControl.ValueChangedHandler(this.OnTextScaleChanged), false);
			this.courtControls.bzk.SetSegmentsEnabled(true);
			this.courtControls.bzk.SetToken(3, "DeckGen_MirroredList");
			this.courtControls.bzk.SetValueWithFlag<sbyte>(cards.RenderSettings.RankAlign, new Button.ButtonCallback(this.OnRankAlignChanged), false);
			this.courtControls.bzL.SetSegmentsEnabled(true);
			this.courtControls.bzL.SetToken(5, "DeckGen_CourtPipsList");
			this.courtControls.bzL.SetValueWithFlag<sbyte>(cards.RenderSettings.IconAlign, new Button.ButtonCallback(this.OnIconAlignChanged), false);
			this.courtControls.bzl.SetFloatRange(-0.5f, 1.5f, 0.1f, 0.01f);
			this.courtControls.bzl.SetValueWithHandler<float>(cards.RenderSettings.IconRect.X, new SliderControl.ValueChangedHandler(this.OnIconXChanged), false);
			this.courtControls.bzM.SetFloatRange(-0.5f, 1.5f, 0.1f, 0.01f);
			this.courtControls.bzM.SetValueWithHandler<float>(cards.RenderSettings.IconRect.Y, new SliderControl.ValueChangedHandler(this.OnIconYChanged), false);
			this.courtControls.bzm.SetFloatRange(0.1f, 2.5f, 0f, 0f);
			this.courtControls.bzm.SetValueWithHandler<float>(cards.RenderSettings.IconRect.W, new SliderControl.ValueChangedHandler(this.OnIconWidthChanged), false);
			this.courtControls.bzN.SetFloatRange(0.1f, 2.5f, 0f, 0f);
			this.courtControls.bzN.SetValueWithHandler<float>(cards.RenderSettings.IconRect.H, new SliderControl.ValueChangedHandler(this.OnIconHeightChanged), false);
			this.bZN.SetSegmentsEnabled(true);
			this.bZN.SetToken(4, "Decks_TexQualList");
			// Texture quality lives in the resolution settings rather than in the deck, and
			// OnTextureQualityChanged writes it back there.
			this.bZN.SetValueWithFlag<sbyte>(resolution.aWd.CardTexQuality, new Button.ButtonCallback(this.OnTextureQualityChanged), false);
			// Thumbnail buttons are cleared before anything is drawn. Each loop walks the sibling
			// chain from the first control through the last inclusive, because it stops at the
			// last control's GetNext().
			this.bza.ClearTexture();
			this.bzB.ClearTexture();
			for (Button control = this.bZr; control != this.bZY.GetNext(); control = control.GetNext())
			{
				control.ClearTexture();
			}
			for (Button control = this.bZy; control != this.bzA.GetNext(); control = control.GetNext())
			{
				control.ClearTexture();
			}

			// Records the edited file's current time, so the first poll in OnRedraw does not
			// report a change.
			this.CheckFileChanged(true);
			this.RefreshControls();
			this.RefreshImages();
		}

		private void SetSliderDecimals(SliderControl slider, int decimals)
		{
		}

		/// <summary>
		/// A close in progress takes over each redraw. Otherwise, when TimeUtil.A lets the call
		/// through, an edited file whose time has changed triggers a reload of the preview, the
		/// sample cards and the thumbnails.
		/// </summary>
		public override void OnRedraw()
		{
			if (UpdateClose())
			{
				return;
			}

			if (!TimeUtil.A(this.bZK, ref this.nextCheckTime, 1.0))
			{
				return;
			}

			if (this.CheckFileChanged(false))
			{
				this.UpdatePreviewImage();
				this.ApplyCardSelection();
				this.RefreshImages();
			}
		}

		/// <summary>
		/// Routes a command from this screen or any page to its action and returns true. False
		/// leaves the control unhandled for the caller. Branches are tested in order, so the aX
		/// test catches any control that no branch above matched, including controls that are
		/// compared further down.
		/// </summary>
		public override bool OnCommand(Button control, Button.ButtonSnapshot snapshot)
		{
			if (control == this.shapeControls.CAe)
			{
				this.ApplyAndRefreshPreview();
			}
			else if (control == this.shapeControls.CAF)
			{
				this.RefreshAll();
			}
			else if (control == this.acesControls.AcesValue)
			{
				this.OnAcesListSelected();
			}
			else if (control == this.acesControls.CenterPipValue)
			{
				// The center pip toggle forces a full refresh rather than a plain apply.
				this.OnCardsCommitRequested();
			}
			else if (control == this.bZP)
			{
				this.OnEditSetSelected();
			}
			else if (control == this.baseControls.bZh)
			{
				this.OnBaseListSelected();
			}
			else if (control == this.suitsControls.CAI)
			{
				this.OnSuitsListSelected();
			}
			else if (control == this.ranksControls.bzY)
			{
				this.OnRanksListSelected();
			}
			else if (control == this.courtControls.bzg)
			{
				// The set lists for kings, queens and jacks copy their choice into the other two,
				// so all three court sets always match.
				this.SyncCourtSelectionsC();
			}
			else if (control == this.courtControls.bzH)
			{
				this.SyncCourtSelectionsB();
			}
			else if (control == this.courtControls.bzh)
			{
				this.SyncCourtSelectionsA();
			}
			else if (control == this.baseControls.bZg)
			{
				this.OnShapeListChanged();
			}
			else if (control == this.suitsControls.CAH)
			{
				this.OnSuitsListChanged();
			}
			else if (control == ranksControls.bzX)
			{
				this.OnRanksSelectionChanged();
			}
			else if (control == this.acesControls.SysAcesValue)
			{
				this.RefreshAll();
			}
			else if (control == this.courtControls.bze)
			{
				// The court item lists do the same for their item choice.
				this.SyncPipSelectionsB();
			}
			else if (control == this.courtControls.bzE)
			{
				this.SyncPipSelectionsC();
			}
			else if (control == this.courtControls.bzd)
			{
				this.SyncPipSelectionsA();
			}
			else if (control == this.bZq)
			{
				this.PromptEditExternally();
			}
			else if (control == this.bZN)
			{
				this.ResetTextureQuality();
			}
			else if (control != null && control.aX())
			{
				// Any remaining control for which aX holds starts the close sequence with leave
				// set.
				this.RequestClose(true);
			}
			else if (control == this.courtControls.bzI)
			{
				// Slider and picker commands pass the snapshot on, so the handlers can tell
				// committed changes from uncommitted ones.
				this.OnCourtSelectionChanged(snapshot);
			}
			else if (control == this.courtControls.bzi)
			{
				this.OnCourtSelectionChangedB(snapshot);
			}
			else if (control == this.courtControls.bzJ)
			{
				this.OnMirroredChanged(snapshot);
			}
			else if (control == this.courtControls.bzj)
			{
				this.OnMirroredChangedB(snapshot);
			}
			else if (control == this.courtControls.bzK)
			{
				this.OnCourtPipsChanged(snapshot);
			}
			else if (control == this.courtControls.bzk)
			{
				this.ClearCourtSelection();
			}
			else if (control == this.courtControls.bzL)
			{
				this.OnCourtPipsCleared();
			}
			else if (control == this.courtControls.bzl)
			{
				this.OnTextureScaleChanged(snapshot);
			}
			else if (control == this.courtControls.bzM)
			{
				this.OnTextureOffsetChanged(snapshot);
			}
			else if (control == this.courtControls.bzm)
			{
				this.OnTextureWidthChanged(snapshot);
			}
			else if (control == this.courtControls.bzN)
			{
				this.OnTextureHeightChanged(snapshot);
			}
			else if (control == this.suitsControls.CAJ)
			{
				this.ApplyAndRefreshPreview();
			}
			else if (control == this.suitsControls.CAK)
			{
				this.ApplyAndRefreshPreview();
			}
			else if (control == this.suitsControls.CAL)
			{
				this.OnBackgroundToggled(snapshot);
			}
			else if (control == this.suitsControls.CAM)
			{
				this.OnFrameToggled(snapshot);
			}
			else if (control == this.suitsControls.CAN)
			{
				this.OnBorderToggled(snapshot);
			}
			else if (control == this.suitsControls.CAO)
			{
				this.OnCornerToggled(snapshot);
			}
			else if (control == this.suitsControls.CAo)
			{
				this.ResetSelection();
			}
			else if (control == this.suitsControls.CAP)
			{
				this.OnResetRequested();
			}
			else if (control == this.ranksControls.bzy)
			{
				this.OnRefreshRequested();
			}
			else if (control == this.ranksControls.bzz)
			{
				this.ApplyAndRefreshPreview();
			}
			else if (control == this.ranksControls.CAa)
			{
				this.OnListSelectionChanged(snapshot);
			}
			else if (control == this.ranksControls.CAB)
			{
				this.OnBaseListItemChanged(snapshot);
			}
			else if (control == this.ranksControls.CAb)
			{
				this.OnRanksListItemChanged(snapshot);
			}
			else if (control == this.ranksControls.CAC)
			{
				this.OnSuitsListItemChanged(snapshot);
			}
			else if (control == this.ranksControls.bzZ)
			{
				this.OnCourtListItemChanged(snapshot);
			}
			else if (control == this.mainPipsControls.bzP)
			{
				this.ApplyAndRefreshAll();
			}
			else if (control == this.mainPipsControls.bzQ)
			{
				this.OnEditSetSliderChanged(snapshot);
			}
			else if (control == this.mainPipsControls.bzq)
			{
				this.OnShapeSliderChanged(snapshot);
			}
			else if (control == this.mainPipsControls.bzR)
			{
				this.OnBaseSliderChanged(snapshot);
			}
			else if (control == this.mainPipsControls.bzr)
			{
				this.OnSuitSliderChanged(snapshot);
			}
			else if (control == this.mainPipsControls.bzS)
			{
				this.OnRankSliderChanged(snapshot);
			}
			else if (control == this.mainPipsControls.bzs)
			{
				this.OnAceSliderChanged(snapshot);
			}
			else if (control == this.mainPipsControls.bzT)
			{
				this.ApplySelectionAndRefresh();
			}
			else if (control == this.mainPipsControls.bzt)
			{
				this.OnCourtSliderChanged(snapshot);
			}
			else if (control == this.mainPipsControls.bzU)
			{
				this.OnSideSliderChanged(snapshot);
			}
			else if (control == this.mainPipsControls.bzu)
			{
				this.OnSideWidthChanged(snapshot);
			}
			else if (control == this.mainPipsControls.bzV)
			{
				this.OnSideHeightChanged(snapshot);
			}
			else if (control == this.baseControls.bZi)
			{
				this.OnPipsChangedByUser(snapshot);
			}
			else if (control == this.baseControls.bZj)
			{
				this.RefreshBaseColour();
			}
			else if (control == this.bZO)
			{
				// The border width slider shares the handler of the first main pips slider.
				this.OnEditSetSliderChanged(snapshot);
			}
			else
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Generates the current deck, then loads the current set's images and preview. It returns
		/// false and does nothing when IsInDeckGen fails. A positive result from the first
		/// GenerateDeck call, made with true, shows the localized DeckGen_GenDeckMessage, calls
		/// bZK.Y() and repeats generation with false before window.aS().
		/// </summary>
		public bool TryGenerateDeck()
		{
			if (!this.IsInDeckGen())
			{
				Log2.LogStep("Not in deckgen.");
				return false;
			}
			if (this.cardLoader.GenerateDeck(true, 0, true) > 0)
			{
				window.C(null, Localization.D("DeckGen_GenDeckMessage")?.CRz);
				this.bZK.Y();
				this.cardLoader.GenerateDeck(false, 0, true);
				window.aS();
			}
			// Only the current edit set's images are loaded here. ApplyCardSelection is what loads
			// all sets.
			this.LoadImages(false);
			this.UpdatePreviewImage();
			return true;
		}

		/// <summary>
		/// Reloads textures for every edit set when all is true, otherwise only for the current
		/// one. Each path is cards.m(), the deck path and the card code joined with slashes, plus
		/// .tga, so code 2s gives &lt;m&gt;/&lt;deck path&gt;/2s.tga. Only the first imageCounts[i]
		/// slots are touched, so set 1 loads 2 of its 13.
		/// </summary>
		private void LoadImages(bool all)
		{
			for (int i = 0; i < EditSetCount; i++)
			{
				if (all || i == decks.Options.DeckGenControlCurrentEditSet)
				{
					for (int j = 0; j < imageCounts[i]; j++)
					{
						// E runs on the slot before the new file is handed to A, for each slot
						// that is reloaded.
						this.imageRows[i].Images[j].E();
						string text = this.cards.m() + "/" + this.decks.GetDeckPath() + "/" + cardCodeSets[i].CardCodes[j] + ".tga";
						this.imageRows[i].Images[j].A(text, true, Texture.RenderPass.BMS);
					}
				}
			}
		}

		/// <summary>
		/// Loads the element texture of the current edit set into previewTexture and shows its file
		/// name in bZQ. Sets 1 to 8 map to elements 0 to 7, but set 5 only when RightY is above 0.
		/// Set 5 with RightY 0, set 0 and any other value return after previewTexture.E(), without
		/// updating the name.
		/// </summary>
		public void UpdatePreviewImage()
		{
			string text = null;
			this.previewTexture.E();
			int curEditSet = this.decks.Options.DeckGenControlCurrentEditSet;
			if (curEditSet == 1)
			{
				text = this.cards.GetElementPath(0, this.previewTexture, false);
			}
			else if (curEditSet == 2)
			{
				text = this.cards.GetElementPath(1, this.previewTexture, false);
			}
			else if (curEditSet == 3)
			{
				text = this.cards.GetElementPath(2, this.previewTexture, false);
			}
			else if (curEditSet == 4)
			{
				text = this.cards.GetElementPath(3, this.previewTexture, false);
			}
			else if (curEditSet == 5 && this.cards.DeckSettingsData.RightY > 0)
			{
				text = this.cards.GetElementPath(4, this.previewTexture, false);
			}
			else if (curEditSet == 6)
			{
				text = this.cards.GetElementPath(5, this.previewTexture, false);
			}
			else if (curEditSet == 7)
			{
				text = this.cards.GetElementPath(6, this.previewTexture, false);
			}
			else if (curEditSet == 8)
			{
				text = this.cards.GetElementPath(7, this.previewTexture, false);
			}
			else
			{
				return;
			}
			if (text == null)
			{
				return;
			}
			// Finds the last slash or backslash so that only the file name is shown: a path of
			// decks/mine/back.tga gives back.tga. With no separator, num stays -1 and Substring(0)
			// keeps the whole text.
			int num = -1;
			for (int i = 0; i < text.Length; i++)
			{
				if (text[i] == '\\' || text[i] == '/')
				{
					num = i;
				}
			}
			this.bZQ.B(text.Substring(num + 1));
		}

		/// <summary>
		/// Releases every image slot and the preview. Outside the deck generation screen it returns
		/// at once, logging unless quiet, and does not save. With save true, pending changes are
		/// recorded first, before any texture is released.
		/// </summary>
		public void ClearPreviews(bool quiet = false, bool save = true)
		{
			if (!this.IsInDeckGen())
			{
				if (!quiet)
				{
					Log2.LogStep("Not in deckgen screen.");
				}
				return;
			}
			if (save)
			{
				this.SaveIfChanged();
			}
			for (int i = 0; i < EditSetCount; i++)
			{
				for (int j = 0; j < MaxImagesPerSet; j++)
				{
					this.imageRows[i].Images[j].E();
				}
			}
			this.previewTexture.E();
		}

		/// <summary>
		/// Shows the control group of the current edit set and enables controls according to the
		/// settings, then calls cards.ApplyDeckPreset(). It does nothing until both bZk and bZL
		/// exist. Each loop walks a contiguous sibling range via GetNext, so the page layout must
		/// keep each group's controls adjacent.
		/// </summary>
		public void RefreshControls()
		{
			if (this.bZk == null || this.bZL == null)
			{
				return;
			}
			int curEditSet = this.decks.Options.DeckGenControlCurrentEditSet;
			// bZQ and bZq get N() first. The at() calls below are applied to them for sets 0 and 1
			// and for any set whose selection is 0, which are the same cases in which
			// GetEditedFilePath returns null.
			this.bZQ.N();
			this.bZq.N();
			if (curEditSet <= 1)
			{
				this.bZQ.at();
				this.bZq.at();
			}
			Button x = this.mainPipsControls.bzP;
			for (; x != this.mainPipsControls.bzV.GetNext(); x = x.GetNext())
			{
				x.B(curEditSet == 0);
			}

			x = this.shapeControls.CAE;
			for (; x != this.shapeControls.CAF.GetNext(); x = x.GetNext())
			{
				x.B(curEditSet == 1);
			}

			x = this.baseControls.bZg;
			for (; x != this.baseControls.bZj.GetNext(); x = x.GetNext())
			{
				x.B(curEditSet == 2);
			}

			x = this.suitsControls.CAH;
			for (; x != this.suitsControls.CAp.GetNext(); x = x.GetNext())
			{
				x.B(curEditSet == 3);
			}

			x = this.ranksControls.bzX;
			for (; x != this.ranksControls.CAC.GetNext(); x = x.GetNext())
			{
				x.B(curEditSet == 4);
			}

			x = this.acesControls.AcesLabel;
			for (; x != this.acesControls.CenterPipValue.GetNext(); x = x.GetNext())
			{
				x.B(curEditSet == 5);
			}

			// The hearts through diamonds Y controls get at() in every edit set.
			x = this.acesControls.HeartsYLabel;
			for (; x != this.acesControls.DiamondsYValue.GetNext(); x = x.GetNext())
			{
				x.at();
			}

			// All court controls get true for sets 6, 7 and 8. The lines after it narrow each set
			// list and item list to its own set: kings for 6, queens for 7, jacks for 8.
			x = this.courtControls.bzd;
			for (; x != this.courtControls.bzN.GetNext(); x = x.GetNext())
			{
				x.B(curEditSet == 6 || curEditSet == 7 || curEditSet == 8);
			}
			this.courtControls.bze.B(curEditSet == 6);
			this.courtControls.bzF.B(curEditSet == 6);
			this.courtControls.bzg.B(curEditSet == 6);
			this.courtControls.bzE.B(curEditSet == 7);
			this.courtControls.bzf.B(curEditSet == 7);
			this.courtControls.bzH.B(curEditSet == 7);
			this.courtControls.bzd.B(curEditSet == 8);
			this.courtControls.bzG.B(curEditSet == 8);
			this.courtControls.bzh.B(curEditSet == 8);
			if (curEditSet == 2 && this.cards.DeckSettingsData.LeftX == 0 || (curEditSet == 3 && this.cards.DeckSettingsData.LeftY == 0 || (curEditSet == 4 && this.cards.DeckSettingsData.RightX == 0 || (curEditSet == 5 && this.cards.DeckSettingsData.RightY == 0 || (curEditSet == 6 && this.cards.DeckSettingsData.Width == 0 || (curEditSet == 7 && this.cards.DeckSettingsData.Height == 0 || curEditSet == 8 && this.cards.DeckSettingsData.PaddingX == 0))))))
			{
				this.bZQ.at();
				this.bZq.at();
			}
			// The element lists get true only when their set's selection is 0. These calls come
			// after the group loops, so they are the last values B receives for those lists in
			// this call.
			this.baseControls.bZg.B(curEditSet == 2 && this.cards.DeckSettingsData.LeftX == 0);
			this.suitsControls.CAH.B(curEditSet == 3 && this.cards.DeckSettingsData.LeftY == 0);
			this.ranksControls.bzX.B(curEditSet == 4 && this.cards.DeckSettingsData.RightX == 0);
			this.acesControls.SysAcesValue.B(curEditSet == 5 && this.cards.DeckSettingsData.RightY == 0);
			this.courtControls.bze.B(curEditSet == 6 && this.cards.DeckSettingsData.Width == 0);
			this.courtControls.bzE.B(curEditSet == 7 && this.cards.DeckSettingsData.Height == 0);
			this.courtControls.bzd.B(curEditSet == 8 && this.cards.DeckSettingsData.PaddingX == 0);
			// Enabling follows the settings: the main pip sliders need EdgeMode above 0, the side
			// pip sliders need Layer above 0, and the rank margin sliders need LayerOrder above 0.
			x = this.mainPipsControls.bzQ;
			for (; x != this.mainPipsControls.bzs.GetNext(); x = x.GetNext())
			{
				x.A((int)this.cards.RenderSettings.EdgeMode > 0);
			}
			x = this.mainPipsControls.bzt;
			for (; x != this.mainPipsControls.bzV.GetNext(); x = x.GetNext())
			{
				x.A(this.cards.RenderSettings.Layer > 0);
			}
			// The hearts and diamonds pickers are enabled when IsHighlighted is false. The clubs
			// and spades pickers additionally need cards.P().
			this.shapeControls.CAe.at();
			((Button)this.suitsControls.CAL).A(!this.cards.RenderSettings.IsHighlighted);
			((Button)this.suitsControls.CAN).A(!this.cards.RenderSettings.IsHighlighted);
			((Button)this.suitsControls.CAM).A(!this.cards.RenderSettings.IsHighlighted && this.cards.P());
			((Button)this.suitsControls.CAO).A(!this.cards.RenderSettings.IsHighlighted && this.cards.P());
			this.suitsControls.CAo.at();
			this.suitsControls.CAP.at();
			x = this.ranksControls.CAa;
			for (; x != this.ranksControls.CAC.GetNext(); x = x.GetNext())
			{
				x.A(this.cards.RenderSettings.LayerOrder > 0);
			}
			// The center pip controls are enabled only when an aces set is chosen, that is when
			// RightY is above 0.
			this.acesControls.CenterPipLabel.A(this.cards.DeckSettingsData.RightY > 0);
			this.acesControls.CenterPipValue.A(this.cards.DeckSettingsData.RightY > 0);
			this.cards.ApplyDeckPreset();
		}

		/// <summary>
		/// Puts the preview texture on bZR when G() accepts it, and clears every thumbnail. Then,
		/// if the first image of the current set passes G(), it assigns that set's images in order
		/// to the set's range of buttons.
		/// </summary>
		public void RefreshImages()
		{
			if (this.previewTexture.G())
			{
				this.bZR.SetTexture(this.previewTexture, 0);
			}
			else
			{
				this.bZR.ClearPicture();
			}

			int curEditSet = this.decks.Options.DeckGenControlCurrentEditSet;
			this.bza.ClearPicture();
			this.bzB.ClearPicture();
			Button x = this.bZr;
			for (; x != this.bZY.GetNext(); x = x.GetNext())
			{
				x.ClearPicture();
			}
			x = this.bZy;
			for (; x != this.bzA.GetNext(); x = x.GetNext())
			{
				x.ClearPicture();
			}

			// If the first image failed, every thumbnail stays cleared.
			if (!this.imageRows[curEditSet].Images[0].G())
			{
				return;
			}
			int index = 0;
			// Set 0 walks bZr to bZx, but on reaching bZu it jumps to bZV and continues from
			// there, so the buttons from bZu up to bZV are skipped. index advances once per filled
			// button.
			if (curEditSet == 0)
			{
				x = this.bZr;
				for (; x != this.bZx.GetNext(); x = x.GetNext())
				{
					if (x == this.bZu)
					{
						x = this.bZV;
					}
					// index must stay below 13, because the button range, not imageCounts, decides
					// how many slots are read.
					x.SetTexture(this.imageRows[curEditSet].Images[index++], 0);
				}
				return;
			}
			// Set 1 has two images, one each for bza and bzB.
			if (curEditSet == 1)
			{
				this.bza.SetTexture(this.imageRows[curEditSet].Images[0], 0);
				this.bzB.SetTexture(this.imageRows[curEditSet].Images[1], 0);
				return;
			}
			if (curEditSet == 2)
			{
				x = this.bZr;
				for (; x != this.bZU.GetNext(); x = x.GetNext())
				{
					x.SetTexture(this.imageRows[curEditSet].Images[index++], 0);
				}
				return;
			}
			// Set 4 walks the same range as set 0, without the jump.
			if (curEditSet == 4)
			{
				x = this.bZr;
				for (; x != this.bZx.GetNext(); x = x.GetNext())
				{
					x.SetTexture(this.imageRows[curEditSet].Images[index++], 0);
				}
				return;
			}
			// The remaining sets, 3 and 5 to 8, use the bZy to bzA range.
			if (curEditSet >= 3 && curEditSet <= 8)
			{
				x = this.bZy;
				for (; x != this.bzA.GetNext(); x = x.GetNext())
				{
					x.SetTexture(this.imageRows[curEditSet].Images[index++], 0);
				}
			}
		}

		/// <summary>
		/// Rebuilds the sample cards for the current edit set after a setting changes. It loads the
		/// current deck and builds the card image; if that returns zero or less, it reverts to the
		/// saved deck and stops. Otherwise each code of the set is parsed into a rank and suit and
		/// passed to cards.B. Then all sets reload, and deckChanged is set.
		/// </summary>
		public void ApplyCardSelection()
		{
			this.decks.LoadCurrentDeck(0);
			int curEditSet = this.decks.Options.DeckGenControlCurrentEditSet;
			if (this.cards.BuildCardImage() <= 0)
			{
				this.RevertToSavedDeck();
				return;
			}
			for (int i = 0; i < imageCounts[curEditSet]; i++)
			{
				int suit = 0;
				int rank = 0;
				string code = cardCodeSets[curEditSet].CardCodes[i];
				// The rank comes from the first character. A digit gives its own value, so '7'
				// gives 7 - 2 + 2 = 7. t, j, q and k give 10 to 13, and a gives 1. Any other
				// character leaves rank 0, and the code is skipped below.
				if (code[0] >= '2' && code[0] <= '9')
				{
					rank = code[0] - '2' + 2;
				}
				else if (code[0] == 't')
				{
					rank = 10;
				}
				else if (code[0] == 'j')
				{
					rank = 11;
				}
				else if (code[0] == 'q')
				{
					rank = 12;
				}
				else if (code[0] == 'k')
				{
					rank = 13;
				}
				else if (code[0] == 'a')
				{
					rank = 1;
				}

				// The suit comes from the second character: h is 0, s is 1, d is 2, c is 3. An
				// unknown letter keeps 0. For example, ts gives rank 10, suit 1.
				if (code[1] == 'h')
				{
					suit = 0;
				}
				else if (code[1] == 's')
				{
					suit = 1;
				}
				else if (code[1] == 'd')
				{
					suit = 2;
				}
				else if (code[1] == 'c')
				{
					suit = 3;
				}
				if (rank > 0)
				{
					this.cards.B(suit, rank);
				}
			}
			// cards.aA() runs once after all codes have been passed, before the images load.
			this.cards.aA();
			this.LoadImages(true);
			this.deckChanged = true;
		}

		/// <summary>
		/// Only InputEvent.Yc matters here. It clears waitingForRedraw, so stage 2 of the close
		/// sequence can move on.
		/// </summary>
		public override void OnEvent(InputEvent inputEvent)
		{
			if (inputEvent != InputEvent.Yc)
			{
				return;
			}
			if (this.waitingForRedraw)
			{
				this.waitingForRedraw = false;
			}
		}

		/// <summary>
		/// Applies and then refreshes the controls, without redrawing the thumbnails or the
		/// preview. It is used when a choice changes which controls are enabled.
		/// </summary>
		public void ApplyAndRefreshAll()
		{
			this.ApplyCardSelection();
			this.RefreshControls();
		}

		/// <summary>
		/// The main pip slider handlers apply only while the snapshot is not committed, and ignore
		/// a committed one. The handlers that follow repeat the same test.
		/// </summary>
		public void OnEditSetSliderChanged(Button.ButtonSnapshot snapshot)
		{
			if (!snapshot.IsCommitted)
			{
				this.ApplyCardSelection();
			}
		}

		public void OnShapeSliderChanged(Button.ButtonSnapshot snapshot)
		{
			if (!snapshot.IsCommitted)
			{
				this.ApplyCardSelection();
			}
		}

		public void OnBaseSliderChanged(Button.ButtonSnapshot snapshot)
		{
			if (!snapshot.IsCommitted)
			{
				this.ApplyCardSelection();
			}
		}

		public void OnSuitSliderChanged(Button.ButtonSnapshot snapshot)
		{
			if (!snapshot.IsCommitted)
			{
				this.ApplyCardSelection();
			}
		}

		public void OnRankSliderChanged(Button.ButtonSnapshot snapshot)
		{
			if (!snapshot.IsCommitted)
			{
				this.ApplyCardSelection();
			}
		}

		public void OnAceSliderChanged(Button.ButtonSnapshot snapshot)
		{
			if (!snapshot.IsCommitted)
			{
				this.ApplyCardSelection();
			}
		}

		public void ApplySelectionAndRefresh()
		{
			this.ApplyCardSelection();
			this.RefreshControls();
		}

		public void OnCourtSliderChanged(Button.ButtonSnapshot snapshot)
		{
			if (!snapshot.IsCommitted)
			{
				this.ApplyCardSelection();
			}
		}

		public void OnSideSliderChanged(Button.ButtonSnapshot snapshot)
		{
			if (!snapshot.IsCommitted)
			{
				this.ApplyCardSelection();
			}
		}

		public void OnSideWidthChanged(Button.ButtonSnapshot snapshot)
		{
			if (!snapshot.IsCommitted)
			{
				this.ApplyCardSelection();
			}
		}

		public void OnSideHeightChanged(Button.ButtonSnapshot snapshot)
		{
			if (!snapshot.IsCommitted)
			{
				this.ApplyCardSelection();
			}
		}

		/// <summary>
		/// Full refresh that ends by resetting the file time, so the change just made through the
		/// controls is not later reported by the poll in OnRedraw.
		/// </summary>
		public void ApplyAndRefreshPreview()
		{
			this.ApplyCardSelection();
			this.UpdatePreviewImage();
			this.RefreshControls();
			this.RefreshImages();
			this.CheckFileChanged(true);
		}

		public void OnBaseListSelected()
		{
			this.ApplyAndRefreshPreview();
		}

		public void OnRanksListSelected()
		{
			this.ApplyAndRefreshPreview();
		}

		public void OnSuitsListSelected()
		{
			this.ApplyAndRefreshPreview();
		}

		/// <summary>
		/// Driven by the jacks set list. It copies PaddingX into Width and Height and moves the
		/// queens and kings lists to match, so PaddingX 3 makes both select 3, then it refreshes.
		/// </summary>
		public void SyncCourtSelectionsA()
		{
			this.cards.DeckSettingsData.Width = this.cards.DeckSettingsData.PaddingX;
			this.cards.DeckSettingsData.Height = this.cards.DeckSettingsData.PaddingX;
			this.courtControls.bzH.SetSelection((int)this.cards.DeckSettingsData.Height, (sbyte)0);
			this.courtControls.bzg.SetSelection((int)this.cards.DeckSettingsData.Width, (sbyte)0);
			this.ApplyAndRefreshPreview();
		}

		/// <summary>
		/// Same for the queens set list, spreading Height to the other two.
		/// </summary>
		public void SyncCourtSelectionsB()
		{
			this.cards.DeckSettingsData.PaddingX = this.cards.DeckSettingsData.Height;
			this.cards.DeckSettingsData.Width = this.cards.DeckSettingsData.Height;
			this.courtControls.bzh.SetSelection((int)this.cards.DeckSettingsData.PaddingX, (sbyte)0);
			this.courtControls.bzg.SetSelection((int)this.cards.DeckSettingsData.Width, (sbyte)0);
			this.ApplyAndRefreshPreview();
		}

		/// <summary>
		/// Same for the kings set list, spreading Width to the other two.
		/// </summary>
		public void SyncCourtSelectionsC()
		{
			this.cards.DeckSettingsData.PaddingX = this.cards.DeckSettingsData.Width;
			this.cards.DeckSettingsData.Height = this.cards.DeckSettingsData.Width;
			this.courtControls.bzh.SetSelection((int)this.cards.DeckSettingsData.PaddingX, (sbyte)0);
			this.courtControls.bzH.SetSelection((int)this.cards.DeckSettingsData.Height, (sbyte)0);
			this.ApplyAndRefreshPreview();
		}

		public void OnAcesListSelected()
		{
			this.ApplyAndRefreshPreview();
		}

		/// <summary>
		/// Unlike ApplyAndRefreshPreview, this resets the file time before applying rather than
		/// after.
		/// </summary>
		public void RefreshAll()
		{
			this.CheckFileChanged(true);
			this.ApplyCardSelection();
			this.UpdatePreviewImage();
			this.RefreshControls();
			this.RefreshImages();
		}

		public void OnShapeListChanged()
		{
			this.RefreshAll();
		}

		public void OnSuitsListChanged()
		{
			this.RefreshAll();
		}

		public void OnBaseSelectionChanged()
		{
			this.RefreshAll();
		}

		public void OnRanksSelectionChanged()
		{
			this.RefreshAll();
		}

		/// <summary>
		/// Driven by the jacks item list. Layer is copied into GapX and GapY, the other two item
		/// lists are moved to match through A with zero flags, and a full refresh follows.
		/// </summary>
		public void SyncPipSelectionsA()
		{
			this.cards.DeckSettingsData.GapX = this.cards.DeckSettingsData.Layer;
			this.cards.DeckSettingsData.GapY = this.cards.DeckSettingsData.Layer;
			this.courtControls.bzE.A((int)this.cards.DeckSettingsData.GapY, (sbyte)0, (sbyte)0);
			this.courtControls.bze.A((int)this.cards.DeckSettingsData.GapX, (sbyte)0, (sbyte)0);
			this.RefreshAll();
		}

		/// <summary>
		/// Same for the queens item list, spreading GapY.
		/// </summary>
		public void SyncPipSelectionsC()
		{
			this.cards.DeckSettingsData.Layer = this.cards.DeckSettingsData.GapY;
			this.cards.DeckSettingsData.GapX = this.cards.DeckSettingsData.GapY;
			this.courtControls.bzd.A((int)this.cards.DeckSettingsData.Layer, (sbyte)0, (sbyte)0);
			this.courtControls.bze.A((int)this.cards.DeckSettingsData.GapX, (sbyte)0, (sbyte)0);
			this.RefreshAll();
		}

		/// <summary>
		/// Same for the kings item list, spreading GapX.
		/// </summary>
		public void SyncPipSelectionsB()
		{
			this.cards.DeckSettingsData.Layer = this.cards.DeckSettingsData.GapX;
			this.cards.DeckSettingsData.GapY = this.cards.DeckSettingsData.GapX;
			this.courtControls.bzd.A((int)this.cards.DeckSettingsData.Layer, (sbyte)0, (sbyte)0);
			this.courtControls.bzE.A((int)this.cards.DeckSettingsData.GapY, (sbyte)0, (sbyte)0);
			this.RefreshAll();
		}

		/// <summary>
		/// Applies only for a non-null snapshot that is not IsLocal.
		/// </summary>
		public void OnPipsChangedByUser(Button.ButtonSnapshot snapshot)
		{
			if (snapshot != null && !snapshot.IsLocal)
			{
				this.ApplyCardSelection();
			}
		}

		/// <summary>
		/// Keeps the background picker in step with ShowBorder and reapplies the selection.
		/// </summary>
		public void RefreshBaseColour()
		{
			((Button)this.baseControls.bZi).A(this.cards.RenderSettings.ShowBorder);
			this.ApplyCardSelection();
		}

		/// <summary>
		/// IsCommitted is overwritten with IsLocal, so the apply in OnCourtSelectionChanged runs
		/// only when the change is not local. The other three colour handlers below do the same.
		/// </summary>
		public void OnBackgroundToggled(Button.ButtonSnapshot snapshot)
		{
			snapshot.IsCommitted = snapshot.IsLocal;
			this.OnCourtSelectionChanged(snapshot);
		}

		public void OnFrameToggled(Button.ButtonSnapshot snapshot)
		{
			snapshot.IsCommitted = snapshot.IsLocal;
			this.OnCourtSelectionChanged(snapshot);
		}

		public void OnBorderToggled(Button.ButtonSnapshot snapshot)
		{
			snapshot.IsCommitted = snapshot.IsLocal;
			this.OnCourtSelectionChanged(snapshot);
		}

		public void OnCornerToggled(Button.ButtonSnapshot snapshot)
		{
			snapshot.IsCommitted = snapshot.IsLocal;
			this.OnCourtSelectionChanged(snapshot);
		}

		/// <summary>
		/// Passing null forces the apply, and then the controls refresh.
		/// </summary>
		public void ResetSelection()
		{
			this.OnCourtSelectionChanged(null);
			this.RefreshControls();
		}

		public void OnResetRequested()
		{
			this.ResetSelection();
		}

		public void OnRefreshRequested()
		{
			this.ApplyCardSelection();
			this.RefreshControls();
		}

		/// <summary>
		/// A null snapshot counts as uncommitted, so direct calls with null always apply.
		/// </summary>
		public void OnListSelectionChanged(Button.ButtonSnapshot snapshot)
		{
			if (snapshot == null || !snapshot.IsCommitted)
			{
				this.ApplyCardSelection();
			}
		}

		public void OnBaseListItemChanged(Button.ButtonSnapshot snapshot)
		{
			this.OnListSelectionChanged(snapshot);
		}

		public void OnRanksListItemChanged(Button.ButtonSnapshot snapshot)
		{
			this.OnListSelectionChanged(snapshot);
		}

		public void OnSuitsListItemChanged(Button.ButtonSnapshot snapshot)
		{
			this.OnListSelectionChanged(snapshot);
		}

		public void OnCourtListItemChanged(Button.ButtonSnapshot snapshot)
		{
			this.OnListSelectionChanged(snapshot);
		}

		public void OnCardsCommitRequested()
		{
			this.RefreshAll();
		}

		public void OnCourtSelectionChanged(Button.ButtonSnapshot snapshot)
		{
			if (snapshot == null || !snapshot.IsCommitted)
			{
				this.ApplyCardSelection();
			}
		}

		public void OnCourtSelectionChangedB(Button.ButtonSnapshot snapshot)
		{
			if (snapshot == null || !snapshot.IsCommitted)
			{
				this.ApplyCardSelection();
			}
		}

		public void OnMirroredChanged(Button.ButtonSnapshot snapshot)
		{
			if (snapshot == null || !snapshot.IsCommitted)
			{
				this.ApplyCardSelection();
			}
		}

		public void OnMirroredChangedB(Button.ButtonSnapshot snapshot)
		{
			if (snapshot == null || !snapshot.IsCommitted)
			{
				this.ApplyCardSelection();
			}
		}

		public void OnCourtPipsChanged(Button.ButtonSnapshot snapshot)
		{
			if (snapshot == null || !snapshot.IsCommitted)
			{
				this.ApplyCardSelection();
			}
		}

		/// <summary>
		/// Forces an apply by passing null.
		/// </summary>
		public void ClearCourtSelection()
		{
			this.OnCourtSelectionChanged(null);
		}

		public void OnCourtPipsCleared()
		{
			this.OnCourtSelectionChanged(null);
		}

		public void OnTextureScaleChanged(Button.ButtonSnapshot snapshot)
		{
			this.OnCourtSelectionChanged(snapshot);
		}

		public void OnTextureOffsetChanged(Button.ButtonSnapshot snapshot)
		{
			this.OnCourtSelectionChanged(snapshot);
		}

		public void OnTextureWidthChanged(Button.ButtonSnapshot snapshot)
		{
			this.OnCourtSelectionChanged(snapshot);
		}

		public void OnTextureHeightChanged(Button.ButtonSnapshot snapshot)
		{
			this.OnCourtSelectionChanged(snapshot);
		}

		/// <summary>
		/// Switches the edit set. Pending changes are applied first if there are any. Then only the
		/// newly current set's images are loaded, and the preview, controls and thumbnails are
		/// redrawn.
		/// </summary>
		public void OnEditSetSelected()
		{
			if (this.deckChanged)
			{
				this.ApplyCardSelection();
			}
			this.LoadImages(false);
			this.UpdatePreviewImage();
			this.RefreshControls();
			this.RefreshImages();
		}

		/// <summary>
		/// Tells the user how to edit element files outside the program. When ScreenMetrics exists
		/// and Sl is false, it instead asks with the DeckGen_SwitchToWindowedMode text and
		/// continues in OnWindowedDialogResult. Otherwise it sets two button labels, shows the
		/// joined text, and lets OnOpenFolderDialogResult handle the answer.
		/// </summary>
		public void PromptEditExternally()
		{
			if (this.bZK.ScreenMetrics != null && !this.bZK.ScreenMetrics.Sl)
			{
				base.window.b(null, Localization.D("DeckGen_SwitchToWindowedMode")?.CRz, new WindowManager.DialogCallback(this.OnWindowedDialogResult));
				return;
			}
			string str = Localization.D("DeckGen_EditFilesExternally")?.ToString() + "\n\n" + Localization.D("DeckGen_ChangeToPngFiles")?.ToString();
			base.window.a(Localization.D("Common_ButtonOk")?.CRz, Localization.D("Misc_OpenFolder")?.CRz);
			base.window.B(null, str, new WindowManager.DialogCallback(this.OnOpenFolderDialogResult));
		}

		/// <summary>
		/// Any result other than the default value ends here. Otherwise the edited file's path,
		/// passed through FontPathResolver.A, is shown with MacSystemServices.ShowInFileViewer.
		/// </summary>
		private void OnOpenFolderDialogResult(WindowManager.DialogResult result)
		{
			if (result != default(WindowManager.DialogResult))
			{
				return;
			}
			MacSystemServices.ShowInFileViewer(FontPathResolver.A(this.GetEditedFilePath(), true));
		}

		/// <summary>
		/// Only BSO continues. Sl is checked again because the state may have changed while the
		/// dialog was open, and changes are saved before bZK.aN() runs.
		/// </summary>
		public void OnWindowedDialogResult(WindowManager.DialogResult result)
		{
			if (result != WindowManager.DialogResult.BSO)
			{
				return;
			}
			if (this.bZK.ScreenMetrics != null && !this.bZK.ScreenMetrics.Sl)
			{
				this.SaveIfChanged();
				this.bZK.aN();
			}
		}

		/// <summary>
		/// With reset, stores the current file time and returns false. Otherwise it returns true
		/// once for each new time and stores that time. The nullable comparison treats null against
		/// null as equal, so a file that stays missing stays quiet, but a file appearing or
		/// vanishing counts as a change. When StringUtil.A holds for the path, it returns false
		/// without touching lastFileTime.
		/// </summary>
		public bool CheckFileChanged(bool reset)
		{
			string str = this.GetEditedFilePath();
			if (StringUtil.A(str))
			{
				return false;
			}
			DateTime? fileTime = FileStore.L(str);
			if (reset)
			{
				this.lastFileTime = fileTime;
				return false;
			}
			if (fileTime == this.lastFileTime)
			{
				return false;
			}
			this.lastFileTime = fileTime;
			return true;
		}

		/// <summary>
		/// Returns the path of the current edit set's external element file. It returns null for
		/// sets 0 and 1 and for any set whose selection is 0. Sets 2 to 8 map to elements 1 to 7,
		/// so set 4 with RightX 2 uses element 3. The true argument differs from the preview call
		/// in UpdatePreviewImage.
		/// </summary>
		private string GetEditedFilePath()
		{
			int curEditSet = this.decks.Options.DeckGenControlCurrentEditSet;
			if (curEditSet <= 1)
			{
				return null;
			}
			if ((curEditSet == 2 && this.cards.DeckSettingsData.LeftX == 0) || (curEditSet == 3 && this.cards.DeckSettingsData.LeftY == 0) || (curEditSet == 4 && this.cards.DeckSettingsData.RightX == 0) || (curEditSet == 5 && this.cards.DeckSettingsData.RightY == 0) || (curEditSet == 6 && this.cards.DeckSettingsData.Width == 0) || (curEditSet == 7 && this.cards.DeckSettingsData.Height == 0) || (curEditSet == 8 && this.cards.DeckSettingsData.PaddingX == 0))
			{
				return null;
			}
			switch (curEditSet)
			{
				case 2:
				{
					return this.cards.GetElementPath(1, null, true);
				}
				case 3:
				{
					return this.cards.GetElementPath(2, null, true);
				}
				case 4:
				{
					return this.cards.GetElementPath(3, null, true);
				}
				case 5:
				{
					return this.cards.GetElementPath(4, null, true);
				}
				case 6:
				{
					return this.cards.GetElementPath(5, null, true);
				}
				case 7:
				{
					return this.cards.GetElementPath(6, null, true);
				}
				case 8:
				{
					return this.cards.GetElementPath(7, null, true);
				}
				default:
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Calls the loader's IsTextureQualityReady with 0, then rebuilds the sample cards.
		/// </summary>
		public void ResetTextureQuality()
		{
			this.cardLoader.IsTextureQualityReady(0);
			this.ApplyCardSelection();
		}

		/// <summary>
		/// Used when building the card image fails. It saves pending changes, calls
		/// decks.IsCardsInitialized, clears previews, regenerates and redraws, in that order.
		/// </summary>
		public void RevertToSavedDeck()
		{
			this.SaveIfChanged();
			this.decks.IsCardsInitialized();
			this.ClearPreviews(false, true);
			this.TryGenerateDeck();
			this.RefreshControls();
			this.RefreshImages();
		}

		/// <summary>
		/// Returns true when either settings block differs from the snapshot. With cards or decks
		/// missing, it logs and reports no changes.
		/// </summary>
		private bool HasUnsavedChanges()
		{
			if (this.cards == null || this.decks == null)
			{
				Log2.LogNoteR(null);
				return false;
			}
			if (!DataHelpers.StructsEqual<CardsCore.Cards.CardFaceStyle>(this.savedStyle, this.cards.RenderSettings))
			{
				return true;
			}
			if (!DataHelpers.StructsEqual<CardsCore.Cards.CardLayout>(this.savedLayout, this.cards.DeckSettingsData))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Records changes only when there are any: it calls decks.IsCurrentDeckValid, then retakes
		/// the snapshot so the next check reports none.
		/// </summary>
		private void SaveIfChanged()
		{
			if (!this.HasUnsavedChanges())
			{
				return;
			}
			this.decks.IsCurrentDeckValid();
			this.savedStyle = this.cards.RenderSettings;
			this.savedLayout = this.cards.DeckSettingsData;
		}

		/// <summary>
		/// Public entry point that starts a close which saves and leaves.
		/// </summary>
		public void X() => RequestClose(true);
		private void RequestClose(bool leave = true)
		{
			this.StartClose(true, leave);
		}

		/// <summary>
		/// Arms the close sequence at stage 1 for the next OnRedraw, keeping the save and leave
		/// choices for stages 3 and 4.
		/// </summary>
		private void StartClose(bool save, bool leave)
		{
			this.closeStep = 1;
			this.closeSave = save;
			this.closeLeave = leave;
			this.waitingForRedraw = false;
		}

		/// <summary>
		/// Runs one close stage per call and returns true while a close is active, so OnRedraw does
		/// nothing else in the meantime. Stage 1 shows a wait message if the deck changed and
		/// starts waiting. Stage 2 holds until OnEvent clears the flag. Stage 3 saves if asked,
		/// clears the previews and applies generated output. Stage 4 closes the dialog, goes idle
		/// and leaves.
		/// </summary>
		private bool UpdateClose()
		{
			if (this.closeStep <= 0)
			{
				return false;
			}
			switch (this.closeStep)
			{
				case 1:
				{
					if (this.deckChanged)
					{
						// The message is shown one stage before the heavy work in stage 3, and
						// stage 2 holds until OnEvent reports Yc.
						window.C(null, Localization.B("DeckGen_GenDeckMessage", "Please wait...", false)?.CRz);
					}
					this.waitingForRedraw = true;
					this.closeStep++;
					break;
				}
				case 2:
				{
					if (!this.waitingForRedraw)
					{
						this.closeStep++;
					}
					break;
				}
				case 3:
				{
					if (this.closeSave)
					{
						this.SaveIfChanged();
					}
					// ClearPreviews gets closeSave as its save flag. A save requested here is
					// therefore attempted again there, where it finds no changes because the
					// snapshot was just retaken.
					this.ClearPreviews(false, this.closeSave);
					this.RefreshImages();
					this.ApplyGeneratedDeck(true);
					this.closeStep++;
					break;
				}
				case 4:
				{
					if (window.aN())
					{
						window.aS();
					}
					// closeStep is reset to 0 before leaving, so the next OnRedraw runs normally.
					this.closeStep = 0;
					// Leaves only when leave was requested and no fallback handled it: back
					// through window.A() when window.j() is set, otherwise it logs and calls
					// window.P().
					if (this.closeLeave && (this.fallbackHandler == null || !this.fallbackHandler.Invoke()))
					{
						if (base.window.j() != default(ScreenId))
						{
							window.A();
						}
						else
						{
							Log2.LogStep("No previous screen set.");
							window.P();
						}
					}
					break;
				}
			}
			return true;
		}

		/// <summary>
		/// Applies generated output only when the deck changed and IsInDeckGen holds. With apply,
		/// the deck is marked complete, regenerated and applied at the configured texture quality
		/// after the archive passes below, and deckChanged is cleared.
		/// </summary>
		private void ApplyGeneratedDeck(bool apply = true)
		{
			if (!this.deckChanged)
			{
				return;
			}
			if (!this.IsInDeckGen())
			{
				return;
			}
			// Two passes are made over the output archive. The second runs with cards.c toggled
			// from P() and toggled back afterwards, so the flag ends as it began. Each pass calls
			// h with the desktop deck index before and after reading the archive at GetOutputPath.
			for (int i = 0; i < 2; i++)
			{
				if (i == 1)
				{
					this.cards.c(!this.cards.P());
				}
				this.cards.h((int)this.decks.GetDesktopDeckIndex());
				ArchiveReader reader = new ArchiveReader();
				if (reader.A(this.cards.GetOutputPath(), null, true))
				{
					if (reader.B())
					{
						string text = reader.b();
						// Entries are read until reader.b() returns null. For each name that
						// passes StringUtil.a and ends in .tga, FileStore.G is called on the
						// resolved name when FileStore.h holds.
						while (text != null)
						{
							if (StringUtil.a(text) && text.EndsWith(".tga"))
							{
								string text2 = reader.A(text);
								if (FileStore.h(text2, false))
								{
									FileStore.G(text2, true);
								}
							}
							text = reader.b();
						}
						// reader.C() runs only when B() succeeded, and reader.c() whenever the
						// archive opened.
						reader.C();
					}
					reader.c();
				}
				if (i == 1)
				{
					this.cards.c(!this.cards.P());
				}
				this.cards.h((int)this.decks.GetDesktopDeckIndex());
			}
			// With apply false, only the archive passes run and deckChanged stays set.
			if (!apply)
			{
				return;
			}
			this.cards.MarkComplete();
			this.cardLoader.GenerateDeck(false, 0, true);
			this.decks.ApplyDeck(1, true, this.resolution.aWd.CardTexQuality, this.window);
			this.deckChanged = false;
		}

		/// <summary>
		/// Closes with save only after saveGameState has been set to zero or more. Otherwise it
		/// logs and the screen stays open.
		/// </summary>
		public void OnSaveRequested()
		{
			if (this.saveGameState < 0)
			{
				Log2.LogStep("Save game state not set.");
				return;
			}
			this.RequestClose(true);
		}

		/// <summary>
		/// Fills the static tables once for the type. imageCounts[i] must equal the length of
		/// cardCodeSets[i].CardCodes (12, 2, 6, 4, 13, 4, 4, 4, 4) and must never exceed
		/// MaxImagesPerSet. Sets 5 to 8 hold the aces, kings, queens and jacks of each suit, while
		/// sets 0 and 4 step through the ranks with the suits cycling.
		/// </summary>
		static DeckGenScreen()
		{
			imageCounts = new int[]
			{
				12,
				2,
				6,
				4,
				13,
				4,
				4,
				4,
				4
			};
			CardCodeSet[] array = new CardCodeSet[EditSetCount];
			array[0] = new CardCodeSet();
			array[0].CardCodes = new string[]
			{
				"2s",
				"3d",
				"4c",
				"5h",
				"6s",
				"7d",
				"8c",
				"9h",
				"ts",
				"jd",
				"qc",
				"kh"
			};
			array[1] = new CardCodeSet();
			array[1].CardCodes = new string[]
			{
				"2c",
				"qh"
			};
			array[2] = new CardCodeSet();
			array[2].CardCodes = new string[]
			{
				"3h",
				"5s",
				"8d",
				"jc",
				"qh",
				"as"
			};
			array[3] = new CardCodeSet();
			array[3].CardCodes = new string[]
			{
				"2h",
				"7s",
				"jd",
				"kc"
			};
			array[4] = new CardCodeSet();
			array[4].CardCodes = new string[]
			{
				"as",
				"2h",
				"3c",
				"4d",
				"5s",
				"6h",
				"7c",
				"8d",
				"9s",
				"th",
				"jc",
				"qd",
				"ks"
			};
			array[5] = new CardCodeSet();
			array[5].CardCodes = new string[]
			{
				"ah",
				"as",
				"ac",
				"ad"
			};
			array[6] = new CardCodeSet();
			array[6].CardCodes = new string[]
			{
				"kh",
				"ks",
				"kc",
				"kd"
			};
			array[7] = new CardCodeSet();
			array[7].CardCodes = new string[]
			{
				"qh",
				"qs",
				"qc",
				"qd"
			};
			array[8] = new CardCodeSet();
			array[8].CardCodes = new string[]
			{
				"jh",
				"js",
				"jc",
				"jd"
			};
			cardCodeSets = array;
		}

		/// <summary>
		/// Writes the chosen edit set into deck options. The bZP branch of OnCommand reloads from
		/// this value.
		/// </summary>
		private void OnEditSetChanged(Button control)
		{
			this.decks.Options.DeckGenControlCurrentEditSet = (sbyte)control.GetSelection();
		}

		/// <summary>
		/// Each setter below copies one control value into the matching field of RenderSettings or
		/// DeckSettingsData. The rebuild that makes the change visible comes from the OnCommand
		/// branch for the same control.
		/// </summary>
		private void OnEdgeModeChanged(Button control)
		{
			this.cards.RenderSettings.EdgeMode = (CardsCore.Cards.EdgeStyle)control.GetSByte();
		}

		private void OnBorderWidthChanged(SliderControl slider)
		{
			this.cards.RenderSettings.BorderWidth = slider.GetFloat();
		}

		private void OnInnerWidthChanged(SliderControl slider)
		{
			this.cards.RenderSettings.InnerSize.W = slider.GetFloat();
		}

		private void OnInnerHeightChanged(SliderControl slider)
		{
			this.cards.RenderSettings.InnerSize.H = slider.GetFloat();
		}

		private void OnInnerRectWidthChanged(SliderControl slider)
		{
			this.cards.RenderSettings.InnerRect.W = slider.GetFloat();
		}

		private void OnInnerRectHeightChanged(SliderControl slider)
		{
			this.cards.RenderSettings.InnerRect.H = slider.GetFloat();
		}

		private void OnInnerRectXChanged(SliderControl slider)
		{
			this.cards.RenderSettings.InnerRect.X = slider.GetFloat();
		}

		private void OnInnerRectYChanged(SliderControl slider)
		{
			this.cards.RenderSettings.InnerRect.Y = slider.GetFloat();
		}

		private void OnLayerChanged(Button control)
		{
			this.cards.RenderSettings.Layer = (sbyte)control.GetSelection();
		}

		private void OnOuterRectXChanged(SliderControl slider)
		{
			this.cards.RenderSettings.OuterRect.X = slider.GetFloat();
		}

		private void OnOuterRectYChanged(SliderControl slider)
		{
			this.cards.RenderSettings.OuterRect.Y = slider.GetFloat();
		}

		private void OnOuterRectWidthChanged(SliderControl slider)
		{
			this.cards.RenderSettings.OuterRect.W = slider.GetFloat();
		}

		private void OnOuterRectHeightChanged(SliderControl slider)
		{
			this.cards.RenderSettings.OuterRect.H = slider.GetFloat();
		}

		/// <summary>
		/// Names list entries from the card catalogue. The out value is discarded and the return
		/// value is shown.
		/// </summary>
		private string GetShapeItemName(int index, Button control)
		{
			string name;
			return this.cards.GetShapeName(index, out name);
		}

		/// <summary>
		/// Item lists store the value from by(), while set lists store the value from GetSelection.
		/// </summary>
		private void OnShapeItemChanged(Button control)
		{
			this.cards.DeckSettingsData.PaddingY = (short)control.by();
		}

		private void OnBaseSetChanged(Button control)
		{
			this.cards.DeckSettingsData.LeftX = (short)control.GetSelection();
		}

		private string GetBaseItemName(int index, Button control)
		{
			string name;
			return this.cards.GetBaseName(index, out name);
		}

		private void OnBaseItemChanged(Button control)
		{
			this.cards.DeckSettingsData.OffsetX = (short)control.by();
		}

		private void OnSuitsSetChanged(Button control)
		{
			this.cards.DeckSettingsData.LeftY = (short)control.GetSelection();
		}

		private string GetSuitsItemName(int index, Button control)
		{
			string name;
			return this.cards.GetSuitsName(index, out name);
		}

		private void OnSuitsItemChanged(Button control)
		{
			this.cards.DeckSettingsData.OffsetY = (short)control.by();
		}

		private void OnRanksSetChanged(Button control)
		{
			this.cards.DeckSettingsData.RightX = (short)control.GetSelection();
		}

		private string GetRanksItemName(int index, Button control)
		{
			string name;
			return this.cards.GetRanksName(index, out name);
		}

		private void OnRanksItemChanged(Button control)
		{
			this.cards.DeckSettingsData.MarginX = (short)control.by();
		}

		private void OnAcesSetChanged(Button control)
		{
			this.cards.DeckSettingsData.RightY = (short)control.GetSelection();
		}

		private string GetAcesItemName(int index, Button control)
		{
			string name;
			return this.cards.GetAcesName(index, out name);
		}

		private void OnAcesItemChanged(Button control)
		{
			this.cards.DeckSettingsData.MarginY = (short)control.by();
		}

		private void OnKingsSetChanged(Button control)
		{
			this.cards.DeckSettingsData.Width = (short)control.GetSelection();
		}

		/// <summary>
		/// The kings, queens and jacks item lists all take their names from GetJacksName, over the
		/// same GetCount5 entries.
		/// </summary>
		private string GetKingsItemName(int index, Button control)
		{
			string name;
			return this.cards.GetJacksName(index, out name);
		}

		private void OnKingsItemChanged(Button control)
		{
			this.cards.DeckSettingsData.GapX = (short)control.by();
		}

		private void OnQueensSetChanged(Button control)
		{
			this.cards.DeckSettingsData.Height = (short)control.GetSelection();
		}

		private string GetQueensItemName(int index, Button control)
		{
			string name;
			return this.cards.GetJacksName(index, out name);
		}

		private void OnQueensItemChanged(Button control)
		{
			this.cards.DeckSettingsData.GapY = (short)control.by();
		}

		private void OnJacksSetChanged(Button control)
		{
			this.cards.DeckSettingsData.PaddingX = (short)control.GetSelection();
		}

		private string GetJacksItemName(int index, Button control)
		{
			string name;
			return this.cards.GetJacksName(index, out name);
		}

		private void OnJacksItemChanged(Button control)
		{
			this.cards.DeckSettingsData.Layer = (short)control.by();
		}

		private void OnBackgroundColourChanged(ColourPicker picker)
		{
			this.cards.RenderSettings.Bar = picker.j();
		}

		private void OnShowBorderChanged(Button control)
		{
			this.cards.RenderSettings.ShowBorder = control.GetBool();
		}

		private void OnHighlightChanged(Button control)
		{
			this.cards.RenderSettings.IsHighlighted = control.GetBool();
		}

		private void OnTextAlignChanged(Button control)
		{
			this.cards.RenderSettings.TextAlign = (sbyte)control.GetSelection();
		}

		private void OnHeartsColourChanged(ColourPicker picker)
		{
			this.cards.RenderSettings.HeartsColour = picker.j();
		}

		private void OnDiamondsColourChanged(ColourPicker picker)
		{
			this.cards.RenderSettings.DiamondsColour = picker.j();
		}

		private void OnClubsColourChanged(ColourPicker picker)
		{
			this.cards.RenderSettings.ClubsColour = picker.j();
		}

		private void OnSpadesColourChanged(ColourPicker picker)
		{
			this.cards.RenderSettings.SpadesColour = picker.j();
		}

		private void OnLayerOrderChanged(Button control)
		{
			this.cards.RenderSettings.LayerOrder = (sbyte)control.GetSelection();
		}

		private void OnShadeChanged(Button control)
		{
			this.cards.RenderSettings.Shade = (sbyte)control.GetSelection();
		}

		private void OnMarginXChanged(SliderControl slider)
		{
			this.cards.RenderSettings.MarginRect.X = slider.GetFloat();
		}

		private void OnMarginYChanged(SliderControl slider)
		{
			this.cards.RenderSettings.MarginRect.Y = slider.GetFloat();
		}

		private void OnMarginWidthChanged(SliderControl slider)
		{
			this.cards.RenderSettings.MarginRect.W = slider.GetFloat();
		}

		private void OnMarginHeightChanged(SliderControl slider)
		{
			this.cards.RenderSettings.MarginRect.H = slider.GetFloat();
		}

		private void OnRotationChanged(SliderControl slider)
		{
			this.cards.RenderSettings.Rotation = slider.GetFloat();
		}

		private void OnDepthChanged(Button control)
		{
			this.cards.DeckSettingsData.Depth = (sbyte)control.GetSelection();
		}

		private void OnPaddingWidthChanged(SliderControl slider)
		{
			this.cards.RenderSettings.PaddingRect.W = slider.GetFloat();
		}

		private void OnPaddingHeightChanged(SliderControl slider)
		{
			this.cards.RenderSettings.PaddingRect.H = slider.GetFloat();
		}

		private void OnPaddingXChanged(SliderControl slider)
		{
			this.cards.RenderSettings.PaddingRect.X = slider.GetFloat();
		}

		private void OnPaddingYChanged(SliderControl slider)
		{
			this.cards.RenderSettings.PaddingRect.Y = slider.GetFloat();
		}

		private void OnTextScaleChanged(SliderControl slider)
		{
			this.cards.RenderSettings.TextScale = slider.GetFloat();
		}

		private void OnRankAlignChanged(Button control)
		{
			this.cards.RenderSettings.RankAlign = control.GetSByte();
		}

		private void OnIconAlignChanged(Button control)
		{
			this.cards.RenderSettings.IconAlign = (sbyte)control.GetSelection();
		}

		private void OnIconXChanged(SliderControl slider)
		{
			this.cards.RenderSettings.IconRect.X = slider.GetFloat();
		}

		private void OnIconYChanged(SliderControl slider)
		{
			this.cards.RenderSettings.IconRect.Y = slider.GetFloat();
		}

		private void OnIconWidthChanged(SliderControl slider)
		{
			this.cards.RenderSettings.IconRect.W = slider.GetFloat();
		}

		private void OnIconHeightChanged(SliderControl slider)
		{
			this.cards.RenderSettings.IconRect.H = slider.GetFloat();
		}

		/// <summary>
		/// Changes the shared resolution setting that ApplyGeneratedDeck later passes to ApplyDeck.
		/// </summary>
		private void OnTextureQualityChanged(Button control)
		{
			this.resolution.aWd.CardTexQuality = (sbyte)control.GetSelection();
		}
	}
}
