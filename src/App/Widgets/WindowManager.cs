using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Engine;
using Utilities;
using App.Core;

namespace App.Widgets
{
	//	The UI host: workspaces of windows, screens, dialogs, input dispatch and drawing
	//	----
	public class WindowManager
	{
		public enum DialogResult
		{
			None = 0,
			BSO = 1,
			BSP = 2,
			OK = BSO,
			OK_ = BSO,
			Ok = BSO,
			Yes = BSO,
			Accept = BSO,
			Button1 = BSO,
			ConfirmAlert_Yes = BSO,
			No = BSP,
			Alternative = BSP,
			Button2 = BSP,
			ConfirmAlert_Yes2 = BSP
		}

		//	Pad buttons; names of one physical button share its value.
		public enum GamepadButton
		{
			None,
			DPadUp, DPadDown, DPadLeft, DPadRight,
			A, B, X, Y, Back,
			LeftShoulder, RightShoulder, TriggerLeft,
			StickUp, StickDown, StickLeft, StickRight,
			RightThumbUp, RightThumbDown,
			BRR, BRr,
			Up = DPadUp, Down = DPadDown, Left = DPadLeft, Right = DPadRight,
			Confirm = A, ButtonA = A, Cancel = B, ButtonB = B, Alternate = X, ButtonX = X,
			ShoulderLeft = LeftShoulder,
			LeftStickUp = StickUp, LeftStickDown = StickDown, LeftStickLeft = StickLeft, LeftStickRight = StickRight,
			LeftThumbUp = StickUp, LeftThumbDown = StickDown, LeftThumbLeft = StickLeft, LeftThumbRight = StickRight
		}

		public enum ControlEvent
		{
			Changed, ValueChanged, SelectionChanged, Scrolled, HighlightMoved, Selected
		}

		//	What a button reports to the host: a control event or a press notice.
		public struct ChangeNotice
		{
			public static readonly ChangeNotice Repeat = new ChangeNotice (-1);
			readonly int value;

			ChangeNotice (
				int value)
			{
				this.value = value;
			}
			public static implicit operator ChangeNotice (ControlEvent e) { return new ChangeNotice ((int) e); }
			public static implicit operator ChangeNotice (ButtonNotice e) { return new ChangeNotice (100 + (int) e); }
			public static bool operator == (ChangeNotice x, ChangeNotice y) { return x.value == y.value; }
			public static bool operator != (ChangeNotice x, ChangeNotice y) { return x.value != y.value; }
			public override bool Equals (object o) { return o is ChangeNotice other && other.value == this.value; }
			public override int GetHashCode () { return this.value; }
		}

		public enum ButtonNotice
		{
			BRm, BRn, BRN
		}

		public delegate void DialogCallback (DialogResult result);
		public delegate string DialogSelectHandler (int index, Button button);
		public delegate LocalizedText ControlCallbackTarget (int index, Button button);
		public delegate bool DialogCancelHandler (string text);
		public delegate void ActivateHandler ();
		public delegate void DialogAuxHandler (int index);
		public delegate void DialogAuxHandler2 (int index);
		public delegate void FocusHandler (Button previous, Button next, bool changed);

		public class GamepadInput
		{
			public GamepadButton Button;
			public bool IsDown;
			public bool IsRepeat;
			public GamepadButton ButtonId { get { return this.Button; } }
			public GamepadButton BRY { get { return this.Button; } }
			public bool IsPressed { get { return this.IsDown; } }
			public bool BRy { get { return this.IsDown; } }
		}

		public class TextureState
		{
			public string BTZ;
			public bool BTx;
			public Texture.RenderPass BTY;
			public byte BTy;
			public float BTz, BtA, Bta, BtB;
			public float BtC = 1f, Btc = 1f, BtD = 1f, Btd = 1f;
			public Texture BtE;
		}

		public class TextureStates
		{
			public TextureState [] Bte;

			public TextureStates ()
			{
				this.Bte = new TextureState [Enum.GetValues (typeof (App.Widgets.Renderer.State)).Length];
				for (int index = 0; index < this.Bte.Length; index++)
				{
					this.Bte [index] = new TextureState ();
				}
			}
		}

		//	Skin sizes for one layout (SkinLoader fills one per layout in SkinOptions.BTX).
		public class DialogListItem
		{
			public float BSZ = 60f, BSw = 30f, BSz = 20f;
			public Vector2 BSx = new Vector2 (50f, 20f);
			public Vector2 BsD;
			public float BTC = 25f, BTc = 30f, BTD = 3f, BTd = 5f;
			public float BsA = 3f, Bsa = 3f, BsE = 0.01f, BsG = 12f, BsH = 14f, BsI = 12.3f, BsJ = 13.7f, BsK = 3f;
			public float BsL = 3f, Bsl = 3f, BsM = 12f, Bsm = 15.6f, BsN = 3f, Bsn = 12f, BsO = 12f, Bso = 1f, BsP = 3f, Bsp = 5.5f;
			public float Bsd = 4.5f, Bse = 7.1f, Bsf = 12f, Bsg = 3f, Bsh = 27.1f, Bsi = 24.8f, Bsj = 17f, Bsk = 3f, BsY = 3f;
			public float ChartLineWidth = 2f;
			public float Bsx { get { return this.BsM; } }
			public float ScrollArrowWidth { get { return this.BsM; } }
			public float ScrollArrowPadding { get { return this.BsK; } }
			public float ArrowWidth { get { return this.BsM; } }
			public float ArrowMargin { get { return this.BsK; } }
			public float ArrowHeight { get { return this.BsH; } }
			public float Padding { get { return this.Bsd; } }
			public float VerticalAlign { get { return this.Bsd; } }
			public float ScrollBarWidth { get { return this.Bsf; } }
			public float ScrollBarHeight { get { return this.Bsh; } }
			public float ScrollBarMargin { get { return this.Bsg; } }
			public float ScrollThumbWidth { get { return this.Bsf; } }
			public float MinThumbHeight { get { return this.Bsj; } }
			public float ScrollHeight { get { return this.Bsi; } }
			public float ScrollPadding { get { return this.Bsk; } }
			public float DefaultButtonHeight { get { return this.BSz; } }
			public float StandardHeight { get { return this.BSz; } }
			public float ButtonHeight { get { return this.BSz; } }
			public float ItemHeight { get { return this.BSz; } }
			public float Height { get { return this.BSz; } }
			public float Width { get { return this.BSZ; } }
			public float MarkHeight { get { return this.BsG; } }
			public float DropPadding { get { return this.Bsg; } }
			public Vector2 TextScale = Vector2.One;
			public float RingGap { get { return this.BsN; } }
			public float RingInset { get { return this.BsP; } }
			public float CheckBoxGap { get { return this.Bsn; } }
			public float CheckBoxMargin { get { return this.Bso; } }
			public float CheckBoxWidth { get { return this.BsI; } }
			public float CheckBoxHeight { get { return this.BsJ; } }
			public float ChoicePadding { get { return this.Bsp; } }
			public float ChartAxisPadding { get { return this.BsO; } }
			public float ChartBottomLabelHeight { get { return this.BSz; } }
			public float ChartLabelGap { get { return this.Bse; } }
			public float ChartLabelWidth { get { return this.BSZ; } }
			public float ChartSideLabelWidth { get { return this.BSZ; } }
		}

		//	Skin settings: the size table per layout and flags.
		public class SkinSettings
		{
			public DialogListItem [] BTX = new DialogListItem [] { new DialogListItem (), new DialogListItem (), new DialogListItem (), new DialogListItem (), new DialogListItem () };
			public int BTG;
			public bool BTk;
			public bool BTg;
			public int BTL;
		}

		public class ThemeSettings
		{
			public App.Menus.ChartView.ChartKind ChartKind;
			public bool ChartShowLines = true;
			public App.Menus.ChartView.LabelPlacement ChartPlacement = App.Menus.ChartView.LabelPlacement.Center;
			public bool ChartShowTicks = true;
			public ColourRGB ChartOuterColour = new ColourRGB (0.2f, 0.2f, 0.2f);
			public ColourRGB ChartMainColour = new ColourRGB (0.9f, 0.9f, 0.9f);
			public ColourRGB ChartAccentColour = new ColourRGB (0.95f, 0.56f, 0f);
			public ColourRGB ChartLineColour = new ColourRGB (0f, 0.36f, 0.65f);
			public ColourRGBA ArcForeColour = new ColourRGBA (0f, 0.64f, 0.08f, 1f);
			public ColourRGBA ArcBackColour = new ColourRGBA (0f, 0f, 0f, 0.3f);
			public ColourRGBA ArcBorderColour = new ColourRGBA (0f, 0f, 0f, 0.8f);
			public bool ShowArcBorder = true;
			public bool ShowArcFore = true;
			public bool ShowArcBack = true;
			public int ArcTraceLevel = -1;
		}

		public class InputModeSettings
		{
			//	0 pointer with hover, 1 keys, 2 touch (no hover)
			public int Mode;
		}

		//	The pointer on the display: its scale and moving it (layout units).
		public class PointerDevice
		{
			readonly WindowManager owner;

			public PointerDevice (
				WindowManager owner)
			{
				this.owner = owner;
			}
			public float So
			{
				get { return this.owner.Metrics != null ? this.owner.Metrics.So : 1f; }
			}
			public void A (
				int x,
				int y)
			{
				Vector2 point = new Vector2 (x, y);
				this.owner.Metrics?.MovePointer (in point);
				this.owner.MovePointer (x, y);
			}
		}

		//	Stack of translations applied while drawing meshes.
		public class TransformStack
		{
			readonly Stack <Matrix> stack = new Stack <Matrix> ();
			public Matrix Current = Matrix.Identity;

			public void Push ()
			{
				this.stack.Push (this.Current);
			}
			public void Pop ()
			{
				this.Current = this.stack.Count > 0 ? this.stack.Pop () : Matrix.Identity;
			}
			public void Translate (
				float x,
				float y,
				float z)
			{
				this.Current = Matrix.CreateTranslation (x, y, z) * this.Current;
			}
		}

		//	The view of the screen in screen units.
		public class CameraView
		{
			readonly WindowManager owner;

			public CameraView (
				WindowManager owner)
			{
				this.owner = owner;
			}
			public Dimension GetViewport ()
			{
				Size size = this.owner.GetDesignSize ();
				return new Dimension (0f, 0f, size.W, size.H);
			}
		}

		public class InputState
		{
			public bool AutoFocus = true;
			public bool CompactMode;
			public bool IsDown;
			public bool IsOver;
		}

		public class ClockState
		{
			public double Now;
			public float Delta;
			public double TotalSeconds
			{
				get { return this.Now; }
			}
		}

		public class LayoutSettings
		{
			public float ScaleX = 1f;
			public float ScaleY = 1f;
			public int TextFitMode;
			public bool RoundHeights;
			public bool InheritParentSize = true;
			public float InheritParentSizePad;
			public Stack <Dimension> ClipStack;
		}

		//	Clip rectangle for drawing buttons (screen units), set as the device's scissor.
		public class CanvasState
		{
			readonly WindowManager owner;
			readonly Stack <Dimension> clips = new Stack <Dimension> ();
			Dimension? clip;

			public CanvasState (
				WindowManager owner)
			{
				this.owner = owner;
			}
			void Apply ()
			{
				GraphicsDevice device = this.owner.XnaDevice;
				if (device == null)
				{
					return;
				}
				//	What is batched so far draws under the scissor it was drawn with.
				this.owner.Profile?.Batch?.Flush ();
				if (this.clip.HasValue == false)
				{
					device.ScissorRectangle = device.Viewport.Bounds;
					return;
				}
				Vector2 scale = this.owner.GetScreenScale ();
				Dimension area = this.clip.Value;
				device.ScissorRectangle = new Rectangle ((int) (area.X * scale.X), (int) (area.Y * scale.Y), (int) (area.W * scale.X), (int) (area.H * scale.Y));
			}

			public bool UsesClipStack ()
			{
				return true;
			}
			public void PushClip (
				Dimension area)
			{
				this.clips.Push (area);
				this.clip = area;
				this.Apply ();
			}
			public void SetClip (
				float x,
				float y,
				float width,
				float height)
			{
				this.clip = new Dimension (x, y, width, height);
				this.Apply ();
			}
			public bool IsClipped ()
			{
				return this.clip.HasValue;
			}
			public void ResetClip ()
			{
				if (this.clips.Count > 0)
				{
					this.clips.Pop ();
				}
				this.clip = this.clips.Count > 0 ? this.clips.Peek () : (Dimension?) null;
				this.Apply ();
			}
			public Dimension? GetClip ()
			{
				return this.clip;
			}
		}

		//	Drawing of skin pieces (through the Renderer's texbuts) and the viewport of the
		//	workspaces, in screen units mapped onto the back buffer.
		public class SkinDrawer
		{
			readonly WindowManager owner;
			Viewport? viewport;

			public SkinDrawer (
				WindowManager owner)
			{
				this.owner = owner;
			}
			public Viewport ToScreenViewport (
				int x,
				int y,
				int width,
				int height)
			{
				Vector2 scale = this.owner.GetScreenScale ();
				return new Viewport ((int) (x * scale.X), (int) (y * scale.Y), (int) (width * scale.X), (int) (height * scale.Y));
			}
			public bool IsViewportDefault ()
			{
				return this.viewport.HasValue == false;
			}
			public Viewport GetViewport ()
			{
				if (this.viewport.HasValue)
				{
					return this.viewport.Value;
				}
				GraphicsDevice device = this.owner.XnaDevice;
				return device != null ? device.Viewport : new Viewport (0, 0, 640, 480);
			}
			public void SetViewport (
				in Viewport viewport)
			{
				this.viewport = viewport;
				if (this.owner.XnaDevice != null)
				{
					this.owner.XnaDevice.Viewport = viewport;
				}
			}
			public void ResetViewport ()
			{
				this.viewport = null;
				GraphicsDevice device = this.owner.XnaDevice;
				if (device != null)
				{
					device.Viewport = new Viewport (0, 0, device.PresentationParameters.BackBufferWidth, device.PresentationParameters.BackBufferHeight);
				}
			}
			public int GetTextureIndex (
				string name)
			{
				return this.owner.Textures.GetButtonIndex (name);
			}
			public int GetTextureIndex (
				App.Widgets.Renderer.StandardTexture texture)
			{
				return this.owner.Textures.GetStdTextureIndex (texture);
			}
			public int IndexOf (string name) { return this.GetTextureIndex (name); }
			public int GetStandardTexture (App.Widgets.Renderer.StandardTexture texture) { return this.GetTextureIndex (texture); }
			public int GetElementIndex (App.Widgets.Renderer.StandardTexture texture) { return this.GetTextureIndex (texture); }
			public bool DrawTexture (
				int index,
				App.Widgets.Renderer.State state,
				float x,
				float y,
				float width,
				float height)
			{
				return this.owner.Textures.DrawButtonRect (index, state, x, y, width, height, null);
			}
			public bool DrawTexture (
				int index,
				App.Widgets.Renderer.State state,
				Dimension area,
				ColourRGBA? colour)
			{
				return this.owner.Textures.DrawButton (index, state, area, colour);
			}
			public bool DrawTexture (
				int index,
				App.Widgets.Renderer.State state,
				Dimension area,
				TexCoords coords,
				ColourRGBA? colour)
			{
				return this.owner.Textures.DrawButtonWithCoords (index, state, area, coords, colour);
			}
			public bool DrawElement (int index, App.Widgets.Renderer.State state, Dimension area, ColourRGBA? colour) { return this.DrawTexture (index, state, area, colour); }
			public bool DrawElement (
				int index,
				App.Widgets.Renderer.State state,
				float x,
				float y,
				float width,
				float height,
				ColourRGBA? colour)
			{
				return this.owner.Textures.DrawButtonRect (index, state, x, y, width, height, colour);
			}
		}

		//	Shade drawn over the screen behind dominant windows and popups.
		public class ShadeState
		{
			readonly WindowManager owner;

			public ShadeState (
				WindowManager owner)
			{
				this.owner = owner;
			}
			public void Draw (
				float amount)
			{
				this.owner.DrawShade (amount);
			}
			public void a (
				float amount)
			{
				this.Draw (amount);
			}
		}

		//	An open dialog: its collection, window, results of its buttons and callback.
		class DialogControl : Control
		{
			public readonly Dictionary <Button, DialogResult> Results = new Dictionary <Button, DialogResult> ();
			public DialogCallback Callback;
			public DialogResult EscapeResult;
			public StringHolder Holder;
			public Button Edit;
			public DialogCancelHandler Validator;
			public IntHolder Selected;
			public DialogAuxHandler OnSelect;
			public DialogAuxHandler2 OnHighlight;
			public bool CloseOnSelect = true;
			public bool Modal = true;
			public List <Button> Items = new List <Button> ();
			public WindowWorkspace Workspace;
			public Window Window;

			public DialogControl (
				WindowManager manager) : base (manager)
			{
			}
			public override bool OnHostReady (WindowManager e) { return true; }
			public override void OnLoad () { }
			public override void OnData (object e) { }
			public override void OnRedraw () { }
			public override void OnEvent (InputEvent e)
			{
				if (e == InputEvent.Escape)
				{
					this.window.CloseDialog (this, this.EscapeResult);
				}
			}
			public override bool OnCommand (
				Button e,
				Button.ButtonSnapshot f)
			{
				if (this.Items.Contains (e))
				{
					int item = e.GetSelectedIndex ();
					if (this.Selected != null)
					{
						this.Selected.SetValue (item);
					}
					if (this.OnSelect != null)
					{
						this.OnSelect (item);
					}
					if (this.CloseOnSelect)
					{
						this.window.CloseDialog (this, DialogResult.BSO);
					}
					return true;
				}
				DialogResult result;
				if (this.Results.TryGetValue (e, out result) == false)
				{
					return false;
				}
				if (result == DialogResult.BSO && this.Edit != null)
				{
					string text = this.Edit.GetText ();
					if (this.Validator != null && this.Validator (text) == false)
					{
						return true;
					}
					if (this.Holder != null)
					{
						this.Holder.Value = text;
					}
				}
				this.window.CloseDialog (this, result);
				return true;
			}
		}



		//	Names the skin gives the standard pieces: "Std" + texture, "StdOverlay" + overlay.
		public static string GetOverlayName (
			int index)
		{
			return "StdOverlay" + ((App.Widgets.Renderer.StdOverlay) index).ToString ();
		}
		public static App.Widgets.Renderer.StandardTexture? ParseStandardTexture (
			string name,
			bool report)
		{
			App.Widgets.Renderer.StandardTexture texture;
			if (name != null && name.StartsWith ("Std") && name.StartsWith ("StdOverlay") == false &&
				Enum.TryParse (name.Substring (3), out texture))
			{
				return texture;
			}
			if (report == true)
			{
				Log2.LogStep ("Not a standard texture: " + name);
			}
			return null;
		}

		//	Defaults for the buttons of dialogs: textures, fonts, colours, scales, alignment.
		public class ButtonDefaults
		{
			public string Texture = "MWIN_TEXBUT_DEFAULT", ListTexture = "MWIN_TEXBUT_DEFAULT", Font = "Main", TitleTexture = "MWIN_TEXBUT_DEFAULT", TitleFont = "Main";
			public ColourRGBA Colour, TitleColour;
			public Vector2 Scale = Vector2.One, TitleScale = Vector2.One;
			public TextRenderer.HorizontalAlign Align = TextRenderer.HorizontalAlign.Centre;
		}
		public ButtonDefaults Defaults = new ButtonDefaults ();
		public void SetButtonDefaults (
			string texture,
			string listTexture,
			string font,
			string titleTexture,
			string titleFont,
			ColourRGBA colour,
			Vector2 scale,
			ColourRGBA titleColour,
			Vector2 titleScale,
			TextRenderer.HorizontalAlign align)
		{
			this.Defaults = new ButtonDefaults
			{
				Texture = texture, ListTexture = listTexture, Font = font, TitleTexture = titleTexture, TitleFont = titleFont,
				Colour = colour, Scale = scale, TitleColour = titleColour, TitleScale = titleScale, Align = align
			};
		}

		//	The last window manager made (the program's), for Dialogs.
		public static WindowManager Active;

		//	Elements
		public DisplayProfile Wi;
		public Renderer Wu;
		public FontRegistry WV;
		public SkinSettings SkinOptions = new SkinSettings ();
		public InputState Input = new InputState ();
		public ClockState Clock = new ClockState ();
		public LayoutSettings Layout = new LayoutSettings ();
		public CanvasState Canvas;
		public SkinDrawer Renderer;
		public ShadeState Shade;
		public ShadeState WK;
		public Utilities.Metrics Metrics;
		public PointerDevice WJ;
		public ThemeSettings Theme = new ThemeSettings ();
		public InputModeSettings InputSettings = new InputModeSettings ();
		public TransformStack Transform = new TransformStack ();
		public CameraView Camera;
		public Vector2 PointerPosition;
		public WindowWorkspace Xv;
		public WindowWorkspace xB;
		public int HighlightIndex = -1;
		public Dimension HighlightRect;
		public bool wc = true;
		public bool wD;
		public bool Ws;
		//	End elements

		//	State
		PopupCollectionManager desktop;
		ScreenHost screenHost;
		readonly List <DialogControl> dialogs = new List <DialogControl> ();
		int pressDialogs;
		ScreenId pressScreen;
		bool pressOnList;
		string [] dialogButtonTexts;
		bool isSetup;
		bool isOpen;
		bool isTerminating;
		bool graphicsCreated;
		bool isDrawing;
		bool inputEnabled = true;
		bool redrawRequested;
		Button captureTarget;
		FocusHandler focusHandler;
		int dialogCount;
		//	End state



		public WindowManager (
			DisplayProfile profile)
		{
			this.Wi = profile;
			this.Renderer = new SkinDrawer (this);
			this.Canvas = new CanvasState (this);
			this.Camera = new CameraView (this);
			this.WJ = new PointerDevice (this);
			this.Shade = new ShadeState (this);
			this.WK = this.Shade;
			this.desktop = new PopupCollectionManager (this);
			if (profile != null)
			{
				this.Wu = new Renderer (profile, this);
				this.WV = new FontRegistry (profile, this);
				this.Metrics = profile.ScreenMetrics;
			}
			this.isSetup = true;
			Active = this;
		}

		//	Profile under its callers' names
		public DisplayProfile Profile { get { return this.Wi; } }
		public DisplayProfile Device { get { return this.Wi; } }
		public DisplayProfile Display { get { return this.Wi; } }
		public DisplayProfile player { get { return this.Wi; } }
		public DisplayProfile B () { return this.Wi; }
		public DisplayProfile GraphicsDevice { get { return this.Wi; } }
		public GraphicsDevice XnaDevice { get { return this.Profile != null ? this.Profile.GraphicsDevice : null; } }
		public BlendModes Batch { get { return this.Profile.Batch; } }
		public SkinDrawer Skin { get { return this.Renderer; } }
		public SkinDrawer Drawer { get { return this.Renderer; } }
		public ThemeSettings GetTheme () { return this.Theme; }
		public FontRegistry Fonts { get { return this.WV; } }
		public FontRegistry GetFonts () { return this.WV; }
		public Renderer Textures { get { return this.Wu; } }
		public Renderer GetRenderer () { return this.Wu; }
		public Renderer O () { return this.Wu; }
		public SkinDrawer GetTextureLibrary () { return this.Renderer; }
		public Vector2 Mouse { get { return this.PointerPosition; } }
		public Vector2 MousePosition { get { return this.PointerPosition; } }
		public Vector2 Ww { get { return this.PointerPosition; } }
		public Vector2 Pointer { get { return this.PointerPosition; } }
		public Vector2 WW { get { return this.PointerPosition; } }

		public bool IsSetup () { return this.isSetup; }
		public bool IsTerminating () { return this.isTerminating; }
		public bool IsRunning () { return this.isSetup && this.isTerminating == false; }
		//	Open: windows are shown and take input (a / C open or close, P closes).
		public bool p () { return this.isSetup && this.isTerminating == false && this.isOpen; }
		public bool IsGraphicsCreated () { return this.graphicsCreated; }
		public bool IsDrawing () { return this.isDrawing; }
		//	Nothing in src turns demo mode on (WindowWorkspace only asks).
		public bool IsDemoMode () { return false; }
		public bool IsBusy () { return this.dialogs.Count > 0 && this.dialogs [this.dialogs.Count - 1].Window.IsBusy (); }
		public bool IsInputEnabled () { return this.inputEnabled; }
		public void NotifyInput () { this.redrawRequested = true; }
		public void Invalidate () { this.redrawRequested = true; }
		public void ab () { this.redrawRequested = true; }
		public void S () { this.redrawRequested = true; }
		public void aF () { this.CloseAllDialogs (); }
		public void Notify (
			ChangeNotice notice)
		{
			this.redrawRequested = true;
			if (notice == ControlEvent.HighlightMoved && this.dialogs.Count > 0)
			{
				this.dialogs [this.dialogs.Count - 1].OnHighlight?.Invoke (this.HighlightIndex);
			}
		}
		public void Terminate () { this.isTerminating = true; }

		//	Graphics: created once the device exists; workspaces load their windows' graphics.
		//	Loads the skin textures, fonts and the windows' graphics once the device exists.
		public bool k ()
		{
			bool loaded = true;
			if (this.Textures != null && this.Textures.LoadTextures () == false)
			{
				loaded = false;
			}
			if (this.Fonts != null && this.Fonts.LoadFonts () == false)
			{
				loaded = false;
			}
			this.graphicsCreated = true;
			if (this.desktop.AllStopped () == false)
			{
				loaded = false;
			}
			return loaded;
		}
		public bool CreateGraphics () { return this.k (); }
		public void Unload ()
		{
			this.desktop.ResetAll ();
			this.Textures?.UnloadTextures ();
			this.graphicsCreated = false;
		}
		public void ReleaseGraphics () { this.Unload (); }



		//	Layout and screen size
		public DisplayProfile.Layout b ()
		{
			if (this.Profile == null)
			{
				return DisplayProfile.Layout.Desktop;
			}
			return this.Profile.GetLayout (DisplayProfile.Layout.Unset);
		}
		public DisplayProfile.Layout GetLayout () { return this.b (); }
		public DisplayProfile.Layout DLayout () { return this.b (); }
		public DialogListItem M ()
		{
			int index = (int) this.b ();
			if (index < 0 || index >= this.SkinOptions.BTX.Length)
			{
				index = 0;
			}
			return this.SkinOptions.BTX [index];
		}
		public DialogListItem GetMetrics () { return this.M (); }
		public DialogListItem GetStyle () { return this.M (); }
		public DialogListItem GetListItemStyle () { return this.M (); }
		public DialogListItem GetListItemMetrics () { return this.M (); }
		public DialogListItem GetMessagePanelSize () { return this.M (); }
		public float GetUnitWidth () { return this.Profile != null ? this.Profile.k ().X : 1f; }
		public float GetOffset () { return this.M ().BsA; }
		public Size GetDesignSize ()
		{
			return this.Profile != null ? this.Profile.ScreenMetrics.a () : new Size (640f, 480f);
		}
		public Vector2 GetScreenScale ()
		{
			Size design = this.GetDesignSize ();
			if (this.XnaDevice == null || design.W <= 0f || design.H <= 0f)
			{
				return Vector2.One;
			}
			return new Vector2 (this.XnaDevice.PresentationParameters.BackBufferWidth / design.W, this.XnaDevice.PresentationParameters.BackBufferHeight / design.H);
		}



		//	Desktop of workspaces
		public PopupCollectionManager N () { return this.desktop; }
		public PopupCollectionManager GetDefaultDesktop () { return this.desktop; }
		public PopupCollectionManager GetDesktop () { return this.desktop; }
		public PopupCollectionManager GetPopupManager () { return this.desktop; }
		public PopupCollectionManager GetPopupCollections () { return this.desktop; }
		public PopupCollectionManager GetStdDesktop () { return this.desktop; }
		public PopupCollectionManager GetWorkspaces () { return this.desktop; }

		public Window FindWindow (
			string collection,
			string window,
			bool report)
		{
			WindowWorkspace workspace = this.desktop.FindCollection (collection, report);
			return workspace != null ? workspace.FindWindow (window, report) : null;
		}
		public Button FindButton (
			string collection,
			string window,
			string button,
			bool report)
		{
			WindowWorkspace workspace = this.desktop.FindCollection (collection, report);
			return workspace != null ? workspace.FindElement (window, button, report) : null;
		}
		public Button A (string collection, string window, string button, bool report) { return this.FindButton (collection, window, button, report); }
		//	A button by window id in whichever workspace holds that window.
		public Button A (
			string window,
			string button,
			bool report)
		{
			foreach (WindowWorkspace workspace in this.desktop.collections)
			{
				if (workspace.FindWindow (window, false) != null)
				{
					return workspace.FindElement (window, button, report);
				}
			}
			if (report == true)
			{
				Log2.LogStep ("Window " + window + " not found");
			}
			return null;
		}

		//	Whether the pointer lies in an area (screen units).
		public bool a (
			Dimension area,
			Dimension? margin)
		{
			float grow = margin.HasValue ? margin.Value.X : 0f;
			return this.PointerPosition.X >= area.X - grow && this.PointerPosition.X < area.X + area.W + grow &&
				this.PointerPosition.Y >= area.Y - grow && this.PointerPosition.Y < area.Y + area.H + grow;
		}
		public bool ContainsPointer (in Dimension area, Dimension? margin) { return this.a (area, margin); }
		public bool A (Dimension area, Dimension? margin) { return this.a (area, margin); }



		//	Screens
		public void A (
			ScreenHost host)
		{
			this.screenHost = host;
		}
		public ScreenHost GetScreens () { return this.screenHost; }
		public ScreenHost I () { return this.screenHost; }
		public ScreenHost GetScreenHost () { return this.screenHost; }
		public ScreenId J () { return this.screenHost != null ? this.screenHost.GetCurrentScreen () : ScreenId.None; }
		public ScreenId GetActiveScreen () { return this.J (); }
		public ScreenId GetCurrentScreen () { return this.J (); }
		public ScreenId GetCurrentId () { return this.J (); }
		public ScreenId j () { return this.J (); }
		public ScreenId GetCurrentAction () { return this.J (); }
		public bool IsTopmost () { return this.IsActive () && this.aN () == false; }
		public bool IsActive () { return this.screenHost != null && this.screenHost.IsActive (); }
		public bool HasActiveScreen () { return this.IsActive (); }
		public bool HasOpenScreen () { return this.IsActive (); }
		public bool IsOpen () { return this.screenHost != null && this.screenHost.IsOpen (); }
		public bool IsShowing (
			ScreenId id)
		{
			return this.IsActive () && this.J () == id;
		}
		public void A (
			ScreenId id,
			object data)
		{
			if (this.screenHost == null)
			{
				Log2.LogNoteR ();
				return;
			}
			this.screenHost.SwitchTo (id, data);
		}
		public void ShowScreen (ScreenId id, object data) { this.A (id, data); }
		public void Open (ScreenId id, object data) { this.A (id, data); }
		//	Back to the previous screen.
		public bool A ()
		{
			if (this.screenHost == null)
			{
				return false;
			}
			return this.screenHost.Back ();
		}
		public void GoBack () { this.A (); }
		public void CloseWindow () { this.A (); }
		public void Show (bool animated) { this.screenHost?.Show (animated); }
		public void Hide (bool animated) { this.screenHost?.Hide (animated); }
		public void GoHome ()
		{
			this.CloseAllDialogs ();
			this.screenHost?.Back ();
		}



		//	Frame: time, per-frame update of workspaces, drawing (windows, overlays, dialogs)
		public bool Update ()
		{
			float delta = this.Profile != null ? this.Profile.FrameTime : 0f;
			this.Clock.Delta = delta;
			this.Clock.Now += delta;
			this.desktop.Update ();
			this.PollGamepad ();
			//	A control the pointer holds (a dragged slider or scroll bar, an open list) follows it.
			Button held = this.desktop.GetActiveController ();
			if (held != null && held.IsActionHeld ())
			{
				held.UpdateChoice ();
			}
			bool handled = this.desktop.ProcessCollections ();
			//	A dialog that faded itself out (timed notice) is closed; an inactive notice fades here.
			foreach (DialogControl dialog in this.dialogs.ToArray ())
			{
				if (dialog.Workspace.IsActive () == false)
				{
					dialog.Window.Update ();
				}
				if (dialog.Window.IsVisible () == false)
				{
					this.CloseDialog (dialog, DialogResult.None);
				}
			}
			this.screenHost?.HandleEvent (InputEvent.Tick);
			return handled;
		}
		//	Per frame: update, then the screens' draw event and the workspaces' windows.
		public void ac ()
		{
			this.Update ();
			this.isDrawing = true;
			try
			{
				this.screenHost?.HandleEvent (InputEvent.Draw);
				if (this.p ())
				{
					this.desktop.LayoutCollections ();
				}
			}
			finally
			{
				this.isDrawing = false;
				this.redrawRequested = false;
			}
		}
		//	The focused windows' overlays (open lists), the list row highlight, then the screens' post-draw event.
		public void aD ()
		{
			this.isDrawing = true;
			try
			{
				if (this.p ())
				{
					this.desktop.CloseInactive ();
				}
				//	The pad's browsing row of the captured list (a list held by a press alone shows none).
				if (this.IsCapturing () && this.captureTarget.Controller?.IsVisible () == true && this.HighlightIndex >= 0)
				{
					this.DrawFrame (this.HighlightRect, new ColourRGBA (1f, 1f, 1f, 1f), true);
				}
				this.screenHost?.HandleEvent (InputEvent.PostDraw);
			}
			finally
			{
				this.isDrawing = false;
			}
		}
		public void ad ()
		{
			this.isDrawing = true;
			this.desktop.ShowPopupCollection ();
			this.isDrawing = false;
		}
		//	The game is drawn under the menus on the full screen: L saves the windows' viewport, l
		//	puts it back.
		Viewport? savedViewport;
		public void L ()
		{
			if (this.Renderer.IsViewportDefault () == false)
			{
				this.savedViewport = this.Renderer.GetViewport ();
				this.Renderer.ResetViewport ();
			}
		}
		public void l ()
		{
			if (this.savedViewport.HasValue)
			{
				this.Renderer.SetViewport (this.savedViewport.Value);
				this.savedViewport = null;
			}
		}
		//	Relayout of every workspace's windows (after a layout change).
		public void R ()
		{
			foreach (WindowWorkspace workspace in this.desktop.collections)
			{
				workspace.ApplyOwnerLayout ();
			}
			this.desktop.Update ();
			this.redrawRequested = true;
		}
		public void Relayout () { this.R (); }
		//	Closes the windows: open dialogs are dismissed and input stops until reopened.
		public void P ()
		{
			this.CloseAllDialogs ();
			this.a (false);
		}
		public void SetDirty (bool dirty) { this.redrawRequested = dirty; }
		//	Screen area of the focused window, if any.
		public Dimension? h ()
		{
			Window window = this.desktop.GetActiveView ();
			return window != null ? window.Bounds : (Dimension?) null;
		}
		public bool NeedsRedraw ()
		{
			return this.redrawRequested;
		}
		internal void DrawShade (
			float amount)
		{
			if (this.XnaDevice == null || this.Textures == null)
			{
				return;
			}
			Size design = this.Profile.ScreenMetrics.a ();
			this.Textures.DrawStdButton (App.Widgets.Renderer.StandardTexture.Black, App.Widgets.Renderer.State.Normal, new Dimension (0f, 0f, design.W, design.H), new ColourRGBA (0f, 0f, 0f, amount));
		}
		internal void DrawFrame (
			Dimension area,
			ColourRGBA colour,
			bool focused)
		{
			if (this.Textures == null)
			{
				return;
			}
			this.Textures.DrawStdButton (App.Widgets.Renderer.StandardTexture.Outline, focused ? App.Widgets.Renderer.State.High : App.Widgets.Renderer.State.Normal, area, colour);
		}



		//	Input. The pointer moves and its main button goes to the top workspace; keys to the
		//	focused window; Escape to an open dialog first.
		public bool A (
			in InputEvents.InputEvent input)
		{
			if (this.inputEnabled == false || this.p () == false)
			{
				return false;
			}
			if (this.screenHost != null && this.screenHost.HandleInput (in input) == true)
			{
				return true;
			}
			//	Event positions are fractions of the window; the windows work in design units.
			Vector2 position = this.Profile != null ? this.Profile.A (in input.Position) : input.Position;
			switch (input.Kind)
			{
				case InputEvents.InputKind.BJt:
				case InputEvents.InputKind.BJw:
					return this.MovePointer (position.X, position.Y);
				case InputEvents.InputKind.BJU:
					this.MovePointer (position.X, position.Y);
					return input.ButtonId == 0 ? this.HandlePointerButton (input.IsDown) : input.ButtonId == 1 && this.desktop.RouteKeyInput (1, input.IsDown, 0, false);
				case InputEvents.InputKind.BJW:
					this.MovePointer (position.X, position.Y);
					return this.HandlePointerButton (true);
				case InputEvents.InputKind.BJX:
					this.MovePointer (position.X, position.Y);
					return this.HandlePointerButton (false);
				case InputEvents.InputKind.BJv:
					return this.HandleKey (input.Key, true);
				case InputEvents.InputKind.BJV:
					return this.HandleKey (input.Key, false);
				case InputEvents.InputKind.BJy:
					return this.HandleChar (input.BjC);
				case InputEvents.InputKind.MouseWheel:
					this.MovePointer (position.X, position.Y);
					this.desktop.AdvanceCollection ();
					return this.desktop.RouteAxis (input.BjA);
			}
			return false;
		}
		public void A (
			Vector2? position)
		{
			if (position.HasValue)
			{
				this.MovePointer (position.Value.X, position.Value.Y);
			}
		}
		public bool MovePointer (
			float x,
			float y)
		{
			this.PointerPosition = new Vector2 (x, y);
			this.Input.IsOver = this.desktop.HasVisibleCollection ();
			//	An open drop-down list follows the pointer with its hover row.
			Button focused = this.desktop.GetActiveController ();
			return focused != null && focused.IsListOpen () && focused.HandleMouseClick ();
		}
		public bool HandlePointerButton (
			bool isDown)
		{
			this.Input.IsDown = isDown;
			if (isDown == true)
			{
				this.desktop.AdvanceCollection ();
			}
			return this.desktop.RouteKeyInput (0, isDown, 0, false);
		}
		public bool HandleKey (
			KeyCode key,
			bool isDown)
		{
			if (this.inputEnabled == false || this.p () == false)
			{
				return false;
			}
			if (isDown == true)
			{
				this.pressDialogs = this.dialogs.Count;
				this.pressScreen = this.J ();
				this.pressOnList = this.desktop.GetActiveController ()?.IsListOpen () == true;
				this.desktop.AdvanceCollection ();
				return this.desktop.RouteInputEvent (key);
			}
			//	A release belongs to where its press went: a dialog or screen the press opened ignores it,
			//	as does the window beneath a list that took the press (Escape closes the list only).
			if (this.dialogs.Count > this.pressDialogs || this.J () != this.pressScreen || this.pressOnList)
			{
				return true;
			}
			bool handled = this.desktop.RouteTypedEvent (key);
			if (handled == false && key == KeyCode.Escape && this.screenHost != null)
			{
				this.screenHost.HandleEvent (InputEvent.Escape);
				return true;
			}
			return handled;
		}
		public bool HandleChar (
			char character)
		{
			return this.inputEnabled && this.p () && this.desktop.RouteCharInput (character);
		}
		public bool HandleGamepad (
			GamepadInput input)
		{
			return this.inputEnabled && this.p () && this.desktop.RouteCommand (input);
		}

		//	The first pad's buttons, sticks and triggers as pressed (true) or not, each frame;
		//	every change is handed to the windows.
		readonly Dictionary <GamepadButton, bool> padState = new Dictionary <GamepadButton, bool> ();
		bool padConnected;
		void PollGamepad ()
		{
			GamePadState pad;
			try
			{
				pad = GamePad.GetState (PlayerIndex.One);
			}
			catch (Exception)
			{
				return;
			}
			this.padConnected = pad.IsConnected;
			if (pad.IsConnected == false)
			{
				return;
			}
			Vector2 stick = pad.ThumbSticks.Left;
			Vector2 rightStick = pad.ThumbSticks.Right;
			var now = new Dictionary <GamepadButton, bool>
			{
				[GamepadButton.DPadUp] = pad.DPad.Up == ButtonState.Pressed,
				[GamepadButton.DPadDown] = pad.DPad.Down == ButtonState.Pressed,
				[GamepadButton.DPadLeft] = pad.DPad.Left == ButtonState.Pressed,
				[GamepadButton.DPadRight] = pad.DPad.Right == ButtonState.Pressed,
				[GamepadButton.A] = pad.Buttons.A == ButtonState.Pressed,
				[GamepadButton.B] = pad.Buttons.B == ButtonState.Pressed,
				[GamepadButton.X] = pad.Buttons.X == ButtonState.Pressed,
				[GamepadButton.Y] = pad.Buttons.Y == ButtonState.Pressed,
				[GamepadButton.Back] = pad.Buttons.Back == ButtonState.Pressed,
				[GamepadButton.LeftShoulder] = pad.Buttons.LeftShoulder == ButtonState.Pressed,
				[GamepadButton.RightShoulder] = pad.Buttons.RightShoulder == ButtonState.Pressed,
				[GamepadButton.TriggerLeft] = pad.Triggers.Left > 0.5f,
				[GamepadButton.StickUp] = stick.Y > 0.5f,
				[GamepadButton.StickDown] = stick.Y < -0.5f,
				[GamepadButton.StickLeft] = stick.X < -0.5f,
				[GamepadButton.StickRight] = stick.X > 0.5f,
				[GamepadButton.RightThumbUp] = rightStick.Y > 0.5f,
				[GamepadButton.RightThumbDown] = rightStick.Y < -0.5f
			};
			foreach (KeyValuePair <GamepadButton, bool> entry in now)
			{
				bool before;
				this.padState.TryGetValue (entry.Key, out before);
				if (before != entry.Value)
				{
					this.HandleGamepad (new GamepadInput { Button = entry.Key, IsDown = entry.Value });
				}
				this.padState [entry.Key] = entry.Value;
			}
		}
		public void A (
			bool enabled)
		{
			this.inputEnabled = enabled;
		}
		public void a (
			bool open)
		{
			this.isOpen = open;
			this.redrawRequested = true;
		}
		public void C (bool open) { this.a (open); }
		public bool HasFocus (
			bool any)
		{
			return this.desktop.GetActiveView () != null;
		}
		public Button GetFocusedControl ()
		{
			return this.desktop.GetActiveController ();
		}
		//	Whether a control holds the keyboard focus.
		public bool G ()
		{
			return this.GetFocusedControl () != null;
		}
		public int? GetPointedIndex ()
		{
			return this.HighlightIndex >= 0 ? this.HighlightIndex : (int?) null;
		}
		//	Whether a game controller (pad) is in use: its callers then let a choice close the list at once.
		public bool IsControllerActive ()
		{
			return this.padConnected;
		}
		public void SetFocusHandler (
			FocusHandler handler)
		{
			this.focusHandler = handler;
		}
		internal void NotifyFocus (
			Button previous,
			Button next)
		{
			this.focusHandler?.Invoke (previous, next, previous != next);
		}

		//	A list holding the pad (capture target) and whether the pad browses its rows (begun
		//	by Confirm).
		bool capturing;
		public bool CanCapture () { return this.captureTarget == null; }
		public bool IsCapturing () { return this.captureTarget != null && this.capturing; }
		public Button GetCaptureTarget () { return this.captureTarget; }
		public void SetCaptureTarget (Button button) { this.captureTarget = button; }
		public void BeginCapture (bool capture) { this.capturing = capture; }
		public void EndCapture (
			bool release)
		{
			if (release == true && this.captureTarget != null)
			{
				this.captureTarget.Release ();
			}
			this.captureTarget = null;
			this.capturing = false;
		}
		public void ExpandRect (
			ref Dimension area,
			int dx,
			int dy)
		{
			area = new Dimension (area.X - dx, area.Y - dy, area.W + 2 * dx, area.H + 2 * dy);
		}
		public bool ScrollIntoView (
			Dimension area,
			Dimension? margin)
		{
			Window window = this.desktop.GetActiveView ();
			if (window == null)
			{
				return false;
			}
			Dimension view = window.Area;
			float dy = 0f;
			if (area.Y < view.Y)
			{
				dy = view.Y - area.Y;
			}
			else if (area.Y + area.H > view.Y + view.H)
			{
				dy = view.Y + view.H - (area.Y + area.H);
			}
			if (dy == 0f)
			{
				return false;
			}
			window.ScrollTo (window.yl.X, window.yl.Y + dy);
			return true;
		}



		//	Text of buttons: drawn with the layer's font, aligned in the area (a zero height means y
		//	is the text's centre line), dimmed when not enabled.
		public void DrawText (
			int layer,
			TextRenderer.HorizontalAlign align,
			float padding,
			float x,
			float y,
			float width,
			float height,
			Dimension? clip,
			LocalizedText text,
			bool enabled,
			bool fit,
			bool wrap)
		{
			TextRenderer font = this.LayerFont (layer);
			if (text == null || font == null || font.HasFont () == false)
			{
				return;
			}
			float textX = align == TextRenderer.HorizontalAlign.Right ? x + width - padding : align == TextRenderer.HorizontalAlign.Centre ? x + width / 2f : x + padding;
			float textY = height > 0f ? y + height / 2f : y;
			ColourRGBA colour = font.GetColour ();
			if (enabled == false)
			{
				font.SetColourScaled (colour, 0.5f);
			}
			//	A clipped text draws under the clip's scissor; the clip around it comes back after.
			Dimension? outerClip = this.Canvas.GetClip ();
			if (clip.HasValue)
			{
				this.Canvas.PushClip (clip.Value);
			}
			//	A wrapped text breaks into lines within its room, stacked about the centre line, where
			//	the lines fit the area's height; else a fitted text wider than its room is drawn
			//	scaled down to fit.
			float room = width - padding * 2f;
			Vector2 scale = font.GetScale ();
			float lineHeight = font.GetTextHeight (true, false);
			List <string> lines = wrap && room > 0f && height > 0f ? WrapLines (line => font.MeasureTextWidth (line, true), text.GetDisplayText (), room) : null;
			if (lines != null && lines.Count > 1 && lines.Count * lineHeight <= height)
			{
				float lineY = textY - lineHeight * (lines.Count - 1) / 2f;
				foreach (string line in lines)
				{
					font.DrawTextAligned (textX, lineY, align, TextRenderer.VerticalAlign.Middle, new LocalizedText (line), true);
					lineY += lineHeight;
				}
			}
			else
			{
				float textWidth = fit && room > 0f ? font.MeasureTextWidth (text.GetDisplayText (), true) : 0f;
				if (textWidth > room && room > 0f)
				{
					font.SetScaleVector (scale * (room / textWidth));
				}
				font.DrawTextAligned (textX, textY, align, TextRenderer.VerticalAlign.Middle, text, true);
			}
			font.SetScaleVector (in scale);
			font.SetColourValue (in colour);
			if (clip.HasValue)
			{
				this.Canvas.ResetClip ();
				if (outerClip.HasValue)
				{
					this.Canvas.SetClip (outerClip.Value.X, outerClip.Value.Y, outerClip.Value.W, outerClip.Value.H);
				}
			}
		}
		//	Lines of a text within a width: at its line breaks, and between words where the next
		//	word would pass the width (a word longer than the width keeps a line of its own).
		internal static List <string> WrapLines (
			Func <string, float> measure,
			string text,
			float width)
		{
			List <string> lines = new List <string> ();
			foreach (string paragraph in (text ?? "").Replace ("\r", "").Split ('\n'))
			{
				string line = null;
				foreach (string word in paragraph.Split (' '))
				{
					string joined = line == null ? word : line + " " + word;
					if (line != null && measure (joined) > width)
					{
						lines.Add (line);
						line = word;
					}
					else
					{
						line = joined;
					}
				}
				lines.Add (line ?? "");
			}
			return lines;
		}
		public void A (int layer, TextRenderer.HorizontalAlign align, float padding, Dimension area, Dimension? clip, LocalizedText text, bool enabled, bool fit, bool wrap) { this.DrawText (layer, align, padding, area.X, area.Y, area.W, area.H, clip, text, enabled, fit, wrap); }
		public void A (int layer, TextRenderer.HorizontalAlign align, float padding, float x, float y, float width, float height, Dimension? clip, LocalizedText text, bool enabled, bool fit, bool wrap) { this.DrawText (layer, align, padding, x, y, width, height, clip, text, enabled, fit, wrap); }
		public void a (int layer, TextRenderer.HorizontalAlign align, float padding, float x, float y, float width, float height, Dimension? clip, LocalizedText text, bool enabled, bool fit, bool wrap) { this.DrawText (layer, align, padding, x, y, width, height, clip, text, enabled, fit, wrap); }
		TextRenderer LayerFont (
			int layer)
		{
			return this.Fonts != null ? (this.Fonts.GetFontGraphics (layer, false) ?? this.Fonts.GetStandardFontGraphics (false)) : null;
		}
		//	Text in the font its caller names (a window's text font: "MWIN_FONT_DEFAULT" is the standard one), else in the
		//	layer's font.
		public void DrawLabel (
			int layer,
			TextRenderer.HorizontalAlign align,
			float padding,
			float x,
			float y,
			float width,
			float height,
			Dimension? clip,
			LocalizedText text,
			string font,
			bool fit,
			bool wrap)
		{
			int named = font != null && this.Fonts != null ? this.Fonts.FindFontIndex (font, false) : -2;
			this.DrawText (named >= -1 ? named : layer, align, padding, x, y, width, height, clip, text, true, fit, wrap);
		}

		//	Text: translation of keys through the localisation tables.
		public string a (
			string key)
		{
			if (this.wc == false || StringUtil.HasText (key) == false)
			{
				return key;
			}
			LocalizedText text = Localization.Lookup (key, key, false);
			return text != null ? text.Text : key;
		}
		public string Translate (string key) { return this.a (key); }
		//	Replaces a text that is a localisation key by its translation; false when it is none.
		public bool A (
			LocalizedText text)
		{
			if (text == null || StringUtil.HasText (text.Value) == false)
			{
				return false;
			}
			string translated = this.a (text.Value);
			if (translated == null || translated == text.Value)
			{
				return false;
			}
			text.SetValue (translated);
			return true;
		}
		public int GetTextureId (
			string name)
		{
			return this.Fonts != null ? this.Fonts.FindFontIndex (name) : -2;
		}
		public int A (string name) { return this.GetTextureId (name); }
		public bool TryGetStyle (
			string font,
			string style,
			out Vector2 scale,
			out ColourRGBA colour)
		{
			return this.TryGetTextStyle (this.GetTextureId (font), style, out scale, out colour);
		}
		public bool A (string font, string style, out Vector2 scale, out ColourRGBA colour) { return this.TryGetStyle (font, style, out scale, out colour); }
		//	The style of that name stored with the font of that layer (index).
		public bool TryGetTextStyle (
			int layer,
			string style,
			out Vector2 scale,
			out ColourRGBA colour)
		{
			scale = Vector2.One;
			colour = new ColourRGBA (0f, 0f, 0f, 1f);
			FontRegistry.FontStyle? found = this.Fonts != null ? this.Fonts.FindStyle (layer, style) : null;
			if (found.HasValue == false)
			{
				return false;
			}
			scale = found.Value.Size;
			colour = found.Value.Colour;
			return true;
		}
		//	Whether the machine has a network (warn: log when it has none).
		public bool IsOnline (
			bool warn)
		{
			bool online = System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable ();
			if (online == false && warn == true)
			{
				Log2.LogStep ("No network.");
			}
			return online;
		}
		//	Menu music (the song the sound manager started): playing, volume (and a song to start), stop.
		public bool IsPlaying () { return Microsoft.Xna.Framework.Media.MediaPlayer.State == Microsoft.Xna.Framework.Media.MediaState.Playing; }
		public void Play (
			float volume,
			Microsoft.Xna.Framework.Media.Song song)
		{
			Microsoft.Xna.Framework.Media.MediaPlayer.Volume = MathHelper.Clamp (volume, 0f, 1f);
			if (song != null)
			{
				Microsoft.Xna.Framework.Media.MediaPlayer.Play (song);
			}
		}
		public void Stop () { Microsoft.Xna.Framework.Media.MediaPlayer.Stop (); }
		//	Nothing in src picks a dark skin: the one sheet loaded is the bright one (SkinLoader).
		public bool IsDarkTheme () { return false; }
		public bool g () { return this.IsDarkTheme (); }
		public bool IsLightTheme () { return this.IsDarkTheme () == false; }
		public ColourRGBA A (ColourRGBA dark, ColourRGBA light) { return this.IsDarkTheme () ? dark : light; }



		//	Dialogs. Every message, question and input box is a dominant window in its own popup
		//	workspace (named "M…") drawn over the rest; a button or Escape closes it and the
		//	callback gets the button's result.
		public void SetDialogButtons (
			string first,
			string second)
		{
			this.dialogButtonTexts = new string [] { first, second };
		}
		public void SetDialogButtons (string first, string second, string third) { this.dialogButtonTexts = new string [] { first, second, third }; }
		public void SetButtonLabels (string first, string second) { this.SetDialogButtons (first, second); }
		//	The account service's texts: a title and a busy text ("Contacting server..."), or an error.
		public void SetPopupStrings (string title, string text) { this.ShowProgress (title, text); }
		public void SetPopupStrings (string text) { this.ShowMessage (text); }
		public void SetButtonTexts (string first, string second, string third) { this.SetDialogButtons (first, second, third); }
		public void SetDialogButtonTexts (string first, string second, string third) { this.SetDialogButtons (first, second, third); }

		string [] TakeButtonTexts (
			params string [] defaults)
		{
			string [] texts = (string []) defaults.Clone ();
			if (this.dialogButtonTexts != null)
			{
				for (int index = 0; index < texts.Length && index < this.dialogButtonTexts.Length; index++)
				{
					if (this.dialogButtonTexts [index] != null)
					{
						texts [index] = this.dialogButtonTexts [index];
					}
				}
				this.dialogButtonTexts = null;
			}
			return texts;
		}

		DialogControl OpenDialog (
			string title,
			string text,
			string [] buttons,
			DialogResult [] results,
			DialogResult escapeResult,
			DialogCallback callback,
			float width = 400f,
			float height = 200f)
		{
			//	A busy message gives way to the dialog that follows it.
			this.ap ();
			var dialog = new DialogControl (this);
			dialog.Callback = callback;
			dialog.EscapeResult = escapeResult;
			this.dialogCount++;
			WindowWorkspace workspace = this.desktop.AddCollection ("MDialog" + this.dialogCount);
			if (workspace == null)
			{
				return null;
			}
			Size design = this.Profile != null ? this.Profile.ScreenMetrics.a () : new Size (640f, 480f);
			var options = new Window.WindowOptions
			{
				BWn = Window.WindowAnchor2.Dominant,
				BWO = (design.W - width) / 2f,
				BWo = (design.H - height) / 2f,
				BWP = width,
				BWp = height,
				BWQ = Window.WindowAnchor.BWG,
				BWr = StringUtil.HasText (title),
				BWs = "MWIN_TEXBUT_DEFAULT",
				BWT = "MWIN_TEXBUT_DEFAULT",
				BWt = "Main",
				BWS = title
			};
			Window window = workspace.AddWindow ("Dialog", options);
			float top = StringUtil.HasText (title) ? this.M ().BSz + 10f : 10f;
			float buttonHeight = Math.Max (this.M ().BSz, 20f);
			if (StringUtil.HasText (text))
			{
				Button message = window.Bm ().A ("DialogText", Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", text, 10f, top, width - 20f, height - top - buttonHeight - 20f);
				if (this.dialogTextScale.HasValue)
				{
					message.b (this.dialogTextScale.Value, this.dialogTextScale.Value);
				}
			}
			this.dialogTextScale = null;
			float buttonWidth = Math.Min (120f, (width - 10f * (buttons.Length + 1)) / Math.Max (buttons.Length, 1));
			float x = (width - buttons.Length * buttonWidth - (buttons.Length - 1) * 10f) / 2f;
			for (int index = 0; index < buttons.Length; index++)
			{
				Button button = window.Bm ().A ("DialogButton" + index, Button.ButtonKind.Word, this.Defaults.Texture, buttons [index], x, height - buttonHeight - 10f, buttonWidth, buttonHeight);
				dialog.Results [button] = results [index];
				x += buttonWidth + 10f;
			}
			//	The keys start on the first button: Enter answers with it (a chooser's list takes the focus).
			window.Focus (window.FindButton ("DialogButton0", false), null);
			window.A (dialog);
			window.A (new Button.ContextHandler (closed => this.CloseDialog (dialog, dialog.EscapeResult)));
			dialog.Workspace = workspace;
			dialog.Window = window;
			this.dialogs.Add (dialog);
			this.Xv = workspace;
			workspace.Activate ();
			this.redrawRequested = true;
			return dialog;
		}

		//	Closes a dialog, then calls its callback with the result: the callback finds no dialog
		//	open (it may open the next one), while HasDialog still counts the one whose callback runs
		//	(the language list's callback asks for it and dismisses it).
		DialogControl closingDialog;
		internal void CloseDialog (
			object dialogObject,
			DialogResult result)
		{
			var dialog = (DialogControl) dialogObject;
			if (this.dialogs.Remove (dialog) == false)
			{
				return;
			}
			this.desktop.RemoveCollection (dialog.Workspace);
			this.Xv = this.dialogs.Count > 0 ? this.dialogs [this.dialogs.Count - 1].Workspace : null;
			this.desktop.ReleaseActive ();
			DialogCallback callback = dialog.Callback;
			dialog.Callback = null;
			DialogControl outer = this.closingDialog;
			this.closingDialog = dialog;
			callback?.Invoke (result);
			this.closingDialog = outer;
		}
		//	Closes the top dialog; with none open, the screen shown closes (the screens shown as
		//	pages — DLC store, keys, logs, lights — leave themselves so).
		public void CloseDialog ()
		{
			if (this.dialogs.Count > 0)
			{
				DialogControl dialog = this.dialogs [this.dialogs.Count - 1];
				this.CloseDialog (dialog, dialog.EscapeResult);
			}
			else
			{
				this.screenHost?.Back ();
			}
		}
		void CloseAllDialogs ()
		{
			while (this.dialogs.Count > 0)
			{
				this.CloseDialog ();
			}
		}
		public void aS () { if (this.aN ()) this.CloseDialog (); }
		public void DismissDialog () { this.aS (); }
		public void HideMessage () { this.aS (); }
		public void Close () { this.CloseDialog (); }
		public bool aN () { return this.dialogs.Count > 0; }
		public bool IsDialog (WindowWorkspace workspace) { return this.dialogs.Exists (dialog => dialog.Workspace == workspace); }
		public bool IsDialogOpen () { return this.aN (); }
		public bool IsModalOpen () { return this.dialogs.Exists (dialog => dialog.Modal); }
		public bool HasDialog () { return this.aN () || this.closingDialog != null; }
		public bool IsShowingMessage () { return this.aN (); }
		public bool i () { return this.IsActive (); }
		public bool W () { return this.IsModalOpen (); }
		public bool CanShowDialog () { return this.aN () == false && this.isTerminating == false; }
		public bool CanShow (bool force) { return force || this.CanShowDialog (); }
		public bool CanShowToast (bool force) { return this.CanShow (force); }
		public bool CanShowPopup (bool force) { return this.CanShow (force); }
		public bool e (bool force) { return this.CanShow (force); }
		public Window GetLastDialog ()
		{
			return this.dialogs.Count > 0 ? this.dialogs [this.dialogs.Count - 1].Window : null;
		}
		public void BringDialogToFront ()
		{
			if (this.dialogs.Count > 0)
			{
				this.dialogs [this.dialogs.Count - 1].Workspace.Activate ();
			}
		}
		//	The last dialog's text: its edit field, else its text box.
		public Button aL ()
		{
			return this.dialogs.Count > 0 ? this.dialogs [this.dialogs.Count - 1].Edit ?? this.GetDetailsBox () : null;
		}
		public Button GetDialogList ()
		{
			return this.dialogs.Count > 0 && this.dialogs [this.dialogs.Count - 1].Items.Count > 0 ? this.dialogs [this.dialogs.Count - 1].Items [0] : null;
		}
		public Button GetList () { return this.GetDialogList (); }

		//	Message with an OK button.
		public void ShowMessage (
			string title,
			string text,
			DialogCallback callback)
		{
			this.OpenDialog (title, text, this.TakeButtonTexts ("OK"), new DialogResult [] { DialogResult.BSO }, DialogResult.BSO, callback);
		}
		public void ShowMessage (string text) { this.ShowMessage (null, text, null); }
		public void ShowMessage (LocalizedText text) { this.ShowMessage (null, text?.Value, null); }
		public void ShowMessage (string title, string text) { this.ShowMessage (title, text, null); }
		public void A (LocalizedText title, LocalizedText text) { this.ShowMessage (title?.Value, text?.Value, null); }
		public void ShowError (LocalizedText title, LocalizedText text) { this.ShowMessage (title?.Value, text?.Value, null); }
		public void ShowNotice (LocalizedText text) { this.ShowMessage (null, text?.Value, null); }
		public void C (string text) { this.ShowMessage (null, text, null); }
		public void c (string text) { this.ShowMessage (null, text, null); }
		public void ShowError (string text) { this.ShowMessage (null, text, null); }
		public void ErrorAlert (string text) { this.ShowMessage (null, text, null); }
		public void InfoAlert (string text) { this.ShowMessage (null, text, null); }
		public void ShowToast (string text) { this.ShowMessage (null, text, null); }
		public void a (string first, string second) { this.SetDialogButtons (first, second); }
		public void b (string title, string text) { this.ShowMessage (title, text, null); }
		public void B (string title, string text) { this.ShowMessage (title, text, null); }
		public void B (LocalizedText text) { this.ShowMessage (null, text?.Value, null); }
		public void c (string title, string text) { this.ShowProgress (title, text); }
		public void C (string title, string text) { this.ShowMessage (title, text, null); }
		public void ShowInfo (string title, string text) { this.ShowMessage (title, text, null); }
		public void a (string title, string text, DialogCallback callback) { this.ShowMessage (title, text, callback); }
		public void A (string title, string text, DialogCallback callback) { this.ShowMessage (title, text, callback); }
		public void ShowNotice (string title, string text, DialogCallback callback) { this.ShowMessage (title, text, callback); }
		public void ShowNotice (string title, string text) { this.ShowMessage (title, text, null); }
		public void ShowWarning (string title, string text, DialogCallback callback) { this.ShowMessage (title, text, callback); }
		public void a (string first, string second, string third) { this.SetDialogButtons (first, second, third); }

		//	Busy message without buttons, closed by ap ().
		DialogControl progress;
		public void ShowProgress (
			string title,
			string text)
		{
			this.ap ();
			this.progress = this.OpenDialog (title, text, new string [0], new DialogResult [0], DialogResult.None, null, 400f, 120f);
		}
		public void ap ()
		{
			if (this.progress != null)
			{
				this.CloseDialog (this.progress, DialogResult.None);
				this.progress = null;
			}
		}

		//	Dialog settings kept aside while one dialog is set up with its own (aO … ao); an
		//	drops pending button texts.
		string [] keptButtonTexts;
		public void aO ()
		{
			this.keptButtonTexts = this.dialogButtonTexts;
			this.dialogButtonTexts = null;
		}
		public void ao ()
		{
			this.dialogButtonTexts = this.keptButtonTexts;
			this.keptButtonTexts = null;
		}
		public void an ()
		{
			this.dialogButtonTexts = null;
		}

		//	Question with Yes / No (the second answer is also Escape's); a third button text set
		//	before (Cancel) adds a third button, which like Escape answers None. Three texts set
		//	with no third (exit or windowed) keep two buttons, and Escape answers None.
		public void ShowQuestion (
			string title,
			string text,
			DialogCallback callback)
		{
			bool cancels = this.dialogButtonTexts != null && this.dialogButtonTexts.Length > 2;
			if (cancels && this.dialogButtonTexts [2] != null)
			{
				this.OpenDialog (title, text, this.TakeButtonTexts ("Yes", "No", "Cancel"), new DialogResult [] { DialogResult.BSO, DialogResult.BSP, DialogResult.None }, DialogResult.None, callback);
				return;
			}
			this.OpenDialog (title, text, this.TakeButtonTexts ("Yes", "No"), new DialogResult [] { DialogResult.BSO, DialogResult.BSP }, cancels ? DialogResult.None : DialogResult.BSP, callback);
		}
		public void B (string title, string text, DialogCallback callback) { this.ShowQuestion (title, text, callback); }
		public void b (string title, string text, DialogCallback callback) { this.ShowQuestion (title, text, callback); }
		public void C (string title, string text, DialogCallback callback) { this.ShowQuestion (title, text, callback); }
		public void ShowConfirm (string title, string text, DialogCallback callback) { this.ShowQuestion (title, text, callback); }
		public void ShowConfirmation (string title, string text, DialogCallback callback) { this.ShowQuestion (title, text, callback); }
		public void ShowChoice (string title, string text, DialogCallback callback) { this.ShowQuestion (title, text, callback); }
		public void AskYesNo (string title, string text, DialogCallback callback) { this.ShowQuestion (title, text, callback); }
		public void ShowYesNo (string title, string text, DialogCallback callback) { this.ShowQuestion (title, text, callback); }
		public void ConfirmAlert (string title, string text, DialogCallback callback) { this.ShowQuestion (title, text, callback); }
		public void ConfirmWarningAlert (string title, string text, DialogCallback callback) { this.ShowQuestion (title, text, callback); }
		public void ConfirmChoicesAlert (string first, string second, string third) { this.SetDialogButtons (first, second, third); }

		//	Notice that closes itself after some seconds (or on a button); not modal, it takes only
		//	the pointer over it and the workspace beneath keeps the keys.
		public void A (
			string title,
			string text,
			double seconds,
			bool modal)
		{
			WindowWorkspace active = this.desktop.GetActiveCollection ();
			DialogControl dialog = this.OpenDialog (title, text, this.TakeButtonTexts ("OK"), new DialogResult [] { DialogResult.BSO }, DialogResult.BSO, null);
			if (dialog != null && seconds > 0.0)
			{
				dialog.Window.FadeOutAndClose (seconds, 4f);
			}
			if (dialog != null && modal == false)
			{
				dialog.Modal = false;
				dialog.Workspace.ClipToFirstWindow ();
				active?.Activate ();
			}
		}
		public void ShowTimedNotice (string title, string text, double seconds, bool modal) { this.A (title, text, seconds, modal); }
		public void TimedAlert (string title, string text, double seconds, bool modal) { this.A (title, text, seconds, modal); }
		public void A (string text, double seconds, bool modal) { this.A ((string) null, text, seconds, modal); }
		public void A (LocalizedText title, string text, double seconds, bool modal) { this.A (title?.Value, text, seconds, modal); }
		public void A (string text, int seconds) { this.A ((string) null, text, seconds, false); }
		public void A (string title, string text, int seconds) { this.A (title, text, seconds, false); }

		//	Text scale of the next dialog's message (null: normal).
		float? dialogTextScale;
		public void A (
			float? scale)
		{
			this.dialogTextScale = scale;
		}
		public void ShowToast (string text, double seconds, bool modal) { this.A ((string) null, text, seconds, modal); }

		//	Text box: OK stores the text in the holder (if the validator accepts it).
		public void A (
			string title,
			string text,
			StringHolder holder,
			DialogCallback callback,
			int? maxLength = null,
			DialogCancelHandler validator = null,
			Button.ClickMode? mode = null,
			int? lines = null)
		{
			DialogControl dialog = this.OpenDialog (title, text, this.TakeButtonTexts ("OK", "Cancel"), new DialogResult [] { DialogResult.BSO, DialogResult.BSP }, DialogResult.BSP, callback, 400f, 220f);
			if (dialog == null)
			{
				return;
			}
			float height = Math.Max (this.M ().BSz, 20f);
			dialog.Holder = holder;
			dialog.Validator = validator;
			dialog.Edit = dialog.Window.Bm ().A ("DialogEdit", Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", holder != null ? holder.Value : "", 20f, 220f - 2f * height - 30f, 360f, height);
			mode = mode ?? this.clickMode;
			if (mode.HasValue)
			{
				dialog.Edit.SetInputMode (mode.Value);
			}
			if (this.editWraps == true)
			{
				dialog.Edit.SetFormatted ();
			}
			if (this.editHides == true)
			{
				dialog.Edit.SetDisplayOnly ();
			}
			this.clickMode = null;
			this.editWraps = false;
			this.editHides = false;
			dialog.Edit.SetMaxLength (maxLength);
		}

		public void ShowTextInput (string title, string text, StringHolder holder, DialogCallback callback, int? maxLength, DialogCancelHandler validator) { this.A (title, text, holder, callback, maxLength, validator, this.clickMode, null); }
		public void A (string title, string text, StringHolder holder, DialogCallback callback, int? maxLength) { this.A (title, text, holder, callback, maxLength, null, null, null); }
		public void A (string title, string text, StringHolder holder, DialogCallback callback, int? maxLength, DialogCancelHandler validator) { this.A (title, text, holder, callback, maxLength, validator, null, null); }

		//	Input mode of the next text box (and whether it wraps, hides its text).
		Button.ClickMode? clickMode;
		bool editWraps;
		bool editHides;
		public void A (
			Button.ClickMode mode,
			bool wrap,
			bool password)
		{
			this.clickMode = mode;
			this.editWraps = wrap;
			this.editHides = password;
		}
		public void SetClickMode (Button.ClickMode mode, bool wrap, bool password) { this.A (mode, wrap, password); }

		//	A list dialog's item was chosen (its select handler): closes it as accepted.
		public void HandleExtraButton ()
		{
			if (this.dialogs.Count > 0)
			{
				DialogControl dialog = this.dialogs [this.dialogs.Count - 1];
				this.CloseDialog (dialog, DialogResult.BSO);
			}
		}

		//	List of items to choose from (one list control of width x height under the text, rows as
		//	the list's layout: a row count, or a negated row style; it pages and scrolls itself). It
		//	starts on the holder's item; choosing sets the holder, calls onSelect and closes the dialog
		//	when closeOnSelect; a moved keyboard row calls onHighlight.
		public void ShowSelection (
			string title,
			string text,
			int count,
			int layout,
			float width,
			float height,
			DialogSelectHandler names,
			bool sorted,
			bool closeOnSelect,
			IntHolder holder,
			DialogAuxHandler onSelect,
			DialogAuxHandler2 onHighlight,
			DialogCallback callback)
		{
			float itemHeight = Math.Max (this.M ().BSz, 20f);
			float top = StringUtil.HasText (title) ? itemHeight + 10f : 10f;
			float textHeight = StringUtil.HasText (text) ? text.Split ('\n').Length * itemHeight + 10f : 0f;
			Size design = this.Profile != null ? this.Profile.ScreenMetrics.a () : new Size (640f, 480f);
			float listHeight = Math.Min (Math.Max (height, itemHeight), design.H - top - textHeight - itemHeight - 40f);
			float dialogWidth = Math.Min (Math.Max (width + 20f, 200f), design.W);
			DialogControl dialog = this.OpenDialog (title, text, this.TakeButtonTexts ("Back"), new DialogResult [] { DialogResult.BSP }, DialogResult.BSP, callback, dialogWidth, top + textHeight + listHeight + itemHeight + 30f);
			if (dialog == null)
			{
				return;
			}
			dialog.Window.FindButton ("DialogText", false)?.SetBounds (10f, top, dialogWidth - 20f, textHeight);
			dialog.Selected = holder;
			dialog.OnSelect = onSelect;
			dialog.OnHighlight = onHighlight;
			dialog.CloseOnSelect = closeOnSelect;
			Button list = dialog.Window.Bm ().A ("DialogList", Button.ButtonKind.Scrollbar, "MWIN_TEXBUT_DEFAULT", "", 10f, top + textHeight, dialogWidth - 20f, listHeight);
			list.SetLineProvider (count, layout, names);
			if (holder != null)
			{
				list.Select (holder.GetValue (), 0, 0);
			}
			dialog.Items.Add (list);
			dialog.Window.Focus (list, null);
		}
		public void ShowChoice (string title, string text, int count, int selected, float width, float height, DialogSelectHandler names, bool sorted, bool closeOnSelect, IntHolder holder, DialogAuxHandler onSelect, DialogAuxHandler2 onHighlight, DialogCallback callback) { this.ShowSelection (title, text, count, selected, width, height, names, sorted, closeOnSelect, holder, onSelect, onHighlight, callback); }
		public void ShowChooser (string title, string text, int count, int selected, float width, float height, DialogSelectHandler names, bool sorted, bool closeOnSelect, IntHolder holder, DialogAuxHandler onSelect, DialogAuxHandler2 onHighlight, DialogCallback callback) { this.ShowSelection (title, text, count, selected, width, height, names, sorted, closeOnSelect, holder, onSelect, onHighlight, callback); }
		public void ShowListDialog (string title, string text, int count, int selected, float width, float height, DialogSelectHandler names, bool sorted, bool closeOnSelect, IntHolder holder, DialogAuxHandler onSelect, DialogAuxHandler2 onHighlight, DialogCallback callback) { this.ShowSelection (title, text, count, selected, width, height, names, sorted, closeOnSelect, holder, onSelect, onHighlight, callback); }

		//	Large text window (help, licence, update notes...): title, a message (how to upgrade) above
		//	the text in a text box of that texture, size; first + second (+ 1 with third) buttons with
		//	the texts set before: the last closes it (None, as Escape), the others answer BSO, BSP.
		public void A (
			string title,
			string message,
			string text,
			string texture,
			float width,
			float height,
			int first,
			int second,
			bool third,
			DialogCallback callback)
		{
			string [] buttons = this.TakeButtonTexts ("OK", "OK", "OK");
			Array.Resize (ref buttons, first + second + (third ? 1 : 0));
			DialogResult [] results = new DialogResult [] { DialogResult.BSO, DialogResult.BSP, DialogResult.None };
			results [buttons.Length - 1] = DialogResult.None;
			DialogControl dialog = this.OpenDialog (title, null, buttons, results, DialogResult.None, callback, width, height);
			if (dialog == null)
			{
				return;
			}
			float buttonHeight = Math.Max (this.M ().BSz, 20f);
			float top = StringUtil.HasText (title) ? buttonHeight + 10f : 10f;
			DetailsBox box = dialog.Window.Bm ().B ("DialogText", texture, 10f, top, width - 20f, height - top - buttonHeight - 20f);
			box.SetText (StringUtil.HasText (message) ? message + "\n\n" + text : text ?? "");
		}
		public void OpenDialog (string title, string key, string text, string button, float width, float height, int first, int second, bool modal, DialogCallback callback) { this.A (title, key, text, button, width, height, first, second, modal, callback); }
		public void ShowTextDialog (string title, string key, string text, string button, float width, float height, int first, sbyte second, bool modal, DialogCallback callback) { this.A (title, key, text, button, width, height, first, second, modal, callback); }
		public void ShowMessage (string title, string key, string text, string button, float width, float height, sbyte first, sbyte second, bool modal, DialogCallback callback) { this.A (title, key, text, button, width, height, first, second, modal, callback); }
		public void ShowMessageBox (string title, string key, string text, string texture, float width, float height, int first, int second, bool modal, DialogCallback callback) { this.A (title, key, text, texture, width, height, first, second, modal, callback); }
		public DetailsBox GetDetailsBox ()
		{
			Window window = this.GetLastDialog ();
			return window != null ? window.FindButton ("DialogText", false) as DetailsBox : null;
		}
	}
}
