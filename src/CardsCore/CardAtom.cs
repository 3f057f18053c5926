/*
 * Holds a card as a suit and a rank, serialized by protobuf-net as members 1 and 2. It can be
 * built from or copied from several card forms, compared with them, and checked or rendered
 * through static Card helpers.
 */
using System.Reflection;
using ProtoBuf;

namespace CardsCore
{
	[ProtoContract]
	[Obfuscation(ApplyToMembers = false) ]
	public class CardAtom
	{
		[Obfuscation]
		[ProtoMember(1)]
		public Cards.Suit Suit;
		
		[Obfuscation]
		[ProtoMember(2)]
		public Cards.Rank Rank;


		/// <summary>
		/// Leaves both fields at their defaults; outside callers must use the other constructors.
		/// </summary>
		private CardAtom()
		{
		}


		public CardAtom(Cards.Suit suit, Cards.Rank rank)
		{
			Suit = suit;
			Rank = rank;
		}


		public CardAtom(CardAtom cardAtom)
		{
			// A null source is logged and leaves Suit and Rank at their enum defaults, whereas the
			// Card constructor sets Hearts and Zero explicitly.
			if (cardAtom == null)
			{
				Utilities.Log2.LogNoteD(null);
				return;
			}
			Suit = cardAtom.Suit;
			Rank = cardAtom.Rank;
		}


		public CardAtom(in CardBasic cb)
		{
			Suit = cb.Suit;
			Rank = cb.Rank;
		}


		public CardAtom(Card card)
		{
			if (card == null)
			{
				Utilities.Log2.LogNoteD(null);
				Suit = Cards.Suit.Hearts;
				Rank = Cards.Rank.Zero;
				return;
			}
			Suit = card.d();
			Rank = card.E();
		}


		/// <summary>
		/// Copies both fields; the argument must be non-null.
		/// </summary>
		public void CopyFrom(CardAtom newCardAtom)
		{
			Suit = newCardAtom.Suit;
			Rank = newCardAtom.Rank;
		}


		public void CopyFrom(Card card)
		{
			// A null card is logged and the current suit and rank stay unchanged.
			if (card == null)
			{
				Utilities.Log2.LogNoteD(null);
				return;
			}
			Suit = card.d();
			Rank = card.E();
		}


		public void Set(Cards.Suit suit, Cards.Rank rank)
		{
			Suit = suit;
			Rank = rank;
		}


		/// <summary>
		/// Equal only when both suit and rank match; the argument must be non-null.
		/// </summary>
		public bool Matches(CardAtom cardAtom)
		{
			if (Suit == cardAtom.Suit && Rank == cardAtom.Rank)
				return true;
			return false;
		}


		public bool Matches(Card card)
		{
			if (card == null)
			{
				Utilities.Log2.LogNoteD(null);
				return false;
			}
			if (Suit == card.d() && Rank == card.E())
				return true;
			return false;
		}


		public bool Matches(in CardBasic cb)
		{
			if (Suit == cb.Suit && Rank == cb.Rank)
				return true;
			return false;
		}


		public bool Matches(Cards.Suit suit, Cards.Rank rank)
		{
			if (Suit == suit && Rank == rank)
				return true;
			return false;
		}


		/// <summary>
		/// Is this card presently considered Valid?
		/// </summary>
		public bool IsValid()
		{
			return Card.B(Suit, Rank);
		}


		/// <summary>
		/// The three flags, all true by default, are forwarded unchanged to Card.A.
		/// </summary>
		public bool CheckValidity(bool tryZeroRank = true, bool tryAceRank = true, bool checkValidity = true)
		{
			return Card.A(Suit, Rank, tryZeroRank, tryAceRank, checkValidity);
		}


		/// <summary>
		/// Display representation of this card
		/// </summary>
		public string GetLabel()
		{
			return Card.b(Suit, Rank);
		}


		public override string ToString()
		{
			// Uses a different Card helper from GetLabel.
			return Card.C(Suit, Rank);
		}
	}
}
