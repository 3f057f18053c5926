/*
 * Shows one or two centred lines of text over a filled panel with a thin frame, and follows the
 * graphics device's lifecycle through callbacks registered on the DisplayProfile. The constructor
 * applies font text substitutions and loads graphics at once if the device is ready. LoadGraphics
 * creates the SpriteBatch and calls RebuildPanel, which picks a base scale, builds a five-quad
 * backdrop and calls LayoutText to compute line scales, positions, Bounds and quad rectangles.
 * Draw renders the backdrop and then the text. Dispose unregisters the callbacks, and DisposeAfter
 * runs it later from a System.Threading.Timer callback on a thread-pool thread.
 */
using System;
using System.Threading;
using Utilities;
using Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace App.Widgets
{
	public class TextBanner : IDisposable
	{
		#region Structures
		/// <summary>
		/// Sets vertical placement only, since lines are always centred horizontally: Default
		/// centres the block, Top puts it 20 units from the top, Bottom 20 units above the bottom
		/// edge and Lower 80 units above it.
		/// </summary>
		public enum Anchor
		{
			Default,
			Top,
			Bottom,
			Lower,
		}
		#endregion Structures

		#region Fields

		private DisplayProfile _profile;
		private TextRenderer _font;

		private SpriteBatch _spriteBatch;
		private Vector2 _baseScale;
		private bool _fixedScale;
		private bool _applyAspect;
		private Color _line1Colour;
		private Color _line2Colour;
		private Color _borderColour;
		private Color _backgroundColour;
		private Backdrop _backdrop;
		private float _alpha;
		private float _scale;
		private Vector2 _line2Scale;
		private Vector2 _line1Scale;
		private Anchor _anchor;
		/// <summary>
		/// Text block rectangle in unscaled display units, set by LayoutText; unlike the line
		/// positions, it is not multiplied by Display.Scale.
		/// </summary>
		public Engine.Dimension Bounds;
		private bool _visible;
		private string _line1;
		private string _line2;
		private Vector2 _line1Position;
		private Vector2 _line2Position;
		private Size _line1Size;
		private Size _line2Size;
		private bool _disposed = false;
		private Timer _timer;

		#endregion Fields

		#region Constructors

		public TextBanner(DisplayProfile gameMain, TextRenderer font, string line1, string line2, Anchor position = Anchor.Default, float scale = 1.0f)
		{
			_profile = gameMain;
			_font = font;
			if (_font == null)
			{
				Log2.LogStep("No font.");
			}
			_anchor = position;
			_scale = scale;
			_alpha = 0.75f;

			_baseScale = new Vector2(1.0f, 1.0f);
			_line2Scale = _baseScale;
			_line1Scale = _baseScale;
			_fixedScale = false;
			_applyAspect = true;

			// With _alpha at 0.75 this gives 0.95, so every colour is premultiplied by 0.95; the
			// clamp only matters if _alpha exceeds 0.8.
			float colourBaseAlpha = _alpha + 0.2f;
			if (colourBaseAlpha > 1)
			{
				colourBaseAlpha = 1;
			}
			_backgroundColour = ColourConverter2.ToColor(Colour.Black) * colourBaseAlpha;
			_line1Colour = ColourConverter2.ToColor(Colour.White) * colourBaseAlpha;
			_line2Colour = ColourConverter2.ToColor(Colour.Beige) * colourBaseAlpha;
			_borderColour = ColourConverter2.ToColor(Colour.Gray2.Lighten(0.1f)) * colourBaseAlpha;

			// Each callback is a new delegate over the same method and instance, and Dispose
			// removes delegates built the same way.
			_profile.AddHandler(new DisplayProfile.ResetHandler(ReloadGraphics));
			_profile.AddHandler(new DisplayProfile.CreateHandler(LoadGraphics));
			_profile.AddHandler(new DisplayProfile.ReleaseHandler(UnloadGraphics));
			_profile.AddHandler(new DisplayProfile.DrawHandler(Draw));

			_line1 = line1;
			_line2 = line2;
			if (_font != null)
			{
				if (_font.HasSubstitutions(_line1))
				{
					_line1 = font.SubstituteText(_line1);
				}
				if (_font.HasSubstitutions(_line2))
				{
					_line2 = font.SubstituteText(_line2);
				}
			}

			// If the device is not ready here, loading is left to the registered create callback.
			if (_profile.Engine != null && _profile.Engine.GraphicsReady() == true)
			{
				LoadGraphics();
			}
			else
			{
				Log2.LogStep("Graphics device is not ready.");
			}

			_visible = true;
		}

		#endregion Constructors

		#region Destructors
		/// <summary>
		/// Repeated calls do nothing after the first because of _disposed.
		/// </summary>
		public void Dispose()
		{
			if (_disposed == true)
			{
				return;
			}
			UnloadGraphics();
			if (_profile != null)
			{
				_profile.RemoveHandler(new DisplayProfile.ResetHandler(ReloadGraphics));
				_profile.RemoveHandler(new DisplayProfile.CreateHandler(LoadGraphics));
				_profile.RemoveHandler(new DisplayProfile.ReleaseHandler(UnloadGraphics));
				_profile.RemoveHandler(new DisplayProfile.DrawHandler(Draw));
			}
			_disposed = true;
		}
		#endregion Destructors

		#region Implementation of IDisposable
		public bool IsDisposed()
		{
			return _disposed;
		}
		#endregion Implementation of IDisposable

		#region Methods

		/// <summary>
		/// Before the backdrop exists, the new scale is only stored and takes effect at the next
		/// RebuildPanel.
		/// </summary>
		public void SetScale(float scale)
		{
			_scale = scale;
			if (_backdrop != null)
			{
				RebuildPanel();
			}
		}

		public void Show()
		{
			_visible = true;
		}

		public void Hide()
		{
			_visible = false;
		}

		/// <summary>
		/// The timer is created stopped and then armed once; the cast truncates, so 2.5 seconds
		/// becomes 2500 ms.
		/// </summary>
		public void DisposeAfter(double seconds)
		{
			if (_disposed == true)
			{
				Log2.LogNoteG(null);
				return;
			}
			_timer = new Timer(Dispose, null, Timeout.Infinite, Timeout.Infinite);
			_timer.Change((int) (seconds * 1000.0f), Timeout.Infinite);
		}

		/// <summary>
		/// Timer callback: releases the timer before disposing the banner.
		/// </summary>
		private void Dispose(Object stateInfo)
		{
			_timer.Dispose();
			_timer = null;
			Dispose();
		}

		/// <summary>
		/// Rebuilds only if a panel existed, that is after a successful load, discarding the old
		/// backdrop first.
		/// </summary>
		private void ReloadGraphics()
		{
			if (_backdrop != null)
			{
				_backdrop = null;
				RebuildPanel();
			}
		}

		/// <summary>
		/// Returns false only when SpriteBatch creation throws, and then no panel is built.
		/// </summary>
		private bool LoadGraphics()
		{
			if (_disposed == true)
			{
				Log2.LogNoteG(null); return true;
			}
			try
			{
				// Create a new SpriteBatch, which can be used to draw textures.
				_spriteBatch = new SpriteBatch(_profile.GraphicsDevice);
			}
			catch (Exception ex)
			{
				Log2.LogException(ex, null);
				return false;
			}
			RebuildPanel();
			return true;
		}

		/// <summary>
		/// Base scale depends on device mode, for example 0.6 on an active hybrid tablet with
		/// _scale 1. The backdrop must exist before LayoutText, which returns early without it.
		/// Quad 0 is the background and quads 1 to 4 are the frame.
		/// </summary>
		public void RebuildPanel()
		{
			if (DeviceDetector.IsHybridDesktopOrOff())
			{
				_baseScale = new Vector2(0.8f * _scale, 0.8f * _scale);
			}
			else if (DeviceDetector.IsHybridTabletActive())
			{
				_baseScale = new Vector2(0.6f * _scale, 0.6f * _scale);
			}
			else
			{
				_baseScale = new Vector2(0.7f * _scale, 0.7f * _scale);
			}
			_backdrop = new Backdrop(_profile, Backdrop.QuadListMode.Fixed, 5);

			LayoutText();
			_backdrop.SetComponent(0, new ColourRGBA(ColourConverter.ToColourRGB(_backgroundColour), _alpha));
			for (int i = 1; i < 5; i++)
			{
				_backdrop.SetComponent(i, new ColourRGBA(ColourConverter.ToColourRGB(_borderColour), _alpha));
			}
		}

		private void UnloadGraphics()
		{
			_backdrop = null;
			_spriteBatch = null;
		}

		/// <summary>
		/// Returns without changes when disposed, before the backdrop exists, without a font, or
		/// when neither line has text, so the previous Bounds and quads stay.
		/// </summary>
		public void LayoutText()
		{
			if (_disposed == true)
			{
				Log2.LogNoteG(null); return;
			}
			if (_backdrop == null)
			{
				return;
			}
			if (_font == null)
			{
				return;
			}

			Vector2 pad = new Vector2(2.0f, 2.0f);
			Vector2 paddingBackground = new Vector2(10.0f, 10.0f);

			Vector2? line1Size = null;
			Vector2? line2Size = null;

			if (_fixedScale)
			{
				_line2Scale = _baseScale;
			}
			else
			{
				_line2Scale = _baseScale * 0.3f * _profile.Display.Scale;
				if (_applyAspect)
				{
					_line2Scale.X *= _profile.Display.AspectX;
					_line2Scale.Y *= _profile.Display.AspectY;
				}
				if (DeviceDetector.IsHybridPhoneOrTablet() == true && _profile.IsWideAspect() == true)
				{
					// On wide-aspect phones or tablets, text is stretched horizontally by 4/3 and
					// the vertical background padding shrinks from 10 to 5.
					_line2Scale.X *= 1.3333334f;
					paddingBackground.Y = 5;
				}
			}

			_line1Scale = _line2Scale * 1.2f;

			// Scale

			if (StringUtil.HasText(_line1))
			{
				Vector2? measured = _font.MeasureString(_line1);
				line1Size = measured * _profile.Display.FontScale * _line1Scale;
			}
			if (StringUtil.HasText(_line2))
			{
				Vector2? measured = _font.MeasureString(_line2);
				line2Size = measured * _profile.Display.FontScale * _line2Scale;
			}

			// Ensure that everything has dimensions
			if (line1Size.HasValue)
			{
				_line1Size = new Size(line1Size.Value.X, line1Size.Value.Y);
			}
			else
			{
				_line1Size = new Size(0, 0);
			}
			if (line2Size.HasValue)
			{
				_line2Size = new Size(line2Size.Value.X, line2Size.Value.Y);
			}
			else
			{
				_line2Size = new Size(0, 0);
			}
			float longestLineWidth = Math.Max(_line1Size.W, _line2Size.W);
			float lineHeightPadding = _font.TextHeight() * _profile.Display.FontScale.Y * _line2Scale.Y * 0.6f;

			float totalTextHeight;
			if (StringUtil.HasText(_line1) && !StringUtil.HasText(_line2))
			{
				_line1Position.Y = 0.0f;
				totalTextHeight = _line1Size.H;
			}
			else if (StringUtil.HasText(_line2) && !StringUtil.HasText(_line1))
			{
				_line2Position.Y = 0.0f;
				totalTextHeight = _line2Size.H;
			}
			else if (StringUtil.HasText(_line2) && StringUtil.HasText(_line1))
			{
				_line1Position.Y = 0.0f;
				_line2Position.Y = _line1Size.H + lineHeightPadding;
				totalTextHeight = _line1Size.H + lineHeightPadding + _line2Size.H;
			}
			else
			{
				return;
			}
			// Base position

			var x = _profile.Display.Centre().X - (longestLineWidth/2.0f);
			var y = _profile.Display.Centre().Y - (totalTextHeight/2.0f);
			if (_anchor == Anchor.Top)
			{
				y = 20.0f;
			}
			else if (_anchor == Anchor.Bottom)
			{
				y = _profile.Display.VirtualSize().H - 20.0f - totalTextHeight;
			}
			else if (_anchor == Anchor.Lower)
			{
				y = _profile.Display.VirtualSize().H - 80.0f - totalTextHeight;
			}
			// Scale position
			_line1Position.X = (_profile.Display.Centre().X - (_line1Size.W/2.0f))*_profile.Display.Scale.X;
			_line1Position.Y = (_line1Position.Y + y)*_profile.Display.Scale.Y;
			_line2Position.X = (_profile.Display.Centre().X - (_line2Size.W/2.0f) )*_profile.Display.Scale.X;
			_line2Position.Y = (_line2Position.Y + y)*_profile.Display.Scale.Y;

			Bounds = new Engine.Dimension(x, y, longestLineWidth, totalTextHeight);

			float xPad = pad.X;
			float yPad = pad.Y;
			// The frame's outer edge lies pad plus background padding beyond Bounds, while quad 0
			// extends by padding only, so the 2-unit border sits just outside the fill. With
			// Bounds (100,50,200,40), the fill is (90,40,220,60) and the strips are top
			// (88,38,224,2), left (88,40,2,60), bottom (88,100,224,2) and right (310,40,2,60).
			float xPadBackground = Bounds.X - xPad - paddingBackground.X;
			float yPadBackground = Bounds.Y - yPad - paddingBackground.Y;
			float wPadBackground = Bounds.W + (xPad*2) + paddingBackground.X*2;
			float hPadBackground = Bounds.H + (yPad*2) + paddingBackground.Y*2;
			_backdrop.SetComponent(0, new Dimension(Bounds.X - paddingBackground.X, Bounds.Y - paddingBackground.Y, Bounds.W + paddingBackground.X * 2, Bounds.H + paddingBackground.Y * 2));
			_backdrop.SetComponent(1, new Dimension(xPadBackground, yPadBackground, wPadBackground, yPad));
			_backdrop.SetComponent(2, new Dimension(xPadBackground, yPadBackground + yPad, xPad, hPadBackground - yPad - yPad));
			_backdrop.SetComponent(3, new Dimension(xPadBackground, yPadBackground + hPadBackground - yPad, wPadBackground, yPad));
			_backdrop.SetComponent(4, new Dimension(xPadBackground + wPadBackground - xPad, yPadBackground + yPad, xPad, hPadBackground - yPad - yPad));
		}

		public void Draw()
		{
			if (_disposed == true)
			{
				Log2.LogNoteG(null); return;
			}
			if (_visible == false)
			{
				return;
			}
			// Local copies keep Draw working on one batch and backdrop even if UnloadGraphics
			// clears the fields during the call.
			var spriteBatch = _spriteBatch;
			var backdrop = _backdrop;
			if (spriteBatch == null || spriteBatch.IsDisposed)
			{
				return;
			}
			if (_font == null)
			{
				return;
			}

			// The backdrop is drawn in its own render scope before the text so the text appears on
			// top.
			if (backdrop != null)
			{
				using (var scope = new BlendModes.RenderScope(_profile.Engine, true, true, false))
				{
					backdrop.Draw();
				}
			}

			using (var scope = new BlendModes.RenderScope(_profile.Engine, true, true, false))
			{
				spriteBatch.Begin();
				if (StringUtil.HasText(_line1))
				{
					_font.DrawString2(spriteBatch, _line1, _line1Position, _line1Colour, _line1Scale);
				}
				if (StringUtil.HasText(_line2))
				{
					_font.DrawString2(spriteBatch, _line2, _line2Position, _line2Colour, _line2Scale);
				}

				spriteBatch.End();
			}
		}

		#endregion Methods
	}
}
