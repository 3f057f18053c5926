/*
 * Draws and measures text with either a bitmap SpriteFont or a SpriteFontPlus DynamicSpriteFont,
 * chosen by FontSettings. LoadFont, called lazily through EnsureFontLoaded, creates the font and a
 * TextEffect, then fills the per-character width table and the line height that the measuring,
 * substitution and layout methods read. Scale and colour are stored state that each draw applies.
 * UpdateScaling derives the two combined scale vectors from scale, Settings.Stretch and render
 * state whenever one of these changes, and again when the handler given to the host runs. Drawing
 * needs a begin/end pair: the Begin methods record what they pushed and EndDrawing undoes exactly
 * that. Every Draw method funnels into DrawTextInternal and RenderLine, and LayoutText wraps text
 * into lines inside a box.
 */
namespace Utilities
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using global::Microsoft.Xna.Framework;
	using global::Microsoft.Xna.Framework.Graphics;
	using global::Engine;
	using global::App.Core;
	using global::App.Widgets;
	using global::Account;

	/// <summary>
	/// Holds one font plus per-instance scale, colour, measurement and draw state; FontLoader,
	/// DrawExceptionCount and suppressErrors are static, so every instance shares them.
	/// </summary>
	public class TextRenderer
	{
		//Constructor

		public TextRenderer(RenderHost eng)
		{
			// renderState must be assigned before ResetState, because ResetState ends in
			// UpdateScaling, which reads renderState.MP, host.ScreenMetrics and the Settings field
			// (already set by its initializer to an Asset source with an empty path).
			this.host = eng;
			this.metrics = eng.T();
			this.renderState = eng.t();

			this.ResetState();

			// The handler wraps OnHostReset, so host notifications rerun UpdateScaling;
			// ReleaseFont later hands host.a an equal delegate (same target and method).
			this.host.A(new RenderHost.HostUpdateHandler(this.OnHostReset));
		}

		public TextRenderer(RenderHost eng, TextRenderer.FontSettings classSetup)
		{
			this.host = eng;
			this.metrics = eng.T();
			this.renderState = eng.t();

			this.ResetState();

			// A new FontSettings instance is built from classSetup through its copy constructor;
			// scaling is recomputed because its Stretch can differ from the default that
			// ResetState used.
			this.Settings = new TextRenderer.FontSettings(classSetup);
			this.UpdateScaling();

			this.host.A(new RenderHost.HostUpdateHandler(this.OnHostReset));
		}

		/// <summary>
		/// The host's handler keeps this renderer reachable, so the finalizer runs only once
		/// ReleaseFont has unhooked it, or with the host. Release unhooks through ReleaseFont.
		/// </summary>
		~TextRenderer()
		{
			this.Release();
		}

		/// <summary>
		/// Replaces the settings and recomputes scaling only; the loaded font, glyph widths and
		/// line height stay as they were until LoadFont runs again.
		/// </summary>
		public void A(TextRenderer.FontSettings classSetup)
		{
			this.Settings = new TextRenderer.FontSettings(classSetup);
			this.UpdateScaling();
		}

		/// <summary>
		/// Returns font, scale, colour, measurement and cursor state to their defaults; Settings,
		/// substitutions and the drawing flags (prepared, drawMode, the push flags) are left
		/// untouched, so calling it mid-draw does not end the draw.
		/// </summary>
		private void ResetState()
		{
			this.Font = null;
			this.DynamicFont = null;

			this.scale = new Vector2(1f, 1f);
			this.scaleIsSet = false;
			this.UpdateScaling();

			this.tint.a();
			this.colour = Microsoft.Xna.Framework.Color.White;
			this.colourIsSet = false;

			this.lineSeparation = 0f;
			this.lineHeight = 0f;
			this.maxGlyphHeight = 0f;
			// -1 turns off cursor tracking in RenderLine; any value of 0 or more makes each
			// rendered line update cursorPosition.
			this.cursorIndex = -1;

			this.cursorPosition = 0f;
			this.cursorOffsetSet = false;

			this.cursorOffset = 0f;
			this.characterWidths = null;

			this.effect = null;
		}

		/// <summary>
		/// ReleaseFont runs before the reset, so the host handler is unhooked before the state is
		/// cleared.
		/// </summary>
		private void Release()
		{
			this.ReleaseFont();
			this.ResetState();
		}

		/// <summary>
		/// Read only by the Callback source type in LoadFont; while it is null, that source type
		/// fails with a logged step.
		/// </summary>
		public static TextRenderer.FontLoadCallback FontLoader = null;


		//LocalTransform

		private RenderHost host;
		/// <summary>
		/// Supplies Sn and So, the multipliers applied by the InUnits scale setters.
		/// </summary>
		private Metrics metrics;
		private RenderState renderState;

		//Renderer

		private TextEffect effect;


		//Fonts

		public Microsoft.Xna.Framework.Graphics.SpriteFont Font;

		/// <summary>
		/// Logs through Log2.LogNoteR when no bitmap font is loaded, unless allowNullPtr is true; a
		/// loaded DynamicFont does not count, so the result can be null while HasFont is true.
		/// </summary>
		public SpriteFont GetFont(bool allowNullPtr = false)
		{
			if (this.Font == null && allowNullPtr == false)
			{
				Log2.LogNoteR(null);
			}
			return this.Font;
		}

		public bool HasFont()
		{
			if (this.Font == null && this.DynamicFont == null)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// LoadFont sets at most one of Font and DynamicFont; most methods test DynamicFont first
		/// and treat the bitmap path as the fallback.
		/// </summary>
		public SpriteFontPlus.DynamicSpriteFont DynamicFont;

		private Microsoft.Xna.Framework.Color colour;
		private readonly Microsoft.Xna.Framework.Vector2 origin = Microsoft.Xna.Framework.Vector2.Zero;
		private Microsoft.Xna.Framework.Vector2 renderScale; //scale * character * renderscale
		private Microsoft.Xna.Framework.Vector2 localScale; //scale * character


		//Scaling

		private Microsoft.Xna.Framework.Vector2 scale;

		/// <summary>
		/// Every scale setter keeps this rule: when this is false, scale is (1, 1), so LayoutText
		/// and RenderLine can multiply by scale.X and scale.Y without checking the flag.
		/// </summary>
		private bool scaleIsSet;


		//Coloring

		private Engine.ColourRGBA tint; //only used to store the last used colour with alpha (for returning)

		/// <summary>
		/// False means the colour is plain white and GetColour reports opaque white; every colour
		/// setter sets it, and the null overloads clear it.
		/// </summary>
		private bool colourIsSet;


		//Measuring

		private float lineSeparation;

		/// <summary>
		/// Stored with Settings.Stretch.Y and Settings.AspectRatio already applied but without the
		/// user scale; see UpdateMaxLineHeight.
		/// </summary>
		private float lineHeight;
		/// <summary>
		/// The tallest measured glyph height, unscaled; it only grows until ResetState,
		/// BuildGlyphWidths or the dynamic branch of LoadFont sets it back to 0.
		/// </summary>
		private float maxGlyphHeight;

		private int cursorIndex; //for getting cursor position

		private float cursorPosition; //for getting cursor position
		private bool cursorOffsetSet;

		private float cursorOffset; //for rendering cursor

		/// <summary>
		/// Indexed directly by character code from 0 to lastCharacter, so codes below
		/// firstCharacter occupy zero entries; each value is an advance width already multiplied by
		/// Settings.Stretch.X.
		/// </summary>
		private float[] characterWidths;
		/// <summary>
		/// Both stay -1 for dynamic fonts and when the bitmap font lists no characters.
		/// </summary>
		private int firstCharacter, lastCharacter; //characterWidths index

		//Drawing state

		private bool prepared;
		/// <summary>
		/// This code uses the values 0, 1 and 2; 2 is the orthographic path set by
		/// BeginDrawingPure, which RenderLine and DrawTextInternal handle separately.
		/// </summary>
		private sbyte drawMode;
		/// <summary>
		/// Records what the last Begin call pushed, so EndDrawing pops the matrix or undoes the
		/// other push only when that step was actually taken.
		/// </summary>
		private bool matrixPushed;
		private bool msPushed;
		private bool drawStarted;
		private bool batchEnded;

		/// <summary>
		/// Together with renderErrorCount, limits RenderLine's failure log to five entries per
		/// instance, at least five seconds apart.
		/// </summary>
		private System.DateTime? nextRenderErrorTime;
		private int renderErrorCount;

		/// <summary>
		/// Static, so the limit of five logged DrawString2 exceptions is shared by all renderers.
		/// </summary>
		public static int DrawExceptionCount = 0;

		/// <summary>
		/// Starts as an Asset source with an empty path; the second constructor and A replace it
		/// with a new instance.
		/// </summary>
		public TextRenderer.FontSettings Settings = new TextRenderer.FontSettings("");

		//Character substitutions

		private Dictionary<char, char> substitutions = new Dictionary<char, char>();

		/// <summary>
		/// Returns the stored line height, with stretch and aspect ratio applied but the user scale
		/// ignored; GetTextHeight offers the scaled variants.
		/// </summary>
		public float TextHeight()
		{
			return this.lineHeight;
		}

		public void ClearSubstitutions(char from, char to)
		{
			this.substitutions.Clear();
		}

		/// <summary>
		/// Dictionary.Add throws ArgumentException if the key is already mapped. Mappings are
		/// consulted for bitmap fonts in SubstituteChar, SubstituteText, HasSubstitutions and
		/// HasUnsupportedChars, and directly by LayoutText for both font kinds.
		/// </summary>
		public void AddSubstitution(char from, char to)
		{
			this.substitutions.Add(from, to);
		}


		//Start of Templates

		public bool LoadFont()
		{
			//always null them so this method can be used to update the cache

			this.Font = null;
			this.DynamicFont = null;

			this.effect = null;

			// When StringUtil.A accepts the source, the method reports success with no font
			// loaded, so EnsureFontLoaded will call LoadFont again on every use.
			if (StringUtil.A(this.Settings.Source))
			{
				return true;
			}

			try
			{
				switch (this.Settings.SourceType)
				{
				case TextRenderer.FontSourceType.Asset:
					// The resolved path is checked for a compiled .xnb under the root directory of
					// host.U(). When that file is absent, the unresolved Source goes to
					// DynamicFontFactory.dlq with zero padding, unlike the Dynamic branch.
					string path = FontPathResolver.B(this.Settings.Source, true);
					// Without a compiled font asset the font comes from a TrueType file.
					if (System.IO.File.Exists(System.IO.Path.Combine(this.host.U().RootDirectory, path + ".xnb")))
						this.Font = this.host.U().Load<SpriteFont>(path);
					else
						this.DynamicFont = DynamicFontFactory.dlq(this.Settings.FontSize, this.Settings.Source, this.Settings.FontName, null, this.Settings.Weight, this.Settings.Stroke, 0, 0, this.Settings.Blur);
					break;

				// Same factory call as the Asset fallback, but Settings.Padding is passed through.
				case TextRenderer.FontSourceType.Dynamic:
					this.DynamicFont = DynamicFontFactory.dlq(this.Settings.FontSize, 
						this.Settings.Source, 
						this.Settings.FontName, 
						null, 
						this.Settings.Weight, 
						this.Settings.Stroke, 
						this.Settings.Padding.X, 
						this.Settings.Padding.Y, 
						this.Settings.Blur);

					break;

				// TtfFile and Callback both produce a SpriteFont, so they take the bitmap path
				// everywhere else.
				case TextRenderer.FontSourceType.TtfFile:
					this.Font = DynamicFontFactory.dlq(this.Settings.Source, this.host.GraphicsDevice, this.Settings.SmoothEdges);
					break;

				case TextRenderer.FontSourceType.Callback:
					if (TextRenderer.FontLoader == null)
					{
						Log2.LogStep("TtfFontLoaderCB not set.");
						return false;
					}
					this.Font = TextRenderer.FontLoader(this.Settings.Source, this.host.GraphicsDevice, this.Settings.SmoothEdges);
					break;

				default:
					Log2.LogStep(string.Concat("Unsupported load type: ", this.Settings.SourceType.ToString()));
					return false;
				}

				// A null result from any branch counts as failure even when nothing threw.
				if (this.Font == null && this.DynamicFont == null)
				{
					Log2.LogStep("Font was not created.");
					return false;
				}

				Microsoft.Xna.Framework.Graphics.Texture2D texture = null;
				if (this.Font != null)
				{
					texture = this.Font.Texture;
				}

				// The effect samples the bitmap font's texture; for a dynamic font the texture
				// stays null. The identity matrices stay until BeginDrawingPure replaces them.
				this.effect = new TextEffect(this.host.GraphicsDevice) 
				{
					Texture = texture,
					TextureEnabled = true,
					VertexColorEnabled = true,
					LightingEnabled = false,
					Projection = Microsoft.Xna.Framework.Matrix.Identity,
					View = Microsoft.Xna.Framework.Matrix.Identity,
					World = Microsoft.Xna.Framework.Matrix.Identity,
				};
			}
			catch (System.Exception exc)
			{
				// Any exception leaves the renderer with no font and no effect, so later draws
				// return early.
				Log2.LogException(exc, null);

				this.Font = null;
				this.DynamicFont = null;
				this.effect = null;

				return false;
			}

			// Spacing is applied after creation and before BuildGlyphWidths, because the width
			// table is measured with it.
			if (this.Font != null)
			{
				this.Font.Spacing = this.Settings.Spacing;
			}
			if (this.DynamicFont != null)
			{
				this.DynamicFont.Spacing = this.Settings.Spacing;
			}

			// LoadFont returns true whatever this reports; a bitmap font with no characters leaves
			// characterWidths null, and width queries then return 0.
			this.BuildGlyphWidths();

			// Dynamic fonts have no width table, so their line height comes from FontSize;
			// maxGlyphHeight is reset first so that a smaller size can replace the old height,
			// since UpdateMaxLineHeight only raises it.
			if (this.DynamicFont != null)
			{
				this.maxGlyphHeight = 0f;
				this.UpdateMaxLineHeight((float)this.Settings.FontSize);
			}

			return true;
		}

		/// <summary>
		/// Returns true at once when either font exists and otherwise does the full load, so
		/// calling it every frame costs little after the first success.
		/// </summary>
		public bool EnsureFontLoaded()
		{
			//call this at the start of a render. It's lazy loaded.

			if (this.Font != null)
			{
				return true;
			}
			if (this.DynamicFont != null)
			{
				return true;
			}

			return this.LoadFont();
		}

		/// <summary>
		/// Scale, colour and Settings survive, so EnsureFontLoaded can rebuild the same font later;
		/// only the constructors call host.A, so a later LoadFont does not register the handler
		/// again.
		/// </summary>
		public void ReleaseFont()
		{
			this.Font = null;
			this.DynamicFont = null; //contains a lot of native resources
			this.effect = null;

			this.host.a(new RenderHost.HostUpdateHandler(this.OnHostReset));
		}

		/// <summary>
		/// Static, so SetSuppressErrors affects every instance.
		/// </summary>
		private static bool suppressErrors = false;

		/// <summary>
		/// Keeps renderScale and localScale in step with renderState.MP and the host's screen
		/// metrics when the host runs this handler.
		/// </summary>
		private void OnHostReset()
		{
			this.UpdateScaling();
		}

		public void SetSuppressErrors(bool suppress)
		{
			TextRenderer.suppressErrors = suppress;
		}

		//End of templates


		//Font methods

		private bool BuildGlyphWidths()
		{
			// Called from LoadFont and, when the table is missing, from LayoutText; the table is
			// cleared first so a failed rebuild never leaves stale widths.
			this.characterWidths = null;
			this.firstCharacter = -1;
			this.lastCharacter = -1;

			// Dynamic fonts are measured on each call, so they need no table and count as success.
			if (this.DynamicFont != null)
			{
				return true;
			}

			if (this.Font == null)
			{
				Log2.LogNoteR(null);
				return false;
			}

			if (this.Font != null)
			{
				//get lowest and highest character numbers

				var arr = this.Font.Characters;
				// Finds the lowest and highest code among the font's characters; for example, a
				// font holding 'A' to 'z' gives 65 and 122.
				foreach (var chr in arr)
				{
					int value = chr;
					if (firstCharacter == -1 || value < firstCharacter)
					{
						firstCharacter = value;
					}
					if (lastCharacter == -1 || value > lastCharacter)
					{
						lastCharacter = value;
					}
				}
			}

			if (lastCharacter < 0)
			{
				Log2.LogStep("No characters.");
				return false;
			}

			// The array has lastCharacter + 1 entries so a code indexes it directly; codes in the
			// range that the font lacks get the width of their mapping or of '?', through
			// SubstituteChar.
			characterWidths = new float[lastCharacter + 1];

			this.maxGlyphHeight = 0f;

			float maxLineHeight = 0f;
			// Every code in the range is measured after substitution, and the tallest height feeds
			// UpdateMaxLineHeight once, after the loop.
			for (int i = firstCharacter; i <= lastCharacter; i++)
			{
				char chr = this.SubstituteChar((char)i);

				float? width = this.MeasureGlyph(chr, out float height);
				if (width != null)
				{
					characterWidths[i] = width.Value;
				}
				if (height > maxLineHeight)
				{
					maxLineHeight = height;
				}
			}
			this.UpdateMaxLineHeight(maxLineHeight);

			return true;
		}

		/// <summary>
		/// Returns 0 width and 0 height when either measurement fails.
		/// </summary>
		private float MeasureGlyph(char chr, out float height)
		{
			string chrStr = chr.ToString();

			var measurements = this.MeasureString(chrStr);
			if (measurements == null)
			{
				height = 0f;
				return 0f;
			}

			height = measurements.Value.Y;

			string doubleCharStr = string.Concat(chr.ToString(), chr.ToString());

			var measurementsDouble = this.MeasureString(doubleCharStr);
			if (measurementsDouble == null)
			{
				height = 0f;
				return 0f;
			}

			// Worked example: if "c" measures 12 and "cc" measures 22, width = 11 - 12 = -1, and
			// the result is (12 + 2 * -1) * Stretch.X = 10 * Stretch.X. Algebraically the result
			// is always ("cc" minus "c") times Stretch.X, the advance that one more copy adds.
			float width = ((measurementsDouble.Value.X / 2.0f) - measurements.Value.X); //works for fixed and variable character width

			return (measurements.Value.X + width * 2.0f) * this.Settings.Stretch.X;
		}

		/// <summary>
		/// Scaled by Stretch.X, as the table widths are, so bitmap and dynamic widths are
		/// comparable.
		/// </summary>
		private float MeasureLineWidth(string txtLine)
		{
			if (this.Font == null && this.DynamicFont == null)
			{
				return 0f;
			}

			if (StringUtil.A(txtLine))
			{
				return 0f;
			}

			var txtLineMeasurements = this.MeasureString(txtLine);
			if (txtLineMeasurements == null)
			{
				return 0f;
			}

			return txtLineMeasurements.Value.X * this.Settings.Stretch.X;
		}


		/// <summary>
		/// Returns unscaled font units; the result is null both when no font is loaded and when the
		/// font throws, with the exception logged.
		/// </summary>
		public Microsoft.Xna.Framework.Vector2? MeasureString(string txtLine)
		{
			try
			{
				if (this.DynamicFont != null)
				{
					return this.DynamicFont.MeasureString(txtLine);
				}
				else if (this.Font != null)
				{
					return this.Font.MeasureString(txtLine);
				}

				Log2.LogNoteR(null);
				return null;
			}
			catch (System.Exception exc)
			{
				Log2.LogException(exc, null);
				return null;
			}
		}


		/// <summary>
		/// Draws straight onto the caller's SpriteBatch at rotation 0 with no origin offset,
		/// bypassing the drawing state, substitution and shadow handling of RenderLine; the caller
		/// must already have begun the batch.
		/// </summary>
		public bool DrawString2(Microsoft.Xna.Framework.Graphics.SpriteBatch sprBatch, 
			string txtLine, 
			Microsoft.Xna.Framework.Vector2 pos, 
			Microsoft.Xna.Framework.Color colour, 
			Microsoft.Xna.Framework.Vector2 scale)
		{
			try
			{
				if (this.DynamicFont != null)
				{
					this.DynamicFont.DrawString(sprBatch, txtLine, pos, colour, scale, 0f);
					return true;
				}
				else
				{
					if (this.Font != null)
					{
						sprBatch.DrawString(this.Font, txtLine, pos, 
							colour,
							0f,
							Microsoft.Xna.Framework.Vector2.Zero,
							scale, 
							Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 
							0f);
						return true;
					}
					else
					{
						Log2.LogNoteR(null);

						return false;
					}
				}
			}
			catch (System.Exception exc)
			{
				// After five logged exceptions across all renderers, further failures return false
				// silently.
				if (DrawExceptionCount < 5)
				{
					Log2.LogExceptionTrace(exc, null);
					DrawExceptionCount++;

					if (DrawExceptionCount >= 5)
					{
						Log2.LogStep("Not showing more DrawString exception errors.");
					}
				}
			}

			return false;
		}

		//Measurements

		private void UpdateMaxLineHeight(float chr)
		{
			//set the maximum line heights
			if (chr <= this.maxGlyphHeight)
			{
				return;
			}

			// Reached only for a taller value; for example, maxGlyphHeight 20 with Stretch.Y 1.5
			// and AspectRatio 1 gives lineHeight 30, and a later call with 18 leaves it at 30.
			this.maxGlyphHeight = chr;
			this.lineHeight = this.maxGlyphHeight * this.Settings.Stretch.Y * this.Settings.AspectRatio;
		}

		/// <summary>
		/// Returns the width with Stretch.X applied but no user scale; dynamic fonts are measured
		/// on every call, while bitmap fonts read the table.
		/// </summary>
		public float GetCharWidth(char chr)
		{
			if (this.DynamicFont != null)
			{
				float height;
				return this.MeasureGlyph(chr, out height);
			}
			else
			{
				if (characterWidths == null)
				{
					Log2.LogNoteR(null);
					return 0f;
				}

				// Codes past the table use their substitution's width, or 0 if that is out of
				// range too; for example, with lastCharacter 126, a character coded 233 looks up
				// its mapping or '?'.
				if (unchecked((int)chr) >= characterWidths.Length)
				{
					char mapped = this.SubstituteChar(chr);
					if (unchecked((int)mapped) >= characterWidths.Length)
					{
						return 0f;
					}

					return characterWidths[(int)mapped];
				}

				// A zero entry means the code lies below firstCharacter or measured empty, so the
				// substituted character's width is used instead.
				if (characterWidths[(int)chr] > 0f)
				{
					return characterWidths[(int)chr];
				}

				return characterWidths[(int)this.SubstituteChar(chr)];
			}
		}


		//Scaling

		public void ResetScale()
		{
			// Same state that SetScale(1, 1) or a zero axis produces; see scaleIsSet.
			this.scaleIsSet = false;
			this.scale = new Vector2(1f, 1f);
			this.UpdateScaling();
		}

		/// <summary>
		/// Stores the user scale. (1, 1) clears the flag so scaled paths can skip work, and a zero
		/// on either axis resets to (1, 1) instead of being stored; for example, SetScale(2, 0)
		/// leaves scale at (1, 1) and unset.
		/// </summary>
		public void SetScale(float x, float y)
		{
			this.scale.X = x;
			this.scale.Y = y;

			if (x != 1f || y != 1f)
			{
				this.scaleIsSet = true;
			}
			else
			{
				//saves some calculations
				this.scaleIsSet = false;
			}

			if (x == 0f || y == 0f)
			{
				this.scaleIsSet = false;
				this.scale = new Microsoft.Xna.Framework.Vector2(1f); //reset

				this.UpdateScaling();
				return;
			}

			this.UpdateScaling();
		}

		public void SetScaleVector(in Microsoft.Xna.Framework.Vector2 scale)
		{
			this.SetScale(scale.X, scale.Y);
		}

		public void SetScaleSize(in Size scale)
		{
			this.SetScale(scale.W, scale.H);
		}

		/// <summary>
		/// Multiplies by metrics.Sn and metrics.So before storing; the product then goes through
		/// SetScale's zero and (1, 1) rules.
		/// </summary>
		public void SetScaleInUnits(float x, float y)
		{
			this.SetScale(x * metrics.Sn, y * metrics.So);
		}

		public void SetUniformScaleInUnits(float x)
		{
			this.SetScale(x, x);
		}

		public void SetUniformScaleInUnitsAll(float scale)
		{
			// Equivalent to SetScaleInUnits(scale, scale).
			this.SetScale(scale * metrics.Sn, scale * metrics.So);
		}

		public void SetScaleVectorInUnits(in Microsoft.Xna.Framework.Vector2 scale)
		{
			this.SetScaleInUnits(scale.X, scale.Y);
		}

		public void SetScaleSizeInUnits(in Size size)
		{
			this.SetScaleInUnits(size.W, size.H);
		}

		//Fallback methods

		public void SetColour(Microsoft.Xna.Framework.Vector2? scaler)
		{
			// A null argument resets the scale to unscaled; a value goes through SetScaleInUnits.
			if (scaler == null)
			{
				this.scaleIsSet = false;
				this.scale = new Microsoft.Xna.Framework.Vector2(1f, 1f);
				this.UpdateScaling();
				return;
			}

			this.SetScaleInUnits(scaler.Value.X, scaler.Value.Y);
		}

		public void SetUniformScale(float x, bool fallback = false)
		{
			this.SetScale(x, x);
		}

		/// <summary>
		/// Routes through SetScaleInUnits, so the value is multiplied by metrics.Sn and metrics.So.
		/// </summary>
		public void SetUniformScaleRelative(float scaler, bool fallback = false)
		{
			this.SetScaleInUnits(scaler, scaler);
		}

		//Misc


		private void UpdateScaling()
		{
			//render_scaling * class_bitmapscale * scale
			if (this.scaleIsSet)
			{
				// renderScale feeds non-orthographic draws and the cursor position, and localScale
				// feeds orthographic draws in RenderLine; both include Settings.Stretch, and only
				// renderScale includes renderState.MP.
				this.renderScale = this.scale * this.Settings.Stretch * this.renderState.MP;
				this.localScale = this.scale * this.Settings.Stretch;
			}
			else
			{
				this.renderScale = this.Settings.Stretch * this.renderState.MP;
				// When no scale is set, localScale takes ScreenMetrics.Sm in place of scale.
				this.localScale = this.Settings.Stretch * this.host.ScreenMetrics.Sm;
			}
		}

		/// <summary>
		/// Returns a fresh vector of 1s while unset, so callers always get a usable multiplier.
		/// </summary>
		public Microsoft.Xna.Framework.Vector2 GetScale()
		{
			if (!this.scaleIsSet)
			{
				return new Vector2(1f, 1f);
			}
			return new Vector2(this.scale.X, this.scale.Y);
		}

		public void GetScaleValues(out float x, out float y)
		{
			if (this.scaleIsSet)
			{
				x = this.scale.X;
				y = this.scale.Y;
				return;
			}

			x = 1f;
			y = 1f;
		}

		public float GetScaleX()
		{
			if (!this.scaleIsSet)
			{
				return 1f;
			}
			return this.scale.X;
		}

		public float GetScaleY()
		{
			if (!this.scaleIsSet)
			{
				return 1f;
			}
			return this.scale.Y;
		}

		//Colour

		public void SetColour(ColourRGBA? tintAlpha)
		{
			// The tint is set through tint.A and the XNA colour is rebuilt from its R, G, B and A,
			// so both stay in step; null restores the white, unset state.
			if (tintAlpha == null)
			{
				this.tint.a();
				this.colour = Microsoft.Xna.Framework.Color.White;
				this.colourIsSet = false;
				return;
			}

			ColourRGBA tintAlphaInner = tintAlpha.Value;

			this.tint.A(in tintAlphaInner);

			this.colour = new Microsoft.Xna.Framework.Color(this.tint.R, this.tint.G, this.tint.B, this.tint.A);
			this.colourIsSet = true;
		}

		/// <summary>
		/// Same as the ColourRGBA overload, without the null case.
		/// </summary>
		public void SetColourValue(in Engine.ColourRGBA col)
		{
			this.tint.A(in col);

			this.colour = new Microsoft.Xna.Framework.Color(this.tint.R, this.tint.G, this.tint.B, this.tint.A);
			this.colourIsSet = true;
		}

		public void SetColour(ColourRGB? c)
		{
			if (c == null)
			{
				this.tint.a();
				this.colour = Microsoft.Xna.Framework.Color.White;
				this.colourIsSet = false;
				return;
			}

			ColourRGB colourInner = c.Value;

			this.tint.A(in colourInner);

			this.colour = new Microsoft.Xna.Framework.Color(this.tint.R, this.tint.G, this.tint.B, this.tint.A);
			this.colourIsSet = true;
		}

		public void SetColourComponents(float r, float g, float b, float a)
		{
			this.tint.A(r, g, b, a);
			this.colour = new Microsoft.Xna.Framework.Color(this.tint.R, this.tint.G, this.tint.B, this.tint.A);
			this.colourIsSet = true;
		}

		public void SetColourWithAlpha(ColourRGB colour, float alpha = 1f)
		{
			this.tint.A(colour, alpha);
			this.colour = new Microsoft.Xna.Framework.Color(this.tint.R, this.tint.G, this.tint.B, this.tint.A);
			this.colourIsSet = true;
		}

		/// <summary>
		/// Replaces the whole tint, then multiplies its alpha; for example, alpha 0.5 on a colour
		/// whose A is 0.8 gives 0.4.
		/// </summary>
		public void SetColourScaled(ColourRGBA colour, float alpha)
		{
			this.tint = colour;
			this.tint.A *= alpha;
			this.colour = new Microsoft.Xna.Framework.Color(this.tint.R, this.tint.G, this.tint.B, this.tint.A);
			this.colourIsSet = true;
		}

		/// <summary>
		/// An unset colour reports opaque white, matching the white that draws use.
		/// </summary>
		public ColourRGBA GetColour()
		{
			if (!this.colourIsSet)
			{
				return new ColourRGBA(1.0f, 1.0f, 1.0f, 1.0f);
			}

			return new ColourRGBA(this.tint);
		}

		//Measure

		public float MeasureTextWidth(string txt, bool fontScaling, bool scalingMultiplier = true)
		{
			// Widths already carry Settings.Stretch.X; fontScaling adds the user scale when one is
			// set, and scalingMultiplier false divides Stretch.X back out. Worked example: table
			// widths 20 and 24 for "ab" sum to 44; with scale.X 1.5 and fontScaling this becomes
			// 66, and with scalingMultiplier false and Stretch.X 2 it becomes 33.
			if (string.IsNullOrEmpty(txt))
			{
				return 0f;
			}

			if (this.DynamicFont != null)
			{
				float width = this.MeasureLineWidth(txt);
				if (fontScaling && this.scaleIsSet)
				{
					width *= scale.X;
				}
				if (!scalingMultiplier && this.Settings.Stretch.X > 0f)
				{
					width /= this.Settings.Stretch.X;
				}
				return width;
			}

			if (characterWidths == null || characterWidths.Length == 0)
			{
				return 0f;
			}

			//Bitmap Fonts
			float size = 0f;
			int len = txt.Length;
			for (int i = 0; i < len; i++)
			{
				char idx = this.SubstituteChar(txt[i]);
				if (unchecked((int)idx) < characterWidths.Length)
				{
					size += characterWidths[(int)idx];
				}
			}
			if (fontScaling && this.scaleIsSet)
			{
				size *= scale.X;
			}
			if (!scalingMultiplier && this.Settings.Stretch.X > 0f)
			{
				size /= this.Settings.Stretch.X;
			}
			return size;
		}

		/// <summary>
		/// Single-character form of MeasureTextWidth with the same fontScaling and
		/// scalingMultiplier rules; dynamic fonts use MeasureGlyph.
		/// </summary>
		public float MeasureCharAdvance(char chr, bool fontScaling, bool scalingMultiplier = true)
		{
			//Unicode font
			if (this.DynamicFont != null)
			{
				float width = this.MeasureGlyph(chr, out float height);
				if (fontScaling && this.scaleIsSet)
				{
					width *= scale.X;
				}
				if (!scalingMultiplier && this.Settings.Stretch.X > 0f)
				{
					width /= this.Settings.Stretch.X;
				}
				return width;
			}

			if (characterWidths == null || characterWidths.Length == 0)
			{
				return 0f;
			}

			//Bitmap Font
			char idx = this.SubstituteChar(chr);
			if (unchecked((int)idx) >= characterWidths.Length)
			{
				return 0f;
			}
			float size = characterWidths[(int)idx];
			if (fontScaling && this.scaleIsSet)
			{
				size *= scale.X;
			}
			if (!scalingMultiplier && this.Settings.Stretch.X > 0f)
			{
				size /= this.Settings.Stretch.X;
			}
			return size;
		}

		/// <summary>
		/// lengthORheight true divides out Settings.AspectRatio, leaving maxGlyphHeight * Stretch.Y
		/// (times scale.Y when fontScaling is on and a scale is set); for example, maxGlyphHeight
		/// 20, Stretch.Y 1.5 and AspectRatio 2 give 30 with the flag and 60 without it.
		/// </summary>
		public float GetTextHeight(bool fontScaling, bool lengthORheight)
		{
			//Height
			if (lengthORheight)
			{
				if (fontScaling && this.scaleIsSet)
				{
					return this.lineHeight * this.scale.Y / this.Settings.AspectRatio;
				}
				else
				{
					return this.lineHeight / this.Settings.AspectRatio;
				}
			}

			//Length
			if (fontScaling && this.scaleIsSet)
			{
				return this.lineHeight * this.scale.Y;
			}

			return this.lineHeight;
		}

		/// <summary>
		/// Same flags as GetTextHeight, but applied to the raw glyph height, which carries no
		/// stretch; with AspectRatio 2 and height 20, lengthORheight true gives 10.
		/// </summary>
		public float GetMaxGlyphHeight(bool fontScaling, bool lengthORheight)
		{
			//Height
			if (fontScaling && this.scaleIsSet)
			{
				if (lengthORheight)
				{
					return this.maxGlyphHeight * this.scale.Y / this.Settings.AspectRatio;
				}
				else
				{
					return this.maxGlyphHeight * this.scale.Y;
				}
			}

			//Length
			if (lengthORheight)
			{
				return this.maxGlyphHeight / this.Settings.AspectRatio;
			}

			return this.maxGlyphHeight;
		}

		//Drawing

		public void DrawTextAligned(int x, int y, TextRenderer.HorizontalAlign alignHor, TextRenderer.VerticalAlign alignVer, LocalizedText txt, bool useRendererEditStack = false)
		{
			// The integer coordinates are widened to float, and useRendererEditStack arrives in
			// DrawTextInternal as noMatrix.
			this.DrawTextInternal((float)x, (float)y, alignHor, alignVer, txt, 0.0f, useRendererEditStack);
		}

		public void DrawTextAligned(float x, float y, TextRenderer.HorizontalAlign alignHor, TextRenderer.VerticalAlign alignVer, LocalizedText txt, bool useRendererEditStack = false)
		{
			this.DrawTextInternal(x, y, alignHor, alignVer, txt, 0.0f, useRendererEditStack);
		}

		public void DrawAligned(float x, float y, TextRenderer.HorizontalAlign alignHor, TextRenderer.VerticalAlign alignVer, LocalizedText txt, bool noMatrix = false)
		{
			// DrawAligned and DrawText both forward to the float DrawTextAligned overload.
			this.DrawTextAligned(x, y, alignHor, alignVer, txt, noMatrix);
		}

		public void DrawText(float x, float y, TextRenderer.HorizontalAlign alignHor, TextRenderer.VerticalAlign alignVer, LocalizedText txt, bool noMatrix = false)
		{
			this.DrawTextAligned(x, y, alignHor, alignVer, txt, noMatrix);
		}

		public void DrawTextCentred(float x, float y, LocalizedText txt, bool noMatrix = false)
		{
			//simple default
			this.DrawTextInternal(x, y, TextRenderer.HorizontalAlign.Centre, TextRenderer.VerticalAlign.Middle, txt, 0.0f, noMatrix);
		}

		/// <summary>
		/// Centres the text on xy both horizontally and vertically.
		/// </summary>
		public void DrawTextAt(Microsoft.Xna.Framework.Vector2 xy, LocalizedText txt, bool noMatrix = false)
		{
			//overload
			this.DrawTextInternal(xy.X, xy.Y, TextRenderer.HorizontalAlign.Centre, TextRenderer.VerticalAlign.Middle, txt, 0.0f, noMatrix);
		}

		/// <summary>
		/// A null line is ignored; Position is added to x and y.
		/// </summary>
		public void DrawTextLine(float x, float y, TextRenderer.TextLine clp, bool noMatrix = false)
		{
			if (clp == null)
			{
				return;
			}

			this.DrawTextInternal(x + clp.Position.X, y + clp.Position.Y, clp.HAlign, clp.VAlign, clp.Text, 0.0f, noMatrix);
		}

		public void DrawTextLeft(float x, float y, LocalizedText txt, bool noMatrix = false)
		{
			//right aligned, vertically centred
			this.DrawTextInternal(x, y, TextRenderer.HorizontalAlign.Right, TextRenderer.VerticalAlign.Middle, txt, 0.0f, noMatrix);
		}

		public void DrawTextWithWidth(float x, float y, TextRenderer.HorizontalAlign alignHor, TextRenderer.VerticalAlign alignVer, LocalizedText txt, float rotation, bool noMatrix)
		{
			this.DrawTextInternal(x, y, alignHor, alignVer, txt, rotation, noMatrix);
		}

		public void DrawTextWithWidth(float x, float y, TextRenderer.HorizontalAlign alignHor, TextRenderer.VerticalAlign alignVer, LocalizedText txt, bool noMatrix)
		{
			this.DrawTextInternal(x, y, alignHor, alignVer, txt, 0.0f, noMatrix);
		}

		/// <summary>
		/// True if any character has a mapping, whether or not the font has that character;
		/// RenderLine uses this as a quick gate before building a substituted string.
		/// </summary>
		public bool HasSubstitutions(string txt)
		{
			if (this.DynamicFont != null)
			{
				return false;
			}

			if (txt == null)
			{
				return false;
			}

			int len = txt.Length;
			if (len == 0)
			{
				return false;
			}

			//slow, but sometimes required
			for (int i = 0; i < len; i++)
			{
				if (this.substitutions.ContainsKey(txt[i]))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Whitespace, characters in the font and characters with a mapping all count as supported;
		/// dynamic fonts and an unloaded font always report false.
		/// </summary>
		public bool HasUnsupportedChars(string txt)
		{
			//returns true if any of the characters are not in the font.

			if (this.DynamicFont != null)
			{
				return false;
			}

			if (this.Font == null)
			{
				return false;
			}

			if (txt == null)
			{
				return false;
			}


			string str = txt;
			for (int i = 0; i < str.Length; i++)
			{
				char chr = str[i];


				if (IsWhitespace(chr))
				{
					continue;
				}
				if (Font.Characters.Contains(chr))
				{
					continue;
				}
				if (this.substitutions.ContainsKey(chr))
				{
					continue;
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// Works per character: whitespace and font characters pass through, mapped characters the
		/// font lacks are replaced, and anything else becomes '?'. For example, with 'é' mapped to
		/// 'e', both missing from the font, and '€' absent and unmapped, "é€" becomes "e?".
		/// </summary>
		public string SubstituteText(string txt)
		{
			//do character mappings
			if (this.DynamicFont != null)
			{
				return txt;
			}

			if (this.Font == null)
			{
				return txt;
			}

			string str = "";
			foreach (char chr in txt)
			{
				if (IsWhitespace(chr))
				{
					str += chr.ToString();
					continue;
				}
				if (Font.Characters.Contains(chr))
				{
					str += chr.ToString();
					continue;
				}
				if (this.substitutions.ContainsKey(chr))
				{
					str += this.substitutions[chr].ToString();
					continue;
				}

				str += "?";
			}

			return str;
		}

		/// <summary>
		/// Same rules as SubstituteText for one character; BuildGlyphWidths, GetCharWidth and the
		/// measure methods rely on it returning '?' for unmapped missing characters.
		/// </summary>
		public char SubstituteChar(char chr)
		{
			//single char fallback

			if (DynamicFont != null)
			{
				return chr;
			}

			if (Font == null)
			{
				return chr;
			}

			if (IsWhitespace(chr))
			{
				return chr;
			}

			if (Font.Characters.Contains(chr))
			{
				return chr;
			}

			if (this.substitutions.ContainsKey(chr))
			{
				return this.substitutions[chr];
			}

			return (char)'?';
		}

		/// <summary>
		/// Unlike IsWrapChar, this also counts line breaks; substitution never replaces these
		/// characters.
		/// </summary>
		private static bool IsWhitespace(char chr)
		{
			switch (chr)
			{
			case '\r':
			case '\n':
			case '\t':
			case ' ':
				return true;
			}
			return false;
		}

		private void DrawTextInternal(float drawPosX, float drawPosY, TextRenderer.HorizontalAlign alignHor, TextRenderer.VerticalAlign alignVer, LocalizedText txt, float rotation, bool noMatrix)
		{
			if (this.Font == null && this.DynamicFont == null)
			{
				return;
			}

			if (TextExtensions.IsEmpty(txt))
			{
				return;
			}

			// The unscaled width is cached on the LocalizedText and reused for every later draw of
			// that object, even after the font or Settings change; the user scale is applied below
			// at each draw.
			if (txt.MeasuredWidth == null)
			{
				txt.MeasuredWidth = this.MeasureTextWidth(txt.GetDisplayText(), false);
			}

			//horizontal aligning
			switch (alignHor)
			{
			// Centre shifts the text left by half the scaled width and Right by all of it; for
			// example, width 80 at scale.X 1.5 moves Centre text 60 left of x. None and Undefined
			// both draw from x.
			case TextRenderer.HorizontalAlign.Centre:
				float txtWidth = txt.MeasuredWidth.Value;
				if (this.scaleIsSet)
				{
					txtWidth *= scale.X;
				}
				drawPosX -= txtWidth / 2.0f;
				break;
			case TextRenderer.HorizontalAlign.Right:
				float txtWidthR = txt.MeasuredWidth.Value;
				if (this.scaleIsSet)
				{
					txtWidthR *= scale.X;
				}
				drawPosX -= txtWidthR;
				break;
			default:
				break;
			}

			//vertical aligning
			switch (alignVer)
			{
			// Uses the scaled line height including AspectRatio: Middle centres the line on y,
			// Bottom puts its bottom at y, and Top leaves y unchanged.
			case TextRenderer.VerticalAlign.Middle:
				drawPosY -= this.GetTextHeight(true, false) / 2f;
				break;
			case TextRenderer.VerticalAlign.Bottom:
				drawPosY -= this.GetTextHeight(true, false);
				break;
			default:
				break;
			}

			// In orthographic mode the shadow offset is added here, scaled when a scale is set; in
			// the other modes RenderLine adds it itself.
			if (this.drawMode == 2)
			{
				if (this.Settings.ShadowOffset.X != 0f || this.Settings.ShadowOffset.Y != 0f)
				{
					if (this.scaleIsSet)
					{
						drawPosX += this.Settings.ShadowOffset.X * scale.X;
						drawPosY += this.Settings.ShadowOffset.Y * scale.Y;
					}
					else
					{
						drawPosX += this.Settings.ShadowOffset.X;
						drawPosY += this.Settings.ShadowOffset.Y;
					}
				}
			}

			//render
			if (noMatrix)
			{
				// With noMatrix, a mode-1 draw is begun through the host when none is active, and
				// only what was begun here is ended; otherwise the caller's active drawing state
				// is assumed.
				bool prepared;
				this.EnsureDrawModeHost(1, out prepared, true);
				this.RenderLine(drawPosX, drawPosY, txt.GetDisplayText());
				if (prepared)
				{
					this.EndDrawing();
				}
			}
			else
			{
				this.RenderLine(drawPosX, drawPosY, txt.GetDisplayText());
			}
		}

		/// <summary>
		/// Uses RenderHost.RenderMode.Default; BeginDrawingWithHost takes the mode from host.aQ()
		/// instead.
		/// </summary>
		public void BeginDrawing(sbyte ratioType, bool draw = true)
		{
			this.BeginDrawingMode(RenderHost.RenderMode.Default, ratioType, draw);
		}

		public void BeginDrawingWithHost(sbyte ratioType, bool draw = true)
		{
			this.BeginDrawingMode(this.host.aQ(), ratioType, draw);
		}

		/// <summary>
		/// ratioTypeSet 2 is diverted to BeginDrawingPure with a logged note. Other values store
		/// the results of renderState.q() and renderState.f(true) in msPushed and matrixPushed, so
		/// EndDrawing undoes only what was done.
		/// </summary>
		public void BeginDrawingMode(RenderHost.RenderMode ratioType, sbyte ratioTypeSet, bool draw = true)
		{
			if (ratioTypeSet == 2)
			{
				Log2.LogStep("Call PrepareForDrawingPure2() instead");
				this.BeginDrawingPure();
				return;
			}

			this.msPushed = this.renderState.q(); //get_ms_pushed
			this.matrixPushed = this.renderState.f(true);

			// With draw false, drawStarted stays false and EndDrawing skips renderState.b(false),
			// which keeps those calls paired.
			if (draw)
			{
				this.renderState.b(true);
				this.renderState.k();
				this.drawStarted = true;
			}
			else
			{
				this.drawStarted = false;
			}

			this.renderState.A(true, false);
			this.prepared = true;
			// EnsureDrawMode compares this stored mode against later requests.
			this.drawMode = ratioTypeSet;
		}

		/// <summary>
		/// Gives the effect the render state's projection, view and world matrices; matrixPushed is
		/// forced to false, so EndDrawing pops no matrix for this mode.
		/// </summary>
		public void BeginDrawingPure()
		{
			//Orthographic

			this.msPushed = this.renderState.q(); //save whether a push was done so that it can be undone

			if (this.effect != null)
			{
				this.effect.Projection = this.renderState.aE();
				this.effect.View = this.renderState.aF();
				// CreateRotationX with pi as a float maps y to -y and z to -z, flipping the world
				// vertically; RenderLine negates the dynamic font's y scale and y translation to
				// match.
				this.effect.World = Microsoft.Xna.Framework.Matrix.Multiply(Microsoft.Xna.Framework.Matrix.CreateRotationX(3.14159274f), this.renderState.ag());
			}

			if (this.DynamicFont != null)
			{
				if (this.DynamicFont.Textures != null)
				{
					this.renderState.A(this.DynamicFont.Textures.FirstOrDefault()); //get_texture
				}

				// batchEnded stores renderState.W(), and EndDrawing calls renderState.u() only
				// when it was true.
				this.batchEnded = this.renderState.W(); //get_batch_ended
			}

			this.renderState.A(true, false); //static

			//state
			this.matrixPushed = false;
			this.prepared = true;
			this.drawMode = 2;
		}

		/// <summary>
		/// Valid only between BeginDrawingPure and EndDrawing with an effect loaded; it refreshes
		/// the world matrix after the render state's matrix has changed.
		/// </summary>
		public void UpdateWorldMatrix()
		{
			//call this per render if color has to change etc.

			if (!(this.prepared && this.drawMode == 2))
			{
				Log2.LogNoteR(null);
				return;
			}

			if (this.effect == null)
			{
				Log2.LogNoteP(null);
				return;
			}

			this.effect.World = Microsoft.Xna.Framework.Matrix.Multiply(Microsoft.Xna.Framework.Matrix.CreateRotationX(3.14159274f), this.renderState.ag());
		}

		/// <summary>
		/// Undoes the Begin steps in order: renderState.p(), then the mode-specific end, then the
		/// matrix pop and renderState.A(false, false), each only when its flag was recorded. A
		/// second call without a new Begin only logs.
		/// </summary>
		public void EndDrawing()
		{
			if (!this.prepared)
			{
				Log2.LogNoteR(null);
				return;
			}

			this.renderState.p(); //clearState

			// Non-orthographic modes end the draw only if Begin started one; in orthographic mode
			// the extra end calls apply only to dynamic fonts.
			if (this.drawMode != 2)
			{
				if (this.drawStarted)
				{
					this.renderState.b(false); //dms
					this.drawStarted = false;
				}
			}
			else if (this.DynamicFont != null)
			{
				if (this.batchEnded)
				{
					this.renderState.u(); //end
				}

				this.renderState.d(); //ed
			}

			if (this.matrixPushed)
			{
				this.renderState.aL(); //popMatrix
			}
			
			if (this.msPushed)
			{
				this.msPushed = false;
				this.renderState.A(false, false);
			}

			//unset prepared state
			this.prepared = false;
		}

		private bool IsPrepared()
		{
			return this.prepared;
		}

		/// <summary>
		/// Returns true with unprepare false when a compatible draw is already active; otherwise
		/// begins one and returns false with unprepare true, and the caller must then call
		/// EndDrawing. Modes 1 and 2 count as compatible, and only a switch to or from 0 ends the
		/// active draw first; the recursion runs once, since EndDrawing clears prepared.
		/// </summary>
		public bool EnsureDrawMode(sbyte set, out bool unprepare, bool draw = true)
		{
			if (this.IsPrepared())
			{
				if ((this.drawMode != 0 && set == 0) || 
					(this.drawMode == 0 && set != 0))
				{
					//switching ratios partway not allowed.
					Log2.LogStep("Ratio mix problem");

					this.EndDrawing();
					return this.EnsureDrawMode(set, out unprepare, draw);
				}

				//already prepared
				unprepare = false;
				return true;
			}

			// Begins through BeginDrawing, so set 2 takes the BeginDrawingPure path.
			this.BeginDrawing(set, true);
			unprepare = true;
			return false;
		}

		/// <summary>
		/// Same contract as EnsureDrawMode, but a new draw begins in the host's mode.
		/// </summary>
		public bool EnsureDrawModeHost(sbyte set, out bool unprepare, bool draw = true)
		{
			if (this.IsPrepared())
			{
				if ((this.drawMode != 0 && set == 0) || 
					(this.drawMode == 0 && set != 0))
				{
					//switching ratios partway not allowed.
					Log2.LogStep("Ratio mix problem");

					this.EndDrawing();
					return this.EnsureDrawModeHost(set, out unprepare, draw);
				}

				//already prepared
				unprepare = false;
				return true;
			}

			this.BeginDrawingWithHost(set, true);
			unprepare = true;
			return false;
		}

		/// <summary>
		/// Ends a draw if one is active and reports whether it did.
		/// </summary>
		public bool TryEndDrawing()
		{
			if (this.IsPrepared())
			{
				this.EndDrawing();
				return true;
			}

			return false;
		}

		//

		public float SetCursorIndex(int cursorLength)
		{
			//get cursor position
			this.cursorIndex = cursorLength;
			// Returns the position computed by the last RenderLine, so the new index takes effect
			// only on the next rendered line.
			return this.cursorPosition;
		}

		private void SetCursorOffset(bool set, float FontRendererOffset)
		{
			this.cursorOffsetSet = set;
			this.cursorOffset = FontRendererOffset;
		}

		private void RenderLine(float x, float y, string txtLine)
		{
			// A bitmap font also needs the effect; a dynamic font draws without one.
			if (this.Font == null || this.effect == null)
			{
				if (this.DynamicFont == null)
				{
					return;
				}
			}

			if (string.IsNullOrEmpty(txtLine))
			{
				return;
			}

			// Substitution runs only when some character has a mapping, so text with missing but
			// unmapped characters reaches the font unchanged.
			if (this.HasSubstitutions(txtLine))
			{
				txtLine = this.SubstituteText(txtLine);
			}

			float x_new, y_new;
			// Orthographic positions are used as given; other modes add the shadow offset times
			// scale and multiply by renderState.MP, so x 100, shadow 2, scale.X 1 and MP.X 1.5
			// give 153.
			if (this.drawMode == 2)
			{
				//Orthographic projection is used. simple x, y
				x_new = x;
				y_new = y;
			}
			else
			{
				//offsets are scaled to screen coordinates
				x_new = (x + (Settings.ShadowOffset.X * this.scale.X)) * this.renderState.MP.X;
				y_new = (y + (Settings.ShadowOffset.Y * this.scale.Y)) * this.renderState.MP.Y;
			}

			try
			{
				if (this.drawMode == 2)
				{
					if (this.DynamicFont != null)
					{
						// The render state's matrix is saved here and restored after drawing, so
						// this line's transform does not carry over to later draws.
						var prevLocalTransform = this.renderState.aG(); //save state

						//y is flipped
						var matScale = Microsoft.Xna.Framework.Matrix.CreateScale(localScale.X, -(localScale.Y), 1);
						// The matrix applies the scale, then the saved transform, then the
						// translation; the dynamic font draws at the origin with Vector2.One, and
						// the matrix places it, with y negated to match the flipped world set in
						// BeginDrawingPure.
						var matTransl = Microsoft.Xna.Framework.Matrix.CreateTranslation(x_new, -(y_new), 0f);

						var resClassMatrix = Microsoft.Xna.Framework.Matrix.Multiply(matScale, prevLocalTransform);
						resClassMatrix = Microsoft.Xna.Framework.Matrix.Multiply(resClassMatrix, matTransl);

						this.renderState.B(ref resClassMatrix);
						this.renderState.E(); //apply

						// The string is drawn once for each pass of the render state's current
						// technique.
						foreach (var fxPass in this.renderState.Effect.CurrentTechnique.Passes)
						{
							fxPass.Apply();

							this.DynamicFont.DrawString(this.host.RenderState.A(),
								txtLine,
								Vector2.Zero,
								this.colour,
								Vector2.One,
								0.0f);
						}

						this.renderState.A(prevLocalTransform); //restore state
					}
					else if (this.Font != null && this.effect != null)
					{
						// Bitmap fonts in this mode use the TextEffect's passes and draw at the
						// given position with localScale, rather than through a matrix.
						this.effect.F(); //apply
	
						foreach (var fxPass in this.effect.CurrentTechnique.Passes)
						{
							fxPass.Apply();
							this.host.RenderState.A().DrawString(this.Font,
								txtLine,
								new Microsoft.Xna.Framework.Vector2(x_new, y_new),
								this.colour,
								0.0f,
								origin,
								this.localScale,
								Microsoft.Xna.Framework.Graphics.SpriteEffects.None,
								0.0f);
						}
					}
				}
				else
				{
					// Non-orthographic modes draw with renderScale, which includes renderState.MP,
					// matching the MP-scaled position.
					if (this.Font != null)
					{
						this.host.RenderState.A().DrawString(this.Font,
							txtLine,
							new Microsoft.Xna.Framework.Vector2(x_new, y_new),
							this.colour,
							0.0f,
							origin,
							this.renderScale,
							Microsoft.Xna.Framework.Graphics.SpriteEffects.None,
							0.0f);
					}
					else if (this.DynamicFont != null)
					{
						this.DynamicFont.DrawString(
							this.host.RenderState.A(),
							txtLine,
							new Microsoft.Xna.Framework.Vector2(x_new, y_new),
							this.colour,
							this.renderScale,
							0.0f);
					}
				}
			}
			catch (System.Exception)
			{
				// Any draw exception also skips the cursor update for this line.
				if (this.renderErrorCount < 5)
				{
					if (this.nextRenderErrorTime == null || this.nextRenderErrorTime.Value < DateTime.Now)
					{
						Log2.LogBanner("Font cannot render: " + txtLine);
						this.nextRenderErrorTime = DateTime.Now + new TimeSpan(0, 0, 5);
						this.renderErrorCount++;
					}
				}
				return;
			}

			//for cursor reasons
			if (this.cursorIndex >= 0)
			{
				Microsoft.Xna.Framework.Vector2? partMeasurement;

				// An index at or past the end measures the whole line.
				if (this.cursorIndex >= txtLine.Length)
				{
					partMeasurement = this.MeasureString(txtLine);
				}
				else
				{
					partMeasurement = this.MeasureString(txtLine.Substring(0, this.cursorIndex));
				}

				Microsoft.Xna.Framework.Vector2 v_partMeasurement;
				if (partMeasurement != null)
				{
					v_partMeasurement = partMeasurement.Value;
				}
				else
				{
					v_partMeasurement = new Microsoft.Xna.Framework.Vector2(x_new, 0f);
				}

				// Divided by MP.X to convert back to unscaled coordinates; for example, x_new 200,
				// prefix width 30, renderScale.X 2 and MP.X 2 give (200 + 60) / 2 = 130.
				this.cursorPosition = x_new + this.origin.X + (v_partMeasurement.X * this.renderScale.X);
				this.cursorPosition /= this.renderState.MP.X;
			}
		}

		/// <summary>
		/// A non-zero value replaces lineHeight as the step between lines in LayoutText.
		/// </summary>
		private void SetLineSeparation(float lineSeperation)
		{
			this.lineSeparation = lineSeperation;
		}

		/// <summary>
		/// Draws the text wrapped into the box and discards the layout results; noMatrix defaults
		/// to true here, so the lines are drawn.
		/// </summary>
		public void DrawTextBlock(float x, 
			float y, 
			float width, 
			float height, 
			TextRenderer.HorizontalAlign alignHor, 
			TextRenderer.VerticalAlign alignVer, 
			LocalizedText txt, 
			bool noMatrix = true, 
			int scrollLines = 0)
		{
			//for things like buttons
			float v_overflow;
			float v_height;
			int v_lines;
			bool v_fitted;
			this.LayoutText(x, y, width, height, alignHor, alignVer, txt, noMatrix, scrollLines, null, out v_overflow, out v_height, out v_lines, out v_fitted);
		}

		/// <summary>
		/// Greedy word wrap over the display text: widths accumulate per character until the next
		/// pair would reach width, then the line breaks at the last space or tab, or at the current
		/// character if there is none. Each line is drawn when noMatrix is true and recorded when
		/// parts is given. Lines before scrollLines are skipped, and layout stops once the next
		/// line's centre would pass the box bottom. Apart from the early returns, fitted reports
		/// whether the end of the text was reached.
		/// </summary>
		public void LayoutText(float x, 
			float y, 
			float width, 
			float height, 
			TextRenderer.HorizontalAlign alignHor, 
			TextRenderer.VerticalAlign alignVer, 
			LocalizedText txt, 
			bool noMatrix, 
			int scrollLines, 
			List<TextRenderer.TextLine> parts, 
			out float overflow, 
			out float textHeight, 
			out int lines, 
			out bool fitted)
		{
			//render text in given area, return overflow.

			overflow = 0f;
			textHeight = 0f;
			lines = 0;
			fitted = false;

			if ((this.Font == null && this.DynamicFont == null) || TextExtensions.IsEmpty(txt))
			{
				fitted = true;
				return;
			}

			// A bitmap font whose table is missing gets it rebuilt here; if the rebuild fails, the
			// method returns with fitted false.
			if (this.Font != null && this.characterWidths == null)
			{
				if (!this.BuildGlyphWidths())
				{
					return;
				}
			}

			float lineWidth = 0f;
			float maxObservedWidth = 0f;
			int oldSpace = 0;
			int space = -1;

			// Scaled by scale.Y but without AspectRatio; linePosY tracks the centre of the current
			// line, starting half a line below y.
			float lineHeight = this.GetTextHeight(true, true);
			float linePosY = y + lineHeight / 2f; //always looks best

			int linesActual = 0;

			string str = txt.GetDisplayText();
			int str_len = str.Length;
			// Empty text or a single space or tab yields one empty line with Text null.
			if (str_len == 0 || (str_len == 1 && this.IsWrapChar(str[0])))
			{
				lines = 1;
				overflow = 0f;
				textHeight = lineHeight;
				fitted = true;

				if (parts != null)
				{
					parts.Add( 
						new TextLine() 
						{
							Position = new Microsoft.Xna.Framework.Vector2(x, linePosY),
							HAlign = alignHor,
							VAlign = alignVer,
							Text = null
						});
				}
				return;
			}

			int j;
			// The loop runs one step past the end so that j == str_len flushes the last line.
			// Worked example, with every glyph 10 wide and width 50: for "ab cd" the break
			// triggers at 'c' (30 + 10 + 10 >= 50) and backs up to the space at index 2 to emit
			// "ab"; at the end it emits " cd", whose leading space is dropped only for
			// HorizontalAlign.None.
			for (j = 0; j < str_len + 1; j++)
			{
				char chr = ' ';
				if (j < str_len)
				{
					chr = str[j];
					if (this.substitutions.ContainsKey(chr))
					{
						chr = this.substitutions[chr];
					}
				}

				// For bitmap fonts, characters outside the font's code range are skipped for width
				// and logged (except '\r'), but they stay in the emitted substring.
				if (j != str_len && chr != '\n' && this.DynamicFont == null)
				{
					if (unchecked((int)chr) < this.firstCharacter || unchecked((int)chr) > this.lastCharacter)
					{
						switch (chr)
						{
						case '\r':
							break;
						default:
							Log2.LogStep("Character is not in font: 0x" 
								+ ((int)chr).ToString("X")
								+ "(" + ((char)chr).ToString() + ").");
							break;
						}
						continue;
					}
				}

				//get the next char as well, to calculate the after-spacing (to accurately take trailing spaces into account)
				char chrp1 = ' ';
				// In the example above, the test at 'c' also adds the width of 'd', which is why
				// 30 + 10 + 10 reaches 50.
				if (j < (str_len - 1))
				{
					chrp1 = str[j + 1];
					if (this.substitutions.ContainsKey(chrp1))
					{
						chrp1 = this.substitutions[chrp1];
					}
				}

				//get the placeholder sizes
				float spacingChr = 0f;
				float spacingChrp1 = 0f;
				float beforeSpacing = 0f;
				// Widths are looked up for the substituted character; for bitmap fonts, codes past
				// the table give 0.
				if (this.Font != null && unchecked((int)chr) < characterWidths.Length)
				{
					beforeSpacing = characterWidths[((int)chr)];
				}
				else if (this.DynamicFont != null)
				{
					beforeSpacing = this.MeasureGlyph(chr, out float heightChr);
				}

				// Spaces and tabs add nothing to the break test itself, but beforeSpacing still
				// adds their width to lineWidth below.
				if (j < str_len && chr != '\n' && !this.IsWrapChar(chr))
				{
					spacingChr = beforeSpacing * this.scale.X;
				}

				if (j < (str_len - 1) && chrp1 != '\n' && !this.IsWrapChar(chrp1))
				{
					float afterSpacing = 0.0f;
					if (this.Font != null && unchecked((int)chrp1) < characterWidths.Length)
					{
						afterSpacing = characterWidths[(int)chrp1];
					}
					else if (this.DynamicFont != null)
					{
						afterSpacing = this.MeasureGlyph(chrp1, out float heightChrp1);
					}

					spacingChrp1 = afterSpacing * this.scale.X;
				}

				// done a previous line
				if (j == str_len
					|| (j < str_len && chr == '\n')
					|| (lineWidth + spacingChr + spacingChrp1) >= width)
				{
					//need to handle the case when there is only one word -> overflow
					//if that's the case, don't go back, and so continue in old position

					int i;
					byte extraDec = 0;
					bool break_ = false;
					// At the end of the text the line is cut at j without backing up, and break_
					// ends the layout once that line is emitted.
					if (j == str_len)
					{
						break_ = true;
					}
					if (!break_
						&& chr != '\n')
					{
						//go back (if the previous character isn't a linebreak)
						if (j <= 0 || str[(j - 1)] != '\n')
						{
							// Searches back from j for a space or tab; i ends at 0 when none is
							// found.
							for (i = j; i > 0; i--)
							{
								if (this.IsWrapChar(str[i]))
								{
									break;
								}
							}
							// A usable break lies strictly between the previous break and j; j
							// then moves just past it and extraDec drops the space from the
							// emitted length. Otherwise the word is cut at j.
							if (i > 0 && i < j && i > space)
							{
								j = i + 1;
								if (j >= str_len)
								{
									break_ = true;
								}
								space = i;
								extraDec = 1;
							}
							else
							{
								space = j;
							}
						}
						else
						{
							space = j;
						}
					}
					else
					{
						space = j;
					}

					//set up parts
					if (linesActual >= scrollLines
						&& oldSpace < j)
					{
						string txtPart = str.Substring(oldSpace);
						string txtPart2;
						int len;
						// Length of the emitted part: from oldSpace up to j, minus the break
						// space; a value that is not positive, or not below str_len, takes the
						// rest of the text.
						int space_minus_dec_minus_oldSpace = (j - extraDec) - (oldSpace);
						if (space_minus_dec_minus_oldSpace > 0
							&& space_minus_dec_minus_oldSpace < str_len)
						{
							len = space_minus_dec_minus_oldSpace;
						}
						else
						{
							len = txtPart.Length;
						}
						// Parts are capped at 255 characters, with a logged step.
						if (len >= 256)
						{
							Log2.LogStep("Line part too long");
							len = 255;
						}

						// A part that starts with '\n' loses it; for example, "ab\ncd" emits "ab"
						// at the line break, then "\ncd" of length 3 becomes "cd".
						if (txtPart[0] == '\n')
						{
							len -= 1;
							txtPart2 = txtPart.Substring(1, len);
						}
						else
						{
							txtPart2 = txtPart.Substring(0, len);
						}
						
						if (noMatrix
							|| parts != null)
						{

							if (txtPart2.Length > 0)
							{
								if (!txtPart2.Equals("\n"))
								{
									// Each line is drawn through DrawTextAligned with noMatrix
									// false, so no begin/end pair is made per line and the
									// caller's drawing state is used.
									if (alignHor == TextRenderer.HorizontalAlign.None && txtPart2[0] == ' ')
									{
										//remove the first space
										if (noMatrix)
										{
											this.DrawTextAligned(x, 
												linePosY, 
												alignHor, 
												alignVer, 
												new LocalizedText(txtPart2.Substring(1)), 
												false);
										}

										if (parts != null)
										{
											parts.Add(
												new TextLine()
												{
													Position = new Microsoft.Xna.Framework.Vector2(x, linePosY),
													HAlign = alignHor,
													VAlign = alignVer,
													Text = new LocalizedText(txtPart2.Substring(1))
												});
										}
									}
									else
									{
										if (noMatrix)
										{
											this.DrawTextAligned(x,
												linePosY,
												alignHor,
												alignVer,
												new LocalizedText(txtPart2),
												false);
										}

										if (parts != null)
										{
											parts.Add(
												new TextLine()
												{
													Position = new Microsoft.Xna.Framework.Vector2(x, linePosY),
													HAlign = alignHor,
													VAlign = alignVer,
													Text = new LocalizedText(txtPart2)
												});
										}
									}
								}
							}
						}

						// A non-zero lineSeparation replaces lineHeight as the step to the next
						// line.
						lines++;
						if (this.lineSeparation != 0)
						{
							linePosY += this.lineSeparation;
						}
						else
						{
							linePosY += lineHeight;
						}
					}
					else if (linesActual >= scrollLines 
						&& j == 0)
					{
						// A line break at the very start gives an empty line, recorded with Text
						// null after the step.
						lines++;
						if (this.lineSeparation != 0)
						{
							linePosY += this.lineSeparation;
						}
						else
						{
							linePosY += lineHeight;
						}

						if (parts != null)
						{
							parts.Add(
								new TextLine()
								{
									Position = new Microsoft.Xna.Framework.Vector2(x, linePosY),
									HAlign = alignHor,
									VAlign = alignVer,
									Text = null
								});
						}
					}

					// The last line centre that still fits is half a line above the box bottom;
					// passing it ends the layout, with textHeight measured from the first line's
					// centre and overflow set to the widest accumulated line width.
					float lastCliff = y + height - lineHeight / 2f;
					if (linePosY > lastCliff || break_)
					{
						if (break_ == false)
						{
							fitted = false;
						}
						else
						{
							fitted = true;
						}
						overflow = maxObservedWidth;
						textHeight = linePosY - (y + lineHeight / 2f);

						return;
					}

					linesActual++;

					// When a break space was used, j steps back to it so the next line's substring
					// starts at the space; the loop's increment then resumes just after it.
					if (extraDec != 0)
					{
						j--;
					}
					oldSpace = j;
					lineWidth = 0f;
				}
				else
				{
					// Accumulated with scale.X, which is 1 whenever no scale is set.
					lineWidth += beforeSpacing * this.scale.X;

					if (lineWidth > maxObservedWidth)
					{
						maxObservedWidth = lineWidth;
					}
				}
			}

			// Reached only if the loop finishes without returning.
			Log2.LogNoteS(null);
		}


		//Multi-character parse utility functions

		private bool IsWrapChar(char chr)
		{
			//Is wrappable between chars
			switch (chr)
			{
			// Only space and tab allow a wrap; LayoutText handles '\n' separately as a hard break.
			case '\t':
			case ' ':
				return true;
			}
			return false;
		}



		//Structs

		public class FontSettings
		{
			//variables
			public TextRenderer.FontSourceType SourceType;
			/// <summary>
			/// Handed to the loader that SourceType selects: the asset resolver, the dynamic
			/// factory, the TTF factory or FontLoader.
			/// </summary>
			public string Source;
			public string FontName;
			public Vector2 ShadowOffset;
			/// <summary>
			/// Multiplies every measured width (X) and the line height (Y), and is part of both
			/// scale vectors.
			/// </summary>
			public Vector2 Stretch;
			public float Spacing;
			/// <summary>
			/// Multiplies the stored line height; GetTextHeight and GetMaxGlyphHeight divide it
			/// back out on request.
			/// </summary>
			public float AspectRatio;
			public bool SmoothEdges;
			public int FontSize;
			public int Weight;
			public int Stroke;
			/// <summary>
			/// Passed to the dynamic font factory only for the Dynamic source type.
			/// </summary>
			public IVector2d Padding;
			public float Blur;

			/// <summary>
			/// Sets only SourceType, Source, Stretch and AspectRatio; the other members keep their
			/// defaults, such as Spacing 0 and FontSize 0.
			/// </summary>
			public FontSettings(string txt)
			{
				this.SourceType = TextRenderer.FontSourceType.Asset;
				this.Source = txt;

				this.Stretch = new Vector2(1f, 1f);
				this.AspectRatio = 1f;
			}

			/// <summary>
			/// The copy constructor and A both delegate member copying to DataHelpers.CopyMembers.
			/// </summary>
			public FontSettings(TextRenderer.FontSettings other) // Copy Constructor
			{
				DataHelpers.CopyMembers<TextRenderer.FontSettings>(this, other);
			}

			public void A(TextRenderer.FontSettings other) // From Class
			{
				DataHelpers.CopyMembers<TextRenderer.FontSettings>(this, other);
			}
		}

		/// <summary>
		/// Any value other than these four makes LoadFont log and fail.
		/// </summary>
		public enum FontSourceType : int
		{
			Asset = 0,
			TtfFile = 1,
			Dynamic = 2,
			Callback = 3,
		}

		/// <summary>
		/// One laid-out line from LayoutText: Position holds the line's x and centre y, and Text is
		/// null for an empty line.
		/// </summary>
		public class TextLine
		{
			//passed struct
			public Vector2 Position;
			public TextRenderer.HorizontalAlign HAlign;
			public TextRenderer.VerticalAlign VAlign;
			public LocalizedText Text;

			public TextLine()
			{
			}

			/// <summary>
			/// A null source leaves the defaults; Text is rebuilt from other.Text.Value rather than
			/// shared.
			/// </summary>
			public TextLine(TextRenderer.TextLine other) // Copy Constructor
			{
				if (other == null)
				{
					return;
				}

				this.Position = other.Position;
				this.HAlign = other.HAlign;
				this.VAlign = other.VAlign;

				if (other.Text != null)
				{
					this.Text = new LocalizedText(other.Text.Value);
				}
			}
		}

		/// <summary>
		/// DrawTextInternal applies these relative to the y coordinate.
		/// </summary>
		public enum VerticalAlign : int
		{
			Top = 0,
			Middle = 1,
			Bottom = 2,
		}

		/// <summary>
		/// Signature of FontLoader; LoadFont passes Settings.SmoothEdges as smoothEdges.
		/// </summary>
		public delegate SpriteFont FontLoadCallback(string path, GraphicsDevice device, bool smoothEdges);

		/// <summary>
		/// Only Centre and Right move the x coordinate; None also drops a leading space from
		/// wrapped lines in LayoutText.
		/// </summary>
		public enum HorizontalAlign : int
		{
			Undefined = -1,
			None = 0,
			Centre = 1,
			Right = 2,
		}
	}
}
