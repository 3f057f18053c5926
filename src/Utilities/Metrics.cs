using Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System;

namespace Utilities
{
	/// <summary>
	/// The virtual 640x480 layout space mapped onto the game window. ScaleX and ScaleY are window
	/// pixels per layout unit; SizeChangedHandler handlers are raised when the window size changes.
	/// </summary>
	public class Metrics
	{
		public delegate void SizeChangedHandler(Metrics metrics);

		/// <summary>A system status bar over the top of the screen (handhelds); its height in layout units.</summary>
		public class StatusBarArea
		{
			public bool Shown;
			public int Height;

			public bool IsShown()
			{
				return Shown;
			}

			public int GetHeight()
			{
				return Height;
			}
		}

		/// <summary>The status bar, or null where the system shows none (desktop windows).</summary>
		public StatusBarArea StatusBar;

		public const float LayoutWidth = 640f;
		public const float LayoutHeight = 480f;

		private readonly Microsoft.Xna.Framework.Game game;
		private SizeChangedHandler handlers;
		private bool resized;

		public Metrics(Microsoft.Xna.Framework.Game game)
		{
			this.game = game;
			game.Window.ClientSizeChanged += OnClientSizeChanged;
		}

		private void OnClientSizeChanged(object sender, EventArgs e)
		{
			resized = true;
			handlers?.Invoke(this);
		}

		private Rectangle Client
		{
			get
			{
				Rectangle bounds;
				try { bounds = game.Window.ClientBounds; }
				catch (NullReferenceException) { bounds = Rectangle.Empty; } // the window is gone once the game is disposed
				if (bounds.Width <= 0 || bounds.Height <= 0)
				{
					return new Rectangle(0, 0, (int)LayoutWidth, (int)LayoutHeight);
				}
				return bounds;
			}
		}

		public float ScaleX { get { return Client.Width / LayoutWidth; } }
		public float ScaleY { get { return Client.Height / LayoutHeight; } }
		/// <summary>Horizontal and vertical stretch of the window against a uniform scale (1 and 1 at 4:3).</summary>
		public float Sn { get { return ScaleX / Sm; } }
		public float So { get { return ScaleY / Sm; } }

		/// <summary>The smaller of the two scales, for drawing without distortion.</summary>
		public float Sm { get { return Math.Min(ScaleX, ScaleY); } }

		/// <summary>Horizontal stretch relative to vertical (ScaleX / ScaleY).</summary>
		public float SN { get { return ScaleX / ScaleY; } }

		/// <summary>The window's width to height ratio.</summary>
		public float Sp { get { return (float)Client.Width / Client.Height; } }

		/// <summary>The window's aspect relative to the 4:3 layout (1 when they match).</summary>
		public float SO { get { return Sp / (LayoutWidth / LayoutHeight); } }

		/// <summary>True while the game runs in a window rather than full screen.</summary>
		public bool Sl
		{
			get { return !(game.Services.GetService(typeof(IGraphicsDeviceManager)) is GraphicsDeviceManager manager && manager.IsFullScreen); }
		}

		/// <summary>True on a desktop (not handheld) device, where windows open centred.</summary>
		public bool IsDesktop
		{
			get { return !DeviceDetector.IsHandheld(); }
		}

		/// <summary>Moves the mouse pointer to a point in layout units.</summary>
		public void MovePointer(in Vector2 point)
		{
			Mouse.SetPosition((int)(point.X * ScaleX), (int)(point.Y * ScaleY));
		}

		/// <summary>The layout size, 640 x 480.</summary>
		public Size a()
		{
			return new Size(LayoutWidth, LayoutHeight);
		}

		/// <summary>The window's drawing area in pixels.</summary>
		public Dimension A()
		{
			Rectangle client = Client;
			return new Dimension(0f, 0f, client.Width, client.Height);
		}

		/// <summary>The whole layout area, 0,0 to 640,480.</summary>
		public Dimension C()
		{
			return new Dimension(0f, 0f, LayoutWidth, LayoutHeight);
		}

		/// <summary>The centre of the layout area.</summary>
		public Vector2 B()
		{
			return new Vector2(LayoutWidth / 2f, LayoutHeight / 2f);
		}

		/// <summary>True once after each change of the window size.</summary>
		public bool D()
		{
			bool result = resized;
			resized = false;
			return result;
		}

		/// <summary>The mouse position in layout units.</summary>
		public Vector2 e()
		{
			MouseState mouse = Mouse.GetState(game.Window);
			return new Vector2(mouse.X / ScaleX, mouse.Y / ScaleY);
		}

		/// <summary>Whether the user may resize the window and whether the mouse cursor shows.</summary>
		public void A(bool resizable, bool mouseVisible)
		{
			game.Window.AllowUserResizing = resizable;
			game.IsMouseVisible = mouseVisible;
		}

		/// <summary>Whether the window may switch between full screen and windowed with Alt+Enter.</summary>
		public void A(bool allowAltEnter)
		{
			game.Window.AllowAltF4 = allowAltEnter;
		}

		public void A(SizeChangedHandler handler)
		{
			handlers += handler;
		}

		public void a(SizeChangedHandler handler)
		{
			handlers -= handler;
		}
	}
}
