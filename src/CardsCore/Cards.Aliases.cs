using Utilities;

namespace CardsCore
{
    public partial class Cards
    {
        // Ids handed to the upgrade handler (SetUpdateHandler) by the deck screen's More button.
        public int ff;
        public int fg;

        private string settingsDeck;

        public bool SetupDesktopPaths(string settingsPath, string elementsPath, string customPath, string deckGenPath) => SetPaths(settingsPath, elementsPath, customPath, deckGenPath);

        public void SetPathCallback(PathCallback callback) => SetFaceProvider(callback);

        public void SetXFileCallback(PlayRules callback) => SetBackProvider(callback);

        public void SetFilenameCallback(CardRenderer callback) => SetThemeSource(callback);

        public void FinishSetup() => UseTgaDefaults();

        public void SetupGeometry(float width, float height, float depth, float scaleX, float scaleY, float scaleZ) => SetCardSize(width, height, depth, scaleX, scaleY, scaleZ);

        public void SetupMirroredCards(float width, float height, float thickness, float model) => SetScales(width, height, thickness, model);

        public bool CardsCacheSetStaticSize(sbyte quality, sbyte texQuality) => SetPrintMode(quality, texQuality);

        public sbyte GenerateDeckDesktop(string name, sbyte texQuality, bool justTest) => GenerateDeck(name, texQuality, justTest);

        public DeckInfo GetCardDeckDesktopByName(string name) => GetDeck(name);

        public DeckInfo GetDeckInfo(short index) => GetDeckByIndex(index);

        public DeckInfo b(string name) => GetDeck(name);

        public bool DeckExists(string name, bool report) => HasDeck(name, report);

        public bool LoadACardFace(Suit suit, Rank rank) => LoadCardFace(suit, rank);

        public void SetUserDeckLocations(string[] locations) => SetCustomDecks(locations);

        /// <summary>
        /// Switches the generated-deck folder to the two- or four-colour variant; false while no
        /// deck-gen folder is set.
        /// </summary>
        public bool CheckNeedToRebuildOpponentDeck(bool fourColours)
        {
            SetFourColumns(fourColours);
            return StringUtil.HasText(GeneratedCardsDir);
        }

        public bool LoadDeckSettings(string name)
        {
            if (!LoadGenSettings(name))
            {
                return false;
            }
            settingsDeck = name;
            return true;
        }

        /// <summary>
        /// Writes the settings being edited back to the deck they were loaded from, then reads the
        /// deck list again, so a user deck made or removed since is known by its name.
        /// </summary>
        public bool SaveSettings()
        {
            bool saved = StringUtil.HasText(settingsDeck) && SaveDeck(settingsDeck);
            LoadDecks();
            return saved;
        }

        /// <summary>
        /// Sets the named deck's elements and output folder from the settings as they are now
        /// (edited or loaded), so its faces can be drawn; the settings file is not read again.
        /// </summary>
        public bool LoadDeck(string name, sbyte texQuality)
        {
            short? deck = FindDeckIndex(name);
            return deck.HasValue && GenerateDeckImages(name, texQuality) && SelectDeck(deck.Value);
        }

        public bool IsInitialized() => LoadDecks();

        public bool IsLoaded() => PathsSetUp && DeckCount() > 0;

        public bool IsBusy() => IsAnyAnimating();

        // Set only when an upgrade handler is installed (reduced edition): letter cards and the
        // three reduced backs, and no user decks (see LoadDecks).
        public bool LetterCardsOnly() => HasUpdateHandler();

        public bool e() => LetterCardsOnly();

        public void A(uint id) => NotifyUpdate(id);

        public string m() => GetDeckGenPath();

        public bool n() => LoadDecks();

        public short o() => DeckCount();

        public bool k() => IsPackInstalled();

        public bool L() => IsPackOwned();

        public bool P() => IsFourColumns();

        public bool c(bool fourColours) => SetFourColumns(fourColours);

        public bool h(int deck) => SelectDeck(deck);

        public bool B(int suit, int rank) => DrawCard(suit, rank);

        public bool h() => IsAnyAnimating();

        public void C() => InitAnimations();

        public void B(float lift) => SetSpacing(lift);

        public void ApplyScale(float cardsPerSecond) => SetAnimationSpeed(cardsPerSecond);

        public void aA() => ResetSlots();

        public partial class ElementSpec
        {
            public string Bch => Key;
            public string BcI => Value;
        }

        public partial struct CardLayout
        {
            public short BbY => LeftX;
            public short Bby => LeftY;
            public short BbZ => RightX;
            public short Bbz => RightY;
            public short BCC => Width;
        }
    }
}
