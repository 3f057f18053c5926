using App.Cameras;

namespace App.Menus
{
	/// <summary>
	/// What the program started as: its title, version and edition.
	/// </summary>
	public class StartupSettings
	{
		public readonly string Title;
		public readonly float Version;
		public readonly AppUpdater.EditionKind Edition;

		public StartupSettings(string title, float version, AppUpdater.EditionKind edition)
		{
			Title = title;
			Version = version;
			Edition = edition;
		}
	}
}
