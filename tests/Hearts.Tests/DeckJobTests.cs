using System;
using System.IO;
using System.Reflection;
using App.Cameras;
using App.Core;
using App.Menus;
using App.Widgets;
using CardsCore;
using Engine;
using Game;
using Screens;
using Xunit;

namespace Hearts.Tests
{
    /// <summary>
    /// Card deck jobs on a started game: a user deck is created, changed in the deck generator and
    /// deleted.
    /// </summary>
    [Collection("Files")]
    public class DeckJobTests
    {
        /// <summary>A game (FlowTests.WithGame) that reads the deck settings and elements from Assets.</summary>
        internal static void WithDecks(Action<HeartsForm, HeartsGame> test)
        {
            string folder = Directory.GetCurrentDirectory();
            string root = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "Assets", "Cards"))) root = Path.GetDirectoryName(root);
            try
            {
                Directory.SetCurrentDirectory(root);
                FlowTests.WithGame((form, game) =>
                {
                    // As the program does once it has made its game; one frame starts the graphics
                    // the deck's elements are read with.
                    form.RunOneFrame();
                    game.ResetCards();
                    Assert.True(((ScreenHost)game.GetStateMachine()).Initialize());
                    test(form, game);
                });
            }
            finally
            {
                Directory.SetCurrentDirectory(folder);
            }
        }

        internal static void InstallDeck(DeckManager decks, string name)
        {
            Assert.Equal(1, decks.InstallDeck(name, null));
            decks.SaveSettings();
        }

        /// <summary>
        /// Create with a typed name makes the deck's folder, chooses the new user deck and opens it
        /// in the deck generator.
        /// </summary>
        [Fact]
        public void CreateMakesTheNamedDeckAndOpensItInTheGenerator() => WithDecks((form, game) =>
        {
            GameScreen screens = game.GetStateMachine();
            DeckScreen page = screens.Decks.A();
            // What the name dialog holds when OK is pressed on "Mine".
            typeof(DeckScreen).GetField("newDeckName", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, new StringHolder("Mine"));
            page.OnNewDeckNameEntered(WindowManager.DialogResult.BSO, null);

            DeckManager decks = game.GetGameRules();
            Assert.Equal("Mine", decks.Options.CurDeckNameDesktop);
            Assert.True(game.GetCards().A(decks.GetCurrentDeckIndex()).IsUserDeck());
            Assert.Equal(DeckIds.aUu, ((ScreenHost)screens).GetCurrentScreen());
        });

        /// <summary>
        /// A change in the generator (a coloured base, two side pips) is drawn in the deck's faces
        /// and, once saved as the generator's close saves it, read back with the deck.
        /// </summary>
        [Fact]
        public void AGeneratorChangeIsDrawnInTheFacesAndKeptWithTheDeck() => WithDecks((form, game) =>
        {
            DeckManager decks = game.GetGameRules();
            Cards cards = game.GetCards();
            InstallDeck(decks, "Mine");
            decks.Options.CurDeckNameDesktop = "Mine";
            game.GetStateMachine().GoTo(DeckIds.aUu, null);

            cards.RenderSettings.ShowBorder = true;
            cards.RenderSettings.BaseColour = new ColourRGB(0f, 0f, 1f);
            cards.RenderSettings.Layer = 2;
            game.GetStateMachine().Decks.a().ApplyCardSelection();

            ColourBase face = new ColourBase();
            Assert.True(face.LoadTga(cards.m() + "/Mine/2s.tga", false));
            ColourBase.Pixel middle = face.Pixels[face.Pixels.Length / 2 + face.Width / 2];
            Assert.True(middle.B > 200 && middle.R < 50, middle.R + " " + middle.G + " " + middle.B);

            Assert.True(decks.IsCurrentDeckValid());
            Assert.True(cards.LoadDeckSettings("Mine"));
            Assert.True(cards.RenderSettings.ShowBorder);
            Assert.Equal(2, cards.RenderSettings.Layer);
        });

        /// <summary>
        /// Deleting the chosen user deck removes its folder and the deck from the list, and the
        /// default deck is chosen again.
        /// </summary>
        [Fact]
        public void DeletingTheChosenUserDeckFallsBackToTheDefaultDeck() => WithDecks((form, game) =>
        {
            DeckManager decks = game.GetGameRules();
            InstallDeck(decks, "Mine");
            decks.Options.CurDeckNameDesktop = "Mine";

            Assert.True(decks.ValidateUserDeck(out string path));
            Assert.False(Directory.Exists(path));
            Assert.Null(decks.FindDeckIndex("Mine"));
            Assert.Equal(DeckManager.DefaultDeckName, decks.Options.CurDeckNameDesktop);
        });

        /// <summary>
        /// Deleting the chosen user deck on the decks page leaves Belgian 1 chosen with no Unlock
        /// button: Unlock belongs to the locked pack decks only.
        /// </summary>
        [Fact]
        public void DeletingADeckOnThePageOffersNoUnlockForTheDefaultDeck() => WithDecks((form, game) =>
        {
            DeckManager decks = game.GetGameRules();
            InstallDeck(decks, "Mine");
            decks.Options.CurDeckNameDesktop = "Mine";
            GameScreen screens = game.GetStateMachine();
            // Options, then its Decks tab.
            screens.GoTo(ActionIds.Options, null);
            Assert.True(screens.Actions.A(false).B(DeckIds.aUW));
            DeckScreen page = screens.Decks.A();

            // Yes on the page's "Delete Deck" question.
            typeof(DeckScreen).GetMethod("OnDeleteConfirmed", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, new object[] { WindowManager.DialogResult.BSO });
            Assert.Equal(DeckManager.DefaultDeckName, decks.Options.CurDeckNameDesktop);
            Assert.True(page.UnlockButton.IsHidden());
        });

        /// <summary>
        /// A picture chosen for the first user card-back slot becomes the card back in use.
        /// </summary>
        [Fact]
        public void AChosenPictureBecomesTheCardBack() => WithDecks((form, game) =>
        {
            DeckManager decks = game.GetGameRules();
            GameScreen screens = game.GetStateMachine();
            screens.GoTo(DeckIds.aUU, null);
            DeckScreen page = screens.Decks.A();
            string picture = Path.Combine(Path.GetTempPath(), "hearts-back-" + Guid.NewGuid().ToString("N") + ".tga");
            ColourBase image = new ColourBase();
            Assert.True(image.Create(8, 8, 32));
            Assert.True(image.A(picture));
            try
            {
                // The "+" slot clicked (slot 22, the first user slot), then the open panel's file.
                typeof(DeckScreen).GetField("cardEditNum", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, 22);
                page.SetCardBackImage(picture);
                Assert.Equal(22, decks.Options.CurBackDesktop);
                Assert.NotNull(decks.Options.UserCardBacksDesktop[0]);
                Assert.True(page.LoadCardBack(22));
            }
            finally
            {
                File.Delete(picture);
            }
        });

        /// <summary>
        /// The chosen user deck, card back and four-colour lock are saved with the player's options
        /// and chosen again when the options load, as after a restart.
        /// </summary>
        [Fact]
        public void TheChosenDeckIsKeptWithThePlayersOptions() => WithDecks((form, game) =>
        {
            // A player with its files, as Load starts one.
            Account.LoginSession.Initialize(true, true, 2, 3, false, true, true, 4, true);
            LaunchManager modules = (LaunchManager)typeof(HeartsForm).GetField("launchManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            Assert.True(modules.Display.TryLoadUser("Bea", null, true, out string error, out bool converted, out bool newUser, out Account2 bea), error);
            game.StartSession(bea, false, false);
            DeckManager decks = game.GetGameRules();
            InstallDeck(decks, "Mine");
            decks.Options.CurDeckNameDesktop = "Mine";
            decks.Options.CurBackDesktop = 4;
            decks.Options.LockFourCols = true;
            Assert.True(game.GetGame().CaptureOptions());

            decks.Options.CurDeckNameDesktop = DeckManager.DefaultDeckName;
            decks.Options.CurBackDesktop = 0;
            decks.Options.LockFourCols = false;
            Assert.True(game.GetGame().LoadOptions(false, false));
            Assert.Equal("Mine", decks.Options.CurDeckNameDesktop);
            Assert.Equal(4, decks.Options.CurBackDesktop);
            Assert.True(decks.Options.LockFourCols);
        });
    }
}
