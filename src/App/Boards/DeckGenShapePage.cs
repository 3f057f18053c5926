using App.Menus;
using App.Widgets;

namespace App.Boards
{
	/// <summary>
	/// Layout of the deck generator's Shape page: the page's controls, added to the generator's
	/// window in rows (label left, control right).
	/// </summary>
	public class DeckGenShapePage : DeckGenPage
	{
		public Button CAE;
		public Button CAe;
		public Button CAF;

		public DeckGenShapePage(WindowManager host, ScreenHost win) : base(host, win)
		{
		}

		public override void OnLoad()
		{
			CAE = null;
			CAe = null;
			CAF = null;
		}

		protected override bool AddControls(Window win)
		{
			bool ok = true;
			CAE = win.GetBuilder().AddButton("ShapeCAE", Button.ButtonKind.Slash, "MWIN_TEXBUT_DEFAULT", "", 524.0f, 80.0f, 109f, 71f);
			ok &= CAE != null;
			ok &= DeckGenLayout.AddPageLabel(win, "ShapeText", "Shape", 80.0f);
			CAe = win.GetBuilder().AddButton("ShapeCAe", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 210.6f, 80.0f, 300f, 19f);
			ok &= CAe != null;
			CAF = win.GetBuilder().AddButton("ShapeCAF", Button.ButtonKind.Slash, "MWIN_TEXBUT_DEFAULT", "", 524.0f, 156.0f, 109f, 71f);
			ok &= CAF != null;
			return ok;
		}
	}
}
