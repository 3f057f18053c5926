using System;
using App.Core;
using App.Menus;
using App.Widgets;
using CardsCore;
using Screens;
using Utilities;

namespace App.Cameras
{
	/// <summary>
	/// Builds the card-deck screens: the decks page of the options host (also a screen of its own)
	/// and the deck generator.
	/// </summary>
	public class DeckIds
	{
		public static readonly ScreenId aUU = new ScreenId("dDCK");
		public static readonly ScreenId aUW = new ScreenId("dDCo");
		public static readonly ScreenId aUu = new ScreenId("dGEN");
		public static readonly ScreenId aUv = aUu;
		public static readonly ScreenId aUV = new ScreenId("dNAM");

		public delegate Cards CardsSupplier();
		public delegate DeckManager DecksSupplier();
		public delegate CardDeckLoader LoadCardsSupplier();

		private readonly ScreenHost screens;
		private readonly ActionIds actions;
		private readonly DeckScreen deckScreen;
		private readonly DeckGenScreen deckGenScreen;

		public DeckIds(ScreenHost screens, LaunchManager launcher, ActionIds actions, FileSystem files, ContentLoader loader, bool extraOptions,
			CardsSupplier cardsSupplier, DecksSupplier decksSupplier, LoadCardsSupplier loadCardsSupplier, DeckGenScreen.FallbackHandler fallback,
			Func<string> userName, Func<string> userCountry, bool showFourColsLock, bool fourColsLocked, string fourColsLockMessage)
		{
			this.screens = screens;
			this.actions = actions;
			Log2.LogCondition(this.screens != null, "No screens");
			deckScreen = new DeckScreen(screens, launcher, actions, files, loader, extraOptions, cardsSupplier, decksSupplier, loadCardsSupplier, showFourColsLock, fourColsLocked, fourColsLockMessage);
			deckGenScreen = new DeckGenScreen(screens, launcher, actions, cardsSupplier, decksSupplier, loadCardsSupplier, fallback);
		}

		public DeckScreen A()
		{
			return deckScreen;
		}

		public DeckGenScreen a()
		{
			return deckGenScreen;
		}

		/// <summary>
		/// Registers the decks screen and the deck generator and adds the decks page to the
		/// options host; every registration is tried.
		/// </summary>
		public bool c()
		{
			bool s = true;
			if (!screens.AddScreen(aUU, deckScreen))
			{
				s = false;
			}
			if (!screens.AddScreen(aUu, deckGenScreen))
			{
				s = false;
			}
			ActionIds.OptionsScreen options = actions?.A(false);
			if (options == null || !options.A(new EngineConstants.PageDescriptor
			{
				CRg = aUW,
				CRH = new EngineConstants.LocalizedText("Decks", "Options_DecksTitleShort"),
				CRh = new EngineConstants.LocalizedText("Card Decks", "Options_DecksTitle"),
				CRI = new EngineConstants.CommandHandler(deckScreen.OnCommand),
				CRi = new EngineConstants.ScreenGetter(((Control)deckScreen).BindContext),
				CRj = new EngineConstants.RefreshHandler(deckScreen.OnRedraw),
				CRK = new EngineConstants.EnabledGetter(deckScreen.OnLoad),
				CRJ = new EngineConstants.ConfirmHandler(deckScreen.TryFinishEditing)
			}))
			{
				s = false;
			}
			return s;
		}

		/// <summary>
		/// True unless a deck screen is mid-edit and cannot be left now.
		/// </summary>
		public bool d()
		{
			bool finished;
			deckScreen.TryFinishEditing(false, out finished);
			return finished;
		}

		public void D()
		{
			deckScreen.OnLoad();
			deckGenScreen.OnLoad();
		}

		public void E()
		{
			deckScreen.OnRedraw();
		}
	}
}
