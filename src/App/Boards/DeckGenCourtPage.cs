using App.Menus;
using App.Widgets;

namespace App.Boards
{
	/// <summary>
	/// Layout of the deck generator's Court page: the page's controls, added to the generator's
	/// window in rows (label left, control right).
	/// </summary>
	public class DeckGenCourtPage : DeckGenPage
	{
		public Button bzd;
		public Button bzh;
		public Button bze;
		public Button bzg;
		public Button bzE;
		public Button bzH;
		public Button bzf;
		public Button bzF;
		public Button bzG;
		public SliderControl bzI;
		public SliderControl bzi;
		public SliderControl bzJ;
		public SliderControl bzj;
		public SliderControl bzK;
		public Button bzk;
		public Button bzL;
		public SliderControl bzl;
		public SliderControl bzM;
		public SliderControl bzm;
		public SliderControl bzN;

		public DeckGenCourtPage(WindowManager host, ScreenHost win) : base(host, win)
		{
		}

		public override void OnLoad()
		{
			bzd = null;
			bzh = null;
			bze = null;
			bzg = null;
			bzE = null;
			bzH = null;
			bzf = null;
			bzF = null;
			bzG = null;
			bzI = null;
			bzi = null;
			bzJ = null;
			bzj = null;
			bzK = null;
			bzk = null;
			bzL = null;
			bzl = null;
			bzM = null;
			bzm = null;
			bzN = null;
		}

		protected override bool AddControls(Window win)
		{
			bool ok = true;
			bzd = win.GetBuilder().AddButton("Courtbzd", Button.ButtonKind.Slash, "MWIN_TEXBUT_DEFAULT", "", 524.0f, 80.0f, 109f, 71f);
			ok &= bzd != null;
			// One court set shows at a time (kings, queens or jacks), so the three share one row, and
			// their captions one place above the set's list.
			ok &= DeckGenLayout.AddPageLabel(win, "CourtbzhText", "Court Set", 80.0f);
			bzh = win.GetBuilder().AddButton("Courtbzh", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 210.6f, 80.0f, 300f, 19f);
			ok &= bzh != null;
			bze = win.GetBuilder().AddButton("Courtbze", Button.ButtonKind.Slash, "MWIN_TEXBUT_DEFAULT", "", 524.0f, 156.0f, 109f, 71f);
			ok &= bze != null;
			bzg = win.GetBuilder().AddButton("Courtbzg", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 210.6f, 80.0f, 300f, 19f);
			ok &= bzg != null;
			bzE = win.GetBuilder().AddButton("CourtbzE", Button.ButtonKind.Slash, "MWIN_TEXBUT_DEFAULT", "", 524.0f, 232.0f, 109f, 71f);
			ok &= bzE != null;
			bzH = win.GetBuilder().AddButton("CourtbzH", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 210.6f, 80.0f, 300f, 19f);
			ok &= bzH != null;
			bzf = win.GetBuilder().AddButton("Courtbzf", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Queens", 524.0f, 80.0f, 109f, 19f);
			ok &= bzf != null;
			bzF = win.GetBuilder().AddButton("CourtbzF", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Kings", 524.0f, 80.0f, 109f, 19f);
			ok &= bzF != null;
			bzG = win.GetBuilder().AddButton("CourtbzG", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Jacks", 524.0f, 80.0f, 109f, 19f);
			ok &= bzG != null;
			ok &= DeckGenLayout.AddPageLabel(win, "CourtbzIText", "Padding W", 105.0f);
			bzI = win.GetBuilder().AddSlider("CourtbzI", "MWIN_TEXBUT_DEFAULT", "", 210.6f, 105.0f, 300f, 19f);
			ok &= bzI != null;
			ok &= DeckGenLayout.AddPageLabel(win, "CourtbziText", "Padding H", 130.0f);
			bzi = win.GetBuilder().AddSlider("Courtbzi", "MWIN_TEXBUT_DEFAULT", "", 210.6f, 130.0f, 300f, 19f);
			ok &= bzi != null;
			ok &= DeckGenLayout.AddPageLabel(win, "CourtbzJText", "Padding X", 155.0f);
			bzJ = win.GetBuilder().AddSlider("CourtbzJ", "MWIN_TEXBUT_DEFAULT", "", 210.6f, 155.0f, 300f, 19f);
			ok &= bzJ != null;
			ok &= DeckGenLayout.AddPageLabel(win, "CourtbzjText", "Padding Y", 180.0f);
			bzj = win.GetBuilder().AddSlider("Courtbzj", "MWIN_TEXBUT_DEFAULT", "", 210.6f, 180.0f, 300f, 19f);
			ok &= bzj != null;
			ok &= DeckGenLayout.AddPageLabel(win, "CourtbzKText", "Text Scale", 205.0f);
			bzK = win.GetBuilder().AddSlider("CourtbzK", "MWIN_TEXBUT_DEFAULT", "", 210.6f, 205.0f, 300f, 19f);
			ok &= bzK != null;
			ok &= DeckGenLayout.AddPageLabel(win, "CourtbzkText", "Rank Align", 230.0f);
			bzk = win.GetBuilder().AddButton("Courtbzk", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 210.6f, 230.0f, 300f, 19f);
			ok &= bzk != null;
			ok &= DeckGenLayout.AddPageLabel(win, "CourtbzLText", "Pips", 255.0f);
			bzL = win.GetBuilder().AddButton("CourtbzL", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 210.6f, 255.0f, 300f, 19f);
			ok &= bzL != null;
			ok &= DeckGenLayout.AddPageLabel(win, "CourtbzlText", "Icon X", 280.0f);
			bzl = win.GetBuilder().AddSlider("Courtbzl", "MWIN_TEXBUT_DEFAULT", "", 210.6f, 280.0f, 300f, 19f);
			ok &= bzl != null;
			ok &= DeckGenLayout.AddPageLabel(win, "CourtbzMText", "Icon Y", 305.0f);
			bzM = win.GetBuilder().AddSlider("CourtbzM", "MWIN_TEXBUT_DEFAULT", "", 210.6f, 305.0f, 300f, 19f);
			ok &= bzM != null;
			ok &= DeckGenLayout.AddPageLabel(win, "CourtbzmText", "Icon W", 330.0f);
			bzm = win.GetBuilder().AddSlider("Courtbzm", "MWIN_TEXBUT_DEFAULT", "", 210.6f, 330.0f, 300f, 19f);
			ok &= bzm != null;
			ok &= DeckGenLayout.AddPageLabel(win, "CourtbzNText", "Icon H", 355.0f);
			bzN = win.GetBuilder().AddSlider("CourtbzN", "MWIN_TEXBUT_DEFAULT", "", 210.6f, 355.0f, 300f, 19f);
			ok &= bzN != null;
			return ok;
		}
	}
}
