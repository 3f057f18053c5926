using App.Menus;
using App.Widgets;
using Utilities;

namespace App.Boards
{
	/// <summary>
	/// Layout of the deck generator's Shape page: the page's controls, added to the generator's
	/// window in rows (label left, control right).
	/// </summary>
	public class dg : Control
	{
		public DisplayProfile uiContext;
		public Button CAE;
		public Button CAe;
		public Button CAF;

		public dg(WindowManager host, ScreenHost win) : base(host, win)
		{
			if (win != null)
			{
				BindContext(win);
				uiContext = window?.B();
			}
		}

		public override bool OnHostReady(WindowManager host)
		{
			return host != null;
		}

		public override void OnLoad()
		{
			CAE = null;
			CAe = null;
			CAF = null;
		}

		public override void OnData(object e)
		{
		}

		public override void OnRedraw()
		{
		}

		public override void OnEvent(InputEvent e)
		{
		}

		public override bool OnCommand(Button button, Button.ButtonSnapshot snapshot) => false;

		/// <summary>
		/// Adds the page's controls to the window. A control that cannot be made makes the result
		/// false; the others are still made.
		/// </summary>
		public bool A(Window win)
		{
			OnLoad();
			if (win == null)
			{
				Log2.LogStep("No window");
				return false;
			}
			bool ok = true;
			CAE = win.GetBuilder().AddButton("ShapeCAE", Button.ButtonKind.Slash, "MWIN_TEXBUT_DEFAULT", "", 524.0f, 80.0f, 109f, 71f);
			ok &= CAE != null;
			ok &= de.AddPageLabel(win, "ShapeText", "Shape", 80.0f);
			CAe = win.GetBuilder().AddButton("ShapeCAe", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 210.6f, 80.0f, 300f, 19f);
			ok &= CAe != null;
			CAF = win.GetBuilder().AddButton("ShapeCAF", Button.ButtonKind.Slash, "MWIN_TEXBUT_DEFAULT", "", 524.0f, 156.0f, 109f, 71f);
			ok &= CAF != null;
			return ok;
		}
	}
}
