/*
 * Provides trace hooks whose bodies are empty and whose every overload carries
 * [Conditional("LOG_TIME_CALLS")], so when a calling assembly is compiled without that symbol the
 * compiler drops each call, including evaluation of its arguments. With the symbol defined the
 * calls are made but do nothing. The CallerMemberName and CallerFilePath parameters are filled in
 * by the compiler at each call site. A call such as TraceCall("x") binds to the one-parameter
 * overload and TraceCall("x", true) to the two-parameter one, because those need no default values
 * filled in.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Utilities
{
    //-----------------------------------------------------------------

    public static class CallLog
    {
        /// <summary>
        /// A const value is copied into calling assemblies when they compile, so changing it takes
        /// effect only after those callers are rebuilt.
        /// </summary>
        public const String LogPrefix = "~~~ ";

        //-----------------------------------------------------------------

        [Conditional("LOG_TIME_CALLS")]
        [DebuggerStepThrough]
        public static void TraceCall()
        {

        }

        //-----------------------------------------------------------------

        [Conditional("LOG_TIME_CALLS")]
        [DebuggerStepThrough]
        public static void TraceCall(DateTime a_start_time, Boolean a_force = false)
        {

        }

        //-----------------------------------------------------------------

        [Conditional("LOG_TIME_CALLS")]
        [DebuggerStepThrough]
        public static void TraceCall
                (DateTime a_start_time,
                 Boolean a_force = false,
                 Byte a_level = 0,
                 [CallerMemberName] String caller = "",
                 [CallerFilePath] String fileName = "")
        {

        }

        //-----------------------------------------------------------------

        [Conditional("LOG_TIME_CALLS")]
        [DebuggerStepThrough]
        public static void TraceCall
                (Boolean a_force = false,
                 Byte a_level = 0,
                 [CallerMemberName] String caller = "",
                 [CallerFilePath] String fileName = "")
        {

        }

        //-----------------------------------------------------------------

        [Conditional("LOG_TIME_CALLS")]
        [DebuggerStepThrough]
        public static void TraceCall
               (String a_text,
                Boolean a_force = false,
                Byte a_level = 0,
                [CallerMemberName] String caller = "",
                [CallerFilePath] String fileName = "")
        {

        }

        //-----------------------------------------------------------------

        [Conditional("LOG_TIME_CALLS")]
        [DebuggerStepThrough]
        public static void TraceCallNamed
                (String a_text = null,
                 Boolean a_force = false,
                 Byte a_level = 0,
                 [CallerMemberName] String caller = "",
                 [CallerFilePath] String fileName = "")
        {

        }

        //-----------------------------------------------------------------

        [Conditional("LOG_TIME_CALLS")]
        [DebuggerStepThrough]
        public static void TraceCall
                (String a_text,
                 Boolean a_force = false)
        {

        }

        //-----------------------------------------------------------------

        [Conditional("LOG_TIME_CALLS")]
        [DebuggerStepThrough]
        public static void TraceCall(String a_text)
        {

        }

        //-----------------------------------------------------------------
    }
}
