using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using App.Cameras;
using App.Core;
using App.Widgets;
using Utilities;

namespace App.Menus
{
	/// <summary>
	/// The launcher module (LaunchManager.Module): keeps the program-wide settings in an encrypted
	/// file, the last player, the update check, and actions queued until the player screen shows.
	/// </summary>
	public class WindowDefs : ResolutionSettings
	{
		public const string SettingsFileName = "Settings.dat";

		/// <summary>
		/// What the program tells the module about itself at start-up.
		/// </summary>
		public struct WindowInfo
		{
			public AppUpdater.ProgramKind CcL;
			public AppUpdater.EditionKind Ccl;
			public float CcM;
			public float Ccm;
			public string CcN;
			public bool Ccq;
			public bool CcR;
			public bool Ccr;
		}

		private readonly DisplayProfile profile;
		private readonly EncryptedStore store;
		private readonly ContentLoader loader;
		private readonly Queue<Action<WindowManager>> pendingActions = new Queue<Action<WindowManager>>();
		private WindowInfo info;
		private ModuleSettings savedSettings;

		public WindowDefs(DisplayProfile profile, EncryptedStore store, ContentLoader loader)
		{
			this.profile = profile;
			this.store = store;
			this.loader = loader;
		}

		/// <summary>
		/// The settings of the resolution (texture quality) part; the same settings as Settings.
		/// </summary>
		public ref ModuleSettings Resolution
		{
			get { return ref aWd; }
		}

		public void A(in WindowInfo moduleInfo)
		{
			info = moduleInfo;
		}

		public string GetSettingsPath()
		{
			return profile?.A("Settings", SettingsFileName, true);
		}

		/// <summary>
		/// Loads the settings; a missing or unreadable file leaves the defaults.
		/// </summary>
		public void b()
		{
			Reload(false);
		}

		/// <summary>
		/// Starts the update check in the background; its result is read from aWE.
		/// </summary>
		public void A(bool wait)
		{
			Task check = Task.Run(() =>
			{
				AppUpdater.UpdateInfo found;
				if (AppUpdater.CheckForUpdate(info.CcL, info.CcM, info.Ccl, out found))
				{
					aWE = found;
				}
			});
			if (wait)
			{
				check.Wait();
			}
		}

		public StartupSettings D()
		{
			return new StartupSettings(info.CcN, info.CcM, info.Ccl);
		}

		/// <summary>
		/// Reads the settings file again; the values kept by OpenChanges are dropped.
		/// </summary>
		public bool Reload(bool log)
		{
			string path = GetSettingsPath();
			byte[] data = store != null && path != null && FileStore.FileExists(path, false) ? FileStore.LoadBytes(path) : null;
			if (data == null)
			{
				if (log)
				{
					Log2.LogStep("No settings.");
				}
				return false;
			}
			bool ok;
			ModuleSettings loaded = store.DeserializeJson<ModuleSettings>(data, out ok);
			if (!ok)
			{
				return false;
			}
			aWd = loaded;
			savedSettings = aWd;
			return true;
		}

		/// <summary>
		/// Keeps the current settings, so the screen that changes them can compare against them.
		/// </summary>
		public void OpenChanges()
		{
			savedSettings = aWd;
		}

		public bool HasChanges()
		{
			return !aWd.Equals(savedSettings);
		}

		public bool SaveSettings(bool log)
		{
			return Save(log);
		}

		public override bool Save(bool log)
		{
			if (store == null || !store.SaveJsonFile(GetSettingsPath(), aWd))
			{
				if (log)
				{
					Log2.LogStep("Could not save settings.");
				}
				return false;
			}
			savedSettings = aWd;
			return true;
		}

		public void SetLastUser(string name, bool save, bool log)
		{
			aWd.LastUserLoaded = name;
			if (save)
			{
				Save(log);
			}
		}

		/// <summary>
		/// Forgets the last player, so the player screen does not load one again.
		/// </summary>
		public void Logout(string name, bool save, bool log)
		{
			if (name == null || name == aWd.LastUserLoaded)
			{
				SetLastUser(null, save, log);
			}
		}

		public void AddPendingAction(Action<WindowManager> action)
		{
			pendingActions.Enqueue(action);
		}

		public bool HasPendingAction()
		{
			return pendingActions.Count > 0;
		}

		public void RunPendingAction(WindowManager windows)
		{
			while (pendingActions.Count > 0)
			{
				pendingActions.Dequeue()(windows);
			}
		}

		/// <summary>
		/// After a player is loaded: with check, the update check runs when none has found
		/// anything yet.
		/// </summary>
		public void a(bool check)
		{
			if (check && aWE == null)
			{
				A(false);
			}
		}

		/// <summary>
		/// Keeps the display shown now: the full screen mode, or the window's place and size (what
		/// the Screen options restore); with save, the settings are written.
		/// </summary>
		public void KeepDisplay(bool save)
		{
			Microsoft.Xna.Framework.GraphicsDeviceManager graphics = profile?.Services.GetService(typeof(Microsoft.Xna.Framework.IGraphicsDeviceManager)) as Microsoft.Xna.Framework.GraphicsDeviceManager;
			if (graphics == null)
			{
				return;
			}
			if (graphics.IsFullScreen)
			{
				aWd.FSW = graphics.PreferredBackBufferWidth;
				aWd.FSH = graphics.PreferredBackBufferHeight;
				aWd.FSFormat = graphics.PreferredBackBufferFormat;
			}
			else
			{
				aWd.WX = profile.Window.Position.X;
				aWd.WY = profile.Window.Position.Y;
				aWd.WW = profile.Window.ClientBounds.Width;
				aWd.WH = profile.Window.ClientBounds.Height;
			}
			if (save)
			{
				Save(false);
			}
		}

		/// <summary>
		/// Leaves full screen for the window size kept in the settings.
		/// </summary>
		public void g()
		{
			Microsoft.Xna.Framework.GraphicsDeviceManager graphics = profile?.Services.GetService(typeof(Microsoft.Xna.Framework.IGraphicsDeviceManager)) as Microsoft.Xna.Framework.GraphicsDeviceManager;
			if (graphics == null || !graphics.IsFullScreen)
			{
				return;
			}
			KeepDisplay(false);
			graphics.IsFullScreen = false;
			if (aWd.WW > 0 && aWd.WH > 0)
			{
				graphics.PreferredBackBufferWidth = aWd.WW;
				graphics.PreferredBackBufferHeight = aWd.WH;
			}
			graphics.ApplyChanges();
		}
	}
}
