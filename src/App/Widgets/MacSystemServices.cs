/*
 * Provides macOS services for a game: drawing platform icons from one shared texture atlas,
 * showing alerts, reading and changing pointer acceleration through IOKit, and working with the
 * recent-documents list, the file viewer and open panels. Popup and exit requests are held in
 * static fields. ShowPopup or ExitWithCallback stores the request and asks the game to exit, and
 * FinishExit, called once the loop has ended, shows the stored alert and then runs the stored
 * callbacks. Pointer speeds travel in a PointerSpeeds struct from ReadPointerSpeeds through
 * StepPointerSpeeds to WritePointerSpeeds, and each Try wrapper first checks
 * DeviceDetector.CanUseStorage. All path choosers go through ChoosePath, which records the picked
 * item in recent documents and returns its resolved path.
 */
using System;
using App.Core;
using Utilities;
using Microsoft.Xna.Framework.Graphics;
using System.Runtime.InteropServices;
using AppKit;
using CoreGraphics;
using Foundation;
using static App.Widgets.MacSystemServices;
namespace App.Widgets
{
	/// <summary>
	/// Static cache around one atlas texture; the lookup table treats the atlas as a 4x4 grid of
	/// cells, each inset by 0.01 from its cell edges.
	/// </summary>
	public static class PlatformIcons
	{
		/// <summary>
		/// Default atlas path, used while SetTexturePath has not stored a non-null path.
		/// </summary>
		private const string PLATFORM_TEX_FILE = "Content/Common/Misc/Platform.xnb";
		private static string s_PlatformTexFile;
		private static Texture s_PlatformTexture;
		/// <summary>
		/// Shared by GetTexCoords and DrawCharacter and never reset: once 20 reports have been
		/// counted, further unsupported or unknown glyphs are dropped without logging.
		/// </summary>
		private static int s_TextSuppressTotal;
		public static void SetTexturePath( string file)
		{
			s_PlatformTexFile = file;
		}
		/// <summary>
		/// Reuses the cached instance. If it exists and its G() check passes, this returns true at
		/// once. Otherwise it creates the texture or calls E() on the old one, then loads from the
		/// chosen path. On failure the object stays in the field and false is returned.
		/// </summary>
		public static bool LoadTexture(DisplayProfile game)
		{
			if(s_PlatformTexture != null && s_PlatformTexture.G()) { return true; }
			if(s_PlatformTexture == null) { s_PlatformTexture = new Texture(game); }
			else { s_PlatformTexture.E(); }
			if(!s_PlatformTexture.A(s_PlatformTexFile ?? PLATFORM_TEX_FILE)) { Log2.LogStep("Could not create texture"); return false; }

			return true;
		}
		/// <summary>
		/// Releases and clears the cache only when the G() check passes; otherwise the field is
		/// left as it is.
		/// </summary>
		public static void UnloadTexture()
		{
			if(s_PlatformTexture == null || !s_PlatformTexture.G()) { return; }
			s_PlatformTexture.E();
			s_PlatformTexture = null;
		}
		public static Texture GetTexture()
		{
			// Returns null, after logging, when LoadTexture has never created the texture or
			// UnloadTexture has cleared it.
			if(s_PlatformTexture == null) { Log2.LogNoteF(null); return null; }
			return s_PlatformTexture;
		}
		/// <summary>
		/// Maps a glyph to its atlas cell. For example, IPhone is column 2, row 0, so its values
		/// span 0.51 to 0.74 and 0.01 to 0.24. Row 3 holds the four reserved glyphs, and the last
		/// two cells of row 2 are not used.
		/// </summary>
		public static Engine.TexCoords? GetTexCoords(DeviceDetector.DeviceChar glyph)
		{
			switch(glyph)
			{
			case DeviceDetector.DeviceChar.Mac: return new Engine.TexCoords(0.01f, 0.01f, 0.24f, 0.24f);
			case DeviceDetector.DeviceChar.WindowsDesktop: return new Engine.TexCoords(0.26f, 0.01f, 0.49f, 0.24f);
			case DeviceDetector.DeviceChar.IPhone: return new Engine.TexCoords(0.51f, 0.01f, 0.74f, 0.24f);
			case DeviceDetector.DeviceChar.IPad: return new Engine.TexCoords(0.76f, 0.01f, 0.99f, 0.24f);
			case DeviceDetector.DeviceChar.Android: return new Engine.TexCoords(0.01f, 0.26f, 0.24f, 0.49f);
			case DeviceDetector.DeviceChar.Linux: return new Engine.TexCoords(0.26f, 0.26f, 0.49f, 0.49f);
			case DeviceDetector.DeviceChar.WindowsStoreChar: return new Engine.TexCoords(0.51f, 0.26f, 0.74f, 0.49f);
			case DeviceDetector.DeviceChar.Xbox: return new Engine.TexCoords(0.76f, 0.26f, 0.99f, 0.49f);
			case DeviceDetector.DeviceChar.Raspberry: return new Engine.TexCoords(0.01f, 0.51f, 0.24f, 0.74f);
			case DeviceDetector.DeviceChar.Blackberry: return new Engine.TexCoords(0.26f, 0.51f, 0.49f, 0.74f);
			case DeviceDetector.DeviceChar.Reserved: return new Engine.TexCoords(0.01f, 0.76f, 0.24f, 0.99f);
			case DeviceDetector.DeviceChar.ReservedAlt: return new Engine.TexCoords(0.26f, 0.76f, 0.49f, 0.99f);
			case DeviceDetector.DeviceChar.ReservedTwo: return new Engine.TexCoords(0.51f, 0.76f, 0.74f, 0.99f);
			case DeviceDetector.DeviceChar.ReservedThree: return new Engine.TexCoords(0.76f, 0.76f, 0.99f, 0.99f);
			// Unknown returns null without logging, unlike the default branch.
			case DeviceDetector.DeviceChar.Unknown: return null;
			// Aliases reuse another glyph's cell through one recursive call; every target is a
			// direct case, so the recursion stops after one step.
			case DeviceDetector.DeviceChar.MacAppStore: return GetTexCoords(DeviceDetector.DeviceChar.Mac);
			case DeviceDetector.DeviceChar.Special: return GetTexCoords(DeviceDetector.DeviceChar.WindowsStoreChar);
			case DeviceDetector.DeviceChar.Kindle: return GetTexCoords(DeviceDetector.DeviceChar.Android);
			case DeviceDetector.DeviceChar.BlackberryAlt: return GetTexCoords(DeviceDetector.DeviceChar.Blackberry);
			// Any other enum value is logged while fewer than 20 reports have been counted.
			default: if(s_TextSuppressTotal++ < 20) { Log2.LogStep("Unsupported: " + glyph.ToString()); } return null;
			}
		}
		/// <summary>
		/// Draws nothing, silently, when the texture is missing, fails its G() check, or the glyph
		/// has no cell.
		/// </summary>
		public static void DrawIcon(DeviceDetector.DeviceChar glyph, in Engine.Dimension dim, float opacity = 1f, float? sharpness = null)
		{
			if(s_PlatformTexture == null || !s_PlatformTexture.G()) { return; }
			Engine.TexCoords? texCoords = GetTexCoords(glyph);
			if(texCoords == null) { return; }
			Engine.ColourRGBA color = Engine.ColourRGBA.a(opacity);
			// When sharpness is below 1, the colour is further passed through d(1 - sharpness);
			// for example, sharpness 0.25 passes 0.75. A null sharpness or one of 1 or more leaves
			// the colour as built from opacity.
			if(sharpness != null && sharpness < 1f) { color = color.d(1f - (float)sharpness); }
			s_PlatformTexture.B(dim);
			s_PlatformTexture.A(texCoords.Value, color, false);
			// The extra A(1, 1, 1, 1) call is made only after a draw whose opacity was not exactly
			// 1.
			if(opacity != 1f) { s_PlatformTexture.A(1f, 1f, 1f, 1f); }
		}
		public static void DrawCharacter(char c, in Engine.Dimension dim, float opacity = 1f)
		{
			// Converts the character with ParseDeviceChar; sharpness is not passed on, so
			// characters always draw with the default null sharpness.
			DeviceDetector.DeviceChar glyph = DeviceDetector.ParseDeviceChar(c, false);
			if(glyph == DeviceDetector.DeviceChar.Unknown) { if(s_TextSuppressTotal++ < 20) { Log2.LogStep("Unknown char: " + c.ToString()); } return; }
			DrawIcon(glyph, dim, opacity);
		}
	}
	/// <summary>
	/// Popup and exit state shared through static fields; only one popup can be pending at a time.
	/// </summary>
	public static class MacSystemServices
	{
		public static string CurrentUserName()
		{
			return System.Environment.UserName;
		}
		/// <summary>
		/// Rejects a request while another popup is pending, when the type is None, or when
		/// StringUtil.A holds for both title and message. After FinishExit the popup is shown at
		/// once. Otherwise the game is asked to exit so FinishExit can show it later. With a null
		/// game the request stays stored and is only logged.
		/// </summary>
		public static void ShowPopup(DisplayProfile game, AlertLevel popupType, string title, string message, ExitHandler afterExit = null)
		{
			if(s_PopupType != AlertLevel.None) { Log2.LogStep("Popup already set."); return; }
			if(popupType == AlertLevel.None) { Log2.LogNoteD(null); return; }
			if(StringUtil.A(title) && StringUtil.A(message)) { Log2.LogNoteD(null); return; }
			// A second callback replaces the first; the overwrite only logs a warning.
			if(afterExit != null && s_PopupAfterExit != null) { Log2.LogStep("Warning: After Exit callback already set."); }
			s_PopupType = popupType;
			s_PopupTitle = title;
			s_PopupMessage = message;
			s_PopupAfterExit = afterExit;
			if(s_HasExited) { ShowPendingPopup(); }
			else if(game != null) { game.Exit(); }
			else { Log2.LogNoteD(null); }
		}
		/// <summary>
		/// Same checks and storage as ShowPopup, but the popup is shown now whatever the exit
		/// state.
		/// </summary>
		public static void ShowPopupImmediately(AlertLevel popupType, string title, string message, ExitHandler afterExit = null)
		{
			if(s_PopupType != AlertLevel.None) { Log2.LogStep("Popup already set."); return; }
			if(popupType == AlertLevel.None) { Log2.LogNoteD(null); return; }
			if(StringUtil.A(title) && StringUtil.A(message)) { Log2.LogNoteD(null); return; }
			if(afterExit != null && s_PopupAfterExit != null) { Log2.LogStep("Warning: After Exit callback already set."); }
			s_PopupType = popupType;
			s_PopupTitle = title;
			s_PopupMessage = message;
			s_PopupAfterExit = afterExit;
			ShowPendingPopup();
		}
		/// <summary>
		/// The alert is modal, so this blocks until it is dismissed. All four fields are cleared
		/// before the callback runs, so the callback can queue a new popup without hitting the
		/// "already set" check.
		/// </summary>
		private static void ShowPendingPopup()
		{
			if(s_PopupType == AlertLevel.None) { return; }
			ShowPopupNow(s_PopupType, s_PopupTitle, s_PopupMessage);
			ExitHandler cb = s_PopupAfterExit;
			s_PopupType = AlertLevel.None;
			s_PopupTitle = null;
			s_PopupMessage = null;
			s_PopupAfterExit = null;
			cb?.Invoke();
		}
		/// <summary>
		/// Set only by FinishExit and never cleared, so every popup requested afterwards is shown
		/// immediately.
		/// </summary>
		private static bool s_HasExited = false;
		private static AlertLevel s_PopupType = AlertLevel.None;
		private static string s_PopupTitle = "";
		private static string s_PopupMessage = "";
		private static ExitHandler s_PopupAfterExit = null;
		public enum AlertLevel
		{
			None,
			Informational,
			Warning,
			Critical
		}
		public delegate void ExitHandler();
		public struct PointerSpeeds
		{
			[System.Reflection.Obfuscation]
			public double TrackpadAcceleration;
			[System.Reflection.Obfuscation]
			public double MouseAcceleration;
		}
		/// <summary>
		/// Goes straight to the alert and neither reads nor changes the pending popup state.
		/// </summary>
		public static void ShowPopupNow(AlertLevel type, string title, string message)
		{
			ShowAlert(type, title, message);
		}
		/// <summary>
		/// Kept apart from the popup callback so that one exit request and one popup can each carry
		/// a callback.
		/// </summary>
		private static ExitHandler s_ExitAfterExit = null;
		/// <summary>
		/// After FinishExit the callback runs at once and nothing else happens. Before it, the
		/// callback is stored, exitCode is written to DisplayProfile.nU, and the game is asked to
		/// exit. A null game only logs.
		/// </summary>
		public static void ExitWithCallback( DisplayProfile game, int exitCode = 0, ExitHandler afterExit = null)
		{
			if(s_HasExited) { afterExit?.Invoke(); return; }
			if(game == null) { Log2.LogNoteD(null); return; }
			if(afterExit != null && s_ExitAfterExit != null) { Log2.LogStep("Warning: After Exit callback already set."); }
			s_ExitAfterExit = afterExit;
			DisplayProfile.nU = exitCode;
			game.Exit();
		}
		/// <summary>
		/// True while a popup or either callback is still stored, which tells FinishExit there is
		/// work left.
		/// </summary>
		public static bool IsExitPending()
		{
			if(s_PopupType != AlertLevel.None) { return true; }
			if(s_PopupAfterExit != null) { return true; }
			if(s_ExitAfterExit != null) { return true; }
			return false;
		}
		/// <summary>
		/// Order matters: the flag is set first so that callbacks requesting popups show them
		/// directly. The pending popup is shown next, then any popup callback, then the exit
		/// callback.
		/// </summary>
		public static void FinishExit()
		{
			// disallow any other calls to platform after the game exited
			s_HasExited = true;

			if(!IsExitPending()) { return; }

			ShowPendingPopup();

			// Each callback field is cleared before it is invoked, so a callback that registers
			// another one is not overwritten or invoked twice here.
			if(s_PopupAfterExit != null)
			{
				ExitHandler cb = s_PopupAfterExit;
				s_PopupAfterExit = null;
				cb.Invoke();
			}

			if(s_ExitAfterExit != null)
			{
				ExitHandler cb = s_ExitAfterExit;
				s_ExitAfterExit = null;
				cb.Invoke();
			}
		}
		/// <summary>
		/// Returns true only when includeDock is set, a game is given and game.A yields bounds. In
		/// every other case dim keeps the 1024x768 default and false is returned.
		/// </summary>
		public static bool TryGetDisplayBounds(DisplayProfile game, out Engine.IDimension dim, bool includeDock)
		{
			// the default value
			dim = new Engine.IDimension(0, 0, 1024, 768);

			Engine.IDimension screenDim;
			if(includeDock && game != null && game.A(out screenDim)) { dim = screenDim; return true; }

			Log2.LogNoteM(null);
			return false;
		}
		/// <summary>
		/// These three wrappers refuse, with a log entry, whenever DeviceDetector.CanUseStorage
		/// fails.
		/// </summary>
		public static bool TryReadPointerSpeeds(ref PointerSpeeds cursorSpeed)
		{
			if(!DeviceDetector.CanUseStorage()) { Log2.LogNoteN(null); return false; }
			return ReadPointerSpeeds(ref cursorSpeed);
		}
		public static bool TryStepPointerSpeeds(ref PointerSpeeds cursorSpeed, int diff)
		{
			if(!DeviceDetector.CanUseStorage()) { Log2.LogNoteN(null); return false; }
			return StepPointerSpeeds(ref cursorSpeed, diff);
		}
		public static bool TryWritePointerSpeeds(in PointerSpeeds cursorSpeed)
		{
			if(!DeviceDetector.CanUseStorage()) { Log2.LogNoteN(null); return false; }
			return WritePointerSpeeds(cursorSpeed);
		}
		public static bool TryShowInFileViewer(string filepath)
		{
			return ActivateFileViewer(filepath);
		}
		public static void ShowInFileViewer(string filepath)
		{
			ActivateFileViewer(filepath);
		}
		/// <summary>
		/// IOKit entry points: NXOpenEventStatus returns a handle, with 0 meaning failure, and the
		/// acceleration calls take that handle plus a string key passed as an NSString handle.
		/// </summary>
		[DllImport("/System/Library/Frameworks/IOKit.framework/IOKit")]
		static extern uint NXOpenEventStatus();
		[DllImport("/System/Library/Frameworks/IOKit.framework/IOKit")]
		static extern void NXCloseEventStatus(uint param);
		[DllImport("/System/Library/Frameworks/IOKit.framework/IOKit")]
		static extern int IOHIDGetAccelerationWithKey(uint selectorName, IntPtr selectorValue, ref double param);
		[DllImport("/System/Library/Frameworks/IOKit.framework/IOKit")]
		static extern int IOHIDSetAccelerationWithKey(uint selectorName, IntPtr selectorValue, double param);
		private const string HID_TRACKPAD_ACCELERATION = "HIDTrackpadAcceleration";
		private const string HID_MOUSE_ACCELERATION = "HIDMouseAcceleration";
		/// <summary>
		/// A null title becomes an empty string; Critical and Warning map to the same alert styles,
		/// and every other level, None included, shows as Informational. The app is brought to the
		/// front before the blocking RunModal, and any exception is logged instead of thrown.
		/// </summary>
		internal static void ShowAlert(AlertLevel type, string title, string message)
		{
			try
			{
				if(title == null) { title = ""; }

				var alert = new NSAlert { InformativeText = message, MessageText = title };
				if(type == AlertLevel.Critical) { alert.AlertStyle = NSAlertStyle.Critical; }
				else if(type == AlertLevel.Warning) { alert.AlertStyle = NSAlertStyle.Warning; }
				else { alert.AlertStyle = NSAlertStyle.Informational; }
				NSApplication.SharedApplication.ActivateIgnoringOtherApps(true);
				alert.RunModal();
			}
			catch(Exception ex) { Log2.LogException(ex, null); }
		}
		/// <summary>
		/// Returns false only when the event-status handle cannot be opened or an exception occurs.
		/// A failed read of either key is logged, yet true is still returned.
		/// </summary>
		public static bool ReadPointerSpeeds(ref PointerSpeeds cursorSpeed)
		{
			try
			{
				uint param = NXOpenEventStatus();
				if(param == 0) { Log2.LogStep("NXOpenEventStatus() failed."); return false; }

				// Each key string is disposed right after its call, since its handle is needed
				// only during the call.
				var accTra = new NSString(HID_TRACKPAD_ACCELERATION); int code = IOHIDGetAccelerationWithKey(param, accTra.Handle, ref cursorSpeed.TrackpadAcceleration); accTra.Dispose();
				if(code != 0) { Log2.LogStep("IOHIDGetAccelerationWithKey(trackpad) failed: " + code.ToString()); }

				var accMou = new NSString(HID_MOUSE_ACCELERATION); code = IOHIDGetAccelerationWithKey(param, accMou.Handle, ref cursorSpeed.MouseAcceleration); accMou.Dispose();
				if(code != 0) { Log2.LogStep("IOHIDGetAccelerationWithKey(mouse) failed: " + code.ToString()); }

				NXCloseEventStatus(param);

				return true;
			}
			catch(Exception ex) { Log2.LogException(ex, null); return false; }
		}
		/// <summary>
		/// Moves both accelerations along a fixed table of 11 standard values without touching the
		/// system, and always returns true. A value found in the table is stepped by diffMod and
		/// clamped to indexes 0 to 10. A value not in the table first snaps to the first entry at
		/// or above it. For example, 0.4 snaps to 0.5 at index 3, and with diffMod +1 it becomes
		/// 0.6875.
		/// </summary>
		public static bool StepPointerSpeeds(ref PointerSpeeds cursorSpeed, int diffMod)
		{
			var speeds = new double[] { 0, 0.125, 0.3125, 0.5, 0.6875, 0.875, 1, 1.5, 2, 2.5, 3 };

			for(int i = 0; i < 2; i++)
			{
				// The ref local is the mouse field on the first pass and the trackpad field on the
				// second, so assignments go back into the caller's struct.
				ref double speed = ref ((i == 0) ? ref cursorSpeed.MouseAcceleration : ref cursorSpeed.TrackpadAcceleration);
				int speedIndex = -1;
				for(int t = 0; t < 11; t++) { if(speed == speeds[t]) { speedIndex = t; } }
				if(speedIndex < 0)
				{
					Log2.LogStep("speed[" + i.ToString() + "] = " + speed.ToString() + " is not standard");
					speedIndex = 0;
					for(int t = 0; t < 11; t++) { if(speed <= speeds[t]) { speedIndex = t; break; } }
				}
				speedIndex += diffMod;
				if(speedIndex < 0) { speedIndex = 0; }
				if(speedIndex >= 11) { speedIndex = 11 - 1; }
				speed = speeds[speedIndex];
			}

			return true;
		}
		/// <summary>
		/// Mirrors ReadPointerSpeeds: false only when the handle cannot be opened or an exception
		/// occurs, while a failed write for either key is just logged.
		/// </summary>
		public static bool WritePointerSpeeds(PointerSpeeds cursorSpeed)
		{
			try
			{
				uint param = NXOpenEventStatus();
				if(param == 0) { Log2.LogStep("NXOpenEventStatus() failed."); return false; }

				var accTra = new NSString(HID_TRACKPAD_ACCELERATION); if(IOHIDSetAccelerationWithKey(param, accTra.Handle, cursorSpeed.TrackpadAcceleration) != 0) { Log2.LogStep("IOHIDSetAccelerationWithKey(trackpad) failed."); } accTra.Dispose();
				var accMou = new NSString(HID_MOUSE_ACCELERATION); if(IOHIDSetAccelerationWithKey(param, accMou.Handle, cursorSpeed.MouseAcceleration) != 0) { Log2.LogStep("IOHIDSetAccelerationWithKey(mouse) failed."); } accMou.Dispose();

				NXCloseEventStatus(param);

				return true;
			}
			catch(Exception ex) { Log2.LogException(ex, null); return false; }
		}
		/// <summary>
		/// Fails, with a log entry, unless FileStore.h or FileStore.I accepts the path. The path is
		/// turned into an absolute file URI through System.Uri, which throws for a relative path;
		/// that exception is caught and false is returned.
		/// </summary>
		public static bool ActivateFileViewer(string filepath)
		{
			if(!FileStore.h(filepath, false) && !FileStore.I(filepath, false)) { Log2.LogStep("File or directory does not exist:" + filepath); return false; }

			try
			{
				var furl = new NSUrl(new System.Uri(filepath).AbsoluteUri);
				NSWorkspace.SharedWorkspace.ActivateFileViewer(new NSUrl[] { furl });
				return true;
			}
			catch(Exception ex) { Log2.LogException(ex, null); return false; }
		}
		/// <summary>
		/// Returns 0 when the shared document controller throws.
		/// </summary>
		public static int GetMaxRecentDocumentCount()
		{
			try
			{
				var doccon = AppKit.NSDocumentController.SharedDocumentController;
				int count = (int)doccon.MaximumRecentDocumentCount;
				return count;
			}
			catch(Exception ex) { Log2.LogException(ex, null); return 0; }
		}
		private static bool s_RecentDocsFetched = false;
		/// <summary>
		/// Only fetches the recent-document URLs once per process and discards them. Later calls
		/// return immediately, because the first fetch can be slow.
		/// </summary>
		public static void ClearRecentDocuments()
		{
			if(s_RecentDocsFetched) { return; } // this call can be slow
			s_RecentDocsFetched = true;
			GetRecentDocumentPaths(true);
		}
		/// <summary>
		/// Fetches the list even when asked to suppress, then returns null in that case. An empty
		/// or missing list also gives null rather than an empty array, and a null URL entry gives a
		/// null path.
		/// </summary>
		public static string[] GetRecentDocumentPaths(bool surpressFirstFetch = false)
		{
			try
			{
				var doccon = AppKit.NSDocumentController.SharedDocumentController;
				NSUrl[] urls = doccon.RecentDocumentUrls; // This call can be slow the first time
				if(surpressFirstFetch) { return null; }

				if(urls == null || urls.Length == 0) { return null; }

				var paths = new string[urls.Length];
				for(int i = 0; i < urls.Length; i++) { paths[i] = urls[i]?.Path; }
				return paths;
			}
			catch(Exception ex) { Log2.LogException(ex, null); return null; }
		}
		/// <summary>
		/// Returns the input unchanged when StringUtil.a rejects it, when resolution yields
		/// nothing, or on an exception. Otherwise the result is the standardised path with symbolic
		/// links resolved.
		/// </summary>
		public static string ResolvePath(string inpath)
		{
			if(!StringUtil.a(inpath)) { return inpath; }

			try
			{
				var pathstring = new NSString(inpath);
				var mpathcore = pathstring.StandarizePath().ResolveSymlinksInPath(); pathstring.Dispose();
				string outpath = mpathcore?.ToString();

				if(!StringUtil.a(outpath)) { Log2.LogStep("Could not get resolved path."); return inpath; }

				return outpath;
			}
			catch(Exception ex) { Log2.LogException(ex, null); return inpath; }
		}
		/// <summary>
		/// Fetches a fresh list when none is given. Only the queried path is resolved before
		/// comparing, so a list entry stored in a different form does not match.
		/// </summary>
		public static bool IsInRecentDocuments(string path, string[] recentDocs = null, bool verbose = false)
		{
			if(recentDocs == null) { recentDocs = GetRecentDocumentPaths(false); }
			if(recentDocs == null) { Log2.LogHint("Could not get recent documents."); return false; }

			string respath = ResolvePath(path);

			foreach(string recentDoc in recentDocs) { if(StringUtil.A(recentDoc, respath)) { return true; } }

			if(verbose) { Log2.LogStep("Entry not in recent documents list: " + path + " (" + respath + ")"); }
			return false;
		}
		/// <summary>
		/// Records the resolved path, then checks again against a newly fetched list. False means
		/// the controller did not list it, even though no error occurred.
		/// </summary>
		public static bool AddRecentDocument(string inPath)
		{
			try
			{
				var url = NSUrl.FromFilename(ResolvePath(inPath));
				AppKit.NSDocumentController.SharedDocumentController.NoteNewRecentDocumentURL(url);
				if(!IsInRecentDocuments(inPath, null, false)) { Log2.LogStep("File is still not in recent documents: " + inPath); return false; }
				return true;
			}
			catch(Exception ex) { Log2.LogException(ex, null); return false; }
		}
		/// <summary>
		/// Checks, adds and then checks once more. The recentDocs and verbose arguments are not
		/// read here.
		/// </summary>
		public static bool EnsureRecentDocument(string path, string[] recentDocs = null, bool verbose = false)
		{
			if(IsInRecentDocuments(path, null, false)) { return true; }
			if(!AddRecentDocument(path)) { return false; }
			if(!IsInRecentDocuments(path, null, false)) { Log2.LogStep("File is still not in recent documents:" + path); return false; }
			return true;
		}
		/// <summary>
		/// A missing folder is a failure, logged louder when verbose is set. Absence from recent
		/// documents only produces a hint and does not stop the call. False is returned when the
		/// ArchiveReader A call fails.
		/// </summary>
		public static bool OpenFolder(string path, string[] recentDocs = null, bool verbose = false)
		{
			if(recentDocs == null) { recentDocs = GetRecentDocumentPaths(false); }
			if(recentDocs == null) { Log2.LogHint("No recent documents."); }

			if(!FileStore.I(path, false))
			{
				if(verbose) { Log2.LogStep("Folder does not exist: " + path); }
				else { Log2.LogHint("Folder does not exist: " + path); }
				return false;
			}

			if(!IsInRecentDocuments(path, null, false)) { Log2.LogHint("Folder is not in recent documents."); }

			ArchiveReader fpanel = new ArchiveReader();
			if(!fpanel.A(path, (ArchiveReader.DirectoryFilter)null, true))
			{
				if(verbose) { Log2.LogStep("Cannot open folder: " + path); }
				return false;
			}
			fpanel.c();
			return true;
		}
		/// <summary>
		/// Same flow as OpenFolder, but for a file, using FileStore.h for the existence check and a
		/// FileStore instance to open it.
		/// </summary>
		public static bool OpenFile(string path, string[] recentDocs = null, bool verbose = false)
		{
			if(recentDocs == null) { recentDocs = GetRecentDocumentPaths(false); }
			if(recentDocs == null) { Log2.LogHint("No recent documents."); }

			if(!FileStore.h(path, false))
			{
				if(verbose) { Log2.LogStep("File does not exist: " + path); }
				else { Log2.LogHint("File does not exist: " + path); }
				return false;
			}

			if(!IsInRecentDocuments(path, null, false)) { Log2.LogHint("File is not in recent documents."); }

			FileStore cursor = new FileStore();
			if(!cursor.c(path, true))
			{
				if(verbose) { Log2.LogStep("Cannot open file: " + path); }
				return false;
			}
			cursor.F();
			return true;
		}
		/// <summary>
		/// These four wrappers pick the ChoosePath mode: folders or files, with checkCreateDir true
		/// for the existing-folder and typed-file variants, which blocks creating directories.
		/// </summary>
		public static string ChooseFolder(DisplayProfile game, out bool canceled, string title = null, string message = null)
		{
			return ChoosePath(game, true, out canceled, title, message, null, false);
		}
		public static string ChooseFile(DisplayProfile game, out bool canceled, string title = null, string message = null)
		{
			return ChoosePath(game, false, out canceled, title, message, null, false);
		}
		public static string ChooseExistingFolder(DisplayProfile game, out bool canceled, string title = null, string message = null)
		{
			return ChoosePath(game, true, out canceled, title, message, null, true);
		}
		public static string ChooseFileOfTypes(DisplayProfile game, out bool canceled, string title = null, string message = null, string[] acceptableFileTypes = null)
		{
			return ChoosePath(game, false, out canceled, title, message, acceptableFileTypes, true);
		}
		/// <summary>
		/// canceled is true only when the panel closes with a response other than OK. Other
		/// failures return null with canceled false. A title that passes StringUtil.a and
		/// FileStore.I is used as the starting directory, not as text.
		/// </summary>
		private static string ChoosePath(DisplayProfile game, bool dirMode, out bool canceled, string title, string message, string[] acceptableFileTypes, bool checkCreateDir)
		{
			canceled = false;

			var panel = NSOpenPanel.OpenPanel;
			if(panel == null) { Log2.LogStep("No OpenPanel"); return null; }

			if(StringUtil.a(title) && FileStore.I(title, true)) { panel.Directory = title; }

			if(dirMode) { panel.CanChooseFiles = false; panel.CanChooseDirectories = true; }
			else { panel.CanChooseFiles = true; panel.CanChooseDirectories = false; }

			// The type filter applies only in file mode with checkCreateDir; in any other mode the
			// given types are logged and ignored.
			if(checkCreateDir && !dirMode && acceptableFileTypes != null) { panel.AllowedFileTypes = acceptableFileTypes; }
			else if(acceptableFileTypes != null) { Log2.LogNoteD(null); }

			panel.CanCreateDirectories = !checkCreateDir;
			panel.ResolvesAliases = true;
			panel.AllowsMultipleSelection = false;
			panel.ReleasedWhenClosed = true;

			if(StringUtil.a(message)) { panel.Message = message; }
			if(dirMode) { panel.Prompt = "Choose Folder"; }
			else { panel.Prompt = "Choose File"; }

			nint? response = null;
			bool unfullScreen = false;
			// When game.ScreenMetrics.Sl is false, game.aN() and game.Y() run before the modal
			// panel and aN() runs again afterwards, on the exception path too.
			if(game != null && (game.ScreenMetrics.Sl is false))
			{
				unfullScreen = true;
				game.aN();
				game.Y();
			}

			try { response = panel.RunModal(); } catch(Exception ex) { Log2.LogException(ex, null); if(unfullScreen) { game.aN(); } return null; }

			if(unfullScreen) { game.aN(); }
			game?.s(); // recalculate virtual mouse position

			// RunModal returns 1 for the OK button, so any other response counts as a cancel.
			if(response != 1) { canceled = true; return null; }

			if(panel.Urls == null || panel.Urls.Length < 1) { Log2.LogStep("No urls."); return null; }

			var url = panel.Urls[0];
			if(url == null || StringUtil.A(url.Path)) { Log2.LogStep("No url."); return null; }

			// Noting the recent document is best effort: an exception here is logged and the
			// chosen path is still returned.
			try
			{
				// Add to recent docs if not already included
				if(!IsInRecentDocuments(url.Path, null, false))
				{
					// this will add the path only if the resolved path is the same (so we need to add resolved path)
					AppKit.NSDocumentController.SharedDocumentController.NoteNewRecentDocumentURL(url);
				}
			}
			catch(Exception ex) { Log2.LogException(ex, null); }

			// The caller gets the resolved path, while the recent-documents list was given the
			// panel's unresolved URL.
			return ResolvePath(url.Path);
		}
	}
}
