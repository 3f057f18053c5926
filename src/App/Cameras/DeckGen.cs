/*
 * Drives the card-rendering engine held in a Cards object. CardDeckLoader sizes the card geometry,
 * registers path and texture-name callbacks, generates and loads the desktop deck's faces, backs
 * and sides, and builds packaged content paths for phone and tablet builds. DeckManager owns the
 * stored DecksOptions (current deck name, card back, last loaded deck and quality) and decides
 * when the loader must regenerate and reload. The DeckManager constructor attaches itself to the
 * loader, so the loader must exist first; loader methods that read options fail until that link is
 * made. Deck generation, face loading and card-back application return early on phone or tablet
 * builds.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using CardsCore;
using Utilities;
using App.Core;
using App.Menus;
using App.Widgets;

namespace App.Cameras
{

/// <summary>
/// Configures the shared Cards engine for one display profile and loads the desktop deck's
/// textures. It reads the current deck and card shape through the DeckManager set by AttachDecks,
/// and its public Card* fields hold the geometry last computed by ApplyLayout.
/// </summary>
public class CardDeckLoader
{
	/// <summary>
	/// Optional callback polled by RunStatusCallback; its answer goes to the rebuild check in
	/// GenerateDeck when texture quality is zero or less.
	/// </summary>
	public delegate bool StatusCallback ();

	/// <summary>
	/// Subfolders under the phone or tablet content root; GetContentFolder turns each value into a
	/// relative path with a trailing slash.
	/// </summary>
	public enum ContentFolder
	{
		CardBacks = 0,
		Decks = 1,
		Misc = 2
	}

	/// <summary>
	/// Stored in DeckGen/Version.dat under the data path. Initialize wipes the old
	/// generated-element folders whenever the stored number differs, including when the file is
	/// absent and the read value stays 0.
	/// </summary>
	public const int DeckGenVersion = 2;

    // constructing --------

    public CardDeckLoader (DisplayProfile program, LaunchManager data, Cards cards, bool useDeckGenElements)
	{
        // Missing program, modules or Cards are only logged, not rejected, so the object is still
        // built; GenerateDeck and SetupCards test _program again before using it.
        _program = program;

        Log2.LogCondition(_program != null, "No program");

        _data = data;

        Log2.LogCondition(_data != null, "No modules");

        _cards = cards;

        Log2.LogCondition(_cards != null, "No Cards");

        // No status callback until Initialize supplies one, so RunStatusCallback answers false.
        _menuExit = null;

        _useDeckGenElements = useDeckGenElements;

		// Geometry starts at zero with unit scale; Initialize and SetupCards call ApplyLayout,
		// which fills these in from the base sizes.
		CardWidth = 0;
        CardHeight = 0;
        CardDepth = 0;
        CardScale = new Vector3 (1, 1, 1);
        HalfWidth = 0;
        HalfHeight = 0;
	}

/// <summary>
/// Called by the DeckManager constructor. Until then every method that needs deck options gets null
/// from _LinkedDecksOptions and fails.
/// </summary>
public void AttachDecks(DeckManager decksControl)
{
	_decksControl = decksControl;
}

/// <summary>
/// Returns the linked manager's options, or null with a log entry when no manager is attached or it
/// has no options; callers treat null as failure.
/// </summary>
private DeckManager.DecksOptions _LinkedDecksOptions()
{
	if (_decksControl == null)
	{
		Log2.LogStep("No decks");
		return null;
	}

	if (_decksControl.Options == null)
	{
		Log2.LogStep("No decks options");
		return null;
	}

	return _decksControl.Options;
}


// loading and generating --------

	public void Initialize(StatusCallback menuExit = null, DisplayProfile.Layout layout = DisplayProfile.Layout.Unset)
	{
		// Stored first so later GenerateDeck calls can poll it through RunStatusCallback.
		_menuExit = menuExit;

		// Zero x and y leave CardScale untouched, so this only recomputes sizes from the base
		// dimensions and the layout's scale factors and pushes them to the engine.
		ApplyLayout(0, 0, layout);

        // Only desktop builds keep generated elements on disk; the version check and desktop paths
        // are skipped elsewhere.
        if (DeviceDetector.IsHybridDesktopOrOff())
        {
			// clear out old if needed

			var elementsPath = _program.GetDataPath("DeckGen", true);
			var versionFilename = elementsPath + "/Version.dat";

			int foundVersion = 0;
			
			// If Version.dat is missing, foundVersion stays 0, which differs from DeckGenVersion
			// (2), so a fresh install also runs the cleanup and then writes the file.
			if (FileStore.FileExists(versionFilename, false)) {
				FileStore.Read(versionFilename, ref foundVersion);
			}

			if (foundVersion != DeckGenVersion) 
			{
				// Old folders are removed before the new number is written; if the cleanup is cut
				// short, the stale number stays and the cleanup runs again next time.
				_ClearOutOldElements (elementsPath);

				int writeVersion = DeckGenVersion;

				FileStore.Write (versionFilename, in writeVersion);
			}

			// Hands the engine its settings and elements asset folders plus the generated-elements
			// data path; the third path is passed as null.
			_cards.SetupDesktopPaths (
				DeckSettingsFolder,
				ElementsFolder,
				null,
				elementsPath
			);
        }

        // The engine's path, model-file and texture-name callbacks are registered here, before
        // FinishSetup completes the engine setup.
        _cards.SetPathCallback(new Cards.PathCallback(_GetPath));

        _cards.SetXFileCallback(new Cards.PlayRules(_GetXFile));

        _cards.SetFilenameCallback(new Cards.CardRenderer(GetTexturePath));

		_cards.FinishSetup();
	}

	/// <summary>
	/// Deletes generated folders from older versions. For set 0 and 1 the name is set*2+2 followed
	/// by Cols, giving 2Cols and 4Cols. Inside each, every subfolder's tga files are deleted, then
	/// the subfolder, then the parent folder.
	/// </summary>
	private void _ClearOutOldElements(string elementsPath)
	{
		Log2.LogInfo ("Removing old DeckGen files...");
		
		for (int set = 0; set < 2; set++) 
		{
			string oldPath = elementsPath + "/" + (set * 2 + 2).ToString() + "Cols";
			
			if (FileStore.DirectoryExists(oldPath, false)) {
				string error;
				
				// If listing fails, folders is null and only the parent directory delete is
				// attempted; error then holds the listing message.
				string[] folders = ArchiveReader.GetFolders(oldPath, out error);
				
				if (folders != null)
				{
					foreach (string folder in folders) 
					{
						Log2.LogInfo ("Deleting old folder: " + folder);

						string fullFolder = oldPath + "/" + folder;

						// Only files with the tga extension are listed. This reuses error, so the
						// message logged after the loop comes from the last listing call.
						string[] files = ArchiveReader.GetFiles(fullFolder, new string[] { "tga" }, out error);

						if (files != null) {
							foreach (string file in files) {
								FileStore.DeleteFile (fullFolder + "/" + file, true);
							}
						}

						FileStore.DeleteDirectory (fullFolder);
					}
				}

				FileStore.DeleteDirectory(oldPath);

				// Error is checked once per parent folder, after all its deletes.
				if (StringUtil.HasText(error))
				{
					Log2.LogStep(error);
				}
			}
		}

		Log2.LogInfo ("Removed old DeckGen files.");
	}

	/// <summary>
	/// Sets per-axis scale and card size. A positive x or y replaces that axis of CardScale and Z
	/// becomes their mean; otherwise the scale from earlier calls is kept. Example: x=2, y=0 on a
	/// fresh object gives scale (2,1,1.5), width 5.8*2=11.6, height 8.12 and depth 0.05*1.5=0.075,
	/// before the layout factors below.
	/// </summary>
	public void ApplyLayout(float x = 0, float y = 0, DisplayProfile.Layout layout = DisplayProfile.Layout.Unset)
    {
		// set card dimensions

		if (x > 0 || y > 0) 
		{

			if (x > 0) 
			{
				CardScale.X = x;
			}

			if (y > 0) 
			{
				CardScale.Y = y;
			}

			CardScale.Z = (CardScale.X + CardScale.Y) / 2;
		}

		// Sizes are always recomputed from the base constants, so repeated calls do not compound.
		CardWidth = CardWidthBase * CardScale.X;
		CardHeight = CardHeightBase * CardScale.Y;
		CardDepth = CardDepthBase * CardScale.Z;

		// get offset for non-standard geometry

		float specXOffset;
		float specYOffset;

		// LayoutScaler supplies extra width and height factors for the profile and layout; depth
		// and CardScale.Z are not adjusted by them.
		LayoutScaler.GetScaleFactors(_program, out specXOffset, out specYOffset, layout);

		CardWidth *= specXOffset;
		CardHeight *= specYOffset;

		// Half sizes are taken after the layout factors, so they match the final CardWidth and
		// CardHeight.
		HalfWidth = CardWidth * 0.5f;
		HalfHeight = CardHeight * 0.5f;

		// record to engine

		_cards.SetupGeometry (CardWidth, CardHeight, CardDepth, CardScale.X * specXOffset, CardScale.Y * specYOffset, CardScale.Z);
    }

    /// <summary>
    /// Builds the current desktop deck through the engine and returns -1 on failure. If the texture
    /// cache cannot take the requested quality, it returns 1 in test mode and 0 otherwise, without
    /// generating. Otherwise it returns the engine's GenerateDeckDesktop result. When that result
    /// is 0 and the rebuild check passed, a non-test call also loads all card faces and returns 0.
    /// </summary>
    public sbyte GenerateDeck(bool justTest, sbyte texQuality, bool loadAssets = true)
    {
        // Phone and tablet builds do not generate decks here.
        if (DeviceDetector.IsHybridPhoneOrTablet())
		{
			Log2.LogStep("Should not be called.");
            return -1;
        }

        if (_program == null)
        {
            Log2.LogStep("No program.");
            return -1;
        }

        // Needs an attached DeckManager because the deck name and card shape come from its
        // options.
        if (_LinkedDecksOptions() == null)
        {
            return -1;
        }

        _cards.SaveSettings();

        // ApplyCardBacks(false) sets the back, side and overlay element slots from the options
        // before generation starts.
        _decksControl.ApplyCardBacks(false);

        if (_data == null || _data.Module == null)
        {
            Log2.LogStep("No resoultion.");
			return -1;
        }

        // A false answer from the cache check ends the call here, with 1 for a test run or 0
        // otherwise.
        if (!_cards.CardsCacheSetStaticSize(_data.Module.Resolution.CardTexQuality, texQuality))
        {
            if (justTest)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        bool deckIsLoadedOK = false;

		// With loadAssets false, the rebuild check is skipped and treated as passed. A positive
		// texQuality passes false to the check; zero or negative passes the status callback's
		// answer, which is false when none was set.
		if (loadAssets) {
			if (texQuality > 0) {
				deckIsLoadedOK = _cards.CheckNeedToRebuildOpponentDeck (false);
			} else {
				deckIsLoadedOK = _cards.CheckNeedToRebuildOpponentDeck (RunStatusCallback ());
			}
		} else {
			deckIsLoadedOK = true;
		}

		string deckToUse = _LinkedDecksOptions().CurDeckNameDesktop;
        
        // A negative result triggers one retry with the default deck. This happens only when the
        // name is empty, unknown to the engine or names a user deck; a failing built-in deck is
        // not retried. The retry also stores the default name in the options, so the change
        // persists.
        sbyte ret = _cards.GenerateDeckDesktop(deckToUse, texQuality, justTest);

        if (ret < 0) 
        {
            if (StringUtil.IsNullOrEmpty(deckToUse) || _cards.GetCardDeckDesktopByName(deckToUse) == null || _cards.GetCardDeckDesktopByName(deckToUse).IsUserDeck())
            {
                Log2.LogStep("Generating deck failed, trying deck 'Belgian 1'.");

                _LinkedDecksOptions().CurDeckNameDesktop = DeckManager.DefaultDeckName;

				ret = _cards.GenerateDeckDesktop(_LinkedDecksOptions().CurDeckNameDesktop, texQuality, justTest);
            }
        }

        // Still negative after the optional retry, so the call fails.
        if (ret < 0)
        {
            Log2.LogStep("Could not generate deck.");
            return -1;
        }
        
        // Test runs stop here with 0; otherwise all faces are loaded. A positive ret, or ret 0
        // when the rebuild check failed, is returned as is without loading faces.
        if (ret == 0 && deckIsLoadedOK)
        {
            if (justTest)
            {
                return 0;
            }
            
            if (!LoadCardFaces2(-1))
            {
                Log2.LogStep("LoadCardFaces() failed");
                return -1;
            }

            return 0;
        }
        
        return ret;
    }

	/// <summary>
	/// Returns false when no callback was given to Initialize, otherwise the callback's answer.
	/// </summary>
	public bool RunStatusCallback()
	{
		if (_menuExit == null) {
			return false;
		}

		return _menuExit ();
	}

    /// <summary>
    /// Makes the same cache call with the same arguments as GenerateDeck, so true means
    /// GenerateDeck would pass that step for this quality.
    /// </summary>
    public bool IsTextureQualityReady(sbyte testQuality)
    {
        if (_data == null || _data.Module == null)
        {
            Log2.LogStep("No resolution.");
            return false;
        }

		return _cards.CardsCacheSetStaticSize(_data.Module.Resolution.CardTexQuality, testQuality);
    }

    /// <summary>
    /// Prepares everything for drawing. It resets geometry, sets the mirrored cards to the raw base
    /// size and copies CurrentCardShape into CardShapeToUseDesktop. On desktop it also generates a
    /// test deck and loads all faces. Then the outline, back and shadow textures and the deck side
    /// are loaded. Only a missing program, missing options or a failed face load return false; back
    /// and deck-side failures are only logged.
    /// </summary>
    public bool SetupCards(DeckManager decksControlIn)
    {
        if (_program == null)
        {
            Log2.LogStep("No _program.");
            return false;
        }

        // Recomputes sizes from the stored scale with no layout override before reading the raw
        // card size.
        ApplyLayout(0, 0, DisplayProfile.Layout.Unset);

        float cardWidth;
        float cardHeight;
        float cardThickness;

        GetRawSize(out cardWidth, out cardHeight, out cardThickness);
        
		// Raw sizes are 5.8 by 8.12 by 0.05; LoadCardFace later calls SetupMirroredCards again
		// with the smaller base sizes.
		_cards.SetupMirroredCards(cardWidth, cardHeight, cardThickness, 1);

        if (_LinkedDecksOptions() == null)
        {
            return false;
        }
        
        // The face loader reads CardShapeToUseDesktop, so it is synced to the currently chosen
        // shape before any face is loaded.
        _LinkedDecksOptions().CardShapeToUseDesktop = _LinkedDecksOptions().CurrentCardShape;

        if (DeviceDetector.IsHybridDesktopOrOff()) 
		{
			if (_useDeckGenElements)
			{
				_cards.LoadLettersTexture ();
			}

			// In test mode GenerateDeck never loads faces itself, so they are loaded explicitly on
			// the next line.
			GenerateDeck(true, 0, true);

            if (!LoadCardFaces2(-1)) {
                Log2.LogStep("LoadCardFaces() failed");
                return false;
            }
        }

        _cards.LoadOutlineTexture();

        if (!LoadCardBack2())
        {
            Log2.LogStep("LoadCardBack() failed");
        }

        LoadCardSides();
        
        float deckWidth;
        float deckHeight;

        // The deck side is slightly smaller than a card: 98.5% by 97.5% on tablets and 98% each
        // way elsewhere, so 5.8 by 8.12 becomes 5.684 by 7.9576.
        if (DeviceDetector.IsHybridTabletActive())
        {
            deckWidth = cardWidth * 0.985f;
            deckHeight = cardHeight * 0.975f;
        }
        else
        {
            deckWidth = cardWidth * 0.98f;
            deckHeight = cardHeight * 0.98f;
        }

        if (!_cards.LoadDeckSide(deckWidth, deckHeight, 0.01f))
        {
            Log2.LogStep("CardsLoadDeckSide() failed");
        }

        return true;
    }

    /// <summary>
    /// Loads faces for four suits and rank values 1 to 14, skipping AceHigh, using the current
    /// desktop shape. A running index counts every suit and rank pair as suit*14 + rank-1, so
    /// onlyDoThisCardNum 15 loads suit 1 with rank value 2, and -1 loads all. Returns false at the
    /// first failed face.
    /// </summary>
    public bool LoadCardFaces2(int onlyDoThisCardNum = -1)
    {
        if (DeviceDetector.IsHybridPhoneOrTablet())
        {
            Log2.LogStep("Should not be called.");
            return false;
        }

        if (_LinkedDecksOptions() == null)
        {
            return false;
        }

        int suitInt, rankInt;

        int indexForDebuggingOnly = 0;

        for (suitInt = 0; suitInt < 4; suitInt++) 
		{
            Cards.Suit suit = (Cards.Suit)suitInt;

            for (rankInt = 1; rankInt < 15; rankInt++) 
			{
                Cards.Rank rank = (Cards.Rank)rankInt;

                // When the chosen index lands on AceHigh, nothing is loaded and the method still
                // returns true.
                if (onlyDoThisCardNum < 0 || (indexForDebuggingOnly == onlyDoThisCardNum))
                {
                    if (rank != Cards.Rank.AceHigh)
                    {
                        if (!LoadCardFace(_LinkedDecksOptions().CardShapeToUseDesktop, suit, rank))
                        {
                            return false;
                        }
                    }
                }

                // Incremented even for skipped cards, so each index stays tied to one suit and
                // rank pair.
                indexForDebuggingOnly++;
            }
        }

        return true;
    }

	/// <summary>
	/// Builds a relative content path. The root is chosen by device (HD tablet first, then LQ
	/// tablet, else phone), then the folder name is appended. For example, Decks on an LQ tablet
	/// gives Content/Cards/Tablet/LQ/Decks/. An unknown enum value logs a note and returns just the
	/// root.
	/// </summary>
	public static string GetContentFolder(ContentFolder folder)
    {
        string folderName;

        switch (folder)
        {
        case ContentFolder.CardBacks:
            folderName = "CardBacks/";
            break;
        case ContentFolder.Decks:
            folderName = "Decks/";
            break;
        case ContentFolder.Misc:
            folderName = "Misc/";
            break;
		default:
			folderName = "";
			Log2.LogNoteH (null);
			break;
        }

		if (DeviceDetector.IsHybridTabletHDActive ()) {
			return TabletHdRoot + folderName;
		} 

		if (DeviceDetector.IsHybridTabletLQActive ()) {
			return TabletLqRoot + folderName;
		} 

		return PhoneContentRoot + folderName;
    }

    /// <summary>
    /// Returns the packaged card-back file for phone or tablet, and null on desktop. Out-of-range
    /// numbers are reset to 0 and written back through ref. File numbers start at 1, so back 3 on a
    /// phone gives Content/Cards/Phone/CardBacks/Back4.png.
    /// </summary>
    static public string GetCardBackPath(ref short back)
    {
        if (!DeviceDetector.IsHybridPhoneOrTablet())
        {
            Log2.LogNoteH (null);
            return null;
        }

        if (DeviceDetector.IsHybridTabletActive())
        {
            if (back < 0 || back >= TabletCardBackCount)
            {
                Log2.LogStep("Bad card back number (tablet): " + back.ToString());
                back = 0;
            }

            string suffix;

            if (DeviceDetector.IsHybridTabletHDActive())
            {
                suffix = TabletHdBackSuffix;
            }
            else
            {
                suffix = TabletLqBackSuffix;
            }

            return GetContentFolder(ContentFolder.CardBacks) + TabletBackPrefix + (back + 1).ToString() + suffix + TabletBackExtension;
        }

        if (back < 0 || back >= PhoneCardBackCount)
        {
            Log2.LogStep("Bad card back number (phone): " + back.ToString());
            back = 0;
        }

        return GetContentFolder(ContentFolder.CardBacks) + PhoneBackPrefix + (back + 1).ToString() + PhoneBackExtension;
    }

    /// <summary>
    /// Answers the engine's path requests. Letter pictures resolve only when DeckGen elements are
    /// enabled; unlisted types return null.
    /// </summary>
    private string _GetPath(Cards.PathType type)
    {
        switch (type)
        {
        case Cards.PathType.DeckSideXfile:
            return DeckSideXFilePath;
        case Cards.PathType.LettersPics:
            if (!_useDeckGenElements)
            {
                return null;
            }
            return LettersFolder;
        case Cards.PathType.CardSpacePic:
            return DeckFolder;
        default:
            return null;
        }
    }

    /// <summary>
    /// Only the deck side type has a model file; every other type returns null.
    /// </summary>
    private string _GetXFile(Cards.XFileType type)
    {
        if (type == Cards.XFileType.DeckSide)
        {
            return DeckSideXFile;
        }

        return null;
    }

    /// <summary>
    /// Maps a texture kind to a file path or null. The program, cards and last arguments are not
    /// read; the loader's own _cards is used instead. On desktop, the card back and deck side come
    /// only from ba.tga and ds.tga in the engine's output path, when those files exist. The
    /// fallback back, shadow and outline are fixed asset paths, and phone and tablet use packaged
    /// content paths.
    /// </summary>
    public string GetTexturePath(DisplayProfile program, Cards cards, Cards.TextureFilenameType type, bool unused)
    {
        switch (type)
        {
        case Cards.TextureFilenameType.CardBack:
            {
                // On mobile this only logs, then carries on with the same output-path lookup.
                if (DeviceDetector.IsHybridPhoneOrTablet())
                {
                    Log2.LogStep("Mobile code not present.");
                }

                string overridePic = _cards.GetOutputPath();

                if (StringUtil.HasText(overridePic))
                {
                    overridePic += "/ba.tga";
                    
                    if (FileStore.FileExists(overridePic, false)) 
                    {
                        return overridePic;
                    }    
                }

                return null;
            }
        case Cards.TextureFilenameType.FallbackCardBack: 
            {
                // The mobile fallback is the first numbered back for the device's content root;
                // desktop uses the fixed blue back asset.
                if (DeviceDetector.IsHybridPhoneOrTablet())
                {
                    if (DeviceDetector.IsHybridTabletHDActive())
                    {
                        return GetContentFolder(ContentFolder.CardBacks) + TabletBackPrefix + "1" + TabletHdBackSuffix + TabletBackExtension;
                    } 

                    if (DeviceDetector.IsHybridTabletLQActive())
                    {
                        return GetContentFolder(ContentFolder.CardBacks) + TabletBackPrefix + "1" + TabletLqBackSuffix + TabletBackExtension;
                    }

                    return GetContentFolder(ContentFolder.CardBacks) + PhoneBackPrefix + "1" + PhoneBackExtension;
                }

                return FallbackCardBackPath;
            }
        case Cards.TextureFilenameType.CardShadow: 
            return CardShadowPath;
        case Cards.TextureFilenameType.CardOutline:
            return CardOutlinePath;
        case Cards.TextureFilenameType.DeckSide:
            {
                if (DeviceDetector.IsHybridPhoneOrTablet())   
                {
                    return DeckSideTexturePath;
                }

                string overridePic = _cards.GetOutputPath();

                if (StringUtil.HasText(overridePic))
                {
                    overridePic += "/ds.tga";
                    
                    if (FileStore.FileExists(overridePic, false)) 
                    {
                        return overridePic;
                    }
                }

                return null;
            }
        case Cards.TextureFilenameType.CardSpaces:
            {
                // Tablets use the png image and phones the tga; desktop gets null for card spaces.
                if (DeviceDetector.IsHybridPhoneOrTablet())
                {
                    if (DeviceDetector.IsHybridTabletActive())
                    {   
                        return GetContentFolder(ContentFolder.Misc) + CardSpacesPng;
                    }

                    return GetContentFolder(ContentFolder.Misc) + CardSpacesTga;
                }

                return null;
            }
        default:
            return null;
        }
    }

	/// <summary>
	/// Scale from raw card units to the base size used when loading single faces: 5.8 by 8.12
	/// becomes 0.029 by 0.0406.
	/// </summary>
	const float WidthsCoef = 0.005f;

    /// <summary>
    /// Thickness uses a different formula, 0.05 * 0.01 / CardTextureScale, which gives about
    /// 0.0382.
    /// </summary>
    public void GetBaseSize(out float width, out float height, out float thickness)
    {
		width = CardWidthBase * WidthsCoef;
		height = CardHeightBase * WidthsCoef;
		thickness = CardDepthBase * 0.01f / CardTextureScale;
    }

    /// <summary>
    /// Unscaled base dimensions, the same values ApplyLayout starts from.
    /// </summary>
    public void GetRawSize(out float cardWidth, out float cardHeight, out float cardThickness)
    {
		cardWidth = CardWidthBase;
		cardHeight = CardHeightBase;
		cardThickness = CardDepthBase;
    }

    public bool LoadCardBack2()
    {
        return _cards.LoadCardBackTexture();
    }

    /// <summary>
    /// Loads the engine's shadow texture and returns the engine's result.
    /// </summary>
    public bool LoadCardSides()
    {       
        return _cards.LoadShadowTexture();
    }

	/// <summary>
	/// Loads one face on desktop. It resets the mirrored cards to base size, stores set as the
	/// desktop card shape in the options, and asks the engine for the face with AceHigh mapped to
	/// AceLow. Fails on mobile or without options.
	/// </summary>
	public bool LoadCardFace(sbyte set, Cards.Suit suit, Cards.Rank rank) 
    {
        if (DeviceDetector.IsHybridPhoneOrTablet())
        {
            Log2.LogStep("Should not be called.");
            return false;
        }

        if (_LinkedDecksOptions() == null)
        {
            return false;
        }

        float x, y, z;

        GetBaseSize(out x, out y, out z);

        _cards.SetupMirroredCards(x, y, z, 1);
        _LinkedDecksOptions().CardShapeToUseDesktop = set;

        if (!_cards.LoadACardFace(suit, ConvertAceToLow(rank)))
        {
            return false;
        }

        return true;
    }

	/// <summary>
	/// Disposes the engine's resources and unloads the letters and outline textures; does nothing
	/// when there is no Cards object.
	/// </summary>
	public void ReleaseCards()
	{
		if (_cards != null) 
		{
			_cards.DisposeAll ();
			_cards.UnloadLettersTexture ();
			_cards.UnloadOutlineTexture ();
		}
	}

    /// <summary>
    /// Maps AceHigh to AceLow and returns every other rank unchanged; LoadCardFace applies it
    /// before asking the engine for a face.
    /// </summary>
    public static Cards.Rank ConvertAceToLow(Cards.Rank rank)
    {
        if (rank == Cards.Rank.AceHigh)
        {
            return Cards.Rank.AceLow;
        }
        else
        {
            return rank;
        }
    }

	/// <summary>
	/// Divisor for the base card thickness in GetBaseSize.
	/// </summary>
	private static readonly float CardTextureScale = 0.01309f;
	/// <summary>
	/// Desktop asset locations, built from DeviceDetector.AssetsFolder when the class is first
	/// used.
	/// </summary>
	public static readonly string DeckSettingsFolder = DeviceDetector.AssetsFolder + "/Cards/Deck Settings";
	public static readonly string ElementsFolder = DeviceDetector.AssetsFolder + "/Cards/Elements";
	/// <summary>
	/// InstallDeck copies its Settings.dat and element jpg files into a new deck folder.
	/// </summary>
	public static readonly string EmptyElementPath = DeviceDetector.AssetsFolder + "/Cards/Elements/Element Empty";
	public static readonly string CardBacksFolder = DeviceDetector.AssetsFolder + "/Cards/Card Backs";
	public static readonly string SpareFilePath = null;
	public static readonly string DeckSideXFilePath = null;
	public static readonly string LettersFolder = DeviceDetector.AssetsFolder + "/Cards/Letters";
	public static readonly string DeckFolder = DeviceDetector.AssetsFolder + "/Cards/Deck";
	public static readonly string CustomFolder = DeviceDetector.AssetsFolder + "/Cards/Custom";
	public static readonly string DeckSideXFile = DeviceDetector.AssetsFolder + "/Cards/Deck/DeckSide.x";
	public static readonly string FallbackCardBackPath = DeviceDetector.AssetsFolder + "/Cards/Card Backs/Back Blue.jpg";
	public static readonly string CardShadowPath = DeviceDetector.AssetsFolder + "/Cards/Card Shadow/CardShadow.tga";
	public static readonly string CardOutlinePath = DeviceDetector.AssetsFolder + "/Cards/Misc/CardOutline.png";
	/// <summary>
	/// Relative roots chosen by GetContentFolder for phone, HD tablet and LQ tablet builds.
	/// </summary>
	public static readonly string PhoneContentRoot = "Content/Cards/Phone/";
	public static readonly string TabletHdRoot = "Content/Cards/Tablet/HD/";
	public static readonly string TabletLqRoot = "Content/Cards/Tablet/LQ/";
	/// <summary>
	/// GetCardBackPath resets back numbers outside 0 to 11 to 0 using these counts.
	/// </summary>
	public static readonly int PhoneCardBackCount = 12;
	public static readonly string PhoneBackPrefix = "Back";
	public static readonly string PhoneBackExtension = ".png";
	public static readonly string CardSpacesTga = "CardSpaces.tga";
	public static readonly int TabletCardBackCount = 12;
	public static readonly string TabletBackPrefix = "Back";
	public static readonly string TabletBackExtension = ".png";
	public static readonly string TabletHdBackSuffix = "";
	public static readonly string TabletLqBackSuffix = "";
	public static readonly string CardSpacesPng = "CardSpaces.png";
	public static readonly string CardsFolder = DeviceDetector.AssetsFolder + "/Cards/";
	public static readonly string DeckSideTexturePath = CardsFolder + "Side1.jpg";
	public static readonly string CardSelectedPath = DeviceDetector.AssetsFolder + "/Cards/Misc/CardSelected.jpg";
	public static readonly string CardSelectedMobilePath = DeviceDetector.AssetsFolder + "/Cards/CardSelected_Mobile.tga";
	/// <summary>
	/// Raw card size in engine units. ApplyLayout multiplies it by CardScale and the layout
	/// factors; GetBaseSize multiplies it by WidthsCoef.
	/// </summary>
	public static readonly float CardWidthBase = 5.8f;
	public static readonly float CardHeightBase = 8.12f;
	public static readonly float CardDepthBase = 0.05f;

    DisplayProfile _program;
    LaunchManager _data;
    Cards _cards;
	DeckManager _decksControl;
    /// <summary>
    /// Set by Initialize and may stay null.
    /// </summary>
    StatusCallback _menuExit;
	/// <summary>
	/// When false, _GetPath gives no letters folder and SetupCards skips loading the letters
	/// texture.
	/// </summary>
	bool _useDeckGenElements;

	/// <summary>
	/// Results of the last ApplyLayout call; HalfWidth and HalfHeight are half of the final width
	/// and height.
	/// </summary>
	public float CardWidth;
    public float CardHeight;
    public float CardDepth;
	public Vector3 CardScale;
    public float HalfWidth;
    public float HalfHeight;
};




/// <summary>
/// Keeps deck and card-back choices in DecksOptions and turns them into engine calls. It selects
/// decks by name or index, creates and deletes user deck folders, and sets card-back elements. It
/// also asks the loader to regenerate and reload when the deck or quality changes.
/// </summary>
public class DeckManager
{
	public delegate bool ReadyCheck ();

	/// <summary>
	/// Card backs numbered below 22 are built in; 22 and up index UserCardBacksDesktop, which has
	/// 10 entries, so numbers 22 to 31 stay below MaxCardBacks.
	/// </summary>
	public const int MaxCardBacks = 32;
	public const int BuiltInCardBackCount = 22;
	public const int DefaultCardShape = 3;
	public const int UserCardBackSlots = 10;
	/// <summary>
	/// Fallback deck used whenever the current name is empty, unknown or fails to generate.
	/// </summary>
	public const string DefaultDeckName = "Belgian 1";

   // constructing --------

    public DeckManager(DisplayProfile program, LaunchManager data, Cards cards, CardDeckLoader deckGenControl, ReadyCheck readyCheck)
    {
        // Null arguments are only logged, but the loader is dereferenced at the end of the
        // constructor, so it must not be null.
        _program = program;

        Log2.LogCondition(_program != null, "");

        _data = data;

        Log2.LogCondition(_data != null, "");

        _cards = cards;

        Log2.LogCondition(_cards != null, "");

        _deckGenControl = deckGenControl;

        Log2.LogCondition(_deckGenControl != null, "");

        _readyCheck = readyCheck;

        // Fresh defaults; updateCards true pushes a null extra-location list to the engine.
        Options = new DecksOptions(cards, true);

        // Links the loader back to this manager, which its option-reading methods require.
        _deckGenControl.AttachDecks(this);
    }
    
    /// <summary>
    /// Builds default options tied to cards and pushes their locations to the engine, without
    /// needing a manager.
    /// </summary>
    public static DecksOptions CreateOptions(Cards cards)
    {
        return new DecksOptions(cards, true);
    }

    // settings and files

    public void Apply() => EnsureSettingsLoaded();

    /// <summary>
    /// Asks the engine to load the stored settings of the current deck; a failure is only logged.
    /// </summary>
    public void EnsureSettingsLoaded()
    {
        if (!_cards.LoadDeckSettings(Options.CurDeckNameDesktop))
        {
            Log2.LogStep("Could not load settings for deck " + Options.CurDeckNameDesktop);
        }
    }

    /// <summary>
    /// Returns whatever _cards.SaveDeck reports for the current deck name.
    /// </summary>
    public bool IsCurrentDeckValid()
    {
        return _cards.SaveDeck(Options.CurDeckNameDesktop);
    }

    /// <summary>
    /// Creates or fills a deck folder with empty template elements. With a name, the engine
    /// supplies the path: 0 if it has none, -1 if the folder exists, -2 if it cannot be created.
    /// Without a name, deckPath is used: -3 if empty, -4 if missing. Eight files are then copied;
    /// any failed copy returns 0 and leaves what was already created. 1 means success.
    /// </summary>
    public sbyte InstallDeck(string deckName, string deckPath)
    {
        if (deckName != null)
        {
            deckPath = _cards.GetDeckPath(deckName, true, true);

            if (deckPath == null)
            {
                return 0;
            }

            if (FileStore.DirectoryExists(deckPath, false))
            {
                return -1;
            }

            if (!FileStore.CreateDirectory(deckPath, true))
            {
                return -2;
            }
        }
        else
        {
            if (StringUtil.IsNullOrEmpty(deckPath))
            {
                return -3;
            }

            if (!FileStore.DirectoryExists(deckPath, false))
            {
                return -4;
            }
        }

        // Index 0 becomes Settings.dat; the other seven are jpg images, for example Kings.jpg.
        string[] elements = new string[] { "Settings", "Base", "Suits", "Ranks", "Aces", "Kings", "Queens", "Jacks" };

        for (int i = 0; i < elements.Length; i++)
        {
            string extension = "jpg";

            if (i == 0)
            {
                extension = "dat";
            }

            string source = CardDeckLoader.EmptyElementPath + "/" + elements[i] + "." + extension;
            string dest = deckPath + "/" + elements[i] + "." + extension;

            if (!FileStore.CopyFile(source, dest, true, false))
            {
                return 0;
            }
        }

        return 1;
    }

    public void SaveSettings()
    {
        _cards.SaveSettings();
    }

    /// <summary>
    /// A settings load failure is only logged; the result is that of loading the deck at the given
    /// quality.
    /// </summary>
    public bool TryLoadDeck(sbyte quality)
    {
        EnsureSettingsLoaded();

        if (!LoadCurrentDeck(quality))
        {
            return false;
        }

        return true;
    }

    public bool LoadCurrentDeck(sbyte quality)
    {
        return _cards.LoadDeck(Options.CurDeckNameDesktop, quality);
    }

    /// <summary>
    /// Returns what the engine's GetDeckName gives for the current desktop deck index.
    /// </summary>
    public string GetDeckPath()
    {
        return _cards.GetDeckName(GetDesktopDeckIndex(), null, false);
    }

    /// <summary>
    /// Deletes the current deck when it is a user deck: every file the archive reader lists is
    /// deleted, then the folder. Returns false when the deck is unknown, is not a user deck, or the
    /// reader cannot open or begin. Otherwise it returns true only if all deletes succeeded. The
    /// out path is set once the deck is found to be a user deck.
    /// </summary>
    public bool ValidateUserDeck(out string deckPath)
    {
        deckPath = null;

        SaveSettings();

        Cards.DeckInfo deck = _cards.GetDeckInfo(GetDesktopDeckIndex());

        if (deck == null)
        {
            return false;
        }

        if (!deck.IsUserDeck())
        {
            Log2.LogStep("Deck is not a user deck.");
            return false;
        }

        deckPath = deck.GetPath();

        ArchiveReader reader = new ArchiveReader();

        if (!reader.Open(deckPath, (ArchiveReader.DirectoryFilter)null, true))
        {
            return false;
        }

        if (!reader.Begin())
        {
            reader.Close();
            return false;
        }

        bool ok = true;
        string file = null;

        // Runs until Next returns no text; a failed delete is remembered but the loop continues.
        do
        {
            file = reader.Next();

            if (StringUtil.HasText(file) && !FileStore.DeleteFile(deckPath + "/" + file, true))
            {
                ok = false;
            }
        }
        while (StringUtil.HasText(file));

        reader.End();
        reader.Close();

        if (!FileStore.DeleteDirectory(deckPath))
        {
            ok = false;
        }

        IsCardsInitialized();

        // Settings are saved again, and if the current name no longer exists among the engine's
        // decks, it falls back to the default.
        SaveSettings();

        if (_cards != null && !_cards.DeckExists(Options.CurDeckNameDesktop, true))
        {
            Options.CurDeckNameDesktop = DefaultDeckName;
        }

        return ok;
    }

    public bool IsCardsInitialized()
    {
        return _cards.IsInitialized();
    }

    // found and current decks

    public short? FindDeckIndex(string deckName)
    {
        // Linear search returning the first deck whose name matches; null for an empty name or
        // when nothing matches.
        if (StringUtil.IsNullOrEmpty(deckName)) 
        {
            Log2.LogNoteD(null);
            return null;
        }

        for (short check = 0; check < _cards.GetDeckCount(); check++)
        {
            if (StringUtil.AreEqual(deckName, _cards.Decks[check].Name))
            {
                return check;
            }
        }
        
		Log2.LogStep("Deck '" + deckName + "' not found.");

        return null;
    }
    
    /// <summary>
    /// Resolves the current deck name to an index. An unknown name is replaced by the default in
    /// the options, and 0 is returned if even the default is missing.
    /// </summary>
    public short GetCurrentDeckIndex()
    {
        short? curDeck = FindDeckIndex(Options.CurDeckNameDesktop);
        
        if (!curDeck.HasValue)
        {
            Options.CurDeckNameDesktop = DefaultDeckName;
            
            curDeck = FindDeckIndex(Options.CurDeckNameDesktop);

            if (!curDeck.HasValue)
            {
				Log2.LogStep("Could not get default deck 'Belgian 1'.");
                return 0;
            }
        }

        return curDeck.Value;
    }
    
    /// <summary>
    /// Out-of-range indexes are ignored with a note; otherwise that deck's name becomes the current
    /// one.
    /// </summary>
    public void SetCurrentDeckIndex(int index)
    {
        if (index < 0 || index >= _cards.GetDeckCount())
        {
            Log2.LogNoteD(null);
            return;
        }

        Options.CurDeckNameDesktop = _cards.Decks[index].Name;
    }
    
    /// <summary>
    /// Returns the card shadow asset path.
    /// </summary>
    public string GetDeckBasePath()
    {
        return CardDeckLoader.CardShadowPath;
    }

    /// <summary>
    /// Desktop only. When the engine is loaded and idle and the current deck is not temporary, it
    /// selects deck 0 and applies it with reason 1, which forces a reload. It then regenerates and
    /// returns true only when GenerateDeck gives a positive result.
    /// </summary>
    public bool RefreshDeckIfNeeded()
    {
        bool updated = false;

        if (DeviceDetector.IsHybridDesktopOrOff())
        {
            if (_cards.IsLoaded() && !_cards.IsBusy())
            {
                Cards.DeckInfo deck = _cards.GetDeckInfo(GetCurrentDeckIndex());

                if (deck != null && !deck.IsTemporary())
                {
                    SetCurrentDeckIndex(0);
                    ApplyDeck(1, false, Options.LastLoadedTexQualityDesktop, null);
                }
            }

            if (_deckGenControl.GenerateDeck(false, 0, true) > 0)
            {
                updated = true;
            }
        }

        return updated;
    }

    /// <summary>
    /// Reloads the deck on desktop when reason is positive, or when the current name or texture
    /// quality differs from what was last loaded; the last-loaded values are updated first. Reasons
    /// 2 and 1 pick the card-back and new-deck messages, any other reason a general wait message.
    /// An English fallback is used when the key is missing.
    /// </summary>
    public void ApplyDeck(sbyte reason, bool showMessage, sbyte texQuality, WindowManager windowManager)
    {
		if (DeviceDetector.IsHybridPhoneOrTablet())
		{
			return;
		}

		bool messageShown = false;

		if (reason > 0 || !StringUtil.AreEqual(Options.CurDeckNameDesktop, Options.LastLoadedDeckNameDesktop) || texQuality != Options.LastLoadedTexQualityDesktop)
		{
			Options.LastLoadedDeckNameDesktop = Options.CurDeckNameDesktop;
			Options.LastLoadedTexQualityDesktop = texQuality;

			// The message is shown only when a window is open and not already showing one; a frame
			// is drawn so it is on screen before the work below runs.
			if (showMessage && windowManager != null && windowManager.IsOpen() && !windowManager.IsShowingMessage())
			{
				string message = null;

				if (reason == 2)
				{
					message = Localization.Find("Decks_ChangingCardBack")?.Text;
				}
				else if (reason == 1)
				{
					message = Localization.Find("Decks_ApplyingNewDeck")?.Text;
				}
				else
				{
					message = Localization.Find("Decks_PleaseWait")?.Text;
				}

				if (message == null)
				{
					message = "Please Wait...";
				}

				windowManager.ShowMessage(null, message);

				messageShown = true;

				_program.DrawFrame();
			}

			// Regeneration, faces, back and sides are reloaded in this order; faces only when the
			// desktop check passes.
			_deckGenControl.GenerateDeck(false, 0, true);

			if (DeviceDetector.IsHybridDesktopOrOff())
			{
				_deckGenControl.LoadCardFaces2(-1);
			}

			_deckGenControl.LoadCardBack2();
			_deckGenControl.LoadCardSides();

			// The deck side model gets the ds.tga path from GetTexturePath, which is null when no
			// such file exists.
			if (_cards.GetDeckSideModel() != null)
			{
				_cards.GetDeckSideModel().SetTexture(0, _deckGenControl.GetTexturePath(_program, _cards, Cards.TextureFilenameType.DeckSide, false), false, App.Widgets.Texture.RenderPass.Normal, true);
			}

			// Hidden only when this call showed it, so a message shown by someone else is left in
			// place.
			if (showMessage && windowManager != null && windowManager.IsOpen() && messageShown)
			{
				windowManager.HideMessage();
			}
		}
    }

    /// <summary>
    /// Fills engine element slots from CurBackDesktop: slot 8 gets the back image, slot
    /// UserCardBackSlots (10) the matching side, and slot 9 the overlay unless noOverlay clears it.
    /// Built-in backs come from the full or reduced tables depending on LetterCardsOnly. Backs from
    /// 22 up use the user file at back-22 with side entry 2, so back 24 uses
    /// UserCardBacksDesktop[2].
    /// </summary>
    public void ApplyCardBacks(bool noOverlay)
    {
        if (DeviceDetector.IsHybridPhoneOrTablet())
        {
			Log2.LogStep("Should not be called.");
            return;
        }

        int back = Options.CurBackDesktop;

        // Negative numbers, and in reduced mode numbers 3 to 21, reset to back 0 and are stored;
        // 22 and above are left for user backs.
        if (back < 0 || (back >= GetCardBackCount() && back < BuiltInCardBackCount))
        {
            Log2.LogStep("Bad cur back desktop " + back.ToString() + ".");
            Options.CurBackDesktop = 0;
            back = Options.CurBackDesktop;
        }

        if (back < GetCardBackCount())
        {
            if (_cards.LetterCardsOnly())
            {
                _cards.SetElementFromSpec(8, CardDeckLoader.CardBacksFolder, ReducedCardBacks[back]);
                _cards.SetElementFromSpec(UserCardBackSlots, CardDeckLoader.CardBacksFolder, ReducedCardSides[back]);
            }
            else
            {
                _cards.SetElementFromSpec(8, CardDeckLoader.CardBacksFolder, DesktopCardBacks[back]);
                _cards.SetElementFromSpec(UserCardBackSlots, CardDeckLoader.CardBacksFolder, DesktopCardSides[back]);
            }
        }
        else if (back >= BuiltInCardBackCount)
        {
            _cards.SetElementFile(8, Options.UserCardBacksDesktop[back - BuiltInCardBackCount]);

            if (_cards.LetterCardsOnly())
            {
                _cards.SetElementFromSpec(UserCardBackSlots, CardDeckLoader.CardBacksFolder, ReducedCardSides[2]);
            }
            else
            {
                _cards.SetElementFromSpec(UserCardBackSlots, CardDeckLoader.CardBacksFolder, DesktopCardSides[2]);
            }
        }

        if (noOverlay)
        {
            _cards.SetElementFromSpec(9, null, null);
            return;
        }

        _cards.SetElementPath(9, CardDeckLoader.CardBacksFolder, "Back Overlay", "tga");
    }

    /// <summary>
    /// Three backs when the engine uses letter cards only, matching the reduced tables; otherwise
    /// the 22 built-in backs.
    /// </summary>
    public short GetCardBackCount()
    {
        if (_cards.LetterCardsOnly())
        {
            return 3;
        }

        return BuiltInCardBackCount;
    }

    /// <summary>
    /// Off desktop this only logs, then returns the current deck index anyway.
    /// </summary>
    public short GetDesktopDeckIndex()
    {
        if (!DeviceDetector.IsHybridDesktopOrOff())
        {
            Log2.LogStep("Not Desktop.");
        }

        return GetCurrentDeckIndex();
    }

    /// <summary>
    /// Serializable deck settings. Each ProtoMember number is that field's tag in the stored data,
    /// so existing tags must not change or be reused. The linked Cards object is not serialized and
    /// is used only to push extra deck locations.
    /// </summary>
    [ProtoBuf.ProtoContract]
    [System.Reflection.Obfuscation(ApplyToMembers = false)]
    public class DecksOptions
    {
        private Cards _cards;

        [ProtoBuf.ProtoMember(1)]
        [System.Reflection.Obfuscation]
        public string CurDeckNameDesktop;

        [ProtoBuf.ProtoMember(2)]
        [System.Reflection.Obfuscation]
        public short CurBackDesktop;

        [ProtoBuf.ProtoMember(3)]
        [System.Reflection.Obfuscation]
        public string[] UserCardBacksDesktop;

        [ProtoBuf.ProtoMember(4)]
        [System.Reflection.Obfuscation]
        public string LastLoadedDeckNameDesktop;

        [ProtoBuf.ProtoMember(5)]
        [System.Reflection.Obfuscation]
        public sbyte LastLoadedTexQualityDesktop;

        [ProtoBuf.ProtoMember(6)]
        [System.Reflection.Obfuscation]
        public sbyte CardShapeToUseDesktop;

        [ProtoBuf.ProtoMember(7)]
        [System.Reflection.Obfuscation]
        public sbyte CurrentCardShape;

        [ProtoBuf.ProtoMember(8)]
        [System.Reflection.Obfuscation]
        public sbyte DeckGenControlCurrentEditSet;

        [ProtoBuf.ProtoMember(30)]
        [System.Reflection.Obfuscation]
        public bool LockFourCols;

        [ProtoBuf.ProtoMember(31)]
        [System.Reflection.Obfuscation]
        public sbyte DeckControlMenuCurrentSet;

        [ProtoBuf.ProtoMember(32)]
        [System.Reflection.Obfuscation]
        public string DeckControImageSearchPath;

        [ProtoBuf.ProtoMember(40)]
        [System.Reflection.Obfuscation]
        public string PublishName;

        [ProtoBuf.ProtoMember(41)]
        [System.Reflection.Obfuscation]
        public string PublishCountryCode;

        [ProtoBuf.ProtoMember(42)]
        [System.Reflection.Obfuscation]
        public sbyte PrintCardsImagesSize;

        [ProtoBuf.ProtoMember(43)]
        [System.Reflection.Obfuscation]
        public sbyte PrintCardsCardsShape;

        [ProtoBuf.ProtoMember(44)]
        [System.Reflection.Obfuscation]
        public bool PrintCardsBlurCards;

        [ProtoBuf.ProtoMember(45)]
        [System.Reflection.Obfuscation]
        public string[] ExtraUserDeckLocations;

        /// <summary>
        /// Defaults with no Cards link; nothing is pushed to an engine.
        /// </summary>
        public DecksOptions()
        {
            _Init(null, false);
        }

        public DecksOptions(Cards cards, bool updateCards)
        {
            _Init(cards, updateCards);
        }

        /// <summary>
        /// UserCardBacksDesktop gets UserCardBackSlots empty entries. Last loaded quality starts at
        /// -1, so the first ApplyDeck with any quality of 0 or more reloads.
        /// </summary>
        private void _Init(Cards cards, bool updateCards)
        {
            _cards = cards;
            UserCardBacksDesktop = new string[UserCardBackSlots];
            CurDeckNameDesktop = DefaultDeckName;
            CurBackDesktop = 0;
            LastLoadedDeckNameDesktop = null;
            LastLoadedTexQualityDesktop = -1;
            CurrentCardShape = DefaultCardShape;
            CardShapeToUseDesktop = DefaultCardShape;

            SetExtraDeckLocations(null, updateCards);
        }

        /// <summary>
        /// A null source leaves every field at its type default, including a null
        /// UserCardBacksDesktop and no Cards link.
        /// </summary>
        public DecksOptions(in DecksOptions o, bool updateCards)
        {
            if (o == null)
            {
                return;
            }

            CopyFrom(in o, updateCards);
        }

        /// <summary>
        /// Member-wise copy, then the ten user back slots are copied one by one; both arrays must
        /// hold at least UserCardBackSlots entries. The extra locations are rebuilt as a new array
        /// and pushed to the engine when asked.
        /// </summary>
        public void CopyFrom(in DecksOptions o, bool updateCards)
        {
            DataHelpers.CopyMembers<DecksOptions>(this, o);

            for (int i = 0; i < UserCardBackSlots; i++)
            {
                UserCardBacksDesktop[i] = o.UserCardBacksDesktop[i];
            }

            SetExtraDeckLocations(o.ExtraUserDeckLocations, updateCards);
        }

        /// <summary>
        /// Stores a copy of locations (null stays null). When updateCards is set and a Cards object
        /// is linked, the stored array goes to the engine; with updateCards but no link, it only
        /// logs.
        /// </summary>
        public void SetExtraDeckLocations(string[] locations, bool updateCards)
        {
            if (locations != null)
            {
                ExtraUserDeckLocations = new string[locations.Length];

                for (int i = 0; i < locations.Length; i++)
                {
                    ExtraUserDeckLocations[i] = locations[i];
                }
            }
            else
            {
                ExtraUserDeckLocations = null;
            }

            if (_cards != null && updateCards)
            {
                _cards.SetUserDeckLocations(ExtraUserDeckLocations);
                return;
            }

            if (updateCards)
            {
                Log2.LogStep("No cards class set to update.");
            }
        }
    }

    // data ----

    public DecksOptions Options;
    /// <summary>
    /// auG returns the same Options instance.
    /// </summary>
    public DecksOptions auG => Options;

    DisplayProfile _program;
    LaunchManager _data;
    Cards _cards;
    CardDeckLoader _deckGenControl;
    ReadyCheck _readyCheck;

	/// <summary>
	/// Built-in desktop backs for indexes 0 to 21, read by ApplyCardBacks. DesktopCardSides holds
	/// the side image for the same index, so both tables need 22 matching entries.
	/// </summary>
	internal readonly Cards.ElementSpec[] DesktopCardBacks = new Cards.ElementSpec[]
	{
		new Cards.ElementSpec("Back Indo Black", "tga"),
		new Cards.ElementSpec("Back Indo Red", "jpg"),
		new Cards.ElementSpec("Back Red 1", "tga"),
		new Cards.ElementSpec("Back Red 5", "tga"),
		new Cards.ElementSpec("Back Dondorf", "tga"),
		new Cards.ElementSpec("Back Polish", "tga"),
		new Cards.ElementSpec("Back Shakespeare", "tga"),
		new Cards.ElementSpec("Back Blue", "jpg"),
		new Cards.ElementSpec("Back Hedgehog", "jpg"),
		new Cards.ElementSpec("Back Skeleton", "jpg"),
		new Cards.ElementSpec("Back Bananas", "jpg"),
		new Cards.ElementSpec("Back Gold Petals", "jpg"),
		new Cards.ElementSpec("Back Harley", "jpg"),
		new Cards.ElementSpec("Back Space", "jpg"),
		new Cards.ElementSpec("Back Classic", "jpg"),
		new Cards.ElementSpec("Back Telrilia", "jpg"),
		new Cards.ElementSpec("Back Flowers", "jpg"),
		new Cards.ElementSpec("Back White Flowers", "jpg"),
		new Cards.ElementSpec("Back Red Squares", "jpg"),
		new Cards.ElementSpec("Back Blue Squares", "jpg"),
		new Cards.ElementSpec("Back Red Wine", "jpg"),
		new Cards.ElementSpec("Back Celtic", "jpg")
	};

	internal readonly Cards.ElementSpec[] DesktopCardSides = new Cards.ElementSpec[]
	{
		new Cards.ElementSpec("Side Dark Gray", "jpg"),
		new Cards.ElementSpec("Side Dark Red", "jpg"),
		new Cards.ElementSpec("Side Dark Gray 2", "jpg"),
		new Cards.ElementSpec("Side Dark Gray", "jpg"),
		new Cards.ElementSpec("Side Dark Gray", "jpg"),
		new Cards.ElementSpec("Side Dark Gray", "jpg"),
		new Cards.ElementSpec("Side Dark Blue 2", "jpg"),
		new Cards.ElementSpec("Side Dark Blue 2", "jpg"),
		new Cards.ElementSpec("Side Dark Gray", "jpg"),
		new Cards.ElementSpec("Side Dark Gray", "jpg"),
		new Cards.ElementSpec("Side Dark Gray", "jpg"),
		new Cards.ElementSpec("Side Dark Gray", "jpg"),
		new Cards.ElementSpec("Side Dark Gray", "jpg"),
		new Cards.ElementSpec("Side Dark Red", "jpg"),
		new Cards.ElementSpec("Side Dark Gray", "jpg"),
		new Cards.ElementSpec("Side Dark Gray", "jpg"),
		new Cards.ElementSpec("Side Dark Gray 2", "jpg"),
		new Cards.ElementSpec("Side Dark Gray", "jpg"),
		new Cards.ElementSpec("Side Dark Red", "jpg"),
		new Cards.ElementSpec("Side Dark Blue 2", "jpg"),
		new Cards.ElementSpec("Side Dark Red", "jpg"),
		new Cards.ElementSpec("Side Dark Gray", "jpg")
	};

	/// <summary>
	/// Reduced tables for letter-cards-only mode, indexed 0 to 2 the same way; side entry 2 of the
	/// active table is also used for every user back.
	/// </summary>
	internal readonly Cards.ElementSpec[] ReducedCardBacks = new Cards.ElementSpec[]
	{
		new Cards.ElementSpec("Back Indo Black", "tga"),
		new Cards.ElementSpec("Back Dondorf", "tga"),
		new Cards.ElementSpec("Back Blue", "jpg")
	};

	internal readonly Cards.ElementSpec[] ReducedCardSides = new Cards.ElementSpec[]
	{
		new Cards.ElementSpec("Side Dark Gray", "jpg"),
		new Cards.ElementSpec("Side Dark Gray", "jpg"),
		new Cards.ElementSpec("Side Dark Blue 2", "jpg")
	};
};

}
