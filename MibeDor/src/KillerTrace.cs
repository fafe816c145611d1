/*
 * Provides a static tracing API that exists only in DEBUG builds. Every method carries
 * Conditional("DEBUG"), so the compiler removes calls, together with their argument expressions,
 * from any calling code compiled without DEBUG. The caller-info attributes fill in the calling
 * file path and line number automatically. The trace level and prefix are static and shared by all
 * callers.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace MibeDor
{
    public class KillerTrace
    {
        /// <summary>
        /// Values rise from 0 (off) to 7, with errors lowest and the most detailed information
        /// events highest.
        /// </summary>
        public enum KillerTraceLevel
        {
            TRACE_LEVEL_OFF = 0,				// no trace
            TRACE_LEVEL_ERROR = 1,				// error events
            TRACE_LEVEL_WARNING_1 = 2,			// level 1 warnings events
            TRACE_LEVEL_WARNING_2 = 3,			// level 2 warnings events
            TRACE_LEVEL_WARNING_3 = 4,			// level 3 warnings events
            TRACE_LEVEL_INFORMATION_1 = 5,		// level 1 information events
            TRACE_LEVEL_INFORMATION_2 = 6,		// level 2 information events
            TRACE_LEVEL_INFORMATION_3 = 7       // level 3 information events
        }

        /// <summary>
        /// The private constructor means the class is used only through its static members.
        /// </summary>
        private KillerTrace() { }

        /// <summary>
        /// This single level is shared process-wide and starts at 0, the TRACE_LEVEL_OFF value.
        /// </summary>
        private static int _iTraceLevel = 0;
        private static string _strPrefix = "Killer Network Manager";

        /// <summary>
        /// Takes a plain int rather than the enum, so any integer is stored unchecked. The default
        /// of 0 matches TRACE_LEVEL_OFF.
        /// </summary>
        [Conditional("DEBUG")]
        public static void SetTraceLevel(int iTraceLevel = 0)
        {
            _iTraceLevel = iTraceLevel;
        }

        /// <summary>
        /// The compiler supplies strFilePath and iLineNumber from the call site. Callers normally
        /// pass only the level and the message.
        /// </summary>
        [Conditional("DEBUG")]
        public static void Message(KillerTraceLevel traceLevel, string strMessage,
            [CallerFilePath] string strFilePath = "",[CallerLineNumber] int iLineNumber = 0)
        {

        }

        /// <summary>
        /// The remaining methods share this signature but take no level argument.
        /// </summary>
        [Conditional("DEBUG")]
        public static void Message_E(string strMessage, [CallerFilePath] string strFilePath = "",
            [CallerLineNumber] int iLineNumber = 0)
        {

        }

        [Conditional("DEBUG")]
        public static void Message_W1(string strMessage, [CallerFilePath] string strFilePath = "",
            [CallerLineNumber] int iLineNumber = 0)
        {

        }

        [Conditional("DEBUG")]
        public static void Message_W2(string strMessage, [CallerFilePath] string strFilePath = "",
            [CallerLineNumber] int iLineNumber = 0)
        {

        }

        [Conditional("DEBUG")]
        public static void Message_W3(string strMessage, [CallerFilePath] string strFilePath = "",
            [CallerLineNumber] int iLineNumber = 0)
        {

        }

        [Conditional("DEBUG")]
        public static void Message_I1(string strMessage, [CallerFilePath] string strFilePath = "",
            [CallerLineNumber] int iLineNumber = 0)
        {

        }

        [Conditional("DEBUG")]
        public static void Message_I2(string strMessage, [CallerFilePath] string strFilePath = "",
            [CallerLineNumber] int iLineNumber = 0)
        {

        }

        [Conditional("DEBUG")]
        public static void Message_I3(string strMessage, [CallerFilePath] string strFilePath = "",
            [CallerLineNumber] int iLineNumber = 0)
        {

        }
    }
}
