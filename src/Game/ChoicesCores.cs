/*
 * Holds the card game's rule settings and the helpers that read them. GameOptions keeps a grid of
 * small option cells and turns them into target scores, flags and a special card. HandColourizer
 * sorts players by score and picks a display colour for each. MoveRequester copies board and round
 * state into a GameInput, asks a HeartsPlayer for a pass, play or shoot choice, and checks the
 * answer against the hand. These three classes each take the same GameContext and call GetGame on
 * it in their constructors. ResourcePaths lists asset locations and PackLoader builds the single
 * shop item for the card pack.
 */
using App.Menus;
using CardsCore;
using System;
using System.ComponentModel;
using Utilities;

namespace Game
{
    /////

    public partial class GameOptions
    {
        /// <summary>
        /// Each named group counts up from 0. IsValidOptions uses Mode0, Speed2, PassRule0 and
        /// Mode1 only for their numeric values as range bounds, so changing any of these values
        /// also moves those checks.
        /// </summary>
        public const int PassRule0 = 0;
        public const int PassRule1 = 1;
        public const int PassRule2 = 2;
        public const int PassRule3 = 3;

        public const int Mode0 = 0;
        public const int Mode1 = 1;
        public const int Mode2 = 2;

        public const int Difficulty0 = 0;
        public const int Difficulty1 = 1;
        public const int Difficulty2 = 2;

        public const int Speed0 = 0;
        public const int Speed1 = 1;
        public const int Speed2 = 2;
        public const int Timer0 = 0;
        public const int Timer1 = 1;
        public const int Timer2 = 2;
        public const int Timer3 = 3;
        public const int Tempo0 = 0;
        public const int Tempo1 = 1;
        public const int Tempo2 = 2;
        public const int Theme0 = 0;
        public const int Theme1 = 1;
        public const int Theme2 = 2;
        public const int Layout0 = 0;
        public const int Layout1 = 1;
        public const int Layout2 = 2;
        public const int Layout3 = 3;
        public const int Level0 = 0;
        public const int Level1 = 1;
        public const int Level2 = 2;
        public const int Level3 = 3;
        public const int Stage0 = 0;
        public const int Stage1 = 1;
        public const int Stage2 = 2;
        public const int Stage3 = 3;
        public const int Stage4 = 4;
        public const int Stage5 = 5;
        public const int Stage6 = 6;

        private readonly HeartsGame heartsGame;
        private readonly GameContext context;

        /// <summary>
        /// Set to the default rules by the constructor. The getters below read their cells from
        /// GetCurrentRules(false) rather than from this field.
        /// </summary>
        private GameData.CellGrid options;

        public GameOptions(GameContext context)
        {
            this.context = context;
            heartsGame = this.context.GetGame();
            ResetRules(ref options);
        }

        /// <summary>
        /// Starts from option set 0 and then overrides Cell01 with 2, the last index into WinScores
        /// and ScoreSteps. Fresh rules therefore give a target of 500 with bonus scoring on, or 100
        /// with it off.
        /// </summary>
        public static void ResetRules(ref GameData.CellGrid rules)
        {
            rules = DefaultOptionSets[0];
            SetDefaultLevel(ref rules);
        }

        public static void SetDefaultLevel(ref GameData.CellGrid rules)
        {
            rules.Cell01 = 2;
        }

        /// <summary>
        /// Cell01 picks a slot shared by both score tables, and Cell02 picks the table. With Cell01
        /// = 1 the result is 350 when bonus is on and 75 when it is off. An index outside 0..2 is
        /// logged and treated as 0, giving 200 or 50, so a bad grid does not throw here.
        /// </summary>
        public int GetWinScore()
        {
            int index = this.GetCurrentRules(false).Cell01;
            if (index < 0 || index >= WinScores.Length)
            {
                Log2.LogStep("Bad index " + index.ToString() + ".");
                index = 0;
            }
            if (this.IsBonusEnabled() > 0)
            {
                return WinScores[index];
            }
            return ScoreSteps[index];
        }

        /// <summary>
        /// The label arrays hold the same numbers as text, in the same order; keep each pair in
        /// step when editing.
        /// </summary>
        public static readonly int[] WinScores = new int[] { 200, 350, 500 };
        public static readonly string[] WinScoreLabels = new string[] { "200", "350", "500" };
        /// <summary>
        /// Returns Cell02. Callers test it as greater than zero, so any positive value counts as
        /// on, though IsValidOptions accepts only 0 and 1.
        /// </summary>
        public sbyte IsBonusEnabled()
        {
            return this.GetCurrentRules(false).Cell02;
        }

        public static readonly int[] ScoreSteps = new int[] { 50, 75, 100 };
        public static readonly string[] ScoreStepLabels = new string[] { "50", "75", "100" };
        /// <summary>
        /// Counts the points in one deal by walking ranks 2 through 14, thirteen ranks. With bonus
        /// on, each rank adds its own value: 2+3+...+14 = 104, plus 25 gives 129. With bonus off,
        /// each rank adds 1: 13 plus 13 gives 26. No rule cell other than Cell02 affects the total.
        /// </summary>
        public int GetTotalPoints()
        {
            int total = 0;
            for (int rank = 2; rank <= 14; rank++)
            {
                if (this.IsBonusEnabled() > 0)
                {
                    total += rank;
                }
                else
                {
                    total++;
                }
            }
            if (this.IsBonusEnabled() > 0)
            {
                total += 25;
            }
            else
            {
                total += 13;
            }
            return total;
        }

        public sbyte GetFlagW()
        {
            return this.GetCurrentRules(false).Cell03;
        }

        public sbyte GetFlagX()
        {
            return this.GetCurrentRules(false).Cell04;
        }

        /// <summary>
        /// GetFlagY reads Cell06 and GetFlagZ reads Cell05, the reverse of the letter order. Cell05
        /// is also the cell the special-card methods below test.
        /// </summary>
        public sbyte GetFlagY()
        {
            return this.GetCurrentRules(false).Cell06;
        }

        public sbyte GetFlagZ()
        {
            return this.GetCurrentRules(false).Cell05;
        }

        /// <summary>
        /// Cell05 selects the special card: 1 gives the jack of diamonds, 2 gives the ten of
        /// diamonds, and 0 or any other value gives null, meaning no special card. BuildMoveData
        /// passes this result on as the bonus card.
        /// </summary>
        public CardAtom GetSpecialCard()
        {
            if (this.GetCurrentRules(false).Cell05 == 1)
            {
                return new CardAtom(Cards.Suit.Diamonds, Cards.Rank.Jack);
            }
            if (this.GetCurrentRules(false).Cell05 == 2)
            {
                return new CardAtom(Cards.Suit.Diamonds, Cards.Rank.Ten);
            }
            return null;
        }

        /// <summary>
        /// Applies the same Cell05 mapping as GetSpecialCard to a Card; a null card is never
        /// special.
        /// </summary>
        public bool IsSpecialCard(Card card)
        {
            if (card == null)
            {
                return false;
            }
            if (this.GetCurrentRules(false).Cell05 == 1 && card.Matches(Cards.Suit.Diamonds, Cards.Rank.Jack))
            {
                return true;
            }
            if (this.GetCurrentRules(false).Cell05 == 2 && card.Matches(Cards.Suit.Diamonds, Cards.Rank.Ten))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same test for a CardBasic, done through HasSuitAndRank. This overload has no null check,
        /// so the caller must pass a usable value.
        /// </summary>
        public bool IsSpecialBasic(CardBasic card)
        {
            if (this.GetCurrentRules(false).Cell05 == 1 && card.HasSuitAndRank(Cards.Suit.Diamonds, Cards.Rank.Jack))
            {
                return true;
            }
            if (this.GetCurrentRules(false).Cell05 == 2 && card.HasSuitAndRank(Cards.Suit.Diamonds, Cards.Rank.Ten))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only when Cell07 equals 0; BuildMoveData passes this on as twoOfClubsStarts.
        /// </summary>
        public bool IsZeroFlag()
        {
            if (this.GetCurrentRules(false).Cell07 == PassRule0)
            {
                return true;
            }
            return false;
        }

        public sbyte GetFlagQ()
        {
            return this.GetCurrentRules(false).Cell08;
        }

        public sbyte GetFlagR()
        {
            return this.GetCurrentRules(false).Cell09;
        }

        /// <summary>
        /// Accepted ranges by cell: Cell01 0..2; Cell02, Cell03, Cell04, Cell06 and Cell07 0..1;
        /// Cell05, Cell08 and Cell09 0..2. Failing any one check returns false at once, and values
        /// are never clamped here.
        /// </summary>
        public static bool IsValidOptions(in GameData.CellGrid rules)
        {
            if (rules.Cell01 < Mode0 || rules.Cell01 > Speed2)
            {
                return false;
            }
            if (rules.Cell02 < 0 || rules.Cell02 >= 2)
            {
                return false;
            }
            if (rules.Cell03 < 0 || rules.Cell03 >= 2)
            {
                return false;
            }
            if (rules.Cell04 < 0 || rules.Cell04 >= 2)
            {
                return false;
            }
            if (rules.Cell05 < 0 || rules.Cell05 >= 3)
            {
                return false;
            }
            if (rules.Cell06 < 0 || rules.Cell06 >= 2)
            {
                return false;
            }
            if (rules.Cell07 < PassRule0 || rules.Cell07 > Mode1)
            {
                return false;
            }
            if (rules.Cell08 < 0 || rules.Cell08 >= 3)
            {
                return false;
            }
            if (rules.Cell09 < 0 || rules.Cell09 >= 3)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Preset rule grids, of which ResetRules copies entry 0. The argument order of the
        /// CellGrid constructor decides which cell each column lands in, so check it before editing
        /// a row.
        /// </summary>
        public static readonly GameData.CellGrid[] DefaultOptionSets = new GameData.CellGrid[]
        {
            new GameData.CellGrid(-1, 0, 1, 0, 0, 0, 0, 0, 2),
            new GameData.CellGrid(-1, 1, 1, 1, 0, 0, 0, 0, 2),
            new GameData.CellGrid(-1, 1, 0, 0, 0, 1, 1, 1, 0),
            new GameData.CellGrid(-1, 0, 1, 1, 1, 0, 0, 0, 2),
            new GameData.CellGrid(-1, 1, 1, 1, 1, 0, 0, 0, 2),
        };
    }


    //////
    public class HandColourizer
    {
        private readonly HeartsGame game;
        private readonly GameContext context;

        // Temporary to use for displaying.
        private HandColourizer.SortEntry[] entries = new HandColourizer.SortEntry[5];

        /// <summary>
        /// Builds one SortEntry for each of the five slots, so Recolour and GetEntry never find a
        /// null in entries.
        /// </summary>
        public HandColourizer(GameContext context)
        {
            this.context = context;
            game = this.context.GetGame();
            for (int index = 0; index < 5; index++)
            {
                entries[index] = new HandColourizer.SortEntry();
            }
        }

        /// <summary>
        /// Replaces every entry with a blank one, dropping names, scores and colours, then resets
        /// the game's animator.
        /// </summary>
        public void Reset()
        {
            for (int index = 0; index < 5; index++)
            {
                entries[index] = new HandColourizer.SortEntry();
            }
            game.GetAnimator().Reset();
        }

        public void Clear() => Reset();

        internal void Refresh()
        {
            Recolour();
        }

        /// <summary>
        /// Returns at once if the context is not ready. Otherwise it pushes each player's score to
        /// that player's label, fills and sorts the entries by score, gives each entry a colour,
        /// and finally refreshes the animator. NumPlayers must be from 1 to 5, since entries has
        /// five slots and entries[NumPlayers - 1] is read.
        /// </summary>
        internal void Recolour()
        {
            if (!context.IsReady(false))
            {
                return;
            }
            ref GameTypes.GameVariables Current_BetStates = ref context.GetVariables();
            bool P = false;
            // Label slots may be null; players in those slots simply get no label update.
            for (sbyte tempPlayer = 0; tempPlayer < Current_BetStates.NumPlayers; tempPlayer++)
            {
                if (context.ScoreLabels[tempPlayer] != null)
                {
                    context.ScoreLabels[tempPlayer]!.SetScore(Current_BetStates.Players[tempPlayer].Score);
                }
            }

            // Slot keeps each player's seat index so that it survives the sort that follows.
            for (sbyte tempPlayer = 0; tempPlayer < Current_BetStates.NumPlayers; tempPlayer++)
            {
                HandColourizer.SortEntry entry = entries[tempPlayer];
                entry.Slot = tempPlayer;
                entry.Name = Current_BetStates.Players[tempPlayer].GetName();
                entry.Score = Current_BetStates.Players[tempPlayer].Score;
            }
            // Only the first NumPlayers entries are sorted. CompareTo orders by rising score, so
            // entries[0] has the lowest score and the last used entry has the highest.
            Array.Sort(entries, 0, Current_BetStates.NumPlayers);
            // P becomes true once the highest score has reached the target from GetWinScore. For
            // example, with a target of 100 and scores 40, 40 and 105, it is set.
            if (entries[Current_BetStates.NumPlayers - 1].Score >= context.Options.GetWinScore())
            {
                P = true;
            }

            // green is the theme green darkened by 0.1; red is the theme red darkened by 0.2 and
            // then lightened by 0.1.
            Engine.ColourRGBA colour = new Engine.ColourRGBA(in ThemeColours.Green);
            Engine.ColourRGBA green = colour.Darken(0.1f);
            colour = new Engine.ColourRGBA(in ThemeColours.Red);
            colour = colour.Darken(0.2f);
            Engine.ColourRGBA red = colour.Lighten(0.1f);
            for (sbyte index = 0; index < Current_BetStates.NumPlayers; index++)
            {
                SortEntry entry = entries[index];
                // When P is set, entries with the lowest score are green, those with the highest
                // score are red, and the rest are dark grey. With scores 40, 40 and 105, both 40s
                // are green and 105 is red. If every score ties, all entries are green because the
                // lowest-score test runs first.
                if (P)
                {
                    // Order is important.  It handles ties well that way.
                    if (entry.Score == entries[0].Score)
                    {
                        entry.Colour = green;
                    }
                    else if (entry.Score == entries[Current_BetStates.NumPlayers - 1].Score)
                    {
                        entry.Colour = red;
                    }
                    else
                    {
                        entry.Colour = (Engine.ColourRGBA)InGameMenu.DarkGreyColour;
                    }
                }
                else
                {
                    // Before the target is reached, each colour comes from BlendScoreColour, given
                    // the score, dark grey as the first colour and red as the second; how the
                    // score maps between them is decided by that method.
                    SortEntry target = entry;
                    GameContext ctx = context;
                    short value = entry.Score;
                    colour = (Engine.ColourRGBA)InGameMenu.DarkGreyColour;
                    target.Colour = ctx.BlendScoreColour(value, in colour, in red);
                }
            }

            game.GetAnimator().Refresh();
        }

        /// <summary>
        /// Valid indexes are 0..4; entries beyond NumPlayers hold whatever the last Recolour or
        /// Reset left there. After Recolour, index order is sorted score order, not seat order, so
        /// use Slot to find the seat.
        /// </summary>
        public HandColourizer.SortEntry GetEntry(int index)
        {
            if (index < 0 || index >= 5)
            {
                return null;
            }
            return entries[index];
        }

        //A holder class for sorting
        public class SortEntry : System.IComparable
        {
            public sbyte Slot;
            public short Score;
            public string Name;
            public Engine.ColourRGBA Colour;

            /// <summary>
            /// Scores are shorts widened to int before the subtraction, so the difference cannot
            /// overflow. Equal scores fall back to names in reverse order, because other.Name is
            /// compared against this Name; when scores tie, the other entry's Name must not be
            /// null.
            /// </summary>
            public int CompareTo(object obj)
            {
                SortEntry other = (SortEntry)obj;
                if (other.Score != Score)
                {
                    return Score - other.Score;
                }
                return other.Name.CompareTo(Name);
            }

        }
    }

    /////

    public class MoveRequester
    {
        public enum MoveKind
        {
            First = 0,
            Second = 1,
            Third = 2,
            Fourth = 3
        }

        private HeartsForm form;
        private HeartsGame game;
        private GameContext context;
        /// <summary>
        /// Throttling state for up to five seats: the time of each seat's last pass and play
        /// request, and its hand size at the last play request. replayDelay is measured in the same
        /// units as form.CurrentTime.
        /// </summary>
        private double[] lastPassTimes;
        private double[] lastPlayTimes;
        private short[] lastHandCounts;
        private sbyte lastPlayer;
        private double replayDelay = 0.5;

        public MoveRequester(GameContext context)
        {
            this.context = context;
            game = this.context.GetGame();
            form = game.GetProgram();
            lastPassTimes = new double[5];
            lastPlayTimes = new double[5];
            lastHandCounts = new short[5];
            lastPlayer = -1;
        }

        /// <summary>
        /// Unless force is set, a seat may ask again only after Settings.PassDelay has passed since
        /// its last try. The timestamp is stored before the setup check, so a call that fails later
        /// still restarts the wait. On success, the three chosen cards are in that seat's
        /// CardsToPass and each one has been found in the hand.
        /// </summary>
        public bool RequestPass(sbyte player, bool force = false)
        {
            if (!force && form.CurrentTime < lastPassTimes[player] + game.GetHeartsGame().Settings.PassDelay)
            {
                return false;
            }
            lastPassTimes[player] = form.CurrentTime;
            ref GameTypes.GameVariables BS = ref context.GetVariables();
            if (!BS.IsSetUp(true))
            {
                return false;
            }
            // A count other than 3 is only logged; the later check still demands exactly three
            // cards from the chooser.
            if (BS.StartNumCardsToPass != 3)
            {
                Log2.LogStep("This function only supports 3 cards.");
            }

            GameContext.PassingPlayerVars PassingVars = game.GetHeartsGame().GetPlayerVars().PassingVars.Players[player];
            // Old selections are cleared first, so if the chooser returns nothing usable the seat
            // holds no stale pick.
            for (int j = 0; j < BS.StartNumCardsToPass; j++)
            {
                PassingVars.CardsToPass[j].Clear();
            }
            // BuildMoveData returns null when the game is not set up; that case is already
            // excluded above, so the chooser gets a filled GameInput.
            HeartsPlayer computer = new(BuildMoveData(), HeartsPlayer.PlayerAction.PassCards, player);
            CardsCore.CardAtomGroup? passCards = computer.GetPassCards();
            if (passCards == null)
            {
                Log2.LogStep("Could not get cards to pass.");
                return false;
            }
            if (passCards.NumCards != 3)
            {
                Log2.LogStep(string.Format("Got {0} card(s).", passCards.NumCards));
                return false;
            }
            CardsCore.CardGroup hand = context.Board.Seats[player].Hand;
            for (int i = 0; i < BS.StartNumCardsToPass; i++)
            {
                PassingVars.CardsToPass[i] = new(passCards.CardAt(i));
            }
            // Each chosen card must be present in the hand. The first missing card is logged and
            // the call fails, although CardsToPass keeps the new cards.
            for (int j = 0; j < BS.StartNumCardsToPass; j++)
            {
                if (!hand.FindCard(in PassingVars.CardsToPass[j], true).HasValue)
                {
                    Log2.LogStep(string.Format("Card {0} [{1}] not in hand {2}.", (object)j, (object)PassingVars.CardsToPass[j], (object)player));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A repeat is blocked only when all of these hold: not forced, same seat as the previous
        /// call, less than replayDelay since that seat's last play request, and the hand size
        /// unchanged. For example, if seat 2 asks at 10.0 with 13 cards, a request at 10.3 with 13
        /// cards is refused, but one at 10.3 with 12 cards or at 10.6 goes ahead.
        /// </summary>
        public bool RequestPlay(sbyte player, bool force = false)
        {
            CardsCore.CardGroup hand = game.GetHeartsGame().Board.Seats[player].Hand;
            if (!force && player == lastPlayer && form.CurrentTime < lastPlayTimes[player] + replayDelay && hand.CountCards() == lastHandCounts[player])
            {
                return false;
            }
            // The throttle state is updated before the chooser runs, so a failed choice also
            // starts a new delay window.
            lastPlayTimes[player] = form.CurrentTime;
            lastHandCounts[player] = hand.CountCards();
            lastPlayer = player;
            HeartsPlayer computer = new(BuildMoveData(), HeartsPlayer.PlayerAction.PlayCard, player);
            CardsCore.CardAtom? chosen = computer.ChooseCardToPlay();
            if (chosen == null)
            {
                Log2.LogStep("Could not get card to play.");
                return false;
            }
            GameContext.PlayingPlayerVars PlayingVars = context.GetPlayerVars().PlayingVars.Players[player];
            PlayingVars.CardToPlay = new(chosen);
            // d records whether the chosen card is in the hand, and setting i to NumCards ends the
            // loop at the first match. The chosen card is stored in CardToPlay even when it is not
            // found.
            bool d = false;
            for (int i = 0; i < hand.Contents.NumCards; i++)
            {
                if (hand.CardItems[i].Matches(PlayingVars.CardToPlay))
                {
                    d = true;
                    i = hand.Contents.NumCards;
                }
            }
            if (!d)
            {
                Log2.LogStep(string.Format("Card [{0}] not in hand {1}.", (object)PlayingVars.CardToPlay, (object)player));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Clears ShootType to -1 before asking, so any failure leaves -1 behind. Only 0 and 1 are
        /// accepted; any other answer is logged and turned into -1, which is also the return value.
        /// </summary>
        public sbyte RequestShootType(sbyte player)
        {
            if (!context.GetVariables().IsSetUp(true))
            {
                return -1;
            }
            GameContext.PlayingPlayerVars PlayingVars = context.GetPlayerVars().PlayingVars.Players[player];
            PlayingVars.ShootType = -1;
            HeartsPlayer computer = new(BuildMoveData(), HeartsPlayer.PlayerAction.ChooseShoot, player);
            sbyte? q = computer.ChooseScoreDirection();
            if (q == null)
            {
                Log2.LogStep("Could not get shoot type.");
                return -1;
            }
            PlayingVars.ShootType = q.Value;
            if ((sbyte)PlayingVars.ShootType < 0 || (sbyte)PlayingVars.ShootType > 1)
            {
                Log2.LogStep("Invalid shoot type " + PlayingVars.ShootType.ToString() + " received.");
                PlayingVars.ShootType = -1;
            }
            if ((sbyte)PlayingVars.ShootType < 0)
            {
                return -1;
            }
            return (sbyte)PlayingVars.ShootType;
        }

        /// <summary>
        /// Fills a new GameInput with rule options from context.Options, a CardAtomGroup for each
        /// pile of each seat, each player's name, score, stats and pass target, and a record for
        /// each of the first NumTricks tricks. Returns null when the game is not set up.
        /// </summary>
        internal HeartsPlayer.GameInput BuildMoveData()
        {
            ref GameTypes.GameVariables BS = ref context.GetVariables();
            if (!BS.IsSetUp(true))
            {
                return null;
            }
            HeartsPlayer.GameInput input = new()
            {
                playerCount = BS.NumPlayers,
                leaderIndex = BS.RoundState.LeaderIndex,
                startingPlayer = BS.RoundState.StartingPlayer,
                passRules = new HeartsPlayer.PassRules() { passCount = BS.StartNumCardsToPass },
                options = new HeartsPlayer.PlayerOptions()
                {
                    gameLength = (short)context.Options.GetWinScore(),
                    extendedScoring = context.Options.IsBonusEnabled() > 0,
                    strictHeartsLead = context.Options.GetFlagW() > 0,
                    queenIsPoint = context.Options.GetFlagX() > 0,
                    pointsOnFirstTrick = context.Options.GetFlagY() > 0,
                    bonusCard = context.Options.GetSpecialCard(),
                    twoOfClubsStarts = context.Options.IsZeroFlag(),
                    shootRule = (HeartsPlayer.ShootRule)context.Options.GetFlagR(),
                },
                playerInfos = new HeartsPlayer.PlayerInfo?[BS.NumPlayers],
                deck = null,
                hands = new CardsCore.CardAtomGroup?[BS.NumPlayers],
                passedCards = new CardsCore.CardAtomGroup?[BS.NumPlayers],
                playedCards = new CardsCore.CardAtomGroup?[BS.NumPlayers],
                wonCards = new CardsCore.CardAtomGroup?[BS.NumPlayers],
                scoreCards = new CardsCore.CardAtomGroup?[BS.NumPlayers],
                trickHistory = new(),
                debugMode = false,
                debugPlayer = null,
                verboseLog = true,
                resetPassing = false,
                resetHands = false,
                resetOwnHand = true
            };
            // Every per-seat array was sized by NumPlayers above, and the seat loops run to
            // playerCount, which holds the same value.
            input.deck = new CardsCore.CardAtomGroup(context.Board.Deck);
            for (sbyte h = 0; h < input.playerCount; h++)
            {
                input.hands[h] = new CardsCore.CardAtomGroup(context.Board.Seats[h].Hand);
                input.passedCards[h] = new CardsCore.CardAtomGroup(context.Board.Seats[h].Passed);
                input.playedCards[h] = new CardsCore.CardAtomGroup(context.Board.Seats[h].Played);
                input.wonCards[h] = new CardsCore.CardAtomGroup(context.Board.Seats[h].Won);
                input.scoreCards[h] = new CardsCore.CardAtomGroup(context.Board.Seats[h].ScoreCards);
            }
            for (sbyte i = 0; i < input.playerCount; i++)
            {
                ref GameTypes.PlayerState state = ref BS.Players[i];
                HeartsPlayer.PlayerInfo?[] infos = input.playerInfos;

                infos[i] = new()
                {
                    name = state.GetName(),
                    score = state.Score,
                    stats = state.Details
                };
                // A negative Target leaves passTarget at its default; only zero or positive
                // targets are passed on.
                if (BS.PassState.Players[i].Target >= 0)
                {
                    input.playerInfos[i]!.passTarget = BS.PassState.Players[i].Target;
                }
            }
            // A trick whose Cards array is null still gets a record with its leader and winner but
            // no cards. Otherwise NumPlayers cards are read, so Cards must hold at least that
            // many.
            for (int j = 0; j < BS.RoundState.NumTricks; j++)
            {
                GameTypes.TrickState trick = BS.RoundState.Tricks[j];
                HeartsPlayer.TrickRecord record = new()
                {
                    leader = trick.Leader,
                    winner = trick.Winner,
                    cards = new((string?)null)
                };
                if (trick.Cards != null)
                {
                    for (int card = 0; card < BS.NumPlayers; card++)
                    {
                        record.cards.AddCard(in trick.Cards[card], false);
                    }
                }
                input.trickHistory.Add(record);
            }
            return input;
        }
    }


    /// <summary>
    /// Paths built from ContentRootPath are static readonly because they depend on
    /// DeviceDetector.AssetsFolder at run time; the const paths are fixed strings starting at
    /// Content/.
    /// </summary>
    public class ResourcePaths
    {
        public const string ButtonsImage = "Buttons.png";
        public const string NullPath0 = null;
        public static readonly string ContentRootPath = DeviceDetector.AssetsFolder;
        public static readonly string PassingVarsPath = ResourcePaths.ContentRootPath + "/Hearts/Main/PVars.json";
        public static readonly string ScoresBackgroundPath = ResourcePaths.ContentRootPath + "/Hearts/Misc/ScoresBg.png";
        public static readonly string MiscSheetPath = ResourcePaths.ContentRootPath + "/Hearts/Misc/Misc.png";
        public static readonly string BrokenHeartPath = ResourcePaths.ContentRootPath + "/Hearts/Misc/BrokenHeart.tga";
        public static readonly string BlackLadyPath = ResourcePaths.ContentRootPath + "/Hearts/Misc/BlackLady.tga";

        // This one is a png.
        public static readonly string MainTextPath = ResourcePaths.ContentRootPath + "/Hearts/MainHeartsText.png";
        /// <summary>
        /// Holds the same string as MainTextPath.
        /// </summary>
        public static readonly string MainTextAlias = ResourcePaths.MainTextPath;
        public static readonly string NullPath4 = null;
        public static readonly string PeopleFolderPath = ResourcePaths.ContentRootPath + "/Hearts/People";
        public const string MiscImage = "Content/Common/Misc/ME_Misc.png";
        public const string NullPath1 = null;
        public const string NullPath2 = null;
        public const string NullPath3 = null;
        public static readonly string TutorialReplayPath = ResourcePaths.ContentRootPath + "/Hearts/Misc/Tutorial.rep";
        public static readonly string HowToPlayPath = ResourcePaths.ContentRootPath + "/Hearts/Misc/HowToPlay.txt";
        public static readonly string TipsPath = ResourcePaths.ContentRootPath + "/Hearts/Misc/Tips.txt";


        public const double MusicLength = 1374.7;
        public const string MenuMusicPath = "Content/Common/Music/MenuMusic";

        public const string DealSound1 = "Content/Cards/Sounds/Deal01.wav";
        public const string DealSound2 = "Content/Cards/Sounds/Deal02.wav";
        public const string DealSound3 = "Content/Cards/Sounds/Deal03.wav";
        public const string DealSound4 = "Content/Cards/Sounds/Deal04.wav";
        public const string DealSound5 = "Content/Cards/Sounds/Deal05.wav";
        public const string CardDropSound1 = "Content/Cards/Sounds/CardDrop1.wav";
        public const string CardDropSound2 = "Content/Cards/Sounds/CardDrop2.wav";
        public const string CardDropSound3 = "Content/Cards/Sounds/CardDrop3.wav";
        public const string CardDropSound4 = "Content/Cards/Sounds/CardDrop4.wav";
        public const string CardDropSound5 = "Content/Cards/Sounds/CardDrop5.wav";
        public const string CardPickupSound1 = "Content/Cards/Sounds/CardPickup1.wav";
        public const string CardPickupSound2 = "Content/Cards/Sounds/CardPickup2.wav";
        public const string CardPickupSound3 = "Content/Cards/Sounds/CardPickup3.wav";
        public const string CardPickupSound4 = "Content/Cards/Sounds/CardPickup4.wav";
        public const string CardPickupSound5 = "Content/Cards/Sounds/CardPickup5.wav";
        public const string BrokenSound = "Content/Hearts/Sounds/Broken.wav";
        public const string BlackLadySound = "Content/Hearts/Sounds/BlackLady.wav";
        public const string BonusSound = "Content/Hearts/Sounds/Bonus.wav";
        public const string MoonSound1 = "Content/Hearts/Sounds/Moon1.wav";
        public const string MoonSound2 = "Content/Hearts/Sounds/Moon2.wav";
        public const string MoonSound3 = "Content/Hearts/Sounds/Moon3.wav";
        public const string LoseGameSound = "Content/Hearts/Sounds/LoseGame.wav";
        public const string MiddleGameSound = "Content/Hearts/Sounds/MiddleGame.wav";
        public const string WinGameSound = "Content/Hearts/Sounds/WinGame.wav";
    }

    internal static class PackLoader
    {
        // Returns null on an error.
        public static Screens.ItemPurchaseScreen.ShopItem LoadPack(HeartsGame game, int packIndex, out int packCount)
        {
            // packCount is always set to 1, so only index 0 passes the range check; any other
            // index is logged and returns null.
            packCount = 1;
            if (packIndex < 0 || packIndex >= packCount)
            {
                Log2.LogStep("Bad curPack number: " + packIndex.ToString());
                return null;
            }
            if (game.GetCards() == null)
            {
                Log2.LogStep("No cards.");
                return null;
            }
            Screens.ItemPurchaseScreen.ShopItem ol = new()
            {
                ItemId = Cards.DlcPack,
                GameCode = 'S',
                ItemCode = 'C',
                StorageId = "SolCardDecks1Path",
                Url = "https://cardpacks.example/pack1/pack1.html"
            };
            // GetPackInfo fills Name, Description and Pages. If it reports failure, the partly
            // built item is dropped and null is returned.
            if (!game.GetCards().GetPackInfo(out ol.Name, out ol.Description, out ol.Pages))
            {
                return null;
            }
            ol.IsOwned = game.GetCards().IsPackOwned();
            return ol;
        }

        /// <summary>
        /// Null items are logged and rejected. Only the card-pack item id is recognised here: it is
        /// valid exactly when the cards object exists and reports the pack installed. Any other id
        /// is logged and gives false.
        /// </summary>
        public static bool IsPackValid(HeartsGame game, Screens.ItemPurchaseScreen.ShopItem item)
        {
            if (item == null)
            {
                Log2.LogNoteD(null);
                return false;
            }
            if (item.ItemId == Cards.DlcPack)
            {
                return game.GetCards()?.IsPackInstalled() ?? false;
            }
            Log2.LogStep("Unexpected code: " + item.ItemId.ToString());
            return false;
        }
    }
}
