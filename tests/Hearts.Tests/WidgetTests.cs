using System.Collections.Generic;
using App.Menus;
using App.Widgets;
using Engine;
using Utilities;
using Xunit;

namespace Hearts.Tests
{
    public class WidgetTests : IClassFixture<WindowProfileFixture>
    {
        private readonly WindowManager manager;

        public WidgetTests(WindowProfileFixture fixture)
        {
            this.manager = new WindowManager(fixture.Profile);
        }

        private ChatSource NewTable(float height = 100f)
        {
            return new ChatSource(this.manager, "Table", null, "MWIN_TEXBUT_NONE", 0f, 0f, 200f, height);
        }

        [Fact]
        public void LayoutSettersStoreTheCaptionStyle()
        {
            Button button = new Button(this.manager, "Label", null, Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Text", 0f, 0f, 100f, 20f);
            button.B(0f, 0.5f, 1f, 0.8f);
            button.b(1.1f, 1.2f);
            button.A(TextRenderer.HorizontalAlign.Right);
            Assert.Equal(new ColourRGBA(0f, 0.5f, 1f, 0.8f), button.BaseColour);
            Assert.Equal(1.1f, button.TextScaleX);
            Assert.Equal(1.2f, button.TextScaleY);
            Assert.Equal(TextRenderer.HorizontalAlign.Right, button.Alignment);
        }

        [Fact]
        public void AlphaTravelsWithTheColourOverride()
        {
            Button button = new Button(this.manager, "Label", null, Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Text", 0f, 0f, 100f, 20f);
            Assert.Equal(1f, button.GetAlpha());
            button.n(0.4f);
            Assert.Equal(0.4f, button.Bg());
        }

        [Fact]
        public void TableAddsRowsAndSelectsOne()
        {
            ChatSource table = this.NewTable();
            table.SetColumnCount(2);
            Assert.Equal(0, table.AddRow(new string[] { "a", "1" }, true));
            Assert.Equal(1, table.A(new string[] { "b", "2" }, true));
            Assert.Equal(2, table.GetCount());
            Assert.Equal("b", table.GetCellText(1, 0));
            table.SelectRow(1, 0, false, 0);
            Assert.Equal(1, table.GetSelectedRow());
            table.SelectRow(5, 0, false, 0);
            Assert.Equal(1, table.GetSelectedRow());
            table.ClearRows();
            Assert.Equal(0, table.L());
            Assert.Equal(-1, table.GetSelectedRowI_or_MINUS1());
        }

        [Fact]
        public void ColumnWidthsArePercentagesOfTheTable()
        {
            ChatSource table = this.NewTable();
            table.SetColumnWidths(new int[] { 25, 75 });
            table.AddRow(new string[] { "x", "y" }, true);
            Dimension first;
            Dimension second;
            Assert.True(table.GetCellBounds(0, 0, out first));
            Assert.True(table.GetCellBounds(0, 1, out second));
            Assert.Equal(50f, first.W, 3);
            Assert.Equal(first.X + 50f, second.X, 3);
            Assert.Equal(150f, second.W, 3);
            Assert.False(table.GetCellBounds(0, 2, out first));
        }

        [Fact]
        public void RowBoundsSpanAllColumnsOfAShownRow()
        {
            ChatSource table = this.NewTable();
            table.SetColumnWidths(new int[] { 25, 75 });
            table.AddRow(new string[] { "x", "y" }, true);
            Dimension row;
            Dimension first;
            Assert.True(table.A(0, out row));
            Assert.True(table.GetCellBounds(0, 0, out first));
            Assert.Equal(first.X, row.X, 3);
            Assert.Equal(200f, row.W, 3);
            Assert.False(table.A(3, out row));
        }

        [Fact]
        public void FixedRowsScrollAndClampToTheLastPage()
        {
            ChatSource table = this.NewTable();
            table.SetColumnCount(1);
            table.SetSizing(GridControl.ColumnSizeMode.FixedRows, 4, null);
            for (int i = 0; i < 10; i++)
            {
                table.AddRow(new string[] { i.ToString() }, true);
            }
            Assert.Equal(4, table.GetVisibleRowCount());
            table.ScrollToRow(9);
            Assert.Equal(6, table.P());
            Assert.Equal(9, table.p());
            Assert.False(table.IsRowVisible(5));
            table.SetScrollOffset(50f);
            Assert.Equal(6f, table.GetScrollOffset());
            table.B(-3);
            Assert.Equal(0, table.P());
        }

        [Fact]
        public void StyleMarkersSplitTheText()
        {
            int style = 0;
            List<DetailsBox.Segment> parts = DetailsBox.ParseStyles("<1<Game length: >2>100", ref style);
            Assert.Equal(2, parts.Count);
            Assert.Equal(1, parts[0].Style);
            Assert.Equal("Game length: ", parts[0].Text);
            Assert.Equal(2, parts[1].Style);
            Assert.Equal("100", parts[1].Text);
            Assert.Equal(2, style);
            Assert.Equal("a<b", DetailsBox.ParseStyles("a<b", ref style)[0].Text);
            parts = DetailsBox.ParseStyles("<1>created by", ref style);
            Assert.Equal("created by", parts[0].Text);
            Assert.Equal(1, style);
        }

        [Fact]
        public void SliderValueStaysWithinItsRange()
        {
            SliderControl slider = new SliderControl(this.manager, "Slider", null, "MWIN_TEXBUT_DEFAULT", "", 0f, 0f, 200f, 20f);
            slider.SetFloatRange(0f, 10f);
            slider.SetFloatValue(15f, false);
            Assert.Equal(10f, slider.k());
            slider.SetFloatValue(-5f, false);
            Assert.Equal(0f, slider.GetFloat());
            slider.MoveBy(0.25f, true);
            Assert.Equal(2.5f, slider.GetFloat(), 3);
        }

        /// <summary>A whole-number slider of 0 to 5 given no steps: the fine (Down) and coarse (Right) arrow keys each move it by 1.</summary>
        [Fact]
        public void ArrowKeysStepAWholeNumberSliderOfASmallRange()
        {
            Slider slider = new Slider(this.manager, "Slider", null, "MWIN_TEXBUT_DEFAULT", "", 0f, 0f, 200f, 20f);
            slider.SetEnabled(true);
            slider.ApplyIntRange(0, 5, 0, 0);
            slider.Press();
            slider.HandleKey(KeyCode.mh);
            Assert.Equal(1d, slider.Value());
            slider.HandleKey(KeyCode.ng);
            Assert.Equal(2d, slider.Value());
        }

        [Fact]
        public void ColourPickerStepsThroughItsPaletteAndReports()
        {
            ColourPicker picker = new ColourPicker(this.manager, "Picker", null, "MWIN_TEXBUT_DEFAULT", "", 0f, 0f, 40f, 20f);
            ColourRGB[] palette = new ColourRGB[] { Colour.White, Colour.Black, Colour.Gray };
            List<int> picked = new List<int>();
            picker.A(palette, 1, index => picked.Add(index));
            Assert.Equal(Colour.Black, picker.j());
            picker.Step(1);
            picker.Step(1);
            picker.Step(-1);
            Assert.Equal(new List<int> { 2, 0, 2 }, picked);
            Assert.Equal(Colour.Gray, picker.GetColour());
        }

        [Fact]
        public void CandleTextShowsItsValues()
        {
            CellStyle candle = new CellStyle { Open = 1m, High = 2m, Low = 0.5m, Close = 1.5m, Volume = 10m };
            string text = candle.ToText("N1");
            Assert.Contains("O 1.0", text);
            Assert.Contains("C 1.5", text);
        }

        [Fact]
        public void DraggingTheThumbSetsTheValueWithinItsBounds()
        {
            SliderControl slider = new SliderControl(this.manager, "Slider", null, "MWIN_TEXBUT_DEFAULT", "", 0f, 0f, 200f, 20f);
            slider.SetArrowVisibility(false);
            slider.SetFloatRange(0f, 10f);
            WindowManager.DialogListItem style = slider.Bo();
            float track = 200f - style.Bsh - style.BsK * 2f;
            this.manager.PointerPosition = new Microsoft.Xna.Framework.Vector2(style.BsK + style.Bsh / 2f, 10f);
            slider.Press();
            Assert.True(slider.ProcessAction(0, true, 0, false));
            this.manager.PointerPosition = new Microsoft.Xna.Framework.Vector2(style.BsK + style.Bsh / 2f + track / 2f, 10f);
            Assert.True(slider.UpdateChoice());
            Assert.Equal(5f, slider.GetFloat(), 3);
            this.manager.PointerPosition = new Microsoft.Xna.Framework.Vector2(900f, 10f);
            slider.UpdateChoice();
            Assert.Equal(10f, slider.GetFloat(), 3);
            this.manager.PointerPosition = new Microsoft.Xna.Framework.Vector2(-900f, 10f);
            slider.UpdateChoice();
            Assert.Equal(0f, slider.GetFloat(), 3);
            slider.ProcessAction(0, false, 0, false);
            this.manager.PointerPosition = new Microsoft.Xna.Framework.Vector2(900f, 10f);
            Assert.False(slider.UpdateChoice());
            Assert.Equal(0f, slider.GetFloat(), 3);
        }

        /// <summary>A range bar of 0 to 10 with a minimum span of 2, set to 2 to 8: an end dragged to within 2 of the other stops there, and the other end stays.</summary>
        [Theory]
        [InlineData(-1, 7f, 6f, 8f)]
        [InlineData(1, 3f, 2f, 4f)]
        public void ADraggedRangeEndStopsAtTheMinimumSpanFromTheOtherEnd(int end, float to, float low, float high)
        {
            Button range = new Button(this.manager, "Range", null, Button.ButtonKind.Newline, "MWIN_TEXBUT_DEFAULT", "", 0f, 0f, 200f, 20f);
            range.SetRange(0f, 10f, 2f);
            range.SetRangeWithStyle(2f, 8f, null);
            WindowManager.DialogListItem style = range.Bo();
            float border = style.Bsg * range.@as(), arrow = style.Bsx * range.@as(), thumb = style.BsY * range.@as();
            float bar = (200f - border * 2f - thumb) / 10f, track = (200f - border * 2f - arrow * 2f) / 10f;
            this.manager.PointerPosition = new Microsoft.Xna.Framework.Vector2(end < 0 ? border + 2f * bar + 1f : border + 8f * bar + thumb - 1f, 10f);
            range.Press();
            Assert.True(range.ProcessAction(0, true, 0, false));
            this.manager.PointerPosition = new Microsoft.Xna.Framework.Vector2(border + (end < 0 ? 0f : arrow * 2f) + to * track, 10f);
            range.UpdateChoice();
            Assert.Equal(low, range.Range.Leading, 3);
            Assert.Equal(high, range.Range.Trailing, 3);
        }

        [Fact]
        public void PressThenReleaseRunsTheCallbackOnce()
        {
            int clicks = 0;
            this.manager.a(true);
            Button button = new Button(this.manager, "Ok", null, Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "OK", 0f, 0f, 100f, 20f);
            button.SetListSource(() => clicks++);
            button.Press();
            Assert.True(button.ProcessAction(0, true, 0, false));
            Assert.Equal(Renderer.State.Pressed, button.GetDrawState());
            Assert.Equal(0, clicks);
            button.ProcessAction(0, false, 0, false);
            button.Release();
            Assert.Equal(1, clicks);
            Assert.NotEqual(Renderer.State.Pressed, button.GetDrawState());
            button.ProcessAction(0, false, 0, false);
            Assert.Equal(1, clicks);
        }

        [Fact]
        public void ListTakesItsValueAndClearsForARefill()
        {
            Button list = new Button(this.manager, "List", null, Button.ButtonKind.Slash, "MWIN_TEXBUT_DEFAULT", "", 0f, 0f, 100f, 100f);
            list.A(3, -1, new string[] { "a", "b", "c" });
            list.SetValue<short>(2, button => { });
            Assert.Equal(2, list.by());
            list.q();
            Assert.Equal(0, list.bx());
        }

        [Fact]
        public void AnArrowChoiceTakesNoSelection()
        {
            Button choice = new Button(this.manager, "Passing", null, Button.ButtonKind.Star, "MWIN_TEXBUT_DEFAULT", " ", 0f, 0f, 180f, 30f);
            choice.SetStrings(3, new[] { "Left", "Right", "Across" });
            choice.SetSelected(true);
            choice.SetSelection(-1, 0);
            Assert.Equal(-1, choice.GetSelection());
        }

        [Fact]
        public void AButtonOutsideAGroupContinuesToItsLinkedButton()
        {
            Button info = new Button(this.manager, "Info", null, Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "i", 0f, 0f, 20f, 20f);
            Button row = new Button(this.manager, "Row", null, Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Go", 0f, 0f, 20f, 20f);
            Assert.Null(row.GetNext());
            row.SetNextButton(info);
            Assert.Same(info, row.GetNext());
        }

        [Fact]
        public void ASortableTitlePressSortsAndSendsALinkedCommand()
        {
            this.manager.a(true);
            ChatSource table = this.NewTable();
            table.SetColumnTitles(new string[] { "Name", "Score" });
            table.AddRow(new string[] { "a", "1" }, true);
            List<bool> linked = new List<bool>();
            table.SetActionHandler((host, snapshot, first, second) => linked.Add(snapshot.IsLinked), 0, 0, false);
            this.manager.PointerPosition = new Microsoft.Xna.Framework.Vector2(150f, 1f);
            table.Press();
            table.ProcessAction(0, true, 0, false);
            table.ProcessAction(0, false, 0, false);
            table.Release();
            Assert.Equal(new List<bool> { false }, linked);
            Assert.Equal(0, table.s().CJZ);

            table.SetOptions(true, false, false, true, 0, true, null);
            table.Press();
            table.ProcessAction(0, true, 0, false);
            Assert.Equal(new List<bool> { false, true }, linked);
            Assert.Equal(1, table.s().CJZ);
            Assert.Equal(0, table.s().CJz);
            table.ProcessAction(0, true, 0, false);
            Assert.Equal(1, table.s().CJz);
            Assert.Equal(3, linked.Count);
        }

        [Fact]
        public void RowOptionsSetTheTitleRowAndSelection()
        {
            this.manager.a(true);
            ChatSource table = this.NewTable();
            table.SetColumnTitles(new string[] { "Name" });
            table.AddRow(new string[] { "a" }, true);
            table.A(new ChatSource.RowOptions { CJJ = false, CJk = false });
            Dimension area = table.i();
            Assert.Equal(0f, area.Y);
            this.manager.PointerPosition = new Microsoft.Xna.Framework.Vector2(10f, 5f);
            table.ProcessAction(0, true, 0, false);
            Assert.Equal(-1, table.GetSelectedRow());
            table.A(new ChatSource.RowOptions { CJJ = true, CJk = true });
            Assert.True(table.i().Y > 0f);
            this.manager.PointerPosition = new Microsoft.Xna.Framework.Vector2(10f, table.i().Y + 1f);
            table.ProcessAction(0, true, 0, false);
            Assert.Equal(0, table.GetSelectedRow());
        }

        [Fact]
        public void EnterWithoutAFocusPressesTheWindowsDefaultButton()
        {
            this.manager.a(true);
            this.manager.k();
            Window window = this.manager.N().AddCollection("Main").AddWindow("Win", new Window.WindowOptions { Placement = Window.WindowAnchor2.Standard, X = 0f, Y = 0f, Width = 200f, Height = 100f });
            Button back = window.Bm().A("Back", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Back", 10f, 10f, 50f, 20f);
            Button start = window.Bm().A("Start", Button.ButtonKind.Word, "MWIN_TEXBUT_DEFAULT", "Start", 70f, 10f, 50f, 20f);
            List<Button> pressed = new List<Button>();
            back.SetListSource(() => pressed.Add(back));
            start.SetListSource(() => pressed.Add(start));
            this.manager.HandleKey(KeyCode.Enter, true);
            this.manager.HandleKey(KeyCode.Enter, false);
            Assert.Empty(pressed);
            start.au();
            this.manager.HandleKey(KeyCode.Enter, true);
            this.manager.HandleKey(KeyCode.Enter, false);
            Assert.Equal(new List<Button> { start }, pressed);
        }

        [Fact]
        public void APushButtonsCloseBoxRunsItsActionOnRelease()
        {
            this.manager.a(true);
            this.manager.k();
            Window window = this.manager.N().AddCollection("Main").AddWindow("Win", new Window.WindowOptions { Placement = Window.WindowAnchor2.Standard, X = 0f, Y = 0f, Width = 300f, Height = 200f });
            PushButton panel = window.Bm().C("Panel", "MWIN_TEXBUT_DEFAULT", "Title", 0f, 0f, 200f, 100f);
            int closes = 0;
            panel.SetAction(() => closes++, false);
            panel.Press();
            this.manager.PointerPosition = new Microsoft.Xna.Framework.Vector2(panel.Bounds.X + 5f, panel.Bounds.Y + 50f);
            panel.UpdateChoice();
            Assert.False(panel.ProcessAction(0, false, 0, false));
            WindowManager.DialogListItem item = panel.Bo();
            this.manager.PointerPosition = new Microsoft.Xna.Framework.Vector2(panel.Bounds.X + panel.Bounds.W - item.BTD - item.BTc / 2f, panel.Bounds.Y + 1f);
            panel.UpdateChoice();
            Assert.True(panel.ProcessAction(0, true, 0, false));
            Assert.Equal(0, closes);
            Assert.True(panel.ProcessAction(0, false, 0, false));
            Assert.Equal(1, closes);
        }

        [Fact]
        public void PressingTheColourPickerStepsItsColour()
        {
            this.manager.a(true);
            ColourPicker picker = new ColourPicker(this.manager, "Picker", null, "MWIN_TEXBUT_DEFAULT", "", 0f, 0f, 40f, 20f);
            picker.A(new ColourRGB[] { Colour.White, Colour.Black }, 0, index => { });
            picker.Press();
            picker.ProcessAction(0, true, 0, false);
            picker.ProcessAction(0, false, 0, false);
            Assert.Equal(Colour.Black, picker.GetColour());
        }

        [Fact]
        public void AWideCaptionShrinksToFitWithinItsScaleRange()
        {
            Button button = new Button(this.manager, "Label", null, Button.ButtonKind.Space, "MWIN_TEXBUT_NONE", "Text", 0f, 0f, 100f, 20f);
            button.SetScaleRange(0.5f, 0.9f);
            Assert.Equal(0.5f, button.GetFittedScale(1f, 200f, 100f), 4);
            Assert.Equal(0.5f, button.GetFittedScale(1f, 400f, 100f), 4);
            Assert.Equal(0.8f, button.GetFittedScale(1f, 125f, 100f), 4);
            Assert.Equal(0.9f, button.GetFittedScale(1f, 50f, 100f), 4);
        }

        [Fact]
        public void DetailsLinesStartWhereTheAlignmentPutsThem()
        {
            DetailsBox box = new DetailsBox(this.manager, "Rules", null, "MWIN_TEXBUT_NONE", 10f, 0f, 200f, 40f);
            box.SetWidthFactor(0.5f);
            box.SetTextAlign(TextRenderer.HorizontalAlign.None);
            Assert.Equal(60f, box.GetLineLeft(40f));
            box.SetTextAlign(TextRenderer.HorizontalAlign.Centre);
            Assert.Equal(90f, box.GetLineLeft(40f));
            box.SetTextAlign(TextRenderer.HorizontalAlign.Right);
            Assert.Equal(120f, box.GetLineLeft(40f));
        }

        [Fact]
        public void WrappedTextBreaksIntoLinesWithinTheWidth()
        {
            List<string> lines = WindowManager.WrapLines(text => text.Length * 10f, "Queen of Spades Queen of Spades Jack\nAce", 160f);
            Assert.Equal(new[] { "Queen of Spades", "Queen of Spades", "Jack", "Ace" }, lines);
            Assert.Equal(new[] { "Hearts" }, WindowManager.WrapLines(text => text.Length * 10f, "Hearts", 30f));
        }

        [Fact]
        public void PressedPictureIsInsetTwoUnitsEachSide()
        {
            Assert.Equal(36f / 40f, Button.GetPressScale(40f), 4);
            Assert.Equal(1f, Button.GetPressScale(3f));
        }
    }
}
