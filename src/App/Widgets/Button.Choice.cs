/*
 * Implements Button's multi-part choice: Choice.FirstLine parts sit side by side, or, when
 * Choice.IsVisible is set, one caption sits between left and right arrows, and Choice.LineCount
 * holds the selected index. The same code routes button actions, keys, characters, gamepad buttons
 * and analog axes to per-Kind handlers. Pointer clicks, arrow clicks, keys, gamepad buttons and
 * axes for the choice all end in SetSelection. SetSelection checks the index, refreshes the
 * caption and writes the bound holder. It then either activates the button with a ButtonSnapshot
 * or runs the update handler through NotifyChanged. Part geometry comes only from GetPartWidth, so
 * drawing, hit testing and bounds queries agree. The Set*Source methods keep grid, list, tree and
 * text sources mutually exclusive, and Alignment2 marks a pending step that several handlers
 * reset.
 */
using Utilities;
using System;
using System.Collections.Generic;
using App.Core;
using Engine;
namespace App.Widgets {
	public partial class Button {

		#region defs

		//options - control
		public void SetSelection(int index, sbyte mode) {
			// Rejects indexes outside -1..FirstLine-1, where -1 means nothing is selected. It then
			// stores the index, refreshes the arrow-style caption, writes the holder named by
			// Binding.Alignment, and then either activates or calls NotifyChanged. Mode 0 never
			// activates, mode 2 activates only when the index changed, and any other positive mode
			// activates even for the same index.
			if (!EnsureChoice()) {
				return;
			}
			// With 4 parts the accepted range is -1 to 3; an index of 4 is logged and ignored,
			// leaving the selection and bindings untouched.
			if (index < -1 || index >= Choice.FirstLine) {
				Log2.LogStep("invalid sel : " + index.ToString());
				return;
			}
			// Kept so mode 2 can tell a real change from re-selecting the current part.
			int previous = Choice.LineCount;
			Choice.LineCount = index;
			// Only the arrow style shows a caption for the selected entry; segmented mode draws
			// every part's text in DrawTextParts. Caption sources are tried in order: Layout,
			// Segments, Theme, then the localized list text when IsDrawn.
			if (Choice.IsVisible) {
				if (Choice.Layout != null) {
					this.SetCaption(Choice.Layout(Choice.LineCount, this));
				} else {
					if (Choice.Segments != null) {
						// Segments cannot be indexed by -1, so having no selection shows an empty
						// caption.
						if (Choice.LineCount >= 0) {
							this.SetCaption(Choice.Segments[Choice.LineCount]);
						} else {
							this.SetCaptionText("");
						}
					} else {
						if (Choice.Theme != null) {
							this.SetCaptionText(Choice.Theme(Choice.LineCount, this));
						} else {
							if (Choice.IsDrawn) {
								this.SetCaption(Localization.GetChoiceText(this.ListId, Choice.LineCount));
							} else {
								this.SetCaptionText("");
							}
						}
					}
				}
				this.UpdateArrows();
			}
			// With the widened-selection style the selected part is twice as wide as the others,
			// so moving the selection changes every part's layout.
			if (Choice.IsEnabled) {
				this.RecalculateSegments();
			}
			// Casts truncate: with Second an index of 200 is written as -56, and with SecondAlt an
			// index of -1 becomes 255. FirstAlt stores true only for indexes above 0, so -1 and 0
			// both map to false.
			if (this.Binding.Alignment == BindingKind.FirstAlt) {
				if (this.Binding.BoolValue != null) {
					this.Binding.BoolValue.SetValue(index > 0);
				}
			} else {
				if (this.Binding.Alignment == BindingKind.Second) {
					if (this.Binding.SByteValue != null) {
						this.Binding.SByteValue.SetValue((sbyte)index);
					}
				} else {
					if (this.Binding.Alignment == BindingKind.SecondAlt) {
						if (this.Binding.ByteValue != null) {
							this.Binding.ByteValue.SetValue((byte)index);
						}
					} else {
						if (this.Binding.Alignment == BindingKind.Third) {
							if (this.Binding.IntValue != null) {
								this.Binding.IntValue.SetValue(index);
							}
						} else {
							if (this.Binding.Alignment == BindingKind.Fourth && this.Binding.ShortValue != null) {
								this.Binding.ShortValue.SetValue((short)index);
							}
						}
					}
				}
			}
			// For example, clicking the part that is already selected goes through ConfirmChoice
			// with mode 2: the value is still rewritten and NotifyChanged runs, but no activation
			// request is sent.
			if (mode == 2 && index == previous) {
				mode = 0;
			}
			// EndIndex carries the new index with IsMerged false, unlike the hover request in
			// ProcessAutoSelect. This branch returns early, so NotifyChanged is skipped whenever
			// an activation happens.
			if (mode > 0 && this.HasSource(false)) {
				ButtonSnapshot snapshot=this.CreateRequest();
				snapshot.EndIndex = index;
				snapshot.IsMerged = false;
				this.Activate(snapshot);
				return;
			}
			this.NotifyChanged();
		}

		/// <summary>
		/// Maps true to part 1 and false to part 0.
		/// </summary>
		public void SetSelection(bool value,sbyte mode) {
			this.SetSelection(value ? 1 : 0, mode);
		}

		/// <summary>
		/// Returns 0 without a Choice, which looks the same as a real selection of part 0; a result
		/// of -1 means nothing is selected.
		/// </summary>
		public int GetSelection() {
			if (!EnsureChoice()) {
				return 0;
			}
			return Choice.LineCount;
		}
		/// <summary>
		/// Logs any selection other than 0 or 1 but still answers: -1 reads as false, and 2 or more
		/// as true.
		/// </summary>
		public bool GetBool() {
			if (!EnsureChoice()) {
				return false;
			}
			if (Choice.LineCount!=0 && Choice.LineCount!=1) {
				Log2.LogStep("Not a bool value: "+Choice.LineCount.ToString());
			}
			return Choice.LineCount>0;
		}
		/// <summary>
		/// Values out of range are logged and then truncated by the cast rather than clamped; for
		/// example, 130 returns -126.
		/// </summary>
		public sbyte GetSByte() {
			if (!EnsureChoice()) {
				return 0;
			}
			if (Choice.LineCount < sbyte.MinValue || Choice.LineCount > sbyte.MaxValue) {
				Log2.LogStep("Not a sbyte value: " + Choice.LineCount.ToString());
			}
			return (sbyte)Choice.LineCount;
		}
		/// <summary>
		/// Logs values outside -32768..32767, then truncates them with the cast.
		/// </summary>
		public short GetShort() {
			if (!EnsureChoice()) {
				return 0;
			}
			if (Choice.LineCount < short.MinValue || Choice.LineCount > short.MaxValue) {
				Log2.LogStep("Not a short value: " + Choice.LineCount.ToString());
			}
			return (short)Choice.LineCount;
		}


		/// <summary>
		/// The one-argument BindBool attaches the holder and can refuse, in which case nothing
		/// changes. Otherwise the holder's current value is pulled into the selection. With notify
		/// false mode 0 is passed, so binding refreshes the display and runs the update handler
		/// without activating the button.
		/// </summary>
		public void BindBool(BoolHolder holder, bool notify=false) {
			if (!EnsureChoice()) {
				return;
			}
			if (!this.BindBool(holder)) {
				return;
			}
			if (holder != null) {
				this.SetSelection(holder.GetValue() ? 1 : 0, (sbyte)(notify ? 1 : 0));
			}
		}
		
		public void BindSByte(SByteHolder holder, bool notify=false) {
			if (!EnsureChoice()) {
				return;
			}
			if (!this.BindSByte(holder)) {
				return;
			}
			if (holder != null) {
				this.SetSelection((int)holder.GetValue(), (sbyte)(notify ? 1 : 0));
			}
		}
		public void BindByte(ByteHolder holder, bool notify=false) {
			if (!EnsureChoice()) {
				return;
			}
			if (!this.BindByte(holder)) {
				return;
			}
			if (holder != null) {
				this.SetSelection((int)holder.GetValue(), (sbyte)(notify ? 1 : 0));
			}
		}
		/// <summary>
		/// Unlike the bool, sbyte and byte variants, the int and short variants do not call
		/// EnsureChoice first. They pass an extra argument of 1 to the underlying binder.
		/// </summary>
		public void BindInt(IntHolder holder, bool notify=false) {
			if (!this.BindInt(holder,1)) {
				return;
			}
			if (holder != null) {
				this.SetSelection(holder.GetValue(), (sbyte)(notify ? 1 : 0));
			}
		}
		public void BindShort(ShortHolder holder, bool notify=false) {
			if (!this.BindShort(holder, (short)1)) {
				return;
			}
			if (holder != null) {
				this.SetSelection((int)holder.GetValue(), (sbyte)(notify ? 1 : 0));
			}
		}

		/// <summary>
		/// Sets the flag that ProcessAutoSelect checks; while it is true, moving the pointer onto a
		/// part sends a hover activation without a click.
		/// </summary>
		public void SetKeyboardEnabled(bool enabled) {
			if (!EnsureChoice()) {
				return;
			}
			Choice.NeedsRefresh = enabled;
		}

		/// <summary>
		/// Applies the size-2 border style by delegating to SetBorder.
		/// </summary>
		public void EnableBorder(bool enabled=true) {
			this.SetBorder(2f);
		}

		/// <summary>
		/// Any size above 1 turns on the widened-selection layout used by GetPartWidth and stores
		/// the size in Opacity; only a size of 2 passes without a log message. A size of 1 or below
		/// turns the layout off. Segments are recalculated in both cases because part widths
		/// change.
		/// </summary>
		public void SetBorder(float size=2f) {
			if (!EnsureChoice()) {
				return;
			}
			if (size > 1) {
				if (size != 2) {
					Log2.LogStep("Not supported yet for other sizes (can be).");
				}
				Choice.IsEnabled = true;
				Choice.Opacity = size;
			} else {
				Choice.IsEnabled = false;
				Choice.Opacity = 0;
			}
			this.RecalculateSegments();
		}
		/// <summary>
		/// Clamps part into 0..GetCount()-1 with a log, then walks the parts left to right summing
		/// widths. For widths 75, 150 and 75 with part 2, x ends at Bounds.X+225 and width at 75.
		/// An empty list clamps first to -1 and then to 0.
		/// </summary>
		public void GetPartBounds(int part, out float x, out float width) {
			if (!EnsureChoice()) {
				x = 0;
				width = 0;
				return;
			}

			if (part >= GetCount()) {
				Log2.LogStep("Bad part:" + part.ToString());
				part = GetCount()-1;
			}
			if (part < 0) {
				Log2.LogStep("Bad part:" + part.ToString());
				part = 0;
			}
			x = Bounds.X;
			width = 0;
			for (int i=0;i<=part;i++) {
				width = this.GetPartWidth(i);
				if (i<part) {
					x+=width;
				}
			}
		}

		/// <summary>
		/// A selection of -1 is clamped to part 0 by GetPartBounds, so this call returns the first
		/// part's bounds and logs an entry.
		/// </summary>
		public void GetSelectedBounds(out float x, out float width) {
			this.GetPartBounds(GetSelection(), out x, out width);
		}

		//Rendering
		void DrawState(Renderer.State state) {
			// Background pass: the arrow style draws one background with arrows, and the segmented
			// style draws one background per part.
			if (Choice == null) {
				return;
			}
			if (Choice.IsVisible) {
				this.DrawArrows(state);
				return;
			}
			this.DrawParts(state);
			

		}
		/// <summary>
		/// Precedence: one part or none takes the full width, then explicit Widths, then the
		/// widened-selection split, then equal shares. Widened example: W 300 with 3 parts gives
		/// 300/4 = 75 per part and 150 for the selected part, totalling 300. If nothing is selected
		/// (-1), the three parts sum to only 225.
		/// </summary>
		float GetPartWidth(int part) {
			if (!EnsureChoice()) {
				return 0;
			}
			if (Choice.FirstLine<=1) {
				return Bounds.W;
			}
			if (Choice.Widths!=null) {
				return Choice.Widths[part];
			}
			if (Choice.IsEnabled) {
				if (part==Choice.LineCount) {
					return Bounds.W/(Choice.FirstLine+1f)*2f;
				}
				return Bounds.W/(Choice.FirstLine+1f);
			}
			return Bounds.W/Choice.FirstLine;
		}
		/// <summary>
		/// Draws each part's background in turn, advancing x by GetPartWidth, and then draws the
		/// button picture. With no parts it falls back to one plain background.
		/// </summary>
		void DrawParts(Renderer.State state) {
			if (Choice == null) {
				return;
			}
			if (Choice.FirstLine <= 0) {
				this.DrawBackground(state, Bounds.X, Bounds.Y, Bounds.W, Bounds.H);
				return;
			}
			int savedLayer=-1;
			// IsSelected switches DrawLayer to the push-button texture for the parts; the previous
			// value is saved here and restored after the loop.
			if (Choice.IsSelected) {
				savedLayer=DrawLayer;
				DrawLayer=Host.Renderer.GetTextureIndex(Renderer.StandardTexture.PushButton);
			}
			float x=Bounds.X;
			for (int i=0; i<Choice.FirstLine; i++) {						
				float width=this.GetPartWidth(i);
				Renderer.State partState;
				// Input mode 2 ignores hover: while the control is active, the selected part is
				// drawn pressed and the others normal. In other modes, hovering an active control
				// also highlights the unselected parts.
				if (Host.InputSettings.Mode == 2) {
					if (!this.IsActive2) {
						partState = Renderer.State.Disabled;
					}
					else if (Choice.LineCount == i) {
						partState = Renderer.State.Pressed;
					}
					else {
						partState = Renderer.State.Normal;
					}
				} else { 
					if (this.IsHovered && this.IsActive2) {
						if (Choice.LineCount == i) {
							partState=Renderer.State.Pressed;
						} else {
							// In mode 0 the highlight is limited to the part under the pointer,
							// and only on hybrid phone or tablet devices; otherwise in mode 0
							// unselected parts stay normal.
							if (Host.InputSettings.Mode==0) {
								if (DeviceDetector.IsHybridPhoneOrTablet() && Host.PointerPosition.X >= x && Host.PointerPosition.X < x+width) {
									partState=Renderer.State.High;
								} else {
									partState=Renderer.State.Normal;
								}
							} else {
								partState=Renderer.State.High;
							}
						}
					}else {
						// Reached when the control is not both hovered and active; an inactive
						// control draws every part disabled, hovered or not.
						if ( (!this.IsHovered) && this.IsActive2) {
							if (Choice.LineCount == i) {
								partState=Renderer.State.Pressed;
							} else {
								partState=Renderer.State.Normal;
							}
						} else {
							partState=Renderer.State.Disabled;
						}
					}
				}
				//render next
				if (Choice.IsSelected) {
					// The push-button look shows the selected part highlighted rather than
					// pressed, and Margin insets each part on all four sides.
					if (partState==Renderer.State.Pressed) {
						partState=Renderer.State.High;
					}	
					if (Choice.Margin != null) {
						this.DrawBackground(partState, x + Choice.Margin.Value.Left, Bounds.Y + Choice.Margin.Value.Top, width - Choice.Margin.Value.Horizontal, Bounds.H - Choice.Margin.Value.Vertical);
					}
					else {
						this.DrawBackground(partState, x, Bounds.Y, width, Bounds.H);
					}
				} else {
					this.DrawBackground(partState, x, Bounds.Y, width, Bounds.H);
				}
				// Gives the callback each part's index and its unmargined rectangle before x
				// advances.
				if (Choice.ResizeCallback!=null) {
					Choice.ResizeCallback(i, new Dimension(x, Bounds.Y, width, Bounds.H));
				}
				x+=width;
			}
			if (Choice.IsSelected) {
				DrawLayer=savedLayer;
			}
			this.DrawPicture();
		}
		/// <summary>
		/// Draws one background over the full bounds, then the left and right arrows, each centred
		/// vertically and inset by ArrowMargin from its edge. Arrows appear only while the control
		/// is active, and only for the directions CanScrollBack and CanScrollForward allow.
		/// </summary>
		void DrawArrows(Renderer.State state) {
			if (Choice == null) {
				return;
			}
			WindowManager.DialogListItem metrics = this.GetMetrics();
			this.DrawBackground(state, Bounds.X, Bounds.Y, Bounds.W, Bounds.H);
			if (!this.IsActive2) {
				return;
			}
			if (this.CanScrollBack) {
				//render left
				Host.Renderer.DrawTexture(Host.Renderer.GetTextureIndex(Renderer.StandardTexture.LeftArrow), state, Bounds.X+metrics.ArrowMargin, Bounds.Y+Bounds.H/2f-metrics.ArrowHeight/2f,
				                   metrics.ArrowWidth, metrics.ArrowHeight);
			}
			if (this.CanScrollForward) {
				//render right

				Host.Renderer.DrawTexture(Host.Renderer.GetTextureIndex(Renderer.StandardTexture.RightArrow), state, Bounds.X + Bounds.W - metrics.ArrowWidth-metrics.ArrowMargin, Bounds.Y + Bounds.H / 2f - metrics.ArrowHeight / 2f,
				                   metrics.ArrowWidth, metrics.ArrowHeight);
			}
		}
		/// <summary>
		/// Foreground pass that mirrors DrawState: the arrow style draws the caption between the
		/// arrows, and the segmented style draws each part's text.
		/// </summary>
		void DrawContents() {
			if (Choice == null) {
				return;
			}
			if (Choice.IsVisible) {
				this.DrawBorderedContents();
				return;
			}
			this.DrawTextParts();
		}
		/// <summary>
		/// Each part's text is centred in the same rectangle the background pass used. An active
		/// control draws all labels at full colour. An inactive control keeps the selected label at
		/// full colour and halves the alpha of the others.
		/// </summary>
		void DrawTextParts()	{
			if (Choice == null) {
				return;
			}
			if (Choice.FirstLine <= 0) {
				return;
			}
			TextRenderer renderer = Host.Fonts.GetRenderer(Layer, true);
			if (renderer == null) {
				return;
			}
			ColourRGBA? colourOverride = this.GetColourOverride();
			float x=Bounds.X;
			for (int i=0; i<Choice.FirstLine; i++) {
				float width=this.GetPartWidth(i);
				//select colour
				if (this.IsActive2) {
					if (HasTint) {
						renderer.SetColourValue(this.ApplyColourOverride(BaseColour*Tint, colourOverride));
					} else {
						
						renderer.SetColourValue(this.ApplyColourOverride(BaseColour, colourOverride));
					}
				} else {
					if (Choice.LineCount==i) {
						if (HasTint) {
							renderer.SetColourValue(this.ApplyColourOverride(BaseColour*Tint, colourOverride));
						} else {
							renderer.SetColourValue(this.ApplyColourOverride(BaseColour, colourOverride));
						}
					} else {
						if (HasTint) {
							renderer.SetColourValue(this.ApplyColourOverride((BaseColour*Tint).MultiplyAlpha(0.5f), colourOverride));
						} else {
							renderer.SetColourValue(this.ApplyColourOverride(BaseColour.MultiplyAlpha(0.5f), colourOverride));
						}
					}
				}
				WindowManager.DialogListItem metrics=this.GetMetrics();
				LocalizedText text=this.GetText(i);
				if (text != null) {
					// The margin inset applies only with the push-button look, matching DrawParts.
					if (Choice.IsSelected && Choice.Margin != null) {
						Host.DrawText(Layer, TextRenderer.HorizontalAlign.Centre, metrics.VerticalAlign, x+Choice.Margin.Value.Left, Bounds.Y+Choice.Margin.Value.Top, width-Choice.Margin.Value.Horizontal, Bounds.H-Choice.Margin.Value.Vertical, null, text, Controller.IsEnabled(), true, WrapText);
					}
					else {
						Host.DrawText(Layer, TextRenderer.HorizontalAlign.Centre, metrics.VerticalAlign, x, Bounds.Y, width, Bounds.H, null, text, Controller.IsEnabled(), true, WrapText);
					}
				}
				x+=width;
			}
		}
		/// <summary>
		/// Shrinks Bounds on both sides by ArrowMargin+ArrowWidth so that DrawCaption, which reads
		/// Bounds, stays clear of the arrows, then restores the original X and W. With W 200,
		/// ArrowWidth 20 and ArrowMargin 5, the caption starts at X+25 with width 150. Nothing is
		/// drawn when the arrows leave no room.
		/// </summary>
		void DrawBorderedContents() {
			if (Choice == null) {
				return;
			}

			float originalX=Bounds.X;
			float newX=Bounds.X;
			float originalWidth=Bounds.W;
			float newWidth=Bounds.W;

			WindowManager.DialogListItem metrics=this.GetMetrics();

			newX+=metrics.ArrowMargin+metrics.ArrowWidth;
			newWidth-=metrics.ArrowMargin+metrics.ArrowWidth;
			newWidth-=metrics.ArrowMargin+metrics.ArrowWidth;
			if (newWidth<=0) {
				return;
			}
			Bounds.X=newX;
			Bounds.W=newWidth;
				
			DrawCaption();
			Bounds.X=originalX;
			Bounds.W=originalWidth;
		}

		/// <summary>
		/// While Choice.NeedsRefresh is set, moving the pointer onto a different part sends an
		/// activation with IsMerged true for that part; Choice.LineCount itself does not change.
		/// Choice.Revision remembers the last part announced and is reset to -1 when the pointer
		/// leaves, so re-entering the same part announces it again. Returns true only while the
		/// pointer is over a part.
		/// </summary>
		bool ProcessAutoSelect() {
			if (Choice == null) {
				return false;
			}
			if (!Choice.NeedsRefresh) {
				return false;
			}
			int hovered=this.FindHoveredPart(false);
			if (hovered<0) {
				Choice.Revision=-1;
				return false;
			}
			if (hovered!=Choice.Revision) {
				Choice.Revision=hovered;
				if (HasSource(false)) {
					ButtonSnapshot snapshot=this.CreateRequest();
					snapshot.EndIndex = hovered;
					snapshot.IsMerged = true;
					this.Activate(snapshot);
				}
			}
			return true;
		}
		
		/// <summary>
		/// Maps the pointer's X to a part index using GetPartWidth; the pointer's Y is not checked.
		/// Without clamp, any position outside the parts gives -1. With clamp, positions left of
		/// the bounds give 0, and positions right of the bounds or past the last part give the last
		/// index. An empty list gives -1 either way.
		/// </summary>
		int FindHoveredPart(bool clamp) {
			if (!EnsureChoice()) {
				return -1;
			}
			if (Choice.FirstLine <= 0) {
				if (clamp) {
					Log2.LogStep("Empty Choice List (ID =  :" + Label + ")");
				}
				return -1;
			}
			if (Host.PointerPosition.X < Bounds.X) {
				if (clamp) {
					return 0;
				}
				return -1;
			}
			if (Host.PointerPosition.X >= Bounds.X+Bounds.W) {
				if (clamp) {
					return Choice.FirstLine-1;
				}
				return -1;
			}
			float x=Bounds.X;
			for (int i=0; i<Choice.FirstLine; i++) {						
				
				float width=this.GetPartWidth(i);
				float end=x+width;
				if (Host.PointerPosition.X>=x && Host.PointerPosition.X<end) {
					return i;
				}
				x=end;
			}
			if (clamp) {
				return Choice.FirstLine-1;
			}
			return -1;
		}
		
		//events
		bool HandleConfirm(sbyte button, bool pressed) {
			// Only a press of button 0 is handled; releases and other buttons return false.
			if (!EnsureChoice()) {
				return false;
			}
			if (button != 0 || !pressed) {
				return false;
			}
			if (Choice.IsVisible) {
				return this.HandleArrowClick();
			}
			return this.ConfirmChoice();
		}

		
		/// <summary>
		/// Thanks to the clamped hit test, a click anywhere on the control selects some part. The
		/// changed flag is computed before SetSelection overwrites LineCount, and mode 2 activates
		/// only when the index changes.
		/// </summary>
		bool ConfirmChoice() {
			if (!EnsureChoice()) {
				return false;
			}
			int index = this.FindHoveredPart(true);
			if (index<0) {
				return false;
			}
			bool changed;
			if (index != Choice.LineCount) {
				changed = true;
			} else {
				changed = false;
			}
			// SetSelection can run activation and update callbacks; ValueChanged is raised only if
			// the control still has the same Host afterwards.
			WindowManager host=this.Host;
			this.SetSelection(index, (sbyte)2);
			if (changed && this.Host == host) {
				this.RaiseEvent(WindowManager.ControlEvent.ValueChanged);
			}
			return true;
		}
		/// <summary>
		/// Each hit zone is ArrowWidth+ArrowMargin wide at its end and ArrowHeight tall, centred
		/// vertically, and counts only when that direction can scroll. A hit moves the selection
		/// one step and always raises ValueChanged. A step that would leave 0..FirstLine-1 is
		/// refused and returns false.
		/// </summary>
		bool HandleArrowClick() {
			if (!EnsureChoice()) {
				return false;
			}
			float pointerX=Host.PointerPosition.X;
			float pointerY=Host.PointerPosition.Y;
			float arrowWidth;
			float halfHeight;
			int target;
			sbyte step;
			WindowManager.DialogListItem metrics=GetMetrics();
			arrowWidth=metrics.ArrowWidth+metrics.ArrowMargin;
			halfHeight=metrics.ArrowHeight/2f;
			if (Choice.FirstLine <= 0) {
				return false;
			}

			if (CanScrollBack && pointerX>=Bounds.X && pointerX<Bounds.X+arrowWidth && pointerY>=Bounds.Y+Bounds.H/2f-halfHeight && pointerY<Bounds.Y+Bounds.H/2f+halfHeight) {
				step=-1;
			} else {
				if (CanScrollForward && pointerX>=Bounds.X+Bounds.W-arrowWidth && pointerX<Bounds.X+Bounds.W && pointerY>=Bounds.Y+Bounds.H/2f-halfHeight && pointerY<Bounds.Y+Bounds.H/2f+halfHeight) {
					step=1;
				} else {
					return false;
				}
			}
			target=Choice.LineCount+step;
			if (target<0 || target>=Choice.FirstLine) {
				return false;
			}
			this.SetSelection(target, (sbyte)2);
			this.RaiseEvent(WindowManager.ControlEvent.ValueChanged);
			return true;
		}
		/// <summary>
		/// Enter cycles forward and wraps from the last part to 0; with 3 parts, 2 becomes 0.
		/// Right/Down and Left/Up move one step and stop at the ends without wrapping, so from -1
		/// only Right, Down or Enter move, to 0. These keys return true even when nothing moved,
		/// and ValueChanged is raised only on a change.
		/// </summary>
		bool HandleKeyNavigation(KeyCode key) {
			if (!EnsureChoice()) {
				return false;
			}
			sbyte step;
			if (key == KeyCode.Enter) {
				step=2;//handled below
			} else {
				if (key == KeyCode.Left || key==KeyCode.Up) {
					step=-1;
				} else {
					if (key == KeyCode.Right || key==KeyCode.Down) {
						step=1;
					} else {
						return false;
					}
				}
			}
			if (step==0) {
				return false;
			}
			int previous=Choice.LineCount;
			if (step==2) {
				if (Choice.LineCount<Choice.FirstLine-1) {
					this.SetSelection(Choice.LineCount+1, (sbyte)2);
				} else {
					this.SetSelection(0, (sbyte)2);
				}
			} else {
				if (step==1) {
					if (Choice.LineCount<Choice.FirstLine-1) {
						this.SetSelection(Choice.LineCount+1, (sbyte)2);
					}
				} else {
					if (Choice.LineCount>0) {
						this.SetSelection(Choice.LineCount-1, (sbyte)2);
					}
				}
			}
			if (Choice.LineCount != previous) {
				this.RaiseEvent(WindowManager.ControlEvent.ValueChanged);
			}
			return true;
		}
		/// <summary>
		/// When this control has focus, only Confirm is consumed. On release it selects the index
		/// the host reports as pointed, if that is a valid part other than the current one. Without
		/// focus, Confirm maps to Enter, the left shoulder and trigger to Left, and the D-pad and
		/// stick to Left or Right. Actions fire on release, but presses of these buttons still
		/// report handled.
		/// </summary>
		bool HandleInputEvent(WindowManager.GamepadInput input) {
			if (!EnsureChoice()) {
				return false;
			}
			if (this.Host.GetFocusedControl() == this) {
				if (input.Button == WindowManager.GamepadButton.Confirm) {
					if (!input.IsDown) {
						int? pointed=this.Host.GetPointedIndex();
						if (pointed != null && pointed != this.Choice.LineCount && pointed >= 0 && pointed <= Choice.FirstLine-1) {
							this.SetSelection((int)pointed, (sbyte)2);
							this.RaiseEvent(WindowManager.ControlEvent.ValueChanged);
						}
					}
					return true;
				}
				return false;
			}
			switch (input.Button) {
				case WindowManager.GamepadButton.Confirm:
					if (!input.IsDown) {
						this.HandleKeyNavigation(KeyCode.Enter);
					}
					return true;
				case WindowManager.GamepadButton.ShoulderLeft:
				case WindowManager.GamepadButton.TriggerLeft:
					if (!input.IsDown) {
						this.HandleKeyNavigation(KeyCode.Left);
					}
					return true;
				case WindowManager.GamepadButton.DPadLeft:
				case WindowManager.GamepadButton.DPadRight:
				case WindowManager.GamepadButton.StickLeft:
				case WindowManager.GamepadButton.StickRight:
					if (!input.IsDown) {
						if (input.Button==WindowManager.GamepadButton.DPadLeft) {
							this.HandleKeyNavigation(KeyCode.Left);
						}
						if (input.Button==WindowManager.GamepadButton.DPadRight) {
							this.HandleKeyNavigation(KeyCode.Right);
						}
						if (input.Button==WindowManager.GamepadButton.StickLeft) {
							this.HandleKeyNavigation(KeyCode.Left);
						}
						if (input.Button==WindowManager.GamepadButton.StickRight) {
							this.HandleKeyNavigation(KeyCode.Right);
						}
						
					}
					return true;
				default:
					return false;
			}
		}
		
		/// <summary>
		/// Axis values beyond ±0.5 step left or right, limited by ThrottleRepeat to one step per
		/// 0.4 s. A deflected axis reports handled even when the throttle blocks the step.
		/// </summary>
		bool HandleAxis(float value) {
			if (!EnsureChoice()) {
				return false;
			}
			if (value<-0.5f) {
				if (this.ThrottleRepeat(false)) {
					this.HandleKeyNavigation(KeyCode.Left);
				}
				return true;
			}
			if (value>0.5f) {
				if (this.ThrottleRepeat(false)) {
					this.HandleKeyNavigation(KeyCode.Right);
				}
				return true;
			}
			return false;
		}
		#endregion

		/// <summary>
		/// A non-zero Alignment2 marks a pending step that UpdateChoice continues: HandleDrag for
		/// Slash and ApplyJumpPosition for Newline.
		/// </summary>
		internal bool HasPendingStep() {
			return this.Alignment2 != 0;
		}

		/// <summary>
		/// Sets SendOnChange, which makes default-kind buttons in ProcessAction activate on the
		/// press as well as on the release.
		/// </summary>
		internal void SetFrozen(bool value=true) {
			this.SendOnChange = value;
		}
		/// <summary>
		/// Returns sources, handlers, offsets and flags to their defaults; NextRepeatTime and
		/// IsPressed are not reset here.
		/// </summary>
		void ResetState2() {
			this.Alignment2 = 0;
			this.CachedStartX = 0;
			this.CachedEndX = 0;
			this.GridSource = null;
			this.ListSource = null;
			this.OnPressController = null;
			this.OnPressSelf = null;
			this.UpdateHandler=null;
			this.AnalogHandler = null;
			this.Offsets[0] = 0;
			this.Offsets[1] = 0;
			this.NeedsRefresh = false;
			this.SendOnChange = false;
			this.KeyHandler = null;
			this.InputHandler = null;
		}

		/// <summary>
		/// The explicit reset also covers uninitialised buttons, for which ClearPending returns
		/// without doing anything.
		/// </summary>
		void Deactivate2() {
			this.ClearPending();
			this.Alignment2 = 0;
		}

		//event template
		bool CanInteract(bool requireHover = false) {
			// Shared gate for every input entry point: the button must be initialised, active and
			// available, and also hovered when requireHover is set.
			if (!this.IsInitialised) {
				return false;
			}
			if (!this.IsActive2) {
				return false;
			}
			if (!this.IsAvailable) {
				return false;
			}
			if (requireHover && !this.IsHovered) {
				return false;
			}
			// A Mark (PushButton) is initialised only once it has a close button, which it
			// then handles.
			switch (Kind) {
				case ButtonKind.Space:
				case ButtonKind.Close:
				case ButtonKind.Brace:
					return false;

			}
			return true;
		}
		/// <summary>
		/// When interaction is no longer possible, any half-finished press or pending step is
		/// dropped, so a later release cannot complete it. Non-zero buttons are left for other
		/// handling.
		/// </summary>
		protected bool ValidateAction(sbyte button, bool pressed, byte source) {
			if (!this.CanInteract(true)) {
				if (IsPressed) {
					IsPressed = false;
				}
				if (this.Alignment2!=0) {
					this.Alignment2=0;
				}
				return false;
			}
			//sys events
			if (button != 0) {
				//sys event
				return false;
			}
			return true;
		}
		/// <summary>
		/// Dispatches a validated button-0 action by Kind after notifying the host of input. For
		/// kinds without their own handler, a press sets IsPressed and the release activates the
		/// button, or runs HandleMousePress for Comma. A release with no recorded press does
		/// nothing, and a release while a step is pending only clears that step and returns false.
		/// </summary>
		internal virtual bool ProcessAction(sbyte button, bool pressed, byte source, bool secondary) {
			if (!this.ValidateAction(button, pressed, source)) {
				return false;
			}
			this.Host.NotifyInput();

			switch (Kind) {
				case ButtonKind.Dash:
					this.HandleListButton(button, pressed);
					return true;
				case ButtonKind.Plus:
					this.SetFromArrow(button, pressed);
					return true;
				case ButtonKind.Star:
					return this.HandleConfirm(button, pressed);
				case ButtonKind.Slash:
					this.OnPointerButton(button, pressed);
					return true;
				case ButtonKind.Newline:
					this.HandleJump(button, pressed);
					return true;
				default:
					if (Alignment2 != 0 && !pressed) {
						Alignment2=0;
						return false;	
					}
					if (pressed) {
						IsPressed=true;
						if (SendOnChange) {
							this.Activate(null);
						}
					} else {
						if (IsPressed) {
							//delayed, device may be still down or something :)
							IsPressed = false;
							if (Kind == ButtonKind.Comma) {
								HandleMousePress();
							} else {
								this.Activate(null);
							}
						}
					}
					return true;
			}

		}

		/// <summary>
		/// Aborts interaction in progress: closes an open list for Dash buttons and clears the
		/// press and any pending step.
		/// </summary>
		internal virtual void ClearPending() {
			if (!this.IsInitialised) {
				return;
			}
			if (Kind == ButtonKind.Dash) {
				this.CloseList(false, false);
			}
			if (this.IsPressed) {
				this.IsPressed = false;
			}
			Alignment2=0;
		}
		
		protected bool CanInteractNow() {
			if (!this.CanInteract()) {
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// A pending Slash step continues through HandleDrag. A pending Newline step applies its
		/// jump position and then returns false, because the second switch has no Newline case. Any
		/// other pending step is cleared. Without a pending step, Dash buttons scroll and Star
		/// buttons run hover auto-select.
		/// </summary>
		internal virtual bool UpdateChoice() {
			if (!this.CanInteractNow()) {
				return false;
			}
			if (this.Alignment2 != 0) {
				switch (this.Kind) {
					case ButtonKind.Slash:
						return HandleDrag();
					case ButtonKind.Newline:
						ApplyJumpPosition();
						break;
					default:
						this.Alignment2 = 0;
						return true;
				}
			}
			switch (this.Kind) {
				case ButtonKind.Dash:
					return this.UpdateScroll();
				case ButtonKind.Star:
					return this.ProcessAutoSelect();
			}

			return false;
		}

		internal bool CanHandleClick() {
			if (!this.CanInteract(true)) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// An interaction counts as held for an active Comma button, an open Dash list, or a
		/// pending step on a Slash, Bracket or Newline button.
		/// </summary>
		internal virtual bool IsActionHeld() {
			if (!this.CanHandleClick()) {
				return false;
			}
			switch (this.Kind) {
				case ButtonKind.Comma:
					return this.IsActive();
				case ButtonKind.Dash:
					return this.IsListOpen();
				case ButtonKind.Slash:
					return this.Alignment2 != 0;
				case ButtonKind.Bracket:
					return this.Alignment2 != 0;
				case ButtonKind.Newline:
					return this.Alignment2 != 0;

			}
			return false;
		}
		
		internal bool CanHandleAnalog() {
			if (!this.CanInteract(true)) {
				return false;
			}
			return true;
		}
		/// <summary>
		/// A custom AnalogHandler replaces the built-in Dash and Slash scrolling entirely.
		/// </summary>
		internal virtual bool HandleAnalog(float value) {
			if (!this.CanHandleAnalog()) {
				return false;
			}
			if (this.AnalogHandler != null) {
				return this.AnalogHandler(value);
			}
			switch (this.Kind) {
				case ButtonKind.Dash:
					return this.ScrollList(value);
				case ButtonKind.Slash:
					return this.ScrollBy(value);

			}
			return false;
		}

		internal bool CanHandleKey() {
			if (!this.CanInteract(true)) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Snapshot slot 0 is set before the Kind handler runs. If IsSnapshotValid(0) is false
		/// afterwards, the result is returned without consulting the fallback KeyHandler. Word
		/// buttons only report Enter and Space as handled here, without activating.
		/// </summary>
		internal virtual bool HandleKey(KeyCode key) {
			if (!this.CanHandleKey()) {
				return false;
			}
			
			this.SetSnapshot(0);

			
			bool handled=false;
			switch (this.Kind) {
				
				case ButtonKind.Word:
					handled=this.IsConfirmKey(key);
					break;
				case ButtonKind.Plus:
					handled=this.HandleKey3(key);
					break;
				case ButtonKind.Star:
					handled=this.HandleKeyNavigation(key);
					break;
				case ButtonKind.Comma:
					handled=this.HandleKeyCommand2(key);
					break;
				case ButtonKind.Slash:
					handled=this.HandleKey4(key);
					break;
				case ButtonKind.Dash:
					handled=this.HandleListKey(key);
					break;
				case ButtonKind.Newline:
					handled=this.HandleKey2(key);
					break;
				case ButtonKind.Space:
					break;
				case ButtonKind.Colon:
					break;
				case ButtonKind.Period:
					break;
				case ButtonKind.Quote:
					break;
				default:
					break;
			}
			if (!this.IsSnapshotValid(0)) {
				return handled;
			}
			return this.ResolveKey(key, handled);
		}
		/// <summary>
		/// The fallback KeyHandler runs only for keys the Kind handler did not take.
		/// </summary>
		protected bool ResolveKey(KeyCode key, bool handled ) {
			if (handled) {
				return true;
			}
			if (this.KeyHandler!=null) {
				return this.KeyHandler(key, this);
			}
			return handled;
		}
		
		bool IsConfirmKey(KeyCode key) {
			if (key == KeyCode.Enter || key==KeyCode.Space) {
				return true;
			}
			return false;
		}
		bool CanHandleChar() {
			if (!this.CanInteract(true)) {
				return false;
			}
			return true;
		}
		/// <summary>
		/// Enter and Space activate with a fresh request that carries the label and the
		/// controller's tooltip.
		/// </summary>
		bool HandleConfirmKey(KeyCode key) {
			if (key == KeyCode.Enter || key==KeyCode.Space) {
				this.Activate(this.CreateRequest());
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Key releases are never reported as handled.
		/// </summary>
		internal virtual bool HandleKeyUp(KeyCode key) {
			this.CanHandleChar();
			return false;
		}

		/// <summary>
		/// Only Comma buttons accept typed characters.
		/// </summary>
		internal virtual bool HandleChar(char character) {
			if (!this.CanHandleKey()) {
				return false;
			}
			if (this.Kind == ButtonKind.Comma) {
				return InsertCharacter(character, null);
			}
			
			return false;
		}

		bool CanHandleEvent() {
			if (!this.CanInteract(true)) {
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// A custom InputHandler sees the input first; when it returns false, the input falls
		/// through to the Kind-specific handler. Colon, Period, Bracket, Tab and Symbol kinds log a
		/// note and return false.
		/// </summary>
		internal virtual bool HandleEvent(WindowManager.GamepadInput input) {
			if (!this.CanHandleEvent()) {
				return false;
			}
			if (this.InputHandler != null) {
				if (this.InputHandler(this, input)) {
					return true;
				}
			}

			switch (this.Kind) {
				
				case ButtonKind.Word:
					return this.HandleButton(input);
				case ButtonKind.Dash:
					return this.HandleListInput(input);
				case ButtonKind.Plus:
					return this.HandleInput(input);
				case ButtonKind.Star:
					return this.HandleInputEvent(input);
				case ButtonKind.Slash:
					return this.HandleInput2(input);
				case ButtonKind.Comma:
					return HandleInputEvent2(input);
				case ButtonKind.Colon:
				case ButtonKind.Period:
				case ButtonKind.Bracket:
				case ButtonKind.Tab:
				case ButtonKind.Symbol:
					Log2.LogNoteH(null);
					break;

			}
			
			return false;
		}
		
		/// <summary>
		/// Dash and Slash buttons use the vertical axis, and Star and Comma buttons the horizontal
		/// one.
		/// </summary>
		internal virtual bool HandleAnalogPair(float x, float y) {
			if (!this.CanHandleEvent()) {
				return false;
			}
			switch (this.Kind) {

				case ButtonKind.Dash:
					return this.ScrollListAxis(y);
				case ButtonKind.Star:
					return this.HandleAxis(x);
				case ButtonKind.Slash:
					return this.ApplyScroll(y);
				case ButtonKind.Comma:
					return this.HandleAxis2(x);
				case ButtonKind.Colon:
				case ButtonKind.Period:
				case ButtonKind.Bracket:
				case ButtonKind.Tab:
				case ButtonKind.Symbol:
					Log2.LogNoteH(null);
					break;

			}
			return false;
		}


		/// <summary>
		/// Returns true at most once per interval: 0.2 s when fast, otherwise 0.4 s. The first call
		/// succeeds at once and arms NextRepeatTime. For example, with calls at 0, 0.3 and 0.45 s
		/// in slow mode, only the first and last pass. NextRepeatTime is not cleared here, so a new
		/// deflection within the interval is still throttled.
		/// </summary>
		internal bool ThrottleRepeat(bool fast) {
			if (NextRepeatTime==null) {
				this.NextRepeatTime=System.DateTime.Now.AddSeconds(fast ? 0.2f : 0.4f);
				return true;
			}
			if (System.DateTime.Now>=NextRepeatTime) {
				NextRepeatTime=DateTime.Now.AddSeconds(fast ? 0.2f : 0.4f);
				return true;
			}
			return false;
		}
		/// <summary>
		/// Confirm activates on release through HandleConfirmKey; the press only queries
		/// IsConfirmKey. Escape is not a confirm key, so Cancel never activates: a first press and
		/// a release return false, while a repeated press returns true.
		/// </summary>
		internal bool HandleButton(WindowManager.GamepadInput input) {
			switch (input.Button) {
				case WindowManager.GamepadButton.Confirm:
					if (input.IsDown) {
						if (!input.IsRepeat) {
							this.IsConfirmKey(KeyCode.Enter);
						}
					} else {
						this.HandleConfirmKey(KeyCode.Enter);
					}
					return true;
				case WindowManager.GamepadButton.Cancel:
					if (input.IsDown) {
						if (!input.IsRepeat) {
							return this.IsConfirmKey(KeyCode.Escape);
						}
					} else {
						return this.HandleConfirmKey(KeyCode.Escape);
					}
					return true;
				default:
					return false;
			}
		}

		#region init
		/// <summary>
		/// Each source setter installs one source and clears the others, so grid, list, tree and
		/// text sources stay mutually exclusive. It also resets Offsets, sets NeedsRefresh and
		/// updates interactability. When checkController is true and a controller already provides
		/// an action, a non-null handler is refused with a log entry and false.
		/// </summary>
		public bool SetGridSource(ActionHandler handler, int first=0, int second=0, bool checkController = false) {
			if (checkController && handler!=null) {
				if (Controller!=null && Controller.GetAction(false)!=null) {
					Log2.LogStep("Use controller");
					return false;
				}
			}
			this.GridSource=handler;
			this.ListSource=null;
			this.OnPressController = null;
			this.OnPressSelf = null;
			this.Offsets[0]=first;
			this.Offsets[1]=second;
			this.NeedsRefresh=true;
			this.UpdateInteractable();
			return true;
		}
		/// <summary>
		/// Applies the same exclusivity as SetGridSource, storing the handler in OnPressSelf and
		/// zeroing the offsets.
		/// </summary>
		public bool SetTextSource(ChangedHandler handler, bool checkController=false) {
			if (checkController && handler!=null) {
				if (Controller!=null && Controller.GetAction(false)!=null) {
					Log2.LogStep("Use controller");
					return false;
				}
			}
			this.GridSource = null;
			this.ListSource = null;
			this.OnPressController = null;
			this.OnPressSelf=handler;
			this.Offsets[0] = 0;
			this.Offsets[1] = 0;
			this.NeedsRefresh = true;
			this.UpdateInteractable();
			return true;
		}
		/// <summary>
		/// Unlike the grid and text setters, this setter always applies the controller check to a
		/// non-null source.
		/// </summary>
		public bool SetListSource(ListSource2 source) {
			if (source!=null && Controller!=null && Controller.GetAction(false)!=null) {
				Log2.LogStep("Use controller");
				return false;
			}
			this.ListSource=source;
			this.OnPressController = null;
			this.GridSource = null;
			this.OnPressSelf = null;
			this.Offsets[0] = 0;
			this.Offsets[1] = 0;
			this.NeedsRefresh = true;
			this.UpdateInteractable();
			return true;
		}
		/// <summary>
		/// Stores the handler in OnPressController and applies the same unconditional controller
		/// check as SetListSource.
		/// </summary>
		public bool SetTreeSource(ContextHandler handler) {
			if (handler!=null && Controller!=null && Controller.GetAction(false)!=null) {
				Log2.LogStep("Use controller");
				return false;
			}
			this.ListSource=null;
			this.OnPressController = handler;
			this.GridSource = null;
			this.OnPressSelf = null;
			this.Offsets[0] = 0;
			this.Offsets[1] = 0;
			this.NeedsRefresh = true;
			this.UpdateInteractable();
			return true;
		}
		/// <summary>
		/// Clears NeedsRefresh as well, unlike the setters, which set it.
		/// </summary>
		public void ClearSource() {
			this.GridSource = null;
			this.ListSource = null;
			this.OnPressController = null;
			this.OnPressSelf = null;
			this.Offsets[0] = 0;
			this.Offsets[1] = 0;
			this.NeedsRefresh = false;
			this.UpdateInteractable();
		}

		public void SetAnalogHandler(AnalogHandler2 handler) {
			this.AnalogHandler=handler;
		}
		public void SetInputHandler(InputFilterHandler handler) {
			this.InputHandler=handler;
		}
		public void SetUpdateHandler(ButtonCallback handler) {
			this.UpdateHandler=handler;
		}
		internal virtual bool HasUpdateHandler() {
			return this.UpdateHandler != null;
		}

		internal virtual void RaiseUpdate() {
			if (this.UpdateHandler != null) {
				this.UpdateHandler(this);
			}
		}
		/// <summary>
		/// Returns true when no update handler is set. Otherwise the handler runs between
		/// SetSnapshot(3) and IsSnapshotValid(3), and that check's result is returned.
		/// </summary>
		internal bool NotifyChanged() {
			if (!this.HasUpdateHandler()) {
				return true;
			}
			this.SetSnapshot(3);
			this.RaiseUpdate();
			return this.IsSnapshotValid(3);
		}
		#endregion

		/// <summary>
		/// A controller action counts as a source unless ignoreController is set. SetSelection and
		/// ProcessAutoSelect pass false, so they also activate controller-driven buttons.
		/// </summary>
		public bool HasSource(bool ignoreController=false) {
			if (!ignoreController) {
				if (this.Controller != null && this.Controller.GetAction(false) != null) {
					return true;
				}
			}
			if (this.GridSource!=null || this.ListSource!=null || this.OnPressController!=null || this.OnPressSelf!=null) {
				return true;
			}
			return false;
		}
		/// <summary>
		/// Builds the request passed to Activate; SetSelection and ProcessAutoSelect fill in
		/// EndIndex and IsMerged afterwards.
		/// </summary>
		internal ButtonSnapshot CreateRequest() {
			ButtonSnapshot snapshot = new ButtonSnapshot();
			snapshot.Caption = this.Label;
			if (Controller != null) {
				snapshot.Tooltip = this.Controller.Tooltip;
			}
			snapshot.Owner=this;
			return snapshot;
		}

	}

}
