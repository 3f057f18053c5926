// Stands in for AppKit of the macOS host bindings (Xamarin.Mac / .NET for macOS), as the game
// calls it (Hearts/Mac/Program.mac.cs, App/Widgets/MacSystemServices.cs, App/Widgets/DialogWindow.Mac.cs,
// App/Cameras/UpdateCheck.cs). This host's dialogs are the console: an alert writes its title, text
// and buttons to stderr and, as on the host, waits until the program ends the modal or a button is
// pressed (a line on stdin: the button's number, or Enter for the first); with no one at the console
// (stdin at its end) a plain message is taken as read and an alert with buttons waits for the
// program. An open panel takes a path typed at the console (an empty line, or no console, cancels),
// views only keep their values, and the workspace hands files and folders on to xdg-open.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using CoreAnimation;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public class NSApplication : NSObject
	{
		private static readonly NSApplication sharedApplication = new NSApplication();

		/// <summary>
		/// Nothing to set up on this host.
		/// </summary>
		public static void Init()
		{
		}

		public static NSApplication SharedApplication
		{
			get { return sharedApplication; }
		}

		/// <summary>
		/// Nothing to bring to the front: dialogs are answered without a window.
		/// </summary>
		public void ActivateIgnoringOtherApps(bool flag)
		{
		}

		/// <summary>
		/// Ends the alert's modal run that is waiting (NSAlert.RunModal returns).
		/// </summary>
		public void AbortModal()
		{
			NSAlert.EndModal();
		}
	}

	public enum NSAlertStyle
	{
		Warning = 0,
		Informational = 1,
		Critical = 2,
	}

	public enum NSTextAlignment
	{
		Left = 0,
		Right = 1,
		Center = 2,
	}

	public class NSWindow : NSObject
	{
		public string Title;

		public bool ReleasedWhenClosed;
	}

	public class NSView : NSObject
	{
		private bool wantsLayer;
		private readonly List<NSView> subviews = new List<NSView>();

		public NSView()
		{
		}

		public NSView(CGRect frameRect)
		{
			Frame = frameRect;
		}

		public CGRect Frame;

		/// <summary>
		/// The backing layer; there is one once WantsLayer is set.
		/// </summary>
		public CALayer Layer;

		public bool WantsLayer
		{
			get { return wantsLayer; }
			set
			{
				wantsLayer = value;
				if (value && Layer == null)
				{
					Layer = new CALayer();
				}
			}
		}

		public void AddSubview(NSView aView)
		{
			subviews.Add(aView);
		}
	}

	public class NSControl : NSView
	{
		public NSTextAlignment Alignment;
	}

	public class NSButton : NSControl
	{
		public string Title;

		public event EventHandler Activated;

		/// <summary>
		/// What a click does: runs the Activated handlers.
		/// </summary>
		internal void Click()
		{
			Activated?.Invoke(this, EventArgs.Empty);
		}
	}

	public class NSTextField : NSControl
	{
		public string StringValue;

		public bool Editable;

		public bool Selectable;

		public bool Bezeled;

		public bool DrawsBackground;
	}

	public class NSAlert : NSObject
	{
		/// <summary>
		/// What RunModal returns for the first button (NSAlertFirstButtonReturn); the next ones follow.
		/// </summary>
		private const int FirstButtonReturn = 1000;

		/// <summary>
		/// What RunModal returns when the program ends the modal (NSModalResponseAbort).
		/// </summary>
		private const int AbortResponse = -1001;

		private static readonly object modal = new object();
		private static readonly Queue<string> presses = new Queue<string>();
		private static bool aborted;
		private static bool consoleEnded;
		private static Thread console;

		private readonly List<NSButton> buttons = new List<NSButton>();

		public string MessageText;

		public string InformativeText;

		public NSAlertStyle AlertStyle;

		public NSView AccessoryView;

		public NSWindow Window { get; } = new NSWindow();

		public NSButton AddButton(string title)
		{
			var button = new NSButton { Title = title };
			buttons.Add(button);
			return button;
		}

		/// <summary>
		/// Shows the alert on the console and waits until the program ends the modal (AbortModal) or
		/// a button is pressed; a press runs the button's Activated handlers. An alert without
		/// buttons has macOS's "OK".
		/// </summary>
		public nint RunModal()
		{
			Console.Error.WriteLine("[NSAlert " + AlertStyle + "] " + MessageText);
			if (!string.IsNullOrEmpty(InformativeText))
			{
				Console.Error.WriteLine(InformativeText);
			}
			string[] titles = buttons.Count > 0 ? buttons.ConvertAll(b => b.Title).ToArray() : new[] { "OK" };
			var choices = new List<string>();
			for (int i = 0; i < titles.Length; i++)
			{
				choices.Add((i + 1) + " " + titles[i]);
			}
			Console.Error.WriteLine("[NSAlert] press a button: " + string.Join(", ", choices) + " (its number, or Enter for the first)");
			int chosen;
			lock (modal)
			{
				if (console == null)
				{
					console = new Thread(ReadConsole) { IsBackground = true, Name = "NSAlert console" };
					console.Start();
				}
				while (true)
				{
					if (aborted)
					{
						aborted = false;
						Console.Error.WriteLine("[NSAlert] ended by the program");
						return AbortResponse;
					}
					if (presses.Count > 0)
					{
						int number;
						string line = presses.Dequeue().Trim();
						chosen = line.Length == 0 ? 0 : int.TryParse(line, out number) && number >= 1 && number <= titles.Length ? number - 1 : -1;
						if (chosen >= 0)
						{
							break;
						}
						continue;
					}
					if (consoleEnded && buttons.Count == 0)
					{
						chosen = 0;
						break;
					}
					Monitor.Wait(modal);
				}
			}
			Console.Error.WriteLine("[NSAlert] pressed: " + titles[chosen]);
			if (buttons.Count > 0)
			{
				buttons[chosen].Click();
			}
			lock (modal)
			{
				// The press ended this modal run; the program's own end of it, from the button's
				// handler, is spent with it.
				aborted = false;
			}
			return FirstButtonReturn + chosen;
		}

		internal static void EndModal()
		{
			lock (modal)
			{
				aborted = true;
				Monitor.PulseAll(modal);
			}
		}

		/// <summary>
		/// Waits for the next line typed at the console; null once the console has ended.
		/// </summary>
		internal static string NextLine()
		{
			lock (modal)
			{
				if (console == null)
				{
					console = new Thread(ReadConsole) { IsBackground = true, Name = "NSAlert console" };
					console.Start();
				}
				while (presses.Count == 0 && !consoleEnded)
				{
					Monitor.Wait(modal);
				}
				return presses.Count > 0 ? presses.Dequeue() : null;
			}
		}

		private static void ReadConsole()
		{
			string line;
			while ((line = Console.In.ReadLine()) != null)
			{
				lock (modal)
				{
					presses.Enqueue(line);
					Monitor.PulseAll(modal);
				}
			}
			lock (modal)
			{
				consoleEnded = true;
				Monitor.PulseAll(modal);
			}
		}
	}

	public class NSOpenPanel : NSWindow
	{
		/// <summary>
		/// What RunModal returns when the user cancels (NSModalResponseCancel).
		/// </summary>
		private const int Cancel = 0;

		public static NSOpenPanel OpenPanel
		{
			get { return new NSOpenPanel(); }
		}

		public string Directory;

		public string Message;

		public string Prompt;

		public string[] AllowedFileTypes;

		public bool CanChooseFiles;

		public bool CanChooseDirectories;

		public bool CanCreateDirectories;

		public bool ResolvesAliases;

		public bool AllowsMultipleSelection;

		private NSUrl[] urls = Array.Empty<NSUrl>();

		/// <summary>
		/// What OK returns (NSModalResponseOK).
		/// </summary>
		private const int Ok = 1;

		/// <summary>
		/// The chosen item, once one was chosen.
		/// </summary>
		public NSUrl[] Urls
		{
			get { return urls; }
		}

		/// <summary>
		/// The console is the panel: writes the request to stderr and waits for a line on stdin, the
		/// path of an existing file or folder (as the panel lets choose), or an empty line to cancel;
		/// with stdin at its end the panel is cancelled.
		/// </summary>
		public nint RunModal()
		{
			Console.Error.WriteLine("[NSOpenPanel] " + Prompt + (string.IsNullOrEmpty(Message) ? "" : ": " + Message)
				+ (AllowedFileTypes == null ? "" : " (" + string.Join(" ", AllowedFileTypes) + ")") + ": type a path, or Enter to cancel");
			while (true)
			{
				string line = NSAlert.NextLine();
				string path = line == null ? "" : line.Trim();
				if (path.Length == 0)
				{
					Console.Error.WriteLine("[NSOpenPanel] cancelled");
					return Cancel;
				}
				path = Path.GetFullPath(path);
				bool allowed = CanChooseDirectories ? System.IO.Directory.Exists(path) : File.Exists(path);
				if (allowed && !CanChooseDirectories && AllowedFileTypes != null)
				{
					allowed = Array.Exists(AllowedFileTypes, t => path.EndsWith(t.StartsWith(".") ? t : "." + t, StringComparison.OrdinalIgnoreCase));
				}
				if (allowed)
				{
					urls = new[] { NSUrl.FromFilename(path) };
					Console.Error.WriteLine("[NSOpenPanel] chosen: " + path);
					return Ok;
				}
				Console.Error.WriteLine("[NSOpenPanel] not a file that can be chosen: " + path);
			}
		}
	}

	public class NSDocumentController : NSObject
	{
		private static readonly NSDocumentController sharedDocumentController = new NSDocumentController();

		private readonly List<NSUrl> recentDocuments = new List<NSUrl>();

		public static NSDocumentController SharedDocumentController
		{
			get { return sharedDocumentController; }
		}

		/// <summary>
		/// macOS's default length of the recent documents list.
		/// </summary>
		public nint MaximumRecentDocumentCount
		{
			get { return 10; }
		}

		/// <summary>
		/// The recent documents of this run, newest first.
		/// </summary>
		public NSUrl[] RecentDocumentUrls
		{
			get
			{
				lock (recentDocuments)
				{
					return recentDocuments.ToArray();
				}
			}
		}

		public void NoteNewRecentDocumentURL(NSUrl url)
		{
			lock (recentDocuments)
			{
				recentDocuments.RemoveAll(u => u.Path == url.Path);
				recentDocuments.Insert(0, url);
				if (recentDocuments.Count > MaximumRecentDocumentCount)
				{
					recentDocuments.RemoveRange((int)MaximumRecentDocumentCount, recentDocuments.Count - (int)MaximumRecentDocumentCount);
				}
			}
		}
	}

	public class NSWorkspace : NSObject
	{
		private static readonly NSWorkspace sharedWorkspace = new NSWorkspace();

		public static NSWorkspace SharedWorkspace
		{
			get { return sharedWorkspace; }
		}

		/// <summary>
		/// Shows the folders that hold the given files (Finder would select them there).
		/// </summary>
		public void ActivateFileViewer(NSUrl[] fileUrls)
		{
			var opened = new HashSet<string>();
			foreach (NSUrl url in fileUrls)
			{
				string folder = Path.GetDirectoryName(url.Path) ?? url.Path;
				if (opened.Add(folder))
				{
					Open(folder);
				}
			}
		}

		/// <summary>
		/// Opens the file with the desktop's default program; false when it does not exist or
		/// could not be handed on.
		/// </summary>
		public bool OpenFile(string fullPath)
		{
			if (!File.Exists(fullPath) && !System.IO.Directory.Exists(fullPath))
			{
				return false;
			}
			try
			{
				Open(fullPath);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		private static void Open(string path)
		{
			var start = new ProcessStartInfo("xdg-open") { UseShellExecute = false };
			start.ArgumentList.Add(path);
			Process.Start(start)?.Dispose();
		}
	}
}
