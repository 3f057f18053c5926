/*
 * Holds the list of board designs a user can pick, the appearance of the one in use, and the
 * textures and mesh that draw it. On desktop, RefreshBoards lists nine built-in presets followed
 * by up to 41 ".brd" text files from up to two folders; LoadSelectedBoard copies a preset or
 * parses the chosen file into CurrentAppearance, and SaveBoard writes the same key/value lines
 * back. LoadBoardTexture and LoadTableTexture paint a square pixel buffer, first with a stretched
 * or tiled image (FillBackgroundTexture) and then with a colour gradient blended over it
 * (FillBoardTexture through ComputeTexel). LayoutBoardMesh then spreads the result over a 5 by 4
 * grid of quads, which RenderBoard draws. On phones and tablets, a list of image names read from a
 * fixed content folder takes the place of all this, and the chosen image goes into MobileTexture.
 * Setup2 holds the selected index for each device kind and is shared by both paths.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using App.Widgets;
using Engine;
using Microsoft.Xna.Framework;
using ProtoBuf;
using Utilities;

namespace App.Core {
  #region Board

  public partial class Board {
    #region Nested types

    #region SetsOptions

    /// <summary>
    /// Selection settings saved with protobuf-net. Each ProtoMember number identifies its field in
    /// the stored data, so renumbering a field stops earlier saved data from reading back into it.
    /// </summary>
    [ProtoContract, Obfuscation(ApplyToMembers = false)]
    public struct SetsOptions {
      /// <summary>
      /// DefaultSetup sets this to true. A zero-initialised struct has it false, which is the case
      /// ResetIfNotSetup looks for.
      /// </summary>
      [ProtoMember(1), Obfuscation]
      public bool      Setup;
      /// <summary>
      /// Index into BoardNames and BoardSources for the desktop board. Values below MinSlotIndex
      /// (9) pick a preset. RefreshBoards moves an out-of-range value to the last slot.
      /// </summary>
      [ProtoMember(2), Obfuscation]
      public short     CurSetDesktop;
      [ProtoMember(3), Obfuscation]
      public sbyte     WhichDesktop;
      [ProtoMember(4), Obfuscation]
      public sbyte     WhichMobile;
      /// <summary>
      /// Index into BoardEntries, used on phones. GetSelectedIndex reads this field or
      /// CurSetTablet, depending on the device kind.
      /// </summary>
      [ProtoMember(5), Obfuscation]
      public short     CurSetPhone;
      /// <summary>
      /// Index into BoardEntries, used on tablets. DefaultSetup starts it at 29; LoadBoardList
      /// moves it to the last entry when the list is shorter than that.
      /// </summary>
      [ProtoMember(6), Obfuscation]
      public short     CurSetTablet;
      /// <summary>
      /// When set, LoadBoardTexture loads "SelectedBoard.tga" from the folder that profile.c(true)
      /// returns, instead of a listed image. It clears this flag when FileStore.h does not accept
      /// that path.
      /// </summary>
      [ProtoMember(7), Obfuscation]
      public bool      UsingCustomPhoto;
      [ProtoMember(8), Obfuscation]
      public string    ImageSearchPath;

      /// <summary>
      /// Assigning to this replaces every field, including UsingCustomPhoto and ImageSearchPath,
      /// with the DefaultSetup values. Because SetsOptions is a struct, the call changes the
      /// variable it is made on; calling it on a copy leaves Setup2 unchanged.
      /// </summary>
      public void Reset() {
        this = Board.DefaultSetup();
      }

      /// <summary>
      /// Only a struct whose Setup is false gets reset, so chosen indices survive in any struct
      /// that DefaultSetup produced.
      /// </summary>
      public void ResetIfNotSetup() {
        if (!Setup) {
          Reset();
        }
      }
    }

    #endregion SetsOptions

    /// <summary>
    /// One entry of the texture picker. GetBackgroundIndex searches by DisplayName, and
    /// GetBackgroundPath turns TextureKey into a file name under BoardsDirectory.
    /// </summary>
    public class BackgroundOption
    {
      #region Fields

      /// <summary>
      /// The name that appearance files and presets store in BackgroundStdTexture and
      /// TableTextureName, for example "Wood &amp; Velvet 1".
      /// </summary>
      public string DisplayName;
      /// <summary>
      /// The file's base name. For example, "Wood 1" maps to "Wood1", which becomes "Wood1.jpg".
      /// </summary>
      public string TextureKey;

      #endregion Fields

      #region Constructors

      public BackgroundOption()
      {
      }

      #endregion Constructors
    }

    /// <summary>
    /// Every setting that controls how the background and the table look. SaveBoard writes it as
    /// "KEY: value" lines and LoadSelectedBoard reads them back. CopyFrom fills an existing
    /// instance, so the object held in CurrentAppearance keeps its identity when another board is
    /// loaded.
    /// </summary>
    public class BoardAppearance
    {
      #region Fields

      /// <summary>
      /// FillBackgroundTexture reads this with the background flag set: 1 looks up
      /// BackgroundStdTexture among the picker names, 2 uses BackgroundFilename as a path, and any
      /// other value draws no image. LoadTableTexture stops early when it is 0.
      /// </summary>
      public short BackgroundType;
      public string BackgroundFilename;
      public string BackgroundStdTexture;
      /// <summary>
      /// Components are fractions from 0 to 1. ComputeTexel multiplies them by weights of up to
      /// 255, so 1 gives full intensity.
      /// </summary>
      public ColourRGB BackgroundColour1 = Engine.Colour.Black;
      /// <summary>
      /// Values of 0 or less leave the buffer without a gradient tint. Values 1 to 7 choose a
      /// formula in ComputeTexel; larger values tint the buffer toward black.
      /// </summary>
      public short BackgroundGradientType;
      public ColourRGB BackgroundColour2 = Engine.Colour.Black;
      /// <summary>
      /// Tiling codes per axis, as FillBackgroundTexture reads them: 0 means one copy across the
      /// axis, 1 means two copies and 3 means four copies. Codes 2 and 4 make the same number of
      /// copies but set the flip flags on alternate copies. The Y axis uses the same codes.
      /// </summary>
      public short BackgroundTilingX;
      public short BackgroundTilingY;
      /// <summary>
      /// Works like BackgroundType, but for the table image. A value of 0 makes LoadBoardTexture
      /// and RenderBoard do nothing, and HasTable treats any value of 0 or less as no table.
      /// </summary>
      public short TableType;
      public string TableFilename;
      public string TableTextureName;
      public ColourRGB TableColour1 = Engine.Colour.Black;
      public ColourRGB TableColour2 = Engine.Colour.Black;
      public short TableGradientType;
      /// <summary>
      /// Chooses the shape mask image, numbered TableShape + 1, and the TableScales entry used by
      /// LayoutBoardMesh. Values must be from 0 to 11 to index TableScales.
      /// </summary>
      public short TableShape;
      public short TableTilingX;
      public short TableTilingY;
      /// <summary>
      /// Added to 1 to widen the mesh around its centre. A value of 0.665 makes the table 1.665
      /// times the board width; 0 or less leaves the width unchanged.
      /// </summary>
      public float TableExtraWidth;
      public float TableExtraHeight;
      /// <summary>
      /// When false, RenderBoard wraps the draw call in RenderState.V() and RenderState.u().
      /// </summary>
      public bool TableLit;
      /// <summary>
      /// Fraction of the full size that GetBoardSize reports. Values at or below FullSizeThreshold
      /// are treated as full size.
      /// </summary>
      public float PlayAreaWidth;
      public float PlayAreaHeight;
      /// <summary>
      /// Another name for BackgroundType that reads and writes the same field.
      /// </summary>
      public short BEX { get => BackgroundType; set => BackgroundType = value; }

      #endregion Fields

      #region Constructors

      /// <summary>
      /// When applyDefaults is false, all fields keep their declared values: zero, null or black
      /// colours.
      /// </summary>
      public BoardAppearance(bool applyDefaults = false)
      {
        if (applyDefaults)
          ApplyDefaults();
      }

      #endregion Constructors

      #region Methods

      /// <summary>
      /// Sets only the table fields: a lit table with the "Blinds" texture and no gradient. The
      /// background fields keep their declared values, so BackgroundType stays 0 and no background
      /// image is drawn.
      /// </summary>
      public void ApplyDefaults()
      {
        TableType = 1;
        TableTextureName = TexBlinds;
        TableColour1 = new ColourRGB(0.5f, 0.5f, 0.75f);
        TableColour2 = new ColourRGB(0.5f, 0.5f, 0.5f);
        TableGradientType = 0;
        TableLit = true;
      }

      /// <summary>
      /// A table exists only for a positive TableType, so both 0 and negative values count as no
      /// table.
      /// </summary>
      public bool HasTable()
      {
        return TableType > 0;
      }

      /// <summary>
      /// Fills this instance from source in place, rather than replacing the reference, so code
      /// holding this object sees the new values.
      /// </summary>
      public void CopyFrom(in Board.BoardAppearance source)
      {
        DataHelpers.CopyMembers<Board.BoardAppearance>(this, source);
      }

      #endregion Methods
    }

    /// <summary>
    /// One phone or tablet background. Name is the file name with its last four characters removed,
    /// for example "Beach.jpg" becomes "Beach".
    /// </summary>
    public struct BoardEntry
    {
      #region Fields

      public string Name;

      #endregion Fields
    }

    /// <summary>
    /// Scratch values that ComputeTexel's setup call (mode above 0) writes and its per-pixel calls
    /// (mode 0) read. The two limits are the buffer size minus 1, so the last row and column get
    /// weights of exactly 0 or 255.
    /// </summary>
    private struct GradientParams
    {
      #region Fields

      public short GradientKind;
      public ColourRGB Colour1;
      public ColourRGB Colour2;
      public float WidthLimit;
      public float HeightLimit;

      #endregion Fields
    }

    #endregion Nested types

    #region Fields

    /// <summary>
    /// Folder that holds the standard texture images that GetBackgroundPath names.
    /// </summary>
    public static readonly string BoardsDirectory = DeviceDetector.AssetsFolder + "/Boards";
    public static readonly string BoardImageExtension = ".jpg";
    /// <summary>
    /// LoadBoardTexture appends the shape number and BoardShapeExtension straight after this path,
    /// without a slash. For example, TableShape 5 gives BoardShapeDirectory + "6.png".
    /// </summary>
    public static readonly string BoardShapeDirectory = DeviceDetector.AssetsFolder + "/Boards/BoardShape";
    public static readonly string BoardShapeExtension = ".png";
    /// <summary>
    /// Slots 0 to 8 hold the nine Presets. RefreshBoards starts file slots at this index, and
    /// ApplyCurrentBoard and DeleteSelectedBoard do nothing for lower indices.
    /// </summary>
    public const int MinSlotIndex = 9;
    /// <summary>
    /// Size of BoardNames and BoardSources, and the cap on BoardCount during scans.
    /// </summary>
    public const int MaxBoards = 50;
    /// <summary>
    /// Number of entries in BackgroundOptions; GetBackgroundIndex loops this many times.
    /// </summary>
    public const int BackgroundOptionCount = 31;
    /// <summary>
    /// Equals the number of entries in TableScales.
    /// </summary>
    public const int TableSlotCount = 12;
    /// <summary>
    /// GetBoardSize ignores play-area fractions at or below this value and uses full size on that
    /// axis.
    /// </summary>
    public const float FullSizeThreshold = 0.4f;
    /// <summary>
    /// Folders for phone and tablet backgrounds. LoadBoardList and GetBoardImagePath choose HD or
    /// LQ tablet images through DeviceDetector, and use the phone folder for any other case.
    /// </summary>
    public const string TabletHdBackgroundPath = "Content/Backgrounds/Tablet/HD";
    public const string TabletLqBackgroundPath = "Content/Backgrounds/Tablet/LQ";
    public const string PhoneBackgroundPath = "Content/Backgrounds/Phone";
    public const string ImageExtension = ".jpg";
    /// <summary>
    /// Texture keys. Each is the base name of a ".jpg" under BoardsDirectory.
    /// </summary>
    private const string TexBlinds = "Blinds";
    private const string TexCement = "Cement";
    private const string TexCheckered = "Checkered";
    private const string TexGlass = "Glass";
    private const string TexLeather = "Leather";
    private const string TexMetal1 = "Metal1";
    private const string TexMetal2 = "Metal2";
    private const string TexMetal3 = "Metal3";
    private const string TexMetal4 = "Metal4";
    private const string TexPaper = "Paper";
    private const string TexPlain = "Plain";
    private const string TexPond = "Pond";
    private const string TexSea = "Sea";
    private const string TexStone1 = "Stone1";
    private const string TexStone2 = "Stone2";
    private const string TexStone3 = "Stone3";
    private const string TexWood1 = "Wood1";
    private const string TexWood2 = "Wood2";
    private const string TexWood3 = "Wood3";
    private const string TexWood4 = "Wood4";
    private const string TexWood5 = "Wood5";
    private const string TexVelvet1 = "Velvet1";
    private const string TexVelvet2 = "Velvet2";
    private const string TexVelvet3 = "Velvet3";
    private const string TexVelvet4 = "Velvet4";
    private const string TexVelvetWoodBorder1 = "VelvetWoodBorder1";
    private const string TexVelvetWoodBorder2 = "VelvetWoodBorder2";
    private const string TexVelvetWoodBorder3 = "VelvetWoodBorder3";
    private const string TexVelvetWoodBorder4 = "VelvetWoodBorder4";
    private const string TexWoodTable = "WoodTable";
    private const string TexGreenFelt = "GreenFelt";
    /// <summary>
    /// The desktop mesh is a 5-column by 4-row grid; each cell is two triangles, 40 in all.
    /// </summary>
    private const int MeshColumns = 5;
    private const int MeshRows = 4;
    private DisplayProfile profile;
    /// <summary>
    /// The constructor fills all 50 names with "Default Board 1" to "Default Board 50".
    /// RefreshBoards overwrites slots from 9 upward with file names, and only the first BoardCount
    /// entries are read.
    /// </summary>
    public string[] BoardNames = new string[50];
    /// <summary>
    /// Desktop folder used by BuildBoardPath for source 0 before it falls back to the profile
    /// folder.
    /// </summary>
    private string baseFolder;
    /// <summary>
    /// Set only after LoadBoardList has read its folder to the end. GetBoardName and
    /// GetBoardImagePath load the list when it is false.
    /// </summary>
    private bool mobileListLoaded;
    /// <summary>
    /// Which folder each slot's file came from: 0 or 1, as passed to BuildBoardPath. The value is
    /// -1 for presets.
    /// </summary>
    public sbyte[] BoardSources = new sbyte[50];
    /// <summary>
    /// Phone and tablet background list, filled only by LoadBoardList.
    /// </summary>
    public List<Board.BoardEntry> BoardEntries = new List<Board.BoardEntry>();
    /// <summary>
    /// The appearance in use. Loading a board fills this object in place, and the texture, mesh and
    /// render code read from it.
    /// </summary>
    public Board.BoardAppearance CurrentAppearance;
    /// <summary>
    /// Number of usable slots: 9 presets plus the files found, at most MaxBoards.
    /// </summary>
    public short BoardCount;
    /// <summary>
    /// Selection settings shared by the desktop and mobile paths.
    /// </summary>
    public Board.SetsOptions Setup2;
    /// <summary>
    /// Read-only alias for BoardEntries.
    /// </summary>
    public List<Board.BoardEntry> hw => BoardEntries;
    public short hW => BoardCount;
    /// <summary>
    /// Returns a reference, so callers can change Setup2's fields in place rather than on a copy.
    /// </summary>
    public ref Board.SetsOptions hX => ref Setup2;
    /// <summary>
    /// Desktop board rectangle that SetLayoutBounds sets and LayoutBoardMesh reads.
    /// </summary>
    private Engine.Dimension boardBounds;
    /// <summary>
    /// 3, 2 and 1 select buffers of 4096, 2048 and 1024 pixels square; any other value gives 512.
    /// </summary>
    private sbyte textureQuality;
    /// <summary>
    /// Rectangle passed to MobileTexture.b when mobileFullScreen is false.
    /// </summary>
    private Engine.Dimension mobileBounds;
    /// <summary>
    /// SetLayoutBounds clears this and UseTableLayout sets it. It decides between MobileTexture.g
    /// and MobileTexture.b in LayoutBoardMesh, and between H and h in RenderBoard.
    /// </summary>
    private bool mobileFullScreen;
    /// <summary>
    /// Desktop board texture: the table image, gradient and shape mask combined. BoardMesh is built
    /// on it.
    /// </summary>
    public Texture FullTexture;
    public Texture BackgroundTexture;
    public Mesh BoardMesh;
    public Texture MobileTexture;
    public Texture TableTexture;
    /// <summary>
    /// Index 0, "None", is the fallback for null and unknown names and maps to the "Plain" image.
    /// The order fixes the index that GetBackgroundIndex returns.
    /// </summary>
    public readonly Board.BackgroundOption[] BackgroundOptions = new Board.BackgroundOption[]
    {
      new Board.BackgroundOption() { DisplayName = "None", TextureKey = TexPlain },
      new Board.BackgroundOption() { DisplayName = "Blinds", TextureKey = TexBlinds },
      new Board.BackgroundOption() { DisplayName = "Cement", TextureKey = TexCement },
      new Board.BackgroundOption() { DisplayName = "Checkered", TextureKey = TexCheckered },
      new Board.BackgroundOption() { DisplayName = "Glass", TextureKey = TexGlass },
      new Board.BackgroundOption() { DisplayName = "Leather", TextureKey = TexLeather },
      new Board.BackgroundOption() { DisplayName = "Metal 1", TextureKey = TexMetal1 },
      new Board.BackgroundOption() { DisplayName = "Metal 2", TextureKey = TexMetal2 },
      new Board.BackgroundOption() { DisplayName = "Metal 3", TextureKey = TexMetal3 },
      new Board.BackgroundOption() { DisplayName = "Metal 4", TextureKey = TexMetal4 },
      new Board.BackgroundOption() { DisplayName = "Paper", TextureKey = TexPaper },
      new Board.BackgroundOption() { DisplayName = "Pond", TextureKey = TexPond },
      new Board.BackgroundOption() { DisplayName = "Sea", TextureKey = TexSea },
      new Board.BackgroundOption() { DisplayName = "Stone 1", TextureKey = TexStone1 },
      new Board.BackgroundOption() { DisplayName = "Stone 2", TextureKey = TexStone2 },
      new Board.BackgroundOption() { DisplayName = "Stone 3", TextureKey = TexStone3 },
      new Board.BackgroundOption() { DisplayName = "Wood 1", TextureKey = TexWood1 },
      new Board.BackgroundOption() { DisplayName = "Wood 2", TextureKey = TexWood2 },
      new Board.BackgroundOption() { DisplayName = "Wood 3", TextureKey = TexWood3 },
      new Board.BackgroundOption() { DisplayName = "Wood 4", TextureKey = TexWood4 },
      new Board.BackgroundOption() { DisplayName = "Wood 5", TextureKey = TexWood5 },
      new Board.BackgroundOption() { DisplayName = "Velvet 1", TextureKey = TexVelvet1 },
      new Board.BackgroundOption() { DisplayName = "Velvet 2", TextureKey = TexVelvet2 },
      new Board.BackgroundOption() { DisplayName = "Velvet 3", TextureKey = TexVelvet3 },
      new Board.BackgroundOption() { DisplayName = "Velvet 4", TextureKey = TexVelvet4 },
      new Board.BackgroundOption() { DisplayName = "Green Felt", TextureKey = TexGreenFelt },
      new Board.BackgroundOption() { DisplayName = "Wood & Velvet 1", TextureKey = TexVelvetWoodBorder1 },
      new Board.BackgroundOption() { DisplayName = "Wood & Velvet 2", TextureKey = TexVelvetWoodBorder2 },
      new Board.BackgroundOption() { DisplayName = "Wood & Velvet 3", TextureKey = TexVelvetWoodBorder3 },
      new Board.BackgroundOption() { DisplayName = "Wood & Velvet 4", TextureKey = TexVelvetWoodBorder4 },
      new Board.BackgroundOption() { DisplayName = "Wood Table", TextureKey = TexWoodTable },
    };
    /// <summary>
    /// Scale for each TableShape. LayoutBoardMesh multiplies both position and size by it, so only
    /// shape 11 (0.972) draws the mesh smaller.
    /// </summary>
    public readonly float[] TableScales = new float[]
    {
      1,
      1,
      1,
      1,
      1,
      1,
      1,
      1,
      1,
      1,
      1,
      0.972f,
    };
    /// <summary>
    /// The nine built-in designs for slots 0 to 8. Their texture names are picker display names,
    /// which GetBackgroundPath resolves. The last preset has zero play-area fractions, so
    /// GetBoardSize returns full size for it.
    /// </summary>
    public readonly Board.BoardAppearance[] Presets = new Board.BoardAppearance[]
    {
      new Board.BoardAppearance(false)
      {
        BackgroundColour1 = new ColourRGB(0.077f, 0.168f, 0.125f),
        TableType = 1,
        TableTextureName = "Wood & Velvet 1",
        TableShape = 5,
        TableLit = true,
        PlayAreaWidth = 0.952f,
        PlayAreaHeight = 0.938f,
      },
      new Board.BoardAppearance(false)
      {
        BackgroundColour1 = new ColourRGB(0.051f, 0.083f, 0.068f),
        TableType = 1,
        TableTextureName = "Wood & Velvet 2",
        TableShape = 5,
        TableLit = true,
        PlayAreaWidth = 0.946f,
        PlayAreaHeight = 0.926f,
      },
      new Board.BoardAppearance(false)
      {
        BackgroundType = 1,
        BackgroundStdTexture = "Metal 1",
        BackgroundTilingX = 2,
        TableType = 1,
        TableTextureName = "Stone 1",
        TableColour1 = new ColourRGB(0.338f, 0.338f, 0.338f),
        TableColour2 = new ColourRGB(0.5f, 0.5f, 0.5f),
        TableGradientType = 1,
        TableShape = 0,
        TableTilingX = 2,
        TableTilingY = 2,
        TableLit = false,
        PlayAreaWidth = 0.989f,
        PlayAreaHeight = 0.988f,
      },
      new Board.BoardAppearance(false)
      {
        BackgroundType = 1,
        BackgroundStdTexture = "Metal 4",
        BackgroundColour1 = new ColourRGB(0.381f, 0.381f, 0.381f),
        BackgroundColour2 = new ColourRGB(0.343f, 0.343f, 0.343f),
        BackgroundGradientType = 2,
        BackgroundTilingX = 2,
        TableType = 1,
        TableTextureName = "Metal 4",
        TableColour1 = new ColourRGB(0.433f, 0.381f, 0.381f),
        TableColour2 = new ColourRGB(0.5f, 0.5f, 0.5f),
        TableGradientType = 2,
        TableShape = 9,
        TableTilingX = 1,
        TableTilingY = 1,
        PlayAreaWidth = 0.913f,
        PlayAreaHeight = 0.908f,
      },
      new Board.BoardAppearance(false)
      {
        BackgroundColour1 = new ColourRGB(0.079f, 0.117f, 0.117f),
        TableType = 1,
        TableTextureName = "Green Felt",
        TableColour1 = new ColourRGB(1.000f, 1.000f, 1.000f),
        TableColour2 = new ColourRGB(0.5f, 0.5f, 0.5f),
        TableShape = 11,
        TableLit = false,
        PlayAreaWidth = 0.942f,
        PlayAreaHeight = 0.939f,
      },
      new Board.BoardAppearance(false)
      {
        BackgroundColour1 = new ColourRGB(0.179f, 0.142f, 0.119f),
        TableType = 1,
        TableTextureName = "Wood 1",
        TableColour1 = new ColourRGB(0.729f, 0.574f, 0.484f),
        TableColour2 = new ColourRGB(0.684f, 0.574f, 0.497f),
        TableShape = 3,
        TableTilingY = 1,
        TableLit = true,
        PlayAreaWidth = 0.932f,
        PlayAreaHeight = 0.933f,
      },
      new Board.BoardAppearance(false) 
      {
        // 7
        BackgroundColour1 = new ColourRGB(0.311f, 0.402f, 0.439f),
        TableType = 1,
        TableTextureName = "Checkered",
        TableColour1 = new ColourRGB(0.445f, 0.632f, 0.819f),
        TableColour2 = new ColourRGB(0.342f, 0.342f, 0.716f),
        TableGradientType = 1,
        TableShape = 3,
        TableTilingX = 1,
        TableTilingY = 1,
        TableLit = true,
        PlayAreaWidth = 0.956f,
        PlayAreaHeight = 0.953f,
      },
      new Board.BoardAppearance(false)
      {
        BackgroundType = 1,
        BackgroundStdTexture = "None",
        BackgroundColour1 = new ColourRGB(0.731f, 0.68f, 0.493f),
        BackgroundColour2 = new ColourRGB(0.541f, 0.518f, 0.443f),
        BackgroundGradientType = 2,
        BackgroundTilingX = 2,
        TableType = 1,
        TableTextureName = "Wood 4",
        TableColour1 = new ColourRGB(0.5f, 0.5f, 0.75f),
        TableColour2 = new ColourRGB(0.5f, 0.5f, 0.5f),
        TableShape = 1,
        TableTilingX = 4,
        TableTilingY = 2,
        TableLit = false,
        PlayAreaWidth = 0.951f,
        PlayAreaHeight = 0.947f,
      },
      new Board.BoardAppearance(false)
      {
        // 9
        TableType = 1,
        TableTextureName = "Wood Table",
        TableColour1 = new ColourRGB(1f, 1f, 1f),
        TableColour2 = new ColourRGB(0.5f, 0.5f, 0.5f),
        TableShape = 0,
        TableExtraWidth = 0.665f,
        TableExtraHeight = 0.09f,
        TableLit = true,
      },
    };
    /// <summary>
    /// Appearance written into new board files by ClassifyBoard and copied by CopyDefaultInto.
    /// </summary>
    public readonly Board.BoardAppearance DefaultAppearance = new Board.BoardAppearance(true);
    /// <summary>
    /// Every mesh vertex gets this normal, along the negative z axis.
    /// </summary>
    private readonly Microsoft.Xna.Framework.Vector3 faceNormal = new Microsoft.Xna.Framework.Vector3(0f, 0f, -1f);
    /// <summary>
    /// Shared between ComputeTexel's setup call and its per-pixel calls.
    /// </summary>
    private Board.GradientParams gradient;
    /// <summary>
    /// Limits the "Board main tex not ok." message in RenderBoard to 10 times.
    /// </summary>
    private int missingTextureLogCount;

    #endregion Fields

    #region Constructors

    /// <summary>
    /// profile must be assigned before CreateTextures, which passes it to each Texture. BoardCount
    /// starts at 9, so the presets can be chosen before any folder scan.
    /// </summary>
    public Board(DisplayProfile displayProfile, string folder)
    {
      profile = displayProfile;
      Log2.LogCondition(profile != null, "No program");
      baseFolder = folder;
      CreateTextures();
      BoardCount = 9;
      CurrentAppearance = new Board.BoardAppearance(true);
      for (int i = 0; i < MaxBoards; i++)
      {
        BoardNames[i] = "Default Board " + (i + 1).ToString();
      }
      for (int i = 0; i < MaxBoards; i++)
      {
        BoardSources[i] = -1;
      }
      mobileListLoaded = false;
      BoardEntries.Clear();
      Setup2 = Board.DefaultSetup();
    }

    /// <summary>
    /// The finalizer only clears the list and drops the texture references through ReleaseTextures.
    /// DisposeBoardResources is the method that calls E on the textures and d on the mesh.
    /// </summary>
    ~Board()
    {
      BoardEntries.Clear();
      ReleaseTextures();
    }

    #endregion Constructors

    #region Methods

    /// <summary>
    /// Desktop and phone start at slot 1 and tablets at 29. Setup is true, so ResetIfNotSetup
    /// leaves this result alone.
    /// </summary>
    public static Board.SetsOptions DefaultSetup()
    {
      return new Board.SetsOptions() { CurSetDesktop = 1, CurSetTablet = 29, CurSetPhone = 1, Setup = true };
    }

    /// <summary>
    /// Rebuilds the slot list from disk. The nine presets are kept, then each accepted ".brd" file
    /// in folder 0 and then folder 1 takes the next slot until MaxBoards. The desktop selection is
    /// then clamped and loaded. Returns the new BoardCount.
    /// </summary>
    public int RefreshBoards()
    {
      // Only the preset slots are reset. Older entries above the new count stay in the arrays, but
      // BoardCount stops anything reading them.
      BoardCount = 9;
      for (int i = 0; i < BoardCount; i++)
      {
        BoardSources[i] = -1;
      }

      // Scan the boards
      string[] folders = new string[2];
      // With a null name, BuildBoardPath returns the folder itself, or null when its length is
      // outside 26 to 400.
      folders[0] = BuildBoardPath(null, false, 0);
      folders[1] = BuildBoardPath(null, false, 1);
      // folders[1] is set to null when StringUtil.A(folders[1], folders[0]) returns true, and the
      // loop below then treats it like any other entry.
      if (folders[1] != null && StringUtil.A(folders[1], folders[0]))
      {
        folders[1] = null;
      }
      // The loop counter is stored in BoardSources, so each slot records which folder to rebuild
      // its path from.
      for (sbyte source = 0; source <= 1; source++)
      {
        string folder = folders[source];
        if (StringUtil.a(folder) && FileStore.I(folder, false))
        {
          ArchiveReader reader = new ArchiveReader();

          // IsValidBoardFile is the filter passed to the reader; it refuses files once BoardCount
          // reaches MaxBoards.
          if (reader.A(folder, IsValidBoardFile, true))
          {
            // Scan directory
            if (reader.B())
            {
              string fileName = null;
              while (true)
              {
                fileName = reader.b();
                if (StringUtil.a(fileName))
                {
                  // Removes the last four characters, meant for ".brd": "Oak.brd" becomes "Oak".
                  // Names of four characters or fewer are kept whole.
                  int length = fileName.Length;
                  if (length > 4)
                  {
                    fileName = fileName.Substring(0, length - 4);
                  }
                  // The MaxBoards check also applies here, since the filter may have run before
                  // earlier slots were filled.
                  if (StringUtil.a(fileName) && BoardCount < MaxBoards)
                  {
                    BoardNames[BoardCount] = fileName;
                    BoardSources[BoardCount] = source;
                    BoardCount++;
                  }
                }
                else
                {
                  break;
                }
              }
              reader.C();
            }
            reader.c();
          }
        }
      }

      // Example: with 12 slots and a saved index of 15, the selection moves to 11, the last file.
      // A negative index also goes to the last slot.
      if (Setup2.CurSetDesktop < 0 || Setup2.CurSetDesktop >= BoardCount)
      {
        Setup2.CurSetDesktop = (short)(BoardCount - 1);
      }
      // The return value is not checked. On failure CurrentAppearance keeps its previous contents.
      LoadSelectedBoard();

      return BoardCount;
    }

    /// <summary>
    /// Slots below 9 take a built-in design; later slots read the file SaveBoard wrote.
    /// </summary>
    private bool LoadSelectedBoard()
    {
      // Reads Setup2 directly, so callers change the selection with SetDesktopIndex before calling
      // this.
      int index = Setup2.CurSetDesktop;
      if (index < 0 || index >= BoardCount)
      {
        return false;
      }
      if (index < MinSlotIndex)
      {
        // Presets are copied into CurrentAppearance rather than referenced, so later edits to the
        // current board never change a preset.
        CurrentAppearance.CopyFrom(Presets[index]);
        return true;
      }
      // Rebuilt from the slot's name and source with create set to false; on an invalid path the
      // method returns false.
      string path = BuildBoardPath(BoardNames[index], false, BoardSources[index]);
      if (StringUtil.A(path))
      {
        return false;
      }
      FileStore file = new FileStore();
      if (!file.c(path, false))
      {
        return false;
      }
      // Starts from declared values, not ApplyDefaults, so any key missing from the file leaves
      // its field at zero, null or black.
      Board.BoardAppearance appearance = new Board.BoardAppearance(false);
      string line;
      while ((line = file.C()) != null)
      {
        // Lines have the form "KEY: value". Lines without ": " are skipped, and unknown keys fall
        // through the switch without effect.
        int colon = line.IndexOf(": ");
        if (colon < 0)
        {
          continue;
        }
        // The value may be empty, as when SaveBoard wrote a null file name. Split then yields one
        // empty string, so v[0] always exists.
        string value = line.Substring(colon + 2);
        string[] v = value.Split(' ');
        // A failed TryParse stores 0 in its out field. For example, "TABLE_TILING: 2 1" gives X 2
        // and Y 1, while "TABLE_TILING: 2" gives X 2 and leaves Y unchanged.
        switch (line.Substring(0, colon))
        {
          case "BG_TYPE": short.TryParse(value, out appearance.BackgroundType); break;
          case "BG_FILENAME": appearance.BackgroundFilename = value; break;
          case "BG_STD_TEX": appearance.BackgroundStdTexture = value; break;
          case "BG_COL_1": appearance.BackgroundColour1 = ParseColour(v); break;
          case "BG_COL_2": appearance.BackgroundColour2 = ParseColour(v); break;
          case "BG_GRADIENT_TYPE": short.TryParse(value, out appearance.BackgroundGradientType); break;
          case "BG_TILING": short.TryParse(v[0], out appearance.BackgroundTilingX); if (v.Length > 1) { short.TryParse(v[1], out appearance.BackgroundTilingY); } break;
          case "TABLE_TYPE": short.TryParse(value, out appearance.TableType); break;
          case "TABLE_FILENAME": appearance.TableFilename = value; break;
          case "TABLE_STD_TEX": appearance.TableTextureName = value; break;
          case "TABLE_COL_1": appearance.TableColour1 = ParseColour(v); break;
          case "TABLE_COL_2": appearance.TableColour2 = ParseColour(v); break;
          case "TABLE_GRADIENT_TYPE": short.TryParse(value, out appearance.TableGradientType); break;
          case "TABLE_SHAPE": short.TryParse(value, out appearance.TableShape); break;
          case "TABLE_TILING": short.TryParse(v[0], out appearance.TableTilingX); if (v.Length > 1) { short.TryParse(v[1], out appearance.TableTilingY); } break;
          case "TABLE_EXTRA_SIZE": float.TryParse(v[0], out appearance.TableExtraWidth); if (v.Length > 1) { float.TryParse(v[1], out appearance.TableExtraHeight); } break;
          case "TABLE_PLAYING_AREA": float.TryParse(v[0], out appearance.PlayAreaWidth); if (v.Length > 1) { float.TryParse(v[1], out appearance.PlayAreaHeight); } break;
          // Only the exact text "1" counts as lit; "true" or "1 " reads as not lit.
          case "TABLE_LIT": appearance.TableLit = value == "1"; break;
        }
      }
      file.F();
      // The copy happens after the whole file is read, so CurrentAppearance changes only on a read
      // that completes.
      CurrentAppearance.CopyFrom(appearance);
      return true;
    }

    /// <summary>
    /// Reads the three values in the order SaveBoard writes them: R, G, then dml. For example, "0.5
    /// 0.25 1" gives (0.5, 0.25, 1). Fewer than three parts gives black, and an unreadable part
    /// gives 0.
    /// </summary>
    private static ColourRGB ParseColour(string[] v)
    {
      float r = 0f, g = 0f, b = 0f;
      if (v.Length >= 3)
      {
        float.TryParse(v[0], out r);
        float.TryParse(v[1], out g);
        float.TryParse(v[2], out b);
      }
      return new ColourRGB(r, g, b);
    }

    /// <summary>
    /// Result codes: 0 when the name or folder is rejected or SaveBoard fails, -1 when FileStore.h
    /// returns true for the path in the writable folder (source 1), and 1 when a new file with
    /// DefaultAppearance has been written there.
    /// </summary>
    public sbyte ClassifyBoard(string name)
    {
      if (name == null || StringUtil.A(name))
      {
        return 0;
      }

      // Custom
      string custom = BuildBoardPath(name, true, 1);
      if (StringUtil.A(custom))
      {
        return 0;
      }
      // Create is true when building the path here, so the source 1 folder may be created while
      // classifying.
      if (FileStore.h(custom, false))
      {
        return -1;
      }

      // Standard
      return (sbyte)(SaveBoard(name, DefaultAppearance, 1) ? 1 : 0);
    }

    /// <summary>
    /// Linear search over the used slots, presets included. Returns -1 when no slot's name passes
    /// StringUtil.A against name.
    /// </summary>
    public short FindBoardIndex(string name)
    {
      for (short i = 0; i < BoardCount; i++)
      {
        if (StringUtil.A(BoardNames[i], name))
        {
          return i;
        }
      }
      return -1;
    }

    /// <summary>
    /// Writes CurrentAppearance to the selected slot's file. Preset slots return false and write
    /// nothing; the SaveBoard result is not passed on.
    /// </summary>
    public bool ApplyCurrentBoard()
    {
      int index = Setup2.CurSetDesktop;
      if (index < MinSlotIndex) { return false; }

      SaveBoard(BoardNames[index], CurrentAppearance, BoardSources[index]);
      return true;
    }

    /// <summary>
    /// Writes the appearance as 18 "KEY: value" lines in the format LoadSelectedBoard parses. A
    /// null file name produces a key with nothing after ": ".
    /// </summary>
    public bool SaveBoard(string name, in Board.BoardAppearance appearance, sbyte source)
    {
      if (name == null || StringUtil.A(name) || appearance == null)
      {
        return false;
      }

      // Create is true so the folder can be made for a new file; names are turned into
      // "<folder>/<name>.brd".
      string path = BuildBoardPath(name, true, source);
      if (StringUtil.A(path))
      {
        return false;
      }
      // When FileStore.h returns true for the path, FileStore.G is called on it before the new
      // file is opened.
      if (FileStore.h(path, false))
      {
        FileStore.G(path, true);
      }
      FileStore file = new FileStore();
      if (!file.b(path, false))
      {
        return false;
      }

      // When this second check fails, the handle is closed with F and FileStore.G is called on the
      // path before returning false.
      if (!file.b())
      {
        file.F();
        FileStore.G(path, true);
        return false;
      }

      file.C("BG_TYPE: " + appearance.BackgroundType.ToString());
      file.C("BG_FILENAME: " + appearance.BackgroundFilename);
      file.C("BG_STD_TEX: " + appearance.BackgroundStdTexture);
      // Colours are written as three numbers separated by spaces, in the order ParseColour reads
      // them back.
      file.C("BG_COL_1: " + appearance.BackgroundColour1.R.ToString() + " " + appearance.BackgroundColour1.G.ToString() + " " + appearance.BackgroundColour1.dml.ToString());
      file.C("BG_COL_2: " + appearance.BackgroundColour2.R.ToString() + " " + appearance.BackgroundColour2.G.ToString() + " " + appearance.BackgroundColour2.dml.ToString());
      file.C("BG_GRADIENT_TYPE: " + appearance.BackgroundGradientType.ToString());
      file.C("BG_TILING: " + appearance.BackgroundTilingX.ToString() + " " + appearance.BackgroundTilingY.ToString());
      file.C("TABLE_TYPE: " + appearance.TableType.ToString());
      file.C("TABLE_FILENAME: " + appearance.TableFilename);
      file.C("TABLE_STD_TEX: " + appearance.TableTextureName);
      file.C("TABLE_COL_1: " + appearance.TableColour1.R.ToString() + " " + appearance.TableColour1.G.ToString() + " " + appearance.TableColour1.dml.ToString());
      file.C("TABLE_COL_2: " + appearance.TableColour2.R.ToString() + " " + appearance.TableColour2.G.ToString() + " " + appearance.TableColour2.dml.ToString());
      file.C("TABLE_GRADIENT_TYPE: " + appearance.TableGradientType.ToString());
      file.C("TABLE_SHAPE: " + appearance.TableShape.ToString());
      file.C("TABLE_TILING: " + appearance.TableTilingX.ToString() + " " + appearance.TableTilingY.ToString());
      file.C("TABLE_EXTRA_SIZE: " + appearance.TableExtraWidth.ToString() + " " + appearance.TableExtraHeight.ToString());
      file.C("TABLE_PLAYING_AREA: " + appearance.PlayAreaWidth.ToString() + " " + appearance.PlayAreaHeight.ToString());
      // Written as "1" or "0", matching the exact "1" test in LoadSelectedBoard.
      file.C("TABLE_LIT: " + (appearance.TableLit ? "1" : "0"));
      file.F();
      return true;
    }

    /// <summary>
    /// Preset slots are left alone. For a file slot, the path is passed to FileStore.G and the list
    /// is rescanned. If the selection now points past the end, RefreshBoards moves it to the last
    /// slot and loads it.
    /// </summary>
    public void DeleteSelectedBoard()
    {
      int index = Setup2.CurSetDesktop;
      if (index < MinSlotIndex) { return; }

      string path = BuildBoardPath(BoardNames[index], false, BoardSources[index]);
      if (StringUtil.A(path))
      {
        return;
      }
      FileStore.G(path, true);
      RefreshBoards();
    }

    /// <summary>
    /// Returns the live object, not a copy; changes made through it are what SaveBoard writes and
    /// what the texture code draws.
    /// </summary>
    public Board.BoardAppearance GetCurrentAppearance()
    {
      return CurrentAppearance;
    }

    /// <summary>
    /// A null reference is ignored; otherwise the caller's object is filled in place from
    /// DefaultAppearance.
    /// </summary>
    public void CopyDefaultInto(ref Board.BoardAppearance appearance)
    {
      if (appearance == null)
      {
        return;
      }
      appearance.CopyFrom(DefaultAppearance);
    }

    /// <summary>
    /// Finds the picker index for a display name. Null or a name StringUtil.A accepts gives 0,
    /// plain "Wood" is handled as "Wood 1", and any other unmatched name is logged and gives 0
    /// ("None").
    /// </summary>
    public int GetBackgroundIndex(string name)
    {
      if (name == null || StringUtil.A(name))
      {
        return 0;
      }
      for (int i = 0; i < BackgroundOptionCount; i++)
      {
        if (StringUtil.A(BackgroundOptions[i].DisplayName, name))
        {
          return i;
        }
      }
      // The "Wood" case searches again with "Wood 1", which the list always contains, so this
      // recursion ends after one step.
      if (StringUtil.A(name, "Wood"))
      {
        return GetBackgroundIndex("Wood 1");
      }
      Log2.LogStep("Unknown name <" + name + ">");
      return 0;
    }

    public string GetBackgroundPath(string name)
    {
      // For example, "Stone 2" gives BoardsDirectory + "/Stone2.jpg", and an unknown name gives
      // the "Plain" image.
      return Board.BoardsDirectory + "/" + BackgroundOptions[GetBackgroundIndex(name)].TextureKey + BoardImageExtension;
    }

    /// <summary>
    /// Returns the boards folder for the source, or that folder + "/" + name + ".brd" when a name
    /// is given. For example, "Oak" gives ".../Oak.brd". Source above 0 uses the profile folder,
    /// with create passed through; source 0 and below tries baseFolder first and never creates.
    /// </summary>
    public string BuildBoardPath(string name, bool create, sbyte source)
    {
      string lp = null;

      if (source > 0)
      {
        lp = profile.a("Boards", create);
      }
      else
      {
        // The profile folder is used for source 0 when baseFolder is rejected or its desktop
        // subpath fails StringUtil.A.
        if (StringUtil.a(baseFolder))
        {
          lp = SystemPaths.GetDesktopSubPath(baseFolder, "Boards", false);
        }
        if (StringUtil.A(lp))
        {
          lp = profile.a("Boards", false);
        }
      }
      // Paths shorter than 26 or longer than 400 characters are logged and give null, which
      // callers test for before using the result.
      if (lp.Length < 26 || lp.Length > 400)
      {
        Log2.LogStep("Invalid dir <" + lp + ">");
        return null;
      }

      if (name != null && StringUtil.a(name))
      {
        lp += "/";
        lp += name;
        lp += ".brd";
      }
      else if (name != null)
      {
        // A non-null name that fails StringUtil.a is logged and gives null instead of the bare
        // folder.
        Log2.LogStep("Invalid name <" + name + ">");
        return null;
      }

      return lp;
    }

    /// <summary>
    /// Filter callback for the folder scan; index is not used. A file passes when there is still
    /// room for a slot, FileStore.h returns true for its full path, and the last four characters of
    /// the path pass StringUtil.A against ".brd".
    /// </summary>
    public bool IsValidBoardFile(int index, string fileName, string folder)
    {
      if (BoardCount >= MaxBoards)
      {
        return false;
      }
      string path = folder + "/" + fileName;

      if (!FileStore.h(path, false))
      {
        return false;
      }

      int length = path.Length;
      if (length < 5)
      {
        return false;
      }
      if (!StringUtil.A(path.Substring(length - 4), ".brd"))
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// The index argument is not used. The count is read without loading the list, so it is 0 until
    /// LoadBoardList has run.
    /// </summary>
    public int GetMobileBoardCount(int index)
    {
      if (!DeviceDetector.IsHybridPhoneOrTablet())
      {
        Log2.LogStep("Should not be called.");
        return 0;
      }
      return BoardEntries.Count;
    }

    /// <summary>
    /// Loads the list on first use. Out-of-range indices give null, and so do names rejected by
    /// StringUtil.A, which are also logged.
    /// </summary>
    public string GetBoardName(int index)
    {
      if (!DeviceDetector.IsHybridPhoneOrTablet())
      {
        Log2.LogStep("Should not be called.");
        return null;
      }
      if (!mobileListLoaded)
      {
        LoadBoardList();
      }
      if (index < 0 || index >= BoardEntries.Count)
      {
        return null;
      }
      if (StringUtil.A(BoardEntries[index].Name))
      {
        Log2.LogNoteH(null);
        return null;
      }
      return BoardEntries[index].Name;
    }

    /// <summary>
    /// The folder follows the same device test as LoadBoardList, so the path points where the name
    /// was found. For example, on a phone entry "Beach" gives
    /// "Content/Backgrounds/Phone/Beach.jpg".
    /// </summary>
    public string GetBoardImagePath(int index)
    {
      if (!DeviceDetector.IsHybridPhoneOrTablet())
      {
        Log2.LogStep("Should not be called.");
        return null;
      }
      if (!mobileListLoaded)
      {
        LoadBoardList();
      }
      if (index < 0 || index >= BoardEntries.Count)
      {
        return null;
      }
      if (StringUtil.A(BoardEntries[index].Name))
      {
        Log2.LogNoteH(null);
        return null;
      }
      if (DeviceDetector.IsHybridTabletHDActive())
      {
        return TabletHdBackgroundPath + "/" + BoardEntries[index].Name + ImageExtension;
      }
      if (DeviceDetector.IsHybridTabletLQActive())
      {
        return TabletLqBackgroundPath + "/" + BoardEntries[index].Name + ImageExtension;
      }
      return PhoneBackgroundPath + "/" + BoardEntries[index].Name + ImageExtension;
    }

    /// <summary>
    /// Filter for LoadBoardList; index and folder are not used. Names shorter than five characters
    /// are refused, so a bare ".jpg" is never listed; the last four characters must pass
    /// StringUtil.A against ImageExtension.
    /// </summary>
    private bool IsBackgroundImageFile(int index, string fileName, string folder)
    {
      int length = fileName.Length;
      if (length < 5)
      {
        return false;
      }
      if (!StringUtil.A(fileName.Substring(length - ImageExtension.Length), ImageExtension))
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Rebuilds BoardEntries from the content folder for this device kind. An early return leaves
    /// the list empty and mobileListLoaded false, so the next name or path lookup tries again.
    /// </summary>
    public void LoadBoardList()
    {
      if (!DeviceDetector.IsHybridPhoneOrTablet())
      {
        Log2.LogStep("Should not be called.");
        return;
      }

      // Clearing first means a failed read leaves an empty list, not the entries from an earlier
      // read.
      BoardEntries.Clear();

      ArchiveReader reader = new ArchiveReader();
      if (DeviceDetector.IsHybridTabletHDActive())
      {
        if (!reader.A(TabletHdBackgroundPath, IsBackgroundImageFile, true))
        {
          return;
        }
      }
      else if (DeviceDetector.IsHybridTabletLQActive())
      {
        if (!reader.A(TabletLqBackgroundPath, IsBackgroundImageFile, true))
        {
          return;
        }
      }
      else
      {
        if (!reader.A(PhoneBackgroundPath, IsBackgroundImageFile, true))
        {
          return;
        }
      }

      // When reader.B fails, reader.c is still called before returning.
      if (!reader.B())
      {
        reader.c();
        return;
      }

      string fileName = null;
      while (true)
      {
        fileName = reader.b();
        if (StringUtil.a(fileName))
        {
          int length = fileName.Length;
          // Removes the last four characters, meant for ".jpg", in the same way RefreshBoards
          // removes ".brd".
          if (length > 4)
          {
            fileName = fileName.Substring(0, length - 4);
          }
          if (StringUtil.a(fileName))
          {
            BoardEntries.Add(new Board.BoardEntry() { Name = fileName });
          }
        }
        else
        {
          break;
        }
      }
      reader.C();
      reader.c();

      // An out-of-range selection moves to the last entry. With an empty list it becomes -1, which
      // LoadBoardTexture later replaces with 0.
      if (GetSelectedIndex() < 0 || GetSelectedIndex() >= BoardEntries.Count)
      {
        SetSelectedIndex((short)(BoardEntries.Count - 1));
      }

      mobileListLoaded = true;
    }

    /// <summary>
    /// Tablets use CurSetTablet and every other device uses CurSetPhone, so phone and tablet keep
    /// separate selections.
    /// </summary>
    internal short GetSelectedIndex()
    {
      if (DeviceDetector.IsHybridTabletActive())
      {
        return Setup2.CurSetTablet;
      }
      else { return Setup2.CurSetPhone; }
    }

    internal void SetSelectedIndex(short index)
    {
      if (DeviceDetector.IsHybridTabletActive())
      {
        Setup2.CurSetTablet = index;
      }
      else { Setup2.CurSetPhone = index; }
    }

    internal short GetDesktopIndex()
    {
      return Setup2.CurSetDesktop;
    }

    internal void SetDesktopIndex(short index)
    {
      Setup2.CurSetDesktop = index;
    }

    /// <summary>
    /// Returns play-area fractions with each axis at or below FullSizeThreshold replaced by 1. For
    /// example, 0.3 by 0.9 gives (1, 0.9), while 0.952 by 0.938 is returned as is. Without a table
    /// the result is (1, 1).
    /// </summary>
    public Engine.Size GetBoardSize()
    {
      if (!CurrentAppearance.HasTable())
      {
        return new Engine.Size(1f, 1f);
      }
      if (CurrentAppearance.PlayAreaWidth <= FullSizeThreshold && CurrentAppearance.PlayAreaHeight <= FullSizeThreshold)
      {
        return new Engine.Size(1f, 1f);
      }
      if (CurrentAppearance.PlayAreaWidth <= FullSizeThreshold)
      {
        return new Engine.Size(1f, CurrentAppearance.PlayAreaHeight);
      }
      if (CurrentAppearance.PlayAreaHeight <= FullSizeThreshold)
      {
        return new Engine.Size(CurrentAppearance.PlayAreaWidth, 1f);
      }
      return new Engine.Size(CurrentAppearance.PlayAreaWidth, CurrentAppearance.PlayAreaHeight);
    }

    /// <summary>
    /// Creates the four empty textures and sets both layout rectangles to the unit square;
    /// textureQuality 0 means 512-pixel buffers until SetTextureQuality changes it.
    /// </summary>
    private void CreateTextures()
    {
      FullTexture = new Texture(profile, null, false);
      BackgroundTexture = new Texture(profile, null, false);
      MobileTexture = new Texture(profile, null, false);
      TableTexture = new Texture(profile, null, false);
      boardBounds = new Engine.Dimension(0f, 0f, 1f, 1f);
      textureQuality = 0;
      mobileBounds = new Engine.Dimension(0f, 0f, 1f, 1f);
      mobileFullScreen = false;
    }

    /// <summary>
    /// Only drops references; it does not call E on the textures.
    /// </summary>
    private void ReleaseTextures()
    {
      FullTexture = null;
      BackgroundTexture = null;
      MobileTexture = null;
      TableTexture = null;
    }

    /// <summary>
    /// When profile.a(layout) is true the mobile rectangle is set and full-screen mode is cleared;
    /// otherwise the desktop rectangle is set. Centring moves the origin back by half the size: x
    /// 0.5 with width 0.4 and centreX gives X 0.3.
    /// </summary>
    public void SetLayoutBounds(DisplayProfile.Layout layout, float x, float y, float width, float height, bool centreX, bool centreY)
    {
      if (profile.a(layout))
      {
        mobileFullScreen = false;
        mobileBounds.X = x;
        mobileBounds.Y = y;
        mobileBounds.W = width;
        mobileBounds.H = height;
        if (centreX)
        {
          mobileBounds.X -= mobileBounds.W / 2f;
        }
        if (centreY)
        {
          mobileBounds.Y -= mobileBounds.H / 2f;
        }
      }
      else
      {
        boardBounds.X = x;
        boardBounds.Y = y;
        boardBounds.W = width;
        boardBounds.H = height;
        if (centreX)
        {
          boardBounds.X -= boardBounds.W / 2f;
        }
        if (centreY)
        {
          boardBounds.Y -= boardBounds.H / 2f;
        }
      }
    }

    /// <summary>
    /// Turns on full-screen mode only when profile.a(layout) is true; otherwise it logs through
    /// Log2.LogNoteM and changes nothing.
    /// </summary>
    public void UseTableLayout(DisplayProfile.Layout layout)
    {
      if (profile.a(layout))
      {
        mobileFullScreen = true;
        return;
      }
      Log2.LogNoteM(null);
    }

    /// <summary>
    /// Short names that forward to the named methods below.
    /// </summary>
    public bool A(sbyte quality) => SetTextureQuality(quality);
    public bool B() => LoadSelectedBoard();
    public bool a() => LoadTableTexture();
    public bool G() => LoadBoardTexture();

    public void A(short index) => SetSelectedIndex(index);
    public void a(short index) => SetDesktopIndex(index);

    /// <summary>
    /// The value is only stored. It takes effect on the next LoadBoardTexture or LoadTableTexture;
    /// quality values outside 1 to 3 select 512-pixel buffers.
    /// </summary>
    public bool SetTextureQuality(sbyte quality)
    {
      textureQuality = quality;
      return true;
    }

    /// <summary>
    /// On a phone or tablet, loads the selected image, or the custom photo, into MobileTexture. On
    /// desktop, builds FullTexture: a grey buffer sized by textureQuality receives the table image,
    /// then the table gradient, then the shape mask, and BoardMesh is rebuilt on the result.
    /// Returns true on desktop without building anything when TableType is 0.
    /// </summary>
    public bool LoadBoardTexture()
    {
      if (DeviceDetector.IsHybridPhoneOrTablet())
      {
        if (MobileTexture == null)
        {
          Log2.LogStep("No mobile tex.");
          return false;
        }

        // Load chosen texture
        LoadBoardList();
        // The list is reread on every call. An invalid selection is reset to 0 here, not to the
        // last entry as LoadBoardList does.
        if (GetSelectedIndex() < 0 || GetSelectedIndex() >= BoardEntries.Count)
        {
          SetSelectedIndex(0);
        }
        MobileTexture.E();
        string path = null;
        if (Setup2.UsingCustomPhoto)
        {
          path = profile.c(true) + "/SelectedBoard.tga";
          // When FileStore.h returns false for the custom photo path, the flag is cleared and the
          // method calls itself. The flag is now false, so the second call takes the list branch
          // and the recursion stops.
          if (!FileStore.h(path, true))
          {
            Setup2.UsingCustomPhoto = false;
            return LoadBoardTexture();
          }
        }
        else
        {
          path = GetBoardImagePath(GetSelectedIndex());
        }
        if (path == null || StringUtil.A(path))
        {
          Log2.LogStep("No filename.");
          return false;
        }
        if (!MobileTexture.A(path, false, Texture.RenderPass.BMv))
        {
          return false;
        }

        // The layout runs before MobileTexture.G is checked; if that check fails the texture is
        // released with E and false is returned.
        LayoutBoardMesh();
        if (!MobileTexture.G())
        {
          Log2.LogNoteR(null);
          MobileTexture.E();
          return false;
        }
      }
      else
      {
        Board.BoardAppearance cache = GetCurrentAppearance();
        if (cache.TableType == 0)
        {
          return true;
        }

        // Textures
        ColourBase board = new ColourBase();
        // 3, 2 and 1 give 4096, 2048 and 1024; any other value gives 512. LoadTableTexture uses
        // the same steps.
        int size;
        if (textureQuality == 3)
        {
          size = 4096;
        }
        else if (textureQuality == 2)
        {
          size = 2048;
        }
        else if (textureQuality == 1)
        {
          size = 1024;
        }
        else
        {
          size = 512;
        }
        // The buffer starts as mid-grey. With no image drawn, ComputeTexel's blend then leaves the
        // gradient colour almost unchanged.
        if (!board.A(size, size, 32, new ColourRGBA(0.5f, 0.5f, 0.5f, 1f)))
        {
          Log2.LogStep("Could not create empty tga data");
          return false;
        }

        // The mask comes from a numbered file: TableShape 0 reads BoardShapeDirectory + "1.png".
        // The mask is copied into the ColourBase, after which the temporary texture gets E.
        Texture shape = new Texture(profile, null, false);
        ColourBase mask = new ColourBase();
        string shapePath = BoardShapeDirectory + (cache.TableShape + 1).ToString() + BoardShapeExtension;
        shape.A(shapePath, true, Texture.RenderPass.BMS);
        mask.A(shape);
        shape.E();
        // The image must go in before the gradient, because ComputeTexel blends its colour with
        // the pixels already in the buffer.
        FillBackgroundTexture(false, board);
        FillBoardTexture(false, board);
        if (FullTexture == null)
        {
          Log2.LogStep("No tex.");
          return false;
        }
        // FullTexture is emptied with E and then created again at the buffer size.
        FullTexture.E();

        int width;
        int height;
        width = size;
        height = size;
        if (!FullTexture.A(ref width, ref height, true, null))
        {
          Log2.LogStep("Could not create full empty texture");
          board.b();
          return false;
        }
        // The mask is drawn over the whole buffer only when mask.a() returns true; otherwise the
        // table keeps its square outline.
        if (mask.a())
        {
          board.A(0, 0, mask.Width, mask.Height, mask, 0, 0, board.Width, board.Height, false, false, ColourBase.TgaBlendMode.BmL, false, 1f, false);
        }
        mask.b();

        if (!board.B(FullTexture))
        {
          Log2.LogStep("Could not fill full texture with data");
          FullTexture.E();
          board.b();
          return false;
        }
        board.b();

        // The old mesh gets d before being replaced, and the new mesh is created on the rebuilt
        // FullTexture.
        if (BoardMesh != null)
        {
          BoardMesh.d();
          BoardMesh = null;
        }
        // 5 columns × 4 rows × 2 triangles = 40 triangles, the indices LayoutBoardMesh fills.
        BoardMesh = new Mesh(profile, Mesh.WorldMeshKind.Bmy, MeshColumns * MeshRows * 2, FullTexture);
        LayoutBoardMesh();
      }
      return true;
    }

    /// <summary>
    /// On phones and tablets, positions MobileTexture either full screen or in mobileBounds. On
    /// desktop, rewrites all 40 triangles of BoardMesh from boardBounds, widened by the table
    /// extras and scaled by TableScales.
    /// </summary>
    public void LayoutBoardMesh()
    {
      if (DeviceDetector.IsHybridPhoneOrTablet())
      {
        if (MobileTexture == null)
        {
          Log2.LogStep("No mobile tex.");
          return;
        }
        if (mobileFullScreen)
        {
          MobileTexture.g();
        }
        else
        {
          MobileTexture.b(mobileBounds);
        }
      }
      else
      {
        // Vertices
        Board.BoardAppearance cache = GetCurrentAppearance();
        // Extras only widen: a TableExtraWidth of 0 or below keeps the factor at 1.
        float extraWidth = 1f;
        if (cache != null && cache.TableExtraWidth > 0)
        {
          extraWidth += cache.TableExtraWidth;
        }
        float extraHeight = 1f;
        if (cache != null && cache.TableExtraHeight > 0)
        {
          extraHeight += cache.TableExtraHeight;
        }

        // A missing mesh leaves nothing to lay out; LoadBoardTexture calls this again after
        // building one.
        if (BoardMesh == null)
        {
          return;
        }
        float scale = TableScales[cache.TableShape];
        float x;
        float y;
        // Example: bounds X 0.1 and W 0.8, extra width 1.665, scale 1. Then w = 1.332 and x = 0.1
        // − (1.332 − 0.8) / 2 = −0.166, so the centre stays at 0.5. A scale below 1 also moves X
        // and Y toward the origin.
        float w = boardBounds.W * extraWidth * scale;
        float h = boardBounds.H * extraHeight * scale;
        x = boardBounds.X * scale;
        if (extraWidth > 1)
        {
          x -= ((boardBounds.W * extraWidth * scale - boardBounds.W * scale) / 2);
        }
        y = boardBounds.Y * scale;
        if (extraHeight > 1)
        {
          y -= ((boardBounds.H * extraHeight * scale - boardBounds.H * scale) / 2);
        }
        // Each cell is an equal share of the widened size, and tW and tH are the matching
        // texture-coordinate steps of 0.2 and 0.25.
        float curDW = w / MeshColumns;
        float curDH = h / MeshRows;
        float tW = 1.0f / MeshColumns;
        float tH = 1.0f / MeshRows;
        for (int i = 0; i < MeshColumns; i++)
        {
          for (int k = 0; k < MeshRows; k++)
          {
            float tX1 = tW * i;
            float tY1 = tH * k;
            float tX2 = tX1 + tW;
            float tY2 = tY1 + tH;
            // V is flipped, so mesh row 0, which has the smallest Y, samples texture rows from 1
            // down to 0.75.
            tY1 = 1 - tY1;
            tY2 = 1 - tY2;

            // Two triangles per cell, numbered row by row: column 2, row 1 uses triangles 14 and
            // 15.
            int j = (k * MeshColumns + i) * 2;
            float X1 = x + curDW * i;
            float X2 = X1 + curDW;
            float Y1 = y + curDH * k;
            float Y2 = Y1 + curDH;
            // Both triangles share the diagonal from (X1, Y1) to (X2, Y2). The texture coordinates
            // below follow the same corner order so the image lines up.
            BoardMesh.a(j + 0, new Microsoft.Xna.Framework.Vector3(X1, Y1, 0f), new Microsoft.Xna.Framework.Vector3(X1, Y2, 0f), new Microsoft.Xna.Framework.Vector3(X2, Y2, 0f));
            BoardMesh.a(j + 1, new Microsoft.Xna.Framework.Vector3(X1, Y1, 0f), new Microsoft.Xna.Framework.Vector3(X2, Y2, 0f), new Microsoft.Xna.Framework.Vector3(X2, Y1, 0f));

            BoardMesh.A(j + 0, new Microsoft.Xna.Framework.Vector2(tX1, tY1), new Microsoft.Xna.Framework.Vector2(tX1, tY2), new Microsoft.Xna.Framework.Vector2(tX2, tY2));
            BoardMesh.A(j + 1, new Microsoft.Xna.Framework.Vector2(tX1, tY1), new Microsoft.Xna.Framework.Vector2(tX2, tY2), new Microsoft.Xna.Framework.Vector2(tX2, tY1));

            BoardMesh.B(j + 0, faceNormal, faceNormal, faceNormal);
            BoardMesh.B(j + 1, faceNormal, faceNormal, faceNormal);
          }
        }
      }
    }

    /// <summary>
    /// Builds BackgroundTexture from the background fields: a buffer sized by textureQuality gets
    /// the background image and then the background gradient, with no shape mask. When
    /// BackgroundType is 0 the texture is left emptied and the method returns true.
    /// </summary>
    public bool LoadTableTexture()
    {
      Board.BoardAppearance cache = GetCurrentAppearance();
      if (BackgroundTexture == null)
      {
        Log2.LogStep("No tex.");
        return false;
      }
      // Emptied before the type check, so turning the background off also clears what was drawn
      // before.
      BackgroundTexture.E();
      if (cache.BackgroundType == 0)
      {
        return true;
      }

      ColourBase board = new ColourBase();
      int size;
      if (textureQuality == 3)
      {
        size = 4096;
      }
      else if (textureQuality == 2)
      {
        size = 2048;
      }
      else if (textureQuality == 1)
      {
        size = 1024;
      }
      else
      {
        size = 512;
      }
      if (!board.A(size, size, 32, new ColourRGBA(0.5f, 0.5f, 0.5f, 1f)))
      {
        Log2.LogStep("Could not create empty tga data");
        return false;
      }
      // Passing true makes both fill methods use the background fields instead of the table
      // fields.
      FillBackgroundTexture(true, board);
      FillBoardTexture(true, board);
      BackgroundTexture.E();
      int width;
      int height;
      width = size;
      height = size;
      if (!BackgroundTexture.A(ref width, ref height, true, null))
      {
        Log2.LogStep("Could not create empty texture");
        board.b();
        return false;
      }

      if (!board.B(BackgroundTexture))
      {
        Log2.LogStep("Could not fill bg texture with data");
        board.b();
        return false;
      }
      board.b();

      // BackgroundTexture.g() is called only after the data has been copied in successfully.
      BackgroundTexture.g();
      return true;
    }

    /// <summary>
    /// Draws the background image (background true) or the table image (false) into a 32-bit buffer
    /// of at least 256 by 256 pixels, stretched or tiled by the matching tiling codes. Returns true
    /// without drawing when no image is configured. Returns false for a bad buffer, when
    /// FileStore.h returns false for the path, or when the load fails.
    /// </summary>
    public bool FillBackgroundTexture(bool background, ColourBase data)
    {
      // Load the bg (board area)

      Board.BoardAppearance cache = GetCurrentAppearance();
      // The same checks appear in FillBoardTexture; both callers create buffers of at least 512
      // pixels, which pass.
      if (data == null || data.Pixels == null || data.rV <= 0 || data.Width < 256 || data.Height < 256 || data.Depth != 32)
      {
        Log2.LogStep("Tga data is not ok.");
        return false;
      }
      int tilingX;
      int tilingY;
      string path = null;
      if (background)
      {
        tilingX = cache.BackgroundTilingX;
        tilingY = cache.BackgroundTilingY;
        // Type 1 resolves a picker name to a file under BoardsDirectory; type 2 uses the stored
        // path as is; any other type leaves path null.
        if (cache.BackgroundType == 1)
        {
          path = GetBackgroundPath(cache.BackgroundStdTexture);
        }
        else if (cache.BackgroundType == 2)
        {
          MacSystemServices.ClearRecentDocuments();
          path = cache.BackgroundFilename;
        }
      }
      else
      {
        tilingX = cache.TableTilingX;
        tilingY = cache.TableTilingY;
        if (cache.TableType == 1)
        {
          path = GetBackgroundPath(cache.TableTextureName);
        }
        else if (cache.TableType == 2)
        {
          MacSystemServices.ClearRecentDocuments();
          path = cache.TableFilename;
        }
      }
      // A null path, or one StringUtil.A accepts, returns true, so the grey buffer goes on to the
      // gradient step untouched.
      if (path == null || StringUtil.A(path))
      {
        return true;
      }
      if (!FileStore.h(path, false))
      {
        Log2.LogStep("File does not exist: <" + path + ">");
        return false;
      }
      Texture img = new Texture(profile, null, false);
      bool loaded = false;
      // The file's format decides the arguments to img.A: the BMZ and BmA formats load with false
      // and RenderPass.BMv, and all others with true and RenderPass.BMr.
      Texture.TextureFormat format = Texture.A(path, Texture.TextureFormat.BMx);
      if (format == Texture.TextureFormat.BMZ || format == Texture.TextureFormat.BmA)
      {
        loaded = img.A(path, false, Texture.RenderPass.BMv);
      }
      else
      {
        loaded = img.A(path, true, Texture.RenderPass.BMr);
      }
      if (!loaded)
      {
        Log2.LogStep("Could not load file <" + path + ">");
        return false;
      }
      // Both codes at 0 or below draw the image once over the whole buffer.
      if (tilingX <= 0 && tilingY <= 0)
      {
        // Stretch whole
        data.A(0, 0, img.e(), img.F(), img, 0, 0, data.Width, data.Height, false, false, ColourBase.TgaBlendMode.BmF, 0f);
        img.E();
        return true;
      }
      // Two copies per axis in a 2 by 2 grid. Code 2 on an axis sets the flip flag for the second
      // copy along it; code 1 repeats the image unchanged.
      if ((tilingX == 1 || tilingX == 2) && (tilingY == 1 || tilingY == 2))
      {
        // Flip 4
        int halfW = data.Width / 2;
        int halfH = data.Height / 2;
        data.A(0, 0, img.e(), img.F(), img, 0, 0, halfW, halfH, false, false, ColourBase.TgaBlendMode.BmF, 0f);
        data.A(0, 0, img.e(), img.F(), img, halfW, 0, halfW, halfH, tilingX == 2, false, ColourBase.TgaBlendMode.BmF, 0f);
        data.A(0, 0, img.e(), img.F(), img, 0, halfH, halfW, halfH, false, tilingY == 2, ColourBase.TgaBlendMode.BmF, 0f);
        data.A(0, 0, img.e(), img.F(), img, halfW, halfH, halfW, halfH, tilingX == 2, tilingY == 2, ColourBase.TgaBlendMode.BmF, 0f);
        img.E();
        return true;
      }
      // Two copies side by side, each half the width and the full height.
      if ((tilingX == 1 || tilingX == 2) && tilingY == 0)
      {
        // Flip 2
        int halfW = data.Width / 2;
        data.A(0, 0, img.e(), img.F(), img, 0, 0, halfW, data.Height, false, false, ColourBase.TgaBlendMode.BmF, 0f);
        data.A(0, 0, img.e(), img.F(), img, halfW, 0, halfW, data.Height, tilingX == 2, false, ColourBase.TgaBlendMode.BmF, 0f);
        img.E();
        return true;
      }
      // Two copies one above the other, each the full width and half the height.
      if (tilingX == 0 && (tilingY == 1 || tilingY == 2))
      {
        // Flip 2
        int halfH = data.Height / 2;
        data.A(0, 0, img.e(), img.F(), img, 0, 0, data.Width, halfH, false, false, ColourBase.TgaBlendMode.BmF, 0f);
        data.A(0, 0, img.e(), img.F(), img, 0, halfH, data.Width, halfH, false, tilingY == 2, ColourBase.TgaBlendMode.BmF, 0f);
        img.E();
        return true;
      }
      // Four copies per axis, 16 in all. In a 1024-pixel buffer each cell is 256 pixels square, at
      // 0, 256, 512 and 768 on each axis. With code 4, the cells at 256 and 768 along that axis
      // get the flip flag.
      if ((tilingX == 3 || tilingX == 4) && (tilingY == 3 || tilingY == 4))
      {
        // Flip/repeat 4
        int halfW = data.Width / 2;
        int halfH = data.Height / 2;
        // Integer division: a 1024-pixel buffer gives quarters of 256 and three-quarters at 768.
        int quarterW = data.Width / 4, quarterH = data.Height / 4;
        int threeQuarterW = halfW + quarterW, threeQuarterH = halfH + quarterH;

        data.A(0, 0, img.e(), img.F(), img, 0, 0, quarterW, quarterH, false, false, ColourBase.TgaBlendMode.BmF, 0f);
        data.A(0, 0, img.e(), img.F(), img, quarterW, 0, quarterW, quarterH, tilingX == 4, false, ColourBase.TgaBlendMode.BmF, 0f);
        data.A(0, 0, img.e(), img.F(), img, halfW, 0, quarterW, quarterH, false, false, ColourBase.TgaBlendMode.BmF, 0f);
        data.A(0, 0, img.e(), img.F(), img, threeQuarterW, 0, quarterW, quarterH, tilingX == 4, false, ColourBase.TgaBlendMode.BmF, 0f);
        data.A(0, 0, img.e(), img.F(), img, 0, quarterH, quarterW, quarterH, false, tilingY == 4, ColourBase.TgaBlendMode.BmF, 0f);
        data.A(0, 0, img.e(), img.F(), img, quarterW, quarterH, quarterW, quarterH, tilingX == 4, tilingY == 4, ColourBase.TgaBlendMode.BmF, 0f);
        data.A(0, 0, img.e(), img.F(), img, halfW, quarterH, quarterW, quarterH, false, tilingY == 4, ColourBase.TgaBlendMode.BmF, 0f);
        data.A(0, 0, img.e(), img.F(), img, threeQuarterW, quarterH, quarterW, quarterH, tilingX == 4, tilingY == 4, ColourBase.TgaBlendMode.BmF, 0f);

        data.A(0, 0, img.e(), img.F(), img, 0, halfH, quarterW, quarterH, false, false, ColourBase.TgaBlendMode.BmF, 0f);
        data.A(0, 0, img.e(), img.F(), img, quarterW, halfH, quarterW, quarterH, tilingX == 4, false, ColourBase.TgaBlendMode.BmF, 0f);
        data.A(0, 0, img.e(), img.F(), img, halfW, halfH, quarterW, quarterH, false, false, ColourBase.TgaBlendMode.BmF, 0f);
        data.A(0, 0, img.e(), img.F(), img, threeQuarterW, halfH, quarterW, quarterH, tilingX == 4, false, ColourBase.TgaBlendMode.BmF, 0f);
        data.A(0, 0, img.e(), img.F(), img, 0, threeQuarterH, quarterW, quarterH, false, tilingY == 4, ColourBase.TgaBlendMode.BmF, 0f);
        data.A(0, 0, img.e(), img.F(), img, quarterW, threeQuarterH, quarterW, quarterH, tilingX == 4, tilingY == 4, ColourBase.TgaBlendMode.BmF, 0f);
        data.A(0, 0, img.e(), img.F(), img, halfW, threeQuarterH, quarterW, quarterH, false, tilingY == 4, ColourBase.TgaBlendMode.BmF, 0f);
        data.A(0, 0, img.e(), img.F(), img, threeQuarterW, threeQuarterH, quarterW, quarterH, tilingX == 4, tilingY == 4, ColourBase.TgaBlendMode.BmF, 0f);

        img.E();
        return true;
      }
      // Four copies across and two down: eight cells, each a quarter of the width and half the
      // height.
      if ((tilingX == 3 || tilingX == 4) && (tilingY == 1 || tilingY == 2))
      {
        // Flip/repeat 4
        int halfW = data.Width / 2;
        int halfH = data.Height / 2;
        int quarterW = data.Width / 4;
        int threeQuarterW = halfW + quarterW;

        data.A(0, 0, img.e(), img.F(), img, 0, 0, quarterW, halfH, false, false, ColourBase.TgaBlendMode.BmF, 0f);
        data.A(0, 0, img.e(), img.F(), img, quarterW, 0, quarterW, halfH, tilingX == 4, false, ColourBase.TgaBlendMode.BmF, 0f);
        data.A(0, 0, img.e(), img.F(), img, halfW, 0, quarterW, halfH, false, false, ColourBase.TgaBlendMode.BmF, 0f);
        data.A(0, 0, img.e(), img.F(), img, threeQuarterW, 0, quarterW, halfH, tilingX == 4, false, ColourBase.TgaBlendMode.BmF, 0f);
        data.A(0, 0, img.e(), img.F(), img, 0, halfH, quarterW, halfH, false, tilingY == 2, ColourBase.TgaBlendMode.BmF, 0f);
        data.A(0, 0, img.e(), img.F(), img, quarterW, halfH, quarterW, halfH, tilingX == 4, tilingY == 2, ColourBase.TgaBlendMode.BmF, 0f);
        data.A(0, 0, img.e(), img.F(), img, halfW, halfH, quarterW, halfH, false, tilingY == 2, ColourBase.TgaBlendMode.BmF, 0f);
        data.A(0, 0, img.e(), img.F(), img, threeQuarterW, halfH, quarterW, halfH, tilingX == 4, tilingY == 2, ColourBase.TgaBlendMode.BmF, 0f);

        img.E();
        return true;
      }
      // Two copies across and four down: eight cells, each half the width and a quarter of the
      // height.
      if ((tilingX == 1 || tilingX == 2) && (tilingY == 3 || tilingY == 4))
      {
        // Flip/repeat 4
        int halfW = data.Width / 2;
        int halfH = data.Height / 2;
        int quarterH = data.Height / 4;
        int threeQuarterH = halfH + quarterH;

        data.A(0, 0, img.e(), img.F(), img, 0, 0, halfW, quarterH, false, false, ColourBase.TgaBlendMode.BmF, 0f);
        data.A(0, 0, img.e(), img.F(), img, halfW, 0, halfW, quarterH, tilingX == 2, false, ColourBase.TgaBlendMode.BmF, 0f);
        data.A(0, 0, img.e(), img.F(), img, 0, quarterH, halfW, quarterH, false, tilingY == 4, ColourBase.TgaBlendMode.BmF, 0f);
        data.A(0, 0, img.e(), img.F(), img, halfW, quarterH, halfW, quarterH, tilingX == 2, tilingY == 4, ColourBase.TgaBlendMode.BmF, 0f);
        data.A(0, 0, img.e(), img.F(), img, 0, halfH, halfW, quarterH, false, false, ColourBase.TgaBlendMode.BmF, 0f);
        data.A(0, 0, img.e(), img.F(), img, halfW, halfH, halfW, quarterH, tilingX == 2, false, ColourBase.TgaBlendMode.BmF, 0f);
        data.A(0, 0, img.e(), img.F(), img, 0, threeQuarterH, halfW, quarterH, false, tilingY == 4, ColourBase.TgaBlendMode.BmF, 0f);
        data.A(0, 0, img.e(), img.F(), img, halfW, threeQuarterH, halfW, quarterH, tilingX == 2, tilingY == 4, ColourBase.TgaBlendMode.BmF, 0f);

        img.E();
        return true;
      }
      // Four full-height strips; with code 4, the second and fourth strips are flipped.
      if ((tilingX == 3 || tilingX == 4) && tilingY == 0)
      {
        // Flip/repeat 2
        int halfW = data.Width / 2;
        int quarterW = data.Width / 4;
        int threeQuarterW = halfW + quarterW;
        data.A(0, 0, img.e(), img.F(), img, 0, 0, quarterW, data.Height, false, false, ColourBase.TgaBlendMode.BmF, 0f);
        data.A(0, 0, img.e(), img.F(), img, quarterW, 0, quarterW, data.Height, tilingX == 4, false, ColourBase.TgaBlendMode.BmF, 0f);
        data.A(0, 0, img.e(), img.F(), img, halfW, 0, quarterW, data.Height, false, false, ColourBase.TgaBlendMode.BmF, 0f);
        data.A(0, 0, img.e(), img.F(), img, threeQuarterW, 0, quarterW, data.Height, tilingX == 4, false, ColourBase.TgaBlendMode.BmF, 0f);

        img.E();
        return true;
      }
      // Four full-width bands; with code 4, the second and fourth bands are flipped.
      if (tilingX == 0 && (tilingY == 3 || tilingY == 4))
      {
        // Flip/repeat 2
        int halfH = data.Height / 2;
        int quarterH = data.Height / 4;
        int threeQuarterH = halfH + quarterH;
        data.A(0, 0, img.e(), img.F(), img, 0, 0, data.Width, quarterH, false, false, ColourBase.TgaBlendMode.BmF, 0f);
        data.A(0, 0, img.e(), img.F(), img, 0, quarterH, data.Width, quarterH, false, tilingY == 4, ColourBase.TgaBlendMode.BmF, 0f);
        data.A(0, 0, img.e(), img.F(), img, 0, halfH, data.Width, quarterH, false, false, ColourBase.TgaBlendMode.BmF, 0f);
        data.A(0, 0, img.e(), img.F(), img, 0, threeQuarterH, data.Width, quarterH, false, tilingY == 4, ColourBase.TgaBlendMode.BmF, 0f);

        img.E();
        return true;
      }
      // A pairing not handled above, such as X 5 or X −1 with Y 1, draws nothing and still returns
      // true.
      img.E();
      return true;
    }

    /// <summary>
    /// Blends the gradient for the background (true) or the table (false) into every pixel of the
    /// buffer. A bad buffer returns false. A gradient kind of 0 or below returns true and leaves
    /// the pixels as they are.
    /// </summary>
    public bool FillBoardTexture(bool background, ColourBase data)
    {
      if (data == null || data.Pixels == null || data.rV <= 0 || data.Width < 256 || data.Height < 256 || data.Depth != 32)
      {
        return false;
      }
      // The setup call (mode 2 or 1) fills the gradient field with the colours and the buffer size
      // minus 1. Its false result, meaning no gradient, ends the method early.
      if (!ComputeTexel((sbyte)(background ? 2 : 1), 0, 0, ref data.rT, 0, data.Width, data.Height))
      {
        return true;
      }
      for (int j = 0; j < data.Height; j++)
      {
        for (int i = 0; i < data.Width; i++)
        {
          // Pixels are addressed row by row, so pixel (i, j) is at index j × Width + i.
          ComputeTexel(0, i, j, ref data.rT, j * data.Width + i, 0, 0);
        }
      }
      return true;
    }

    /// <summary>
    /// Has two roles. With mode above 0 it only stores gradient settings: mode 2 for the
    /// background, any other positive mode for the table. It returns whether the gradient kind is
    /// positive. With mode 0 it computes the gradient colour at (px, py) and blends it into
    /// pixels[index]. width and height are used only by the setup call, and index only by the
    /// per-pixel call.
    /// </summary>
    public bool ComputeTexel(sbyte mode, int px, int py, ref ColourBase.Pixel[] pixels, int index, int width, int height)
    {
      Board.BoardAppearance cache = GetCurrentAppearance();

      if (mode > 0)
      {
        if (mode == 2)
        {
          gradient.GradientKind = cache.BackgroundGradientType;
          gradient.Colour1 = cache.BackgroundColour1;
          gradient.Colour2 = cache.BackgroundColour2;
        }
        else
        {
          gradient.GradientKind = cache.TableGradientType;
          gradient.Colour1 = cache.TableColour1;
          gradient.Colour2 = cache.TableColour2;
        }
        // Limits are the last pixel positions, so a 512-pixel buffer gives 511 and the weights
        // reach 0 and 255 exactly at the edges.
        gradient.WidthLimit = width - 1;
        gradient.HeightLimit = height - 1;

        if (gradient.GradientKind <= 0)
        {
          return false;
        }
        return true;
      }

      float x = (float)px;
      float y = (float)py;
      float invX = (float)(gradient.WidthLimit - x);
      float invY = (float)(gradient.HeightLimit - y);

      // The swap makes y measure the distance from the last row and invY the distance from the
      // first row.
      float flip = invY;
      invY = y;
      y = flip;

      float weight1;
      float weight2;
      // Each weight is on a 0 to 255 scale. Kind 1 gives plain Colour1. Kind 2 goes from Colour2
      // at the first row to Colour1 at the last row. Kind 3 goes from Colour1 at the left to
      // Colour2 at the right. Kinds 4 to 7 run along the four diagonals, and any other kind gives
      // black.
      switch (gradient.GradientKind)
      {
        case 1:
          weight1 = 255f;
          weight2 = 0;
          break;
        case 2:
          weight1 = 255f * invY / gradient.HeightLimit;
          weight2 = 255f * y / gradient.HeightLimit;
          break;
        case 3:
          weight1 = 255f * invX / gradient.WidthLimit;
          weight2 = 255f * x / gradient.WidthLimit;
          break;
        // The weights sum to 255. For example, at the pixel with py = 0 and px = 0 in kind 4,
        // weight1 is 0 and the colour is all Colour2.
        case 4:
          weight1 = 255f * (invY + invX) / (gradient.HeightLimit + gradient.WidthLimit);
          weight2 = 255 - weight1;
          break;
        case 5:
          weight1 = 255f * (invY + x) / (gradient.HeightLimit + gradient.WidthLimit);
          weight2 = 255 - weight1;
          break;
        case 6:
          weight1 = 255f * (y + invX) / (gradient.HeightLimit + gradient.WidthLimit);
          weight2 = 255 - weight1;
          break;
        case 7:
          weight1 = 255f * (y + x) / (gradient.HeightLimit + gradient.WidthLimit);
          weight2 = 255 - weight1;
          break;
        default:
          weight1 = 0;
          weight2 = 0;
          break;
      }
      // The colour fractions are scaled to bytes, with the fraction truncated: 0.5 × 255 = 127.5
      // becomes 127.
      byte red = (byte)(gradient.Colour1.R * weight1 + gradient.Colour2.R * weight2);
      byte green = (byte)(gradient.Colour1.G * weight1 + gradient.Colour2.G * weight2);
      byte blue = (byte)(gradient.Colour1.dml * weight1 + gradient.Colour2.dml * weight2);

      ref ColourBase.Pixel pixel = ref pixels[index];
      // Blend: result = 255 − (255 − colour) × (255 − pixel) / 127, clamped to 0–255. A mid-grey
      // pixel of 128 gives about the colour itself (127 stays 127), a white pixel gives 255, and a
      // black pixel gives 0. The image therefore lightens or darkens the tint.
      float outR = ((float)(255 - red)) * (float)(255 - pixel.Bmo) / 127f;
      outR = 255 - outR;
      if (outR < 0)
      {
        outR = 0;
      }
      if (outR > 255)
      {
        outR = 255;
      }
      float outG = ((float)(255 - green)) * (float)(255 - pixel.BmP) / 127f;
      outG = 255 - outG;
      if (outG < 0)
      {
        outG = 0;
      }
      if (outG > 255)
      {
        outG = 255;
      }
      float outB = ((float)(255 - blue)) * (float)(255 - pixel.Bmp) / 127f;
      outB = 255 - outB;
      if (outB < 0)
      {
        outB = 0;
      }
      if (outB > 255)
      {
        outB = 255;
      }

      // Only the three colour channels are written; whatever else the pixel holds, the blend does
      // not replace it.
      pixels[index].A((byte)outR, (byte)outG, (byte)outB);
      return true;
    }

    /// <summary>
    /// On a phone or tablet, draws MobileTexture only when MobileTexture.G() returns true,
    /// otherwise logs and calls RenderState.H(). On desktop, draws BoardMesh when the table type is
    /// non-zero and BoardMesh.A() returns true.
    /// </summary>
    public void RenderBoard()
    {
      if (DeviceDetector.IsHybridPhoneOrTablet())
      {
        if (MobileTexture != null && MobileTexture.G())
        {
          if (mobileFullScreen)
          {
            // Each state call returns a flag, and the matching restore call below runs only when
            // that flag is true, so render state is returned to how it was found.
            bool needsReset = profile.RenderState.f(true);
            bool needsPop = profile.RenderState.Q();
            MobileTexture.H();
            if (needsPop)
            {
              profile.RenderState.p();
            }
            if (needsReset)
            {
              profile.RenderState.aL();
            }
          }
          else
          {
            bool needsPop = profile.RenderState.Q();
            MobileTexture.h();
            if (needsPop)
            {
              profile.RenderState.p();
            }
          }
        }
        else
        {
          // The message is logged at most 10 times, but RenderState.H() runs on every call with no
          // drawable texture.
          if (missingTextureLogCount < 10)
          {
            Log2.LogStep("Board main tex not ok.");
            missingTextureLogCount++;
          }
          profile.RenderState.H();
        }
      }
      else
      {
        Board.BoardAppearance cache = GetCurrentAppearance();
        if (cache.TableType == 0)
        {
          return;
        }

        if (BoardMesh == null || !BoardMesh.A())
        {
          return;
        }

        // The calls around BoardMesh.D() come in fixed pairs: k with L, the optional V with u, and
        // A(false, false) with p. Reordering them changes the render state left for later draws.
        profile.RenderState.k();
        if (!cache.TableLit)
        {
          profile.RenderState.V();
        }
        profile.RenderState.A(false, false);
        BoardMesh.D();
        profile.RenderState.p();
        if (!cache.TableLit)
        {
          profile.RenderState.u();
        }
        profile.RenderState.L();
      }
    }

    /// <summary>
    /// Calls E on each texture and d on the mesh, but keeps the references. LoadBoardTexture and
    /// LoadTableTexture can then rebuild into the same objects, and RenderBoard's null checks still
    /// pass.
    /// </summary>
    public void DisposeBoardResources()
    {
      if (MobileTexture != null)
      {
        MobileTexture.E();
      }
      if (FullTexture != null)
      {
        FullTexture.E();
      }
      if (BoardMesh != null)
      {
        BoardMesh.d();
      }
      if (BackgroundTexture != null)
      {
        BackgroundTexture.E();
      }
    }
    #endregion Methods
  }

  #endregion Board
  /// <summary>
  /// Gives other code the name BEy for the background's first colour through a C# extension member.
  /// </summary>
  public static class BoardAppearanceNames {
    // An extension, so DataHelpers.CopyMembers (which copies public properties) does not meet it.
    extension(Board.BoardAppearance appearance) {
      // Returns a reference to the field, so a caller can assign a new colour through BEy and
      // change the appearance in place.
      public ref ColourRGB BEy => ref appearance.BackgroundColour1;
    }
  }
}
