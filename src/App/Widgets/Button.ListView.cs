/*
 * Draws a scrollable list view with a row background per item, item text, a scroll bar and an
 * optional attached picture, and turns pointer, key and gamepad input into scroll and selection
 * changes. Pager.Left is a fractional scroll position in rows, Pager.Offset is the rows per page,
 * Pager.Stride bounds item indices and Pager.Cursor is the selection; handlers change these and
 * raise Scrolled or SelectionChanged. On hybrid phone or tablet devices Alignment2 is a drag
 * state: OnPointerButton arms it, HandleDrag moves it through 2, 3 and 4, EndDrag turns the
 * release into velocity in Pager.Max, and UpdateMomentum applies that velocity and springs
 * overscroll back. While the host captures this control, Host.HighlightIndex tracks a highlight
 * separate from the selection. Picture setters fill Picture and call UpdatePictureBounds, whose
 * MaxSize DrawPicture then uses.
 */
using System;
using Engine;
using App.Core;
using Utilities;
using VerticalAlign = Utilities.TextRenderer.VerticalAlign;

// ReSharper disable StringLiteralTypo
// ReSharper disable HeuristicUnreachableCode
#pragma warning disable CS0162
#pragma warning disable CS1690

namespace App.Widgets;
public partial class Button {
	/// <summary>
	/// Draws the control background in compact mode, then one skin element per row, then the
	/// picture, then the scroll bar when Pager.IsOpen. Rows are Pager.Top high and
	/// Pager.Bounds.Left wide.
	/// </summary>
	private void Draw(Renderer.State state) {
		if(Host.Input.CompactMode) {
			if(Host.Input.IsDown) {
				DrawBackground(state);
			} else if(Host.Input.IsOver) {
				DrawBackground(Renderer.State.High);
			} else if(IsActive2) {
				DrawBackground(Renderer.State.Normal);
			} else {
				DrawBackground(Renderer.State.Disabled);
			}
		}
		// What are the mins and maxes, check.
		if(Pager.Offset <= 0) {
			Log2.LogStep("NUM PER PAGE <= 0 :" + Label);
			return;
		}
		ColourRGBA? colour = GetColourOverride();
		int index;
		int first;
		int last;
		int end;
		float y;
		float width = Pager.Bounds.Left;
		first = (int)Pager.Left;
		last = (int)Pager.Left + Pager.Offset;
		last++;
		// end keeps the unclamped value, so the loop also visits slots past the item count. Those
		// have index >= last and get their own state below. Example: Left 8.5, Offset 5, Stride 10
		// gives first 8, last 10 and end 14.
		end = last;
		if(last > Pager.Stride) {
			last = Pager.Stride;
		}
		if(first < 0) {
			first = 0;
		}
		// The fractional part shifts every row up. With Left 8.5, row 8 starts half a row above
		// Bounds.Y. With Left -1.5, first clamps to 0 and fraction is -1.5, so row 0 starts 1.5
		// rows down.
		float fraction = Pager.Left - first;
		for(index = first; index < end; index++) {
			Renderer.State itemState = Renderer.State.Normal;
			y = (index - first - fraction) * Pager.Top + Bounds.Y;
			// While pressed over the control with AutoSize, flagged rows (or the cursor row when
			// there are no flags) are Pressed and the rest are High. Without AutoSize every row is
			// High.
			if(IsHovered && Host.Input.IsDown) {
				if(Pager.AutoSize) {
					// Per-item Flags are used only when IsScrollable and Flags is set; otherwise
					// the cursor row is the marked one.
					if(Pager.IsScrollable && Pager.Flags != null && index >= 0 && index <= Pager.Stride) {
						if(Pager.Flags[index]) {
							itemState = Renderer.State.Pressed;
						} else {
							itemState = Renderer.State.High;
						}
					} else {
						if(Pager.Cursor == index) {
							itemState = Renderer.State.Pressed;
						} else {
							itemState = Renderer.State.High;
						}
					}
					if(index >= last) {
						itemState = Renderer.State.Normal;
					}
					// When IsActive2 is false, every row except the cursor row is Disabled,
					// overriding the choice above.
					if(!IsActive2) {
						if(Pager.Cursor != index) {
							itemState = Renderer.State.Disabled;
						}
					}
				} else {
					itemState = Renderer.State.High;
				}
			} else {
				if(Pager.AutoSize) {
					if(Pager.IsScrollable && Pager.Flags != null && index >= 0 && index <= Pager.Stride) {
						if(Pager.Flags[index]) {
							itemState = Renderer.State.High;
						} else {
							itemState = Renderer.State.Normal;
						}
					} else if(Pager.Cursor == index) {
						itemState = Renderer.State.High;
					} else {
						itemState = Renderer.State.Normal;
					}
					// Slots past the item count become None (not drawn) in compact mode and
					// Disabled otherwise.
					if(index >= last) {
						if(Host.Input.CompactMode) {
							itemState = Renderer.State.None;
						} else {
							itemState = Renderer.State.Disabled;
						}
					}
					if(!IsActive2) {
						if(Pager.Cursor != index) {
							itemState = Renderer.State.Disabled;
						}
					}
				} else {
					itemState = Renderer.State.Normal;
				}
			}
			// Outside compact mode, slots past the item count are never drawn, whichever state the
			// branches above picked.
			if(index >= last) {
				if(!Host.Input.CompactMode) {
					itemState = Renderer.State.None;
				}
			}
			if(itemState != Renderer.State.None) {
				// In compact mode rows are drawn only while IsActive2 holds.
				if(IsActive2 || !Host.Input.CompactMode) {
					Dimension rect = new Dimension(Bounds.X, y, width, Pager.Top);
					Host.Skin.DrawElement(DrawLayer, itemState, rect, colour);
					// Painter receives each drawn row's rect, state and index, so a caller can add
					// custom content on top of the skin element.
					Pager.Painter?.Invoke(this, rect, itemState, colour, index, Pager.Tag);
				}
			}
		}
		DrawPicture();
		if(!Pager.IsOpen) {
			return;
		}
		// Scroll Bar
		Present();
		// The track uses the control's state, while the thumb is always drawn Normal; both take
		// their geometry from Pager.Bounds fields.
		Host.Skin.DrawElement(Host.Skin.GetElementIndex(Renderer.StandardTexture.VScrollBack), state, Pager.Bounds.LeftOffset, Pager.Bounds.RightOffset, Pager.Bounds.Right, Pager.Bounds.Top, colour);
		Host.Skin.DrawElement(Host.Skin.GetElementIndex(Renderer.StandardTexture.VScrollButton), Renderer.State.Normal, Pager.Bounds.BottomOffset, Pager.Bounds.WidthOffset, Pager.Bounds.Width, Pager.Bounds.HeightOffset, colour);
		ApplyClip();
	}

    /// <summary>
    /// Draws the text of each row that has an item. Unlike Draw, row height here is Bounds.H /
    /// Pager.Offset (for example 200 / 5 = 40), and the loop stops at the clamped last, so empty
    /// slots get no text.
    /// </summary>
    private void DrawItems() {
		int index;
		int first;
		int last;
		float y;
		float itemHeight;
		float textWidth;
		float textLeft;
		float textRight;
		WindowManager.DialogListItem metrics = GetMetrics();
		if(Pager.Offset <= 0) {
			Log2.LogStep(Label + ": NUM PER PAGE <= 0");
			return;
		}
		textWidth = Pager.Bounds.Left - metrics.Padding * 2;
		itemHeight = Bounds.H / Pager.Offset;
		if(itemHeight <= 0f) {
            return;
        }
        first = (int)Pager.Left;
        last = (int)Pager.Left + Pager.Offset;
        last++;
        if(last > Pager.Stride) {
            last = Pager.Stride;
        }
        if(first < 0) {
            first = 0;
        }
        // An empty list draws no text.
        if(Pager.Stride <= 0) {
            return;
        }
        float fraction = Pager.Left - first;
		// When the scroll bar shows, the text area is narrowed by its width.
		GetTextOrigin(out textLeft, out textRight, metrics.Padding);
		if(Pager.IsOpen) {
			textRight -= metrics.ScrollBarWidth;
		}
		// When clipping is on, the clip extent is narrowed to the list's inner width (padding
		// removed on both sides) for the loop, then the saved extent is restored and reapplied.
		bool clipped = Host.Batch.IsClipEnabled();
		Dimension savedExtent;
		savedExtent = default;
		if(clipped) {
			savedExtent.CopyFrom(in Extent);
			Extent.X = Bounds.X + metrics.Padding;
			Extent.W = Pager.Bounds.Left - metrics.Padding - metrics.Padding;
			ApplyClip();
		}
        TextRenderer renderer = null;
		// Per-item colours apply only when Pager.Colours is set. They are indexed by item index,
		// so the list needs an entry for every drawn index, and the renderer colour is cleared
		// after the loop.
		if(Pager.Colours != null) {
			renderer = GetTextRenderer();
		}
        for(index = first; index < last; index++) {
            y = (index - first - fraction) * itemHeight + Bounds.Y;
			if(Pager.Colours != null) {
				SetRendererColour(renderer, Pager.Colours[index]);
			}
            LocalizedText text = ResolveItem(index);
			if(text != null) {
				// A positive Pager.Index caps the shown length. For example, Index 10 on a
				// 14-character item draws only its first 10 characters.
				if(Pager.Index > 0) {
					if(TextExtensions.Length(text) > Pager.Index) {
						text = new LocalizedText(text.Value.Substring(0, Pager.Index));
					}
				}
				Host.DrawLabel(Layer, Alignment, metrics.Padding, textLeft, y, textWidth, itemHeight, null, text, Controller.TextStyle, true, WrapText);
			}
        }
        if(Pager.Colours != null) {
            SetRendererColour(renderer, null);
        }
		if(clipped) {
			Extent.CopyFrom(in savedExtent);
			ApplyClip();
		}
	}

	/// <summary>
	/// Text sources are tried in this order: the Layout callback, the Segments array, the Theme
	/// callback, then localized list text when IsLocked and ListId &gt;= 0; if none applies the
	/// result is null.
	/// </summary>
	private LocalizedText ResolveItem(int index) {
        // Handle the override.
		LocalizedText text;
		if(ShouldTranslate()) {
			if(Pager.Layout != null) {
				text = new LocalizedText(Pager.Layout(index, this));
			} else {
				// In the translating branch, Segments entries are returned as they are and skip
				// TranslateText.
				if(Pager.Segments != null) {
					return ArrayUtil.GetAt<LocalizedText>(Pager.Segments, index);
				} else if(Pager.Theme != null) {
					text = new LocalizedText(Pager.Theme(index, this));
				} else if(Pager.IsLocked && ListId >= 0) {
					text = new LocalizedText(Localization.GetListText(ListId, index));
				} else {
					return null;
				}
			}
			if(text == null) {
				return null;
			}
			TranslateText(text);
			return text;
		}
		if(Pager.Layout != null) {
			text = Pager.Layout(index, this);
		} else {
			if(Pager.Segments != null) {
				text = ArrayUtil.GetAt<LocalizedText>(Pager.Segments, index);
			} else {
				if(Pager.Theme != null) {
					text = new LocalizedText(Pager.Theme(index, this));
				} else {
					if(Pager.IsLocked) {
						if(ListId >= 0) {
							text = Localization.GetListText(ListId, index);
						} else {
							return null;
						}
					} else {
						return null;
					}
				}
			}
		}
		return text;
	}

	/// <summary>
	/// Handles a mouse button press or release. It first decides whether the pointer lies inside
	/// Bounds and whether the row height is positive.
	/// </summary>
	private void OnPointerButton(sbyte button, bool pressed) {
		int index;
		float itemHeight = 0;
		if(Host == null) {
			Log2.LogNoteR(null);
			return;
		}
		bool inside = true;
		if(Host.Mouse.X < Bounds.X || Host.Mouse.X > Bounds.X + Bounds.W || Host.Mouse.Y < Bounds.Y || Host.Mouse.Y > Bounds.Y + Bounds.H) {
			inside = false;
		}
		if(Pager.Offset <= 0) {
			inside = false;
		}
		if(inside) {
			itemHeight = Bounds.H / Pager.Offset;
			if(itemHeight <= 0f) {
				inside = false;
			}
		}
		if(inside) {
			// A click at or right of Pager.Bounds.LeftOffset while the scroll bar is open belongs
			// to the scroll bar and returns without touching the selection.
			if(Pager.IsOpen) {
				if(Host.Mouse.X >= Pager.Bounds.LeftOffset) {
					if(button == 0 && pressed) {
						if(Host.Mouse.Y >= Pager.Bounds.WidthOffset && Host.Mouse.Y <= Pager.Bounds.Height) {
							float thumbOffset = GetThumbOffset();
							// Stores the grab point relative to the thumb; HandleDrag subtracts it
							// from later pointer Y so the thumb does not jump under the pointer.
							// State 9 (hybrid) or 1 marks a thumb drag.
							CachedEndX = Host.Mouse.Y - thumbOffset - Pager.Bounds.HeightOffset / 2f;
							if(DeviceDetector.IsHybridPhoneOrTablet()) {
								Alignment2 = 9;
							} else {
								Alignment2 = 1;
							}
							if(pressed) {
								RaiseEvent(WindowManager.ControlEvent.Scrolled);
							}
						} else {
							// A press on the track above or below the thumb pages by Offset rows,
							// clamped by ClampScroll.
							if(Host.Mouse.Y < Pager.Bounds.WidthOffset) {
								Pager.Left -= Pager.Offset;
								ClampScroll();
							} else {
								Pager.Left += Pager.Offset;
								ClampScroll();
							}
							if(pressed) {
								RaiseEvent(WindowManager.ControlEvent.Scrolled);
							}
							UpdateScrollBar();
						}
					} else {
						Alignment2 = 0;
						if(pressed) {
							RaiseEvent(WindowManager.ControlEvent.Scrolled);
						}
					}
					return;
				}
			}
		} else {
			// Outside the list, anything but a left press ends a hybrid drag with momentum and
			// clears the drag state.
			if(button != 0 || !pressed) {
				if(DeviceDetector.IsHybridPhoneOrTablet()) {
					EndDrag();
				}
				Alignment2 = 0;
				return;
			}
		}
		// On hybrid devices a press only arms a possible drag (state 2). On release, a thumb drag
		// (9) just resets, and a moving drag (4 or more) ends with momentum; lower states fall
		// through as a tap.
		if(DeviceDetector.IsHybridPhoneOrTablet()) {
			if(pressed) {
				if(Alignment2 == 0) {
					Alignment2 = 2;
				}
				return;
			}
			// Were we clicking a slider?
			if(Alignment2 == 9) {
				Alignment2 = 0;
				return;
			}
			if(Alignment2 >= 4) {
				EndDrag();
				Alignment2 = 0;
				return;
			}
		}
		if(!pressed) {
			// A release selects a row only if it was a tap: drag state up to 3 on hybrid devices,
			// or 0 elsewhere.
			if(DeviceDetector.IsHybridPhoneOrTablet() && Alignment2 <= 3 || !DeviceDetector.IsHybridPhoneOrTablet() && Alignment2 == 0) {
				if(itemHeight > 0f) {
					Alignment2 = 0;
					// Example: Left 2.5, pointer 100 below Bounds.Y and row height 40 give
					// (int)(2.5 + 2.5) = row 5.
					index = (int)((float)Pager.Left + (Host.Mouse.Y - Bounds.Y) / itemHeight);
					if(index >= Pager.Stride) {
						return;
					}
					if(index < 0) {
						return;
					}
					// SelectionChanged is raised only when SetSelectedIndex actually moved the
					// cursor.
					int previous = Pager.Cursor;
					SetSelectedIndex(index, 1, 1);
					if(Pager.Cursor != previous) {
						RaiseEvent(WindowManager.ControlEvent.SelectionChanged);
					}
					return;
				}
			}
		}
		Alignment2 = 0;
	}

	/// <summary>
	/// Reapplies the current cursor through SetSelectedIndex. It raises SelectionChanged only if
	/// IsSnapshotValid(1) still holds and the cursor changed, and it reports the click as handled
	/// in every case.
	/// </summary>
	private bool HandleClick(sbyte button) {
		UpdateScrollBar();
		SetSnapshot(1);
		int previous = Pager.Cursor;
		SetSelectedIndex(Pager.Cursor, 2, 2);
		if(!IsSnapshotValid(1)) {
			return true;
		}
		if(Pager.Cursor != previous) {
			RaiseEvent(WindowManager.ControlEvent.SelectionChanged);
		}
		return true;
	}
	/// <summary>
	/// Handles pointer movement and only acts for ButtonKind.Slash. A return of true means the move
	/// was handled.
	/// </summary>
	private bool HandleDrag() {
		float y = Host.Mouse.Y;
		if(Kind != ButtonKind.Slash) {
			return false;
		}
		// A thumb drag (state 1) is dropped if the scroll bar has closed.
		if(Alignment2 == 1 && !Pager.IsOpen) {
			Alignment2 = 0;
			return true;
		}
		// State 2 records the press: the start Y in Width, Height and Ratio, both sample times,
		// Min as the baseline Left, and zero velocity in Max. It then moves to state 3.
		if(DeviceDetector.IsHybridPhoneOrTablet()) {
			if(Alignment2 == 2) {
				Pager.Width = y;
				Pager.Height = y;
				Pager.Ratio = y;
				Pager.StartTime = Host.Clock.Now;
				Pager.EndTime = Host.Clock.Now;
				Pager.Min = Pager.Left;
				Pager.Max = 0;
				UpdateScrollBar();
				Alignment2 = 3;
				return true;
			}
			// State 3 turns into a real drag (4) only after the pointer moves more than 3 units,
			// so small jitter still counts as a tap on release.
			if(Alignment2 == 3) {
				if(MathUtil.Abs((float)(y - (float)Pager.Width)) > 3f) {
					Alignment2 = 4;
				}
				return true;
			}
			if(Alignment2 == 4) {
				if(Bounds.H <= 0) {
					return true;
				}
				// The drag distance is scaled from pixels to rows. Example: H 200, Offset 5 and a
				// finger moved up 80 give 0.4 × 5 = 2, so Left becomes Min + 2; dragging up
				// scrolls down.
				float moved = -(float)(y - Pager.Width) / Bounds.H;
				moved *= Pager.Offset;
				Pager.Left = Pager.Min + moved;
				// A drag may overscroll by up to MaxOverscroll rows past either end;
				// UpdateMomentum springs it back after release.
				int limit = Pager.Stride - Pager.Offset + MaxOverscroll;
				if(Pager.Left >= limit) {
					Pager.Left = limit - 1f;
				}
				if(Pager.Left < -MaxOverscroll) {
					Pager.Left = -MaxOverscroll;
				}
				UpdateScrollBar();
				// Once every SampleInterval, keeps the two most recent Y samples (Ratio older,
				// Height newer) with their times (EndTime, StartTime); EndDrag derives the fling
				// velocity from them.
				if(Host.Clock.Now - Pager.StartTime > SampleInterval) {
					if(y != Pager.Height) {
						Pager.Ratio = Pager.Height;
						Pager.Height = y;
						Pager.EndTime = Pager.StartTime;
						Pager.StartTime = Host.Clock.Now;
					}
				}
				return true;
			}
		}
		if(Alignment2 == 0) {
			return false;
		}
        // Thumb drag: the pointer Y minus the grab offset is mapped to a scroll position.
        y -= CachedEndX;
        Pager.Left = PositionToScroll(y);
		UpdateScrollBar();
		return true;
	}
	/// <summary>
	/// Acts only on hybrid devices in state 4. It takes a final sample if one is due, then adds the
	/// velocity from the last two samples to Pager.Max.
	/// </summary>
	private void EndDrag() {
		if(!DeviceDetector.IsHybridPhoneOrTablet()) {
			return;
		}
		if(Alignment2 != 4) {
			return;
		}
		if(Host.Clock.Now - Pager.StartTime > SampleInterval) {
			if(Host.Mouse.Y != Pager.Height) {
				Pager.Ratio = Pager.Height;
				Pager.Height = Host.Mouse.Y;
				Pager.EndTime = Pager.StartTime;
				Pager.StartTime = Host.Clock.Now;
			}
		}
		// Example: the samples differ by 60 units over 0.1 time units, so Max grows by 600. Zero
		// elapsed time or zero distance adds nothing.
		float distance = Pager.Height - Pager.Ratio;
		float elapsed = (float)(Pager.StartTime - Pager.EndTime);
		if(elapsed > 0f && distance != 0f) {
			Pager.Max += distance / elapsed;
		}
	}
	/// <summary>
	/// Runs each frame, always returns false, and does nothing on non-hybrid devices or when the
	/// height is zero. During a drag it keeps taking samples.
	/// </summary>
	private bool UpdateMomentum() {
		if(!DeviceDetector.IsHybridPhoneOrTablet()) {
			return false;
		}
		if(Bounds.H <= 0) {
			return false;
		}
		if(Alignment2 == 4) {
			if(Host.Clock.Now - Pager.StartTime > SampleInterval) {
				Pager.Ratio = Pager.Height;
				Pager.Height = (float)Host.Mouse.Y;
				Pager.EndTime = Pager.StartTime;
				Pager.StartTime = Host.Clock.Now;
			}
		}
		// Velocity is converted to rows. Example: Max 600, Delta 0.016, Offset 5, H 200 give a
		// step of 0.24 rows. Hitting an overscroll limit stops the motion.
		if(Pager.Max != 0f) {
			float step = Pager.Max * Host.Clock.Delta;
			step *= Pager.Offset;
			step /= (float)Bounds.H;
			step *= 1;
			Pager.Left -= step;
			if(Pager.Left > Pager.Stride - Pager.Offset + MaxOverscroll) {
				Pager.Left = Pager.Stride - Pager.Offset + MaxOverscroll;
				Pager.Max = 0;
			}
			if(Pager.Left < -MaxOverscroll) {
				Pager.Left = -MaxOverscroll;
				Pager.Max = 0;
			}
			UpdateScrollBar();
			// Decay removes 2 × Delta of the velocity per frame (600 becomes 580.8 at Delta
			// 0.016). It snaps to zero once the sign would flip.
			if(Pager.Max > 0f) {
				Pager.Max -= Pager.Max * 2 * Host.Clock.Delta;
				if(Pager.Max <= 0) {
					Pager.Max = 0;
				}
			} else {
				Pager.Max -= Pager.Max * 2 * Host.Clock.Delta;
				if(Pager.Max >= 0) {
					Pager.Max = 0;
				}
			}
		}
		// When idle, overscroll springs back toward 0 or toward Stride - Offset (never below 0).
		// The + 1 keeps the pull from vanishing near the edge, and each move is clamped so it does
		// not overshoot.
		if(Alignment2 == 0) {
			if(Pager.Left < 0f) {
				Pager.Left += (-Pager.Left + 1f) * ScrollSpring * Host.Clock.Delta;
				if(Pager.Left > 0f) { Pager.Left = 0f; }
			}
			int maxLeft = Pager.Stride - Pager.Offset;
			if(maxLeft < 0) {
				maxLeft = 0;
			}
			if(Pager.Left > maxLeft) {
				Pager.Left -= ((Pager.Left - maxLeft) + 1f) * ScrollSpring * Host.Clock.Delta;
				if(Pager.Left < maxLeft) {
					Pager.Left = maxLeft;
				}
			}
		}
		return false;
	}
	/// <summary>
	/// Keyboard navigation. Up and Down move by one and PageUp and PageDown by Offset; the paged
	/// target is not clamped here. Return reapplies the cursor.
	/// </summary>
	private bool HandleKey4(KeyCode key) {
		SetSnapshot(1);
		int previous = Pager.Cursor;
		switch(key) {
		case KeyCode.Up:
			if(Pager.Cursor > 0) {
				SetSelectedIndex(Pager.Cursor - 1, 1, 2);
			}
			break;
		case KeyCode.Down:
			if(Pager.Cursor < Pager.Stride - 1) {
				SetSelectedIndex(Pager.Cursor + 1, 1, 2);
			}
			break;
		case KeyCode.PageUp:
			if(Pager.Cursor > 0) {
				SetSelectedIndex(Pager.Cursor - Pager.Offset, 1, 2);
			}
			break;
		case KeyCode.PageDown:
			if(Pager.Cursor < Pager.Stride - 1) {
				SetSelectedIndex(Pager.Cursor + Pager.Offset, 1, 2);
			}
			break;
		case KeyCode.Return:
			SetSelectedIndex(Pager.Cursor, 2, 0);
			break;
		default:
			// Other keys do type-ahead when IsScrollable is false: it searches forward from the
			// selection for an item name whose uppercased first character equals the key code's
			// value.
			if(!Pager.IsScrollable) {
				int selected = GetSelection();
				// Down
				int found = -1;
				for(int forward = selected + 1; forward < Pager.Stride; forward++) {
					string name = GetItemName(forward);
					if(StringUtil.HasText(name)) {
						if(name.ToUpper()[0] == (char)key) {
							found = forward;
							forward = Pager.Stride;
						}
					}
				}
				// The wrap-around pass from index 0 runs when the forward pass found no match.
				if(found < 1) {
					for(int wrapped = 0; wrapped < selected; wrapped++) {
						string wrappedName = GetItemName(wrapped);
						if(StringUtil.HasText(wrappedName)) {
							if(wrappedName.ToUpper()[0] == (char)key) {
								found = wrapped;
								wrapped = selected;
							}
						}
					}
				}
				// Keys with no match, and all other keys when scrollable, are reported as not
				// handled.
				if(found >= 0) {
					SetSelectedIndex(found, 1, 0);
					if(!IsSnapshotValid(1)) {
						return true;
					}
					EnsureSelectionVisible();
					break;
				}
			}
			return false;
		}
		// After navigation, the call reports not handled if the snapshot is no longer valid. It
		// raises SelectionChanged only on a real change.
		if(!IsSnapshotValid(1)) {
			return false;
		}
		if(Pager.Cursor != previous) {
			RaiseEvent(WindowManager.ControlEvent.SelectionChanged);
		}
		return true;
	}
	/// <summary>
	/// A positive amount scrolls toward the top. Scrolled is raised only when the whole-row part
	/// changes: 3.2 to 2.9 raises it, 3.8 to 3.2 does not. It always reports handled.
	/// </summary>
	private bool ScrollBy(float amount) {
		int previous = (int)Pager.Left;
		Pager.Left -= amount;
		ClampScroll();
		if((int)Pager.Left != previous) {
			RaiseEvent(WindowManager.ControlEvent.Scrolled);
		}
		UpdateScrollBar();
		return true;
	}

	/// <summary>
	/// Gamepad input. Different mappings apply depending on whether this control is the capture
	/// target and whether the host is capturing.
	/// </summary>
	private bool HandleInput2(WindowManager.GamepadInput input) {
		// As target but not yet capturing, releasing Confirm with items present starts capture
		// through Activate.
		if(Host.GetCaptureTarget() == this) {
			if(!Host.IsCapturing()) {
				switch(input.Button) {
				case WindowManager.GamepadButton.Confirm:
					if(!input.IsPressed && Pager.Stride > 0) {
						Activate(true);
					}
					return true;
				}
			} else {
				switch(input.Button) {
				case WindowManager.GamepadButton.DPadUp:
					if(input.IsPressed) {
						MoveSelection2(-1, true);
					}
					return true;
				case WindowManager.GamepadButton.DPadDown:
					if(input.IsPressed) {
						MoveSelection2(1, true);
					}
					return true;
				case WindowManager.GamepadButton.DPadLeft:
					if(input.IsPressed) {
						MoveSelection2(-Pager.Offset, true);
					}
					return true;
				case WindowManager.GamepadButton.DPadRight:
					if(input.IsPressed) {
						MoveSelection2(Pager.Offset, true);
					}
					return true;
				case WindowManager.GamepadButton.Confirm:
					if(!input.IsPressed) {
						if(GetSelection() != Host.HighlightIndex) {
							RaiseEvent(WindowManager.ControlEvent.SelectionChanged);
							SetSelectedIndex(Host.HighlightIndex, 1, 0);
						}
					}
					return true;
				case WindowManager.GamepadButton.Cancel:
					if(!input.IsPressed) {
						Host.EndCapture(true);
						if(Pager.IsFocusable) {
							Controller.HandleInput(input);
						}
					}
					return true;
				}
			}
			return false;
		}
		// When this control is not the capture target, the buttons map onto HandleKey4: Confirm
		// press acts as Down, Back and Alternate as Up, and the stick as arrows and paging.
		switch(input.Button) {
		case WindowManager.GamepadButton.Confirm:
			if(input.IsPressed) {
				HandleKey4(KeyCode.Down);
			}
			return true;
		case WindowManager.GamepadButton.Back:
		case WindowManager.GamepadButton.Alternate:
			if(input.IsPressed) {
				HandleKey4(KeyCode.Up);
			}
			return true;
		case WindowManager.GamepadButton.StickUp:
		case WindowManager.GamepadButton.StickDown:
		case WindowManager.GamepadButton.StickLeft:
		case WindowManager.GamepadButton.StickRight:
			if(input.IsPressed) {
				if(input.Button == WindowManager.GamepadButton.StickUp) {
					HandleKey4(KeyCode.Up);
				}
				if(input.Button == WindowManager.GamepadButton.StickDown) {
					HandleKey4(KeyCode.Down);
				}
				if(input.Button == WindowManager.GamepadButton.StickLeft) {
					HandleKey4(KeyCode.PageUp);
				}
				if(input.Button == WindowManager.GamepadButton.StickRight) {
					HandleKey4(KeyCode.PageDown);
				}
			}
			return true;
		default:
			return false;
		}
	}
	public void SetFocusable(bool focusable = true, bool visible = true) {
		Pager.IsFocusable = focusable;
		Pager.IsVisible = visible;
	}
	public bool CanFocus() {
		return Pager.IsFocusable;
	}
	/// <summary>
	/// Starts capture. On the first activation (IsHovered false) it places the highlight at the
	/// selection (scrolled into view), else at the default index if that is above 0, else at 0.
	/// MoveSelection2 then clamps it and scrolls to it.
	/// </summary>
	public void Activate(bool fromInput) {
		Host.BeginCapture(fromInput);
		if(!Pager.IsHovered) {
			if(GetSelectedIndex3() >= 0) {
				ScrollToSelection();
				Host.HighlightIndex = GetSelectedIndex3();
			} else if(GetDefaultIndex() > 0) {
				Host.HighlightIndex = GetDefaultIndex();
			} else {
				Host.HighlightIndex = 0;
			}
			Pager.IsHovered = true;
		}
		MoveSelection2();
	}
	/// <summary>
	/// Moves the highlight by delta and clamps it to 0..Stride-1; for example, highlight 8 + 5 with
	/// Stride 10 becomes 9. It scrolls it into view and sets the highlight rect.
	/// </summary>
	private void MoveSelection2(int delta = 0, bool notify = false) {
		if(Pager.Stride <= 0) {
			return;
		}
		int previous = Host.HighlightIndex;
		if(delta != 0) {
			Host.HighlightIndex += delta;
		}
		if(Host.HighlightIndex < 0) {
			Host.HighlightIndex = 0;
		} else if(Host.HighlightIndex >= Pager.Stride) {
			Host.HighlightIndex = Pager.Stride - 1;
		}
		int firstVisible;
		int lastVisible;
		// A highlight at or above the first visible row becomes the top row; one at or past the
		// last becomes the bottom row. Example: highlight 12 with Offset 5 scrolls to 8.
		if(GetVisibleRange(out firstVisible, out lastVisible)) {
			if(firstVisible >= Host.HighlightIndex) {
				ScrollTo(Host.HighlightIndex);
			} else if(Host.HighlightIndex >= lastVisible) {
				ScrollTo(Host.HighlightIndex - Pager.Offset + 1);
			}
		}
		// Without an item rect, the host's highlight rect stays as it was and no event is raised.
		Dimension? rect = GetItemRect(Host.HighlightIndex);
		if(!rect.HasValue) {
			return;
		}
		Host.HighlightRect = rect.Value;
		Host.ExpandRect(ref Host.HighlightRect, 3, 1);
		if(notify) {
			if(Host.HighlightIndex != previous) {
				RaiseEvent(WindowManager.ControlEvent.HighlightMoved);
			}
		}
	}
	/// <summary>
	/// Returns null unless the host is capturing, this control is the target, and the highlight is
	/// a valid item index.
	/// </summary>
	public int? GetCapturedIndex() {
		if(!Host.IsCapturing()) {
			return null;
		}
		if(Host.GetCaptureTarget() != this) {
			Log2.LogStep("We are not captured.");
			return null;
		}
		if(Host.HighlightIndex < 0 || Host.HighlightIndex >= Pager.Stride) {
			Log2.LogStep("Bad item: " + Host.HighlightIndex);
			return null;
		}
		return Host.HighlightIndex;
	}
	/// <summary>
	/// While captured, the gamepad highlight takes priority over Pager.Cursor.
	/// </summary>
	public int GetSelectedIndex() {
		int? captured = GetCapturedIndex();
		if(captured.HasValue) {
			return captured.Value;
		}
		return Pager.Cursor;
	}
	public void Deactivate(bool resetHover) {
		if(Host.GetCaptureTarget() == this) {
			Host.EndCapture(false);
		}
		if(resetHover) {
			Pager.IsHovered = false;
		}
	}
	/// <summary>
	/// Wheel-style scrolling, active only while the scroll bar shows and the amount is nonzero. The
	/// accelerator is created on first use.
	/// </summary>
	private bool ApplyScroll(float amount) {
		if(!Pager.IsOpen) {
			return false;
		}
		if(amount == 0f) {
			return false;
		}
		if(Pager.Source == null) {
			Pager.Source = new DragAccelerator(1f);
		}
		float factor = Pager.Source.Accelerate(Display, amount);
		// Example: amount 1, Offset 5, factor 1 and FrameTime 0.016 give 0.16 rows this frame. The
		// target is then clamped to 0 and to Stride - Offset, in that order.
		float delta = amount * Pager.Offset * 2f * factor * Display.FrameTime;
		float target = Pager.Left + delta;
		if(target < 0f) {
			target = 0f;
		}
		if(target > Pager.Stride - Pager.Offset) {
			target = Pager.Stride - Pager.Offset;
		}
		ScrollTo(target);
		// While captured, the highlight follows the centre row. Example: target 4 and Offset 5
		// give (int)6.5 = 6, capped at the last item.
		if(Host.GetCaptureTarget() == this) {
			int centre = (int)(target + Pager.Offset / 2f);
			if(centre >= Pager.Stride) {
				centre = Pager.Stride - 1;
			}
			Host.HighlightIndex = centre;
			MoveSelection2();
		}
		return true;
	}
	private void AcquireCapture() {
		if(Pager.IsFocusable) {
			if(Host.CanCapture() && Pager.Stride > 0) {
				Host.SetCaptureTarget(this);
				Activate(false);
			}
		}
	}
	private void ResetDragState() {
		Alignment2 = 0;
	}
	/// <summary>
	/// Clears the per-item flags and colours that Draw and DrawItems read.
	/// </summary>
	private void ClearTextures() {
		Pager.Flags = null;
		if(Pager.Colours != null) {
			Pager.Colours.Clear();
			Pager.Colours = null;
		}
	}
	// Display.
	private void ResetPicture() {
		Picture = new ElementOptions();
	}
	// Display
	public void SetTexture(Texture texture, sbyte blend = 0) {
		if(texture == null) {
			Log2.LogStep("No texture");
			ResetPicture();
			return;
		}
		if(!texture.IsLoaded()) {
			Log2.LogStep("Warning: texture is not loaded");
		}
		// Priority 4 to 7 marks a texture-style picture; ApplyBlendMode turns Priority - 4 into
		// the blend mode.
		Picture.Priority = (sbyte)(4 + blend); // 4 - 7
		Picture.Target = texture;
		Picture.Origin = null;
		Picture.Limit = null;
		Picture.IsCached = false;
		Picture.IsMirrored = false;
		UpdatePictureBounds();
	}
	// Display
	public void SetTextureName(string name, sbyte blend = 0) {
		Picture.Priority = (sbyte)(4 + blend); // 4 - 7
		Picture.Target = null;
		Picture.Origin = null;
		Picture.IsCached = false;
		Picture.IsMirrored = false;
		// Limit holds the looked-up index, which DrawText draws as a skin element. A name not
		// found leaves Limit null, so nothing is drawn.
		Picture.Limit = Host.GetTextureLibrary().IndexOf(name);
		if(Picture.Limit < 0) {
			Picture.Limit = null;
		}
		UpdatePictureBounds();
	}
	// Display.
	public void SetPictureMode(sbyte blend = 0) {
		if(Picture.Priority < 3) {
			Log2.LogStep("No picture attached.");
			return;
		}
		Picture.Priority = (sbyte)(4 + blend); // 4 - 7
	}
	// Display
	public void SetOpacity(float alpha) {
		Picture.Alpha = alpha;
	}
	/// <summary>
	/// Requires a loaded texture. IsCached makes DrawTexture push these coordinates around each
	/// draw.
	/// </summary>
	public void SetTexCoords(in TexCoords tcs) {
		if(Picture.Target == null || !Picture.Target.IsLoaded()) {
			Log2.LogStep("Texture Not Ok");
			return;
		}
		Picture.IsCached = true;
		Picture.Coords.CopyFrom(tcs);
	}
	public void SetPartsData(in Texture.PartsData partsData) {
		if(Picture.Target == null || !Picture.Target.IsLoaded()) {
			Log2.LogStep("Texture Not Ok");
			return;
		}
		Picture.Filter = partsData;
	}
	/// <summary>
	/// Picture sets take Priority 2, so drawing resets the blend mode. animate and speed are read
	/// by DrawOverlay to advance the animation.
	/// </summary>
	public bool SetPicture(PictureSetManager picture, bool animate, float speed = 1f) {
		if(picture == null) {
			Log2.LogStep("No picture");
			ResetPicture();
			return false;
		}
		Picture.Priority = 2;
		Picture.Origin = picture;
		Picture.IsRequired = animate;
		Picture.Tolerance = speed;
		Picture.Target = null;
		Picture.Limit = null;
		Picture.IsCached = false;
		Picture.IsMirrored = false;
		return true;
	}
	/// <summary>
	/// Values are percentages of Bounds: left 10 on a width of 300 insets 30. This mode takes
	/// precedence over SetPictureRect in UpdatePictureBounds.
	/// </summary>
	public void SetPadding(float left, float top, float right, float bottom) {
		Picture.IsSmooth = true;
		Picture.Corners[0] = left;
		Picture.Corners[1] = top;
		Picture.Corners[2] = right;
		Picture.Corners[3] = bottom;
		UpdatePictureBounds();
	}
	public void SetPaddingPair(float horizontal, float vertical) {
		SetPadding(horizontal, vertical, horizontal, vertical);
	}
	public void SetPaddingUniform(float padding) {
		SetPadding(padding, padding, padding, padding);
	}

	/// <summary>
	/// x and y place an anchor as a percentage of Bounds; width and height are absolute. The
	/// picture is centred on x horizontally and aligned on y by align. Example: Bounds 400×200 at
	/// the origin, x 50, y 50, 100×40, Middle gives (150, 80, 100, 40).
	/// </summary>
	public void SetPictureRect(float x, float y, float width, float height, VerticalAlign align = VerticalAlign.Middle) {
		Picture.IsTiled = true;
		Picture.Size = new Dimension(x, y, width, height);
		Picture.Blend = align;
		UpdatePictureBounds();
	}
	/// <summary>
	/// With scaleToLayout and an Unset display layout, the ratio is multiplied by the constant
	/// 1.7777779 before being stored.
	/// </summary>
	public void SetAspectRatio(float? ratio = 1f, bool scaleToLayout = false) {
		if(scaleToLayout) {
			if(Display?.IsLayout(DisplayProfile.Layout.Unset) == true) {
				Picture.Angle = ratio * 1.7777779f;
			} else {
				Picture.Angle = ratio;
			}
		} else {
			Picture.Angle = ratio;
		}
		UpdatePictureBounds();
	}
	public void EnableShadow() {
		Picture.IsMirrored = true;
	}
	/// <summary>
	/// Recomputes Picture.MaxSize from the current Bounds, so it must run again after Bounds
	/// change. A Priority of 0 means no picture, and nothing is done.
	/// </summary>
	internal void UpdatePictureBounds() {
		if(Picture.Priority == 0) {
			return;
		}
		if(Picture.IsSmooth) {
			float left = Picture.Corners[0] * Bounds.W / 100f;
			float top = Picture.Corners[1] * Bounds.H / 100f;
			float right = Picture.Corners[2] * Bounds.W / 100f;
			float bottom = Picture.Corners[3] * Bounds.H / 100f;
			Picture.MaxSize = new Dimension(
				Bounds.X + left,
				Bounds.Y + top,
				Bounds.W - left - right,
				Bounds.H - top - bottom);
		} else if(Picture.IsTiled) {
			float x = Picture.Size.X * Bounds.W / 100f;
			float y = Picture.Size.Y * Bounds.H / 100f;
			x -= Picture.Size.W / 2f;
			if(Picture.Blend == VerticalAlign.Middle) {
				y -= Picture.Size.H / 2f;
			} else if(Picture.Blend == VerticalAlign.Bottom) {
				y -= Picture.Size.H;
			}
			Picture.MaxSize = new Dimension(
				Bounds.X + x,
				Bounds.Y + y,
				Picture.Size.W,
				Picture.Size.H);
		} else {
			Picture.MaxSize = Bounds;
		}
		// Fits MaxSize to Angle times the screen aspect ratio by shrinking one side about the
		// centre. Example: 300×100 with a wanted ratio of 2 becomes 200 wide, still centred.
		if(Picture.Angle.HasValue) {
			if(Display.Screen != null) {
				if(Picture.MaxSize.W > 0 && Picture.MaxSize.H > 0) {
					float wanted = Picture.Angle.Value * Display.Screen.AspectRatio;
					if(wanted > 0) {
						// Width must be smaller.
						float current = Picture.MaxSize.W / Picture.MaxSize.H;
						if(current > wanted) {
							float newWidth = Picture.MaxSize.H * wanted;
							Picture.MaxSize.SetWidthAroundCenterX(newWidth);
						} else if(current < wanted) {
							float newHeight = Picture.MaxSize.W / wanted;
							Picture.MaxSize.SetHeightAroundCenterY(newHeight);
						}
					}
				}
			}
		}
	}

	public void ClearPicture() {
		ResetPicture();
	}
	private bool HasPicture() {
		return Picture.Priority > 0;
	}
	/// <summary>
	/// Advances only animated picture sets and reports whether it did.
	/// </summary>
	private bool DrawOverlay() {
		if(Picture.Priority == 0) {
			return false;
		}
		if(Picture.Origin == null || !Picture.IsRequired) {
			return false;
		}
		Picture.Origin.AdvanceAnimation(Picture.Tolerance, false);
		return true;
	}

	/// <summary>
	/// The override colour's alpha scales the picture alpha. Texture, picture set and skin element
	/// are tried in that order, and only the first that applies is drawn.
	/// </summary>
	internal bool DrawPicture() {
		if(Picture.Priority == 0) {
			return false;
		}
		ColourRGBA? colour = GetColourOverride();
		float alpha = Picture.Alpha;
		if(colour.HasValue) {
			if(colour.Value.A != 1) {
				alpha *= colour.Value.A;
			}
		}
		if(DrawTexture(alpha)) {
			return true;
		}
		if(DrawPictureObject(alpha)) {
			return true;
		}
		if(DrawText(alpha)) {
			return true;
		}
		return false;
	}
	/// <summary>
	/// Tint alpha, scaled by the picture alpha when that is not 1, replaces the sets' alpha; Fill
	/// is not used here.
	/// </summary>
	private bool DrawPictureObject(float alpha) {
		if(Picture.Origin == null) {
			return false;
		}
		SaveRenderState(out bool smoothing, out bool drawing);
		Picture.Origin.SetDrawArea(in Picture.MaxSize);
		if(HasTint && alpha != 1f) {
			Picture.Origin.UpdateAllSetsBy(Tint.A * alpha);
		} else if(HasTint) {
			Picture.Origin.UpdateAllSetsBy(Tint.A);
		} else if(alpha != 1f) {
			Picture.Origin.UpdateAllSetsBy(alpha);
		} else {
			Picture.Origin.UpdateAllSets();
		}
		RestoreRenderState(smoothing, drawing);
		return true;
	}
	/// <summary>
	/// Colour precedence is Tint, then Fill, then white, each with alpha scaled by the picture
	/// alpha.
	/// </summary>
	private bool DrawTexture(float alpha) {
		if(Picture.Target?.IsLoaded() != true) {
			return false;
		}
		SaveRenderState(out bool smoothing, out bool drawing);
		ApplyBlendMode();
		if(HasTint && alpha != 1f) {
			Picture.Target.SetColour(Tint.R, Tint.G, Tint.B, Tint.A * alpha);
		} else if(HasTint) {
			Picture.Target.SetColour(in Tint);
		} else if(HasFill && alpha != 1f) {
			Picture.Target.SetColour(Fill.R, Fill.G, Fill.B, Fill.A * alpha);
		} else if(HasFill) {
			Picture.Target.SetColour(in Fill);
		} else if(alpha != 1f) {
			Picture.Target.SetColour(1f, 1f, 1f, alpha);
		} else {
			Picture.Target.SetColour(1f, 1f, 1f, 1f);
		}
		// With a parts filter, DrawParts takes MaxSize directly, so the texture bounds are left
		// alone.
		if(Picture.Filter == null) {
			Picture.Target.SetBounds(in Picture.MaxSize);
		}
		Host.Batch.Begin();
		// Custom coordinates are pushed only for this draw and popped right after it.
		if(Picture.IsCached) {
			Picture.Target.PushTexCoords(in Picture.Coords, false);
		}
		if(Picture.Filter != null) {
			Picture.Target.DrawParts(in Picture.MaxSize, Picture.Filter.Value, false);
		} else {
			Picture.Target.Draw();
		}
		if(Picture.IsCached) {
			Picture.Target.PopTexCoords();
		}
		Host.Batch.End();
		RestoreRenderState(smoothing, drawing);
		return true;
	}
	private bool DrawText(float alpha) {
		if(Picture.Limit == null) {
			return false;
		}
		SaveRenderState(out bool smoothing, out bool drawing);
		ApplyBlendMode();
		Host.Batch.Begin();
		Host.Skin.DrawElement(Picture.Limit.Value, Renderer.State.Normal, Picture.MaxSize, null);
		Host.Batch.End();
		RestoreRenderState(smoothing, drawing);
		return true;
	}
	/// <summary>
	/// Shadow mode (EnableShadow) turns off smoothing. The batch's drawing state is recorded and
	/// the batch suspended; RestoreRenderState must get these outputs back.
	/// </summary>
	private void SaveRenderState(out bool smoothingChanged, out bool wasDrawing) {
		if(Picture.IsMirrored) {
			smoothingChanged = Display.Smoothing.Disable(); // Turn off blurring.
		} else {
			smoothingChanged = false;
		}
		wasDrawing = Host.Batch.IsDrawing();
		Host.Batch.SetSuspended(true);
	}
	/// <summary>
	/// Restarts the batch only if it was drawing before, and re-enables smoothing only if
	/// SaveRenderState disabled it.
	/// </summary>
	private void RestoreRenderState(bool smoothingChanged, bool wasDrawing) {
		Host.Batch.SetSuspended(false);
		if(wasDrawing) {
			Host.Batch.Begin();
		}
		if(smoothingChanged) {
			Display.Smoothing.Enable();
		}
	}
	/// <summary>
	/// Priority 4 to 7 selects blend modes 0 to 3; every other priority uses the default blend
	/// mode.
	/// </summary>
	private void ApplyBlendMode() {
		if(Picture.Priority >= 3) {
			if(Picture.Priority > 3) {
				Host.Batch.SetBlendMode((BlendModes.BlendMode)(Picture.Priority - 4));
				return;
			}
			Host.Batch.ResetBlendMode();
			return;
		}
		Host.Batch.ResetBlendMode();
	}

	public bool CanInteract() {
		return true;
	}

	public void ClearCache() {
		TextureCache.Font = null;
		TextureCache.Icon = null;
		TextureCache.Overlay = null;
	}
}
