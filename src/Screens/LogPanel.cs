/*
 * Shows the application log in a scrollable, multi-select list and copies all lines or the
 * selected lines to the clipboard. OnData rebuilds the entries list, from the log file when that
 * yields any text lines and otherwise from the display's in-memory log buffer. It then binds the
 * list control to GetLogLine with the entry count and lays out the buttons for desktop or compact
 * mode. GetCount, GetEntryText and SaveIfConfirmed all read the entries list, and Back or cancel
 * clears it before closing. Copies use the raw entry text, while the display keeps only the text
 * after " => " and turns "|" into " - ".
 */
using System;
using Utilities;
using App.Menus;
using App.Core;
using App.Widgets;
using App.Boards;
using Engine;


namespace Screens
{
	public class LogPanel : LogScreen
	{
		LaunchManager launchManager;
		/// <summary>
		/// Holds the cleaned, non-empty log lines; RebuildEntries refills it and caps it at
		/// MaxEntries.
		/// </summary>
		private System.Collections.Generic.List<string> entries  =  new System.Collections.Generic.List<string> ();

		#region Construction and Destruction and Initialisation.
		public LogPanel (ScreenHost host, LaunchManager launchManager):base( host)
		{
			this.launchManager  =  launchManager;
		}
		#endregion
		public override void OnEvent (InputEvent inputEvent)
		{
		}
		private const int MaxEntries  =  5000;
		public override void OnData (object data)
		{
			if (this.MainWindow != null) {
				this.MainWindow.PerformLayout ();
				this.MainWindow.CentreOnScreen ();
			}
			this.LogText.ClearItems ();
			this.RebuildEntries ();
			// Set to at least 1 so an empty log still gets one row, for which GetLogLine returns
			// "No log entries.".
			int lineCount  =  1;
			if (this.GetCount () > 0) {
				lineCount  =  this.GetCount ();
			}
			if (!Dialogs.IsSmallScreen ()) {
				this.LogText.SetFontScale (0.6f);
			}
			this.LogText.EnableMultiSelect ();
			this.LogText.SetScrollable (true, true);
			this.LogText.SetLineProvider (lineCount, -2, new WindowManager.DialogSelectHandler (this.GetLogLine));
			// Scrolls to the last row, so the list opens at the end of the log.
			this.LogText.ScrollTo (( float )lineCount - 1);
			if (this.ClearButton != null) {
				this.ClearButton.Hide ();
			}
			// Without a clipboard, the copy buttons and their help have no use, so they are
			// hidden.
			if (!Clipboard.IsAvailable ()) {
				if (this.CopyAllButton != null) {
					this.CopyAllButton.Hide ();
				}
				if (this.CopySelectedButton != null) {
					this.CopySelectedButton.Hide ();
				}
				if (this.HelpButton != null) {
					this.HelpButton.Hide ();
				}
			}
			// On desktop the window is maximised and the buttons are chained left to right with
			// 10-unit gaps; Back is right-aligned and Clear sits to its left.
			if (this.Display.Settings.IsDesktop == true) {
				this.MainWindow.Maximise ();
				this.LogText.SetLeft (10);
				this.LogText.SetRightEdge (10);
				this.CopyAllButton.MoveLeftTo (this.LogText.GetLeft () + 10);
				this.CopySelectedButton.MoveLeftTo (this.CopyAllButton.GetRight () + 10);
				this.HelpButton.MoveLeftTo (this.CopySelectedButton.GetRight () + 10);
				this.BackButton.MoveRightTo (this.LogText.GetRight () - 10);
				this.ClearButton.MoveRightTo (this.BackButton.GetLeft () - 10);
			}
			if (((this.launchManager?.State?.UseCompactButtons  ??  false)  ==  true)  &&  this.BackButton != null) {
				LaunchManager.ConfigureScreen (this.Display, this.BackButton, false, true);
				// Mirrors the left-side inset on the right. For example, with the list's left edge
				// at 10 and CopySelected's at 150, gap is 140 and Back's right edge is placed 140
				// in from the list's right edge.
				float gap  =  this.CopySelectedButton.GetLeft () - this.LogText.GetLeft ();
				this.BackButton.MoveRightTo (this.LogText.GetRight () - gap);
				Button[] buttons  =  new Button[] {
			this.CopyAllButton,
			this.CopySelectedButton,
			this.HelpButton,
			this.ClearButton,
			this.BackButton
		};
				LaunchManager.LayoutMetrics metrics  =  LaunchManager.GetLayoutMetrics (this.Display);
				foreach (Button button in buttons) {
					button.ClearSize ();
					button.SetPositionPreserving (metrics.LabelHeight);
					button.SetFontStyle ("Small");
				}
			} else if (this.BackButton != null) {
				Button clearButton  =  this.ClearButton;
				if (clearButton == null) {
				} else {
					clearButton.SetBounds (this.BackButton.GetBounds ());
				}
				this.BackButton.Hide ();
			}
			this.MainWindow.Show (this.launchManager  !=  null  &&  ( this.launchManager.State?.UseQuickTransitions  ??  false)  ==  true, 0.1d, false, 1f, false);
		}
		#region Sub-Methods Used by OnData().
		/// <summary>
		/// loadedFromFile becomes true only after at least one non-empty cleaned line is read, so a
		/// missing or blank file falls back to the log buffer. Above the cap, entry 0 is replaced
		/// by a marker and entries at index 1 are removed until the count equals MaxEntries. For
		/// example, 5003 entries give a marker plus the newest 4999.
		/// </summary>
		public void RebuildEntries ()
		{
			this.entries.Clear ();
			bool loadedFromFile  =  false;
			string logPath  =  Log2.GetLogFilePath ();
			if (StringUtil.HasText (logPath) == true  &&  FileStore.Exists (logPath, false) == true) {
				FileStore file  =  new FileStore ();
				if (file.Open (logPath, true) == true) {
					string line;
					while (( line  =  file.ReadLine ()) != null) {
						line  =  EnumNameHelper.Clean (line);
						if (StringUtil.HasText (line) == true) {
							this.entries.Add (line);
							loadedFromFile  =  true;
						}
					}
					file.Close ();
				}
			}
			if (loadedFromFile == false  &&  this.Display.LogBuffer != null) {
				for (int i  =  0;  i < this.Display.LogBuffer.Count ();  i ++) {
					LogStore.Entry entry  =  this.Display.LogBuffer.GetEntry (i);
					if (entry != null  &&  StringUtil.HasText (entry.Text) == true) {
						this.entries.Add (entry.Text);
					}
				}
			}
			if (this.entries.Count > MaxEntries) {
				this.entries[0]  =  "(Entries truncated...)";
				while (this.entries.Count > MaxEntries) {
					this.entries.RemoveAt (1);
				}
			}
		}
		public int GetCount ()
		{
			return this.entries.Count;
		}
		/// <summary>
		/// An out-of-range index yields an empty string. For display, the text up to and including
		/// the first " =&gt; " (4 characters) is dropped, so "a =&gt; b|c" becomes "b - c".
		/// </summary>
		public string GetEntryText (int index, bool forDisplay  =  false)
		{
			if (index < 0  ||  index  >=  this.entries.Count) {
				return "";
			}
			if (forDisplay == true) {
				int separator  =  this.entries[index].IndexOf (" => ");
				if (separator < 0) {
					return this.entries[index].Replace ("|", " - ");
				}
				return this.entries[index].Substring (separator + 4).Replace ("|", " - ");
			}
			return this.entries[index];
		}
		#endregion

		public override void OnRedraw ()
		{
		}

		public string GetLogLine (int index, Button button)
		{
			if (this.GetCount () <= 0) {
				if (index == 0) {
					return "No log entries.";
				}
				return "";
			}
			return this.GetEntryText (index, true);
		}
		/// <summary>
		/// Clicks on the list itself are consumed without action; both copy paths first check that
		/// there are entries, and Copy Selected also needs at least one selected line.
		/// </summary>
		public override bool OnCommand (Button button, Button.ButtonSnapshot snapshot)
		{
			if (button == this.LogText) {
			} else if (button == this.CopySelectedButton) {
				if (this.GetCount () <= 0) {
					Dialogs.ShowMessage ("There are no log entries to copy.");
					return true;
				}
				if (this.LogText.GetSelectedCount () <= 0) {
					Dialogs.ShowMessage ("You have not selected any lines.");
					return true;
				}
				this.SaveIfConfirmed (true);
			} else if (button == this.CopyAllButton) {
				if (this.GetCount () <= 0) {
					Dialogs.ShowMessage ("There are no log entries to copy.");
					return true;
				}
				this.SaveIfConfirmed (false);
			} else if (button == this.HelpButton) {
				Dialogs.ShowMessage ("Use the copy buttons to copy the log entries to the system clipboard.\n\nYou can then use an external app's \"Paste\" command to paste the entries into an e-Mail or forum posting.");
			} else if (button.IsCancel () == true  ||  button == this.BackButton) {
				this.Clear ();
				Dialogs.CloseCurrent ();
			} else {
				return false;
			}
			return true;
		}
		/// <summary>
		/// Builds a header stamped with the current time, then one raw line per entry ending in
		/// "\n". Selected mode reads indexes from the list's selection, in selection order. A
		/// failed clipboard write shows an error and skips the success message.
		/// </summary>
		public void SaveIfConfirmed (bool selectedOnly)
		{
			int selectedCount  =  0;
			if (selectedOnly == true) {
				selectedCount  =  this.LogText.GetSelectedCount ();
			}
			#region Text Assembly.
			string text  =  "";
			DateTime now  =  DateTime.Now;
			if (selectedOnly == true) {
				text  =  "Selected log entries ("  +  TimeUtil.FormatDateTime (in now)  +  "):\n\n";
			} else {
				text  =  "Log entries ("  +  TimeUtil.FormatDateTime (in now)  +  "):\n\n";
			}
			if (selectedOnly == true) {
				for (int i  =  0;  i  <  selectedCount;  i ++) {
					text  +=  this.GetEntryText (this.LogText.GetSelectedIndex (i), false);
					text  +=  "\n";
				}
			} else {
				for (int i  =  0;  i  <  this.GetCount ();  i ++) {
					text  +=  this.GetEntryText (i, false);
					text  +=  "\n";
				}
			}
			#endregion
			if (Clipboard.SetText (text) == false) {
				Dialogs.ShowError ("A problem occurred copying the logs to the clipboard.");
				return;
			}
			Dialogs.ShowMessage ("Copy successful.\n\nYou can now use an external app's \"Paste\" command to paste the log entries into an e-Mail or forum posting.");
		}
		/// <summary>
		/// Empties only the in-memory list; the log file and the log buffer are left as they are.
		/// </summary>
		public void Clear ()
		{
			this.entries.Clear ();
		}
	}
}
