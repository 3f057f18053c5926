using App.Cameras;
using App.Core;

namespace App.Menus
{
	/// <summary>
	/// The program-wide settings (not per player): language, window and full-screen mode, sound,
	/// texture quality, last player, and what the update check found.
	/// </summary>
	public abstract class ResolutionSettings
	{
		public struct ModuleSettings
		{
			public string LanguageName;
			public bool LanguageWasSet;
			public string LastUserLoaded;
			public bool AlwaysLoadLastUser;
			public int FSW;
			public int FSH;
			public Microsoft.Xna.Framework.Graphics.SurfaceFormat? FSFormat;
			public int WX;
			public int WY;
			public int WW;
			public int WH;
			public bool SoundOn;
			public bool MenuSoundsOn;
			public float MenuSoundsVolume;
			public sbyte BoardTexQuality;
			public sbyte CardTexQuality;
			public int JustRegistered;
			public CalendarDate LastVersionCheckDate;
		}

		public ModuleSettings aWd;

		/// <summary>
		/// What the last update check found; null before a check.
		/// </summary>
		public AppUpdater.UpdateInfo aWE;

		/// <summary>
		/// The weekly message of the day; null when there is none.
		/// </summary>
		public AppUpdater.UpdateInfo MessageOfTheDay;

		public ref ModuleSettings Settings
		{
			get { return ref aWd; }
		}

		public ref ModuleSettings UserSettings
		{
			get { return ref aWd; }
		}

		/// <summary>
		/// Remembers this player as the one last loaded.
		/// </summary>
		public void SelectUser(string id, bool save, bool log)
		{
			aWd.LastUserLoaded = id;
			if (save)
			{
				Save(log);
			}
		}

		public void Apply(bool log)
		{
			Save(log);
		}

		public void f()
		{
			Save(false);
		}

		public abstract bool Save(bool log);
	}
}
