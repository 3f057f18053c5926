using App.Menus;
using App.Widgets;

namespace App.Boards
{
	/// <summary>
	/// Layout of the deck generator's Ranks page: the page's controls, added to the generator's
	/// window in rows (label left, control right).
	/// </summary>
	public class DeckGenRanksPage : DeckGenPage
	{
		public Button bzX;
		public Button bzY;
		public Button bzy;
		public Button bzz;
		public SliderControl bzZ;
		public SliderControl CAa;
		public SliderControl CAB;
		public SliderControl CAb;
		public SliderControl CAC;

		public DeckGenRanksPage(WindowManager host, ScreenHost win) : base(host, win)
		{
		}

		public override void OnLoad()
		{
			bzX = null;
			bzY = null;
			bzy = null;
			bzz = null;
			bzZ = null;
			CAa = null;
			CAB = null;
			CAb = null;
			CAC = null;
		}

		protected override bool AddControls(Window win)
		{
			bool ok = true;
			bzX = win.GetBuilder().AddButton("RanksbzX", Button.ButtonKind.Slash, "MWIN_TEXBUT_DEFAULT", "", 524.0f, 80.0f, 109f, 71f);
			ok &= bzX != null;
			ok &= DeckGenLayout.AddPageLabel(win, "RanksbzYText", "Rank Set", 80.0f);
			bzY = win.GetBuilder().AddButton("RanksbzY", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 210.6f, 80.0f, 300f, 19f);
			ok &= bzY != null;
			ok &= DeckGenLayout.AddPageLabel(win, "RanksbzyText", "Ranks On", 105.0f);
			bzy = win.GetBuilder().AddButton("Ranksbzy", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 210.6f, 105.0f, 300f, 19f);
			ok &= bzy != null;
			ok &= DeckGenLayout.AddPageLabel(win, "RanksbzzText", "Shade", 130.0f);
			bzz = win.GetBuilder().AddButton("Ranksbzz", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 210.6f, 130.0f, 300f, 19f);
			ok &= bzz != null;
			ok &= DeckGenLayout.AddPageLabel(win, "RanksbzZText", "Rotation", 155.0f);
			bzZ = win.GetBuilder().AddSlider("RanksbzZ", "MWIN_TEXBUT_DEFAULT", "", 210.6f, 155.0f, 300f, 19f);
			ok &= bzZ != null;
			ok &= DeckGenLayout.AddPageLabel(win, "RanksCAaText", "Margin X", 180.0f);
			CAa = win.GetBuilder().AddSlider("RanksCAa", "MWIN_TEXBUT_DEFAULT", "", 210.6f, 180.0f, 300f, 19f);
			ok &= CAa != null;
			ok &= DeckGenLayout.AddPageLabel(win, "RanksCABText", "Margin Y", 205.0f);
			CAB = win.GetBuilder().AddSlider("RanksCAB", "MWIN_TEXBUT_DEFAULT", "", 210.6f, 205.0f, 300f, 19f);
			ok &= CAB != null;
			ok &= DeckGenLayout.AddPageLabel(win, "RanksCAbText", "Margin W", 230.0f);
			CAb = win.GetBuilder().AddSlider("RanksCAb", "MWIN_TEXBUT_DEFAULT", "", 210.6f, 230.0f, 300f, 19f);
			ok &= CAb != null;
			ok &= DeckGenLayout.AddPageLabel(win, "RanksCACText", "Margin H", 255.0f);
			CAC = win.GetBuilder().AddSlider("RanksCAC", "MWIN_TEXBUT_DEFAULT", "", 210.6f, 255.0f, 300f, 19f);
			ok &= CAC != null;
			return ok;
		}
	}
}
