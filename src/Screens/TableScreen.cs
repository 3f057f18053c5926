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

		/// <summary>
		/// Builds the "Table" collection: one window (frame) with its back button, the table of
		/// rows, the status line with its info button below it, and the contacts button.
		/// </summary>
		public override bool OnHostReady(WindowManager host)
		{
			if (host == null)
			{
				return false;
			}
			window = host;
			game = host.B();
			WindowWorkspace collection = host.N()?.AddCollection("Table");
			if (collection == null)
			{
				Log2.LogStep("Could not create collection 'Table'");
				return false;
			}
			Window.WindowOptions options = new Window.WindowOptions
			{
				BWn = Window.WindowAnchor2.Standard,
				BWP = 640f,
				BWp = 480f,
				BWQ = Window.WindowAnchor.BWG,
				BWs = "MWIN_TEXBUT_DEFAULT",
				BWT = "MWIN_TEXBUT_NONE",
				BWt = "Main",
				BWq = true,
				BWV = "Back",
				BWx = "Common_ButtonGoBack"
			};
			frame = collection.AddWindow("MainWin", in options);
			if (frame == null)
			{
				Log2.LogStep("Could not add window");
				return false;
			}
			ButtonContainer add = frame.GetBuilder();
			table = add.AddList("Table", "MWIN_TEXBUT_NONE", 20f, 20f, 600f, 360f);
			statusLabel = add.AddButton("Status", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "", 20f, 390f, 560f, 20f);
			infoButton = add.AddButton("Info", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 590f, 390f, 30f, 20f);
			contactsButton = add.AddButton("Contacts", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Contacts", 490f, 443f, 140f, 27f);
			frame.A(this);
			return table != null && statusLabel != null && infoButton != null && contactsButton != null;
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

		/// <summary>
		/// The buttons laid over the table's rows run their own handlers; the others are the
		/// screen's.
		/// </summary>
		public override bool OnCommand(Button button, Button.ButtonSnapshot snapshot)
		{
			if (button != null && button.HasActionHandler())
			{
				button.GridSource(window, snapshot, button.Offsets[0], button.Offsets[1]);
				return true;
			}
			return HandleClick(button, snapshot);
		}
	}
}
