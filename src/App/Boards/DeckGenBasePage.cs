using App.Menus;
using App.Widgets;

namespace App.Boards
{
	/// <summary>
	/// Layout of the deck generator's Base page: the page's controls, added to the generator's
	/// window in rows (label left, control right).
	/// </summary>
	public class DeckGenBasePage : DeckGenPage
	{
		public Button bZg;
		public Button bZh;
		public ColourPicker bZi;
		public Button bZj;

		public DeckGenBasePage(WindowManager host, ScreenHost win) : base(host, win)
		{
		}

		public override void OnLoad()
		{
			bZg = null;
			bZh = null;
			bZi = null;
			bZj = null;
		}

		protected override bool AddControls(Window win)
		{
			bool ok = true;
			bZg = win.GetBuilder().AddButton("BasebZg", Button.ButtonKind.Slash, "MWIN_TEXBUT_DEFAULT", "", 524.0f, 80.0f, 109f, 71f);
			ok &= bZg != null;
			ok &= DeckGenLayout.AddPageLabel(win, "BasebZhText", "Base Set", 80.0f);
			bZh = win.GetBuilder().AddButton("BasebZh", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 210.6f, 80.0f, 300f, 19f);
			ok &= bZh != null;
			ok &= DeckGenLayout.AddPageLabel(win, "BasebZiText", "Background", 105.0f);
			bZi = win.GetBuilder().AddColourPicker("BasebZi", "MWIN_TEXBUT_DEFAULT", " ", 210.6f, 105.0f, 300f, 19f);
			ok &= bZi != null;
			ok &= DeckGenLayout.AddPageLabel(win, "BasebZjText", "Border", 130.0f);
			bZj = win.GetBuilder().AddButton("BasebZj", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 210.6f, 130.0f, 300f, 19f);
			ok &= bZj != null;
			return ok;
		}
	}
}
