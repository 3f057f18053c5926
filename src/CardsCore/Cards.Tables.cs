/*
 * Holds the fixed layout tables and the constructor for one part of the Cards class. There are six
 * TexCoordSet tables of 14 sets each, and every entry pairs a FaceKind with a GlyphKind and a 0 or
 * 1 tag. In all tables but JackRules, set n holds exactly n entries for n from 1 to 10, and sets
 * 0, 11, 12 and 13 are empty. Three two-point sets use raw fractions, and SpaceTexCoords cuts the
 * unit square into a 4 by 4 grid. The constructor stores the program, gives every texture,
 * coordinate and pile slot an object, builds the side model, and only then calls Initialise and
 * InitialiseDecks; C# runs all field initializers before the constructor body, so those two calls
 * see every table here already built.
 */
using System.Collections.Generic;
using App.Core;
using App.Widgets;
using Engine;
using Utilities;

namespace CardsCore
{
	public partial class Cards
	{
		/// <summary>
		/// These three identifiers are built from fixed four-character strings once per Cards
		/// instance. Being readonly, they cannot be reassigned after construction; being public,
		/// any caller can read them.
		/// </summary>
		public readonly ScreenId PrimaryKey = new ScreenId("cEDK");
		public readonly ScreenId SecondaryKey = new ScreenId("cCDK");
		public readonly ScreenId TertiaryKey = new ScreenId("cEBK");

		/// <summary>
		/// Four slots, the same length as Animations, quadrantX and quadrantY. The constructor
		/// below never assigns them, so each holds its default value until other members of the
		/// class set it.
		/// </summary>
		internal CardIndexAction[] AnimationHandlers = new CardIndexAction[4];
		/// <summary>
		/// quadrantX and quadrantY each hold four ints that start at zero; the constructor below
		/// writes neither array.
		/// </summary>
		internal int[] quadrantX = new int[4];
		internal int[] quadrantY = new int[4];
		/// <summary>
		/// partX and partY have 14 entries, the same count as every TexCoordSet table below, and
		/// both start at zero.
		/// </summary>
		internal int[] partX = new int[14];
		internal int[] partY = new int[14];
		/// <summary>
		/// Options and RenderSettings are two separate CardFaceStyle objects built with the same
		/// true argument, so changing one leaves the other as it was.
		/// </summary>
		internal CardFaceStyle Options = new CardFaceStyle(true);
		/// <summary>
		/// BaseColours and SuitColours each have four slots, and the constructor does not assign
		/// any of them.
		/// </summary>
		internal ColourBase[] BaseColours = new ColourBase[4];
		internal ColourBase[] SuitColours = new ColourBase[4];
		/// <summary>
		/// Eleven element slots, none of which the constructor assigns.
		/// </summary>
		internal CardElement[] Elements = new CardElement[11];
		/// <summary>
		/// Public, and the constructor fills all four slots with new CardPile(0). Its length must
		/// stay 4, because that loop is bounded by the literal 4 rather than by Animations.Length.
		/// </summary>
		public CardPile[] Animations = new CardPile[4];
		public CardFaceStyle RenderSettings = new CardFaceStyle(true);
		/// <summary>
		/// Six slots, the same count as CategoryNames and CategoryLabels; none of them is assigned
		/// here.
		/// </summary>
		private SlotBlock[] SuitDefinitions = new SlotBlock[6];

		/// <summary>
		/// Six category names. CategoryLabels below has the same count, with closely matching words
		/// at positions 0 to 4 and Courts against Jacks at position 5.
		/// </summary>
		private readonly string[] CategoryNames = new string[] { "Shapes", "Bases", "Suits", "Ranks", "Aces", "Courts" };
		/// <summary>
		/// Every label begins with a space, and that space stays in any string built from it. The
		/// first two labels are singular where CategoryNames is plural, so the two arrays are not
		/// interchangeable.
		/// </summary>
		private readonly string[] CategoryLabels = new string[] { " Shape", " Base", " Suits", " Ranks", " Aces", " Jacks" };

		/// <summary>
		/// Set n (1 to 10) holds n entries, and sets 0 and 11 to 13 are empty. In every non-empty
		/// set of every table here, the tag-0 entries come before the tag-1 entries; set 3 here,
		/// for example, is tagged 0, 0, 1. Set 1 is the same single entry (Frame0Alt, Glyph0Alt, 0)
		/// in all six tables. Sets 7 to 10 match SpreadStacks 7 to 10 entry for entry, but each set
		/// is its own array instance, so editing one table does not change the other.
		/// </summary>
		private readonly TexCoordSet[] BaseRules = new TexCoordSet[]
		{
			new TexCoordSet { Coords = new CardTexCoord[0] },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph0Alt, 0) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph1Alt, 1) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph0Alt, 0), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph1Alt, 1) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame0, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame1, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame0, GlyphKind.Glyph1Alt, 1), new CardTexCoord(FaceKind.Frame1, GlyphKind.Glyph1Alt, 1) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame0, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame1, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph0Alt, 0), new CardTexCoord(FaceKind.Frame0, GlyphKind.Glyph1Alt, 1), new CardTexCoord(FaceKind.Frame1, GlyphKind.Glyph1Alt, 1) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame0, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame1, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame0, GlyphKind.Glyph0Alt, 0), new CardTexCoord(FaceKind.Frame1, GlyphKind.Glyph0Alt, 0), new CardTexCoord(FaceKind.Frame0, GlyphKind.Glyph1Alt, 1), new CardTexCoord(FaceKind.Frame1, GlyphKind.Glyph1Alt, 1) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame0, GlyphKind.Glyph2, 0), new CardTexCoord(FaceKind.Frame1, GlyphKind.Glyph2, 0), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph2Alt, 0), new CardTexCoord(FaceKind.Frame0, GlyphKind.Glyph3, 0), new CardTexCoord(FaceKind.Frame1, GlyphKind.Glyph3, 0), new CardTexCoord(FaceKind.Frame0, GlyphKind.Glyph4, 1), new CardTexCoord(FaceKind.Frame1, GlyphKind.Glyph4, 1) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame0, GlyphKind.Glyph2, 0), new CardTexCoord(FaceKind.Frame1, GlyphKind.Glyph2, 0), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph2Alt, 0), new CardTexCoord(FaceKind.Frame0, GlyphKind.Glyph3, 0), new CardTexCoord(FaceKind.Frame1, GlyphKind.Glyph3, 0), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph3Alt, 1), new CardTexCoord(FaceKind.Frame0, GlyphKind.Glyph4, 1), new CardTexCoord(FaceKind.Frame1, GlyphKind.Glyph4, 1) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame0, GlyphKind.Glyph4Alt, 0), new CardTexCoord(FaceKind.Frame1, GlyphKind.Glyph4Alt, 0), new CardTexCoord(FaceKind.Frame0, GlyphKind.Glyph5Alt, 0), new CardTexCoord(FaceKind.Frame1, GlyphKind.Glyph5Alt, 0), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph0Alt, 0), new CardTexCoord(FaceKind.Frame0, GlyphKind.Glyph6, 1), new CardTexCoord(FaceKind.Frame1, GlyphKind.Glyph6, 1), new CardTexCoord(FaceKind.Frame0, GlyphKind.Glyph7, 1), new CardTexCoord(FaceKind.Frame1, GlyphKind.Glyph7, 1) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame0, GlyphKind.Glyph4Alt, 0), new CardTexCoord(FaceKind.Frame1, GlyphKind.Glyph4Alt, 0), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph5, 0), new CardTexCoord(FaceKind.Frame0, GlyphKind.Glyph5Alt, 0), new CardTexCoord(FaceKind.Frame1, GlyphKind.Glyph5Alt, 0), new CardTexCoord(FaceKind.Frame0, GlyphKind.Glyph6, 1), new CardTexCoord(FaceKind.Frame1, GlyphKind.Glyph6, 1), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph6Alt, 1), new CardTexCoord(FaceKind.Frame0, GlyphKind.Glyph7, 1), new CardTexCoord(FaceKind.Frame1, GlyphKind.Glyph7, 1) } },
			new TexCoordSet { Coords = new CardTexCoord[0] },
			new TexCoordSet { Coords = new CardTexCoord[0] },
			new TexCoordSet { Coords = new CardTexCoord[0] }
		};

		/// <summary>
		/// Follows the same length rule as BaseRules, and sets 7 to 10 are identical to BaseRules.
		/// Sets 2 to 6 differ from BaseRules: they use Frame7, Frame7Alt and Frame8Alt, which
		/// BaseRules never uses. Set 5 here equals set 5 of AceRules and of CompactStacks.
		/// </summary>
		private readonly TexCoordSet[] SpreadStacks = new TexCoordSet[]
		{
			new TexCoordSet { Coords = new CardTexCoord[0] },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph0Alt, 0) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph2Alt, 0), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph3Alt, 1) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph7Alt, 0), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph0Alt, 0), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph9, 1) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame7, GlyphKind.Glyph2Alt, 0), new CardTexCoord(FaceKind.Frame8Alt, GlyphKind.Glyph2Alt, 0), new CardTexCoord(FaceKind.Frame7, GlyphKind.Glyph3Alt, 1), new CardTexCoord(FaceKind.Frame8Alt, GlyphKind.Glyph3Alt, 1) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame7, GlyphKind.Glyph7Alt, 0), new CardTexCoord(FaceKind.Frame8Alt, GlyphKind.Glyph7Alt, 0), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph0Alt, 0), new CardTexCoord(FaceKind.Frame7, GlyphKind.Glyph9, 1), new CardTexCoord(FaceKind.Frame8Alt, GlyphKind.Glyph9, 1) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame7Alt, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame8Alt, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame7Alt, GlyphKind.Glyph0Alt, 0), new CardTexCoord(FaceKind.Frame8Alt, GlyphKind.Glyph0Alt, 0), new CardTexCoord(FaceKind.Frame7Alt, GlyphKind.Glyph1Alt, 1), new CardTexCoord(FaceKind.Frame8Alt, GlyphKind.Glyph1Alt, 1) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame0, GlyphKind.Glyph2, 0), new CardTexCoord(FaceKind.Frame1, GlyphKind.Glyph2, 0), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph2Alt, 0), new CardTexCoord(FaceKind.Frame0, GlyphKind.Glyph3, 0), new CardTexCoord(FaceKind.Frame1, GlyphKind.Glyph3, 0), new CardTexCoord(FaceKind.Frame0, GlyphKind.Glyph4, 1), new CardTexCoord(FaceKind.Frame1, GlyphKind.Glyph4, 1) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame0, GlyphKind.Glyph2, 0), new CardTexCoord(FaceKind.Frame1, GlyphKind.Glyph2, 0), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph2Alt, 0), new CardTexCoord(FaceKind.Frame0, GlyphKind.Glyph3, 0), new CardTexCoord(FaceKind.Frame1, GlyphKind.Glyph3, 0), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph3Alt, 1), new CardTexCoord(FaceKind.Frame0, GlyphKind.Glyph4, 1), new CardTexCoord(FaceKind.Frame1, GlyphKind.Glyph4, 1) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame0, GlyphKind.Glyph4Alt, 0), new CardTexCoord(FaceKind.Frame1, GlyphKind.Glyph4Alt, 0), new CardTexCoord(FaceKind.Frame0, GlyphKind.Glyph5Alt, 0), new CardTexCoord(FaceKind.Frame1, GlyphKind.Glyph5Alt, 0), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph0Alt, 0), new CardTexCoord(FaceKind.Frame0, GlyphKind.Glyph6, 1), new CardTexCoord(FaceKind.Frame1, GlyphKind.Glyph6, 1), new CardTexCoord(FaceKind.Frame0, GlyphKind.Glyph7, 1), new CardTexCoord(FaceKind.Frame1, GlyphKind.Glyph7, 1) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame0, GlyphKind.Glyph4Alt, 0), new CardTexCoord(FaceKind.Frame1, GlyphKind.Glyph4Alt, 0), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph5, 0), new CardTexCoord(FaceKind.Frame0, GlyphKind.Glyph5Alt, 0), new CardTexCoord(FaceKind.Frame1, GlyphKind.Glyph5Alt, 0), new CardTexCoord(FaceKind.Frame0, GlyphKind.Glyph6, 1), new CardTexCoord(FaceKind.Frame1, GlyphKind.Glyph6, 1), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph6Alt, 1), new CardTexCoord(FaceKind.Frame0, GlyphKind.Glyph7, 1), new CardTexCoord(FaceKind.Frame1, GlyphKind.Glyph7, 1) } },
			new TexCoordSet { Coords = new CardTexCoord[0] },
			new TexCoordSet { Coords = new CardTexCoord[0] },
			new TexCoordSet { Coords = new CardTexCoord[0] }
		};

		/// <summary>
		/// Same length rule. Sets 1 to 3 hold only tag-0 entries, and sets 4 and 5 equal BaseRules
		/// 4 and 5. Sets 7 to 10 equal AceRules 7 to 10, and sets 7 and 8 also equal CompactStacks
		/// 7 and 8. Worked count: set 9 has five tag-0 entries followed by four tag-1 entries, nine
		/// in all.
		/// </summary>
		private readonly TexCoordSet[] RankRules = new TexCoordSet[]
		{
			new TexCoordSet { Coords = new CardTexCoord[0] },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph0Alt, 0) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame0, GlyphKind.Glyph0Alt, 0), new CardTexCoord(FaceKind.Frame1, GlyphKind.Glyph0Alt, 0) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame0, GlyphKind.Glyph0Alt, 0), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph0Alt, 0), new CardTexCoord(FaceKind.Frame1, GlyphKind.Glyph0Alt, 0) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame0, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame1, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame0, GlyphKind.Glyph1Alt, 1), new CardTexCoord(FaceKind.Frame1, GlyphKind.Glyph1Alt, 1) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame0, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame1, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph0Alt, 0), new CardTexCoord(FaceKind.Frame0, GlyphKind.Glyph1Alt, 1), new CardTexCoord(FaceKind.Frame1, GlyphKind.Glyph1Alt, 1) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame0, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame1, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame0, GlyphKind.Glyph1Alt, 1), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph1Alt, 1), new CardTexCoord(FaceKind.Frame1, GlyphKind.Glyph1Alt, 1) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame1Alt, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame3Alt, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame2, GlyphKind.Glyph0Alt, 0), new CardTexCoord(FaceKind.Frame1Alt, GlyphKind.Glyph1Alt, 1), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph1Alt, 1), new CardTexCoord(FaceKind.Frame3Alt, GlyphKind.Glyph1Alt, 1) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame1Alt, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame3Alt, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame2, GlyphKind.Glyph0Alt, 0), new CardTexCoord(FaceKind.Frame3, GlyphKind.Glyph0Alt, 0), new CardTexCoord(FaceKind.Frame1Alt, GlyphKind.Glyph1Alt, 1), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph1Alt, 1), new CardTexCoord(FaceKind.Frame3Alt, GlyphKind.Glyph1Alt, 1) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame4, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame5, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame5Alt, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame6Alt, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph0Alt, 0), new CardTexCoord(FaceKind.Frame4, GlyphKind.Glyph1Alt, 1), new CardTexCoord(FaceKind.Frame5, GlyphKind.Glyph1Alt, 1), new CardTexCoord(FaceKind.Frame5Alt, GlyphKind.Glyph1Alt, 1), new CardTexCoord(FaceKind.Frame6Alt, GlyphKind.Glyph1Alt, 1) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame4, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame5, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame5Alt, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame6Alt, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame4Alt, GlyphKind.Glyph0Alt, 0), new CardTexCoord(FaceKind.Frame6, GlyphKind.Glyph0Alt, 0), new CardTexCoord(FaceKind.Frame4, GlyphKind.Glyph1Alt, 1), new CardTexCoord(FaceKind.Frame5, GlyphKind.Glyph1Alt, 1), new CardTexCoord(FaceKind.Frame5Alt, GlyphKind.Glyph1Alt, 1), new CardTexCoord(FaceKind.Frame6Alt, GlyphKind.Glyph1Alt, 1) } },
			new TexCoordSet { Coords = new CardTexCoord[0] },
			new TexCoordSet { Coords = new CardTexCoord[0] },
			new TexCoordSet { Coords = new CardTexCoord[0] }
		};

		/// <summary>
		/// Sets 4 to 6 equal CompactStacks 4 to 6, and sets 7 to 10 equal RankRules. Worked example
		/// for set 6: three tag-0 entries with Glyph7Alt on Frame7, Frame0Alt and Frame8Alt are
		/// followed by the same three frames tagged 1 with Glyph9, six entries in total, as the
		/// length rule requires.
		/// </summary>
		private readonly TexCoordSet[] AceRules = new TexCoordSet[]
		{
			new TexCoordSet { Coords = new CardTexCoord[0] },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph0Alt, 0) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame2, GlyphKind.Glyph0Alt, 0), new CardTexCoord(FaceKind.Frame3, GlyphKind.Glyph0Alt, 0) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame7, GlyphKind.Glyph0Alt, 0), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph0Alt, 0), new CardTexCoord(FaceKind.Frame8Alt, GlyphKind.Glyph0Alt, 0) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame2, GlyphKind.Glyph7Alt, 0), new CardTexCoord(FaceKind.Frame3, GlyphKind.Glyph7Alt, 0), new CardTexCoord(FaceKind.Frame2, GlyphKind.Glyph9, 1), new CardTexCoord(FaceKind.Frame3, GlyphKind.Glyph9, 1) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame7, GlyphKind.Glyph7Alt, 0), new CardTexCoord(FaceKind.Frame8Alt, GlyphKind.Glyph7Alt, 0), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph0Alt, 0), new CardTexCoord(FaceKind.Frame7, GlyphKind.Glyph9, 1), new CardTexCoord(FaceKind.Frame8Alt, GlyphKind.Glyph9, 1) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame7, GlyphKind.Glyph7Alt, 0), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph7Alt, 0), new CardTexCoord(FaceKind.Frame8Alt, GlyphKind.Glyph7Alt, 0), new CardTexCoord(FaceKind.Frame7, GlyphKind.Glyph9, 1), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph9, 1), new CardTexCoord(FaceKind.Frame8Alt, GlyphKind.Glyph9, 1) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame1Alt, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame3Alt, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame2, GlyphKind.Glyph0Alt, 0), new CardTexCoord(FaceKind.Frame1Alt, GlyphKind.Glyph1Alt, 1), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph1Alt, 1), new CardTexCoord(FaceKind.Frame3Alt, GlyphKind.Glyph1Alt, 1) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame1Alt, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame3Alt, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame2, GlyphKind.Glyph0Alt, 0), new CardTexCoord(FaceKind.Frame3, GlyphKind.Glyph0Alt, 0), new CardTexCoord(FaceKind.Frame1Alt, GlyphKind.Glyph1Alt, 1), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph1Alt, 1), new CardTexCoord(FaceKind.Frame3Alt, GlyphKind.Glyph1Alt, 1) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame4, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame5, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame5Alt, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame6Alt, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph0Alt, 0), new CardTexCoord(FaceKind.Frame4, GlyphKind.Glyph1Alt, 1), new CardTexCoord(FaceKind.Frame5, GlyphKind.Glyph1Alt, 1), new CardTexCoord(FaceKind.Frame5Alt, GlyphKind.Glyph1Alt, 1), new CardTexCoord(FaceKind.Frame6Alt, GlyphKind.Glyph1Alt, 1) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame4, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame5, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame5Alt, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame6Alt, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame4Alt, GlyphKind.Glyph0Alt, 0), new CardTexCoord(FaceKind.Frame6, GlyphKind.Glyph0Alt, 0), new CardTexCoord(FaceKind.Frame4, GlyphKind.Glyph1Alt, 1), new CardTexCoord(FaceKind.Frame5, GlyphKind.Glyph1Alt, 1), new CardTexCoord(FaceKind.Frame5Alt, GlyphKind.Glyph1Alt, 1), new CardTexCoord(FaceKind.Frame6Alt, GlyphKind.Glyph1Alt, 1) } },
			new TexCoordSet { Coords = new CardTexCoord[0] },
			new TexCoordSet { Coords = new CardTexCoord[0] },
			new TexCoordSet { Coords = new CardTexCoord[0] }
		};

		/// <summary>
		/// Set 2 uses Frame0Alt twice, tagged 0 and then 1. Set 3 has one tag-0 entry followed by
		/// two tag-1 entries. Sets 9 and 10 match no other table: they have six and seven tag-0
		/// entries respectively, each followed by three tag-1 entries. This is the only table that
		/// uses GlyphKind.Glyph1 without Alt.
		/// </summary>
		private readonly TexCoordSet[] CompactStacks = new TexCoordSet[]
		{
			new TexCoordSet { Coords = new CardTexCoord[0] },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph0Alt, 0) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph7Alt, 0), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph9, 1) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph7Alt, 0), new CardTexCoord(FaceKind.Frame2, GlyphKind.Glyph9, 1), new CardTexCoord(FaceKind.Frame3, GlyphKind.Glyph9, 1) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame2, GlyphKind.Glyph7Alt, 0), new CardTexCoord(FaceKind.Frame3, GlyphKind.Glyph7Alt, 0), new CardTexCoord(FaceKind.Frame2, GlyphKind.Glyph9, 1), new CardTexCoord(FaceKind.Frame3, GlyphKind.Glyph9, 1) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame7, GlyphKind.Glyph7Alt, 0), new CardTexCoord(FaceKind.Frame8Alt, GlyphKind.Glyph7Alt, 0), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph0Alt, 0), new CardTexCoord(FaceKind.Frame7, GlyphKind.Glyph9, 1), new CardTexCoord(FaceKind.Frame8Alt, GlyphKind.Glyph9, 1) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame7, GlyphKind.Glyph7Alt, 0), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph7Alt, 0), new CardTexCoord(FaceKind.Frame8Alt, GlyphKind.Glyph7Alt, 0), new CardTexCoord(FaceKind.Frame7, GlyphKind.Glyph9, 1), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph9, 1), new CardTexCoord(FaceKind.Frame8Alt, GlyphKind.Glyph9, 1) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame1Alt, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame3Alt, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame2, GlyphKind.Glyph0Alt, 0), new CardTexCoord(FaceKind.Frame1Alt, GlyphKind.Glyph1Alt, 1), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph1Alt, 1), new CardTexCoord(FaceKind.Frame3Alt, GlyphKind.Glyph1Alt, 1) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame1Alt, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame3Alt, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame2, GlyphKind.Glyph0Alt, 0), new CardTexCoord(FaceKind.Frame3, GlyphKind.Glyph0Alt, 0), new CardTexCoord(FaceKind.Frame1Alt, GlyphKind.Glyph1Alt, 1), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph1Alt, 1), new CardTexCoord(FaceKind.Frame3Alt, GlyphKind.Glyph1Alt, 1) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame7, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame8Alt, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame0, GlyphKind.Glyph1, 0), new CardTexCoord(FaceKind.Frame5, GlyphKind.Glyph1, 0), new CardTexCoord(FaceKind.Frame1, GlyphKind.Glyph1, 0), new CardTexCoord(FaceKind.Frame7, GlyphKind.Glyph1Alt, 1), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph1Alt, 1), new CardTexCoord(FaceKind.Frame8Alt, GlyphKind.Glyph1Alt, 1) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame7, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame8Alt, GlyphKind.Glyph0, 0), new CardTexCoord(FaceKind.Frame0, GlyphKind.Glyph1, 0), new CardTexCoord(FaceKind.Frame5, GlyphKind.Glyph1, 0), new CardTexCoord(FaceKind.Frame5Alt, GlyphKind.Glyph1, 0), new CardTexCoord(FaceKind.Frame1, GlyphKind.Glyph1, 0), new CardTexCoord(FaceKind.Frame7, GlyphKind.Glyph1Alt, 1), new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph1Alt, 1), new CardTexCoord(FaceKind.Frame8Alt, GlyphKind.Glyph1Alt, 1) } },
			new TexCoordSet { Coords = new CardTexCoord[0] },
			new TexCoordSet { Coords = new CardTexCoord[0] },
			new TexCoordSet { Coords = new CardTexCoord[0] }
		};

		/// <summary>
		/// Keeps the 14-set shape but breaks the n-entries rule. Sets 1 to 10 each hold the same
		/// single tag-0 entry, so any index from 1 to 10 yields one coordinate, while indexes 0 and
		/// 11 to 13 yield none.
		/// </summary>
		private readonly TexCoordSet[] JackRules = new TexCoordSet[]
		{
			new TexCoordSet { Coords = new CardTexCoord[0] },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph0Alt, 0) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph0Alt, 0) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph0Alt, 0) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph0Alt, 0) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph0Alt, 0) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph0Alt, 0) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph0Alt, 0) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph0Alt, 0) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph0Alt, 0) } },
			new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(FaceKind.Frame0Alt, GlyphKind.Glyph0Alt, 0) } },
			new TexCoordSet { Coords = new CardTexCoord[0] },
			new TexCoordSet { Coords = new CardTexCoord[0] },
			new TexCoordSet { Coords = new CardTexCoord[0] }
		};

		/// <summary>
		/// Unlike the tables above, these three sets use the float form of CardTexCoord: two
		/// points, tagged 0 and then 1. Each pair of values is mirrored about 0.5 (0.1 with 0.9,
		/// 0.27 with 0.73), so the region is centred in the unit square. Here the first values span
		/// 0.9 - 0.1 = 0.8 and the second values span 0.73 - 0.27 = 0.46.
		/// </summary>
		private readonly TexCoordSet CornerStack = new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(0.1f, 0.27f, 0), new CardTexCoord(0.9f, 0.73f, 1) } };
		/// <summary>
		/// Same first values as CornerStack (0.1 and 0.9), but the second values run from 0.12 to
		/// 0.88, a span of 0.76 against CornerStack's 0.46.
		/// </summary>
		private readonly TexCoordSet BonusStack = new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(0.1f, 0.12f, 0), new CardTexCoord(0.9f, 0.88f, 1) } };
		/// <summary>
		/// The narrowest first-value span of the three: 0.28 to 0.72 gives 0.44, and 0.17 to 0.83
		/// gives 0.66. It is still centred, since each pair sums to 1.
		/// </summary>
		private readonly TexCoordSet LowBounds = new TexCoordSet { Coords = new CardTexCoord[] { new CardTexCoord(0.28f, 0.17f, 0), new CardTexCoord(0.72f, 0.83f, 1) } };

		/// <summary>
		/// Not readonly, unlike the tables around it, so other members of the class can replace the
		/// name after construction. It names a Targa (.tga) image.
		/// </summary>
		private string HeaderFileName = "RanksAndSuits.tga";

		/// <summary>
		/// Sixteen cells of the unit square, each TexCoords holding two corners 0.25 apart in both
		/// values. Entries 1 to 12 walk the first three rows in row-major order: entry k uses
		/// column (k-1) mod 4 and row (k-1) div 4. For k = 6, that gives column 1 and row 1, so the
		/// cell is (0.25, 0.25, 0.5, 0.5). Entry 0 is column 1 of the last row, and entries 13 to
		/// 15 are that row's columns 0, 2 and 3.
		/// </summary>
		private readonly TexCoords[] SpaceTexCoords = new TexCoords[]
		{
			new TexCoords(0.25f, 0.75f, 0.5f, 1f),
			new TexCoords(0f, 0f, 0.25f, 0.25f),
			new TexCoords(0.25f, 0f, 0.5f, 0.25f),
			new TexCoords(0.5f, 0f, 0.75f, 0.25f),
			new TexCoords(0.75f, 0f, 1f, 0.25f),
			new TexCoords(0f, 0.25f, 0.25f, 0.5f),
			new TexCoords(0.25f, 0.25f, 0.5f, 0.5f),
			new TexCoords(0.5f, 0.25f, 0.75f, 0.5f),
			new TexCoords(0.75f, 0.25f, 1f, 0.5f),
			new TexCoords(0f, 0.5f, 0.25f, 0.75f),
			new TexCoords(0.25f, 0.5f, 0.5f, 0.75f),
			new TexCoords(0.5f, 0.5f, 0.75f, 0.75f),
			new TexCoords(0.75f, 0.5f, 1f, 0.75f),
			new TexCoords(0f, 0.75f, 0.25f, 1f),
			new TexCoords(0.5f, 0.75f, 0.75f, 1f),
			new TexCoords(0.75f, 0.75f, 1f, 1f)
		};

		/// <summary>
		/// By the time Initialise runs, every texture field and every slot of CardFaces,
		/// SpaceTextures and texCoordsList holds an object or a default value, and Decks,
		/// Animations and DeckSideModel all exist.
		/// </summary>
		public Cards(DisplayProfile program)
		{
			// The null check goes through Log2.LogCondition and there is no throw here. The
			// program is therefore stored as given on the next line unless LogCondition itself
			// stops execution.
			Log2.LogCondition(program != null, "No program");
			// GameProgram must be assigned before the first Texture is created, because every
			// Texture constructor below receives it.
			GameProgram = program;

			// One Texture per card, sized by DeckSize. Each is created with the program, a null
			// second argument and false, and no slot is left null once the loop ends.
			CardFaces = new Texture[DeckSize];
			for (int i = 0; i < CardFaces.Length; i++)
			{
				CardFaces[i] = new Texture(GameProgram, null, false);
			}

			// Sized by RankLimit and filled the same way as CardFaces, so every slot holds its own
			// Texture object.
			SpaceTextures = new Texture[RankLimit];
			for (int i = 0; i < SpaceTextures.Length; i++)
			{
				SpaceTextures[i] = new Texture(GameProgram, null, false);
			}

			// Generator and TopTexture are single textures built with the same three arguments as
			// the array entries.
			Generator = new Texture(GameProgram, null, false);
			TopTexture = new Texture(GameProgram, null, false);

			// Same length as CardFaces (both use DeckSize), so any index valid for one array is
			// valid for the other. Each slot is explicitly set to default(TexCoords).
			texCoordsList = new TexCoords[DeckSize];
			for (int i = 0; i < texCoordsList.Length; i++)
			{
				texCoordsList[i] = default(TexCoords);
			}

			// Six more single textures, all built with the program, null and false, so each of
			// these fields is non-null before Initialise runs.
			CardBackTexture = new Texture(GameProgram, null, false);
			ShadowTexture = new Texture(GameProgram, null, false);
			SpaceTexture = new Texture(GameProgram, null, false);
			LettersTexture = new Texture(GameProgram, null, false);
			BlankTexture = new Texture(GameProgram, null, false);
			OutlineTexture = new Texture(GameProgram, null, false);

			// Decks starts empty, and this constructor adds nothing to it. It only has to exist
			// before InitialiseDecks is called.
			Decks = new List<DeckInfo>();
			// The loop bound is the literal 4, matching the declared length of Animations. If that
			// length changes, this bound must change too: a larger array would leave trailing
			// slots null, and a smaller one would make this loop throw IndexOutOfRangeException.
			for (int i = 0; i < 4; i++)
			{
				Animations[i] = new CardPile(0);
			}

			// Built last among the owned objects, with the same program reference, right before
			// the two initialisation calls.
			DeckSideModel = new XFileModel(GameProgram);
			// Initialise runs before InitialiseDecks. Both run only after every allocation above,
			// so they find the textures, the coordinate list, Decks, the animation piles and the
			// side model already present.
			Initialise();
			// InitialiseDecks is the final step, so a Cards object is complete only once it
			// returns. If it throws, the constructor fails and no instance is produced.
			InitialiseDecks();
		}
	}
}
