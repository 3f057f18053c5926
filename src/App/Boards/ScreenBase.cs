using System.Collections.Generic;
using App.Widgets;
using Utilities;

namespace App.Boards
{
	/// <summary>
	/// Base of the screens that lay themselves out: it turns the control callbacks into enter,
	/// exit, layout, per-frame update, draw and click hooks.
	/// </summary>
	public abstract class ScreenBase : Control
	{
		public DisplayProfile profile;
		public DisplayProfile displayProfile;
		public Window frame;
		public Button heading;
		public Button alwaysContinueLabel;
		public Button alwaysContinueList;
		public Button alwaysContinueHelp;
		public List<Button> lanButtons;

		protected ScreenBase(ScreenHost host) : base(host)
		{
			profile = window?.B();
			displayProfile = profile;
		}

		public virtual void OnEnter(object data)
		{
		}

		public virtual void OnExit()
		{
		}

		public virtual void LayoutScreen(object p = null)
		{
		}

		public virtual void Update()
		{
		}

		public virtual void Draw(InputEvent e)
		{
		}

		public virtual bool QueueTransition(Button button, Button.ButtonSnapshot snapshot)
		{
			return false;
		}

		public virtual bool HandleControlClick(Button button, Button.ButtonSnapshot snapshot)
		{
			return false;
		}

		public override bool OnHostReady(WindowManager host)
		{
			if (host == null)
			{
				return false;
			}
			profile = host.B();
			displayProfile = profile;
			return true;
		}

		/// <summary>
		/// The Startup options page: the "Startup" collection, one titled window below the options tabs
		/// with the "always start with the current player" row. The hybrid layout buttons
		/// (lanButtons) exist only where a hybrid layout is available.
		/// </summary>
		protected bool CreateStartupWindow(WindowManager host)
		{
			Window main = AddWindow(host, "Startup", new Window.WindowOptions { BWn = Window.WindowAnchor2.Standard, BWo = 60f, BWP = 640f, BWp = 420f, BWQ = Window.WindowAnchor.Top, BWr = true, BWs = "MWIN_TEXBUT_NONE", BWT = "MWIN_TEXBUT_NONE", BWt = "Main" });
			if (main == null)
			{
				return false;
			}
			ButtonContainer add = main.GetBuilder();
			add.AddButton("Bg", Button.ButtonKind.Space, "Back1", "", 90f, 45f, 460f, 50f);
			alwaysContinueLabel = add.AddButton("AlwaysContinueText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", new Screens.EngineConstants.LocalizedText("Always Start With Current Player", "Startup_AlwaysStartWithCurrentPlayer").Get() + ":", 100f, 60f, 270f, 20f);
			alwaysContinueLabel?.SetTextAlign(TextRenderer.HorizontalAlign.Right);
			alwaysContinueList = add.AddButton("AlwaysContinue", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 380f, 60f, 120f, 20f);
			alwaysContinueHelp = add.AddButton("AlwaysContinueHelp", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "?", 510f, 60f, 25f, 20f);
			lanButtons = new List<Button>();
			if (DeviceDetector.IsHybridAvailable())
			{
				lanButtons.Add(add.AddButton("Hybrid", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Switch Layout", 260f, 110f, 120f, 27f));
			}
			main.A(this);
			return alwaysContinueLabel != null && alwaysContinueList != null && alwaysContinueHelp != null;
		}

		/// <summary>
		/// The other games ("Titles") screen: the "GameAds" collection with its one window (frame)
		/// holding the title, the description (heading), two pictures or one centred picture, the
		/// note, and the paging, download and tell-a-friend buttons; the window's own back button
		/// closes it.
		/// </summary>
		protected bool CreateAdsWindow(WindowManager host)
		{
			frame = AddWindow(host, "GameAds", new Window.WindowOptions { BWn = Window.WindowAnchor2.Standard, BWP = 640f, BWp = 480f, BWQ = Window.WindowAnchor.BWG, BWs = "MWIN_TEXBUT_DEFAULT", BWT = "MWIN_TEXBUT_NONE", BWt = "Main", BWq = true, BWV = "Back", BWx = "Common_ButtonGoBack" });
			if (frame == null)
			{
				return false;
			}
			ButtonContainer add = frame.GetBuilder();
			Button title = add.AddButton("Title", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "", 20f, 10f, 600f, 30f);
			title?.SetTextScale(1.3f);
			heading = add.AddButton("Desc", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "", 20f, 45f, 600f, 60f);
			heading?.SetWrap(true);
			add.AddButton("Pic1Bg", Button.ButtonKind.Space, "Back1", "", 20f, 115f, 290f, 220f);
			add.AddButton("Pic1", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "", 25f, 120f, 280f, 210f);
			add.AddButton("Pic2Bg", Button.ButtonKind.Space, "Back1", "", 330f, 115f, 290f, 220f);
			add.AddButton("Pic2", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "", 335f, 120f, 280f, 210f);
			add.AddButton("PicCenBg", Button.ButtonKind.Space, "Back1", "", 120f, 115f, 400f, 220f);
			add.AddButton("PicCen", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "", 125f, 120f, 390f, 210f);
			add.AddButton("NoteText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "", 20f, 340f, 600f, 20f);
			add.AddButton("Prev", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "<", 20f, 370f, 60f, 27f);
			add.AddButton("Next", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", ">", 560f, 370f, 60f, 27f);
			add.AddButton("Download", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Download", 180f, 370f, 130f, 27f);
			add.AddButton("TellAFriend", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Tell a Friend", 330f, 370f, 130f, 27f);
			frame.A(this);
			return title != null && heading != null;
		}

		private static Window AddWindow(WindowManager host, string name, Window.WindowOptions options)
		{
			WindowWorkspace collection = host?.N()?.AddCollection(name);
			if (collection == null)
			{
				Log2.LogStep("Could not create collection '" + name + "'");
				return null;
			}
			Window main = collection.AddWindow("MainWin", in options);
			if (main == null)
			{
				Log2.LogStep("Could not add window");
			}
			return main;
		}

		public override void OnLoad()
		{
			OnExit();
		}

		public override void OnData(object data)
		{
			OnEnter(data);
			LayoutScreen(data);
		}

		public override void OnRedraw()
		{
			Update();
		}

		public override void OnEvent(InputEvent e)
		{
			Draw(e);
		}

		public override bool OnCommand(Button button, Button.ButtonSnapshot snapshot)
		{
			return QueueTransition(button, snapshot) || HandleControlClick(button, snapshot);
		}
	}
}
