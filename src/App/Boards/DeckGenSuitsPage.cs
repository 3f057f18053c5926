using App.Menus;
using App.Widgets;

namespace App.Boards
{
	/// <summary>
	/// Layout of the deck generator's Suits page: the page's controls, added to the generator's
	/// window in rows (label left, control right).
	/// </summary>
	public class DeckGenSuitsPage : DeckGenPage
	{
		public Button CAH;
		public Button CAI;
		public Button CAJ;
		public Button CAK;
		public ColourPicker CAL;
		public ColourPicker CAN;
		public ColourPicker CAM;
		public ColourPicker CAO;
		public Button CAo;
		public Button CAP;
		public Button CAk;
		public Button CAl;
		public Button CAm;
		public Button CAn;
		public Button CAp;

		public DeckGenSuitsPage(WindowManager host, ScreenHost win) : base(host, win)
		{
		}

		public override void OnLoad()
		{
			CAH = null;
			CAI = null;
			CAJ = null;
			CAK = null;
			CAL = null;
			CAN = null;
			CAM = null;
			CAO = null;
			CAo = null;
			CAP = null;
			CAk = null;
			CAl = null;
			CAm = null;
			CAn = null;
			CAp = null;
		}

		protected override bool AddControls(Window win)
		{
			bool ok = true;
			CAH = win.GetBuilder().AddButton("SuitsCAH", Button.ButtonKind.Slash, "MWIN_TEXBUT_DEFAULT", "", 524.0f, 80.0f, 109f, 71f);
			ok &= CAH != null;
			ok &= DeckGenLayout.AddPageLabel(win, "SuitsCAIText", "Suit Set", 80.0f);
			CAI = win.GetBuilder().AddButton("SuitsCAI", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 210.6f, 80.0f, 300f, 19f);
			ok &= CAI != null;
			ok &= DeckGenLayout.AddPageLabel(win, "SuitsCAJText", "Highlight", 105.0f);
			CAJ = win.GetBuilder().AddButton("SuitsCAJ", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 210.6f, 105.0f, 300f, 19f);
			ok &= CAJ != null;
			ok &= DeckGenLayout.AddPageLabel(win, "SuitsCAKText", "Text", 130.0f);
			CAK = win.GetBuilder().AddButton("SuitsCAK", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 210.6f, 130.0f, 300f, 19f);
			ok &= CAK != null;
			ok &= DeckGenLayout.AddPageLabel(win, "SuitsCALText", "Hearts", 155.0f);
			CAL = win.GetBuilder().AddColourPicker("SuitsCAL", "MWIN_TEXBUT_DEFAULT", " ", 210.6f, 155.0f, 300f, 19f);
			ok &= CAL != null;
			ok &= DeckGenLayout.AddPageLabel(win, "SuitsCANText", "Spades", 180.0f);
			CAN = win.GetBuilder().AddColourPicker("SuitsCAN", "MWIN_TEXBUT_DEFAULT", " ", 210.6f, 180.0f, 300f, 19f);
			ok &= CAN != null;
			ok &= DeckGenLayout.AddPageLabel(win, "SuitsCAMText", "Diamonds", 205.0f);
			CAM = win.GetBuilder().AddColourPicker("SuitsCAM", "MWIN_TEXBUT_DEFAULT", " ", 210.6f, 205.0f, 300f, 19f);
			ok &= CAM != null;
			ok &= DeckGenLayout.AddPageLabel(win, "SuitsCAOText", "Clubs", 230.0f);
			CAO = win.GetBuilder().AddColourPicker("SuitsCAO", "MWIN_TEXBUT_DEFAULT", " ", 210.6f, 230.0f, 300f, 19f);
			ok &= CAO != null;
			CAo = win.GetBuilder().AddButton("SuitsCAo", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Red", 15f, 255.0f, 100f, 19f);
			ok &= CAo != null;
			CAP = win.GetBuilder().AddButton("SuitsCAP", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Black", 15f, 280.0f, 100f, 19f);
			ok &= CAP != null;
			CAk = win.GetBuilder().AddButton("SuitsCAk", Button.ButtonKind.Slash, "MWIN_TEXBUT_DEFAULT", "", 524.0f, 156.0f, 109f, 71f);
			ok &= CAk != null;
			CAl = win.GetBuilder().AddButton("SuitsCAl", Button.ButtonKind.Slash, "MWIN_TEXBUT_DEFAULT", "", 524.0f, 232.0f, 109f, 71f);
			ok &= CAl != null;
			CAm = win.GetBuilder().AddButton("SuitsCAm", Button.ButtonKind.Slash, "MWIN_TEXBUT_DEFAULT", "", 524.0f, 308.0f, 109f, 71f);
			ok &= CAm != null;
			CAn = win.GetBuilder().AddButton("SuitsCAn", Button.ButtonKind.Slash, "MWIN_TEXBUT_DEFAULT", "", 524.0f, 384.0f, 109f, 71f);
			ok &= CAn != null;
			CAp = win.GetBuilder().AddButton("SuitsCAp", Button.ButtonKind.Slash, "MWIN_TEXBUT_DEFAULT", "", 524.0f, 460.0f, 109f, 71f);
			ok &= CAp != null;
			return ok;
		}
	}
}
