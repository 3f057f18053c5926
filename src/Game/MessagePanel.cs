/*
 * Drives a small multiplayer status panel. It holds a sliding main panel, a stack of fading chat
 * notices, a join-request popup with Accept and Reject buttons, a centred two-line message box and
 * a three-item options menu. Each frame the owner calls ProcessPendingActions, which takes the
 * change flags from MultiplayerSession.GetJoinClientState, acts on each one and clears it, and
 * then advances the notice and slide animations. UpdateLayout turns PanelState (filled in by
 * outside code) into the pixel rectangles in PanelLayout. Draw, _HandlePointer and _HandleButton
 * read those rectangles for painting and hit-testing. Nothing works until PanelState.textPainter
 * and window are set and UpdateLayout has run, because until then layout.isReady stays false.
 */
using System;
using System.Collections.Generic;
using Account;
using App.Core;
using App.Menus;
using App.Widgets;
using Engine;
using Microsoft.Xna.Framework;
using Utilities;

namespace Game {

public class MessagePanel
  {
  /// <summary>
  /// Size of optionTexts, optionPressed and buttonPressed, and the number of rows in the options
  /// menu.
  /// </summary>
  private const int OptionCount = 3;
  private readonly DisplayProfile display;
  private readonly LaunchManager launcher;
  /// <summary>
  /// Set to null by Close. After that every public entry point that checks it returns early.
  /// </summary>
  private MultiplayerSession session;
  private readonly NetworkController network;
  private readonly string logName;
  /// <summary>
  /// Passed by ref to Log2.IsDueNotice, with a one-second interval, by every "Not setup." and "No
  /// textures." notice.
  /// </summary>
  private DateTime? lastWarning;
  /// <summary>
  /// Only the value 2 turns on the LogProgress trace lines.
  /// </summary>
  private readonly sbyte logLevel;
  /// <summary>
  /// Player-count badge text, cached by Draw and rebuilt only when the join-request flag or the
  /// player count changes.
  /// </summary>
  private LocalizedText countText;
  private readonly LocalizedText[] optionTexts;
  private readonly List<MessageEntry> messages;
  private bool optionsOpen;
  private bool pressStarted;
  /// <summary>
  /// Hover flags for the options rows, set by _HandlePointer and used by Draw to show a row as
  /// pressed.
  /// </summary>
  private readonly bool[] optionPressed;
  /// <summary>
  /// Hover flags for the popup buttons: index 0 is Accept and index 1 is Reject.
  /// </summary>
  private readonly bool[] buttonPressed;
  /// <summary>
  /// Pointer is inside panelBounds. Draw passes it to _DrawPushButton as the pressed look of the
  /// main panel.
  /// </summary>
  private bool panelHover;
  private bool messageShowing;
  /// <summary>
  /// Time the current message box was shown. _TickEntrances hides the box four seconds later.
  /// </summary>
  private DateTime messageTime;
  private readonly LocalizedText[] messageLines;
  private PanelLayout layout;
  private bool visible;
  /// <summary>
  /// Slide direction of the main panel: 1 grows, -1 shrinks, 0 holds. _UpdateLocals steps level by
  /// it.
  /// </summary>
  private sbyte direction;
  /// <summary>
  /// Current slide amount of the main panel. It is drawn only while above zero, and below FullLevel
  /// it also scales the panel alpha.
  /// </summary>
  private float level;
  /// <summary>
  /// Time at which a panel that is holding fully out starts to retract. Null means no retract is
  /// pending.
  /// </summary>
  private DateTime? holdUntil;
  private const float FullLevel = 1f;
  private const double HoldSeconds = 5d;
  /// <summary>
  /// Optional colour multiplied into drawn colours by _ComputeColour and turned into an alpha by
  /// _ComputeColourAlpha.
  /// </summary>
  private ColourRGB? tint;
  /// <summary>
  /// Last pointer position in screen coordinates. Button presses are hit-tested here, because press
  /// events carry no position.
  /// </summary>
  private Vector2 pointer;
  /// <summary>
  /// Null until the first Draw, so the badge text is always built on the first frame.
  /// </summary>
  private bool? lastJoinRequestShown;
  private int lastPlayerCount;
  private PanelState state;
  private string firstLine;
  private const float FadeOutRate = 0.5f;

#region construction

  /// <summary>
  /// Stores the collaborators. It only logs, and does not throw, when the session or network
  /// controller is null. A null log name becomes a fixed default. optionTexts is filled before
  /// _InitVars because UpdateLayout measures those labels.
  /// </summary>
  public MessagePanel(DisplayProfile i, LaunchManager j, MultiplayerSession k,
      NetworkController l, string m, sbyte n)
    {
    display = i;
    launcher = j;
    session = k;
    Log2.LogCondition(session != null, "No mps");
    network = l;
    Log2.LogCondition(network != null, "No nc");
    if (m != null)
      logName = m;
    else
      logName = "MPSI";
    logLevel = n;
    messages = new List<MessageEntry>();
    optionPressed = new bool[OptionCount];
    buttonPressed = new bool[OptionCount];
    messageLines = new LocalizedText[2];
    layout = new PanelLayout();
    state = new PanelState();
    optionTexts =
      [
      Localization.GetText("Network_Lobby"),
      Localization.GetText("Options_OptionsTitle"),
      Localization.GetText("Network_Logout")
      ];
    // _InitVars replaces the PanelState built a few lines above, so the state object that callers
    // configure is the one GetState returns after construction.
    _InitVars();
    _ResetVars();
    if (logLevel == 2)
      Log2.LogProgress(logName + " > Created.");
    }

#endregion
#region locals

  /// <summary>
  /// Returns the live PanelState that outside code fills in. _InitVars (run on ResetAll and by
  /// Close) replaces it, so a reference taken earlier then stops being the one the panel reads.
  /// </summary>
  internal PanelState GetState()
    {
    if (state == null)
      {
      Log2.LogNoteR(null);
      return null;
      }
    return state;
    }

  /// <summary>
  /// Clears the transient hover and press flags and hides the message box. Messages, layout and
  /// animation are kept, unlike in _InitVars.
  /// </summary>
  private void _ResetVars()
    {
    if (logLevel == 2)
      Log2.LogProgress(logName + " > ResetVars()");
    buttonPressed[0] = false;
    buttonPressed[1] = false;
    buttonPressed[2] = false;
    panelHover = false;
    for (Int32 i = 0; i < OptionCount; ++i)
      optionPressed[i] = false;
    messageShowing = false;
    }

  /// <summary>
  /// Full reset: new PanelState and PanelLayout, no notices, panel visible at full level with no
  /// animation or hold, no tint. lastPlayerCount is -1 so the next Draw rebuilds the badge.
  /// </summary>
  private void _InitVars()
    {
    if (logLevel == 2)
      Log2.LogProgress(logName + " > InitVars()");
    state = new PanelState();
    countText = null;
    messages.Clear();
    optionsOpen = false;
    pressStarted = false;
    for (Int32 i = 0; i < OptionCount; ++i)
      optionPressed[i] = false;
    for (Int32 i = 0; i < OptionCount; ++i)
      buttonPressed[i] = false;
    panelHover = false;
    messageShowing = false;
    messageTime = DateTime.MinValue;
    for (Int32 i = 0; i < 2; ++i)
      messageLines[i] = null;
    layout = new PanelLayout();
    visible = true;
    direction = 0;
    level = FullLevel;
    holdUntil = null;
    tint = null;
    pointer = Vector2.Zero;
    lastJoinRequestShown = null;
    // -1 never equals a real player count, so the cached badge is always out of date after a
    // reset.
    lastPlayerCount = -1;
    }

  /// <summary>
  /// Hides the message box and redraws, only if it is showing.
  /// </summary>
  private void _CancelMessage()
    {
    if (!messageShowing)
      return;
    if (logLevel == 2)
      Log2.LogProgress(logName + " > Turning off message");
    messageShowing = false;
    display?.Invalidate();
    }

#endregion
#region update

  /// <summary>
  /// The out flag tells the caller that something large happened: a full reset, a changed game
  /// list, a data reset or a close. Each flag is cleared before it is acted on, so work that raises
  /// the same flag again is handled on a later call. Flags are only examined while cf.Changed is
  /// set. The animation ticks run on every call, except the one that ends in Close.
  /// </summary>
  public void ProcessPendingActions(out Boolean i)
    {
    i = false;
    if (session == null)
      return;
    MultiplayerSession.PendingUiUpdates cf = session.GetJoinClientState();
    if (cf == null)
      return;
    if (cf.Changed)
      {
      if (cf.ResetAll)
        {
        cf.ResetAll = false;
        // If setup changed as well, _InitVars is skipped so the state that the setup refers to
        // survives. UpdateLayout below then rebuilds the layout.
        if (!cf.SetupChanged)
          _InitVars();
        i = true;
        }
      if (cf.SetupChanged)
        {
        cf.SetupChanged = false;
        UpdateLayout();
        }
      if (cf.UserDirty)
        {
        cf.UserDirty = false;
        _CancelMessage();
        }
      if (cf.StatusChanged)
        {
        cf.StatusChanged = false;
        network.GetMatchSession()?.SetStatus(false, cf.StatusText);
        }
      if (cf.RefreshRequested)
        {
        cf.RefreshRequested = false;
        network.GetMatchSession()?.Refresh();
        }
      if (cf.GameChanged)
        {
        cf.GameChanged = false;
        network.GetMatchSession()?.SetDetails(session.GetLobbyStateInfo()?.CurrentGame);
        }
      if (cf.GamesChanged)
        {
        cf.GamesChanged = false;
        // When Poll reports through lr, the player list is redrawn here and PlayersDirty is
        // cleared, so the PlayersDirty block below does not redraw a second time.
        Boolean lr = false;
        network.GetMatchSession()?.Poll(out lr);
        if (lr)
          {
          cf.PlayersDirty = false;
          network.GetMatchSession()?.Redraw();
          }
        i = true;
        }
      if (cf.PlayersDirty)
        {
        cf.PlayersDirty = false;
        network.GetMatchSession()?.Redraw();
        }
      if (cf.GameDirty)
        {
        cf.GameDirty = false;
        network.GetMatchSession()?.Hide();
        }
      if (cf.LobbyDirty)
        {
        cf.LobbyDirty = false;
        Boolean lr = false;
        network.GetMatchSession()?.Poll(out lr);
        }
      if (cf.ConnectionChanged)
        {
        cf.ConnectionChanged = false;
        this.SetShowing(cf.ConnectionState, cf.ConnectionShowDialog);
        }
      // The entries are walked from last to first, and each is appended, so the last entry in
      // ChatEntries becomes the oldest notice in the stack.
      if (cf.ChatEntries?.Count > 0)
        {
        for (Int32 i2 = cf.ChatEntries.Count - 1; i2 >= 0; --i2)
          {
          MultiplayerSession.ChatEntry m = cf.ChatEntries[i2];
          // The chat text field is passed in the icon slot of _AddLocalMessage, which later gives
          // it to CountryFlagDisplay.CodeToIndex.
          this._AddLocalMessage(m.Name, m.Text, m.Extra, m.Device, m.IsLocal);
          }
        cf.ChatEntries.Clear();
        }
      if (cf.MessageChanged)
        {
        cf.MessageChanged = false;
        this.ShowMessageLines(cf.Message[0], cf.Message[1]);
        }
      if (cf.InfoChanged)
        if (this.ShowPopup(cf.InfoMessage[0], cf.InfoMessage[1], cf.InfoIsLocked))
          cf.InfoChanged = false;
      if (cf.DataReset)
        {
        cf.DataReset = false;
        _ResetVars();
        i = true;
        }
      // Cleared before the Finished check, so a close still leaves the state with no pending
      // change.
      cf.Changed = false;
      if (cf.Finished)
        {
        cf.Finished = false;
        // Close sets session to null. The early return skips the ticks, because they would run on
        // the just-cleared state.
        Close();
        i = true;
        return;
        }
      }
    _TickEntrances();
    _UpdateLocals();
    }

  /// <summary>
  /// Advances each notice through three stages. Stage 0 fades in at one unit of display.FrameTime
  /// per tick. Stage 1 waits: only the front entry (index 0) counts down three seconds, and every
  /// later entry keeps pushing its end time one second ahead, so it starts its own wait only on
  /// reaching the front. Stage 2 fades out, and once the fade is zero the entry is flagged for
  /// removal. Only the front entry can reach stage 2, so RemoveAt(0) removes the finished one, at
  /// most one per tick.
  /// </summary>
  private void _TickEntrances()
    {
    Boolean f = false;
    for (Int32 i = 0; i < messages.Count; ++i)
      {
      MessageEntry r = messages[i];
      if (r.stage == 0)
        {
        if (r.fade < 1f)
          {
          r.fade += 1f * display.FrameTime;
          if (r.fade >= 1f)
            {
            r.fade = 1f;
            r.stage = 1;
            r.stageEndTime = DateTime.UtcNow.AddSeconds(3d);
            }
          display.Invalidate();
          }
        }
      else if (r.stage == 1)
        {
        if (i == 0)
          {
          if (DateTime.UtcNow > r.stageEndTime)
            r.stage = 2;
          }
        else
          r.stageEndTime = DateTime.UtcNow.AddSeconds(1d);
        }
      else if (r.stage == 2)
        {
        if (r.fade > 0f)
          {
          r.fade -= 1f * display.FrameTime;
          if (r.fade <= 0f)
            r.fade = 0f;
          display.Invalidate();
          }
        if (r.fade <= 0f)
          {
          r.isRemoved = true;
          f = true;
          }
        }
      }

    if (f)
      {
      messages.RemoveAt(0);
      display.Invalidate();
      }

    // A message box shown with ShowMessageLines closes itself four seconds after messageTime.
    if (messageShowing && DateTime.UtcNow > messageTime.AddSeconds(4d))
      {
      messageShowing = false;
      display.Invalidate();
      }
    }

  /// <summary>
  /// Appends a chat notice. When ten notices already exist, the oldest is dropped first. A name of
  /// 20 or more characters is cut to its first 16 plus "...", so a 25-character name becomes 19
  /// characters. A null name becomes empty text. The width defaults to 100 and is measured at
  /// messageScale only once the painter and layout are ready. Adding a notice also slides the panel
  /// out.
  /// </summary>
  private void _AddLocalMessage(String s1, String s2, String s3,
      DeviceDetector.DeviceChar column, Boolean emphasise)
    {
    if (messages.Count >= 10)
      messages.RemoveAt(0);
    PanelState rv = state;
    PanelLayout rvl = layout;
    MessageEntry xn = new MessageEntry();
    if (s1 is { Length: >= 20 })
      xn.label = new LocalizedText(s1.Substring(0, 16) + "...");
    else if (s1 != null)
      xn.label = new LocalizedText(s1);
    else
      xn.label = new LocalizedText("");
    xn.icon = s2;
    xn.detail = s3;
    xn.messageIcon = column;
    xn.isSuccess = emphasise;
    xn.fade = 0f;
    xn.stage = 0;
    xn.isRemoved = false;
    xn.width = 100f;
    if (rv.textPainter != null && rvl.isReady)
      {
      rv.textPainter.SetScaleVector(in rvl.messageScale);
      xn.width = rv.textPainter.MeasureTextWidth(xn.label?.Value, true, true);
      }
    else
      Log2.LogStep("Not setup ok");
    messages.Add(xn);
    SetShowing(true, false);
    display.Invalidate();
    }

#endregion
#region rendervariables

  /// <summary>
  /// Recomputes every rectangle in PanelLayout from PanelState, the display layout index and the
  /// viewport scale. It returns without marking the layout ready while the painter or window is
  /// missing. It must run again after PanelState, the message lines or the screen change, and
  /// ShowMessageLines and SetupChanged call it. The painter scale read at the start is put back at
  /// the end, because the measurements below change it.
  /// </summary>
  public void UpdateLayout()
    {
    RenderContext lrv;
    lrv.owner = this;
    if (logLevel == 2)
      Log2.LogProgress(logName + " > UpdateRenderVariables() Start");
    lrv.state = state;
    PanelLayout rvl = layout;
    if (lrv.state.textPainter == null || lrv.state.window == null)
      {
      Log2.FlushLog();
      return;
      }
    // Index into the five-entry tables below, so display.GetLayout must give a value from 0 to 4.
    Int32 idx = (Int32)display.GetLayout(DisplayProfile.Layout.Unset);
    rvl.isReady = true;
    // Viewport scale times each screenOffset component that is above zero, times scaleFactor. For
    // example, scale 2, offset (1.5, 0) and factor 1 give (3, 1). Only X is snapped.
    rvl.scale.X = display.Viewport.Scale;
    if (lrv.state.screenOffset.X > 0f)
      rvl.scale.X *= lrv.state.screenOffset.X;
    rvl.scale.Y = 1f;
    if (lrv.state.screenOffset.Y > 0f)
      rvl.scale.Y *= lrv.state.screenOffset.Y;
    rvl.scale *= lrv.state.scaleFactor;
    display.SnapScale(ref rvl.scale.X);
    if (lrv.state.window?.IsDarkTheme() ?? false)
      rvl.backgroundColour = new ColourRGBA(0.1f, 0.1f, 0.1f, 1f);
    else
      rvl.backgroundColour = new ColourRGBA(0.9f, 0.9f, 0.9f, 1f);
    rvl.panelColour = new ColourRGBA(1f, 1f, 1f, 1f);
    rvl.highlightColour = new ColourRGBA(1f, 1f, 1f, 1f);
    rvl.badgeColour = new ColourRGBA(lrv.state.baseColour.R, lrv.state.baseColour.G,
      lrv.state.baseColour.B, lrv.state.baseColour.A);
    if (lrv.state.window?.IsDarkTheme() ?? false)
      {
      rvl.successColour = ThemeColours.DarkSuccess;
      rvl.failColour = ThemeColours.DarkFailure;
      }
    else
      {
      rvl.successColour = ThemeColours.LightSuccess;
      rvl.failColour = ThemeColours.LightFailure;
      }
    rvl.popupColour = new ColourRGBA(1f, 1f, 1f, 1f);
    rvl.messageBoxColour = new ColourRGBA(1f, 1f, 1f, 1f);

    Single[] x1t =
      [ 6f, 15f, 15f, 15f, 15f ];
    Single[] x2t =
      [ 6f, 10f, 2f, 10f, 2f ];
    Single[] x3t =
      [ 3f, 5f, 5f, 5f, 5f ];
    Single[] x4t =
      [ 4.5f, 2f, 2f, 2f, 2f ];
    Single[] widthCounthealth =
      [ 17f, 27f, 40f, 27f, 40f ];
    // Per-layout spacings, scaled by scaleFactor. x1 to x3 and the icon width are multiplied by
    // the viewport scale below, but x4 and iconBounds.H are not. H takes its value before W is
    // scaled.
    Single x1 = x1t[idx] * lrv.state.scaleFactor;
    Single x2 = x2t[idx] * lrv.state.scaleFactor;
    Single x3 = x3t[idx] * lrv.state.scaleFactor;
    Single x4 = x4t[idx] * lrv.state.scaleFactor;
    rvl.iconBounds.W = widthCounthealth[idx] * lrv.state.scaleFactor;
    rvl.iconBounds.H = rvl.iconBounds.W;
    x1 *= display.Viewport.Scale;
    x2 *= display.Viewport.Scale;
    x3 *= display.Viewport.Scale;
    rvl.iconBounds.W *= display.Viewport.Scale;

    Single desired_width_messages = 0f;
    Single desired_width_buttons = 0f;
    if (lrv.state.textPainter != null)
      lrv.state.textPainter.GetScaleValues(out desired_width_messages,
        out desired_width_buttons);

    rvl.baseScale.X = rvl.scale.X;
    rvl.baseScale.Y = rvl.scale.Y;
    Single desired_width_left = 20f * rvl.baseScale.X;

    if (lrv.state.PanelSize.W > 0f) // width is bound
      {
      // With a fixed panel width, a join request or invite divides every horizontal part by their
      // total over PanelSize.W so they add up to exactly that width. For example, parts totalling
      // 200 in a width of 100 are all halved. Outside invites the icon is then widened or narrowed
      // around its centre to keep its former aspect.
      if (lrv.state.IsJoinRequest || lrv.state.IsInvite)
        {
        Single bgaspect =
          rvl.iconBounds.H > 0f ?
            rvl.iconBounds.H / rvl.iconBounds.W
            : 1.0f;
        Single mult = (x1 + desired_width_left + x3
          + rvl.iconBounds.W + x2) / lrv.state.PanelSize.W;
        x1 = x1 / mult;
        desired_width_left = desired_width_left / mult;
        x3 = x3 / mult;
        rvl.iconBounds.W = rvl.iconBounds.W / mult;
        x2 = x2 / mult;
        Single new_bgaspect =
          rvl.iconBounds.H > 0f ?
            rvl.iconBounds.H / rvl.iconBounds.W
            : 1.0f;
        if (!lrv.state.IsInvite && (new_bgaspect != bgaspect))
          rvl.iconBounds.SetWidthAroundCenterX(rvl.iconBounds.H * bgaspect);
        }
      else
        {
        // Without a join request or invite, PanelSize.W is replaced by the icon width plus x2 on
        // each side.
        Single mult = x2 + rvl.iconBounds.W + x2;
        lrv.state.PanelSize.W = mult;
        }
      }

    // A fixed height divides the icon height and both x4 margins by the same factor, so they add
    // up to PanelSize.H.
    if (lrv.state.PanelSize.H > 0f) // height is bound
      {
      Single mult = (rvl.iconBounds.H + x4 + x4) / lrv.state.PanelSize.H;
      rvl.iconBounds.H = rvl.iconBounds.H / mult;
      x4 = x4 / mult;
      }

    if (lrv.state.IsJoinRequest || lrv.state.IsInvite)
      rvl.panelBounds.W = x1 + desired_width_left + x3 + rvl.iconBounds.W + x2;
    else
      rvl.panelBounds.W = x1 + rvl.iconBounds.W + x2;
    if (lrv.state.PanelSize.W > 0f) // width is bound
      {
      if (rvl.panelBounds.W > lrv.state.PanelSize.W)
        rvl.panelBounds.W = lrv.state.PanelSize.W;
      }
    rvl.panelBounds.H = rvl.iconBounds.H + x4 + x4;
    _ValidateWindow(ref rvl.panelBounds, false, ref lrv);
    // The panel's bottom edge sits at spacing and the panel grows upward from it. The popups,
    // message box, notices and options below are all placed above panelBounds.Y.
    rvl.panelBounds.Y = lrv.state.spacing - rvl.panelBounds.H;
    if (lrv.state.IsJoinRequest)
      rvl.iconBounds.X = rvl.panelBounds.X + x1 + desired_width_left + x3;
    else
      rvl.iconBounds.CenterX = rvl.panelBounds.CenterX;
    rvl.iconBounds.CenterY = rvl.panelBounds.CenterY;
    // The icon is reshaped to 16:9 on wide layouts and to a square otherwise, then shrunk to 80%
    // on small layouts.
    if (display.IsWideLayout(DisplayProfile.Layout.Unset))
      rvl.iconBounds = DimensionExtensions.FitToAspectRatio(in rvl.iconBounds, 16f / 9f);
    else
      rvl.iconBounds = DimensionExtensions.FitToAspectRatio(in rvl.iconBounds, 1f);
    if (display.IsSmallLayout(DisplayProfile.Layout.Unset))
      rvl.iconBounds = DimensionExtensions.ScaleBy(in rvl.iconBounds, 0.8f);

    // Centre of the left area of a join-request panel, where Draw centres the player-count badge.
    rvl.labelPosition.X = rvl.panelBounds.X + x1 + desired_width_left / 2f;
    rvl.labelPosition.Y = rvl.panelBounds.Y + rvl.panelBounds.H / 2f
      + lrv.state.baselineOffset * rvl.baseScale.Y;
    Single[] desired_widths_counts =
      [ 25f, 25f, 30f, 25f, 25f ];
    Single desired_width_counts =
      desired_widths_counts[idx];

    rvl.messageScale.X = rvl.scale.X * FullLevel;
    rvl.messageScale.Y = rvl.scale.Y * FullLevel;
    // The notice strip starts 3 above the panel. Each notice row is one messageBounds.H tall,
    // taken from the per-layout count table.
    rvl.messageBounds.Y = rvl.panelBounds.Y - 3f;
    rvl.messageBounds.H = desired_width_counts * rvl.messageScale.Y;
    rvl.messageOffsetY = lrv.state.baselineOffset * rvl.messageScale.Y;

    Single[] swords_widths =
      [ 22f, 60f, 40f, 30f, 20f ];
    Single[] swords_xs =
      [ 6f, 12f, 12f, 6f, 5f ];
    Single[] shield_widths =
      [ 18f, 60f, 40f, 26f, 16f ];
    Single[] shield_xs =
      [ 2f, 6f, 6f, 6f, 6f ];

    rvl.leftIconBounds.W = swords_widths[idx] * lrv.state.scaleFactor;
    rvl.iconPadding = swords_xs[idx] * lrv.state.scaleFactor;
    rvl.rightIconBounds.W = shield_widths[idx] * lrv.state.scaleFactor;
    rvl.rightIconPadding = shield_xs[idx] * lrv.state.scaleFactor;

    // The widths of both notice icons stay as in the table, but their heights use the snapped
    // copies.
    Single w1 = rvl.leftIconBounds.W;
    display.SnapSize(ref w1);
    Single w2 = rvl.rightIconBounds.W;
    display.SnapSize(ref w2);
    rvl.messageBounds.W = x1 + rvl.iconPadding + rvl.rightIconBounds.W + rvl.iconPadding + rvl.leftIconBounds.W + x2;
    _ValidateWindow(ref rvl.messageBounds, true, ref lrv);

    rvl.leftIconBounds.H = w1;
    // leftIconBounds sits at the right end of the strip, inside iconPadding. rightIconBounds sits
    // just to its left with the same padding.
    rvl.leftIconBounds.X = rvl.messageBounds.X + rvl.messageBounds.W - rvl.leftIconBounds.W - rvl.iconPadding;
    rvl.leftIconBounds.CenterY = rvl.messageBounds.CenterY;
    rvl.rightIconBounds.H = w2;
    rvl.rightIconBounds.X = rvl.leftIconBounds.X - rvl.iconPadding - rvl.rightIconBounds.W;
    rvl.rightIconBounds.CenterY = rvl.messageBounds.CenterY;
    rvl.messageX = rvl.messageBounds.X + x1;
    rvl.viewScale.X = rvl.scale.X;
    rvl.viewScale.Y = rvl.scale.Y;
    desired_width_left = 30f * rvl.viewScale.X;
    if (lrv.state.textPainter != null)
      {
      lrv.state.textPainter.SetScale(rvl.viewScale.X, rvl.viewScale.Y);
      // The popup width is sized to fit this fixed second line at the popup scale.
      desired_width_left = lrv.state.textPainter.MeasureTextWidth("wants to join your game.", true, true);
      }
    rvl.popupBounds.W = x1 + desired_width_left + 20f + x2;
    _ValidateWindow(ref rvl.popupBounds, true, ref lrv);
    rvl.popupTextX = rvl.popupBounds.CenterX;
    rvl.popupBounds.H = 100f * rvl.viewScale.Y;
    rvl.popupBounds.Y = rvl.panelBounds.Y - rvl.popupBounds.H;
    rvl.secondaryBounds = rvl.popupBounds;
    rvl.secondaryBounds.H = 100f * rvl.viewScale.Y;
    rvl.secondaryBounds.Y = rvl.panelBounds.Y - rvl.secondaryBounds.H;
    rvl.lineHeight = 20f * rvl.viewScale.Y;
    rvl.popupTextY = rvl.popupBounds.Y + rvl.lineHeight * 1.0f;
    rvl.secondaryTextY = rvl.secondaryBounds.Y + rvl.lineHeight * 1.0f;

    // The two buttons are each half the popup width less 2×x1, with x1 between them, centred on
    // the popup. For example, popup X 0, W 200 and x1 10 give W 80, Accept at 15 and Reject at
    // 105.
    rvl.acceptButton.W = rvl.popupBounds.W / 2f - x1 - x1;
    rvl.rejectButton.W = rvl.acceptButton.W;
    rvl.secondaryButton.W = rvl.acceptButton.W;
    rvl.acceptButton.X = rvl.popupBounds.X + rvl.popupBounds.W / 2f - x1 / 2f
      - rvl.acceptButton.W;
    rvl.rejectButton.X = rvl.popupBounds.X + rvl.popupBounds.W / 2f + x1 / 2f;
    rvl.secondaryButton.X = rvl.secondaryBounds.X + rvl.secondaryBounds.W / 2f - rvl.secondaryButton.W / 2f;
    rvl.acceptButton.H = rvl.rejectButton.H = rvl.secondaryButton.H = rvl.lineHeight * 1.5f;
    rvl.acceptButton.Y = rvl.rejectButton.Y = rvl.popupBounds.Y + rvl.popupBounds.H
      - rvl.lineHeight * 2f;
    rvl.secondaryButton.Y = rvl.secondaryBounds.Y + rvl.secondaryBounds.H - rvl.lineHeight * 2f;
    rvl.acceptLabelPosition.X = rvl.acceptButton.X + rvl.acceptButton.W / 2f;
    rvl.rejectLabelPosition.X = rvl.rejectButton.X + rvl.rejectButton.W / 2f;
    rvl.secondaryLabelPosition.X = rvl.secondaryButton.X + rvl.secondaryButton.W / 2f;
    rvl.acceptLabelPosition.Y = rvl.rejectLabelPosition.Y = rvl.acceptButton.Y + rvl.acceptButton.H / 2f
      + lrv.state.baselineOffset * rvl.viewScale.Y;
    rvl.secondaryLabelPosition.Y = rvl.secondaryButton.Y + rvl.secondaryButton.H / 2f
      + lrv.state.baselineOffset * rvl.viewScale.Y;

    desired_width_left = 50f * rvl.viewScale.X;
    Single desired_width_right = desired_width_left;
    if (lrv.state.textPainter != null)
      {
      lrv.state.textPainter.SetScale(rvl.viewScale.X, rvl.viewScale.Y);
      desired_width_left = lrv.state.textPainter.MeasureTextWidth(messageLines[0]?.Value,
        true, true);
      desired_width_right = lrv.state.textPainter.MeasureTextWidth(messageLines[1]?.Value,
        true, true);
      }
    // The box is as wide as the longer of its two lines, and it is taller when the second line has
    // text.
    if (desired_width_right > desired_width_left)
      desired_width_left = desired_width_right;
    rvl.messageBoxBounds.W = x1 + desired_width_left + x2;
    _ValidateWindow(ref rvl.messageBoxBounds, false, ref lrv);

    rvl.messageTextX = rvl.messageBoxBounds.X + rvl.messageBoxBounds.W / 2f;
    rvl.messageBoxBounds.H = messageLines[1] != null && TextExtensions.HasText(messageLines[1]) ?
      50f * rvl.viewScale.Y
      : 30f * rvl.viewScale.Y;
    rvl.messageBoxBounds.Y = rvl.panelBounds.Y - rvl.messageBoxBounds.H;
    rvl.messageTextY = rvl.messageBoxBounds.Y + rvl.lineHeight * 0.75f;

    rvl.optionsScale.X = rvl.scale.X * FullLevel;
    rvl.optionsScale.Y = rvl.scale.Y * FullLevel;
    desired_width_left = 80f * rvl.optionsScale.X;
    if (lrv.state.textPainter != null)
      {
      lrv.state.textPainter.SetScale(rvl.optionsScale.X, rvl.optionsScale.Y);
      // The options column fits the widest of the three labels, but is never narrower than the
      // panel.
      desired_width_left = Math.Max(Math.Max(lrv.state.textPainter.MeasureTextWidth(
        optionTexts[0]?.Value, true, true),
        lrv.state.textPainter.MeasureTextWidth(optionTexts[1]?.Value, true, true)),
        lrv.state.textPainter.MeasureTextWidth(optionTexts[2]?.Value, true, true));
      }
    rvl.optionsBounds.Y = rvl.panelBounds.Y - 3f;
    rvl.optionsBounds.H = rvl.panelBounds.H + 5f;
    rvl.optionsBounds.W = x1 + desired_width_left + x2;
    if (rvl.optionsBounds.W < rvl.panelBounds.W)
      rvl.optionsBounds.W = rvl.panelBounds.W;
    _ValidateWindow(ref rvl.optionsBounds, false, ref lrv);
    rvl.optionsX = rvl.optionsBounds.CenterX;
    // A layout change slides the panel out so its new size is seen.
    SetShowing(true, false);

    if (lrv.state.textPainter != null)
      lrv.state.textPainter.SetScale(desired_width_messages,
        desired_width_buttons);
    display.Invalidate();
    if (logLevel == 2)
      Log2.LogProgress(logName + " > UpdateRenderVariables() End");
    }

#endregion
#region state

  /// <summary>
  /// Flips the options menu and clears every hover flag so no old highlight shows in the new state.
  /// </summary>
  public void ToggleExpanded()
    {
    buttonPressed[0] = false;
    buttonPressed[1] = false;
    buttonPressed[2] = false;
    for (Int32 i = 0; i < OptionCount; ++i)
      optionPressed[i] = false;
    optionsOpen = !optionsOpen;
    }

  /// <summary>
  /// Showing a hidden panel that is ready restarts the slide from level 0. Any other call only sets
  /// the flag and leaves level unchanged.
  /// </summary>
  public void SetVisible(Boolean i)
    {
    if (i && !visible && state.isReady)
      {
      visible = true;
      direction = 1;
      level = 0f;
      }
    else
      visible = i;
    }

  /// <summary>
  /// i chooses shown or hidden. j true jumps straight to the end level and holds it for
  /// HoldSeconds. j false only sets a direction for _UpdateLocals to animate. Before
  /// PanelState.isReady the panel is held fully out, whatever the arguments.
  /// </summary>
  public void SetShowing(Boolean i, Boolean j)
    {
    PanelState rv = state;
    if (!rv.isReady)
      {
      direction = 0;
      // A maxHeight of zero or less means FullLevel is used as the out level.
      level = rv.maxHeight > 0f ? rv.maxHeight : FullLevel;
      return;
      }
    if (j)
      {
      direction = 0;
      if (i)
        level = rv.maxHeight > 0f ? rv.maxHeight : FullLevel;
      else
        level = rv.minHeight;
      holdUntil = DateTime.UtcNow.AddSeconds(HoldSeconds);
      display.Invalidate();
      }
    else if (i)
      direction = 1;
    else
      direction = -1;
    }

#endregion
#region state-locals

  /// <summary>
  /// Steps the slide once per frame. While the panel is still or retracting, any notice, message
  /// box, join request, open menu or hover over the panel turns it back to growing. Growth adds
  /// FullLevel per frame-time unit and shrinking removes 0.5, so retracting takes twice as long.
  /// Reaching the top starts a five-second hold, and when the hold ends the retract begins. level
  /// never goes below minHeight.
  /// </summary>
  private void _UpdateLocals()
    {
    PanelState rv = state;
    PanelLayout rvl = layout;
    if (!rv.isReady)
      return;
    if (direction <= 0)
      {
      if (messages.Count > 0 || messageShowing ||
          (session?.GetLobbyState()?.Kind ?? MultiplayerSession.JoinRequestKind.None) > MultiplayerSession.JoinRequestKind.None ||
          optionsOpen || (rvl.isReady && _IsOverPanel()))
        {
        SetShowing(true, false);
        display.Invalidate();
        return;
        }
      }
    if (direction > 0)
      {
      level += FullLevel * display.FrameTime;
      Single ms_full =
        rv.maxHeight > 0.0f ?
          rv.maxHeight
          : FullLevel;
      if (level >= ms_full)
        {
        level = ms_full;
        direction = 0;
        holdUntil = DateTime.UtcNow.AddSeconds(HoldSeconds);
        }
      display.Invalidate();
      }
    else if (direction < 0)
      {
      level -= 0.5f * display.FrameTime;
      if (level <= rv.minHeight)
        {
        level = rv.minHeight;
        direction = 0;
        }
      display.Invalidate();
      }
    else
      {
      if (holdUntil != null)
        if (DateTime.UtcNow >= holdUntil)
          {
          direction = -1;
          holdUntil = null;
          }
      }
    }

  /// <summary>
  /// Sets the out level and jumps straight to it, but not below minHeight, then holds for
  /// HoldSeconds.
  /// </summary>
  public void SetMaxHeight(Single i)
    {
    PanelState rv = state;
    rv.maxHeight = i;
    level = i;
    if (level < rv.minHeight)
      level = rv.minHeight;
    direction = 0;
    holdUntil = DateTime.UtcNow.AddSeconds(HoldSeconds);
    display.Invalidate();
    }

#endregion
#region fixup

  /// <summary>
  /// Short aliases for SetTint and SetMaxHeight.
  /// </summary>
  public void A(ColourRGB? i) => SetTint(i);
  public void A(Single i) => SetMaxHeight(i);

  /// <summary>
  /// Null turns tinting off. _ComputeColour then returns colours unchanged and _ComputeColourAlpha
  /// returns null.
  /// </summary>
  public void SetTint(ColourRGB? i)
    {
    tint = i;
    }

  /// <summary>
  /// Gives the panel rectangle only while something of it is on screen: a renderer exists, the user
  /// is logged in, the panel is visible, level is above zero and the layout has a positive size.
  /// Otherwise it returns null.
  /// </summary>
  public Dimension? GetVisibleBounds()
    {
    PanelLayout rvl = layout;
    if (state.window?.GetRenderer() == null)
      return null;
    if (session?.IsLoggedIn() != true)
      return null;
    if (!visible)
      return null;
    if (level <= 0f || rvl.panelBounds.W <= 0 || rvl.panelBounds.H <= 0)
      return null;
    return rvl.panelBounds;
    }

  /// <summary>
  /// True when anything of the panel needs drawing. Draw uses it as its first gate. A pending join
  /// request counts only while the user state is JoinPending.
  /// </summary>
  public Boolean IsShowing()
    {
    if (state.window == null)
      return false;
    if (visible && level > 0f)
      return true;
    if (messageShowing || optionsOpen)
      return true;
    if (session != null &&
        session.GetLobbyState().Kind > MultiplayerSession.JoinRequestKind.None &&
        session.GetUserState() == MultiplayerSession.UserState.JoinPending)
      return true;
    if (visible && level > 0f)
      return true;
    if (messages.Count > 0)
      return true;
    return false;
    }

  /// <summary>
  /// Paints, in order: the main panel, the notice backgrounds, the world overlay icon, the badge
  /// and notice text, the notice icons, the join popup, the message box and the options menu. All
  /// of this happens inside one Batcher Begin/End, and a suspended batcher is resumed afterwards.
  /// Showing a join request or the message box closes the options menu as a side effect.
  /// </summary>
  public void Draw()
    {
    if (session == null)
      return;
    if (!IsShowing())
      return;
    Renderer eng = state.window?.GetRenderer();
    if (eng == null)
      return;
    PanelState rv = state;
    PanelLayout rvl = layout;
    if (lastJoinRequestShown == null || rv.IsJoinRequest != lastJoinRequestShown.Value ||
        session.GetPlayerCount() != lastPlayerCount)
      {
      if (rv.IsJoinRequest)
        {
        // Counts above 99 show as "99", so the badge never needs more than two digits.
        if (session.GetPlayerCount() > 99)
          countText = new LocalizedText("99");
        else
          countText = new LocalizedText($"{session.GetPlayerCount()}");
        }
      else
        countText = null;
      lastJoinRequestShown = rv.IsJoinRequest;
      lastPlayerCount = session.GetPlayerCount();
      }
    Boolean show_mgs = visible && level > 0f && session.IsLoggedIn();
    Boolean saved_ff = display.Batcher.Suspend(true);
    display.Batcher.Begin();
    if (show_mgs)
      {
      // A draw handler, when set, replaces the default panel drawing. It gets the panel bounds,
      // the level and the tint.
      if (rv.drawHandler != null)
        rv.drawHandler(this, rvl.panelBounds, level, tint);
      else
        _DrawPanel();
      }
    if (!messageShowing && !optionsOpen)
      {
      Single x = rvl.messageBounds.X;
      // A strip left of screen centre grows rightward by each notice width. Otherwise it starts
      // that width further left. Row i is i+1 rows above the strip top, so the front notice sits
      // lowest.
      Boolean other_side = x < display.GetScreenBounds().CenterX;
      for (Int32 i = 0; i < messages.Count; ++i)
        {
        MessageEntry xn = messages[i];
        Dimension d = new Dimension(
            other_side ?
              rvl.messageBounds.X
              : rvl.messageBounds.X - xn.width,
            rvl.messageBounds.Y - rvl.messageBounds.H * (i + 1),
            rvl.messageBounds.W + xn.width,
            rvl.messageBounds.H);
        _DrawSolidWindow(in d, _ComputeColour(rvl.panelColour.MultiplyAlpha(xn.fade)));
        }
      }
    // The comparison relies on the order of the UserState values: states at or after JoinPending
    // show the icon.
    if (show_mgs && (session.GetUserState() >= MultiplayerSession.UserState.JoinPending)
        && rvl.iconBounds.W > 0f
        && rvl.iconBounds.H > 0f)
      {
      ColourRGBA cf = level >= FullLevel ?
        rvl.highlightColour
        : rvl.highlightColour.MultiplyAlpha(level);
      eng.DrawOverlay(Renderer.StdOverlay.World, rvl.iconBounds,
        _ComputeColour(cf));
      }
    // && binds tighter than ||, so this block runs whenever any notice exists, even while the
    // panel itself is hidden.
    if (show_mgs &&
        countText != null && TextExtensions.HasText(countText) ||
        messages.Count > 0)
      {
      if (rv.textPainter != null)
        {
        rv.textPainter.BeginDrawingWithHost(1, true);
        if (show_mgs && session.GetUserState() >= MultiplayerSession.UserState.JoinPending)
          {
          if (countText != null && TextExtensions.HasText(countText))
            {
            ColourRGBA clr = level >= FullLevel ?
              rvl.badgeColour
              : rvl.badgeColour.MultiplyAlpha(level);
            rv.textPainter.SetColour(_ComputeColour(clr));
            rv.textPainter.SetScale(rvl.baseScale.X, rvl.baseScale.Y);
            rv.textPainter.DrawTextAligned(rvl.labelPosition.X, rvl.labelPosition.Y,
              TextRenderer.HorizontalAlign.Centre, TextRenderer.VerticalAlign.Middle,
              countText, false);
            }
          }

        if (!optionsOpen && !messageShowing &&
            messages.Count > 0)
          {
          rv.textPainter.SetColour(_ComputeColour(rvl.panelColour));
          // Notice text is drawn inside this painter batch. The flags and platform icons are drawn
          // after EndDrawing, in pass 1.
          _PassTexts(0);
          }

        rv.textPainter.EndDrawing();
        }

      if (!optionsOpen && !messageShowing && messages.Count > 0)
        _PassTexts(1);
      }
    // Any join-request kind other than None closes the options menu below. The popup itself is
    // drawn only while the user state is JoinPending.
    if (!messageShowing && session.GetLobbyState().Kind > MultiplayerSession.JoinRequestKind.None)
      {
      Boolean writechall = session.GetUserState() == MultiplayerSession.UserState.JoinPending;
      if (writechall)
        {
        _DrawSolidWindow(in rvl.popupBounds, _ComputeColour(rvl.popupColour));
        _DrawPushButton(in rvl.acceptButton, buttonPressed[0], false,
          _ComputeColour(null));
        _DrawPushButton(in rvl.rejectButton, buttonPressed[1], false,
          _ComputeColour(null));
        if (rv.textPainter != null)
          {
          rv.textPainter.SetScale(rvl.viewScale.X, rvl.viewScale.Y);
          rv.textPainter.SetColour(_ComputeColour(rvl.backgroundColour));
          rv.textPainter.BeginDrawingWithHost(1, true);
          Single row_y = rvl.popupTextY;
          rv.textPainter.DrawTextCentred(rvl.popupTextX, row_y,
              new LocalizedText(session.GetLobbyState().Name), false);
          row_y += rvl.lineHeight;
          // The second line depends on whether the request carries a peer.
          if (PeerHelper.HasPeer(session.GetLobbyState().Peer))
            rv.textPainter.DrawTextCentred(rvl.popupTextX, row_y,
              new LocalizedText("wants to join your game."), false);
          else
            rv.textPainter.DrawTextCentred(rvl.popupTextX, row_y,
              new LocalizedText("wants a game."), false);
          rv.textPainter.DrawTextCentred(rvl.acceptLabelPosition.X, rvl.acceptLabelPosition.Y, new LocalizedText("Accept"), false);
          rv.textPainter.DrawTextCentred(rvl.rejectLabelPosition.X, rvl.rejectLabelPosition.Y, new LocalizedText("Reject"), false);
          rv.textPainter.EndDrawing();
          }
        // The per-layout tables size the platform icon (90% of the avatar size, at the popup's
        // left) and the country flag (at the popup's right). The icon is then centred on the flag
        // vertically.
        Int32 idx = (Int32)display.GetLayout(DisplayProfile.Layout.Unset);
        Single[] widths_x1 =
          [ 5f, 20f, 15f, 5f, 5f ];
        Single[] widths_x2 =
          [ 3f, 6f, 6f, 6f, 6f ];
        Single[] widths_avatar =
          [ 30f, 50f, 40f, 40f, 25f ];
        Single x1 = widths_x1[idx] * rv.scaleFactor;
        Single x2 = widths_x2[idx] * rv.scaleFactor;
        Single w3 = widths_avatar[idx] * rv.scaleFactor;
        Single w4 = w3 * 0.9f;
        Single w1 = w3;
        display.SnapSize(ref w1);
        Single w2 = w4;
        display.SnapSize(ref w2);
        Dimension dg = new Dimension(rvl.popupBounds.X + x1,
          rvl.popupBounds.Y + x2, w4, w2);
        Dimension da = new Dimension(rvl.popupBounds.X + rvl.popupBounds.W
          - w3 - x1, dg.Y, w3, w1);
        dg.CenterY = da.CenterY;
        PlatformIcons.DrawIcon(session.GetLobbyState().Device, in dg,
          1f, _ComputeColourAlpha());
        if (launcher != null)
          launcher.Overlay?.DrawFlag(
              CountryFlagDisplay.CodeToIndex(session.GetLobbyState().CountryCode, true), in da,
              null, _ComputeColourAlpha());
        }
      optionsOpen = false;
      }

    if (messageShowing) // Message is shown.
      {
      if (rvl.messageBoxBounds.W > 0f && rvl.messageBoxBounds.H > 0f)
        {
        _DrawSolidWindow(in rvl.messageBoxBounds, rvl.messageBoxColour);
        if (rv.textPainter != null)
          {
          rv.textPainter.SetScale(rvl.viewScale.X, rvl.viewScale.Y);
          rv.textPainter.SetColourValue(in rvl.backgroundColour);
          rv.textPainter.BeginDrawingWithHost(1, true);
          if (TextExtensions.HasText(messageLines[1]))
            {
            rv.textPainter.DrawTextCentred(rvl.messageTextX, rvl.messageTextY, messageLines[0], false);
            rv.textPainter.DrawTextCentred(rvl.messageTextX, rvl.messageTextY + rvl.lineHeight, messageLines[1], false);
            }
          else
            rv.textPainter.DrawTextCentred(rvl.messageTextX, rvl.messageTextY, messageLines[0], false);
          rv.textPainter.EndDrawing();
          }
        }
      else
        Log2.IsDueNotice(ref lastWarning, 1d,
          "Not setup.");
      optionsOpen = false;
      }

    if (optionsOpen && !messageShowing && session.GetLobbyState().Kind == MultiplayerSession.JoinRequestKind.None
        && rv.textPainter != null)
      {
      // The options rows stack upward from optionsBounds.Y in the same way as the notices. Each
      // button is shrunk by 3 vertically so the rows show gaps.
      for (Int32 i = 0; i < OptionCount; i++)
        {
        Dimension d = new Dimension(rvl.optionsBounds.X,
          rvl.optionsBounds.Y - rvl.optionsBounds.H * (i + 1),
          rvl.optionsBounds.W, rvl.optionsBounds.H);
        Dimension dimButton = DimensionExtensions.Deflate(in d,
          0f, 3f);
        _DrawPushButton(in dimButton, optionPressed[i], false);
        }

      rv.textPainter.BeginDrawingWithHost(1, true);
      for (Int32 i = 0; i < OptionCount; ++i)
        {
        Single y = rvl.optionsBounds.Y
          + rvl.optionsBounds.H / 2f + rvl.optionsOffsetY
          - rvl.optionsBounds.H * (i + 1);
        rv.textPainter.SetColourValue(in rvl.badgeColour);
        rv.textPainter.SetScale(rvl.optionsScale.X, rvl.optionsScale.Y);
        rv.textPainter.DrawTextCentred(rvl.optionsX, y, optionTexts[i], false);
        }
      rv.textPainter.EndDrawing();
      }

    display.Batcher.End();
    if (saved_ff)
      display.Batcher.Resume();
    }

  /// <summary>
  /// Draws the main panel as a push button, with alpha scaled by level while it is below full. It
  /// is skipped while level is zero or the layout has no size.
  /// </summary>
  private void _DrawPanel()
    {
    if (level <= 0f)
      return;
    PanelLayout rvl = layout;
    if (rvl.panelBounds.W <= 0 ||
        rvl.panelBounds.H <= 0)
      {
      Log2.IsDueNotice(ref lastWarning, 1d,
        "Not setup.");
      return;
      }
    ColourRGBA one = level >= FullLevel ?
      rvl.panelColour
      : rvl.panelColour.MultiplyAlpha(level);
    _DrawPushButton(in rvl.panelBounds,
      panelHover, pressStarted, _ComputeColour(one));
    }

#endregion
#region drawing

  /// <summary>
  /// Applies the tint. No tint returns the input unchanged, a null input gives the tint colour
  /// itself, and otherwise the two colours are multiplied.
  /// </summary>
  private ColourRGBA? _ComputeColour(ColourRGBA? base1)
    {
    if (tint == null)
      return base1;
    if (base1 == null)
      return new ColourRGBA(tint.Value);
    return base1.Value * (ColourRGBA)tint.Value;
    }

  /// <summary>
  /// The tint's brightness, used as an alpha factor for icons and flags. It is null when there is
  /// no tint.
  /// </summary>
  private Single? _ComputeColourAlpha()
    {
    if (tint == null)
      return null;
    return tint.Value.GetBrightness();
    }

  private void _DrawSolidWindow(in Dimension d, ColourRGBA? c3)
    {
    Renderer grcb = state.window?.Textures;
    if (grcb == null)
      {
      Log2.IsDueNotice(ref lastWarning, 1d,
        "No textures.");
      return;
      }
    grcb.DrawTexture(Renderer.StandardTexture.ButtonBack2,
      Renderer.State.Normal, d, c3);
    }

  /// <summary>
  /// A button in the pressed or over state is drawn scaled by Button.GetPressScale for its height.
  /// over takes the High texture state over Pressed.
  /// </summary>
  private void _DrawPushButton(in Dimension d,
      Boolean pressed, Boolean over,
      ColourRGBA? c3 = default)
    {
    Renderer grcb = state.window?.Textures;
    if (grcb == null)
      {
      Log2.IsDueNotice(ref lastWarning, 1d,
        "No textures.");
      return;
      }
    if (pressed || over)
      {
      Dimension d2 = DimensionExtensions.ScaleBy(in d,
        Button.GetPressScale(d.H));
      grcb.DrawTexture(Renderer.StandardTexture.PushButton,
          over ?
            Renderer.State.High
            : Renderer.State.Pressed,
          d2,
          c3);
      }
    else
      {
      grcb.DrawTexture(Renderer.StandardTexture.PushButton,
        Renderer.State.Normal, d, c3);
      }
    }

  /// <summary>
  /// Pass 0 draws each notice label, coloured by its success flag and faded by its fade value, and
  /// must run inside a painter batch. Pass 1 draws each notice's flag and platform icon. It moves
  /// the shared icon rectangles up one row per index, and right by the text width when the strip
  /// grows rightward, then restores them, so the layout is unchanged after every entry. Pass 1 ends
  /// by clearing the overlay tint.
  /// </summary>
  private void _PassTexts(SByte pass)
    {
    PanelState rv = state;
    PanelLayout rvl = layout;
    if (rv.textPainter == null)
      return;
    Boolean to_left = rvl.messageBounds.X < display.GetScreenBounds().CenterX;
    for (Int32 i = 0; i < messages.Count; ++i)
      {
      MessageEntry xn = messages[i];
      if (pass == 0)
        {
        Single y = rvl.messageBounds.Y + rvl.messageBounds.H / 2f + rvl.messageOffsetY
          - rvl.messageBounds.H * (i + 1);
        // Color.
        if (xn.isSuccess)
          rv.textPainter.SetColour(
            _ComputeColour(rvl.successColour.MultiplyAlpha(xn.fade)));
        else
          rv.textPainter.SetColour(
            _ComputeColour(rvl.failColour.MultiplyAlpha(xn.fade)));
        // Text.
        rv.textPainter.SetScale(rvl.messageScale.X, rvl.messageScale.Y);
        rv.textPainter.DrawTextAligned(
          to_left ?
            rvl.messageX
            : rvl.messageX - xn.width, y,
          TextRenderer.HorizontalAlign.None,
          TextRenderer.VerticalAlign.Middle, xn.label, false);
        }
      else
        {
        Single y = 0f;
        Single? x = default;
        // Flag.
        y = rvl.leftIconBounds.Y;
        rvl.leftIconBounds.Y -= rvl.messageBounds.H * (i + 1);
        x = to_left ? rvl.leftIconBounds.X : null;
        if (to_left)
          rvl.leftIconBounds.X += xn.width;
        if (launcher != null)
          launcher.Overlay?.DrawFlag(
              CountryFlagDisplay.CodeToIndex(xn.icon, true),
              in rvl.leftIconBounds, xn.fade,
              _ComputeColourAlpha());
        rvl.leftIconBounds.Y = y;
        if (to_left) rvl.leftIconBounds.X = x.Value;
        // Platform icon.
        y = rvl.rightIconBounds.Y;
        rvl.rightIconBounds.Y -= rvl.messageBounds.H * (i + 1);
        x = to_left ? rvl.rightIconBounds.X : null;
        if (to_left)
          rvl.rightIconBounds.X += xn.width;
        PlatformIcons.DrawIcon(xn.messageIcon, in rvl.rightIconBounds, xn.fade,
          _ComputeColourAlpha());
        rvl.rightIconBounds.Y = y;
        if (to_left) rvl.rightIconBounds.X = x.Value;
        }
      }
    if (pass == 1 && launcher != null)
      launcher.Overlay?.ResetTint();
    }

#endregion
#region input

  /// <summary>
  /// Takes input only while a session is logged in, the layout is ready and no modal window is
  /// open. Pointer moves go to hover tracking and button events to _HandleButton. The return value
  /// says whether the panel took the event.
  /// </summary>
  internal Boolean HandleInput(in InputEvents.InputEvent e)
    {
    if (session == null)
      return false;
    if (session.GetUserState() == MultiplayerSession.UserState.LoggedOutState)
      return false;
    if (!layout.isReady)
      return false;
    if (state.window?.IsModalOpen() ?? false)
      return false;
    switch (e.Kind)
      {
      case InputEvents.InputKind.PointerMove:
        return _HandlePointer(in e.Position);
      case InputEvents.InputKind.PointerButton:
        return _HandleButton(e.ButtonId, e.IsPress);
      default:
        return false;
      }
    }

  /// <summary>
  /// Updates the stored pointer and recomputes every hover flag from nothing. The join popup is
  /// tested first and the options menu second; touching the popup or an option keeps the panel out.
  /// Moving left of the options column or above its top row closes the menu but returns false, so
  /// the event still goes on.
  /// </summary>
  private Boolean _HandlePointer(in Vector2 pos)
    {
    if (session == null)
      return false;
    if (display.Viewport.GetSize().W <= 0 ||
        display.Viewport.GetSize().H <= 0)
      return false;
    if (messageShowing)
      return false;
    if (state.window?.IsModalOpen() ?? false)
      return false;
    if (state.maxHeight <= 0f)
      return false;
    pointer = display.ToScreen(in pos);
    buttonPressed[0] = false;
    buttonPressed[1] = false;
    buttonPressed[2] = false;
    panelHover = false;
    for (Int32 i = 0; i < OptionCount; ++i)
      optionPressed[i] = false;
    PanelLayout rvl = layout;
    if (session.GetLobbyState().Kind > MultiplayerSession.JoinRequestKind.None
        && session.GetUserState() == MultiplayerSession.UserState.JoinPending)
      {
      Single x = pointer.X;
      Single y = pointer.Y;
      if (x >= rvl.acceptButton.X && x < rvl.acceptButton.X + rvl.acceptButton.W
          && y >= rvl.acceptButton.Y && y < rvl.acceptButton.Y + rvl.acceptButton.H)
        {
        buttonPressed[0] = true;
        SetShowing(true, false);
        return true;
        }
      if (x >= rvl.rejectButton.X && x < rvl.rejectButton.X + rvl.rejectButton.W
          && y >= rvl.rejectButton.Y && y < rvl.rejectButton.Y + rvl.rejectButton.H)
        {
        buttonPressed[1] = true;
        SetShowing(true, false);
        return true;
        }
      if (x >= rvl.popupBounds.X && x < rvl.popupBounds.X + rvl.popupBounds.W
          && y >= rvl.popupBounds.Y && y < rvl.popupBounds.Y + rvl.popupBounds.H)
        return true;
      }
    if (optionsOpen)
      {
      Single x = pointer.X;
      Single y = pointer.Y;
      for (Int32 i = 0; i < OptionCount; ++i)
        {
        Single by = rvl.optionsBounds.Y - rvl.optionsBounds.H * (i + 1);
        if (x >= rvl.optionsBounds.X && x < rvl.optionsBounds.X + rvl.optionsBounds.W
            && y >= by && y < by + rvl.optionsBounds.H)
          {
          SetShowing(true, false);
          optionPressed[i] = true;
          return true;
          }
        }
      Single ey = rvl.optionsBounds.Y - rvl.optionsBounds.H * OptionCount;
      if (x < rvl.optionsBounds.X || y < ey)
        {
        optionsOpen = false;
        return false;
        }
      }
    if (visible)
      panelHover = _IsOverPanel();
    return false;
    }

  /// <summary>
  /// Only button 0 is handled. A press (click true) only marks the start and is consumed; the
  /// action happens on release. On release over Accept or Reject the join request is answered. On
  /// release over an option row that option runs. On release over the panel the options menu
  /// toggles, but only if the press started on the panel. A release anywhere else closes the menu
  /// and is not consumed.
  /// </summary>
  private Boolean _HandleButton(SByte type, Boolean click)
    {
    if (type != 0)
      return false;
    if (session == null)
      return false;
    if (messageShowing)
      return false;
    if (state.window?.IsModalOpen() ?? false)
      return false;
    if (state.maxHeight <= 0f)
      return false;
    // Any new press first clears an earlier press start, so a release toggles the menu only for a
    // press that began on the panel.
    if (click && pressStarted)
      pressStarted = false;
    PanelLayout rvl = layout;
    if (session.GetUserState() == MultiplayerSession.UserState.JoinPending)
      {
      Single x = pointer.X;
      Single y = pointer.Y;
      if (x >= rvl.acceptButton.X && x < rvl.acceptButton.X + rvl.acceptButton.W
          && y >= rvl.acceptButton.Y && y < rvl.acceptButton.Y + rvl.acceptButton.H)
        {
        if (click) return true;
        session.AnswerJoinRequest(true, false);
        return true;
        }
      if (x >= rvl.rejectButton.X && x < rvl.rejectButton.X + rvl.rejectButton.W
          && y >= rvl.rejectButton.Y && y < rvl.rejectButton.Y + rvl.rejectButton.H)
        {
        if (click) return true;
        session.AnswerJoinRequest(false, false);
        return true;
        }
      if (x >= rvl.popupBounds.X && x < rvl.popupBounds.X + rvl.popupBounds.W
          && y >= rvl.popupBounds.Y && y < rvl.popupBounds.Y + rvl.popupBounds.H)
        return true;
      }
    if (optionsOpen)
      {
      Single x = pointer.X;
      Single y = pointer.Y;
      for (Int32 i = 0; i < OptionCount; ++i)
        {
        Single by = rvl.optionsBounds.Y - rvl.optionsBounds.H * (i + 1);
        if (x >= rvl.optionsBounds.X && x < rvl.optionsBounds.X + rvl.optionsBounds.W
            && y >= by && y < by + rvl.optionsBounds.H)
          {
          if (click) return true;
          _TryActivateOption(i);
          return true;
          }
        }
      }
    if (visible && _IsOverPanel())
      {
      if (click)
        {
        pressStarted = true;
        return true;
        }
      if (!pressStarted) return true;
      pressStarted = false;
      optionsOpen = !optionsOpen;
      return true;
      }
    optionsOpen = false;
    return false;
    }

  private Boolean _IsOverPanel()
    {
    PanelLayout rvl = layout;
    Single x = pointer.X;
    Single y = pointer.Y;
    if (x >= rvl.panelBounds.X && x < rvl.panelBounds.X + rvl.panelBounds.W
        && y >= rvl.panelBounds.Y && y < rvl.panelBounds.Y + rvl.panelBounds.H)
      return true;
    return false;
    }

  /// <summary>
  /// Runs the option at index 0, 1 or 2 on the network controller, in the order of optionTexts, and
  /// closes the menu. Any other index is only logged.
  /// </summary>
  private void _TryActivateOption(Int32 option)
    {
    if (network == null)
      {
      Log2.LogNoteR(null);
      return;
      }
    optionsOpen = false;
    if (option == 0)
      network.OnConnectRequest();
    else if (option == 1)
      network.RequestDisconnect();
    else if (option == 2)
      network.ResetSession();
    else
      Log2.LogStep("Unsupported item: " + option.ToString());
    }

#endregion
#region message operations

  /// <summary>
  /// Shows a single-line message. A long one may still be split by ShowMessageLines.
  /// </summary>
  public void ShowMessage(String m)
    {
    ShowMessageLines(m, null);
    }

  /// <summary>
  /// Shows the centred message box for four seconds. Blank text is ignored. A single line longer
  /// than 30 characters is split at the first space found from position min(length/2, 15), if the
  /// break falls within 30 characters. For example, in a 40-character line with a space at index
  /// 22, the first 22 characters become line one and the remaining 17 line two. The recursive call
  /// passes a second line, so it never splits again. Each line is then cut to 30 characters.
  /// </summary>
  public void ShowMessageLines(String m, String m2)
    {
    if (m == null || StringUtil.IsBlank(m))
      return;
    if (logLevel == 2)
      if (m2 != null)
        Log2.LogProgress(logName + " > Message: ["
          + m + "] [" + m2 + "]");
      else
        Log2.LogProgress(logName + " > Message: [" + m + "]");
    messageShowing = true;
    Int32 length = m.Length;
    if (m2 == null && length > 30)
      {
      Int32 first =
        length / 2;
      if (first > 15)
        first = 15;
      Int32 second = -1;
      // The loop stops before the last character, so a trailing space is never used as the break.
      // Setting i to length ends the loop at the first space.
      for (Int32 i = first; i < length - 1; i++)
        if (m[i] == ' ')
          {
          second = i + 1;
          i = length;
          }
      if (second > 0 && second <= 30)
        {
        firstLine = m.Substring(0, second - 1);
        ShowMessageLines(firstLine, m.Substring(second));
        return;
        }
      }
    if (m.Length > 30)
      messageLines[0] = new LocalizedText(m.Substring(0, 30));
    else
      messageLines[0] = new LocalizedText(m);
    if (StringUtil.IsNotBlank(m2))
      {
      if (m2.Length > 30)
        messageLines[1] = new LocalizedText(m2.Substring(0, 30));
      else
        messageLines[1] = new LocalizedText(m2);
      }
    else
      messageLines[1] = new LocalizedText("");
    messageTime = DateTime.UtcNow;
    // The box size depends on the new line widths, so the layout is rebuilt.
    UpdateLayout();
    }

  /// <summary>
  /// Shows a popup through the network menu. It returns true when done or when there is nothing to
  /// show. It returns false when the menu is missing, closed or busy, and ProcessPendingActions
  /// then tries again. other_message selects a styled message box (with a heading only when both
  /// texts are given) instead of a plain notice.
  /// </summary>
  public Boolean ShowPopup(String h, String m,
      Boolean other_message)
    {
    if (StringUtil.IsBlank(h) && StringUtil.IsBlank(m))
      return true;
    if (logLevel == 2)
      if (StringUtil.IsNotBlank(m))
        Log2.LogProgress(logName + " > Popup: ["
          + h + "] [" + m + "]");
      else
        Log2.LogProgress(logName + " > Popup: [" + h + "]");
    var mwin = network?.GetMenu();
    if (mwin == null)
      {
      Log2.LogStep("No mwin.");
      return false;
      }
    if (!mwin.IsOpen())
      {
      Log2.LogStep("Mwin is not on.");
      return false;
      }
    if (!mwin.CanShowPopup(false))
      {
      Log2.LogHint("Cannot show popup message now.");
      return false;
      }
    if (other_message)
      {
      mwin.ShowMessageBox(StringUtil.IsNotBlank(m) ? h : null, null,
        StringUtil.IsNotBlank(m) ? m : h,
        "MWIN_TEXBUT_DEFAULT", 400f, 340f,
        1, 0, false, null);
      DetailsBox win = mwin.GetDetailsBox();
      if (win != null)
        {
        if (mwin.IsDarkTheme())
          {
          win.SetRowStyle(1, Colour.DarkSlateBlue, 0.8f, 1.1f);
          win.SetRowStyle(2, Colour.DarkSlateGray, 0.9f, 1f);
          win.SetRowStyle(3, Colour.DarkSlateGray, 0.6f, 0.8f);
          }
        else
          {
          win.SetRowStyle(1, Colour.LightSlateGray, 0.8f, 1.1f);
          win.SetRowStyle(2, Colour.LightSlateGray, 0.9f, 1f);
          win.SetRowStyle(3, Colour.LightSlateGray, 0.6f, 0.8f);
          }
        win.SetBackgroundAlpha(0.4f);
        win.Apply();
        }
      }
    else
      mwin.ShowNotice(h, m);
    return true;
    }

  /// <summary>
  /// True only while a join request is awaiting an answer and no message box covers the popup.
  /// </summary>
  public Boolean IsAcceptingInput()
    {
    if (session == null || !session.IsLoggedIn())
      return false;
    if (state.window?.GetRenderer() == null)
      return false;
    if (!messageShowing && session.GetLobbyState().Kind > MultiplayerSession.JoinRequestKind.None
        && session.GetUserState() == MultiplayerSession.UserState.JoinPending)
      return true;
    return false;
    }

#endregion
#region destruction

  /// <summary>
  /// Resets.
  /// </summary>
  public void Close()
    {
    // Dropping the session makes ProcessPendingActions, Draw and the input handlers return early
    // from now on. The reset then also replaces PanelState and the layout.
    session = null;
    _ResetVars();
    _InitVars();
    }

#endregion

  // Ensures window visible.
  private void _ValidateWindow(ref Dimension d,
      Boolean centre, ref RenderContext lrv)
    {
    // Positions d horizontally. left_limit is RightEdge less half of PanelSize.W. In centre mode,
    // d is pinned 2 from the screen edge on the side of left_limit. Otherwise a rectangle at least
    // as wide as the panel is aligned to RightEdge or LeftEdge when that edge lies within 20 of
    // the screen side, and anything else is centred on left_limit. Finally d is kept 5 inside both
    // screen edges.
    Single left_limit = lrv.state.RightEdge
      - lrv.state.PanelSize.HalfWidth;
    if (centre)
      {
      Single extra_space = 2f;
      if (left_limit
          < display.GetScreenBounds().CenterX)
        d.X = extra_space;
      else
        d.Right = display.GetScreenBounds().Right - extra_space;
      }
    else if (lrv.state.RightEdge >= display.GetScreenBounds().Right - 20f &&
        d.W >= lrv.state.PanelSize.W)
      d.X = lrv.state.RightEdge - d.W;
    else if (lrv.state.LeftEdge < 20f &&
        d.W >= lrv.state.PanelSize.W)
      d.X = lrv.state.LeftEdge;
    else
      d.CenterX = left_limit;
    Single extra = 5f;
    if (d.X < extra) d.X = extra;
    if (d.Right > display.GetScreenBounds().Right - extra)
      d.Right = display.GetScreenBounds().Right - extra;
    }

  /// <summary>
  /// Placement and style inputs, filled in by outside code and read by UpdateLayout, the drawing
  /// code and the animation. _InitVars replaces the whole object.
  /// </summary>
  public class PanelState
    {
    public Boolean IsJoinRequest;
    /// <summary>
    /// Width or height above zero fixes that dimension of the panel. UpdateLayout may also write W
    /// back.
    /// </summary>
    public Size PanelSize;
    public Boolean IsInvite;
    public Single LeftEdge;
    public Single RightEdge;
    /// <summary>
    /// Y of the panel's bottom edge. The panel and everything above it are laid out upward from
    /// here.
    /// </summary>
    public Single spacing;
    public TextRenderer textPainter;
    public WindowManager window;
    public Vector2 screenOffset;
    public Single baselineOffset;
    public ColourRGBA baseColour;
    /// <summary>
    /// Multiplies every per-layout size table in UpdateLayout and Draw.
    /// </summary>
    public Single scaleFactor;
    /// <summary>
    /// Out level of the slide. Zero or less uses FullLevel, and the pointer and button handlers
    /// ignore input while it is not above zero.
    /// </summary>
    public Single maxHeight;
    /// <summary>
    /// Until set, SetShowing holds the panel fully out and _UpdateLocals does nothing.
    /// </summary>
    public Boolean isReady;
    public Single minHeight;
    public PanelDrawCallback drawHandler;
    }

  /// <summary>
  /// One chat notice. stage 0 fades in, stage 1 waits and stage 2 fades out. fade is its alpha from
  /// 0 to 1, and width is its measured label width, used to widen its row.
  /// </summary>
  public class MessageEntry
    {
    public LocalizedText label;
    public String icon;
    public String detail;
    public DeviceDetector.DeviceChar messageIcon;
    public Boolean isSuccess;
    public SByte stage;
    public DateTime? stageEndTime;
    public Single fade;
    public Boolean isRemoved;
    public Single width;
    }

  /// <summary>
  /// Pixel rectangles, scales, positions and colours computed by UpdateLayout. isReady is set only
  /// once a painter and window exist, and input is ignored until then.
  /// </summary>
  public class PanelLayout
    {
    public Boolean isReady;
    public Vector2 scale;
    public ColourRGBA backgroundColour;
    public Dimension panelBounds;
    public ColourRGBA panelColour;
    public Vector2 labelPosition;
    public Vector2 baseScale;
    public ColourRGBA badgeColour;
    public Dimension iconBounds;
    public ColourRGBA highlightColour;
    public Dimension messageBounds;
    public Single messageX;
    public Vector2 messageScale;
    public Single messageOffsetY;
    public ColourRGBA successColour;
    public ColourRGBA failColour;
    public Dimension leftIconBounds;
    public Single iconPadding;
    public Dimension rightIconBounds;
    public Single rightIconPadding;
    public Dimension popupBounds;
    public Dimension secondaryBounds;
    public Single popupTextX;
    public Vector2 viewScale;
    public Single popupTextY;
    public Single secondaryTextY;
    public Single lineHeight;
    public Dimension acceptButton;
    public Dimension rejectButton;
    public Dimension secondaryButton;
    public Vector2 acceptLabelPosition;
    public Vector2 rejectLabelPosition;
    public Vector2 secondaryLabelPosition;
    public ColourRGBA popupColour;
    public Dimension messageBoxBounds;
    public Single messageTextX;
    public Single messageTextY;
    public ColourRGBA messageBoxColour;
    public Dimension optionsBounds;
    public Single optionsX;
    public Vector2 optionsScale;
    public Single optionsOffsetY;
    }

  /// <summary>
  /// Replaces the default main-panel drawing when set in PanelState. It receives the panel bounds,
  /// the current slide level and the tint.
  /// </summary>
  public delegate void PanelDrawCallback(
      MessagePanel p0, in Dimension dim,
      Single p2, ColourRGB? p3);

  /// <summary>
  /// Carries the PanelState into _ValidateWindow by ref for the layout pass.
  /// </summary>
  private struct RenderContext
    {
    public PanelState state;
    public MessagePanel owner;
    }
  }
}
