/*
 * Asks a web service whether this program has a newer version, then offers to open a
 * customer-login page or download the new build. CheckForUpdate builds the query URL with
 * SetProgramInfo, and QueryVersion fetches the reply and moves any embedded download link into
 * _link; a phrase in the reply decides whether the program is outdated. ShowUpdateDialog keeps the
 * display, window manager and UpdateInfo in static fields so that HandleDialogResult can route
 * button presses to the browser or to PrepareDownload. BeginDownload polls CheckDownload, which
 * moves _downloadState along, while StartDownload's callbacks place the file and set the final
 * state. All state is static, so only one check or download runs at a time.
 */
using System;

using AppKit;
using Foundation;
using ObjCRuntime;

using Engine;

using Utilities;

using App.Core;
using App.Widgets;

namespace App.Cameras {
public static class AppUpdater {
private const string CheckVersionUrl = "https://www.gamevendor.example/cgi-bin/common/updater/CheckVersionV2.cgi";
/// <summary>
/// Phase carried between frames by AnimateVersionLabel through TimeUtil.Pulse.
/// </summary>
public static float PulseTime;
private static DisplayProfile _display;
private static WindowManager _windowManager;
private static AppUpdater.UpdateInfo _updateInfo;

public static bool CanCheckForUpdates () {
return true;
}

/// <summary>
/// info is never null. Returns false only for an unknown program, a failed query or an empty reply;
/// an up-to-date reply returns true with IsOutdated false.
/// </summary>
public static bool CheckForUpdate ( AppUpdater.ProgramKind program, float version, AppUpdater.EditionKind edition, out AppUpdater.UpdateInfo info ) {
info = new AppUpdater.UpdateInfo();
if ( !SetProgramInfo ( program, version, edition ) ) {
return false;
}
string result, error;
if ( !QueryVersion ( _checkUrl, false, out result, out error ) ) {
return false;
}
if ( StringUtil.IsNullOrEmpty ( result ) ) {
return false;
}
if ( !result.Contains ( "is out of date." ) ) {
return true;
}
info.IsOutdated = true;
info.UpdateMessage = result;
// A link equal to custlogin is a marker rather than a URL: it selects the login-page message and
// URL instead of a direct download.
if ( StringUtil.AreEqual ( _link, "custlogin" ) ) {
info.UpgradeMessage = "To upgrade to this version, you need to download the latest version via your TelriLia' Customer Login page.";
info.UpgradeMessage += "\n\n";
info.UpgradeMessage += "Check your emails to get your Customer Login details you received when you ordered the game, or use the email ";
info.UpgradeMessage += "recovery system you will see online if you cannot find the order email.";
info.CustomerLoginUrl = GetCustomerLoginUrl ( program );
} else if ( StringUtil.HasText ( _link ) ) {
info.DownloadUrl = _link;
}
return true;
}

public static bool IsAutoUpdateEnabled () {
return false;
}

/// <summary>
/// Only six programs have a login page; any other program logs and returns null, leaving
/// CustomerLoginUrl empty.
/// </summary>
private static string GetCustomerLoginUrl ( AppUpdater.ProgramKind program ) {
switch ( program ) {
case AppUpdater.ProgramKind.Balls:
return "https://www.gamevendor.example/balls/custlogin/index.html";
case AppUpdater.ProgramKind.Cheveree:
return "https://www.gamevendor.example/cheveree/custlogin/index.html";
case AppUpdater.ProgramKind.Cribbage:
return "https://www.gamevendor.example/cribbage/custlogin/index.html";
case AppUpdater.ProgramKind.Hearts:
return "https://www.gamevendor.example/hearts/custlogin/index.html";
case AppUpdater.ProgramKind.Solitaire:
return "https://www.gamevendor.example/solitaire/custlogin/index.html";
case AppUpdater.ProgramKind.TtPro:
return "https://www.gamevendor.example/ttpro/custlogin/index.html";
default:
Log2.LogStep ( "No custlogin link for: " + program.ToString () );
return null;
}
}

public static void SetVersionLabel ( Button label, float version, AppUpdater.UpdateInfo info ) {
if ( label == null ) {
Log2.LogNoteD ( null );
return;
}
if ( info != null && info.IsOutdated ) {
label.SetLabel ( "V" + TimeUtil.FormatVersion ( version ) + " - New Version Available!" );
return;
}
label.SetLabel ( string.Format ( "{0} {1} ({2})", Localization.Get ( "Startup_Version", "Version", false ), TimeUtil.FormatVersion ( version ), Localization.Get ( "Startup_VersionUpToDate", "up to date", false )?.Text?.ToLower () ) );
}

public static void AnimateVersionLabel ( DisplayProfile display, Button label, AppUpdater.UpdateInfo info ) {
if ( display is null || label == null ) {
Log2.LogNoteD ( null );
return;
}
if ( info == null || !info.IsOutdated ) {
return;
}
// Pulse advances PulseTime at twice the frame time; a pulse of 0 gives opacity 0.7 and a pulse of
// 1 gives full opacity.
float pulse = TimeUtil.Pulse ( ref PulseTime, display.DeltaSeconds * 2f );
label.SetOpacity ( 0.7f + 0.3f * pulse );
}

public static void ShowUpdateDialog ( DisplayProfile display, WindowManager windowManager, AppUpdater.UpdateInfo info ) {
if ( display is null || info == null || windowManager == null ) {
Log2.LogNoteD ( null );
return;
}
if ( info.UpdateMessage == null || !info.IsOutdated ) {
Log2.LogNoteH ( null );
return;
}
// Returns without showing anything while another dialog is open or dialogs are blocked; the info
// is not stored in that case.
if ( !windowManager.CanShowDialog () || windowManager.IsDialogOpen () ) {
Log2.LogStep ( "Cannot show now." );
return;
}
// Stored because HandleDialogResult receives only the button result and must find the URLs and
// display through these fields.
_display = display;
_windowManager = windowManager;
_updateInfo = info;
// Shortens a sixteen-dash separator in the reply to a single dash.
string message = info.UpdateMessage.Replace ( "----------------", "-" );
bool hasOptions = false;
bool hasTwoOptions = false;
// This button order must match HandleDialogResult. With both URLs, Button1 opens the login page
// and Button2 downloads; with one URL, Button1 runs that action and Ok is the last button.
if ( StringUtil.HasText ( info.CustomerLoginUrl ) && StringUtil.HasText ( info.DownloadUrl ) ) {
windowManager.SetDialogButtons ( "Go Online", "Download", "Ok" );
hasOptions = true;
hasTwoOptions = true;
} else if ( StringUtil.HasText ( info.CustomerLoginUrl ) ) {
windowManager.SetDialogButtons ( "Go Online", "Ok" );
hasOptions = true;
} else if ( StringUtil.HasText ( info.DownloadUrl ) ) {
windowManager.SetDialogButtons ( "Download", "Ok" );
hasOptions = true;
}
windowManager.ShowTextDialog ( "New Version Available", info.UpgradeMessage, message, "MWIN_TEXBUT_DEFAULT", 550f, 200f, 1, (sbyte) ( hasOptions ? 1 : 0 ), hasTwoOptions, HandleDialogResult );
windowManager.GetLastDialog ()?.SetInputDelay ( 0.5f );
}

public static void HandleDialogResult ( WindowManager.DialogResult result ) {
if ( _updateInfo == null ) {
Log2.LogNoteH ( null );
return;
}
if ( result == WindowManager.DialogResult.None ) {
return;
}
if ( StringUtil.HasText ( _updateInfo.CustomerLoginUrl ) && StringUtil.HasText ( _updateInfo.DownloadUrl ) ) {
if ( result == WindowManager.DialogResult.Button1 ) {
OpenCustomerLogin ( _updateInfo.CustomerLoginUrl );
return;
}
if ( result == WindowManager.DialogResult.Button2 ) {
PrepareDownload ( _updateInfo.DownloadUrl );
}
return;
}
if ( result != WindowManager.DialogResult.Button1 ) {
return;
}
if ( StringUtil.HasText ( _updateInfo.CustomerLoginUrl ) ) {
OpenCustomerLogin ( _updateInfo.CustomerLoginUrl );
return;
}
if ( StringUtil.HasText ( _updateInfo.DownloadUrl ) ) {
PrepareDownload ( _updateInfo.DownloadUrl );
}
}

private static void PrepareDownload ( string url ) {
if ( _display is null ) {
Log2.LogNoteH ( null );
return;
}
if ( StringUtil.IsNullOrEmpty ( url ) ) {
Log2.LogNoteD ( null );
return;
}
// The popup action calls BeginDownload with null, so the download uses _link from the last query
// rather than the url passed here.
MacSystemServices.ShowPopup ( _display, MacSystemServices.AlertLevel.Informational, null, "Preparing download...", () => BeginDownload ( null, true ) );
}

private static void OpenCustomerLogin ( string url ) {
if ( _display is null || _windowManager == null ) {
Log2.LogNoteH ( null );
return;
}
if ( StringUtil.IsNullOrEmpty ( url ) ) {
Log2.LogNoteD ( null );
return;
}
BrowserHelper.OpenUrl ( _display, _windowManager, null, url, BrowserHelper.BrowserMode.Standard, BrowserHelper.BrowserTarget.External );
}

/// <summary>
/// A non-null link replaces _link and sets _linkProvided, which GetProgramTitle uses to force
/// full-edition names. Interactive mode shows a modal window polled every 0.1 seconds; otherwise it
/// polls for up to one minute. It returns false only when no file name is found or a
/// non-interactive download fails.
/// </summary>
public static bool BeginDownload ( string link, bool interactive = true ) {
if ( link != null ) {
_link = link;
_linkProvided = true;
} else {
_linkProvided = false;
}
_linkFileName = FontPathResolver.GetFileName ( _link );
// A file name starting with www is treated as missing, as when the link has no path after the host
// name.
if ( StringUtil.IsNullOrEmpty ( _linkFileName ) || _linkFileName.StartsWith ( "www" ) ) {
if ( interactive ) {
MacSystemServices.ShowPopupImmediately ( MacSystemServices.AlertLevel.Critical, null, "Internal Error 3.", null );
}
Log2.LogStep ( "No link filename." );
return false;
}
_downloadState = 0;
if ( interactive ) {
// Closes a window left over from an earlier download before creating the new one.
if ( _downloadWindow != null ) {
Log2.LogNoteA ( null );
_downloadWindow.CloseWindow ();
_downloadWindow = null;
}
_downloadWindow = new DialogWindow ();
DialogWindow.DialogInfo info = new DialogWindow.DialogInfo () { Bounds = new IDimension ( 0, 0, 450, 90 ), Message = "Downloading..." };
_downloadWindow.CreateWindow ( info, "Cancel", CancelDownload );
_statusControl = _downloadWindow.AddControl ( DialogWindow.ControlKind.Text, new IDimension ( 10, 22, info.Bounds.W - 120, 20 ), "Downloading..." );
_downloadWindow.SetAlignment ( _statusControl, DialogWindow.TextAlignment.Left );
// RunLoop polls CheckDownload every 0.1 seconds; CancelDownload ends the loop through StopLoop.
_downloadWindow.RunLoop ( 0.1, CheckDownload );
_downloadWindow.CloseWindow ();
_statusControl = -1;
} else {
if ( _downloadWindow != null ) {
_downloadWindow.CloseWindow ();
_downloadWindow = null;
}
bool running = true;
DateTime timeout = DateTime.Now.AddMinutes ( 1d );
// Stops after one minute even if the transfer is still running; the state is then not 10, so false
// is returned.
while ( DateTime.Now < timeout && running ) {
running = CheckDownload ();
TimeUtil.Sleep ( 0.1 );
}
}
if ( _downloadState == 10 ) {
if ( interactive ) {
string appPath = null;
bool appExisted = false;
string folder = System.IO.Path.GetDirectoryName ( _downloadedFile ).TrimEnd ( '\\' ).TrimEnd ( '/' );
string name = FontPathResolver.GetFileNameWithoutExtension ( _downloadedFile );
if ( _downloadedFile.EndsWith ( ".zip", StringComparison.InvariantCultureIgnoreCase ) ) {
appPath = folder + "/" + name + ".app";
appExisted = FileStore.DirectoryExists ( appPath, false );
NSWorkspace.SharedWorkspace.OpenFile ( _downloadedFile );
System.Threading.Thread.Sleep ( 2000 );
}
MacSystemServices.ShowPopupImmediately ( MacSystemServices.AlertLevel.Informational, "Download Complete!", _completeMessage, () => RevealDownload ( appPath, appExisted ) );
} else {
return true;
}
} else {
// Keeps a message set by OnDownloadFinished or CancelDownload, and falls back to a generic text
// only when neither set one.
if ( _errorMessage == null ) {
_errorMessage = "The download did not complete.";
}
if ( interactive ) {
MacSystemServices.ShowPopupImmediately ( MacSystemServices.AlertLevel.Warning, "Download", _errorMessage, null );
} else {
Log2.LogStep ( "The download did not complete." );
return false;
}
}
return true;
}

/// <summary>
/// State 0 starts the transfer exactly once and moves to 2, or to 4 if starting fails. States 1 and
/// 2 return true to keep polling; 3, 4 and 10 return false to end the loop.
/// </summary>
private static bool CheckDownload () {
if ( _downloadState == 0 ) {
_downloadState = 1;
_completeMessage = null;
_errorMessage = null;
if ( !StartDownload ( OnDownloadProgress, OnDownloadFinished ) ) {
if ( _downloadWindow != null ) {
MacSystemServices.ShowPopupImmediately ( MacSystemServices.AlertLevel.Critical, null, "The download was not completed.", null );
}
_downloadState = 4;
return false;
}
_downloadState = 2;
return true;
}
if ( _downloadState == 1 ) {
return true;
}
if ( _downloadState == 2 ) {
return true;
}
return false;
}

private static void OnDownloadProgress ( int percent, long bytes, long? total ) {
string progress;
// Example: percent 0, no total and 1500 bytes shows a formatted size instead of "0%".
if ( percent > 0 || total.HasValue ) {
progress = percent.ToString () + "%";
} else {
progress = TimeUtil.FormatSize ( bytes, 1 );
}
if ( _downloadWindow != null && _downloadWindow.IsAlertCreated () && _statusControl >= 0 ) {
string text;
if ( _linkFileName != null ) {
text = "Downloading " + GetProgramTitle ( _linkProvided ) + " (" + progress + ") ...";
} else {
text = "Downloading (" + progress + ") ...";
}
_downloadWindow.SetControlText ( _statusControl, text );
}
}

/// <summary>
/// Called from StartDownload's completion callback. Success stores the placement message and sets
/// state 10; failure keeps the error, deletes any partial file and sets state 3.
/// </summary>
private static void OnDownloadFinished ( bool success, string message ) {
if ( success ) {
_downloadState = 10;
_completeMessage = message;
return;
}
_errorMessage = message;
if ( StringUtil.HasText ( _partialPath ) && FileStore.FileExists ( _partialPath, false ) ) {
FileStore.Delete ( _partialPath, true );
}
_downloadState = 3;
}

/// <summary>
/// Does nothing if the downloaded file is gone. When an app path exists, the file viewer shows the
/// app, and the zip is removed only if the app is new; otherwise it shows the downloaded file.
/// </summary>
private static void RevealDownload ( string appPath, bool appExisted ) {
if ( FileStore.FileExists ( _downloadedFile, false ) ) {
if ( StringUtil.HasText ( appPath ) ) {
if ( !appExisted && FileStore.DirectoryExists ( appPath, false ) ) {
FileStore.Delete ( _downloadedFile, true );
}
MacSystemServices.TryShowInFileViewer ( appPath );
return;
}
MacSystemServices.TryShowInFileViewer ( _downloadedFile );
}
}

/// <summary>
/// Fills the static program fields and _checkUrl, writing the version with three decimals, so 1.2
/// becomes "1.200". Any edition other than Trial, Extra1 or Extra2, including Unset, is sent as
/// Full. Unlisted programs return false and leave the previous URL in place.
/// </summary>
public static bool SetProgramInfo ( AppUpdater.ProgramKind program, float version, AppUpdater.EditionKind edition ) {
_platform = "Mac";
switch ( program ) {
case AppUpdater.ProgramKind.Asteroids:
_programName = "Asteroids";
break;
case AppUpdater.ProgramKind.Balls:
_programName = "Balls";
break;
case AppUpdater.ProgramKind.Bugs:
_programName = "Bugs";
break;
case AppUpdater.ProgramKind.Cribbage:
_programName = "Cribbage";
break;
case AppUpdater.ProgramKind.Cubes:
_programName = "Cubes";
break;
case AppUpdater.ProgramKind.Cheveree:
_programName = "Cheveree";
break;
case AppUpdater.ProgramKind.Hearts:
_programName = "Hearts";
break;
case AppUpdater.ProgramKind.Micropul:
_programName = "Micropul";
break;
case AppUpdater.ProgramKind.Minesweeper:
_programName = "Minesweeper";
break;
case AppUpdater.ProgramKind.Reversi:
_programName = "Reversi";
break;
case AppUpdater.ProgramKind.Rummy:
_programName = "Rummy";
break;
case AppUpdater.ProgramKind.Solitaire:
_programName = "Solitaire";
break;
case AppUpdater.ProgramKind.Sudoku:
_programName = "Sudoku";
break;
case AppUpdater.ProgramKind.TtPro:
_programName = "TTPro";
break;
case AppUpdater.ProgramKind.Vroom:
_programName = "Vroom";
break;
case AppUpdater.ProgramKind.EBookReader:
_programName = "eBookReader";
break;
default:
Log2.LogStep ( "Unknown program name: " + program.ToString () );
return false;
}
_program = program;
_edition = edition;
if ( edition == AppUpdater.EditionKind.Trial ) {
_programType = "Trial";
} else if ( edition == AppUpdater.EditionKind.Extra1 ) {
_programType = "Extra1";
} else if ( edition == AppUpdater.EditionKind.Extra2 ) {
_programType = "Extra2";
} else {
_programType = "Full";
}
_checkUrl = CheckVersionUrl + "?platform=" + _platform + "&program=" + _programName + "&program_type=" + _programType + "&version=" + version.ToString ( "F3" );
return true;
}

/// <summary>
/// full forces the full-edition names for Solitaire and TtPro regardless of _edition.
/// </summary>
private static string GetProgramTitle ( bool full ) {
switch ( _program ) {
case AppUpdater.ProgramKind.Asteroids:
return "3D Asteroids";
case AppUpdater.ProgramKind.Balls:
return "Balls!";
case AppUpdater.ProgramKind.Bugs:
return "Bug Defender";
case AppUpdater.ProgramKind.Cribbage:
return "TelriLia' Cribbage";
case AppUpdater.ProgramKind.Cubes:
return "Cubes";
case AppUpdater.ProgramKind.Cheveree:
return "Cheveree";
case AppUpdater.ProgramKind.Hearts:
return "TelriLia' Hearts";
case AppUpdater.ProgramKind.Micropul:
return "Micropul";
case AppUpdater.ProgramKind.Minesweeper:
return "TelriLia' Minesweeper";
case AppUpdater.ProgramKind.Reversi:
return "3D Reversi Deluxe";
case AppUpdater.ProgramKind.Rummy:
return "TelriLia' Gin Rummy";
case AppUpdater.ProgramKind.Solitaire:
if ( _edition == AppUpdater.EditionKind.Full || full ) {
return "Solitaire 3D";
}
if ( _edition == AppUpdater.EditionKind.Extra1 ) {
return "Klondike 3D";
}
if ( _edition == AppUpdater.EditionKind.Extra2 ) {
return "Pyramid 3D";
}
return "Free Solitaire 3D";
case AppUpdater.ProgramKind.Sudoku:
return "TelriLia' Sudoku";
case AppUpdater.ProgramKind.TtPro:
if ( _edition == AppUpdater.EditionKind.Full || full ) {
return "Table Tennis Pro";
}
return "Table Tennis Pro Lite";
case AppUpdater.ProgramKind.Vroom:
return "Vroom Vroom !!!";
case AppUpdater.ProgramKind.EBookReader:
return "TelriLia' eBook Reader";
default:
Log2.LogStep ( "Unknown program name" );
return null;
}
}

/// <summary>
/// Clears _link first so that a reply without a link never leaves an earlier one behind. In raw
/// mode the text is returned unparsed. Otherwise, a reply starting with " X" counts as an error,
/// and for a reply such as "... is out of date.#DL:&lt;abc&gt;" this sets _link to "abc" and cuts
/// the result at the marker.
/// </summary>
private static bool QueryVersion ( string url, bool rawResult, out string result, out string error ) {
error = null;
_link = null;
Http.HttpResult response = TaskRunner.RunSync<Http.HttpResult> ( () => Http.GetAsync ( url, 10d ) );
if ( rawResult ) {
result = response != null ? response.Text : null;
if ( response == null ) {
return false;
}
return response.Success;
}
if ( response == null || !response.Success || !StringUtil.HasText ( response.Text ) ) {
Log2.LogStep ( "Bad result: " + response?.ToString () );
error = "An error occurred during the update check.";
result = null;
return false;
}
result = response.Text;
if ( StringUtil.IsNullOrEmpty ( result ) || ( result.Length >= 2 && result [ 0 ] == ' ' && result [ 1 ] == 'X' ) ) {
Log2.LogStep ( "Got result: " + result );
error = "An error was returned doing the update check.";
return false;
}
int start = result.IndexOf ( "#DL:<" );
if ( start >= 0 ) {
int end = result.IndexOf ( ">", start );
if ( end > 0 ) {
_link = result.Substring ( start + 5, end - start - 5 );
// A link over 256 characters is dropped, matching the length limit in StartDownload.
if ( StringUtil.HasText ( _link ) && _link.Length > 256 ) {
Log2.LogStep ( "Link too long." );
_link = null;
}
}
result = result.Substring ( 0, start );
}
return true;
}

/// <summary>
/// Stopping the loop leaves _downloadState unchanged, so BeginDownload shows this cancellation
/// message.
/// </summary>
private static void CancelDownload () {
_errorMessage = "The download was cancelled.";
if ( _downloadWindow != null ) {
_downloadWindow.StopLoop ();
}
}

/// <summary>
/// Writes to Download.part in the first folder found among Downloads, Desktop and Documents, and on
/// success renames it to _linkFileName, replacing any existing file. Returns true once the transfer
/// has started; the outcome arrives through completed.
/// </summary>
private static bool StartDownload ( AppUpdater.DownloadProgressCallback progress, AppUpdater.DownloadCompletedCallback completed ) {
_partialPath = null;
_downloadedFile = null;
if ( _link == null || StringUtil.IsNullOrEmpty ( _link ) || _link.Length >= 256 ) {
Log2.LogNoteD ( null );
return false;
}
// The description follows the folder choice and ends up in the completion message.
string folderDescription = "in your Downloads folder";
string folder = SystemPaths.GetDownloadsFolder ( true );
if ( StringUtil.IsNullOrEmpty ( folder ) ) {
folderDescription = "on your Desktop";
folder = SystemPaths.GetDesktopFolder ( true );
}
if ( StringUtil.IsNullOrEmpty ( folder ) ) {
folderDescription = "in your Documents folder";
folder = SystemPaths.GetDocumentsFolder ( true );
}
if ( StringUtil.IsNullOrEmpty ( folder ) ) {
Log2.LogStep ( "No folder." );
return false;
}
string partialPath = folder + "/Download.part";
_partialPath = partialPath;
if ( FileStore.FileExists ( partialPath, false ) ) {
FileStore.Delete ( partialPath, true );
}
Http.DownloadFile ( _link, partialPath, ( percent, bytes, total ) => {
progress?.Invoke ( percent, bytes, total );
}, ( success, message ) => {
if ( !success ) {
FileStore.Delete ( partialPath, true );
completed?.Invoke ( false, message );
return;
}
if ( StringUtil.IsNullOrEmpty ( _linkFileName ) ) {
FileStore.Delete ( partialPath, true );
Log2.LogStep ( "Internal Error 1 <" + partialPath + ">" );
completed?.Invoke ( false, "An error occurred setting up the download." );
return;
}
string target = folder + "/" + _linkFileName;
if ( FileStore.FileExists ( target, false ) ) {
FileStore.Delete ( target, true );
}
if ( !FileStore.Move ( partialPath, target ) ) {
FileStore.Delete ( partialPath, true );
completed?.Invoke ( false, "The download file could not be created." );
return;
}
_downloadedFile = target;
// From here on _link holds the message shown to the user, not the download URL.
_link = "The application \"" + FontPathResolver.GetFileNameWithoutExtension ( _linkFileName ) + "\" has been placed " + folderDescription + ".\n\nYou should move it to your Applications folder.";
completed?.Invoke ( true, _link );
}, 512000L, 1800d );
return true;
}

private static AppUpdater.ProgramKind _program = AppUpdater.ProgramKind.Unspecified;
private static AppUpdater.EditionKind _edition = AppUpdater.EditionKind.Unset;
private static string _platform = "";
private static string _programName = "";
private static string _programType = "";
private static string _link = "";
private static string _checkUrl = "";
private static DialogWindow _downloadWindow = null;
private static int _statusControl = -1;
private static string _linkFileName = null;
private static bool _linkProvided = false;
/// <summary>
/// Values used: 0 not started, 1 starting, 2 running, 3 failed, 4 could not start, 10 finished.
/// </summary>
private static int _downloadState = 0;
private static string _completeMessage = null;
private static string _errorMessage = null;
private static string _partialPath = null;
private static string _downloadedFile = null;

public class UpdateInfo {
public bool IsOutdated;
/// <summary>
/// Both properties are read-only aliases of IsOutdated.
/// </summary>
public bool bup => IsOutdated;
public bool Enabled => IsOutdated;
public string UpdateMessage;
public string DownloadUrl;
public string UpgradeMessage;
public string CustomerLoginUrl;
}

public delegate void DownloadCompletedCallback ( bool success, string message );

public enum ProgramKind : int {
Unspecified = 0,
Asteroids = 1,
Balls = 2,
Bugs = 3,
Cribbage = 4,
Cubes = 5,
Cheveree = 6,
Hearts = 7,
Micropul = 8,
Reversi = 9,
Rummy = 10,
Solitaire = 11,
Sudoku = 12,
TtPro = 13,
Vroom = 14,
Unlisted15 = 15,
EBookReader = 16,
Unlisted17 = 17,
Unlisted18 = 18,
Minesweeper = 19,
Unlisted99 = 99,
}

public delegate void DownloadProgressCallback ( int percent, long bytes, long? total );

public enum EditionKind : int {
Unset = -1,
Trial = 0,
Full = 1,
Extra1 = 2,
Extra2 = 3,
Edition4 = 4,
Edition5 = 5,
Edition6 = 6,
Edition7 = 7,
Edition8 = 8,
Edition9 = 9,
Edition10 = 10,
Edition11 = 11,
Edition12 = 12,
}
}
}
