/*
 * Drives the board-selection screen: picking a board from a list, creating, editing and deleting
 * custom boards, choosing a background or card-back image, and showing a preview of the current
 * board. No board is held in a field; each method asks the setProvider delegate for the board and
 * quietly does nothing when it gets null. Most methods branch on
 * DeviceDetector.IsHybridPhoneOrTablet. The phone and tablet path works on BoardEntries and the
 * selected index. The desktop path works on BoardCount and the desktop index, where indices 0 to 8
 * are default boards and at most 50 boards are allowed. OnCommand routes button presses to the
 * handlers, and RefreshAll reloads textures and then notifies the injected delegates. While
 * EditButton is null and the inner editor from fileSystem.a(false) is active, redraw, command and
 * input calls go to that editor instead of this screen.
 */
using App.Core;
using App.Menus;
using App.Widgets;
using Screens;
using Utilities;

namespace App.Boards
{
  /// <summary>
  /// Screen for choosing, creating and customising the table boards.
  /// </summary>
  public class BoardScreen : BoardsScreen
  {
    #region Delegates =======================================================

    /// <summary>
    /// For requesting the board sets, because only the client can have access to the modules.
    /// </summary>
    /// <returns>The requested board or null if no sets.</returns>
    public delegate Board BoardSetProvider();

    /// <summary>
    /// Called at the end of RefreshAll, after the board textures have been reloaded.
    /// </summary>
    public delegate void RefreshAction();

    public delegate void CardBackImageAction(ColourBase image);

    /// <summary>
    /// RefreshAll invokes this with false before reloading the board.
    /// </summary>
    public delegate void ScreenChangedAction(bool value);

    /// <summary>
    /// RefreshAll invokes this with false as its last step, after refreshHandler.
    /// </summary>
    public delegate void BoardChangedAction(bool value);

    #endregion

    #region Constants =======================================================

    private const double DefaultInterval = 4d;

    #endregion

    #region Private Instance Fields =========================================

    private LaunchManager launchManager;

    private ActionIds actionIds;

    private FileSystem fileSystem;

    private ContentLoader contentLoader;

    /// <summary>
    /// Only stored here; none of the methods in this class read it.
    /// </summary>
    private bool onlineButtonVisible;

    private RefreshAction refreshHandler;

    private BoardChangedAction boardChanged;

    /// <summary>
    /// SetCapturing sets this from ViewButton's state, and OnData resets it to false. While it is
    /// true, OnEvent hands full-screen bounds to boundsHandler, and it goes back to false once
    /// ViewButton.L() returns false.
    /// </summary>
    private bool capturing;

    /// <summary>
    /// A 256 by 256 texture that SaveIfConfirmed creates on demand on the desktop options screen,
    /// filled with mid-grey. UpdatePreview recolours it with the board's colour, and DisposePreview
    /// releases it.
    /// </summary>
    private Texture preview;

    /// <summary>
    /// Created empty by OnCreateBoard and handed to the name-entry dialog. OnNewBoardNameConfirmed
    /// reads back the typed value.
    /// </summary>
    private Engine.StringHolder newBoardName;

    /// <summary>
    /// Set by SelectImage. When it is non-null, LoadImage passes the scaled image to it instead of
    /// saving the image as the board background.
    /// </summary>
    private CardBackImageAction cardBackAction;

    /// <summary>
    /// Asked for the board on every access through GetBoard, so a replacement set by SetSetProvider
    /// takes effect on the next call.
    /// </summary>
    private BoardSetProvider setProvider;

    private ScreenChangedAction screenChanged;

    private ActionIds.BoundsHandler boundsHandler;

    private EngineConstants.VisibilityCheck visibilityCheck;

    private EngineConstants.CloseCheck closeCheck;

    #endregion

    #region Constructors ====================================================

    /// <summary>
    /// Only modules and scene are checked, and only by logging. Every delegate field, however, is
    /// null-checked or called with ?. wherever it is used, so null delegates are tolerated.
    /// </summary>
    public BoardScreen(ScreenHost engine, LaunchManager modules, ActionIds options, FileSystem scene, ContentLoader loader, bool onlineButtonVisible, BoardSetProvider setups, ScreenChangedAction screenChanged, BoardChangedAction boardChanged, ActionIds.BoundsHandler boundsHandler, EngineConstants.VisibilityCheck visibilityCheck, EngineConstants.CloseCheck closeCheck)
      : base(engine)
    {
      launchManager = modules;
      Log2.LogCondition(launchManager != null, "No modules");
      actionIds = options;
      fileSystem = scene;
      Log2.LogCondition(scene != null, "No scene screens");
      contentLoader = loader;
      this.onlineButtonVisible = onlineButtonVisible;
      setProvider = setups;
      this.boardChanged = boardChanged;
      this.boundsHandler = boundsHandler;
      this.screenChanged = screenChanged;
      this.visibilityCheck = visibilityCheck;
      this.closeCheck = closeCheck;
    }
    #endregion

    #region Instance Methods ================================================

    public bool IsReadOnly()
    {
      return false;
    }

    public void SetRefreshHandler(RefreshAction handler)
    {
      refreshHandler = handler;
    }

    public void SetSetProvider(BoardSetProvider provider)
    {
      setProvider = provider;
    }

    /// <summary>
    /// Fills the screen when data arrives. Without a board or a main window the method stops early,
    /// before any list or button is populated.
    /// </summary>
    public override void OnData(object @object)
    {
      Board set = GetBoard();
      if (set == null)
      {
        return;
      }
      // The main window comes from BackgroundButton when it exists and from SetButton otherwise.
      if (BackgroundButton != null)
      {
        MainWindow = BackgroundButton.T();
      }
      else if (SetButton != null)
      {
        MainWindow = SetButton.T();
      }
      else
      {
        Log2.LogStep("Buttons do not exist.");
      }
      if (MainWindow == null)
      {
        Log2.LogStep("No main window");
        return;
      }
      if (DeviceDetector.IsHybridPhoneOrTablet())
      {
        MainWindow.p();
      }
      if (!DeviceDetector.IsHybridPhoneOrTablet())
      {
        // Desktop refreshes the board set before the list and the edit buttons are built from it.
        set.RefreshBoards();
      }
      UpdateQualityButtons();
      RebuildBoardList();
      // Binds the quality picker to the module's stored BoardTexQuality. OnTexQualitySelected
      // writes the user's choice back into that setting.
      if (TexQualButton != null)
      {
        if (launchManager.Module != null)
        {
          TexQualButton.SetToken(4, "Boards_TexQualList");
          TexQualButton.SetValueWithFlag<sbyte>(launchManager.Module.aWd.BoardTexQuality, new Button.ButtonCallback(OnTexQualitySelected), false);
        }
        else
        {
          TexQualLabel.at();
          TexQualButton.at();
        }
      }
      if (CanShowBoard())
      {
        if (DeviceDetector.IsHybridTabletActive() && IsInOptionsScreen())
        {
          if (actionIds?.A(false).CEq != null)
          {
            actionIds.A(false).CEq.at();
          }
        }
        // Runs before UpdatePreview so that on the desktop options screen the grey preview texture
        // exists when the preview is drawn.
        SaveIfConfirmed(true);
        UpdatePreview();
      }
      else if (RenderBgButton != null && BackgroundButton != null)
      {
        Engine.Dimension bounds = BackgroundButton.x();
        RenderBgButton.a(in bounds);
        RenderBgButton.at();
      }
      if (ViewButton != null)
      {
        ViewButton.SetFrozen(true);
      }
      capturing = false;
      SetButton?.T()?.Z();
      SetButton?.T()?.Y();
      if (DeviceDetector.IsHybridPhoneOrTablet())
      {
        ArrangePhoneButtons();
      }
      if (BackgroundButton != null)
      {
        actionIds?.A(false).a(BackgroundButton);
      }
      if (CanShowBoard())
      {
        OnIdle();
      }
      SetButton?.SetFocusable(true, true);
      // The first argument is false when launchManager or its State is null.
      MainWindow.A(launchManager?.State?.CCv == true, 0.1, false, 1f, false);
    }

    /// <summary>
    /// Fits the buttons along the bottom of the phone layout.
    /// </summary>
    private void ArrangePhoneButtons()
    {
      // Runs only on an active hybrid phone whose Profile.ar() check passes; tablets and desktop
      // leave the layout unchanged.
      if (!DeviceDetector.IsHybridPhoneOrTablet())
      {
        return;
      }
      if (!Profile.ar())
      {
        return;
      }
      if (!DeviceDetector.IsHybridPhoneActive())
      {
        return;
      }
      Window controller = SetButton?.Controller;
      if (controller == null)
      {
        Log2.LogNoteH(null);
        return;
      }
      controller.aV();
      GetPhotoButton?.FitHeightToParent();
      ViewButton?.FitHeightToParent();
      GetPhotoButton?.AlignBottomInset(5f);
      ViewButton?.AlignBottomInset(5f);
      // The set list's height is derived from GetPhotoButton.Z() minus 20, so it sits above the
      // bottom-aligned photo and view buttons.
      if (GetPhotoButton != null)
      {
        SetButton?.SetHeightTo(GetPhotoButton.Z() - 20f);
      }
    }

    /// <summary>
    /// Gets the set referenced by <see cref="setProvider"/> or null.
    /// </summary>
    /// <returns></returns>
    private Board GetBoard()
    {
      // Logs and returns null when no provider is set or the provider has no board. Callers treat
      // null as "do nothing".
      if (setProvider == null)
      {
        Log2.LogNoteR(null);
        return null;
      }
      Board board = setProvider.Invoke();
      if (board == null)
      {
        Log2.LogStep("No sets");
        return null;
      }
      return board;
    }

    private bool CanShowBoard()
    {
      // A missing visibility check counts as visible.
      if (visibilityCheck == null || visibilityCheck.Invoke())
      {
        return true;
      }
      return false;
    }

    private bool IsInOptionsScreen()
    {
      // True only when the window is on ActionIds.Options and the inner options screen reports
      // FileSystem.iB; any null along the chain gives false.
      if (window != null && window.I().j() && window.J() == ActionIds.Options && actionIds != null && actionIds.A(false) != null && actionIds.A(false).C() == FileSystem.iB)
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Fills the list of board names.
    /// </summary>
    public void RebuildBoardList()
    {
      // Rebuilds the list from scratch. Phone and tablet list BoardEntries and track the selected
      // index, while desktop lists BoardCount boards and tracks the desktop index. Each selection
      // callback writes the picked index back to the board as a short.
      Board board = GetBoard();
      if (board == null)
      {
        return;
      }
      SetButton.q();
      if (DeviceDetector.IsHybridPhoneOrTablet())
      {
        SetButton.A(board.BoardEntries.Count, -1, new WindowManager.DialogSelectHandler(GetBoardDisplayName));
        SetButton.SetValue<short>(board.GetSelectedIndex(), new Button.ButtonCallback(button => board.SetSelectedIndex((short)button.by())));
      }
      else
      {
        SetButton.A((int)board.BoardCount, -1, new WindowManager.DialogSelectHandler(GetBoardDisplayName));
        SetButton.SetValue<short>(board.GetDesktopIndex(), new Button.ButtonCallback(button => board.SetDesktopIndex((short)button.by())));
      }
      SetButton.CE();
      SetButton.a(default(int?));
    }

    /// <summary>
    /// Supplies the label for list item ok. Phone and tablet answer "???" for an index outside
    /// BoardEntries and otherwise the entry's name.
    /// </summary>
    private string GetBoardDisplayName(int ok, Button ret = null)
    {
      Board board = GetBoard();
      if (board == null)
      {
        return "";
      }
      if (DeviceDetector.IsHybridPhoneOrTablet())
      {
        if (ok < 0 || ok >= board.BoardEntries.Count)
        {
          return "???";
        }
        return board.GetBoardName(ok);
      }

      string str = null;

      // Desktop indices 0 to 8 try a localized default name with a 1-based number, so ok = 2 asks
      // for "Boards_DefaultBoardN" with "3". When StringUtil.a rejects that text, and for every
      // index from 9 up, the stored BoardNames entry is used.
      if (ok < 9)
      {
        str = Localization.A("Boards_DefaultBoardN", (ok + 1).ToString());
      }

      if (StringUtil.a(str))
      {
        return str;
      }
      else
      {
        return board.BoardNames[ok];
      }
    }

    /// <summary>
    /// Returns true on every path and is used for its side effects. It does nothing on phone or
    /// tablet, or off the desktop options screen.
    /// </summary>
    public bool SaveIfConfirmed(bool recordPreviousImageIfRequested = true)
    {
      Board board = GetBoard();
      if (board == null)
      {
        return true;
      }
      if (DeviceDetector.IsHybridPhoneOrTablet())
      {
        return true;
      }
      if (this.IsInOptionsScreen())
      {
        if (recordPreviousImageIfRequested)
        {
          board.RefreshBoards();
        }
        // A non-zero BEX means the board shows BackgroundTexture in UpdatePreview, so no
        // flat-colour preview is needed.
        if (board.GetCurrentAppearance().BEX != 0)
        {
          return true;
        }
        if (this.preview == null)
        {
          this.preview = new Texture(Profile, null, false);
          int num = 256;
          int num2 = 256;
          this.preview.A(ref num, ref num2, false, default(Microsoft.Xna.Framework.Color?));
          Engine.ColourRGBA colour = new Engine.ColourRGBA(0.5f, 0.5f, 0.5f, 1f);
          this.preview.A(0f, 0f, -1f, -1f, in colour);
        }
      }
      return true;
    }

    /// <summary>
    /// Gets rid of the preview texture.
    /// </summary>
    public void DisposePreview()
    {
      if (this.preview != null)
      {
        this.preview.E();
        this.preview = null;
      }
    }

    /// <summary>
    /// On phone and tablet this only checks that the selected index is in range. On desktop an
    /// out-of-range index counts as 0: an index of -1 becomes 0, which is below 9, so Delete and
    /// Edit are deactivated. Index 10 activates both. Create stays enabled only while BoardCount is
    /// below 50.
    /// </summary>
    public void UpdateQualityButtons()
    {
      Board board = GetBoard();
      if (board == null)
      {
        return;
      }

      if (DeviceDetector.IsHybridPhoneOrTablet())
      {
        short num = board.GetSelectedIndex();
        if (num < 0 || num >= board.BoardEntries.Count)
        {
          return;
        }
      }
      else
      {
        short num2 = board.GetDesktopIndex();
        if (num2 < 0 || num2 >= board.BoardCount)
        {
          num2 = 0;
        }
        short num3 = num2;
        board.RefreshBoards();

        if (num3 < 9)
        {
          if (DeleteButton != null)
          {
            DeleteButton.Deactivate();
          }
          if (EditButton != null)
          {
            EditButton.Deactivate();
          }
        }
        else
        {
          if (DeleteButton != null)
          {
            DeleteButton.Activate();
          }
          if (EditButton != null)
          {
            EditButton.Activate();
          }
        }

        if (CreateButton != null)
        {
          CreateButton.A(board.BoardCount < 50);
        }
      }
    }

    public void OnIdle()
    {
    }

    /// <summary>
    /// While EditButton is null and the editor's CeV is set, drawing goes to the editor instead of
    /// this screen.
    /// </summary>
    public override void OnRedraw()
    {
      if (EditButton == null)
      {
        if (fileSystem?.a(false) != null && fileSystem.a(false).CeV != null)
        {
          fileSystem.a(false).OnRedraw();
        }
      }
    }

    /// <summary>
    /// Returns true when the button was handled here or by the editor. It returns false for unknown
    /// buttons, which leaves them to the caller. Buttons are matched by reference, so a null field
    /// never matches a real button.
    /// </summary>
    public override bool OnCommand(Button ok, Button.ButtonSnapshot exception)
    {
      if (EditButton == null)
      {
        if (fileSystem?.a(false) != null && fileSystem.a(false).CeV != null)
        {
          return ((Control)fileSystem.a(false)).OnCommand(ok, exception);
        }
      }
      if (ok == SetButton)
      {
        OnClearPhoto();
      }
      else if (ok == TexQualButton)
      {
        OnTexQualityChanged();
      }
      else if (ok == TexQualInfoButton)
      {
        ShowTexQualityHelp();
      }
      else if (ok == CreateButton)
      {
        OnCreateBoard();
      }
      else if (ok == EditButton)
      {
        ArrangeButtons();
      }
      else if (ok == DeleteButton)
      {
        OnDeleteBoard();
      }
      else if (ok == GetPhotoButton)
      {
        OnClearCardBack();
      }
      else if (ok == ViewButton)
      {
        SetCapturing(ok);
      }
      else if (MainWindow != null && ok == MainWindow.F())
      {
        OnClose(true);
      }
      else
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Does nothing when Profile.RenderState.R() fails. Editor forwarding works the same way as in
    /// OnCommand.
    /// </summary>
    public override void OnEvent(InputEvent G)
    {
      if (!Profile.RenderState.R())
      {
        return;
      }
      if (EditButton == null)
      {
        if (fileSystem?.a(false) != null && fileSystem.a(false).CeV != null)
        {
          ((Control)fileSystem.a(false)).OnEvent(G);
          return;
        }
      }
      Engine.Dimension viewPort;
      // Phone and tablet: while capturing, only Yc events pass full-screen bounds. Otherwise only
      // None events pass MainWindow.yp. Desktop is handled below.
      if (DeviceDetector.IsHybridPhoneOrTablet())
      {
        if (capturing)
        {
          if (G != InputEvent.Yc)
          {
            return;
          }
          ActionIds.BoundsHandler gb = boundsHandler;
          if (gb != null)
          {
            viewPort = Profile.ScreenMetrics.C();
            gb.Invoke(in viewPort, true);
          }
          if (ViewButton == null || !ViewButton.L())
          {
            capturing = false;
          }
          return;
        }
        if (G != InputEvent.None)
        {
          return;
        }
        if (MainWindow == null)
        {
          return;
        }
        boundsHandler?.Invoke(in MainWindow.yp, true);
        return;
      }
      // Desktop passes RenderBgButton's bounds shrunk by 10 on each Yc event, but only while that
      // button exists, its O() check is false, and the board is visible.
      if (G != InputEvent.Yc)
      {
        return;
      }
      if (RenderBgButton == null || RenderBgButton.O())
      {
        return;
      }
      if (visibilityCheck != null && !visibilityCheck.Invoke())
      {
        return;
      }
      ActionIds.BoundsHandler gb3 = boundsHandler;
      if (gb3 != null)
      {
        viewPort = RenderBgButton.am();
        Engine.Dimension dimension5 = DimensionExtensions.Deflate(in viewPort, 10f);
        gb3.Invoke(in dimension5, true);
      }
      // While capturing, the full-screen bounds are passed after the shrunken preview bounds, and
      // capturing ends when ViewButton.L() is false.
      if (capturing)
      {
        if (DeviceDetector.IsHybridPhoneOrTablet())
        {
          Profile.RenderState.L();
          Profile.RenderState.aL();
          ActionIds.BoundsHandler gb4 = boundsHandler;
          if (gb4 != null)
          {
            viewPort = Profile.ScreenMetrics.C();
            gb4.Invoke(in viewPort, true);
          }
          Profile.RenderState.F(true);
          Profile.RenderState.k();
        }
        else
        {
          Log2.LogNoteQ(null);
          ActionIds.BoundsHandler gb5 = boundsHandler;
          if (gb5 != null)
          {
            viewPort = Profile.ScreenMetrics.C();
            gb5.Invoke(in viewPort, true);
          }
        }
        if (ViewButton == null || !ViewButton.L())
        {
          capturing = false;
        }
      }
    }

    /// <summary>
    /// Renders the board if the board screen is showing.
    /// </summary>
    /// <param name="errorsOut">If false, the board is rendered.</param>
    /// <returns>True on success, false if impossible.</returns>
    public bool CanChangeBoard(bool errorsOut)
    {
      // Desktop always gets false. Otherwise the result is true only when a provider and screen
      // exist and the window is on the device's board screen. The board is drawn only when
      // errorsOut is false; with errorsOut true the method still returns true but draws nothing.
      if (!DeviceDetector.IsHybridPhoneOrTablet())
      {
        Log2.LogStep("Should not be called.");
        return false;
      }
      if (setProvider == null)
      {
        Log2.LogNoteR(null);
        return false;
      }
      if (screen == null || !screen.j())
      {
        return false; // should only happen if this method is called before instantiation of these objects...
      }

      if (DeviceDetector.IsHybridPhoneActive())
      {
        if (window.J() != FileSystem.iA)
        {
          return false;
        }
      }
      else if (DeviceDetector.IsHybridTabletActive())
      {
        if (window.J() != ActionIds.Options || actionIds?.A(false) == null || actionIds.A(false).C() != FileSystem.iB)
        {
          return false;
        }
      }
      else
      {
        if (window.J() != ActionIds.Options || actionIds?.A(false) == null || actionIds.A(false).C() != FileSystem.iB)
        {
          return false;
        }
      }

      if (!errorsOut && Profile.RenderState != null)
      {
        Profile.RenderState.G();
        Profile.RenderState.ao();
        GetBoard()?.RenderBoard();
      }

      return true;
    }

    /// <summary>
    /// Phone and tablet drop the custom photo flag. Every device then rebuilds button state and
    /// reloads the board.
    /// </summary>
    public void OnClearPhoto()
    {
      if (DeviceDetector.IsHybridPhoneOrTablet())
      {
        Board set = GetBoard();
        if (set != null)
        {
          set.Setup2.UsingCustomPhoto = false;
        }
      }
      UpdateQualityButtons();
      RefreshAll();
    }

    /// <summary>
    /// Applies the quality last stored by OnTexQualitySelected, then reloads so the textures pick
    /// it up.
    /// </summary>
    public void OnTexQualityChanged()
    {
      Board board = GetBoard();
      if (board == null)
      {
        return;
      }

      if (launchManager.Module == null)
      {
        return;
      }
      board.SetTextureQuality(launchManager.Module.aWd.BoardTexQuality);
      RefreshAll();
    }

    public void ShowTexQualityHelp()
    {
      window.B(Localization.D("Boards_TexQualText").CRz, Localization.D("Boards_TexQualTextMessage").CRz);
    }

    /// <summary>
    /// Desktop only. The set is refreshed before the 50-board cap is checked, so the count is
    /// current.
    /// </summary>
    public void OnCreateBoard()
    {
      Board board = GetBoard();
      if (board == null)
      {
        return;
      }
      if (DeviceDetector.IsHybridPhoneOrTablet())
      {
        Log2.LogStep("Should not be called.");
        return;
      }
      board.RefreshBoards();
      if (board.BoardCount >= 50)
      {
        window.A(Localization.D("Boards_CreateNew"), Localization.D("Boards_NoMoreBoards"));
        return;
      }
      this.newBoardName = new Engine.StringHolder("");
      window.A(Button.ClickMode.None, false, true);
      window.A(Localization.D("Boards_CreateNew")?.CRz, Localization.D("Boards_EnterName")?.CRz, this.newBoardName, new WindowManager.DialogCallback(OnNewBoardNameConfirmed), default(int?), (WindowManager.DialogCancelHandler)null, default(Button.ClickMode?), default(int?));
    }

    /// <summary>
    /// Acts only on the BSO dialog result. The name is trimmed of spaces and tabs before
    /// ClassifyBoard rates it. A result of -1 means the name exists, anything below -1 is a file
    /// error, 0 is a general error, and only a positive result continues.
    /// </summary>
    public void OnNewBoardNameConfirmed(WindowManager.DialogResult souce)
    {
      Board board = GetBoard();
      if (board == null)
      {
        return;
      }
      if (DeviceDetector.IsHybridPhoneOrTablet())
      {
        Log2.LogStep("Should not be called.");
        return;
      }
      if (souce != WindowManager.DialogResult.BSO)
      {
        return;
      }
      board.RefreshBoards();
      if (this.newBoardName == null || StringUtil.A(this.newBoardName.Value))
      {
        window.B((string)null, "Invalid new board name");
        return;
      }
      string text = this.newBoardName.Value.Trim(new char[]
      {
          ' ',
          '\t'
      });
      if (StringUtil.A(text))
      {
        window.B((string)null, "Empty board name");
        return;
      }
      sbyte b = board.ClassifyBoard(text);
      if (b == -1)
      {
        window.B((string)null, "This board already exists.\n\nChoose another name.");
        return;
      }
      if (b < -1)
      {
        window.B(Localization.B("Common_Error", "Error", false)?.CRz, "Could not create new board file.\n\nSee log file for more details");
        return;
      }
      if (b == 0)
      {
        window.B((string)null, "Error creating new board.\n\nSee log file for more details.");
        return;
      }
      // Selects the new board by name. An index from 9 up to BoardCount - 1 opens it in the
      // editor; for example, with BoardCount 12 and a found index of 11 the editor opens. Any
      // other index, such as -1, puts back the previous selection.
      board.RefreshBoards();
      short previous = board.Setup2.CurSetDesktop;
      board.Setup2.CurSetDesktop = board.FindBoardIndex(text);
      if (board.Setup2.CurSetDesktop >= 9 && board.Setup2.CurSetDesktop < board.BoardCount)
      {
        RefreshAll();
        board.Setup2.WhichDesktop = 1;
        ArrangeButtons();
        return;
      }
      board.Setup2.CurSetDesktop = previous;
    }

    /// <summary>
    /// Opens the editor for a custom desktop board, so it needs an index from 9 to 49. When the
    /// board is not visible the screen switches to FileSystem.ia instead.
    /// </summary>
    public void ArrangeButtons()
    {
      if (DeviceDetector.IsHybridPhoneOrTablet())
      {
        Log2.LogStep("Should not be called.");
        return;
      }
      if (this.GetBoard() == null || this.GetBoard().Setup2.CurSetDesktop < 9 || this.GetBoard().Setup2.CurSetDesktop >= 50)
      {
        return;
      }
      StopAnimations();
      if (!this.CanShowBoard())
      {
        window.A(FileSystem.ia, (object)null);
        return;
      }
      if (actionIds == null || actionIds.A(false) == null || fileSystem == null)
      {
        Log2.LogNoteR(null);
        return;
      }
      if (!this.IsInOptionsScreen())
      {
        Log2.LogStep("Not in options screen.");
        return;
      }
      // Starts from the button after CER when CER.n() holds, and otherwise from the first child
      // found under CEQ.
      Button bT = actionIds.A(false).CER;
      if (bT?.n() == true)
      {
        bT = bT.GetNext();
      }
      else
      {
        bT = actionIds.A(false).CEQ?.Bm()?.i();
      }
      if (bT != null && bT.T() != null)
      {
        Window z = bT.T();
        Button bT2 = null;
        Button bT3 = null;
        Button next;
        for (; bT != null; bT = next)
        {
          // The next button is read before the current one goes to z.Bm().a, so the walk does not
          // depend on what that call does to the button's links.
          next = bT.GetNext();
          // The two buttons labelled CoZ and Coz are kept aside to be placed next to the editor;
          // every other button is passed to z.Bm().a.
          if (StringUtil.A(bT.Label, EngineConstants.CoZ))
          {
            bT2 = bT;
          }
          else if (StringUtil.A(bT.Label, EngineConstants.Coz))
          {
            bT3 = bT;
          }
          else
          {
            z.Bm().a(bT);
          }
        }
        OnLoad();
        bT2?.at();
        bT3?.at();
        BoardEditor editScreen = fileSystem.a(false);
        editScreen.A(z);
        ((Control)editScreen).OnData((object)null);
        this.actionIds.A(false).a(BackgroundButton);
        // bT2 is placed from CeU.aD() less CPA and bT3 from CeU.aG() plus CPa. The a(true, false)
        // and a(false, true) calls wrap the moves.
        if (bT3 != null && editScreen.CeU != null)
        {
          bT3.T().a(true, false);
          if (bT2 != null)
          {
            bT2.H(editScreen.CeU.aD() - EngineConstants.CPA);
            bT2.N();
          }
          bT3.E(editScreen.CeU.aG() + EngineConstants.CPa);
          bT3.N();
          bT3.T().a(false, true);
        }
      }
    }

    /// <summary>
    /// Desktop only. Only custom boards, index 9 to 49, can be deleted, and the user must confirm
    /// first.
    /// </summary>
    public void OnDeleteBoard()
    {
      if (DeviceDetector.IsHybridPhoneOrTablet())
      {
        Log2.LogStep("Should not be called.");
        return;
      }
      Board board = GetBoard();
      if (board == null)
      {
        return;
      }
      board.RefreshBoards();
      if (board.Setup2.CurSetDesktop < 9 || board.Setup2.CurSetDesktop >= 50)
      {
        return;
      }
      window.B((string)null, Localization.D("Boards_DeleteThisBoardSet")?.CRz, new WindowManager.DialogCallback(OnDeleteConfirmed));
    }

    /// <summary>
    /// After deletion the list is rebuilt before the buttons are updated, so the button state
    /// reflects the new selection and count.
    /// </summary>
    public void OnDeleteConfirmed(WindowManager.DialogResult souce)
    {
      if (DeviceDetector.IsHybridPhoneOrTablet())
      {
        Log2.LogStep("Should not be called.");
        return;
      }
      if (souce != WindowManager.DialogResult.BSO)
      {
        return;
      }
      Board board = GetBoard();
      if (board == null)
      {
        return;
      }
      board.RefreshBoards();
      board.DeleteSelectedBoard();
      RebuildBoardList();
      UpdateQualityButtons();
      RefreshAll();
    }

    /// <summary>
    /// A null button leaves capturing unchanged.
    /// </summary>
    public void SetCapturing(Button secondaryStone)
    {
      if (secondaryStone == null)
      {
        return;
      }
      capturing = secondaryStone.L();
    }

    /// <summary>
    /// Clears any custom photo, then opens the picker with no handler, which makes it a background
    /// picker.
    /// </summary>
    public void OnClearCardBack()
    {
      Board board = GetBoard();
      if (board == null)
      {
        return;
      }
      if (board.Setup2.UsingCustomPhoto)
      {
        board.Setup2.UsingCustomPhoto = false;
        RefreshAll();
      }
      this.SelectImage((CardBackImageAction)null);
    }

    /// <summary>
    /// The handler decides the prompt and where LoadImage sends the result. The return value
    /// reflects only whether a usable path was chosen; it does not reflect whether loading
    /// succeeded.
    /// </summary>
    public bool SelectImage(CardBackImageAction handler = null)
    {
      if (GetBoard() == null)
      {
        return false;
      }
      cardBackAction = handler;
      string prompt;
      if (handler != null)
      {
        prompt = "Select a card back image";
      }
      else
      {
        prompt = "Select a background image";
      }
      bool cancelled;
      string sourceFile = MacSystemServices.ChooseFileOfTypes(Profile, out cancelled, (string)null, prompt + ":", Texture.rn);

      if (!StringUtil.a(sourceFile))
      {
        return false;
      }

      LoadImage(sourceFile, (ColourBase)null);
      return true;
    }

    /// <summary>
    /// Works only on phone and tablet. With a path it loads the file through a Texture into a new
    /// ColourBase; without a path the caller must supply the image.
    /// </summary>
    public bool LoadImage(string text, ColourBase hud = null)
    {
      Board board = GetBoard();
      if (board == null)
      {
        return false;
      }
      if (!DeviceDetector.IsHybridPhoneOrTablet())
      {
        Log2.LogNoteH(null);
        return false;
      }
      window.c((string)null, "Working...");
      int num;
      // Size limits are 512 for a card back (256 on a non-HD tablet) and 2048 for a background
      // (1024 on a non-HD tablet). Devices that are not Mac and have no mouse get half as much
      // again, so 1024 becomes 1536.
      if (this.cardBackAction != null)
      {
        if (DeviceDetector.IsHybridTabletHDActive())
        {
          num = 512;
        }
        else if (DeviceDetector.IsHybridTabletActive())
        {
          num = 256;
        }
        else
        {
          num = 512;
        }
      }
      else if (DeviceDetector.IsHybridTabletHDActive())
      {
        num = 2048;
      }
      else if (DeviceDetector.IsHybridTabletActive())
      {
        num = 1024;
      }
      else
      {
        num = 2048;
      }
      if (!DeviceDetector.IsMac() && !DeviceDetector.HasMouse())
      {
        num += num / 2;
      }

      Texture bf;

      if (StringUtil.a(text))
      {
        bf = new Texture(Profile, null, false);
        if (!bf.A(text, true, Texture.RenderPass.BMR))
        {
          return false;
        }
        hud = new ColourBase();
        if (!hud.A(bf))
        {
          return false;
        }

        bf = null;
      }
      else if (hud == null)
      {
        Log2.LogNoteD(null);
        return false;
      }

      // Repeats until both sides fit the limit. On failure it calls b() on the images still held
      // and returns false.
      while (hud.Width > num || hud.Height > num)
      {
        ColourBase bg = new ColourBase();
        if (!bg.a(hud, true))
        {
          hud.b();
          return false;
        }
        hud.b();
        if (!hud.A(bg, true))
        {
          bg.b();
          return false;
        }
        bg.b();
      }

      // A card back goes to the handler and is never saved. A background is written as
      // SelectedBoard.tga under Profile.c(true), and only then is the custom-photo flag set.
      if (this.cardBackAction != null)
      {
        this.cardBackAction.Invoke(hud);
        hud.b();
        return true;
      }

      if (!hud.A(Profile.c(true) + "/SelectedBoard.tga"))
      {
        hud.b();
        return false;
      }
      hud.b();
      board.Setup2.UsingCustomPhoto = true;

      RefreshAll();
      return true;
    }

    /// <summary>
    /// Closes the inner edit screen if it is showing, otherwise closes this screen.
    /// </summary>
    /// <param name="exiting">Not used.</param>
    /// <param name="self">False if only the inner edit screen was closed.</param>
    public void ResolveVisibility(bool exiting, out bool self)
    {
      // When the editor is open and BackgroundButton is null, the editor is closed first. If
      // actionIds.A(false).B(FileSystem.iB) then holds, only the editor closed and self stays
      // false. Otherwise self becomes true and OnClose(false) runs, which stops animations without
      // closing the window.
      if (BackgroundButton == null && fileSystem.a(false).CeU != null)
      {
        self = false;
        fileSystem.a(false).b((Button.ButtonSnapshot)null);
        if (actionIds.A(false).B(FileSystem.iB))
        {
          return;
        }
      }
      self = true;
      OnClose(false);
    }

    /// <summary>
    /// Stops the board animations and, if requested, closes the screen.
    /// </summary>
    /// <param name="manual">True to close the screen.</param>
    public void OnClose(bool manual)
    {
      // The closeCheck delegate can veto the close by returning true; with no check the window
      // always closes.
      StopAnimations();
      if (manual)
      {
        if (closeCheck == null || !closeCheck.Invoke())
        {
          window.A();
        }
      }
    }

    #region Board Control ===================================================

    public void StopAnimations()
    {
      // Each board texture whose G() check holds gets g(). A mobile texture instead leads to
      // LayoutBoardMesh.
      Board board = GetBoard();
      if (board == null)
      {
        return;
      }
      if (board.BackgroundTexture != null && board.BackgroundTexture.G())
      {
        board.BackgroundTexture.g();
      }
      if (board.TableTexture != null && board.TableTexture.G())
      {
        board.TableTexture.g();
      }
      if (board.MobileTexture != null && board.MobileTexture.G())
      {
        board.LayoutBoardMesh();
      }
    }

    public void K() => RefreshAll();

    /// <summary>
    /// Reloads the selected board and notifies the listeners.
    /// </summary>
    public void RefreshAll()
    {
      // Order matters here. The wait banner is shown first, then desktop runs set.B(), then
      // screenChanged fires. The table texture, preview and board texture are reloaded before
      // refreshHandler and boardChanged run, so listeners see the loaded board.
      Board set = GetBoard();
      if (set == null)
      {
        return;
      }
      Profile.A("Please wait...", TextBanner.Anchor.Bottom, 1f);
      if (!DeviceDetector.IsHybridPhoneOrTablet())
      {
        set.B();
      }
      screenChanged?.Invoke(false);
      ReloadBoard();
      set.LoadBoardTexture();
      refreshHandler?.Invoke();
      boardChanged?.Invoke(false);
    }

    /// <summary>
    /// Shows the selected board in the preview button.
    /// </summary>
    public void UpdatePreview()
    {
      // Runs only when the window is showing the device's board screen; otherwise the preview is
      // left as it is.
      if (window == null || !window.p() || !window.I().j())
      {
        return;
      }
      if (DeviceDetector.IsHybridPhoneActive())
      {
        if (window.J() != FileSystem.iA)
        {
          return;
        }
      }
      else if (window.J() != ActionIds.Options || actionIds == null || actionIds.A(false).C() != FileSystem.iB)
      {
        return;
      }
      if (fileSystem == null)
      {
        Log2.LogNoteH(null);
        return;
      }
      Board board = GetBoard();
      if (board == null)
      {
        return;
      }
      Button tableStone = RenderBgButton;
      // Phone and tablet show the MobileTexture, and only when RenderBgButton passes n(). Desktop
      // falls back to the editor's CFI button when RenderBgButton is null.
      if (DeviceDetector.IsHybridPhoneOrTablet())
      {
        if (tableStone == null || !tableStone.n())
        {
          return;
        }
        tableStone.SetTexture(board.MobileTexture, (sbyte)0);
        return;
      }
      else
      {
        if (tableStone == null)
        {
          tableStone = fileSystem.a(false).CFI;
        }
        if (tableStone == null)
        {
          return;
        }
        // A BEX of 0 shows a flat colour. The preview is created on demand, reset to white, filled
        // with BEy, and shown only if its G() check passes; otherwise the picture is cleared.
        if (board.CurrentAppearance.BEX == 0)
        {
          if (this.preview == null)
          {
            this.SaveIfConfirmed(false);
          }
          if (this.preview != null)
          {
            this.preview.A(1f, 1f, 1f, 1f);
            this.preview.A(0f, 0f, -1f, -1f, in board.CurrentAppearance.BEy);
            if (this.preview.G())
            {
              tableStone.SetTexture(this.preview, (sbyte)0);
            }
            else
            {
              tableStone.ClearPicture();
            }
          }
          else
          {
            tableStone.ClearPicture();
          }
        }
        else
        {
          tableStone.SetTexture(board.BackgroundTexture, (sbyte)0);
        }
        return;
      }
    }

    public void ReloadBoard()
    {
      Board set = GetBoard();
      if (set == null)
      {
        return;
      }
      set.LoadTableTexture();
      UpdatePreview();
    }

    /// <summary>
    /// Called by the quality picker. It stores the choice as an sbyte in the module setting, and
    /// OnTexQualityChanged applies it.
    /// </summary>
    private void OnTexQualitySelected(Button tableStone)
    {
      launchManager.Module.aWd.BoardTexQuality = (sbyte)tableStone.GetSelection();
    }
    #endregion
    #endregion
  }
}
