/*
 * Holds the constants and per-instance state of a card deck object: suit symbols, integer rank
 * values, deck image folder names, and fields for drawing, dealing, fading, scaling, rotation and
 * texture generation. The constants are compile-time values, so C# copies them into every assembly
 * that uses them, and changing one means rebuilding those assemblies. The only methods are three
 * small accessors over StackScale, cardEntry and GameProgram, with no checks or side effects.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Reflection;
using Utilities;
using Engine;
using App.Widgets;
using Texture = App.Widgets.Texture;
using Newtonsoft.Json;
#endregion

namespace CardsCore {
	[System.Reflection.ObfuscationAttribute(ApplyToMembers=false)]
	public partial class Cards 
	{
		/// <summary>
		/// Suits are stored as Unicode symbol characters, so any font that draws them must contain
		/// these glyphs; SpadesCode and ClubsCode further down give plain letter codes for two of
		/// the suits.
		/// </summary>
		public const char SpadeSuit = '♠';
		public const char DiamondSuit = '♦';
		public const char ClubSuit = '♣';
		public const char HeartSuit = '♥';
		/// <summary>
		/// Ranks are plain ints, so they compare in numeric order: RankJack is 11 and RankAceHigh
		/// is 14, which puts an ace above a jack. RankLimit (17) is one past RankWild (16), so it
		/// can act as an exclusive bound, as in a loop rank &lt; RankLimit.
		/// </summary>
		public const int RankZero = 0;
		public const int RankOne = 1;
		public const int RankTwo = 2;
		public const int RankThree = 3;
		public const int RankFour = 4;
		public const int RankFive = 5;
		public const int RankSix = 6;
		public const int RankSeven = 7;
		public const int RankEight = 8;
		public const int RankNine = 9;
		public const int RankTen = 10;
		public const int RankJack = 11;
		public const int MinDirLength = 12;
		public const int MaxPartIndex = 13;
		public const int RankAceHigh = 14;
		public const int RankJoker = 15;
		public const int RankWild = 16;
		public const int RankLimit = 17;
		public const int DeckSize = 56;
		public const string DefaultImageExtension = "jpg";
		/// <summary>
		/// These are bare folder names, not full paths, so a path must be built around them before
		/// any file can be opened.
		/// </summary>
		public const string FrenchSeaDeckFolder = "Desktop_FrenchSea";
		public const string FrenchWineDeckFolder = "Desktop_FrenchWine";
		public const string DondorfDeckFolder = "Desktop_Dondorf2";
		public const string LithuanianDeckFolder = "Desktop_Lithuanian";
		public const string CelticDeckFolder = "Desktop_Celtic";
		public const string CircusDeckFolder = "Desktop_Circus";
		public const string CatsDeckFolder = "Desktop_Cats2";
		public const string GermanDeckFolder = "Desktop_German";
		public const string UkrainianDeckFolder = "Desktop_Ukrainian";
		public const string BelgianDeckFolder = "Desktop_Belgian2";
		public const int FaceCount = 16;
		public const int IndexZero = 0;
		public const int IndexOne = 1;
		public const int IndexTwo = 2;
		public const int IndexThree = 3;
		public const int IndexFour = 4;
		public const int IndexFive = 5;
		public const int IndexSix = 6;
		public const int IndexSeven = 7;
		public const int IndexEight = 8;
		public const int IndexNine = 9;
		public const int IndexTen = 10;
		public const int IndexEleven = 11;

		/// <summary>
		/// Internal fields can be read and written by any code in the same assembly, so they keep
		/// no invariants of their own.
		/// </summary>
		internal DisplayProfile GameProgram;
		internal bool isFlipped;
		internal Cards.CardAnimation dragState;
		internal Cards.CardAction hoverState;
		internal bool UseModels;
		internal Microsoft.Xna.Framework.Vector3 StackScale;
		internal Microsoft.Xna.Framework.Vector3 StackPadding;
		internal Microsoft.Xna.Framework.Vector3 StackScaleFactor;
		internal bool UseAlphaBlend;
		internal Texture.RenderPass LoadFilter;
		internal bool IsReady;
		/// <summary>
		/// Nullable lets "no viewport set" be told apart from a default Viewport; check HasValue
		/// before reading Value, or an InvalidOperationException is thrown.
		/// </summary>
		internal Nullable<Microsoft.Xna.Framework.Graphics.Viewport> viewport;
		internal bool isSelected;
		internal float dealDelay;
		internal bool isDealing;
		internal float fadeTime;
		internal bool isFading;
		internal bool isLocked;
		internal float scaleX;
		internal float scaleY;
		internal bool isScaled;
		internal float rotation;
		internal bool isRotated;
		internal float opacity;
		internal bool isOpaque;
		internal float lastUpdateTime;
		internal float elapsedTime;
		internal Engine.FloatHolder floatHolder;
		internal Cards.DragState dragInfo;
		internal Cards.CardEventAction hoverInfo;
		internal int cardIndex;
		internal float weight;
		internal bool isSorted;
		internal float depth;
		internal Cards.CardPileAction pileSlot;
		internal Cards.CardFlagAction suitCounter;
		internal bool IsSideSwapped;
		internal int BackCardIndex;
		internal bool PathsSetUp;
		internal string DecksPath;
		internal string playerId;
		internal string GeneratedCardsDir;
		internal short handSize;
		internal Cards.CardEntry cardEntry;
		internal bool ElementsReady;
		internal bool SizeOk;
		internal bool PathSet;
		internal int TextureWidth;
		internal int TextureHeight;
		/// <summary>
		/// sbyte holds only -128 to 127, so any value stored here must stay in that range.
		/// </summary>
		internal sbyte SizeScale;
		internal int SizeOffset;
		internal bool IsDone;
		/// <summary>
		/// As an sbyte this index can only reach 127; DeckSize (56) fits, but MaxCards (100) added
		/// to anything above 27 would not.
		/// </summary>
		internal sbyte CurrentCardIndex;
		internal bool UseBaseFile;
		internal int BaseIndex;
		internal Texture Generator;
		internal Engine.ColourRGBA BaseColour;
		internal string ParentDir;
		internal string TempName;
		internal string OutputPath;
		internal bool TextureMirrored;
		internal float ScaleX;
		internal float ScaleY;
		internal float ScaleZ;
		internal float ModelScale;
		internal Cards.PathCallback PathProvider;
		internal Cards.PlayRules XFileProvider;
		internal string FileExtension;
		internal XFileModel DeckSideModel;
		internal Texture[] CardFaces;
		internal Texture[] SpaceTextures;
		internal bool IsStacked;
		internal float OffsetX;
		internal float OffsetY;
		internal float Opacity;
		internal byte AlphaValue;
		internal sbyte FaceDirection;
		internal Microsoft.Xna.Framework.Matrix BaseRotation;
		internal Cards.CardDrawCallback DrawCallback;
		public Cards.CardRenderer TextureProvider;
		public Texture TopTexture;
		public Engine.TexCoords[] texCoordsList;
		public Texture CardBackTexture;
		public Texture ShadowTexture;
		public Texture SpaceTexture;
		public Texture LettersTexture;
		public Texture BlankTexture;
		public Texture OutlineTexture;
		/// <summary>
		/// The private fields are reachable only from inside the class, unlike the internal ones
		/// above.
		/// </summary>
		private bool isInitialised;
		private Cards.IdAction scoreKeeper;
		/// <summary>
		/// Key name used for looking up the card decks path setting; renaming it would stop
		/// matching values stored under the old key.
		/// </summary>
		public const string SolCardDecksPathKey = "SolCardDecks1Path";
		public const char SpadesCode = 'S';
		public const char ClubsCode = 'C';
		public const string PackUrl = "https://cards.example/cards/pack1/pack1.html";
		public const int MaxPlayers = 4;
		public const int MaxCards = 100;
		/// <summary>
		/// Private state codes run from 0 to 6 in a single sequence, so each code is distinct and
		/// one int can hold exactly one state.
		/// </summary>
		private const int StateIdle = 0;
		private const int StateDealing = 1;
		private const int StatePlaying = 2;
		private const int StateScoring = 3;
		private const int StatePaused = 4;
		private const int StateFinished = 5;
		private const int StateError = 6;
		private const int TableSize = 50;
		private const int HandLimit = 32;
		public Cards.CardLayout DeckSettingsData;
		public System.Collections.Generic.List<Cards.DeckInfo> Decks;
		private System.Collections.Generic.List<Cards.DeckInfo> discardPile;
		private bool IsScanning;
		/// <summary>
		/// The alpha and margin constants are fractions between 0 and 1; for example ShadowAlpha
		/// 0.27 is about 27 percent opacity.
		/// </summary>
		private const float CardMarginLow = 0.1f;
		private const float ShadowAlpha = 0.27f;
		private const float HighlightAlpha = 0.9f;
		private const float ScaleThreshold = 0.73f;
		private const float EdgeMargin = 0.12f;
		private const float FadeAlpha = 0.88f;
		private const float DimAlpha = 0.28f;
		private const float SelectionAlpha = 0.17f;
		private TimeUtil.GlowEffect Glow;
		private Engine.ColourRGBA GlowColour;
		
		/// <summary>
		/// Vector3 is a struct, so the caller receives a copy, and changing the returned value
		/// leaves StackScale as it was.
		/// </summary>
		public Microsoft.Xna.Framework.Vector3 GetStackScale() {
			return this.StackScale; 
		} 
		
		/// <summary>
		/// Replaces cardEntry with whatever is passed, with no validation.
		/// </summary>
		public void SetCardEntry (Cards.CardEntry entry) {
			this.cardEntry = entry;
		} 
		
		/// <summary>
		/// Returns the field exactly as stored; nothing here sets it up or checks it first.
		/// </summary>
		public DisplayProfile GetGameProgram() {
			return this.GameProgram;
		} 
	}
}
