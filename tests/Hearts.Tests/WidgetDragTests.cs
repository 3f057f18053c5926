using System.Collections.Generic;
using App.Core;
using App.Menus;
using App.Widgets;
using Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Utilities;
using Xunit;

namespace Hearts.Tests
{
    /// <summary>The window layer's drags, the exit-or-windowed question and typed spaces.</summary>
    public class WidgetDragTests : IClassFixture<WindowProfileFixture>
    {
        private sealed class Owner : Control
        {
            public int Commands;
            public Owner(WindowManager manager) : base(manager) { }
            public override bool OnHostReady(WindowManager e) { return true; }
            public override void OnLoad() { }
            public override void OnData(object e) { }
            public override void OnRedraw() { }
            public override void OnEvent(InputEvent e) { }
            public override bool OnCommand(Button e, Button.ButtonSnapshot f) { Commands++; return true; }
        }

        private readonly WindowProfileFixture fixture;

        public WidgetDragTests(WindowProfileFixture fixture)
        {
            this.fixture = fixture;
        }

        private InputEvents.InputEvent Pointer(InputEvents.InputKind kind, float x, float y, bool down = false)
        {
            return new InputEvents.InputEvent { BJZ = kind, BJz = new Vector2(x / fixture.Profile.ScreenMetrics.a().W, y / fixture.Profile.ScreenMetrics.a().H), Bja = down };
        }

        private Window OpenWindow(WindowManager manager, Owner owner = null)
        {
            Window window = manager.N().AddCollection("Main").AddWindow("MainWin", new Window.WindowOptions
            {
                Placement = Window.WindowAnchor2.Standard, X = 100f, Y = 50f, Width = 300f, Height = 200f, Anchor = Window.WindowAnchor.TopLeft
            });
            window.SetOwner(owner ?? new Owner(manager));
            return window;
        }

        /// <summary>Sounds, display, generator sliders: the mouse state keeps the press point while the button is held, the window's moves do not.</summary>
        [Fact]
        public void ADraggedKnobFollowsThePointersMovesWhileHeld()
        {
            WindowManager manager = fixture.OpenManager();
            SliderControl slider = OpenWindow(manager).Bm().A("Volume", "MWIN_TEXBUT_DEFAULT", "", 10f, 10f, 200f, 20f);
            slider.SetArrowVisibility(false);
            slider.SetFloatRange(0f, 10f);
            manager.Update();
            WindowManager.DialogListItem style = slider.Bo();
            Size design = fixture.Profile.ScreenMetrics.a();
            int x = (int)(slider.Extent.X + style.BsK + style.Bsh / 2f), y = (int)slider.Extent.Y + 10;
            int to = x + (int)((200f - style.Bsh - style.BsK * 2f) / 2f);
            InputEvents input = new InputEvents();
            foreach (bool down in new[] { false, true, true })
            {
                List<InputEvents.InputEvent> events = new List<InputEvents.InputEvent>();
                input.Collect(new MouseState(x, y, 0, down ? ButtonState.Pressed : ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released), new Point((int)design.W, (int)design.H), events);
                events.ForEach(e => manager.A(in e));
                manager.Update();
                input.Moved = down ? new Point(to, y) : (Point?)null;
            }
            Assert.Equal(5f, slider.GetFloat(), 0);
        }

        /// <summary>Awards: rows dragged by the pointer scroll, and the release opens no row.</summary>
        [Fact]
        public void DraggedRowsScrollWithoutOpeningTheRowPressed()
        {
            Owner owner = PressMoveAndRelease(50f, out ChatSource list);
            Assert.Equal(2f, list.GetScrollOffset(), 1);
            Assert.Equal(0, owner.Commands);
        }

        /// <summary>Awards: a click whose pointer wobbles a little before the release opens its row, as a still click does.</summary>
        [Fact]
        public void ARowClickWhosePointerWobblesOpensTheRow()
        {
            Assert.Equal(1, PressMoveAndRelease(2f, out _).Commands);
        }

        /// <summary>A press on a row of a ten-row list that shows four, the pointer moved up by the units given, and a frame later the release.</summary>
        private Owner PressMoveAndRelease(float by, out ChatSource list)
        {
            WindowManager manager = fixture.OpenManager();
            Owner owner = new Owner(manager);
            Window window = OpenWindow(manager, owner);
            list = window.Bm().A("Tasks", "MWIN_TEXBUT_NONE", 10f, 10f, 200f, 100f);
            list.SetColumnCount(1);
            list.SetSizing(GridControl.ColumnSizeMode.FixedRows, 4, null);
            list.A(true, true);
            for (int i = 0; i < 10; i++)
            {
                list.AddRow(new string[] { "Award " + i }, true);
            }
            manager.Update();
            float x = list.Extent.X + 50f, y = list.Extent.Y + 90f;
            manager.A(Pointer(InputEvents.InputKind.BJt, x, y));
            manager.A(Pointer(InputEvents.InputKind.BJU, x, y, true));
            manager.A(Pointer(InputEvents.InputKind.BJt, x, y - by));
            fixture.Profile.oj += 0.05;
            manager.Update();
            manager.A(Pointer(InputEvents.InputKind.BJU, x, y - by, false));
            return owner;
        }

        /// <summary>Main menu in full screen: Escape on "exit or windowed?" (asked with a null third text) answers None, which stays.</summary>
        [Fact]
        public void EscapeOnTheExitOrWindowedQuestionAnswersNone()
        {
            WindowManager manager = fixture.OpenManager();
            List<WindowManager.DialogResult> results = new List<WindowManager.DialogResult>();
            manager.aO();
            manager.a("Exit", "Windowed", (string)null);
            manager.C((string)null, "Do you want to exit the game or switch to windowed mode?", result => results.Add(result));
            manager.ao();
            Assert.Null(manager.GetLastDialog().FindButton("DialogButton2"));
            manager.HandleKey(KeyCode.Escape, true);
            manager.HandleKey(KeyCode.Escape, false);
            Assert.Equal(new[] { WindowManager.DialogResult.None }, results);
        }

        /// <summary>New deck's name: the Space key does not press the clicked field (a press sets its caret at the pointer, or closes it with the pointer away).</summary>
        [Fact]
        public void ATypedSpaceStaysBetweenTheWords()
        {
            WindowManager manager = fixture.OpenManager();
            Button name = OpenWindow(manager).Bm().A("Name", Button.ButtonKind.Comma, "MWIN_TEXBUT_DEFAULT", "", 10f, 10f, 200f, 30f);
            fixture.Click(manager, name.Extent.X + 2f, name.Extent.Y + 10f);
            manager.MovePointer(name.Extent.X, name.Extent.Y + 100f);
            foreach (char c in "Deck Two")
            {
                manager.HandleKey((KeyCode)char.ToUpper(c), true);
                manager.HandleChar(c);
                manager.HandleKey((KeyCode)char.ToUpper(c), false);
            }
            Assert.Equal("Deck Two", name.GetText());
        }
    }
}
