/*
 * Wraps the application-wide NLog logger in Log2.Logger and a per-instance set of listener
 * delegates behind many small helpers, each of which chooses a level and a destination tag. Every
 * logging helper funnels into Log. Log first sets ModuleName and Caller in NLog's mapped
 * diagnostics context and calls WriteToNLog, then builds a Log2.LogEntry for the listeners.
 * WriteToConsole is one such listener and renders the entry through FormatLine. Caller names come
 * from GetCaller walking the stack, throttled helpers share IsDue with a timestamp the caller
 * owns, and the Fatal and Assert helpers log and then throw; global switches such as IsEnabled,
 * ExtendedFormat and IncludeModuleName live on Log2 and are read on each call.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Utilities;

#pragma warning disable 1591

namespace Utilities
{
    public class Logger2
    {
        private string sourceName; // ~~is used to prefix log lines with the object name
        private readonly sbyte callerOffset = 0;
        private string namespacePrefix; // ~~if the calling method name starts with this text it is removed from the displayed method name
        private bool consoleAttached = false; // ~~set once the console output has been attached

        /// <summary>
        /// Multicast delegate of entry handlers, null while none are registered. It is only ever
        /// replaced as a whole through the compare-and-swap loops below, so a reader always sees a
        /// complete invocation list.
        /// </summary>
        private Log2.LogEntryHandler listeners;

        /// <summary>
        /// Lock-free add: it reads the current list, builds a combined delegate, and swaps it in
        /// only if no other thread replaced the list in the meantime. Otherwise CompareExchange
        /// returns the newer list and the loop retries against it. Combining onto null yields w
        /// itself, and adding the same handler twice makes it run twice per entry.
        /// </summary>
        public void AddListener(Log2.LogEntryHandler w)
        {
            Log2.LogEntryHandler current = listeners;
            Log2.LogEntryHandler previous;
            do
            {
                previous = current;
                Log2.LogEntryHandler combined = (Log2.LogEntryHandler)Delegate.Combine(previous, w);
                current = Interlocked.CompareExchange(ref listeners, combined, previous);
            } while (!ReferenceEquals(current, previous));
        }

        /// <summary>
        /// Same retry loop as AddListener. Delegate.Remove drops the last occurrence of w and
        /// returns the list unchanged when w is absent, and removing the only handler sets the
        /// field back to null.
        /// </summary>
        public void RemoveListener(Log2.LogEntryHandler w)
        {
            Log2.LogEntryHandler current = listeners;
            Log2.LogEntryHandler previous;
            do
            {
                previous = current;
                Log2.LogEntryHandler removed = (Log2.LogEntryHandler)Delegate.Remove(previous, w);
                current = Interlocked.CompareExchange(ref listeners, removed, previous);
            } while (!ReferenceEquals(current, previous));
        }


        // ~~Constructors
        public Logger2(string logObjName, LogSink doneLoading, string nameSpace = null, sbyte offsetCaller = 0, bool writeToConsole = false)
        {
            // Setup order matters here: the name and prefix are stored and the console listener
            // attached before doneLoading runs, so the callback receives a logger that is already
            // usable.
            SetSourceName(logObjName);

            callerOffset = (sbyte)(2 + offsetCaller);
            namespacePrefix = nameSpace;
            // Log2.AutoConfigure attaches the console listener even when writeToConsole is false.
            if (writeToConsole || Log2.AutoConfigure) Initialize();
            // doneLoading may be null; when given, it is called last, with this instance.
            doneLoading?.Invoke(this);
        }

        /// <summary>
        /// Callback type for the constructor's doneLoading argument; it receives the newly built
        /// logger.
        /// </summary>
        public delegate void LogSink(Logger2 w);

        public void Initialize()
        {
            // The consoleAttached guard means repeated calls, including the one the constructor
            // may make, attach WriteToConsole only once.
            if (consoleAttached) return;
            AddListener(new Log2.LogEntryHandler(WriteToConsole));
            consoleAttached = true;
        }

        // ~~public functions

        public void SetSourceName(string w)
        {
            // Both branches store the argument as given. A null name makes ToString return "Log",
            // and FormatLine then shows no module bracket unless the entry carries its own module
            // name.
            if (w != null)
            {
                sourceName = w;
            }
            else
            {
                sourceName = null;
            }
        }

        /// <summary>
        /// Console listener. The entry's Message field holds the caller name and its Caller field
        /// holds the text, matching how Log fills them, so FormatLine gets method and text in the
        /// right slots. The exception argument is null because Log has already folded any exception
        /// into the text.
        /// </summary>
        [DebuggerStepThrough] private void WriteToConsole(Log2.LogEntry w)
        {
            try
            {
                Console.WriteLine(FormatLine(w.ModuleName, w.Message, w.Level, w.Destination, w.Caller, null));
            }
            catch
            {
                // ~~In place because the logger can crash the program
            }
        }

        /// <summary>
        /// Central sink for every helper. ownerObj overrides the logger's own name for this one
        /// entry, and method is shown after the name prefix is stripped. exc travels to NLog as an
        /// object but to listeners as formatted text. Everything after the enable check sits in one
        /// try, so a failing NLog target or a throwing listener is swallowed; a throwing listener
        /// also stops the handlers after it in the invocation list.
        /// </summary>
        [DebuggerStepThrough]
        public void Log(Log2.LogLevel2 type, Log2.LogDestination mode, string ownerObj, string text, Exception exc, string method)
        {
            if (!Log2.IsEnabled)
            {
                // An Error or Fatal entry turns the global Log2.IsEnabled switch back on.
                if (type == Log2.LogLevel2.Error || type == Log2.LogLevel2.Fatal) Log2.IsEnabled = true;
            }


            try
            {
                // NLog is only touched when Log2.Logger is set. The context values are set first
                // so that the write which follows can use them in its layout.
                if ((object)Log2.Logger != null)
                {
                    // ownerObj, when given, replaces sourceName as the module label for this entry
                    // only.
                    if (ownerObj != null)
                    {
                        NLog.MappedDiagnosticsContext.Set("ModuleName", ownerObj);
                    }
                    else
                    {
                        NLog.MappedDiagnosticsContext.Set("ModuleName", sourceName);
                    }

                    NLog.MappedDiagnosticsContext.Set("Caller", StripNamespace(method));

                    WriteToNLog(type, mode, text, exc);
                }

                // Listeners receive their own entry even when no NLog logger exists.
                if ((object)listeners != null)
                {
                    // For listeners the formatted exception replaces text, so any text passed
                    // together with an exception reaches NLog but not the listeners.
                    if (exc != null) text = Log2.FormatException(exc, true);

                    // The text goes into Caller and the stripped method into Message;
                    // WriteToConsole reads them back in that same crossed order. Timestamp is UTC
                    // when ExtendedFormat is set and local time otherwise.
                    listeners?.Invoke(new Log2.LogEntry()
                    {
                        ModuleName = ownerObj ?? sourceName,
                        Caller = text,
                        Level = type,
                        Destination = mode,
                        Timestamp = (Log2.ExtendedFormat) ? DateTime.UtcNow : DateTime.Now,
                        Message = StripNamespace(method)
                    });
                }
            }
            catch
            {
                // ~~Flush/catch so that it doesn't crash the program due to a potential log error
            }
        }

        /// <summary>
        /// Removes namespacePrefix only from the start, and only when something would remain. With
        /// prefix "MyApp." the name "MyApp.Net.Client::Run -&gt; MyApp.Net.Client::Send" becomes
        /// "Net.Client::Run -&gt; MyApp.Net.Client::Send", while "MyApp." alone or "Other.Run" come
        /// back unchanged. Names from GetCaller(false) begin with the short type name rather than
        /// its namespace.
        /// </summary>
        [DebuggerStepThrough]
        private string StripNamespace(string w)
        {
            if (w == null || namespacePrefix == null) return w;
            if (w.Length <= namespacePrefix.Length) return w;
            if (!w.StartsWith(namespacePrefix)) return w;
            return w.Substring(namespacePrefix.Length);
        }

        /// <summary>
        /// Maps this class's levels onto NLog methods one step apart. Off goes to Trace, Trace to
        /// Debug, and Debug to Info, or to Warn when the destination is Console. Info, Warn, Error
        /// and Fatal go to their namesakes, and a level outside these cases writes nothing.
        /// </summary>
        private void WriteToNLog(Log2.LogLevel2 type, Log2.LogDestination mode, string text, Exception exc)
        {
            if ((object)Log2.Logger == null) return;

            switch (type)
            {
                case Log2.LogLevel2.Off: // ~~Trace
                    Log2.Logger.Trace(text);
                    break;
                case Log2.LogLevel2.Trace: // ~~Debug
                    Log2.Logger.Debug(text);
                    break;
                case Log2.LogLevel2.Debug: // ~~Normal
                    // Within Debug only the Console destination is raised to Warn; None, File,
                    // Debugger and Event all log as Info.
                    if (mode == Log2.LogDestination.Console)
                    {
                        Log2.Logger.Warn(text);
                    }
                    else
                    {
                        Log2.Logger.Info(text);
                    }
                    break;
                case Log2.LogLevel2.Info: // ~~Info
                    Log2.Logger.Info(text);
                    break;
                case Log2.LogLevel2.Warn: // ~~Warn
                    Log2.Logger.Warn(text);
                    break;
                case Log2.LogLevel2.Error: // ~~Error
                    // With both an exception and text, the text is bracketed before the
                    // exception's string form, e.g. "[ load failed ] : System.IO.IOException:
                    // ..."; with neither, nothing is written.
                    if (exc != null && text != null) Log2.Logger.Error("[ " + text + " ] : " + exc);
                    else if (exc != null) Log2.Logger.Error(exc);
                    else if (text != null) Log2.Logger.Error(text);
                    break;
                case Log2.LogLevel2.Fatal: // ~~Fatal
                    Log2.Logger.Fatal(text);
                    break;
            }
        }

        /// <summary>
        /// Builds one console line from the time of day, a level tag, an optional [module] bracket,
        /// the method, then "&gt; " and the text. Every tag is padded to thirteen characters so the
        /// columns after it line up. For example, an Info entry from module Net and method
        /// Client::Connect with text "up" reads as the time followed by "[Info]       [Net]
        /// Client::Connect &gt; up".
        /// </summary>
        private string FormatLine(string ownerObj, string method, Log2.LogLevel2 type, Log2.LogDestination mode, string text, Exception exc)
        {
            StringBuilder sb = new StringBuilder(255);

            // The clock follows the same ExtendedFormat switch as Log's timestamp. Because the
            // line is stamped here, the printed time is when the listener ran, not the entry's
            // Timestamp.
            if (Log2.ExtendedFormat) sb.Append(DateTimeExtensions.ToTimeOfDay(DateTime.UtcNow));
            else sb.Append(DateTimeExtensions.ToTimeOfDay(DateTime.Now));

            switch (type)
            {
                case Log2.LogLevel2.Off: // ~~Trace
                    sb.Append("[Trace]      ");
                    break;
                case Log2.LogLevel2.Trace: // ~~Debug
                    sb.Append("[Debug]      ");
                    break;
                case Log2.LogLevel2.Debug: // ~~Normal
                    // Debug entries are told apart by destination rather than level, which gives
                    // the N_ tags that the Standard helpers below choose between.
                    switch (mode)
                    {
                        case Log2.LogDestination.None:
                            sb.Append("[Note]       ");
                            break;
                        case Log2.LogDestination.Console:
                            sb.Append("[N_Bad]      ");
                            break;
                        case Log2.LogDestination.File:
                            sb.Append("[N_Normal]   ");
                            break;
                        case Log2.LogDestination.Debugger:
                            sb.Append("[N_Standout] ");
                            break;
                        case Log2.LogDestination.Event:
                            sb.Append("[N_Alt]      ");
                            break;
                        default:
                            sb.Append("[N_Unknown]  ");
                            break;
                    }
                    break;
                case Log2.LogLevel2.Info: // ~~Info
                    sb.Append("[Info]       ");
                    break;
                case Log2.LogLevel2.Warn: // ~~Warn
                    sb.Append("[Warn]       ");
                    break;
                case Log2.LogLevel2.Error: // ~~Error
                    sb.Append("[Error]      ");
                    break;
                case Log2.LogLevel2.Fatal: // ~~Fatal
                    sb.Append("[Fatal]      ");
                    break;
                default:
                    sb.Append("[???]        ");
                    break;
            }

            // The bracket is skipped when IncludeModuleName is off, and also when neither ownerObj
            // nor sourceName is set.
            if (Log2.IncludeModuleName)
            {

                if (ownerObj != null)
                {
                    sb.Append("[");
                    sb.Append(ownerObj);
                    sb.Append("] ");
                }
                else if (sourceName != null)
                {
                    sb.Append("[");
                    sb.Append(sourceName);
                    sb.Append("] ");
                }

            }

            // A null method, as from the Raw helpers, leaves only "> " before the text.
            if (method != null)
            {
                sb.Append(method);
                sb.Append(" ");
            }

            sb.Append("> ");


            // With both an exception and text, the text goes in parentheses before the exception;
            // with neither, the line ends at "> ".
            if (exc != null && text != null)
            {
                sb.Append("( ");
                sb.Append(text);
                sb.Append(" ) ");
                sb.Append(exc);
            }
            else if (exc != null)
            {
                sb.Append(exc);
            }
            else if (text != null)
            {
                sb.Append(text);
            }


            return sb.ToString();
        }

        // ~~Trace Level

        [DebuggerStepThrough] public void TraceCaller(string text = null)
        {
            // With no text, the caller's name doubles as the message, so the call alone records
            // that the method ran. Both paths log at level Off, which WriteToNLog sends to NLog
            // Trace.
            if (text == null)
            {
                text = GetCaller(false);
                Log(Log2.LogLevel2.Off, Log2.LogDestination.None, null, text, null, text);
            }
            else
            {
                Log(Log2.LogLevel2.Off, Log2.LogDestination.None, null, text, null, GetCaller(false));
            }
        }

        [DebuggerStepThrough] public void TraceNamed(string name, string text = null)
        {
            // As TraceCaller, but name replaces the module label.
            if (text == null)
            {
                text = GetCaller(false);
                Log(Log2.LogLevel2.Off, Log2.LogDestination.None, name, text, null, text);
            }
            else
            {
                Log(Log2.LogLevel2.Off, Log2.LogDestination.None, name, text, null, GetCaller(false));
            }
        }

        [DebuggerStepThrough] public void TraceRaw(string text)
        {
            // Level Off with no method, so the console line holds only time, tag, module and text.
            Log(Log2.LogLevel2.Off, Log2.LogDestination.None, null, text, null, null);
        }

        [DebuggerStepThrough] public void TraceStart()
        {
            // Marks entry with the caller's name, used both as the method and inside the text,
            // e.g. "Client::Run - Start"; TraceEnd below does the same with " - End".
            string t = GetCaller(false);
            Log(Log2.LogLevel2.Off, Log2.LogDestination.None, null, t + " - Start", null, t);
        }

        [DebuggerStepThrough] public void TraceEnd()
        {
            string t = GetCaller(false);
            Log(Log2.LogLevel2.Off, Log2.LogDestination.None, null, t + " - End", null, t);
        }

        // ~~Debug Level

        [DebuggerStepThrough] public void DebugCaller(string text)
        {
            // The Debug helpers use level Trace, which NLog receives as Debug. The Named forms set
            // the module label, and of those only DebugNamedCaller also records the caller.
            Log(Log2.LogLevel2.Trace, Log2.LogDestination.None, null, text, null, GetCaller(false));
        }

        [DebuggerStepThrough] public void DebugRaw(string text)
        {
            Log(Log2.LogLevel2.Trace, Log2.LogDestination.None, null, text, null, null);
        }

        [DebuggerStepThrough] public void DebugNamed(string name, string text)
        {
            Log(Log2.LogLevel2.Trace, Log2.LogDestination.None, name, text, null, null);
        }

        [DebuggerStepThrough] public void DebugNamedCaller(string name, string text)
        {
            Log(Log2.LogLevel2.Trace, Log2.LogDestination.None, name, text, null, GetCaller(false));
        }

        [DebuggerStepThrough] public void TraceRepeated(int i, string text)
        {
            // The caller is looked up once, before the loop, so every copy carries the same
            // method.
            string method = GetCaller(false);
            int c = 1;
            // The count is 1 when i is zero or negative and i * 5 otherwise, so i = 2 writes ten
            // identical Debugger-destination lines.
            if (i > 0) c = i * 5;

            for (int i2 = 0; i2 < c; i2++)
            {
                Log(Log2.LogLevel2.Debug, Log2.LogDestination.Debugger, null, "Dbg> *** " + text + " ***", null, method);
            }
        }

        [DebuggerStepThrough] public void NoticeRepeated(int i, string text)
        {
            int c = 1;
            // Same count rule as TraceRepeated, but the copies carry no method name.
            if (i > 0) c = i * 5;

            for (int i2 = 0; i2 < c; i2++)
            {
                Log(Log2.LogLevel2.Debug, Log2.LogDestination.Debugger, null, "Dbg> *** " + text + " ***", null, null);
            }
        }

        [DebuggerStepThrough]
        public bool TraceThrottled(ref DateTime? tari, double offset, string text)
        {
            // The throttled helpers log only when IsDue says the interval has passed, and return
            // whether they did. tari must be storage kept between calls, such as a field, since it
            // holds the next allowed time.
            if (!IsDue(ref tari, offset)) return false;

            Log(Log2.LogLevel2.Trace, Log2.LogDestination.None, null, text, null, GetCaller(false));

            return true;
        }

        [DebuggerStepThrough]
        public bool DebugThrottled(ref DateTime? tari, double offset, string text)
        {
            if (!IsDue(ref tari, offset)) return false;
            // Goes through DebugRaw, so unlike TraceThrottled no caller name is attached.
            DebugRaw(text);
            return true;
        }

        [DebuggerStepThrough]
        public bool DebugNamedThrottled(ref DateTime? tari, double offset, string name, string text)
        {
            if (!IsDue(ref tari, offset)) return false;
            // Goes through DebugNamed: the module label is replaced and no caller is attached.
            DebugNamed(name, text);
            return true;
        }

        // ~~Standard Level

        [DebuggerStepThrough] public void LogAtCategory(Log2.LogDestination mode, string text)
        {
            // The Standard helpers all log at level Debug and differ only in destination, which
            // picks the console tag and the NLog method. File gives N_Normal and Info, Console
            // gives N_Bad and Warn, Debugger gives N_Standout and Info, and Event gives N_Alt and
            // Info.
            Log(Log2.LogLevel2.Debug, mode, null, text, null, GetCaller(false));
        }

        [DebuggerStepThrough] public void Normal(string text)
        {
            Log(Log2.LogLevel2.Debug, Log2.LogDestination.File, null, text, null, GetCaller(false));
        }

        [DebuggerStepThrough] public void NormalRaw(string text)
        {
            Log(Log2.LogLevel2.Debug, Log2.LogDestination.File, null, text, null, null);
        }

        [DebuggerStepThrough] public void NormalNamed(string name, string text)
        {
            Log(Log2.LogLevel2.Debug, Log2.LogDestination.File, name, text, null, null);
        }

        [DebuggerStepThrough] public void Bad(string text)
        {
            Log(Log2.LogLevel2.Debug, Log2.LogDestination.Console, null, text, null, GetCaller(false));
        }

        [DebuggerStepThrough] public void BadNamed(string name, string text)
        {
            Log(Log2.LogLevel2.Debug, Log2.LogDestination.Console, name, text, null, GetCaller(false));
        }

        [DebuggerStepThrough] public void BadRaw(string text)
        {
            Log(Log2.LogLevel2.Debug, Log2.LogDestination.Console, null, text, null, null);
        }

        [DebuggerStepThrough] public void BadNamedRaw(string name, string text)
        {
            Log(Log2.LogLevel2.Debug, Log2.LogDestination.Console, name, text, null, null);
        }

        [DebuggerStepThrough] public void Standout(string text)
        {
            Log(Log2.LogLevel2.Debug, Log2.LogDestination.Debugger, null, text, null, GetCaller(false));
        }

        [DebuggerStepThrough] public void StandoutNamed(string name, string text)
        {
            Log(Log2.LogLevel2.Debug, Log2.LogDestination.Debugger, name, text, null, GetCaller(false));
        }

        [DebuggerStepThrough] public void StandoutRaw(string text)
        {
            Log(Log2.LogLevel2.Debug, Log2.LogDestination.Debugger, null, text, null, null);
        }

        [DebuggerStepThrough] public void StandoutNamedRaw(string name, string text)
        {
            Log(Log2.LogLevel2.Debug, Log2.LogDestination.Debugger, name, text, null, null);
        }

        [DebuggerStepThrough] public void Alt(string text)
        {
            // Alt attaches no caller name, unlike Normal, Bad and Standout.
            Log(Log2.LogLevel2.Debug, Log2.LogDestination.Event, null, text, null, null);
        }

        [DebuggerStepThrough] public void ReportNull()
        {
            // ReportNull, ReportEmpty and ReportInvalid each log, at the Console destination, the
            // text Log2.GetErrorMessage returns for the ErrorKind they pass.
            Log(Log2.LogLevel2.Debug, Log2.LogDestination.Console, null, Log2.GetErrorMessage(Log2.ErrorKind.AlreadyExists), null, GetCaller(false));
        }

        [DebuggerStepThrough] public void ReportEmpty()
        {
            Log(Log2.LogLevel2.Debug, Log2.LogDestination.Console, null, Log2.GetErrorMessage(Log2.ErrorKind.NotImplemented), null, GetCaller(false));
        }

        [DebuggerStepThrough] public void ReportInvalid()
        {
            Log(Log2.LogLevel2.Debug, Log2.LogDestination.Console, null, Log2.GetErrorMessage(Log2.ErrorKind.NotSetup), null, GetCaller(false));
        }

        [DebuggerStepThrough]
        public bool LogThrottled(ref DateTime? tari, double offset, Log2.LogDestination mode, string text, byte b = 0, string method = null)
        {
            if (!IsDue(ref tari, offset)) return false;

            // A non-empty method is used as given, because GetCaller returns it untouched;
            // otherwise the name comes from the stack.
            Log(Log2.LogLevel2.Debug, mode, null, text, null, GetCaller(false, method));

            return true;
        }

        [DebuggerStepThrough]
        public bool LogBadThrottled(ref DateTime? tari, double offset, string text)
        {
            // The caller name is taken here, one frame closer to the user than it would be inside
            // LogThrottled, and is then passed through unchanged.
            return LogThrottled(ref tari, offset, Log2.LogDestination.Console, text, 0, GetCaller(false));
        }

        [DebuggerStepThrough]
        private static bool IsDue(ref DateTime? tari, double sec)
        {
            // A null tari counts as due at once. When a call is due, the next allowed time becomes
            // now plus sec. With sec = 5, a call at time t logs and stores t + 5 s, a call at t +
            // 3 s is refused, and one at t + 5 s logs again. The clock is UtcNow, and a zero or
            // negative sec lets every call through.
            if (tari == null) tari = DateTime.MinValue;
            if (DateTime.UtcNow < tari.Value) return false;
            tari = DateTime.UtcNow.AddSeconds(sec);

            return true;
        }

        // ~~Special Level

        [DebuggerStepThrough]
        public void StandoutRepeated(int i, string text)
        {
            int c = 1;
            // Same count rule as TraceRepeated, but each copy goes through LogAtCategory, which
            // looks up the caller again for every copy.
            if (i > 0) c = i * 5;

            for (int i2 = 0; i2 < c; i2++)
            {
                LogAtCategory(Log2.LogDestination.Debugger, "Dbg> *** " + text + " ***");
            }
        }

        // ~~Info Level

        [DebuggerStepThrough] public void Info(string text)
        {
            // The Info helpers log at Info with destination None; only Info and InfoNamed attach
            // the caller.
            Log(Log2.LogLevel2.Info, Log2.LogDestination.None, null, text, null, GetCaller(false));
        }

        [DebuggerStepThrough] public void InfoNamed(string name, string text)
        {
            Log(Log2.LogLevel2.Info, Log2.LogDestination.None, name, text, null, GetCaller(false));
        }

        [DebuggerStepThrough] public void InfoRaw(string text)
        {
            Log(Log2.LogLevel2.Info, Log2.LogDestination.None, null, text, null, null);
        }

        [DebuggerStepThrough] public void InfoNamedRaw(string name, string text)
        {
            Log(Log2.LogLevel2.Info, Log2.LogDestination.None, name, text, null, null);
        }

        [DebuggerStepThrough]
        public bool InfoThrottled(ref DateTime? tari, double sec, string text)
        {
            if (!IsDue(ref tari, sec)) return false;

            // Goes through InfoRaw, so no caller name is attached.
            InfoRaw(text);

            return true;
        }

        // Warning Level

        [DebuggerStepThrough] public void Warn(string text)
        {
            // The Warn and Error helpers use GetCaller(true), which records the full type names of
            // the calling method and of the method that called it.
            Log(Log2.LogLevel2.Warn, Log2.LogDestination.None, null, text, null, GetCaller(true));
        }

        [DebuggerStepThrough] public void WarnNamed(string name, string text)
        {
            Log(Log2.LogLevel2.Warn, Log2.LogDestination.None, name, text, null, GetCaller(true));
        }

        [DebuggerStepThrough] public void WarnRaw(string text)
        {
            Log(Log2.LogLevel2.Warn, Log2.LogDestination.None, null, text, null, null);
        }

        [DebuggerStepThrough] public void WarnNamedRaw(string name, string text)
        {
            Log(Log2.LogLevel2.Warn, Log2.LogDestination.None, name, text, null, null);
        }

        // Error Level

        [DebuggerStepThrough] public void Error(string text)
        {
            Log(Log2.LogLevel2.Error, Log2.LogDestination.None, null, text, null, GetCaller(true));
        }

        [DebuggerStepThrough] public void ErrorNamed(string name, string text)
        {
            Log(Log2.LogLevel2.Error, Log2.LogDestination.None, name, text, null, GetCaller(true));
        }

        [DebuggerStepThrough] public void ErrorRaw(string text)
        {
            Log(Log2.LogLevel2.Error, Log2.LogDestination.None, null, text, null, null);
        }

        [DebuggerStepThrough] public void ErrorNamedRaw(string name, string text)
        {
            Log(Log2.LogLevel2.Error, Log2.LogDestination.None, name, text, null, null);
        }

        [DebuggerStepThrough] public void WarnOrError(bool error, string text)
        {
            // Picks Error or Warn from the flag; both paths record the caller the same way.
            if (error) Log(Log2.LogLevel2.Error, Log2.LogDestination.None, null, text, null, GetCaller(true));
            else Log(Log2.LogLevel2.Warn, Log2.LogDestination.None, null, text, null, GetCaller(true));
        }

        [DebuggerStepThrough] public void WarnOrErrorNamed(string name, bool error, string text)
        {
            if (error) Log(Log2.LogLevel2.Error, Log2.LogDestination.None, name, text, null, GetCaller(true));
            else Log(Log2.LogLevel2.Warn, Log2.LogDestination.None, name, text, null, GetCaller(true));
        }

        [DebuggerStepThrough] public void ErrorException(Exception ex, string text = null)
        {
            // The exception reaches NLog as an object, combined with text when both are set.
            // Listeners receive the Log2.FormatException output in place of text.
            Log(Log2.LogLevel2.Error, Log2.LogDestination.None, null, text, ex, GetCaller(true));
        }

        [DebuggerStepThrough] public void ErrorExceptionNamed(string name, Exception ex, string text = null)
        {
            Log(Log2.LogLevel2.Error, Log2.LogDestination.None, name, text, ex, GetCaller(true));
        }

        [DebuggerStepThrough] public void NoticeException(Exception ex, string text = null)
        {
            // Debug level at the Console destination, so NLog gets only the text through Warn,
            // because WriteToNLog's Debug branch does not pass the exception; listeners still get
            // the formatted exception.
            Log(Log2.LogLevel2.Debug, Log2.LogDestination.Console, null, text, ex, GetCaller(true));
        }

        public void WarnIf(Log2.RateLimiter sessionHost, string text)
        {
            // A null limiter means no throttling and defers to Warn; otherwise the entry is
            // dropped whenever TryAcquire returns false.
            if (sessionHost == null)
            {
                Warn(text);
                return;
            }
            if (!sessionHost.TryAcquire()) return;

            Log(Log2.LogLevel2.Warn, Log2.LogDestination.None, null, text, null, GetCaller(true));
        }

        public void ErrorIf(Log2.RateLimiter sessionHost, string text)
        {
            // Same rule as WarnIf, at Error level.
            if (sessionHost == null)
            {
                Error(text);
                return;
            }
            if (!sessionHost.TryAcquire()) return;
            Log(Log2.LogLevel2.Error, Log2.LogDestination.None, null, text, null, GetCaller(true));
        }

        // Assert Level

        [DebuggerStepThrough] public void WarnMessage(Log2.ErrorKind i)
        {
            // Despite the Warn names, ReportError logs at Error level. The name argument of the
            // Named and Kind helpers replaces the module label.
            ReportError(null, Log2.GetErrorMessage(i), GetCaller(true));
        }

        [DebuggerStepThrough] public void WarnMessageNamed(string name, Log2.ErrorKind i)
        {
            ReportError(name, Log2.GetErrorMessage(i), GetCaller(true));
        }

        [DebuggerStepThrough] public void WarnKindA(string name = null)
        {
            // Each WarnKind helper logs, at Error level, the Log2 message for the single ErrorKind
            // it names.
            ReportError(name, Log2.ErrorKind.AlreadyExists, GetCaller(true));
        }

        [DebuggerStepThrough] public void WarnKindB(string name = null)
        {
            ReportError(name, Log2.ErrorKind.AlreadySetup, GetCaller(true));
        }

        [DebuggerStepThrough] public void WarnKindC(string name = null)
        {
            ReportError(name, Log2.ErrorKind.BadData, GetCaller(true));
        }

        [DebuggerStepThrough] public void WarnKindD(string name = null)
        {
            ReportError(name, Log2.ErrorKind.IncorrectParameters, GetCaller(true));
        }

        [DebuggerStepThrough] public void WarnKindE(string name = null)
        {
            ReportError(name, Log2.ErrorKind.CannotCallNow, GetCaller(true));
        }

        [DebuggerStepThrough] public void WarnKindF(string name = null)
        {
            ReportError(name, Log2.ErrorKind.DoesNotExist, GetCaller(true));
        }

        [DebuggerStepThrough] public void WarnKindG(string name = null)
        {
            ReportError(name, Log2.ErrorKind.Disposed, GetCaller(true));
        }

        [DebuggerStepThrough] public void WarnKindH(string name = null)
        {
            ReportError(name, Log2.ErrorKind.InternalError, GetCaller(true));
        }

        [DebuggerStepThrough] public void WarnKindI(string name = null)
        {
            ReportError(name, Log2.ErrorKind.NeedsUpdating, GetCaller(true));
        }

        [DebuggerStepThrough] public void WarnKindJ(string name = null)
        {
            ReportError(name, Log2.ErrorKind.NoAccess, GetCaller(true));
        }

        [DebuggerStepThrough] public void WarnKindK(string name = null)
        {
            ReportError(name, Log2.ErrorKind.NoData, GetCaller(true));
        }

        [DebuggerStepThrough] public void WarnKindL(string name = null)
        {
            ReportError(name, Log2.ErrorKind.NoMemory, GetCaller(true));
        }

        [DebuggerStepThrough] public void WarnKindM(string name = null)
        {
            ReportError(name, Log2.ErrorKind.NotImplemented, GetCaller(true));
        }

        [DebuggerStepThrough] public void WarnKindN(string name = null)
        {
            ReportError(name, Log2.ErrorKind.NotSupported, GetCaller(true));
        }

        [DebuggerStepThrough] public void WarnKindO(string name = null)
        {
            ReportError(name, Log2.ErrorKind.NotTested, GetCaller(true));
        }

        [DebuggerStepThrough] public void WarnKindP(string name = null)
        {
            ReportError(name, Log2.ErrorKind.NotValid, GetCaller(true));
        }

        [DebuggerStepThrough] public void WarnKindQ(string name = null)
        {
            ReportError(name, Log2.ErrorKind.NotVerified, GetCaller(true));
        }

        [DebuggerStepThrough] public void WarnKindR(string name = null)
        {
            ReportError(name, Log2.ErrorKind.NotSetup, GetCaller(true));
        }

        [DebuggerStepThrough] public void WarnKindS(string name = null)
        {
            ReportError(name, Log2.ErrorKind.ShouldNotGetHere, GetCaller(true));
        }

        [DebuggerStepThrough]
        private void ReportError(string name, string text, string method)
        {
            // Takes ready-made text. Both ReportError overloads receive the caller name already
            // taken by the public helper, so the stack depth GetCaller sees is set by that helper.
            Log(Log2.LogLevel2.Error, Log2.LogDestination.None, name, text, null, method);
        }

        [DebuggerStepThrough]
        private void ReportError(string name, Log2.ErrorKind i, string method)
        {
            // Looks the text up from the ErrorKind before logging.
            Log(Log2.LogLevel2.Error, Log2.LogDestination.None, name, Log2.GetErrorMessage(i), null, method);
        }

        [DebuggerStepThrough] public void WarnMessageAlt(Log2.ErrorKind i)
        {
            // The MessageAlt and AltKind forms go through ReportWarning and log at Warn level.
            ReportWarning(null, Log2.GetErrorMessage(i), GetCaller(true));
        }

        [DebuggerStepThrough] public void WarnMessageAltNamed(string name, Log2.ErrorKind i)
        {
            ReportWarning(name, Log2.GetErrorMessage(i), GetCaller(true));
        }

        [DebuggerStepThrough] public void WarnAltKindA(string name = null)
        {
            ReportWarning(name, Log2.ErrorKind.AlreadySetup, GetCaller(true));
        }

        [DebuggerStepThrough] public void WarnAltKindB(string name = null)
        {
            ReportWarning(name, Log2.ErrorKind.CannotCallNow, GetCaller(true));
        }

        [DebuggerStepThrough] public void WarnAltKindC(string name = null)
        {
            ReportWarning(name, Log2.ErrorKind.NeedsUpdating, GetCaller(true));
        }

        [DebuggerStepThrough] public void WarnAltKindD(string name = null)
        {
            ReportWarning(name, Log2.ErrorKind.NotImplemented, GetCaller(true));
        }

        [DebuggerStepThrough] public void WarnAltKindE(string name = null)
        {
            ReportWarning(name, Log2.ErrorKind.NotSetup, GetCaller(true));
        }

        [DebuggerStepThrough] public void WarnAltKindF(string name = null)
        {
            ReportWarning(name, Log2.ErrorKind.NotTested, GetCaller(true));
        }

        [DebuggerStepThrough]
        private void ReportWarning(string name, string text, string method)
        {
            Log(Log2.LogLevel2.Warn, Log2.LogDestination.None, name, text, null, method);
        }

        [DebuggerStepThrough]
        private void ReportWarning(string name, Log2.ErrorKind i, string method)
        {
            Log(Log2.LogLevel2.Warn, Log2.LogDestination.None, name, Log2.GetErrorMessage(i), null, method);
        }

        public bool AssertWarn(bool test, string e)
        {
            // Returns test unchanged and logs e at Error level only when test is false, so the
            // result can guard an early return.
            if (test) return true;

            ReportError(null, e, GetCaller(true));
            return false;
        }

        public bool AssertWarnKind(bool test, Log2.ErrorKind i)
        {
            if (test) return true;
            ReportError(null, i, GetCaller(true));
            return false;
        }

        public bool RequireNotNull(object t)
        {
            // Reports the DoesNotExist message and returns false when t is null.
            if (t != null) return true;
            ReportError(null, Log2.ErrorKind.DoesNotExist, GetCaller(true));
            return false;
        }

        // Exit Level
        public void Fatal(string text)
        {
            // Logs at Fatal and then always throws a plain Exception. Because Log swallows its own
            // failures, the throw happens even if logging fails.
            Log(Log2.LogLevel2.Fatal, Log2.LogDestination.None, null, "(Exit) " + text, null, GetCaller(true));
            throw new Exception("Exiting... [ " + text + " ]");
        }

        [DebuggerStepThrough]
        public void Assert(bool condition, string text = "")
        {
            // Returns quietly when condition holds; otherwise it logs at Fatal and throws. The
            // default empty text gives the bare message "Assert!   ".
            if (condition) return;
            Log(Log2.LogLevel2.Fatal, Log2.LogDestination.None, null, "(Assert) " + text, null, GetCaller(true));
            throw new Exception("Assert!   " + text);
        }

        [DebuggerStepThrough]
        public void AssertKind(bool condition, Log2.ErrorKind i)
        {
            if (condition) return;
            // GetErrorMessage is called twice, once for the log entry and once for the exception
            // text.
            Log(Log2.LogLevel2.Fatal, Log2.LogDestination.None, null, "(Assert) " + Log2.GetErrorMessage(i), null, GetCaller(true));
            throw new Exception("Assert!   " + Log2.GetErrorMessage(i));
        }

        // Names the callers use
        public void SetPrefix(string w) => SetSourceName(w);
        /// <summary>
        /// Each of the following forwards unchanged to the helper it names, so the level,
        /// destination and caller lookup are those of the target.
        /// </summary>
        public void g(string text) => Info(text);
        public void f(string text) => Info(text);
        public void LogInfo(string text) => Info(text);
        public void C(string text) => Normal(text);
        public void H(string text) => NormalRaw(text);
        public void LogNote(string text) => Normal(text);
        public void Message(string text) => Normal(text);
        public void c(string text) => DebugRaw(text);
        public void Debug(string text) => DebugCaller(text);
        public void LogDebug(string text) => DebugCaller(text);
        public void e(string text) => BadRaw(text);
        public void LogNotice(string text) => Bad(text);
        public void F(string text) => StandoutRaw(text);
        public void LogImportant(string text) => Standout(text);
        public void J(string text) => Alt(text);
        public void v(string text = null) => TraceCaller(text);
        public void LogCallStack(string text = null) => TraceCaller(text);
        public void E(string text) => Warn(text);
        public void h(string text) => Warn(text);
        public void Warning(string text) => Warn(text);
        public void LogWarning(string text) => Warn(text);
        public void i(string text) => Error(text);
        public void LogError(string text) => Error(text);
        public void LogException(Exception ex) => ErrorException(ex);
        public void K(string name = null) => WarnKindA(name);
        public void L(string name = null) => WarnKindD(name);
        public void LogNullArgument() => WarnKindD();
        public void ReportNullArgument() => WarnKindD();
        public void NullArgument(string name = null) => WarnKindD(name);
        public void S(string name = null) => WarnKindF(name);
        public void LogMissing(string name = null) => WarnKindF(name);
        public void LogNoTarget(string name = null) => WarnKindF(name);
        public void ReportMissingObject() => WarnKindF();
        public void NullValue(string name = null) => WarnKindF(name);
        public void LogMissingData() => WarnKindK();
        public void n(string name = null) => WarnKindN(name);
        public void LogUnhandled() => WarnKindN();
        public void N(string name = null) => WarnKindP(name);
        public void M(string name = null) => WarnKindR(name);
        public void LogNotStarted() => WarnKindR();
        public void LogNotReady() => WarnKindR();
        public void ReportNotSetUp() => WarnKindR();
        public void p(string name = null) => WarnKindS(name);
        public void LogUnexpected(string name = null) => WarnKindS(name);
        public void LogUnknown(string name = null) => WarnKindS(name);
        public void Unexpected(string name = null) => WarnKindS(name);
        public void InvalidState(string name = null) => WarnKindE(name);
        public void U(string name = null) => WarnAltKindE(name);
        public void B(bool condition, string text = "") => Assert(condition, text);
        public bool a(ref DateTime? tari, double offset, string text) => DebugThrottled(ref tari, offset, text);
        public bool LogEvery(ref DateTime? tari, double offset, string text) => DebugThrottled(ref tari, offset, text);
        public bool A(ref DateTime? tari, double offset, string text) => InfoThrottled(ref tari, offset, text);

        #region [======== Methods ==============================================================================================]

        // Get The Stack Level
        [MethodImpl(MethodImplOptions.NoInlining), DebuggerStepThrough]
        private string GetCaller(bool w, string x = null)
        {
            // An explicit non-empty x wins and skips the stack walk entirely.
            if (StringUtil.HasText(x))
            {
                return x;
            }

            // text is set on every path; any failure while reading frames, such as a frame index
            // past the end of the stack, yields "??".
            string text;
            try
            {
                if (w)
                {
                    // StackTrace(3, false) skips the three innermost frames, starting with
                    // GetCaller itself, which NoInlining keeps as a real frame; false asks for no
                    // file or line data.
                    System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace(3, false);
                    System.Reflection.MethodBase method = stackTrace.GetFrame(0).GetMethod();

                    System.Reflection.MethodBase ownerMethod = stackTrace.GetFrame(1)?.GetMethod();

                    if (ownerMethod != null)
                    { 
                        // The left side is the frame one above the chosen one, giving
                        // "Owner.FullName::Method -> Type.FullName::Method", or the single name
                        // when no such frame exists.
                        text = ownerMethod.DeclaringType.FullName + "::" + ownerMethod.Name + " -> " + method.DeclaringType.FullName + "::" + method.Name;
                    }
                    else
                    {
                        text = method.DeclaringType.FullName + "::" + method.Name;
                    }
                }
                else
                {
                    System.Reflection.MethodBase method = new System.Diagnostics.StackTrace(3, false).GetFrame(0).GetMethod();
                    // The short form uses the type name without its namespace, e.g.
                    // "Client::Send".
                    text = method.DeclaringType.Name + "::" + method.Name;
                }

            }
            catch (Exception)
            {
                // ~~If any type of crash occurs do not throw it here since it is only a stack trace find and can blow up the system
                text = "??";
            }
            return text;
        }

        public override string ToString()
        {
            // Gives "Log" when unnamed, otherwise the source name plus "_Log", e.g. "Net_Log".
            if (sourceName == null) return "Log";
            return sourceName + "_Log";
        }

        #endregion
    }
}
