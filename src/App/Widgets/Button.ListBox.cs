/*
 * Runs a button as a list or drop-down: it stores the entries, tracks single and multiple
 * selection, scrolls, and lays out the rows and the scroll bar. Pointer, wheel, key, gamepad and
 * stick handlers all lead to OpenList, CloseList, ScrollBy2 or MoveSelection. Gamepad and stick
 * input is turned into HandleKeyPress calls. The Set*Entries methods put exactly one text source
 * into Pager, and GetEntryText reads from it. SelectEntry is the main write path: it clamps the
 * index, updates the selection flags and Pager.Left, writes to Binding, and then either raises a
 * request or calls NotifyChanged. ConfigureLayout works out how many rows fit (Pager.Offset), and
 * UpdateLayout uses that to get the row height and the scroll bar geometry.
 */
using System;
using System.Collections.Generic;
using App.Core;
using Engine;
using Microsoft.Xna.Framework.Input;
using Utilities;

namespace App.Widgets
{
    public partial class Button
    {
        // Purpose: Handles the primary pointer button while this control acts as a drop-down list.
        private void HandleActivation( sbyte button, bool pressed )
        {
            // Only button 0 is handled; every other button returns at once.
            if ( button != 0 )
            {
                return;
            }
            // On hybrid phone or tablet devices both press and release arrive here. A press
            // records Phase 1 and opens the list if it is not captured. A release records Phase 0
            // and is then filtered before it can select or close.
            if ( DeviceDetector.IsHybridPhoneOrTablet() )
            {
                sbyte previousPhase = listState.Phase;
                listState.Phase = pressed ? (sbyte)1 : (sbyte)0;
                if ( pressed )
                {
                    if ( !listState.IsCaptured )
                    {
                        OpenList();
                    }
                    return;
                }
                // A release less than half a second after listState.Elapsed is ignored. For
                // example, with Elapsed at 10.0, a release at 10.3 returns here, while a release
                // at 10.6 goes on.
                if ( Host.Clock.TotalSeconds < listState.Elapsed + 0.5 )
                {
                    return;
                }
                // If the phase before this release was 2, the release is ignored. On this path
                // nothing else sets that value.
                if ( previousPhase == 2 )
                {
                    return;
                }
            }
            else if ( !pressed )
            {
                // On other devices only presses act; releases return here.
                return;
            }

            // While the list is captured, the pointer is tested against the list rectangle. The
            // coordinates are only used after LayoutList succeeds.
            if ( listState.IsCaptured )
            {
                float mouseX = Host.MousePosition.X;
                float mouseY = Host.MousePosition.Y;
                // If LayoutList returns false, the click is dropped and the list stays as it is.
                if ( !LayoutList() )
                {
                    return;
                }
                // Horizontally the rectangle spans Point.X to Point.X + Bounds.W. Vertically it
                // spans StartX to StartX + StartY, taking those fields as they stand.
                bool insideList = mouseX >= listState.Point.X && mouseX <= listState.Point.X + Bounds.W
                    && mouseY >= listState.StartX && mouseY <= listState.StartX + listState.StartY;
                if ( insideList )
                {
                    // A click inside closes with a first argument of true, the same call Enter
                    // makes in HandleKeyPress.
                    CloseList( true, true );
                    return;
                }
                // Outside the list, a non-touch device closes with false, as Escape does through
                // Close. On hybrid devices the list stays open.
                if ( !DeviceDetector.IsHybridPhoneOrTablet() )
                {
                    CloseList( false, true );
                    return;
                }
            }
            else
            {
                // When not captured, any qualifying press or release opens the list.
                OpenList();
            }
        }

        // Purpose: Selects the entry under the mouse in the open list.
        internal bool HandleMouseClick()
        {
            // The pointer position is read before the capture check, but it is only used when the
            // list is captured.
            float mouseX = Host.MousePosition.X;
            float mouseY = Host.MousePosition.Y;
            // False tells the caller the click was not consumed. Every later path returns true.
            if ( !listState.IsCaptured )
            {
                return false;
            }
            // A click left or right of the list closes it without selecting and still counts as
            // handled.
            if ( mouseX < listState.Point.X || mouseX > listState.Point.X + Bounds.W )
            {
                CloseList( false, true );
                return true;
            }
            // Turns the pointer's Y into a row number, measured from the middle of the first row
            // in steps of Bounds.H, then offset by FocusIndex and TapCount. Example: Point.Y 100,
            // H 20, mouseY 135, FocusIndex 3, TapCount 0 gives (135 − 110) / 20 + 3 = 4.25.
            float row = ( mouseY - ( listState.Point.Y + Bounds.H / 2f ) ) / Bounds.H + listState.FocusIndex + listState.TapCount;
            // Rounds to the nearest row. 4.25 keeps 4 after truncation. With mouseY 141, the value
            // 4.55 is bumped to 5.55 and truncates to 5.
            if ( row - (int)row >= 0.5f )
            {
                row++;
            }
            // If MoveSelection rejects the row, the click is consumed but no Selected event is
            // raised.
            if ( !MoveSelection( (int)row, false ) )
            {
                return true;
            }
            // The list is laid out again before Selected is raised, so handlers run after the
            // layout update.
            LayoutList();
            RaiseEvent( WindowManager.ControlEvent.Selected );
            return true;
        }

        // Purpose: Scrolls the open list, or steps the selection of a closed list.
        private bool HandleScroll( float amount )
        {
            // On a closed list, the wheel steps the selection by opening the list, scrolling it
            // and closing it again.
            if ( !IsListOpen() )
            {
                // A zero amount is consumed without doing anything.
                if ( amount == 0f )
                {
                    return true;
                }
                // At the ends the step is ignored. A negative amount stops once PressCount reaches
                // ReleaseCount − 1, and a positive amount stops once PressCount is 0 or less.
                if ( amount < 0f && listState.PressCount >= listState.ReleaseCount - 1 )
                {
                    return true;
                }
                if ( amount > 0f && listState.PressCount <= 0 )
                {
                    return true;
                }
                // IsBusy marks the nested call. If it is already set while the list is still
                // closed, the method returns false instead of recursing again.
                if ( !IsBusy )
                {
                    OpenList();
                    IsBusy = true;
                    HandleScroll( amount );
                    IsBusy = false;
                    // The temporary open ends with CloseList(true, true), the same call Enter
                    // makes.
                    CloseList( true, true );
                    return true;
                }
                return false;
            }
            // The amount is negated, so a positive wheel amount becomes a negative step, the same
            // direction as the Up key's −1.
            ScrollBy2( -amount );
            return true;
        }

        // Purpose: Keyboard navigation of the list, including jumping to an entry by its first letter.
        private bool HandleKeyPress( KeyCode key )
        {
            // On a closed list, Enter only opens it. Home, End, Escape and letter keys are not
            // handled and return false.
            if ( !IsListOpen() )
            {
                if ( key == KeyCode.Enter )
                {
                    OpenList();
                    return true;
                }
                bool isNavigation = key == KeyCode.Up || key == KeyCode.Down || key == KeyCode.PageUp || key == KeyCode.PageDown;
                // Up, Down, PageUp and PageDown on a closed list use the same open, act, close
                // pattern as HandleScroll. IsPinned stops the nested call from recursing a second
                // time.
                if ( isNavigation && !IsPinned )
                {
                    OpenList();
                    IsPinned = true;
                    HandleKeyPress( key );
                    IsPinned = false;
                    CloseList( true, true );
                    return true;
                }
                return false;
            }

            // On an open list, the steps are 1 for arrows and 10 for page keys, with ±99999 for
            // Home and End.
            switch ( key )
            {
                case KeyCode.Up:
                    ScrollBy2( -1f );
                    return true;
                case KeyCode.Down:
                    ScrollBy2( 1f );
                    return true;
                case KeyCode.PageUp:
                    ScrollBy2( -10f );
                    return true;
                case KeyCode.PageDown:
                    ScrollBy2( 10f );
                    return true;
                case KeyCode.Home:
                    ScrollBy2( -99999f );
                    return true;
                case KeyCode.End:
                    ScrollBy2( 99999f );
                    return true;
                case KeyCode.Enter:
                    // Enter closes with true. Escape goes through Close, which closes with false
                    // and only does so when the list is captured.
                    CloseList( true, true );
                    return true;
                case KeyCode.Escape:
                    Close();
                    return true;
            }

            // Jump to the next entry starting with the typed character, wrapping around.
            int current = listState.AnchorIndex;
            int found = -1;
            // First searches from the entry after AnchorIndex up to ReleaseCount, then from 0 up
            // to AnchorIndex − 1. The current entry is never tested, so if only it matches,
            // nothing is found.
            for ( int i = current + 1; i < listState.ReleaseCount; i++ )
            {
                string text = GetItemText( i );
                // The first character is compared with the key's numeric value, so the match is
                // case sensitive. A key with value 65 matches "Apple" but not "apple". Entries
                // with no text are skipped.
                if ( StringUtil.HasText( text ) && text[ 0 ] == (char)(int)key )
                {
                    found = i;
                    break;
                }
            }
            if ( found < 0 )
            {
                for ( int i = 0; i < current; i++ )
                {
                    string text = GetItemText( i );
                    if ( StringUtil.HasText( text ) && text[ 0 ] == (char)(int)key )
                    {
                        found = i;
                        break;
                    }
                }
            }
            if ( found >= 0 )
            {
                // Letter jumps call MoveSelection with true, while pointer clicks in
                // HandleMouseClick pass false.
                MoveSelection( found, true );
                return true;
            }
            // False lets the caller handle keys that matched neither a command nor an entry.
            return false;
        }

        // Purpose: Gamepad navigation of the list.
        private bool HandleNavigation( WindowManager.GamepadInput input )
        {
            // A and the D-pad act on release but are consumed on both press and release.
            switch ( input.ButtonId )
            {
                case WindowManager.GamepadButton.A:
                    if ( !input.IsPressed )
                    {
                        // Enter opens a closed list or commits an open one, as HandleKeyPress
                        // defines.
                        HandleKeyPress( KeyCode.Enter );
                    }
                    return true;
                case WindowManager.GamepadButton.DPadDown:
                    if ( !input.IsPressed )
                    {
                        HandleKeyPress( KeyCode.Down );
                    }
                    return true;
                case WindowManager.GamepadButton.DPadUp:
                    if ( !input.IsPressed )
                    {
                        HandleKeyPress( KeyCode.Up );
                    }
                    return true;
                case WindowManager.GamepadButton.B:
                    // B returns false when the list is not captured, so the input can go on to
                    // other handlers.
                    return Close();
                case WindowManager.GamepadButton.LeftThumbLeft:
                case WindowManager.GamepadButton.LeftThumbRight:
                case WindowManager.GamepadButton.LeftThumbUp:
                case WindowManager.GamepadButton.LeftThumbDown:
                    // The left stick is only consumed while the list is open. It acts on press,
                    // and its left and right directions are consumed without an action.
                    if ( IsListOpen() )
                    {
                        if ( input.IsPressed )
                        {
                            if ( input.ButtonId == WindowManager.GamepadButton.LeftThumbUp )
                            {
                                HandleKeyPress( KeyCode.Up );
                            }
                            if ( input.ButtonId == WindowManager.GamepadButton.LeftThumbDown )
                            {
                                HandleKeyPress( KeyCode.Down );
                            }
                        }
                        return true;
                    }
                    // With the list closed, left stick input falls through and returns false.
                    break;
                case WindowManager.GamepadButton.RightThumbUp:
                case WindowManager.GamepadButton.RightThumbDown:
                case WindowManager.GamepadButton.LeftShoulder:
                case WindowManager.GamepadButton.RightShoulder:
                    // The right stick and shoulders act on press whether or not the list is open.
                    // On a closed list, HandleKeyPress steps the selection by opening and closing
                    // it.
                    if ( input.IsPressed )
                    {
                        if ( input.ButtonId == WindowManager.GamepadButton.RightThumbUp )
                        {
                            HandleKeyPress( KeyCode.Up );
                        }
                        if ( input.ButtonId == WindowManager.GamepadButton.RightThumbDown )
                        {
                            HandleKeyPress( KeyCode.Down );
                        }
                        if ( input.ButtonId == WindowManager.GamepadButton.LeftShoulder )
                        {
                            HandleKeyPress( KeyCode.Up );
                        }
                        if ( input.ButtonId == WindowManager.GamepadButton.RightShoulder )
                        {
                            HandleKeyPress( KeyCode.Down );
                        }
                    }
                    return true;
            }
            return false;
        }

        // Purpose: Analog stick navigation of the open list.
        private bool HandleAxisInput( float value )
        {
            // Stick input is ignored unless the list is open.
            if ( !IsListOpen() )
            {
                return false;
            }
            if ( value == 0f )
            {
                return false;
            }
            // Values between −0.5 and 0.5 return false. For example, −0.3 is not consumed, while
            // −0.7 is consumed and sends Up only when ThrottleRepeat allows a repeat.
            if ( value < -0.5f )
            {
                if ( ThrottleRepeat( true ) )
                {
                    HandleKeyPress( KeyCode.Up );
                }
                return true;
            }
            if ( value > 0.5f )
            {
                if ( ThrottleRepeat( true ) )
                {
                    HandleKeyPress( KeyCode.Down );
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns whether a captured list was closed. Escape and gamepad B use this result.
        /// </summary>
        private bool Close()
        {
            if ( !listState.IsCaptured )
            {
                return false;
            }
            CloseList( false, true );
            return true;
        }

        private void ClearState()
        {
        }

        /// <summary>
        /// Gives the control a new Pager. ConfigureLayout(−1) sets Padding to 1, which sizes rows
        /// by the plain default button height.
        /// </summary>
        private void Initialise2()
        {
            ClearTextures();
            Pager = new ControlState();
            ConfigureLayout( -1 );
            // Kind must be Scrollbar, or SelectEntry, SetIntValue and ApplyBoundValue do nothing.
            Kind = ButtonKind.Scrollbar;
            UpdateLayout();
        }

        public void RequestRefresh()
        {
            // Once IsReady is set, the next Set*Entries call starts the cursor at −1, and
            // SelectEntry lets the index stay at −1 instead of clamping it to 0.
            Pager.IsReady = true;
        }

        public void SetMultiSelectMode( bool enabled, bool toggleOnClick = false )
        {
            // IsScrollable turns on the per-entry flag array. IsWrapping makes plain clicks toggle
            // an entry in SelectEntry's desktop branch. RebuildSelection then allocates the flags.
            Pager.IsScrollable = enabled;
            Pager.IsWrapping = toggleOnClick;
            RebuildSelection();
        }

        // Purpose: Fills the list with texts.
        public void SetTextEntries( int count, int layout, LocalizedText[] texts, bool copy = true )
        {
            // count becomes the entry count whatever the array length is. If texts is shorter, the
            // missing entries read back as "" and log "Not enough texts".
            ClearTextures();
            if ( count < 0 )
            {
                Log2.LogStep( "invalid num entries:" + count.ToString() );
                return;
            }
            if ( texts == null )
            {
                Log2.LogStep( "Null texts" );
                return;
            }
            // The cursor starts at −1 (no selection) after RequestRefresh, and at 0 otherwise.
            Pager.Cursor = Pager.IsReady ? -1 : 0;
            Pager.Stride = count;
            ConfigureLayout( layout );
            // The other sources are cleared because GetEntryText checks Layout, then Theme, then
            // Segments, so a leftover callback would hide these texts.
            Pager.Layout = null;
            Pager.Theme = null;
            Pager.IsLocked = false;
            // With copy true, each text is copied through the LocalizedText constructor. With copy
            // false, the caller's array is stored and the loop below works on its own elements.
            if ( copy )
            {
                Pager.Segments = new LocalizedText[ texts.Length ];
                for ( int i = 0; i < Pager.Segments.Length; i++ )
                {
                    Pager.Segments[ i ] = new LocalizedText( texts[ i ] );
                }
            }
            else
            {
                Pager.Segments = texts;
            }
            foreach ( LocalizedText text in Pager.Segments )
            {
                // Each text gets TryApplySource and is then translated with the control's font
                // settings.
                TryApplySource( text );
                text.Translate( GetFontSettings(), true );
            }
            RebuildSelection();
            // Passes null where SetTokenEntries passes its token.
            SetLocalisedText( (string)null );
            // The list scrolls back to the top before the layout is recomputed.
            Pager.Left = 0f;
            UpdateLayout();
            // IsInitialised is only set on success. The early returns have already run
            // ClearTextures.
            IsInitialised = true;
        }

        // Purpose: Fills the list with plain strings.
        public void SetStringEntries( int count, int layout, string[] strings )
        {
            ClearTextures();
            if ( count < 0 )
            {
                Log2.LogStep( "invalid num entries:" + count.ToString() );
                return;
            }
            if ( strings == null )
            {
                Log2.LogStep( "Null strings" );
                return;
            }
            // Each string is wrapped in a new LocalizedText. copy is false because this array is
            // already a new one that nothing else holds.
            LocalizedText[] texts = new LocalizedText[ strings.Length ];
            for ( int i = 0; i < texts.Length; i++ )
            {
                texts[ i ] = new LocalizedText( strings[ i ] );
            }
            SetTextEntries( count, layout, texts, false );
        }

        // Purpose: Fills the list from a callback that gives the text of each entry.
        public void SetObjectEntries( int count, int layout, WindowManager.ControlCallbackTarget provider )
        {
            ClearTextures();
            if ( count < 0 )
            {
                Log2.LogStep( "invalid num entries: " + count.ToString() );
                return;
            }
            // The callback goes into Pager.Layout. A null provider leaves no source at all, so
            // every entry reads as "".
            Pager.Cursor = Pager.IsReady ? -1 : 0;
            Pager.Stride = count;
            ConfigureLayout( layout );
            Pager.Segments = null;
            Pager.Layout = provider;
            Pager.Theme = null;
            Pager.IsLocked = false;
            RebuildSelection();
            SetLocalisedText( (string)null );
            Pager.Left = 0f;
            UpdateLayout();
            IsInitialised = true;
        }

        // Purpose: Fills the list from a callback that gives the string of each entry.
        public void SetTextCallback( int count, int layout, WindowManager.DialogSelectHandler provider )
        {
            ClearTextures();
            if ( count < 0 )
            {
                Log2.LogStep( "invalid num entries: " + count.ToString() );
                return;
            }
            Pager.Cursor = Pager.IsReady ? -1 : 0;
            Pager.Stride = count;
            ConfigureLayout( layout );
            Pager.Segments = null;
            Pager.Layout = null;
            // The string callback goes into Pager.Theme, which GetEntryText checks second.
            Pager.Theme = provider;
            Pager.IsLocked = false;
            RebuildSelection();
            SetLocalisedText( (string)null );
            Pager.Left = 0f;
            UpdateLayout();
            IsInitialised = true;
        }

        // Purpose: Fills the list from the sub texts of a localisation token.
        public void SetTokenEntries( int count, int layout, string token )
        {
            ClearTextures();
            // Unlike the other fill methods, a count of zero is rejected here as well.
            if ( count <= 0 )
            {
                Log2.LogStep( "invalid num entries: " + count.ToString() );
                return;
            }
            if ( StringUtil.IsNullOrEmpty( token ) )
            {
                Log2.LogStep( "Null token" );
                return;
            }
            Pager.Cursor = Pager.IsReady ? -1 : 0;
            Pager.Stride = count;
            ConfigureLayout( layout );
            Pager.Segments = null;
            Pager.Layout = null;
            Pager.Theme = null;
            // IsLocked makes entries come from Localization.FindSubTextByIndex(ListId, index).
            Pager.IsLocked = true;
            RebuildSelection();
            SetLocalisedText( token );
            Pager.Left = 0f;
            UpdateLayout();
            IsInitialised = true;
        }

        public void SetSelectionHandler( RenderHandler handler, object tag = null )
        {
            Pager.Painter = handler;
            Pager.Tag = tag;
        }

        public int GetEntryCount()
        {
            // Stride holds the count passed to the fill methods, not the length of any text array.
            return Pager.Stride;
        }

        private void RebuildSelection()
        {
            ClearTextures();
            // If multi-select is off or the list is empty, any earlier flag array is left as it
            // is.
            if ( !Pager.IsScrollable || Pager.Stride <= 0 )
            {
                return;
            }
            // The array has one slot more than the entry count. SelectEntry's guard accepts an
            // index up to Stride.
            Pager.Flags = new bool[ Pager.Stride + 1 ];
            ClearMultiSelection();
        }

        // Purpose: Selects an entry, updates multi-selection, scrolling and bound values.
        // Passed: index, notify (0 = don't raise a request), source (2 = touch/keyboard extension)
        public void SelectEntry( int index, sbyte notify, sbyte source )
        {
            // Only Scrollbar-kind controls select. Other kinds log and return.
            if ( Kind != ButtonKind.Scrollbar )
            {
                Log2.LogStep( "Button is not a panel" );
                return;
            }
            // An empty list returns with Cursor, flags and binding unchanged.
            if ( Pager.Stride <= 0 )
            {
                return;
            }
            // After RequestRefresh the index is clamped to −1..Stride−1; otherwise it is clamped
            // to 0..Stride−1. With Stride 5 and IsReady set, −3 becomes −1 and 7 becomes 4;
            // without IsReady, −3 becomes 0.
            if ( Pager.IsReady )
            {
                if ( index <= -1 )
                {
                    index = -1;
                }
                else if ( index >= Pager.Stride )
                {
                    index = Pager.Stride - 1;
                }
            }
            else
            {
                if ( index >= Pager.Stride )
                {
                    index = Pager.Stride - 1;
                }
                if ( index < 0 )
                {
                    index = 0;
                }
            }
            Pager.Cursor = index;

            if ( Pager.IsScrollable && Pager.Flags != null && index >= 0 && index <= Pager.Stride )
            {
                bool toggle;
                bool range;
                // On touch devices every selection toggles. With source 2, there is no toggle, and
                // Shift is read straight from the XNA keyboard to make a range. Otherwise a plain
                // click toggles when IsWrapping is set or Control is held, and Shift makes a
                // range.
                if ( DeviceDetector.IsHybridPhoneOrTablet() )
                {
                    toggle = true;
                    range = false;
                }
                else if ( source == 2 )
                {
                    toggle = false;
                    KeyboardState keyboard = Keyboard.GetState();
                    range = keyboard.IsKeyDown( Keys.LeftShift ) || keyboard.IsKeyDown( Keys.RightShift );
                }
                else
                {
                    toggle = Pager.IsWrapping || Display.IsControlHeld();
                    range = Display.IsShiftHeld();
                }

                // Toggling flips only this entry and keeps the others.
                if ( toggle )
                {
                    Pager.Flags[ index ] = !Pager.Flags[ index ];
                }
                else if ( range )
                {
                    // A range runs from the previous index in Pager.Length to the new one. For
                    // example, Length 2 and index 5 set flags 2 to 5. An index equal to Length
                    // changes nothing.
                    if ( index != Pager.Length )
                    {
                        // Source 2 adds the range to the existing flags; other sources clear them
                        // first.
                        if ( source != 2 )
                        {
                            for ( int i = 0; i < Pager.Stride; i++ )
                            {
                                Pager.Flags[ i ] = false;
                            }
                        }
                        // If the anchor is outside 0..Stride, for example −1 after no selection,
                        // no range is set; with sources other than 2, the flags have already been
                        // cleared.
                        if ( Pager.Length >= 0 && Pager.Length <= Pager.Stride )
                        {
                            int from = Math.Min( index, Pager.Length );
                            int to = Math.Max( index, Pager.Length );
                            for ( int i = from; i <= to; i++ )
                            {
                                Pager.Flags[ i ] = true;
                            }
                        }
                    }
                }
                else
                {
                    // A plain selection leaves only this entry flagged.
                    for ( int i = 0; i < Pager.Stride; i++ )
                    {
                        Pager.Flags[ i ] = false;
                    }
                    Pager.Flags[ index ] = true;
                }
            }
            // The index becomes the anchor for the next range selection, even when multi-select is
            // off.
            Pager.Length = index;

            // Keep the selection in view.
            if ( index >= Pager.Left + Pager.Offset )
            {
                // Scrolls down just enough to make the index the last visible row. For example,
                // Left 0, Offset 5 and index 7 give Left 3, showing rows 3 to 7.
                Pager.Left = index - Pager.Offset + 1;
            }
            if ( index < Pager.Left )
            {
                // Scrolling up puts the index on the top row; an index of −1 ends up at 0.
                Pager.Left = index;
                if ( Pager.Left < 0f )
                {
                    Pager.Left = 0f;
                }
            }
            // ClampScroll keeps Left within 0..Stride−Offset after either adjustment.
            ClampScroll();
            UpdateLayout();

            // Write the selection into the bound value.
            if ( Binding.Alignment == BindingKind.Third )
            {
                if ( Binding.IntValue != null )
                {
                    Binding.IntValue.SetValue( index );
                }
            }
            else if ( Binding.Alignment == BindingKind.Fourth )
            {
                if ( Binding.ShortValue != null )
                {
                    Binding.ShortValue.SetValue( (short)index );
                }
            }
            else if ( Binding.Alignment == BindingKind.FourthAlt )
            {
                if ( Binding.UShortValue != null )
                {
                    // The casts keep only the low bits, so an index of −1 is written as 65535 here
                    // and as 255 in the byte case.
                    Binding.UShortValue.SetValue( (ushort)index );
                }
            }
            else if ( Binding.Alignment == BindingKind.Second )
            {
                if ( Binding.SByteValue != null )
                {
                    Binding.SByteValue.SetValue( (sbyte)index );
                }
            }
            else if ( Binding.Alignment == BindingKind.SecondAlt && Binding.ByteValue != null )
            {
                Binding.ByteValue.SetValue( (byte)index );
            }

            // Exactly one of two things happens. A non-zero notify with a source builds a request
            // whose Depth is notify − 1 (so 1 becomes 0) and whose Flags carry the source.
            // Otherwise NotifyChanged runs.
            if ( notify != 0 && HasSource( false ) )
            {
                ButtonSnapshot snapshot = CreateRequest();
                snapshot.Depth = notify - 1;
                snapshot.Cursor = Pager.Cursor;
                snapshot.Flags = source;
                Activate( snapshot );
                return;
            }
            NotifyChanged();
        }

        internal int GetSelectedIndex3()
        {
            // This can be −1 when RequestRefresh allowed no selection.
            return Pager.Cursor;
        }

        public void ClearMultiSelection()
        {
            if ( !Pager.IsScrollable || Pager.Flags == null )
            {
                return;
            }
            // Only entries 0..Stride−1 are cleared; the extra last slot is left as it is.
            for ( int i = 0; i < Pager.Stride; i++ )
            {
                Pager.Flags[ i ] = false;
            }
        }

        public void SetEntrySelected( int index, bool selected )
        {
            if ( !Pager.IsScrollable || Pager.Flags == null )
            {
                return;
            }
            // Out-of-range indices are ignored without logging.
            if ( index < 0 || index >= Pager.Stride )
            {
                return;
            }
            Pager.Flags[ index ] = selected;
        }

        public bool IsEntrySelected( int index )
        {
            if ( !Pager.IsScrollable || Pager.Flags == null )
            {
                return false;
            }
            if ( index < 0 || index >= Pager.Stride )
            {
                return false;
            }
            return Pager.Flags[ index ];
        }

        public int CountSelected()
        {
            if ( !Pager.IsScrollable || Pager.Flags == null )
            {
                return 0;
            }
            int count = 0;
            for ( int i = 0; i < Pager.Stride; i++ )
            {
                if ( Pager.Flags[ i ] )
                {
                    count++;
                }
            }
            return count;
        }

        // Purpose: Gets the entry index of the n-th selected entry, or -1.
        public int GetSelectedAt( int position )
        {
            if ( !Pager.IsScrollable || Pager.Flags == null )
            {
                return -1;
            }
            // position counts from zero. With flags F, T, F, T, position 1 returns 3 and position
            // 2 returns −1.
            int found = 0;
            for ( int i = 0; i < Pager.Stride; i++ )
            {
                if ( Pager.Flags[ i ] )
                {
                    if ( found == position )
                    {
                        return i;
                    }
                    found++;
                }
            }
            return -1;
        }

        public int[] GetSelectedIndices()
        {
            // In single-select mode the result holds just the cursor, or is null when the cursor
            // is out of range, such as −1.
            if ( !Pager.IsScrollable )
            {
                if ( Pager.Cursor >= 0 && Pager.Cursor < Pager.Stride )
                {
                    return new int[] { Pager.Cursor };
                }
                return null;
            }
            int count = CountSelected();
            // The array holds the flagged indices in ascending order, or is empty when none is
            // flagged.
            int[] result = new int[ count ];
            for ( int i = 0; i < count; i++ )
            {
                result[ i ] = GetSelectedAt( i );
            }
            return result;
        }

        public void SetScrollOffset( float offset )
        {
            if ( Pager.Stride <= 0 )
            {
                return;
            }
            // Clamps to Stride − Offset and then to 0. With Stride 20 and Offset 5, 18 becomes 15.
            // When the rows exceed the entries, the upper bound is negative and the result is 0.
            if ( offset > Pager.Stride - Pager.Offset )
            {
                offset = Pager.Stride - Pager.Offset;
            }
            if ( offset < 0f )
            {
                offset = 0f;
            }
            Pager.Left = offset;
            ClampScroll();
            UpdateLayout();
        }

        private void ClampScroll()
        {
            // Same bounds as SetScrollOffset, worked out in integers.
            int maxOffset = Pager.Stride - Pager.Offset;
            if ( maxOffset < 0 )
            {
                maxOffset = 0;
            }
            if ( Pager.Left > maxOffset )
            {
                Pager.Left = maxOffset;
            }
            if ( Pager.Left < 0f )
            {
                Pager.Left = 0f;
            }
        }

        public float GetScrollOffset()
        {
            return Pager.Left;
        }

        // Purpose: Gets the first visible entry and the end of the visible entries.
        public bool GetVisibleRange( out int first, out int end )
        {
            first = -1;
            end = -1;
            // With no rows configured (Offset 0 or less) there is no range, and both outputs stay
            // −1.
            if ( Pager.Offset <= 0 )
            {
                return false;
            }
            // first is Left truncated; end is exclusive and capped at Stride. For example, Left
            // 3.6, Offset 5 and Stride 7 give first 3 and end 7 instead of 8.
            int start = (int)Pager.Left;
            int stop = (int)Pager.Left + Pager.Offset;
            if ( stop < 0 )
            {
                stop = 0;
            }
            if ( stop > Pager.Stride )
            {
                stop = Pager.Stride;
            }
            if ( start < 0 )
            {
                start = 0;
            }
            if ( start > Pager.Stride )
            {
                start = Pager.Stride;
            }
            first = start;
            end = stop;
            return true;
        }

        public int GetVisibleCount()
        {
            int first, end;
            if ( !GetVisibleRange( out first, out end ) )
            {
                return 0;
            }
            return end - first;
        }

        public int GetMiddleVisible()
        {
            int first, end;
            if ( !GetVisibleRange( out first, out end ) )
            {
                return 0;
            }
            // With first 3 and end 7, the middle is 3 + 4 / 2 = 5. Returns 0 when there is no
            // range.
            int middle = first + ( end - first ) / 2;
            if ( middle < 0 )
            {
                middle = 0;
            }
            return middle;
        }

        public int GetVisibleIndexAt( int slot )
        {
            int first, end;
            if ( !GetVisibleRange( out first, out end ) )
            {
                return -1;
            }
            // slot is not checked, so the result can lie past the last visible entry.
            return first + slot;
        }

        public Dimension? GetEntryBounds( int index )
        {
            int first, end;
            if ( !GetVisibleRange( out first, out end ) )
            {
                return null;
            }
            // index may equal end, one past the last visible entry, and still get bounds from
            // CalculateEntryBounds.
            if ( index < first || index > end )
            {
                return null;
            }
            return CalculateEntryBounds( index - first );
        }

        // Purpose: Gets the screen area of a visible slot, taking the partial scroll into account.
        public Dimension? CalculateEntryBounds( int slot )
        {
            int first, end;
            if ( !GetVisibleRange( out first, out end ) )
            {
                return null;
            }
            // Row width comes from UpdateLayout: the full control width, or that width minus the
            // scroll bar when the bar is shown.
            float width = Pager.Bounds.Left;
            // The fractional part of the scroll shifts every row up. For example, Left 3.5 and
            // first 3 give a fraction of 0.5.
            float fraction = Pager.Left - first;
            int index = first + slot;
            // A negative slot, or one beyond end − first, yields null.
            if ( index < first || index > end )
            {
                return null;
            }
            // Continuing the example with row height Pager.Top 20 and Bounds.Y 100: slot 0 lands
            // at (0 − 0.5) × 20 + 100 = 90, and slot 2 at 130.
            float y = ( index - first - fraction ) * Pager.Top + Bounds.Y;
            return new Dimension( Bounds.X, y, width, Pager.Top );
        }

        public float GetItemHeight()
        {
            // Returns a bottom edge, not a height. It is the control's bottom when the scroll bar
            // is shown or no rows are visible; otherwise it is the bottom of the last visible row.
            if ( Pager.IsOpen )
            {
                return Bounds.Bottom;
            }
            int visible = GetVisibleCount();
            if ( visible <= 0 )
            {
                return Bounds.Bottom;
            }
            Dimension? last = CalculateEntryBounds( visible - 1 );
            if ( !last.HasValue )
            {
                return Bounds.Bottom;
            }
            return last.Value.Bottom;
        }

        private int GetVisibleSlots()
        {
            return Pager.Offset;
        }

        private string GetSelectedText2()
        {
            if ( Pager.Cursor < 0 || Pager.Cursor >= Pager.Stride )
            {
                return "";
            }
            // Source order is the object callback, then the string callback, then the stored
            // texts, then the token sub texts. The fill methods set only one of them at a time.
            if ( Pager.Layout != null )
            {
                return TextExtensions.Text( Pager.Layout( Pager.Cursor, this ) );
            }
            if ( Pager.Theme != null )
            {
                // The string callback's result is returned as is; the other sources go through
                // TextExtensions.Text.
                return Pager.Theme( Pager.Cursor, this );
            }
            if ( Pager.Segments != null )
            {
                if ( Pager.Cursor >= Pager.Segments.Length )
                {
                    Log2.LogStep( "Not enough texts." );
                    return "";
                }
                return TextExtensions.Text( Pager.Segments[ Pager.Cursor ] );
            }
            if ( Pager.IsLocked )
            {
                return TextExtensions.Text( Localization.FindSubTextByIndex( ListId, Pager.Cursor ) );
            }
            return "";
        }

        public string GetEntryText( int index )
        {
            // Shares GetSelectedText2's source order, but uses any in-range index instead of the
            // cursor.
            if ( index < 0 || index >= Pager.Stride )
            {
                return "";
            }
            if ( Pager.Layout != null )
            {
                return TextExtensions.Text( Pager.Layout( index, this ) );
            }
            if ( Pager.Theme != null )
            {
                return Pager.Theme( index, this );
            }
            if ( Pager.Segments != null )
            {
                if ( index >= Pager.Segments.Length )
                {
                    Log2.LogStep( "Not enough texts." );
                    return "";
                }
                return TextExtensions.Text( Pager.Segments[ index ] );
            }
            if ( Pager.IsLocked )
            {
                return TextExtensions.Text( Localization.FindSubTextByIndex( ListId, index ) );
            }
            return "";
        }

        public int? FindEntry( string text, bool logMissing = false )
        {
            // Null or empty search text logs and returns null.
            if ( !StringUtil.HasText( text ) )
            {
                Log2.LogStep( "No string." );
                return null;
            }
            // A linear scan through GetEntryText, so callback sources are called once per entry.
            // The lowest matching index wins.
            for ( int i = 0; i < Pager.Stride; i++ )
            {
                if ( StringUtil.IsEqualTo( GetEntryText( i ), text ) )
                {
                    return i;
                }
            }
            if ( logMissing )
            {
                Log2.LogStep( "String not found: " + text );
            }
            return null;
        }

        public bool SelectByText2( string text, bool logMissing = false )
        {
            int? index = FindEntry( text, logMissing );
            if ( !index.HasValue )
            {
                return false;
            }
            // Selects with notify 1, so a request with Depth 0 is raised when a source exists.
            SelectEntry( index.Value, 1, 0 );
            return true;
        }

        public void SetWrap( bool wrap )
        {
            Pager.AutoSize = wrap;
        }

        public void CenterOnSelection()
        {
            int selected = Pager.Cursor;
            // With no selection, the list centres on entry 0.
            if ( Pager.Cursor < 0 )
            {
                selected = 0;
            }
            // Integer division puts the selection mid-view. For example, Cursor 10 and Offset 5
            // give Left 8, showing rows 8 to 12. ClampScroll fixes negative results near the top.
            Pager.Left = selected - Pager.Offset / 2;
            ClampScroll();
            UpdateLayout();
        }

        // Purpose: Scrolls so that the given entry (or the selected one) is in view.
        public void EnsureVisible( int? index = null )
        {
            int first, end;
            if ( !GetVisibleRange( out first, out end ) )
            {
                return;
            }
            // With no argument, the current selection is used. A negative target, such as no
            // selection, does nothing.
            int target = index.HasValue ? index.Value : GetSelectedIndex3();
            if ( target < 0 )
            {
                return;
            }
            if ( target < first )
            {
                // Scrolls up by the exact shortfall. With first 5 and target 2, Left drops by 3.
                SetScrollOffset( Pager.Left - ( first - target ) );
            }
            if ( target >= end )
            {
                // With end 10 and target 12, Left rises by 3, so target becomes the last visible
                // row. SetScrollOffset clamps the result.
                SetScrollOffset( Pager.Left + ( target - end + 1 ) );
            }
        }

        public virtual void Reset()
        {
            ClearTextures();
            // Resets the cursor to 0 even after RequestRefresh. It leaves IsLocked, the flags, the
            // colours and the row count alone.
            Pager.Cursor = 0;
            Pager.Length = 0;
            Pager.Stride = 0;
            Pager.Layout = null;
            Pager.Theme = null;
            Pager.Segments = null;
            Pager.Left = 0f;
            Pager.Max = 0f;
            UpdateLayout();
        }

        public void SetEntryColour( int index, ColourRGBA? colour )
        {
            if ( index < 0 || index >= Pager.Stride )
            {
                Log2.LogStep( "Invalid entry num: " + index.ToString() );
                return;
            }
            // The colour list is rebuilt, filled with BaseColour, whenever its length differs from
            // the entry count. This drops earlier per-entry colours after the count changes.
            if ( Pager.Colours == null || Pager.Stride != Pager.Colours.Count )
            {
                Pager.Colours = new List<ColourRGBA>();
                for ( int i = 0; i < Pager.Stride; i++ )
                {
                    Pager.Colours.Add( BaseColour );
                }
            }
            // A null colour only makes sure the list exists and leaves this entry's colour as it
            // was.
            if ( colour.HasValue )
            {
                ColourRGBA value = colour.Value;
                Pager.Colours[ index ] = new ColourRGBA( in value );
            }
        }

        public void SetIndent( int indent )
        {
            Pager.Index = indent;
        }

        // Purpose: Selects the entry matching a numeric value without running the update handler.
        public void SetEntryValue<T>( T value, ButtonCallback callback )
        {
            // The update handler is cleared while the value is applied, and afterwards callback is
            // installed. Any handler set before this call is not put back.
            SetUpdateHandler( null );
            // notify 0 means no request is raised; SelectEntry still ends with NotifyChanged.
            ApplyValue2( value, 0 );
            SetUpdateHandler( callback );
        }

        private void ApplyValue2<T>( T value, sbyte notify )
        {
            // Only Byte, SByte, Int16, UInt16 and Int32 are accepted. Each is unboxed to its exact
            // type and widened to int. For example, a short 3 selects entry 3, while a long only
            // logs "Unsupported type".
            switch ( Type.GetTypeCode( value.GetType() ) )
            {
                case TypeCode.Byte:
                    SelectEntry( (byte)(object)value, notify, 0 );
                    return;
                case TypeCode.SByte:
                    SelectEntry( (sbyte)(object)value, notify, 0 );
                    return;
                case TypeCode.Int16:
                    SelectEntry( (short)(object)value, notify, 0 );
                    return;
                case TypeCode.UInt16:
                    SelectEntry( (ushort)(object)value, notify, 0 );
                    return;
                case TypeCode.Int32:
                    SelectEntry( (int)(object)value, notify, 0 );
                    return;
                default:
                    Log2.LogStep( "Unsupported type:" + value.GetType()?.ToString() );
                    return;
            }
        }

        public void SetIntValue( IntHolder holder, sbyte notify )
        {
            if ( Kind != ButtonKind.Scrollbar )
            {
                return;
            }
            // Selection only happens after BindInt accepts the holder, using the holder's current
            // value.
            if ( !BindInt( holder, 1 ) )
            {
                return;
            }
            SelectEntry( holder.GetValue(), notify, 0 );
        }

        private void SetShortValue( ShortHolder holder, sbyte notify )
        {
            if ( Kind != ButtonKind.Scrollbar )
            {
                return;
            }
            if ( !BindShort( holder, (short)1 ) )
            {
                return;
            }
            SelectEntry( holder.GetValue(), notify, 0 );
        }

        private void SetSByteValue( SByteHolder holder, sbyte notify )
        {
            if ( Kind != ButtonKind.Scrollbar )
            {
                return;
            }
            if ( !BindSByte( holder ) )
            {
                return;
            }
            SelectEntry( holder.GetValue(), notify, 0 );
        }

        // Purpose: Selects the entry given by the bound value.
        private void ApplyBoundValue( sbyte notify )
        {
            if ( Kind != ButtonKind.Scrollbar )
            {
                return;
            }
            // The holder for the active binding kind must be non-null, because it is read without
            // a check. Other binding kinds do nothing.
            switch ( Binding.Alignment )
            {
                case BindingKind.Third:
                    SelectEntry( Binding.IntValue.GetValue(), notify, 0 );
                    return;
                case BindingKind.Fourth:
                    SelectEntry( Binding.ShortValue.GetValue(), notify, 0 );
                    return;
                case BindingKind.FourthAlt:
                    SelectEntry( Binding.UShortValue.GetValue(), notify, 0 );
                    return;
                case BindingKind.Second:
                    SelectEntry( Binding.SByteValue.GetValue(), notify, 0 );
                    return;
                case BindingKind.SecondAlt:
                    SelectEntry( Binding.ByteValue.GetValue(), notify, 0 );
                    return;
            }
        }

        private void RefreshLayout2()
        {
            // −99 recounts the rows using the stored Padding mode, then clamps the scroll to the
            // new row count.
            ConfigureLayout( -99 );
            ClampScroll();
        }

        // Purpose: Works out how many entries fit into the control.
        // Passed: layout (> 0: fixed number of rows, -99: recalculate, otherwise: negated row size mode)
        private void ConfigureLayout( int layout )
        {
            // Metrics are fetched before any branch, but only the row-size branches use them.
            WindowManager.DialogListItem metrics = GetMetrics();
            // A fixed row count (Padding 0 with rows set) is kept on recalculation; only the row
            // height is refreshed.
            if ( layout == -99 && Pager.Padding == 0 && Pager.Offset > 0 )
            {
                UpdateLayout();
                return;
            }
            // A positive layout fixes the row count and marks the fixed mode with Padding 0.
            if ( layout > 0 )
            {
                Pager.Padding = 0;
                Pager.Offset = layout;
                UpdateLayout();
                return;
            }
            // Without a default button height, the row count stays unchanged and UpdateLayout is
            // skipped.
            if ( metrics.DefaultButtonHeight <= 0f )
            {
                Log2.LogStep( "No default button height" );
                return;
            }
            // −99 keeps the earlier mode. Any other value of 0 or less is stored negated, so 0
            // also gives Padding 0.
            if ( layout != -99 )
            {
                Pager.Padding = -layout;
            }

            float rowHeight;
            // Padding 2 makes rows 0.66 × the default height, and Padding 3 makes them default ÷
            // 0.66. With a default height of 30 and Bounds.H 200, the rows come out as 10, 4 and 6
            // respectively (19.8, 45.45 and 30 pixels each).
            if ( Pager.Padding == 2 )
            {
                rowHeight = metrics.DefaultButtonHeight * 0.66f;
            }
            else if ( Pager.Padding == 3 )
            {
                rowHeight = metrics.DefaultButtonHeight / 0.66f;
            }
            else
            {
                rowHeight = metrics.DefaultButtonHeight;
            }

            if ( Controller != null && Controller.UseScaling )
            {
                // With scaling, the height is first divided by the display scale. For example, 200
                // at scale 2 with 30-pixel rows gives 3 rows.
                Pager.Offset = (int)( Bounds.H / Display.Metrics.Scale / rowHeight );
            }
            else
            {
                Pager.Offset = (int)( Bounds.H / rowHeight );
            }
            UpdateLayout();
        }

        // Purpose: Computes the row height and the scroll bar areas.
        // Returns: true if a scroll bar is needed.
        private bool UpdateLayout()
        {
            WindowManager.DialogListItem metrics = GetMetrics();
            // Rows are stretched to fill the control: Top is Bounds.H divided by the row count,
            // for example 200 / 6 ≈ 33.3, not the row height used when counting.
            if ( Pager.Offset <= 0 )
            {
                Pager.Top = Bounds.H;
            }
            else
            {
                Pager.Top = Bounds.H / Pager.Offset;
            }
            // If every entry fits, or the list is empty, there is no scroll bar, rows take the
            // full width, and IsOpen is false.
            if ( Pager.Offset >= Pager.Stride || Pager.Stride <= 0 )
            {
                Pager.Bounds.Left = Bounds.W;
                Pager.IsOpen = false;
                return false;
            }
            // The bar takes the rightmost ScrollBarWidth across the full height, and rows lose
            // that width. The thumb is centred horizontally in the bar.
            Pager.Bounds.Left = Bounds.W - metrics.ScrollBarWidth;
            Pager.Bounds.LeftOffset = Bounds.X + Bounds.W - metrics.ScrollBarWidth;
            Pager.Bounds.TopOffset = Bounds.X + Bounds.W;
            Pager.Bounds.Right = metrics.ScrollBarWidth;
            Pager.Bounds.RightOffset = Bounds.Y;
            Pager.Bounds.Top = Bounds.H;
            Pager.Bounds.Bottom = Bounds.Y + Bounds.H;
            float barCentre = Pager.Bounds.LeftOffset + Pager.Bounds.Right / 2f;
            Pager.Bounds.BottomOffset = barCentre - metrics.ScrollThumbWidth / 2f;
            Pager.Bounds.Width = metrics.ScrollThumbWidth;
            // The track runs from Bounds.Y + margin to the bottom − margin. With Y 0, H 200 and
            // margin 10, that is 10 to 190, a length of 180.
            Pager.Bounds.MinWidthOffset = Pager.Bounds.RightOffset + metrics.ScrollBarMargin;
            Pager.Bounds.MaxWidth = Pager.Bounds.Bottom - metrics.ScrollBarMargin;
            Pager.Bounds.MaxWidthOffset = Pager.Bounds.MaxWidth - Pager.Bounds.MinWidthOffset;
            // Thumb length is proportional to the visible share: 180 × 6 / 30 = 36 for 6 rows out
            // of 30.
            Pager.Bounds.MinWidth = Pager.Bounds.MaxWidthOffset * Pager.Offset / Pager.Stride;
            Pager.Bounds.HeightOffset = Pager.Bounds.MinWidth;

            // Enforce a minimum thumb size and remember how much was added.
            float extra = 0f;
            // With a 40-pixel minimum, the 36 becomes 40 and extra records the 4.
            if ( Pager.Bounds.HeightOffset < metrics.MinThumbHeight )
            {
                extra = metrics.MinThumbHeight - Pager.Bounds.HeightOffset;
                Pager.Bounds.HeightOffset = metrics.MinThumbHeight;
            }
            float offset = Pager.Left;
            if ( offset < 0f )
            {
                offset = 0f;
            }
            if ( offset > Pager.Stride - Pager.Offset )
            {
                offset = Pager.Stride - Pager.Offset;
            }
            // The thumb start is the track start plus (length − extra) × offset / Stride. In the
            // example, offset 12 gives 10 + 176 × 12 / 30 = 80.4, and the thumb ends at 120.4.
            Pager.Bounds.WidthOffset = Pager.Bounds.MinWidthOffset + ( Pager.Bounds.MaxWidthOffset - extra ) * offset / Pager.Stride;
            Pager.Bounds.Height = Pager.Bounds.WidthOffset + Pager.Bounds.HeightOffset;
            Pager.IsOpen = true;
            return true;
        }

        private float GetScrollThumbPosition()
        {
            float offset = Pager.Left;
            if ( offset < 0f )
            {
                offset = 0f;
            }
            if ( offset > Pager.Stride - Pager.Offset )
            {
                offset = Pager.Stride - Pager.Offset;
            }
            // Uses the free track (length − thumb) divided over Stride − Offset + 1 steps. With
            // track 180, thumb 40, Stride 30 and Offset 6 there are 25 steps, so offset 12 gives
            // 10 + 12 × 140 / 25 = 77.2.
            double position = offset;
            position *= Pager.Bounds.MaxWidthOffset - Pager.Bounds.HeightOffset;
            double steps = Pager.Stride - Pager.Offset + 1;
            // A zero or negative step count returns 0 before dividing.
            if ( steps <= 0d )
            {
                return 0f;
            }
            position /= steps;
            position += Pager.Bounds.MinWidthOffset;
            return (float)position;
        }

        // Purpose: Converts a scroll bar position into a scroll offset.
        private float GetIndexAtPosition( float position )
        {
            int steps = Pager.Stride - Pager.Offset + 1;
            // The position is measured from the thumb's centre at the track start, then scaled by
            // steps over the free track. In the example, position 110 gives (110 − 20 − 10) × 25 /
            // 140 ≈ 14.3.
            double value = position - Pager.Bounds.HeightOffset / 2f - Pager.Bounds.MinWidthOffset;
            value *= steps;
            double track = Pager.Bounds.MaxWidthOffset - Pager.Bounds.HeightOffset;
            // If the thumb fills the whole track, the offset is 0, and the division is skipped.
            if ( track == 0d )
            {
                return 0f;
            }
            value /= track;
            float result = (float)value;
            // The result is kept between 0 and steps − 1, which is 24 in the example.
            if ( result > steps - 1 )
            {
                result = steps - 1;
            }
            if ( result < 0f )
            {
                result = 0f;
            }
            return result;
        }
            /// <summary>
            /// These one-line members forward unchanged to the methods above. The overloads that
            /// share one name differ only in their parameters.
            /// </summary>
            private void SetSelectedIndex( int index, sbyte notify, sbyte source ) => SelectEntry( index, notify, source );
        public void Select( int index, sbyte notify, sbyte source ) => SelectEntry( index, notify, source );
        public void A( int index, sbyte notify, sbyte source ) => SelectEntry( index, notify, source );
        private void UpdateScrollBar() => UpdateLayout();
        private float PositionToScroll( float position ) => GetIndexAtPosition( position );
        private float GetThumbOffset() => GetScrollThumbPosition();
        public void ScrollTo( float offset ) => SetScrollOffset( offset );
        private void EnsureSelectionVisible() => EnsureVisible();
        private void ScrollToSelection() => CenterOnSelection();
        private string GetItemName( int index ) => GetEntryText( index );
        private Dimension? GetItemRect( int index ) => GetEntryBounds( index );
        public Dimension? GetItemBounds( int index ) => GetEntryBounds( index );
        public int GetSelectedCount() => CountSelected();
        public int GetSelectedIndex( int position ) => GetSelectedAt( position );
        /// <summary>
        /// Turns on multi-select with toggleOnClick false, so plain clicks replace the selection.
        /// </summary>
        public void EnableMultiSelect() => SetMultiSelectMode( true );
        public void SetScrollable( bool enabled, bool toggleOnClick ) => SetMultiSelectMode( enabled, toggleOnClick );
        public void SetItems( int count, int layout, string[] strings ) => SetStringEntries( count, layout, strings );
        public void A( int count, int layout, string[] strings ) => SetStringEntries( count, layout, strings );
        public void A( int count, int layout, WindowManager.DialogSelectHandler provider ) => SetTextCallback( count, layout, provider );
        public void SetLineProvider( int count, int layout, WindowManager.DialogSelectHandler provider ) => SetTextCallback( count, layout, provider );
        public void A( int index, ColourRGBA? colour ) => SetEntryColour( index, colour );
        public void A( RenderHandler handler, object tag ) => SetSelectionHandler( handler, tag );
        public void BindSelection<T>( T value, ButtonCallback callback ) => SetEntryValue( value, callback );
        public void ResetList() => Reset();
        public void ClearItems() => Reset();

        /// <summary>
        /// Input entry points that forward straight to the list handlers above.
        /// </summary>
        private void HandleListButton( sbyte button, bool pressed ) => HandleActivation( button, pressed );
        private bool ScrollList( float amount ) => HandleScroll( amount );
        private bool ScrollListAxis( float value ) => HandleAxisInput( value );
        private bool HandleListKey( KeyCode key ) => HandleKeyPress( key );
        private bool HandleListInput( WindowManager.GamepadInput input ) => HandleNavigation( input );
        public void SetRenderHandler( RenderHandler handler, object tag ) => SetSelectionHandler( handler, tag );
        public void a<T>( T value, ButtonCallback callback ) => SetEntryValue( value, callback );
        public int bx() => GetEntryCount();
        // Purpose: The row to highlight when nothing is selected: the first one in view.
        private int GetDefaultIndex()
        {
            int first, end;
            if ( !GetVisibleRange( out first, out end ) )
            {
                // With no rows configured, row 0 is used.
                return 0;
            }
            return first;
        }

        public void CE() => CenterOnSelection();
        public void a( int? index ) => EnsureVisible( index );
        /// <summary>
        /// Recounts the rows through RefreshLayout2, keeping the current row-size mode.
        /// </summary>
        public void Rebuild() => RefreshLayout2();
    }
}
