using App.Menus;
using App.Widgets;
using Utilities;

namespace Screens
{
	/// <summary>
	/// Base of a screen that shows a table of rows with an info button and a status line; the
	/// data the screen is opened with fills the table.
	/// </summary>
	public abstract class TableScreen : Control
	{
		public DisplayProfile game;
		public Window frame;
		public ChatSource table;
		public Button infoButton;
		public Button statusLabel;
		public Button contactsButton;

		protected TableScreen(ScreenHost host) : base(host)
		{
			game = window?.B();
		}

		public virtual void Populate(object data)
		{
		}

		public virtual void Reset()
		{
		}

		public virtual bool HandleClick(Button button, Button.ButtonSnapshot snapshot)
		{
			return false;
		}

		public override bool OnHostReady(WindowManager host)
		{
			if (host == null)
			{
				return false;
			}
			game = host.B();
			return true;
		}

		public override void OnLoad()
		{
			Reset();
		}

		public override void OnData(object data)
		{
			Populate(data);
		}

		public override void OnRedraw()
		{
		}

		public override void OnEvent(InputEvent e)
		{
		}

		public override bool OnCommand(Button button, Button.ButtonSnapshot snapshot)
		{
			return HandleClick(button, snapshot);
		}
	}
}
