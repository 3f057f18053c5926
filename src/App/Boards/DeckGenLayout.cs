using App.Menus;
using App.Widgets;
using Utilities;

namespace App.Boards
{
	/// <summary>
	/// Layout of the deck generator: the "DeckGen" collection with one window holding the deck
	/// path, the page (edit set) choice, texture quality, border width, the edited file name and
	/// its edit button, the preview, and the rows of image slots. The pages add their controls to
	/// the same window.
	/// </summary>
	public class DeckGenLayout : Control
	{
		public const int FirstRowSlots = 14;
		public const int SecondRowSlots = 9;

		/// <summary>A page's right-aligned row label in the generator's window.</summary>
		internal static bool AddPageLabel(Window win, string name, string caption, float y)
		{
			Button label = win.GetBuilder().AddButton(name, Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", caption, 15f, y, 191.6f, 19f);
			if (label == null)
			{
				return false;
			}
			label.SetGroup("Main");
			label.SetTextAlign(TextRenderer.HorizontalAlign.Right);
			return true;
		}

		public DisplayProfile bZK;
		public WindowManager bZk;
		public WindowWorkspace deckCollection;
		public Window bZL;
		public Button bZM;
		public Button bZP;
		public Button bZN;
		public SliderControl bZO;
		public Button bZQ;
		public Button bZq;
		public Button bZR;
		public Button bza;
		public Button bzB;
		public Button bzb;

		/// <summary>
		/// First row of image slots, in chain order: bZr (first), bZu, bZU, bZV, bZx, bZY (last).
		/// </summary>
		public Button bZr;
		public Button bZu;
		public Button bZU;
		public Button bZV;
		public Button bZx;
		public Button bZY;

		/// <summary>
		/// Second row of image slots: bZy (first) to bzA (last).
		/// </summary>
		public Button bZy;
		public Button bzA;

		public DeckGenLayout(ScreenHost host) : base(host)
		{
			if (host != null)
			{
				BindContext(host);
				bZK = window?.B();
				bZk = window;
			}
		}

		public override bool OnHostReady(WindowManager host)
		{
			if (host == null)
			{
				Log2.LogStep("No mwinp");
				return false;
			}
			bZk = host;
			bZK = host.B();
			deckCollection = host.N()?.AddCollection("DeckGen");
			if (deckCollection == null)
			{
				Log2.LogStep("Could not create collection 'DeckGen'");
				return false;
			}
			deckCollection.SetLayout(DisplayProfile.Layout.Desktop);
			Window.WindowOptions options = new Window.WindowOptions
			{
				BWn = Window.WindowAnchor2.Standard,
				BWO = 0f,
				BWo = 0f,
				BWP = 640f,
				BWp = 480f,
				BWQ = Window.WindowAnchor.BWG,
				BWq = true,
				BWs = "MWIN_TEXBUT_NONE",
				BWv = "MWIN_TEXBUT_DEFAULT",
				BWT = "MWIN_TEXBUT_NONE",
				BWt = "MWIN_FONT_DEFAULT"
			};
			Window main = deckCollection.AddWindow("MainWin", in options);
			if (main == null)
			{
				Log2.LogStep("Could not add window");
				return false;
			}
			if (!CreateButtons(main))
			{
				Log2.LogStep("Could not add buttons to window");
			}
			main.A(this);
			return true;
		}

		/// <summary>
		/// Adds the generator's own controls; a control that cannot be made makes the result false.
		/// </summary>
		public bool CreateButtons(Window win)
		{
			ButtonContainer add = win.GetBuilder();
			bZM = add.AddButton("DeckPath", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "", 15f, 10f, 610f, 19f);
			bZP = add.AddButton("EditSet", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 15f, 35f, 300f, 19f);
			bZN = add.AddButton("TexQuality", Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", "", 325f, 35f, 190f, 19f);
			bZO = add.AddSlider("BorderWidth", "MWIN_TEXBUT_DEFAULT", "", 15f, 56f, 300f, 19f);
			bZQ = add.AddButton("EditFile", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "", 325f, 56f, 190f, 19f);
			bZq = add.AddButton("EditExternal", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Edit...", 524f, 35f, 109f, 19f);
			bZR = add.AddButton("Preview", Button.ButtonKind.Slash, "MWIN_TEXBUT_DEFAULT", "", 524f, 300f, 109f, 150f);
			bza = add.AddButton("Back1", Button.ButtonKind.Slash, "MWIN_TEXBUT_DEFAULT", "", 140f, 380f, 60f, 84f);
			bzB = add.AddButton("Back2", Button.ButtonKind.Slash, "MWIN_TEXBUT_DEFAULT", "", 205f, 380f, 60f, 84f);
			bzb = add.AddButton("Working", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "", 150f, 440f, 360f, 19f);
			bool ok = bZM != null && bZP != null && bZN != null && bZO != null && bZQ != null && bZq != null && bZR != null && bza != null && bzB != null && bzb != null;
			for (int i = 0; i < FirstRowSlots; i++)
			{
				Button slot = add.AddButton("Image" + i, Button.ButtonKind.Slash, "MWIN_TEXBUT_DEFAULT", "", 140f + (i % 7) * 44f, 380f + (i / 7) * 44f, 40f, 40f);
				ok &= slot != null;
				switch (i)
				{
					case 0: bZr = slot; break;
					case 8: bZu = slot; break;
					case 9: bZU = slot; break;
					case 10: bZV = slot; break;
					case 12: bZx = slot; break;
					case FirstRowSlots - 1: bZY = slot; break;
				}
			}
			for (int i = 0; i < SecondRowSlots; i++)
			{
				Button slot = add.AddButton("Part" + i, Button.ButtonKind.Slash, "MWIN_TEXBUT_DEFAULT", "", 330f + (i % 5) * 38f, 380f + (i / 5) * 44f, 34f, 40f);
				ok &= slot != null;
				if (i == 0)
				{
					bZy = slot;
				}
				if (i == SecondRowSlots - 1)
				{
					bzA = slot;
				}
			}
			bZL = win;
			return ok;
		}

		public override void OnLoad()
		{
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
	}
}
