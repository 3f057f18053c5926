/*
 * Log2 is a static front for application logging that stores option flags, can fetch an NLog
 * logger, and builds an NLog configuration from inline XML with a console target and a file
 * target. Every Log*, Is* and ShouldLog* method forwards its arguments to one static sink. That
 * sink is a Logger2 created at type load and replaced at the end of Initialize, so calls made
 * before Initialize reach the first instance. Nested helper types hold a log entry record, cap
 * repeated output with a counter and a cooldown, and time code sections with PerformanceTimer,
 * which writes either through LogDebug or to the console.
 */
using System;
using System.Collections.Concurrent;

using System.Diagnostics;
using System.Runtime.CompilerServices;

using System.IO;
using System.Linq;
using System.Xml;

using Microsoft.Xna.Framework.Graphics;

using Plugin.DeviceInfo;
using NLog;
using NLog.Config;
using NLog.Targets;

using App.Core;

namespace Utilities {
#region Public Static Classes

public static class Log2 {

#region Public Constant Fields

public const int IndentWidth = 5;
public const int MaxStackDepth = 7;

#endregion

#region Public Static Fields

public static Boolean IsEnabled = false;

#endregion

#region Public Delegates

/// <summary>
/// Handlers take a single LogEntry and are handed to the sink's listener list by AddLogHandler and
/// RemoveLogHandler.
/// </summary>
public delegate void LogEntryHandler (
LogEntry entry );

#endregion

#region Internal Static Fields

internal static Boolean IncludeModuleName = false;
internal static Boolean AutoConfigure = false;
internal static String LogDirectory = null;
internal static Boolean ExtendedFormat = false;
internal static Boolean UseInfoLevel = false;
/// <summary>
/// Initialize sets this even when ConfigureFileLogging returned false.
/// </summary>
internal static Boolean IsConfigured = false;
/// <summary>
/// Assigned only when Initialize runs with createLogger true; otherwise it stays null.
/// </summary>
internal static NLog.Logger Logger = null;

#endregion

#region Public Static Methods

/// <summary>
/// The handler goes to whichever sink instance is current at the time of the call, and Initialize
/// later assigns a new instance.
/// </summary>
public static void AddLogHandler (
LogEntryHandler handler ) {
sink.AddListener( handler ); }

public static void RemoveLogHandler (
LogEntryHandler handler ) {
sink.RemoveListener( handler ); }

/// <summary>
/// The flags are stored first so that ConfigureFileLogging sees UseInfoLevel, and the sink is
/// replaced last, so any exception logged while configuring goes through the pre-setup sink. File
/// logging is configured only when a directory or a file name is given; with both null, NLog keeps
/// whatever configuration it already has.
/// </summary>
public static void Initialize (
String fileDirectory = null,
String fileName = null,
Boolean deleteExisting = true,
Boolean includeModuleName = true,
String logDirectory = null,
Boolean autoConfigure = true,
Boolean extendedFormat = false,
Boolean createLogger = true,
Boolean useInfoLevel = false ) {
IncludeModuleName = includeModuleName;

LogDirectory = logDirectory;

AutoConfigure = autoConfigure;

ExtendedFormat = extendedFormat;

UseInfoLevel = useInfoLevel;

if ( createLogger ) {
Logger = NLog.LogManager.GetCurrentClassLogger( );

// Asking for a logger turns AutoConfigure off regardless of the autoConfigure argument, which is
// kept as passed only when createLogger is false.
AutoConfigure = false; }

if ( ( fileDirectory != null ) ||
( fileName != null ) ) {
// The success flag returned here is not checked, and IsConfigured below is set either way.
ConfigureFileLogging(
fileDirectory,
fileName,
deleteExisting,
includeModuleName ); }

IsConfigured = true;

// From here on every forwarding method reaches this new instance instead of the one built by the
// field initializer.
sink = new Logger2(
null,
null,
null,
1,
false ); }

/// <summary>
/// Reads the path back from the first FileTarget in the active NLog configuration and renders its
/// FileName layout with a blank Info event, so layout tokens resolve as they would for an Info
/// entry. Returns null when there is no file target; a missing configuration throws inside the try
/// block, is logged, and also yields null.
/// </summary>
public static String GetLogFilePath ( ) {
try {
var fileTarget =
LogManager.Configuration.AllTargets.FirstOrDefault( target => target is FileTarget )
as FileTarget;

if ( fileTarget == null ) {
return null; }

return fileTarget.FileName.Render( new LogEventInfo( ) {
Level = LogLevel.Info } ); }
catch ( Exception ex ) {
LogException( ex ); }

return null; }


/// <summary>
/// Builds the whole NLog configuration as XML text and assigns it globally, replacing any earlier
/// one, then optionally deletes the existing log file. Example: directory null with fileName
/// "app.log" gives "./app.log", and directory "logs" with no file name gives "logs/LogFile.log".
/// Returns true once the configuration is applied, even if the delete failed, and false if building
/// or parsing threw.
/// </summary>
static Boolean ConfigureFileLogging (
String directory,
String fileName,
Boolean deleteExisting,
Boolean includeModuleName ) {
try {
var path = directory;

if ( StringUtil.IsEmpty( directory ) ) {
path = "."; }

if ( StringUtil.HasText( fileName ) ) {
path = ( path + "/" + fileName ); }
else {
path += "/LogFile.log"; }

// Both targets share this layout; the console line prefixes HH:mm:ss and the file line a full date
// with hundredths of a second. ModuleName and Caller are read from NLog's per-thread mapped
// diagnostics context, so they print only what has been set there for the logging thread.
var layout = "${level}|" + ( includeModuleName ? "${mdc:item=ModuleName}|" : "" ) + "${mdc:item=Caller}|${message}";

// UseInfoLevel must already hold its final value, which Initialize ensures; otherwise the rule
// starts at Trace.
var minLevel = UseInfoLevel ? "Info" : "Trace";

// The path is inserted into the fileName attribute unescaped, so a quote or an ampersand in it
// makes the XML unparsable, and that exception reaches the outer catch and returns false.
// throwExceptions="true" makes NLog raise its own errors rather than swallow them.
NLog.LogManager.Configuration =
new NLog.Config.XmlLoggingConfiguration(
XmlReader.Create(
new StringReader(
"<?xml version=\"1.0\" encoding=\"utf-8\" ?>" +
"<nlog throwExceptions=\"true\"" +
"      xmlns=\"http://www.nlog-project.org/schemas/NLog.xsd\"" +
"      xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" >" +
"  <targets>" +
"    <target name=\"console\" xsi:type=\"Console\" " +
"            layout=\"${date:format=HH\\:mm\\:ss}|" + layout + "\" />" +
"    <target name=\"file\" xsi:type=\"File\" " +
"            fileName=\"" + path + "\" " + " encoding=\"UTF-8\" writeBom=\"true\"" +
"            layout=\"${date:format=yyyy-MM-dd HH\\:mm\\:ss.ff}|" + layout + "\" />" +
"  </targets> " +
"  <rules>" +
"    <logger name=\"*\" minlevel=\"" + minLevel + "\" writeTo=\"console,file\" />" +
"  </rules>" +
"</nlog>" ) ),
null );

// The path is read back from the configuration just applied, so the delete hits the file NLog will
// write. A failed delete is logged but does not fail the configuration.
try {
if ( ( deleteExisting ) &&
( File.Exists( GetLogFilePath( ) ) ) ) {
File.Delete( GetLogFilePath( ) ); } }
catch ( Exception deleteEx ) {
LogException(
deleteEx,
"Could not delete file." ); }

return true; }
catch ( Exception ex ) {
LogException( ex ); }

return false; }

/// <summary>
/// Returns false when no file path is configured. A file that does not exist yet counts as writable
/// with no further check, and only an existing file is tested through FileStore.
/// </summary>
public static Boolean IsLogFileWritable ( ) {
var path = Log2.GetLogFilePath( );

if ( StringUtil.IsEmpty( path ) ) {
return false; }

if ( FileStore.FileExists( path, false ) == false ) {
return true; }

return FileStore.IsWritable( path, true ); }


/// <summary>
/// This method and the logging methods after it only pass their arguments to the sink method in
/// their body, and what gets written and at which level is decided there, not by the wrapper's
/// name. DebuggerStepThrough makes the debugger step over these wrappers.
/// </summary>
[DebuggerStepThrough]
public static void LogTrace (
String message = null ) {
sink.TraceCaller(
message ); }

[DebuggerStepThrough]
public static void LogTraceDetail (
String message,
String detail = null ) {
sink.TraceNamed(
message,
detail ); }

[DebuggerStepThrough]
public static void LogDebug (
String message ) {
sink.TraceRaw(
message ); }


[DebuggerStepThrough]
public static void BeginScope ( ) {
sink.TraceStart( ); }

[DebuggerStepThrough]
public static void EndScope ( ) {
sink.TraceEnd( ); }

[DebuggerStepThrough]
public static void LogInfo (
String message ) {
sink.DebugCaller(
message ); }

[DebuggerStepThrough]
public static void LogWarn (
String message ) {
sink.DebugRaw(
message ); }

[DebuggerStepThrough]
public static void LogDebugDetail (
String message,
String detail ) {
sink.DebugNamed(
message,
detail ); }

[DebuggerStepThrough]
public static void LogInfoDetail (
String message,
String detail ) {
sink.DebugNamedCaller(
message,
detail ); }

[DebuggerStepThrough]
public static void LogWithCode (
Int32 code,
String message ) {
sink.TraceRepeated(
code,
message ); }

[DebuggerStepThrough]
public static void LogWithCodeTrace (
Int32 code,
String message ) {
sink.NoticeRepeated(
code,
message ); }

/// <summary>
/// The timestamp is the caller's own variable passed by reference, so the sink can read and update
/// it and its value lasts between calls at that site. Pass the same variable on each call.
/// </summary>
[DebuggerStepThrough]
public static Boolean ShouldLogEvery (
ref DateTime? lastTime,
Double intervalSeconds,
String message ) {
return sink.TraceThrottled(
ref lastTime,
intervalSeconds,
message ); }

[DebuggerStepThrough]
public static Boolean IsDueDebug (
ref DateTime? lastTime,
Double intervalSeconds,
String message ) {
return sink.DebugThrottled(
ref lastTime,
intervalSeconds,
message ); }

[DebuggerStepThrough]
public static Boolean ShouldLogEveryDetail (
ref DateTime? lastTime,
Double intervalSeconds,
String message,
String detail ) {
return sink.DebugNamedThrottled(
ref lastTime,
intervalSeconds,
message,
detail ); }

[DebuggerStepThrough]
public static void LogTo (
   LogDestination destination,
String message ) {
sink.LogAtCategory(
destination,
message ); }

[DebuggerStepThrough]
public static void LogError (
String message ) {
sink.Normal(
message ); }

[DebuggerStepThrough]
public static void LogErrorTrace (
String message ) {
sink.NormalRaw(
message ); }

[DebuggerStepThrough]
public static void LogFatalDetail (
String message,
String detail ) {
sink.NormalNamed(
message,
detail ); }

[DebuggerStepThrough]
public static void LogCritical (
String message ) {
sink.Bad(
message ); }

[DebuggerStepThrough]
public static void LogErrorDetail (
String message,
String detail ) {
sink.BadNamed(
message,
detail ); }

[DebuggerStepThrough]
public static void LogCriticalTrace (
String message ) {
sink.BadRaw(
message ); }

[DebuggerStepThrough]
public static void LogWarnDetail (
String message,
String detail ) {
sink.BadNamedRaw(
message,
detail ); }

[DebuggerStepThrough]
public static void LogNotice (
String message ) {
sink.Standout(
message ); }

[DebuggerStepThrough]
public static void LogNoticeDetail (
String message,
String detail ) {
sink.StandoutNamed(
message,
detail ); }

[DebuggerStepThrough]
public static void LogVerbose (
String message ) {
sink.StandoutRaw(
message ); }

[DebuggerStepThrough]
public static void LogVerboseDetail (
String message,
String detail ) {
sink.StandoutNamedRaw(
message,
detail ); }

[DebuggerStepThrough]
public static void LogAlert (
String message ) {
sink.Alt(
message ); }

[DebuggerStepThrough]
public static void ClearScope ( ) {
sink.ReportNull( ); }

[DebuggerStepThrough]
public static void ResetScope ( ) {
sink.ReportEmpty( ); }

[DebuggerStepThrough]
public static void FlushLog ( ) {
sink.ReportInvalid( ); }

[DebuggerStepThrough]
public static Boolean ShouldLogEveryTo (
ref DateTime? lastTime,
Double intervalSeconds,
LogDestination destination,
String message,
Byte level = 0,
String detail = null ) {
return sink.LogThrottled(
ref lastTime,
intervalSeconds,
destination,
message,
level,
detail ); }

[DebuggerStepThrough]
public static Boolean IsDueNotice (
ref DateTime? lastTime,
Double intervalSeconds,
String message ) {
return sink.LogBadThrottled(
ref lastTime,
intervalSeconds,
message ); }


[DebuggerStepThrough]
public static void LogWithCodeDebug (
Int32 code,
String message ) {
sink.StandoutRepeated(
code,
message ); }

[DebuggerStepThrough]
public static void LogSuccess (
String message ) {
sink.Info(
message ); }

[DebuggerStepThrough]
public static void LogSuccessDetail (
String message,
String detail ) {
sink.InfoNamed(
message,
detail ); }

[DebuggerStepThrough]
public static void LogProgress (
String message ) {
sink.InfoRaw(
message ); }

[DebuggerStepThrough]
public static void LogProgressDetail (
String message,
String detail ) {
sink.InfoNamedRaw(
message,
detail ); }

/// <summary>
/// Equivalent to ShouldLogEveryTo with destination None, level 0 and no detail.
/// </summary>
[DebuggerStepThrough]
public static Boolean IsDueEvery (
ref DateTime? lastTime,
Double intervalSeconds,
String message ) {
return sink.LogThrottled(
ref lastTime,
intervalSeconds,
LogDestination.None,
message,
0,
null ); }

[DebuggerStepThrough]
public static void LogHint (
String message ) {
sink.Warn(
message ); }

[DebuggerStepThrough]
public static void LogHintDetail (
String message,
String detail ) {
sink.WarnNamed(
message,
detail ); }

[DebuggerStepThrough]
public static void LogMarker (
String message ) {
sink.WarnRaw(
message ); }

[DebuggerStepThrough]
public static void LogMarkerDetail (
String message,
String detail ) {
sink.WarnNamedRaw(
message,
detail ); }

[DebuggerStepThrough]
public static void LogStep (
String message ) {
sink.Error(
message ); }

[DebuggerStepThrough]
public static void LogStepDetail (
String message,
String detail ) {
sink.ErrorNamed(
message,
detail ); }

[DebuggerStepThrough]
public static void LogBanner (
String message ) {
sink.ErrorRaw(
message ); }

[DebuggerStepThrough]
public static void LogBannerDetail (
String message,
String detail ) {
sink.ErrorNamedRaw(
message,
detail ); }

[DebuggerStepThrough]
public static void LogIf (
Boolean condition,
String message ) {
sink.WarnOrError(
condition,
message ); }

[DebuggerStepThrough]
public static void LogIfDetail (
String message,
Boolean condition,
String detail ) {
sink.WarnOrErrorNamed(
message,
condition,
detail ); }

/// <summary>
/// GetLogFilePath and ConfigureFileLogging report their own failures through this method, so those
/// exceptions go to whichever sink is current at that moment.
/// </summary>
[DebuggerStepThrough]
public static void LogException (
Exception ex,
String message = null ) {
sink.ErrorException(
ex,
message ); }

[DebuggerStepThrough]
public static void LogExceptionDetail (
String message,
Exception ex,
String detail = null ) {
sink.ErrorExceptionNamed(
message,
ex,
detail ); }

[DebuggerStepThrough]
public static void LogExceptionTrace (
Exception ex,
String message = null ) {
sink.NoticeException(
ex,
message ); }


/// <summary>
/// The limiter is handed to the sink rather than checked here. TryAcquire is internal, so only code
/// in this assembly can advance its count.
/// </summary>
public static void LogRateLimited (
   RateLimiter limiter,
String message ) {
sink.WarnIf(
limiter,
message ); }

public static void LogRateLimitedDebug (
   RateLimiter limiter,
String message ) {
sink.ErrorIf(
limiter,
message ); }


/// <summary>
/// Maps each declared ErrorKind to a fixed sentence. Any other value, such as an integer cast to
/// ErrorKind outside the declared range, falls through to the generic text.
/// </summary>
[DebuggerStepThrough]
public static String GetErrorMessage (
ErrorKind kind ) {
switch ( kind ) {
case ErrorKind.AlreadyExists :
return "Already exists.";
case ErrorKind.AlreadySetup :
return "Already setup.";
case ErrorKind.BadData :
return "Bad data.";
case ErrorKind.IncorrectParameters :
return "Incorrect parameters.";
case ErrorKind.CannotCallNow :
return "Cannot call now.";
case ErrorKind.Disposed :
return "Disposed.";
case ErrorKind.DoesNotExist :
return "Does not exist.";
case ErrorKind.InternalError :
return "Internal error.";
case ErrorKind.NeedsUpdating :
return "Needs updating.";
case ErrorKind.NoAccess :
return "No access.";
case ErrorKind.NoData :
return "No data.";
case ErrorKind.NoMemory :
return "No memory.";
case ErrorKind.NotImplemented :
return "Not implemented.";
case ErrorKind.NotSupported :
return "Not supported.";
case ErrorKind.NotTested :
return "Not tested.";
case ErrorKind.NotValid :
return "Not valid.";
case ErrorKind.NotVerified :
return "Not verified.";
case ErrorKind.NotSetup :
return "Not setup.";
case ErrorKind.ShouldNotGetHere :
return "Should not get here."; }

return "An unknown error occurred."; }


[DebuggerStepThrough]
public static void LogErrorCode (
ErrorKind kind ) {
sink.WarnMessage(
kind ); }

[DebuggerStepThrough]
public static void LogErrorWithCode (
String message,
ErrorKind kind ) {
sink.WarnMessageNamed(
message,
kind ); }


/// <summary>
/// LogNoteA through LogNoteS forward an optional message to the sink's WarnKind method with the
/// same letter, one to one.
/// </summary>
[DebuggerStepThrough]
public static void LogNoteA (
String message = null ) {
sink.WarnKindA(
message ); }

[DebuggerStepThrough]
public static void LogNoteB (
String message = null ) {
sink.WarnKindB(
message ); }

[DebuggerStepThrough]
public static void LogNoteC (
String message = null ) {
sink.WarnKindC(
message ); }

[DebuggerStepThrough]
public static void LogNoteD (
String message = null ) {
sink.WarnKindD(
message ); }

[DebuggerStepThrough]
public static void LogNoteE (
String message = null ) {
sink.WarnKindE(
message ); }

[DebuggerStepThrough]
public static void LogNoteF (
String message = null ) {
sink.WarnKindF(
message ); }

[DebuggerStepThrough]
public static void LogNoteG (
String message = null ) {
sink.WarnKindG(
message ); }

[DebuggerStepThrough]
public static void LogNoteH (
String message  = null ) {
sink.WarnKindH(
message ); }

[DebuggerStepThrough]
public static void LogNoteI (
String message = null ) {
sink.WarnKindI(
message ); }

[DebuggerStepThrough]
public static void LogNoteJ (
String message  = null ) {
sink.WarnKindJ(
message ); }

[DebuggerStepThrough]
public static void LogNoteK (
String message = null ) {
sink.WarnKindK(
message ); }

[DebuggerStepThrough]
public static void LogNoteL (
String message  = null ) {
sink.WarnKindL(
message ); }

[DebuggerStepThrough]
public static void LogNoteM (
String message = null ) {
sink.WarnKindM(
message ); }

[DebuggerStepThrough]
public static void LogNoteN (
String message  = null ) {
sink.WarnKindN(
message ); }

[DebuggerStepThrough]
public static void LogNoteO (
String message = null ) {
sink.WarnKindO(
message ); }

[DebuggerStepThrough]
public static void LogNoteP (
String message  = null ) {
sink.WarnKindP(
message ); }

[DebuggerStepThrough]
public static void LogNoteQ (
String message = null ) {
sink.WarnKindQ(
message ); }

[DebuggerStepThrough]
public static void LogNoteR (
String message  = null ) {
sink.WarnKindR(
message ); }

[DebuggerStepThrough]
public static void LogNoteS (
String message = null ) {
sink.WarnKindS(
message ); }


[DebuggerStepThrough]
public static void LogCode (
ErrorKind kind ) {
sink.WarnMessageAlt(
kind ); }

[DebuggerStepThrough]
public static void LogCodeDetail (
String message,
ErrorKind kind ) {
sink.WarnMessageAltNamed(
message,
kind ); }


/// <summary>
/// LogNoteT through LogNoteY map in order onto WarnAltKindA through WarnAltKindF.
/// </summary>
[DebuggerStepThrough]
public static void LogNoteT (
String message  = null ) {
sink.WarnAltKindA(
message ); }

[DebuggerStepThrough]
public static void LogNoteU (
String message = null ) {
sink.WarnAltKindB(
message ); }

[DebuggerStepThrough]
public static void LogNoteV (
String message  = null ) {
sink.WarnAltKindC(
message ); }

[DebuggerStepThrough]
public static void LogNoteW (
String message = null ) {
sink.WarnAltKindD(
message ); }

[DebuggerStepThrough]
public static void LogNoteX (
String message  = null ) {
sink.WarnAltKindE(
message ); }

[DebuggerStepThrough]
public static void LogNoteY (
String message = null ) {
sink.WarnAltKindF(
message ); }


public static Boolean IsEnabledFor (
Boolean condition,
String message ) {
return sink.AssertWarn(
condition,
message ); }

public static Boolean IsEnabledForCode (
Boolean condition,
ErrorKind kind ) {
return sink.AssertWarnKind(
condition,
kind ); }


public static Boolean ShouldLog (
Object value ) {
return sink.RequireNotNull(
value ); }


public static void LogMessage (
String message ) {
sink.Fatal(
message ); }


[DebuggerStepThrough]
public static void LogCondition (
Boolean condition,
String message = "" ) {
sink.Assert(
condition,
message ); }

[DebuggerStepThrough]
public static void LogConditionCode (
Boolean condition,
ErrorKind kind ) {
sink.AssertKind(
condition,
kind ); }


/// <summary>
/// Builds one line from the message, the inner message and the stack trace, each in brackets and
/// joined by " - ". Example: message "A", inner "B" and a 600-character trace give "[ A ] - [ B ] -
/// [ first 500 characters ... ]". An empty outer message drops the separator, so the result starts
/// with "[ B ]", and only one level of inner exception is read.
/// </summary>
[DebuggerStepThrough]
public static String FormatException (
Exception ex,
Boolean includeStackTrace = true ) {
if ( ex == null ) {
return "(no ex)"; }

String text = "";

if ( ex.Message.Length > 0 ) {
text = ( text + "[ " + ex.Message + " ]" ); }

if ( ( ex.InnerException != null ) &&
( ex.InnerException.Message.Length > 0 ) ) {
if ( ex.Message.Length > 0 ) {
text += " - "; }

text = ( text + "[ " + ex.InnerException.Message + " ]" ); }

if ( ( includeStackTrace ) &&
( ex.StackTrace != null ) ) {
if ( ex.StackTrace.Length <= 500 ) {
text = ( text + " - [ " + ex.StackTrace + " ]" ); }
else {
text = ( text + " - [ " + ex.StackTrace.Substring( 0, 500 ) + " ... ]" ); } }

return text; }

#endregion

#region Private Static Fields

/// <summary>
/// Created during type initialization, so forwarding methods have an instance to call before
/// Initialize runs. Each method reads this field at call time, so the replacement made by
/// Initialize takes effect at once.
/// </summary>
static Logger2 sink = new Logger2(
"PreSetup",
null,
null,
0,
true );

#endregion

#region Public Enumerations

public enum LogLevel2 {
Off,
Trace,
Debug,
Info,
Warn,
Error,
Fatal }

public enum LogDestination {
None,
Console,
File,
Debugger,
Event }

/// <summary>
/// GetErrorMessage has a sentence for each of these values.
/// </summary>
public enum ErrorKind {
AlreadyExists,
AlreadySetup,
BadData,
IncorrectParameters,
CannotCallNow,
Disposed,
DoesNotExist,
InternalError,
NeedsUpdating,
NoAccess,
NoData,
NoMemory,
NotImplemented,
NotSupported,
NotTested,
NotValid,
NotVerified,
NotSetup,
ShouldNotGetHere }

#endregion

#region Public Classes

/// <summary>
/// Plain data record taken by LogEntryHandler; all fields are public and keep their defaults until
/// set.
/// </summary>
public class LogEntry {

#region Public Instance Constructors

[DebuggerStepThrough]
public LogEntry ( ) {
; }

/// <summary>
/// A null source leaves every field at its default; otherwise DataHelpers.CopyMembers fills this
/// instance from other.
/// </summary>
[DebuggerStepThrough]
public LogEntry (
LogEntry other ) {
if ( other == null ) {
return; }

DataHelpers.CopyMembers<LogEntry>( this, other ); }

#endregion

#region Public Instance Fields

public LogLevel2 Level;
public LogDestination Destination;
public String Message;
public String ModuleName;
public String Caller;
public DateTime Timestamp;

#endregion

#region Public Instance Methods

/// <summary>
/// Example: level Warn, module "Net", message "lost" and caller "Send" give "[Warn] Net lost &gt;
/// Send". Without a module name, the module and its trailing space are left out.
/// </summary>
public override String ToString ( ) {
return String.Format(
"[{0}] ",
Level ) +
( StringUtil.HasText( ModuleName ) ? ModuleName + " " : "" ) + Message + " > " + Caller; }

#endregion
}

/// <summary>
/// Lets output through up to a count, then blocks it until a cooldown has passed. TryAcquire keeps
/// the count and the resume time in instance fields.
/// </summary>
public class RateLimiter {

#region Public Instance Constructors

public RateLimiter (
   Int32 maxCount,
   Int32 cooldownSeconds ) {
this.maxCount = maxCount;

this.cooldownSeconds = cooldownSeconds; }

#endregion

#region Internal Instance Methods

/// <summary>
/// Trace with maxCount 3: the first two calls raise count to 1 and 2 and return true. The third
/// raises it to 3, logs a hint, sets resumeAt to now plus the cooldown and returns false. Later
/// calls return false until the UTC clock passes resumeAt; then count resets to 0 and the cycle
/// starts again. With maxCount 0 or less, every call returns false and no cooldown is ever set.
/// </summary>
internal Boolean TryAcquire ( ) {
if ( ( resumeAt.HasValue ) &&
( DateTime.UtcNow > resumeAt.Value ) ) {
resumeAt = null;

count = 0; }

if ( count < maxCount ) {
count++;

if ( count >= maxCount ) {
// LogHint forwards to the sink's Warn, so reaching the limit itself sends one message to the sink.
Log2.LogHint( "..." );

resumeAt = DateTime.UtcNow.AddSeconds( cooldownSeconds );

return false; } }
else {
return false; }

return true; }

#endregion

#region Private Instance Fields

readonly Int32 maxCount;
readonly Int32 cooldownSeconds;

Int32 count = 0;
DateTime? resumeAt = null;

#endregion
}

/// <summary>
/// Measures elapsed time from construction and between reports. Each Report or ReportEnd writes a
/// fixed-width line with the time since the previous call and the total, unless a threshold
/// suppresses it.
/// </summary>
public class PerformanceTimer {

#region Public Instance Constructors

/// <summary>
/// Only name, threshold and writeToConsole are kept. Level and the caller-info parameters are
/// accepted but not stored, and each report uses its own caller information.
/// </summary>
[DebuggerStepThrough]
public PerformanceTimer (
String name = null,
Double? threshold = null,
Boolean writeToConsole = false,
Byte level = 0,
[CallerMemberName]String caller = "",
[CallerFilePath]String fileName = "",
[CallerLineNumber]Int32 lineNumber = 0 ) {
toConsole = writeToConsole;

title = name;

startedAt = DateTime.Now;

lastReportAt = DateTime.Now;

thresholdSeconds = threshold; }

#endregion

#region Public Instance Methods

/// <summary>
/// A line is written only when no threshold applies or the gap since the previous call reaches the
/// threshold. lastReportAt is reset on every call, printed or not, so the gap is measured from the
/// last call: with a 0.5 s threshold, calls at 0.3 s and 0.6 s both stay silent because each gap is
/// 0.3 s.
/// </summary>
[DebuggerStepThrough]
public void Report (
String message = null,
Double? threshold = null,
Byte level = 0,
[CallerMemberName]String caller = "",
[CallerFilePath]String fileName = "",
[CallerLineNumber]Int32 lineNumber = 0 ) {
var total = DateTime.Now - startedAt;

var sinceLast = DateTime.Now - lastReportAt;

var limit = GetThreshold( threshold );

if ( ( limit == null ) ||
( sinceLast >= TimeSpan.FromSeconds(
limit.Value ) ) ) {
if ( toConsole ) {
Console.WriteLine(
FormatLine(
FormatCaller(
caller,
fileName,
lineNumber ) + ": " +
FormatMessage( message ),
total,
sinceLast,
true ) ); }
else {
Log2.LogDebug(
FormatLine(
FormatCaller(
caller,
fileName,
lineNumber ) + ": " +
FormatMessage( message ),
total,
sinceLast,
true ) ); } }

lastReportAt = DateTime.Now; }

/// <summary>
/// Checks the per-call value first, then the instance value, then the static GlobalThreshold. Null
/// from all three means every report prints.
/// </summary>
[DebuggerStepThrough]
Double? GetThreshold (
Double? threshold ) {
if ( threshold.HasValue ) {
return threshold.Value; }

if ( thresholdSeconds.HasValue ) {
return thresholdSeconds.Value; }

return GlobalThreshold; }

/// <summary>
/// Works like Report, but the message gets " [End]" and FormatLine is called with complete false,
/// which appends a period after the timings.
/// </summary>
[DebuggerStepThrough]
public void ReportEnd (
String message = null,
Double? threshold = null,
Byte level = 0,
[CallerMemberName]String caller = "",
[CallerFilePath]String fileName = "",
[CallerLineNumber]Int32 lineNumber = 0 ) {
var total = DateTime.Now - startedAt;

var sinceLast = DateTime.Now - lastReportAt;

var limit = GetThreshold( threshold );

if ( ( limit == null ) ||
( sinceLast >= TimeSpan.FromSeconds(
limit.Value ) ) ) {
var text = FormatMessage( message ) + " [End]";

if ( toConsole ) {
Console.WriteLine(
FormatLine(
FormatCaller(
caller,
fileName,
lineNumber ) + ": " +
text,
total,
sinceLast,
false ) ); }
else {
Log2.LogDebug(
FormatLine(
FormatCaller(
caller,
fileName,
lineNumber ) + ": " +
text,
total,
sinceLast,
false ) ); } }

lastReportAt = DateTime.Now; }

/// <summary>
/// Quotes a non-empty message and appends ": "; a null or empty message adds nothing.
/// </summary>
[DebuggerStepThrough]
String FormatMessage (
String message ) {
if ( StringUtil.HasText( message ) ) {
return "\"" + message + "\": "; }

return ""; }

/// <summary>
/// Returns "file&gt;caller title" padded or trimmed to exactly 50 characters so the timings line
/// up. An empty caller together with an empty title gives an empty string.
/// </summary>
[DebuggerStepThrough]
String FormatCaller (
String caller,
String fileName,
Int32 lineNumber ) {
if ( StringUtil.HasText( title ) ) {
if ( StringUtil.HasText( caller ) ) {
caller =
( caller + " " + title ); }
else {
caller =
title; } }

if ( String.IsNullOrEmpty( caller ) ) {
return ""; }

var file = Path.GetFileNameWithoutExtension( fileName );

// GetFileNameWithoutExtension splits only on the current platform's separators, so a Windows path
// recorded by CallerFilePath can still hold backslashes on other platforms; this step strips them.
var slash = file.LastIndexOf('\\');
if ( slash >= 0 ) {
file =
file.Substring(
slash + 1,
( file.Length -
( slash + 1 ) ) ); }

var result = file + ">" + caller;

// Example: "Game>Update" has 11 characters and gets 39 spaces. A 60-character result keeps its
// last 50, which drops the start of the file name.
if ( result.Length < 50 ) {
return result + PadRightTail.Substring( 0, ( 50 - result.Length ) ); }

if ( result.Length > 50 ) {
return result.Substring(
( result.Length - 50 ) ); }

return result; }

[DebuggerStepThrough]
String FormatLine (
String text,
TimeSpan total,
TimeSpan sinceLast,
Boolean complete ) {
// Text plus 70 spaces is always longer than 69 characters, so the Substring cannot fail, and the
// prefix comes out exactly 69 characters long. Example: sinceLast 12.4 ms and total 340.6 ms
// append " 12ms (341ms)", rounded by F0.
var line =
( "~~~ " + text + PadRightTail ).Substring(
0, ( PadRightSize - 1 ) );

line += " " +
sinceLast.TotalMilliseconds.ToString( "F0" ) + "ms" +
" (" + total.TotalMilliseconds.ToString( "F0" ) + "ms)" +
( complete ? "" : "." );

return line; }

#endregion

#region Public Static Fields

/// <summary>
/// Shared by all timers and used only when neither the call nor the instance supplies a threshold.
/// </summary>
public static Double? GlobalThreshold = null;

#endregion

#region Private Instance Fields

Boolean toConsole;
String title;
Double? thresholdSeconds;
DateTime startedAt = DateTime.MinValue;
DateTime lastReportAt = DateTime.MinValue;

#endregion

#region Private Static Fields

/// <summary>
/// Must hold at least 50 spaces for FormatCaller and at least PadRightSize spaces for FormatLine.
/// </summary>
static readonly String PadRightTail = ( new String( ' ', 70 ) );
static readonly Int32 PadRightSize = 70;

#endregion
}
#endregion
}
}

#endregion
