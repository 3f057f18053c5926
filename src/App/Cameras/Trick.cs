using System.Text;
using ProtoBuf;
using Account;
using Utilities;
using CardsCore;

namespace App.Cameras {
    /// <summary>Trick.</summary>

    [ProtoContract]
    public class Trick {
        /// <summary>Cards.</summary>
        [ProtoMember(1)]
        public CardsCore.CardBasicGroup Cards;

        /// <summary>First card.</summary>
        [ProtoMember(2)]
        public sbyte Leader;

        /// <summary>PNum that won.</summary>
        [ProtoMember(3)]
        public sbyte Winner;

        /// <summary>To access NumPlayers.</summary>
        private Round3 MyHand;

        public Trick(Round3 pHand) {
            if (pHand?.Owner?.OwningGame == null) {
                Log2.LogNoteD();

                return;
            }

            this.MyHand = pHand;

            this.Leader = -1; // rLeadPNum.

            this.Winner = -1; // WinPNum and ?.

            this.Cards = new CardsCore.CardBasicGroup(this.MyHand.Owner.NumPlayers, null, false);
        }

        public Trick(Trick pTrick, Round3 pHand) {
            if (pTrick == null) {
                Log2.LogNoteD();

                return;
            }

            if (pHand == null || pHand.Owner == null) {
                Log2.LogNoteR();

                return;
            }

            this.MyHand = pHand;

            this.Leader = pTrick.Leader;

            this.Winner = pTrick.Winner;

            this.Cards = new CardsCore.CardBasicGroup(pTrick.Cards, null, null);
        }

        public Trick() {
        }
        #region IO Implementation

        /// <summary>Test valid.  Called from elsewhere.</summary>
        internal bool Validate(sbyte? pNumAll, bool pMaxCardsEx = true, bool pNoParentEx = true) {
            if (this.Cards == null || this.Cards.MaxCards == 0) {
                Log2.LogNoteR();

                return false;
            }

            if (pNoParentEx && this.MyHand == null) {
                Log2.LogStep("No parent.");

                return false;
            }

            if (pMaxCardsEx) {
                if (pNumAll == null || this.Cards.NumCards > pNumAll) {
                    Log2.LogStep($"Cards problem ({this.Cards.NumCards} > {pNumAll}).");

                    return false;
                }
            }

            return true;
        }

        /// <summary>Clear the trick.</summary>
        internal void Clear(bool pResetFirst = true) {
            if (pResetFirst) {
                this.Leader = -1;
            }

            this.Winner = -1;

            this.Cards?.Clear(true);

            if (this.Cards.MaxCards == 0) {
                if (this.MyHand?.Owner?.NumPlayers > 0) {
                    this.Cards.AllocateCards(this.MyHand.Owner.NumPlayers);
                }
            }// else: Nothing needs to be done.
        }

        /// <summary>Fill in spot for pPNum.  Must have Card/rGroup.MaxCards setup.</summary>
        internal void AddCard(sbyte pPNum, CardBasic pCard, sbyte pTrump) {
            if (!this.Validate(this.MyHand?.Owner?.NumPlayers, true, true)) {
                return;
            }

            sbyte lNumPlayers = this.MyHand.Owner.NumPlayers;

            if (pPNum < 0 || pPNum >= lNumPlayers) {
                Log2.LogNoteD();

                return;
            }

            if (this.Cards.NumCards >= lNumPlayers) {
                Log2.LogStep("No space for more cards.");

                return;
            }

            if (this.Cards.NumCards == 0) {
                this.Leader = pPNum;
            }

            this.Cards.AddCard(in pCard, false);
        }

        internal void SetWinner(sbyte pPNum, bool pFinished) {
            if (!this.Validate(this.MyHand?.Owner?.NumPlayers, true, true)) {
                return;
            }

            sbyte lNumPlayers = this.MyHand.Owner.NumPlayers;

            if (pPNum < 0 || pPNum >= lNumPlayers) {
                Log2.LogNoteD();

                return;
            }

            if (pFinished && this.Cards.NumCards == 0) {
                this.Leader = pPNum;
            }

            if (this.Leader < 0) {
                Log2.LogStep("Leader was not set.");

                return;
            }

            if (this.Winner >= 0) {
                Log2.LogStep("Winner was already set.");

                return;
            }

            if (this.Cards.NumCards != lNumPlayers && pFinished == false) {
                Log2.LogStep("All players did not play.");

                return;
            }

            this.Winner = pPNum;
        }

        /// <summary>Get pPNum's Card.  Must be first NumPlayers sets!</summary>
        public CardsCore.CardBasic? GetCardFor(sbyte pPNum) {
            if (this.MyHand == null || this.MyHand.Owner == null || this.Cards == null) {
                Log2.LogNoteR();

                return null;
            }

            if (this.Cards.NumCards == 0) {
                Log2.LogStep("No cards.");

                return null;
            }

            sbyte lNumPlayers = this.MyHand.Owner.NumPlayers;

            if (pPNum < 0 || pPNum >= lNumPlayers) {
                Log2.LogStep($"Bad pNum: {pPNum} ({lNumPlayers}).");

                return null;
            }

            if (this.Leader < 0) {
                Log2.LogStep("No leader.");

                return null;
            }

            if (this.Cards.NumCards != lNumPlayers) {
                Log2.LogStep($"Trick not complete ({this.Cards.NumCards} != {lNumPlayers}).");

                return null;
            }

            sbyte Which = this.Leader;

            for (sbyte i = 0; i < lNumPlayers; i++) {
                if (Which == pPNum) {
                    return this.Cards[i];
                }

                Which++;

                if (Which >= lNumPlayers) {
                    Which = 0;
                }
            }

            Log2.LogNoteH();

            return null;
        }

        /// <summary>Number of cards played.</summary>
        internal int CardCount() {
            if (this.Cards == null) {
                Log2.LogNoteR();

                return 0;
            }

            return this.Cards.NumCards;
        }

        internal CardsCore.CardBasic? GetCard(sbyte pNum) {
            if (this.Cards == null) {
                Log2.LogNoteR();

                return null;
            }

            return this.Cards.GetCardAt(pNum);
        }

        internal int SafeCardCount() {
            if (!this.Validate(null, false, true)) {
                return 0;
            }

            return this.Cards.NumCards;
        }

        internal bool DetermineWinner() {
            if (!this.Validate(this.MyHand?.Owner?.NumPlayers, true, true)) {
                return false;
            }

            sbyte lNumPlayers = this.MyHand.Owner.NumPlayers;

            if (this.Cards.NumCards != lNumPlayers) {
                Log2.LogStep("Trick is not finished:" + this.ToString());

                return false;
            }

            if (this.Leader < 0 || this.Leader >= lNumPlayers) {
                Log2.LogStep("Leader is not set.");

                return false;
            }

            CardsCore.CardBasic BestCard = this.Cards.GetCard(0); // First card.

            sbyte PNumBest = 0;

            for (sbyte i = 1; i < lNumPlayers; i++) {
                if (this.Cards[i].Suit == BestCard.Suit && (sbyte)this.Cards[i].Rank > (sbyte)BestCard.Rank) {
                    PNumBest = i;

                    BestCard.Rank = this.Cards[i].Rank;
                }
            }

            sbyte WinPn = this.GetSeatForCard(PNumBest);

            if (this.Winner >= 0) {
                if (WinPn != this.Winner) {
                    Log2.LogStep($"Winner was set to {this.Winner} but is actually {WinPn}.");

                    return false;
                }
            } else {
                this.Winner = WinPn;
            }

            return true;
        }

        /// <summary>Get PNum given z-th Card.</summary>
        internal sbyte GetSeatForCard(sbyte pCardNum) {
            if (!this.Validate(this.MyHand?.Owner?.NumPlayers, true, true)) {
                return 0;
            }

            if (pCardNum < 0 || pCardNum >= this.MyHand.Owner.NumPlayers) {
                Log2.LogStep($"Bad card num: {pCardNum}");

                return 0;
            }

            if (this.Leader < 0) {
                Log2.LogStep("No leader.");

                return 0;
            }

            return (sbyte)((this.Leader + pCardNum) % this.MyHand.Owner.NumPlayers);
        }
        #endregion // Interface Implementation.

        /// <summary>.ToString().</summary>
        public override string ToString() {
            if (this.Cards == null) {
                return "(not setup).";
            }

            if (this.MyHand?.Owner == null) {
                return "(error).";
            }

            if (this.Cards.HasNoCards(true)) {
                return "(empty)";
            }

            StringBuilder lSB = new StringBuilder(this.Cards.NumCards * 4);

            lSB.Append($"L{this.Leader}> ");

            sbyte Which = this.Leader;

            for (int i = 0; i < this.Cards.NumCards; i++) {
                lSB.Append(this.Cards.AllCards[i]);

                if (Which == this.Winner) {
                    lSB.Append("*");
                } else {
                    lSB.Append(" ");
                }

                if (i < this.Cards.NumCards - 1) {
                    lSB.Append(" ");
                }

                Which++;

                if (Which >= this.MyHand.Owner.NumPlayers) {
                    Which = 0;
                }
            }

            return lSB.ToString();
        }
    } // public class Trick.
}
