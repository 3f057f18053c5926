using System;
using System.Collections.Generic;
using System.Reflection;
using Engine;
using Utilities;
using App.Core;

namespace App.Widgets
{
  /// <summary>
  /// Handles textures and button backgrounds.
  /// </summary>
  public partial class Renderer
  {
    //Number of button states
    public const int StateCount = (int)State.Disabled + 1;

    //Number of standard button textures
    public const int StdTexCount = (int)StandardTexture.Outline + 1;

    //Number of standard overlays
    public const int StdOverlayCount = (int)StdOverlay.Refresh + 1;

    //The display profile
    private DisplayProfile Profile;

    //The screen metrics
    private Metrics ScreenMetrics;

    //The window manager
    private WindowManager Manager;

    //Whether the textures are loaded
    private bool BaseTexturesLoaded;

    //Every texture
    public List<TextureSource> textureSources = new List<TextureSource>();

    //Every texture button that can be drawn
    public List<TextureButton> buttons = new List<TextureButton>();

    //Standard button textures and overlay icons
    private int[] StdTexButs = new int[StdTexCount];
    private int[] StdOverlays = new int[StdOverlayCount];

    /// <summary>
    /// A slot value of -1 means no button is bound. Every slot starts unbound.
    /// </summary>
    internal Renderer(DisplayProfile profile, WindowManager manager)
    {
      Profile = profile;
      Manager = manager;
      ScreenMetrics = profile.GetMetrics();

      //Init overlays and defaults
      for (int i = 0; i < StdTexCount; i++)
        StdTexButs[i] = -1;
      for (int i = 0; i < StdOverlayCount; i++)
        StdOverlays[i] = -1;
    }

    /// <summary>
    /// Add a texture to be loaded later.
    /// Returns false in the event of failure.
    /// </summary>
    /// <param name="name">The name of the texture.</param>
    /// <param name="filename">The filepath of the texture.</param>
    public bool AddTextureSource(string name, string filename, bool alpha, Texture.RenderPass loadMode)
    {
      //Check for empty filename
      if (string.IsNullOrEmpty(filename))
      {
        Log2.LogStep("No filename passed in");
        return false;
      }

      //If the file doesn't exist, look for another version of it
      if (!FileStore.Exists(filename, false))
      {
        bool found = false;

        //Try the graphics folder inside the assets folder
        if (filename.StartsWith(DeviceDetector.AssetsFolder + "/") &&
            !filename.StartsWith(DeviceDetector.AssetsFolder + "/Graphics/"))
        {
          // Paths under the assets folder are retried inside its Graphics subfolder. For example,
          // AssetsFolder + "/ui/a.png" becomes AssetsFolder + "/Graphics/ui/a.png".
          string xnb_filename = DeviceDetector.AssetsFolder + "/Graphics/" + filename.Substring(DeviceDetector.AssetsFolder.Length + 1);

          //Switch the filepath if the new one exists and stop
          if (FileStore.Exists(xnb_filename, false))
          {
            filename = xnb_filename;
            found = true;
          }
          else if (!xnb_filename.EndsWith(".xnb"))
          {
            // This replaces the last four characters, so it only swaps a dot plus a three-letter
            // extension, such as ".png", for ".xnb".
            string converted = xnb_filename.Substring(0, xnb_filename.Length - 4) + ".xnb";

            if (FileStore.Exists(converted, false))
            {
              filename = converted;
              found = true;
            }
          }
        }

        //If the file could not be found, and is not already converted,
        //try once more, but with a converted version
        //Example: "Patterns/pattern_001.png" into "Patterns/pattern_001.xnb"
        if (!found && !filename.EndsWith(".xnb"))
        {
          // If the Graphics lookup failed, filename still holds the caller's path, so this
          // fallback applies to the original location.
          string xnb_filename = filename.Substring(0, filename.Length - 4) + ".xnb";

          //Switch the filepath if the new one exists and stop
          if (FileStore.Exists(xnb_filename, false))
          {
            filename = xnb_filename;
            found = true;
          }
        }

        if (found == false)
        {
          // On failure filename has not been changed, so the log shows the path the caller passed
          // in.
          Log2.LogStep("File does not exist: " + filename);
          return false;
        }
      }

      //Create the texture object and give it to the list
      var t = new TextureSource
      {
        Id = name,
        Path = filename,
        UsePremultiplied = alpha,
        LoadMode = loadMode
      };
      // Duplicate ids are not rejected. Name lookups return the earliest match. Buttons store
      // positions in this list, so entries must never be reordered or removed one at a time.
      textureSources.Add(t);
      return true;
    }

    /// <summary>
    /// Adds a simple texture (ID, filename).
    /// </summary>
    /// <param name="name">The name of the texture.</param>
    /// <param name="filename">The filepath of the texture.</param>
    public bool AddTexture(string name, string filename)
    {
      if (StringUtil.IsNullOrEmpty(filename))
      {
        Log2.LogNoteD(null);
        return false;
      }

      // Images with an alpha channel are registered premultiplied for the blended pass. All other
      // images use the opaque pass.
      if (Texture.HasAlphaChannel(filename, false))
      {
        return AddTextureSource(name, filename, true, Texture.RenderPass.Blended);
      }

      return AddTextureSource(name, filename, false, Texture.RenderPass.Opaque);
    }

    /// <summary>
    /// Add a texture button.
    /// </summary>
    /// <param name="name">The name of the button.</param>
    public TextureButton CreateButton(string name, string normal_tex, TexCoords normal_tc,
                         string high_tex, TexCoords high_tc, string pressed_tex, TexCoords press_tc, string disabled_tex, TexCoords dis_tc)
    {
      if (string.IsNullOrEmpty(name))
      {
        Log2.LogStep("Invalid ID passed in");
        return null;
      }

      //Check for duplicate IDs
      for (int i = 0; i < buttons.Count; i++)
      {
        // Button names must be unique; the comparison uses string.Equals. Buttons whose names were
        // cleared to null never match.
        if (name.Equals(buttons[i].GetId()))
        {
          Log2.LogStep("Texture button already exits: " + name);
          return null;
        }
      }

      //Actually allocate and add the texture button
      TextureButton t = new TextureButton();
      t.SetId(name);

      //Set the 4 different textures
      if (!string.IsNullOrEmpty(normal_tex))   SetStateTexture(t, State.Normal, normal_tex, normal_tc);
      if (!string.IsNullOrEmpty(high_tex))     SetStateTexture(t, State.High, high_tex, high_tc);
      if (!string.IsNullOrEmpty(pressed_tex))  SetStateTexture(t, State.Pressed, pressed_tex, press_tc);
      if (!string.IsNullOrEmpty(disabled_tex)) SetStateTexture(t, State.Disabled, disabled_tex, dis_tc);

      //Default layout
      t.HorizontalMode = 1;
      t.LeftCapUv = 0f;
      t.VerticalMode = 1;
      t.BottomCapUv = 0f;
      t.HorizontalCapWidth = 16f;
      t.VerticalCapHeight = 16f;

      // The position in buttons is the id used by the standard slots and the draw methods. The
      // list is only appended to or cleared as a whole, so existing ids stay valid.
      buttons.Add(t);
      return buttons[buttons.Count - 1];
    }

    /// <summary>
    /// Add a texture button using a single texture for all states.
    /// </summary>
    /// <param name="name">The name of the button.</param>
    /// <param name="tex">The texture for every state.</param>
    /// <param name="tc">The texture coordinates for every state.</param>
    public TextureButton CreateUniformButton(string name, string tex, TexCoords tc)
    {
      return CreateButton(name, tex, tc, tex, tc, tex, tc, tex, tc);
    }

    /// <summary>
    /// Add a texture button with a normal state texture and optional different state textures.
    /// </summary>
    /// <param name="name">The name of the button.</param>
    /// <param name="high">The high state of the button.</param>
    /// <param name="pressed">The pressed state of the button.</param>
    /// <param name="disabled">The optional disabled state of the button.</param>
    public TextureButton CreateButtonWithStates(string name, string tex, string high,
                         string pressed, string disabled)
    {
      // All states start with the normal texture and then get overridden one by one. An empty name
      // keeps that state on the normal texture.
      TextureButton t = CreateUniformButton(name, tex, new TexCoords(true));
      if (t == null)
        return null;

      //Set different states
      if (!string.IsNullOrEmpty(high))     SetStateTexture(t, State.High, high, new TexCoords(true));
      if (!string.IsNullOrEmpty(pressed))  SetStateTexture(t, State.Pressed, pressed, new TexCoords(true));
      if (!string.IsNullOrEmpty(disabled)) SetStateTexture(t, State.Disabled, disabled, new TexCoords(true));

      return t;
    }

    /// <summary>
    /// Add a button that uses a texture for all states.
    /// </summary>
    /// <param name="name">The name of the button.</param>
    /// <param name="tex_name">The name of the texture.</param>
    public TextureButton AddButton(string name, string tex_name)
    {
      return CreateUniformButton(name, tex_name, new TexCoords(true));
    }

    /// <summary>
    /// Add a texture and a button of the same name that uses it.
    /// </summary>
    /// <param name="name">The name of the button.</param>
    /// <param name="filename">The filename of the texture.</param>
    public TextureButton AddButtonFromSource(string name, string filename, bool alpha, Texture.RenderPass loadMode)
    {
      if (!AddTextureSource(name, filename, alpha, loadMode))
        return null;

      // The button looks up its texture by name, so if an earlier texture was registered with the
      // same name, that earlier texture is used.
      return AddButton(name, name);
    }

    /// <summary>
    /// Add a texture and a button of the same name that uses it, with default settings.
    /// </summary>
    /// <param name="filename">The filename of the texture.</param>
    public TextureButton AddPlainButton(string name, string filename)
    {
      return AddButtonFromSource(name, filename, false, Texture.RenderPass.Opaque);
    }

    /// <summary>
    /// Set all the states of a button to match its normal state.
    /// </summary>
    /// <param name="name">The name of the button.</param>
    private bool MatchNormalState(string name)
    {
      if (string.IsNullOrEmpty(name))
      {
        Log2.LogStep("Invalid ID passed in");
        return false;
      }

      //Find the texbut with the ID
      int pos = -1;
      for (int i = 0; i < buttons.Count; i++)
      {
        if (name.Equals(buttons[i].GetId()))
        {
          pos = i;
        }
      }
      if (pos < 0)
      {
        Log2.LogStep("Could not find texture button: " + name);
        return false;
      }

      TextureButton t = buttons[pos];
      StateImage normal = t.States[(int)State.Normal];

      if (normal.TextureIndex < 0)
      {
        Log2.LogStep("No normal state texture set on button: " + name);
        return false;
      }

      // The loop starts at 1 to skip Normal, which is index 0 and the source of the copy.
      for (int i = 1; i < StateCount; i++)
      {
        //Get the state
        StateImage state = t.States[i];

        //Set the background, colour and tcs to just match the normal state
        Log2.LogNoteY(null);
        DataHelpers.CopyMembers(state, normal);
      }

      return true;
    }

    /// <summary>
    /// Set a texture button texture.
    /// </summary>
    /// <param name="texbut">The texbut.</param>
    /// <param name="state">The state of the texture.</param>
    /// <param name="tex_name">The name of the texture.</param>
    /// <param name="tc">The texture coordinates.</param>
    private bool SetStateTexture(TextureButton texbut, State state, string tex_name, TexCoords tc)
    {
      // The state is emptied before validating, so a failed call leaves it with no texture, and
      // drawing then uses the normal image.
      if (texbut != null)
      {
        //Invalidate the background in case bad arguments are passed
        texbut.States[(int)state].TextureIndex = -1;
      }

      if (texbut == null || string.IsNullOrEmpty(tex_name))
      {
        Log2.LogStep("Invalid parameters passed in");
        return false;
      }

      //Find the texture by name
      int pos = -1;
      for (int i = 0; i < textureSources.Count; i++)
      {
        if (StringUtil.IsEqualTo(textureSources[i].Id, tex_name))
        {
          pos = i;
          // Setting i to Count ends the loop, so the first texture with a matching id wins.
          i = textureSources.Count;
        }
      }
      if (pos < 0)
      {
        Log2.LogStep("Texture does not exist: " + tex_name);
        return false;
      }

      //Set the entire state
      StateImage image = texbut.States[(int)state];
      image.TextureIndex = pos;
      image.Coords.CopyFrom(in tc);

      return true;
    }

    /// <summary>
    /// Set a texture button texture.
    /// </summary>
    /// <param name="name">The name of the button.</param>
    /// <param name="state">The state.</param>
    /// <param name="tex_name">The name of the texture.</param>
    /// <param name="tc">The texture coords.</param>
    private bool SetStateTexture(string name, State state, string tex_name, TexCoords tc)
    {
      if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(tex_name))
      {
        Log2.LogStep("Invalid parameters passed in");
        return false;
      }

      //Get the texbut
      int texbutid = GetButtonIndex(name);
      // GetButtonIndex already logs a miss, so a missing button produces two log lines.
      if (texbutid < 0)
      {
        Log2.LogStep("Texture Button does not exist: " + name);
        return false;
      }

      //The texbut exists now, so just set it like normal
      return SetStateTexture(buttons[texbutid], state, tex_name, tc);
    }

    /// <summary>
    /// Configure how a texbut is split into fixed caps and a stretched middle when drawn.
    /// </summary>
    /// <param name="name">The name of the texbut.</param>
    /// <param name="horizontalMode">The horizontal split mode.</param>
    /// <param name="leftCapUv">The texture coordinate where the left cap ends.</param>
    /// <param name="horizontalCapWidth">The width of the left and right caps in pixels.</param>
    /// <param name="verticalMode">The vertical split mode.</param>
    /// <param name="bottomCapUv">The texture coordinate where the top cap ends.</param>
    /// <param name="verticalCapHeight">The height of the top and bottom caps in pixels.</param>
    public bool SetButtonLayout(string name, int horizontalMode, float leftCapUv, float horizontalCapWidth,
                                int verticalMode, float bottomCapUv, float verticalCapHeight)
    {
      //Get the texbut
      int texbutid = GetButtonIndex(name);
      if (texbutid < 0)
      {
        Log2.LogStep("Texture Button does not exist: " + name);
        return false;
      }

      //Set the values
      TextureButton texbut = buttons[texbutid];
      // None of these values are range-checked. Modes above 1 enable slicing in DrawButtonRect,
      // and mode 3 on the vertical axis drops the bottom cap.
      texbut.HorizontalMode = horizontalMode;
      texbut.LeftCapUv = leftCapUv;
      texbut.HorizontalCapWidth = horizontalCapWidth;
      texbut.VerticalMode = verticalMode;
      texbut.BottomCapUv = bottomCapUv;
      texbut.VerticalCapHeight = verticalCapHeight;

      return true;
    }

    /// <summary>
    /// Set the pixels to expand a texbut by when drawn.
    /// </summary>
    /// <param name="name">The name of the texbut.</param>
    /// <param name="up">The horizontal expand pixels, split between both sides.</param>
    /// <param name="down">The pixels to move up and expand by.</param>
    /// <param name="multiple">The extra height in pixels.</param>
    public bool SetButtonPadding(string name, float up, float down, float multiple)
    {
      //Get the texbut
      int texbutid = GetButtonIndex(name);
      if (texbutid < 0)
      {
        Log2.LogStep("Texture Button does not exist: " + name);
        return false;
      }

      //Set expanded pixels
      TextureButton texbut = buttons[texbutid];
      texbut.PaddingX = up;
      texbut.PaddingY = down;
      texbut.PaddingHeight = multiple;

      return true;
    }

    /// <summary>
    /// Set the texbut padding, using half the given pixels for the vertical values.
    /// </summary>
    /// <param name="name">The name of the texbut.</param>
    /// <param name="up">The horizontal expand pixels.</param>
    /// <param name="pixels">The vertical pixels.</param>
    public bool SetButtonOffset(string name, float up, float pixels, float multiple, float extra)
    {
      // The half value goes into both PaddingY and PaddingHeight, so the button grows equally up
      // and down. For example, pixels 8 moves the top up 4 and adds 8 to the height.
      float half = pixels / 2f;
      return SetButtonPadding(name, up, half, half);
    }

    /// <summary>
    /// Set the global standard texbut backgrounds.
    /// </summary>
    /// <param name="num">The global index.</param>
    /// <param name="name">The name of the texbut, if empty remove it.</param>
    private bool SetStdTexture(StandardTexture num, string name)
    {
      //Bad standard texbut given
      if ((int)num < 0 || (int)num >= StdTexCount)
      {
        Log2.LogStep("Invalid std tex num: " + ((int)num).ToString());
        return false;
      }

      //If we should remove the background instead
      if (string.IsNullOrEmpty(name))
      {
        StdTexButs[(int)num] = -1;
        return true;
      }

      //Find the texbut
      int pos = -1;
      for (int i = 0; i < buttons.Count; i++)
      {
        // Buttons cleared by ClearStdTexture or ClearStdOverlay have null ids and are skipped. The
        // first match wins.
        if (buttons[i].GetId() != null && buttons[i].GetId().Equals(name))
        {
          pos = i;
          i = buttons.Count;
        }
      }
      if (pos < 0)
      {
        Log2.LogStep("Texture Button does not exist: " + name);
        return false;
      }

      // The slot stores the list position, not the name, so it keeps pointing at the same button
      // object.
      StdTexButs[(int)num] = pos;

      return true;
    }

    /// <summary>
    /// Set the global standard overlay icons.
    /// </summary>
    /// <param name="num">The index.</param>
    /// <param name="name">The name of the overlay, if empty remove it.</param>
    private bool SetStdOverlay(StdOverlay num, string name)
    {
      //Bad standard overlay given
      if ((int)num < 0 || (int)num >= StdOverlayCount)
      {
        Log2.LogStep("Invalid std overlay num: " + ((int)num).ToString());
        return false;
      }

      //If we should remove the overlay instead
      if (string.IsNullOrEmpty(name))
      {
        StdOverlays[(int)num] = -1;
        return true;
      }

      //Find the texbut
      int pos = -1;
      for (int i = 0; i < buttons.Count; i++)
      {
        if (buttons[i].GetId() != null && buttons[i].GetId().Equals(name))
        {
          pos = i;
          i = buttons.Count;
        }
      }
      if (pos < 0)
      {
        Log2.LogStep("Texture Button does not exist: " + name);
        return false;
      }

      StdOverlays[(int)num] = pos;

      return true;
    }

    /// <summary>
    /// Set the global standard texbut backgrounds.
    /// </summary>
    /// <param name="num">The global index.</param>
    /// <param name="texbut">The texbut, if null disable the standard texbut.</param>
    private bool SetStdTexture(StandardTexture num, TextureButton texbut)
    {
      if (texbut != null)
      {
        // A button whose name was cleared passes null here, which unbinds the slot instead of
        // failing.
        return SetStdTexture(num, texbut.GetId());
      }
      else
      {
        return SetStdTexture(num, "");
      }
    }

    /// <summary>
    /// Utility function to create a standard texbut with up to 4 textures and its layout.
    /// </summary>
    /// <param name="num">The global number.</param>
    /// <param name="name">The texbut name.</param>
    /// <param name="tex">The normal state texture.</param>
    /// <param name="normal_tc">The normal texture coordinates.</param>
    /// <param name="high">The high state texture.</param>
    /// <param name="high_tc">The high state texture coordinates.</param>
    /// <param name="pressed">The pressed state texture.</param>
    /// <param name="pressed_tc">The pressed state texture coordinates.</param>
    /// <param name="disabled">The disabled state texture.</param>
    /// <param name="disabled_tc">The disabled state texture coordinates.</param>
    internal bool DefineStdTexture(StandardTexture num, string name, string tex, TexCoords normal_tc,
                         string high, TexCoords high_tc, string pressed,
                         TexCoords pressed_tc, string disabled, TexCoords disabled_tc,
                         int horizontalMode, float leftCapUv, float horizontalCapWidth,
                         int verticalMode, float bottomCapUv, float verticalCapHeight)
    {
      // Binding happens first because SetButtonLayout finds the button by name. If the layout step
      // fails, the button and its slot binding stay in place.
      if (!BindStdTexture(num, name, tex, normal_tc, high, high_tc, pressed, pressed_tc, disabled, disabled_tc))
        return false;

      if (!SetButtonLayout(name, horizontalMode, leftCapUv, horizontalCapWidth, verticalMode, bottomCapUv, verticalCapHeight))
        return false;

      return true;
    }

    /// <summary>
    /// Utility function to create an overlay icon and its layout.
    /// </summary>
    /// <param name="num">The global number.</param>
    /// <param name="name">The texbut name.</param>
    /// <param name="normal">The overlay texture.</param>
    /// <param name="normal_tc">The texture coordinates.</param>
    internal bool DefineStdOverlay(StdOverlay num, string name, string normal, TexCoords normal_tc,
                             int horizontalMode = 0, float leftCapUv = 0f, float horizontalCapWidth = 0f,
                             int verticalMode = 0, float bottomCapUv = 0f, float verticalCapHeight = 0f)
    {
      // An overlay shows the same image and coordinates in every state.
      if (!BindStdOverlay(num, name, normal, normal_tc, normal, normal_tc, normal, normal_tc, normal, normal_tc))
        return false;

      if (!SetButtonLayout(name, horizontalMode, leftCapUv, horizontalCapWidth, verticalMode, bottomCapUv, verticalCapHeight))
        return false;

      return true;
    }

    /// <summary>
    /// Utility function to create a texbut and set it to a standard texture.
    /// </summary>
    /// <param name="num">The global number.</param>
    /// <param name="name">The texbut name.</param>
    /// <param name="tex">The normal state texture.</param>
    /// <param name="normal_tc">The normal texture coordinates.</param>
    /// <param name="high">The high state texture.</param>
    /// <param name="high_tc">The high state texture coordinates.</param>
    /// <param name="pressed">The pressed state texture.</param>
    /// <param name="pressed_tc">The pressed state texture coordinates.</param>
    /// <param name="disabled">The disabled state texture.</param>
    /// <param name="disabled_tc">The disabled state texture coordinates.</param>
    internal bool BindStdTexture(StandardTexture num, string name, string tex, TexCoords normal_tc,
                                 string high, TexCoords high_tc, string pressed,
                                 TexCoords pressed_tc, string disabled, TexCoords disabled_tc)
    {
      if (CreateButton(name, tex, normal_tc, high, high_tc, pressed, pressed_tc, disabled, disabled_tc) == null)
        return false;

      return SetStdTexture(num, name);
    }

    /// <summary>
    /// Utility function to create a texbut and set it to a standard overlay.
    /// </summary>
    /// <param name="num">The global number.</param>
    /// <param name="name">The texbut name.</param>
    /// <param name="tex">The normal state texture.</param>
    /// <param name="normal_tc">The normal texture coordinates.</param>
    /// <param name="high">The high state texture.</param>
    /// <param name="high_tc">The high state texture coordinates.</param>
    /// <param name="pressed">The pressed state texture.</param>
    /// <param name="pressed_tc">The pressed state texture coordinates.</param>
    /// <param name="disabled">The disabled state texture.</param>
    /// <param name="disabled_tc">The disabled state texture coordinates.</param>
    internal bool BindStdOverlay(StdOverlay num, string name, string tex, TexCoords normal_tc,
                                 string high, TexCoords high_tc, string pressed,
                                 TexCoords pressed_tc, string disabled, TexCoords disabled_tc)
    {
      if (CreateButton(name, tex, normal_tc, high, high_tc, pressed, pressed_tc, disabled, disabled_tc) == null)
        return false;

      return SetStdOverlay(num, name);
    }

    /// <summary>
    /// Utility function to create a texbut and set it to a standard texture.
    /// </summary>
    /// <param name="num">The global number.</param>
    /// <param name="name">The texbut name.</param>
    /// <param name="tex">The normal state texture.</param>
    /// <param name="high">The high state texture.</param>
    /// <param name="pressed">The pressed state texture.</param>
    /// <param name="disabled">The disabled state texture.</param>
    internal bool BindStdTexturePaths(StandardTexture num, string name, string tex, string high,
                                      string pressed, string disabled)
    {
      if (CreateButtonWithStates(name, tex, high, pressed, disabled) == null)
        return false;

      return SetStdTexture(num, name);
    }

    /// <summary>
    /// Utility function to create a texbut and set it to a standard overlay.
    /// </summary>
    /// <param name="num">The global number.</param>
    /// <param name="name">The texbut name.</param>
    /// <param name="tex">The normal state texture.</param>
    /// <param name="high">The high state texture.</param>
    /// <param name="pressed">The pressed state texture.</param>
    /// <param name="disabled">The disabled state texture.</param>
    internal bool BindStdOverlayPaths(StdOverlay num, string name, string tex, string high,
                                      string pressed, string disabled)
    {
      if (CreateButtonWithStates(name, tex, high, pressed, disabled) == null)
        return false;

      return SetStdOverlay(num, name);
    }

    /// <summary>
    /// Utility function to add a texture file as a texbut and set it to a standard texture.
    /// </summary>
    /// <param name="num">The global number.</param>
    /// <param name="name">The texbut name.</param>
    /// <param name="filename">The texture file.</param>
    private bool BindStdTextureFile(StandardTexture num, string name, string filename,
                                    bool alpha, Texture.RenderPass loadMode)
    {
      if (AddButtonFromSource(name, filename, alpha, loadMode) == null)
        return false;

      return SetStdTexture(num, name);
    }

    /// <summary>
    /// Utility function to add a texture file as a texbut and set it to a standard texture.
    /// </summary>
    /// <param name="num">The global number.</param>
    /// <param name="name">The texbut name.</param>
    /// <param name="filename">The texture file.</param>
    private bool BindStdTextureFile(StandardTexture num, string name, string filename)
    {
      return BindStdTextureFile(num, name, filename, false, Texture.RenderPass.Opaque);
    }

    /// <summary>
    /// Modify a button state colour.
    /// </summary>
    /// <param name="name">The texture button ID.</param>
    /// <param name="state">The state of the button.</param>
    /// <param name="colour">The colour, if null or transparent remove the tint.</param>
    internal bool SetStateTint(string name, State state, ColourRGBA? colour)
    {
      if (string.IsNullOrEmpty(name))
      {
        Log2.LogStep("Empty texbut ID");
        return false;
      }

      int texbutid = GetButtonIndex(name);
      if (texbutid < 0)
      {
        Log2.LogStep("Unknown texbut ID: " + name);
        return false;
      }

      StateImage texbut_state = buttons[texbutid].States[(int)state];

      // A null colour or zero alpha turns the tint off. The stored Tint value is left as it was
      // but is no longer used.
      if (colour.HasValue && colour.Value.A > 0f)
      {
        texbut_state.HasTint = true;
        ColourRGBA value = colour.Value;
        texbut_state.Tint.CopyFrom(in value);
      }
      else
      {
        texbut_state.HasTint = false;
      }

      return true;
    }

    /// <summary>
    /// Modify button state colour.
    /// </summary>
    /// <param name="name">The texture button ID.</param>
    /// <param name="state">The button state.</param>
    /// <param name="r">The red.</param>
    /// <param name="g">The green.</param>
    /// <param name="b">The blue.</param>
    /// <param name="a">The alpha.</param>
    internal bool SetStateTintRgba(string name, State state, float r, float g, float b, float a)
    {
      ColourRGBA colour = new ColourRGBA(r, g, b, a);
      return SetStateTint(name, state, colour);
    }

    /// <summary>
    /// Modify button state colour with a grey level.
    /// </summary>
    /// <param name="name">The texture button ID.</param>
    /// <param name="state">The button state.</param>
    /// <param name="colour_all">The level for all colours (black to white).</param>
    internal bool SetStateTintGray(string name, State state, float colour_all)
    {
      // Grey tints always use alpha 1, so this never removes a tint. A level of 0 gives a black
      // tint.
      ColourRGBA colour = new ColourRGBA(colour_all, colour_all, colour_all, 1f);
      return SetStateTint(name, state, colour);
    }

    /// <summary>
    /// Modify global standard texbut.
    /// </summary>
    /// <param name="num">The global texbut.</param>
    /// <param name="state">The texbut state.</param>
    /// <param name="colour">The colour, if null or transparent remove the tint.</param>
    internal bool SetStdStateTint(StandardTexture num, State state, ColourRGBA? colour)
    {
      // An unbound slot resolves to null, so SetStateTint logs an empty ID and returns false.
      return SetStateTint(GetStdTextureId(num), state, colour);
    }

    /// <summary>
    /// Modify global standard overlay.
    /// </summary>
    /// <param name="num">The global overlay.</param>
    /// <param name="state">The texbut state.</param>
    /// <param name="colour">The colour, if null or transparent remove the tint.</param>
    internal bool SetStdOverlayStateTint(StdOverlay num, State state, ColourRGBA? colour)
    {
      return SetStateTint(GetStdOverlayId(num), state, colour);
    }

    /// <summary>
    /// Modify global standard texbut.
    /// </summary>
    /// <param name="num">The global texbut.</param>
    /// <param name="state">The texbut state.</param>
    /// <param name="r">The red.</param>
    /// <param name="g">The green.</param>
    /// <param name="b">The blue.</param>
    /// <param name="a">The alpha.</param>
    internal bool SetStdStateTintRgba(StandardTexture num, State state, float r, float g, float b, float a)
    {
      ColourRGBA colour = new ColourRGBA(r, g, b, a);
      return SetStateTint(GetStdTextureId(num), state, colour);
    }

    /// <summary>
    /// Modify global standard overlay.
    /// </summary>
    /// <param name="num">The global overlay.</param>
    /// <param name="state">The texbut state.</param>
    /// <param name="r">The red.</param>
    /// <param name="g">The green.</param>
    /// <param name="b">The blue.</param>
    /// <param name="a">The alpha.</param>
    internal bool SetStdOverlayStateTintRgba(StdOverlay num, State state, float r, float g, float b, float a)
    {
      ColourRGBA colour = new ColourRGBA(r, g, b, a);
      return SetStateTint(GetStdOverlayId(num), state, colour);
    }

    /// <summary>
    /// Modify global standard texbut with a grey level.
    /// </summary>
    /// <param name="num">The global texbut.</param>
    /// <param name="state">The texbut state.</param>
    /// <param name="colour_all">The level for all colours.</param>
    internal bool SetStdStateTintGray(StandardTexture num, State state, float colour_all)
    {
      ColourRGBA colour = new ColourRGBA(colour_all, colour_all, colour_all, 1f);
      return SetStateTint(GetStdTextureId(num), state, colour);
    }

    /// <summary>
    /// Remove a global standard texbut.
    /// </summary>
    /// <param name="num">The global texbut.</param>
    public bool ClearStdTexture(StandardTexture num)
    {
      //Check if there is a standard texbut
      if ((int)num < 0 || (int)num >= StdTexCount)
      {
        Log2.LogStep("Invalid standard texbut num: " + ((int)num).ToString());
        return false;
      }

      // Slots holding -1 are skipped, which makes clearing an unbound slot return false without
      // logging.
      if (!MathUtil.Between(StdTexButs[(int)num], 0, buttons.Count))
      {
        return false;
      }

      //Remove the name
      buttons[StdTexButs[(int)num]].SetId(null);

      //Remove standard texbut
      StdTexButs[(int)num] = -1;

      return true;
    }

    /// <summary>
    /// Remove a global standard overlay.
    /// </summary>
    /// <param name="num">The global overlay.</param>
    public bool ClearStdOverlay(StdOverlay num)
    {
      //Check if there is a standard overlay
      if ((int)num < 0 || (int)num >= StdOverlayCount)
      {
        Log2.LogStep("Invalid standard overlay num: " + ((int)num).ToString());
        return false;
      }
      if (!MathUtil.Between(StdOverlays[(int)num], 0, buttons.Count)) return false;

      //Remove the name
      buttons[StdOverlays[(int)num]].SetId(null);

      //Remove standard overlay
      StdOverlays[(int)num] = -1;

      return true;
    }

    /// <summary>
    /// Get the texbut index of a standard texture.
    /// </summary>
    /// <param name="num">The global texbut.</param>
    internal int GetStdTextureIndex(StandardTexture num)
    {
      if ((int)num < 0 || (int)num >= StdTexCount)
      {
        Log2.LogStep("Invalid standard texbut num: " + num.ToString());
        return -1;
      }

      // An unbound slot returns -1, which the draw methods reject.
      if (StdTexButs[(int)num] < 0)
      {
        return -1;
      }

      return StdTexButs[(int)num];
    }

    /// <summary>
    /// Get the texbut index of a standard overlay.
    /// </summary>
    /// <param name="num">The global overlay.</param>
    internal int GetStdOverlayIndex(StdOverlay num)
    {
      if ((int)num < 0 || (int)num >= StdOverlayCount)
      {
        Log2.LogStep("Invalid standard overlay num: " + num.ToString());
        return -1;
      }

      if (StdOverlays[(int)num] < 0)
      {
        return -1;
      }

      return StdOverlays[(int)num];
    }

    /// <summary>
    /// Gets the ID of a standard texbut.
    /// </summary>
    /// <param name="num">The global texbut.</param>
    internal string GetStdTextureId(StandardTexture num)
    {
      if ((int)num < 0 || (int)num >= StdTexCount)
      {
        Log2.LogStep("Invalid standard texbut num: " + ((int)num).ToString());
        return null;
      }

      if (!MathUtil.Between(StdTexButs[(int)num], 0, buttons.Count))
      {
        Log2.LogStep($"Bad value: {StdTexButs[(int)num]} ({num}).");
        return null;
      }

      return buttons[StdTexButs[(int)num]].GetId();
    }

    /// <summary>
    /// Gets the ID of a standard overlay.
    /// </summary>
    /// <param name="num">The global overlay.</param>
    internal string GetStdOverlayId(StdOverlay num)
    {
      if ((int)num < 0 || (int)num >= StdOverlayCount)
      {
        Log2.LogStep("Invalid standard overlay num: " + ((int)num).ToString());
        return null;
      }

      if (!MathUtil.Between(StdOverlays[(int)num], 0, buttons.Count))
      {
        Log2.LogStep($"Bad value: {StdOverlays[(int)num]} ({num}).");
        return null;
      }

      return buttons[StdOverlays[(int)num]].GetId();
    }

    /// <summary>
    /// Gets the global standard texbut object.
    /// </summary>
    /// <param name="num">The global texbut.</param>
    /// <param name="report">Whether to log a missing texbut.</param>
    internal TextureButton GetStdTextureButton(StandardTexture num, bool report = true)
    {
      if ((int)num < 0 || (int)num >= StdTexCount)
      {
        Log2.LogStep("Invalid standard texbut num: " + ((int)num).ToString());
        return null;
      }

      if (!MathUtil.Between(StdTexButs[(int)num], 0, buttons.Count))
      {
        if (report)
        {
          Log2.LogStep($"Bad value: {StdTexButs[(int)num]} ({num}).");
        }
        return null;
      }

      return buttons[StdTexButs[(int)num]];
    }

    /// <summary>
    /// Gets the global standard overlay object.
    /// </summary>
    /// <param name="num">The global overlay.</param>
    /// <param name="report">Whether to log a missing overlay.</param>
    internal TextureButton GetStdOverlayButton(StdOverlay num, bool report = true)
    {
      if ((int)num < 0 || (int)num >= StdOverlayCount)
      {
        Log2.LogStep("Invalid standard overlay num: " + ((int)num).ToString());
        return null;
      }

      if (!MathUtil.Between(StdOverlays[(int)num], 0, buttons.Count))
      {
        if (report)
        {
          Log2.LogStep($"Bad value: {StdOverlays[(int)num]} ({num}).");
        }
        return null;
      }

      return buttons[StdOverlays[(int)num]];
    }

    /// <summary>
    /// Finds the index of a texbut by its name.
    /// </summary>
    /// <param name="name">The name of the texbut.</param>
    internal int GetButtonIndex(string name)
    {
      // The first button with a matching name is returned. A miss is logged and gives -1.
      if (StringUtil.IsNullOrEmpty(name))
      {
        Log2.LogNoteD(null);
        return -1;
      }

      for (int i = 0; i < buttons.Count; i++)
      {
        if (StringUtil.IsEqualTo(buttons[i].GetId(), name))
        {
          return i;
        }
      }

      Log2.LogStep("Could not find tex but: " + name);
      return -1;
    }

    /// <summary>
    /// Gets the texbut name, reporting standard texbuts by a default key.
    /// </summary>
    /// <param name="id">The texbut id.</param>
    /// <param name="ignore_state">Whether to skip the standard texbut check.</param>
    /// <param name="kind">The button kind whose standard texture must match, or null for any.</param>
    public string GetButtonKey(int id, bool ignore_state, Button.ButtonKind? kind)
    {
      // Ids outside the list are reported with the "MWIN_TEXBUT_NONE" key instead of a name.
      if (id < 0 || id >= buttons.Count)
      {
        return "MWIN_TEXBUT_NONE";
      }

      //To resolve the default indices for some texbuts
      if (!ignore_state)
      {
        for (int i = 0; i < StdTexCount; i++)
        {
          if (id == StdTexButs[i])
          {
            // A button bound to a standard slot is reported as "MWIN_TEXBUT_DEFAULT", but only if
            // the slot matches the kind given, or for any slot when kind is null.
            if (!kind.HasValue || i == (int)Button.ToStandardTexture(kind.Value))
            {
              return "MWIN_TEXBUT_DEFAULT";
            }
          }
        }
      }

      return buttons[id].GetId();
    }

    /// <summary>
    /// Gets a standard overlay from its name.
    /// </summary>
    /// <param name="name">The name.</param>
    internal static StdOverlay? FindStdOverlay(string name)
    {
      if (StringUtil.IsNullOrEmpty(name))
      {
        Log2.LogNoteD(null);
        return null;
      }

      // The loop index is cast to StdOverlay, so the enum order must match the order that
      // WindowManager.GetOverlayName uses.
      for (int i = 0; i < StdOverlayCount; i++)
      {
        if (StringUtil.IsEqualTo(name, WindowManager.GetOverlayName(i)))
        {
          return (StdOverlay)i;
        }
      }

      Log2.LogStep("Could not find overlay with id of: " + name);
      return null;
    }

    /// <summary>
    /// Gets the texture index from its name.
    /// </summary>
    /// <param name="name">The name.</param>
    public int FindSourceIndex(string name)
    {
      // There is no empty-name check here. A miss returns -1 without logging.
      for (int i = 0; i < textureSources.Count; i++)
      {
        if (StringUtil.IsEqualTo(textureSources[i].Id, name))
        {
          return i;
        }
      }
      return -1;
    }

    /// <summary>
    /// Gets the texture from its name.
    /// </summary>
    /// <param name="name">The name.</param>
    private TextureSource FindSource(string name)
    {
      for (int i = 0; i < textureSources.Count; i++)
      {
        if (StringUtil.IsEqualTo(textureSources[i].Id, name))
        {
          return textureSources[i];
        }
      }
      return null;
    }

    /// <summary>
    /// Gets the texbut from its name.
    /// </summary>
    /// <param name="name">The name.</param>
    public TextureButton FindButton(string name)
    {
      for (int i = 0; i < buttons.Count; i++)
      {
        if (StringUtil.IsEqualTo(buttons[i].GetId(), name))
        {
          return buttons[i];
        }
      }
      return null;
    }

    /// <summary>
    /// Loads all the textures.
    /// </summary>
    internal bool LoadTextures()
    {
      bool ok = true;
      if (!Log2.IsEnabledFor(!BaseTexturesLoaded, "Textures already loaded"))
      {
        UnloadTextures();
      }

      //Load all the textures
      for (int i = 0; i < textureSources.Count; i++)
      {
        TextureSource t = textureSources[i];

        //Create the image container
        t.Texture = new Texture(Manager.GraphicsDevice, "Textures:" + i.ToString(), false);

        //Create the image and check for errors
        if (!t.Texture.Create(t.Path, t.UsePremultiplied, t.LoadMode))
        {
          t.Texture = null;
          ok = false;
        }
      }

      // After a partial failure the flag stays false even though other textures did load.
      BaseTexturesLoaded = ok;
      return ok;
    }

    /// <summary>
    /// Unloads all the textures.
    /// </summary>
    internal void UnloadTextures()
    {
      Log2.IsEnabledFor(BaseTexturesLoaded, "Textures not loaded");

      for (int i = 0; i < textureSources.Count; i++)
      {
        var t = textureSources[i];

        // Only non-null textures are destroyed, and each is nulled afterwards, so calling this
        // again does not destroy a texture twice.
        if (t.Texture != null)
        {
          t.Texture.Destroy();
          t.Texture = null;
        }
      }

      BaseTexturesLoaded = false;
    }

    /// <summary>
    /// Checks if textures are loaded.
    /// </summary>
    internal bool AreTexturesLoaded()
    {
      return BaseTexturesLoaded;
    }

    /// <summary>
    /// Sets the texture coordinates for part of a state's image.
    /// </summary>
    /// <param name="back_img">The texture to draw.</param>
    /// <param name="state">The button state.</param>
    /// <param name="left">The left, in range [0, 1].</param>
    /// <param name="top">The top, in range [0, 1].</param>
    /// <param name="right">The right, in range [0, 1].</param>
    /// <param name="bottom">The bottom, in range [0, 1].</param>
    /// <param name="colour">The colour, if null use the state's tint.</param>
    private static void SetTcQuadFlipFull(Texture back_img, StateImage state, float left, float top, float right, float bottom, ColourRGBA? colour)
    {
      if (back_img == null || !back_img.IsLoaded())
      {
        return;
      }

      //Find the tcs within the state's coordinates
      var width = state.Coords.TU2 - state.Coords.TU1;
      var height = state.Coords.TV2 - state.Coords.TV1;
      var ed = state.Coords.TU1 + width * left;
      var width2 = state.Coords.TU1 + width * right;

      var ed2 = state.Coords.TV1 + height * top;
      var height2 = state.Coords.TV1 + height * bottom;

      ColourRGBA? tint;
      if (colour.HasValue)
      {
        //Use the variable colour
        if (!state.HasTint)
        {
          tint = colour.Value;
          back_img.SetTexCoords(ed, ed2, width2, height2, in tint, true);
        }
        else
        {
          // When a state tint and a caller colour are both given, they multiply channel by
          // channel. For example, tint R 0.5 with colour R 0.8 gives 0.4.
          back_img.SetTexCoords(ed, ed2, width2, height2,
                             state.Tint.R * colour.Value.R, state.Tint.G * colour.Value.G,
                             state.Tint.B * colour.Value.B, state.Tint.A * colour.Value.A, true);
        }
      }
      else
      {
        //Use the predefined colour
        if (!state.HasTint)
        {
          // A null tint means the texture is drawn without any colour applied.
          tint = null;
          back_img.SetTexCoords(ed, ed2, width2, height2, in tint, true);
        }
        else
        {
          tint = state.Tint;
          back_img.SetTexCoords(ed, ed2, width2, height2, in tint, true);
        }
      }
    }

    /// <summary>
    /// Sets the texture coordinates for the whole of a state's image.
    /// </summary>
    /// <param name="back_img">The texture to draw.</param>
    /// <param name="state">The button state.</param>
    /// <param name="colour">The colour, if null use the state's tint.</param>
    private static void SetTcQuadFull(Texture back_img, StateImage state, ColourRGBA? colour)
    {
      if (back_img == null || !back_img.IsLoaded())
      {
        return;
      }

      ColourRGBA? tint;
      if (colour.HasValue)
      {
        //Use the variable colour
        if (!state.HasTint)
        {
          tint = colour.Value;
          back_img.SetTexCoords(in state.Coords, in tint, true);
        }
        else
        {
          back_img.SetTexCoords(in state.Coords, state.Tint.R * colour.Value.R, state.Tint.G * colour.Value.G,
                state.Tint.B * colour.Value.B, state.Tint.A * colour.Value.A, true);
        }
      }
      else
      {
        //Use the predefined colour
        if (!state.HasTint)
        {
          tint = null;
          back_img.SetTexCoords(in state.Coords, in tint, true);
        }
        else
        {
          tint = state.Tint;
          back_img.SetTexCoords(in state.Coords, in tint, true);
        }
      }
    }

    /// <summary>
    /// Renders a texture button in a dimension.
    /// </summary>
    /// <param name="texbutid">The texture button id.</param>
    /// <param name="state">The state to display.</param>
    /// <param name="dim">The dimension to draw in.</param>
    /// <param name="colour">The colour, if null use the state's tint.</param>
    internal bool DrawButton(int texbutid, State state, Dimension dim, ColourRGBA? colour)
    {
      return DrawButtonRect(texbutid, state, dim.X, dim.Y, dim.W, dim.H, colour);
    }

    /// <summary>
    /// Gets one slice of a button along one axis.
    /// </summary>
    /// <param name="index">The slice: 0 for the first cap, 1 for the middle, 2 for the last cap.</param>
    /// <param name="split">Whether the axis is split at all.</param>
    private static void GetSlice(int index, bool split, float start, float size, float cap, float middle,
                                 float capUv, float endUv, out float position, out float length, out float uv1, out float uv2)
    {
      // When the axis is not split, every index returns the full span and UVs 0 to 1. Callers then
      // loop only once.
      if (!split)
      {
        position = start;
        length = size;
        uv1 = 0f;
        uv2 = 1f;
        return;
      }

      if (index == 0)
      {
        position = start;
        length = cap;
        uv1 = 0f;
        uv2 = capUv;
      }
      else if (index == 1)
      {
        position = start + cap;
        length = middle;
        uv1 = capUv;
        uv2 = endUv;
      }
      else
      {
        // The last cap is placed flush with the far edge, so it keeps its size however large the
        // middle grows.
        position = start + size - cap;
        length = cap;
        uv1 = endUv;
        uv2 = 1f;
      }
    }

    /// <summary>
    /// Renders a texture button in an area.
    /// If colour is null render with the state's tint.
    /// </summary>
    /// <param name="texbutid">The texture button id.</param>
    /// <param name="state">The state to display.</param>
    /// <param name="x">The horizontal position.</param>
    /// <param name="y">The vertical position.</param>
    /// <param name="w">The width.</param>
    /// <param name="h">The height.</param>
    /// <param name="colour">The colour of the button.</param>
    internal bool DrawButtonRect(int texbutid, State state, float x, float y, float w, float h, ColourRGBA? colour = null)
    {
      // Sizes are checked before padding is applied, so padding never makes a zero or negative
      // area drawable.
      if (w <= 0.0f || h <= 0.0f)
      {
        return false;
      }

      if (texbutid < 0 || texbutid >= buttons.Count)
      {
        return false;
      }

      var texbut = buttons[texbutid];

      //For all state or none state, exit
      if (state == State.None || state == State.All)
      {
        Log2.LogStep("State is: " + state.ToString());
        return false;
      }

      //If the state has no textures, use the normal state
      if (texbut.States[(int)state].TextureIndex < 0)
      {
        state = State.Normal;
      }

      //Get the state
      StateImage texbuttex = texbut.States[(int)state];

      //Error if there is no background
      if (texbuttex.TextureIndex < 0 || texbuttex.TextureIndex >= textureSources.Count)
      {
        return false;
      }

      //Get the texture
      Texture back_img = textureSources[texbuttex.TextureIndex].Texture;

      //Make sure it's loaded
      if (back_img == null || !back_img.IsLoaded())
      {
        return false;
      }

      //Apply the padding
      if (texbut.PaddingX != 0.0f)
      {
        // Horizontal padding is split evenly between both sides. For example, PaddingX 10 moves x
        // left by 5 and widens w by 10.
        float expand = texbut.PaddingX;

        x -= expand * 0.5f;
        w += expand;
      }

      if (texbut.PaddingY != 0.0f)
      {
        // PaddingY moves the top up and grows h by the same amount, so the bottom edge stays where
        // it was.
        y -= texbut.PaddingY;
        h += texbut.PaddingY;
      }

      if (texbut.PaddingHeight != 0.0f)
      {
        // PaddingHeight only grows the bottom edge downwards.
        h += texbut.PaddingHeight;
      }

      //Split into caps that keep their size and a stretched middle, when there is room
      float cap_width = texbut.HorizontalCapWidth * ScreenMetrics.ScaleX;
      // Only modes above 1 split. The default mode of 1 always stretches the whole image.
      bool split_horizontal = texbut.HorizontalMode > 1 && cap_width > 0f && w > cap_width + cap_width;

      float cap_height = texbut.VerticalCapHeight * ScreenMetrics.ScaleY;
      bool split_vertical = texbut.VerticalMode > 1 && cap_height > 0f && h > cap_height + cap_height;

      //Vertical mode 3 has no bottom cap
      bool has_bottom_cap = !(texbut.VerticalMode == 3);

      float left_width = 0f;
      float top_height = 0f;
      if (split_horizontal)
      {
        left_width = cap_width;
        if (DeviceDetector.IsHybridPhoneOrTablet() && Profile.IsWidescreen())
        {
          // Caps are widened again after screen scaling. For example, 24 becomes about 28, so the
          // room check must be repeated with the new width.
          left_width *= 1.1666665f;
        }

        // Widening can leave too little room for both caps, so the split is abandoned and the
        // image is stretched instead.
        if (left_width <= 0f || w <= left_width + left_width)
        {
          split_horizontal = false;
        }
      }

      if (split_vertical)
      {
        top_height = cap_height;
        if (!DeviceDetector.IsHybridPhoneOrTablet() || Profile.IsFullscreen())
        {
          // The vertical cap is always enlarged, by 1.333333 or 1.1666665 depending on the device
          // and profile. For example, 16 pixels at ScaleY 1 becomes about 21.3.
          top_height *= 1.333333f;
        }
        else
        {
          top_height *= 1.1666665f;
        }

        // Even mode 3, which has only a top cap, needs the height to exceed two cap heights before
        // it splits.
        if (top_height <= 0f || h <= top_height + top_height || !has_bottom_cap && h <= top_height)
        {
          split_vertical = false;
        }
      }

      //Draw the whole image stretched
      if (!split_horizontal && !split_vertical)
      {
        back_img.SetPosition(x, y, w, h);
        SetTcQuadFull(back_img, texbuttex, colour);
        return true;
      }

      // The right cap uses the same pixel width as the left cap and mirrors its UV span. With
      // LeftCapUv 0.25 the columns sample 0 to 0.25, 0.25 to 0.75 and 0.75 to 1.
      float middle_width = w - left_width - left_width;
      float right_uv = 1f - texbut.LeftCapUv;
      // Without a bottom cap the middle takes all the height below the top cap, and its V range
      // runs to 1.
      float middle_height = has_bottom_cap ? h - top_height - top_height : h - top_height;
      // BottomCapUv marks where the top cap ends in the texture, and the bottom cap mirrors it
      // from 1 minus that value up to 1.
      float bottom_uv = has_bottom_cap ? 1f - texbut.BottomCapUv : 1f;

      // An axis that is not split gets a single slice covering the whole length and the full 0 to
      // 1 range (see GetSlice).
      int columns = split_horizontal ? 3 : 1;
      int rows = split_vertical ? (has_bottom_cap ? 3 : 2) : 1;

      for (int row = 0; row < rows; row++)
      {
        GetSlice(row, split_vertical, y, h, top_height, middle_height, texbut.BottomCapUv, bottom_uv,
                 out float py, out float ph, out float v1, out float v2);

        //The last cap needs a middle before it
        if (ph <= 0f || (row == 2 && middle_height <= 0f))
        {
          continue;
        }

        for (int column = 0; column < columns; column++)
        {
          GetSlice(column, split_horizontal, x, w, left_width, middle_width, texbut.LeftCapUv, right_uv,
                   out float px, out float pw, out float u1, out float u2);

          // Columns follow the same rule as rows: skip empty slices, and draw the right cap only
          // after a middle.
          if (pw <= 0f || (column == 2 && middle_width <= 0f))
          {
            continue;
          }

          // The same texture object is moved for every slice, so its position and coordinates are
          // set together for each slice in turn.
          back_img.SetPosition(px, py, pw, ph);
          SetTcQuadFlipFull(back_img, texbuttex, u1, v1, u2, v2, colour);
        }
      }

      return true;
    }

    /// <summary>
    /// Renders part of a texture button in a dimension.
    /// </summary>
    /// <param name="texbutid">The texture button ID.</param>
    /// <param name="state">The state to display.</param>
    /// <param name="dim">The dimension to draw with.</param>
    /// <param name="tc">The part of the state's image to draw.</param>
    /// <param name="colour">The colour of the button.</param>
    internal bool DrawButtonWithCoords(int texbutid, State state, Dimension dim, TexCoords tc, ColourRGBA? colour)
    {
      if (texbutid < 0 || texbutid >= buttons.Count)
      {
        return false;
      }

      //For all state or none state, exit
      if (state == State.None || state == State.All)
      {
        Log2.LogStep("State is: " + state.ToString());
        return false;
      }

      // The state falls back to Normal exactly as in DrawButtonRect.
      if (buttons[texbutid].States[(int)state].TextureIndex < 0)
      {
        state = State.Normal;
      }

      //Get the state
      StateImage texbuttex = buttons[texbutid].States[(int)state];

      //Error if there is no background
      if (texbuttex.TextureIndex < 0 || texbuttex.TextureIndex >= textureSources.Count)
      {
        return false;
      }

      //Get the texture
      TextureSource t = textureSources[texbuttex.TextureIndex];
      Texture back_img = t.Texture;

      //Make sure it's loaded
      if (back_img == null || !back_img.IsLoaded())
      {
        return false;
      }

      back_img.SetPosition(in dim);
      // The tc values are fractions of the state's own region, not of the whole texture.
      SetTcQuadFlipFull(back_img, texbuttex, tc.TU1, tc.TV1, tc.TU2, tc.TV2, colour);

      return true;
    }

    /// <summary>
    /// Renders a texbut in a dimension moved by an offset.
    /// </summary>
    /// <param name="texbutid">The texbut.</param>
    /// <param name="state">The state to display.</param>
    /// <param name="x">The drawing dimension.</param>
    /// <param name="y">The offset, if any.</param>
    /// <param name="colour">The colour of the button.</param>
    private bool DrawButtonAt(int texbutid, State state, Dimension? x, Dimension? y, ColourRGBA? colour)
    {
      if (!x.HasValue)
      {
        return false;
      }

      // The second dimension only contributes its X and Y as an offset. Its size is ignored.
      if (y.HasValue)
      {
        return DrawButtonRect(texbutid, state, x.Value.X + y.Value.X, x.Value.Y + y.Value.Y, x.Value.W, x.Value.H, colour);
      }

      return DrawButtonRect(texbutid, state, x.Value.X, x.Value.Y, x.Value.W, x.Value.H, colour);
    }

    /// <summary>
    /// Renders a global standard texbut.
    /// </summary>
    /// <param name="num">The global standard texbut.</param>
    /// <param name="state">The state to display.</param>
    /// <param name="dim">The rendering dimension.</param>
    /// <param name="colour">The colour of the background, if null use the state's tint.</param>
    public bool DrawStdButton(StandardTexture num, State state, Dimension dim, ColourRGBA? colour = null)
    {
      // An unbound slot gives -1, which DrawButtonRect rejects, so the call returns false.
      return DrawButton(GetStdTextureIndex(num), state, dim, colour);
    }

    /// <summary>
    /// Renders part of a global standard texbut.
    /// </summary>
    /// <param name="num">The global standard texbut.</param>
    /// <param name="state">The state to display.</param>
    /// <param name="dim">The rendering dimension.</param>
    /// <param name="tc">The specific TCs.</param>
    public bool DrawStdButtonWithCoords(StandardTexture num, State state, Dimension dim, TexCoords tc, ColourRGBA? colour = null)
    {
      return DrawButtonWithCoords(GetStdTextureIndex(num), state, dim, tc, colour);
    }

    /// <summary>
    /// Renders a global standard overlay.
    /// </summary>
    /// <param name="num">The global standard overlay.</param>
    /// <param name="dim">The rendering dimension.</param>
    /// <param name="colour">The colour of the overlay, if null use the state's tint.</param>
    public bool DrawStdOverlay(StdOverlay num, Dimension dim, ColourRGBA? colour = null)
    {
      int overlayid = GetStdOverlayIndex(num);

      if (overlayid < 0)
      {
        return false;
      }

      // Overlays are always drawn in their normal state.
      return DrawButton(overlayid, State.Normal, dim, colour);
    }

    /// <summary>
    /// Gets the padding of a texbut.
    /// </summary>
    /// <param name="texbutid">The texbut.</param>
    /// <param name="up">The horizontal padding.</param>
    /// <param name="down">The vertical padding.</param>
    /// <param name="multiple">The extra height.</param>
    internal bool GetButtonOffsets(int texbutid, out float up, out float down, out float multiple)
    {
      // The out values are zeroed on failure, so callers can use them without checking.
      if (texbutid < 0 || texbutid >= buttons.Count)
      {
        up = 0.0f;
        down = 0.0f;
        multiple = 0.0f;
        return false;
      }

      var texbut = buttons[texbutid];

      up = texbut.PaddingX;
      down = texbut.PaddingY;
      multiple = texbut.PaddingHeight;

      return true;
    }

    /// <summary>
    /// Unloads the textures and removes all buttons.
    /// </summary>
    internal void ResetButtons()
    {
      //Close textures
      if (BaseTexturesLoaded)
        UnloadTextures();

      // Buttons are cleared but texture sources are kept, so new buttons can reuse the registered
      // textures.
      buttons.Clear();

      //Clear all the standard texbuts and overlays
      for (int i = 0; i < StdTexCount; i++)
        StdTexButs[i] = -1;

      for (int i = 0; i < StdOverlayCount; i++)
      {
        StdOverlays[i] = -1;
      }
    }

    /// <summary>
    /// Destroys all textures and removes everything.
    /// </summary>
    internal void DisposeAll()
    {
      //Close textures
      if (BaseTexturesLoaded)
        UnloadTextures();

      foreach (var t in textureSources)
      {
        if (t.Texture != null)
        {
          //Destroy the image
          t.Texture.Destroy();
        }
      }

      textureSources.Clear();
      buttons.Clear();

      //Clear all the standard texbuts and overlays
      for (int i = 0; i < StdTexCount; i++)
        StdTexButs[i] = -1;

      for (int i = 0; i < StdOverlayCount; i++)
        StdOverlays[i] = -1;
    }

    /// <summary>
    /// Texture stays null until LoadTextures runs, and again after unloading or a failed load.
    /// </summary>
    public class TextureSource
    {
      public string Id;
      public string Path;
      public bool UsePremultiplied;
      public Texture.RenderPass LoadMode;
      public Texture Texture;
    }

    /// <summary>
    /// TextureIndex is a position in textureSources, or -1 for no image. Tint is only applied while
    /// HasTint is true.
    /// </summary>
    public class StateImage
    {
      public int TextureIndex;
      public TexCoords Coords;
      public bool HasTint;
      public ColourRGBA Tint;

      public StateImage()
      {
        TextureIndex = -1;
        Coords.Clear();
        Tint.Clear();
      }
    }

    /// <summary>
    /// States is indexed by State from Normal (0) to Disabled (3). PaddingX, PaddingY and
    /// PaddingHeight are applied in DrawButtonRect.
    /// </summary>
    public class TextureButton
    {
      private string Name;
      public StandardTexture? StdTexture;
      public StateImage[] States;
      public int HorizontalMode;
      public int VerticalMode;
      public float LeftCapUv;
      public float BottomCapUv;
      public float HorizontalCapWidth;
      public float VerticalCapHeight;
      public float PaddingX;
      public float PaddingY;
      public float PaddingHeight;

      public string GetId()
      {
        return Name;
      }

      private void StoreId(string name)
      {
        Name = name;
      }

      public TextureButton()
      {
        States = new StateImage[StateCount];
        for (int i = 0; i < StateCount; i++)
        {
          States[i] = new StateImage();
        }
      }

      /// <summary>
      /// Every rename also recomputes StdTexture from the name. A null or empty name leaves
      /// StdTexture null.
      /// </summary>
      public void SetId(string name)
      {
        StoreId(name);
        if (StringUtil.HasText(name))
        {
          StdTexture = WindowManager.ParseStandardTexture(name, false);
          return;
        }
        StdTexture = null;
      }
    }

    [Obfuscation]
    public enum State
    {
      /// <summary>
      /// All and None are negative, so they are never valid indexes into TextureButton.States;
      /// drawing rejects them before any array access.
      /// </summary>
      All = -2,   //Flip all the states when drawing, button is drawn based on position
      None = -1,  //Normal drawing, single cell
      Normal = 0, //Normal state
      High = 1,   //Highlighted state
      Pressed = 2,//Pressed state
      Disabled = 3//Disabled state
    }

    [Obfuscation]
    public enum StdOverlay
    {
      /// <summary>
      /// The order gives each overlay's slot in StdOverlays. Refresh must stay last because
      /// StdOverlayCount is computed from it, giving 16.
      /// </summary>
      Menu,
      Settings,
      Close,
      Prev,
      Next,
      Info,
      Question,
      Correct,
      X,
      Star,
      Trophy,
      Heart,
      World,
      Card,
      Face,
      Refresh
    }

    [Obfuscation]
    public enum StandardTexture
    {
      /// <summary>
      /// The order gives each texture's slot in StdTexButs. Outline must stay last because
      /// StdTexCount is computed from it, giving 35.
      /// </summary>
      WinBack,
      WinTitle,
      ButtonHide,
      ButtonBack,
      ButtonBack2,
      LeftArrow,
      RightArrow,
      UpArrow,
      DownArrow,
      ScrollButton,
      ScrollBack,
      VScrollButton,
      VScrollBack,
      ListOpenMain,
      ListOpenTop,
      ListOpenBot,
      ListOpenSel,
      CheckButton,
      UncheckButton,
      TabPanelHeading,
      TabPanelVertDiv,
      TabPanelRowBack1,
      TabPanelRowBack2,
      TabPanelRowSel,
      TabPanelRowEmpty,
      BackHeading,
      BackMain,
      PushButton,
      TextEdit,
      Choice,
      Panel,
      Black,
      White,
      Progress,
      Outline
    }
  }
}
