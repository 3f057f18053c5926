using System;
using System.Collections.Generic;
using Engine;
using Microsoft.Xna.Framework;
using Utilities;
using App.Menus;

namespace App.Widgets
{
    /// <summary>
    /// A table drawn inside one button: an optional title row, then text rows split into columns
    /// whose widths are percentages of the table width. Rows scroll, one row can be selected, and
    /// a cell can hold a custom drawer or other buttons laid over it.
    /// </summary>
    public class GridControl : Button
    {
        public class GridCellOptions : ChatSource.RowOptions
        {
        }

        public class GridColumnOptions : ChatSource.ColumnOptions
        {
        }

        /// <summary>
        /// The sizing modes under the names the grid's callers use.
        /// </summary>
        public static class ColumnSizeMode
        {
            public const ChatSource.ButtonAnchor CJg = ChatSource.ButtonAnchor.CJg;
            public const ChatSource.ButtonAnchor Fill = ChatSource.ButtonAnchor.Fill;
            public const ChatSource.ButtonAnchor FixedRows = ChatSource.ButtonAnchor.FixedRows;
            public const ChatSource.ButtonAnchor Pixels = ChatSource.ButtonAnchor.Pixels;
            public const ChatSource.ButtonAnchor Scroll = ChatSource.ButtonAnchor.Scroll;
        }

        private class Row
        {
            public LocalizedText[] Cells;
            public ColourRGBA? Colour;
            public float? Scale;
            public ColourRGBA?[] CellColours;
            public Vector2?[] CellScales;
            public ChatSource.CellDrawer[] Drawers;
            public object[] DrawData;
            public Button[] Children;
            public ButtonContainer[] Groups;
            public Vector2?[] Padding;
            public ColourRGBA? BackColour;
            public Renderer.StandardTexture BackTexture;
        }

        private int columnCount;
        private float[] columnWidths = new float[0];
        private TextRenderer.HorizontalAlign[] columnAligns = new TextRenderer.HorizontalAlign[0];
        private Vector2?[] columnScales = new Vector2?[0];
        private ColourRGBA?[] columnTextColours = new ColourRGBA?[0];
        private ColourRGBA?[] columnBackColours = new ColourRGBA?[0];
        private readonly List<Row> rows = new List<Row>();
        private LocalizedText[] titles;
        private bool showTitles = true;
        private float titleScale = 1f;
        private ColourRGBA? titleColour;
        private int selectedRow = -1;
        private float scrollTop;
        private ChatSource.ButtonAnchor sizing = ChatSource.ButtonAnchor.Scroll;
        private int? sizingRows;
        private float? sizingPixels;
        private bool rowsSelectable = true;
        private bool hoverRows;
        private bool sortable;
        private bool showGrid;
        private float gridAlpha = 0.2f;
        private float cellPadding;
        private Vector2? textPadding;
        private Vector2? shadowOffset;
        private bool showBackground = true;
        private float backgroundAlpha = 1f;
        private Vector2 defaultScale = Vector2.One;
        private ColourRGBA? defaultColour;
        private readonly ChatSource.RankingTableState sortState = new ChatSource.RankingTableState();

        public GridControl(WindowManager host, string name, ButtonContainer container, string texture, float x, float y, float width, float height) : base(host, name, container, Button.ButtonKind.Tab, texture, "", x, y, width, height)
        {
            this.IsInitialised = true;
        }

        //  Columns

        public void SetColumnCount(int count)
        {
            if (count < 0)
            {
                count = 0;
            }
            this.columnCount = count;
            Array.Resize(ref this.columnWidths, count);
            Array.Resize(ref this.columnAligns, count);
            Array.Resize(ref this.columnScales, count);
            Array.Resize(ref this.columnTextColours, count);
            Array.Resize(ref this.columnBackColours, count);
            for (int i = 0; i < count; i++)
            {
                if (this.columnWidths[i] <= 0f)
                {
                    this.columnWidths[i] = 100f / count;
                }
            }
        }

        public int GetColumnCount()
        {
            return this.columnCount;
        }

        /// <summary>
        /// Widths are percentages of the table width; a longer list also sets the column count.
        /// </summary>
        public void SetColumnWidths(int[] widths)
        {
            if (widths == null)
            {
                return;
            }
            if (widths.Length > this.columnCount)
            {
                this.SetColumnCount(widths.Length);
            }
            for (int i = 0; i < widths.Length; i++)
            {
                this.columnWidths[i] = widths[i];
            }
        }

        public void SetColumnWidth(int column, int width, bool percent)
        {
            if (column < 0 || column >= this.columnCount)
            {
                Log2.LogStep("Bad column: " + column.ToString());
                return;
            }
            this.columnWidths[column] = percent || this.Bounds.W <= 0f ? width : width * 100f / this.Bounds.W;
        }

        public void SetColumnAlignment(int column, TextRenderer.HorizontalAlign align)
        {
            if (column >= 0 && column < this.columnCount)
            {
                this.columnAligns[column] = align;
            }
        }

        public void SetColumnScale(int column, float scaleX, float scaleY)
        {
            if (column >= 0 && column < this.columnCount)
            {
                this.columnScales[column] = new Vector2(scaleX, scaleY);
            }
        }

        public void SetColumnColour(int column, ColourRGBA? background, ColourRGBA? text)
        {
            if (column >= 0 && column < this.columnCount)
            {
                this.columnBackColours[column] = background;
                this.columnTextColours[column] = text;
            }
        }

        public void SetColumnStyle(int column, float scaleX, float scaleY, float red, float green, float blue, float alpha)
        {
            this.SetColumnScale(column, scaleX, scaleY);
            this.SetColumnColour(column, null, new ColourRGBA(red, green, blue, alpha));
        }

        /// <summary>
        /// Scale and colour of every cell that has no column or row setting of its own.
        /// </summary>
        public void SetCellStyle(float scaleX, float scaleY, float red, float green, float blue, float alpha)
        {
            this.defaultScale = new Vector2(scaleX, scaleY);
            this.defaultColour = new ColourRGBA(red, green, blue, alpha);
        }

        public void SetColumnTitles(string[] names)
        {
            if (names == null)
            {
                this.titles = null;
                return;
            }
            LocalizedText[] texts = new LocalizedText[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                texts[i] = new LocalizedText(names[i]);
            }
            this.SetColumnTitles(texts);
        }

        public void SetColumnTitles(LocalizedText[] names)
        {
            this.titles = names;
            if (names != null && names.Length > this.columnCount)
            {
                this.SetColumnCount(names.Length);
            }
        }

        public void ShowHeader(bool show)
        {
            this.showTitles = show;
        }

        private bool HasTitleRow()
        {
            return this.showTitles && this.titles != null;
        }

        public void SetColumnAligns(TextRenderer.HorizontalAlign[] aligns)
        {
            for (int i = 0; aligns != null && i < aligns.Length && i < this.columnCount; i++)
            {
                this.columnAligns[i] = aligns[i];
            }
        }

        //  Rows

        public int GetRowCount()
        {
            return this.rows.Count;
        }

        public int AddRow(string[] cells, bool refresh)
        {
            Row row = new Row();
            this.rows.Add(row);
            this.SetRowTexts(this.rows.Count - 1, cells, refresh);
            return this.rows.Count - 1;
        }

        public int AddEmptyRow()
        {
            return this.AddRow(new string[0], false);
        }

        public void SetRowTexts(int row, string[] cells, bool refresh)
        {
            if (!this.IsRow(row))
            {
                return;
            }
            int count = Math.Max(this.columnCount, cells == null ? 0 : cells.Length);
            Row target = this.rows[row];
            target.Cells = new LocalizedText[count];
            for (int i = 0; cells != null && i < cells.Length; i++)
            {
                target.Cells[i] = cells[i] == null ? null : new LocalizedText(cells[i]);
            }
            if (refresh)
            {
                this.ClampScroll();
            }
        }

        public void SetCellText(int row, int column, string text)
        {
            Row target = this.GetCellRow(row, column);
            if (target != null)
            {
                target.Cells[column] = new LocalizedText(text);
            }
        }

        public string GetCellText(int row, int column)
        {
            Row target = this.GetCellRow(row, column);
            return target == null ? null : TextExtensions.Text(target.Cells[column]);
        }

        public void SetRowColour(int row, ColourRGBA? colour)
        {
            if (row == -1)
            {
                this.titleColour = colour;
            }
            else if (this.IsRow(row))
            {
                this.rows[row].Colour = colour;
            }
        }

        public void SetRowBackground(int row, ColourRGBA? colour, Renderer.StandardTexture texture)
        {
            if (this.IsRow(row))
            {
                this.rows[row].BackColour = colour;
                this.rows[row].BackTexture = texture;
            }
        }

        public void SetRowScale(int row, float scale)
        {
            if (row == -1)
            {
                this.titleScale = scale;
            }
            else if (this.IsRow(row))
            {
                this.rows[row].Scale = scale;
            }
        }

        public void SetCellColour(int row, int column, ColourRGBA? colour)
        {
            Row target = this.GetCellRow(row, column);
            if (target != null)
            {
                target.CellColours = EnsureSize(target.CellColours, target.Cells.Length);
                target.CellColours[column] = colour;
            }
        }

        /// <summary>
        /// A text scale for one cell, in place of its column's; null goes back to the column's.
        /// </summary>
        public void SetCellScale(int row, int column, Vector2? scale)
        {
            Row target = this.GetCellRow(row, column);
            if (target != null)
            {
                target.CellScales = EnsureSize(target.CellScales, target.Cells.Length);
                target.CellScales[column] = scale;
            }
        }

        public void SetCellDrawer(int row, int column, ChatSource.CellDrawer drawer, object data)
        {
            Row target = this.GetCellRow(row, column);
            if (target != null)
            {
                target.Drawers = EnsureSize(target.Drawers, target.Cells.Length);
                target.DrawData = EnsureSize(target.DrawData, target.Cells.Length);
                target.Drawers[column] = drawer;
                target.DrawData[column] = data;
            }
        }

        /// <summary>
        /// Lays a button over a cell; it is moved with the row and hidden while the row is out of
        /// view.
        /// </summary>
        public void SetCellButton(int row, int column, Button child, Vector2? padding)
        {
            this.SetCellOverlay(row, column, child, null, padding);
        }

        public void SetCellButtons(int row, int column, ButtonContainer group, Vector2? padding)
        {
            this.SetCellOverlay(row, column, null, group, padding);
        }

        /// <summary>
        /// A cell holds one overlay: a button or a group of buttons. A button made in no group joins
        /// the list's own group, which draws it above the list and gives it its clicks.
        /// </summary>
        private void SetCellOverlay(int row, int column, Button child, ButtonContainer group, Vector2? padding)
        {
            Row target = this.GetCellRow(row, column);
            if (target != null)
            {
                if (child != null && child.Group == null && this.Group != null)
                {
                    child.Group = this.Group;
                    child.Controller = this.Group.xU;
                    this.Group.Buttons.Add(child);
                }
                target.Children = EnsureSize(target.Children, target.Cells.Length);
                target.Groups = EnsureSize(target.Groups, target.Cells.Length);
                target.Padding = EnsureSize(target.Padding, target.Cells.Length);
                target.Children[column] = child;
                target.Groups[column] = group;
                target.Padding[column] = padding;
                this.PlaceChildren();
            }
        }

        public void ClearRows()
        {
            foreach (Row row in this.rows)
            {
                foreach (Button child in row.Children ?? new Button[0])
                {
                    this.Group?.Remove(child);
                }
            }
            this.rows.Clear();
            this.selectedRow = -1;
            this.scrollTop = 0f;
        }

        public override void Reset()
        {
            this.ClearRows();
        }

        //  Selection and scrolling

        public void SetSelectable(bool selectable, bool scrollable)
        {
            this.rowsSelectable = selectable;
            this.Pager.IsScrollable = scrollable;
        }

        /// <summary>
        /// -1 clears the selection. notify other than 0 runs the button's action when the selection
        /// changed; show scrolls the row into view.
        /// </summary>
        public void SelectRow(int row, sbyte notify, bool show, sbyte source)
        {
            if (row < -1 || row >= this.rows.Count)
            {
                Log2.LogStep("Bad row: " + row.ToString());
                return;
            }
            bool changed = row != this.selectedRow;
            this.selectedRow = row;
            if (show && row >= 0)
            {
                this.ScrollToRow(row);
            }
            if (changed && notify != 0)
            {
                this.Activate(null);
            }
        }

        public int GetSelectedRow()
        {
            return this.selectedRow;
        }

        public int GetVisibleRowCount()
        {
            float height = this.GetRowHeight();
            if (height <= 0f)
            {
                return 0;
            }
            return Math.Max(1, (int)(this.GetRowsArea().H / height));
        }

        public int GetFirstVisibleRow()
        {
            return (int)this.scrollTop;
        }

        public int GetLastVisibleRow()
        {
            return Math.Min(this.rows.Count, this.GetFirstVisibleRow() + this.GetVisibleRowCount()) - 1;
        }

        public float GetScrollOffset()
        {
            return this.scrollTop;
        }

        public void SetScrollOffset(float offset)
        {
            this.scrollTop = offset;
            this.ClampScroll();
        }

        public void ScrollToRow(int row)
        {
            if (row < this.GetFirstVisibleRow())
            {
                this.SetScrollOffset(row);
            }
            else if (row > this.GetLastVisibleRow())
            {
                this.SetScrollOffset(row - this.GetVisibleRowCount() + 1);
            }
        }

        public void ScrollToEnd()
        {
            this.SetScrollOffset(this.rows.Count);
        }

        public bool IsRowVisible(int row)
        {
            return this.IsRow(row) && row >= this.GetFirstVisibleRow() && row <= this.GetLastVisibleRow();
        }

        private void ClampScroll()
        {
            float limit = Math.Max(0, this.rows.Count - this.GetVisibleRowCount());
            if (this.scrollTop > limit)
            {
                this.scrollTop = limit;
            }
            if (this.scrollTop < 0f)
            {
                this.scrollTop = 0f;
            }
            this.PlaceChildren();
        }

        public ChatSource.RankingTableState GetSortState()
        {
            return this.sortState;
        }

        //  Layout

        /// <summary>
        /// Pixels gives a row height; FixedRows and CJg fit the given number of rows; Fill shares
        /// the height among the rows present; the other modes use the standard button height and
        /// place a short table at the top, middle or bottom.
        /// </summary>
        public void SetSizing(ChatSource.ButtonAnchor mode, int? rowCount, float? rowHeight)
        {
            this.sizing = mode;
            this.sizingRows = rowCount;
            this.sizingPixels = rowHeight;
            this.ClampScroll();
        }

        public void SetCellPadding(int padding)
        {
            this.cellPadding = padding;
        }

        /// <summary>
        /// Behaviour; null keeps a setting. titles shows the title row (the tables with column
        /// titles pass true), hover lights the row under the pointer, selectable lets a press
        /// select a row, sortable makes a press on a title send the list's command as a linked
        /// event (the rankings re-sort on it). Every caller passes false/0/null for third, mode
        /// and seventh, the plain behaviour.
        /// </summary>
        public void SetOptions(bool? titles, bool? hover, bool? third, bool? selectable, sbyte? mode, bool? sortable, float? seventh)
        {
            this.showTitles = titles ?? this.showTitles;
            this.hoverRows = hover ?? this.hoverRows;
            this.rowsSelectable = selectable ?? this.rowsSelectable;
            this.sortable = sortable ?? this.sortable;
        }

        /// <summary>
        /// Appearance, in groups of a switch and its values; null keeps a setting. padding with
        /// paddingX/Y insets the text of each cell; shadow with shadowX/Y (1,1 when null) draws a
        /// dark copy of the text under it; background with backgroundAlpha draws (or, false,
        /// leaves out) the button's own skin behind the table; grid with gridAlpha draws a line
        /// under each row. Every caller passes 0 or null for a4 and a12..a14.
        /// </summary>
        public void SetStyle(bool? padding, float? paddingX, float? paddingY, float? a4, bool? shadow, float? shadowX, float? shadowY, bool? background, float? backgroundAlpha, bool? grid, float? gridAlpha, object a12, object a13, object a14)
        {
            if (padding.HasValue)
            {
                this.textPadding = padding.Value ? new Vector2(paddingX ?? this.textPadding?.X ?? 0f, paddingY ?? this.textPadding?.Y ?? 0f) : (Vector2?)null;
            }
            if (shadow.HasValue)
            {
                this.shadowOffset = shadow.Value ? new Vector2(shadowX ?? 1f, shadowY ?? 1f) : (Vector2?)null;
            }
            this.showBackground = background ?? this.showBackground;
            this.backgroundAlpha = backgroundAlpha ?? this.backgroundAlpha;
            this.showGrid = grid ?? this.showGrid;
            this.gridAlpha = gridAlpha ?? this.gridAlpha;
        }

        /// <summary>
        /// Brings the scroll position and the buttons laid over cells up to date.
        /// </summary>
        public void Refresh(bool show)
        {
            this.ClampScroll();
            if (show && this.selectedRow >= 0)
            {
                this.ScrollToRow(this.selectedRow);
            }
        }

        /// <summary>
        /// The first four behaviour switches of SetOptions, in its order.
        /// </summary>
        public void SetRowOptions(ChatSource.RowOptions options)
        {
            this.SetOptions(options.CJJ, options.CJj, options.CJK, options.CJk, null, null, null);
        }

        /// <summary>
        /// The first two appearance switches of SetStyle (padding, shadow), in its order.
        /// </summary>
        public void SetColumnOptions(ChatSource.ColumnOptions options)
        {
            this.SetStyle(options.CJo, null, null, null, options.CJQ, null, null, null, null, null, null, null, null, null);
        }

        private float GetRowHeight()
        {
            Dimension area = this.GetContentArea();
            switch (this.sizing)
            {
                case ChatSource.ButtonAnchor.Pixels:
                    return this.sizingPixels ?? this.GetStandardRowHeight();
                case ChatSource.ButtonAnchor.FixedRows:
                case ChatSource.ButtonAnchor.CJg:
                    if (this.sizingRows.HasValue && this.sizingRows.Value > 0)
                    {
                        return area.H / (this.sizingRows.Value + (this.HasTitleRow() ? 1 : 0));
                    }
                    return this.GetStandardRowHeight();
                case ChatSource.ButtonAnchor.Fill:
                    return area.H / Math.Max(1, this.rows.Count + (this.HasTitleRow() ? 1 : 0));
            }
            return this.sizingPixels ?? this.GetStandardRowHeight();
        }

        private float GetStandardRowHeight()
        {
            WindowManager.DialogListItem metrics = this.GetMetrics();
            return metrics != null && metrics.BSz > 0f ? metrics.BSz * this.aT() : 20f;
        }

        private Dimension GetContentArea()
        {
            return DimensionExtensions.Deflate(in this.Bounds, this.cellPadding);
        }

        /// <summary>
        /// The area of the rows: the content less the title row.
        /// </summary>
        public Dimension GetRowsArea()
        {
            Dimension area = this.GetContentArea();
            if (this.HasTitleRow())
            {
                float height = this.GetRowHeight();
                area.Y += height;
                area.H -= height;
            }
            return area;
        }

        private float GetRowsTop()
        {
            Dimension area = this.GetRowsArea();
            float used = (this.rows.Count - this.GetFirstVisibleRow()) * this.GetRowHeight();
            if (used >= area.H)
            {
                return area.Y;
            }
            switch (this.sizing)
            {
                case ChatSource.ButtonAnchor.Centre:
                case ChatSource.ButtonAnchor.Middle:
                    return area.Y + (area.H - used) / 2f;
                case ChatSource.ButtonAnchor.Bottom:
                    return area.Y + area.H - used;
            }
            return area.Y;
        }

        private void GetColumnSpan(int column, out float x, out float width)
        {
            Dimension area = this.GetContentArea();
            float total = 0f;
            for (int i = 0; i < this.columnCount; i++)
            {
                total += Math.Max(0f, this.columnWidths[i]);
            }
            if (total <= 0f)
            {
                total = 1f;
            }
            x = area.X;
            for (int i = 0; i < column; i++)
            {
                x += Math.Max(0f, this.columnWidths[i]) * area.W / total;
            }
            width = Math.Max(0f, this.columnWidths[column]) * area.W / total;
        }

        /// <summary>
        /// False for a row that is out of view or a column that does not exist.
        /// </summary>
        public bool GetCellBounds(int row, int column, out Dimension bounds)
        {
            bounds = default(Dimension);
            if (!this.IsRowVisible(row) || column < 0 || column >= this.columnCount)
            {
                return false;
            }
            float x;
            float width;
            this.GetColumnSpan(column, out x, out width);
            float height = this.GetRowHeight();
            bounds = new Dimension(x, this.GetRowsTop() + (row - this.GetFirstVisibleRow()) * height, width, height);
            return true;
        }

        /// <summary>
        /// The area of a shown row across all its columns.
        /// </summary>
        public bool GetRowBounds(int row, out Dimension bounds)
        {
            Dimension last;
            if (!this.GetCellBounds(row, 0, out bounds) || !this.GetCellBounds(row, this.columnCount - 1, out last))
            {
                return false;
            }
            bounds.W = last.X + last.W - bounds.X;
            return true;
        }

        public int GetRowAt(float y)
        {
            float height = this.GetRowHeight();
            if (height <= 0f || y < this.GetRowsTop())
            {
                return -1;
            }
            int row = this.GetFirstVisibleRow() + (int)((y - this.GetRowsTop()) / height);
            return this.IsRowVisible(row) ? row : -1;
        }

        private void PlaceChildren()
        {
            for (int row = 0; row < this.rows.Count; row++)
            {
                Row target = this.rows[row];
                for (int column = 0; column < this.columnCount; column++)
                {
                    Button child = target.Children != null && column < target.Children.Length ? target.Children[column] : null;
                    ButtonContainer group = target.Groups != null && column < target.Groups.Length ? target.Groups[column] : null;
                    if (child == null && group == null)
                    {
                        continue;
                    }
                    Dimension cell;
                    bool visible = this.GetCellBounds(row, column, out cell);
                    if (visible && target.Padding[column].HasValue)
                    {
                        cell = DimensionExtensions.Deflate(in cell, target.Padding[column].Value.X, target.Padding[column].Value.Y);
                    }
                    if (child != null)
                    {
                        PlaceChild(child, visible, in cell);
                    }
                    if (group != null)
                    {
                        foreach (Button button in group.Buttons)
                        {
                            PlaceChild(button, visible, in cell);
                        }
                    }
                }
            }
        }

        private static void PlaceChild(Button child, bool visible, in Dimension cell)
        {
            child.SetVisible(visible);
            if (visible)
            {
                child.SetBoundsFromArea(in cell);
            }
        }

        //  Drawing

        /// <summary>
        /// Clips drawing to the rows while a draw handler paints into the cells.
        /// </summary>
        public void BeginCellDrawing(bool includeTitle)
        {
            this.SetClip(includeTitle ? this.GetContentArea() : this.GetRowsArea());
        }

        public void EndCellDrawing()
        {
            this.SetClip(null);
        }

        public float GetDrawAlpha()
        {
            ColourRGBA? tint = this.A(this.GetTint());
            return tint.HasValue ? tint.Value.A : 1f;
        }

        internal override void Draw()
        {
            Renderer.State state = this.GetDrawState();
            if (this.showBackground)
            {
                ColourRGBA? colourOverride = this.OverlayColour;
                if (this.backgroundAlpha < 1f)
                {
                    this.OverlayColour = (colourOverride ?? ColourRGBA.a(1f)).MultiplyAlpha(this.backgroundAlpha);
                }
                this.DrawBackground(state);
                this.OverlayColour = colourOverride;
            }
            TextRenderer renderer = this.GetTextRenderer();
            if (renderer != null && this.columnCount > 0)
            {
                WindowManager.DialogListItem metrics = this.GetMetrics();
                float padding = this.textPadding?.X ?? (metrics != null ? metrics.Bsd : 0f);
                int hovered = this.GetHoveredRow();
                float height = this.GetRowHeight();
                if (this.HasTitleRow())
                {
                    Dimension area = this.GetContentArea();
                    this.DrawRowCells(renderer, this.titles, null, -1, area.Y, height, padding, this.titleColour, this.titleScale);
                }
                this.BeginCellDrawing(false);
                int last = this.GetLastVisibleRow();
                for (int row = this.GetFirstVisibleRow(); row <= last; row++)
                {
                    float y = this.GetRowsTop() + (row - this.GetFirstVisibleRow()) * height;
                    if (this.rows[row].BackColour.HasValue)
                    {
                        this.Host.Textures.DrawStdButton(this.rows[row].BackTexture, Renderer.State.Normal, new Dimension(this.GetContentArea().X, y, this.GetContentArea().W, height), this.A(this.rows[row].BackColour));
                    }
                    if (row == this.selectedRow && this.rowsSelectable)
                    {
                        this.Host.Textures.DrawStdButton(Renderer.StandardTexture.ListOpenSel, Renderer.State.High, new Dimension(this.GetContentArea().X, y, this.GetContentArea().W, height), this.A(this.GetTint()));
                    }
                    else if (row == hovered)
                    {
                        this.Host.Textures.DrawStdButton(Renderer.StandardTexture.ListOpenSel, Renderer.State.Normal, new Dimension(this.GetContentArea().X, y, this.GetContentArea().W, height), this.A(this.GetTint()));
                    }
                }
                this.EndCellDrawing();
                //  The draw handler paints behind the cell texts (progress bars under the names).
                this.DrawForeground(state);
                this.BeginCellDrawing(false);
                for (int row = this.GetFirstVisibleRow(); row <= last; row++)
                {
                    float y = this.GetRowsTop() + (row - this.GetFirstVisibleRow()) * height;
                    this.DrawRowCells(renderer, this.rows[row].Cells, this.rows[row], row, y, height, padding, this.rows[row].Colour, this.rows[row].Scale ?? 1f);
                }
                this.EndCellDrawing();
                this.PrepareTextRenderer();
                return;
            }
            this.DrawForeground(state);
        }

        private void DrawRowCells(TextRenderer renderer, LocalizedText[] cells, Row row, int rowIndex, float y, float height, float padding, ColourRGBA? rowColour, float rowScale)
        {
            for (int column = 0; column < this.columnCount; column++)
            {
                float x;
                float width;
                this.GetColumnSpan(column, out x, out width);
                Dimension cell = new Dimension(x, y, width, height);
                Dimension textArea = this.textPadding.HasValue ? DimensionExtensions.Deflate(in cell, 0f, this.textPadding.Value.Y) : cell;
                ColourRGBA? colour = row != null && row.CellColours != null && column < row.CellColours.Length ? row.CellColours[column] : null;
                colour = colour ?? rowColour ?? this.columnTextColours[column] ?? this.defaultColour ?? this.BaseColour;
                colour = this.A(colour);
                if (this.columnBackColours[column].HasValue)
                {
                    this.Host.Textures.DrawStdButton(Renderer.StandardTexture.White, Renderer.State.Normal, cell, this.columnBackColours[column]);
                }
                LocalizedText text = cells != null && column < cells.Length ? cells[column] : null;
                if (row != null && row.Drawers != null && column < row.Drawers.Length && row.Drawers[column] != null)
                {
                    row.Drawers[column](this as ChatSource, rowIndex, column, text, cell, colour, row.DrawData[column]);
                    continue;
                }
                if (!TextExtensions.HasText(text))
                {
                    continue;
                }
                Vector2? cellScale = row != null && row.CellScales != null && column < row.CellScales.Length ? row.CellScales[column] : null;
                Vector2 scale = (cellScale ?? this.columnScales[column] ?? this.defaultScale) * rowScale;
                renderer.SetScale(this.TextScaleX * scale.X * this.@as(), this.TextScaleY * scale.Y * this.aT());
                if (this.shadowOffset.HasValue)
                {
                    Dimension shadowArea = textArea;
                    shadowArea.X += this.shadowOffset.Value.X;
                    shadowArea.Y += this.shadowOffset.Value.Y;
                    renderer.SetColourValue(new ColourRGBA(0f, 0f, 0f, colour.Value.A * 0.5f));
                    this.Host.A(this.Layer, this.columnAligns[column], padding, shadowArea, null, text, this.Controller == null || this.Controller.Yz, true, this.WrapText);
                }
                renderer.SetColourValue(colour.Value);
                this.Host.A(this.Layer, this.columnAligns[column], padding, textArea, null, text, this.Controller == null || this.Controller.Yz, true, this.WrapText);
            }
            if (this.showGrid && rowIndex >= 0)
            {
                this.Host.Textures.DrawStdButton(Renderer.StandardTexture.White, Renderer.State.Normal, new Dimension(this.GetContentArea().X, y + height - 1f, this.GetContentArea().W, 1f), this.A(this.BaseColour.MultiplyAlpha(this.gridAlpha)));
            }
        }

        //  Input

        /// <summary>
        /// A press on a row selects it, and the button's own action runs on release as for any
        /// button. On a sortable list a press on the title row sorts by that column (a second
        /// press on the same column reverses the order) and sends the command at once as a
        /// linked event.
        /// </summary>
        internal override bool ProcessAction(sbyte button, bool pressed, byte source, bool secondary)
        {
            if (button == 0 && pressed && this.Host != null)
            {
                Vector2 pointer = this.Host.Mouse;
                (this.tap ??= new TouchTracker(this.Host.Profile)).BeginTouch(0, pointer, false);
                if (this.HasTitleRow() && pointer.Y < this.GetRowsArea().Y)
                {
                    int column = this.GetColumnAt(pointer.X);
                    if (column >= 0 && this.sortable && this.ValidateAction(button, pressed, source))
                    {
                        this.sortState.CJz = (sbyte)(this.sortState.CJZ == column && this.sortState.CJz == 0 ? 1 : 0);
                        this.sortState.CJZ = column;
                        ButtonSnapshot snapshot = this.CreateRequest();
                        snapshot.IsLinked = true;
                        this.Activate(snapshot);
                        return true;
                    }
                }
                else if (this.rowsSelectable)
                {
                    int row = this.GetRowAt(pointer.Y);
                    if (row >= 0)
                    {
                        this.selectedRow = row;
                    }
                }
            }
            this.dragFrom = button == 0 && pressed && this.Host != null ? this.Host.Mouse.Y : (float?)null;
            if (button == 0 && !pressed && this.IsPressed && this.rowsSelectable && this.selectedRow >= 0 && this.ValidateAction(button, pressed, source))
            {
                // The release's command carries the row pressed as its anchor.
                this.IsPressed = false;
                ButtonSnapshot snapshot = this.CreateRequest();
                snapshot.Anchor = this.selectedRow;
                this.Activate(snapshot);
                return true;
            }
            return base.ProcessAction(button, pressed, source, secondary);
        }

        /// <summary>
        /// While the pointer holds the rows, they follow it up or down.
        /// </summary>
        private float? dragFrom;
        private TouchTracker tap;
        internal override bool IsActionHeld()
        {
            return this.dragFrom.HasValue || base.IsActionHeld();
        }
        internal override bool UpdateChoice()
        {
            if (!this.dragFrom.HasValue || this.GetRowHeight() <= 0f)
            {
                return base.UpdateChoice();
            }
            this.SetScrollOffset(this.scrollTop + (this.dragFrom.Value - this.Host.Mouse.Y) / this.GetRowHeight());
            this.dragFrom = this.Host.Mouse.Y;
            // A press the pointer moved past a tap's reach is a drag: the release opens no row.
            this.tap.MoveTouch(this.Host.Mouse);
            this.IsPressed = this.IsPressed && !this.tap.GetActiveSlot().IsCancelled;
            return true;
        }

        internal override bool HandleAnalog(float value)
        {
            if (value == 0f || this.rows.Count <= this.GetVisibleRowCount())
            {
                return base.HandleAnalog(value);
            }
            this.SetScrollOffset(this.scrollTop - value);
            return true;
        }

        /// <summary>
        /// The row under the pointer while hover highlighting is on, else -1.
        /// </summary>
        private int GetHoveredRow()
        {
            Vector2 pointer = this.Host.Mouse;
            if (!this.hoverRows || !DimensionExtensions.ContainsPoint(this.GetRowsArea(), in pointer))
            {
                return -1;
            }
            return this.GetRowAt(pointer.Y);
        }

        private int GetColumnAt(float x)
        {
            for (int column = 0; column < this.columnCount; column++)
            {
                float left;
                float width;
                this.GetColumnSpan(column, out left, out width);
                if (x >= left && x < left + width)
                {
                    return column;
                }
            }
            return -1;
        }

        private bool IsRow(int row)
        {
            return row >= 0 && row < this.rows.Count;
        }

        private Row GetCellRow(int row, int column)
        {
            if (!this.IsRow(row))
            {
                Log2.LogStep("Bad row: " + row.ToString());
                return null;
            }
            Row target = this.rows[row];
            if (column < 0)
            {
                return null;
            }
            if (target.Cells == null || column >= target.Cells.Length)
            {
                LocalizedText[] cells = target.Cells;
                Array.Resize(ref cells, Math.Max(column + 1, this.columnCount));
                target.Cells = cells;
            }
            return target;
        }

        private static T[] EnsureSize<T>(T[] items, int size)
        {
            if (items == null || items.Length < size)
            {
                Array.Resize(ref items, size);
            }
            return items;
        }

        //  The names the callers use
        public void A(int count) => this.SetColumnCount(count);
        public int l() => this.GetColumnCount();
        public void A(int[] widths) => this.SetColumnWidths(widths);
        public void A(int column, int width, bool percent) => this.SetColumnWidth(column, width, percent);
        public void SetColumnAlign(int column, TextRenderer.HorizontalAlign align) => this.SetColumnAlignment(column, align);
        public void A(int column, TextRenderer.HorizontalAlign align) => this.SetColumnAlignment(column, align);
        public void A(int column, float scaleX, float scaleY) => this.SetColumnScale(column, scaleX, scaleY);
        public void a(int column, float scale) => this.SetColumnScale(column, scale, scale);
        public void A(int column, float scaleX, float scaleY, float red, float green, float blue, float alpha) => this.SetColumnStyle(column, scaleX, scaleY, red, green, blue, alpha);
        public void A(float scaleX, float scaleY, float red, float green, float blue, float alpha) => this.SetCellStyle(scaleX, scaleY, red, green, blue, alpha);
        public void A(string[] names) => this.SetColumnTitles(names);
        public bool A(LocalizedText[] names)
        {
            this.SetColumnTitles(names);
            return true;
        }
        public void A(float scale, int row) => this.SetRowScale(row, scale);
        public void A(ColourRGBA colour, int row) => this.SetRowColour(row, colour);
        public int A(string[] cells, bool refresh) => this.AddRow(cells, refresh);
        public int AddRowFromData(string[] cells, bool refresh) => this.AddRow(cells, refresh);
        public int j() => this.AddEmptyRow();
        public int A(int row, string[] cells, bool refresh)
        {
            this.SetRowTexts(row, cells, refresh);
            return row;
        }
        public void A(int row, int column, string text) => this.SetCellText(row, column, text);
        public void A(int row, int column, ColourRGBA? colour) => this.SetCellColour(row, column, colour);
        public void A(int row, int column, Vector2? scale) => this.SetCellScale(row, column, scale);
        public void A(int row, float scale) => this.SetRowScale(row, scale);
        public void A(int row, ColourRGBA? colour) => this.SetRowColour(row, colour);
        public void A(int row, ColourRGBA? colour, Renderer.StandardTexture texture) => this.SetRowBackground(row, colour, texture);
        public void a(int row, ColourRGBA colour) => this.SetRowBackground(row, colour, Renderer.StandardTexture.White);
        public void A(int row, int column, ChatSource.CellDrawer drawer, object data) => this.SetCellDrawer(row, column, drawer, data);
        public void A(int row, int column, Button child, Vector2? padding) => this.SetCellButton(row, column, child, padding);
        public void SetCell(int row, int column, Button child, Vector2? padding) => this.SetCellButton(row, column, child, padding);
        public void Y() => this.Refresh(false);
        public void A(int row, int column, ButtonContainer group, Vector2 padding) => this.SetCellButtons(row, column, group, padding);
        public bool J()
        {
            this.ClearRows();
            return true;
        }
        public void Clear() => this.ClearRows();
        public int L() => this.GetRowCount();
        public new int GetCount() => this.GetRowCount();
        public void SetNewRowHighlighted(int row, sbyte notify, bool show, sbyte source) => this.SelectRow(row, notify, show, source);
        public int GetSelectedRowI_or_MINUS1() => this.GetSelectedRow();
        public new int GetSelectedIndex() => this.GetSelectedRow();
        public int P() => this.GetFirstVisibleRow();
        public int p() => this.GetLastVisibleRow();
        public bool B(int row)
        {
            this.SetScrollOffset(row);
            return true;
        }
        public new void GetText(int row) => this.SetScrollOffset(row);
        public void d(int row) => this.ScrollToRow(row);
        public void b(int row) => this.ScrollToRow(row);
        public void b() => this.Refresh(false);
        public void O() => this.ScrollToEnd();
        public float o() => this.GetScrollOffset();
        public void a(float offset) => this.SetScrollOffset(offset);
        public ChatSource.RankingTableState s() => this.GetSortState();
        public Dimension i() => this.GetRowsArea();
        public void A(ChatSource.ButtonAnchor mode, int? rowCount, float? rowHeight) => this.SetSizing(mode, rowCount, rowHeight);
        public void SetRowSizing(ChatSource.ButtonAnchor mode, int? rowCount, float? rowHeight) => this.SetSizing(mode, rowCount, rowHeight);
        public void SetAnchor(ChatSource.ButtonAnchor mode, int? rowCount = null, float? rowHeight = null) => this.SetSizing(mode, rowCount, rowHeight);
        public void A(bool? first, bool? second, bool? third, bool? selectable, sbyte? mode, bool? sixth, float? seventh = null) => this.SetOptions(first, second, third, selectable, mode, sixth, seventh);
        public void SetBehaviour(bool? first, bool? second, bool? third, bool? selectable, sbyte? mode, bool? sixth, float? seventh) => this.SetOptions(first, second, third, selectable, mode, sixth, seventh);
        /// <summary>
        /// Sets the table up afresh: its rows go, the behaviour is as SetOptions.
        /// </summary>
        public void Configure(bool? first, bool? second, bool? third, bool? selectable, sbyte? mode, bool? sixth, float? seventh)
        {
            this.ClearRows();
            this.SetOptions(first, second, third, selectable, mode, sixth, seventh);
        }
        public void SetupBehaviour(bool? first, bool? second, bool? third, bool? selectable, sbyte? mode, bool? sixth, float? seventh) => this.SetOptions(first, second, third, selectable, mode, sixth, seventh);
        public void A(bool? padding, float? paddingX, float? paddingY, float? a4, bool? shadow, float? shadowX, float? shadowY, bool? background, float? backgroundAlpha, bool? grid, float? gridAlpha, object a12, object a13, object a14) => this.SetStyle(padding, paddingX, paddingY, a4, shadow, shadowX, shadowY, background, backgroundAlpha, grid, gridAlpha, a12, a13, a14);
        public void SetAppearance(bool? padding, float? paddingX, float? paddingY, float? a4, bool? shadow, float? shadowX, float? shadowY, bool? background, float? backgroundAlpha, bool? grid, float? gridAlpha, object a12, object a13, object a14) => this.SetStyle(padding, paddingX, paddingY, a4, shadow, shadowX, shadowY, background, backgroundAlpha, grid, gridAlpha, a12, a13, a14);
        public void SetupAppearance(bool? padding, float? paddingX, float? paddingY, float? a4, bool? shadow, float? shadowX, float? shadowY, bool? background, float? backgroundAlpha, bool? grid, float? gridAlpha, object a12, object a13, object a14) => this.SetStyle(padding, paddingX, paddingY, a4, shadow, shadowX, shadowY, background, backgroundAlpha, grid, gridAlpha, a12, a13, a14);
        public bool A(ChatSource.RowOptions options)
        {
            this.SetRowOptions(options);
            return true;
        }
        public void A(ChatSource.ColumnOptions options) => this.SetColumnOptions(options);
        public void A(bool selectable, bool scrollable) => this.SetSelectable(selectable, scrollable);
        public void c(bool includeTitle) => this.BeginCellDrawing(includeTitle);
        public void AutoUpdateCache_Start(bool includeTitle) => this.BeginCellDrawing(includeTitle);
        public void w() => this.EndCellDrawing();
        public void AutoUpdateCache_Finish() => this.EndCellDrawing();
        public float AlphaStateMod() => this.GetDrawAlpha();
        public bool a(int row, int column, out Dimension bounds) => this.GetCellBounds(row, column, out bounds);
        public bool A(int row, out Dimension bounds) => this.GetRowBounds(row, out bounds);
    }
}
