using System.Collections.Generic;
using System.Linq;
using App.Widgets;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Utilities;

namespace Screens
{
	/// <summary>
	/// Base of the display settings screen: its controls, and the graphics device settings it
	/// reads and applies (window or full screen, resolution, antialiasing).
	/// </summary>
	public abstract class SettingsScreenBase : Control
	{
		public GraphicsSettings graphics;
		public Button windowModeList;
		public Button resolutionLabel;
		public Button resolutionList;
		public Button resolutionHint;
		public Button antialiasingList;
		public Button antialiasingHelp;
		public Button applyButton;

		protected SettingsScreenBase(ScreenHost host) : base(host)
		{
			graphics = new GraphicsSettings(window?.B());
		}

		public virtual void OnEnter(object data)
		{
		}

		public virtual void OnExit()
		{
		}

		public virtual bool HandleControlClick(Button button, Button.ButtonSnapshot snapshot)
		{
			return false;
		}

		/// <summary>
		/// Builds the "Screen" collection: one titled window below the options tabs with the window mode,
		/// full screen size and antialiasing choices, the antialiasing help and the apply button.
		/// </summary>
		public override bool OnHostReady(WindowManager host)
		{
			if (host == null)
			{
				Log2.LogStep("No mwin");
				return false;
			}
			window = host;
			graphics = new GraphicsSettings(host.B());
			WindowWorkspace collection = host.N()?.AddCollection("Screen");
			if (collection == null)
			{
				Log2.LogStep("Could not create collection 'Screen'");
				return false;
			}
			Window.WindowOptions options = new Window.WindowOptions
			{
				BWn = Window.WindowAnchor2.Standard,
				BWo = 60f,
				BWP = 640f,
				BWp = 420f,
				BWQ = Window.WindowAnchor.Top,
				BWr = true,
				BWs = "MWIN_TEXBUT_NONE",
				BWT = "MWIN_TEXBUT_NONE",
				BWt = "Main"
			};
			Window main = collection.AddWindow("MainWin", in options);
			if (main == null)
			{
				Log2.LogStep("Could not add window");
				return false;
			}
			if (!CreateButtons(main))
			{
				Log2.LogStep("Could not add buttons to window");
			}
			main.A(this);
			return true;
		}

		/// <summary>
		/// Adds the page's controls in rows: label, choice, and the antialiasing help; the note
		/// under the size row; apply below. False when a control could not be made.
		/// </summary>
		public bool CreateButtons(Window win)
		{
			ButtonContainer add = win.GetBuilder();
			add.AddButton("Bg", Button.ButtonKind.Space, "Back1", "", 90f, 45f, 460f, 190f);
			AddLabel(add, "WindowModeText", "Window Mode:", 55f);
			windowModeList = add.AddButton("WindowMode", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 350f, 55f, 160f, 20f);
			resolutionHint = AddLabel(add, "ResolutionText", "Full Screen Size:", 85f);
			resolutionList = add.AddButton("Resolution", Button.ButtonKind.Dash, "MWIN_TEXBUT_DEFAULT", " ", 350f, 85f, 160f, 20f);
			resolutionLabel = add.AddButton("ResolutionNote", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "", 100f, 110f, 440f, 20f);
			AddLabel(add, "AntialiasingText", new EngineConstants.LocalizedText("Antialiasing", "Startup_Antialiasing").Get() + ":", 140f);
			antialiasingList = add.AddButton("Antialiasing", Button.ButtonKind.Dash, "MWIN_TEXBUT_DEFAULT", " ", 350f, 140f, 160f, 20f);
			antialiasingHelp = add.AddButton("AntialiasingHelp", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 515f, 140f, 25f, 20f);
			applyButton = add.AddButton("Apply", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Apply", 260f, 190f, 120f, 27f);
			return windowModeList != null && resolutionHint != null && resolutionList != null && resolutionLabel != null && antialiasingList != null && antialiasingHelp != null && applyButton != null;
		}

		/// <summary>A right-aligned row label ending where the row's choice starts.</summary>
		internal static Button AddLabel(ButtonContainer add, string name, string caption, float y)
		{
			Button label = add.AddButton(name, Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", caption, 100f, y, 240f, 20f);
			label?.SetTextAlign(TextRenderer.HorizontalAlign.Right);
			return label;
		}

		public override void OnLoad()
		{
			OnExit();
		}

		public override void OnData(object data)
		{
			OnEnter(data);
		}

		public override void OnRedraw()
		{
		}

		public override bool OnCommand(Button button, Button.ButtonSnapshot snapshot)
		{
			return HandleControlClick(button, snapshot);
		}

		/// <summary>
		/// The game's graphics device manager, as the display settings screen uses it.
		/// </summary>
		public class GraphicsSettings
		{
			public class WindowOptions
			{
				private readonly GraphicsDeviceManager manager;

				public WindowOptions(GraphicsDeviceManager manager)
				{
					this.manager = manager;
				}

				public bool IsWindowed
				{
					get { return !manager.IsFullScreen; }
				}
			}

			private readonly GraphicsDeviceManager manager;
			private readonly Microsoft.Xna.Framework.Game game;
			public readonly WindowOptions Options;

			public GraphicsSettings(Microsoft.Xna.Framework.Game game)
			{
				this.game = game;
				manager = game?.Services.GetService(typeof(IGraphicsDeviceManager)) as GraphicsDeviceManager;
				Options = manager != null ? new WindowOptions(manager) : null;
			}

			public GraphicsDevice GraphicsDevice
			{
				get { return manager?.GraphicsDevice; }
			}

			public IEnumerable<DisplayMode> GetDisplayModes()
			{
				return GraphicsAdapter.DefaultAdapter.SupportedDisplayModes.ToList();
			}

			public int GetMultiSampleCount()
			{
				return manager?.GraphicsDevice?.PresentationParameters.MultiSampleCount ?? 0;
			}

			public void SetMultiSampleCount(int samples, bool apply)
			{
				if (manager == null)
				{
					return;
				}
				manager.PreferMultiSampling = samples > 0;
				manager.PreparingDeviceSettings -= SetSamples;
				pendingSamples = samples;
				manager.PreparingDeviceSettings += SetSamples;
				if (apply)
				{
					manager.ApplyChanges();
					Log2.LogInfo("Antialiasing: " + samples + " samples");
				}
			}

			private int pendingSamples;

			private void SetSamples(object sender, PreparingDeviceSettingsEventArgs e)
			{
				e.GraphicsDeviceInformation.PresentationParameters.MultiSampleCount = pendingSamples;
			}

			/// <summary>
			/// Leaves full screen for a window of this size at this position.
			/// </summary>
			public void ApplyWindowed(int x, int y, int w, int h, SurfaceFormat? format, int samples)
			{
				if (manager == null)
				{
					return;
				}
				manager.IsFullScreen = false;
				if (w > 0 && h > 0)
				{
					manager.PreferredBackBufferWidth = w;
					manager.PreferredBackBufferHeight = h;
				}
				if (format.HasValue)
				{
					manager.PreferredBackBufferFormat = format.Value;
				}
				SetMultiSampleCount(samples, false);
				manager.ApplyChanges();
				Log2.LogInfo("Windowed, " + samples + " samples");
				if (w > 0 && h > 0)
				{
					game.Window.Position = new Point(x, y);
				}
			}

			public void ApplyFullscreen(int w, int h, SurfaceFormat format, int samples)
			{
				if (manager == null)
				{
					return;
				}
				manager.PreferredBackBufferWidth = w;
				manager.PreferredBackBufferHeight = h;
				manager.PreferredBackBufferFormat = format;
				manager.IsFullScreen = true;
				SetMultiSampleCount(samples, false);
				manager.ApplyChanges();
				Log2.LogInfo("Full screen " + w + " x " + h + ", " + samples + " samples");
			}
		}
	}
}
