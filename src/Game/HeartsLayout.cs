namespace Game
{
	/// <summary>
	/// Lays out the cards on the table.
	/// </summary>
	public class HeartsLayout
	{
		private HeartsGame game;
		private byte checkLow;
		private byte checkHigh;
		public float cardWidth;
		public float cardHeight;
		public float halfWidth;
		public float halfHeight;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Game.HeartsLayout"/> class.
		/// </summary>
		/// <param name="game"></param>
		public HeartsLayout(HeartsGame game)
		{
			this.game = game;
			Utilities.Log2.LogCondition(this.game != null, "No game");
			
			// These fixed marker values are checked by ValidateCards to detect a corrupted
			// instance.
			checkLow = 11;
			checkHigh = 22;
			cardWidth = 60;
			cardHeight = 60;
		}
		
		/// <summary>
		/// Checks that the class is intact.
		/// </summary>
		/// <returns></returns>
		public bool ValidateCards()
		{
			if (checkLow != 11 || checkHigh != 22) { Utilities.Log2.LogStep("HeartsCards class not ok."); return false; }
			return true;
		}

		/// <summary>
		/// Sets up the cards and applies the specified layout.
		/// </summary>
		/// <param name="layout">The layout.</param>
		public void ApplyLayout(Utilities.DisplayProfile.Layout layout = Utilities.DisplayProfile.Layout.Unset)
		{
			game.GetDealer().Initialize(new App.Cameras.CardDeckLoader.StatusCallback(this.IsFourColumns), layout);
			
			game.GetCards().C();
			
			if (Utilities.DeviceDetector.IsHybridPhoneOrTablet())
			{
				game.GetCards().B(2f);
			}
			else
			{
				game.GetCards().B(2.5f);
			}
			
			// Zero sizes are passed here, and the dealer and layout scaler set the card size,
			// which the half sizes are then taken from.
			ApplyLayoutSize(0, 0, layout);
			game.GetUiPanels().A(game.GetResolutionSettings().BoardTexQuality);
		}
		
		/// <summary>
		/// Applies the layout size and updates the card size.
		/// </summary>
		/// <param name="width"></param>
		/// <param name="height"></param>
		/// <param name="layout">Layout</param>
		public void ApplyLayoutSize(float width, float height, Utilities.DisplayProfile.Layout layout = Utilities.DisplayProfile.Layout.Unset)
		{
			game.GetDealer().ApplyLayout(width, height, layout);
			
			App.Core.LayoutScaler.TryApplyLayoutSize(game.GetProgram(), game.GetTimers(), game.GetUiPanels(), layout, out cardWidth, out cardHeight, true);
			halfWidth = cardWidth * 0.5f;
			halfHeight = cardHeight * 0.5f;
			game.GetCards().SetDrawCallback(new CardsCore.Cards.CardDrawCallback(this.RejectCardSelect));
		}
		
		/// <summary>
		/// Gets whether four columns are locked.
		/// </summary>
		/// <returns></returns>
		public bool IsFourColumns()
		{
			if (game == null) { Utilities.Log2.LogStep("No game."); return false; }
			if (game.GetGameRules().auG.LockFourCols) { return true; }
			return false;
		}

		/// <summary>
		/// Handles the specified menu choice.
		/// </summary>
		/// <param name="choice"></param>
		/// <returns></returns>
		public bool HandleMenuChoice(int choice)
		{
			// The layout is applied before any deal so cards are placed at the current size.
			ApplyLayoutSize(0, 0); // set layout before deal

			if (choice == 0)
			{
				if (Utilities.DeviceDetector.IsHybridDesktopOrOff())
				{
					game.GetUiPanels().a();
				}
				game.GetUiPanels().G();
			}
			else if (choice == 1)
			{
				if (!game.GetDealer().SetupCards(game.GetGameRules())) { return false; }
			}
			
			return true;
		}

		/// <summary>
		/// Card draw callback; not expected to be called.
		/// </summary>
		/// <param name="card"></param>
		public void RejectCardSelect(CardsCore.Card card)
		{
			Utilities.Log2.LogStep("Should not be called");
		}
		
		/// <summary>
		/// Releases the dealt cards.
		/// </summary>
		public void ResetLayout()
		{
			game.GetDealer().ReleaseCards();
		}
	}
}
