using System.Diagnostics.Tracing;

namespace MibeDor
{
    /// <summary>
    /// Prefixes "MibeDor - " to every message and writes it through a single ETW provider at the
    /// matching level.
    /// </summary>
    public class ETWLogger
    {
        ETW_EventSource eventSource = ETW_EventSource.Log;

        // method to send ETW an error message
        public void SendError(string message)
        {
            message = "MibeDor - " + message;
            eventSource.Error(message);
        }

        // method to send ETW a warning message
        public void SendWarn(string message)
        {
            message = "MibeDor - " + message;
            eventSource.Warn(message);
        }

        // method to send ETW an informational message
        public void SendInfo(string message)
        {
            message = "MibeDor - " + message;
            eventSource.Info(message);
        }

        // method to send ETW a verbose message
        public void SendVerbose(string message)
        {
            message = "MibeDor - " + message;
            eventSource.Verbose(message);
        }

        /// <summary>
        /// Trace sessions select this provider by its name and GUID. Changing either stops existing
        /// listeners from seeing events.
        /// </summary>
        [EventSource(Name = "ETW_ICPS_UI",
 Guid = "{89309D41-9476-4D38-BED8-380E82839007}")]
        private class ETW_EventSource : EventSource
        {
            /// <summary>
            /// Each method below writes through this static instance, not the instance it is called
            /// on.
            /// </summary>
            public static ETW_EventSource Log = new ETW_EventSource();

            // Method to write an error message
            public void Error(string message)
            {
                Log.Write("Error",
                    new EventSourceOptions
                    {
                        Opcode = EventOpcode.Info,
                        Level = EventLevel.Error
                    },
                     new { Message = ("ERROR: " + message) });
            }

            // Method to write a warning message
            public void Warn(string message)
            {
                Log.Write("Warn",
                    new EventSourceOptions
                    {
                        Opcode = EventOpcode.Info,
                        Level = EventLevel.Warning
                    },
                     new { Message = ("WARN: " + message) });
            }

            // Method to write an Informational message
            public void Info(string message)
            {
                Log.Write("Info",
                   new EventSourceOptions
                   {
                       Opcode = EventOpcode.Info,
                       Level = EventLevel.Informational
                   },
                    new { Message = ("Info: " + message) });
            }

            // Method to write an verbose message
            public void Verbose(string message)
            {
                // Unlike the other levels, verbose messages get no level tag in the text.
                Log.Write("Verbose",
                    new EventSourceOptions
                    {
                        Opcode = EventOpcode.Info,
                        Level = EventLevel.Verbose
                    },
                     new { Message = (message) });
            }
        }
    }
}
