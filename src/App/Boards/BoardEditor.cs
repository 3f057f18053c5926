using App.Core;
using App.Menus;
using App.Widgets;
using Engine;
using Screens;
using Utilities;

namespace App.Boards
{
	/// <summary>
	/// The board editor. It runs as a screen of its own, or inside the boards page, where its
	/// widgets are added to the page's window. It edits the selected saved board's appearance in
	/// place, part by part (background or table), and Save writes it to the board's file.
	/// </summary>
	public class BoardEditor : EditBoardScreen
	{
		private static readonly string[] Parts = { "Background", "Table" };
		private static readonly string[] Types = { "None", "Texture", "File" };
		private static readonly string[] Gradients = { "None", "Tint", "Vert", "Horz", "D1", "D2", "D3", "D4" };
		private static readonly string[] Tilings = { "Stretch", "2", "2 Mirrored", "4", "4 Mirrored" };
		private static readonly string[] Lighting = { "Off", "On" };

		/// <summary>
		/// The window the editor's widgets were added to while it is open inside another page.
		/// </summary>
		public Window CeV;

		private readonly BoardScreen.BoardSetProvider setProvider;
		private readonly ActionIds.BoundsHandler boundsHandler;
		private readonly System.Action closed;
		private readonly EngineConstants.CloseCheck closeCheck;
		private int part = 1;

		public BoardEditor(ScreenHost host, BoardScreen.BoardSetProvider setups, ActionIds.BoundsHandler boundsHandler, System.Action closed, EngineConstants.CloseCheck closeCheck) : base(host)
		{
			setProvider = setups;
			this.boundsHandler = boundsHandler;
			this.closed = closed;
			this.closeCheck = closeCheck;
		}

		/// <summary>
		/// The editor's background panel; its edges place the buttons kept beside the editor.
		/// </summary>
		public Button CeU
		{
			get { return BackgroundPanel; }
		}

		/// <summary>
		/// The editor's preview of the board being edited.
		/// </summary>
		public Button CFI
		{
			get { return RenderBackground; }
		}

		/// <summary>
		/// Adds the editor's widgets to the given window and keeps it as the open window.
		/// </summary>
		public void A(Window parent)
		{
			if (parent == null)
			{
				Log2.LogNoteD(null);
				return;
			}
			CeV = parent;
			ApplyLayout(DisplayProfile.Layout.Unset, parent);
		}

		/// <summary>
		/// Closes the editor opened inside another page: its widgets are dropped from that window.
		/// </summary>
		public void b(Button.ButtonSnapshot snapshot)
		{
			if (CeV == null)
			{
				return;
			}
			CeV = null;
			OnLoad();
		}

		/// <summary>
		/// Shows the chosen part of the selected board's appearance in the fields.
		/// </summary>
		public override void OnData(object data)
		{
			Board board = setProvider?.Invoke();
			Board.BoardAppearance look = board?.GetCurrentAppearance();
			if (look == null || WhichButton == null)
			{
				Log2.LogStep("No board to edit");
				return;
			}
			bool table = part == 1;
			WhichButton.SetStrings(Parts.Length, Parts);
			WhichButton.SetValueWithFlag<int>(part, b => { part = b.GetSelection(); OnData(null); });
			TypeField?.SetStrings(Types.Length, Types);
			int type = table ? look.TableType : look.BackgroundType;
			TypeField?.SetValueWithFlag<int>(type, b => { Change(l => { if (part == 1) l.TableType = (short)b.GetSelection(); else l.BackgroundType = (short)b.GetSelection(); }); OnData(null); });
			string[] shapes = new string[board.TableScales.Length];
			for (int i = 0; i < shapes.Length; i++)
			{
				shapes[i] = (i + 1).ToString();
			}
			ShapeField?.SetStrings(shapes.Length, shapes);
			ShapeField?.SetValueWithFlag<int>(look.TableShape, b => Change(l => l.TableShape = (short)b.GetSelection()));
			ShapeField?.SetEnabled(table);
			FileNameField?.SetText(System.IO.Path.GetFileName((table ? look.TableFilename : look.BackgroundFilename) ?? ""));
			// The file row shows the part's picture: the texture list for a texture, the file's
			// name and Browse for a file of the user's.
			if (TexturesButton != null && FileNameField != null && BrowseButton != null)
			{
				TexturesButton.SetBounds(FileNameField.GetX(), FileNameField.GetY(), BrowseButton.GetX() + BrowseButton.GetWidth() - FileNameField.GetX(), FileNameField.GetHeight());
				TexturesButton.SetVisible(type == 1);
				FileNameField.SetVisible(type == 2);
				BrowseButton.SetVisible(type == 2);
			}
			string[] textures = new string[board.BackgroundOptions.Length];
			for (int i = 0; i < textures.Length; i++)
			{
				textures[i] = board.BackgroundOptions[i].DisplayName;
			}
			TexturesButton?.SetListStringsLimited(textures.Length, textures);
			TexturesButton?.SetValue<int>(board.GetBackgroundIndex(table ? look.TableTextureName : look.BackgroundStdTexture), b => Change(l => { string name = textures[b.by()]; if (part == 1) { l.TableTextureName = name; l.TableType = 1; } else { l.BackgroundStdTexture = name; l.BackgroundType = 1; } }));
			LitField?.SetStrings(Lighting.Length, Lighting);
			LitField?.SetValueWithFlag<bool>(look.TableLit, b => Change(l => l.TableLit = b.GetSelection() > 0));
			LitField?.SetEnabled(table);
			GradientField?.SetStrings(Gradients.Length, Gradients);
			GradientField?.SetValueWithFlag<int>(table ? look.TableGradientType : look.BackgroundGradientType, b => Change(l => { if (part == 1) l.TableGradientType = (short)b.GetSelection(); else l.BackgroundGradientType = (short)b.GetSelection(); }));
			Colour1Picker?.SetValueWithHandler(table ? look.TableColour1 : look.BackgroundColour1, p => Change(l => { if (part == 1) l.TableColour1 = p.GetColour(); else l.BackgroundColour1 = p.GetColour(); }));
			Colour2Picker?.SetValueWithHandler(table ? look.TableColour2 : look.BackgroundColour2, p => Change(l => { if (part == 1) l.TableColour2 = p.GetColour(); else l.BackgroundColour2 = p.GetColour(); }));
			XTilingField?.SetStrings(Tilings.Length, Tilings);
			XTilingField?.SetValueWithFlag<int>(table ? look.TableTilingX : look.BackgroundTilingX, b => Change(l => { if (part == 1) l.TableTilingX = (short)b.GetSelection(); else l.BackgroundTilingX = (short)b.GetSelection(); }));
			YTilingField?.SetStrings(Tilings.Length, Tilings);
			YTilingField?.SetValueWithFlag<int>(table ? look.TableTilingY : look.BackgroundTilingY, b => Change(l => { if (part == 1) l.TableTilingY = (short)b.GetSelection(); else l.BackgroundTilingY = (short)b.GetSelection(); }));
			SetSlider(ExtraWidthField, look.TableExtraWidth, s => Change(l => l.TableExtraWidth = s.GetFloat()), table);
			SetSlider(ExtraHeightField, look.TableExtraHeight, s => Change(l => l.TableExtraHeight = s.GetFloat()), table);
			SetSlider(PlayingAreaWidthField, look.PlayAreaWidth, s => Change(l => l.PlayAreaWidth = s.GetFloat()), table);
			SetSlider(PlayingAreaHeightField, look.PlayAreaHeight, s => Change(l => l.PlayAreaHeight = s.GetFloat()), table);
		}

		private static void SetSlider(SliderControl slider, float value, SliderControl.ValueChangedHandler handler, bool enabled)
		{
			if (slider == null)
			{
				return;
			}
			slider.SetFloatRange(0f, 1f, 0, 0);
			slider.SetValueWithHandler<float>(value, handler, false);
			slider.SetEnabled(enabled);
		}

		/// <summary>
		/// Applies one change to the board being edited and draws the board again with it.
		/// </summary>
		private void Change(System.Action<Board.BoardAppearance> edit)
		{
			Board board = setProvider?.Invoke();
			Board.BoardAppearance look = board?.GetCurrentAppearance();
			if (look == null)
			{
				return;
			}
			edit(look);
			board.LoadTableTexture();
			board.LoadBoardTexture();
		}

		public override bool OnCommand(Button button, Button.ButtonSnapshot snapshot)
		{
			if (button == null)
			{
				return false;
			}
			if (button == BrowseButton)
			{
				Browse();
			}
			else if (button == SaveButton)
			{
				Board board = setProvider?.Invoke();
				if (board == null || !board.ApplyCurrentBoard())
				{
					Log2.LogStep("Could not save board");
				}
				Close();
			}
			else
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Picks an image file for the part through the system's open panel; the part then shows
		/// that file.
		/// </summary>
		private void Browse()
		{
			bool cancelled;
			string file = MacSystemServices.ChooseFileOfTypes(window?.Profile, out cancelled, (string)null, "Select an image:", Texture.rn);
			if (!StringUtil.a(file))
			{
				return;
			}
			Change(l => { if (part == 1) { l.TableFilename = file; l.TableType = 2; } else { l.BackgroundFilename = file; l.BackgroundType = 2; } });
			OnData(null);
		}

		/// <summary>
		/// Leaves the editor: back to the boards list inside the options, or from the screen of its
		/// own back to where it was opened (the table).
		/// </summary>
		private void Close()
		{
			if (CeV != null)
			{
				closed?.Invoke();
			}
			else if (closeCheck == null || !closeCheck.Invoke())
			{
				// As the boards screen closes: the close check, when it takes the close, goes back
				// to the table.
				window?.A();
			}
		}

		public override void OnEvent(InputEvent inputEvent)
		{
			if (inputEvent == InputEvent.Escape && CeV == null)
			{
				Close();
				return;
			}
			if (inputEvent != InputEvent.Yc || RenderBackground == null || boundsHandler == null)
			{
				return;
			}
			// The table is drawn through the current board in the preview, inset as the boards
			// page's preview is.
			Dimension area = RenderBackground.am();
			Dimension inner = DimensionExtensions.Deflate(in area, 10f);
			boundsHandler.Invoke(in inner, true);
		}
	}
}
