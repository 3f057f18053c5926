/*
 * Lists saved replay files from the replays directory in a table, filters them by game type, and
 * lets the user view one, or delete the selected one or all shown ones. Update sets up the table's
 * columns. _UpdateShownReplays_Table then loads and caches ReplayInfo entries in _replaysData,
 * which the draw handler, the view and delete handlers and the lookup methods all index through
 * ShownReplays_SelectedI. Viewing passes a save to _ContinueWithData, which sets up the game and
 * switches to the replay session. SelectReplay does the same for any file path and keeps its entry
 * in _tempCustomReplayData, which the lookups prefer over the table selection.
 */
namespace App.Menus
{
  using App.Cameras;
  using App.Core;
  using App.Widgets;
  using Engine;
  using Game;
  using Utilities;
  using System;
  using System.Collections.Generic;
  using System.Linq;

  public class ReplayScreen : ScreenBase
  {
    /// <summary>
    /// Values match the dropdown indices and the sbyte stored in PlayerOptions_GameTypeSet; Attach
    /// clamps the stored value to 0..2 so it always names one of these.
    /// </summary>
    [System.Reflection.Obfuscation]
    public enum GameTypeSet : sbyte
    {
      SingleGames = 0,
      TournamentGames = 1,
      OnlineGames = 2,
    }

    /// <summary>
    /// Supplies the textures handed to each SpeechBubble avatar built in
    /// _convert_DataIntoDataStruct.
    /// </summary>
    public delegate AvatarTextures AvatarProvider();
    /// <summary>
    /// Returns a texture and, through out parameters, its texture coordinates and scale; it is
    /// called with the player's name, and only for the Primary slot.
    /// </summary>
    public delegate Texture TextureLookup( string p_avatarDir, out TexCoords p_texCoords, out float p_heightPerWidth );

    /// <summary>
    /// Caps the load loop, so _replaysData never holds more than this many entries; OnEnter warns
    /// when the cap is reached.
    /// </summary>
    private const int MAX_SHOWN_REPLAYS = 500;
    /// <summary>
    /// Used both as the panel's screen offset and as the spacing around the dropdown row.
    /// </summary>
    private const int PANEL_MARGIN = 3;

    private readonly HeartsForm DefBase;
    private readonly HeartsGame Core;
    /// <summary>
    /// Both delegates are set by SetProviders and invoked with ?., so if they are unset the avatar
    /// textures and portraits are left null.
    /// </summary>
    private AvatarProvider _displayDetailsA_GetValueFunc;
    private TextureLookup _getPlayerAvatarTexFunc;
    private Button Controls_Dropdown;
    private GridControl ShownReplays_Table;
    private Button Selection_View;
    private Button Selection_Delete;
    private Button Selection_Back;
    /// <summary>
    /// Cached entries sorted newest first, where list index r is table row r; null means not loaded
    /// yet or nothing matched.
    /// </summary>
    private List<ReplayInfo> _replaysData;
    /// <summary>
    /// -1 means no selection; any other value is an index into _replaysData.
    /// </summary>
    private int ShownReplays_SelectedI;
    /// <summary>
    /// Fallback returned by reference from GetCurrentSettings when no entry is selected; reset on
    /// each OnEnter.
    /// </summary>
    private GameData.CellGrid _tempPendingReplayDataFile;
    /// <summary>
    /// Non-null only after a successful SelectReplay; while set it takes precedence over the table
    /// selection.
    /// </summary>
    private ReplayInfo _tempCustomReplayData;

    public ReplayScreen( HeartsGame p_core, GameScreen p_owner, ScreenId p_screen ) : base( p_owner, p_screen )
    {
      this.Core = p_core;
      this.DefBase = this.Core.GetProgram();
      this.ShownReplays_SelectedI = -1;
    }

    /// <summary>
    /// Providers are read when replays are converted, so entries loaded before this call keep
    /// whatever the delegates returned at that time.
    /// </summary>
    public void SetProviders(
      AvatarProvider p_displayDetailsA_GetValueFunc,
      TextureLookup p_getPlayerAvatarTexFunc )
    {
      this._displayDetailsA_GetValueFunc = p_displayDetailsA_GetValueFunc;
      this._getPlayerAvatarTexFunc = p_getPlayerAvatarTexFunc;
    }

    public bool IsEnabled()
    {
      return true;
    }

    public void TryLoad()
    {
    }

    public override ScreenBase.SetupData GetSetup()
    {
      return new ScreenBase.SetupData()
      {
        AnimateOpen = false,
        PosX = PANEL_MARGIN,
        PosY = PANEL_MARGIN,
        LeftText = "Replays",
        ButtonText = "MWIN_TEXBUT_NONE",
      };
    }

    /// <summary>
    /// Builds a three-column pane with a fixed 620 px centre column that holds the dropdown, a 5 px
    /// gap and the replay table, with a bottom strip for the three buttons; returns false if a
    /// subgrid cannot be created.
    /// </summary>
    public override bool Attach( ButtonGrid p_pane )
    {
      float buttons_dropDownOffsetY = base.GetHost().GetMetrics().ButtonHeight;
      float spacing = PANEL_MARGIN;
      float rowGap = 2f;
      // The dropdown row height is the button height plus the margin on each side, e.g. a 40 px
      // button gives 40 + 3 + 3 = 46 px.
      float panelSetA_column2_width = buttons_dropDownOffsetY + spacing + spacing;

      p_pane.SetLargePadding();
      p_pane.SetColumnStars( 0, 0.5f );
      p_pane.SetColumnPixels( 1, 620f );
      p_pane.SetColumnStars( 2, 0.5f );

      p_pane.SetRowStars( 0, 1f );
      p_pane.SetRowPixels( 1, rowGap );

      ButtonGrid section = p_pane.AddSubGrid( 1, 0, 1, 3, null );
      // Returning here leaves the control fields null; the other methods check for null before
      // using them.
      if( section == null )
        return false;

      section.SetLargePadding();
      section.SetSmallCellPadding();
      section.SetColumnStars( 0, 1f );
      section.SetRowPixels( 0, panelSetA_column2_width );
      section.SetRowPixels( 1, 5f );
      section.SetRowStars( 2, 1f );
      section.SetBackdropColour( "Back2", null, false, null );

      // Clamped before the stored value is used as the dropdown's selected index, so a bad saved
      // value still selects one of the three entries.
      MathUtil.Clamp( ref this.Core.GetGameState( true ).Value.PlayerOptions_GameTypeSet, (( sbyte )0), (( sbyte )2) );

      // The change handler writes the picked index back to the game state, and the refresh handler
      // reloads the table under that filter; ?.Button leaves the field null if the button could
      // not be added.
      this.Controls_Dropdown = section.AddListCallbackButton<sbyte>( 0, 0,
        EnumNameHelper.GetNames( typeof( GameTypeSet ), false ),
        this.Core.GetGameState( true ).Value.PlayerOptions_GameTypeSet,
        this._handler_Controls_Dropdown_change, "MWIN_TEXBUT_DEFAULT",
        "Main", "Buttons", null,
        this._handler_Controls_Dropdown_Refresh, null,
        this.DefBase.Lay_Is_Short( DisplayProfile.Layout.Unset ) )?.Button;

      if( DeviceDetector.IsHybridPhoneOrTablet() )
        this.Controls_Dropdown?.SetElementDimensScale( "Small" );

      // The table is a custom button cast to GridControl; clicking it copies the table's selected
      // row into ShownReplays_SelectedI.
      this.ShownReplays_Table = ( GridControl )section.AddCustomButton( 0, 2,
        null, null, null, null, null,
        "Main", "Buttons", null,
        this._handler_ShowReplays_Table_Click, null )?.Button;

      if( DeviceDetector.IsHybridPhoneOrTablet() )
        this.ShownReplays_Table?.SetElementDimensScale( "Small2" );

      var buttonsSet_of3 = p_pane.AddSubGrid( 1, 2, 5, 1, null );
      if( buttonsSet_of3 == null )
        return false;
      buttonsSet_of3.SetSmallCellPadding();
      buttonsSet_of3.SetColumnStars( 2, 1f );

      this.Selection_Delete = MainMenuScreen.AddSmallButton( this.DefBase, buttonsSet_of3, 0, "Delete", this._handler_Selection_Delete_Click, 0 );
      this.Selection_View = MainMenuScreen.AddMenuButton( this.DefBase, buttonsSet_of3, 0, "View", this._handler_Selection_View_Click, 2 );
      // Back runs Relayout, which sets the save state before going back.
      this.Selection_Back = MainMenuScreen.AddBackButton( this.DefBase, buttonsSet_of3, 0, this.Relayout, 4, "Back" );

      return true;
    }

    /// <summary>
    /// A bool p_inData switches the filter: true while Online is selected moves it to index 0,
    /// false while another type is selected moves it to index 2, and each switch clears the cache
    /// so the table reloads.
    /// </summary>
    public override void OnEnter( object p_inData )
    {
      // Dropping the custom replay makes lookups use the table selection again.
      this._tempCustomReplayData = null;

      if( this.Core?.GetGameState( true ) == null ||
        this.ShownReplays_Table == null )
      {
        Log2.LogNoteR( null );
        return;
      }

      if( p_inData == null ||
        p_inData is bool )
      {
        this.IsEnabled();
      }

      GameOptions.ResetRules( ref this._tempPendingReplayDataFile );
      base.FindWindow( true ).ResetState();

      if( p_inData is bool isRefresh &&
        this.Controls_Dropdown != null )
      {
        if( isRefresh &&
          this.Core.GetGameState( true ).Value.PlayerOptions_GameTypeSet == (( sbyte )GameTypeSet.OnlineGames ) )
        {
          this._replaysData = null;
          this.Controls_Dropdown.SelectIndex( 0 );
        }
        else if( !isRefresh &&
          this.Core.GetGameState( true ).Value.PlayerOptions_GameTypeSet != (( sbyte )GameTypeSet.OnlineGames ) )
        {
          this._replaysData = null;
          this.Controls_Dropdown.SelectIndex( 2 );
        }
      }

      // Columns are configured before the rows are filled, because the draw handler reads cells by
      // column index.
      this.Update();
      this._UpdateShownReplays_Table( false );

      // The fade-in runs only for null or bool input.
      if( p_inData == null ||
        p_inData is bool )
      {
        base.FindWindow( true ).FadeIn_Start( this.Core.GetModules().State.Time_ForFadeInOut__Quick, 0.1, false, 1f, false );
      }

      // Loading stops at the cap, so reaching it means more files may exist than are shown.
      if( ListUtil.Count( this._replaysData, false ) >= ReplayScreen.MAX_SHOWN_REPLAYS &&
        base.GetHost().HasFocus( false ) )
      {
        base.GetHost().ErrorAlert( $"Only {ReplayScreen.MAX_SHOWN_REPLAYS} replays shown.\n\nYou should delete some of the older replays." );
      }
    }

    /// <summary>
    /// Repeats the table setup, then sizes the bottom buttons from layout metrics: short layouts
    /// give View half the menu width and Back 0.7 of the top offset, tall ones 0.7 and 0.8, and
    /// other layouts keep their sizes.
    /// </summary>
    public override void OnShow()
    {
      this.Update();
      this._UpdateShownReplays_Table( false );

      if( this.Selection_Delete == null ||
        this.Selection_View == null ||
        this.Selection_Back == null )
        return;

      // Button sizing is skipped when no screen area is available.
      Dimension? screenDimens = this.Core.GetGroup()?.GetDisplay()?.GetScreenArea();
      if( !screenDimens.HasValue )
        return;

      var theme = LaunchManager.GetLayoutMetrics( this.DefBase );

      if( this.DefBase.Lay_Is_Short( DisplayProfile.Layout.Unset ) )
      {
        this.Selection_View.ElementMaxSize( theme.MenuWidth * 0.5f );
        this.Selection_Back.SetHeightPreserving( theme.TopOffset * 0.7f );
      }
      else if( this.DefBase.Lay_Is_Tall( DisplayProfile.Layout.Unset ) )
      {
        this.Selection_View.ElementMaxSize( theme.MenuWidth * 0.7f );
        this.Selection_Back.SetHeightPreserving( theme.TopOffset * 0.8f );
      }

      this.Selection_View.AlignRightEdge();
      this.Selection_Delete.SetElementDimensScale( "Small2" );
      // Delete is sized to 90% of Back's maximum width and placed 15 px above Back's top edge.
      this.Selection_Delete.ElementMaxSize( this.Selection_Back.ElementMaxWidth() * 0.9f );
      this.Selection_Delete.ElementSetY( this.Selection_Back.ElementTop() - 15f );
    }

    /// <summary>
    /// Sets up nine columns: column 0 holds the date, and player p uses column 2p+1 for the avatar
    /// and 2p+2 for the name and score, e.g. player 3 uses columns 7 and 8.
    /// </summary>
    private void Update()
    {
      if( this.ShownReplays_Table == null )
      {
        Log2.LogNoteR( null );
        return;
      }

      this.ShownReplays_Table.SetupBehaviour( false, true, false, true, ( sbyte )0, false, null );

      this.ShownReplays_Table.SetupAppearance( true, 2f, 2f, 0f, false, null, null, true, 1f, true, null, null, null, null );
      this.ShownReplays_Table.SetColumnCount( 9 );
      this.ShownReplays_Table.SetRowSizing( GridControl.ColumnSizeMode.Pixels, null, 40f );

      this.ShownReplays_Table.SetColumnWidth( 0,
        this.DefBase.Lay_Is_Short( DisplayProfile.Layout.Unset ) ? 30 : 25, true );

      // Four column pairs give room for four players: avatar columns are 10 wide and centred, name
      // columns are 15 wide.
      for( sbyte i2 = 0; i2 < 4; ++i2 )
      {
        this.ShownReplays_Table.SetColumnWidth( ( i2 * 2 ) + 1,
          10, true );

        this.ShownReplays_Table.SetColumnWidth( ( i2 * 2 ) + 2,
          15, true );
      }

      this.ShownReplays_Table.SetColumnAlignment( 0, TextRenderer.HorizontalAlign.None );

      for( sbyte i2 = 0; i2 < 4; ++i2 )
      {
        this.ShownReplays_Table.SetColumnAlignment( ( i2 * 2 ) + 1, TextRenderer.HorizontalAlign.Centre );
        this.ShownReplays_Table.SetColumnAlignment( ( i2 * 2 ) + 2, TextRenderer.HorizontalAlign.None );
      }

      // The player cells hold no row data; the draw handler fills them from _replaysData.
      this.ShownReplays_Table.SetDrawHandler( this._handler_ShowReplays_Table_DrawElement, 0, null );
    }

    /// <summary>
    /// Shows a placeholder row first, so any early return leaves "No Replays Found" visible, then
    /// loads files only when the cache is empty or p_forceRefresh is set.
    /// </summary>
    private void _UpdateShownReplays_Table( bool p_forceRefresh = false )
    {
      if( this.ShownReplays_Table == null )
      {
        Log2.LogNoteR( null );
        return;
      }

      //Clear rows and add fitted text to show there are no replays.
      this.ShownReplays_Table.Reset();
      this.ShownReplays_Table.AddRowFromData( new[] { "No Replays Found" }, false );

      //Load stored replays.
      if( p_forceRefresh &&
        this._replaysData != null )
        this._replaysData = null;
      if( this._replaysData == null )
      {
        string dirPath = this.Core.GetHeartsGame().GetReplaysDirectory();
        // A missing directory leaves _replaysData null and keeps the placeholder.
        if( !FileStore.DirectoryExists( dirPath, false ) )
          return;

        var replayLoadErrors = new List<string>();
        var storageArchive = new ArchiveReader();

        if( storageArchive.Open( dirPath, null, true ) )
        {
          if( storageArchive.BeginEnumeration() )
          {
            // Only files that end with ".rep" and start with the user's replay prefix are read;
            // both checks are case-sensitive.
            string allowedPrefix = this.Core.GetUser().GetReplayPrefix();

            this._replaysData = new List<ReplayInfo>();

            string fileName;
            // Enumeration stops at the first empty name or when the cap is reached.
            while( StringUtil.IsNotEmpty( fileName = storageArchive.NextFileName() ) &&
              this._replaysData.Count < ReplayScreen.MAX_SHOWN_REPLAYS )
            {
              if( fileName.EndsWith( ".rep" ) &&
                fileName.StartsWith( allowedPrefix ) )
              {
                string replayFile = FontPathResolver.Combine( dirPath, fileName, false, false );
                if( FileStore.FileExists( replayFile, false ) )
                {
                  var data = this.DefBase.GetPrimaryKey().Deserialize_FromFile<ReplayController.ReplaySave>( replayFile );
                  bool shouldResave;

                  // The current game-type filter is applied here, so changing the filter has no
                  // effect until a forced reload.
                  var replayData = this._convert_DataIntoDataStruct( data, replayFile, ( GameTypeSet )this.Core.GetGameState( true ).Value.PlayerOptions_GameTypeSet, out shouldResave );
                  // A null result with shouldResave true marks a save that failed validation; a
                  // filtered-out save returns false and is skipped without being deleted.
                  if( replayData != null )
                    this._replaysData.Add( replayData );
                  else if( shouldResave )
                  {
                    Log2.LogStep( $"Invalid replay: {replayFile}" );
                    replayLoadErrors.Add( replayFile );
                  }
                }
              }
            }

            storageArchive.EndEnumeration();

            // An empty list becomes null, so the placeholder stays and other methods treat it as
            // no data.
            if( this._replaysData.Count == 0 )
              this._replaysData = null;
          }

          storageArchive.Close();
        }

        // Invalid files are deleted only after enumeration has ended and the reader is closed.
        if( ListUtil.HasAny( replayLoadErrors ) )
        {
          foreach( var replayFile in replayLoadErrors )
            FileStore.DeleteFile( replayFile, true );
        }

        if( this._replaysData == null )
          return;

        // Newest first, so row 0 is the most recent save.
        if( this._replaysData.Count > 1 )
          this._replaysData.Sort( ( a, b ) => b.Timestamp.CompareTo( a.Timestamp ) );
      }

      //Insert replays as rows.
      this.ShownReplays_Table.Reset();
      // Rows are added in list order, keeping row index equal to list index.
      for( int i = 0; i < this._replaysData.Count; ++i )
      {
        var replay = this._replaysData[ i ];

        this.ShownReplays_Table.AddRowFromData( new[] { DateUtil.FormatDateTime( in replay.Timestamp ) }, false );
      }

      // After the last row is deleted the old index equals the new count, e.g. deleting row 4 of 5
      // leaves count 4, so the selection moves to row 3.
      if( this.ShownReplays_SelectedI == this._replaysData.Count )
      {
        this.ShownReplays_SelectedI = this._replaysData.Count - 1;
      }
      // Any other out-of-range index clears the selection.
      if( this.ShownReplays_SelectedI >= 0 &&
        this.ShownReplays_SelectedI < this._replaysData.Count )
      {
        this.ShownReplays_Table.SetNewRowHighlighted( this.ShownReplays_SelectedI, ( sbyte )1, false, ( sbyte )0 );
      }
      else
      {
        this.ShownReplays_SelectedI = -1;
      }
    }

    /// <summary>
    /// shouldDelete starts true, so every early return for missing or invalid data asks the caller
    /// to delete the file; a filter mismatch and success both set it false. A null p_gameTypeSet
    /// skips the filter.
    /// </summary>
    private ReplayInfo _convert_DataIntoDataStruct(
      ReplayController.ReplaySave p_data, string p_filePath, GameTypeSet? p_gameTypeSet, out bool shouldDelete )
    {
      shouldDelete = true;

      if( p_data == null )
      {
        Log2.LogNoteD( null );
        return null;
      }
      if( p_data.Game == null )
      {
        Log2.LogNoteC( null );
        return null;
      }
      var replay = p_data.Game;
      if( !replay.Validate( false, null, false ) )
        return null;
      if( !replay.HasValidHands() )
        return null;

      if( p_gameTypeSet.HasValue )
      {
        var gameMode = ( GameContext.PlayMode )replay.Rules.Mode;
        if( ( p_gameTypeSet == GameTypeSet.SingleGames ) &&
          ( gameMode != GameContext.PlayMode.SinglePlayer ) )
        {
          shouldDelete = false;
          return null;
        }
        if( ( p_gameTypeSet == GameTypeSet.TournamentGames ) &&
          ( gameMode != GameContext.PlayMode.Tournament ) )
        {
          shouldDelete = false;
          return null;
        }
        if( ( p_gameTypeSet == GameTypeSet.OnlineGames ) &&
          ( gameMode != GameContext.PlayMode.Network ) )
        {
          shouldDelete = false;
          return null;
        }
      }

      // SavedAt is converted to local time, and that time is both the sort key and the date shown.
      ReplayInfo data = new ReplayInfo()
      {
        FileName = FontPathResolver.GetFileName( p_filePath ),
        ReplaySettings = p_data.Options,
        Timestamp = replay.Rules.SavedAt.ToDateTime().ToLocalTime(),
        Players = new PlayerSlot[ replay.NumPlayers ],
      };

      // The last hand is only used to score games that were not completed.
      var lastHand = ListUtil.GetLast( replay.Hands, true );

      for( sbyte playerI = 0; playerI < replay.NumPlayers; ++playerI )
      {
        data.Players[ playerI ] = new PlayerSlot()
        {
          Player = new PlayerState( ArrayUtil.GetAt( replay.Players, playerI, true, true ) ),
          Score = ArrayUtil.GetAt( replay.Players, playerI, true, true ).Score,
        };
        var player = data.Players[ playerI ];

        // For an unfinished game the score is the last hand's dealt code plus its final score,
        // e.g. 10 + 3 gives 13, which replaces the stored player score.
        if( !replay.IsComplete &&
          lastHand != null )
        {
          int score = ArrayUtil.GetAt( lastHand.DealtCodes, playerI, true, true ) + ArrayUtil.GetAt( lastHand.FinalScores, playerI, true, true );
          player.Score = ( short )score;
        }

        player.ScoreLabel = new LocalizedText( " " + player.Score.ToString() );
        player.NameLabel = new LocalizedText( player.Player.Name );

        // An avatar bubble is built only when the save has a Names entry for this slot; its
        // settings are restored from that string.
        if( ArrayUtil.HasIndex( p_data.Names, playerI, false, false ) )
        {
          player.Avatar = new SpeechBubble( this.DefBase, null, this._displayDetailsA_GetValueFunc?.Invoke() );
          player.Avatar.settings.Deserialize( p_data.Names[ playerI ] );
          player.Avatar.ApplySettings( null );
        }
        // Only the Primary slot gets a portrait; the draw handler uses it only when there is no
        // avatar.
        if( player.Player.Position == GameTypes.SlotKind.Primary )
        {
          player.Portrait = this._getPlayerAvatarTexFunc?.Invoke( player.Player.Name, out player.PortraitTexCoords, out player.PortraitScale );
        }
      }

      // Sets IsBest and IsWorst before the entry is returned.
      data.MarkBestAndWorst();
      shouldDelete = false;

      return data;
    }

    private void _handler_ShowReplays_Table_Click()
    {
      if( this.ShownReplays_Table == null )
      {
        Log2.LogNoteR( null );
        return;
      }

      this.ShownReplays_SelectedI = this.ShownReplays_Table.GetSelectedRowI_or_MINUS1();
    }

    /// <summary>
    /// Clears the selection and forces a reload, so a changed filter takes effect and no stale
    /// index survives.
    /// </summary>
    private void _handler_Controls_Dropdown_Refresh()
    {
      this.ShownReplays_SelectedI = -1;
      this._UpdateShownReplays_Table( true );
    }

    /// <summary>
    /// With no selection and exactly one replay loaded, that replay is used. The file is read again
    /// from disk, and the local player is matched by name plus an id check; the last match wins and
    /// slot 0 is the fallback.
    /// </summary>
    private void _handler_Selection_View_Click()
    {
      if( this.ShownReplays_SelectedI < 0 )
      {
        //If we only have one clickable selection, then just use that.
        if( ListUtil.Count( this._replaysData, false ) == 1 )
          this.ShownReplays_SelectedI = 0;
        else
        {
          base.GetHost().TimedAlert( "", "Please select a replay first.", 2d, false );
          return;
        }
      }

      if( !ListUtil.HasIndex( this._replaysData, this.ShownReplays_SelectedI, false, true ) )
      {
        Log2.LogNoteH( null );
        return;
      }

      string newFile = this.Core.GetHeartsGame().GetReplayFilePath(
        this._replaysData[ this.ShownReplays_SelectedI ].FileName );

      ReplayController.ReplaySave newData = this.DefBase.GetPrimaryKey().Deserialize_FromFile<ReplayController.ReplaySave>( newFile );

      sbyte gameStarterI = -1;
      if( newData == null ||
        newData.Game == null ||
        !ArrayUtil.HasAny( newData.Game.Players, false ) )
      {
        Log2.LogStep( "Replay has no players." );
        return;
      }

      // A duplicate match is logged, and the later slot replaces the earlier one.
      for( sbyte i = 0; i < newData.Game.Players.Length; ++i )
      {
        var player = newData.Game.Players[ i ];
        if( !StringUtil.Matches( player.Name, this.Core.GetUser().GetName( true ) ) )
          continue;

        if( player.Flags == this.Core.GetUser().GetId() || player.Flags == 30090 )
        {
          if( gameStarterI >= 0 )
          {
            Log2.LogStep( "Local player is in the replay multiple times." );
          }
          gameStarterI = i;
        }
      }
      if( gameStarterI < 0 )
      {
        Log2.LogStep( "Could not find local player in replay." );
        gameStarterI = 0;
      }

      // The replay position is saved only after setup and the transition succeed.
      if( !this._ContinueWithData( newData, gameStarterI ) )
        return;

      string ShownReplays_SelectedI_filePath = this._replaysData[ this.ShownReplays_SelectedI ].FileName;
      // Reopening the replay already stored in the options resumes at its stored state; any other
      // replay becomes the stored file with its state reset to 0.
      if( StringUtil.Matches( this.Core.GetGameState( true ).Value.PlayerOptions_ReplayFile, ShownReplays_SelectedI_filePath ) )
      {
        this.Core.GetHeartsGame().ShowReplayPage( GameContext.ReplayPage.MainInfo, this.Core.GetGameState( true ).Value.PlayerOptions_ReplayState_i32 );
      }
      else
      {
        //We are not watching this replay yet, so reset its position.
        this.Core.GetGameState( true ).Value.PlayerOptions_ReplayFile = ShownReplays_SelectedI_filePath;
        this.Core.GetGameState( true ).Value.PlayerOptions_ReplayState_i32 = 0;
      }
    }

    public bool Play( string p_dirFile ) => SelectReplay( p_dirFile );

    /// <summary>
    /// Loads any path without the game-type filter (default is null for the nullable parameter) and
    /// maps slot 0; on failure the custom entry is cleared so lookups fall back to the table.
    /// </summary>
    public bool SelectReplay( string p_dirFile )
    {
      var data = this.DefBase.GetPrimaryKey().Deserialize_FromFile<ReplayController.ReplaySave>( p_dirFile );
      if( data == null )
        return false;
      this._tempCustomReplayData = this._convert_DataIntoDataStruct( data, p_dirFile, default, out _ );
      if( this._tempCustomReplayData == null )
        return false;

      if( !this._ContinueWithData( data, 0 ) )
      {
        this._tempCustomReplayData = null;
        return false;
      }
      return true;
    }

    /// <summary>
    /// True while a replay loaded by SelectReplay is active; GetWindowHost clears it.
    /// </summary>
    public bool GetManager() => this._tempCustomReplayData != null;

    public void GetWindowHost() => this._tempCustomReplayData = null;
    public bool i() => GetManager();
    public void J() => GetWindowHost();

    /// <summary>
    /// The game is set up from the data first, and only if that succeeds is the Replay session
    /// transition queued and run, after which the screens are cleared and the board setup is
    /// loaded.
    /// </summary>
    private bool _ContinueWithData( ReplayController.ReplaySave p_replayData, sbyte p_playerMappingSlotI )
    {
      if( p_replayData == null )
      {
        Log2.LogNoteD( null );
        return false;
      }

      if( !this.Core.GetHeartsGame().SetupWithReplayData(
        p_replayData, p_playerMappingSlotI ) )
      {
        return false;
      }
      this.Core.GetStateMachine().GetMenuScreen().QueueTransition( GameContext.SessionType.Replay, false,
        null, this._handler_AfterReplayTransition );
      this.Core.GetStateMachine().GetMenuScreen().RunPendingTransition();

      this.Core.GetHeartsGame().ClearScreensAndLoadProperBoardSetup();
      return true;
    }

    /// <summary>
    /// Runs once the queued transition completes and unloads the menu screen.
    /// </summary>
    private void _handler_AfterReplayTransition()
    {
      this.Core.GetStateMachine().GetMenuScreen().Unload();
    }

    /// <summary>
    /// Returns the serialized avatar settings of player p_playerI, taken from the custom replay if
    /// one is set, otherwise from the selected table entry; null when neither exists.
    /// </summary>
    internal string GetPlayerName( sbyte p_playerI, bool p_reportError = true )
    {
      if( this._tempCustomReplayData != null )
      {
        return ReplayScreen.GetPlayerAvatarDir( this._tempCustomReplayData, p_playerI );
      }

      if( this._replaysData == null )
      {
        if( p_reportError )
          Log2.LogNoteR( null );
        return null;
      }
      if( !ListUtil.HasIndex( this._replaysData, this.ShownReplays_SelectedI, false, true ) )
      {
        Log2.LogNoteF( null );
        return null;
      }
      return ReplayScreen.GetPlayerAvatarDir( this._replaysData[ this.ShownReplays_SelectedI ], p_playerI );
    }

    /// <summary>
    /// Returns null for a null entry, a missing slot, or a slot without an avatar.
    /// </summary>
    private static string GetPlayerAvatarDir( ReplayInfo p_replayData, sbyte p_playerI )
    {
      if( p_replayData == null )
      {
        Log2.LogNoteD( null );
        return null;
      }

      var player = ArrayUtil.GetAt( p_replayData.Players, p_playerI, true, true );
      if( player == null )
        return null;
      if( player.Avatar == null )
      {
        Log2.LogStep( $"Player {p_playerI} has no avatar." );
        return null;
      }

      return player.Avatar.settings?.Serialize( null );
    }

    /// <summary>
    /// Return reference could also point to temp data if custom replay is used.
    /// </summary>
    internal ref GameData.CellGrid GetCurrentSettings( bool p_reportError = true )
    {
      // Lookup order is the custom replay, then the selected entry, then the fallback field;
      // returning by reference lets callers edit the cached settings in place.
      if( this._tempCustomReplayData != null )
      {
        return ref this._tempCustomReplayData.ReplaySettings;
      }

      if( this._replaysData == null )
      {
        if( p_reportError )
          Log2.LogNoteR( null );
        return ref this._tempPendingReplayDataFile;
      }
      if( !ListUtil.HasIndex( this._replaysData, this.ShownReplays_SelectedI, false, true ) )
      {
        Log2.LogNoteF( null );
        return ref this._tempPendingReplayDataFile;
      }
      return ref this._replaysData[ this.ShownReplays_SelectedI ].ReplaySettings;
    }

    /// <summary>
    /// The three choice labels are set before the confirm dialog opens; the result handler treats
    /// ConfirmAlert_Yes as "Selected" and ConfirmAlert_Yes2 as "All".
    /// </summary>
    private void _handler_Selection_Delete_Click()
    {
      if( this.ShownReplays_Table == null )
        return;

      base.GetHost().ConfirmChoicesAlert( "Selected", "All", "Cancel" );
      base.GetHost().ConfirmAlert( null, "Delete selected replay or all shown replays?\n\nNote: This action cannot be un-done.",
        this._handler_Selection_Delete_window_event_ResultOfConfirmAlert );
    }

    /// <summary>
    /// Only Escape is handled; it passes back navigation to the lobby host if one exists.
    /// </summary>
    public override void OnEvent( InputEvent p_event )
    {
      if( p_event != InputEvent.Escape )
        return;

      this.Core.GetLobbyHost()?.BackSelection();
    }

    /// <summary>
    /// For each cached row and player, draws the avatar or portrait in the odd column and the name
    /// and score in the even column. Images are drawn only at full opacity, while text fades by
    /// multiplying its colour's alpha by the table's alpha.
    /// </summary>
    private void _handler_ShowReplays_Table_DrawElement(
      Button _this, in Dimension p_area, Renderer.State p_state, ColourRGBA? p_mixef, int p_tableElement, object p_custData )
    {
      if( this.ShownReplays_Table == null ||
        this.ShownReplays_Table != _this ||
        this._replaysData == null )
        return;

      this.ShownReplays_Table.AutoUpdateCache_Start( false );

      float state_alpha = this.ShownReplays_Table.AlphaStateMod();
      TextRenderer textRenderer = this.Core.GetWindowInfo();

      for( int r = 0; r < this._replaysData.Count; ++r )
      {
        for( int playerI = 0; playerI < ArrayUtil.Count( this._replaysData[ r ].Players, false ); ++playerI )
        {
          var player = this._replaysData[ r ].Players[ playerI ];

          if( this.ShownReplays_Table.GetCellBounds( r, ( playerI * 2 ) + 1, out Dimension player_bounds ) )
          {
            // Cells are shrunk by 8 px in short layouts and by 2 px otherwise.
            player_bounds = DimensionExtensions.Deflate( in player_bounds,
              (float)( this.DefBase.Lay_Is_Short( DisplayProfile.Layout.Unset ) ? 8 : 2 ) );
            if( state_alpha >= 1f )
            {
              if( player.Avatar != null )
              {
                player.Avatar.RefreshAll();
                player.Avatar.ShowBubble( in player_bounds, true, true, false, true );
              }
              else if( player.Portrait != null )
              {
                // The portrait width is the cell height times PortraitScale, stretched by 16/9 in
                // short layouts, e.g. 36 × 0.75 = 27, or 48 when short; the cell is re-centred to
                // that width.
                float heightPerWidth = player_bounds.H * player.PortraitScale;
                if( this.DefBase.Lay_Is_Short( DisplayProfile.Layout.Unset ) )
                  heightPerWidth *= 16f / 9f;
                if( heightPerWidth > 0f &&
                  heightPerWidth != player_bounds.W )
                  player_bounds = DimensionExtensions.SetWidthAroundCenter( in player_bounds, heightPerWidth );

                player.Portrait.SetTexCoords( in player.PortraitTexCoords, false );
                player.Portrait.Draw( in player_bounds );
              }
            }
          }

          if( textRenderer != null &&
            this.ShownReplays_Table.GetCellBounds( r, ( playerI * 2 ) + 2, out player_bounds ) )
          {
            if( state_alpha >= 1f )
            {
              // Best, worst and normal scores each get their own theme colour.
              if( player.IsBest )
                textRenderer.SetColourValue( in ThemeColours.BestText );
              else if( player.IsWorst )
                textRenderer.SetColourValue( in ThemeColours.WorstText );
              else
                textRenderer.SetColourValue( in ThemeColours.NormalText );
            }
            else
            {
              if( player.IsBest )
                textRenderer.SetColourValue(
                  ThemeColours.BestText.MultiplyAlpha( state_alpha ) );
              else if( player.IsWorst )
                textRenderer.SetColourValue(
                  ThemeColours.WorstText.MultiplyAlpha( state_alpha ) );
              else
                textRenderer.SetColourValue(
                  ThemeColours.NormalText.MultiplyAlpha( state_alpha ) );
            }
            // The name is drawn at 0.9 scale on the cell's vertical centre, and the score at 0.6
            // scale a quarter of the cell height lower.
            textRenderer.BeginDrawing( ( sbyte )1, true );
            textRenderer.SetUniformScale( 0.9f, false );
            textRenderer.DrawTextAligned(
              player_bounds.X, player_bounds.CenterY,
              TextRenderer.HorizontalAlign.None, TextRenderer.VerticalAlign.Middle,
              player.NameLabel, false );
            textRenderer.SetUniformScale( 0.6f, false );
            textRenderer.DrawTextAligned(
              player_bounds.X, player_bounds.CenterY + player_bounds.H * 0.25f,
              TextRenderer.HorizontalAlign.None, TextRenderer.VerticalAlign.Middle,
              player.ScoreLabel, false );
            textRenderer.EndDrawing();
          }
        }
      }

      this.ShownReplays_Table.AutoUpdateCache_Finish();
    }

    /// <summary>
    /// Updates the avatars of rows that are still visible as the screen hides.
    /// </summary>
    public override void OnHide()
    {
      if( this._replaysData != null &&
        this.ShownReplays_Table != null )
      {
        for( int r = 0; r < this._replaysData.Count; ++r )
        {
          if( this.ShownReplays_Table.IsRowVisible( r ) )
          {
            for( int playerI = 0; playerI < ArrayUtil.Count( this._replaysData[ r ].Players, false ); ++playerI )
            {
              this._replaysData[ r ].Players[ playerI ].Avatar?.Update();
            }
          }
        }
      }
    }

    /// <summary>
    /// Control references are dropped because Attach rebuilds them. The cache and selection are
    /// kept only when returning from the GameState screen, so leaving a replay restores the same
    /// list and row.
    /// </summary>
    public override void OnState( ScreenId? p_prevScr )
    {
      this.Controls_Dropdown = null;
      this.ShownReplays_Table = null;
      this.Selection_View = null;
      this.Selection_Delete = null;
      this.Selection_Back = null;

      if( p_prevScr != GameScreen.GameState )
      {
        this._replaysData = null;
        this.ShownReplays_SelectedI = -1;
      }

      this.TryLoad();
    }

    public void Relayout()
    {
      this.Core.SetSaveState( GameContext.GameKind.bMU );
      this.GoBack();
    }

    /// <summary>
    /// Only stores the choice; the table reload is done by the dropdown's refresh handler.
    /// </summary>
    private void _handler_Controls_Dropdown_change( Button _this )
    {
      this.Core.GetGameState( true ).Value.PlayerOptions_GameTypeSet = _this.GetSByte();
    }

    /// <summary>
    /// A single delete goes ahead only if the table's selected row matches ShownReplays_SelectedI
    /// and is within the cache; the list is then reloaded from disk.
    /// </summary>
    private void _handler_Selection_Delete_window_event_ResultOfConfirmAlert( WindowManager.DialogResult p_resultOfAlert )
    {
      if( p_resultOfAlert == WindowManager.DialogResult.ConfirmAlert_Yes )
      {
        //delete single selected file.
        int selectedI = this.ShownReplays_Table.GetSelectedRowI_or_MINUS1();
        if( selectedI < 0 )
        {
          base.GetHost().InfoAlert( "No replay is selected." );
          return;
        }
        if( selectedI < 0 ||
          !ListUtil.HasIndex( this._replaysData, selectedI, false, true ) ||
          selectedI != this.ShownReplays_SelectedI )
        {
          Log2.LogNoteH( null );
          return;
        }

        // If the delete fails, the table is left unchanged.
        if( !FileStore.DeleteFile( this.Core.GetHeartsGame().GetReplayFilePath( ListUtil.GetAt( this._replaysData, this.ShownReplays_SelectedI, true )?.FileName ), true ) )
          return;
        this._UpdateShownReplays_Table( true );
      }
      else if( p_resultOfAlert == WindowManager.DialogResult.ConfirmAlert_Yes2 ) //Delete All
      {
        base.GetHost().ConfirmWarningAlert( "DELETE ALL SHOWN REPLAYS",
          "Are you sure you want to permanently delete all the replays shown?\n\nThis action cannot be un-done.",
          this._handler_DeleteAll_window_event_ResultOfConfirmAlert );
      }
    }

    /// <summary>
    /// Deletes every cached entry, so only the replays matching the current filter and prefix, up
    /// to the cap, are removed, not every file in the directory.
    /// </summary>
    private void _handler_DeleteAll_window_event_ResultOfConfirmAlert( WindowManager.DialogResult p_resultOfAlert )
    {
      if( p_resultOfAlert == WindowManager.DialogResult.ConfirmAlert_Yes )
      {
        string mainDir = this.Core.GetHeartsGame().GetReplaysDirectory();
        for( int i = 0; i < ListUtil.Count( this._replaysData, false ); ++i )
        {
          FileStore.DeleteFile( FontPathResolver.Combine( mainDir, this._replaysData[ i ].FileName, false, false ), true );
        }

        this._UpdateShownReplays_Table( true );
      }
    }

    /// <summary>
    /// One table row: the file name, settings shown for it, save time, and one slot per player.
    /// </summary>
    private class ReplayInfo
    {
      public string FileName;
      public GameData.CellGrid ReplaySettings;
      public DateTime Timestamp;
      public PlayerSlot[] Players;

      /// <summary>
      /// The lowest score is marked best and the highest worst, and ties share the flag, e.g.
      /// scores 20, 45, 45, 90 mark 20 best and 90 worst. When all scores are equal, neither flag
      /// is set.
      /// </summary>
      internal void MarkBestAndWorst()
      {
        if( ArrayUtil.IsEmpty( this.Players, false ) )
        {
          Log2.LogNoteR( null );
          return;
        }

        short lowest = this.Players.Min( ( e ) => e.Score );
        short higest = this.Players.Max( ( e ) => e.Score );

        if( lowest != higest )
        {
          foreach( var player in this.Players )
          {
            player.IsBest = player.Score == lowest;
            player.IsWorst = player.Score == higest;
          }
        }
      }
    }

    /// <summary>
    /// Per-player display data: labels are built once at load, and either Avatar or Portrait
    /// supplies the image.
    /// </summary>
    private class PlayerSlot
    {
      public PlayerState Player;
      public short Score;
      public LocalizedText NameLabel;
      public LocalizedText ScoreLabel;
      public SpeechBubble Avatar;
      public Texture Portrait;
      public TexCoords PortraitTexCoords;
      public float PortraitScale;
      public bool IsBest;
      public bool IsWorst;
    }
  }
}
