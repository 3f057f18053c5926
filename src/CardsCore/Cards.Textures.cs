/*
 * Loads, draws and frees the textures and models a Cards instance uses for card backs, shadows,
 * card spaces, outlines, letters and faces. It builds file names through the TextureProvider and
 * PathProvider callbacks, and those must be set before any load. Faces are built from the card
 * space picture with a cell of LettersTexture on top, so LettersTexture has to be loaded before
 * any face. Drawing places each card by multiplying its own matrix with its group's matrix, and
 * BeginDraw and EndDraw are meant to bracket a frame. LoadDeckSide briefly overrides ScaleX,
 * ScaleY and ScaleZ, which LoadXFileModel reads.
 */
using System;
using Engine;
using Utilities;
using App.Core;
using App.Widgets;
using Microsoft.Xna.Framework;

namespace CardsCore {
  public partial class Cards {
    #region Methods
    #region Textures not related to cardgroups
    /// <summary>
    /// With UseModels set this does nothing and returns true. Otherwise it asks TextureProvider for
    /// three names: custom (flag true), normal and fallback. It tries them in that order, first by
    /// FileStore.h and then by whether CardBackTexture.G() holds after loading. Example: the custom
    /// file exists but fails to load, so the normal file is tried next; if that also fails, the
    /// fallback is tried.
    /// </summary>
    public bool LoadCardBackTexture() {
      Log2.LogCondition(GameProgram != null, "No program");
      if (!UseModels) {
        if (TextureProvider == null) {
          Log2.LogStep("Texture filename CB not setup");
          return false;
        }
        string pre1 = TextureProvider(GameProgram, this, TextureFilenameType.CardBack, true); // Custom
        string pre2 = TextureProvider(GameProgram, this, TextureFilenameType.CardBack, false); // Normal
        if (pre2 == null) {
          Log2.LogStep("No texture filename (normal)");
          return false;
        }
        // A custom name equal to the normal one is dropped, so the same file is not tried twice as
        // two separate candidates.
        if (pre1 == pre2) {
          pre1 = null;
        }
        string pre3 = TextureProvider(GameProgram, this, TextureFilenameType.FallbackCardBack, false); // Fallback
        if (pre3 == null) {
          Log2.LogStep("No texture filename (fallback)");
          return false;
        }
        CardBackTexture.E();
        string ktm = pre1;
        // A null custom name skips the existence check and goes straight to the normal name, with
        // no log line.
        if (ktm == null || !FileStore.h(ktm, false)) {
          if (ktm != null) Log2.LogStep("Custom file does not exist - using normal.");
          ktm = pre2;
        }
        // The fallback's existence is not checked; it is loaded anyway, and the final G() check
        // decides whether the method succeeds.
        if (!FileStore.h(ktm, false)) {
          Log2.LogStep("Normal texture does not exist - using fallback");
          ktm = pre3;
        }
        CardBackTexture.A(ktm, UseAlphaBlend, LoadFilter);
        // This retry happens only when the custom file was the one chosen; a normal file that
        // failed falls through to the next check instead.
        if (!CardBackTexture.G() && ktm == pre1) {
          Log2.LogStep("Could not load custom texture - trying normal");
          ktm = pre2;
          CardBackTexture.A(ktm, UseAlphaBlend, LoadFilter);
        }
        // This covers both a failed normal file and a custom file that fell back to normal and
        // failed again. It is skipped when the fallback was already the choice, so the fallback is
        // loaded at most once here.
        if (!CardBackTexture.G() && ktm != pre3) {
          Log2.LogStep("Could not load normal texture - trying fallback");
          ktm = pre3;
          CardBackTexture.A(ktm, UseAlphaBlend, LoadFilter);
        }
        if (!CardBackTexture.G()) {
          Log2.LogStep("Could not load texture");
          return false;
        }
        // Back and shadow pass InvertBackSide true, so on desktop their quads are mirrored
        // relative to faces.
        this.DrawTexture(CardBackTexture, true, false);
      }
      return true;
    }

    /// <summary>
    /// When StringUtil.A accepts the provided name, this returns false before ShadowTexture is
    /// touched. Callers cannot tell that case apart from a failed load.
    /// </summary>
    public bool LoadShadowTexture() {
      if (!UseModels) {
        if (TextureProvider == null) {
          Log2.LogStep("Texture filename CB not setup");
          return false;
        }
        string pre = TextureProvider(GameProgram, this, TextureFilenameType.CardShadow, false);
        if (StringUtil.A(pre))
          return false; // No shadow requested.
        ShadowTexture.E();
        if (!ShadowTexture.A(pre, UseAlphaBlend, LoadFilter)) {
          Log2.LogStep("Could not load card shadow texture");
          return false;
        }
        this.DrawTexture(ShadowTexture, true, false);
      }
      return true;
    }

    /// <summary>
    /// Unlike the back and shadow loaders, this returns false when UseModels is set.
    /// </summary>
    public bool LoadSpaceTexture() {
      if (UseModels) {
        return false;
      }
      if (TextureProvider == null) {
        Log2.LogStep("Texture filename CB not setup");
        return false;
      }
      string pre = TextureProvider(GameProgram, this, TextureFilenameType.CardSpaces, false);
      if (pre == null) {
        Log2.LogStep("No texture filename");
        return false;
      }
      SpaceTexture.E();
      if (!SpaceTexture.A(pre, UseAlphaBlend, LoadFilter)) {
        Log2.LogStep("Could not load texture");
        return false;
      }
      this.DrawTexture(SpaceTexture, true, false);
      return true;
    }
    #endregion
    #region Actual Cards
    /// <summary>
    /// Returns true for any arguments.
    /// </summary>
    public bool CheckReady(int CardSetUsed, int Amount) {
      return true;
    }

    /// <summary>
    /// A negative scale argument keeps the current value. The new scale is in place only for the
    /// LoadXFileModel call, which reads ScaleX, ScaleY and ScaleZ, and the old values are restored
    /// whether or not the load works. Example: LoadDeckSide(2, -1, -1) with ScaleX 1 loads the
    /// model with an X scale of ModelScale*2, and ScaleX is 1 again afterwards.
    /// </summary>
    public bool LoadDeckSide(float scaleX, float scaleY, float scaleZ) {
      float oldX = ScaleX;
      float oldY = ScaleY;
      float oldZ = ScaleZ;
      if (scaleX >= 0) ScaleX = scaleX;
      if (scaleY >= 0) ScaleY = scaleY;
      if (scaleZ >= 0) ScaleZ = scaleZ;
      DeckSideModel = LoadXFileModel(XFileType.DeckSide);
      if (DeckSideModel == null) {
        ScaleX = oldX;
        ScaleY = oldY;
        ScaleZ = oldZ;
        Log2.LogStep("Could not load deck side");
        return false;
      }
      ScaleX = oldX;
      ScaleY = oldY;
      ScaleZ = oldZ;
      return true;
    }

    public bool LoadCardFaceTexture(int CardFaceUsed, Texture Texture) {
      if (UseModels) {
        Log2.LogStep("3D Model loading not supported.");
        return false;
      }
      // BackSide true makes LoadFaceRankTexture skip the rank switch and the letter copy, so the
      // result is the plain card space picture.
      return LoadFaceRankTexture(CardFaceUsed, Texture, Rank.AceLow, true);
    }


    /// <summary>
    /// A texture already loaded (G() true) is logged and released with E() before the reload. A
    /// null TextureProvider yields a null name through ?. and that name then fails the StringUtil.a
    /// check. The alpha flag and render pass are fixed here rather than taken from UseAlphaBlend
    /// and LoadFilter.
    /// </summary>
    public bool LoadOutlineTexture() {
      if (OutlineTexture.G()) {
        Log2.LogStep("Warning: Already loaded."); OutlineTexture.E();
      }
      string pre = TextureProvider?.Invoke(GameProgram, this, TextureFilenameType.CardOutline, false);
      if (!StringUtil.a(pre)) { Log2.LogStep("No outline file name"); return false; }
      if (!OutlineTexture.A(pre, true, Texture.RenderPass.PowerOfTwo)) { Log2.LogStep("Could not load texture"); return false; }
      this.DrawTexture(OutlineTexture, false, false);
      return true;
    }

    public void UnloadOutlineTexture() {
      OutlineTexture.E();
    }


    /// <summary>
    /// The file name is always Letters.png inside the provided folder, and a separator is added
    /// only when the folder lacks one. Example: "Pics/" becomes "Pics/Letters.png", and
    /// "Pics\Letters" becomes "Pics\Letters/Letters.png". Unlike the other loaders, this one does
    /// not call DrawTexture.
    /// </summary>
    public bool LoadLettersTexture() {
      if (LettersTexture.G()) { Log2.LogStep("Warning: Already loaded."); LettersTexture.E(); }
      if (PathProvider == null) { Log2.LogStep("No path filename cb setup"); return false; }
      string lpath = PathProvider(PathType.LettersPics);
      if (!StringUtil.a(lpath)) { return false; }
      if (!lpath.EndsWith("/") && !lpath.EndsWith("\\")) lpath += "/";
      lpath += "Letters.png";
      if (!FileStore.h(lpath, false)) { Log2.LogStep("Letters file does not exist."); return false; }
      if (!LettersTexture.A(lpath, true, Texture.RenderPass.PowerOfTwo)) { Log2.LogStep("Could not load letters texture"); return false; }
      return true;
    }

    public void UnloadLettersTexture() {
      LettersTexture.E();
    }

    /// <summary>
    /// Returns true for any name.
    /// </summary>
    public bool IsValidName(string cardback) {
      return true;
    }

    #region ForCards
    public void UnloadBlankTexture() {
      BlankTexture.E();
    }

    /// <summary>
    /// The rank picks a cell of LettersTexture on a four-column grid. Two to Five are row 0, Six to
    /// Nine row 1, Ten to King row 2, and both aces share column 0 of row 3. The card space picture
    /// is loaded into Texture, and for front sides the offsets 64*column and 64*row are passed with
    /// LettersTexture to Texture.A. Example: Queen is column 2, row 2, giving 128 and 128.
    /// </summary>
    public bool LoadFaceRankTexture(int CardFaceUsed, Texture Texture, Rank Rank, bool BackSide) {

      #region Checks
      if (!LettersTexture.G()) { Log2.LogStep("Letters tex not ok."); return false; }
      #endregion
      int letterstexx = 0;
      int letterstexy = 0;

      if (!BackSide) {
        // The rank check runs before the UseModels and null Texture checks, so an unknown rank
        // returns false even when models are used. When BackSide is true, Rank is never read.
        switch (Rank) {
          case Rank.AceLow:
            letterstexx = 0; letterstexy = 3;
            break;
          case Rank.Two:
            letterstexx = 0; letterstexy = 0;
            break;
          case Rank.Three:
            letterstexx = 1; letterstexy = 0;
            break;
          case Rank.Four:
            letterstexx = 2; letterstexy = 0;
            break;
          case Rank.Five:
            letterstexx = 3; letterstexy = 0;
            break;
          case Rank.Six:
            letterstexx = 0; letterstexy = 1;
            break;
          case Rank.Seven:
            letterstexx = 1; letterstexy = 1;
            break;
          case Rank.Eight:
            letterstexx = 2; letterstexy = 1;
            break;
          case Rank.Nine:
            letterstexx = 3; letterstexy = 1;
            break;
          case Rank.Ten:
            letterstexx = 0; letterstexy = 2;
            break;
          case Rank.Jack:
            letterstexx = 1; letterstexy = 2;
            break;
          case Rank.Queen:
            letterstexx = 2; letterstexy = 2;
            break;
          case Rank.King:
            letterstexx = 3; letterstexy = 2;
            break;
          case Rank.AceHigh:
            letterstexx = 0; letterstexy = 3;
            break;
          default:
            Log2.LogStep("Unknown rank " + Rank.ToString());
            return false;
        }
      }
      if (UseModels) { Log2.LogStep("Not implemented yet"); return false; }
      if (Texture == null) { Log2.LogStep("Texture not specified"); return false; }
      Texture.E();
      // The ".png" extension is forced here, whatever FileExtension is.
      string pre = this.BuildPath("CardSpace", PathType.CardSpacePic, true);
      if (!StringUtil.a(pre)) { Log2.LogStep("Could not get card space name"); return false; }
      if (!Texture.A(pre, UseAlphaBlend, LoadFilter)) { Log2.LogStep("Could not load texture"); return false; }
      if (!BackSide) {
        Texture.A(LettersTexture, 64 * letterstexx, 64 * letterstexy, 64, 64, 96, 96, 64, 64, true);
      }
      this.DrawTexture(Texture, false, false);
      return true;
    }
    #endregion
    #region For the interpreter
    /// <summary>
    /// A null or empty-per-StringUtil.A filename fails first. With UseModels set, this only logs
    /// and still returns true. With Standard set, the card space picture is loaded into Texture,
    /// and the custom file is loaded into a temporary texture that is passed to Texture.A and then
    /// released with E(). Otherwise the file is loaded directly into Texture.
    /// </summary>
    public bool LoadCustomTexture(int CardFaceUsed, bool Standard, Texture Texture, string filename) {
      if (filename == null || StringUtil.A(filename)) { Log2.LogStep("No filename"); return false; }
      if (UseModels) { Log2.LogStep("Not implemented yet"); }
      else {
        if (Texture == null) { Log2.LogStep("Texture not specified"); return false; }
        Texture.E();
        if (Standard) {
          string pre = this.BuildPath("CardSpace", PathType.CardSpacePic, true);
          if (StringUtil.A(pre)) { Log2.LogStep("Could not get card space name"); return false; }
          if (!Texture.A(pre, UseAlphaBlend, LoadFilter)) { Log2.LogStep("Could not load texture"); return false; }
          Texture cst = new Texture(GameProgram, null, false);
          if (!cst.A(filename, true, Texture.RenderPass.PowerOfTwo)) { Log2.LogStep("Could not load custom texture (1) <" + filename + ">"); return false; }
          Texture.A(cst, 0, 0, -1, -1, 0, 0, -1, -1, true);
          cst.E();
        } else if (!Texture.A(filename, UseAlphaBlend, LoadFilter)) {
          Log2.LogStep("Could not load texture (2) <" + filename + ">");
          return false;
        }
        this.DrawTexture(Texture, false, false);
      }
      return true;
    }
    #endregion

    #region TechSupport
    /// <summary>
    /// Each of the four XFileType values maps to its matching PathType, and any other value returns
    /// null. The scale vector is ModelScale times each axis scale; for example, ModelScale 0.5 and
    /// ScaleX 2 give an X scale of 1. ResolveTextureFile is passed as the callback for texture
    /// names. A failed ret.A returns null.
    /// </summary>
    public XFileModel LoadXFileModel(XFileType xFileType) {
      if (PathProvider == null || XFileProvider == null) { Log2.LogStep("No path or xFile filename callback specified"); return null; }
      PathType pt;
      if (xFileType == XFileType.CardFace) pt = PathType.CardFaceXfile;
      else if (xFileType == XFileType.CardBack) pt = PathType.CardBackXfile;
      else if (xFileType == XFileType.CardSpace) pt = PathType.CardSpaceXfile;
      else if (xFileType == XFileType.DeckSide) pt = PathType.DeckSideXfile;
      else { Log2.LogStep("Unknown xFile type [" + xFileType + "]"); return null; }
      XFileModel.XFileOptions settings = new XFileModel.XFileOptions();
      settings.BNa = new BVector3d { X = true, Y = true, Z = true };
      XFileModel ret = new XFileModel(GameProgram);
      if (!ret.A(PathProvider(pt),
       XFileProvider(xFileType), new Vector3(ModelScale * ScaleX, ModelScale * ScaleY, ModelScale * ScaleZ), settings, false, Texture.RenderPass.Flat, new XFileModel.XFileProgressCallback(this.ResolveTextureFile))) { return null; }
      return ret;
    }

    /// <summary>
    /// Every call passes Reverse true, so the desktop flip step in DrawTexture is skipped. The
    /// shadow is drawn only when G() holds, and SpaceTexture is drawn only on phone or tablet.
    /// CardFaces needs DeckSize entries and SpaceTextures needs RankLimit; null entries are ignored
    /// by DrawTexture.
    /// </summary>
    public void DrawAllTextures() {
      for (int i = 0; i < DeckSize; i++) { DrawTexture(CardFaces[i], false, true); };
      DrawTexture(TopTexture, false, true);
      for (int i = 0; i < RankLimit; i++) { DrawTexture(SpaceTextures[i], false, true); };
      DrawTexture(CardBackTexture, true, true);
      if (ShadowTexture.G()) DrawTexture(ShadowTexture, true, true);
      if (DeviceDetector.IsHybridPhoneOrTablet()) DrawTexture(SpaceTexture, false, true);
      DrawTexture(LettersTexture, false, true);
      DrawTexture(BlankTexture, false, true);
      DrawTexture(OutlineTexture, false, true);
    }

    /// <summary>
    /// The quad runs from (-hx, hy) to (hx, -hy), where hx and hy are halves of d() and E(). On
    /// desktop with InvertBackSide, the corners swap, mirroring both axes. Example: d() = 2 and E()
    /// = 3 give (-1, 1.5) to (1, -1.5), or (1, -1.5) to (-1, 1.5) when inverted. The (0, 0, -1)
    /// vector is passed first only when Reverse is false on desktop.
    /// </summary>
    public void DrawTexture(Texture Texture, bool InvertBackSide, bool Reverse) {
      if (Texture == null || !Texture.G()) {
        return;
      }
      Vector3 vt;
      Vector3 vt2;

      float hx = d() / 2;
      float hy = E() / 2;
      if (DeviceDetector.IsHybridDesktopOrOff() && InvertBackSide) {
        vt = new Vector3(hx, -hy, 0);
        vt2 = new Vector3(-hx, hy, 0);
      } else {
        vt = new Vector3(-hx, hy, 0);
        vt2 = new Vector3(hx, -hy, 0);
      }
      if (!Reverse && DeviceDetector.IsHybridDesktopOrOff()) {
        Vector3 flip = new Vector3(0, 0, -1);
        Texture.A(in flip);
      }
      Texture.A(Texture.QuadMode.Quad, vt, vt2);
    }
    /// <summary>
    /// The file name is the rank-suit code, such as "qh", with FileExtension. PathProvider is
    /// required here even when TextureMirrored would let BuildPath return without it.
    /// </summary>
    public string GetFaceTexturePath(Suit thes, Rank therank) {
      if (PathProvider == null) { Log2.LogStep("No path filename cb setup"); return null; }
      return this.BuildPath(GetRankSuitCode(thes, therank), PathType.CardFacePics, false);
    }
    /// <summary>
    /// A fixed folder under DeviceDetector.AssetsFolder, built once when the class is first used.
    /// </summary>
    public static readonly string DlcFolder = DeviceDetector.AssetsFolder + "/Cards/DLC/DecksPack1/Desktop";
    public static readonly ScreenId DlcPack = new ScreenId("CDP1");
    /// <summary>
    /// Zero (the back) and Unset (the side) return a fixed code before the suit is looked at.
    /// Otherwise the code is rank then suit, so the ten of clubs is "tc" and either ace of spades is "as".
    /// </summary>
    public string GetRankSuitCode(Suit thesuit, Rank therank) {
      if (therank == Rank.Zero) return "ba";
      if (therank == Rank.Unset) return "ds";
      string suit;
      switch (thesuit) {
        case Suit.Hearts: suit = "h"; break;
        case Suit.Spades: suit = "s"; break;
        case Suit.Diamonds: suit = "d"; break;
        case Suit.Clubs: suit = "c"; break;
        // An unknown suit or rank is logged and written as "?" rather than failing. Example: an
        // unknown suit with King gives "k?".
        default:
          Log2.LogStep("Invalid suit specified");
          suit = "?";
          break;
      }
      string num;
      switch (therank) {
        case Rank.AceLow: num = "a"; break;
        case Rank.Two: num = "2"; break;
        case Rank.Three: num = "3"; break;
        case Rank.Four: num = "4"; break;
        case Rank.Five: num = "5"; break;
        case Rank.Six: num = "6"; break;
        case Rank.Seven: num = "7"; break;
        case Rank.Eight: num = "8"; break;
        case Rank.Nine: num = "9"; break;
        case Rank.Ten: num = "t"; break;
        case Rank.Jack: num = "j"; break;
        case Rank.Queen: num = "q"; break;
        case Rank.King: num = "k"; break;
        case Rank.AceHigh: num = "a"; break;
        default:
          Log2.LogStep("Invalid rank specified");
          num = "?";
          break;
      }
      return num + suit;
    }

    public static readonly string[] DeckNames = { "Belgian 2", "Cats 2", "Celtic", "Circus", "Dondorf 2", "French Sea", "French Wine", "German", "Lithuanian", "Ukrainian" };
    /// <summary>
    /// A null prefix, one accepted by StringUtil.A, or one 60 or more characters long returns null.
    /// Face pictures with TextureMirrored go to OutputPath without consulting PathProvider.
    /// Otherwise the provided folder gets a separator if needed, followed by prefix and extension.
    /// Example: "Cards/Space" with "CardSpace" and forced png gives "Cards/Space/CardSpace.png".
    /// When StringUtil.a rejects the folder, only prefix and extension are returned.
    /// </summary>
    public string BuildPath(string pre, PathType pt, bool forceextinction = false) {
      if (pre == null || StringUtil.A(pre) || pre.Length >= 60) { Log2.LogStep("Invalid prefix"); return null; }
      string r = pre;
      string ext = forceextinction ? ".png" : this.FileExtension;
      if (pt == PathType.CardFacePics && this.TextureMirrored) return this.OutputPath + "/" + pre + ext;
      if (PathProvider == null) { Log2.LogStep("No path filename cb setup"); return null; }
      string pp = PathProvider(pt);
      if (StringUtil.a(pp)) {
        if (pp.Length > 0 && (!pp.EndsWith("/")) && (!pp.EndsWith("\\"))) pp += "/";
        pp += r;
        pp += ext;
        return pp;
      } else {
        r += ext;
        return r;
      }
    }

    public XFileModel GetDeckSideModel() { return DeckSideModel; }

    /// <summary>
    /// Releases the deck side model first, then every texture.
    /// </summary>
    public void DisposeAll() {
      DisposeDeckSide(); UnloadAllTextures();
    }

    public void DisposeDeckSide() {
      DeckSideModel?.C();
    }
    /// <summary>
    /// Calls E() on every texture DrawAllTextures can draw, including SpaceTexture on any device
    /// and the shadow whatever G() reports. There is no null check here, so CardFaces and
    /// SpaceTextures need non-null entries up to DeckSize and RankLimit.
    /// </summary>
    public void UnloadAllTextures() {
      for (int i = 0; i < DeckSize; ++i) { CardFaces[i].E(); }
      TopTexture.E();
      for (int i = 0; i < RankLimit; ++i) { SpaceTextures[i].E(); }
      CardBackTexture.E();
      ShadowTexture.E();
      SpaceTexture.E();
      LettersTexture.E();
      BlankTexture.E();
      OutlineTexture.E();
    }

    #region Extra Callbacks

    #region XFiles
    /// <summary>
    /// Patches xfile texture filenames when the deck does not come with its own texture files.
    /// </summary>
    /// <param name="xfile">the X file handle.</param>
    /// <param name="context"></param>
    /// <param name="PrecedingPath">The path the xfile originally had.</param>
    /// <param name="FileEncounteredButNotFoundInTheExtraCallbackFunction">The file that should have been altered</param>
    /// <returns></returns>
    public string ResolveTextureFile(XFileModel xfile, int context, string PrecedingPath, string FileEncounteredButNotFoundInTheExtraCallbackFunction) {
      if (TextureProvider == null) {
        Log2.LogStep("Texture filename CB not setup");
        return null;
      }
      // Names are matched with the two-argument StringUtil.A. DeckSide.bmp and Back.bmp go to
      // TextureProvider, and both Blank names give the same BuildPath result with FileExtension.
      // Any other name returns null.
      if (StringUtil.A(FileEncounteredButNotFoundInTheExtraCallbackFunction, "DeckSide.bmp")) {
        return this.TextureProvider(GameProgram, this, TextureFilenameType.DeckSide, false);
      } else if (StringUtil.A(FileEncounteredButNotFoundInTheExtraCallbackFunction, "Back.bmp")) {
        return this.TextureProvider(GameProgram, this, TextureFilenameType.CardBack, false);
      } else if (StringUtil.A(FileEncounteredButNotFoundInTheExtraCallbackFunction, "Blank.png")) {
        return this.BuildPath("Blank", PathType.CardSpacePic, false);
      } else if (StringUtil.A(FileEncounteredButNotFoundInTheExtraCallbackFunction, "Blank.bmp")) {
        return this.BuildPath("Blank", PathType.CardSpacePic, false);
      }
      return null;
    }
    #endregion
    #endregion
    /// <summary>
    /// Opacity 0.5 pairs with AlphaValue 127, because 255*0.5 = 127.5 truncates to 127 as SetOffset
    /// would compute. BaseRotation becomes a half turn about X.
    /// </summary>
    public void ResetState2() {
      OffsetX = 0;
      OffsetY = 0;
      Opacity = 0.5f;
      AlphaValue = 127;
      FaceDirection = 0;
      DrawCallback = null;
      BaseRotation = Matrix.CreateRotationX((float)Math.PI);
    }

    public void ClearHook() {
    }
    /// <summary>
    /// ShadowAlpha is expected in 0 to 1 so that 255 times it fits a byte. Example: 0.25 gives
    /// 63.75, which casts to 63.
    /// </summary>
    public void SetOffset(float ShadowXDepreciated, float ShadowY, float ShadowAlpha) {
      OffsetX = ShadowXDepreciated;
      OffsetY = ShadowY;
      Opacity = ShadowAlpha;
      AlphaValue = (byte)(255 * ShadowAlpha);
    }
    #region Face setting
    /// <summary>
    /// FaceDirection 1, -1 and 0 are the three values DrawCard's non-ez branch distinguishes; other
    /// values set through SetFaceDirection act like 0 there.
    /// </summary>
    public void SetFaceUp() {
      FaceDirection = 1;
    }
    public void SetFaceDown() {
      FaceDirection = -1;
    }
    public void SetFaceNeutral() {
      FaceDirection = 0;
    }

    public sbyte GetFaceDirection() {
      return FaceDirection;
    }
    public void SetFaceDirection(sbyte value) {
      FaceDirection = value;
    }
    #endregion
    #region Render
    /// <summary>
    /// EndDraw undoes BeginDraw in reverse order: BeginDraw calls k then A, and EndDraw calls p
    /// then L. The alpha-blend calls are gated identically on both sides, so the two calls must be
    /// paired, with UseModels and UseAlphaBlend unchanged in between.
    /// </summary>
    public void BeginDraw() {
      if (!UseModels) { if (UseAlphaBlend) { GameProgram.RenderState.k(); } }
      GameProgram.RenderState.A(false, false);
    }
    public void EndDraw() {
      GameProgram.RenderState.p();
      if (!UseModels) { if (UseAlphaBlend) { GameProgram.RenderState.L(); } }
    }
    /// <summary>
    /// Groups with fewer than two cards get no transform. The scale, with StackHeight on Z, is
    /// applied before the group matrix deck.FN, because Matrix.Multiply(a, b) applies a first.
    /// </summary>
    public void ApplyStackTransform(CardGroup deck) {
      if (deck == null || deck.GroupData.NumCards < 2) return;
      Matrix m = Matrix.CreateScale(StackScaleFactor.X, StackScaleFactor.Y, deck.GroupData.StackHeight);
      m = Matrix.Multiply(m, deck.FN);
      GameProgram.RenderState.B(ref m);
      CloseDeckSide(deck);
    }
    /// <summary>
    /// Stacked and empty groups are skipped, and cg.L() must pass. Each card then goes through
    /// DrawCardSimple, which draws only the shadow texture.
    /// </summary>
    public void DrawGroupCards(CardGroup cg) {
      if (cg.GroupData.Align == CardGroup.AlignType.Stacked) return;
      if (cg.GroupData.NumCards == 0) return;
      if (!cg.L()) return;
      for (int i = 0; i < cg.GroupData.NumCards; ++i) { DrawCardSimple(cg, i, cg.Cards[i]); }
    }


    /// <summary>
    /// For a card with ez set, the face and back are both drawn, the back rotated π about Y. The
    /// side turned up (towards the viewer) is drawn last, as triangles are not culled. The callback
    /// must run with the display matrix set, so it is re-applied when the back was drawn last.
    /// </summary>
    public void DrawCard(CardGroup cg, int index, in Card card) {
      if (card == null) return;
      if (card.Fh) { /* The card has been flat out deleted */ return; }
      Matrix mDisplay;
      // In the ez branch, neither FaceDirection nor IsFaceUp is read; the orientation of the
      // display matrix alone decides which side ends on top.
      if (card.ez) {
        GetCardMatrix(cg, card, out mDisplay);
        // A zero M33, a card seen edge-on, counts as face up.
        bool faceUp = mDisplay.M33 >= 0;
        {
          Matrix mm = Matrix.CreateRotationY((float)Math.PI);
          mm = Matrix.Multiply(mm, mDisplay);
          if (faceUp) {
            GameProgram.RenderState.B(ref mm);
            DrawCardBack(cg, index, in card.Fa, card.FH);
            GameProgram.RenderState.B(ref mDisplay);
            DrawCardTop(cg, index, in card.Fa, (int)card.Fg);
          } else {
            GameProgram.RenderState.B(ref mDisplay); DrawCardTop(cg, index, in card.Fa, (int)card.Fg);
            GameProgram.RenderState.B(ref mm);
            DrawCardBack(cg, index, in card.Fa, card.FH);
          }
          if (card.FI && DrawCallback != null) { if (!faceUp) GameProgram.RenderState.B(ref mDisplay); DrawCallback(card); return; }
        }
      } else {
        GetCardMatrix(cg, card, out mDisplay);
        GameProgram.RenderState.B(ref mDisplay);
        // FaceDirection overrides the card: 1 forces the face, -1 forces the back, and 0 uses IsFaceUp.
        if (card.IsFaceUp || FaceDirection == 1) { if (FaceDirection != -1) { DrawCardTop(cg, index, in card.Fa, (int)card.Fg); } else { DrawCardBack(cg, index, in card.Fa, card.FH); } } else { DrawCardBack(cg, index, in card.Fa, card.FH); };
        if (card.FI && DrawCallback != null) { DrawCallback(card); }
      }
    }

    /// <summary>
    /// Uses the same card matrix as DrawCard but draws only the shadow texture.
    /// </summary>
    public void DrawCardSimple(CardGroup cg, int index, Card card) {
      if (card == null) return;
      if (card.Fh) { /* The card has been flat out deleted */ return; }
      GetCardMatrix(cg, card, out Matrix mDisplay);
      GameProgram.RenderState.B(ref mDisplay);
      DrawCardShadow(cg, index, in card.Fa, card.FH);
    }

    /// <summary>
    /// The card count is 0 when either index is negative, 1 when they are equal, and otherwise End
    /// - Start + 1. Example: 2..5 gives 4, while 5..3 gives -1 and is handled like 0. Ranges of
    /// more than one card are allowed only for OnTop and Spread groups.
    /// </summary>
    public bool DrawHighlight(CardGroup cg, int StartCard, int EndCard, ColourRGBA? TheHighLight) {
      if (OutlineTexture == null) return false;
      if (cg == null) { Log2.LogNoteD(null); return false; }
      #region Find out amount
      int amounty = StartCard < 0 || EndCard < 0 ? 0 : (StartCard == EndCard ? 1 : (EndCard - StartCard) + 1);
      if (amounty > 1) { var align = cg.A(); if (align != CardGroup.AlignType.OnTop && align != CardGroup.AlignType.Spread) return false; }
      #endregion
      Matrix m;
      float ays, ay, az;
      {
        ay = 1;
        ays = 0;
        az = 0;
        if (amounty >= 2) {
          Card cs = cg.A(StartCard);
          Card ce = cg.A(EndCard);
          if (cs == null || ce == null) return false;
          // The outline spans from the start card's Y plus padding down to the end card's Y minus
          // padding. Example: Y 0 and -3 with padding 0.5 give wys 0.5 and wye -3.5, so wy is 4
          // and the centre ays is -1.5. With StackScale.Y 1, ay is 4. A span of zero or less
          // returns false.
          float wys = cs.Position.Y + StackPadding.Y;
          float wye = ce.Position.Y - StackPadding.Y;
          float wy = wys - wye;
          if (wy <= 0) return false;
          ays = (wys - wye) / 2 + wye;
          ay = wy / StackScale.Y;
          az = ce.Position.Z;
          m = cg.FN;
        } else if (amounty == 1) {
          Card c = cg.A(StartCard);
          if (c == null) return false;
          m = Matrix.Multiply(c.Fj, cg.FN);
        } else {
          // With no valid range, the outline covers the whole group: cg.k() is called first, then
          // its matrix is used.
          cg.k(); m = cg.FN;
        }
        // The translation is added only when needed, and it is applied before the group or card
        // matrix. The 1.14 and ay + .14 scale then widens the outline past the card edges.
        if (ays != 0 || az != 0) m = Matrix.Multiply(Matrix.CreateTranslation(0, ays, az), m);
        m = Matrix.Multiply(Matrix.CreateScale(1.14f, ay + .14f, 1), m);
      }
      GameProgram.RenderState.B(ref m);
      if (TheHighLight != null) { var s = TheHighLight.Value; OutlineTexture.A(in s); }
      // ay picks one of four argument sets for OutlineTexture.B, split at 1.5, 2.5 and 3.5.
      // Example: ay 4 uses the 3/4-to-1 set.
      if (ay >= 3.5f) { OutlineTexture.B(3f / 4f, 0, 1, 1, false); } else if (ay >= 2.5f) OutlineTexture.B(1f / 2f, 0, 3f / 4f, 3f / 4f, false); else if (ay >= 1.5f) OutlineTexture.B(1f / 4f, 0, 1f / 2f, 1f / 2f, false); else OutlineTexture.B(0, 0, 1f / 4f, 1f / 4f, false);
      return true;
    }
    /// <summary>
    /// Does nothing until DrawGlow has created Glow.
    /// </summary>
    public void UpdateGlowColour() {
      if (Glow != null) {
        GlowColour.A = Glow.A();
      }
    }
    public bool DrawGlow(CardGroup cg, int StartCard, int EndCard) {
      // Glow and its gold GlowColour are created on the first call only, and reused after that.
      if (Glow == null) { Glow = new TimeUtil.GlowEffect(GameProgram, 4, .6f, CardMarginLow, 0f); GlowColour = new ColourRGBA(Colour.Gold.a(.2f).b(.3f)); }
      return DrawHighlight(cg, StartCard, EndCard, GlowColour);
    }

    /// <summary>
    /// Multiplies the card's Fj by the group's FN, or by identity when there is no group. A null
    /// card logs and yields the all-zero default matrix.
    /// </summary>
    public void GetCardMatrix(CardGroup cg, Card card, out Matrix m) {
      if (card == null) { Log2.LogNoteD(null); m = default; return; }
      if (cg != null)
        m = cg.FN;
      else {
        m = Matrix.Identity;
      }
      m = Matrix.Multiply(card.Fj, m);
    }
    #endregion
    #region Setup
    public void SetDrawCallback(CardDrawCallback highlight) {
      DrawCallback = highlight;
    }
    public void DrawCardTop(CardGroup cg, int index, in Vector3 pos, int card) {
      // Stacked decks always draw TopTexture after j(card). Otherwise a card index outside
      // 0..DeckSize-1 draws nothing.
      if (IsStacked) { j(card); TopTexture.H(); return; }
      if (card < 0 || card >= DeckSize) return;
      CardFaces[card].H();
    }
    public void DrawCardBack(CardGroup cg, int index, in Vector3 pos, sbyte undercard) {
      CardBackTexture.B(1, 1, 0, 0, false);
    }
    public void DrawCardShadow(CardGroup cg, int index, in Vector3 pos, sbyte undercard) {
      ShadowTexture.B(1, 1, 0, 0, false);
    }
    #endregion
    /// <summary>
    /// Stacked decks tint only TopTexture, and other decks tint each non-null face. The back is
    /// tinted in both cases, and a null colour is passed through unchanged.
    /// </summary>
    public void ApplyColour(ColourRGBA? TheHighLight) {
      if (IsStacked) TopTexture?.A(TheHighLight);
      else {
        if (CardFaces != null)
          foreach (Texture tm in CardFaces) {
            tm?.A(TheHighLight);
          }
      }
      CardBackTexture?.A(TheHighLight);
    }
    /// <summary>
    /// The deck argument is not read; only the shared DeckSideModel is used.
    /// </summary>
    public void CloseDeckSide(CardGroup deck) {
      DeckSideModel?.B();
    }

    /// <summary>
    /// Phone and tablet share SpaceTexture, with coordinates indexed by CardSpaceType cast to
    /// sbyte, and None draws nothing. Other devices draw the group's own cg.Fo with index cg.FO.
    /// The -1 index makes DrawTextureAt return silently when models are used.
    /// </summary>
    public void DrawCardSpace(CardGroup cg) {
      if (cg == null) return;
      if (DeviceDetector.IsHybridPhoneOrTablet()) {
        if (cg.GroupData.CardSpaceType == CardSpaceType.None) return;
        if (!SpaceTexture.G()) return;
        SpaceTexture.A(in SpaceTexCoords[(sbyte)cg.GroupData.CardSpaceType], false);
        DrawTextureAt(-1, in SpaceTexture, cg.GroupData.Pos.X, cg.GroupData.Pos.Y, cg.GroupData.Pos.Z, cg.GroupData.Angle);
      } else {
        DrawTextureAt((int)cg.FO, in cg.Fo, cg.GroupData.Pos.X, cg.GroupData.Pos.Y, cg.GroupData.Pos.Z, cg.GroupData.Angle);
      }
    }

    /// <summary>
    /// With models, a negative index returns silently and others only log. The Z rotation is
    /// applied before the translation, so the texture turns about its own origin and is then moved
    /// to (x, y, z).
    /// </summary>
    public void DrawTextureAt(int index, in Texture tex, float x, float y, float z, float angle) {
      if (UseModels) {
        if (index < 0) return;
        Log2.LogStep("Models not implemented");
        return;
      }
      if (tex == null || !tex.G()) return;
      Matrix m = Matrix.CreateTranslation(x, y, z);
      if (angle != 0) m = Matrix.Multiply(Matrix.CreateRotationZ(angle), m);
      GameProgram.RenderState.B(ref m);
      tex.H();
    }
    #endregion
    #endregion
    #endregion

    #region Card space texture coordinates
    /// <summary>
    /// Static readonly fields initialise in textual order, and later ones read earlier ones, so
    /// moving a line above its source would read 0. SuitBandEnd is 0.72. A sixth of 0.44 gives
    /// SuitStepOne of about 0.353 and SuitStepTwo of about 0.427, and a seventh gives RankStepOne
    /// of about 0.343 and RankStepTwo of about 0.406. Each Flip field is 1 minus its partner.
    /// </summary>
    private static readonly float SuitBandStart = 0.28f;
    private static readonly float SuitBandMid = 0.5f;
    private static readonly float SuitBandEnd = 1 - SuitBandStart;
    private static readonly float SuitBandStartMirror = SuitBandStart;
    private static readonly float SuitBandMidEdge = MathUtil.b(SuitBandStart, SuitBandMid);
    private static readonly float SuitBandMidMirror = SuitBandMid;
    private static readonly float SuitBandMidEdgeFlip = 1 - SuitBandMidEdge;
    private static readonly float SuitBandStartFlipInv = 1 - SuitBandStartMirror;
    private static readonly float SuitStepBase = SuitBandStart;
    private static readonly float SuitStepOne = SuitStepBase + (SuitBandEnd - SuitBandStart) / 6;
    private static readonly float SuitStepTwo = SuitStepOne + (SuitBandEnd - SuitBandStart) / 6;
    private static readonly float SuitStepTwoFlip = 1 - SuitStepTwo;
    private static readonly float SuitStepOneFlip = 1 - SuitStepOne;
    private static readonly float SuitStepBaseFlip = 1 - SuitStepBase;
    private static readonly float RankBandStart = SuitBandStart;
    private static readonly float RankStepOne = RankBandStart + (SuitBandEnd - SuitBandStart) / 7;
    private static readonly float RankStepTwo = RankStepOne + (SuitBandEnd - SuitBandStart) / 7;
    private static readonly float RankBandMid = SuitBandMid;
    private static readonly float RankStepTwoFlip = 1 - RankStepTwo;
    private static readonly float RankStepOneFlip = 1 - RankStepOne;
    private static readonly float RankBandStartFlip = 1 - RankBandStart;
    /// <summary>
    /// FaceBandEnd is 0.8. Sixths of 0.6 give FaceStepOne 0.3 and FaceStepTwo 0.4, and sevenths
    /// give FaceRankStepOne of about 0.286 and FaceRankStepTwo of about 0.371.
    /// </summary>
    private static readonly float FaceBandStart = 0.2f;
    private static readonly float FaceBandMid = 0.5f;
    private static readonly float FaceBandMidAlt = 0.51f;
    private static readonly float FaceBandEnd = 1 - FaceBandStart;
    private static readonly float FaceBandStartMirror = FaceBandStart;
    private static readonly float FaceBandMidEdge = MathUtil.b(FaceBandStart, FaceBandMid);
    private static readonly float FaceBandMidMirror = FaceBandMid;
    private static readonly float FaceBandMidEdgeFlip = 1 - FaceBandMidEdge;
    private static readonly float FaceBandStartInv = 1 - FaceBandStartMirror;
    private static readonly float FaceStepBase = FaceBandStart;
    private static readonly float FaceStepOne = FaceStepBase + (FaceBandEnd - FaceBandStart) / 6;
    private static readonly float FaceStepTwo = FaceStepOne + (FaceBandEnd - FaceBandStart) / 6;
    private static readonly float FaceStepTwoFlip = 1 - FaceStepTwo;
    private static readonly float FaceStepOneFlip = 1 - FaceStepOne;
    private static readonly float FaceStepBaseFlip = 1 - FaceStepBase;
    private static readonly float FaceRankBase = FaceBandStart;
    private static readonly float FaceRankStepOne = FaceRankBase + (FaceBandEnd - FaceBandStart) / 7;
    private static readonly float FaceRankStepTwo = FaceRankStepOne + (FaceBandEnd - FaceBandStart) / 7;
    private static readonly float FaceRankMid = FaceBandMid;
    private static readonly float FaceRankStepTwoFlip = 1 - FaceRankStepTwo;
    private static readonly float FaceRankStepOneFlip = 1 - FaceRankStepOne;
    private static readonly float FaceRankBaseFlip = 1 - FaceRankBase;
    #endregion

    /// <summary>
    /// The bool constructor fills every field with fixed values, while default(CardFaceStyle)
    /// leaves every field zero or false. All four suit scales start at 0.
    /// </summary>
    public struct CardFaceStyle {
      public float BorderWidth; public bool ShowBorder;
      public ColourRGB BaseColour; public Engine.Dimension PaddingRect;
      public sbyte RankAlign, SuitAlign; public float TextScale;
      public sbyte IconAlign; public Engine.Dimension IconRect;
      public int FontIndex;
      public sbyte Weight; public float HeartsScale, SpadesScale, DiamondsScale, ClubsScale; public Engine.Size ShadowSize;
      public ColourRGB HeartsColour, ClubsColour, DiamondsColour, SpadesColour;
      public bool IsHighlighted; public sbyte TextAlign; public sbyte LayerOrder; public Engine.Dimension MarginRect;
      public sbyte Shade; public float Rotation; public EdgeStyle EdgeMode;
      public Engine.Size InnerSize; public Engine.Dimension InnerRect; public sbyte Layer; public Engine.Dimension OuterRect;

      public CardFaceStyle(bool defaults) {
        BorderWidth = 0;
        ShowBorder = false;
        BaseColour = Colour.White;
        PaddingRect = new Engine.Dimension(0, 0, 0.5f, 0.742f);
        RankAlign = 0;
        SuitAlign = 0;
        TextScale = 1;
        IconAlign = 0;
        IconRect = new Engine.Dimension(CardMarginLow, CardMarginLow, 1, 1);
        FontIndex = 0;
        Weight = 0;
        HeartsScale = 0;
        SpadesScale = 0;
        DiamondsScale = 0;
        ClubsScale = 0;
        ShadowSize = default(Engine.Size);
        HeartsColour = new ColourRGB(1, 0.3f, 0.2f);
        ClubsColour = new ColourRGB(0.23f, 0.45f, 0.16f);
        DiamondsColour = new ColourRGB(CardMarginLow, 0.13f, 0.13f);
        SpadesColour = new ColourRGB(0.2f, 0.24f, 0.43f);
        IsHighlighted = false;
        TextAlign = 0;
        LayerOrder = 1;
        MarginRect = new Engine.Dimension(CardMarginLow, 0.05f, 1, 1);
        Shade = 0;
        Rotation = 0;
        EdgeMode = EdgeStyle.Option0Alt;
        InnerSize = new Engine.Size(1, 1);
        InnerRect = new Engine.Dimension(0, 0, 0.85f, 1);
        Layer = 2;
        OuterRect = new Engine.Dimension(0.16f, 0.15f, 1, 1);
      }

      /// <summary>The base colour tints the metallic base part and is the card background.</summary>
      public ColourRGB MetallicColour => BaseColour;
      /// <summary>
      /// Bar and MetallicColour both read BaseColour, and Bar can also write it. Because this is a
      /// struct, setting Bar on a copy leaves the original unchanged.
      /// </summary>
      public ColourRGB Bar { get => BaseColour; set => BaseColour = value; }

      /// <summary>
      /// An unknown suit is logged and gives 0, the same value the defaults use.
      /// </summary>
      public float GetSuitScale(Suit suit) {
        if (suit == Suit.Hearts) return HeartsScale;
        if (suit == Suit.Spades) return SpadesScale;
        if (suit == Suit.Diamonds) return DiamondsScale;
        if (suit == Suit.Clubs) return ClubsScale;
        Log2.LogStep("Bad suit: " + suit.ToString()); return 0.0f;
      }
    };

    /// <summary>
    /// Each instance gets its own ExtraData object; the other fields start at their type defaults.
    /// </summary>
    public class CardElement {
      public string PrimaryFileName;
      public string AltFileName;
      public int PageIndex;
      public int PageCount;
      public bool IsLoaded;
      public sbyte Flags;
      public ColourBase ExtraData = new ColourBase();
    }
  }
}
