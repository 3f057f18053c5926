/*
 * Turns deck-style choices into render settings, saves them to a per-deck settings file, copies
 * back and side images between generated deck folders, and finds the image files behind each card
 * layer. Eleven element slots hold one file name each: slots 0–7 are the face layers Shape, Base,
 * Suits, Ranks, Aces, Kings, Queens and Jacks, and slots 8–10 are Back, Back Overlay and Side. The
 * setters fill a slot, and CheckElement or FindElementFile then probe the disk for that name with
 * a list of image extensions. Variant titles come from six groups in SuitDefinitions, each read by
 * group and index through GetVariantName. Generation state is cleared by ResetState, filled by
 * SetTextureSize, SetOutputPath and SetBaseIndex, and read by NeedsRegenerate and
 * VerifyAndCleanup.
 */
using System;
using System.IO;
using Utilities;
using App.Core;
using App.Widgets;
using Engine;


namespace CardsCore 
{
	public partial class Cards
	{
        /// <summary>
        /// Copies the deck's settings into RenderSettings, then adjusts font index, weight, suit
        /// scales and shadow size for the aces style. When RightY is 0, the aces variant chosen by
        /// MarginY picks one of the fixed presets below. A name not in the list keeps the copied
        /// values with FontIndex 0 and a zero shadow. When RightY is 1, FontIndex becomes 1; any
        /// other value gives 4.
        /// </summary>
        public void ApplyDeckPreset()
        {
            // The base values are set first, so a preset that changes only some fields, or an
            // unmatched name, keeps the deck's own values for the rest. For example, "Celtic"
            // leaves HeartsScale at Top and ClubsScale at Left.
            RenderSettings.FontIndex = 0;
            RenderSettings.Weight = DeckSettingsData.Depth;
            RenderSettings.HeartsScale = DeckSettingsData.Top;
            RenderSettings.SpadesScale = DeckSettingsData.Bottom;
            RenderSettings.DiamondsScale = DeckSettingsData.Right;
            RenderSettings.ClubsScale = DeckSettingsData.Left;
            RenderSettings.ShadowSize.Set(0f, 0f);
            if (DeckSettingsData.RightY == 0)
            {
                string elementNameDummy;
                // An out-of-range MarginY gives "???", which matches no preset, so the base values
                // above stay. The element path returned through the out parameter is not needed
                // here.
                string acesName = GetAcesName((int)DeckSettingsData.MarginY, out elementNameDummy);
                // Each branch returns as soon as it has set its fields, so the first matching name
                // decides the result and no later branch runs.
                if (StringUtil.SameText(acesName, "Use Suits"))
                {
                    RenderSettings.FontIndex = 0;
                    RenderSettings.Weight = 1;
                    return;
                }
                if (StringUtil.SameText(acesName, "Cassandre"))
                {
                    RenderSettings.FontIndex = 4;
                    RenderSettings.Weight = 2;
                    // DiamondsScale is not set in this preset, so it keeps the Right value copied
                    // above.
                    RenderSettings.HeartsScale = -0.09f;
                    RenderSettings.SpadesScale = 0.06f;
                    RenderSettings.ClubsScale = 0.06f;
                    RenderSettings.ShadowSize.Set(0.9224694f, 0.7179867f);
                    return;
                }
                if (StringUtil.SameText(acesName, "Celtic"))
                {
                    RenderSettings.FontIndex = 1;
                    RenderSettings.Weight = 0;
                    RenderSettings.ShadowSize.Set(1.098648f, 0.9549324f);
                    return;
                }
                if (StringUtil.SameText(acesName, "Dondorf 2"))
                {
                    RenderSettings.FontIndex = 4;
                    RenderSettings.Weight = 2;
                    RenderSettings.HeartsScale = 0f;
                    // The other three suits copy HeartsScale after it is set, so all four scales
                    // end up at 0. The German preset uses the same pattern with -0.15.
                    RenderSettings.SpadesScale = RenderSettings.HeartsScale;
                    RenderSettings.DiamondsScale = RenderSettings.HeartsScale;
                    RenderSettings.ClubsScale = RenderSettings.HeartsScale;
                    RenderSettings.ShadowSize.Set(1.03746f, 0.81500405f);
                    return;
                }
                if (StringUtil.SameText(acesName, "French Wine"))
                {
                    RenderSettings.FontIndex = 4;
                    RenderSettings.Weight = 0;
                    RenderSettings.ShadowSize.Set(1.1948589f, 1.0385579f);
                    return;
                }
                if (StringUtil.SameText(acesName, "German"))
                {
                    RenderSettings.FontIndex = 4;
                    RenderSettings.Weight = 2;
                    RenderSettings.HeartsScale = -0.15f;
                    RenderSettings.SpadesScale = RenderSettings.HeartsScale;
                    RenderSettings.DiamondsScale = RenderSettings.HeartsScale;
                    RenderSettings.ClubsScale = RenderSettings.HeartsScale;
                    RenderSettings.ShadowSize.Set(1.0841532f, 1.0574629f);
                    return;
                }
                if (StringUtil.SameText(acesName, "Indonesian 1"))
                {
                    RenderSettings.FontIndex = 1;
                    RenderSettings.Weight = 0;
                    RenderSettings.ShadowSize.Set(1.1217494f, 1.036643f);
                    return;
                }
                if (StringUtil.SameText(acesName, "Indonesian 2"))
                {
                    RenderSettings.FontIndex = 4;
                    RenderSettings.Weight = 0;
                    RenderSettings.ShadowSize.Set(1.0926118f, 0.92819977f);
                    return;
                }
                if (StringUtil.SameText(acesName, "Polish"))
                {
                    RenderSettings.FontIndex = 4;
                    RenderSettings.Weight = 0;
                    RenderSettings.ShadowSize.Set(0.987513f, 1.024974f);
                    return;
                }
                if (StringUtil.SameText(acesName, "Traditional"))
                {
                    RenderSettings.FontIndex = 1;
                    RenderSettings.Weight = 0;
                    RenderSettings.ShadowSize.Set(1f, 1f);
                    return;
                }
            }
            else
            {
                // With a non-zero RightY no name is looked up. Only FontIndex changes here, so the
                // weight, the copied scales and the zero shadow set above remain.
                if (DeckSettingsData.RightY == 1)
                {
                    RenderSettings.FontIndex = 1;
                    return;
                }
                RenderSettings.FontIndex = 4;
            }
        }

        /// <summary>
        /// Writes the current render and deck settings to the named deck's settings file. Returns
        /// false on a hybrid phone or tablet, when the deck paths are not set up, when no deck has
        /// this name, or when the deck gives no settings path. Otherwise returns what
        /// WriteSettingsFile reports.
        /// </summary>
        public bool SaveDeck(string deckname)
        {
            if (DeviceDetector.IsHybridPhoneOrTablet())
            {
                Log2.LogStep("Should not be called.");
                return false;
            }
            if (!PathsSetUp)
            {
                Log2.LogStep("Decks paths not setup");
                return false;
            }
            DeckInfo deckObj = GetDeck(deckname);
            if (deckObj == null)
            {
                Log2.LogStep("Invalid deck name: " + deckname);
                return false;
            }
            // The path is built from DecksPath. A null result ends the save without logging.
            string file2 = deckObj.GetSettingsPath(DecksPath, false);
            if (file2 == null)
            {
                return false;
            }
            return WriteSettingsFile(file2);
        }

        /// <summary>
        /// Writes one "KEY: value" line per setting. Most floats use "F5", five decimal places, so
        /// 0.5 becomes "0.50000". Colours are written as three such values, R, G and Blue,
        /// separated by spaces. Booleans are written as 1 or 0. Returns false only if the file
        /// cannot be created or prepared.
        /// </summary>
        private bool WriteSettingsFile(string fileName)
        {
            FileStore file = new FileStore();
            // If Create fails, the method returns before End is called. From here on, every exit
            // calls End.
            if (!file.Create(fileName, false))
            {
                Log2.LogStep("Could not create file: " + fileName);
                return false;
            }
            if (!file.PrepareForWrite())
            {
                Log2.LogStep("Could not prepare file for writing: " + fileName);
                file.End();
                return false;
            }
            file.WriteLine("MCG_FADE_LEVEL: " + RenderSettings.BorderWidth.ToString("F5"));
            file.WriteLine("MCG_USE_BASE_COL: " + (RenderSettings.ShowBorder ? 1 : 0));
            file.WriteLine("MCG_BASE_COL: " + RenderSettings.BaseColour.R.ToString("F5") + " " + RenderSettings.BaseColour.G.ToString("F5") + " " + RenderSettings.BaseColour.Blue.ToString("F5"));
            file.WriteLine("MCG_COURT_CARDS_MIRRORED: " + RenderSettings.RankAlign.ToString());
            file.WriteLine("MCG_COURT_CARDS_WIDTH: " + RenderSettings.PaddingRect.W.ToString("F5"));
            file.WriteLine("MCG_COURT_CARDS_HEIGHT: " + RenderSettings.PaddingRect.H.ToString("F5"));
            file.WriteLine("MCG_COURT_CARDS_X: " + RenderSettings.PaddingRect.X.ToString("F5"));
            file.WriteLine("MCG_COURT_CARDS_Y: " + RenderSettings.PaddingRect.Y.ToString("F5"));
            file.WriteLine("MCG_COURT_CARDS_ALPHA: " + RenderSettings.TextScale.ToString("F5"));
            file.WriteLine("MCG_COURT_CARDS_TRANS: " + RenderSettings.SuitAlign.ToString());
            file.WriteLine("MCG_ADD_PIPS_TO_COURT_CARDS: " + RenderSettings.IconAlign.ToString());
            file.WriteLine("MCG_COURT_PIPS_X: " + RenderSettings.IconRect.X.ToString("F5"));
            file.WriteLine("MCG_COURT_PIPS_Y: " + RenderSettings.IconRect.Y.ToString("F5"));
            file.WriteLine("MCG_COURT_PIPS_W: " + RenderSettings.IconRect.W.ToString("F5"));
            file.WriteLine("MCG_COURT_PIPS_H: " + RenderSettings.IconRect.H.ToString("F5"));
            file.WriteLine("MCG_NUM_ACES_PICS: " + RenderSettings.FontIndex.ToString());
            file.WriteLine("MCG_ADD_ACES_CENTER_PIP: " + RenderSettings.Weight.ToString());
            file.WriteLine("MCG_HEARTS_COL: " + RenderSettings.HeartsColour.R.ToString("F5") + " " + RenderSettings.HeartsColour.G.ToString("F5") + " " + RenderSettings.HeartsColour.Blue.ToString("F5"));
            file.WriteLine("MCG_SPADES_COL: " + RenderSettings.DiamondsColour.R.ToString("F5") + " " + RenderSettings.DiamondsColour.G.ToString("F5") + " " + RenderSettings.DiamondsColour.Blue.ToString("F5"));
            file.WriteLine("MCG_DIAMONDS_COL: " + RenderSettings.ClubsColour.R.ToString("F5") + " " + RenderSettings.ClubsColour.G.ToString("F5") + " " + RenderSettings.ClubsColour.Blue.ToString("F5"));
            file.WriteLine("MCG_CLUBS_COL: " + RenderSettings.SpadesColour.R.ToString("F5") + " " + RenderSettings.SpadesColour.G.ToString("F5") + " " + RenderSettings.SpadesColour.Blue.ToString("F5"));
            file.WriteLine("MCG_SUITS_TRANS: " + RenderSettings.TextAlign.ToString());
            file.WriteLine("MCG_SUITS_NO_COLOURS: " + (RenderSettings.IsHighlighted ? 1 : 0));
            // From here the rank, main-pip and side-pip values use plain ToString rather than
            // "F5", so their digits follow the default formatting.
            file.WriteLine("MCG_RANKS_ON: " + RenderSettings.LayerOrder.ToString());
            file.WriteLine("MCG_RANK_X: " + RenderSettings.MarginRect.X.ToString());
            file.WriteLine("MCG_RANK_Y: " + RenderSettings.MarginRect.Y.ToString());
            file.WriteLine("MCG_RANK_W: " + RenderSettings.MarginRect.W.ToString());
            file.WriteLine("MCG_RANK_H: " + RenderSettings.MarginRect.H.ToString());
            file.WriteLine("MCG_RANK_TRANS: " + RenderSettings.Shade.ToString());
            file.WriteLine("MCG_RANK_ALPHA: " + RenderSettings.Rotation.ToString());
            // The cast writes EdgeMode's numeric value, not its enum name.
            file.WriteLine("MCG_MAIN_PIPS_ON: " + (sbyte)RenderSettings.EdgeMode);
            file.WriteLine("MCG_MAIN_PIP_W: " + RenderSettings.InnerSize.W.ToString());
            file.WriteLine("MCG_MAIN_PIP_H: " + RenderSettings.InnerSize.H.ToString());
            file.WriteLine("MCG_MAIN_PIPS_W: " + RenderSettings.InnerRect.W.ToString());
            file.WriteLine("MCG_MAIN_PIPS_H: " + RenderSettings.InnerRect.H.ToString());
            file.WriteLine("MCG_MAIN_PIPS_X: " + RenderSettings.InnerRect.X.ToString());
            file.WriteLine("MCG_MAIN_PIPS_Y: " + RenderSettings.InnerRect.Y.ToString());
            file.WriteLine("MCG_SIDE_PIPS_ON: " + RenderSettings.Layer.ToString());
            file.WriteLine("MCG_SIDE_PIPS_X: " + RenderSettings.OuterRect.X.ToString());
            file.WriteLine("MCG_SIDE_PIPS_Y: " + RenderSettings.OuterRect.Y.ToString());
            file.WriteLine("MCG_SIDE_PIPS_W: " + RenderSettings.OuterRect.W.ToString());
            file.WriteLine("MCG_SIDE_PIPS_H: " + RenderSettings.OuterRect.H.ToString());
            // The DG_ lines store the deck's raw selection values. The DG_DEFAULT_*_STR lines
            // below store the variant title resolved from each index, or "???" when the index is
            // out of range.
            file.WriteLine("DG_BASE_TYPE: " + DeckSettingsData.LeftX.ToString());
            file.WriteLine("DG_SUITS_TYPE: " + DeckSettingsData.LeftY.ToString());
            file.WriteLine("DG_RANKS_TYPE: " + DeckSettingsData.RightX.ToString());
            file.WriteLine("DG_ACES_TYPE: " + DeckSettingsData.RightY.ToString());
            file.WriteLine("DG_KINGS_TYPE: " + DeckSettingsData.Width.ToString());
            file.WriteLine("DG_QUEENS_TYPE: " + DeckSettingsData.Height.ToString());
            file.WriteLine("DG_JACKS_TYPE: " + DeckSettingsData.PaddingX.ToString());
            // One out variable receives the element path from every name lookup below. Its value
            // is never read.
            string elementNameDummy;
            file.WriteLine("DG_DEFAULT_SHAPE_STR: " + GetShapeName((int)DeckSettingsData.PaddingY, out elementNameDummy));
            file.WriteLine("DG_DEFAULT_BASE_STR: " + GetBaseName((int)DeckSettingsData.OffsetX, out elementNameDummy));
            file.WriteLine("DG_DEFAULT_SUITS_STR: " + GetSuitsName((int)DeckSettingsData.OffsetY, out elementNameDummy));
            file.WriteLine("DG_DEFAULT_RANKS_STR: " + GetRanksName((int)DeckSettingsData.MarginX, out elementNameDummy));
            file.WriteLine("DG_DEFAULT_ACES_STR: " + GetAcesName((int)DeckSettingsData.MarginY, out elementNameDummy));
            file.WriteLine("DG_DEFAULT_JACKS_STR: " + GetJacksName((int)DeckSettingsData.Layer, out elementNameDummy));
            file.WriteLine("DG_DEFAULT_QUEENS_STR: " + GetJacksName((int)DeckSettingsData.GapY, out elementNameDummy));
            file.WriteLine("DG_DEFAULT_KINGS_STR: " + GetJacksName((int)DeckSettingsData.GapX, out elementNameDummy));
            file.WriteLine("DG_ACES_HAVE_CENTER_PIP: " + DeckSettingsData.Depth.ToString());
            file.End();
            return true;
        }

        /// <summary>
        /// For the deck at BackCardIndex, copies its back image (ba.tga) and then its side image
        /// (ds.tga) over the same file in every other deck's generated-cards folder. Each copy is
        /// done in both side-swapped states. A target is overwritten only if it already exists. A
        /// missing source image stops the whole method, so a missing side image still leaves the
        /// back copies already made.
        /// </summary>
        public void GenerateCardImages()
        {
            if (DeviceDetector.IsHybridPhoneOrTablet())
            {
                Log2.LogStep("Should not be called.");
                return;
            }
            if (BackCardIndex < 0)
            {
                Log2.LogStep("Deck not set");
                return;
            }
            // backside 0 handles the back image and backside 1 handles the side image. The output
            // path is rebuilt on each pass because the inner loop changes it.
            for (int backside = 0; backside < 2; backside++)
            {
                bool oldSideSwapped = IsSideSwapped;
                SetSideSwapped(oldSideSwapped);
                // With create true, the source deck's folder is made if it is absent. Failure ends
                // the method.
                if (!SetOutputPath(GeneratedCardsDir, GetDeckName(BackCardIndex, null, false), true, true))
                {
                    Log2.LogStep("Cards::GenerateSetGeneratedCardsPath() failed");
                    return;
                }
                // The source path is captured here because each SetOutputPath call in the inner
                // loop replaces OutputPath.
                string path_generation_dir = GetOutputPath();
                if (backside == 0)
                {
                    path_generation_dir += "/ba.tga";
                }
                else
                {
                    path_generation_dir += "/ds.tga";
                }
                if (!FileStore.FileExists(path_generation_dir, false))
                {
                    if (backside == 0)
                    {
                        Log2.LogStep("Deck back does not exist <" + path_generation_dir + ">");
                        return;
                    }
                    Log2.LogStep("Deck side does not exist <" + path_generation_dir + ">");
                    return;
                }
                // The first pass runs with side swapping off and the second with it on. Each deck
                // folder is visited once per state.
                for (int add = 0; add < 2; add++)
                {
                    SetSideSwapped(add > 0);
                    for (int deck = 0; deck < GetDeckCount(); deck++)
                    {
                        // The source deck is skipped. A deck whose folder cannot be set or created
                        // is passed over without logging.
                        if (deck != BackCardIndex && SetOutputPath(GeneratedCardsDir, GetDeckName(deck, null, false), true, true))
                        {
                            string path_generation = GetOutputPath();
                            if (backside == 0)
                            {
                                path_generation += "/ba.tga";
                            }
                            else
                            {
                                path_generation += "/ds.tga";
                            }
                            if (FileStore.FileExists(path_generation, false))
                            {
                                FileStore.CopyFile(path_generation_dir, path_generation, false, false);
                            }
                        }
                    }
                }
                // The swapped state is restored, but the loop has left OutputPath pointing at the
                // last deck handled.
                SetSideSwapped(oldSideSwapped);
                if (BackCardIndex >= 0)
                {
                    SetDefaultGenerationSettings(BackCardIndex);
                }
            }
        }

        /// <summary>
        /// Copies deck folders listed at the old settings location into the shared decks folder.
        /// Each archive entry's content is read as a directory path, and that directory is copied
        /// under its own last name. Returns true if at least one copy succeeded. Returns false at
        /// once if a scan is already running.
        /// </summary>
        public bool ImportDecks()
        {
            if (IsScanning)
            {
                return false;
            }
            // IsScanning stays set until the end. No return sits between here and the reset, so
            // the flag is always cleared when the method returns normally.
            IsScanning = true;
            bool foundSomething = false;
            // false selects the old, non-shared location, so GetSettingsPath may return the common
            // or downloads folder, or null.
            string path_settings = GetSettingsPath(false, false);
            for (int cycle = 0; cycle < 1; cycle++)
            {
                if (path_settings != null && FileStore.DirectoryExists(path_settings, false))
                {
                    ArchiveReader manifest = new ArchiveReader();
                    if (manifest.Create(path_settings, null, true))
                    {
                        if (manifest.First())
                        {
                            string fileName = null;
                            do
                            {
                                // A null or empty entry name ends the loop. The do-while tests the
                                // same value it has just read, so that final name is never
                                // processed.
                                fileName = manifest.GetNext();
                                if (fileName != null && StringUtil.HasText(fileName))
                                {
                                    string data = manifest.LoadToString(fileName);
                                    // Only content that names an existing directory is used. Other
                                    // entries are skipped.
                                    if (data != null && StringUtil.HasText(data) && FileStore.DirectoryExists(data, false))
                                    {
                                        data = FontPathResolver.GetNoSuffix(data);
                                        string dataName = FontPathResolver.GetName(data);
                                        if (StringUtil.HasText(dataName))
                                        {
                                            // The shared location is requested with forCreation
                                            // set, which may create it. It is computed again for
                                            // every entry.
                                            string generationPath = GetSettingsPath(true, true);
                                            if (StringUtil.HasText(generationPath))
                                            {
                                                // The suffix is stripped from the shared folder path
                                                // before "/" and the deck's name are appended.
                                                generationPath = FontPathResolver.GetNoSuffix(generationPath) + "/" + dataName;
                                                if (FileStore.CopyFile(data, generationPath))
                                                {
                                                    foundSomething = true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            while (fileName != null && StringUtil.HasText(fileName));
                            manifest.Reset();
                        }
                        manifest.End();
                    }
                }
            }
            IsScanning = false;
            return foundSomething;
        }

        /// <summary>
        /// Gives the folder that holds card decks. With async set, it uses "Card Decks" under the
        /// public shared data folder of GameProgram, or falls back to the common path when that
        /// folder is missing or undefined. Without async, it gives the old location: the common
        /// path when both fullscreen and network are available, else the downloads folder when
        /// input is available, else null. Always returns null on a hybrid phone or tablet.
        /// </summary>
        public string GetSettingsPath(bool async, bool forCreation = false)
        {
            if (DeviceDetector.IsHybridPhoneOrTablet())
            {
                Log2.LogNoteH("Should not be used.");
                return null;
            }
            if (async)
            {
                if (forCreation)
                {
                    // forCreation is always true here. It is passed to both the existence check
                    // and the name builder.
                    if (GameProgram.IsCreated(forCreation))
                    {
                        return GameProgram.CreateName("Card Decks", forCreation);
                    }
                    Log2.LogHint("Public shared data folder does not exist.");
                    return SystemPaths.GetCommonPath("Card Decks", forCreation);
                }
                if (GameProgram.IsDefined())
                {
                    return GameProgram.CreateName("Card Decks", false);
                }
                Log2.LogHint("Public shared data folder is not set.");
                return SystemPaths.GetCommonPath("Card Decks", false);
            }
            if (forCreation)
            {
                // This only logs. Execution continues, and forCreation is still passed to
                // GetCommonPath below.
                Log2.LogStep("Should not be creating the old location.");
            }
            if (DeviceDetector.CanUseFullscreen() && DeviceDetector.CanUseNetwork())
            {
                return SystemPaths.GetCommonPath("Card Decks", forCreation);
            }
            if (DeviceDetector.CanUseInput())
            {
                return SystemPaths.GetDownloadsPath("TelriLia Card Decks", false);
            }
            Log2.LogStep("No settings path possible.");
            return null;
        }

        /// <summary>
        /// Appends "/" and deckName to the decks folder chosen by shared. For example, a folder
        /// "D/Card Decks" and deckName "Red" give "D/Card Decks/Red". A null deckName returns the
        /// folder itself. Returns null when the folder is empty, when create is set and the folder
        /// can neither be found nor made, or when its length is below MinDirLength.
        /// </summary>
        public string GetDeckPath(string deckName, bool create, bool shared)
        {
            string path = GetSettingsPath(shared, false);
            if (StringUtil.IsEmpty(path))
            {
                return null;
            }
            // Creation is tried before the length check, so a folder that is too short can still
            // be created before null is returned.
            if (create && !FileStore.DirectoryExists(path, false) && !FileStore.CreateDirectory(path, true))
            {
                return null;
            }
            if (path.Length < MinDirLength)
            {
                Log2.LogStep("Invalid dir <" + path + ">");
                return null;
            }
            if (deckName != null)
            {
                path += "/";
                path += deckName;
            }
            return path;
        }

        /// <summary>
        /// Returns the deck's stored name. Returns "?" on a hybrid phone or tablet and "???" for an
        /// index outside 0 to GetDeckCount()-1.
        /// </summary>
        public string GetDeckName(int deck, Button button = null, bool localized = false)
        {
            if (DeviceDetector.IsHybridPhoneOrTablet())
            {
                Log2.LogStep("Should not be called.");
                return "?";
            }
            if (deck < 0 || deck >= GetDeckCount())
            {
                return "???";
            }
            // Only built-in decks are localized. Spaces are removed to form the key, so "French
            // Wine" is looked up as "Decks_DeckFrenchWine". A missing or empty translation falls
            // back to the stored name.
            if (localized && Decks[deck].IsBuiltIn())
            {
                string key = Decks[deck].Name.Replace(" ", "");
                string text = Localization.Find("Decks_Deck" + key)?.Text;
                if (StringUtil.HasText(text))
                {
                    return text;
                }
            }
            return Decks[deck].Name;
        }

        /// <summary>
        /// Looks for prefix in text, takes everything after its first occurrence, and compares that
        /// with the titles in the given group, up to Revision entries. For example, text
        /// "Aces_Celtic" with prefix "Aces_" compares "Celtic". A match at position i writes i to
        /// index and returns true. On every false path index is left unchanged. group must be 0–5.
        /// </summary>
        private bool TryFindSuitIndex(string text, string prefix, int group, ref short index)
        {
            if (text == null || StringUtil.IsEmpty(text) || prefix == null || StringUtil.IsEmpty(prefix) || group < 0 || group >= 6)
            {
                return false;
            }
            SlotBlock block = SuitDefinitions[group];
            if (block.Revision <= 0)
            {
                return false;
            }
            int pos = text.IndexOf(prefix);
            if (pos < 0)
            {
                return false;
            }
            // A prefix that ends the text leaves nothing to match, so the method returns false
            // here before Substring runs.
            if (pos + prefix.Length >= text.Length)
            {
                return false;
            }
            string rest = text.Substring(pos + prefix.Length);
            if (StringUtil.IsEmpty(rest))
            {
                return false;
            }
            for (short i = 0; i < block.Revision; i++)
            {
                if (StringUtil.SameText(rest, block.Entries[i].Title))
                {
                    index = i;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Revision is used as the number of valid entries in the group. An out-of-range group
        /// gives 0.
        /// </summary>
        public int GetSuitCount(int group)
        {
            if (group < 0 || group >= 6)
            {
                return 0;
            }
            return SuitDefinitions[group].Revision;
        }

        /// <summary>
        /// GetCount0 to GetCount5 each return the count of one fixed group, 0 to 5.
        /// </summary>
        public int GetCount0()
        {
            return GetSuitCount(0);
        }

        public int GetCount1()
        {
            return GetSuitCount(1);
        }

        public int GetCount2()
        {
            return GetSuitCount(2);
        }

        public int GetCount3()
        {
            return GetSuitCount(3);
        }

        public int GetCount4()
        {
            return GetSuitCount(4);
        }

        public int GetCount5()
        {
            return GetSuitCount(5);
        }

        /// <summary>
        /// Returns the title of entry index in the group and sets elementName to that entry's Path.
        /// If group or index is out of range, it returns "???" and elementName stays null.
        /// </summary>
        public string GetVariantName(int group, int index, out string elementName)
        {
            elementName = null;
            if (group < 0 || group >= 6)
            {
                return "???";
            }
            SlotBlock block = SuitDefinitions[group];
            if (index < 0 || index >= block.Revision)
            {
                return "???";
            }
            elementName = block.Entries[index].Path;
            return block.Entries[index].Title;
        }

        /// <summary>
        /// These wrappers fix the group: 0 shape, 1 base, 2 suits, 3 ranks, 4 aces and 5 jacks.
        /// </summary>
        public string GetShapeName(int index, out string elementName)
        {
            return GetVariantName(0, index, out elementName);
        }

        public string GetBaseName(int index, out string elementName)
        {
            return GetVariantName(1, index, out elementName);
        }

        public string GetSuitsName(int index, out string elementName)
        {
            return GetVariantName(2, index, out elementName);
        }

        public string GetRanksName(int index, out string elementName)
        {
            return GetVariantName(3, index, out elementName);
        }

        public string GetAcesName(int index, out string elementName)
        {
            return GetVariantName(4, index, out elementName);
        }

        public string GetJacksName(int index, out string elementName)
        {
            return GetVariantName(5, index, out elementName);
        }

        /// <summary>
        /// Returns generation state to its defaults before a new run. Both texture sides become
        /// HandLimit, and SizeOk stays false until SetTextureSize accepts a size. BaseColour is set
        /// to all -1, CurrentCardIndex to -1, the four base and four suit colour buffers are
        /// replaced, and a new Generator texture is made. The Elements slots are not touched here,
        /// but ElementsReady is cleared.
        /// </summary>
        public void ResetState()
        {
            ElementsReady = false;
            SizeOk = false;
            PathSet = false;
            TextureWidth = HandLimit;
            TextureHeight = HandLimit;
            SizeScale = 0;
            SizeOffset = 0;
            Options = new CardFaceStyle(true);
            IsDone = false;
            CurrentCardIndex = -1;
            UseBaseFile = false;
            BaseIndex = 0;
            BaseColour = new ColourRGBA(-1f, -1f, -1f, -1f);
            ParentDir = null;
            TempName = null;
            OutputPath = null;
            TextureMirrored = false;
            for (int i = 0; i < 4; i++)
            {
                BaseColours[i] = new ColourBase();
            }
            for (int i = 0; i < 4; i++)
            {
                SuitColours[i] = new ColourBase();
            }
            Generator = new Texture(GameProgram, null, false);
        }

        /// <summary>
        /// Fills all 11 slots with new CardElement objects, which discards any file names set
        /// earlier, and then marks the elements ready.
        /// </summary>
        public void InitElements()
        {
            for (int i = 0; i < 11; i++)
            {
                Elements[i] = new CardElement();
            }
            ElementsReady = true;
        }

        /// <summary>
        /// Stores the style and always returns true. Its FontIndex matters later: when it is 0,
        /// slot 4 needs no file in CheckElement and FindElementFile.
        /// </summary>
        public bool SetOptions(CardFaceStyle options)
        {
            Options = options;
            return true;
        }

        /// <summary>
        /// Sets a slot to path + "/" + fileName and stores the extension to check. For example,
        /// "decks/Red", "Aces" and "png" make CheckElement test "decks/Red/Aces.png". If path and
        /// fileName are both null, the slot is cleared to "" and the call counts as success. If
        /// only one of them is missing, the slot is cleared and false is returned. Neither clearing
        /// path resets AltFileName.
        /// </summary>
        public bool SetElementPath(int element, string path, string fileName, string extension)
        {
            if (element < 0 || element >= 11)
            {
                Log2.LogStep("Invalid element num " + element.ToString());
                return false;
            }
            CardElement elem = Elements[element];
            if (path == null && fileName == null)
            {
                elem.PrimaryFileName = "";
                return true;
            }
            if (fileName == null || StringUtil.IsEmpty(fileName) || path == null || StringUtil.IsEmpty(path))
            {
                elem.PrimaryFileName = "";
                Log2.LogStep("Invalid path/fileName for element " + element.ToString());
                return false;
            }
            elem.PrimaryFileName = path + "/" + fileName;
            elem.AltFileName = extension;
            if (!CheckElement(element, true))
            {
                // On a failed check both names become null rather than "". StringUtil.IsEmpty is
                // relied on to treat null as empty in later checks.
                elem.PrimaryFileName = null;
                elem.AltFileName = null;
                return false;
            }
            return true;
        }

        /// <summary>
        /// spec.Key is used as the file name and spec.Value as the extension. A null spec fails
        /// without touching the slot.
        /// </summary>
        public bool SetElementFromSpec(int element, string path, ElementSpec spec)
        {
            if (spec == null)
            {
                Log2.LogNoteD(null);
                return false;
            }
            return SetElementPath(element, path, spec.Key, spec.Value);
        }

        /// <summary>
        /// Stores a full path without extension and clears AltFileName, so CheckElement tries its
        /// whole extension list. If the file is missing, the slot is cleared to "" and false is
        /// returned.
        /// </summary>
        public bool SetElementFile(int element, string fileName)
        {
            if (element < 0 || element >= 11)
            {
                Log2.LogStep("Invalid element num " + element.ToString());
                return false;
            }
            CardElement elem = Elements[element];
            if (fileName == null || StringUtil.IsEmpty(fileName))
            {
                elem.PrimaryFileName = "";
                Log2.LogStep("Invalid fileName for element " + element.ToString());
                return false;
            }
            elem.PrimaryFileName = fileName;
            elem.AltFileName = null;
            if (!CheckElement(element, true))
            {
                Log2.LogStep("Element " + element.ToString() + " does not exist <" + elem.PrimaryFileName + ">");
                elem.PrimaryFileName = "";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Points slots 0–7 at fixed file names inside path. Returns -1 when path is empty or
        /// missing, 0 when any layer has no file, and 1 when all are found. The slots are cleared
        /// first, so even a failed call keeps none of the previous deck's face files.
        /// </summary>
        public sbyte LoadElementsFromDir(string path, bool report)
        {
            sbyte result = 1;
            string[] names;
            for (int i = 0; i <= 7; i++)
            {
                Elements[i].PrimaryFileName = "";
            }
            if (path == null || StringUtil.IsEmpty(path))
            {
                Log2.LogStep("Invalid Path");
                return -1;
            }
            if (!FileStore.DirectoryExists(path, false))
            {
                Log2.LogStep("Directory not found <" + path + ">");
                return -1;
            }
            names = new string[] { "Shape", "Base", "Suits", "Ranks", "Aces", "Kings", "Queens", "Jacks" };
            // names[i] is the file name for slot i. A layer that is not found is cleared to "",
            // and the loop continues with the rest.
            for (int i = 0; i <= 7; i++)
            {
                CardElement elem = Elements[i];
                elem.PrimaryFileName = path + "/" + names[i];
                // The deck's own files are found by the extensions CheckElement tries, not by the
                // one a standard element left in the slot.
                elem.AltFileName = null;
                if (!CheckElement(i, report))
                {
                    result = 0;
                    elem.PrimaryFileName = "";
                }
            }
            return result;
        }

        /// <summary>
        /// Points slots 8–10 at "Back", "Back Overlay" and "Side" inside path. It stops at the
        /// first missing file, leaving that slot and any later slot as "", and returns false. A
        /// missing Back Overlay gets no extra log line here, though CheckElement still reports it.
        /// </summary>
        public bool LoadBackElements(string path)
        {
            string[] names;
            for (int i = 8; i <= 10; i++)
            {
                Elements[i].PrimaryFileName = "";
            }
            if (path == null || StringUtil.IsEmpty(path))
            {
                Log2.LogStep("Invalid Path");
                return false;
            }
            if (!FileStore.DirectoryExists(path, false))
            {
                Log2.LogStep("Directory not found <" + path + ">");
                return false;
            }
            names = new string[] { "Back", "Back Overlay", "Side" };
            for (int i = 8; i <= 10; i++)
            {
                CardElement elem = Elements[i];
                elem.PrimaryFileName = path + "/" + names[i - 8];
                if (!CheckElement(i, true))
                {
                    if (i != 9)
                    {
                        Log2.LogStep("Element " + i.ToString() + " does not exist <" + elem.PrimaryFileName + ">");
                    }
                    elem.PrimaryFileName = "";
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Checks that a slot's file exists. element must be 0–10, and the other methods check that
        /// range or use fixed slots before calling. Slot 4 passes without a file when
        /// Options.FontIndex is 0. With a stored extension, exactly one file is tried. Without one,
        /// the lowercase, uppercase and capitalised forms of jpg, png, tga, bmp and gif are tried
        /// in turn.
        /// </summary>
        public bool CheckElement(int element, bool report)
        {
            CardElement elem = Elements[element];
            if (element == 4 && Options.FontIndex == 0)
            {
                return true;
            }
            if (StringUtil.IsEmpty(elem.PrimaryFileName))
            {
                if (report)
                {
                    Log2.LogStep("Element " + element.ToString() + " - no fileName");
                }
                return false;
            }
            if (elem.AltFileName != null)
            {
                if (FileStore.FileExists(elem.PrimaryFileName + "." + elem.AltFileName, false))
                {
                    return true;
                }
                if (report)
                {
                    Log2.LogStep(string.Format("Part {0}: file does not exist ({1}.{2}).", element, elem.PrimaryFileName, elem.AltFileName));
                }
            }
            else
            {
                // This hint is logged on every check of a slot that has no stored extension, even
                // when a file is then found.
                Log2.LogHint("No ext for elem: " + element.ToString());
                if (FileStore.FileExists(elem.PrimaryFileName + ".jpg", false))
                {
                    return true;
                }
                if (FileStore.FileExists(elem.PrimaryFileName + ".png", false))
                {
                    return true;
                }
                if (FileStore.FileExists(elem.PrimaryFileName + ".tga", false))
                {
                    return true;
                }
                if (FileStore.FileExists(elem.PrimaryFileName + ".bmp", false))
                {
                    return true;
                }
                if (FileStore.FileExists(elem.PrimaryFileName + ".gif", false))
                {
                    return true;
                }
                if (FileStore.FileExists(elem.PrimaryFileName + ".JPG", false))
                {
                    return true;
                }
                if (FileStore.FileExists(elem.PrimaryFileName + ".PNG", false))
                {
                    return true;
                }
                if (FileStore.FileExists(elem.PrimaryFileName + ".TGA", false))
                {
                    return true;
                }
                if (FileStore.FileExists(elem.PrimaryFileName + ".BMP", false))
                {
                    return true;
                }
                if (FileStore.FileExists(elem.PrimaryFileName + ".GIF", false))
                {
                    return true;
                }
                if (FileStore.FileExists(elem.PrimaryFileName + ".Jpg", false))
                {
                    return true;
                }
                if (FileStore.FileExists(elem.PrimaryFileName + ".Png", false))
                {
                    return true;
                }
                if (FileStore.FileExists(elem.PrimaryFileName + ".Tga", false))
                {
                    return true;
                }
                if (FileStore.FileExists(elem.PrimaryFileName + ".Bmp", false))
                {
                    return true;
                }
                if (FileStore.FileExists(elem.PrimaryFileName + ".Gif", false))
                {
                    return true;
                }
                if (report)
                {
                    Log2.LogStep(string.Format("Part {0}: file not found ({1}).", element, elem.PrimaryFileName));
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the existing file's full name, extension included. The order tried is png, tga,
        /// jpg, bmp and gif, first lowercase, then uppercase, then capitalised. AltFileName is not
        /// consulted here. For slot 4 with FontIndex 0 it returns null without logging.
        /// </summary>
        public string FindElementFile(int element, bool report)
        {
            if (element < 0 || element >= 11)
            {
                Log2.LogStep("Invalid element num " + element.ToString());
                return null;
            }
            CardElement elem = Elements[element];
            if (element == 4 && Options.FontIndex == 0)
            {
                return null;
            }
            if (StringUtil.IsEmpty(elem.PrimaryFileName))
            {
                if (report)
                {
                    Log2.LogStep("Element " + element.ToString() + " - no fileName");
                }
                return null;
            }
            if (FileStore.FileExists(elem.PrimaryFileName + ".png", false))
            {
                return elem.PrimaryFileName + ".png";
            }
            if (FileStore.FileExists(elem.PrimaryFileName + ".tga", false))
            {
                return elem.PrimaryFileName + ".tga";
            }
            if (FileStore.FileExists(elem.PrimaryFileName + ".jpg", false))
            {
                return elem.PrimaryFileName + ".jpg";
            }
            if (FileStore.FileExists(elem.PrimaryFileName + ".bmp", false))
            {
                return elem.PrimaryFileName + ".bmp";
            }
            if (FileStore.FileExists(elem.PrimaryFileName + ".gif", false))
            {
                return elem.PrimaryFileName + ".gif";
            }
            if (FileStore.FileExists(elem.PrimaryFileName + ".PNG", false))
            {
                return elem.PrimaryFileName + ".PNG";
            }
            if (FileStore.FileExists(elem.PrimaryFileName + ".TGA", false))
            {
                return elem.PrimaryFileName + ".TGA";
            }
            if (FileStore.FileExists(elem.PrimaryFileName + ".JPG", false))
            {
                return elem.PrimaryFileName + ".JPG";
            }
            if (FileStore.FileExists(elem.PrimaryFileName + ".BMP", false))
            {
                return elem.PrimaryFileName + ".BMP";
            }
            if (FileStore.FileExists(elem.PrimaryFileName + ".GIF", false))
            {
                return elem.PrimaryFileName + ".GIF";
            }
            if (FileStore.FileExists(elem.PrimaryFileName + ".Png", false))
            {
                return elem.PrimaryFileName + ".Png";
            }
            if (FileStore.FileExists(elem.PrimaryFileName + ".Tga", false))
            {
                return elem.PrimaryFileName + ".Tga";
            }
            if (FileStore.FileExists(elem.PrimaryFileName + ".Jpg", false))
            {
                return elem.PrimaryFileName + ".Jpg";
            }
            if (FileStore.FileExists(elem.PrimaryFileName + ".Bmp", false))
            {
                return elem.PrimaryFileName + ".Bmp";
            }
            if (FileStore.FileExists(elem.PrimaryFileName + ".Gif", false))
            {
                return elem.PrimaryFileName + ".Gif";
            }
            if (report)
            {
                Log2.LogStep("Part " + element.ToString() + " : file not found <" + elem.PrimaryFileName + ">");
            }
            return null;
        }

        /// <summary>
        /// Accepts only square sizes that are powers of two from 32 to 1024. scale and offset are
        /// stored only together with a valid size. SizeOk is cleared first, so a rejected size
        /// leaves SizeOk false while the previous width and height remain. In NeedsRegenerate,
        /// scale 1 expects half-size images and 2 expects quarter-size.
        /// </summary>
        public bool SetTextureSize(int size, sbyte scale, int offset)
        {
            SizeOk = false;
            switch (size)
            {
                case 32:
                case 64:
                case 128:
                case 256:
                case 512:
                case 1024:
                    TextureWidth = size;
                    TextureHeight = size;
                    SizeScale = scale;
                    SizeOffset = offset;
                    SizeOk = true;
                    return true;
            }
            Log2.LogStep("Size not ok (" + size.ToString() + ")");
            return false;
        }

        /// <summary>
        /// Sets OutputPath to parent + "/" + name, or "./" + name when parent is empty. For
        /// example, "gen" and "Red" give "gen/Red". The folder must exist unless create is set, in
        /// which case it is made. TextureMirrored and OutputPath are updated even when the call
        /// then fails, but PathSet becomes true only on success.
        /// </summary>
        public bool SetOutputPath(string parent, string name, bool create, bool mirrored)
        {
            PathSet = false;
            if (parent == null || name == null || name.Length < 1)
            {
                Log2.LogStep("Invalid Path");
                return false;
            }
            TextureMirrored = mirrored;
            if (StringUtil.HasText(parent))
            {
                OutputPath = parent + "/" + name;
            }
            else
            {
                OutputPath = "./" + name;
            }
            if (!FileStore.DirectoryExists(OutputPath, false))
            {
                if (create)
                {
                    if (!FileStore.CreateDirectory(OutputPath, true))
                    {
                        Log2.LogStep("Could create directory <" + OutputPath + ">");
                        return false;
                    }
                }
                else
                {
                    Log2.LogStep("Directory not found <" + OutputPath + ">");
                    return false;
                }
            }
            PathSet = true;
            return true;
        }

        public string GetOutputPath()
        {
            return OutputPath;
        }

        /// <summary>
        /// With UseBaseFile set, NeedsRegenerate also requires HeaderFileName in the output folder,
        /// and VerifyAndCleanup also writes the base file.
        /// </summary>
        public void SetBaseIndex(bool useBaseFile, int baseIndex)
        {
            UseBaseFile = useBaseFile;
            BaseIndex = baseIndex;
        }

        /// <summary>
        /// Once set, NeedsRegenerate returns true until VerifyAndCleanup clears the flag.
        /// </summary>
        public void MarkComplete()
        {
            IsDone = true;
        }

        /// <summary>
        /// Returns true when the output folder needs regenerating: when IsDone is set, when the
        /// header file is missing (only if UseBaseFile is set), or when any "&lt;code&gt;.tga" is
        /// missing for the four suits and ranks 1 to MaxPartIndex. It also returns true when the
        /// last image tested has the wrong size. For example, a size of 512 with SizeScale 1
        /// expects 256×256, and with SizeScale 2 expects 128×128.
        /// </summary>
        public bool NeedsRegenerate()
        {
            if (IsDone)
            {
                return true;
            }
            string path = null;
            if (UseBaseFile)
            {
                path = OutputPath + "/" + HeaderFileName;
                if (!FileStore.FileExists(path, false))
                {
                    return true;
                }
            }
            ColourBase image;
            for (int suit = 0; suit < 4; suit++)
            {
                for (int rank = 1; rank <= MaxPartIndex; rank++)
                {
                    path = OutputPath + "/" + GetRankSuitCode((Suit)suit, (Rank)rank) + ".tga";
                    if (!FileStore.FileExists(path, false))
                    {
                        return true;
                    }
                }
            }
            // When MaxPartIndex is at least 1, path still holds the last card tested, the highest
            // rank of suit 3. Only that one image is loaded to check its size.
            image = new ColourBase();
            if (!image.Load(path, true))
            {
                return true;
            }
            // Every branch releases the image before returning.
            if (SizeScale == 2)
            {
                if (image.Width != TextureWidth / 4 || image.Height != TextureHeight / 4)
                {
                    image.Release();
                    return true;
                }
            }
            else if (SizeScale == 1)
            {
                if (image.Width != TextureWidth / 2 || image.Height != TextureHeight / 2)
                {
                    image.Release();
                    return true;
                }
            }
            else if (image.Width != TextureWidth || image.Height != TextureHeight)
            {
                image.Release();
                return true;
            }
            image.Release();
            return false;
        }

        /// <summary>
        /// Builds the card image and then generates every card. A negative build result releases
        /// the image and returns -1. A hybrid phone or tablet gets 0 before any card is made. Each
        /// suit and rank 1 to MaxPartIndex is generated, then cards (0, 0) and (0, -1), then the
        /// base file if UseBaseFile is set. A failure sets the result to 0 but does not stop the
        /// rest.
        /// </summary>
        public sbyte VerifyAndCleanup()
        {
            sbyte result = 1;
            if (BuildCardImage() < 0)
            {
                ReleaseCardImage();
                return -1;
            }
            if (DeviceDetector.IsHybridPhoneOrTablet())
            {
                Log2.LogStep("Should not be called for mobile devices.");
                return 0;
            }
            for (int suit = 0; suit < 4; suit++)
            {
                for (int rank = 1; rank <= MaxPartIndex; rank++)
                {
                    if (!GenerateCard(suit, rank))
                    {
                        result = 0;
                    }
                }
            }
            if (!GenerateCard(0, 0))
            {
                result = 0;
            }
            if (!GenerateCard(0, -1))
            {
                result = 0;
            }
            if (UseBaseFile && !GenerateBaseFile())
            {
                result = 0;
            }
            // After generation the image is released and IsDone is cleared. The result is 1 only
            // if every card, and the base file when used, succeeded.
            ReleaseCardImage();
            IsDone = false;
            return result;
        }
    }
}
