using System;
using App.Widgets;
using Microsoft.Xna.Framework;
using Utilities;

namespace CardsCore
{
    /// <summary>
    /// A laid-out group of displayed cards (a hand, a pile, a trick): the cards, where the group
    /// stands and how its cards are spread.
    /// </summary>
    public class CardGroup
    {
        public enum AlignType : sbyte
        {
            None,
            OnTop,
            Stacked,
            Spread,
            HorzFromCenter,
            HorzFanTop,
            HorzFanBottom,
            HorzSpreadFan1,
            HorzSpreadFan2
        }

        public class GroupState
        {
            public int NumCards;
            public AlignType Align;
            public Vector3 Pos;
            public float Angle;
            public bool RotateReverse;
            public CardsCore.Cards.CardSpaceType CardSpaceType = CardsCore.Cards.CardSpaceType.None;
            public float StackHeight = 1f;
        }

        /// <summary>Count, alignment and placement of the group.</summary>
        public GroupState Fn = new GroupState();
        /// <summary>The card slots; the first Fn.NumCards hold the group's cards, the rest are empty slots at their places.</summary>
        public Card[] FM = new Card[0];
        /// <summary>The group's world matrix (made by k()).</summary>
        public Matrix FN = Matrix.Identity;
        /// <summary>Texture of the empty card space.</summary>
        public Texture Fo;
        public sbyte FO = -1;

        private CardsCore.Cards deck;
        private string name;
        private sbyte deckNum;
        private bool visible = true;
        private int maxSpread = 13;
        private float spacingX = 1f;
        private float spacingY;
        private float cardScale = 1f;
        private float cardAspect = 1.5f;
        private bool scaleCards;
        private int focusCard = -1;
        private float focusLift;

        public CardGroup(CardsCore.Cards cards, string groupName)
        {
            deck = cards;
            name = groupName;
        }

        public GroupState GroupData => Fn;

        public GroupState Contents => Fn;

        public Card[] Cards => FM;

        public Card[] CardItems => FM;

        #region Setup

        public void A(CardsCore.Cards cards, string groupName, int maxCards, sbyte deckNumber, bool isVisible, bool isFaceUp,
            float x, float y, float z, bool isSelectable, AlignType align, int spread, float spaceX, float spaceY,
            float scale, float angle, bool rotateReverse, sbyte spaceType, sbyte spaceIndex)
        {
            deck = cards;
            name = groupName;
            allocate(maxCards);
            deckNum = deckNumber;
            visible = isVisible;
            Fn.Pos = new Vector3(x, y, z);
            Fn.Align = align;
            maxSpread = spread;
            spacingX = spaceX;
            spacingY = spaceY;
            cardScale = scale;
            Fn.Angle = angle;
            Fn.RotateReverse = rotateReverse;
            Fn.CardSpaceType = (CardsCore.Cards.CardSpaceType)spaceType;
            FO = spaceIndex;
            k();
        }

        /// <summary>Sets the drawn card size (scale and height/width) and whether cards take it.</summary>
        public void A(float scale, float aspect, bool apply)
        {
            cardScale = scale;
            cardAspect = aspect;
            scaleCards = apply;
        }

        /// <summary>Sets the deck the cards are drawn from.</summary>
        public void b(CardsCore.Cards cards)
        {
            deck = cards;
        }

        /// <summary>Makes room for at least num cards; cards held are kept.</summary>
        public void allocate(int num)
        {
            if (num < Fn.NumCards)
                num = Fn.NumCards;
            Card[] grown = new Card[num];
            Array.Copy(FM, grown, Math.Min(FM.Length, num));
            for (int i = 0; i < num; i++)
            {
                if (grown[i] == null)
                    grown[i] = new Card(deck);
            }
            FM = grown;
        }

        /// <summary>An empty slot where the given card rests: a card moved into the slot lands there.</summary>
        private Card EmptySlot(Card at)
        {
            Card slot = new Card(deck);
            if (at != null)
            {
                slot.A(at.Position, at.Rotation, at.Fb);
                slot.FA = at.FA;
            }
            return slot;
        }

        public void A(short num)
        {
            if (num > FM.Length)
                allocate(num);
        }

        #endregion

        #region State

        public string G() => name;

        public bool J()
        {
            if (FM == null || Fn.NumCards < 0 || Fn.NumCards > FM.Length)
            {
                Log2.LogStep("Bad group " + name + ".");
                return false;
            }
            return true;
        }

        public bool L() => visible;

        public short R() => (short)FM.Length;

        public int GetMaxNumCards() => FM.Length;

        public int f() => Fn.NumCards;

        public int GetNumCards() => Fn.NumCards;

        public int getNumCards() => Fn.NumCards;

        public short CountCards() => (short)Fn.NumCards;

        public short GetCount() => (short)Fn.NumCards;

        public bool isEmpty() => Fn.NumCards == 0;

        public AlignType A() => Fn.Align;

        #endregion

        #region Cards

        /// <summary>The card in a slot; a slot past the cards gives the empty slot a move lands in.</summary>
        public Card GetCard(int index, bool report = true)
        {
            if (index < 0 || index >= FM.Length)
            {
                if (report)
                    Log2.LogStep(string.Format("Bad card {0} in {1} ({2}).", index, name, Fn.NumCards));
                return null;
            }
            return FM[index];
        }

        public Card A(int index) => GetCard(index);

        public Card A(int index, bool report) => GetCard(index, report);

        public Card B(short index) => GetCard(index);

        public Card B(int index) => GetCard(index);

        public Card CardAt(int index) => GetCard(index);

        public Card getCard(int index) => GetCard(index);

        public Card getTopCard(bool report) => GetCard(Fn.NumCards - 1, report);

        /// <summary>Adds a copy of the card on top; the flags are those of Card.CopyMinimalFields.</summary>
        public bool AddCard(Card card, bool keepDeckNum, bool changeMeldInfo, bool keepNumAttributes)
        {
            if (card == null)
            {
                Log2.LogNoteD(null);
                return false;
            }
            if (Fn.NumCards >= FM.Length)
                allocate(Fn.NumCards + 1);
            Card added = new Card();
            added.CopyMinimalFields(in card, keepDeckNum, changeMeldInfo, keepNumAttributes);
            if (keepDeckNum)
                added.DeckNum = deckNum;
            FM[Fn.NumCards++] = added;
            return true;
        }

        public bool A(Card card, bool keepDeckNum, bool changeMeldInfo, bool keepNumAttributes)
        {
            return AddCard(card, keepDeckNum, changeMeldInfo, keepNumAttributes);
        }

        public bool add(Card card, bool keepDeckNum, bool changeMeldInfo, bool keepNumAttributes)
        {
            return AddCard(card, keepDeckNum, changeMeldInfo, keepNumAttributes);
        }

        /// <summary>Adds a new card of this group's deck and, if asked, lays the group out again.</summary>
        public bool A(bool cardFaceUp, CardsCore.Cards.Suit suit, CardsCore.Cards.Rank rank, sbyte cardDeckNum, bool position)
        {
            Card card = new Card(suit, rank, cardFaceUp);
            card.DeckNum = cardDeckNum;
            if (!AddCard(card, false, true, false))
                return false;
            if (position)
                Layout();
            return true;
        }

        public bool RemoveCard(int index, bool position)
        {
            if (index < 0 || index >= Fn.NumCards)
            {
                Log2.LogStep(string.Format("Bad card {0} in {1} ({2}).", index, name, Fn.NumCards));
                return false;
            }
            Card last = FM[Fn.NumCards - 1];
            for (int i = index; i < Fn.NumCards - 1; i++)
                FM[i] = FM[i + 1];
            FM[--Fn.NumCards] = EmptySlot(last);
            if (position)
                Layout();
            return true;
        }

        public bool remove(in CardBasic card, int start, bool position)
        {
            short? index = indexOf(in card, true, start);
            if (!index.HasValue)
                return false;
            return RemoveCard(index.Value, position);
        }

        /// <summary>Drops the cards marked removed (Fh) and the empty slots; lays out again if asked.</summary>
        public void B(bool position)
        {
            int kept = 0;
            for (int i = 0; i < FM.Length; i++)
            {
                if (FM[i] == null || FM[i].Fh || i >= Fn.NumCards)
                    continue;
                FM[kept++] = FM[i];
            }
            for (int i = kept; i < FM.Length; i++)
                FM[i] = EmptySlot(FM[i]);
            Fn.NumCards = kept;
            if (position)
                Layout();
        }

        public short? indexOf(in CardBasic card, bool report, int start = 0)
        {
            for (int i = start; i < Fn.NumCards; i++)
            {
                if (FM[i] != null && FM[i].Matches(in card))
                    return (short)i;
            }
            if (report)
                Log2.LogStep(string.Format("Card {0} not in {1}.", card, name));
            return null;
        }

        public short? FindCard(in CardBasic card, bool report) => indexOf(in card, report);

        public short? A(in CardBasic card, bool report) => indexOf(in card, report);

        public bool A(in CardBasic card) => indexOf(in card, false).HasValue;

        /// <summary>Empties the group.</summary>
        public void t()
        {
            for (int i = 0; i < FM.Length; i++)
                FM[i] = EmptySlot(FM[i]);
            Fn.NumCards = 0;
        }

        public bool contains(in CardBasic card) => indexOf(in card, false).HasValue;

        public bool A(CardsCore.Cards.Suit suit, CardsCore.Cards.Rank rank)
        {
            for (int i = 0; i < Fn.NumCards; i++)
            {
                if (FM[i] != null && FM[i].Matches(suit, rank))
                    return true;
            }
            return false;
        }

        /// <summary>Whether any card of the suit is held.</summary>
        public bool A(CardsCore.Cards.Suit suit)
        {
            for (int i = 0; i < Fn.NumCards; i++)
            {
                if (FM[i] != null && FM[i].Suit == suit)
                    return true;
            }
            return false;
        }

        /// <summary>Whether the group holds exactly the cards of the basic group (any order).</summary>
        public bool A(CardBasicGroup cards)
        {
            if (cards == null)
            {
                Log2.LogNoteD(null);
                return false;
            }
            if (cards.NumCards != Fn.NumCards)
                return false;
            for (int i = 0; i < Fn.NumCards; i++)
            {
                if (!cards.ContainsCard(FM[i]))
                    return false;
            }
            return true;
        }

        #endregion

        #region Layout

        /// <summary>Remakes the group's world matrix from its position and angle.</summary>
        public void k()
        {
            FN = Matrix.CreateRotationZ(Fn.Angle) * Matrix.CreateTranslation(Fn.Pos);
        }

        /// <summary>Puts the group at a position and angle (a moving card's group, part way between two groups).</summary>
        public void A(in Vector3 pos, float angle)
        {
            Fn.Pos = pos;
            Fn.Angle = angle;
            k();
        }

        /// <summary>Draws the group (between the deck's BeginDraw and EndDraw): the shadows, then the cards.</summary>
        public void o()
        {
            if (deck == null || !visible || Fn.Align == AlignType.Stacked)
                return;
            deck.DrawGroupCards(this);
            for (int i = 0; i < Fn.NumCards; i++)
                deck.DrawCard(this, i, in FM[i]);
        }

        /// <summary>Lays out all the cards again.</summary>
        public void Layout()
        {
            PositionCards(Fn.NumCards, false, 0f, 0f, 0f, 0f, false);
        }

        /// <summary>Takes off the top card as U() does: a card moved between groups is added only so its landing place can be read, and lands in the gather.</summary>
        public void Refresh() => U();

        /// <summary>Takes off the top card (one added only so its landing place could be read).</summary>
        public void U()
        {
            if (Fn.NumCards > 0)
                RemoveCard(Fn.NumCards - 1, false);
        }

        /// <summary>Lays the cards out again from the first given, with the spin times of the arrange that ended.</summary>
        public void A(int first, float up, float between, float down, float maxSecs, bool immediate)
        {
            PositionCards(Fn.NumCards, false, up, between, down, maxSecs, immediate, first);
        }

        public void A(int focus, bool lift, float up, float between, float down, float maxSecs, bool immediate)
        {
            setFocusCard(focus, lift, up, between, down, maxSecs, immediate);
        }

        public void setFocusCard(int focus, bool lift, float up, float between, float down, float maxSecs, bool immediate)
        {
            focusCard = focus;
            focusLift = lift ? 0.3f : 0f;
            PositionCards(Fn.NumCards, false, up, between, down, maxSecs, immediate);
        }

        /// <summary>
        /// Works out each card's resting place (FA, in the group's frame FN) from the alignment,
        /// and the empty slots' after them, and puts the cards there (a card of a running move is
        /// left to it). Slides to the new places are run by the deck's moves, which take these
        /// places as their ends (FanCards); nothing in the tree runs the spin times.
        /// </summary>
        public void PositionCards(int num, bool spin, float up, float between, float down, float maxSecs, bool immediate, int first = 0)
        {
            num = Math.Min(num, Fn.NumCards);
            int shown = Math.Max(1, Math.Min(num, maxSpread));
            float step = spacingX;
            for (int i = first; i < FM.Length; i++)
            {
                if (i == num)
                    i = Math.Max(i, Fn.NumCards);
                if (i >= FM.Length)
                    break;
                Card card = FM[i];
                if (card == null)
                    continue;
                Vector3 pos = Vector3.Zero;
                float tilt = 0f;
                float centre = (num - 1) / 2f;
                switch (Fn.Align)
                {
                    case AlignType.Stacked:
                        pos = new Vector3(0f, 0f, i * 0.01f * Fn.StackHeight);
                        break;
                    case AlignType.OnTop:
                    case AlignType.Spread:
                        pos = new Vector3(0f, -i * (spacingY != 0f ? spacingY : 0.3f), i * 0.01f);
                        break;
                    case AlignType.HorzFromCenter:
                        pos = new Vector3((i - centre) * step, 0f, i * 0.01f);
                        break;
                    case AlignType.HorzFanTop:
                    case AlignType.HorzFanBottom:
                    case AlignType.HorzSpreadFan1:
                    case AlignType.HorzSpreadFan2:
                        const float fan = 0.08f;
                        tilt = -(i - centre) * fan / shown * 4f;
                        float drop = Math.Abs(i - centre) * Math.Abs(i - centre) * 0.02f;
                        pos = new Vector3((i - centre) * step, Fn.Align == AlignType.HorzFanTop ? drop : -drop, i * 0.01f);
                        break;
                    case AlignType.None:
                        pos = card.FA;
                        tilt = card.Rotation.Z;
                        break;
                    default:
                        pos = new Vector3(0f, 0f, i * 0.01f);
                        break;
                }
                if (i == focusCard)
                    pos.Y += focusLift;
                if (Fn.RotateReverse)
                    tilt = -tilt;
                card.FA = pos;
                card.FC = new Vector3(0f, 0f, tilt);
                if (scaleCards)
                    card.Fb = new Vector3(cardScale, cardScale * cardAspect, 1f);
                card.FE = (sbyte)i;
                if (immediate || !card.IsAnimating)
                {
                    card.Fa = card.FA;
                    card.m();
                }
            }
        }

        #endregion
    }
}
