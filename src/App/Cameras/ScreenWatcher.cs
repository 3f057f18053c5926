using App.Menus;
using App.Widgets;

namespace App.Cameras
{
	/// <summary>
	/// The second contacts screen (CONN), registered beside the new-contact screen.
	/// </summary>
	public class ScreenWatcher : Control
	{
		public ScreenWatcher(ScreenHost host, LaunchManager launcher) : base(host)
		{
		}

		public override bool OnHostReady(WindowManager host)
		{
			return host != null;
		}

		public override void OnLoad()
		{
		}

		public override void OnData(object data)
		{
		}

		public override void OnRedraw()
		{
		}

		public override void OnEvent(InputEvent e)
		{
		}

		public override bool OnCommand(Button button, Button.ButtonSnapshot snapshot)
		{
			return false;
		}
	}
}
