using System;
using App.Core;
using App.Widgets;
using Utilities;

#pragma warning disable 1591        // Disable missing XML comment warning.

namespace CardsCore
{
    /// <summary>
    /// Card-game card support.
    /// </summary>
    public partial class Cards
    {
        private struct CardTexCoord
        {
            public float TexU;
            public float TexV;
            public bool IsMirrored;

            public CardTexCoord(FaceKind kind, GlyphKind glyph, sbyte mirrored)
            {
                this.TexU = 0.0f;    // (Just to fix compiler error that occurs otherwise.)
                this.TexV = 0.0f;    // (ditto)
                switch (kind)
                {
                    case FaceKind.Frame0: this.TexU = SuitBandStart; break;
                    case FaceKind.Frame0Alt: this.TexU = SuitBandMid; break;
                    case FaceKind.Frame1: this.TexU = SuitBandEnd; break;
                    case FaceKind.Frame1Alt: this.TexU = SuitBandStartMirror; break;
                    case FaceKind.Frame2: this.TexU = SuitBandMidEdge; break;
                    case FaceKind.Frame2Alt: this.TexU = SuitBandMidMirror; break;
                    case FaceKind.Frame3: this.TexU = SuitBandMidEdgeFlip; break;
                    case FaceKind.Frame3Alt: this.TexU = SuitBandStartFlipInv; break;
                    case FaceKind.Frame4: this.TexU = SuitStepBase; break;
                    case FaceKind.Frame4Alt: this.TexU = SuitStepOne; break;
                    case FaceKind.Frame5: this.TexU = SuitStepTwo; break;
                    case FaceKind.Frame5Alt: this.TexU = SuitStepTwoFlip; break;
                    case FaceKind.Frame6: this.TexU = SuitStepOneFlip; break;
                    case FaceKind.Frame6Alt: this.TexU = SuitStepBaseFlip; break;
                    case FaceKind.Frame7: this.TexU = RankStepOne; break;
                    case FaceKind.Frame7Alt: this.TexU = RankStepTwo; break;
                    case FaceKind.Frame8: this.TexU = RankStepTwoFlip; break;
                    case FaceKind.Frame8Alt: this.TexU = RankStepOneFlip; break;
                    default: Log2.LogNoteH(null); break;
                }
                switch (glyph)
                {
                    case GlyphKind.Glyph0: this.TexV = FaceBandStart; break;
                    case GlyphKind.Glyph0Alt: this.TexV = FaceBandMid; break;
                    case GlyphKind.Glyph1: this.TexV = FaceBandMidAlt; break;
                    case GlyphKind.Glyph1Alt: this.TexV = FaceBandEnd; break;
                    case GlyphKind.Glyph2: this.TexV = FaceBandStartMirror; break;
                    case GlyphKind.Glyph2Alt: this.TexV = FaceBandMidEdge; break;
                    case GlyphKind.Glyph3: this.TexV = FaceBandMidMirror; break;
                    case GlyphKind.Glyph3Alt: this.TexV = FaceBandMidEdgeFlip; break;
                    case GlyphKind.Glyph4: this.TexV = FaceBandStartInv; break;
                    case GlyphKind.Glyph4Alt: this.TexV = FaceStepBase; break;
                    case GlyphKind.Glyph5: this.TexV = FaceStepOne; break;
                    case GlyphKind.Glyph5Alt: this.TexV = FaceStepTwo; break;
                    case GlyphKind.Glyph6: this.TexV = FaceStepTwoFlip; break;
                    case GlyphKind.Glyph6Alt: this.TexV = FaceStepOneFlip; break;
                    case GlyphKind.Glyph7: this.TexV = FaceStepBaseFlip; break;
                    case GlyphKind.Glyph7Alt: this.TexV = FaceRankStepOne; break;
                    case GlyphKind.Glyph8: this.TexV = FaceRankStepTwo; break;
                    case GlyphKind.Glyph8Alt: this.TexV = FaceRankStepTwoFlip; break;
                    case GlyphKind.Glyph9: this.TexV = FaceRankStepOneFlip; break;
                    default: Log2.LogNoteH(null); break;
                }
                this.IsMirrored = mirrored > 0;
            }

            public CardTexCoord(float u, float v, sbyte mirrored)
            {
                this.TexU = u;
                this.TexV = v;
                this.IsMirrored = mirrored > 0;
            }
        }

        private class TexCoordSet
        {
            public CardTexCoord[] Coords;

            public TexCoordSet()
            {
            }
        }

        private enum FaceKind : int
        {
            Frame0,
            Frame0Alt,
            Frame1,
            Frame1Alt,
            Frame2,
            Frame2Alt,
            Frame3,
            Frame3Alt,
            Frame4,
            Frame4Alt,
            Frame5,
            Frame5Alt,
            Frame6,
            Frame6Alt,
            Frame7,
            Frame7Alt,
            Frame8,
            Frame8Alt,
        }

        private enum GlyphKind : int
        {
            Glyph0,
            Glyph0Alt,
            Glyph1,
            Glyph1Alt,
            Glyph2,
            Glyph2Alt,
            Glyph3,
            Glyph3Alt,
            Glyph4,
            Glyph4Alt,
            Glyph5,
            Glyph5Alt,
            Glyph6,
            Glyph6Alt,
            Glyph7,
            Glyph7Alt,
            Glyph8,
            Glyph8Alt,
            Glyph9,
        }

        public partial class ElementSpec
        {
            public string Key;
            public string Value;

            public ElementSpec(string key, string value)
            {
                this.Key = key;
                this.Value = value;
            }
        }

        public class DeckInfo
        {
            public string Name;             // Folder name.
            private bool isBuiltIn;         // Belongs in predefined Decks folder.
            private string basePath;        // Required root folder.
            private bool isTemporary;

            public DeckInfo(string name, bool builtIn, string rootFolder, bool temporary)
            {
                this.Name = name;
                this.isBuiltIn = builtIn;
                this.basePath = MacSystemServices.ResolvePath(rootFolder);     // Deck Root Parent Folder Name.
                this.isTemporary = temporary;
            }

            /// <remarks>A file can be saved in either new or compatability encoder.</remarks>
            public bool Validate(bool encZeroAndSeedNewEncoderTo4, bool encTestSave)
            {
                if (!this.IsUserDeck())
                {
                    Log2.LogStep("Not a user deck.");
                    return false;
                }

                string dn = this.GetPath();
                if (StringUtil.A(dn))
                {
                    Log2.LogStep("No deck location.");
                    return false;
                }

                MacSystemServices.ClearRecentDocuments();

                // Check deck folder has a settings file.
                if (!FileStore.I(dn, true))
                {
                    return false;
                }

                // Optionally change settings file.
                if (encZeroAndSeedNewEncoderTo4 || encTestSave)
                {
                    if (!this.SaveSettingsFile(encZeroAndSeedNewEncoderTo4, encTestSave))
                    {
                        return false;
                    }
                }

                return true;
            }

            private bool SaveSettingsFile(bool encZeroAndSeedNewEncoderTo4, bool encTestSave)
            {
                string filename = this.GetSettingsPath(null, true);
                if (filename == null)
                {
                    return false;
                }

                FileStore file = new FileStore();
                if (!file.c(filename, true))
                {
                    return false;
                }

                file.F();

                if (encTestSave)
                {
                    filename += ".tmp";
                    if (!FileStore.A(filename, new byte[] { 1, 2, 3, 4 }, false))
                    {
                        return false;
                    }
                    FileStore.G(filename, true);
                }

                return true;
            }

            /// <summary>Is (must be) a program deck that is built-in.</summary>
            public bool IsBuiltIn()
            {
                return this.isBuiltIn;
            }

            /// <summary>Is user-created deck, or that can added to.</summary>
            public bool IsUserDeck()
            {
                return !this.isBuiltIn;
            }

            public bool IsTemporary()
            {
                return this.isTemporary;
            }

            /// <summary>Returns null if error. For user decks only.</summary>
            public string GetPath()
            {
                if (this.isBuiltIn)
                {
                    Log2.LogStep("Not a user deck.");
                    return null;
                }

                return this.basePath + "/" + this.Name;
            }

            /// <summary>
            /// Returns null on error (logged). Parameter x is used only for built-in decks.</summary>
            public string GetSettingsPath(string x, bool ensureGenericSettingsFileExists)
            {
                string filename;
                if (this.isBuiltIn)
                {
                    filename = x + "/" + this.Name + ".dat";
                }
                else
                {
                    filename = this.GetPath() + "/Settings.dat";
                }

                if (!ensureGenericSettingsFileExists)
                {
                    return filename;
                }

                if (!FileStore.h(filename, false))
                {
                    Log2.LogMarker("Settings file does not exist for deck: " + this.Name + " (D:" + BoolFormatter.b(this.isBuiltIn) + ")");
                    return null;
                }

                return filename;
            }
        }

        private class DeckSlot
        {
            public short Version;
            public string Title;
            public string Path;

            public void CopyFrom(DeckSlot other)
            {
                this.Version = other.Version;
                this.Title = other.Title;
                this.Path = other.Path;
            }

            public DeckSlot()
            {
            }
        }

        private class SlotBlock
        {
            public short Revision;
            public DeckSlot[] Entries;

            public SlotBlock()
            {
                this.Entries = new DeckSlot[TableSize];
                for (int i = 0; i < TableSize; i++)
                {
                    this.Entries[i] = new DeckSlot();
                }
            }
        }

        public class CardPile
        {
            private int count;
            public bool IsLocked;
            public AnimationKind Direction;
            public CardData[] Cards;
            public CardGroup Group;
            public bool IsStacked;
            public bool IsDealt;
            public float Spacing;
            public float OffsetX;
            public int Columns;
            public float OffsetY;
            public int Rows;
            public bool IsHidden;
            public sbyte Mode;
            public bool IsSelectable;
            public bool IsDraggable;
            public bool IsFlipped;
            public float Radius;
            public CountAction OnCountChanged;
            public CardIndexAction OnCardAdded;
            public CardIndexAction OnCardRemoved;
            public CardRefAction OnCardUpdated;
            public int Capacity;
            public bool IsEmpty;
            public float Width;
            public float Height;
            public float MinX;
            public float MaxX;

            /// <summary>Constructs instance with an array of the given length.</summary>
            public CardPile(int count)
            {
                this.Cards = new CardData[count];
                for (int i = 0; i < count; i++)
                {
                    this.Cards[i] = new CardData();
                }
                this.count = count;
            }

            public int GetCount()
            {
                return this.count;
            }
        }

        public enum EdgeStyle : int
        {
            Option0,
            Option0Alt,
            Stacked2,
            Spread,
            Fanned,
            Compact,
            Single,
        }

        public class CardData
        {
            public CardGroup Group;
            public CardGroup TargetGroup;
            public Microsoft.Xna.Framework.Vector3 Position;
            public Microsoft.Xna.Framework.Vector3 Rotation;
            public Microsoft.Xna.Framework.Vector3 Scale;
            public float Width;
            public float Height;
            public float Depth;
            public Microsoft.Xna.Framework.Vector3 Velocity;
            public float Opacity;
            public short Index;
            public short Layer;
            public Card Card;
            public Card NextCard;
            public Card PrevCard;
            public sbyte Facing;
            public float Angle;
            public Microsoft.Xna.Framework.Vector3 Offset;
            public Microsoft.Xna.Framework.Vector3 Target;
            public Microsoft.Xna.Framework.Vector3 StartPos;
            public Microsoft.Xna.Framework.Vector3 EndPos;
            public Microsoft.Xna.Framework.Vector3 Anchor;
            public Microsoft.Xna.Framework.Vector3 Origin;
            public bool IsVisible;
            public float Speed;
            public Microsoft.Xna.Framework.Vector3 Spread;
            public Microsoft.Xna.Framework.Vector3 Tilt;
            public Microsoft.Xna.Framework.Vector3 Shadow;
            public int Id;
            public int Slot;
            public float Time;
            public float Duration;
            public float Delay;
            public float Progress;
            public float Lift;
            public float Drop;
            public float Spin;
            public float Fade;
            public float Scaling;
            public float Weight;
            public sbyte Suit2;
            public sbyte Rank2;
            public sbyte Colour;
            public sbyte Style;
            public double Timestamp;
        }

        public delegate void CardPileAction(int index, Cards.CardPile pile);
        public delegate int CardSelector(in Cards.CardData data, int index);

        public enum CardFlagKind : int
        {
            Off,
            On,
        }

        public enum AnimationKind : int
        {
            None,
            Move,
            Arced,
            Swap,
            Gather,
            Deal,
        }

        public delegate void CardRefAction(int index, ref Cards.CardData data);

        [System.Reflection.Obfuscation]
        public enum CardSpaceType : sbyte
        {
            None = -1,

            /// <summary>
            /// "Blank" card space.
            /// </summary>
            Blank = 0,

            /// <summary>
            /// Ace card space.
            /// </summary>
            Ace = 1,

            /// <summary>
            /// Two card space.
            /// </summary>
            Two = 2,

            /// <summary>
            /// Three card space.
            /// </summary>
            Three = 3,

            /// <summary>
            /// Four card space.
            /// </summary>
            Four = 4,

            /// <summary>
            /// Five card space.
            /// </summary>
            Five = 5,

            /// <summary>
            /// Six card space.
            /// </summary>
            Six = 6,

            /// <summary>
            /// Seven card space.
            /// </summary>
            Seven = 7,

            /// <summary>
            /// Eight card space.
            /// </summary>
            Eight = 8,

            /// <summary>
            /// Nine card space.
            /// </summary>
            Nine = 9,

            /// <summary>
            /// Ten card space.
            /// </summary>
            Ten = 10,

            /// <summary>
            /// Jack card space.
            /// </summary>
            Jack = 11,

            /// <summary>
            /// Queen card space.
            /// </summary>
            Queen = 12,

            /// <summary>
            /// King card space.
            /// </summary>
            King = 13,

            /// <summary>
            /// For indexing the 1st 'custom' space.
            /// </summary>
            Custom1 = 14,

            /// <summary>
            /// For indexing the 2nd 'custom' space.
            /// </summary>
            Custom2 = 15,
        }

        /// <summary>Rank, or face value, of a card.</summary>
        [System.Reflection.Obfuscation]
        public enum Rank : sbyte
        {
            Unset = -1,

            Zero = 0,

            /// <summary>Low ace.</summary>
            AceLow = 1,

            Two = 2,
            Three = 3,
            Four = 4,
            Five = 5,
            Six = 6,
            Seven = 7,
            Eight = 8,
            Nine = 9,
            Ten = 10,
            Jack = 11,
            Queen = 12,
            King = 13,

            /// <summary>High ace.</summary>
            AceHigh = 14
        }

        [System.Reflection.Obfuscation]
        public enum Suit : sbyte
        {
            Unset = -1,
            Hearts,
            Spades,
            Diamonds,
            Clubs,
            Number
        }

        [System.Reflection.Obfuscation]
        public enum SuitColour : sbyte
        {
            Unset = -1,
            Red,
            Black
        }

        [System.Reflection.Obfuscation]
        public enum XFileType : sbyte
        {
            DeckSide = 0,
            CardFace,
            CardBack,
            CardSpace,

            LetterNone,
            LetterA,
            Letter2,
            Letter3,
            Letter4,
            Letter5,
            Letter6,
            Letter7,
            Letter8,
            Letter9,
            LetterT,
            LetterJ,
            LetterQ,
            LetterK
        }

        [System.Reflection.Obfuscation]
        public enum TextureFilenameType : sbyte
        {
            /// <summary>
            /// Card back
            /// </summary>
            CardBack = 0,

            FallbackCardBack,

            /// <summary>
            /// Card shadow
            /// </summary>
            CardShadow,

            /// <summary>
            /// .x file
            /// </summary>
            DeckSide,

            /// <summary>
            /// Card spaces 
            /// </summary>
            CardSpaces,
            
            /// <summary>
            /// Card (edge outline) emphasis.
            /// </summary>
            CardOutline
        }

        [System.Reflection.Obfuscation]
        public enum PathType : sbyte
        {
            DeckSideXfile = 0,
            CardFaceXfile,
            CardBackXfile,
            CardSpaceXfile,
            CardFacePics,
            CardSpacePic,
            LettersPics
        }

        [System.Reflection.Obfuscation]
        public enum ShuffleMethod : sbyte
        {
            Standard = 0,

            ManyOverhandsAndManyRiffles,

            ManyOverhandsAndSomeRiffles,

            ManyOverhands,

            SomeOverhandsAndManyRiffles,

            SomeOverhandsAndSomeRiffles,

            SomeOverhands,

            RandomAll,

            RandomHuman
        }

        [System.Reflection.Obfuscation]
        public enum DecksPackDlcAction : sbyte
        {
            /// <summary>Get availability only. No activation nor tracking.</summary>
            IsAvailable = 0,

            /// <summary>Check is available and if so that the purchase has been activated.</summary>
            IsActivated,

            /// <summary>Like IsActivated but more permissive, to allow session only activation.</summary>
            HasJustBeenPurchased,

            Initial = IsAvailable,

            /// <summary>Whether the pack is already bought (store entry hidden then).</summary>
            PurchaseStore = IsActivated,
        }

        public partial struct CardLayout
        {
            public short LeftX;
            public short LeftY;
            public short RightX;
            public short RightY;
            public float Top;
            public float Bottom;
            public float Left;
            public float Right;
            public short Width;
            public short Height;
            public short PaddingX;
            public short PaddingY;
            public short OffsetX;
            public short OffsetY;
            public short MarginX;
            public short MarginY;
            public short GapX;
            public short GapY;
            public short Layer;
            public sbyte Depth;
            public bool IsVisible;
        }

        /// <summary>Callback delegates.</summary>
        public delegate string CardRenderer(DisplayProfile profileArg1, Cards cardsArg2, Cards.TextureFilenameType textureTypeArg3, bool boolArg4);
        /// <summary>Callback delegates.</summary>
        public delegate string PathCallback(Cards.PathType pathTypeArg1);
        /// <summary>Callback delegates.</summary>
        public delegate string PlayRules(Cards.XFileType fileTypeArg1);
        /// <summary>Callback delegates.</summary>
        public delegate void CardIndexAction(int intArg1);
        /// <summary>Callback delegates.</summary>
        public delegate void CountAction(int intArg1);
        /// <summary>Callback delegates.</summary>
        public delegate void DragState(int intArg1);
        /// <summary>Callback delegates.</summary>
        public delegate void CardFlagAction(int intArg1, bool boolArg2, bool boolArg3);
        /// <summary>Callback delegates.</summary>
        public delegate void CardAnimation(CardsCore.CardGroup groupArg1);
        /// <summary>Callback delegates.</summary>
        public delegate void CardAction(Card cardArg1);
        /// <summary>Callback delegates.</summary>
        public delegate void IdAction(uint idArg1);
        /// <summary>Callback delegates.</summary>
        public delegate void CardEventAction(int intArg1, Cards.AnimationKind directionArg2, Cards.CardData dataArg3, bool boolArg4);
        /// <summary>Callback delegates.</summary>
        public delegate void CardDrawCallback(Card cardArg1);
        /// <summary>Callback delegates.</summary>
        public delegate bool CardEntry(Cards.DecksPackDlcAction actionArg1);
    }    

}
#pragma warning restore 1591        // Restore missing XML comment warning.
