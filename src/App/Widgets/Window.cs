using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Engine;
using Utilities;
using App.Core;

namespace App.Widgets
{
	//	A window of buttons inside a WindowWorkspace
	//	----
	public class Window
	{
		public enum WindowAnchor2
		{
			Standard,
			Dominant
		}

		//	Where BWO/BWo place the window: as given, or centred on the screen.
		public enum WindowAnchor
		{
			BWG,
			TopLeft,
			Plain,
			Default,
			Top,
			Centre,
			Previous
		}

		//	Options the layout files fill to make a window (slots BW*, with the callers' other names).
		public class WindowOptions
		{
			public WindowAnchor2 BWn;
			public float BWO;
			public float BWo;
			public float BWP;
			public float BWp;
			public WindowAnchor BWQ;
			public bool BWq;
			public bool BWR;
			public bool BWr;
			public string BWs;
			public string BWv;
			public string BWw;
			public string BWT;
			public string BWt;
			public string BWS;
			public string BWV;
			public string BWW;
			public string BWX;
			public string BWx;
			public string BWY;
			public WindowAnchor Anchor { get { return BWQ; } set { BWQ = value; } }
			public WindowAnchor2 AnchorMode { get { return BWn; } set { BWn = value; } }
			public WindowAnchor2 AnchorStyle { get { return BWn; } set { BWn = value; } }
			public string BackAction { get { return BWW; } set { BWW = value; } }
			public string BackButtonKey { get { return BWx; } set { BWx = value; } }
			public string BackButtonText { get { return BWV; } set { BWV = value; } }
			public string BackButtonTexture { get { return BWv; } set { BWv = value; } }
			public string BackKey { get { return BWx; } set { BWx = value; } }
			public string BackText { get { return BWV; } set { BWV = value; } }
			public string BackTexture { get { return BWT; } set { BWT = value; } }
			public string BackgroundColour { get { return BWv; } set { BWv = value; } }
			public string BackgroundOverlay { get { return BWT; } set { BWT = value; } }
			public string BackgroundTexture { get { return BWs; } set { BWs = value; } }
			public string BackgroundTint { get { return BWw; } set { BWw = value; } }
			public string BeginText { get { return BWX; } set { BWX = value; } }
			public string BodyFont { get { return BWw; } set { BWw = value; } }
			public string BorderColour { get { return BWX; } set { BWX = value; } }
			public string BorderCorners { get { return BWY; } set { BWY = value; } }
			public string BorderOverlay { get { return BWx; } set { BWx = value; } }
			public string BorderTexture { get { return BWT; } set { BWT = value; } }
			public string ButtonFont { get { return BWT; } set { BWT = value; } }
			public string ButtonTexture { get { return BWv; } set { BWv = value; } }
			public string ByeBtn { get { return BWT; } set { BWT = value; } }
			public string ByeBtnIcon { get { return BWX; } set { BWX = value; } }
			public string ByeBtnTall { get { return BWw; } set { BWw = value; } }
			public string CancelText { get { return BWX; } set { BWX = value; } }
			public bool Closable { get { return BWr; } set { BWr = value; } }
			public string CloseAction { get { return BWX; } set { BWX = value; } }
			public string CloseButtonKey { get { return BWY; } set { BWY = value; } }
			public string CloseButtonText { get { return BWW; } set { BWW = value; } }
			public string CloseButtonTexture { get { return BWs; } set { BWs = value; } }
			public string CloseOverlayTexture { get { return BWW; } set { BWW = value; } }
			public string CloseText { get { return BWV; } set { BWV = value; } }
			public string CloseTexture { get { return BWv; } set { BWv = value; } }
			public bool CompactTitle { get { return BWR; } set { BWR = value; } }
			public string Context { get { return BWt; } set { BWt = value; } }
			public string CornerButtonTexture { get { return BWT; } set { BWT = value; } }
			public string DialogTitleTextureName { get { return BWv; } set { BWv = value; } }
			public string EndText { get { return BWx; } set { BWx = value; } }
			public string ExitText { get { return BWV; } set { BWV = value; } }
			public string ExitTexture { get { return BWw; } set { BWw = value; } }
			public string ExtraText { get { return BWX; } set { BWX = value; } }
			public string ExtraTexture { get { return BWx; } set { BWx = value; } }
			public string FocusTexture { get { return BWw; } set { BWw = value; } }
			public string Font { get { return BWt; } set { BWt = value; } }
			public string FontName { get { return BWt; } set { BWt = value; } }
			public string FooterTexture { get { return BWw; } set { BWw = value; } }
			public WindowAnchor2 Frame { get { return BWn; } set { BWn = value; } }
			public string FrameTexture { get { return BWs; } set { BWs = value; } }
			public string FrameTextureName { get { return BWv; } set { BWv = value; } }
			public string GoBackIcon { get { return BWW; } set { BWW = value; } }
			public string GoBackText { get { return BWV; } set { BWV = value; } }
			public string GoBackTextureName { get { return BWT; } set { BWT = value; } }
			public string GoBtn { get { return BWs; } set { BWs = value; } }
			public string GoBtnIcon { get { return BWx; } set { BWx = value; } }
			public string GoBtnTall { get { return BWv; } set { BWv = value; } }
			public string GoText { get { return BWV; } set { BWV = value; } }
			public bool HasBackButton { get { return BWr; } set { BWr = value; } }
			public bool HasBackground { get { return BWr; } set { BWr = value; } }
			public bool HasBorder { get { return BWR; } set { BWR = value; } }
			public bool HasByeBtn { get { return BWr; } set { BWr = value; } }
			public bool HasCloseButton { get { return BWR; } set { BWR = value; } }
			public bool HasGoBtn { get { return BWR; } set { BWR = value; } }
			public bool HasTitle { get { return BWq; } set { BWq = value; } }
			public bool HasTitleBar { get { return BWq; } set { BWq = value; } }
			public float Height { get { return BWp; } set { BWp = value; } }
			public string HelpKey { get { return BWY; } set { BWY = value; } }
			public string HelpText { get { return BWY; } set { BWY = value; } }
			public string Icon { get { return BWx; } set { BWx = value; } }
			public string IconName { get { return BWx; } set { BWx = value; } }
			public string IconTexture { get { return BWx; } set { BWx = value; } }
			public string InfoText { get { return BWW; } set { BWW = value; } }
			public bool IsModal { get { return BWq; } set { BWq = value; } }
			public bool IsMovable { get { return BWr; } set { BWr = value; } }
			public bool IsParentPanel { get { return BWR; } set { BWR = value; } }
			public bool IsScrollable { get { return BWR; } set { BWR = value; } }
			public WindowAnchor2 Kind { get { return BWn; } set { BWn = value; } }
			public string Layer { get { return BWt; } set { BWt = value; } }
			public float LayerDepth { get { return BWO; } set { BWO = value; } }
			public WindowAnchor MaxWindowWidthType { get { return BWQ; } set { BWQ = value; } }
			public bool Modal { get { return BWq; } set { BWq = value; } }
			public WindowAnchor2 Mode { get { return BWn; } set { BWn = value; } }
			public bool Movable { get { return BWq; } set { BWq = value; } }
			public bool MultiCollection { get { return BWR; } set { BWR = value; } }
			public string NextText { get { return BWW; } set { BWW = value; } }
			public string OkText { get { return BWW; } set { BWW = value; } }
			public string OnClose { get { return BWW; } set { BWW = value; } }
			public string OnDraw { get { return BWx; } set { BWx = value; } }
			public string OnOpen { get { return BWV; } set { BWV = value; } }
			public string OnUpdate { get { return BWX; } set { BWX = value; } }
			public string Overlay { get { return BWx; } set { BWx = value; } }
			public string OverlayTexture { get { return BWv; } set { BWv = value; } }
			public string ParentID { get { return BWt; } set { BWt = value; } }
			public WindowAnchor2 Placement { get { return BWn; } set { BWn = value; } }
			public bool Resizable { get { return BWR; } set { BWR = value; } }
			public bool ResizeMovable { get { return BWR; } set { BWR = value; } }
			public string SecondButtonText { get { return BWW; } set { BWW = value; } }
			public bool ShowBack { get { return BWr; } set { BWr = value; } }
			public bool ShowBackButton { get { return BWr; } set { BWr = value; } }
			public bool ShowCancel { get { return BWr; } set { BWr = value; } }
			public bool ShowCloseButton { get { return BWr; } set { BWr = value; } }
			public bool ShowOk { get { return BWR; } set { BWR = value; } }
			public bool ShowTitle { get { return BWq; } set { BWq = value; } }
			public bool ShowTitleBar { get { return BWq; } set { BWq = value; } }
			public bool ShowTray { get { return BWq; } set { BWq = value; } }
			public WindowAnchor2 Style { get { return BWn; } set { BWn = value; } }
			public string SubtitleKey { get { return BWY; } set { BWY = value; } }
			public string SubtitleText { get { return BWW; } set { BWW = value; } }
			public string Tag { get { return BWY; } set { BWY = value; } }
			public string TextFont { get { return BWv; } set { BWv = value; } }
			public string TextStyle { get { return BWt; } set { BWt = value; } }
			public string TextureName { get { return BWs; } set { BWs = value; } }
			public string ThirdButtonText { get { return BWw; } set { BWw = value; } }
			public string Title { get { return BWS; } set { BWS = value; } }
			public string TitleButtonTexture { get { return BWT; } set { BWT = value; } }
			public string TitleColour { get { return BWV; } set { BWV = value; } }
			public string TitleFont { get { return BWs; } set { BWs = value; } }
			public string TitleIcon { get { return BWX; } set { BWX = value; } }
			public string TitleKey { get { return BWX; } set { BWX = value; } }
			public string TitleOverlay { get { return BWw; } set { BWw = value; } }
			public string TitleOverlayName { get { return BWw; } set { BWw = value; } }
			public string TitleOverlayTexture { get { return BWw; } set { BWw = value; } }
			public string TitleText { get { return BWS; } set { BWS = value; } }
			public string TitleTextID { get { return BWY; } set { BWY = value; } }
			public string TitleTexture { get { return BWv; } set { BWv = value; } }
			public string TitleTextureName { get { return BWT; } set { BWT = value; } }
			public string Tooltip { get { return BWY; } set { BWY = value; } }
			public float Top { get { return BWo; } set { BWo = value; } }
			public string TranslateCaption { get { return BWX; } set { BWX = value; } }
			public string TranslateGoBackText { get { return BWx; } set { BWx = value; } }
			public string UserData { get { return BWY; } set { BWY = value; } }
			public bool Visible { get { return BWr; } set { BWr = value; } }
			public float Width { get { return BWP; } set { BWP = value; } }
			public float WindowHeight { get { return BWp; } set { BWp = value; } }
			public WindowAnchor2 WindowPosition { get { return BWn; } set { BWn = value; } }
			public string WindowTitle { get { return BWS; } set { BWS = value; } }
			public float WindowWidth { get { return BWP; } set { BWP = value; } }
			public float WindowX { get { return BWO; } set { BWO = value; } }
			public float WindowY { get { return BWo; } set { BWo = value; } }
			public float X { get { return BWO; } set { BWO = value; } }
			public float XDen { get { return BWP; } set { BWP = value; } }
			public float XNum { get { return BWO; } set { BWO = value; } }
			public float Y { get { return BWo; } set { BWo = value; } }
			public float YDen { get { return BWp; } set { BWp = value; } }
			public float YNum { get { return BWo; } set { BWo = value; } }
			public WindowAnchor2 ZoomType { get { return BWn; } set { BWn = value; } }
			public WindowAnchor2 _Anchor { get { return BWn; } set { BWn = value; } }
			public string _BackColor { get { return BWw; } set { BWw = value; } }
			public WindowAnchor _BackOpt { get { return BWQ; } set { BWQ = value; } }
			public string _BackTypeOverride { get { return BWY; } set { BWY = value; } }
			public string _Font { get { return BWt; } set { BWt = value; } }
			public bool _HasBackBottom { get { return BWr; } set { BWr = value; } }
			public bool _HasBackSides { get { return BWq; } set { BWq = value; } }
			public bool _HasBackTop { get { return BWR; } set { BWR = value; } }
			public float _HeightAdd { get { return BWp; } set { BWp = value; } }
			public string _OutlineColor { get { return BWT; } set { BWT = value; } }
			public string _OverlayBackColor { get { return BWS; } set { BWS = value; } }
			public string _OverlayBackOnColor { get { return BWW; } set { BWW = value; } }
			public string _OverlayBackOutlineColor { get { return BWV; } set { BWV = value; } }
			public string _TextBack { get { return BWs; } set { BWs = value; } }
			public string _TextBackOn { get { return BWv; } set { BWv = value; } }
			public string _TextColor { get { return BWX; } set { BWX = value; } }
			public string _TextOutlineColor { get { return BWx; } set { BWx = value; } }
			public float _WidthAdd { get { return BWP; } set { BWP = value; } }
			public float _XAdd { get { return BWO; } set { BWO = value; } }
			public float _YAdd { get { return BWo; } set { BWo = value; } }
			public bool b_allowStackDisable { get { return BWr; } set { BWr = value; } }
			public bool b_allowTouch { get { return BWR; } set { BWR = value; } }
			public bool b_register { get { return BWq; } set { BWq = value; } }
			public WindowAnchor e_standardRegistration { get { return BWQ; } set { BWQ = value; } }
			public WindowAnchor2 e_windowType { get { return BWn; } set { BWn = value; } }
			public float f_height { get { return BWo; } set { BWo = value; } }
			public float f_standardH { get { return BWp; } set { BWp = value; } }
			public float f_standardW { get { return BWP; } set { BWP = value; } }
			public float f_width { get { return BWO; } set { BWO = value; } }
			public string s_helpScreenName { get { return BWX; } set { BWX = value; } }
			public string s_helpText { get { return BWY; } set { BWY = value; } }
			public string s_helpTitle { get { return BWx; } set { BWx = value; } }
			public string s_logoButtonName { get { return BWw; } set { BWw = value; } }
			public string s_parent { get { return BWt; } set { BWt = value; } }
			public string s_texCloseButtonBlank { get { return BWv; } set { BWv = value; } }
			public string s_texLogoBlank { get { return BWT; } set { BWT = value; } }
			public string s_texOpenButtonBlank { get { return BWs; } set { BWs = value; } }
			public string s_title { get { return BWS; } set { BWS = value; } }
			public string s_winCloseMapping { get { return BWV; } set { BWV = value; } }
			public string s_winOpenMapping { get { return BWW; } set { BWW = value; } }
			public TextRenderer.HorizontalAlign BWU = TextRenderer.HorizontalAlign.Centre;
			public ColourRGBA? BWu;
			public float? BWZ;
			public float? BWz;

			//	Placement in field order (BWn, BWO, BWo, BWP, BWp, BWQ); null keeps the value.
			public void A (
				WindowAnchor2? placement,
				float? x,
				float? y,
				float? width,
				float? height,
				WindowAnchor? anchor)
			{
				this.BWn = placement ?? this.BWn;
				this.BWO = x ?? this.BWO;
				this.BWo = y ?? this.BWo;
				this.BWP = width ?? this.BWP;
				this.BWp = height ?? this.BWp;
				this.BWQ = anchor ?? this.BWQ;
			}

			public void A (
				in Dimension area)
			{
				this.BWO = area.X;
				this.BWo = area.Y;
				this.BWP = area.W;
				this.BWp = area.H;
			}
		}

		public class ControlGroupItem
		{
			public Button Label;
			public Button Control;
			public Button Help;

			public ControlGroupItem (
				Button label,
				Button control,
				Button help)
			{
				this.Label = label;
				this.Control = control;
				this.Help = help;
			}
		}

		public class WindowSettings
		{
			public bool AutoScroll = true;
		}

		//	Elements
		public WindowManager Owner;
		public WindowWorkspace Workspace;
		public string Id;
		public DisplayProfile.Layout DisplayLayout;
		public WindowOptions Options;
		public string yN
		{
			get { return this.Id; }
		}
		public WindowWorkspace yn
		{
			get { return this.Workspace; }
		}
		public Dimension Bounds;
		public Vector2 yl;
		public Size Size;
		public bool yr;
		//	Border shown: buttons are clipped inside the frame (BWT) edges.
		public bool Zc
		{
			get { return this.showBorder; }
		}
		public bool Zd;
		public bool HasFocusedElement;
		public bool UsesScale;
		public List <ButtonContainer> Containers = new List <ButtonContainer> ();
		public WindowSettings Settings = new WindowSettings ();
		public string Tooltip;
		//	End elements

		//	State
		bool isFocused;
		bool isVisible = true;
		bool isHighlighted;
		bool isEnabled = true;
		bool isClosed;
		bool showBorder;
		bool borderFocus;
		Control owner;
		Button.ContextHandler closeHandler;
		Button.ContextHandler exitHandler;
		Button titleButton;
		Button backButton;
		Button secondButton;
		Button backgroundButton;
		Button focusedButton;
		Button captureButton;
		ColourRGBA colour = new ColourRGBA (1f, 1f, 1f, 1f);
		Vector2 textScale = new Vector2 (1f, 1f);
		float alpha = 1f;
		float fadeTarget = 1f;
		float fadeSpeed;
		double fadeDelay;
		bool closeAfterFade;
		Vector2 scrollSize;
		float band;
		Vector2 titleOffset;
		List <ControlGroupItem> groups = new List <ControlGroupItem> ();
		//	End state



		public Window (
			WindowManager owner,
			string id,
			WindowWorkspace workspace,
			DisplayProfile.Layout layout,
			in WindowOptions info)
		{
			this.Owner = owner;
			this.Id = id;
			this.Workspace = workspace;
			this.DisplayLayout = layout;
			this.Options = info ?? new WindowOptions ();
			this.Containers.Add (new ButtonContainer (owner, this));
			this.UpdateLayout ();
			this.CreateFrameButtons ();
		}



		//	Frame from the options: background and frame outline BWT (tint BWu); title bar BWr (texture BWs,
		//	text BWS or key BWX, alignment BWU); back button F BWq (BWv, BWV or key BWx, height BWZ); second
		//	button H BWR (BWw, BWW or key BWY, height BWz); BWt is their font. Made once, when first shown.
		//	The title bar is a band of the skin's BSw above the window's area (the layouts start titled
		//	windows one band down); F and H sit at its left and right ends, or without a band at the
		//	area's bottom corners.
		void CreateFrameButtons ()
		{
			if (this.backgroundButton == null && this.HasBackground ())
			{
				this.backgroundButton = this.Bm ().A ("WIN_BG", Button.ButtonKind.Space, this.Options.BWT, "", 0f, 0f, this.Size.W, this.Size.H);
				this.backgroundButton?.SetTint (this.Options.BWu);
			}
			if (this.titleButton == null && this.Options.BWr)
			{
				this.titleButton = this.AddFrameButton ("WIN_TITLE", Button.ButtonKind.Space, this.Options.BWs, this.Options.BWX, this.Options.BWS, this.Size.W, null);
				this.titleButton?.A (this.Options.BWU);
			}
			if (this.backButton == null && this.Options.BWq)
			{
				this.backButton = this.AddFrameButton ("WIN_BACK", Button.ButtonKind.Word, this.Options.BWv, this.Options.BWx, this.Options.BWV ?? "Back", 120f, this.Options.BWZ);
			}
			if (this.secondButton == null && this.Options.BWR)
			{
				this.secondButton = this.AddFrameButton ("WIN_NEXT", Button.ButtonKind.Word, this.Options.BWw, this.Options.BWY, this.Options.BWW ?? "", 120f, this.Options.BWz);
			}
			this.PlaceFrameButtons ();
		}
		bool HasBackground ()
		{
			return StringUtil.HasText (this.Options.BWT) && this.Options.BWT != "MWIN_TEXBUT_NONE";
		}
		Button AddFrameButton (
			string id,
			Button.ButtonKind kind,
			string texture,
			string key,
			string text,
			float width,
			float? height)
		{
			float standard = this.Owner != null && this.Owner.M ().BSz > 0f ? this.Owner.M ().BSz : 27f;
			Button button = this.Bm ().A (id, kind, texture ?? "MWIN_TEXBUT_DEFAULT", this.Translate (key, text), 0f, 0f, width, height ?? (this.band > 0f ? this.band : standard));
			if (button != null && StringUtil.HasText (this.Options.BWt))
			{
				button.SetFont (this.Options.BWt);
			}
			return button;
		}
		string Translate (
			string key,
			string text)
		{
			if (StringUtil.HasText (key) && this.Owner != null)
			{
				string translated = this.Owner.a (key);
				if (StringUtil.HasText (translated) && translated != key)
				{
					return translated;
				}
			}
			return text;
		}
		public string Translate (
			string text)
		{
			return this.Translate (text, text);
		}



		//	Placement in screen units from the options, the anchor and the display's design size; the
		//	area ends at the screen's bottom at the latest (the profile's Back sits above it).
		public void UpdateLayout ()
		{
			Size screen = this.GetScreenSize ();
			float x = this.Options.BWO;
			float y = this.Options.BWo;
			float width = this.Options.BWP > 0f ? this.Options.BWP : screen.W - x;
			float height = this.Options.BWp > 0f ? Math.Min (this.Options.BWp, screen.H - y) : screen.H - y;

			//	Centre and Top centre the window in the screen area right of / below BWO, BWo.
			switch (this.Options.BWQ)
			{
				case WindowAnchor.Centre:
					x += (screen.W - x - width) / 2f;
					y += (screen.H - y - height) / 2f;
					break;
				case WindowAnchor.Top:
					x += (screen.W - x - width) / 2f;
					break;
				case WindowAnchor.Previous:
					if (this.yp.W > 0f)
					{
						x = this.yp.X;
						y = this.yp.Y + this.band;
					}
					break;
			}

			//	The placed rect yp (children are clipped to it, the frame drawn round it) takes in the
			//	band above the area; yl moves the content down past it, so layouts count from the area.
			float band = this.BandHeight ();
			this.Size = new Size (width, height);
			this.Bounds = new Dimension (x, y - band, width, height + band);
			this.yl.Y += band - this.band;
			this.band = band;
			this.RefreshButtons ();
		}
		float BandHeight ()
		{
			return this.Options.BWr && this.Owner != null ? this.Owner.M ().BSw : 0f;
		}
		//	In area units less the scroll, so the frame stays put: background over the area, title
		//	across the band (moved by B), back (F) and second (H) at the band's ends, else at the
		//	area's bottom corners.
		void PlaceFrameButtons ()
		{
			float shift = this.band - this.yl.Y;
			float top = shift - this.band;
			this.backgroundButton?.SetBounds (0f, shift, this.Size.W, this.Size.H);
			this.titleButton?.SetBounds (this.titleOffset.X, top + this.titleOffset.Y, this.Size.W, this.band > 0f ? this.band : this.titleButton.Bounds2.H);
			foreach (Button button in new Button [] { this.backButton, this.secondButton })
			{
				if (button == null)
				{
					continue;
				}
				float margin = this.band > 0f ? 0f : 10f;
				float x = button == this.backButton ? margin : this.Size.W - button.Bounds2.W - margin;
				float y = this.band > 0f ? top + (this.band - button.Bounds2.H) / 2f : shift + this.Size.H - button.Bounds2.H - margin;
				button.SetBounds (x, y, button.Bounds2.W, button.Bounds2.H);
			}
		}
		Size GetScreenSize ()
		{
			if (this.Owner != null && this.Owner.Profile != null)
			{
				Size size = this.Owner.Profile.ScreenMetrics.a ();
				if (size.W > 0f && size.H > 0f)
				{
					return size;
				}
			}
			return new Size (640f, 480f);
		}
		void RefreshButtons ()
		{
			if (this.inLayout == true)
			{
				return;
			}
			this.PlaceFrameButtons ();
			foreach (ButtonContainer container in this.Containers)
			{
				foreach (Button button in container.Buttons)
				{
					button.UpdateLayout2 ();
				}
			}
		}
		public void Refresh ()
		{
			this.UpdateLayout ();
		}
		public void PerformLayout ()
		{
			this.UpdateLayout ();
		}
		public void Relayout (
			bool position,
			bool size,
			bool buttons)
		{
			this.UpdateLayout ();
		}



		//	Button containers
		public ButtonContainer Bm ()
		{
			return this.Containers [0];
		}
		public ButtonContainer GetButtons () { return this.Bm (); }
		public ButtonContainer GetControls () { return this.Bm (); }
		public ButtonContainer GetBuilder () { return this.Bm (); }
		public ButtonContainer GetFactory () { return this.Bm (); }
		public ButtonContainer GetControlFactory () { return this.Bm (); }
		public ButtonContainer Widgets () { return this.Bm (); }
		public ButtonContainer getButtonCollection () { return this.Bm (); }
		public ButtonContainer GetItems () { return this.Bm (); }
		public ButtonContainer GetPanel () { return this.Bm (); }

		//	The buttons a screen lays out: those shown, less the frame's title, back, second and background.
		public List <Button> Bq ()
		{
			return this.AllButtons ().FindAll (button => button.IsVisible () && Array.IndexOf (new Button [] { this.titleButton, this.backButton, this.secondButton, this.backgroundButton }, button) < 0);
		}
		List <Button> AllButtons ()
		{
			var list = new List <Button> ();
			foreach (ButtonContainer container in this.Containers)
			{
				list.AddRange (container.Buttons);
			}
			return list;
		}
		public Button FindButton (
			string id,
			bool report = true)
		{
			foreach (ButtonContainer container in this.Containers)
			{
				foreach (Button button in container.Buttons)
				{
					if (button.Label == id)
					{
						return button;
					}
				}
			}
			if (report == true)
			{
				Log2.LogStep ("Button " + id + " not found in window " + this.Id);
			}
			return null;
		}
		public Button F () { return this.backButton; }
		public Button GetBackButton () { return this.backButton; }
		public Button HelpButton () { return this.secondButton; }
		public Button H () { return this.secondButton; }
		public Button GetSecondaryButton () { return this.secondButton; }
		//	The rules screen's return button is its second (Change), shown only while the rules are read-only.
		public Button GetReturnButton () { return this.secondButton; }
		public Button GetActionButton () { return this.secondButton; }
		public Button GetNavigator () { return this.secondButton; }
		public Button GetScrollBar () { return null; }
		public Button BF () { return this.AllButtons ().Count > 0 ? this.AllButtons () [0] : null; }
		public Button Bf () { return this.AllButtons ().Count > 1 ? this.AllButtons () [1] : null; }
		public Button BG ()
		{
			List <Button> all = this.AllButtons ();
			return all.Count > 0 ? all [all.Count - 1] : null;
		}
		public bool IsBackButton (
			Button button)
		{
			return button != null && button == this.backButton;
		}
		public bool A (Button button) { return this.IsBackButton (button); }
		public bool IsCloseButton (
			Button button)
		{
			return button != null && (button == this.backButton || button == this.secondButton);
		}

		//	Order within the container: to the front (b), to the back (C), registered (c).
		public void b (
			Button button)
		{
			ButtonContainer container = button.Group ?? this.Bm ();
			if (container.Buttons.Remove (button))
			{
				container.Buttons.Add (button);
			}
		}
		public void C (
			Button button)
		{
			ButtonContainer container = button.Group ?? this.Bm ();
			if (container.Buttons.Remove (button))
			{
				container.Buttons.Insert (0, button);
			}
		}
		public void c (
			Button button)
		{
			ButtonContainer container = button.Group ?? this.Bm ();
			if (container.Buttons.Contains (button) == false)
			{
				container.Buttons.Add (button);
			}
		}



		//	Window look: colour, text scale, text alignment, text offset; defaults for its buttons.
		public void A (float r, float g, float b, float a)
		{
			this.colour = new ColourRGBA (r, g, b, a);
			if (this.titleButton != null)
			{
				this.titleButton.B (r, g, b, a);
			}
		}
		public void SetColour (float r, float g, float b, float a) { this.A (r, g, b, a); }
		public void SetTextColour (float r, float g, float b, float a) { this.A (r, g, b, a); }
		public void SetBackgroundColor (float r, float g, float b, float a) { this.A (r, g, b, a); }
		public void SetBackgroundColour (float r, float g, float b, float a) { this.A (r, g, b, a); }
		public void setColor (float r, float g, float b, float a) { this.A (r, g, b, a); }
		public void SetTopLegacyColor (float r, float g, float b, float a) { this.A (r, g, b, a); }
		public void SetBlend (float r, float g, float b, float a) { this.A (r, g, b, a); }

		public void A (float x, float y)
		{
			this.textScale = new Vector2 (x, y);
			if (this.titleButton != null)
			{
				this.titleButton.b (x, y);
			}
		}
		public void SetTextScale (float x, float y) { this.A (x, y); }
		public void SetScale (float x, float y) { this.A (x, y); }
		public void SetScale (float scale) { this.A (scale, scale); }
		public void SetAlpha (float x, float y) { this.A (x, y); }
		public void setLineSpacing (float x, float y) { this.A (x, y); }
		public void SetBottomLegacyColor (float x, float y) { this.A (x, y); }
		public float GetScale ()
		{
			return this.textScale.Y;
		}
		public float n ()
		{
			return this.textScale.X;
		}
		public float O ()
		{
			return this.colour.A * this.alpha;
		}

		public void A (TextRenderer.HorizontalAlign align)
		{
			if (this.titleButton != null)
			{
				this.titleButton.A (align);
			}
		}
		public void SetTextAlign (TextRenderer.HorizontalAlign align) { this.A (align); }
		public void SetAlignment (TextRenderer.HorizontalAlign align) { this.A (align); }
		public void SetTitleAlign (TextRenderer.HorizontalAlign align) { this.A (align); }
		public void setLineJust (TextRenderer.HorizontalAlign align) { this.A (align); }
		public void SetAlign (TextRenderer.HorizontalAlign align) { this.A (align); }

		//	Moves the title by x, y from its place in the band.
		public void B (float x, float y)
		{
			this.titleOffset = new Vector2 (x, y);
			this.PlaceFrameButtons ();
		}
		public void SetTextOffset (float x, float y) { this.B (x, y); }
		public void SetOffset (float x, float y) { this.B (x, y); }
		public void SetOffset (float offset) { this.B (offset, offset); }
		public void SetPos (float x, float y) { this.B (x, y); }
		public void setPos (float x, float y) { this.B (x, y); }

		//	Moves the window's top left corner, the band above the area included, to x, y (design units).
		public void SetPosition (
			float x,
			float y)
		{
			this.Options.BWO = x;
			this.Options.BWo = y + this.BandHeight ();
			this.UpdateLayout ();
		}
		//	The screens' scroll offset counts from the area, below the band (0, 0: the content's top).
		public void SetScrollOffset (
			float x,
			float y)
		{
			this.ScrollTo (x, y + this.band);
		}
		internal void ScrollTo (
			float x,
			float y)
		{
			this.yl = new Vector2 (x, y);
			this.RefreshButtons ();
		}
		public void SetScrollSize (
			float width,
			float height)
		{
			this.scrollSize = new Vector2 (width, height);
		}
		public void UpdateScroll ()
		{
			if (this.scrollSize.Y <= this.Size.H)
			{
				this.yl = new Vector2 (0f, this.band);
			}
			else if (this.yl.Y < this.band + this.Size.H - this.scrollSize.Y)
			{
				this.yl.Y = this.band + this.Size.H - this.scrollSize.Y;
			}
			this.RefreshButtons ();
		}
		public void ResetScroll ()
		{
			this.SetScrollOffset (0f, 0f);
		}



		//	Border flags (shown, shown while focused).
		public void A (bool border, bool focusBorder)
		{
			this.showBorder = border;
			this.borderFocus = focusBorder;
		}
		public void SetBorder (bool border, bool focusBorder) { this.A (border, focusBorder); }
		public void SetFullScreen (bool border, bool focusBorder) { this.A (border, focusBorder); }
		public void SetRenderTarget (bool border, bool focusBorder) { this.A (border, focusBorder); }
		public void SetFocusBorder (bool border, bool focusBorder) { this.A (border, focusBorder); }
		public void SetBlinkState (bool border, bool focusBorder) { this.A (border, focusBorder); }
		public void ApplyAccessibility (bool border, bool focusBorder) { this.A (border, focusBorder); }
		public void EnableKeyboardNavigation (bool border, bool focusBorder) { this.A (border, focusBorder); }
		public void SetFitToScreen (bool border, bool focusBorder) { this.A (border, focusBorder); }
		public void SetDebugOutline (bool border, bool focusBorder) { this.A (border, focusBorder); }
		public void SetEditable (bool border, bool focusBorder) { this.A (border, focusBorder); }
		public void SetStretch (bool border, bool focusBorder) { this.A (border, focusBorder); }
		public void SetOutline (bool border, bool focusBorder) { this.A (border, focusBorder); }
		public void SetMaximised (bool border, bool focusBorder) { this.A (border, focusBorder); }
		public void makeCentral (bool border, bool focusBorder) { this.A (border, focusBorder); }
		public void SetOption (bool border, bool focusBorder) { this.A (border, focusBorder); }
		public void ShowCloseButton (bool border, bool focusBorder) { this.A (border, focusBorder); }
		public void a (bool border, bool focusBorder) { this.A (border, focusBorder); }
		public void B (bool border, bool focusBorder) { this.A (border, focusBorder); }

		//	Resize to an area (design units); fit true keeps it, with the band above it, inside the screen.
		public void A (
			Dimension area,
			bool fit)
		{
			if (fit == true)
			{
				Size screen = this.GetScreenSize ();
				float band = this.BandHeight ();
				area.W = Math.Min (area.W, screen.W);
				area.H = Math.Min (area.H, screen.H - band);
				area.Y = Math.Max (area.Y, band);
			}
			this.Options.A (area);
			this.UpdateLayout ();
		}
		public void ScreenCut (Dimension area, bool fit) { this.A (area, fit); }
		public void ScreenCut (bool border, bool focusBorder) { this.A (border, focusBorder); }
		public void CentreOnScreen ()
		{
			Size screen = this.GetScreenSize ();
			this.Options.BWO = (screen.W - this.Size.W) / 2f;
			this.Options.BWo = (screen.H - this.Size.H + this.band) / 2f;
			this.UpdateLayout ();
		}
		public void Maximise ()
		{
			Size screen = this.GetScreenSize ();
			float band = this.BandHeight ();
			this.A (new Dimension (0f, band, screen.W, screen.H - band), false);
		}
		public void FitToContent ()
		{
			float right = 0f;
			float bottom = 0f;
			foreach (Button button in this.AllButtons ())
			{
				right = Math.Max (right, button.Bounds2.X + button.Bounds2.W);
				bottom = Math.Max (bottom, button.Bounds2.Y + button.Bounds2.H);
			}
			this.A (new Dimension (this.Options.BWO, this.Options.BWo, right, bottom), false);
		}
		//	The frame's back (BWq) and second (BWR) buttons on or off.
		public void A (
			bool buttons)
		{
			this.C (buttons);
			this.c (buttons);
		}
		public bool aO ()
		{
			return this.Options.BWq || this.Options.BWR;
		}
		public void ResetPosition ()
		{
			this.UpdateLayout ();
		}
		public void ResetSize ()
		{
			this.UpdateLayout ();
		}
		public void Layout ()
		{
			this.UpdateLayout ();
		}
		public void L ()
		{
			this.UpdateLayout ();
		}
		public void ResetLayout ()
		{
			this.UpdateLayout ();
		}
		//	Layout changes between BeginLayout and EndLayout are applied once at the end.
		bool inLayout;
		public void BeginLayout ()
		{
			this.inLayout = true;
		}
		public void EndLayout (
			bool position,
			bool size)
		{
			this.inLayout = false;
			this.UpdateLayout ();
		}
		public void ShrinkToFit ()
		{
			this.FitToContent ();
		}



		//	Owner (the control that gets the buttons' commands) and handlers.
		public void A (Control control)
		{
			this.owner = control;
		}
		public void SetOwner (Control control) { this.A (control); }
		public void SetController (Control control) { this.A (control); }
		public void SetLogic (Control control) { this.A (control); }
		public void SetHandler (Control control) { this.A (control); }
		public void SetResponder (Control control) { this.A (control); }
		public void SetControl (Control control) { this.A (control); }
		public void MWin_SetParentWindow (Control control) { this.A (control); }
		public void registerDelegate (Control control) { this.A (control); }

		public Control e (
			bool report)
		{
			if (this.owner == null && report == true)
			{
				Log2.LogStep ("Window " + this.Id + " has no owner");
			}
			return this.owner;
		}
		public Control GetAction (bool report) { return this.e (report); }

		//	Handler of the back (F) button and of Escape.
		public void A (Button.ContextHandler handler)
		{
			this.closeHandler = handler;
			this.backButton?.SetListSource (new Button.ListSource2 (() => this.closeHandler?.Invoke (this)));
		}
		public void SetContextHandler (Button.ContextHandler handler) { this.A (handler); }
		//	Handler of the second (H) button.
		public void a (Button.ContextHandler handler)
		{
			this.exitHandler = handler;
			this.secondButton?.SetListSource (new Button.ListSource2 (() => this.exitHandler?.Invoke (this)));
		}
		public void ExitCancelAction (Button.ContextHandler handler) { this.A (handler); }
		public void HelpAction (Button.ContextHandler handler) { this.a (handler); }



		//	Title
		public void d (
			string title)
		{
			this.Options.BWS = title;
			if (this.titleButton != null)
			{
				this.titleButton.SetText (title);
			}
		}
		public void SetTitle (string title) { this.d (title); }
		public void Title (string title) { this.d (title); }
		public void SetCaption (string title) { this.d (title); }
		public void E (
			string key)
		{
			this.Options.BWX = key;
			this.d (this.Translate (key, this.Options.BWS));
		}
		public Button E (
			bool report)
		{
			return this.GetFocusedButton (report);
		}
		//	Text key of the second button (H).
		public void c (
			string key)
		{
			this.Options.BWY = key;
			this.secondButton?.SetText (this.Translate (key, this.Options.BWW ?? key));
		}



		//	Sizes (design units)
		public float ad ()
		{
			return this.Size.W;
		}
		public float aE ()
		{
			return this.Size.H;
		}
		public float aP ()
		{
			return this.backButton != null ? this.backButton.Bounds2.H : 0f;
		}
		public float GetYOffset ()
		{
			return this.titleButton != null ? this.titleButton.Bounds2.H : 0f;
		}
		public float GetBottomMargin ()
		{
			return this.aO () && this.band == 0f ? this.aP () + 10f : 0f;
		}
		//	The area the options give (the placed rect yp less the band above it).
		public Dimension GetDimension ()
		{
			return new Dimension (this.yp.X, this.yp.Y + this.band, this.yp.W, this.yp.H - this.band);
		}
		public Dimension Area
		{
			get { return this.GetDimension (); }
		}
		public ref Dimension yp
		{
			get { return ref this.Bounds; }
		}
		public Dimension GetBounds ()
		{
			return this.GetDimension ();
		}
		public Vector2 Origin
		{
			get { return new Vector2 (this.yp.X, this.yp.Y); }
		}
		public Dimension GetContentBounds ()
		{
			return new Dimension (0f, this.GetYOffset (), this.Size.W, this.Size.H - this.GetYOffset () - this.GetBottomMargin ());
		}
		public bool UseScaling
		{
			get { return this.UsesScale; }
		}
		public string TextStyle
		{
			get { return this.Options.BWt; }
		}
		public WindowManager YV
		{
			get { return this.Owner; }
		}



		//	State
		public WindowAnchor2 GetAnchor ()
		{
			return this.Options.BWn;
		}
		public bool IsFocused ()
		{
			return this.isFocused;
		}
		public void Focus ()
		{
			this.isFocused = true;
		}
		//	Focuses the window and gives the button its keyboard focus (pointer moved there when given).
		public void Focus (
			Button button,
			Vector2? pointer)
		{
			this.Focus ();
			this.SetFocusedButton (button);
			if (pointer.HasValue && this.Owner != null)
			{
				this.Owner.MovePointer (pointer.Value.X, pointer.Value.Y);
			}
		}
		public void Unfocus ()
		{
			this.isFocused = false;
			if (this.focusedButton != null)
			{
				this.focusedButton.Release ();
			}
		}
		public bool IsVisible ()
		{
			return this.isVisible && this.isClosed == false && (this.Workspace == null || this.Workspace.IsVisibleState ());
		}
		public void UpdateVisibility ()
		{
			if (this.IsVisible () == false)
			{
				this.SetHighlighted (false);
			}
		}
		public void SetHighlighted (
			bool on)
		{
			this.isHighlighted = on;
		}
		public bool IsEnabled ()
		{
			return this.isEnabled;
		}
		public bool c ()
		{
			return this.isEnabled;
		}
		public bool Yz
		{
			get { return this.isEnabled; }
		}
		//	Second (c) and back (C) buttons shown or hidden.
		public void c (
			bool shown)
		{
			this.Options.BWR = shown;
			this.ShowFrameButton (this.secondButton, shown);
			if (this.secondButton != null && this.Options.BWz.HasValue)
			{
				this.secondButton.SetBounds (0f, 0f, this.secondButton.Bounds2.W, this.Options.BWz.Value);
				this.PlaceFrameButtons ();
			}
		}
		public void C (
			bool shown)
		{
			this.Options.BWq = shown;
			this.ShowFrameButton (this.backButton, shown);
		}
		void ShowFrameButton (
			Button button,
			bool shown)
		{
			if (button == null)
			{
				this.CreateFrameButtons ();
			}
			button?.SetVisible (shown);
			this.UpdateLayout ();
		}
		public bool A ()
		{
			return this.isVisible;
		}
		public bool G ()
		{
			return this.isFocused;
		}
		public bool g ()
		{
			return this.Owner != null && this.Owner.g ();
		}
		public bool @as ()
		{
			return this.isFocused;
		}
		public bool CanFocus ()
		{
			if (this.IsVisible () == false || this.isEnabled == false)
			{
				return false;
			}
			foreach (Button button in this.AllButtons ())
			{
				if (button.CanFocus () || button.CanInteract ())
				{
					return true;
				}
			}
			return false;
		}
		public bool HoldsFocus ()
		{
			return this.HasFocusedElement;
		}
		public bool IsCapturingInput ()
		{
			return this.captureButton != null;
		}
		public bool IsBusy ()
		{
			return this.fadeSpeed != 0f;
		}
		public bool IsFinished ()
		{
			return this.fadeSpeed == 0f;
		}
		public bool HasOverlay ()
		{
			return this.focusedButton != null && this.focusedButton.IsListOpen ();
		}
		public bool ApplyFocus ()
		{
			if (this.isFocused == false)
			{
				this.Focus ();
			}
			return this.HasFocusedElement;
		}
		public void ResetState (
			bool release,
			bool unfocusButton,
			bool hide)
		{
			if (release == true)
			{
				foreach (Button button in this.AllButtons ())
				{
					if (button.IsHeld ())
					{
						button.Release ();
					}
					button.IsPressed = false;
				}
			}
			if (unfocusButton == true)
			{
				this.focusedButton = null;
				this.HasFocusedElement = false;
			}
			if (hide == true)
			{
				this.isVisible = false;
			}
		}
		public void ResetState ()
		{
			this.ResetState (true, true, false);
		}
		public void ResetSelection ()
		{
			this.ResetState (true, true, false);
		}
		public Window GetNext ()
		{
			if (this.Workspace == null)
			{
				return null;
			}
			List <Window> windows = this.Workspace.GetWindows ();
			int index = windows == null ? -1 : windows.IndexOf (this);
			if (index < 0 || index + 1 >= windows.Count)
			{
				return null;
			}
			return windows [index + 1];
		}
		public void Notify ()
		{
			if (this.owner != null)
			{
				this.owner.OnEvent (InputEvent.Refresh);
			}
		}



		//	Opening animation (animate, delay, third flag, speed, instant): the window shows, fading
		//	in from clear after the delay when animate is set (callers pass the animation setting).
		//	The third flag's meaning is not known; it changes nothing.
		public void A (
			bool animate,
			double delay,
			bool flag,
			float speed,
			bool instant)
		{
			this.fadeTarget = 1f;
			this.closeAfterFade = false;
			this.fadeDelay = delay;
			this.isVisible = true;
			if (animate == false || instant == true || speed <= 0f)
			{
				this.alpha = 1f;
				this.fadeSpeed = 0f;
				return;
			}
			this.alpha = 0f;
			this.fadeSpeed = speed;
		}
		//	Fades out after some seconds, then closes (timed notices). It stays in its workspace's list,
		//	which may be in its update, until its dialog is closed after the workspaces' update.
		public void FadeOutAndClose (
			double delay,
			float speed)
		{
			this.fadeTarget = 0f;
			this.closeAfterFade = true;
			this.fadeDelay = delay;
			this.fadeSpeed = speed;
		}
		public void StartTransition (bool show, double delay, bool closeAfter, float speed, bool instant) { this.A (show, delay, closeAfter, speed, instant); }
		public void Show (bool show, double delay, bool closeAfter, float speed, bool instant) { this.A (show, delay, closeAfter, speed, instant); }
		public void StartShowAnimation (bool show, double delay, bool closeAfter, float speed, bool instant) { this.A (show, delay, closeAfter, speed, instant); }
		public void Present (bool show, double delay, bool closeAfter, float speed, bool instant) { this.A (show, delay, closeAfter, speed, instant); }
		public void Open (bool show, double delay, bool closeAfter, float speed, bool instant) { this.A (show, delay, closeAfter, speed, instant); }
		public void FadeIn_Start (bool show, double delay, bool closeAfter, float speed, bool instant) { this.A (show, delay, closeAfter, speed, instant); }
		public void PlaySound (bool show, double delay, bool closeAfter, float speed, bool instant) { this.A (show, delay, closeAfter, speed, instant); }
		public void SetBackdropVisible (bool show, double delay, bool closeAfter, float speed, bool instant) { this.A (show, delay, closeAfter, speed, instant); }
		public void Animate (bool show, double delay, bool closeAfter, float speed, bool instant) { this.A (show, delay, closeAfter, speed, instant); }
		public void A (bool animate, double delay) { this.A (animate, delay, false, 1f, false); }
		public void A (bool animate, double delay, bool flag, float speed) { this.A (animate, delay, flag, speed, false); }
		public void Start (bool show, double delay, bool closeAfter, float speed, bool instant) { this.A (show, delay, closeAfter, speed, instant); }
		void EndFade ()
		{
			if (this.alpha <= 0f)
			{
				this.isVisible = false;
				if (this.closeAfterFade == true)
				{
					this.Close ();
				}
			}
		}
		public void Z () { this.A (true, 0.0, false, 4f, false); }
		public void Y () { this.UpdateLayout (); }
		public void aX () { this.A (true, 0.0, false, 0f, true); }
		public void aT () { this.UpdateLayout (); }
		public void aW () { this.UpdateLayout (); }
		public void aV () { this.ResetState (true, true, false); }
		public void p () { this.CentreOnScreen (); }
		public void Prepare () { this.UpdateLayout (); }
		public void Arrange () { this.UpdateLayout (); }
		public void Redraw () { this.Owner?.Invalidate (); }
		public void EndLoad () { this.UpdateLayout (); }
		public void FinishLayout () { this.UpdateLayout (); }
		public void ResetView () { this.ResetScroll (); }
		//	A text field opened (by the screen's walk as by a click) takes the keys: it becomes the focused button.
		public void Bd ()
		{
			Button opened = this.AllButtons ().Find (button => button != this.focusedButton && button.Kind == Button.ButtonKind.Comma && button.IsActive ());
			if (opened != null)
			{
				this.SetFocusedButton (opened);
			}
			this.RefreshButtons ();
		}
		public bool ReadyToRun () { return this.IsFinished (); }
		public bool ReadyToPage () { return this.IsFinished () && this.IsVisible (); }

		public void Close ()
		{
			this.isClosed = true;
			this.isFocused = false;
			this.ReleaseGraphics ();
		}



		//	Groups of label/control/help lined up in rows; centring of button sets.
		public void ClearGroups ()
		{
			this.groups.Clear ();
		}
		public void SetGroups (
			List <ControlGroupItem> items)
		{
			this.groups = new List <ControlGroupItem> (items);
			float y = this.GetYOffset () + 10f;
			foreach (ControlGroupItem item in this.groups)
			{
				float rowHeight = 0f;
				foreach (Button button in new Button [] { item.Label, item.Control, item.Help })
				{
					if (button != null)
					{
						button.SetTop (y);
						rowHeight = Math.Max (rowHeight, button.Bounds2.H);
					}
				}
				y += rowHeight + 5f;
			}
		}
		//	An array of buttons is centred as one block (the table bar's hand buttons on their centred panel).
		public void A (
			Button [] buttons,
			bool horizontal,
			bool vertical)
		{
			this.Arrange (new List <Button> (buttons), horizontal, vertical, 0f);
		}
		public void CentreGroup (Button [] buttons, bool horizontal, bool vertical) { this.A (buttons, horizontal, vertical); }
		public void AlignButtons (Button [] buttons, bool horizontal, bool vertical) { this.A (buttons, horizontal, vertical); }
		//	Centres a set of buttons as one block in the window (horizontally and/or vertically),
		//	then moves it by offset along the centred axes. Without an offset a row is spread
		//	instead: the first and last stay, the others share the room between them evenly.
		public void Arrange (
			List <Button> buttons,
			bool horizontal,
			bool vertical,
			float? offset)
		{
			buttons = buttons.FindAll (button => button != null);
			if (buttons.Count == 0)
			{
				return;
			}
			if (offset == null && horizontal)
			{
				float x = buttons [0].Bounds2.X, end = buttons [buttons.Count - 1].Bounds2.X + buttons [buttons.Count - 1].Bounds2.W;
				float gap = end - x;
				buttons.ForEach (button => gap -= button.Bounds2.W);
				gap /= Math.Max (1, buttons.Count - 1);
				foreach (Button button in buttons)
				{
					button.SetBounds (x, button.Bounds2.Y, button.Bounds2.W, button.Bounds2.H);
					x += button.Bounds2.W + gap;
				}
				return;
			}
			float left = float.MaxValue, top = float.MaxValue, right = float.MinValue, bottom = float.MinValue;
			foreach (Button button in buttons)
			{
				left = Math.Min (left, button.Bounds2.X);
				top = Math.Min (top, button.Bounds2.Y);
				right = Math.Max (right, button.Bounds2.X + button.Bounds2.W);
				bottom = Math.Max (bottom, button.Bounds2.Y + button.Bounds2.H);
			}
			float shift = offset ?? 0f;
			float dx = horizontal ? (this.Size.W - (right - left)) / 2f - left + shift : 0f;
			float dy = vertical ? (this.Size.H - (bottom - top)) / 2f - top + shift : 0f;
			foreach (Button button in buttons)
			{
				button.SetBounds (button.Bounds2.X + dx, button.Bounds2.Y + dy, button.Bounds2.W, button.Bounds2.H);
			}
		}
		public void CentreGroup (List <Button> buttons, bool horizontal, bool vertical, int offset) { this.Arrange (buttons, horizontal, vertical, offset); }
		//	A row (horizontal alone) with a spacing closes up from its first button, that spacing apart
		//	(the profile's action row less its hidden buttons); else as Arrange.
		public void A (
			List <Button> buttons,
			bool horizontal,
			bool vertical,
			float? spacing)
		{
			if (horizontal == false || vertical || spacing == null)
			{
				this.Arrange (buttons, horizontal, vertical, spacing);
				return;
			}
			buttons = buttons.FindAll (button => button != null);
			for (int i = 1; i < buttons.Count; i++)
			{
				buttons [i].SetBounds (buttons [i - 1].Bounds2.X + buttons [i - 1].Bounds2.W + spacing.Value, buttons [i].Bounds2.Y, buttons [i].Bounds2.W, buttons [i].Bounds2.H);
			}
		}
		//	Moves buttons by dx, dy (the network game screen centres its items above the subscription frame).
		public void A (
			List <Button> buttons,
			int dx,
			float dy)
		{
			foreach (Button button in buttons)
			{
				if (button == null)
				{
					continue;
				}
				button.SetBounds (button.Bounds2.X + dx, button.Bounds2.Y + dy, button.Bounds2.W, button.Bounds2.H);
			}
		}



		//	Graphics
		public bool LoadGraphics ()
		{
			this.UpdateLayout ();
			return true;
		}
		public void ReleaseGraphics ()
		{
			this.captureButton = null;
		}

		public void Draw ()
		{
			if (this.IsVisible () == false || this.Owner == null)
			{
				return;
			}
			if (this.showBorder == true && this.HasBackground () && (this.borderFocus == false || this.isFocused == true || this.isHighlighted == true))
			{
				this.Owner.DrawFrame (this.yp, this.colour, this.isFocused);
			}
			foreach (Button button in this.InDrawOrder ())
			{
				if (button.IsVisible ())
				{
					button.Tick ();
				}
			}
		}
		//	The window's buttons bottom to top: the frame's title, back and second buttons lie over the content.
		List <Button> InDrawOrder ()
		{
			List <Button> all = this.AllButtons ();
			foreach (Button frame in new Button [] { this.titleButton, this.backButton, this.secondButton })
			{
				if (frame != null && all.Remove (frame))
				{
					all.Add (frame);
				}
			}
			return all;
		}
		public void DrawOverlay ()
		{
			if (this.focusedButton != null && this.focusedButton.IsListOpen ())
			{
				this.focusedButton.Draw ();
			}
		}



		//	Per-frame update: fade, hover from the pointer.
		public bool Update ()
		{
			if (this.fadeSpeed != 0f && this.Owner != null)
			{
				float step = this.Owner.Device.FrameTime;
				if (this.fadeDelay > 0.0)
				{
					this.fadeDelay -= step;
				}
				else
				{
					this.alpha += Math.Sign (this.fadeTarget - this.alpha) * this.fadeSpeed * step;
					if ((this.fadeTarget >= 1f && this.alpha >= 1f) || (this.fadeTarget <= 0f && this.alpha <= 0f))
					{
						this.alpha = this.fadeTarget;
						this.fadeSpeed = 0f;
						this.EndFade ();
					}
				}
			}
			if (this.inputDelay > 0f && this.Owner != null)
			{
				this.inputDelay -= this.Owner.Device.FrameTime;
			}
			this.UpdateHover ();
			return this.HasFocusedElement;
		}
		public void UpdateHover ()
		{
			if (this.Owner == null)
			{
				return;
			}
			Button hovered = this.GetButtonAt (this.Owner.PointerPosition);
			foreach (Button button in this.AllButtons ())
			{
				button.IsOnScreen = button.Extent.H > 0f && button.Extent.W > 0f;
				if (button != hovered && button.IsPressed == false && button.IsHeld () && button.Kind != Button.ButtonKind.Comma && button.IsListOpen () == false)
				{
					button.Release ();
				}
			}
		}
		public Button GetButtonAt (
			Vector2 point)
		{
			List <Button> all = this.InDrawOrder ();
			for (int index = all.Count - 1; index >= 0; index--)
			{
				Button button = all [index];
				if (button.IsVisible () &&
					button.Kind != Button.ButtonKind.Space &&
					point.X >= button.Extent.X && point.X < button.Extent.X + button.Extent.W &&
					point.Y >= button.Extent.Y && point.Y < button.Extent.Y + button.Extent.H)
				{
					return button;
				}
			}
			return null;
		}
		public Button GetFocusedButton (
			bool report)
		{
			if (this.focusedButton == null && report == true)
			{
				Log2.LogStep ("No focused button in window " + this.Id);
			}
			return this.focusedButton;
		}
		//	The control that answers the window's plain buttons.
		public Control GetDefaultButton (bool report) { return this.e (report); }



		//	Input. Action 0 is the pointer's main button: a press picks the button under the
		//	pointer, the release activates it.
		public bool HandleInput (
			sbyte action,
			bool isDown,
			byte code,
			bool repeat,
			int depth)
		{
			if (this.IsVisible () == false || this.isEnabled == false || this.inputDelay > 0f)
			{
				return false;
			}
			Button target;
			if (isDown == true)
			{
				target = this.GetButtonAt (this.Owner.PointerPosition);
				if (target == null)
				{
					return false;
				}
				this.SetFocusedButton (target);
				float scroll = target.Kind == Button.ButtonKind.Slash ? target.GetScrollOffset () : 0f;
				target.Press ();
				if (target.Kind == Button.ButtonKind.Slash)
				{
					//	A pressed list stays where the pointer sees it (its first hold centres it on its selection).
					this.captureButton = target;
					target.ScrollTo (scroll);
				}
			}
			else
			{
				target = this.captureButton ?? this.focusedButton;
				if (target == null)
				{
					return false;
				}
			}
			bool handled = target.ProcessAction (action, isDown, code, repeat);
			if (isDown == false)
			{
				this.captureButton = null;
				this.EndPress (target);
				if (this.focusedButton == target && this.Owner.Input.CompactMode == false)
				{
					this.HasFocusedElement = false;
				}
			}
			return handled;
		}
		void SetFocusedButton (
			Button button)
		{
			Button previous = this.focusedButton;
			if (previous != null && previous != button)
			{
				previous.Release ();
			}
			this.focusedButton = button;
			this.HasFocusedElement = button != null;
			this.Owner?.NotifyFocus (previous, button);
		}
		//	A wheel or stick scrolls the control under the pointer, else the focused one, else the window.
		public bool HandleAxis (
			float amount)
		{
			Button pointed = this.Owner != null ? this.GetButtonAt (this.Owner.PointerPosition) : null;
			//	A scroll-bar list takes the analog step only while held (pressed): the wheel over it moves its rows.
			if (pointed != null && pointed.Kind == Button.ButtonKind.Slash && pointed.IsHeld () == false)
			{
				pointed.ScrollTo (pointed.GetScrollOffset () - amount);
				return true;
			}
			if ((pointed != null && pointed.HandleAnalog (amount)) || (this.focusedButton != null && this.focusedButton.HandleAnalog (amount)))
			{
				return true;
			}
			if (this.scrollSize.Y > this.Size.H)
			{
				this.yl.Y = MathHelper.Clamp (this.yl.Y + amount, this.band + this.Size.H - this.scrollSize.Y, this.band);
				this.RefreshButtons ();
				return true;
			}
			return false;
		}

		//	Keys: Tab / arrows move the focus between buttons, Enter activates, Escape goes back.
		public bool HandleKey (
			KeyCode key)
		{
			//	A focused scroll-bar list takes keys only while held: the keys hold it (a chooser's list, released by the click that opened it).
			if (this.focusedButton != null && this.focusedButton.Kind == Button.ButtonKind.Slash && this.focusedButton.IsHeld () == false)
			{
				this.focusedButton.Focus ();
			}
			if (this.focusedButton != null && this.focusedButton.HandleKey (key))
			{
				return true;
			}
			switch (key)
			{
				case KeyCode.Tab:
				case KeyCode.Down:
				case KeyCode.Right:
					return this.MoveFocus (1);
				case KeyCode.Up:
				case KeyCode.Left:
					return this.MoveFocus (-1);
				case KeyCode.Enter:
				case KeyCode.Space:
					//	A text field takes Space as a typed character, not as a press (which sets its caret at the pointer).
					return (key == KeyCode.Space && this.focusedButton?.Kind == Button.ButtonKind.Comma) || this.PressFocused (true);
				case KeyCode.Escape:
					return this.HandleBack (false);
			}
			return false;
		}
		public bool HandleKeyUp (
			KeyCode key)
		{
			if (this.focusedButton != null && this.focusedButton.HandleKeyUp (key))
			{
				return true;
			}
			if (key == KeyCode.Enter || key == KeyCode.Space)
			{
				return (key == KeyCode.Space && this.focusedButton?.Kind == Button.ButtonKind.Comma) || this.PressFocused (false);
			}
			if (key == KeyCode.Escape)
			{
				return this.HandleBack (true);
			}
			return false;
		}
		public bool HandleChar (
			char character)
		{
			return this.focusedButton != null && this.focusedButton.HandleChar (character);
		}
		//	Keyboard navigation starts again from the first button.
		public void ResetNavigationPosition ()
		{
			this.SetFocusedButton (null);
			this.MoveFocus (1);
		}
		//	Scrolls so the focused button is in view.
		public void ShowMenuNode ()
		{
			if (this.focusedButton == null || this.scrollSize.Y <= this.Size.H)
			{
				return;
			}
			float top = this.focusedButton.Bounds2.Y + this.yl.Y - this.band;
			float bottom = top + this.focusedButton.Bounds2.H;
			if (top < 0f)
			{
				this.ScrollTo (this.yl.X, this.yl.Y - top);
			}
			else if (bottom > this.Size.H)
			{
				this.ScrollTo (this.yl.X, this.yl.Y - (bottom - this.Size.H));
			}
		}
		//	Input is ignored for some seconds (a dialog just opened).
		float inputDelay;
		public void SetInputDelay (
			float seconds)
		{
			this.inputDelay = seconds;
		}
		//	The focused button (else the window's default button) pressed (down) or released (up) as by the pointer.
		bool PressFocused (
			bool isDown)
		{
			Button button = this.focusedButton ?? this.AllButtons ().Find (candidate => candidate.IsDefault () && candidate.IsVisible () && candidate.CanInteract ());
			if (button == null)
			{
				return false;
			}
			if (isDown == true)
			{
				button.Press ();
			}
			button.ProcessAction (0, isDown, 0, false);
			if (isDown == false)
			{
				this.EndPress (button);
			}
			return true;
		}
		//	A clicked text field (Comma) stays held: it takes the keys until the focus moves on.
		void EndPress (
			Button button)
		{
			if (button.Kind != Button.ButtonKind.Comma)
			{
				button.Release ();
			}
		}
		public bool MoveFocus (
			int step)
		{
			List <Button> candidates = this.AllButtons ().FindAll (button => button.IsVisible () && (button.CanFocus () || button.CanInteract ()));
			if (candidates.Count == 0)
			{
				return false;
			}
			int index = this.focusedButton == null ? (step > 0 ? -1 : 0) : candidates.IndexOf (this.focusedButton);
			index = ((index + step) % candidates.Count + candidates.Count) % candidates.Count;
			this.SetFocusedButton (candidates [index]);
			return true;
		}
		public void HandleInput (
			WindowManager.GamepadInput input)
		{
			this.HandleEvent (input);
		}
		public bool HandleEvent (
			WindowManager.GamepadInput input)
		{
			if (this.focusedButton != null && this.focusedButton.HandleEvent (input))
			{
				return true;
			}
			switch (input.Button)
			{
				case WindowManager.GamepadButton.Down:
				case WindowManager.GamepadButton.Right:
					return input.IsDown == false || this.MoveFocus (1);
				case WindowManager.GamepadButton.Up:
				case WindowManager.GamepadButton.Left:
					return input.IsDown == false || this.MoveFocus (-1);
				case WindowManager.GamepadButton.Confirm:
					return this.PressFocused (input.IsDown);
				case WindowManager.GamepadButton.Cancel:
					return this.HandleBack (input.IsDown == false);
			}
			return false;
		}

		//	Back: the close handler, else the back button's command, else the owner's Escape.
		public bool HandleBack (
			bool release)
		{
			if (release == false)
			{
				return this.closeHandler != null || this.backButton != null || this.owner != null;
			}
			if (this.closeHandler != null)
			{
				this.closeHandler (this);
				return true;
			}
			Button back = this.backButton ?? this.AllButtons ().Find (button => button.IsMarkedBack () && button.IsVisible ());
			if (back != null)
			{
				return this.owner != null ? this.owner.A (back, back.CreateRequest ()) : back.Activate (back.CreateRequest ());
			}
			if (this.owner != null)
			{
				this.owner.OnEvent (InputEvent.Escape);
				return true;
			}
			return false;
		}
	}
}
