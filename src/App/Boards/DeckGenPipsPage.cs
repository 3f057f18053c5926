using App.Menus;
using App.Widgets;

namespace App.Boards
{
	/// <summary>
	/// Layout of the deck generator's MainPips page: the page's controls, added to the generator's
	/// window in rows (label left, control right).
	/// </summary>
	public class DeckGenPipsPage : DeckGenPage
	{
		public Button bzP;
		public SliderControl bzQ;
		public SliderControl bzq;
		public SliderControl bzR;
		public SliderControl bzr;
		public SliderControl bzS;
		public SliderControl bzs;
		public Button bzT;
		public SliderControl bzt;
		public SliderControl bzU;
		public SliderControl bzu;
		public SliderControl bzV;

		public DeckGenPipsPage(WindowManager host, ScreenHost win) : base(host, win)
		{
		}

		public override void OnLoad()
		{
			bzP = null;
			bzQ = null;
			bzq = null;
			bzR = null;
			bzr = null;
			bzS = null;
			bzs = null;
			bzT = null;
			bzt = null;
			bzU = null;
			bzu = null;
			bzV = null;
		}

		protected override bool AddControls(Window win)
		{
			bool ok = true;
			// The page's controls run from bzP, so its label comes after it and is hidden with it.
			bzP = win.GetBuilder().AddButton("MainPipsbzP", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 210.6f, 80.0f, 300f, 19f);
			ok &= bzP != null;
			ok &= DeckGenLayout.AddPageLabel(win, "MainPipsbzPText", "Edges", 80.0f);
			ok &= DeckGenLayout.AddPageLabel(win, "MainPipsbzQText", "Inner W", 105.0f);
			bzQ = win.GetBuilder().AddSlider("MainPipsbzQ", "MWIN_TEXBUT_DEFAULT", "", 210.6f, 105.0f, 300f, 19f);
			ok &= bzQ != null;
			ok &= DeckGenLayout.AddPageLabel(win, "MainPipsbzqText", "Inner H", 130.0f);
			bzq = win.GetBuilder().AddSlider("MainPipsbzq", "MWIN_TEXBUT_DEFAULT", "", 210.6f, 130.0f, 300f, 19f);
			ok &= bzq != null;
			ok &= DeckGenLayout.AddPageLabel(win, "MainPipsbzRText", "Rect W", 155.0f);
			bzR = win.GetBuilder().AddSlider("MainPipsbzR", "MWIN_TEXBUT_DEFAULT", "", 210.6f, 155.0f, 300f, 19f);
			ok &= bzR != null;
			ok &= DeckGenLayout.AddPageLabel(win, "MainPipsbzrText", "Rect H", 180.0f);
			bzr = win.GetBuilder().AddSlider("MainPipsbzr", "MWIN_TEXBUT_DEFAULT", "", 210.6f, 180.0f, 300f, 19f);
			ok &= bzr != null;
			ok &= DeckGenLayout.AddPageLabel(win, "MainPipsbzSText", "Rect X", 205.0f);
			bzS = win.GetBuilder().AddSlider("MainPipsbzS", "MWIN_TEXBUT_DEFAULT", "", 210.6f, 205.0f, 300f, 19f);
			ok &= bzS != null;
			ok &= DeckGenLayout.AddPageLabel(win, "MainPipsbzsText", "Rect Y", 230.0f);
			bzs = win.GetBuilder().AddSlider("MainPipsbzs", "MWIN_TEXBUT_DEFAULT", "", 210.6f, 230.0f, 300f, 19f);
			ok &= bzs != null;
			ok &= DeckGenLayout.AddPageLabel(win, "MainPipsbzTText", "Side Pips", 255.0f);
			bzT = win.GetBuilder().AddButton("MainPipsbzT", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 210.6f, 255.0f, 300f, 19f);
			ok &= bzT != null;
			ok &= DeckGenLayout.AddPageLabel(win, "MainPipsbztText", "Outer X", 280.0f);
			bzt = win.GetBuilder().AddSlider("MainPipsbzt", "MWIN_TEXBUT_DEFAULT", "", 210.6f, 280.0f, 300f, 19f);
			ok &= bzt != null;
			ok &= DeckGenLayout.AddPageLabel(win, "MainPipsbzUText", "Outer Y", 305.0f);
			bzU = win.GetBuilder().AddSlider("MainPipsbzU", "MWIN_TEXBUT_DEFAULT", "", 210.6f, 305.0f, 300f, 19f);
			ok &= bzU != null;
			ok &= DeckGenLayout.AddPageLabel(win, "MainPipsbzuText", "Outer W", 330.0f);
			bzu = win.GetBuilder().AddSlider("MainPipsbzu", "MWIN_TEXBUT_DEFAULT", "", 210.6f, 330.0f, 300f, 19f);
			ok &= bzu != null;
			ok &= DeckGenLayout.AddPageLabel(win, "MainPipsbzVText", "Outer H", 355.0f);
			bzV = win.GetBuilder().AddSlider("MainPipsbzV", "MWIN_TEXBUT_DEFAULT", "", 210.6f, 355.0f, 300f, 19f);
			ok &= bzV != null;
			return ok;
		}
	}
}
