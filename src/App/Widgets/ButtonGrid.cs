/*
 * Lays out buttons and nested sub-grids in the cells of a window, sizing columns and rows like a
 * table with fixed-pixel, content-sized and weighted star tracks. Each Add method builds a
 * ButtonSpec and passes it to AddButtonCore. AddButtonCore records the cell's spans, fixed size
 * and measured size, recalculates the layout, then creates the button at the resulting cell
 * bounds. Recalculate splits every cell's sizes across the tracks it spans. Then, on the root grid
 * only, it allocates track sizes against the window and lets sub-grids widen the tracks that hold
 * them. Sub-grids share the parent's window and position themselves relative to the parent cell,
 * so Refresh on the root must run after track or content changes before button bounds are current.
 */
using App.Core;
using App.Menus;
using System;
using System.Linq;
using Utilities;
using Engine;

namespace App.Widgets {
	public class ButtonGrid {
		/// <summary>
		/// How AllocateTracks sizes a track: Auto takes the largest cell measurement in the track,
		/// Star takes a share of the space left over, weighted by Size, and Pixel uses Size
		/// directly as its extent.
		/// </summary>
		public enum TrackMode : int {
			Auto = 0,
			Star,
			Pixel,
		}
		/// <summary>
		/// Start and Near are the same value as Left, and End and Far the same as Right, so they
		/// all match the Left and Right checks in AddButtonCore and GetCellBounds; None leaves the
		/// button's own alignment untouched.
		/// </summary>
		public enum TrackAlignment : int {
			None = 0,
			Left = 1,
			Start = Left,
			Near = Left,
			Right = 2,
			End = Right,
			Far = Right,
		}
		/// <summary>
		/// A cell can hold a button, a sub-grid, or both at once. Options is replaced with a copy
		/// of the options given when the button or sub-grid is added, and it is what
		/// UpdateButtonBounds passes to GetCellBounds.
		/// </summary>
		public class GridCell {
			public Button Button;
			public Button BwI { get { return Button; } }
			public ButtonGrid SubGrid;
			public CellOptions Options = new CellOptions();
			public override string ToString() {
				string s = "";
				if(Button != null && SubGrid != null) {
					s = "Multiple";
				} else if(Button != null) {
					s = "Button" + Button?.ToString();
				} else if(SubGrid != null) {
					s = "Grid" + SubGrid?.ToString();
				}
				// With Options null the lifted comparison yields false, so no span text is added.
				if(Options?.ColumnSpan > 1) {
					s += string.Format(" ({0} Cols)", Options.ColumnSpan);
				}
				if(Options?.RowSpan > 1) {
					s += string.Format(" ({0} Rows)", Options.RowSpan);
				}
				return s;
			}
		}
		/// <summary>
		/// Defaults describe a 1x1 cell with no fixed size; AutoFit is read only when a sub-grid is
		/// built from these options.
		/// </summary>
		public class CellOptions {
			public bool AutoFit = true;
			public int ColumnSpan = 1;
			public int RowSpan = 1;
			public float? FixedWidth;
			public float? FixedHeight;
			public TrackAlignment? Alignment;
			public CellOptions() {
			}
			/// <summary>
			/// A null argument keeps the defaults of the parameterless constructor, which is why
			/// AddSubGrid and AddButtonCore can pass caller options straight through.
			/// </summary>
			public CellOptions(CellOptions data) : this() {
				if(data != null) {
					DataHelpers.CopyMembers<CellOptions>(this, data);
				}
			}
		}
		/// <summary>
		/// A new track is Auto with Size 1 and alignment None (the zero enum value), so an
		/// untouched grid sizes every column and row to its content.
		/// </summary>
		public class TrackDefinition {
			public TrackMode Mode;
			public float Size;
			public TrackAlignment Alignment;
			public TrackDefinition() {
				Mode = TrackMode.Auto;
				Size = 1f;
			}
			public override string ToString() {
				return string.Format("{0}, {1}", Mode, Size);
			}
		}
		/// <summary>
		/// Per-cell sizing inputs, written by AddButtonCore and read by ResolveCellSizes and
		/// GetCellBounds. FillWidth and FillHeight make GetCellBounds ignore the matching fixed
		/// size; nothing shown here sets them.
		/// </summary>
		public class CellSizing {
			public int ColumnSpan;
			public int RowSpan;
			public float? SpecifiedWidth;
			public float? SpecifiedHeight;
			public Size MeasuredSize;
			public bool FillWidth;
			public bool FillHeight;
			/// <summary>
			/// A specified size is shown in place of a measured one, the column span only when a
			/// width is shown and the row span only when a height is. For example SpecifiedWidth
			/// 120 with ColumnSpan 2 and no height gives "SW: 120.0 (2 Cols)".
			/// </summary>
			public override string ToString() {
				string c = ColumnSpan > 1 ? string.Format(" ({0} Cols)", ColumnSpan) : "";
				string r = RowSpan > 1 ? string.Format(" ({0} Rows)", RowSpan) : "";
				string fw = FillWidth ? " (FW)" : "";
				string fh = FillHeight ? " (FH)" : "";
				string fill = fw + fh;
				string w = null;
				if(SpecifiedWidth.HasValue) {
					w = string.Format("SW: {0:N1}", SpecifiedWidth);
				} else if(MeasuredSize.W > 0f) {
					w = string.Format("MW: {0:N1}", MeasuredSize.W);
				}
				string h = null;
				if(SpecifiedHeight.HasValue) {
					h = string.Format("SH: {0:N1}", SpecifiedHeight);
				} else if(MeasuredSize.H > 0f) {
					h = string.Format("MH: {0:N1}", MeasuredSize.H);
				}
				if(w != null && h != null) {
					return w + ", " + h + c + r + fill;
				} else if(w != null) {
					return w + c + fill;
				} else if(h != null) {
					return h + r + fill;
				} else if(StringUtil.a(fill)) {
					return fill.Trim();
				}
				return "None";
			}
		}
		/// <summary>
		/// Everything AddButtonCore needs to create one button. Kind picks the creation call, and
		/// Kind, Text, Items, Section, Category and WrapText also feed Button.MeasureButton. Icon
		/// is applied to the button as its horizontal alignment.
		/// </summary>
		public class ButtonSpec {
			public Button.ButtonKind Kind;
			public string Text;
			public string[] Items;
			public TextRenderer.HorizontalAlign? Icon;
			public string Style;
			public string Section;
			public string Category;
			public Engine.ColourRGBA? Colour;
			public Button.ListSource2 Handler;
			public bool WrapText;
		}
		/// <summary>
		/// Working values ResolveCellSizes derives for each cell. The Resolved values come from a
		/// fixed size and the Base values from the measured size, each divided by the span. The
		/// Resolved flags let a spanning cell claim the cells it covers, so their own entries do
		/// not overwrite the shares it gave them.
		/// </summary>
		private class CellLayout {
			public float? ResolvedWidth;
			public float? ResolvedHeight;
			public float BaseWidth;
			public float BaseHeight;
			public float LeftMargin;
			public float TopMargin;
			public bool WidthResolved;
			public bool HeightResolved;
		}
		/// <summary>
		/// What one cell or grid needs along one axis. PixelSize already includes cell padding, and
		/// IsFill marks a star track or a nested grid that contains one. StarWeight is only copied
		/// up from nested grids.
		/// </summary>
		private class Measurement {
			public bool IsFill;
			public float StarWeight;
			public float PixelSize;
			public override string ToString() {
				// An all-zero measurement prints "-". Otherwise the parts are joined, e.g. fill
				// with weight 2 and 40 pixels prints "F 2.0* 40p".
				if(!IsFill && StarWeight == 0f && PixelSize == 0f) {
					return "-";
				}
				string fill = IsFill ? "F " : "";
				string star = StarWeight != 0f ? string.Format("{0:N1}* ", StarWeight) : "";
				string pixels = PixelSize != 0f ? string.Format("{0:N0}p", PixelSize) : "";
				return (fill + star + pixels).TrimEnd();
			}
		}
		#region Static Methods
		/// <summary>
		/// Each helper returns fresh options with one setting changed; other fields can be set on
		/// the result before it is passed to an Add method.
		/// </summary>
		public static CellOptions ColumnSpan(int span) {
			return new CellOptions() {
				ColumnSpan = span,
			};
		}
		public static CellOptions RowSpan(int span) {
			return new CellOptions() {
				RowSpan = span,
			};
		}
		public static CellOptions FixedWidth(float width) {
			return new CellOptions() {
				FixedWidth = width,
			};
		}
		public static CellOptions FixedHeight(float height) {
			return new CellOptions() {
				FixedHeight = height,
			};
		}
		#endregion
		#region Members
		/// <summary>
		/// displayProfile and window are shared with every sub-grid. A null parent marks the root,
		/// the only grid whose Recalculate runs Layout.
		/// </summary>
		private DisplayProfile displayProfile;
		private ButtonGrid parent;
		private Window window;
		private bool autoFit;
		private TrackDefinition[] columns;
		private TrackDefinition[] rows;
		public Margin Padding;
		public Margin CellPadding;
		public double Scale = 0;
		/// <summary>
		/// For a sub-grid, parentColumn and parentRow locate the parent cell that holds it, and
		/// cellOptions is its own copy of that cell's options. It passes them back to
		/// parent.GetCellBounds to find where it sits; RemoveGridCore also uses the position to
		/// find the grid.
		/// </summary>
		private int parentColumn;
		private int parentRow;
		private CellOptions cellOptions;
		private Texture backdropTexture;
		/// <summary>
		/// cellSizings holds the inputs per cell, cells the content and cellLayouts the derived
		/// shares. All three are indexed [column, row] and sized by InitializeTracks.
		/// </summary>
		private CellSizing[,] cellSizings;
		private GridCell[,] cells;
		/// <summary>
		/// Gap and secondaryGap are handed to every sub-grid that AddSubGrid creates.
		/// </summary>
		public sbyte Gap = 0;
		public bool Visible;
		private Button backdropButton;
		private bool backdropPadded;
		private Margin? backdropMargin;
		private CellLayout[,] cellLayouts;
		/// <summary>
		/// Track extents produced by AllocateTracks and possibly grown by FitSubGrids.
		/// GetCellBounds sums them to place cells, so they are only valid after a Layout pass.
		/// </summary>
		private float[] columnSizes;
		private float[] rowSizes;
		/// <summary>
		/// availableSize is the area inside Padding and usedSize the sum of all tracks, both set in
		/// FitSubGrids. A sub-grid centres its cells by half their difference, clamped at zero.
		/// </summary>
		private Size availableSize;
		private Size usedSize;
		private sbyte secondaryGap = 0;
		#endregion
		#region Default Padding / Margin
		public const float LargePadding = 10;
		public const float LargePaddingY = 10;
		public const float SmallPadding = 3;
		public const float SmallPaddingY = 3;
		public const float MediumPadding = 10;
		public const float MediumPaddingY = 10;
		#endregion
		#region Counts
		/// <summary>
		/// The null check returns 0; both constructors allocate the track arrays through
		/// InitializeTracks.
		/// </summary>
		public int ColumnCount() {
			if(columns == null) {
				return 0;
			}
			return columns.Length;
		}
		public int RowCount() {
			if(rows == null) {
				return 0;
			}
			return rows.Length;
		}
		#endregion
		#region Padding
		/// <summary>
		/// The padding setters only store the margin. Padding is kept clear around the whole grid
		/// and CellPadding inside every cell, and both take effect on the next Refresh.
		/// </summary>
		public void SetPadding(float all) {
			Padding = new Margin(all);
		}
		public void SetPadding(float x, float y) {
			Padding = new Margin(x, y);
		}
		public void SetPadding(float left, float top, float right, float bottom) {
			Padding = new Margin(left, top, right, bottom);
		}
		public void SetCellPadding(float all) {
			CellPadding = new Margin(all);
		}
		public void SetCellPadding(float x, float y) {
			CellPadding = new Margin(x, y);
		}
		public void SetCellPadding(float left, float top, float right, float bottom) {
			CellPadding = new Margin(left, top, right, bottom);
		}
		#endregion
		#region Constructors
		/// <summary>
		/// Builds a root grid from the window's profile; parent is set to null, which makes this
		/// grid run the full Layout in Recalculate. A grid made with the defaults has one Auto
		/// column and one Auto row.
		/// </summary>
		public ButtonGrid(Window window, int columns = 1, int rows = 1, bool autoFit = true, sbyte gap = (sbyte)0, sbyte secondaryGap = (sbyte)0) {
			Log2.LogCondition(window?.YV?.Profile != null, "");
			this.displayProfile = window?.YV?.Profile;
			this.Gap = gap;
			this.secondaryGap = secondaryGap;
			this.InitializeTracks(columns, rows);
			this.window = window;
			this.parent = null;
			this.autoFit = autoFit;
		}
		#endregion
		#region Secondary Constructors
		/// <summary>
		/// Used only by AddSubGrid. Options are copied, so later changes to the caller's object do
		/// not reach this grid, and this grid's autoFit comes from those options rather than a
		/// parameter.
		/// </summary>
		private ButtonGrid(ButtonGrid parent, int columns, int rows, int parentColumn, int parentRow, CellOptions data, sbyte gap, sbyte secondaryGap) {
			Log2.LogCondition(parent?.displayProfile != null, "");
			this.displayProfile = parent.displayProfile;
			this.Gap = gap;
			this.secondaryGap = secondaryGap;
			this.InitializeTracks(columns, rows);
			this.window = parent.window;
			this.parent = parent;
			this.parentColumn = parentColumn;
			this.parentRow = parentRow;
			this.cellOptions = new CellOptions(data);
			this.autoFit = cellOptions.AutoFit;
		}
		#endregion
		#region Button Support
		/// <summary>
		/// Returns null without creating a backdrop when the path check or file check fails. If the
		/// texture call returns false, the stored texture is dropped and null is returned. On
		/// success the backdrop uses the "MWIN_TEXBUT_NONE" style with the loaded texture, then
		/// optional tex coords and parts.
		/// </summary>
		public Button SetBackdropImage(string path, TexCoords? texCoords = null, Texture.BackdropParts? parts = null, ColourRGBA? colour = null,
			bool padded = true, Margin? margin = null) {
			if(StringUtil.A(path)) {
				Log2.LogNoteD(null);
				return null;
			}
			if(!FileStore.h(path, true)) {
				return null;
			}
			backdropTexture = new Texture(this.window.YV.Profile, null, false);
			if(!backdropTexture.A(path, false, Texture.RenderPass.BMv)) {
				backdropTexture = null;
				return null;
			}
			if(!CreateBackdrop("MWIN_TEXBUT_NONE", padded, margin)) {
				return null;
			}
			// Colour, texture, coords and parts are applied after CreateBackdrop, because that
			// call replaces backdropButton with a new button.
			backdropButton.B(colour);
			backdropButton.SetTexture(backdropTexture, 0);
			if(texCoords.HasValue) {
				backdropButton.SetTexCoords(texCoords.Value);
			}
			if(parts.HasValue) {
				backdropButton.SetPartsData(parts.Value);
			}
			return backdropButton;
		}
		/// <summary>
		/// Same steps as SetBackdropImage but with a texture the caller already holds; this grid
		/// does not keep the texture in backdropTexture.
		/// </summary>
		public Button SetBackdropButton(Texture texture, TexCoords? texCoords, Texture.BackdropParts? parts = null, ColourRGBA? colour = null,
			bool padded = true, Margin? margin = null) {
			if(texture == null) {
				Log2.LogNoteD(null);
				return null;
			}
			if(!CreateBackdrop("MWIN_TEXBUT_NONE", padded, margin)) {
				return null;
			}
			backdropButton.B(colour);
			backdropButton.SetTexture(texture, 0);
			if(texCoords.HasValue) {
				backdropButton.SetTexCoords(texCoords.Value);
			}
			if(parts.HasValue) {
				backdropButton.SetPartsData(parts.Value);
			}
			return backdropButton;
		}
		/// <summary>
		/// Rejects the style check and the "MWIN_TEXBUT_NONE" check up front. On success the
		/// backdrop keeps the style and colour and its picture is cleared.
		/// </summary>
		public Button SetBackdropColour(string style, ColourRGBA? colour = null, bool padded = true, Margin? margin = null) {
			if(StringUtil.A(style) || StringUtil.A(style, "MWIN_TEXBUT_NONE")) {
				Log2.LogNoteD(null);
				return null;
			}
			if(!CreateBackdrop(style, padded, margin)) {
				return null;
			}
			backdropButton.B(colour);
			backdropButton.ClearPicture();
			return backdropButton;
		}
		/// <summary>
		/// Fails only when the grid has no window. An existing backdrop only produces a log note
		/// before backdropButton is pointed at the new one. The 50x50 bounds are a starting size
		/// that UpdateBackdrop replaces at once from the grid's current area.
		/// </summary>
		private bool CreateBackdrop(string style, bool padded, Margin? margin) {
			if(window == null) {
				Log2.LogNoteR(null);
				return false;
			}
			if(backdropButton != null) {
				Log2.LogNoteA(null);
			}
			Dimension bounds = new Dimension(0f, 0f, 50f, 50f);
			string name = "GRID_BG_" + window.Bm().I().ToString();
			backdropButton = window.Bm().A(name, Button.ButtonKind.Space, style, null, bounds);
			backdropPadded = padded;
			backdropMargin = margin;
			UpdateBackdrop();
			return true;
		}
		/// <summary>
		/// A sub-grid takes its area from the parent cell with fit on; the root uses the two window
		/// values as width and height at the origin. A zero or negative area returns early, leaving
		/// the backdrop where it was. Padded backdrops are first deflated by this grid's Padding,
		/// then any margin inflates the result.
		/// </summary>
		private void UpdateBackdrop() {
			Dimension bounds;
			if(parent != null) {
				bounds = parent.GetCellBounds(parentColumn, parentRow, cellOptions, true);
			} else {
				bounds = new Dimension(0, 0, window.ad(), window.aE());
			}
			if(bounds.W <= 0f || bounds.H <= 0f) {
				return;
			}
			if(backdropButton == null) {
				return;
			}
			if(backdropPadded) {
				bounds = DimensionExtensions.DeflateByMargin(bounds, Padding);
			}
			if(backdropMargin.HasValue) {
				bounds = DimensionExtensions.InflateByMargin(bounds, backdropMargin.Value);
			}
			backdropButton.a(bounds);
		}
		#endregion
		#region Grid Support
		/// <summary>
		/// Fails for an invalid cell or a cell that already holds a sub-grid; a button in the same
		/// cell does not block it. The cell's options are replaced so its spans apply to the
		/// sub-grid's bounds. Layout is not recalculated here, so call Refresh after filling the
		/// sub-grid.
		/// </summary>
		public ButtonGrid AddSubGrid(int column, int row, int columnCount = 1, int rowCount = 1, CellOptions data = null) {
			if(!IsValidCell(column, row)) {
				return null;
			}
			var cell = cells[column, row];
			if(cell.SubGrid != null) {
				Log2.LogNoteA(null);
				return null;
			}
			cell.SubGrid = new ButtonGrid(this, columnCount, rowCount, column, row, data, Gap, secondaryGap);
			cell.Options = new CellOptions(data);
			return cell.SubGrid;
		}
		#endregion
		#region Internals
		/// <summary>
		/// Allocates every per-cell and per-track array to the given counts and fills each entry,
		/// so later code indexes cells, sizings and layouts without null checks. Any previous
		/// contents are discarded.
		/// </summary>
		private void InitializeTracks(int columnCount, int rowCount) {
			//Column/row settings.
			columns = new TrackDefinition[columnCount];
			for(int i = 0; i < columnCount; ++i) {
				columns[i] = new TrackDefinition();
			}
			rows = new TrackDefinition[rowCount];
			for(int i = 0; i < rowCount; ++i) {
				rows[i] = new TrackDefinition();
			}
			//Children.
			cells = new GridCell[columnCount, rowCount];
			for(int i = 0; i < columnCount; ++i) {
				for(int j = 0; j < rowCount; ++j) {
					cells[i, j] = new GridCell();
				}
			}
			//May as well set-up definitions too.
			cellSizings = new CellSizing[columnCount, rowCount];
			for(int i = 0; i < columnCount; ++i) {
				for(int j = 0; j < rowCount; ++j) {
					cellSizings[i, j] = new CellSizing();
				}
			}
			//Recalc info.
			cellLayouts = new CellLayout[columnCount, rowCount];
			for(int i = 0; i < columnCount; ++i) {
				for(int j = 0; j < rowCount; ++j) {
					cellLayouts[i, j] = new CellLayout();
				}
			}
			columnSizes = new float[columnCount];
			rowSizes = new float[rowCount];
		}
		#endregion
		#region Core
		/// <summary>
		/// Call this after changing any column / row settings.
		/// </summary>
		public void Refresh() {
			Recalculate();
			this.UpdateButtonBounds();
		}
		/// <summary>
		/// Only repositions backdrops, this grid's and every nested grid's; buttons move only
		/// through Refresh.
		/// </summary>
		public void UpdateAll() {
			this.UpdateBackdrop();
			foreach(var cell in cells) {
				cell.SubGrid?.UpdateAll();
			}
		}
		#endregion
		#region Column / Row Sizes
		/// <summary>
		/// Only stores the setting and returns false for a bad index. Size is pixels in Pixel mode
		/// and a weight in Star mode; AllocateTracks ignores it for Auto. Nothing is re-laid out
		/// until Refresh.
		/// </summary>
		public bool SetColumnSizing(int column, TrackMode mode, float size) {
			if(!IsValidColumn(column)) {
				return false;
			}
			columns[column].Mode = mode;
			columns[column].Size = size;
			return true;
		}
		public bool SetRowSizing(int row, TrackMode mode, float size) {
			if(!IsValidRow(row)) {
				return false;
			}
			rows[row].Mode = mode;
			rows[row].Size = size;
			return true;
		}
		public bool SetColumnPixels(int column, float size) {
			return SetColumnSizing(column, TrackMode.Pixel, size);
		}
		public bool SetColumnStars(int column, float size) {
			return SetColumnSizing(column, TrackMode.Star, size);
		}
		public bool SetColumnAuto(int column) {
			return SetColumnSizing(column, TrackMode.Auto, 1f);
		}
		public bool SetRowPixels(int row, float size) {
			return SetRowSizing(row, TrackMode.Pixel, size);
		}
		public bool SetRowStars(int row, float size) {
			return SetRowSizing(row, TrackMode.Star, size);
		}
		public bool SetRowAuto(int row) {
			return SetRowSizing(row, TrackMode.Auto, 1f);
		}
		public bool SetColumnAlignment(int column, TrackAlignment alignment) {
			if(!IsValidColumn(column)) {
				return false;
			}
			columns[column].Alignment = alignment;
			return true;
		}
		#endregion
		#region Removal
		#region Internals
		/// <summary>
		/// Returns the window's manager, or logs and returns null when the window or its manager is
		/// missing.
		/// </summary>
		[System.Diagnostics.DebuggerStepThrough]
		private WindowManager GetWindowManager() {
			var manager = window?.YV;
			if(manager == null) {
				Log2.LogNoteR(null);
				return null;
			}
			return manager;
		}
		#endregion
		public bool RemoveGrid(ButtonGrid grid) {
			return RemoveGridCore(grid);
		}
		/// <summary>
		/// Only clears the sub-grid that is actually stored at the grid's recorded parent cell. A
		/// sub-grid from another parent, or an outdated one, is refused. The cell's SubGrid
		/// reference is set to null here once the sub-grid is cleared.
		/// </summary>
		private bool RemoveGridCore(ButtonGrid grid) {
			// A null grid is refused with a log note.
			if(grid == null) {
				Log2.LogNoteD(null);
				return false;
			}
			int column = grid.parentColumn;
			int row = grid.parentRow;
			if(!IsValidCell(column, row)) {
				return false;
			}
			var cell = cells[column, row];
			// The reference check means the call only succeeds on the parent that actually holds
			// this grid at its recorded position.
			if(cell.SubGrid != grid) {
				Log2.LogNoteH(null);
				return false;
			}
			// Clear runs first so the sub-grid's own buttons, nested grids and backdrop are
			// released before the cell forgets it.
			cell.SubGrid.Clear();
			cell.SubGrid = null;
			// A button sharing the cell with the sub-grid is removed as well, leaving the cell
			// empty.
			if(cell.Button != null) {
				Log2.LogHint(@"Has a button also.");
				RemoveCellButton(cell);
			}
			// The remaining buttons are repositioned from the current track sizes; no new layout
			// pass is run.
			this.UpdateButtonBounds();
			return true;
		}
		/// <summary>
		/// Returns false, changing nothing, when the cell or its button is null. Otherwise it hands
		/// the button to the call reached through the button itself and clears the cell's
		/// reference.
		/// </summary>
		private bool RemoveCellButton(GridCell cell) {
			if(cell == null) {
				Log2.LogNoteD(null);
				return false;
			}
			if(cell.Button == null) {
				Log2.LogNoteF(null);
				return false;
			}
			cell.Button.T().Bm()?.a(cell.Button);
			cell.Button = null;
			return true;
		}
		#endregion
		#region Deletion
		/// <summary>
		/// Empties every cell: sub-grids are removed recursively through RemoveGridCore, which
		/// calls Clear on each, then buttons are removed, then the backdrop is released. Tracks,
		/// sizings and padding are kept, so the emptied grid can be refilled with the same shape.
		/// </summary>
		public void Clear() {
			foreach(var cell in cells) {
				if(cell.SubGrid != null) {
					RemoveGridCore(cell.SubGrid);
					cell.SubGrid = null;
				}
				if(cell.Button != null) {
					RemoveCellButton(cell);
					cell.Button = null;
				}
			}
			if(backdropButton != null) {
				backdropButton.T()?.Bm()?.a(backdropButton);
				backdropButton = null;
			}
			this.UpdateButtonBounds();
		}
		public void Reset() {
			Clear();
		}
		#endregion
		#region Initial Padding / Margin
		public void SetLargePadding() {
			this.Padding = new Margin(10f, 10f);
		}
		public void SetMediumPadding() {
			this.Padding = new Margin(5f, 5f);
		}
		public void SetSmallCellPadding() {
			this.CellPadding = new Margin(3f, 3f);
		}
		public void SetTinyCellPadding() {
			this.CellPadding = new Margin(1.5f, 1.5f);
		}
		public void SetLargeCellPadding() {
			this.CellPadding = new Margin(10f, 10f);
		}
		#endregion
		#region Widths / Heights
		/// <summary>
		/// The FitRow methods switch a row to Pixel mode with a height built from the manager's BSz
		/// plus the vertical cell padding plus extra. The factor is 1 here, 1.5 for tall, 0.75 for
		/// short and 2 for double. With BSz 40 and 3 pixels of padding top and bottom this gives
		/// 46, 66 and 36 pixels for normal, tall and short rows.
		/// </summary>
		public bool FitRowToButton(int row, float extra = 0) {
			return SetRowPixels(row, ButtonHeight(extra));
		}
		public bool FitRowToTallButton(int row, float extra = 0) {
			return SetRowPixels(row, TallButtonHeight(extra));
		}
		public bool FitRowToShortButton(int row, float extra = 0) {
			return SetRowPixels(row, ShortButtonHeight(extra));
		}
		/// <summary>
		/// Desktop-like devices, as judged by DeviceDetector, get the tall row height and others
		/// the normal one.
		/// </summary>
		public bool FitRowAdaptive(int row, float extra = 0) {
			if(DeviceDetector.IsHybridDesktopOrOff()) {
				return FitRowToTallButton(row, extra);
			} else {
				return FitRowToButton(row, extra);
			}
		}
		/// <summary>
		/// Without a manager the height is 0, so FitRowToButton and its siblings then set the row
		/// to 0 pixels and still return true for a valid row.
		/// </summary>
		public float ButtonHeight(float extra = 0) {
			var manager = GetWindowManager();
			if(manager == null) {
				return 0;
			}
			return manager.M().BSz + this.CellPadding.Vertical + extra;
		}
		public float TallButtonHeight(float extra = 0) {
			var manager = GetWindowManager();
			if(manager == null) {
				return 0;
			}
			return manager.M().BSz * 1.5f + this.CellPadding.Vertical + extra;
		}
		public float ShortButtonHeight(float extra = 0) {
			var manager = GetWindowManager();
			if(manager == null) {
				return 0;
			}
			return manager.M().BSz * 0.75f + this.CellPadding.Vertical + extra;
		}
		/// <summary>
		/// Unlike the other FitRow methods, this one returns false without touching the row when
		/// there is no manager.
		/// </summary>
		public bool FitRowToDoubleButton(int row) {
			var manager = GetWindowManager();
			if(manager == null) {
				return false;
			}
			var metrics = manager.M();
			return SetRowPixels(row, metrics.BSz * 2f + this.CellPadding.Vertical);
		}
		#endregion
		#region Internals
		/// <summary>
		/// Every cell-based public method checks through here. An index outside 0 to count-1 is
		/// logged and rejected instead of throwing.
		/// </summary>
		private bool IsValidCell(int column, int row) {
			if(!IsValidColumn(column)) {
				return false;
			}
			if(!IsValidRow(row)) {
				return false;
			}
			return true;
		}
		private bool IsValidColumn(int column) {
			if(column < 0 || column >= ColumnCount()) {
				Log2.LogStep(@"Bad col: " + column.ToString());
				return false;
			}
			return true;
		}
		private bool IsValidRow(int row) {
			if(row < 0 || row >= RowCount()) {
				Log2.LogStep(@"Bad row: " + row.ToString());
				return false;
			}
			return true;
		}
		#endregion
		#region Elements
		#region Button Texts
		/// <summary>
		/// Creates a Space button. Text containing a line break triggers one extra call on the
		/// button with true once it exists.
		/// </summary>
		public GridCell AddTextButton(int column, int row, string text,
			string style = "MWIN_TEXBUT_NONE", string section = "Main", string category = "Buttons",
			TextRenderer.HorizontalAlign? align = null, ColourRGBA? colour = null, CellOptions options = null) {
			ButtonSpec data = new ButtonSpec {
				Kind = Button.ButtonKind.Space,
				Text = text,
				Icon = align,
				Style = style,
				Section = section,
				Category = category,
				Colour = colour,
			};
			var cell = this.AddButtonCore(column, row, data, options);
			if(cell == null) {
				return null;
			}
			if(text?.Contains("\n") == true) {
				cell.Button.e(true);
			}
			return cell;
		}
		/// <summary>
		/// Same as AddTextButton but with the Mark kind and the default style, and without the
		/// line-break handling.
		/// </summary>
		public GridCell AddPlainButton(int column, int row, string text,
			string style = "MWIN_TEXBUT_DEFAULT", string section = "Main", string category = "Buttons",
			TextRenderer.HorizontalAlign? align = null, ColourRGBA? colour = null, CellOptions options = null) {
			ButtonSpec data = new ButtonSpec {
				Kind = Button.ButtonKind.Mark,
				Text = text,
				Icon = align,
				Style = style,
				Section = section,
				Category = category,
				Colour = colour,
			};
			var cell = this.AddButtonCore(column, row, data, options);
			if(cell == null) {
				return null;
			}
			return cell;
		}
		#endregion
		#region Buttons
		#region Ordinary
		/// <summary>
		/// In the list variants the count is derived from items through ArrayUtil and the token is
		/// null, which makes AddStarButtonCore use SetStrings instead of SetToken.
		/// </summary>
		public GridCell AddIndexedButton(int column, int row, int count, string token,
			string style = "MWIN_TEXBUT_DEFAULT", string section = "Main", string category = "Buttons", ColourRGBA? colour = null,
			Button.ListSource2 source = null, CellOptions options = null, bool segmented = false) {
			return AddStarButtonCore(column, row, count, token, (string[])null, style, section, category, colour, source, options, segmented);
		}
		public GridCell AddListButton(int column, int row, string[] items, string style = "MWIN_TEXBUT_DEFAULT", string section = "Main", string category = "Buttons",
			ColourRGBA? colour = null, Button.ListSource2 source = null, CellOptions options = null, bool segmented = false) {
			return AddStarButtonCore(column, row, ArrayUtil.B<string>(items, false), null, items, style, section, category, colour, source, options, segmented);
		}
		public GridCell AddCallbackButton<T>(int column, int row, int count, string token, T value, Button.ButtonCallback callback,
			string style = "MWIN_TEXBUT_DEFAULT", string section = "Main", string category = "Buttons", ColourRGBA? colour = null,
			Button.ListSource2 source = null, CellOptions options = null, bool segmented = false) {
			// SetValueWithFlag is called only after the button exists, so a null cell ends the
			// call before any value is set.
			var child = AddStarButtonCore(column, row, count, token, (string[])null, style, section, category, colour, source, options, segmented);
			if(child == null) {
				return null;
			}
			child.Button.SetValueWithFlag<T>(value, callback, false);
			return child;
		}
		public GridCell AddListCallbackButton<T>(int column, int row, string[] items, T value, Button.ButtonCallback callback, string style = "MWIN_TEXBUT_DEFAULT", string section = "Main",
			string category = "Buttons", ColourRGBA? colour = null, Button.ListSource2 source = null, CellOptions options = null, bool segmented = false) {
			var child = AddStarButtonCore(column, row, ArrayUtil.B<string>(items, false), null, items, style, section, category, colour, source, options, segmented);
			if(child == null) {
				return null;
			}
			child.Button.SetValueWithFlag<T>(value, callback, false);
			return child;
		}
		/// <summary>
		/// Creates a Star button. WrapText is set to segmented so the measurement matches the
		/// segmented look. A non-null token selects SetToken with the count; otherwise SetStrings
		/// gets the count and items.
		/// </summary>
		private GridCell AddStarButtonCore(int column, int row, int count, string token, string[] items, string style, string section, string category, ColourRGBA? colour, Button.ListSource2 source, CellOptions options, bool segmented) {
			ButtonSpec data = new ButtonSpec {
				Kind = Button.ButtonKind.Star,
				Items = items,
				Style = style,
				Section = section,
				Category = category,
				Colour = colour,
				Handler = source,
				WrapText = segmented,
			};
			var cell = this.AddButtonCore(column, row, data, options);
			if(cell == null) {
				return null;
			}
			Button button = cell.Button;
			if(token != null) {
				button.SetToken(count, token);
			} else {
				button.SetStrings(count, items);
			}
			if(segmented) {
				button.SetSegmentsEnabled(true);
			}
			return cell;
		}
		#endregion
		#region Hoverable
		/// <summary>
		/// Dash-kind counterparts of the Star methods, with no segmented option. Their callback
		/// variants use SetValue rather than SetValueWithFlag.
		/// </summary>
		public GridCell AddCountButton(int column, int row, int count, string token,
			string style = "MWIN_TEXBUT_DEFAULT", string section = "Main", string category = "Buttons", ColourRGBA? colour = null,
			Button.ListSource2 source = null, CellOptions options = null) {
			return AddDashButtonCore(column, row, count, token, (string[])null, style, section, category, colour, source, options);
		}
		public GridCell AddListButtonSimple(int column, int row, string[] items, string style = "MWIN_TEXBUT_DEFAULT", string section = "Main", string category = "Buttons",
			ColourRGBA? colour = null, Button.ListSource2 source = null, CellOptions options = null) {
			return AddDashButtonCore(column, row, ArrayUtil.B<string>(items, false), null, items, style, section, category, colour, source, options);
		}
		public GridCell AddCallbackButtonSimple<T>(int column, int row, int count, string token, T value, Button.ButtonCallback callback,
			string style = "MWIN_TEXBUT_DEFAULT", string section = "Main", string category = "Buttons", ColourRGBA? colour = null,
			Button.ListSource2 source = null, CellOptions options = null) {
			var child = AddDashButtonCore(column, row, count, token, (string[])null, style, section, category, colour, source, options);
			if(child == null) {
				return null;
			}
			child.Button.SetValue<T>(value, callback, false);
			return child;
		}
		public GridCell AddListCallbackButtonSimple<T>(int column, int row, string[] items, T value, Button.ButtonCallback callback, string style = "MWIN_TEXBUT_DEFAULT", string section = "Main",
			string category = "Buttons", ColourRGBA? colour = null, Button.ListSource2 source = null, CellOptions options = null) {
			var child = AddDashButtonCore(column, row, ArrayUtil.B<string>(items, false), null, items, style, section, category, colour, source, options);
			if(child == null) {
				return null;
			}
			child.Button.SetValue<T>(value, callback, false);
			return child;
		}
		/// <summary>
		/// Creates a Dash button. A non-null token selects SetListByToken; otherwise
		/// SetListStringsLimited gets the count and items.
		/// </summary>
		private GridCell AddDashButtonCore(int column, int row, int count, string token, string[] items, string style, string section, string category, ColourRGBA? colour, Button.ListSource2 source, CellOptions options) {
			ButtonSpec data = new ButtonSpec {
				Kind = Button.ButtonKind.Dash,
				Items = items,
				Style = style,
				Section = section,
				Category = category,
				Colour = colour,
				Handler = source,
			};
			var cell = this.AddButtonCore(column, row, data, options);
			if(cell == null) {
				return null;
			}
			Button button = cell.Button;
			if(token != null) {
				button.SetListByToken(count, token);
			} else {
				button.SetListStringsLimited(count, items);
			}
			return cell;
		}
		#endregion
		#region Scrollers
		/// <summary>
		/// Creates a Slash button and passes the item count, limit and items to it when items are
		/// given. A value with a callback uses SetValue, and a value alone goes through a separate
		/// call with two zeros. A callback without a value is not attached; it only logs a note.
		/// </summary>
		public GridCell AddDropDownButton(int column, int row, string[] items = null, int? value = null, Button.ButtonCallback callback = null, int limit = -1, string style = "MWIN_TEXBUT_DEFAULT", string section = "Main", string category = "Buttons",
			ColourRGBA? colour = null, Button.ListSource2 source = null, CellOptions options = null) {
			ButtonSpec data = new ButtonSpec {
				Kind = Button.ButtonKind.Slash,
				Items = items,
				Style = style,
				Section = section,
				Category = category,
				Colour = colour,
				Handler = source,
			};
			var cell = this.AddButtonCore(column, row, data, options);
			if(cell == null) {
				return null;
			}
			Button button = cell.Button;
			if(items != null) {
				button.A(items.Length, limit, items);
			}
			if(value.HasValue && callback != null) {
				button.SetValue<int>(value.Value, callback);
			} else if(value.HasValue) {
				button.A(value.Value, 0, 0);
			} else if(callback != null) {
				Log2.LogNoteD(null);
			}
			return cell;
		}
		#endregion
		#region Input
		/// <summary>
		/// Creates a Bracket button and casts it to DetailsBox to pass it the text; the cast throws
		/// if that creation path returns any other type.
		/// </summary>
		public GridCell AddTextInputButton(int column, int row, string text,
			string style = "MWIN_TEXBUT_DEFAULT", string section = "Main", string category = "Buttons",
			ColourRGBA? colour = null, Button.ListSource2 source = null, CellOptions options = null) {
			ButtonSpec data = new ButtonSpec {
				Kind = Button.ButtonKind.Bracket,
				Text = text,
				Style = style,
				Section = section,
				Category = category,
				Colour = colour,
				Handler = source,
			};
			var cell = this.AddButtonCore(column, row, data, options);
			if(cell == null) {
				return null;
			}
			((DetailsBox)cell.Button).A(text);
			return cell;
		}
		#endregion
		#region Sliders
		/// <summary>
		/// Built as a named Colon button and cast to SliderControl. The range is set first, then
		/// the value if one is given, then the handler, which is set even when it is null.
		/// </summary>
		public GridCell AddSliderButton(int column, int row, string name = null, float min = 0f, float max = 1f, float? value = null,
			SliderControl.ValueChangedHandler handler = null, float step = 0, float pageStep = 0,
			string section = "Main",
			string category = "Buttons",
			ColourRGBA? colour = null, Button.ListSource2 source = null, CellOptions options = null) {
			var child = AddNamedButton(column, row, name, section, category, colour, source, options);
			if(child == null) {
				return null;
			}
			var slider = (SliderControl)child.Button;
			slider.SetFloatRange(min, max, step, pageStep);
			if(value.HasValue) {
				slider.SetFloatValue(value.Value, false, 0);
			}
			slider.SetChangedHandler(handler);
			return child;
		}
		/// <summary>
		/// Integer form: min and max widen to float for SetFloatRange, and the start value goes
		/// through SetIntValue.
		/// </summary>
		public GridCell AddIntSliderButton(int column, int row, string name = null, int min = 0, int max = 100, int? value = null,
			SliderControl.ValueChangedHandler handler = null, float step = 0, float pageStep = 0,
			string section = "Main",
			string category = "Buttons",
			ColourRGBA? colour = null, Button.ListSource2 source = null, CellOptions options = null) {
			var child = AddNamedButton(column, row, name, section, category, colour, source, options);
			if(child == null) {
				return null;
			}
			var slider = (SliderControl)child.Button;
			slider.SetFloatRange(min, max, step, pageStep);
			if(value.HasValue) {
				slider.SetIntValue(value.Value, false, 0);
			}
			slider.SetChangedHandler(handler);
			return child;
		}
		#endregion
		#region Complex
		/// <summary>
		/// Colon buttons always use the default style, whatever the caller would choose elsewhere.
		/// </summary>
		public GridCell AddNamedButton(int column, int row, string text, string section, string category, ColourRGBA? colour, Button.ListSource2 source, CellOptions options) {
			ButtonSpec data = new ButtonSpec {
				Kind = Button.ButtonKind.Colon,
				Text = text,
				Style = "MWIN_TEXBUT_DEFAULT",
				Section = section,
				Category = category,
				Colour = colour,
				Handler = source
			};
			return this.AddButtonCore(column, row, data, options);
		}
		#endregion
		#region Custom
		/// <summary>
		/// Creates a Tab button cast to ChatSource. Each optional argument is applied only when
		/// given, and anchorOffset is passed only together with an anchor.
		/// </summary>
		public GridCell AddCustomButton(int column, int row, ChatSource.RowOptions rowOptions = null, ChatSource.ColumnOptions rowSource = null, int? count = null, ChatSource.ButtonAnchor? anchor = null, int? anchorOffset = null,
			string section = "Main", string category = "Buttons", ColourRGBA? colour = null, Button.ListSource2 source = null, CellOptions options = null) {
			ButtonSpec data = new ButtonSpec {
				Kind = Button.ButtonKind.Tab,
				Style = "MWIN_TEXBUT_DEFAULT",
				Section = section,
				Category = category,
				Colour = colour,
				Handler = source,
			};
			var cell = this.AddButtonCore(column, row, data, options);
			if(cell == null) {
				return null;
			}
			var chat = (ChatSource)cell.Button;
			if(rowOptions != null) {
				chat.A(rowOptions);
			}
			if(rowSource != null) {
				chat.A(rowSource);
			}
			if(count.HasValue) {
				chat.A(count.Value);
			}
			if(anchor.HasValue) {
				chat.A(anchor.Value, anchorOffset, null);
			}
			return cell;
		}
		#endregion
		#region Both
		/// <summary>
		/// Creates a Comma button, then sets its text again through SetText, its input mode and its
		/// maximum length, passing a null length on unchanged.
		/// </summary>
		public GridCell AddEnumButton(int column, int row, string text, Button.ClickMode mode = Button.ClickMode.None, int? maxLength = null, string style = "MWIN_TEXBUT_DEFAULT",
			string section = "Main", string category = "Buttons", TextRenderer.HorizontalAlign? align = null, ColourRGBA? colour = null, Button.ListSource2 source = null, CellOptions options = null) {
			ButtonSpec data = new ButtonSpec {
				Kind = Button.ButtonKind.Comma,
				Text = text,
				Icon = align,
				Style = style,
				Section = section,
				Category = category,
				Colour = colour,
				Handler = source,
			};
			var cell = this.AddButtonCore(column, row, data, options);
			if(cell == null) {
				return null;
			}
			var button = cell.Button;
			button.SetText(text, false);
			button.SetInputMode(mode);
			button.SetMaxLength(maxLength);
			return cell;
		}
		#endregion
		#endregion
		#region Non-Button Texts
		/// <summary>
		/// Creates a Brace button with no text and the default style. The cast to ChartView throws
		/// if that creation path returns any other type.
		/// </summary>
		public GridCell AddPanelButton(int column, int row, string section = "Main", string category = "Buttons", CellOptions options = null) {
			ButtonSpec data = new ButtonSpec {
				Kind = Button.ButtonKind.Brace,
				Style = "MWIN_TEXBUT_DEFAULT",
				Section = section,
				Category = category,
			};
			var cell = this.AddButtonCore(column, row, data, options);
			if(cell == null) {
				return null;
			}
			ChartView chart = (ChartView)cell.Button;
			return cell;
		}
		#endregion
		#region Clicky Texts
		/// <summary>
		/// Creates a Word button. Text with a line break gets the same extra call as in
		/// AddTextButton, and each apply flag triggers one extra call on the button.
		/// </summary>
		public GridCell AddToggleButton(int column, int row, string text, Button.ListSource2 source = null,
			string style = "MWIN_TEXBUT_DEFAULT", string section = "Main", string category = "Buttons", ColourRGBA? colour = null, bool applyFirstStyle = false,
			bool applySecondStyle = false, CellOptions options = null) {
			ButtonSpec data = new ButtonSpec {
				Kind = Button.ButtonKind.Word,
				Text = text,
				Style = style,
				Section = section,
				Category = category,
				Colour = colour,
				Handler = source,
			};
			var cell = this.AddButtonCore(column, row, data, options);
			if(cell == null) {
				return null;
			}
			if(text?.Contains("\n") == true) {
				cell.Button.e(true);
			}
			if(applyFirstStyle) {
				cell.Button.aU();
			}
			if(applySecondStyle) {
				cell.Button.au();
			}
			return cell;
		}
		/// <summary>
		/// When no options are given, the button gets a 100-pixel fixed width, so in a wider cell
		/// GetCellBounds centres a 100-wide button. Its category defaults to "Small".
		/// </summary>
		public GridCell AddSmallButton(int column, int row, string text, Button.ListSource2 source = null,
			string style = "MWIN_TEXBUT_DEFAULT", string section = "Main", string category = "Small", ColourRGBA? colour = null, bool applyFirstStyle = false,
			bool applySecondStyle = false, CellOptions options = null) {
			if(options == null) {
				options = FixedWidth(100f);
			}
			return this.AddToggleButton(column, row, text, source, style, section, category, colour, applyFirstStyle, applySecondStyle, options);
		}
		#endregion
		#region DRY Helpers
		/// <summary>
		/// Both return category names that depend on whether DeviceDetector reports a phone or
		/// tablet.
		/// </summary>
		public static string DefaultButtonStyle() {
			if(DeviceDetector.IsHybridPhoneOrTablet()) {
				return @"Small";
			}
			return @"Buttons";
		}
		public static string SmallButtonStyle() {
			if(DeviceDetector.IsHybridPhoneOrTablet()) {
				return @"Small2";
			}
			return @"Small";
		}
		#endregion
		#region Core
		/// <summary>
		/// Every Add method ends here. It fails on null data, a missing window or a bad cell. It
		/// records the cell's spans, measured size and fixed sizes, then recalculates so this cell
		/// counts toward the track sizes before its bounds are taken. Buttons already in the grid
		/// keep their old bounds until Refresh.
		/// </summary>
		public GridCell AddButtonCore(int column, int row, ButtonSpec data, CellOptions options = null) {
			if(data == null) {
				Log2.LogNoteD(null);
				return null;
			}
			if(window == null) {
				Log2.LogNoteR(null);
				return null;
			}
			if(!IsValidCell(column, row)) {
				return null;
			}
			if(options == null) {
				options = new CellOptions();
			}
			var cellDefs = cellSizings[column, row];
			cellDefs.ColumnSpan = options.ColumnSpan;
			cellDefs.RowSpan = options.RowSpan;
			// A null measurement becomes zero size, so the cell then adds only its padding to Auto
			// tracks.
			Size temp = Button.MeasureButton(GetWindowManager(), window, data.Kind, data.Text, data.Items, data.Section, data.Category, data.WrapText) ?? Size.Zero;
			cellDefs.MeasuredSize = temp;
			cellDefs.SpecifiedWidth = options.FixedWidth;
			cellDefs.SpecifiedHeight = options.FixedHeight;
			Recalculate();
			var bounds = GetCellBounds(column, row, options, true, true);
			var name = @"GRID_B_" + window.Bm().I().ToString();
			Button button;
			// The kind selects the window manager call that builds the button. Every kind without
			// its own case uses the general call that takes the kind itself.
			switch(data.Kind) {
				case Button.ButtonKind.Brace:
					button = window.Bm().a(name, data.Style, bounds);
					break;
				case Button.ButtonKind.Bracket:
					button = window.Bm().B(name, data.Style, bounds);
					break;
				case Button.ButtonKind.Colon:
					button = window.Bm().A(name, data.Style, data.Text, bounds);
					break;
				case Button.ButtonKind.Tab:
					button = window.Bm().A(name, data.Style, bounds);
					break;
				case Button.ButtonKind.Mark:
					button = window.Bm().a(name, data.Style, data.Text, bounds);
					break;
				default:
					button = window.Bm().A(name, data.Kind, data.Style, data.Text, bounds);
					break;
			}
			if(data.Handler != null) {
				button.SetListSource(data.Handler);
			}
			// An explicit alignment in the spec wins. Otherwise a Left column gives None and a
			// Right column gives Right; other column alignments leave the button's default.
			if(data.Icon.HasValue) {
				button.A(data.Icon.Value);
			} else if(columns[column].Alignment == TrackAlignment.Left) {
				button.A(TextRenderer.HorizontalAlign.None);
			} else if(columns[column].Alignment == TrackAlignment.Right) {
				button.A(TextRenderer.HorizontalAlign.Right);
			}
			if(StringUtil.a(data.Section)) {
				button.a(data.Section);
			}
			if(StringUtil.a(data.Category)) {
				button.D(data.Category);
			}
			if(data.Colour.HasValue) {
				button.a(data.Colour.Value);
			}
			// Any button already stored in the cell is replaced by reference, and the cell's
			// options become a copy of the ones used here.
			var cell = cells[column, row];
			cell.Button = button;
			cell.Options = new CellOptions(options);
			return cell;
		}
		/// <summary>
		/// Logs and returns null for a bad cell or an empty one.
		/// </summary>
		public Button GetButton(int column, int row) {
			if(cells == null) {
				Log2.LogNoteR(null);
				return null;
			}
			if(!IsValidCell(column, row)) {
				return null;
			}
			if(cells[column, row].Button == null) {
				Log2.LogStep(string.Format("No button at [{0}, {1}].", column, row));
				return null;
			}
			return cells[column, row].Button;
		}
		/// <summary>
		/// Set warn to false to skip the log for an empty cell. Remaining buttons are not
		/// repositioned.
		/// </summary>
		public bool RemoveButton(int column, int row, bool warn = true) {
			if(cells == null) {
				Log2.LogNoteR(null);
				return false;
			}
			if(!IsValidCell(column, row)) {
				return false;
			}
			if(cells[column, row].Button == null) {
				if(warn) {
					Log2.LogStep(string.Format("No button at [{0}, {1}].", column, row));
				}
				return false;
			}
			return RemoveCellButton(cells[column, row]);
		}
		#endregion
		#region Recalc / Update
		/// <summary>
		/// Moves each button to its fitted bounds using its stored options, then recurses into any
		/// sub-grid in the same cell. It reads the current track sizes and does not recalculate
		/// them.
		/// </summary>
		private void UpdateButtonBounds() {
			for(int i = 0; i < ColumnCount(); ++i) {
				for(int j = 0; j < RowCount(); ++j) {
					var child = cells[i, j];
					if(child.Button != null) {
						var bounds = GetCellBounds(i, j, child.Options, true);
						child.Button.a(bounds);
					}
					if(child.SubGrid != null) {
						child.SubGrid.UpdateButtonBounds();
					}
				}
			}
		}
		/// <summary>
		/// Every grid resolves its own cell sizes, but only the root lays out. The root's
		/// FitSubGrids lays out the nested grids, so a Refresh on a sub-grid alone does not resize
		/// its tracks.
		/// </summary>
		private void Recalculate() {
			if(window == null) {
				Log2.LogNoteR(null);
				return;
			}
			ResolveCellSizes();
			if(parent == null) {
				Layout(window.ad(), window.aE(), autoFit);
			}
		}
		#endregion
		#region More Recalc
		/// <summary>
		/// Sums the cell widths across each row and keeps the widest row. Rows with cells of 50 and
		/// 60, and of 30 and 100, give totals of 110 and 130, so the result is 130, flagged as fill
		/// when any cell is.
		/// </summary>
		private Measurement MeasureWidth() {
			var result = new Measurement();
			var rowWidths = new float[RowCount()];
			for(int i = 0; i < RowCount(); ++i) {
				rowWidths[i] = 0f;
				for(int j = 0; j < ColumnCount(); ++j) {
					var cellMeasure = this.MeasureCellWidth(j, i);
					rowWidths[i] += cellMeasure.PixelSize;
					if(cellMeasure.IsFill) {
						result.IsFill = true;
					}
				}
			}
			result.PixelSize = rowWidths.Max();
			return result;
		}
		/// <summary>
		/// Column-wise mirror of MeasureWidth: each column's cell heights are summed and the
		/// tallest column kept.
		/// </summary>
		private Measurement MeasureHeight() {
			var result = new Measurement();
			var columnHeights = new float[ColumnCount()];
			for(int i = 0; i < ColumnCount(); ++i) {
				columnHeights[i] = 0f;
				for(int j = 0; j < RowCount(); ++j) {
					var cellMeasure = this.MeasureCellHeight(i, j);
					columnHeights[i] += cellMeasure.PixelSize;
					if(cellMeasure.IsFill) {
						result.IsFill = true;
					}
				}
			}
			result.PixelSize = columnHeights.Max();
			return result;
		}
		/// <summary>
		/// Order matters. A star column flags fill, then a sub-grid is measured by its own content
		/// plus this grid's cell padding and the sub-grid's padding, ignoring the track mode. A
		/// Pixel column returns its Size with no padding added. Otherwise a fixed width beats the
		/// measured one: fixed 100 with 3 pixels each side gives 106. An empty cell gives 0.
		/// </summary>
		private Measurement MeasureCellWidth(int column, int row) {
			var result = new Measurement();
			if(!IsValidCell(column, row)) {
				return result;
			}
			var child = cells[column, row];
			if(columns[column].Mode == TrackMode.Star && columns[column].Size > 0f) {
				result.IsFill = true;
			}
			if(child.SubGrid != null) {
				var inner = child.SubGrid.MeasureWidth();
				if(inner.IsFill) {
					result.IsFill = true;
				}
				if(inner.StarWeight > 0f) {
					result.StarWeight = inner.StarWeight;
				}
				if(inner.PixelSize > 0f) {
					result.PixelSize = inner.PixelSize + CellPadding.Horizontal;
				} else {
					result.PixelSize = CellPadding.Horizontal;
				}
				result.PixelSize += child.SubGrid.Padding.Horizontal;
				return result;
			}
			var layout = cellLayouts[column, row];
			if(columns[column].Mode == TrackMode.Pixel) {
				result.PixelSize = columns[column].Size;
				return result;
			}
			if(layout.ResolvedWidth != null) {
				result.PixelSize = layout.ResolvedWidth.Value + CellPadding.Horizontal;
			} else if(layout.BaseWidth > 0f) {
				result.PixelSize = layout.BaseWidth + CellPadding.Horizontal;
			}
			return result;
		}
		/// <summary>
		/// Same rules as MeasureCellWidth, applied to rows and heights.
		/// </summary>
		private Measurement MeasureCellHeight(int column, int row) {
			var result = new Measurement();
			if(!IsValidCell(column, row)) {
				return result;
			}
			var child = cells[column, row];
			if(rows[row].Mode == TrackMode.Star && rows[row].Size > 0f) {
				result.IsFill = true;
			}
			if(child.SubGrid != null) {
				var inner = child.SubGrid.MeasureHeight();
				if(inner.IsFill) {
					result.IsFill = true;
				}
				if(inner.StarWeight > 0f) {
					result.StarWeight = inner.StarWeight;
				}
				if(inner.PixelSize > 0f) {
					result.PixelSize = inner.PixelSize + CellPadding.Vertical;
				} else {
					result.PixelSize = CellPadding.Vertical;
				}
				result.PixelSize += child.SubGrid.Padding.Vertical;
				return result;
			}
			var layout = cellLayouts[column, row];
			if(rows[row].Mode == TrackMode.Pixel) {
				result.PixelSize = rows[row].Size;
				return result;
			}
			if(layout.ResolvedHeight != null) {
				result.PixelSize = layout.ResolvedHeight.Value + CellPadding.Vertical;
			} else if(layout.BaseHeight > 0f) {
				result.PixelSize = layout.BaseHeight + CellPadding.Vertical;
			}
			return result;
		}
		/// <summary>
		/// Cells are visited column by column and top to bottom. A cell spanning n tracks gives
		/// each covered cell 1/n of its measured and fixed size: measured 300 over 3 columns gives
		/// 100 each, fixed 240 gives 80 each. Covered cells lie later in the scan, so their flags
		/// are already set and their own sizing is skipped. Covered cells past the grid edge are
		/// dropped, but the share is still divided by the full span.
		/// </summary>
		private void ResolveCellSizes() {
			// Flags are cleared on every pass so a removed or changed span no longer claims its
			// old cells.
			foreach(var cellLayout in cellLayouts) {
				cellLayout.WidthResolved = false;
				cellLayout.HeightResolved = false;
			}
			for(int i = 0; i < ColumnCount(); ++i) {
				for(int j = 0; j < RowCount(); ++j) {
					var sizing = cellSizings[i, j];
					var layout = cellLayouts[i, j];
					if(!layout.WidthResolved) {
						if(sizing.ColumnSpan > 1) {
							var baseWidth = sizing.MeasuredSize.W / sizing.ColumnSpan;
							float? resolvedWidth = sizing.SpecifiedWidth == null ? (float?)null : sizing.SpecifiedWidth.Value / sizing.ColumnSpan;
							for(int k = i; k < i + sizing.ColumnSpan; ++k) {
								if(k < ColumnCount()) {
									var spanned = cellLayouts[k, j];
									spanned.WidthResolved = true;
									spanned.BaseWidth = baseWidth;
									spanned.ResolvedWidth = resolvedWidth;
									if(k == i) {
										spanned.LeftMargin = CellPadding.Left;
									} else if(k == i + sizing.ColumnSpan - 1) {
										spanned.LeftMargin = CellPadding.Right;
									} else {
										spanned.LeftMargin = 0;
									}
								}
							}
						} else {
							layout.WidthResolved = true;
							layout.BaseWidth = sizing.MeasuredSize.W;
							layout.ResolvedWidth = sizing.SpecifiedWidth;
							layout.LeftMargin = CellPadding.Horizontal;
						}
					}
					if(!layout.HeightResolved) {
						if(sizing.RowSpan > 1) {
							var baseHeight = sizing.MeasuredSize.H / sizing.RowSpan;
							float? resolvedHeight = sizing.SpecifiedHeight == null ? (float?)null : sizing.SpecifiedHeight.Value / sizing.RowSpan;
							for(int k = j; k < j + sizing.RowSpan; ++k) {
								if(k < RowCount()) {
									var spanned = cellLayouts[i, k];
									spanned.HeightResolved = true;
									spanned.BaseHeight = baseHeight;
									spanned.ResolvedHeight = resolvedHeight;
									if(k == j) {
										spanned.TopMargin = CellPadding.Top;
									} else if(k == j + sizing.RowSpan - 1) {
										spanned.TopMargin = CellPadding.Bottom;
									} else {
										spanned.TopMargin = 0;
									}
								}
							}
						} else {
							layout.HeightResolved = true;
							layout.BaseHeight = sizing.MeasuredSize.H;
							layout.ResolvedHeight = sizing.SpecifiedHeight;
							layout.TopMargin = CellPadding.Vertical;
						}
					}
				}
			}
		}
		/// <summary>
		/// An empty grid keeps its previous sizes. Columns are allocated with trace logging and
		/// rows without, and then sub-grids are fitted into the result.
		/// </summary>
		private void Layout(float width, float height, bool fit) {
			if(ColumnCount() <= 0 || RowCount() <= 0) {
				return;
			}
			AllocateTracks(true, ref columnSizes, ColumnCount(), RowCount(), width, columns, Padding.Horizontal);
			AllocateTracks(false, ref rowSizes, RowCount(), ColumnCount(), height, rows, Padding.Vertical, false);
			FitSubGrids(width, height, fit);
		}
		/// <summary>
		/// Lays out each sub-grid inside its cell without fitting. When a sub-grid's tracks
		/// overflow its cell, the column or row (unless Pixel) grows to the sub-grid's used size
		/// plus this grid's padding, capped at the available size, and the whole pass restarts.
		/// Example: used 180 in a 150-wide cell with 20 of padding wants 200; a 160 column with 500
		/// available becomes 200, and the pass reruns.
		/// </summary>
		private void FitSubGrids(float width, float height, bool fit) {
			availableSize = new Size(width - Padding.Horizontal, height - Padding.Vertical);
			usedSize = new Size(columnSizes.Sum(), rowSizes.Sum());
			if(parent != null) {
				// The parent bounds are fetched here only for the trace text.
				var parentBounds = parent.GetCellBounds(parentColumn, parentRow, cellOptions, false);
				Trace("used: " + usedSize.ToRoundedString() + " (or " + parentBounds.ToRoundedString() + "?).");
			}
			for(int i = 0; i < ColumnCount(); ++i) {
				for(int j = 0; j < RowCount(); ++j) {
					if(cells[i, j].SubGrid != null) {
						var bounds = this.GetCellBounds(i, j, cells[i, j].Options, false);
						cells[i, j].SubGrid.Layout(bounds.W, bounds.H, false);
						var used = cells[i, j].SubGrid.usedSize;
						if(used.W > bounds.W) {
							var wantedWidth = used.W + Padding.Horizontal;
							if(wantedWidth > columnSizes[i]) {
								// A track already at the full available size is not grown again,
								// so each restart follows a track that actually got larger.
								if(wantedWidth < availableSize.W || columnSizes[i] != availableSize.W) {
									if(columns[i].Mode != TrackMode.Pixel) {
										if(wantedWidth < availableSize.W) {
											Trace(string.Format("Need to increase width for col {0} from {1} to {2}.", i, columnSizes[i], wantedWidth));
											columnSizes[i] = wantedWidth;
										} else {
											Trace(string.Format("Increasing width for col {0} from {1} to max available {2} (wanted {3}).", i, columnSizes[i], availableSize.W, wantedWidth));
											columnSizes[i] = availableSize.W;
										}
										FitSubGrids(width, height, fit);
										return;
									}
								}
							}
						}
						if(used.H > bounds.H) {
							var wantedHeight = used.H + Padding.Vertical;
							if(wantedHeight > rowSizes[j]) {
								if(wantedHeight < availableSize.H || rowSizes[j] != availableSize.H) {
									if(rows[j].Mode != TrackMode.Pixel) {
										if(wantedHeight < availableSize.H) {
											Trace(string.Format("Need to increase height for row {0} from {1} to {2}.", j, rowSizes[j], wantedHeight));
											rowSizes[j] = wantedHeight;
										} else {
											Trace(string.Format("Increasing height for row {0} from {1} to max available {2} (wanted {3}).", j, rowSizes[j], availableSize.H, wantedHeight));
											rowSizes[j] = availableSize.H;
										}
										FitSubGrids(width, height, fit);
										return;
									}
								}
							}
						}
					}
				}
			}
		}
		#region Row/Col Width Allocation
		/// <summary>
		/// One axis at a time: pixel tracks take their Size, auto tracks their largest cell, and
		/// star tracks share what is left by weight. When a star share falls below its largest cell
		/// and the free space covers the total shortfall, the shortfall is set aside, the rest is
		/// shared again and each star track is raised to its minimum. If total does not exceed
		/// padding, every track stays 0; if nothing is left over, star tracks stay 0.
		/// </summary>
		private void AllocateTracks(bool horizontal, ref float[] sizes, int count, int otherCount, float total, TrackDefinition[] tracks, float padding, bool log = true) {
			for(int i = 0; i < count; i++) {
				sizes[i] = 0f;
			}
			if(total <= padding) {
				return;
			}
			float remaining = total - padding;
			var axis = horizontal ? "W" : "H";
			var label = horizontal ? "CW" : "RH";
			if(log) {
				Trace(string.Format("{0} Remain: {1:N0} ({2} - {3}).", axis, remaining, total, padding));
			}
			float[] minimums = new float[count];
			for(int i = 0; i < count; i++) {
				var track = tracks[i];
				if(track.Mode == TrackMode.Pixel) {
					sizes[i] = track.Size;
					if(log) {
						Trace(string.Format("   {0} {1}: {2:N0}p (P).", label, i, track.Size), 2);
					}
					continue;
				}
				float[] cellSizes = new float[otherCount];
				// cellSizes is indexed by the other axis. Arrays are [column, row], so for rows
				// the loop index j is the column and i the row.
				for(int j = 0; j < otherCount; j++) {
					Measurement measurement;
					if(horizontal) {
						measurement = MeasureCellWidth(i, j);
					} else {
						measurement = MeasureCellHeight(j, i);
					}
					cellSizes[j] = measurement.PixelSize;
				}
				if(track.Mode == TrackMode.Auto) {
					sizes[i] = cellSizes.Max();
					if(log) {
						Trace(string.Format("   {0} {1}: {2:N0}p (A).", label, i, sizes[i]), 2);
					}
				} else if(track.Mode == TrackMode.Star) {
					minimums[i] = cellSizes.Max();
					if(log) {
						Trace(string.Format("   M{0} {1}: {2:N0}p (S).", label, i, minimums[i]), 3);
					}
				}
			}
			// Example: 400 remaining with a 100 pixel track and a 60 auto track leaves 240 free.
			// Star weights 1 and 2 then get 80 and 160.
			var free = remaining - sizes.Sum();
			if(free > 0f) {
				var totalStars = tracks.Where(t => t.Mode == TrackMode.Star).Sum(t => t.Size);
				if(totalStars > 0f) {
					var starSizes = new float[count];
					for(int i = 0; i < count; i++) {
						var track = tracks[i];
						if(track.Mode == TrackMode.Star) {
							var share = free * track.Size / totalStars;
							starSizes[i] = share;
							if(log) {
								Trace(string.Format("   {0} {1}: {2:N0}p (S).", label, i, starSizes[i]), 2);
							}
						}
					}
					var shortfalls = new float[count];
					for(int i = 0; i < count; i++) {
						if(tracks[i].Mode == TrackMode.Star && starSizes[i] < minimums[i]) {
							if(log) {
								Trace(string.Format("{0} {1}: size {2:N0}p less than min {3:N0}p.", label, i, starSizes[i], minimums[i]), 2);
							}
							shortfalls[i] = minimums[i] - starSizes[i];
						}
					}
					var totalShortfall = shortfalls.Sum();
					// Example: if the weight-1 track above needs 120, the shortfall is 40 and 200
					// is shared as 66.7 and 133.3. The first track is raised to 120, the second
					// stays 133.3.
					if(totalShortfall > 0f && free > totalShortfall) {
						free -= totalShortfall;
						for(int i = 0; i < count; i++) {
							var track = tracks[i];
							if(track.Mode == TrackMode.Star) {
								var share = free * track.Size / totalStars;
								sizes[i] = share;
								if(sizes[i] < minimums[i]) {
									sizes[i] = minimums[i];
								}
								if(log) {
									Trace(string.Format("   {0} {1}: {2:N0}p (S adjusted)", label, i, starSizes[i]), 2);
								}
							}
						}
					} else {
						for(int i = 0; i < count; i++) {
							if(tracks[i].Mode == TrackMode.Star) {
								sizes[i] = starSizes[i];
							}
						}
					}
				}
			}
			if(log) {
				for(int i = 0; i < count; i++) {
					Trace(string.Format("   {0} {1}: {2} => {3}.", label, i, tracks[i], sizes[i]));
				}
			}
		}
		#endregion
		#endregion
		#region A Cell Region
		/// <summary>
		/// Left and top are this grid's padding plus the tracks before the cell, and the far edges
		/// add the spanned tracks, clamped to the grid with a hint. Cell padding is taken off the
		/// size. In fit mode a smaller fixed size is centred, and Right alignment pushes it to the
		/// far edge. A sub-grid adds its parent cell's origin, recursing up to the root, plus half
		/// its unused space. Example: padding 10, columns 100 and 150, 3 cell padding per side,
		/// fixed width 100 in column 1: left 135 and width 100, or left 157 when right-aligned.
		/// </summary>
		public Dimension GetCellBounds(int column, int row, CellOptions options, bool fit = true, bool useSpan = true) {
			if(!IsValidCell(column, row)) {
				return new Dimension();
			}
			float left = Padding.Left;
			if(column > 0) {
				for(int i = 0; i < column; i++) {
					left += columnSizes[i];
				}
			}
			float top = Padding.Top;
			if(row > 0) {
				for(int i = 0; i < row; i++) {
					top += rowSizes[i];
				}
			}
			int columnSpan = useSpan && options != null ? options.ColumnSpan : 1;
			int rowSpan = useSpan && options != null ? options.RowSpan : 1;
			int endColumn = column + columnSpan;
			if(endColumn > ColumnCount()) {
				Log2.LogHint("Col span problem.");
				endColumn = ColumnCount();
			}
			int endRow = row + rowSpan;
			if(endRow > RowCount()) {
				Log2.LogHint("Row span problem.");
				endRow = RowCount();
			}
			float right = Padding.Left;
			if(endColumn > 0) {
				for(int i = 0; i < endColumn; i++) {
					right += columnSizes[i];
				}
			}
			float bottom = Padding.Top;
			if(endRow > 0) {
				for(int i = 0; i < endRow; i++) {
					bottom += rowSizes[i];
				}
			}
			float width = right - left;
			float height = bottom - top;
			width -= CellPadding.Horizontal;
			height -= CellPadding.Vertical;
			float fullWidth = width;
			float baseLeft = left;
			float? specifiedWidth = null;
			float? specifiedHeight = null;
			// Fill flags in the sizing make the cell use its full track space even when a fixed
			// size is set.
			if(fit) {
				var sizing = cellSizings[column, row];
				if(!sizing.FillWidth) {
					specifiedWidth = sizing.SpecifiedWidth;
				}
				if(!sizing.FillHeight) {
					specifiedHeight = sizing.SpecifiedHeight;
				}
				if(specifiedWidth.HasValue) {
					if(width > specifiedWidth.Value) {
						var excessWidth = width - specifiedWidth.Value;
						width = specifiedWidth.Value;
						left += excessWidth / 2;
					}
				}
				if(specifiedHeight.HasValue) {
					if(height > specifiedHeight.Value) {
						var excessHeight = height - specifiedHeight.Value;
						height = specifiedHeight.Value;
						top += excessHeight / 2;
					}
				}
			}
			float offsetX = 0, offsetY = 0;
			if(parent != null) {
				var parentBounds = parent.GetCellBounds(parentColumn, parentRow, cellOptions, fit, true);
				left += parentBounds.X;
				top += parentBounds.Y;
				baseLeft += parentBounds.X;
				offsetX = (availableSize.W - usedSize.W) / 2;
				if(offsetX < 0) {
					offsetX = 0;
				}
				offsetY = (availableSize.H - usedSize.H) / 2;
				if(offsetY < 0) {
					offsetY = 0;
				}
			}
			left += CellPadding.Left;
			top += CellPadding.Top;
			baseLeft += CellPadding.Left;
			if(fit) {
				left += offsetX;
				top += offsetY;
				// Left alignment only logs and keeps the centred position; other values leave the
				// bounds unchanged.
				switch(options?.Alignment) {
					case TrackAlignment.Left:
					Log2.LogNoteI(null);
					break;
					case TrackAlignment.Right:
					if(specifiedWidth.HasValue && specifiedWidth.Value < fullWidth) {
						left = baseLeft + fullWidth - specifiedWidth.Value;
						width = specifiedWidth.Value;
					}
					break;
				}
			}
			return new Dimension(left, top, width, height);
		}
		/// <summary>
		/// Takes the unspanned bounds of the first and last cells and pushes them back out by cell
		/// padding and grid padding on each side. An empty grid returns a default Dimension.
		/// </summary>
		public Dimension GetGridBounds() {
			if(ColumnCount() <= 0 || RowCount() <= 0) {
				return new Dimension();
			}
			var first = this.GetCellBounds(0, 0, cellOptions, true, false);
			var last = this.GetCellBounds(ColumnCount() - 1, RowCount() - 1, cellOptions, true, false);
			float left = first.Left - Padding.Left - CellPadding.Left;
			float top = first.Top - Padding.Top - CellPadding.Top;
			float right = last.Right + CellPadding.Right + Padding.Right;
			float bottom = last.Bottom + CellPadding.Bottom + Padding.Bottom;
			return new Dimension(left, top, right - left, bottom - top);
		}
		#endregion
		#endregion
		private void Trace(string message, sbyte level = 1) {
		}
	}
}
