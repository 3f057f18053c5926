/*
 * Sets up the deck folders, scans element images and deck files into in-memory tables, reads one
 * deck's text settings into render and layout structures, and points each element slot at the
 * images those settings select. SetPaths checks the folders, then calls ImportDecks, LoadElements
 * and LoadDecks in that order. PathsSetUp guards the loaders and GetDeckGenPath. LoadDecks fills
 * Decks from .dat files, then from a documents folder and from the custom list in discardPile,
 * which AddCustomDeck and SetCustomDecks keep. GenerateDeck runs lookup, LoadGenSettings,
 * GenerateDeckImages and SelectDeck in turn, and the last segment of GeneratedCardsDir follows
 * IsSideSwapped.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Globalization;
using Utilities;
using App.Core;
using App.Widgets;

namespace CardsCore {
    public partial class Cards {
        //---------------------------------------------------------------------
        public bool SetPaths( string an,string ao,string ap,string aq ) {
            //
            if( an == null || StringUtil.IsNullOrEmpty( an ) ) {
                // A null or empty settings path stops setup before any field is written, so
                // PathsSetUp keeps whatever value it had.
                Log2.LogStep( "Invalid settings path" );
                return false;
            }
            // The settings folder must already exist; it is not created here, unlike the
            // generated-card subfolders.
            if( !FileStore.DirectoryExists( an, false ) ) {
                Log2.LogStep( "Settings path does not exist <"+ an +">" );
                return false;
            }
            // DecksPath is stored before the other paths are checked, so a later failure still
            // leaves it assigned while PathsSetUp is not raised by this call.
            DecksPath = an;
            //
            if( ao == null || StringUtil.IsNullOrEmpty( ao ) ) {
                Log2.LogStep( "Invalid elements path" );
                return false;
            }
            if( !FileStore.DirectoryExists( ao, false ) ) {
                Log2.LogStep( "Elements path does not exist <"+ ao +">" );
                return false;
            }
            // The elements folder is kept in playerId; LoadElements and GenerateDeckImages build
            // every element subfolder from it, for example playerId + "/Element Shapes".
            playerId = ao;
            //
            if( ap != null ) {
                // Any non-null third path makes the whole setup return false; callers must pass
                // null here for setup to continue.
                Log2.LogStep( "Custom decks path not implemented yet" );
                return false;
            }
            // The generated-cards root is checked and its 2Cols and 4Cols subfolders prepared
            // before the ready flag is raised.
            if( !SetDeckGenPath( aq ) ) {
                return false;
            }
            // Raised only once all paths pass; LoadElements, LoadDecks, LoadGenSettings and
            // GetDeckGenPath each check it before doing any work.
            PathsSetUp = true;
            //
            ImportDecks();
            LoadElements();
            LoadDecks();
            //
            return true;
        }
        //---------------------------------------------------------------------
        public bool SetDeckGenPath( string an ) {
            //
            if( an == null || StringUtil.IsNullOrEmpty( an ) ) {
                // Same null-or-empty rule as the other paths; GeneratedCardsDir is left unchanged
                // when this fails.
                Log2.LogStep( "Invalid deck gen path" );
                return false;
            }
            if( !FileStore.DirectoryExists( an, false ) ) {
                // The root folder must already exist; only the column subfolders under it are
                // created.
                Log2.LogStep( "Deck gen path does not exist <"+ an +">" );
                return false;
            }
            // GeneratedCardsDir serves as a working value in this method: set to the root, then to
            // each column subfolder in turn while that folder is created if missing.
            GeneratedCardsDir = an;
            //
            if( !FileStore.DirectoryExists( GeneratedCardsDir, false ) ) {
                FileStore.CreateDirectory( GeneratedCardsDir, true );
            }
            // Both subfolders are created here; SetFourColumns later only rewrites the path string
            // and creates no folder.
            GeneratedCardsDir += "/2Cols";
            if( !FileStore.DirectoryExists( GeneratedCardsDir, false ) ) {
                FileStore.CreateDirectory( GeneratedCardsDir, true );
            }
            //
            GeneratedCardsDir      = an;
            // The value is reset to the root before appending, otherwise the result would be
            // root/2Cols/4Cols.
            GeneratedCardsDir      += "/4Cols";
            if( !FileStore.DirectoryExists( GeneratedCardsDir, false ) ) {
                FileStore.CreateDirectory( GeneratedCardsDir, true );
            }
            //
            GeneratedCardsDir      = an;
            // The value kept is chosen by IsSideSwapped: true gives root/4Cols and false gives
            // root/2Cols; SetFourColumns keeps it matched when the flag changes.
            if( IsSideSwapped ) {
                GeneratedCardsDir  += "/4Cols";
            } else {
                GeneratedCardsDir  += "/2Cols";
            }
            return true;
        }
        //---------------------------------------------------------------------
        public string GetDeckGenPath() {
            // Before setup completes an empty string is returned, even if SetDeckGenPath alone has
            // already set GeneratedCardsDir.
            if( !PathsSetUp ) {
                Log2.LogStep( "Decks paths not setup" );
                return "";
            }
            return GeneratedCardsDir;
        }
        //---------------------------------------------------------------------
        public bool LoadElements() {
            //
            InitializeMenuItems();
            //
            if( !PathsSetUp ) {
                // InitializeMenuItems runs before this check, so menu items are reset even when
                // loading then fails.
                Log2.LogStep( "Decks paths not setup" );
                return false;
            }
            // The elements root is checked again, since it may have been removed after SetPaths
            // stored it.
            if( !FileStore.DirectoryExists( playerId, false ) ) {
                Log2.LogStep( "Elements path does not exist" );
                return false;
            }
            //
            for( handSize = 0; handSize < 6; ) {
                // handSize is a field used as the category counter, not a local, because
                // IsElementFile, passed below as the reader's filter, reads
                // CategoryLabels[handSize]; six categories are scanned, indices 0 to 5.
                SlotBlock element = SuitDefinitions[ handSize ];
                // Each category lives in its own folder, "Element " followed by its category name,
                // under playerId.
                string searchPath = playerId +"/Element "+ CategoryNames[ handSize ];
                if( !FileStore.DirectoryExists( searchPath, false ) ) {
                    Log2.LogStep( "Element paths does not exist <"+ searchPath +">" );
                    return false;
                }
                // A new reader is opened for each category, with IsElementFile deciding which
                // names it lists.
                ArchiveReader reader = new ArchiveReader();
                if( !reader.Open( searchPath, IsElementFile, true ) ) {
                    return false;
                }
                // If the search cannot start, the reader is closed before returning so it is not
                // left open.
                if( !reader.BeginSearch() ) {
                    reader.Close();
                    return false;
                }
                string f = null;
                do {
                    // The loop runs until NextEntry gives no text, which marks the end of the
                    // listing.
                    f = reader.NextEntry();
                    if( StringUtil.HasText( f ) ) {
                        // Revision is the count of filled entries and stops growing at TableSize,
                        // so further files are skipped.
                        if( element.Revision < TableSize ) {
                            // For a name built from a 4-character title, a 6-character label and
                            // ".png" (14 characters), Title takes characters 0 to 3 and Path takes
                            // "png", the extension without its dot.
                            int ind = f.Length;
                            int len = CategoryLabels[ handSize ].Length;
                            // The length test keeps titles at least 1 and fewer than HandLimit
                            // characters long: ind > len+4 rules out an empty title and ind <
                            // HandLimit+len+4 caps it.
                            if( ind > len+4 && ind < (HandLimit+len+4) ) {
                                element.Entries[ element.Revision ].Title = f.Substring( 0, ind-len-4 );
                                element.Entries[ element.Revision ].Path  = f.Substring( ind-3 );
                                // The kind is worked out for every entry but used only for the
                                // sixth category below.
                                CardFlagKind deckType = GetDeckKind( element.Entries[ element.Revision ].Title );
                                // A rejected entry is not removed; Revision stays put and the next
                                // accepted file overwrites the same slot. In category 5 a title of
                                // kind On is kept only when IsDlcAvailable; all other categories
                                // keep every entry that passed the length test.
                                if( handSize == 5 ) {
                                    if( deckType != CardFlagKind.On || IsDlcAvailable() ) {
                                        element.Revision++;
                                    }
                                } else {
                                    element.Revision++;
                                }
                            }
                        }
                    }
                } while( StringUtil.HasText( f ) );
                // The search is ended before the reader is closed, for every category that got
                // this far.
                reader.EndSearch();
                reader.Close();
                // An empty category fails the whole load; categories already scanned keep their
                // entries and later ones are not scanned.
                if( element.Revision <= 0 ) {
                    Log2.LogStep( "No standard elements found for type <"+ CategoryNames[ handSize ] +">" );
                    return false;
                }
                // Version records the category index on each entry; CompareElements switches on it
                // to decide which title sorts first.
                for( int i = 0; i < element.Revision; i++ ) {
                    element.Entries[ i ].Version = handSize;
                }
                // The filled entries are copied with CopyFrom into a new DeckSlot array sized to
                // Revision, sorted there, and copied back, so only the filled part of the table is
                // reordered.
                DeckSlot [] so = new DeckSlot[ element.Revision ];
                for( int i = 0; i < element.Revision; i++ ) {
                    so[ i ] = new DeckSlot();
                }
                for( int i = 0; i < element.Revision; i++ ) {
                    so[ i ].CopyFrom( element.Entries[ i ] );
                }
                // The CompareElements method group converts to the Comparison<DeckSlot> that
                // Array.Sort expects.
                Array.Sort< DeckSlot >( so, CompareElements );
                for( int si = 0; si < element.Revision; si++ ) {
                    element.Entries[si].CopyFrom( so[ si ] );
                }
                // handSize moves on only after a category succeeds, so every early return leaves
                // it at the index of the category that failed.
                handSize++;
            }
            return true;
        }
        //---------------------------------------------------------------------
        public bool IsElementFile( int fl, string fj, string path ) {
            // Filter for the element reader; only the entry name fj decides the result.
            if( fj == null ) {
                return false;
            }
            // At least five characters are needed: one before a four-character extension.
            if( fj.Length < 5 ) {
                return false;
            }
            // The last four characters must be one of four image extensions, compared without
            // case, so "Foo.PNG" passes.
            string ext	= fj.Substring( fj.Length-4, 4 );
            if( !StringUtil.EqualsIgnoreCase( ext, ".xnb" ) && !StringUtil.EqualsIgnoreCase( ext, ".jpg" ) && !StringUtil.EqualsIgnoreCase( ext, ".tga" ) && !StringUtil.EqualsIgnoreCase( ext, ".png" ) ) {
                return false;
            }
            // The label comes from the handSize field, so results are right only while
            // LoadElements has set it to the category being scanned.
            int len = CategoryLabels[ handSize ].Length;
            if( fj.Length < 4+len ) {
                return false;
            }
            // This takes the label length plus the extension from the end of the name, so the
            // label must sit right before the extension; StartsWith then compares that label part
            // without case.
            ext	= fj.Substring( fj.Length-4-len );
            if( !ext.StartsWith( CategoryLabels[ handSize ], StringComparison.OrdinalIgnoreCase ) ) {
                return false;
            }
            // Names starting with "Print" are kept out of the selection tables; GenerateDeckImages
            // asks for "Print Shape" and "Print Base" images by name when printing.
            if( fj.StartsWith( "Print", StringComparison.OrdinalIgnoreCase ) ) {
                return false;
            }
            return true;
        }
        //---------------------------------------------------------------------
        private int CompareElements( DeckSlot cs, DeckSlot ct ) {
            // Null titles sort after all others, and two null titles compare equal.
            if( cs.Title == null && ct.Title == null ) {
                return 0;
            }

            if( cs.Title == null ) {
                return 1;
            }

            if( ct.Title == null ) {
                return -1;
            }
            // In each category one title sorts first: "Normal" for 0, "Plain" for 1, any title
            // starting "Type " for 2 and 3, "Use Suits" for 4 and "None" for 5. Only cs.Version is
            // read, which holds because LoadElements sorts one category at a time.
            switch( cs.Version ) {
                case 0:
                    if( StringUtil.IsEqualTo( cs.Title, "Normal" ) && !StringUtil.IsEqualTo( ct.Title, "Normal" ) ) {
                        return -1;
                    }
                    if( !StringUtil.IsEqualTo( cs.Title, "Normal" ) && StringUtil.IsEqualTo( ct.Title, "Normal" ) ) {
                        return 1;
                    }
                    break;
                case 1:
                    if( StringUtil.IsEqualTo( cs.Title, "Plain" ) && !StringUtil.IsEqualTo( ct.Title, "Plain" ) ) {
                        return -1;
                    }
                    if( !StringUtil.IsEqualTo( cs.Title, "Plain" ) && StringUtil.IsEqualTo( ct.Title, "Plain" ) ) {
                        return 1;
                    }
                    break;
                case 2:
                case 3:
                    if( cs.Title.StartsWith( "Type " ) && !ct.Title.StartsWith( "Type " ) ) {
                        return -1;
                    }
                    if( !cs.Title.StartsWith( "Type " ) && ct.Title.StartsWith( "Type " ) ) {
                        return 1;
                    }
                    break;
                case 4:
                    if( StringUtil.IsEqualTo( cs.Title, "Use Suits" ) && !StringUtil.IsEqualTo( ct.Title, "Use Suits" ) ) {
                        return -1;
                    }
                    if( !StringUtil.IsEqualTo( cs.Title, "Use Suits" ) && StringUtil.IsEqualTo( ct.Title, "Use Suits" ) ) {
                        return 1;
                    }
                    break;
                case 5:
                    if( StringUtil.IsEqualTo( cs.Title, "None" ) && !StringUtil.IsEqualTo( ct.Title, "None" ) ) {
                        return -1;
                    }
                    if( !StringUtil.IsEqualTo( cs.Title, "None" ) && StringUtil.IsEqualTo( ct.Title, "None" ) ) {
                        return 1;
                    }
                    break;
                default:
                    break;
            }
            // All other pairs, including two titles that both start with "Type ", fall back to
            // String.CompareTo, which compares using the current culture.
            return cs.Title.CompareTo( ct.Title );
        }
        //---------------------------------------------------------------------
        private bool IsDatFile( int fl, string fj, string path ) {
            if( fj == null ) {
                return false;
            }
            // Needs five or more characters and a ".dat" ending in any case, so a name that is
            // only ".dat" is rejected.
            int len = fj.Length;
            if( len < 5 ) {
                return false;
            }
            if( !fj.Substring( len-4 ).Equals( ".dat", StringComparison.OrdinalIgnoreCase ) ) {
                return false;
            }
            return true;
        }
        //---------------------------------------------------------------------
        public bool CanAddDeck( int pv, string fj, string path ) {
            // Filter for the documents folder: once Decks holds MaxCards entries nothing more
            // passes, and only entries that are folders under path are accepted.
            if( Decks.Count >= MaxCards ) {
                return false;
            }
            if( !FileStore.DirectoryExists( path +"/"+ fj, false ) ) {
                return false;
            }
            return true;
        }
        //---------------------------------------------------------------------
        public bool LoadDecks() {
            // Returns false at once on the hybrid phone or tablet class that DeviceDetector
            // reports, before Decks is touched.
            if( DeviceDetector.IsHybridPhoneOrTablet() ) {
                Log2.LogStep( "Should not be called." );
                return false;
            }
            // Decks is cleared before the setup checks, so a failed call leaves it empty rather
            // than holding the previous list.
            Decks.Clear();
            //
            if( !PathsSetUp ) {
                Log2.LogStep( "Decks paths not setup" );
                return false;
            }
            if( !FileStore.DirectoryExists( DecksPath, false ) ) {
                Log2.LogStep( "Std decks paths does not exist" );
                return false;
            }
            ArchiveReader reader = new ArchiveReader();
            // Only .dat files in DecksPath are listed as standard decks.
            if( !reader.Open( DecksPath, IsDatFile, true ) ) {
                return false;
            }
            if( !reader.BeginSearch() ) {
                reader.Close();
                return false;
            }
            string s = null;
            do {
                s = reader.NextEntry();
                if( StringUtil.HasText( s ) ) {
                    // Entries past MaxCards are still read from the listing but are not added.
                    if( Decks.Count < MaxCards ) {
                        int ind = s.Length;
                        if( ind > 4 ) {
                            // The deck name is the file name without its four-character extension,
                            // so "Classic.dat" gives "Classic".
                            string name	= s.Substring( 0, ind-4 );
                            CardFlagKind deckType = GetDeckKind( name );
                            // Decks of kind On are listed only when IsDlcAvailable; the fourth
                            // DeckInfo argument is true for other kinds, and for On decks only
                            // when IsDlcActivated.
                            if( deckType != CardFlagKind.On || IsDlcAvailable() ) {
                                Decks.Add( new DeckInfo( name, true, null, deckType != CardFlagKind.On || IsDlcActivated() ) );
                            }
                        }
                    }
                }
            } while( StringUtil.HasText( s ) );
            reader.EndSearch();
            reader.Close();
            // With no standard decks the load fails before any documents or custom decks are
            // added.
            if( Decks.Count() == 0 ) {
                Log2.LogStep( "No standard decks found" );
                return false;
            }
            // Only the standard decks are sorted by name; documents and custom decks are appended
            // afterwards in the order they are found.
            Decks.Sort( ( ax, ay ) => ax.Name.CompareTo( ay.Name ) );

            // The extra sources are read only when HasUpdateHandler is false and
            // DeviceDetector.CanUseAudio is true.
            if( !HasUpdateHandler() && DeviceDetector.CanUseAudio() ) {
                if( !DeviceDetector.CanUseFullscreen() && !DeviceDetector.CanUseNetwork() ) {
                    // This only logs; reading continues whatever these two checks report.
                    Log2.LogStep( "Docs cannot be accessed." );
                }
                // doc is fixed at 1, so GetSettingsPath is always called with true as its first
                // argument here.
                sbyte doc = 1;
                string searchPath = GetSettingsPath( doc > 0, false );
                if( !StringUtil.HasText( searchPath ) ) {
                    // A missing documents path is only noted; custom decks from discardPile are
                    // still appended below.
                    Log2.LogNoteH( null );
                } else if( FileStore.DirectoryExists( searchPath, false ) ) {
                    ArchiveReader docsReader = new ArchiveReader();
                    // CanAddDeck keeps only subfolders and stops accepting once Decks reaches
                    // MaxCards.
                    if( docsReader.Open( searchPath, CanAddDeck, true ) ) {
                        if( docsReader.BeginSearch() ) {
                            string s2 = null;
                            do {
                                s2 = docsReader.NextEntry();
                                if( StringUtil.HasText( s2 ) ) {
                                    if( Decks.Count < MaxCards ) {
                                        // Each folder becomes a non-standard DeckInfo located at
                                        // the documents path and is added only if Validate(true,
                                        // false) passes.
                                        DeckInfo d = new DeckInfo( s2, false, GetSettingsPath( doc > 0, false ), true );
                                        if( d.Validate( true, false ) ) {
                                            Decks.Add( d );
                                        }
                                    }
                                }
                            } while( StringUtil.HasText( s2 ) );
                            docsReader.EndSearch();
                        }
                        // The reader is closed whether or not the search could start.
                        docsReader.Close();
                    }
                }
                // Custom decks were validated when AddCustomDeck stored them and are appended here
                // as they are, after the documents decks.
                if( discardPile != null ) {
                    foreach( DeckInfo b in discardPile ) {
                        Decks.Add( b );
                    }
                }
            }
            return true;
        }
        //---------------------------------------------------------------------
        public CardFlagKind GetDeckKind( string type ) {
            // A null or empty name logs a note and counts as Off.
            if( StringUtil.IsNullOrEmpty( type ) ) {
                Log2.LogNoteD( null );
                return CardFlagKind.Off;
            }

            // The kind is On only for names found in DeckNames; every other name is Off.
            if( DeckNames.Contains( type ) ) {
                return CardFlagKind.On;
            }
            return CardFlagKind.Off;
        }
        //---------------------------------------------------------------------
        public bool AddCustomDeck( string path, bool standard, bool erase, bool check, out bool notAccess, out bool foundFirst ) {
            // Both out flags start false so every return leaves them defined; notAccess is set
            // only when validation fails and foundFirst only when the path is already stored.
            notAccess   = false;
            foundFirst  = false;
            if( StringUtil.IsNullOrEmpty( path ) ) {
                Log2.LogNoteD( null );
                return false;
            }
            // The path is split into its last segment, used as the deck name, and its parent
            // folder, used as the location; either being empty fails.
            string name = FontPathResolver.GetLastSegment( path );
            if( StringUtil.IsNullOrEmpty( name ) ) {
                Log2.LogStep( "No deck name." );
                return false;
            }
            string location = FontPathResolver.GetParentFolder( path );
            if( StringUtil.IsNullOrEmpty( location ) ) {
                Log2.LogStep( "No deck location." );
                return false;
            }
            DeckInfo deck = new DeckInfo( name, false, location, true );
            // standard and erase go straight to Validate; validation comes before the duplicate
            // check, so a stored path that fails validation reports notAccess, not foundFirst.
            if( !deck.Validate( standard, erase ) ) {
                notAccess = true;
                Log2.LogStep( "Cannot access the folder." );
                return false;
            }
            // Duplicates are found by comparing each stored deck's GetPath with path; a match
            // returns false with foundFirst set and adds nothing.
            if( discardPile != null ) {
                foreach( DeckInfo deck2 in discardPile ) {
                    if( StringUtil.IsEqualTo( deck2.GetPath(), path ) ) {
                        foundFirst = true;
                        return false;
                    }
                }
            }
            // With check set the call only tests the path: true means valid and not already
            // stored, and nothing is added.
            if( check ) {
                return true;
            }
            // The list is created on first use, so discardPile stays null until the first custom
            // deck is kept.
            if( discardPile == null ) {
                discardPile = new List< DeckInfo >();
            }
            discardPile.Add( deck );
            return true;
        }
        //---------------------------------------------------------------------
        public bool SetCustomDecks( string [] deckList ) {
            // The previous list is dropped first; null or empty input leaves discardPile null and
            // returns true.
            discardPile?.Clear();
            discardPile = null;
            if( deckList == null || deckList.Length == 0 ) {
                return true;
            }
            // Each path is added with standard true, erase false and check false; a failure makes
            // the result false but the remaining paths are still tried, so the same path given
            // twice is stored once and the call returns false.
            discardPile = new List< DeckInfo >();

            bool result = true;
            foreach( string path in deckList ) {
                if( !AddCustomDeck( path, true, false, false, out bool _, out bool _ ) ) {
                    result = false;
                }
            }
            return result;
        }
        //---------------------------------------------------------------------
        public string [] GetCustomDeckPaths() {
            // Gives null, not an empty array, when no list exists; after SetCustomDecks where
            // every path failed it gives an empty array.
            if( discardPile == null ) {
                return null;
            }
            string [] deckList = new string[ discardPile.Count ];
            for( int i = 0; i < deckList.Length; i++ ) {
                deckList[ i ] = discardPile[ i ].GetPath();
            }
            return deckList;
        }
        //---------------------------------------------------------------------
        public short DeckCount() {
            // The count is cast to short, so it is only meaningful up to 32767 decks.
            return (short) Decks.Count();
        }
        //---------------------------------------------------------------------
        public short? FindDeckIndex( string name ) {
            // Linear search returning the first deck whose name matches; a miss is logged and
            // gives null.
            for( short n = 0; n < Decks.Count; n++ ) {
                if( StringUtil.IsEqualTo( name, Decks[ n ].Name ) ) {
                    return n;
                }
            }
            Log2.LogStep( "Deck not found: " + name ); 
            return null;
        }
        //---------------------------------------------------------------------
        public bool HasDeck( string name, bool foudMsg = false ) {
            // The same search without the index; a miss is logged only when foudMsg is true.
            for( short n = 0; n < Decks.Count; n++ ) {
                if( StringUtil.IsEqualTo( name, Decks[ n ].Name ) ) {
                    return true;
                }
            }
            if( foudMsg ) {
                Log2.LogStep( "Deck not found: " + name ); 
            }
            return false;
        }
        //---------------------------------------------------------------------
        public DeckInfo GetDeck( string name ) {
            // Goes through FindDeckIndex, so an unknown name is always logged.
            short? num = FindDeckIndex( name );
            if( !num.HasValue ) {
                return null;
            }
            return Decks[ num.Value ];
        }
        //---------------------------------------------------------------------
        public DeckInfo GetDeckByIndex( short num ) {
            // The index is checked against the current Decks count, and a bad one is logged.
            if( num < 0 || num >= Decks.Count ) {
                Log2.LogStep( "Bad deck num: "+ num );
                return null;
            }
            return Decks[ num ];
        }
        //---------------------------------------------------------------------
        public bool SetPrintMode( sbyte mode, sbyte print ) {
            // A positive print value overrides mode: size 1024, second argument 0 and third
            // print-1, so print 1 passes 0 and print 2 passes 1.
            if( print > 0 ) {
                return SetTextureSize( 1024, 0, print - 1 );
            }
            int v;
            int p;
            // Otherwise mode 3 gives 512 with 1, mode 2 gives 512 with 0, mode 1 gives 256 with 0,
            // and any other value, 0 and negatives included, gives 128 with 0; the second argument
            // is then always 1.
            if( mode == 3 ) {
                v = 512;
                p = 1;
            } else if( mode == 2 ) {
                v = 512;
                p = 0;
            } else if( mode == 1 ) {
                v = 256;
                p = 0;
            } else {
                v = 128;
                p = 0;
            }
            return SetTextureSize( v, 1, p );
        }
        //---------------------------------------------------------------------
        public bool SetFourColumns( bool gm ) {
            //
            bool changed = false;
            // changed records whether the flag flips; the path is rewritten only on a flip and
            // only when GeneratedCardsDir already has text.
            if( IsSideSwapped != gm ) {
                changed = true;
            }
            IsSideSwapped = gm;
            if( changed && StringUtil.HasText( GeneratedCardsDir ) ) {
                // A trailing "/2Cols" or "/4Cols", six characters, is cut before the new segment
                // is added, so "gen/2Cols" becomes "gen" and then "gen/4Cols".
                if( GeneratedCardsDir.EndsWith( "/2Cols" ) || GeneratedCardsDir.EndsWith( "/4Cols" ) ) {
                    GeneratedCardsDir = GeneratedCardsDir.Substring( 0, GeneratedCardsDir.Length-6 );
                }
                if( IsSideSwapped ) {
                    GeneratedCardsDir = GeneratedCardsDir +"/4Cols";
                } else {
                    GeneratedCardsDir = GeneratedCardsDir +"/2Cols";
                }
            }
            return changed;
        }
        //---------------------------------------------------------------------
        public bool IsFourColumns() {
            return IsSideSwapped;
        }
        //---------------------------------------------------------------------
        public bool SelectDeck( int pos ) {
            // pos is checked against DeckCount first, so an out-of-range call changes nothing.
            if( pos < 0 || pos >= DeckCount() ) {
                return false;
            }
            // BackCardIndex is set before the output path, so it keeps the new index even when
            // SetOutputPath fails.
            BackCardIndex = pos;
            // The output path uses the current GeneratedCardsDir, so SetFourColumns must run
            // before this for the right column folder to be used.
            if( !SetOutputPath( GeneratedCardsDir, GetDeckName( pos, (Button)null, false ), true, true ) ) {
                Log2.LogStep( "Could not set generate path" );
                return false;
            }
            return true;
        }
        //---------------------------------------------------------------------
        public sbyte GenerateDeck( string name, sbyte print, bool onlyPrint ) {
            // Returns -1 on failure, 0 when NeedsRegenerate reports nothing to do, and 1
            // otherwise.
            short? num = FindDeckIndex( name );
            if( !num.HasValue ) {
                return -1;
            }
            short p0 = num.Value;
            //
            if( !LoadGenSettings( name ) ) {
                return -1;
            }
            if( !GenerateDeckImages( name, print ) ) {
                return -1;
            }
            // Uses the index found above; when selecting fails, a print-only call still reports 1.
            if( !SelectDeck( p0 ) ) {
                Log2.LogStep( "Could not set generate path" );
                return onlyPrint ? (sbyte)1 : (sbyte)-1;
            }
            if( !NeedsRegenerate() ) {
                return 0;
            }
            // With onlyPrint the cleanup step is skipped and 1 is returned.
            if( onlyPrint ) {
                return 1;
            }
            // A negative result from VerifyAndCleanup is the only failure after this point.
            if( VerifyAndCleanup() < 0 ) {
                return -1;
            }
            return 1;
        }
        //---------------------------------------------------------------------
        private bool ReadStringSetting( string text, string str, ref string v ) {
            // Each Read*Setting returns false without logging when the line does not start with
            // its key, which lets LoadGenSettings chain them with && until one takes the line.
            if( StringUtil.IsNullOrEmpty( text ) ) {
                return false;
            }
            if( !text.StartsWith( str ) ) {
                return false;
            }
            // The expected form is "KEY: value", with everything after the colon and space
            // captured, so "NAME: Red deck" gives "Red deck".
            Regex regex = new Regex( "^" + str + ": (.+)$" );
            Match m = regex.Match( text );
            if( !m.Success ) {
                // A line that starts with the key but does not fit the pattern is logged and
                // returns false, so later readers in the chain still get it.
                Log2.LogStep( "Could not get string '" + str + "' in line: " + text );
                return false;
            }
            v = m.Groups[ 1 ].Value;
            return true;
        }
        //---------------------------------------------------------------------
        private bool ReadFloatSetting( string text, string str, ref float v ) {
            if( StringUtil.IsNullOrEmpty( text ) ) {
                return false;
            }
            if( !text.StartsWith( str ) ) {
                return false;
            }
            Regex regex = new Regex( "^" + str + ": (.+)$" );
            Match m = regex.Match( text );
            if( !m.Success ) {
                Log2.LogStep( "Could not get float '" + str + "' in line: " + text );
                return false;
            }
            // Parsed with the invariant culture, so "1.5" reads the same on every locale; group
            // separators are allowed too, so "1,000.5" gives 1000.5.
            if( !float.TryParse( m.Groups[ 1 ].Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float value ) ) {
                Log2.LogStep( "Value is not a float in line: " + text );
                return false;
            }
            // v is written only on success, so a bad line leaves the default set by
            // LoadGenSettings.
            v = value;
            return true;
        }
        //---------------------------------------------------------------------
        private bool ReadColourSetting( string text, string str, ref Engine.ColourRGB v ) {
            if( StringUtil.IsNullOrEmpty( text ) ) {
                return false;
            }
            if( !text.StartsWith( str ) ) {
                return false;
            }

            // The four-number form is tried first; its fourth value must be 0 and is dropped, so
            // "KEY: 1 0.5 0 0" sets 1, 0.5 and 0.
            Regex regex = new Regex( "^" + str + ": (.+) (.+) (.+) (.+)$" );
            Match m = regex.Match( text );
            if( m.Success ) {
                if( !float.TryParse( m.Groups[ 1 ].Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float x ) ) {
                    Log2.LogStep( "Value 1 is not a float in line: " + text );
                    return false;
                }
                if( !float.TryParse( m.Groups[ 2 ].Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float x2 ) ) {
                    Log2.LogStep( "Value 2 is not a float in line: " + text );
                    return false;
                }
                if( !float.TryParse( m.Groups[ 3 ].Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float x3 ) ) {
                    Log2.LogStep( "Value 3 is not a float in line: " + text );
                    return false;
                }
                if( !float.TryParse( m.Groups[ 4 ].Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float x4 ) ) {
                    Log2.LogStep( "Value 4 is not a float in line: " + text );
                    return false;
                }
                if( x4 != 0f ) {
                    Log2.LogStep( "Value 4 is not zero in line: " + text );
                    return false;
                }
                v.Set( x, x2, x3 );
                return true;
            }

            // A line without a fourth number must match the plain three-number form.
            regex = new Regex( "^" + str + ": (.+) (.+) (.+)$" );
            m = regex.Match( text );
            if( !m.Success ) {
                Log2.LogStep( "Could not get three floats '" + str + "' in line: " + text );
                return false;
            }
            if( !float.TryParse( m.Groups[ 1 ].Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float x5 ) ) {
                Log2.LogStep( "Value 1 is not a float in line: " + text );
                return false;
            }
            if( !float.TryParse( m.Groups[ 2 ].Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float x6 ) ) {
                Log2.LogStep( "Value 2 is not a float in line: " + text );
                return false;
            }
            if( !float.TryParse( m.Groups[  3 ].Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float x7 ) ) {
                Log2.LogStep( "Value 3 is not a float in line: " + text );
                return false;
            }
            v.Set( x5, x6, x7 );
            return true;
        }
        //---------------------------------------------------------------------
        private bool ReadIntSetting( string text, string str, ref int v ) {
            if( StringUtil.IsNullOrEmpty( text ) ) {
                return false;
            }
            if( !text.StartsWith( str ) ) {
                return false;
            }
            Regex regex = new Regex( "^" + str + ": (.+)$" );
            Match m = regex.Match( text );
            if( !m.Success ) {
                Log2.LogStep( "Could not get int '" + str + "' in line: " + text );
                return false;
            }
            // NumberStyles.Integer allows a sign and surrounding spaces but no decimal point or
            // group separators, so "3.0" is rejected.
            if( !int.TryParse( m.Groups[ 1 ].Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int value ) ) {
                Log2.LogStep( "Value is not an int in line: " + text );
                return false;
            }
            v = value;
            return true;
        }
        //---------------------------------------------------------------------
        private bool ReadShortSetting( string text, string str, ref short v ) {
            if( StringUtil.IsNullOrEmpty( text ) ) {
                return false;
            }
            if( !text.StartsWith( str ) ) {
                return false;
            }
            Regex regex = new Regex( "^" + str + ": (.+)$" );
            Match m = regex.Match( text );
            if( !m.Success ) {
                Log2.LogStep( "Could not get short '" + str + "' in line: " + text );
                return false;
            }
            // Values outside -32768 to 32767 fail to parse rather than wrap.
            if( !short.TryParse( m.Groups[ 1 ].Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out short value ) ) {
                Log2.LogStep( "Value is not a short in line: " + text );
                return false;
            }
            v = value;
            return true;
        }
        //---------------------------------------------------------------------
        private bool ReadSByteSetting( string text, string str, ref sbyte v ) {
            if( StringUtil.IsNullOrEmpty( text ) ) {
                return false;
            }
            if( !text.StartsWith( str ) ) {
                return false;
            }
            Regex regex = new Regex( "^" + str + ": (.+)$" );
            Match m = regex.Match( text );
            if( !m.Success ) {
                Log2.LogStep( "Could not get sbyte '" + str + "' in line: " + text );
                return false;
            }
            // The sbyte range is -128 to 127, so "200" is rejected with a log entry.
            if( !sbyte.TryParse( m.Groups[ 1 ].Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out sbyte value ) ) {
                Log2.LogStep( "Value is not an sbyte in line: " + text );
                return false;
            }
            v = value;
            return true;
        }
        //---------------------------------------------------------------------
        private bool ReadSByteSetting( string text, string str, ref short v ) {
            // Overload for short fields: it reads through the sbyte version, so values outside
            // -128 to 127 are rejected even though a short could hold them.
            sbyte value = 0;
            if( !ReadSByteSetting( text, str, ref value ) ) {
                return false;
            }
            v = value;
            return true;
        }
        //---------------------------------------------------------------------
        private bool ReadBoolSetting( string text, string str, ref sbyte v ) {
            // A char flag keeps the value written, as the settings with more than two states
            // (side pips, ranks, court mirroring and pips) are written with theirs.
            return ReadSByteSetting( text, str, ref v );
        }
        //---------------------------------------------------------------------
        private bool ReadBoolSetting( string text, string str, ref bool v ) {
            // This form accepts only 0 or 1; "2" is logged and returns false, and the next reader
            // in the chain then tries the line.
            if( StringUtil.IsNullOrEmpty( text ) ) {
                return false;
            }
            if( !text.StartsWith( str ) ) {
                return false;
            }
            Regex regex = new Regex( "^" + str + ": (.+)$" );
            Match m = regex.Match( text );
            if( !m.Success ) {
                Log2.LogStep( "Could not get bool char '" + str + "' in line: " + text );
                return false;
            }
            if( !int.TryParse( m.Groups[ 1 ].Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int result ) ) {
                Log2.LogStep(  "Value is not a bool char in line: " + text );
                return false;
            }
            if( result < 0 || result > 1 ) {
                Log2.LogStep( "Not a correct bool char value in line: " + text );
                return false;
            }
            v = result > 0;
            
            return true;
        }
        //---------------------------------------------------------------------
        public bool LoadGenSettings( string s ) {
            // Returns false at once on the hybrid phone or tablet class, before any settings are
            // reset.
            if( DeviceDetector.IsHybridPhoneOrTablet() ) {
                Log2.LogStep( "Should not be called." );
                return false;
            }
            // Both targets are reset before the later checks, so a failed load still leaves
            // defaults rather than the previous deck's values.
            RenderSettings = new CardFaceStyle( true );
            DeckSettingsData = default(CardLayout);
            // Another deck's settings end the editing of the deck SaveSettings writes to.
            if( s != settingsDeck ) {
                settingsDeck = null;
            }
            if( !PathsSetUp ) {
                Log2.LogStep( "Decks paths not setup" );
                return false;
            }
            DeckInfo cardDeck = GetDeck( s );
            if( cardDeck == null ) {
                return false;
            }
            // The settings file location comes from the deck, given DecksPath; a null result fails
            // the load.
            string fileLocation = cardDeck.GetSettingsPath( DecksPath, true );
            if( fileLocation == null ) {
                return false;
            }
            FileStore file = new FileStore();
            // A file that cannot be opened is logged and fails the load, leaving the defaults in
            // place.
            if( !file.OpenText( fileLocation, true ) ) {
                Log2.LogStep( "Could not open file: "+ fileLocation );
                return false;
            }
            string text;
            sbyte psv = 0;
            // Each line is offered to the readers in order; the first whose key starts the line
            // and parses takes it, and lines no reader takes are skipped.
            while( ( text = file.ReadLine() ) != null ) {
                // Keys fill RenderSettings fields in the order of this chain; a key that appears
                // twice in the file keeps the later value.
                if( !ReadFloatSetting( text, "MCG_FADE_LEVEL", ref RenderSettings.BorderWidth ) &&
                    !ReadBoolSetting( text, "MCG_USE_BASE_COL", ref RenderSettings.ShowBorder ) &&
                    !ReadColourSetting( text, "MCG_BASE_COL", ref RenderSettings.BaseColour ) &&
                    !ReadFloatSetting( text, "MCG_COURT_CARDS_WIDTH", ref RenderSettings.PaddingRect.W ) && 
                    !ReadFloatSetting( text, "MCG_COURT_CARDS_HEIGHT", ref RenderSettings.PaddingRect.H ) && 
                    !ReadFloatSetting( text, "MCG_COURT_CARDS_X", ref RenderSettings.PaddingRect.X ) && 
                    !ReadFloatSetting( text, "MCG_COURT_CARDS_Y", ref RenderSettings.PaddingRect.Y ) && 
                    !ReadFloatSetting( text, "MCG_COURT_CARDS_ALPHA", ref RenderSettings.TextScale ) && 
                    !ReadBoolSetting( text, "MCG_COURT_CARDS_MIRRORED", ref RenderSettings.RankAlign ) && 
                    !ReadBoolSetting( text, "MCG_COURT_CARDS_TRANS", ref RenderSettings.SuitAlign ) && 
                    !ReadBoolSetting( text, "MCG_ADD_PIPS_TO_COURT_CARDS", ref RenderSettings.IconAlign ) && 
                    !ReadFloatSetting( text, "MCG_COURT_PIPS_X", ref RenderSettings.IconRect.X ) && 
                    !ReadFloatSetting( text, "MCG_COURT_PIPS_Y", ref RenderSettings.IconRect.Y ) && 
                    !ReadFloatSetting( text, "MCG_COURT_PIPS_W", ref RenderSettings.IconRect.W ) && 
                    !ReadFloatSetting( text, "MCG_COURT_PIPS_H", ref RenderSettings.IconRect.H ) && 
                    !ReadIntSetting( text, "MCG_NUM_ACES_PICS", ref RenderSettings.FontIndex ) && 
                    !ReadBoolSetting( text, "MCG_ADD_ACES_CENTER_PIP", ref RenderSettings.Weight ) && 
                    !ReadColourSetting( text, "MCG_HEARTS_COL", ref RenderSettings.HeartsColour ) && 
                    !ReadColourSetting( text, "MCG_SPADES_COL", ref RenderSettings.DiamondsColour ) && 
                    !ReadColourSetting( text, "MCG_DIAMONDS_COL", ref RenderSettings.ClubsColour ) && 
                    !ReadColourSetting( text, "MCG_CLUBS_COL", ref RenderSettings.SpadesColour ) && 
                    !ReadBoolSetting( text, "MCG_SUITS_TRANS", ref RenderSettings.TextAlign ) && 
                    !ReadBoolSetting( text, "MCG_SUITS_NO_COLOURS", ref RenderSettings.IsHighlighted ) && 
                    !ReadBoolSetting( text, "MCG_RANKS_ON", ref RenderSettings.LayerOrder ) && 
                    !ReadFloatSetting( text, "MCG_RANK_X", ref RenderSettings.MarginRect.X ) && 
                    !ReadFloatSetting( text, "MCG_RANK_Y", ref RenderSettings.MarginRect.Y ) && 
                    !ReadFloatSetting( text, "MCG_RANK_W", ref RenderSettings.MarginRect.W ) && 
                    !ReadFloatSetting( text, "MCG_RANK_H", ref RenderSettings.MarginRect.H ) && 
                    !ReadBoolSetting( text, "MCG_RANK_TRANS", ref RenderSettings.Shade ) && 
                    !ReadFloatSetting( text, "MCG_RANK_ALPHA", ref RenderSettings.Rotation ) 
                ) {
                    // When no reader in the first part takes the line, MCG_MAIN_PIPS_ON is tried
                    // next; its sbyte is cast to EdgeStyle, so any -128 to 127 value is accepted
                    // without a check against the defined members.
                    if( ReadSByteSetting( text, "MCG_MAIN_PIPS_ON", ref psv ) ) {
                        RenderSettings.EdgeMode = (EdgeStyle) psv;
                    } else 
                    if( !ReadFloatSetting( text, "MCG_MAIN_PIP_W", ref RenderSettings.InnerSize.W ) && 
                        !ReadFloatSetting( text, "MCG_MAIN_PIP_H", ref RenderSettings.InnerSize.H ) && 
                        !ReadFloatSetting( text, "MCG_MAIN_PIPS_W", ref RenderSettings.InnerRect.W ) && 
                        !ReadFloatSetting( text, "MCG_MAIN_PIPS_H", ref RenderSettings.InnerRect.H ) && 
                        !ReadFloatSetting( text, "MCG_MAIN_PIPS_X", ref RenderSettings.InnerRect.X ) && 
                        !ReadFloatSetting( text, "MCG_MAIN_PIPS_Y", ref RenderSettings.InnerRect.Y ) && 
                        !ReadBoolSetting( text, "MCG_SIDE_PIPS_ON", ref RenderSettings.Layer ) && 
                        !ReadFloatSetting( text, "MCG_SIDE_PIPS_X", ref RenderSettings.OuterRect.X ) && 
                        !ReadFloatSetting( text, "MCG_SIDE_PIPS_Y", ref RenderSettings.OuterRect.Y ) && 
                        !ReadFloatSetting( text, "MCG_SIDE_PIPS_W", ref RenderSettings.OuterRect.W ) && 
                        !ReadFloatSetting( text, "MCG_SIDE_PIPS_H", ref RenderSettings.OuterRect.H ) && 
                        !ReadSByteSetting( text, "DG_BASE_TYPE", ref DeckSettingsData.LeftX ) && 
                        !ReadSByteSetting( text, "DG_SUITS_TYPE", ref DeckSettingsData.LeftY ) && 
                        !ReadSByteSetting( text, "DG_RANKS_TYPE", ref DeckSettingsData.RightX ) && 
                        !ReadSByteSetting( text, "DG_ACES_TYPE", ref DeckSettingsData.RightY ) && 
                        !ReadSByteSetting( text, "DG_KINGS_TYPE", ref DeckSettingsData.Width ) && 
                        !ReadSByteSetting( text, "DG_QUEENS_TYPE", ref DeckSettingsData.Height ) && 
                        !ReadSByteSetting( text, "DG_JACKS_TYPE", ref DeckSettingsData.PaddingX ) 
                    ) {
                        // The default-string keys are matched by prefix and passed to
                        // TryFindSuitIndex with the line, the key followed by ": ", a number and
                        // the field to fill.
                        if( text.StartsWith( "DG_DEFAULT_SHAPE_STR" ) ) {
                            TryFindSuitIndex( text, "DG_DEFAULT_SHAPE_STR: ", 0, ref DeckSettingsData.PaddingY );
                        } else if( text.StartsWith( "DG_DEFAULT_BASE_STR" ) ) {
                            TryFindSuitIndex( text, "DG_DEFAULT_BASE_STR: ", 1, ref DeckSettingsData.OffsetX );
                        } else if( text.StartsWith( "DG_DEFAULT_SUITS_STR" ) ) {
                            TryFindSuitIndex( text, "DG_DEFAULT_SUITS_STR: ", 2, ref DeckSettingsData.OffsetY );
                        } else if( text.StartsWith( "DG_DEFAULT_RANKS_STR" ) ) {
                            TryFindSuitIndex( text, "DG_DEFAULT_RANKS_STR: ", 3, ref DeckSettingsData.MarginX );
                        } else if( text.StartsWith( "DG_DEFAULT_ACES_STR" ) ) {
                            TryFindSuitIndex( text, "DG_DEFAULT_ACES_STR: ", 4, ref DeckSettingsData.MarginY );
                        } else if( text.StartsWith( "DG_DEFAULT_JACKS_STR" ) ) {
                            TryFindSuitIndex( text, "DG_DEFAULT_JACKS_STR: ", 5, ref DeckSettingsData.Layer );
                        } else if( text.StartsWith( "DG_DEFAULT_QUEENS_STR" ) ) {
                            TryFindSuitIndex( text, "DG_DEFAULT_QUEENS_STR: ", 5, ref DeckSettingsData.GapY );
                        } else if( text.StartsWith( "DG_DEFAULT_KINGS_STR" ) ) {
                            TryFindSuitIndex( text, "DG_DEFAULT_KINGS_STR: ", 5, ref DeckSettingsData.GapX );
                        } else {
                            // Any line still left is offered to the DG_ACES_HAVE_CENTER_PIP
                            // reader; its result is not checked, since no reader remains to try.
                            ReadBoolSetting( text, "DG_ACES_HAVE_CENTER_PIP", ref DeckSettingsData.Depth );
                        }
                    }
                }
            }
            // The file is closed after the last line and the load reports success, whatever lines
            // were skipped.
            file.Close();
            return true;
        }
        //---------------------------------------------------------------------
        public bool GenerateDeckImages( string name, sbyte print) {
            // ApplyDeckPreset and SetOptions run before the deck lookup, so they take effect even
            // when the name is unknown.
            ApplyDeckPreset();
            SetOptions( RenderSettings );
            DeckInfo cardDeck	= GetDeck( name );
            if( cardDeck == null ) {
                return false;
            }
            // User decks load their own elements from the deck folder first; a negative result
            // stops generation.
            if( cardDeck.IsUserDeck() && LoadElementsFromDir( cardDeck.GetPath(), false ) < 0 )	{
                return false;
            }
            string text;
            string text2;
            // Slot 0, shapes, is always set: printing uses "Print Shape" with
            // DefaultImageExtension, otherwise GetShapeName gives the name and extension for
            // DeckSettingsData.PaddingY.
            if( print > 0 ) {
                text	= "Print Shape";
                text2	= DefaultImageExtension;
            } else {
                text	= GetShapeName( DeckSettingsData.PaddingY, out text2 ) + " Shape";
            }
            SetElementPath( 0, playerId +"/Element Shapes", text, text2 );
            // Slots 1 to 4 are set only when their type field is 0; a non-zero type leaves
            // whatever the slot already holds.
            if( DeckSettingsData.LeftX == 0 ) {
                // print 2 and print 1 pick the two print base images; any other value uses the
                // base named by OffsetX.
                if( print == 2 ) {
                    text	= "Print2 Base";
                    text2	= DefaultImageExtension;
                } else if( print == 1 ) {
                    text	= "Print Base";
                    text2	= DefaultImageExtension;
                } else  {
                    text	= GetBaseName( DeckSettingsData.OffsetX, out text2 ) + " Base";
                }
                SetElementPath( 1, playerId +"/Element Bases", text, text2 );
            }
            if( DeckSettingsData.LeftY == 0 ) {
                text = GetSuitsName( DeckSettingsData.OffsetY, out text2 ) + " Suits";
                SetElementPath( 2, playerId +"/Element Suits", text, text2 );
            }
            if( DeckSettingsData.RightX == 0 ) {
                text = GetRanksName( DeckSettingsData.MarginX, out text2 ) + " Ranks";
                SetElementPath( 3, playerId +"/Element Ranks", text, text2 );
            }
            if( DeckSettingsData.RightY == 0 ) {
                text = GetAcesName( DeckSettingsData.MarginY, out text2 ) + " Aces";
                SetElementPath( 4, playerId +"/Element Aces", text, text2 );
            }
            // Court slots 7, 6 and 5 take the Jacks, Queens and Kings images from the Courts
            // folder, all named through GetJacksName; a choice of 0 or less passes nulls to
            // SetElementFromSpec instead.
            if( DeckSettingsData.PaddingX == 0 ) {
                if( DeckSettingsData.Layer > 0 ) {
                    text = GetJacksName( DeckSettingsData.Layer, out text2 ) + " Jacks";
                    SetElementPath( 7, playerId +"/Element Courts", text, text2 );
                } else {
                    SetElementFromSpec( 7, null, null );
                }
            }
            if( DeckSettingsData.Height == 0 ) {
                if( DeckSettingsData.GapY > 0 ) {
                    text = GetJacksName( DeckSettingsData.GapY, out text2 ) + " Queens";
                    SetElementPath( 6, playerId +"/Element Courts", text, text2 );
                } else {
                    SetElementFromSpec( 6, null, null );
                }
            }
            if( DeckSettingsData.Width == 0 ) {
                if( DeckSettingsData.GapX > 0 ) {
                    text = GetJacksName( DeckSettingsData.GapX, out text2 ) + " Kings";
                    SetElementPath( 5, playerId +"/Element Courts", text, text2 );
                } else {
                    SetElementFromSpec( 5, null, null );
                }
            }
            // Returns true once the slots are set; it fails only for an unknown deck or a failed
            // user-deck element load.
            return true;
        }
    }
}
