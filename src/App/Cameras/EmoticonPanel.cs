/*
 * Shows a popup grid of fifteen emoticons above an anchor point, turns pointer and touch events
 * into a chosen emoticon, and draws emoticons inline with text. The constructor slices one sprite
 * sheet into texture coordinates. Show, HandleInput, Draw and Hide share the open flag, anchor and
 * pointer, and all slot geometry comes from GetSlotBounds. The texture is loaded lazily by Show or
 * DrawEmoticon, and Show marks it for release on hide only when Show loaded it itself. The static
 * helpers convert between emoticons and their text forms and split a string into text and emoticon
 * tokens for LayoutTokens.
 */
namespace App.Cameras
{
	using System.Collections.Generic;
	using System.Text.RegularExpressions;
	using Utilities;
	using App.Widgets;
	using Engine;

	public class EmoticonPanel
	{
		public EmoticonPanel(
			DisplayProfile display,
			bool unused = false) {
			this.display = display;
			this.coords = new Engine.TexCoords[EmoticonCount];
			var columns = 4;
			var rows = 4;
			var cellWidth = 1.0f / columns;
			var cellHeight = 1.0f / rows;
			// The sheet is a 4 by 4 grid of 0.25-wide cells read row by row: cells 0 to 14 hold
			// the emoticons in enum order and cell 15 holds the panel background. For example,
			// index 6 is row 1, column 2, giving u from 0.5 to 0.75 and v from 0.25 to 0.5.
			for(var row = 0; row < rows; row++) {
				for(var column = 0; column < columns; column++) {
					var index = row * columns + column;
					if(index < EmoticonCount) {
						this.coords[index] = new Engine.TexCoords(
							column * cellWidth,
							row * cellHeight,
							(column * cellWidth) + cellWidth,
							(row * cellHeight) + cellHeight);
					} else if(index == EmoticonCount) {
						// Only the first cell after the emoticons is taken as the background; with
						// 15 emoticons that is the last cell, at row 3, column 3.
						this.backgroundCoords = new Engine.TexCoords(
							column * cellWidth,
							row * cellHeight,
							(column * cellWidth) + cellWidth,
							(row * cellHeight) + cellHeight);
					}
				}
			}
		}

		/// <summary>
		/// Any current texture is released first, so calling this again reloads the sheet; on a
		/// failed load the texture stays null and the result is false.
		/// </summary>
		public bool TryOpen() {
			var opened = true;
			this.ReleaseRenderer();
			this.texture = new Texture(this.display, null, false);
			var path = EmoticonPanel.TexturePath;
			if(!this.texture.Load(path, true, Texture.RenderPass.Default)) {
				this.texture = null;
				opened = false;
			}
			return opened;
		}

		public void ReleaseRenderer() {
			if(this.texture != null) {
				this.texture.Release();
				this.texture = null;
			}
		}

		public Texture GetRenderer() {
			return this.texture;
		}

		public TexCoords GetCoords(Emoticon emoticon) {
			return ArrayUtil.GetAt(this.coords, (int)emoticon, true, true);
		}

		public void Show(
			float x,
			float y,
			EmoticonHandler handler) {
			// A texture loaded here is marked to be freed on Hide or on selection; a texture
			// already held, for example after DrawEmoticon, stays loaded after the panel closes.
			if(this.texture == null) {
				this.TryOpen();
				this.releaseOnHide = true;
			} else
				this.releaseOnHide = false;
			this.anchor = new IVector2d((int)x, (int)y);
			this.isOpen = true;
			this.handler = handler;
			// The pointer is parked far off screen so no slot is drawn highlighted until the first
			// move or press.
			this.pointer.Set(-1000, -1000);
		}

		/// <summary>
		/// Passing release frees the texture even when Show did not load it.
		/// </summary>
		public void Hide(bool release = false) {
			this.isOpen = false;
			if(release || this.releaseOnHide)
				this.ReleaseRenderer();
		}

		public bool IsOpen() {
			return this.isOpen;
		}

		/// <summary>
		/// Returns true when the panel consumes the event. While open, every move is consumed. A
		/// press, release or touch is consumed only when it lands on a slot, and only a release
		/// (MouseUp or an event with IsDown false) selects, so a press alone just moves the
		/// highlight.
		/// </summary>
		public bool HandleInput(InputEvents.InputEvent input) {
			if(!this.isOpen)
				return false;
			var area = this.display.ScreenArea;
			if(input.Kind == InputEvents.InputKind.MouseMove || input.Kind == InputEvents.InputKind.TouchMove) {
				// Positions are mapped through the display's screen area into the coordinate space
				// that slot bounds are tested in.
				this.pointer.X = (int)area.InterpolateX(input.Position.X);
				this.pointer.Y = (int)area.InterpolateY(input.Position.Y);
				return true;
			} else if(input.Kind == InputEvents.InputKind.MouseDown || input.Kind == InputEvents.InputKind.MouseUp 
				|| input.Kind == InputEvents.InputKind.Touch) {
				this.pointer.X = (int)area.InterpolateX(input.Position.X);
				this.pointer.Y = (int)area.InterpolateY(input.Position.Y);
				for(var slot = 0; slot < EmoticonCount; slot++) {
					var bounds = this.GetSlotBounds(slot);
					if(bounds.HasValue
						&& DimensionExtensions.ContainsPoint(bounds.GetValueOrDefault(), this.pointer)) {
						if(input.Kind == InputEvents.InputKind.MouseUp || !input.IsDown) {
							// The panel closes and frees a texture it loaded before the handler
							// runs, so a handler that calls Show starts from a closed panel.
							this.isOpen = false;
							if(this.releaseOnHide) {
								this.releaseOnHide = false;
								this.ReleaseRenderer();
							}
							this.handler?.Invoke((Emoticon)slot);
						}
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Steps frame through 0 to 14 and back to 0, one step per call on which IsTimeElapsed
		/// reports the 1.0 interval has passed, with lastFrameTime passed by reference.
		/// </summary>
		public void AdvanceFrame() {
			if(this.display.IsTimeElapsed(ref this.lastFrameTime, 1.0d)) {
				this.frame++;
				if(this.frame >= EmoticonCount)
					this.frame = 0;
			}
		}

		/// <summary>
		/// Nothing is drawn unless the panel is open and the texture is loaded.
		/// </summary>
		public void Draw() {
			if(!this.isOpen)
				return;
			if(this.texture == null)
				return;
			using(new BlendModes.RenderScope(
				this.display.Renderer, true, false, true)) {
				// The background spans from the top-left of slot 0 to the bottom-right of slot 14,
				// is grown by 7 on each side and is drawn as a framed sprite from the background
				// cell.
				var first = this.GetSlotBounds(0);
				var last = this.GetSlotBounds(14);
				if(first.HasValue && last.HasValue) {
					var left = first.Value.X;
					var top = first.Value.Y;
					var width = last.Value.Right - first.Value.X;
					var height = last.Value.Bottom - first.Value.Y;
					var background = new Engine.Dimension(left, top, width, height);
					this.texture.SetTexCoords(this.backgroundCoords, false);
					this.texture.DrawFramed(DimensionExtensions.Inflate(background, 7.0f), 5.0f, 5.0f, 0.04f, 0.04f, true, false);
				}
				// Slots are drawn in 3 rows of 5, and the slot under the pointer is drawn inflated
				// by 3 as a hover highlight.
				for(var row = 0; row < 3; row++) {
					for(var column = 0; column < 5; column++) {
						var index = row * 5 + column;
						if(index > EmoticonCount)
							continue;
						var bounds = this.GetSlotBounds(index);
						if(!bounds.HasValue)
							continue;
						if(DimensionExtensions.ContainsPoint(bounds.Value, this.pointer))
							this.texture.SetBounds(DimensionExtensions.Inflate(bounds.Value, 3.0f));
						else
							this.texture.SetBounds(bounds.Value);
						this.texture.SetTexCoords(this.coords[index], false);
						this.texture.Draw();
					}
				}
			}
		}

		/// <summary>
		/// Draws one emoticon into the given bounds, apart from the popup. The texture is loaded on
		/// first use, and values outside 0 to 14 are logged and skipped.
		/// </summary>
		public void DrawEmoticon(
			Emoticon emoticon,
			Dimension bounds,
			float scale = 1.0f,
			bool transformed = true) {
			if(this.texture == null)
				if(!this.TryOpen())
					return;
			if(emoticon < Emoticon.Happy || (int)emoticon >= EmoticonCount) {
				Log2.LogNoteE(null);
				return;
			}
			// The batch is ended only when this call began it, so a caller already drawing inside
			// a batch keeps it open.
			var begun = this.display.Renderer.EnsureBegun();
			if(scale != 1.0f)
				this.texture.SetScale(scale);
			this.texture.SetTexCoords(this.coords[(int)emoticon], false);
			this.texture.DrawAt(bounds, transformed);
			// Scale goes back to 1 so later draws from the shared texture are not scaled.
			if(scale != 1.0f)
				this.texture.SetScale(1.0f);
			if(begun)
				this.display.Renderer.End();
		}

		/// <summary>
		/// Returns null for slots outside 0 to 14. Cells are 30 by 30, or 20 by 20 when
		/// DeviceDetector.IsHybridDesktopOrOff is true, and are widened by 1.7777779 (30 becomes
		/// 53) when the layout is Unset. The 5 by 3 grid is centred horizontally on the anchor,
		/// kept at least 8 from the left and placed 12 above it. Example: anchor (200, 300) and
		/// 30-wide cells give a 162 by 100 panel at left 119, top 188, so slot 7, at row 1 and
		/// column 2, lands at (185, 223).
		/// </summary>
		private Dimension? GetSlotBounds(int slot) {
			if(slot < 0 || slot >= EmoticonCount) {
				Log2.LogNoteE(null);
				return null;
			}
			var width = 30;
			var height = 30;
			if(DeviceDetector.IsHybridDesktopOrOff()) {
				width = 20;
				height = 20;
			}
			if(this.display.IsLayout(DisplayProfile.Layout.Unset))
				width = MathUtil.RoundToInt(width * 1.7777779f);
			var panelWidth = width * 5 + 12;
			var panelHeight = height * 3 + 10;
			var left = this.anchor.X - panelWidth / 2;
			if(left < 8)
				left = 8;
			var top = this.anchor.Y - panelHeight - 12;
			// The column gap of 3 and row gap of 5 account for the 12 and 10 added to the panel
			// size (4 gaps of 3 and 2 gaps of 5).
			var row = slot / 5;
			var column = slot - (row * 5);
			var x = left + column * (width + 3);
			var y = top + row * (height + 5);
			return new Engine.Dimension(x, y, width, height);
		}

		/// <summary>
		/// Gives one text form per emoticon, each of which ParseEmoticon maps back to the same
		/// value; unknown values are logged and give "?", which does not parse.
		/// </summary>
		public static string EmoticonToText(Emoticon emoticon) {
			switch(emoticon) {
			case Emoticon.Happy:
				return ":-)";
			case Emoticon.VeryHappy:
				return "=)";
			case Emoticon.SuperHappy:
				return "=D";
			case Emoticon.HappyWink:
				return ";-)";
			case Emoticon.Cool:
				return "B-)";
			case Emoticon.Rasp:
				return ":-P";
			case Emoticon.Confused:
				return "?:|";
			case Emoticon.Unhappy:
				return ":-(";
			case Emoticon.Crying:
				return ":-<";
			case Emoticon.NotAmused:
				return ":-/";
			case Emoticon.Shocked:
				return ":-O";
			case Emoticon.Embarrased:
				return ":\")";
			case Emoticon.Neutral:
				return ":-|";
			case Emoticon.Thinking:
				return ":?";
			case Emoticon.Unsure:
				return ":-?";
			default:
				Log2.LogNoteE(null);
				return "?";
			}
		}

		/// <summary>
		/// The whole text is matched against a fixed list of forms, several of which map to one
		/// emoticon, so ":)" and ":-)" both give Happy; empty or unknown text gives null.
		/// </summary>
		public static Emoticon? ParseEmoticon(string text) {
			if(StringUtil.IsEmpty(text))
				return null;
			if(StringUtil.AreEqual(text, ":-)"))
				return Emoticon.Happy;
			if(StringUtil.AreEqual(text, ":)"))
				return Emoticon.Happy;
			if(StringUtil.AreEqual(text, "=)"))
				return Emoticon.VeryHappy;
			if(StringUtil.AreEqual(text, "=D"))
				return Emoticon.SuperHappy;
			if(StringUtil.AreEqual(text, ":D"))
				return Emoticon.SuperHappy;
			if(StringUtil.AreEqual(text, "=))"))
				return Emoticon.SuperHappy;
			if(StringUtil.AreEqual(text, ":))"))
				return Emoticon.SuperHappy;
			if(StringUtil.AreEqual(text, ";-)"))
				return Emoticon.HappyWink;
			if(StringUtil.AreEqual(text, ";)"))
				return Emoticon.HappyWink;
			if(StringUtil.AreEqual(text, "B-)"))
				return Emoticon.Cool;
			if(StringUtil.AreEqual(text, ":-P"))
				return Emoticon.Rasp;
			if(StringUtil.AreEqual(text, ":P"))
				return Emoticon.Rasp;
			if(StringUtil.AreEqual(text, "=P"))
				return Emoticon.Rasp;
			if(StringUtil.AreEqual(text, "?:|"))
				return Emoticon.Confused;
			if(StringUtil.AreEqual(text, "?=|"))
				return Emoticon.Confused;
			if(StringUtil.AreEqual(text, ":-("))
				return Emoticon.Unhappy;
			if(StringUtil.AreEqual(text, ":("))
				return Emoticon.Unhappy;
			if(StringUtil.AreEqual(text, "=("))
				return Emoticon.Unhappy;
			if(StringUtil.AreEqual(text, ":-<"))
				return Emoticon.Crying;
			if(StringUtil.AreEqual(text, ":<"))
				return Emoticon.Crying;
			if(StringUtil.AreEqual(text, "=<"))
				return Emoticon.Crying;
			if(StringUtil.AreEqual(text, ":-/"))
				return Emoticon.NotAmused;
			if(StringUtil.AreEqual(text, ":/"))
				return Emoticon.NotAmused;
			if(StringUtil.AreEqual(text, "=/"))
				return Emoticon.NotAmused;
			if(StringUtil.AreEqual(text, ":-O"))
				return Emoticon.Shocked;
			if(StringUtil.AreEqual(text, ":O"))
				return Emoticon.Shocked;
			if(StringUtil.AreEqual(text, "=O"))
				return Emoticon.Shocked;
			if(StringUtil.AreEqual(text, ":-o"))
				return Emoticon.Shocked;
			if(StringUtil.AreEqual(text, ":o"))
				return Emoticon.Shocked;
			if(StringUtil.AreEqual(text, "=o"))
				return Emoticon.Shocked;
			if(StringUtil.AreEqual(text, ":\")"))
				return Emoticon.Embarrased;
			if(StringUtil.AreEqual(text, "=\")"))
				return Emoticon.Embarrased;
			if(StringUtil.AreEqual(text, ":-|"))
				return Emoticon.Neutral;
			if(StringUtil.AreEqual(text, ":|"))
				return Emoticon.Neutral;
			if(StringUtil.AreEqual(text, "=|"))
				return Emoticon.Neutral;
			if(StringUtil.AreEqual(text, ":?"))
				return Emoticon.Thinking;
			if(StringUtil.AreEqual(text, "=?"))
				return Emoticon.Thinking;
			if(StringUtil.AreEqual(text, ":-?"))
				return Emoticon.Unsure;
			return null;
		}

		/// <summary>
		/// Happy through Cool count as positive and Confused through NotAmused as negative; Rasp,
		/// Shocked, Embarrased, Neutral, Thinking and Unsure are neither.
		/// </summary>
		public static bool IsPositive(Emoticon emoticon) {
			switch(emoticon) {
			case Emoticon.Happy:
				return true;
			case Emoticon.VeryHappy:
				return true;
			case Emoticon.SuperHappy:
				return true;
			case Emoticon.HappyWink:
				return true;
			case Emoticon.Cool:
				return true;
			default:
				return false;
			}
		}

		public static bool IsNegative(Emoticon emoticon) {
			switch(emoticon) {
			case Emoticon.Confused:
				return true;
			case Emoticon.Unhappy:
				return true;
			case Emoticon.Crying:
				return true;
			case Emoticon.NotAmused:
				return true;
			default:
				return false;
			}
		}

		/// <summary>
		/// The pattern captures short runs that look like emoticons, and because it is a capturing
		/// group, Regex.Split keeps each match in the result between the text around it. Example:
		/// "hi :-) there" splits into "hi ", ":-)" and " there" and becomes text, Happy, text. Null
		/// means nothing needs special drawing: empty input, no match, or matches that are not
		/// known emoticons.
		/// </summary>
		public static List<EmoticonToken> Tokenize(string text) {
			if(StringUtil.IsEmpty(text))
				return null;
			var pattern = 
				"([?]?[?B;:=][\\-\\\"]?[\\)\\(\\|\\<\\/\\\\\\?OoDP][\\)\\(]?"
				+ ")";
			var regex = new Regex(pattern);
			var parts = regex.Split(text);
			if(ArrayUtil.Count(parts, false) <= 1)
				return null;
			var tokens = new List<EmoticonToken>();
			var hasEmoticon = false;
			for(var index = 0; index < parts.Length; index++) {
				// Empty pieces left by Split are dropped, and a match that ParseEmoticon does not
				// know is kept as plain text.
				if(StringUtil.HasText(parts[index])) {
					var emoticon = EmoticonPanel.ParseEmoticon(parts[index]);
					if(emoticon.HasValue) {
						tokens.Add(new EmoticonToken {
							EmoticonCode = emoticon.GetValueOrDefault()
						});
						hasEmoticon = true;
					} else
						tokens.Add(new EmoticonToken {
							Text = new LocalizedText(parts[index])
						});
				}
			}
			if(!hasEmoticon)
				return null;
			return tokens;
		}

		public static List<EmoticonToken> TokenizeText(LocalizedText text) {
			if(TextExtensions.IsEmpty(text))
				return null;
			return EmoticonPanel.Tokenize(text.Value);
		}

		/// <summary>
		/// Draws tokens left to right on one line, vertically centred in bounds, and returns false
		/// only for a null renderer or no tokens. Widths come from Measure times the renderer's X
		/// scale, and the start follows the alignment: a centred run 90 wide in bounds centred at
		/// 100 starts at 55.
		/// </summary>
		public bool LayoutTokens(
			TextRenderer renderer,
			Dimension bounds,
			TextRenderer.HorizontalAlign align,
			List<EmoticonToken> tokens,
			float scale = 1.0f,
			bool transformed = true,
			bool adjustWidth = false) {
			if(renderer == null)
				return false;
			if(ListUtil.IsNullOrEmpty(tokens))
				return false;
			var totalWidth = 0.0f;
			var widths = new float[tokens.Count];
			var scaleX = renderer.GetScaleX();
			var scaleY = renderer.GetScaleY();
			for(var index = 0; index < widths.Length; index++) {
				widths[index] = tokens[index].Measure(renderer, true) * scaleX;
				totalWidth += widths[index];
			}
			float x;
			if(align == TextRenderer.HorizontalAlign.Centre)
				x = bounds.Center.X - totalWidth / 2.0f;
			else if(align == TextRenderer.HorizontalAlign.Right)
				x = bounds.Right - totalWidth;
			else
				x = bounds.X;
			var y = bounds.CenterY;
			float height;
			// Emoticons are square. They are 0.7 of the scaled text height when mixed with other
			// tokens, or the full bounds height when drawn alone, and the display may adjust the
			// width.
			if(tokens.Count > 1)
				height = renderer.TextHeight() * scaleY * 0.7f;
			else
				height = bounds.H;
			var width = height;
			if(adjustWidth)
				this.display.AdjustWidth(ref width);
			var emoticonBounds = new Engine.Dimension(0, bounds.CenterY - height / 2.0f, width, height);
			for(var index = 0; index < tokens.Count; ++index) {
				var token = tokens[index];
				if(token.Text != null) {
					if(transformed)
						renderer.BeginDrawing(1, true);
					else
						renderer.BeginDrawingPure();
					// Text is drawn from x with no horizontal alignment, and each token moves x on
					// by its measured width, whatever it drew.
					renderer.DrawText(x, y, TextRenderer.HorizontalAlign.None, TextRenderer.VerticalAlign.Middle, token.Text, false);
					renderer.EndDrawing();
				} else if(token.EmoticonCode.HasValue) {
					emoticonBounds.X = x;
					this.DrawEmoticon(token.EmoticonCode.Value, emoticonBounds, scale, transformed);
				}
				x += widths[index];
			}
			return true;
		}

		/// <summary>
		/// Holds either an emoticon or a piece of text; Tokenize fills exactly one of the two.
		/// </summary>
		public class EmoticonToken
		{
			public Emoticon? EmoticonCode;
			public LocalizedText Text;

			/// <summary>
			/// Counts an emoticon as 2 character slots and text as its length, each plus one when
			/// withSpace is set.
			/// </summary>
			public int MeasureSlots(bool withSpace) {
				if(withSpace)
					return (this.EmoticonCode.HasValue ? 3 : TextExtensions.Length(this.Text) + 1);
				else
					return this.EmoticonCode.HasValue ? 2 : TextExtensions.Length(this.Text);
			}

			/// <summary>
			/// An emoticon takes the width of the sample text "hi" in this renderer, plus one space
			/// width when withSpace is set; a text's width is measured once and then cached on its
			/// LocalizedText.
			/// </summary>
			public float Measure(
				TextRenderer renderer, 
				bool withSpace) {
				var spacing = 0.0f;
				if(withSpace) {
					var space = new LocalizedText(" ");
					space.MeasureWidth(renderer);
					spacing = space.MeasuredWidth.GetValueOrDefault();
				}
				if(this.EmoticonCode.HasValue) {
					var sample = new LocalizedText("hi");
					sample.MeasureWidth(renderer);
					return sample.MeasuredWidth.GetValueOrDefault() + spacing;
				}
				if(!this.Text.MeasuredWidth.HasValue)
					this.Text.MeasureWidth(renderer);
				return this.Text.MeasuredWidth.GetValueOrDefault();
			}
		}
		public delegate void EmoticonHandler(Emoticon emoticon);
		/// <summary>
		/// Equals the number of enum values, 0 to 14, and bounds coords, the slot range and the
		/// frame cycle.
		/// </summary>
		public const int EmoticonCount = 15;
		private static readonly string TexturePath 
			= "Content/Common/Misc/Emoticons.xnb";
		private const int GridRows = 3;
		private DisplayProfile display;
		private App.Widgets.Texture texture;
		private Engine.TexCoords[] coords;
		private Engine.TexCoords backgroundCoords;
		private int frame;
		private bool isOpen;
		/// <summary>
		/// Set by Show only when it loaded the texture itself, so closing the panel frees only what
		/// the panel loaded.
		/// </summary>
		private bool releaseOnHide;
		/// <summary>
		/// The point the popup is placed above, set by Show.
		/// </summary>
		private Engine.IVector2d anchor;
		/// <summary>
		/// The last pointer position in slot coordinates, used for both hover and hit testing.
		/// </summary>
		private Engine.IVector2d pointer;
		private EmoticonHandler handler;
		/// <summary>
		/// Starts null and is passed by reference to IsTimeElapsed in AdvanceFrame.
		/// </summary>
		private double? lastFrameTime;

		/// <summary>
		/// Values double as indexes into coords, slot positions and sheet cells.
		/// </summary>
		[System.Reflection.Obfuscation]
		public enum Emoticon : sbyte
		{
			Happy = 0,
			VeryHappy = 1,
			SuperHappy = 2,
			HappyWink = 3,
			Cool = 4,
			Rasp = 5,
			Confused = 6,
			Unhappy = 7,
			Crying = 8,
			NotAmused = 9,
			Shocked = 10,
			Embarrased = 11,
			Neutral = 12,
			Thinking = 13,
			Unsure = 14,
		}
		private const int GridColumns = 5;
	}
}
