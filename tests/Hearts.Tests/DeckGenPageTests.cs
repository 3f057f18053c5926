using System.Collections.Generic;
using System.IO;
using App.Cameras;
using App.Menus;
using App.Widgets;
using CardsCore;
using Engine;
using Game;
using Microsoft.Xna.Framework;
using Screens;
using Utilities;
using Xunit;

namespace Hearts.Tests
{
    /// <summary>
    /// The deck generator's pages on a started game (DeckJobTests.WithDecks): the rows a user
    /// reads and clicks.
    /// </summary>
    [Collection("Files")]
    public class DeckGenPageTests
    {
        /// <summary>The generator opened on a new user deck, as Create opens it.</summary>
        private static DeckGenScreen OpenGenerator(HeartsGame game)
        {
            DeckJobTests.InstallDeck(game.GetGameRules(), "Mine");
            game.GetGameRules().Options.CurDeckNameDesktop = "Mine";
            game.GetStateMachine().GoTo(DeckIds.aUu, null);
            DeckGenScreen gen = game.GetStateMachine().Decks.a();
            // The faces the pages preview are made.
            gen.ApplyCardSelection();
            return gen;
        }

        /// <summary>The swatch on the row a label names.</summary>
        private static ColourPicker Row(DeckGenScreen gen, string label)
        {
            List<Button> buttons = gen.bZL.Bq();
            Button text = buttons.Find(b => b.Kind == Button.ButtonKind.Space && b.IsVisible() && b.GetText() == label);
            return (ColourPicker)buttons.Find(b => b is ColourPicker && b.Extent.Y == text.Extent.Y);
        }

        private static string Saved(ColourRGB c) => c.R.ToString("F5") + " " + c.G.ToString("F5") + " " + c.B.ToString("F5");

        /// <summary>
        /// On the Suits page each row's swatch sets the colour of the suit its label names, as the
        /// deck's saved settings tell.
        /// </summary>
        [Fact]
        public void EachSuitsRowSetsTheSuitItNames() => DeckJobTests.WithDecks((form, game) =>
        {
            DeckGenScreen gen = OpenGenerator(game);
            game.GetGameRules().Options.DeckGenControlCurrentEditSet = 3;
            gen.OnEditSetSelected();
            string[] suits = { "HEARTS", "SPADES", "DIAMONDS", "CLUBS" };
            ColourRGB[] steps = { Colour.White, Colour.Gray, Colour.Black, Colour.SlateGray };
            for (int i = 0; i < suits.Length; i++)
            {
                ColourPicker row = Row(gen, suits[i][0] + suits[i].Substring(1).ToLowerInvariant());
                for (int click = 0; click <= i; click++) row.Step(1);
            }

            Assert.True(game.GetGameRules().IsCurrentDeckValid());
            Cards cards = game.GetCards();
            string text = File.ReadAllText(cards.GetDeck("Mine").GetSettingsPath(cards.DecksPath, false));
            for (int i = 0; i < suits.Length; i++)
            {
                Assert.Contains("MCG_" + suits[i] + "_COL: " + Saved(steps[i]), text);
            }
        });

        /// <summary>
        /// After a deck is saved and opened again, a click on the Background swatch steps to the
        /// colour after the saved one, and a right click steps back.
        /// </summary>
        [Fact]
        public void ASwatchStepsOnFromTheSavedColourAndBackOnARightClick() => DeckJobTests.WithDecks((form, game) =>
        {
            Cards cards = game.GetCards();
            DeckJobTests.InstallDeck(game.GetGameRules(), "Mine");
            game.GetGameRules().Options.CurDeckNameDesktop = "Mine";
            cards.RenderSettings.ShowBorder = true;
            cards.RenderSettings.BaseColour = Colour.DarkSlateBlue;
            Assert.True(game.GetGameRules().IsCurrentDeckValid());
            Assert.True(cards.LoadDeckSettings("Mine"));
            game.GetStateMachine().GoTo(DeckIds.aUu, null);
            DeckGenScreen gen = game.GetStateMachine().Decks.a();
            game.GetGameRules().Options.DeckGenControlCurrentEditSet = 2;
            gen.OnEditSetSelected();
            ColourPicker swatch = Row(gen, "Background");
            // Opened as the program's LoadAssets opens it.
            game.GetMenu().a(true);

            Click(form, game.GetMenu(), swatch, 0);
            Assert.Equal(Colour.BlueA2, cards.RenderSettings.BaseColour);
            Click(form, game.GetMenu(), swatch, 1);
            Assert.Equal(Colour.DarkSlateBlue, cards.RenderSettings.BaseColour);
        });

        internal static void Click(HeartsForm form, WindowManager menu, Button button, sbyte which)
        {
            Size screen = form.ScreenMetrics.a();
            Vector2 at = new Vector2((button.Extent.X + button.Extent.W / 2f) / screen.W, (button.Extent.Y + button.Extent.H / 2f) / screen.H);
            menu.A(new InputEvents.InputEvent { BJZ = InputEvents.InputKind.BJt, BJz = at });
            menu.A(new InputEvents.InputEvent { BJZ = InputEvents.InputKind.BJU, BJz = at, BjA = which, Bja = true });
            menu.A(new InputEvents.InputEvent { BJZ = InputEvents.InputKind.BJU, BJz = at, BjA = which, Bja = false });
        }

        /// <summary>
        /// On the Kings, Queens and Jacks pages (and Pips, Ranks) every shown control lies in the
        /// window, and no shown preview card shares its place with a row or the Back button.
        /// </summary>
        [Fact]
        public void EveryCourtRowIsInTheWindowAndNoPreviewCoversARow() => DeckJobTests.WithDecks((form, game) =>
        {
            DeckGenScreen gen = OpenGenerator(game);
            Dimension area = gen.bZL.GetBounds();
            // The preview slots, shown while they hold a picture.
            List<Button> slots = new List<Button> { gen.bZR, gen.bza, gen.bzB };
            for (Button slot = gen.bZr; slot != gen.bzA.GetNext(); slot = slot.GetNext()) slots.Add(slot);
            foreach (sbyte set in new sbyte[] { 6, 7, 8, 0, 4 })
            {
                game.GetGameRules().Options.DeckGenControlCurrentEditSet = set;
                gen.OnEditSetSelected();
                List<Button> shown = gen.bZL.Bq().FindAll(b => b.IsVisible() && (b.Picture.Priority > 0 || !slots.Contains(b)));
                List<Button> previews = shown.FindAll(b => b.Picture.Priority > 0);
                Assert.NotEmpty(previews);
                foreach (Button b in shown)
                {
                    Assert.True(b.Extent.Y >= area.Y && b.Extent.Bottom <= area.Bottom, set + ": " + b.Label + " off the window");
                    foreach (Button p in previews)
                    {
                        bool apart = p == b || b.Extent.Right <= p.Extent.X || p.Extent.Right <= b.Extent.X || b.Extent.Bottom <= p.Extent.Y || p.Extent.Bottom <= b.Extent.Y;
                        Assert.True(apart, set + ": " + p.Label + " covers " + b.Label);
                    }
                }
            }
        });
    }
}
