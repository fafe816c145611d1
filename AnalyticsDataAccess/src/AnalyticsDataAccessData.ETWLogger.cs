/*
 * Writes this library's log messages as ETW events through a single EventSource instance, which
 * callers reach through the static ADAStaticLogger.logger. Each Send method prefixes the component
 * name, then the matching event method adds its own level prefix and writes a self-describing
 * event with the message as its only payload field.
 */
using System;
using System.Diagnostics.Tracing;




namespace AnalyticsDataAccess
{
    public static class ADAStaticLogger
    {
        public static ETWLogger logger = new ETWLogger();
    }
    public class ETWLogger
    {
        [EventSource(Name = "ETW_ICPS_AnalyticsDataAccess", Guid = "{7E2C94A1-3B58-4F0D-A6C2-91D84B5F2E37}")]
        private class ETW_EventSource : EventSource
        {
            /// <summary>
            /// One shared source instance; the event methods write through it rather than through
            /// this.
            /// </summary>
            public static ETW_EventSource Log = new ETW_EventSource();

            public void Error(string message)
            {
                Log.Write("Error", new EventSourceOptions { Opcode = EventOpcode.Info, Level = EventLevel.Error },
                    new { message = "ERROR: " + message });
            }

            public void Warn(string message)
            {
                Log.Write("Warn", new EventSourceOptions { Opcode = EventOpcode.Info, Level = EventLevel.Warning },
                    new { message = "WARN: " + message });
            }

            public void Info(string message)
            {
                Log.Write("Info", new EventSourceOptions { Opcode = EventOpcode.Info, Level = EventLevel.Informational },
                    new { message = "Info: " + message });
            }

            public void Verbose(string message)
            {
                Log.Write("Verbose", new EventSourceOptions { Opcode = EventOpcode.Info, Level = EventLevel.Verbose },
                    new { message = message });
            }

        }

        private ETW_EventSource eventSource = ETW_EventSource.Log;
        /// <summary>
        /// Both layers add a prefix, so SendError("x") logs "ERROR: ERROR: AnalyticsDataAccess -
        /// x"; SendWarn gives "WARN: WARNING: ..." and SendVerbose gets no level prefix.
        /// </summary>
        public void SendError(string message)
        {
            message = "AnalyticsDataAccess - " + message;
            eventSource.Error("ERROR: " + message);
        }

        public void SendWarn(string message)
        {
            message = "AnalyticsDataAccess - " + message;
            eventSource.Warn("WARNING: " + message);
        }

        public void SendInfo(string message)
        {
            message = "AnalyticsDataAccess - " + message;
            eventSource.Info("Info: " + message);
        }

        public void SendVerbose(string message)
        {
            message = "AnalyticsDataAccess - " + message;
            eventSource.Verbose(message);
        }
    }
}
