using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using App.Widgets;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Utilities;
using Xunit;

[assembly: Xunit.TestCollectionOrderer("Hearts.Tests.FrameLoopFirst", "Hearts.Tests")]

namespace Hearts.Tests
{
    public class DisplayProfileTests
    {
        /// <summary>
        /// MonoGame runs one Game per process here, so this is the only test that opens a window.
        /// </summary>
        private sealed class TinyProfile : DisplayProfile
        {
            public string Hooks = "";
            public int Updates;
            public int Draws;
            public int? ExitCodeWhileRunning = -1;

            public TinyProfile() : base(true, null, null, "HeartsTests", false, null, null)
            {
            }

            protected override bool a() { Hooks += "a"; return true; }
            protected override bool B() { Hooks += "B"; return true; }
            protected override bool C() { Hooks += "C"; return true; }
            protected override void b() { Hooks += "b"; }
            protected override void c() { }
            protected override void D() { }
            protected override void E() { Draws++; }
            protected override void e() { }
            protected override void F() { }
            protected override void f() { Hooks += "f"; }
            protected override void A(bool doUpdateAppTime) { }
            protected override bool A(in InputEvents.InputEvent ev) { return false; }
            protected override App.Menus.StartupSettings GetStartupSettings() { return null; }

            protected override bool d()
            {
                Updates++;
                if (Updates == 10)
                {
                    ExitCodeWhileRunning = ExitCode;
                }
                if (Updates == 20)
                {
                    MacSystemServices.ExitWithCallback(this, 7, null);
                }
                else if (Updates == 200)
                {
                    Exit();
                }
                return true;
            }
        }

        private static List<InputEvents.InputEvent> Collect(InputEvents input, MouseState mouse)
        {
            List<InputEvents.InputEvent> events = new List<InputEvents.InputEvent>();
            input.Collect(mouse, new Point(800, 600), events);
            return events;
        }

        private static MouseState Mouse(int x, int y, bool left)
        {
            return new MouseState(x, y, 0, left ? ButtonState.Pressed : ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
        }

        [Fact]
        public void FrameLoopRunsTheHooksUntilExitWithCallbackSetsTheExitCode()
        {
            DisplayProfile.ExitCode = null;
            TinyProfile profile = new TinyProfile();
            profile.Run();
            Assert.Equal("aBCb", profile.Hooks);
            profile.Dispose();
            Assert.Equal("aBCbf", profile.Hooks);
            Assert.Equal(20, profile.Updates);
            Assert.True(profile.Draws > 0);
            Assert.Null(profile.ExitCodeWhileRunning);
            Assert.Equal(7, DisplayProfile.ExitCode);
            Assert.Equal(new Vector2(320f, 120f), profile.A(new Vector2(0.5f, 0.25f)));
            Assert.Equal(new Vector2(0f, 0.5f), profile.B(new Vector2(0.5f, 0.25f)));
        }

        [Fact]
        public void KeysAndTextKeepTheirOrderWithinAFrame()
        {
            InputEvents input = new InputEvents();
            Collect(input, Mouse(400, 300, false));

            input.AddKey(Keys.Enter, true);
            input.AddKey(Keys.A, true);
            input.AddText('a');
            input.AddKey(Keys.Enter, false);
            List<InputEvents.InputEvent> events = Collect(input, Mouse(400, 300, false));

            Assert.Equal(new[] { InputEvents.InputKind.BJv, InputEvents.InputKind.BJv, InputEvents.InputKind.BJy, InputEvents.InputKind.BJV }, events.ConvertAll(ev => ev.Kind));
            Assert.Equal(KeyCode.mJ, events[0].Key);
            Assert.Equal(65, (int)events[1].Key);
            Assert.Equal('a', events[2].BjC);
            Assert.Equal(KeyCode.Enter, events[3].Key);
            Assert.Equal(new Vector2(0.5f, 0.5f), events[3].BJz);
            Assert.Empty(Collect(input, Mouse(400, 300, false)));
        }

        [Fact]
        public void MouseBecomesMoveAndButtonEventsInWindowFractions()
        {
            InputEvents input = new InputEvents();
            List<InputEvents.InputEvent> first = Collect(input, Mouse(400, 150, false));
            Assert.Single(first);
            Assert.Equal(InputEvents.InputKind.MouseMove, first[0].Kind);
            Assert.Equal(new Vector2(0.5f, 0.25f), first[0].Position);

            List<InputEvents.InputEvent> press = Collect(input, Mouse(400, 150, true));
            Assert.Single(press);
            Assert.Equal(InputEvents.InputKind.BJU, press[0].Kind);
            Assert.Equal(0, press[0].BjA);
            Assert.True(press[0].Bja);

            List<InputEvents.InputEvent> release = Collect(input, Mouse(800, 600, false));
            Assert.Equal(2, release.Count);
            Assert.Equal(new Vector2(1f, 1f), release[0].BJz);
            Assert.Equal(InputEvents.InputKind.BJU, release[1].Kind);
            Assert.False(release[1].IsDown);
        }

        [Fact]
        public void AClickWithinOneFrameGivesPressAndRelease()
        {
            InputEvents input = new InputEvents();
            Collect(input, Mouse(0, 0, false));
            input.AddButton(1, true, new Vector2(0.25f, 0.75f));
            input.AddButton(1, false, new Vector2(0.25f, 0.75f));
            List<InputEvents.InputEvent> events = Collect(input, Mouse(0, 0, false));
            Assert.Equal(2, events.Count);
            Assert.All(events, ev => Assert.Equal(1, ev.ButtonId));
            Assert.True(events[0].IsPress);
            Assert.False(events[1].IsPress);
            Assert.Equal(new Vector2(0.25f, 0.75f), events[1].Position);
            Assert.Empty(Collect(input, Mouse(0, 0, true)));
        }

        [Fact]
        public void WallClockTimerFiresFirstThenOncePerInterval()
        {
            DateTime start = new DateTime(2024, 1, 1, 12, 0, 0, DateTimeKind.Utc);
            DateTime? timer = null;
            Assert.True(DisplayProfile.A(start, ref timer, 5d));
            Assert.False(DisplayProfile.A(start.AddSeconds(4.9), ref timer, 5d));
            Assert.True(DisplayProfile.A(start.AddSeconds(5), ref timer, 5d));
            Assert.Equal(start.AddSeconds(5), timer);
            Assert.True(DisplayProfile.A(start, start));
            Assert.False(DisplayProfile.A(start, start.AddSeconds(1)));
            Assert.Equal(start.AddSeconds(1), DisplayProfile.A(start, 1d));
        }

        [Fact]
        public void HttpFailureComesBackAsAnUnsuccessfulResult()
        {
            Http.HttpResult result = TaskRunner.RunSync(() => Http.GetAsync("http://127.0.0.1:1/", 5d));
            Assert.False(result.Success);
            Assert.False(string.IsNullOrEmpty(result.Error));
            Assert.Null(result.Text);
        }
    }

    /// <summary>
    /// Runs the program itself (Hearts.dll from the repo root, with its own data folder) and checks
    /// how it ends.
    /// </summary>
    public class ProgramRunTests
    {
        private static Process Start(string argument, out Task<string> output)
        {
            string root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "src", "Hearts.csproj")))
            {
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            }
            string dotnet = Path.GetFileNameWithoutExtension(Environment.ProcessPath) == "dotnet" ? Environment.ProcessPath : "dotnet";
            ProcessStartInfo info = new ProcessStartInfo(dotnet) { WorkingDirectory = root, RedirectStandardOutput = true, RedirectStandardError = true };
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Hearts.dll"));
            if (argument != null)
            {
                info.ArgumentList.Add(argument);
            }
            info.Environment["XDG_CONFIG_HOME"] = Directory.CreateTempSubdirectory("hearts-run").FullName;
            Process program = Process.Start(info);
            Task<string> error = program.StandardError.ReadToEndAsync();
            Task<string> text = program.StandardOutput.ReadToEndAsync();
            output = Task.WhenAll(text, error).ContinueWith(t => t.Result[0] + t.Result[1]);
            return program;
        }

        [Fact]
        public void PublishTestExitsByItselfWithTheCodeItComputes()
        {
            using Process program = Start("Publish_Test", out Task<string> output);
            Assert.True(program.WaitForExit(90000), "Publish_Test did not exit by itself");
            string log = output.GetAwaiter().GetResult();
            Assert.Contains("Doing publish testing.", log);
            Assert.Contains("screenshot /Projects/Publish_Screenshot.png", log);
            // -1 (255 for the process) once an error was logged, else 100.
            Assert.Equal(log.Contains("|Error|") ? 255 : 100, program.ExitCode);
        }

        [Fact]
        public void ClosingTheWindowEndsTheProgramWithZero()
        {
            using Process program = Start(null, out Task<string> output);
            IntPtr display = XOpenDisplay(null);
            Assert.NotEqual(IntPtr.Zero, display);
            IntPtr window = IntPtr.Zero;
            for (int i = 0; i < 120 && window == IntPtr.Zero && !program.HasExited; i++)
            {
                Thread.Sleep(250);
                window = FindWindow(display, "TelriLia Hearts");
            }
            // SDL replaces its first window once the graphics device exists.
            Thread.Sleep(3000);
            window = FindWindow(display, "TelriLia Hearts");
            Assert.NotEqual(IntPtr.Zero, window);

            // What a window manager sends when the window's close button is pressed.
            XClientMessageEvent close = new XClientMessageEvent { type = 33, window = window, message_type = XInternAtom(display, "WM_PROTOCOLS", false), format = 32, l0 = XInternAtom(display, "WM_DELETE_WINDOW", false) };
            XSendEvent(display, window, false, IntPtr.Zero, ref close);
            XFlush(display);
            XCloseDisplay(display);

            Assert.True(program.WaitForExit(30000), "the program did not end when its window closed");
            Assert.Equal(0, program.ExitCode);
            Assert.DoesNotContain("Exception", output.GetAwaiter().GetResult());
        }

        private static IntPtr FindWindow(IntPtr display, string title)
        {
            // A window may go between the tree query and its name (SDL replaces its first window):
            // Xlib's default handler would end the test host on that BadWindow, so errors are ignored here.
            IntPtr previous = XSetErrorHandler(IgnoreXErrors);
            try
            {
                return FindWindowUnchecked(display, title);
            }
            finally
            {
                XRestoreErrorHandler(previous);
            }
        }

        private delegate int XErrorHandler(IntPtr display, IntPtr error);
        private static readonly XErrorHandler IgnoreXErrors = (display, error) => 0;

        private static IntPtr FindWindowUnchecked(IntPtr display, string title)
        {
            XQueryTree(display, XDefaultRootWindow(display), out _, out _, out IntPtr children, out uint count);
            IntPtr found = IntPtr.Zero;
            for (int i = 0; i < count && found == IntPtr.Zero; i++)
            {
                IntPtr child = Marshal.ReadIntPtr(children, i * IntPtr.Size);
                if (XFetchName(display, child, out IntPtr name) != 0 && name != IntPtr.Zero)
                {
                    found = Marshal.PtrToStringAnsi(name) == title ? child : IntPtr.Zero;
                    XFree(name);
                }
            }
            if (children != IntPtr.Zero)
            {
                XFree(children);
            }
            return found;
        }

        [StructLayout(LayoutKind.Sequential, Size = 192)]
        private struct XClientMessageEvent
        {
            public int type;
            public IntPtr serial;
            public int send_event;
            public IntPtr display;
            public IntPtr window;
            public IntPtr message_type;
            public int format;
            public IntPtr l0;
        }

        [DllImport("libX11.so.6")] private static extern IntPtr XOpenDisplay(string name);
        [DllImport("libX11.so.6")] private static extern int XCloseDisplay(IntPtr display);
        [DllImport("libX11.so.6")] private static extern IntPtr XDefaultRootWindow(IntPtr display);
        [DllImport("libX11.so.6")] private static extern int XQueryTree(IntPtr display, IntPtr window, out IntPtr root, out IntPtr parent, out IntPtr children, out uint count);
        [DllImport("libX11.so.6")] private static extern int XFetchName(IntPtr display, IntPtr window, out IntPtr name);
        [DllImport("libX11.so.6")] private static extern int XFree(IntPtr data);
        [DllImport("libX11.so.6")] private static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);
        [DllImport("libX11.so.6")] private static extern int XSendEvent(IntPtr display, IntPtr window, bool propagate, IntPtr mask, ref XClientMessageEvent ev);
        [DllImport("libX11.so.6")] private static extern int XFlush(IntPtr display);
        [DllImport("libX11.so.6")] private static extern IntPtr XSetErrorHandler(XErrorHandler handler);
        [DllImport("libX11.so.6", EntryPoint = "XSetErrorHandler")] private static extern IntPtr XRestoreErrorHandler(IntPtr handler);
    }

    /// <summary>
    /// Runs the class whose test calls Game.Run() first: SDL cannot start a Game's Run() once
    /// another Game in the same process has been disposed.
    /// </summary>
    public class FrameLoopFirst : Xunit.ITestCollectionOrderer
    {
        public System.Collections.Generic.IEnumerable<Xunit.Abstractions.ITestCollection> OrderTestCollections(System.Collections.Generic.IEnumerable<Xunit.Abstractions.ITestCollection> collections)
        {
            return System.Linq.Enumerable.OrderBy(collections, c => c.DisplayName.Contains("DisplayProfileTests") ? 0 : 1);
        }
    }
}
