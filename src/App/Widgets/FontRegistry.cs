using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Engine;
using Utilities;
using System.Runtime.CompilerServices;

namespace App.Widgets
{
      /// <summary>
      /// Holds one standard font kept apart from a numbered list of named fonts. Index -1 always
      /// means the standard font, and list positions are the font numbers callers keep.
      /// </summary>
      public partial class FontRegistry
      {
            // Class to contain the information for an individual font
            internal class FontEntry
            {
                  public string Id;
                  // The id (actually the file name)
                  public List<FontStyle> Styles;
                  // The list of styles in the font
                  public TextRenderer.FontSettings Settings;
                  // Font specification
                  public TextRenderer Graphics;
                  // The actual client font. Graphics = null if no font is loaded (it is also null if the program main font is used)
                  public bool IsProgramFont;
                  // True if this entry uses the program main font (i.e. Graphics is null but a font is loaded).
                  public bool IsLoaded;

                  // True if a font is currently loaded.

                  // Constructor
                  public FontEntry()
                  {
                        // Styles and Settings are never null, so registration and lookup can use
                        // them without checks.
                        Styles = new List<FontStyle>();
                        Settings = new TextRenderer.FontSettings("");
                  }

                  // Clear out stuff
                  public void Reset()
                  {
                        // Releasing before dropping the reference lets a reused entry start with
                        // no renderer and IsLoaded false.
                        if (Graphics != null)
                        {
                              Graphics.ReleaseFont();
                              Graphics = null;
                        }
                        Id = null;
                        Settings = new TextRenderer.FontSettings("");
                        IsLoaded = false;
                        IsProgramFont = false;
                        Styles.Clear();
                  }
            }

            // Structure for a font coloured style
            public struct FontStyle
            {
                  public string StyleName;
                  // The name of the colour style
                  public Vector2 Size;
                  // The size of the styled font
                  public ColourRGBA Colour;
                  // The colour of the font
            }

            private DisplayProfile profile;
            // The display profile
            private WindowManager windowManager;
            // The window manager
            private bool fontsLoaded;
            // True if all fonts have been loaded
            private List<FontEntry> fonts;
            // Font list
            private FontEntry standardFont;
            // Standard font information

            // The number of fonts
            public int CountFonts()
            {
                  return fonts.Count;
            }

            // Constructor
            public FontRegistry(DisplayProfile displayProfile, WindowManager manager)
            {
                  profile = displayProfile;
                  windowManager = manager;
                  fonts = new List<FontEntry>();
                  standardFont = new FontEntry();
            }

            // Specifies a font in the font manager (id is the filename)
            // This function can also be used to specify the standard font (id is null)
            // id : Font id (null for the standard font)
            // settings : The font specifier (must be null if useProgramFont is true)
            // useProgramFont : If true then the program main font is used

            // Returns: >= 0 font number if an id is given, 1 for the standard font
            // -2 if error
            public int RegisterFont(string id, TextRenderer.FontSettings settings, bool useProgramFont)
            {
                  // Check parameters
                  if (id != null && id.Length == 0)
                  {
                        // A null id selects the standard font, but an empty string is rejected so
                        // it can't look like a free slot.
                        Log2.LogStep("Empty id");
                        return -2;
                  }
                  // Exactly one source is allowed. Either the program font with no settings, or
                  // settings without the program font.
                  if (useProgramFont && settings != null)
                  {
                        Log2.LogNoteD(null);
                        return -2;
                  }
                  if (!useProgramFont && settings == null)
                  {
                        Log2.LogNoteD(null);
                        return -2;
                  }

                  // Find a spec (make sure it hasn't been used yet)
                  int index = -1;
                  if (id != null)
                  {
                        // Ids must be unique among named fonts, so a second registration of the
                        // same id fails rather than replacing the first.
                        for (int k = 0; k < CountFonts(); k++)
                        {
                              if (id.Equals(fonts[k].Id))
                              {
                                    Log2.LogStep("Font already created: " + id);
                                    return -2;
                              }
                        }

                        // Look for an empty spec
                        for (int l = 0; l < CountFonts(); l++)
                        {
                              // A slot whose Id is blank is reused before the list grows, which
                              // keeps existing font numbers stable.
                              if (StringUtil.A(fonts[l].Id))
                              {
                                    index = l;
                                    // Setting the counter past the end stops the loop at the first
                                    // free slot.
                                    l = CountFonts();
                              }
                        }
                        if (index < 0)
                        {
                              // We need to add a new spec to the list.
                              index = CountFonts();
                        }
                  }

                  // Load up a spec
                  FontEntry entry = null;
                  // index stays -1 only when id is null, so the standard entry is chosen.
                  // Otherwise index is either an existing slot or Count, which appends.
                  if (index < 0)
                  {
                        // It's the standard one
                        entry = standardFont;
                  }
                  else if (index < CountFonts())
                  {
                        // It's an existing one
                        entry = fonts[index];
                  }
                  else
                  {
                        // A new one
                        entry = new FontEntry();
                        // The entry is added before the loaded check below, so it stays in the
                        // list even when that check returns -2.
                        fonts.Add(entry);
                  }

                  // Check if it is loaded already
                  if (entry.IsLoaded)
                  {
                        // A loaded font must be removed before it can be registered again.
                        // Settings are not overwritten while loaded.
                        Log2.LogStep("Font is already loaded");
                        return -2;
                  }

                  // Store the font details
                  if (useProgramFont)
                  {
                        entry.IsProgramFont = true;
                  }
                  else
                  {
                        // Settings are copied into the entry's existing object through A rather
                        // than replaced.
                        entry.Settings.A(settings);
                  }
                  if (id != null)
                  {
                        entry.Id = id;
                  }
                  else
                  {
                        // The standard entry gets a fixed non-empty id because LoadFonts and
                        // LoadFontEntry skip entries whose Id is empty.
                        entry.Id = "MWIN_STANDARD_FONT";
                  }
                  if (id != null)
                  {
                        return index;
                  }
                  // The standard font returns 1 rather than its -1 index, so callers can't tell it
                  // from the named font at index 1 by the return value alone.
                  return 1;
            }

            // Create the standard font from the given settings
            public bool AddFontSettings(TextRenderer.FontSettings settings)
            {
                  if (RegisterFont(null, settings, false) < 0)
                  {
                        return false;
                  }
                  return true;
            }

            // Create the standard font from the program main font
            public bool AddStandardFont()
            {
                  if (RegisterFont(null, null, true) < 0)
                  {
                        return false;
                  }
                  return true;
            }

            // Specifies a (non-standard) font in the font manager (id is the filename).
            // id : Font id
            // settings : The font specifier
            public int RegisterNamedFont(string id, TextRenderer.FontSettings settings)
            {
                  // Check the font id
                  if (string.IsNullOrEmpty(id))
                  {
                        Log2.LogStep("No id specified");
                        return -2;
                  }
                  return RegisterFont(id, settings, false);
            }

            // Specifies a (non-standard) font that uses the program main font
            public int RegisterProgramFont(string id)
            {
                  // Check the font id
                  if (string.IsNullOrEmpty(id))
                  {
                        Log2.LogStep("No id specified");
                        return -2;
                  }
                  return RegisterFont(id, null, true);
            }

            // Add another style to an existing font
            // fontIndex : Font number. If -1 then the standard font is used
            // styleName : Name of font style (can't be null or empty)
            // width : Width of font style
            // height : Height of font style
            // colour : Font colour
            // Returns the style number if it succeeds, -1 if there is a problem.
            public int AddStyle(int fontIndex, string styleName, float width, float height, ColourRGBA colour)
            {
                  // -1 selects the standard font. Any other negative number, or one at Count or
                  // above, is rejected.
                  FontEntry entry;
                  if (fontIndex == -1)
                  {
                        entry = standardFont;
                  }
                  else if (fontIndex >= 0 && fontIndex < CountFonts())
                  {
                        entry = fonts[fontIndex];
                  }
                  else
                  {
                        Log2.LogStep("Bad font num : " + fontIndex.ToString() + "(" + CountFonts().ToString() + ")");
                        return -1;
                  }
                  // Style names are not checked for duplicates. FindStyle returns the first match,
                  // so a later style with the same name is never found.
                  if (StringUtil.A(styleName) || width <= 0f || height <= 0f)
                  {
                        Log2.LogErrorCode(Log2.ErrorKind.IncorrectParameters);
                        return -1;
                  }
                  FontStyle style;
                  style.StyleName = styleName;
                  style.Size = new Vector2(width, height);
                  style.Colour = colour;
                  entry.Styles.Add(style);
                  // The style number is its position, so the first style of a font is 0.
                  return entry.Styles.Count - 1;
            }

            // Get the style
            // fontIndex : Font number. If -1 then the standard font is used
            // styleName : Name of font style (can't be null/empty)
            // Returns the style specifier or nothing if there is no font or style
            public FontStyle? FindStyle(int fontIndex, string styleName)
            {
                  FontEntry entry;
                  if (fontIndex == -1)
                  {
                        entry = standardFont;
                  }
                  else if (fontIndex >= 0 && fontIndex < CountFonts())
                  {
                        entry = fonts[fontIndex];
                  }
                  else
                  {
                        Log2.LogStep("Bad font num : " + fontIndex.ToString() + "(" + CountFonts().ToString() + ")");
                        return null;
                  }
                  if (StringUtil.A(styleName))
                  {
                        Log2.LogErrorCode(Log2.ErrorKind.IncorrectParameters);
                        return null;
                  }
                  for (int k = 0; k < entry.Styles.Count; k++)
                  {
                        // Styles are compared with ordinal equality on the stored name. A style
                        // stored with a null name would throw here.
                        if (entry.Styles[k].StyleName.Equals(styleName))
                        {
                              return entry.Styles[k];
                        }
                  }
                  Log2.LogStep("Font style '" + styleName + "' not found in font " + fontIndex.ToString() + ".");
                  return null;
            }

            // Unload and remove the font
            // id : Font id (will be the filename). If null the standard font is used
            public bool RemoveFont(string id)
            {
                  // Get the font spec
                  int index = -1;
                  if (id != null)
                  {
                        // Find the right one
                        for (int i = 0; i < CountFonts(); i++)
                        {
                              // Named-font lookup here goes through StringUtil.A, while
                              // RegisterFont and GetNamedFontGraphics use string.Equals.
                              if (StringUtil.A(id, fonts[i].Id))
                              {
                                    index = i;
                                    i = CountFonts();
                              }
                        }
                        if (index < 0)
                        {
                              Log2.LogStep("Font " + id + " does not exist");
                              return false;
                        }
                  }

                  // Get font info
                  FontEntry entry;
                  // When id is null, index stays -1 and the standard entry is cleared but never
                  // removed.
                  if (index == -1)
                  {
                        entry = standardFont;
                  }
                  else if (index >= 0 && index < CountFonts())
                  {
                        entry = fonts[index];
                  }
                  else
                  {
                        Log2.LogStep("Bad font num " + index.ToString() + " (" + CountFonts().ToString() + ")");
                        return false;
                  }
                  // Rejects an entry that claims to be loaded but has no id.
                  if (string.IsNullOrEmpty(entry.Id) && entry.IsLoaded)
                  {
                        Log2.LogStep("Font does not exist");
                        return false;
                  }

                  // Clear stuff out
                  if (entry.Graphics != null)
                  {
                        entry.Graphics.ReleaseFont();
                        entry.Graphics = null;
                  }
                  if (entry.IsLoaded)
                  {
                        entry.Settings = new TextRenderer.FontSettings("");
                        entry.IsLoaded = false;
                  }
                  // Reset also clears the id and styles, so a standard font has to be registered
                  // again after removal.
                  entry.Reset();

                  // Remove the entry from the spec list if it is not the standard one
                  if (id != null && (index >= 0 && index < fonts.Count))
                  {
                        // RemoveAt shifts every later font down by one, so font numbers held by
                        // callers for later fonts become wrong.
                        fonts.RemoveAt(index);
                  }

                  // All done
                  return true;
            }

            // Unload standard font
            public bool RemoveStandardFont()
            {
                  return RemoveFont(null);
            }

            // Unload a named font
            // id : Font id (the file name of the font)
            public bool RemoveNamedFont(string id)
            {
                  if (string.IsNullOrEmpty(id))
                  {
                        Log2.LogStep("No id specified");
                        return false;
                  }
                  return RemoveFont(id);
            }
            // Unload all named fonts
            public void RemoveNamedFonts()
            {
                  // Walks backwards because each removal shifts later entries down. A forward walk
                  // would skip the entry after each removed one.
                  for (int i = CountFonts() - 1; i >= 0; i--)
                  {
                        if (!string.IsNullOrEmpty(fonts[i].Id))
                        {
                              RemoveNamedFont(fonts[i].Id);
                        }
                  }
            }

            // Unload standard and named fonts
            public void ClearFonts()
            {
                  // The standard font is reset in place, the named fonts are removed one by one,
                  // and then the list is cleared to drop any blank slots that remain.
                  RemoveStandardFont();
                  RemoveNamedFonts();
                  fonts.Clear();
            }

            // Load all fonts that do not actually have a font currently loaded
            // Returns false if at least one is not able to load
            public bool LoadFonts()
            {
                  bool allLoaded = true;
                  // Starts at -1 so the standard font is loaded in the same pass as the named
                  // fonts.
                  for (int i = -1; i < CountFonts(); i++)
                  {
                        FontEntry entry;
                        if (i == -1)
                        {
                              entry = standardFont;
                        }
                        else
                        {
                              entry = fonts[i];
                        }
                        // Blank slots and failures are skipped rather than aborting, so one bad
                        // font doesn't stop the others from loading.
                        if (string.IsNullOrEmpty(entry.Id) || !LoadFontEntry(entry))
                        {
                              if (i >= 0)
                              {
                                    // Don't count the standard one in the "whether it succeeded" checking
                                    allLoaded = false;
                              }
                        }
                  }
                  // Because the standard font is left out of the result, fontsLoaded can be true
                  // while the standard font failed to load.
                  fontsLoaded = allLoaded;
                  return allLoaded;
            }

            // Load a font that does not actually have a font currently loaded
            private bool LoadFontEntry(FontEntry entry)
            {
                  if (entry == null || string.IsNullOrEmpty(entry.Id))
                  {
                        Log2.LogErrorCode(Log2.ErrorKind.IncorrectParameters);
                        return false;
                  }
                  if (entry.IsLoaded)
                  {
                        // Already loaded (this isn't an error message)
                        return true;
                  }
                  // A program-font entry needs no asset name. Any other entry needs a Source
                  // before a renderer is created.
                  if (!entry.IsProgramFont && StringUtil.A(entry.Settings.Source))
                  {
                        Log2.LogStep("No font asset name.");
                        return false;
                  }
                  // A renderer left over while IsLoaded is false is released first so it isn't
                  // replaced without being freed.
                  if (entry.Graphics != null)
                  {
                        Log2.LogHint("Font was not null.");
                        entry.Graphics.ReleaseFont();
                        entry.Graphics = null;
                  }
                  if (entry.IsProgramFont)
                  {
                        if (profile.MainFont == null)
                        {
                              Log2.LogStep("No program main font.");
                              return false;
                        }
                        // The program font is shared through profile.MainFont, and the entry keeps no
                        // renderer of its own. Graphics stays null.
                        if (!profile.MainFont.EnsureFontLoaded())
                        {
                              Log2.LogStep("Could not create program main font graphics.");
                              return false;
                        }
                  }
                  else
                  {
                        entry.Graphics = new TextRenderer(profile, entry.Settings);
                        // When loading fails, the new renderer stays in Graphics with IsLoaded
                        // false. The next load attempt releases it first.
                        if (!entry.Graphics.LoadFont())
                        {
                              Log2.LogStep("Could not create font graphics.");
                              return false;
                        }
                  }
                  // IsLoaded is set only after a successful load, so a failed entry is retried by
                  // the next LoadFonts.
                  entry.IsLoaded = true;
                  return true;
            }

            // Load all fonts that do not actually have a font currently loaded
            // Returns false if at least one named font is not able to load
            public bool LoadAllFonts()
            {
                  return LoadFonts();
            }

            // Unload all fonts
            public void UnloadFonts()
            {
                  // Keeps ids, settings and styles so LoadFonts can reload the same fonts later.
                  for (int i = -1; i < CountFonts(); i++)
                  {
                        FontEntry entry;
                        if (i == -1)
                        {
                              entry = standardFont;
                        }
                        else
                        {
                              entry = fonts[i];
                        }
                        if (entry.Graphics != null)
                        {
                              entry.Graphics.ReleaseFont();
                              entry.Graphics = null;
                        }
                        // Program-font entries only drop their flag here. The shared profile.MainFont
                        // font is not released by this registry.
                        entry.IsLoaded = false;
                  }
                  fontsLoaded = false;
            }

            // Unload all fonts and delete the actual objects
            private void ReleaseAllFonts()
            {
                  UnloadFonts();
                  for (int i = -1; i < CountFonts(); i++)
                  {
                        FontEntry entry;
                        if (i == -1)
                        {
                              entry = standardFont;
                        }
                        else
                        {
                              entry = fonts[i];
                        }
                        if (entry.Graphics != null)
                        {
                              entry.Graphics.ReleaseFont();
                              entry.Graphics = null;
                        }
                  }
                  fontsLoaded = false;
            }

            // Check if it's ok
            public bool AreFontsLoaded()
            {
                  return fontsLoaded;
            }

            // Get font graphics for a font number (-1 is the standard font)
            internal TextRenderer GetFontGraphics(int index, bool logErrors = true)
            {
                  // Only the standard font gets the logErrors flag. The index lookup never logs.
                  if (index == -1)
                  {
                        return GetStandardFontGraphics(logErrors);
                  }
                  if (index < -1)
                  {
                        return null;
                  }
                  return GetFontGraphicsByIndex(index);
            }

            // Get font graphics for the standard font
            public TextRenderer GetStandardFontGraphics(bool logErrors = true)
            {
                  if (standardFont.IsLoaded)
                  {
                        if (standardFont.IsProgramFont)
                        {
                              // A program-font entry returns the shared profile font, not its own
                              // Graphics, which is null.
                              return profile.MainFont;
                        }
                        return standardFont.Graphics;
                  }
                  if (logErrors)
                  {
                        Log2.LogStep("No standard font is loaded.");
                  }
                  return null;
            }

            // Get font graphics
            // id : Font id (name of file)
            // Returns the graphics. -- null if fail
            public TextRenderer GetNamedFontGraphics(string id, bool logErrors)
            {
                  // Check id and search for font
                  if (string.IsNullOrEmpty(id))
                  {
                        Log2.LogStep("No id specified");
                        return null;
                  }
                  for (int i = 0; i < CountFonts(); i++)
                  {
                        if (id.Equals(fonts[i].Id))
                        {
                              if (fonts[i].IsLoaded)
                              {
                                    if (fonts[i].IsProgramFont)
                                    {
                                          return profile.MainFont;
                                    }
                                    return fonts[i].Graphics;
                              }
                              // An id that is registered but not loaded returns null without
                              // logging, unlike an unknown id.
                              return null;
                        }
                  }

                  // Not found
                  if (logErrors)
                  {
                        Log2.LogStep("Font " + id + " does not exist");
                  }
                  return null;
            }

            // Get font graphics by number
            public TextRenderer GetFontGraphicsByIndex(int index)
            {
                  if (index < 0 || index >= CountFonts())
                  {
                        return null;
                  }
                  if (fonts[index].IsLoaded)
                  {
                        if (fonts[index].IsProgramFont)
                        {
                              return profile.MainFont;
                        }
                        return fonts[index].Graphics;
                  }
                  return null;
            }

            // Get the index of a font id -- returns -1 for the default font, -2 if it does not exist
            public int FindFontIndex(string id, bool logErrors = true)
            {
                  if (string.IsNullOrEmpty(id))
                  {
                        return -2;
                  }
                  // Reserved names come before the list search, so a font registered under one of
                  // these ids can't be reached by name here.
                  if (id.Equals("MWIN_FONT_DEFAULT"))
                  {
                        return -1;
                  }
                  if (id.Equals("MWIN_FONT_NONE"))
                  {
                        return -2;
                  }
                  for (int i = 0; i < CountFonts(); i++)
                  {
                        if (StringUtil.A(id, fonts[i].Id))
                        {
                              return i;
                        }
                  }
                  if (logErrors)
                  {
                        Log2.LogStep("Font " + id + " does not exist");
                  }
                  return -2;
            }

            // Destructor
            ~FontRegistry()
            {
                  // Runs on the finaliser thread whenever the garbage collector reaches the
                  // registry, and releases every renderer it still holds.
                  ReleaseAllFonts();
            }
      }
}
