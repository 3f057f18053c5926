using System.Collections.Generic;
using System.Linq;
using App.Widgets;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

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

		public override bool OnHostReady(WindowManager host)
		{
			return host != null;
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
			public readonly WindowOptions Options;

			public GraphicsSettings(Microsoft.Xna.Framework.Game game)
			{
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
			}
		}
	}
}
